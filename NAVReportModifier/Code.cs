namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// Object to hold the CODE section
    /// </summary>
    class Code
    {
        /// <summary>
        /// Lines of the global VAR block, without the VAR line
        /// </summary>
        internal ArrayList GlobalVariables;

        /// <summary>
        /// Lines of the procedures, up to the closing BEGIN END.
        /// </summary>
        internal ArrayList Procedures;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal Code()
        {
            // Both lists start empty. CodeSection writes the VAR header only when GlobalVariables
            // holds lines.
            this.GlobalVariables = new ArrayList();
            this.Procedures = new ArrayList();
        }
    }
}
