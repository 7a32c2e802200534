/*
 * Keeps a parsed request page as one RequestPage object at CodeLines[0] and turns it back into
 * REQUESTPAGE text for NAV6 and later. To apply a properties or triggers change, ApplyMod
 * temporarily retargets the inherited CodeLines to the page's Properties so the base helpers work
 * on that list. It saves the outcome into the page and then reattaches the outer list. Output
 * rebuilds the block with fixed indents and puts back the braces that reading removed from each
 * control.
 */
namespace NAVReportModifier
{
    using System;
    using System.Collections;

    class ReqPageSection : ReportSection
    {
        private const string SectionHeaderIndent = "  ";
        private const string SubHeaderIndent = "    ";
        private const string PropertiesIndent = "      ";

        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            // Store Variables to be replaced in properties
            Variables = variables;

            #region RequestPage

            // No subsection is an error and exactly one is handled; a count of two or more skips
            // every branch, leaving the page as it was.
            if (mod.SubSections.Count == 0)
            {
                // No subsection specified
                throw new Exception("Subsection needs to be specified for Request Page");
            }
            else if (mod.SubSections.Count == 1)
            {
                // Have only one subsection
                RequestPage requestpage = (RequestPage)CodeLines[0];
                // Reference to the outer one-item list, needed to undo the temporary swap below.
                ArrayList sectionLines = this.CodeLines;

                try
                {
                    switch ((Structure.SUBSECTION)mod.SubSections[0])
                    {
                        case Structure.SUBSECTION.PROPERTIES:
                            this.CodeLines = requestpage.Properties;
                            switch (mod.Type)
                            {
                                case Structure.TYPE.PROPERTIES:
                                    AddProperties(mod.NewLines, PropertiesIndent);
                                    break;
                                case Structure.TYPE.TRIGGERS:
                                    this.TriggerList = Structure.GetRequestPageTriggers();
                                    ArrayList trigOrder;

                                    trigOrder = Structure.GetReqPageTriggerOrder();

                                    ChangeTrigger(mod.Function, mod.NewLines, trigOrder, PropertiesIndent);
                                    break;
                                default:
                                    throw new Exception("No such type in DataItem's Properties subsection");
                            }

                            // Saving CodeLines, not the earlier reference, keeps the change even
                            // if a helper replaced the list rather than editing it.
                            requestpage.Properties = this.CodeLines;
                            break;

                        case Structure.SUBSECTION.CONTROLS:
                            this.CodeLines = requestpage.Controls;
                            break;
                    }
                }
                finally
                {
                    // Runs on success and on exceptions, so the section never stays pointed at the
                    // property list; otherwise the line below would put the page over the first
                    // property.
                    this.CodeLines = sectionLines;
                }

                // Update Request Page
                CodeLines[0] = requestpage;
            }

            #endregion
        }

        /// <summary>
        /// Generate Request Page code
        /// </summary>
        /// <param name="navVersion"></param>
        /// <returns>Request Page code</returns>
        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            // Versions before NAV6 get a null result, not an empty list.
            if (navVersion < Constants.NavVersionNumber.NAV6)
            {
                // Request Page only for NAV 2009 or greater
                return null;
            }

            // The page object sits alone at index 0, where the reader put it.
            RequestPage requestPage = (RequestPage)CodeLines[0];

            string controlData;
            ArrayList codelines = new ArrayList();

            // Start of Request Page
            codelines.Add(SectionHeaderIndent + "REQUESTPAGE");
            codelines.Add(SectionHeaderIndent + "{");

            // Start of Request Page properties
            codelines.Add(SubHeaderIndent + "PROPERTIES");
            codelines.Add(SubHeaderIndent + "{");

            // Stored property lines keep their original indentation and are copied verbatim.
            foreach (string line in requestPage.Properties)
            {
                codelines.Add(line);
            }

            // End of Request Page properties
            codelines.Add(SubHeaderIndent + "}");


            // Start of Request Page controls
            codelines.Add(SubHeaderIndent + "CONTROLS");
            codelines.Add(SubHeaderIndent + "{");

            // Opening and closing braces are added around each control's lines. A two-line control
            // ["2;TextBox;...", "SourceExpr=x"] comes out as "      {2;TextBox;..." then
            // "SourceExpr=x}". A single-line control carries both braces, and a control with no
            // lines writes nothing.
            foreach (ArrayList control in requestPage.Controls)
            {
                for (int i = 0; i < control.Count; i++)
                {
                    controlData = string.Empty;
                    if (i == 0)
                    {
                        controlData = PropertiesIndent + "{";
                    }

                    controlData += control[i];

                    if (i == control.Count - 1)
                    {
                        controlData += "}";
                    }

                    codelines.Add(controlData);
                }
            }

            // End of Request Page controls
            codelines.Add(SubHeaderIndent + "}");

            // End of Request Page
            codelines.Add(SectionHeaderIndent + "}");


            return codelines;
        }
    }
}
