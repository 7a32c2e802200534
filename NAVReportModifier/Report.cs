/*
 * Drives the conversion of one report text file into a modified copy. GetBasicInfo validates and
 * reads the original to return its ID and title, and returns false instead of throwing. The
 * conversion method builds a new validator, reader and parser and runs them in a fixed order:
 * validate, open, read sections, parse attributes, load modifications, apply them, write the
 * output. Status follows the stage in progress. Errors and ErrorFlag collect both a thrown failure
 * and modifications that failed one by one.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace NAVReportModifier
{
    public class Report : IReport
    {
        /// <summary>
        /// Constants
        /// </summary>
        public enum StatusList : int
        {
            /// <summary>
            /// Stages 1 to 7 are set in the order the conversion runs them; 10 marks success and -1
            /// a failure at any stage.
            /// </summary>
            OPENING_REPORT = 1,
            VALIDATING_REPORT = 2,
            READING_REPORT = 3,
            PARSING_REPORT = 4,
            LOADING_MODIFICATIONS = 5,
            APPLYING_MODIFICATIONS = 6,
            CREATING_OUTPUT = 7,
            REPORT_MODIFIED = 10,
            ERROR = -1
        }

        /// <summary>
        /// Members
        /// </summary>
        private StatusList status;
        private Validator reportValidator;
        private ReportReader reportReader;
        private ReportParser reportParser;
        private string orgReportFile;
        private string newReportFile;
        private Constants.NavVersionNumber NAVVersion;

        /// <summary>
        /// Set when the last conversion hit any error, even when it still returned true because
        /// only single modifications failed.
        /// </summary>
        public bool ErrorFlag;
        public ArrayList Errors;

        /// <summary>
        /// Public properties
        /// </summary>
        public StatusList Status
        {
            get { return this.status; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Report(string orgFilename, Constants.NavVersionNumber NAVVersion)
        {
            // The reader and parser built here serve GetBasicInfo; the conversion method replaces
            // both with new instances.
            this.orgReportFile = orgFilename;
            this.reportReader = new ReportReader(orgFilename, NAVVersion);
            this.reportParser = new ReportParser(this.reportReader);
            this.ErrorFlag = false;
            this.Errors = new ArrayList();
            this.NAVVersion = NAVVersion;
        }

        public bool GetBasicInfo(out Int64 ID, out string Title)
        {
            // On any exception the out values stay at ID -1 and an empty title, and false is
            // returned.
            ID = -1;
            Title = string.Empty;

            try
            {
                this.reportValidator = new Validator(this.orgReportFile, this.NAVVersion);
                this.reportValidator.ReadAndValidate();

                this.reportReader.OpenReport();
                this.reportReader.ReadReportSections();

                this.reportParser.Input = this.reportReader;
                this.reportParser.GetReportAttributes();

                ID = this.reportParser.OrgID;
                Title = this.reportParser.OrgTitle;

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool EnableZetadocs(Int64 newID, string newTitle, string newFilename)
        {
            try
            {
                // Messages from an earlier call are dropped here; ErrorFlag is set again either at
                // the end of a successful run or in the catch.
                this.Errors.Clear();

                this.newReportFile = newFilename;

                this.status = StatusList.OPENING_REPORT;
                this.reportValidator = new Validator(this.orgReportFile, this.NAVVersion);
                this.status = StatusList.VALIDATING_REPORT;
                this.reportValidator.ReadAndValidate();

                this.status = StatusList.OPENING_REPORT;
                // A fresh reader and parser are created so nothing read by GetBasicInfo carries
                // into this run.
                this.reportReader = new ReportReader(this.orgReportFile, this.NAVVersion);
                this.reportReader.OpenReport();
                this.status = StatusList.READING_REPORT;
                this.reportReader.ReadReportSections();

                this.status = StatusList.PARSING_REPORT;
                this.reportParser = new ReportParser(this.reportReader);
                // The new ID and title must be set before GetReportAttributes, which copies them
                // into the variables the modifications use.
                this.reportParser.ID = newID;
                this.reportParser.Title = newTitle;
                this.reportParser.GetReportAttributes();

                // Processing-only reports are rejected before any modification is loaded; the
                // thrown message lands in Errors and the method returns false.
                if (this.reportParser.IsProcessingOnly)
                {
                    string msg = "The report is a \"processing only\" report and will never be printed. ";
                    msg += "Zetadocs can't be enabled on that type of report.";
                    throw new Exception(msg);
                }

                this.status = StatusList.LOADING_MODIFICATIONS;
                this.reportParser.LoadModifications();

                this.status = StatusList.APPLYING_MODIFICATIONS;
                this.reportParser.ApplyModifications();

                this.status = StatusList.CREATING_OUTPUT;
                this.reportParser.CreateOutput(this.newReportFile);

                this.status = StatusList.REPORT_MODIFIED;

                // Reaching this point means the output file was written; per-modification failures
                // recorded by the parser are copied over, and the method still returns true.
                if (this.reportParser.ErrorFlag)
                {
                    this.ErrorFlag = true;
                    for (int i = 0; i < this.reportParser.Errors.Count; i++)
                        this.Errors.Add(this.reportParser.Errors[i]);
                }
                else
                {
                    this.ErrorFlag = false;
                }
                
                return true;
            }
            catch (Exception ex)
            {
                // A failure at any stage, including while writing the output, sets ERROR and
                // returns false, with the exception message added to Errors.
                status = StatusList.ERROR;
                this.ErrorFlag = true;
                Errors.Add(ex.Message);
                return false;
            }
        }
    }
}
