/*
 * Holds a parsed request form as a single RequestForm object in CodeLines[0] and writes it back as
 * REQUESTFORM text. For a change to the Properties subsection, ApplyMod points the inherited
 * CodeLines at the form's Properties list so the base helpers for properties and triggers edit
 * that list. It then stores the result in the form and points CodeLines back at the outer list.
 * GetOutputCode rebuilds the block with fixed indents, adding back the braces around each control
 * that reading stripped.
 */
namespace NAVReportModifier
{
    using System;
    using System.Collections;

    class ReqFormSection : ReportSection
    {
        private const string SectionHeaderIndent = "  ";
        private const string SubHeaderIndent = "    ";
        private const string PropertiesIndent = "      ";

        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            // Store Variables to be replaced in properties
            Variables = variables;

            #region RequestForm

            // A modification must name a subsection; with two or more subsections neither branch
            // runs and nothing is changed.
            if (mod.SubSections.Count == 0)
            {
                // No subsection specified
                throw new Exception("Subsection needs to be specified for Request Form");
            }
            else if (mod.SubSections.Count == 1)
            {
                // Have only one subsection
                RequestForm requestform = (RequestForm)CodeLines[0];
                // Kept so the outer list, whose only item is the RequestForm, can be restored once
                // the helpers are done.
                ArrayList sectionLines = this.CodeLines;

                try
                {
                    switch ((Structure.SUBSECTION)mod.SubSections[0])
                    {
                        case Structure.SUBSECTION.PROPERTIES:
                            this.CodeLines = requestform.Properties;
                            switch (mod.Type)
                            {
                                case Structure.TYPE.PROPERTIES:
                                    AddProperties(mod.NewLines, PropertiesIndent);
                                    break;
                                case Structure.TYPE.TRIGGERS:
                                    this.TriggerList = Structure.GetRequestFormTriggers();
                                    ArrayList trigOrder;

                                    trigOrder = Structure.GetReqFormTriggerOrder();

                                    ChangeTrigger(mod.Function, mod.NewLines, trigOrder, PropertiesIndent);
                                    break;
                                default:
                                    throw new Exception("No such type in DataItem's Properties subsection");
                            }

                            // Copied back from CodeLines so the form gets the edited list whether
                            // the helpers changed it in place or assigned a new one.
                            requestform.Properties = this.CodeLines;
                            break;

                        case Structure.SUBSECTION.CONTROLS:
                            this.CodeLines = requestform.Controls;
                            break;
                    }
                }
                finally
                {
                    // Restoring in finally keeps CodeLines[0] a RequestForm even when a helper
                    // throws; without it, the assignment below would overwrite the first property
                    // line instead of the form.
                    this.CodeLines = sectionLines;
                }

                // Update Request Form
                CodeLines[0] = requestform;
            }

            #endregion
        }

        /// <summary>
        /// Generate Request Form code
        /// </summary>
        /// <param name="navVersion"></param>
        /// <returns>Request Form code</returns>
        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            // Expects the RequestForm at index 0; navVersion is not consulted, so the block is
            // written for every version.
            RequestForm requestForm = (RequestForm)CodeLines[0];

            string controlData;
            ArrayList codelines = new ArrayList();

            // Start of Request Form
            codelines.Add(SectionHeaderIndent + "REQUESTFORM");
            codelines.Add(SectionHeaderIndent + "{");

            // Start of Request Form properties
            codelines.Add(SubHeaderIndent + "PROPERTIES");
            codelines.Add(SubHeaderIndent + "{");

            // Property lines are emitted exactly as stored, keeping whatever indentation they had.
            foreach (string line in requestForm.Properties)
            {
                codelines.Add(line);
            }

            // End of Request Form properties
            codelines.Add(SubHeaderIndent + "}");


            // Start of Request Form controls
            codelines.Add(SubHeaderIndent + "CONTROLS");
            codelines.Add(SubHeaderIndent + "{");

            // Each control is a list of raw lines, so ["1;Label;...", "Caption=x"] becomes "
            // {1;Label;..." and "Caption=x}". A one-line control gets both braces on the same
            // line, and an empty list emits nothing.
            foreach (ArrayList control in requestForm.Controls)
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

            // End of Request Form controls
            codelines.Add(SubHeaderIndent + "}");

            // End of Request Form
            codelines.Add(SectionHeaderIndent + "}");


            return codelines;
        }
    }
}
