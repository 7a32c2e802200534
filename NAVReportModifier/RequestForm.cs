namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// Object to hold the properties and controls of the Request Form section.
    /// </summary>
    internal class RequestForm
    {
        /// <summary>
        /// All properties of Request Form section
        /// </summary>
        internal ArrayList Properties;

        /// <summary>
        /// All controls in Request Form section
        /// </summary>
        internal ArrayList Controls;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal RequestForm()
        {
            // Both lists start empty rather than null, so callers can append directly.
            this.Properties = new ArrayList();
            this.Controls = new ArrayList();
        }
    }
}
