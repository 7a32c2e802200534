namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// Reads report lines held in a list, as FileReader reads them from a file
    /// </summary>
    class ArrayReader : Reader
    {
        /// <summary>
        /// ReadLine past the end throws from the ArrayList indexer, so callers check EndOfReport
        /// first.
        /// </summary>
        private ArrayList lines;
        private int index;

        /// <summary>
        /// Constructor to start with no lines
        /// </summary>
        internal ArrayReader()
        {
            this.lines = new ArrayList();
        }

        /// <summary>
        /// Lines to read from the first one
        /// </summary>
        internal void SetSource(ArrayList lines)
        {
            // The list is kept, not copied. Later changes by the caller show in the lines still to
            // read.
            this.lines = lines;
            this.index = 0;
        }

        public string ReadLine()
        {
            return (string)this.lines[this.index++];
        }

        public bool EndOfReport()
        {
            return this.index >= this.lines.Count;
        }

        public void OpenReportFile()
        {
            // Opening again rewinds to the first line. Closing has nothing to release.
            this.index = 0;
        }

        public void CloseReportFile()
        {
        }
    }
}
