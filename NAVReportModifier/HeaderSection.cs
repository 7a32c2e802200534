/*
 * Holds the report's header lines. A modification replaces the line holding its tag with its new
 * lines, unindented, and output appends the section start after those lines.
 */
namespace NAVReportModifier
{
    using System.Collections;

    /// <summary>
    /// The report's OBJECT Report line(s)
    /// </summary>
    class HeaderSection : ReportSection
    {
        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            this.Variables = variables;
            this.ModifyExistingLine(mod.Tag, mod.NewLines, string.Empty);
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            // Copying leaves CodeLines untouched, so each output call adds exactly one section
            // start.
            ArrayList codelines = new ArrayList(this.CodeLines);
            codelines.Add(Structure.SectionStart);

            return codelines;
        }
    }
}
