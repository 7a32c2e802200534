namespace NAVReportModifier
{
    using System;
    using System.Collections;

    /// <summary>
    /// Reads a report text export section by section, in file order. Each reader consumes lines
    /// from input and leaves the rest of its last line in pendingLine for the next reader, so the
    /// call order must match the order of the sections in the file.
    /// </summary>
    class ReportReader
    {
        #region Private Variables

        Reader input;
        /// <summary>
        /// This holds the unconsumed text after the last delimiter handled on the current line.
        /// Every reader starts from it, which lets several blocks share one line. When it is empty,
        /// the next reader works from a freshly read line.
        /// </summary>
        string pendingLine;
        // Sections of the report
        HeaderSection reportHeader;
        ObjPropSection objectProperties;
        PropertiesSection properties;
        DataItemSection dataItems;
        DataSetSection dataSet;
        ReqFormSection requestForm;
        ReqPageSection requestPage;
        LabelsSection labels;
        CodeSection code;
        RDLDataSection rdlData;
        /// <summary>
        /// This decides which optional sections are read. Data items and request form are read
        /// below NAV7, request page and RDL data from NAV6, and dataset and labels from NAV7.
        /// </summary>
        Constants.NavVersionNumber NAVVersion;

        #endregion


        #region Constructors

        /// <summary>
        /// Constructor to be used when no report has to be opened from a file
        /// </summary>
        internal ReportReader()
        {
            // This instance is fed through GetDataItemFrom. NAVVersion stays at the enum's default
            // value.
            this.input = new ArrayReader();
            this.pendingLine = string.Empty;

            this.reportHeader = new HeaderSection();
            this.objectProperties = new ObjPropSection();
            this.properties = new PropertiesSection();
            this.dataItems = new DataItemSection();
            this.dataSet = new DataSetSection();
            this.requestForm = new ReqFormSection();
            this.requestPage = new ReqPageSection();
            this.labels = new LabelsSection();
            this.code = new CodeSection();
            this.rdlData = new RDLDataSection();
        }

        /// <summary>
        /// Constructor to be used when report can be opened from a file
        /// </summary>
        /// <param name="inputFile"></param>
        /// <param name="NAVVersion"></param>
        internal ReportReader(string inputFile, Constants.NavVersionNumber NAVVersion)
        {
            // NAVVersion decides which optional sections ReadReportSections expects.
            this.input = new FileReader(inputFile);
            this.pendingLine = string.Empty;

            this.reportHeader = new HeaderSection();
            this.objectProperties = new ObjPropSection();
            this.properties = new PropertiesSection();
            this.dataSet = new DataSetSection();
            this.dataItems = new DataItemSection();
            this.requestForm = new ReqFormSection();
            this.requestPage = new ReqPageSection();
            this.labels = new LabelsSection();
            this.code = new CodeSection();
            this.rdlData = new RDLDataSection();
            this.NAVVersion = NAVVersion;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Opens Report file for reading
        /// </summary>
        internal void OpenReport()
        {
            this.input.OpenReportFile();
        }

        /// <summary>
        /// Read Actual Code from open report file
        /// </summary>
        /// <returns></returns>
        internal void ReadReportSections()
        {
            // Read Report Header
            this.reportHeader.CodeLines = GetReportHeader();

            // Read Object Properties
            this.objectProperties.CodeLines = GetObjectProperties();

            // Read Properties
            this.properties.CodeLines = GetProperties();

            // Read DataItems and Sections from Dataitems section or Dataset and Sections from Dataset section
            if (NAVVersion >= Constants.NavVersionNumber.NAV7)
            {
                // From NAV7 on, the dataset replaces both the data items and the request form.
                // This branch must match the file, since ReadToSectionContent throws when it meets
                // a different known section first.
                this.dataSet.CodeLines = GetDataSet();
            }
            else
            {
                this.dataItems.CodeLines = GetDataItems();
                this.requestForm.CodeLines = GetRequestForm();
            }

            // Read Request Page only for NAV 2009 or greater
            if (NAVVersion >= Constants.NavVersionNumber.NAV6)
            {
                this.requestPage.CodeLines = this.GetRequestPage();
            }

            // Read Labels for NAV 2013 or greater
            if (NAVVersion >= Constants.NavVersionNumber.NAV7)
            {
                this.labels.CodeLines = GetLabels();
            }

            // Read Code
            this.code.CodeLines = GetCode();

            // Read RDLData only for NAV 2009 or greater
            if (NAVVersion >= Constants.NavVersionNumber.NAV6)
            {
                this.rdlData.CodeLines = GetRDLData();
            }

            // After the last section, the object's own closing "}" is consumed before the file is
            // closed.
            ConsumeSectionEnd();

            // Close File
            this.input.CloseReportFile();
        }

        /// <summary>
        /// Unknown enum values throw. Sections not read for this version are returned as the
        /// constructor created them.
        /// </summary>
        internal ReportSection GetSection(Structure.SECTION section)
        {
            switch (section)
            {
                case Structure.SECTION.HEADER:
                    return this.reportHeader;

                case Structure.SECTION.OBJECT_PROPERTIES:
                    return this.objectProperties;

                case Structure.SECTION.PROPERTIES:
                    return this.properties;

                case Structure.SECTION.DATAITEMS:
                    return this.dataItems;

                case Structure.SECTION.DATASET:
                    return this.dataSet;

                case Structure.SECTION.REQUESTFORM:
                    return this.requestForm;

                case Structure.SECTION.REQUESTPAGE:
                    return this.requestPage;

                case Structure.SECTION.LABELS:
                    return this.labels;

                case Structure.SECTION.CODE:
                    return this.code;

                case Structure.SECTION.RDLDATA:
                    return this.rdlData;

                default:
                    throw new Exception("No such section");
            }
        }

        /// <summary>
        /// Each case casts newCode to that section's type, so an object of another section type
        /// throws InvalidCastException.
        /// </summary>
        internal void SetSection(Structure.SECTION section, ReportSection newCode)
        {
            switch (section)
            {
                case Structure.SECTION.HEADER:
                    this.reportHeader = (HeaderSection)newCode;
                    return;

                case Structure.SECTION.OBJECT_PROPERTIES:
                    this.objectProperties = (ObjPropSection)newCode;
                    return;

                case Structure.SECTION.PROPERTIES:
                    this.properties = (PropertiesSection)newCode;
                    return;

                case Structure.SECTION.DATAITEMS:
                    this.dataItems = (DataItemSection)newCode;
                    return;

                case Structure.SECTION.REQUESTFORM:
                    this.requestForm = (ReqFormSection)newCode;
                    return;

                case Structure.SECTION.REQUESTPAGE:
                    this.requestPage = (ReqPageSection)newCode;
                    return;

                case Structure.SECTION.CODE:
                    this.code = (CodeSection)newCode;
                    return;

                case Structure.SECTION.RDLDATA:
                    this.rdlData = (RDLDataSection)newCode;
                    return;

                case Structure.SECTION.DATASET:
                    this.dataSet = (DataSetSection)newCode;
                    return;

                case Structure.SECTION.LABELS:
                    this.labels = (LabelsSection)newCode;
                    return;

                default:
                    throw new Exception("No such section");
            }
        }

        /// <summary>
        /// Generate a DataItem from given lines
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        internal DataItem GetDataItemFrom(ArrayList content)
        {
            // The cast below works only for an instance built with the parameterless constructor.
            // An instance built over a file holds a FileReader, and the cast throws
            // InvalidCastException. pendingLine is not reset, so leftover text from an earlier
            // read is scanned before the new content. No closing brace is consumed here.
            DataItem newDataItem = new DataItem();

            ((ArrayReader)this.input).SetSource(content);
            newDataItem.Properties = GetProperties();
            newDataItem.Sections = GetSections();

            return newDataItem;
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Read Report Header from report
        /// </summary>
        /// <returns>Report Header of report</returns>
        private ArrayList GetReportHeader()
        {
            string line = string.Empty;
            ArrayList rHeader = new ArrayList();

            // Everything before the first valid "{" is header. Only exactly empty lines are
            // skipped, so whitespace-only lines are kept. The text after the brace becomes pending
            // and is where the OBJECT-PROPERTIES tag is searched first.
            while (!this.input.EndOfReport())
            {
                line = this.input.ReadLine();

                if (line.Contains("{") && IsValidTag(line, "{"))      // SECTION END
                {
                    string preCommentString = Structure.GetInfoBefore("{", line);

                    // If any report header lies before report header seperator
                    if (preCommentString != string.Empty)
                    {
                        rHeader.Add(preCommentString);
                    }

                    // Save remaining line for next section
                    this.pendingLine = Structure.GetInfoAfter("{", line);

                    break;
                }
                else if (line != string.Empty)
                {
                    rHeader.Add(line);
                }
            }

            return rHeader;
        }

        /// <summary>
        /// Read Object Properties from report
        /// </summary>
        /// <returns>Object Properties of report</returns>
        private ArrayList GetObjectProperties()
        {
            string line = this.pendingLine;
            ArrayList objProps = new ArrayList();

            ReadToSectionContent("OBJECT-PROPERTIES", line);

            // Read again because ReadToSectionContent moved pendingLine past the opening "{".
            line = this.pendingLine;
            while (!this.input.EndOfReport())
            {
                // No nesting is tracked here, so the first valid "}" ends the block.
                if (line.Contains("}") && IsValidTag(line, "}"))      // SECTION END
                {
                    string preCommentString = Structure.GetInfoBefore("}", line);

                    // If any text lies between object properties start and object properties seperator
                    if (preCommentString != string.Empty)
                    {
                        objProps.Add(preCommentString);
                    }

                    // Save remaining line for next section
                    preCommentString = Structure.GetInfoAfter("}", line);
                    this.pendingLine = preCommentString;

                    break;
                }
                else if (line.Trim() != string.Empty)
                {
                    objProps.Add(line);
                }

                line = this.input.ReadLine();
            }

            return objProps;
        }

        /// <summary>
        /// Read Properties from report
        /// </summary>
        /// <returns>Properties of report</returns>
        private ArrayList GetProperties()
        {
            string line = this.pendingLine;
            ArrayList properties = new ArrayList();
            // Level 1 stands for the "{" already consumed by ReadToSectionContent. Unlike
            // IsBlockEnd, the counting here does not use IsValidTag, so braces inside quotes or
            // after "//" still move the level. A line holding both "{" and "}" leaves it
            // unchanged. This reader also serves data items, sections and request form and page,
            // and each needs its own PROPERTIES header.
            int hierarchyLevel = 1;

            ReadToSectionContent("PROPERTIES", line);

            line = this.pendingLine;
            while (!this.input.EndOfReport())
            {
                if (line.Contains("{"))
                {
                    hierarchyLevel++;
                }

                if (line.Contains("}"))
                {
                    hierarchyLevel--;
                }

                // The block ends only when the level is 0 and the same line holds a valid "}". The
                // text before that brace is kept only if it is not blank.
                if (line.Contains("}") && IsValidTag(line, "}") && hierarchyLevel == 0)      // SECTION END
                {
                    string preCommentString = Structure.GetInfoBefore("}", line);

                    // If any text lies between properties start and properties seperator
                    if (preCommentString.Trim() != string.Empty)
                    {
                        properties.Add(preCommentString);
                    }

                    // Save remaining line for next section
                    preCommentString = Structure.GetInfoAfter("}", line);
                    this.pendingLine = preCommentString;

                    break;
                }
                else if (line.Trim() != string.Empty)
                {
                    properties.Add(line);
                }

                line = this.input.ReadLine();
            }

            return properties;
        }

        /// <summary>
        /// Read DataItems in report
        /// </summary>
        /// <returns></returns>
        private ArrayList GetDataItems()
        {
            string line = this.pendingLine;
            ArrayList dItems = new ArrayList();

            ReadToSectionContent("DATAITEMS", line);

            while (!this.input.EndOfReport())
            {
                // Each valid "{" opens one data item, which GetNextDataItem parses completely. A
                // valid "}" on a line without a valid "{" closes the DATAITEMS block.
                if (line.Contains("{") && IsValidTag(line, "{"))      // NEW DATAITEM
                {
                    // Save remaining line
                    this.pendingLine = Structure.GetInfoAfter("{", line);

                    GetNextDataItem(ref dItems);

                    line = this.pendingLine;

                    this.pendingLine = Structure.GetInfoAfter("}", line);
                }
                else if (line.Contains("}") && IsValidTag(line, "}"))
                {
                    // Save remaining line in pending line
                    this.pendingLine = Structure.GetInfoAfter("}", line);

                    break;
                }

                // Non-empty pending text is processed before a new line is read, so an item end
                // and the next item start on one line are both seen.
                if (this.pendingLine == string.Empty)
                {
                    line = this.input.ReadLine();
                }
                else
                {
                    line = this.pendingLine;
                }
            }

            return dItems;
        }

        /// <summary>
        /// Returns a data item with its properties and sections
        /// Saves unread line in pending line
        /// </summary>
        /// <param name="dItems"></param>
        private void GetNextDataItem(ref ArrayList dItems)
        {
            // A data item is a PROPERTIES block, then a SECTIONS block, then its own "}", in that
            // order.
            DataItem newDataItem = new DataItem();

            // read properties
            newDataItem.Properties = GetProperties();

            // read sections
            newDataItem.Sections = GetSections();

            // Consume data item end
            ConsumeSectionEnd();

            // Add new data item to data items
            dItems.Add(newDataItem);
        }

        /// <summary>
        /// Read DataSet in report
        /// </summary>
        /// <returns>DataSet</returns>
        private ArrayList GetDataSet()
        {
            // Unlike data items, dataset entries are kept as raw line lists, one ArrayList of
            // strings per braced entry.
            string line = this.pendingLine;
            ArrayList dSets = new ArrayList();

            ReadToSectionContent("DATASET", line);

            while (!this.input.EndOfReport())
            {
                if (line.Contains("{") && IsValidTag(line, "{"))      // NEW DATAITEM
                {
                    // Save remaining line
                    this.pendingLine = Structure.GetInfoAfter("{", line);

                    // Get Next Section
                    GetNextDataSetItem(ref dSets);
                }
                else if (line.Contains("}") && IsValidTag(line, "}"))
                {
                    // Save remaining line in pending line
                    this.pendingLine = Structure.GetInfoAfter("}", line);

                    break;
                }

                if (this.pendingLine == string.Empty)
                {
                    line = this.input.ReadLine();
                }
                else
                {
                    line = this.pendingLine;
                }
            }

            return dSets;
        }

        /// <summary>
        /// Returns a data item with its properties and sections
        /// Saves unread line in pending line
        /// </summary>
        /// <param name="DataSetItems"></param>
        private void GetNextDataSetItem(ref ArrayList DataSetItems)
        {
            string line = this.pendingLine;
            ArrayList dataSetItem = new ArrayList();
            // Level 1 is the entry's opening "{". Nested braces keep the entry open until they
            // balance. The text before the closing "}" is kept, and the text after it becomes
            // pending.
            int hierarchyLevel = 1;

            while (!this.input.EndOfReport())
            {
                if (IsBlockEnd(line, ref hierarchyLevel))      // SECTION END
                {
                    string preCommentString = Structure.GetInfoBefore("}", line);

                    // If any text lies between dataitem's start and dataitem's seperator
                    if (preCommentString != string.Empty)
                    {
                        dataSetItem.Add(preCommentString);
                    }

                    // Save remaining line for next section
                    preCommentString = Structure.GetInfoAfter("}", line);
                    this.pendingLine = preCommentString;

                    break;
                }
                else if (line != string.Empty)
                {
                    dataSetItem.Add(line);
                }

                line = this.input.ReadLine();
            }

            DataSetItems.Add(dataSetItem);
        }

        /// <summary>
        /// Read Request Form in report
        /// </summary>
        /// <returns>Request Form</returns>
        private ArrayList GetRequestForm()
        {
            string line = this.pendingLine;

            ArrayList rForm = new ArrayList();
            // The result holds a single RequestForm. Its controls stay raw line lists because
            // forSection is false.
            RequestForm requestForm = new RequestForm();

            ReadToSectionContent("REQUESTFORM", line);

            requestForm.Properties = GetProperties();

            requestForm.Controls = GetControls(false);

            ConsumeSectionEnd();

            rForm.Add(requestForm);

            return rForm;
        }

        /// <summary>
        /// Read Request Page in report
        /// </summary>
        /// <returns>Request Page</returns>
        private ArrayList GetRequestPage()
        {
            string line = this.pendingLine;

            ArrayList rPage = new ArrayList();
            // This has the same shape as the request form: one object, with controls as raw line
            // lists.
            RequestPage requestPage = new RequestPage();

            ReadToSectionContent("REQUESTPAGE", line);

            requestPage.Properties = GetProperties();

            requestPage.Controls = GetControls(false);

            ConsumeSectionEnd();

            rPage.Add(requestPage);

            return rPage;
        }

        /// <summary>
        /// Read Labels in report
        /// </summary>
        /// <returns>Labels</returns>
        private ArrayList GetLabels()
        {
            string line = this.pendingLine;
            ArrayList labels = new ArrayList();
            // The closing line is not added to the list, and pendingLine is not updated, so any
            // text after the closing "}" is not carried forward.
            int hierarchyLevel = 1;

            ReadToSectionContent("LABELS", line);

            while (!this.input.EndOfReport())
            {
                if (IsBlockEnd(line, ref hierarchyLevel))
                {
                    break;
                }
                if (line != string.Empty)
                {
                    labels.Add(line);
                }

                line = this.input.ReadLine();
            }

            // A level above 0 here means the input ended before the block closed.
            if (hierarchyLevel != 0)
            {
                throw new Exception("Invalid Labels Section");
            }

            return labels;
        }


        /// <summary>
        /// Read Code in report
        /// </summary>
        /// <returns>Code</returns>
        private ArrayList GetCode()
        {
            string line = this.pendingLine;
            ArrayList coding = new ArrayList();

            // Global variables are read first. They stop at the first PROCEDURE, BEGIN or block
            // end, and that line is left for GetProcedures.
            Code code = new Code();

            ReadToSectionContent("CODE", line);

            // Get Global Variable
            code.GlobalVariables = GetGlobalVariables();

            // Get Procedures
            code.Procedures = GetProcedures();

            coding.Add(code);

            // Consume code end, if any
            ConsumeSectionEnd();

            return coding;
        }

        /// <summary>
        /// Gets all procedures
        /// </summary>
        /// <returns>Procedures text</returns>
        private ArrayList GetProcedures()
        {
            string line = this.pendingLine;
            ArrayList procedures = new ArrayList();
            // Level 1 is the CODE block's "{". Lines before the first procedure, such as a main
            // BEGIN ... END., are kept as they are.
            int hierarchyLevel = 1;

            while (!this.input.EndOfReport())
            {
                // PROCEDURE
                if ((line.Contains("PROCEDURE") && IsValidTag(line, "PROCEDURE")) || (line.Contains("LOCAL PROCEDURE") && IsValidTag(line, "LOCAL PROCEDURE")))
                {
                    // GetNextProcedure reads on to the end of the CODE block, so it is called once
                    // and collects every later procedure; the loop then stops.
                    this.pendingLine = line;
                    GetNextProcedure(ref procedures);
                    break;
                }
                if (IsBlockEnd(line, ref hierarchyLevel))
                {
                    procedures.Add(line);

                    // Only the line right after the closing "}" is checked for "END.", and it is
                    // added only if it holds it.
                    line = this.input.ReadLine();
                    if (line.Contains("END."))
                    {
                        procedures.Add(line);
                    }
                    break;
                }
                if (line.Contains("END.") && IsValidTag(line, "END."))
                {
                    // Add Last procedures
                    procedures.Add(line);
                    break;
                }

                // unmatched pending lines
                procedures.Add(line);

                line = this.input.ReadLine();
            }

            return procedures;
        }

        /// <summary>
        /// Gets the next procedure text
        /// </summary>
        /// <param name="procedures"></param>
        private void GetNextProcedure(ref ArrayList procedures)
        {
            string line = this.pendingLine;
            int hierarchyLevel = 1;

            while (!this.input.EndOfReport())
            {
                if (IsBlockEnd(line, ref hierarchyLevel))
                {
                    procedures.Add(line);

                    // The line after the closing "}" is added only when it holds "END.". Either
                    // way it is left in pendingLine.
                    line = this.input.ReadLine();
                    if (line.Contains("END."))
                    {
                        procedures.Add(line);
                    }
                    break;
                }
                if (line.Contains("END.") && IsValidTag(line, "END."))
                {
                    // Add Last procedures
                    procedures.Add(line);
                    break;
                }

                procedures.Add(line);
                line = this.input.ReadLine();
            }

            // When the loop stops on "END.", that line is both added and left pending.
            this.pendingLine = line;
        }

        /// <summary>
        /// Get Global Variables
        /// </summary>
        /// <returns>Globel Variables</returns>
        private ArrayList GetGlobalVariables()
        {
            string line = this.pendingLine;
            ArrayList gVariable = new ArrayList();
            bool varFlag = false;
            // Lines are collected only after a valid VAR. The stop line is left whole in
            // pendingLine, not just its remainder, so GetProcedures reads it again.
            int hierarchyLevel = 1;

            while (!this.input.EndOfReport())
            {
                // Block end is tested first, so a valid "}" wins over a keyword on the same line.
                if (IsBlockEnd(line, ref hierarchyLevel))
                {
                    // Get Text of BEGIN line just read
                    string preString = Structure.GetInfoBefore("}", line);

                    if (preString.Trim() != string.Empty)
                    {

                        if (varFlag)
                        {
                            // Between VAR and BEGIN
                            gVariable.Add(preString);
                        }
                    }

                    this.pendingLine = line;
                    break;
                }
                // LOCAL PROCEDURE is tested before PROCEDURE so the kept text excludes the
                // keyword. For "x; LOCAL PROCEDURE F@1();" the kept text is "x; " rather than "x;
                // LOCAL ".
                if (line.Contains("LOCAL PROCEDURE") && IsValidTag(line, "LOCAL PROCEDURE"))
                {
                    // Get Text of LOCAL PROCEDURE line just read
                    string preString = Structure.GetInfoBefore("LOCAL PROCEDURE", line);

                    if (preString.Trim() != string.Empty)
                    {
                        if (varFlag)
                        {
                            // Between VAR and BEGIN
                            gVariable.Add(preString);
                        }
                    }

                    this.pendingLine = line;
                    break;
                }
                if (line.Contains("PROCEDURE") && IsValidTag(line, "PROCEDURE"))
                {
                    // Get Text of PROCEDURE line just read
                    string preString = Structure.GetInfoBefore("PROCEDURE", line);

                    if (preString.Trim() != string.Empty)
                    {
                        if (varFlag)
                        {
                            // Between VAR and BEGIN
                            gVariable.Add(preString);
                        }
                    }

                    this.pendingLine = line;
                    break;
                }
                if (line.Contains("BEGIN") && IsValidTag(line, "BEGIN"))
                {
                    // Get Text of BEGIN line just read
                    string preString = Structure.GetInfoBefore("BEGIN", line);

                    if (preString != string.Empty)
                    {
                        if (varFlag)
                        {
                            // Between VAR and BEGIN
                            gVariable.Add(preString);
                        }
                    }

                    this.pendingLine = line;
                    break;
                }
                else if (line.Contains("VAR") && IsValidTag(line, "VAR"))
                {
                    string afterString = Structure.GetInfoAfter("VAR", line);

                    // Without any text same line as VAR
                    if (afterString != string.Empty)
                    {
                        gVariable.Add(afterString);
                    }

                    varFlag = true;
                }
                else if (varFlag)
                {
                    if (line.Trim() != string.Empty)
                    {
                        gVariable.Add(line);
                    }
                }

                line = this.input.ReadLine();
            }

            return gVariable;
        }

        /// <summary>
        /// Reads RDLData
        /// </summary>
        /// <returns>RDL Data</returns>
        private ArrayList GetRDLData()
        {
            // Reading starts from an empty line, so the pendingLine left by earlier sections is
            // not searched for the RDLDATA tag.
            string line = string.Empty;
            ArrayList codelines = new ArrayList();

            ReadToSectionContent("RDLDATA", line);

            while (!this.input.EndOfReport())
            {
                line = this.input.ReadLine();

                // The line is upper-cased before the test, so lower-case letters in the line do
                // not prevent a match with upper-case footer text.
                if (line.ToUpper().Contains(Structure.RDLDataFooter))      // SECTION END
                {
                    break;
                }
                else if (line.Trim().Contains("}"))      // SECTION END
                {
                    // Any "}" ends the block here, with no IsValidTag check, so a brace inside
                    // quotes also ends it.
                    break;
                }
                else if (line != string.Empty)
                {
                    codelines.Add(line);
                }
            }

            // The line that ended the loop is dropped, so ConsumeSectionEnd needs a "}" on a later
            // line.
            ConsumeSectionEnd();

            return codelines;
        }

        /// <summary>
        /// Read Sections from DataItem section
        /// </summary>
        /// <returns>Sections</returns>
        private ArrayList GetSections()
        {
            string line = this.pendingLine;
            ArrayList sections = new ArrayList();

            ReadToSectionContent("SECTIONS", line);

            // Read again because ReadToSectionContent moved pendingLine past the SECTIONS "{".
            line = this.pendingLine;

            while (!this.input.EndOfReport())
            {
                // The loop has the same shape as GetDataItems: each valid "{" starts one section,
                // and pending text is handled before a new line is read.
                if (line.Contains("{") && IsValidTag(line, "{"))      // NEW DATAITEM
                {
                    // Save remaining line
                    this.pendingLine = Structure.GetInfoAfter("{", line);

                    // Get Next Section
                    GetNextSection(ref sections);

                    line = this.pendingLine;

                    // Consume data item end
                    this.pendingLine = Structure.GetInfoAfter("}", line);
                }
                else if (line.Contains("}") && IsValidTag(line, "}"))
                {
                    // Save remaining line in pending line
                    this.pendingLine = Structure.GetInfoAfter("}", line);

                    break;
                }

                if (this.pendingLine == string.Empty)
                {
                    line = this.input.ReadLine();
                }
                else
                {
                    line = this.pendingLine;
                }
            }

            return sections;
        }

        /// <summary>
        ///  Read Sections one by one
        /// </summary>
        /// <param name="sections">All the remaining sections</param>
        private void GetNextSection(ref ArrayList sections)
        {
            // A section is a PROPERTIES block, then a CONTROLS block, then its own "}".
            Section section = new Section();

            // read properties
            section.Properties = GetProperties();

            // read controls
            section.Controls = GetControls(true);

            // Consume section end
            ConsumeSectionEnd();

            // Add new data item to data items
            sections.Add(section);
        }

        /// <summary>
        /// Get Controls
        /// </summary>
        /// <param name="forSection">Is it for section</param>
        /// <returns>Pointer to Control</returns>
        private ArrayList GetControls(bool forSection)
        {
            string line = this.pendingLine;
            ArrayList controls = new ArrayList();

            ReadToSectionContent("CONTROLS", line);

            line = this.pendingLine;

            while (!this.input.EndOfReport())
            {
                if (line.Contains("{") && IsValidTag(line, "{"))      // NEW DATAITEM
                {
                    // Save remaining line
                    this.pendingLine = Structure.GetInfoAfter("{", line);

                    // Get Next Section
                    GetNextControl(ref controls, forSection);
                }
                else if (line.Contains("}") && IsValidTag(line, "}"))
                {
                    // Save remaining line in pending line
                    this.pendingLine = Structure.GetInfoAfter("}", line);

                    break;
                }

                if (this.pendingLine == string.Empty)
                {
                    line = this.input.ReadLine();
                }
                else
                {
                    line = this.pendingLine;
                }
            }

            return controls;
        }

        /// <summary>
        /// Gets the next control in the control section
        /// </summary>
        /// <param name="controls">Collection of controls</param>
        /// <param name="forSection">Are we setting controls for section</param>
        private void GetNextControl(ref ArrayList controls, bool forSection)
        {
            string line = this.pendingLine;
            ArrayList nextControl = new ArrayList();
            int hierarchyLevel = 1;

            while (!this.input.EndOfReport())
            {
                // Text before the closing "}" belongs to the control, and the text after it
                // becomes pending.
                if (IsBlockEnd(line, ref hierarchyLevel))      // SECTION END
                {
                    string preCommentString = Structure.GetInfoBefore("}", line);

                    // If any text lies between dataitem's start and dataitem's seperator
                    if (preCommentString != string.Empty)
                    {
                        nextControl.Add(preCommentString);
                    }

                    // Save remaining line for next section
                    preCommentString = Structure.GetInfoAfter("}", line);
                    this.pendingLine = preCommentString;

                    break;
                }
                else if (line != string.Empty)
                {
                    nextControl.Add(line);
                }

                line = this.input.ReadLine();
            }

            // Section controls are wrapped in SectionControl, while request form and page controls
            // stay raw line lists.
            if (forSection)
            {
                // Add new control to section controls collection
                controls.Add(new SectionControl(nextControl));
            }
            else
            {
                controls.Add(nextControl);
            }
        }

        /// <summary>
        /// Read Line until next section content start
        /// </summary>
        /// <param name="headerTag"></param>
        /// <param name="currentLine"></param>
        private void ReadToSectionContent(string headerTag, string currentLine)
        {
            // This works in two phases. It first finds headerTag, testing currentLine itself
            // before reading further. It then finds the first valid "{" after the tag, and
            // pendingLine gets the text after that brace. Any other known header met before
            // headerTag throws, because the sections are then out of order. headerTag is tested
            // first, so a line holding it is accepted even if it also holds another header.
            ArrayList tags = Structure.GetPossibleHeaders();

            while (!this.input.EndOfReport())
            {
                if (currentLine.Contains(headerTag) && IsValidTag(currentLine, headerTag))
                {
                    currentLine = Structure.GetInfoAfter(headerTag, currentLine);
                    // currentLine is a local copy, so callers must read this.pendingLine
                    // afterwards, not their own variable.
                    this.pendingLine = currentLine;
                    break;
                }

                foreach (string tag in tags)
                {
                    if (currentLine.Contains(tag) && IsValidTag(currentLine, tag))
                    {
                        throw new Exception("The report is not valid : An unexpected section appeared");
                    }
                }

                currentLine = this.input.ReadLine();
            }

            while (!this.input.EndOfReport())
            {
                if (currentLine.Contains("{") && IsValidTag(currentLine, "{"))      // SECTION START
                {
                    // Save remaining line for next section
                    currentLine = Structure.GetInfoAfter("{", currentLine);
                    this.pendingLine = currentLine;
                    break;
                }

                currentLine = this.input.ReadLine();
            }
        }

        /// <summary>
        /// Consumes Section End
        /// </summary>
        private void ConsumeSectionEnd()
        {
            // line starts empty, so pendingLine is never inspected and the "}" must be on a line
            // read from here on. The text after that brace becomes pendingLine.
            string line = string.Empty;

            while (!this.input.EndOfReport())
            {
                if (line.Contains("}") && IsValidTag(line, "}"))      // SECTION END
                {
                    // Save remaining line for next section
                    line = Structure.GetInfoAfter("}", line);
                    this.pendingLine = line;
                    break;
                }

                line = this.input.ReadLine();
            }
        }

        /// <summary>
        /// Check whether the tag found in report is apposite tag or in some comments
        /// </summary>
        /// <param name="currentLine"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private bool IsValidTag(string currentLine, string tag)
        {
            // A tag counts only if it is still present after the text from "//" on and any
            // double-quoted text are removed. For example, a "{" in `Caption="{";` or in `x := 1;
            // // {` makes this return false. The test is for presence anywhere in what remains,
            // not for one particular occurrence.
            if (currentLine.Contains("//"))
            {
                currentLine = Structure.GetInfoBefore("//", currentLine);
            }

            if (currentLine.Contains("\""))
            {
                currentLine = Structure.GetUnquotedInfo(currentLine);
            }

            return currentLine.Contains(tag);
        }

        /// <summary>
        /// Whether the line holds the "}" that closes the block, the braces of comments within it counted
        /// </summary>
        /// <param name="currentLine"></param>
        /// <param name="hierarchyLevel">Braces of the block open so far, 1 at its start</param>
        /// <returns></returns>
        private bool IsBlockEnd(string currentLine, ref int hierarchyLevel)
        {
            // Each line moves the level by at most one in each direction, however many braces it
            // holds. Starting at 1, a line "{ note }" goes to 2 and back to 1, so it is not the
            // end. A later "}" drops the level to 0 and returns true.
            if (currentLine.Contains("{") && IsValidTag(currentLine, "{"))
            {
                hierarchyLevel++;
            }

            // Because of the short-circuit, the level drops only when the line holds a valid "}".
            return currentLine.Contains("}") && IsValidTag(currentLine, "}") && --hierarchyLevel == 0;
        }

        #endregion

        #region Properties

        internal HeaderSection ReportHeader
        {
            get { return this.reportHeader; }
        }

        internal ObjPropSection ObjectProperties
        {
            get { return this.objectProperties; }
        }

        internal PropertiesSection Properties
        {
            get { return this.properties; }
        }

        internal DataItemSection DataItems
        {
            get { return this.dataItems; }
        }

        internal DataSetSection DataSet
        {
            get { return this.dataSet; }
        }

        internal ReqFormSection RequestForm
        {
            get { return this.requestForm; }
        }

        internal CodeSection Code
        {
            get { return this.code; }
        }

        internal Constants.NavVersionNumber Version
        {
            get { return this.NAVVersion; }
        }

        #endregion
    }
}
