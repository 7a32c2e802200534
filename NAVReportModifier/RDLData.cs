namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// Object to hold all code lines in rdldata section
    /// </summary>
    class RDLData
    {
        /// <summary>
        /// Collection of all code rows
        /// </summary>
        internal ArrayList Code;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal RDLData()
        {
            // Created here so Code is never null; callers can add rows without a null check.
            this.Code = new ArrayList();
        }
    }
}
