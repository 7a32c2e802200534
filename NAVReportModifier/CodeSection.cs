/*
 * Keeps the CODE section as one Code object in CodeLines[0]. ApplyMod adds marked lines to the
 * global variables or to the procedures, whichever the first subsection of the mod names, and
 * refuses lists that already hold lines this tool added. GetOutputCode rebuilds the block from
 * those two lists.
 */
namespace NAVReportModifier
{
    using System;
    using System.Collections;

    /// <summary>
    /// The CODE section: global variables and procedures
    /// </summary>
    class CodeSection : ReportSection
    {
        private const string VariablesIndent = "      ";
        private const string ProceduresIndent = "    ";

        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            this.Variables = variables;
            Code code = (Code)this.CodeLines[0];

            // Only the first subsection of the mod decides the target.
            switch ((Structure.SUBSECTION)mod.SubSections[0])
            {
                case Structure.SUBSECTION.VARIABLES:
                    CheckNotConverted(code.GlobalVariables, "the global variables");
                    code.GlobalVariables.AddRange(this.GetNewLines(mod.NewLines, VariablesIndent, true));
                    break;
                case Structure.SUBSECTION.PROCEDURES:
                    CheckNotConverted(code.Procedures, "the procedures");

                    // Before the closing BEGIN END.
                    int index = code.Procedures.Count - 1;
                    while (((string)code.Procedures[index]).Trim() != Structure.FunctionStart)
                    {
                        index--;
                    }

                    // Inserting at the found index puts the new procedures just above the closing
                    // block. Passing true gives each line the marker.
                    code.Procedures.InsertRange(index, this.GetNewLines(mod.NewLines, ProceduresIndent, true));
                    break;
                default:
                    throw new Exception("No such subsection in Code section");
            }
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            Code code = (Code)this.CodeLines[0];
            ArrayList codelines = new ArrayList();

            codelines.Add("  " + Structure.CodeHeader);
            codelines.Add("  {");

            // VAR is written only when there are globals, so a report without them gets no empty
            // VAR block.
            if (code.GlobalVariables.Count > 0)
            {
                codelines.Add("    " + Structure.GlobalVariableHeader);
                codelines.AddRange(code.GlobalVariables);
            }

            codelines.AddRange(code.Procedures);
            codelines.Add("  }");

            return codelines;
        }
    }
}
