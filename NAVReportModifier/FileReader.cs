namespace NAVReportModifier
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Reads a report exported by NAV as text, line by line
    /// </summary>
    class FileReader : Reader
    {
        /// <summary>
        /// Single-byte code page of the exported reports: every byte reads back unchanged
        /// </summary>
        internal const int CodePage = 437;

        private string filename;
        private StreamReader stream;

        /// <summary>
        /// Constructor to remember the report file to read
        /// </summary>
        internal FileReader(string filename)
        {
            this.filename = filename;
        }

        public void OpenReportFile()
        {
            // false turns off byte order mark detection, so leading bytes are read through the
            // code page like any other.
            this.stream = new StreamReader(this.filename, Encoding.GetEncoding(FileReader.CodePage), false);
        }

        public string ReadLine()
        {
            return this.stream.ReadLine();
        }

        public bool EndOfReport()
        {
            // True at once for an empty file, so no line is read.
            return this.stream.EndOfStream;
        }

        public void CloseReportFile()
        {
            this.stream.Close();
        }
    }
}
