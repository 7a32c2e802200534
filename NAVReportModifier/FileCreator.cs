namespace NAVReportModifier
{
    using System.Collections;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Writes the modified report as text that NAV imports
    /// </summary>
    class FileCreator
    {
        private string filename;
        private StreamWriter stream;

        /// <summary>
        /// Constructor to remember the report file to write
        /// </summary>
        internal FileCreator(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Create the report file, replacing an existing one only when asked to
        /// </summary>
        internal void CreateReportFile(bool overwrite)
        {
            // CreateNew throws IOException when the file exists. Create empties an existing file.
            FileStream file = new FileStream(this.filename, overwrite ? FileMode.Create : FileMode.CreateNew);
            // Same code page as FileReader, so every byte read is written back unchanged. The
            // writer owns the FileStream and closes it.
            this.stream = new StreamWriter(file, Encoding.GetEncoding(FileReader.CodePage));
        }

        /// <summary>
        /// Write the lines of one section
        /// </summary>
        internal void WriteSection(ArrayList lines)
        {
            foreach (string line in lines)
            {
                this.stream.WriteLine(line);
            }
        }

        internal void CloseReportFile()
        {
            // Closing flushes the writer. Lines still buffered would otherwise be lost.
            this.stream.Close();
        }
    }
}
