/*
 * Checks each section's ApplyMod and GetOutputCode on sections read from the samples, or on a
 * CodeSection built by hand. Apply wraps an XML fragment in a modification element, fills a
 * Modification from it and applies it with version 11.0 and a record variable. Each expectation
 * lists exact lines, indentation included, so they pin down where new lines go, the marker every
 * added line gets and when an AlreadyConvertedException is raised.
 */
using System.Collections;
using System.Xml;
using NAVReportModifier.Constants;
using Xunit;

namespace NAVReportModifier.Tests
{
    /// <summary>
    /// The rules of each section's ApplyMod and of the ReportSection helpers
    /// </summary>
    public class SectionTests
    {
        /// <summary>
        /// Same open-then-read order as ReportTests.Write; GetSection then gives one section of the
        /// result.
        /// </summary>
        private static ReportReader Read(string name, NavVersionNumber version)
        {
            ReportReader reader = new ReportReader(ReportTests.Sample(name), version);
            reader.OpenReport();
            reader.ReadReportSections();
            return reader;
        }

        private static void Apply(ReportSection section, string modXml)
        {
            XmlDocument doc = new XmlDocument();
            // The fragment holds only the child elements; the wrapper makes it a single-rooted
            // document for SetModAttributes.
            doc.LoadXml("<modification>" + modXml + "</modification>");
            Modification mod = new Modification();
            mod.SetModAttributes(doc.DocumentElement);

            Hashtable variables = new Hashtable();
            // Major and minor version give the "11.0" in the "//--EQ11.0--" marker that the
            // expected added lines carry.
            variables.Add("MajorVersionNumber", "11");
            variables.Add("MinorVersionNumber", "0");
            variables.Add("RecordVariable", "\"Sales Invoice Header\"");
            section.ApplyMod(mod, variables);
        }

        [Fact]
        public void AMissingTriggerIsWrittenAtItsPlaceInNavOrder()
        {
            DataItemSection dataItems = (DataItemSection)Read("nav5-sales-invoice.txt", NavVersionNumber.NAV5).GetSection(Structure.SECTION.DATAITEMS);
            // OnPostDataItem is applied first, yet ends up last: missing triggers are placed by
            // NAV order, not by the order they come in.
            Apply(dataItems, "<section>dataitems</section><subsection>properties</subsection><type>trigger</type><function>OnPostDataItem</function><line>Done := TRUE;</line>");
            Apply(dataItems, "<section>dataitems</section><subsection>properties</subsection><type>trigger</type><function>OnPreDataItem</function><line>Counter := 0;</line>");

            // The sample data item had six lines: three properties and OnAfterGetRecord.
            // OnPreDataItem goes before that trigger and OnPostDataItem after it, each body
            // indented under its BEGIN with END aligned.
            Assert.Equal(new object[]
            {
                "        DataItemTable=Table112;",
                "        DataItemTableView=SORTING(No.);",
                "        ReqFilterFields=No.;",
                "        OnPreDataItem=BEGIN",
                "                        Counter := 0; //--EQ11.0--",
                "                      END;",
                "        OnAfterGetRecord=BEGIN",
                "                           Counter := Counter + 1;",
                "                         END;",
                "        OnPostDataItem=BEGIN",
                "                         Done := TRUE; //--EQ11.0--",
                "                       END;"
            }, ((DataItem)dataItems.CodeLines[0]).Properties.ToArray());

            // Even without a subsection the properties now hold marked lines, so a second change
            // is refused.
            Assert.Throws<Exceptions.AlreadyConvertedException>(() => Apply(dataItems, "<section>dataitems</section><type>trigger</type><function>OnPreDataItem</function><line>Counter := 0;</line>"));
        }

        [Fact]
        public void DataItemModsGoToTheDataItemThatHoldsTheTag()
        {
            DataItemSection dataItems = (DataItemSection)Read("nav5-sales-invoice.txt", NavVersionNumber.NAV5).GetSection(Structure.SECTION.DATAITEMS);
            // No tag, so the first data item gets the property, added after its trigger lines, at
            // index 6.
            Apply(dataItems, "<section>dataitems</section><type>properties</type><line>PrintOnlyIfDetail=Yes;</line>");
            // The tag moves the section trigger to the CopyLoop data item, and the sections
            // subsection to its first section.
            Apply(dataItems, "<section>dataitems</section><subsection>section</subsection><type>trigger</type><tag>DataItemVarName=CopyLoop</tag><function>OnPreSection</function><line>CurrReport.SHOWOUTPUT(TRUE);</line>");
            // A whole data item, given as lines, is parsed into a DataItem and inserted right
            // after the CopyLoop one, at index 2.
            Apply(dataItems, "<section>dataitems</section><type>dataitem</type><tag>DataItemVarName=CopyLoop</tag>"
                + "<line>    { PROPERTIES</line><line>      {</line><line>        DataItemIndent=2;</line><line>        DataItemTable=Table2000000026;</line><line>      }</line>"
                + "<line>      SECTIONS</line><line>      {</line><line>      }</line><line>       }</line>");

            // The two sample data items plus the new one.
            Assert.Equal(3, dataItems.CodeLines.Count);
            Assert.Equal("        PrintOnlyIfDetail=Yes;", ((DataItem)dataItems.CodeLines[0]).Properties[6]);
            // The trigger takes positions 3 to 5 of the section's properties.
            Assert.Equal(new object[] { "            OnPreSection=BEGIN", "                           CurrReport.SHOWOUTPUT(TRUE); //--EQ11.0--", "                         END;" },
                ((Section)((DataItem)dataItems.CodeLines[1]).Sections[0]).Properties.GetRange(3, 3).ToArray());
            // The parsed properties keep the indentation written in the mod lines.
            Assert.Equal(2, ((DataItem)dataItems.CodeLines[2]).GetDataItemIndent());
            Assert.Equal(new object[] { "        DataItemIndent=2;", "        DataItemTable=Table2000000026;" }, ((DataItem)dataItems.CodeLines[2]).Properties.ToArray());
        }

        [Fact]
        public void DataSetModsGoAfterTheDataItemEntryThatHoldsTheTag()
        {
            DataSetSection dataSet = (DataSetSection)Read("nav2013-sales-confirmation.txt", NavVersionNumber.NAV7).GetSection(Structure.SECTION.DATASET);
            // No entry holds "DataItem;NoSuchLoop", so the column goes after the first data item
            // entry.
            Apply(dataSet, "<section>dataset</section><type>column</type><tag>DataItem;NoSuchLoop</tag><line>9;1;Column;Zd;SourceExpr=1</line>");
            // No tag either, so the property goes to the first data item entry, after
            // ReqFilterFields=No.;.
            Apply(dataSet, "<section>dataset</section><type>properties</type><line>PrintOnlyIfDetail=Yes</line>");
            // This tag finds the CopyLoop entry.
            Apply(dataSet, "<section>dataset</section><type>trigger</type><tag>DataItem;CopyLoop</tag><function>OnAfterGetRecord</function><line>Zd := Number;</line>");

            // Each entry is written with "    {" before its first line and "}" after its last.
            ArrayList output = dataSet.GetOutputCode(NavVersionNumber.NAV7);
            // The property, now last in its entry, takes the closing "}". The column entry follows
            // as one line, its leading space set after the "{".
            Assert.Equal(new object[]
            {
                "               ReqFilterFields=No.;",
                "               PrintOnlyIfDetail=Yes}",
                "    { 9;1;Column;Zd;SourceExpr=1}"
            }, output.GetRange(5, 3).ToArray());
            // The entry's last line held only spaces, so it got no ";", and the trigger follows
            // it, closing the entry.
            Assert.Equal(new object[]
            {
                "                             END;",
                "                              ",
                "               OnAfterGetRecord=BEGIN",
                "                                  Zd := Number; //--EQ11.0--",
                "                                END;}"
            }, output.GetRange(14, 5).ToArray());
        }

        [Fact]
        public void CodeModsAddAVarBlockAndProceduresBeforeTheClosingBeginEnd()
        {
            // Built by hand: no global variables and only the closing BEGIN END. block among the
            // procedures.
            Code code = new Code();
            code.Procedures.AddRange(new string[] { "    BEGIN", "    {", "      Documentation", "    }", "    END." });
            CodeSection section = new CodeSection();
            section.CodeLines.Add(code);
            // Global variables are indented by six spaces and, once there are any, get a VAR
            // header.
            Apply(section, "<section>code</section><subsection>variables</subsection><line>Zd@1000 : Integer;</line>");
            // Procedures are indented by four spaces and inserted before the "    BEGIN" of the
            // closing block.
            Apply(section, "<section>code</section><subsection>procedures</subsection><line>PROCEDURE Zd@1();</line><line>BEGIN</line><line>END;</line>");

            Assert.Equal(new object[]
            {
                "  CODE", "  {", "    VAR",
                "      Zd@1000 : Integer; //--EQ11.0--",
                "    PROCEDURE Zd@1(); //--EQ11.0--", "    BEGIN //--EQ11.0--", "    END; //--EQ11.0--",
                "    BEGIN", "    {", "      Documentation", "    }", "    END.", "  }"
            }, section.GetOutputCode(NavVersionNumber.NAV5).ToArray());
            // The procedures now hold marked lines, so even a different procedure is refused.
            Assert.Throws<Exceptions.AlreadyConvertedException>(() => Apply(section, "<section>code</section><subsection>procedures</subsection><line>PROCEDURE Zd@2();</line>"));
        }

        [Fact]
        public void ARequestFormModKeepsTheSectionWritable()
        {
            ReqFormSection requestForm = (ReqFormSection)Read("nav5-sales-invoice.txt", NavVersionNumber.NAV5).GetSection(Structure.SECTION.REQUESTFORM);
            // The same mod is applied twice: the second time the trigger is already there with its
            // marker.
            string mod = "<section>requestform</section><subsection>properties</subsection><type>trigger</type><function>OnOpenForm</function><line>Zd := 1;</line>";
            Apply(requestForm, mod);
            Assert.Throws<Exceptions.AlreadyConvertedException>(() => Apply(requestForm, mod));

            // The refused second apply changed nothing: the trigger appears once, after Height and
            // before the closing brace of the properties.
            Assert.Equal(new object[] { "      Height=3410;", "      OnOpenForm=BEGIN", "                   Zd := 1; //--EQ11.0--", "                 END;", "    }" },
                requestForm.GetOutputCode(NavVersionNumber.NAV5).GetRange(5, 5).ToArray());
        }
    }
}
