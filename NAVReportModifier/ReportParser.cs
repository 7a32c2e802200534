/*
 * Extracts report attributes from the sections a reader has loaded, applies modifications listed
 * in an XML file to those sections, and writes the result to a new file. The calls must come in
 * order. GetReportAttributes fills the ID, title, table-based record variable, copy-loop values
 * and timestamp into the shared variables table. LoadModifications reads the list chosen by the
 * report type, ApplyModifications changes each section through the reader, and CreateOutput writes
 * the sections back in a fixed, version-dependent order. Failures of single modifications are
 * collected in Errors, while other failures throw.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.Text.RegularExpressions;

namespace NAVReportModifier
{
    class ReportParser
    {
        #region Fields
        private ReportReader reader;
        private FileCreator writer;
        private int orgID;
        private bool isProcessingOnly;
        private Int64 id;
        private int tableNumber;
        private Structure.REPORT_TYPE repType;
        private string orgTitle;
        private string title;
        private string dateNow;
        private string timeNow;
        private string recordVariable;
        private string copyLoopExpr;
        private string copyLoopIndent;
        /// <summary>
        /// Name-to-value table passed to every section's ApplyMod; it is filled once by
        /// SetVariables.
        /// </summary>
        private Hashtable variables;
        /// <summary>
        /// Modifications in file order, built by LoadModifications and walked through by
        /// ApplyModifications.
        /// </summary>
        private ArrayList modList;

        public bool ErrorFlag;
        public ArrayList Errors;
        #endregion Fields

        /// <summary>
        /// Constructor
        /// </summary>
        internal ReportParser(ReportReader repReader)
        {
            this.reader = repReader;
            this.variables = new Hashtable();
            this.isProcessingOnly = false;
            this.Errors = new ArrayList();
            this.ErrorFlag = false;
        }

        /// <summary>
        /// Write modified report
        /// </summary>
        internal void CreateOutput(string filename)
        {
            /// Create writer
            this.writer = new FileCreator(filename);
            this.writer.CreateReportFile(true);

            /// Write sections
            HeaderSection hs;
            // Sections are written in file order: header, object properties, properties, then
            // either the dataset (NAV7 and later) or the data items and request form (earlier
            // versions), the request page from NAV6, labels from NAV7, code, and RDL data from
            // NAV6.
            hs = (HeaderSection)this.reader.GetSection(Structure.SECTION.HEADER);
            ArrayList array = hs.GetOutputCode(this.reader.Version);
            this.writer.WriteSection(array);

            ObjPropSection os;
            os = (ObjPropSection)this.reader.GetSection(Structure.SECTION.OBJECT_PROPERTIES);
            array = os.GetOutputCode(this.reader.Version);
            this.writer.WriteSection(array);

            PropertiesSection ps;
            ps = (PropertiesSection)this.reader.GetSection(Structure.SECTION.PROPERTIES);
            array = ps.GetOutputCode(this.reader.Version);
            this.writer.WriteSection(array);

            if (this.reader.Version >= Constants.NavVersionNumber.NAV7)
            {
                DataSetSection dss;
                dss = (DataSetSection)this.reader.GetSection(Structure.SECTION.DATASET);
                array = dss.GetOutputCode(this.reader.Version);
                this.writer.WriteSection(array);
            }
            else
            {
                DataItemSection dis;
                dis = (DataItemSection)this.reader.GetSection(Structure.SECTION.DATAITEMS);
                array = dis.GetOutputCode(this.reader.Version);
                this.writer.WriteSection(array);

                ReqFormSection rfs;
                rfs = (ReqFormSection)this.reader.GetSection(Structure.SECTION.REQUESTFORM);
                array = rfs.GetOutputCode(this.reader.Version);
                this.writer.WriteSection(array);
            }

            if (this.reader.Version >= Constants.NavVersionNumber.NAV6)
            {
                ReqPageSection req;
                req = (ReqPageSection)this.reader.GetSection(Structure.SECTION.REQUESTPAGE);
                array = req.GetOutputCode(this.reader.Version);
                this.writer.WriteSection(array);
            }

            if (this.reader.Version >= Constants.NavVersionNumber.NAV7)
            {
                LabelsSection ls;
                ls = (LabelsSection)this.reader.GetSection(Structure.SECTION.LABELS);
                array = ls.GetOutputCode(this.reader.Version);
                this.writer.WriteSection(array);
            }

            CodeSection cs;
            cs = (CodeSection)this.reader.GetSection(Structure.SECTION.CODE);
            array = cs.GetOutputCode(this.reader.Version);
            this.writer.WriteSection(array);

            if (this.reader.Version >= Constants.NavVersionNumber.NAV6)
            {
                RDLDataSection rdlds;
                rdlds = (RDLDataSection)this.reader.GetSection(Structure.SECTION.RDLDATA);
                array = rdlds.GetOutputCode(this.reader.Version);
                this.writer.WriteSection(array);
            }

            // The list returned by the last section is emptied and reused to write the object's
            // closing brace, and then the file is closed.
            array.Clear();
            array.Add("}");
            this.writer.WriteSection(array);
            this.writer.CloseReportFile();
        }

        /// <summary>
        /// Load list of modifications
        /// </summary>
        internal void LoadModifications()
        {
            try
            {
                this.modList = new ArrayList();
                // The modification file sits next to the application executable and is named by
                // the report type, so FindReportType, run inside GetReportAttributes, must come
                // first.
                string startPath = Application.StartupPath;
                startPath = System.IO.Path.Combine(startPath, Structure.GetModFile(this.repType));

                Modification newMod;

                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(startPath);

                // The document root must be a 'list' element; otherwise xList is null, the next
                // call throws, and the error is rethrown with the loading prefix.
                XmlNode xList = xDoc.SelectSingleNode("list");
                XmlNodeList modNodeList;

                modNodeList = xList.SelectNodes("modification");
                // Each 'modification' child becomes one Modification, kept in document order,
                // which is also the order in which they are applied.
                foreach (XmlNode xNode in modNodeList)
                {
                    newMod = new Modification();
                    newMod.SetModAttributes(xNode);
                    this.modList.Add(newMod);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading the modification file : " + ex.Message);
            }
        }

        /// <summary>
        /// loop through ModificationList and modify NAV code accordingly
        /// </summary>
        internal void ApplyModifications()
        {
            ReportSection section;

            foreach (Modification mod in this.modList)
            {
                try
                {
                    // Modifications aimed at sections the loaded version lacks are skipped without
                    // an error: data items and the request form exist only before NAV7, the
                    // request page from NAV6, and the dataset and labels from NAV7. These match
                    // the checks in CreateOutput.
                    if (mod.Section == Structure.SECTION.DATAITEMS && this.reader.Version >= Constants.NavVersionNumber.NAV7)
                        continue;

                    if (mod.Section == Structure.SECTION.REQUESTFORM && this.reader.Version >= Constants.NavVersionNumber.NAV7)
                        continue;

                    if (mod.Section == Structure.SECTION.REQUESTPAGE && this.reader.Version < Constants.NavVersionNumber.NAV6)
                        continue;

                    if (mod.Section == Structure.SECTION.DATASET && this.reader.Version < Constants.NavVersionNumber.NAV7)
                        continue;

                    if (mod.Section == Structure.SECTION.LABELS && this.reader.Version < Constants.NavVersionNumber.NAV7)
                        continue;

                    // The section is fetched, changed and stored back on the reader, so later
                    // modifications to the same section and CreateOutput see the change.
                    section = this.reader.GetSection(mod.Section);
                    section.ApplyMod(mod, this.variables);
                    this.reader.SetSection(mod.Section, section);
                }
                catch (Exceptions.AlreadyConvertedException ex)
                {
                    this.Errors.Add(ex.Message);
                    this.ErrorFlag = true;
                    continue;
                }
                catch
                {
                    // Any other failure is recorded with the modification's first new line, when
                    // it has one, to identify it, and the loop continues.
                    string msg = "Could not modify an item. ";
                    if (mod.NewLines.Count > 0)
                    {
                        msg += "The modification starting with : \n";
                        msg += (string)mod.NewLines[0];
                        msg += "Could not be made.\n";
                    }
                    this.Errors.Add(msg);
                    this.ErrorFlag = true;
                }
            }
        }

        
        internal void GetReportAttributes()
        {
            // FindTitleID runs first because FindTableType passes the original ID to
            // GetFunctionVariable; SetVariables runs last because it reads every field the earlier
            // steps filled.
            this.FindTitleID();

            // From NAV7 the table comes from the first dataset item; earlier versions use the
            // first data item.
            if (this.reader.Version >= Constants.NavVersionNumber.NAV7)
            {
                ArrayList firstDataSetItem = this.GetFirstDataSetItem();
                this.FindTableType(firstDataSetItem);
            }
            else
            {
                DataItem firstNAVItem = this.GetFirstDataItem();
                this.FindTableType(firstNAVItem);
                this.FindRecordVar(firstNAVItem);
            }

            this.FindReportType();
            this.FindProcessingOnly();
    
            if (this.reader.Version >= Constants.NavVersionNumber.NAV7)
            {
                // Only NAV7 and later compute copyLoopIndent; for older versions it stays null
                // when it is stored in the variables.
                this.GetNAV7CopyLoopExpr();
                this.GetCopyLoopIndentationPlusOne();
            }
            else
            {
                this.GetCopyLoopExpr();
            }

            this.SetDateTime();
            this.SetVariables();
        }

        private void GetCopyLoopExpr()
        {
            // The default "1" is kept when there are no data items or none of them has
            // DataItemVarName CopyLoop.
            this.copyLoopExpr = "1";
            
            DataItemSection dataitems = this.reader.DataItems;
            if(dataitems == null)
            {
                return;
            }

            // The lookbehind rejects a match with // anywhere earlier on the line, so
            // commented-out properties are ignored; the value is any text up to a semicolon.
            string regEx = @"(?<!//.*)\s*DataItemVarName\s*=\s*.+\s*;";

            Regex dataItemvarReg = new Regex(regEx);

            // Every data item is searched, not just the first, and the first one named CopyLoop
            // ends the search.
            foreach (DataItem item in dataitems.CodeLines)
            {
                ArrayList propertiesLines = item.Properties;
                if (propertiesLines == null || propertiesLines.Count == 0)
                    continue;

                string dataItemVarName = string.Empty;

                foreach (string prop in propertiesLines)
                {
                    if (dataItemvarReg.IsMatch(prop))
                    {
                        dataItemVarName = prop;
                        break;
                    }
                }

                if (dataItemVarName == string.Empty)
                    continue;

                // The text between the equals sign and the semicolon is compared exactly, so
                // 'DataItemVarName=CopyLoop;' yields "CopyLoop.Number".
                dataItemVarName = Structure.GetInfoAfter("=", dataItemVarName);
                dataItemVarName = Structure.GetInfoBefore(";", dataItemVarName);
                if (dataItemVarName == "CopyLoop")
                {
                    this.copyLoopExpr = "CopyLoop.Number";
                    break;
                }
            }
        }

        private void GetNAV7CopyLoopExpr()
        {
            this.copyLoopExpr = "1";

            DataSetSection dataset = this.reader.DataSet;
            if (dataset == null)
            {
                return;
            }

            // Only the first line of each dataset item is checked, and any line that contains
            // CopyLoop as a substring counts.
            foreach (ArrayList item in dataset.CodeLines)
            {
                string dataItemName = (string)item[0];
                if(dataItemName.Contains("CopyLoop"))
                {
                    this.copyLoopExpr = "CopyLoop.Number";
                    break;
                }
            }
        }

        private void GetCopyLoopIndentationPlusOne()
        {
            this.copyLoopIndent = "1";

            // The line must hold optional digits, a semicolon, a single indentation digit, then
            // DataItem and CopyLoop, each followed by a semicolon. For '    ;1
            // ;DataItem;CopyLoop  ;' group 1 is "1", so copyLoopIndent becomes "2".
            string pattern = @"^\s*\d*\s*;\s*(\d)\s*;\s*DataItem\s*;\s*CopyLoop\s*;$";
            Regex regEx = new Regex(pattern, RegexOptions.Compiled);

            DataSetSection dataset = this.reader.DataSet;
            if(dataset == null)
            {
                return;
            }

            foreach (ArrayList item in dataset.CodeLines)
            {
                string dataItemName = (string)item[0];
                // Only the first line containing CopyLoop is examined; unless the pattern matches
                // it exactly once, an exception is thrown that ends GetReportAttributes.
                if(dataItemName.Contains("CopyLoop"))
                {
                    MatchCollection colMatches = regEx.Matches(dataItemName);
                    if (colMatches.Count == 1)
                    {
                        Match myMatch = colMatches[0];
                        if (myMatch.Groups.Count == 2)
                            this.copyLoopIndent = Convert.ToString(int.Parse(myMatch.Groups[1].Value) + 1);
                        else
                            throw new Exception("Problem with PageLoop format");
                    }
                    else
                        throw new Exception("Problem with PageLoop format");
                    break;
                }
            }
        }

        /// <summary>
        /// Find NAV report ID and title
        /// </summary>
        private void FindTitleID()
        {
            string reportHeader = string.Empty;
            ArrayList arList = this.reader.ReportHeader.CodeLines;

            // The header lines are joined with spaces, so the ID and title can be cut from one
            // string even when they span several lines.
            foreach (string s in arList)
                reportHeader = reportHeader + s + " ";

            /// Remove "OBJECT" and "Report" literals
            reportHeader = Structure.GetInfoAfter("OBJECT", reportHeader).Trim();
            reportHeader = Structure.GetInfoAfter("Report", reportHeader).Trim();

            /// Split id + report name
            string reportId = Structure.GetInfoBefore(" ", reportHeader);

            /// remember the original attributes
            this.orgTitle = Structure.GetInfoAfter(" ", reportHeader);

            /// Store the original report ID 
            try
            {
                // A non-numeric ID makes Convert.ToInt32 throw, and orgID becomes -1 while the
                // title is still kept.
                this.orgID = Convert.ToInt32(reportId);
            }
            catch
            {
                this.orgID = -1;
            }
        }

        private void FindProcessingOnly()
        {
            try
            {
                ArrayList propertiesLines = this.reader.Properties.CodeLines;

                // Matches an uncommented ProcessingOnly = Yes with any spacing; the first match
                // ends the scan.
                string regEx = @"(?<!//.*)\s*ProcessingOnly\s*=\s*Yes\s*";
                Regex pro = new Regex(regEx);
                foreach (string candidateLine in propertiesLines)
                {
                    if( pro.IsMatch(candidateLine) )
                    {
                        this.isProcessingOnly = true;
                        return;
                    }
                }

                this.isProcessingOnly = false;
            }
            catch
            {
                // Any failure while reading the properties, such as a missing section, is treated
                // as not processing-only.
                this.isProcessingOnly = false;
            }
        }
        
        /// <summary>
        /// Locate the recordvariable name
        /// </summary>
        private void FindRecordVar(DataItem firstNAVItem)
        {
            ArrayList item;
            string dataItemVarName = string.Empty;

            try
            {
                item = firstNAVItem.Properties;
                if (item == null)
                    return;

                string regEx = @"(?<!//.*)\s*DataItemVarName\s*=\s*.+\s*;";

                Regex dataItemvarReg = new Regex(regEx);

                foreach (string prop in item)
                {
                    if (dataItemvarReg.IsMatch(prop))
                    {
                        dataItemVarName = prop;
                        break;
                    }
                }

                dataItemVarName = Structure.GetInfoAfter("=", dataItemVarName);
                dataItemVarName = Structure.GetInfoBefore(";", dataItemVarName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Locate the first DataItem for compatibility with versions earlier than NAV 70
        /// </summary>
        /// <returns>The first dataitem</returns>
        private DataItem GetFirstDataItem()
        {
            try 
            {
                DataItemSection dataItems = this.reader.DataItems;
                if (dataItems == null)
                    throw new Exception();

                // An empty or missing section makes this step throw, and a bare Exception reaches
                // the caller of GetReportAttributes.
                DataItem firstDataItem = (DataItem)dataItems.CodeLines[0];

                // The loop continues while items have indent 0 and stops at the first indented
                // one, so the result is the last top-level item before a child. With indents 0, 0,
                // 1 it is the item at index 1; with 0, 1 it is index 0.
                for(int i = 1; i < dataItems.CodeLines.Count; i++)
                {
                    DataItem dataItem = (DataItem)dataItems.CodeLines[i];
                    int indent = dataItem.GetDataItemIndent();
                    if (indent != 0)
                        break;
                    firstDataItem = dataItem;
                }
                return firstDataItem;
            }
            catch 
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Locate the first DataItem for compatibility with versions 70 and up
        /// </summary>
        /// <returns>The first dataitem</returns>
        private ArrayList GetFirstDataSetItem()
        {
            DataSetSection dataSet = this.reader.DataSet;
            // Each dataset item is a list of lines; the first item is returned without checks, so
            // an empty or missing dataset throws here.
            return (ArrayList)dataSet.CodeLines[0];
        }

        /// <summary>
        /// Locate the table ID of the NAV report and use this ID to find the matching function name
        /// </summary>
        /// <param name="firstNAVItem">The first DataItem used as source for findings</param>
        private void FindTableType(DataItem firstNAVItem)
        {
            try
            {
                string result = string.Empty;
                bool found = false;

                // Requires an uncommented DataItemTable=Table<digits>; line, and only the first
                // match is used.
                string regEx = @"(?<!//.*)\s*DataItemTable\s*=\s*Table\d+\s*;";

                Regex dataItemTable = new Regex(regEx);


                foreach (string prop in firstNAVItem.Properties)
                {
                    if (dataItemTable.IsMatch(prop))
                    {
                        // LastIndexOf finds the 'Table' before the digits, not the one inside
                        // 'DataItemTable', so 'DataItemTable=Table36;' leaves 'Table36;' and then
                        // the number 36 between it and the semicolon.
                        result = prop.Substring(prop.LastIndexOf("Table"));
                        result = Structure.GetInfoAfter("Table", result);
                        result = Structure.GetInfoBefore(";", result);
                        found = true;
                        break;
                    }
                }

                if (found == false)
                    throw new Exception();
                
                this.tableNumber = Convert.ToInt32(result);
            }
            catch
            {
                // A missing match or a number that cannot be parsed produces the same report-type
                // message.
                throw new Exception
                    ("Could not find report type. Modifications cannot be made");
            }

            try
            {
                // The record variable is looked up from the table number and the original report
                // ID, which is why FindTitleID must run before this method.
                Structure.GetFunctionVariable(this.tableNumber, this.OrgID, out this.recordVariable);
            }
            catch
            {
                throw new Exception
                    ("Could not match table number with listed tables in this report. Please refer to Help > README to manually list your table");
            }
        }

        
        /// <summary>
        /// Locate the table ID of the NAV report and use this ID to find the matching function name
        /// </summary>
        /// <param name="firstDataSetItem">The first DataSet item used as source for findings</param>
        private void FindTableType(ArrayList firstDataSetItem)
        {
            try
            {
                string result = string.Empty;
                bool found = false;

                // Same search and lookup as the data-item overload, but over the lines of the
                // first dataset item.
                string regEx = @"(?<!//.*)\s*DataItemTable\s*=\s*Table\d+\s*;";

                Regex dataItemTable = new Regex(regEx);


                foreach (string prop in firstDataSetItem)
                {
                    if (dataItemTable.IsMatch(prop))
                    {
                        result = prop.Substring(prop.LastIndexOf("Table"));
                        result = Structure.GetInfoAfter("Table", result);
                        result = Structure.GetInfoBefore(";", result);
                        found = true;
                        break;
                    }
                }

                if (found == false)
                    throw new Exception();

                this.tableNumber = Convert.ToInt32(result);
            }
            catch
            {
                throw new Exception
                    ("Could not find report type. Modifications cannot be made");
            }

            try
            {
                Structure.GetFunctionVariable(this.tableNumber, this.OrgID, out this.recordVariable);
            }
            catch
            {
                throw new Exception
                    ("Could not match table number with listed tables in this report. Please refer to Help > README to manually list your table");
            }
        }
        
        /// <summary>
        /// Locate the report type and decide which modifications should be enabled.
        /// All reports are currently the same type.
        /// </summary>
        private void FindReportType()
        {
            // repType decides which modification file LoadModifications loads; here it is always
            // NORMAL.
            this.repType = Structure.REPORT_TYPE.NORMAL;
        }

        /// <summary>
        /// Get current system Date and System Time.
        /// Store date and time variables for later use in modifications
        /// </summary>
        private void SetDateTime()
        {
            DateTime now = System.DateTime.Now;

            // The date uses the current culture's short date format; the time is built as
            // zero-padded 24-hour HH:mm:ss, so 9:05:03 becomes "09:05:03".
            this.dateNow = now.Date.ToShortDateString();
            this.timeNow = now.Hour.ToString().PadLeft(2, '0');
            this.timeNow = this.timeNow + ":" + now.Minute.ToString().PadLeft(2, '0');
            this.timeNow = this.timeNow + ":" + now.Second.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// Define various variables to be used in the modifications applied to NAV reports
        /// </summary>
        private void SetVariables()
        {
            // Hashtable.Add throws on an existing key, so SetVariables, and with it
            // GetReportAttributes, can run only once per parser.
            this.variables.Add("DateNow", this.dateNow);
            this.variables.Add("ID", this.id.ToString());
            this.variables.Add("RecordVariable", this.recordVariable);
            this.variables.Add("TimeNow", this.timeNow);
            this.variables.Add("Title", this.title);
            this.variables.Add("CopyLoopExpr", this.copyLoopExpr);
            this.variables.Add("CopyLoopIndent", this.copyLoopIndent);
            this.variables.Add("MajorVersionNumber", this.GetMajorVersion().ToString());
            this.variables.Add("MinorVersionNumber", this.GetMinorVersion().ToString());
        }

        public int GetMajorVersion()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName name = assembly.GetName();

            Version version = name.Version;
            return version.Major;
        }

        public int GetMinorVersion()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName name = assembly.GetName();

            Version version = name.Version;
            return version.Minor;
        }

        #region Properties
        /// <summary>
        /// Original report ID
        /// </summary>
        internal int OrgID
        {
            get { return this.orgID; }
        }

        /// <summary>
        /// Report caption title
        /// </summary>
        internal string OrgTitle
        {
            get { return this.orgTitle; }
        }

        /// <summary>
        /// New report ID. 
        /// </summary>
        internal Int64 ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Report caption title
        /// </summary>
        internal string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        /// <summary>
        /// Is the report a 'processing only' report
        /// </summary>
        internal bool IsProcessingOnly
        {
            get { return this.isProcessingOnly; }
        }

        /// <summary>
        /// ReportReader input property. This points to an reader object where 
        /// the report has been opened but not read
        /// </summary>
        internal ReportReader Input
        {
            // Replaces the reader whose sections all other methods read; GetBasicInfo sets it
            // before GetReportAttributes.
            set { this.reader = value; }
        }
        #endregion Properties
    }
}
