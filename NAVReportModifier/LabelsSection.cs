/*
 * Holds the LABELS section's lines. Each modification appends its new lines indented four spaces.
 * Output wraps all lines in the labels header and braces, which are indented two spaces, so each
 * label sits two spaces inside the braces.
 */
namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// The LABELS section of NAV 2013 and later
    /// </summary>
    class LabelsSection : ReportSection
    {
        /// <summary>
        /// Two spaces deeper than the braces written in GetOutputCode.
        /// </summary>
        private const string LabelIndent = "    ";

        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            this.Variables = variables;
            this.AddProperties(mod.NewLines, LabelIndent);
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            ArrayList codelines = new ArrayList();

            codelines.Add("  " + Structure.LabelsHeader);
            codelines.Add("  {");
            codelines.AddRange(this.CodeLines);
            codelines.Add("  }");

            return codelines;
        }
    }
}
