/*
 * Rebuilds the RDLDATA block for output from its stored lines, wrapping them in an indented header
 * and braces; before NAV6 no block is produced, and ApplyMod leaves the lines untouched.
 */
namespace NAVReportModifier
{
    using System.Collections;

    class RDLDataSection : ReportSection
    {
        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            if (navVersion < Constants.NavVersionNumber.NAV6)
            {
                // RDLData only for NAV 2009 or greater
                return null;
            }

            ArrayList codelines = new ArrayList();

            // Start of RDLData
            codelines.Add("  RDLDATA");
            codelines.Add("  {");

            // Append codelines for RDLData
            codelines.AddRange(CodeLines);

            // With no stored lines the footer is left out, so an empty block is just the header
            // and two braces.
            if (CodeLines.Count > 0)
            {
                codelines.Add("    " + Structure.RDLDataFooter);
            }

            // End of RDLData
            codelines.Add("  }");

            return codelines;
        }
    }
}
