namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// Object to hold one section of a data item
    /// </summary>
    class Section
    {
        /// <summary>
        /// All property lines of the section, its triggers included
        /// </summary>
        internal ArrayList Properties;

        /// <summary>
        /// All controls of the section, as SectionControl
        /// </summary>
        internal ArrayList Controls;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal Section()
        {
            // Both lists start empty, so readers can add to them and loops over them need no null
            // check.
            this.Properties = new ArrayList();
            this.Controls = new ArrayList();
        }
    }
}
