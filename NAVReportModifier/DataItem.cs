namespace NAVReportModifier
{
    using System;
    using System.Collections;

    /// <summary>
    /// Object to hold one data item of the DATAITEMS section
    /// </summary>
    class DataItem
    {
        /// <summary>
        /// All property lines of the data item, its triggers included
        /// </summary>
        internal ArrayList Properties;

        /// <summary>
        /// All sections of the data item
        /// </summary>
        internal ArrayList Sections;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal DataItem()
        {
            this.Properties = new ArrayList();
            this.Sections = new ArrayList();
        }

        /// <summary>
        /// Value of the DataItemIndent property, 0 without one
        /// </summary>
        internal int GetDataItemIndent()
        {
            // The first DataItemIndent line wins. "        DataItemIndent=2;" gives 2.
            // Convert.ToInt32 throws on text that is not a number.
            foreach (string property in this.Properties)
            {
                if (property.Trim().StartsWith("DataItemIndent="))
                {
                    return Convert.ToInt32(Structure.GetInfoBetween("=", ";", property));
                }
            }

            return 0;
        }
    }
}
