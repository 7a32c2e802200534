/*
 * Runs the report jobs end to end on sample exports kept in a samples folder under the startup
 * path. Sample finds a file, Variant writes a temp copy with one text replaced, Convert runs
 * EnableZetadocs into a temp file, and Write passes a file through ReportReader and ReportParser
 * with no modification. Two tests rewrite NAVReportModifications.xml or NavTableSettings.xml in
 * the startup folder and put them back in finally. Several tests share fixed temp names, so the
 * assembly runs its tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NAVReportModifier.Constants;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NAVReportModifier.Tests
{
    /// <summary>
    /// The jobs, through Report as the program calls it
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Maps each byte to one character and back
        /// </summary>
        internal static readonly Encoding Bytes = Encoding.GetEncoding(28591);

        internal static string Sample(string name)
        {
            // The samples folder sits beside the settings files that
            // ARequestPageModIsLeftOutOfANav5Report and ATableListedByHandIsUsed rewrite.
            return Path.Combine(Application.StartupPath, "samples", name);
        }

        /// <summary>
        /// A copy of a sample with one text replaced
        /// </summary>
        internal static string Variant(string name, string oldText, string newText)
        {
            // The name depends only on the sample, so a later variant of the same sample
            // overwrites the earlier one.
            string file = Path.Combine(Path.GetTempPath(), "variant-" + name);
            // Reading and writing through Bytes keeps every byte as it was, which
            // ReportBytesComeBackUnchanged relies on. Replace changes every occurrence and matches
            // line endings exactly: replacing "Table112" with "Table99999" renames each reference
            // to that table.
            File.WriteAllText(file, File.ReadAllText(Sample(name), Bytes).Replace(oldText, newText), Bytes);
            return file;
        }

        internal static string Convert(string file, NavVersionNumber version, out Report report)
        {
            // GetTempFileName creates the file empty, so the output path already exists when
            // EnableZetadocs writes to it.
            string output = Path.GetTempFileName();
            report = new Report(file, version);
            // The new report is always numbered 50001 and titled "Zetadocs Copy". The joined
            // Errors become the failure message, so a failed conversion shows why.
            Assert.True(report.EnableZetadocs(50001, "Zetadocs Copy", output), string.Join("\n", report.Errors.ToArray()));
            return output;
        }

        /// <summary>
        /// One sample for each NAV version, each with its own number and title in its OBJECT
        /// header.
        /// </summary>
        [Theory]
        [InlineData("nav5-sales-invoice.txt", NavVersionNumber.NAV5, 50200, "Classic Sales Invoice")]
        [InlineData("nav2009-sales-shipment.txt", NavVersionNumber.NAV6, 50300, "Sales Shipment 2009")]
        [InlineData("nav2013-sales-confirmation.txt", NavVersionNumber.NAV7, 50100, "Sales Confirmation 2013")]
        public void GetBasicInfoReturnsIdAndTitle(string name, NavVersionNumber version, long id, string title)
        {
            long foundId;
            string foundTitle;

            // GetBasicInfo reports success as its result and gives number and title through the
            // out parameters.
            Assert.True(new Report(Sample(name), version).GetBasicInfo(out foundId, out foundTitle));
            Assert.Equal(id, foundId);
            Assert.Equal(title, foundTitle);
        }

        /// <summary>
        /// Each version gets different added code: NAV5 takes the copy number from CopyLoop.Number,
        /// NAV 2009 sets it to 1, and NAV 2013 adds a dataset column on CopyLoop.Number and sets it
        /// to 0.
        /// </summary>
        [Theory]
        [InlineData("nav5-sales-invoice.txt", NavVersionNumber.NAV5, "ZetadocsRecRef.GETTABLE(\"Sales Invoice Header\");", "ZetadocsCopyNo := CopyLoop.Number;")]
        [InlineData("nav2009-sales-shipment.txt", NavVersionNumber.NAV6, "ZetadocsRecRef.GETTABLE(\"Sales Shipment Header\");", "ZetadocsCopyNo := 1;")]
        [InlineData("nav2013-sales-confirmation.txt", NavVersionNumber.NAV7, "{ 1000000002;2;Column;ZetadocsCopyNo;SourceExpr=CopyLoop.Number }", "ZetadocsCopyNo := 0;")]
        public void EnableZetadocsWritesTheModifiedReport(string name, NavVersionNumber version, string added, string alsoAdded)
        {
            Report report;
            string output = Convert(Sample(name), version, out report);
            string text = File.ReadAllText(output);

            Assert.False(report.ErrorFlag);
            Assert.Equal(Report.StatusList.REPORT_MODIFIED, report.Status);
            // The header carries the new number and title. FileCreator writes with WriteLine, so
            // lines end in Environment.NewLine.
            Assert.StartsWith("OBJECT Report 50001 Zetadocs Copy" + Environment.NewLine + "{", text);
            // The date is stamped in the current culture's short format. The time is only matched
            // by pattern, since its seconds cannot be known ahead.
            Assert.Contains("    Date=" + DateTime.Now.ToShortDateString() + ";", text);
            Assert.Matches(@"    Time=\d\d:\d\d:\d\d;", text);
            Assert.Contains(added, text);
            Assert.Contains(alsoAdded, text);
            // The added global variable is numbered 1000000001 and, like every added line, ends in
            // the tool's marker comment.
            Assert.Matches(@"ZetadocsCopyNo@1000000001 : Integer; //--EQ11\.0--", text);

            // The output reads again as a report of its version
            long id;
            string title;
            // Reading the output as a report of the same version proves the rewritten header still
            // parses.
            Assert.True(new Report(output, version).GetBasicInfo(out id, out title));
            Assert.Equal(50001, id);
            Assert.Equal("Zetadocs Copy", title);
        }

        /// <summary>
        /// With empty texts the sample is used as it stands. The variants put C/AL brace comments
        /// into variables, a request form trigger and an OnAfterGetRecord trigger, and add XML
        /// lines to the RDLDATA block, to check that reading carries on correctly after each of
        /// them.
        /// </summary>
        [Theory]
        [InlineData("nav5-sales-invoice.txt", NavVersionNumber.NAV5, "", "")]
        [InlineData("nav2009-sales-shipment.txt", NavVersionNumber.NAV6, "", "")]
        [InlineData("nav2013-sales-confirmation.txt", NavVersionNumber.NAV7, "", "")]
        // Code between braces is a comment: what holds it goes on after it
        [InlineData("nav5-sales-invoice.txt", NavVersionNumber.NAV5, "Counter@1001 : Integer;\n", "Counter@1001 : Integer;\n      { Total@1002 : Decimal; }\n\n    PROCEDURE CountUp@1();\n    BEGIN\n      {\n      Counter := 0;\n      }\n      Counter := Counter + 1;\n    END;\n")]
        [InlineData("nav2009-sales-shipment.txt", NavVersionNumber.NAV6, "ContentArea }", "ContentArea }\n      { 2   ;1   ;Field     ;\n                  SourceExpr=NoOfCopies;\n                  OnValidate=BEGIN\n                               { at least one }\n                               NoOfCopies := ABS(NoOfCopies);\n                             END;\n                              }")]
        [InlineData("nav2013-sales-confirmation.txt", NavVersionNumber.NAV7, "SETRANGE", "{ one copy more }\n                               SETRANGE")]
        [InlineData("nav2009-sales-shipment.txt", NavVersionNumber.NAV6, "  RDLDATA\n  {\n", "  RDLDATA\n  {\n    <?xml version=\"1.0\"?>\n    END_OF_RDLDATA\n")]
        public void CreateOutputWritesBackTheSectionsItRead(string name, NavVersionNumber version, string oldText, string newText)
        {
            // An empty oldText means no variant is written.
            string input = oldText == string.Empty ? Sample(name) : Variant(name, oldText, newText);
            string first = Path.GetTempFileName();
            string second = Path.GetTempFileName();
            Write(input, version, first);
            // The first output must pass Validator before it is written a second time.
            new Validator(first, version).ReadAndValidate();
            Write(first, version, second);

            // Comparison ignores indentation and blank lines, since output is rebuilt with each
            // section's fixed indents.
            Assert.Equal(Normalized(input), Normalized(first));
            // The second pass must match the first exactly: writing what was written changes
            // nothing.
            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
        }

        [Fact]
        public void ReportBytesComeBackUnchanged()
        {
            // Raw bytes set between "Inv" and "oice"; Bytes turns each byte into one character, so
            // Variant writes those same bytes.
            string caption = "ENU=Inv" + Bytes.GetString(new byte[] { 0x8E, 0x99, 0x9A, 0xE1, 0xFF }) + "oice";
            string output = Path.GetTempFileName();
            // Write reads and writes through FileReader.CodePage, which must carry every byte
            // through unchanged.
            Write(Variant("nav5-sales-invoice.txt", "ENU=Invoice", caption), NavVersionNumber.NAV5, output);

            // The output is decoded through Bytes too, so the check compares byte for byte,
            // together with the " }" that follows the caption.
            Assert.Contains(caption + " }", Bytes.GetString(File.ReadAllBytes(output)));
        }

        /// <summary>
        /// Reading and parsing only, without Report, so no Zetadocs change is made. OpenReport
        /// comes before ReadReportSections, and the reader is handed to ReportParser only once its
        /// sections are read.
        /// </summary>
        private static void Write(string input, NavVersionNumber version, string output)
        {
            ReportReader reader = new ReportReader(input, version);
            reader.OpenReport();
            reader.ReadReportSections();
            new ReportParser(reader).CreateOutput(output);
        }

        private static string Normalized(string file)
        {
            // Trims each line, drops empty ones and joins the rest with "\n", so two files compare
            // equal when only indentation or blank lines differ.
            return string.Join("\n", File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l != string.Empty));
        }

        [Fact]
        public void ConvertingTheOutputAgainReportsItAsAlreadyConverted()
        {
            Report report;
            // The first conversion writes the marked lines that the second one must find.
            string output = Convert(Sample("nav5-sales-invoice.txt"), NavVersionNumber.NAV5, out report);
            // report now holds the second conversion, run on the first one's output.
            Convert(output, NavVersionNumber.NAV5, out report);

            Assert.True(report.ErrorFlag);
            // Both places where Zetadocs code goes are checked: the OnAfterGetRecord trigger and
            // the global variables.
            Assert.Contains("The report has already been modified: code added by this tool stands in OnAfterGetRecord.", report.Errors.ToArray());
            Assert.Contains("The report has already been modified: code added by this tool stands in the global variables.", report.Errors.ToArray());
        }

        /// <summary>
        /// Each case damages the NAV5 sample in one way: processing only, a table that is not
        /// listed, no DataItemTable, a NAV5 file read as NAV 2009 (an unchanged copy), and a
        /// missing final "}".
        /// </summary>
        [Theory]
        [InlineData("OnPreReport=", "ProcessingOnly=Yes;\n    OnPreReport=", NavVersionNumber.NAV5, "The report is a \"processing only\" report and will never be printed. Zetadocs can't be enabled on that type of report.")]
        [InlineData("Table112", "Table99999", NavVersionNumber.NAV5, "Could not match table number with listed tables in this report. Please refer to Help > README to manually list your table")]
        [InlineData("DataItemTable=Table112;", "", NavVersionNumber.NAV5, "Could not find report type. Modifications cannot be made")]
        [InlineData("Table112", "Table112", NavVersionNumber.NAV6, "There is a section missing or an unexpected section in the report\nbefore line #")]
        [InlineData("  }\n}\n", "  }\n", NavVersionNumber.NAV5, "The report is not valid : \"}\" of \"{\" character expected")]
        public void ReportsThatCannotBeConvertedAreRefused(string oldText, string newText, NavVersionNumber version, string message)
        {
            // A fixed path, deleted first, so File.Exists at the end shows the refusal wrote
            // nothing.
            string output = Path.Combine(Path.GetTempPath(), "refused.txt");
            File.Delete(output);
            Report report = new Report(Variant("nav5-sales-invoice.txt", oldText, newText), version);

            Assert.False(report.EnableZetadocs(50001, "Zetadocs Copy", output));
            Assert.Equal(Report.StatusList.ERROR, report.Status);
            // Exactly one error is expected. StartsWith lets messages such as the missing section
            // one go on with a line number.
            Assert.StartsWith(message, (string)Assert.Single(report.Errors.ToArray()));
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void ARequestPageModIsLeftOutOfANav5Report()
        {
            string modFile = Path.Combine(Application.StartupPath, "NAVReportModifications.xml");
            string mods = File.ReadAllText(modFile);
            Report report;
            try
            {
                // Adds a request page trigger before the closing list tag; a NAV5 report must
                // still convert without any error.
                File.WriteAllText(modFile, mods.Replace("</list>", "<modification><section>requestpage</section><subsection>properties</subsection><type>trigger</type><function>OnOpenPage</function><line>NoOfCopies := 3;</line></modification></list>"));
                Convert(Sample("nav5-sales-invoice.txt"), NavVersionNumber.NAV5, out report);

                Assert.False(report.ErrorFlag, string.Join("\n", report.Errors.ToArray()));
            }
            finally
            {
                // Restored even when an assertion fails, since every later conversion reads this
                // file.
                File.WriteAllText(modFile, mods);
            }
        }

        [Fact]
        public void ATableListedByHandIsUsed()
        {
            // Table 99999 is not among the listed tables; unlisted, this same variant is refused
            // in ReportsThatCannotBeConvertedAreRefused.
            string file = Variant("nav5-sales-invoice.txt", "Table112", "Table99999");
            string settingsFile = Path.Combine(Application.StartupPath, "NavTableSettings.xml");
            Utilities.TableSettings settings = new Utilities.TableSettings();
            Report report;
            try
            {
                // Listed by hand for table 99999 with no report number, the name becomes the
                // record variable in GETTABLE.
                settings.Add(99999, "Invoice");
                settings.Save(settingsFile);
                Assert.Contains("ZetadocsRecRef.GETTABLE(Invoice);", File.ReadAllText(Convert(file, NavVersionNumber.NAV5, out report)));

                // A second entry for the same table, tied to report 50200, the sample's own
                // number; the expected GETTABLE shows this entry is used for that report.
                settings.Add(99999, "ThisReport", 50200);
                settings.Save(settingsFile);
                Assert.Contains("ZetadocsRecRef.GETTABLE(ThisReport);", File.ReadAllText(Convert(file, NavVersionNumber.NAV5, out report)));
            }
            finally
            {
                // Removed afterwards so other tests find no table listed by hand.
                File.Delete(settingsFile);
            }
        }
    }
}
