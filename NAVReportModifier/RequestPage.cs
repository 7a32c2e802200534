using System.Collections;

namespace NAVReportModifier
{
    /// <summary>
    /// Object to hold all the controls in request page
    /// </summary>
    internal class RequestPage
    {
        /// <summary>
        /// All properties of Request Page section
        /// </summary>
        internal ArrayList Properties;

        /// <summary>
        /// All controls in Request Page section
        /// </summary>
        internal ArrayList Controls;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal RequestPage()
        {
            // Both lists start empty, never null, so a page without entries reads as zero items.
            this.Properties = new ArrayList();
            // ArrayList is untyped, so items come back as object and need a cast.
            this.Controls = new ArrayList();
        }
    }
}
