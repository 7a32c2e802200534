/*
 * Keeps the DATASET section of NAV 2013 and later as a list of entries, each a list of lines held
 * without its enclosing braces. ApplyMod picks the entry that holds the mod's tag, or the first
 * one, and either inserts a new entry after it or adds properties and triggers to it through
 * ModifyLines. GetOutputCode puts the braces back around each entry.
 */
namespace NAVReportModifier
{
    using System.Collections;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The DATASET section of NAV 2013 and later: one list of lines for each data item or column
    /// </summary>
    class DataSetSection : ReportSection
    {
        private const string SectionHeaderIndent = "  ";
        private const string EntryIndent = "    ";
        private const string PropertiesIndent = "               ";

        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            this.Variables = variables;
            ArrayList entries = this.CodeLines;

            // The data item entry that holds the tag, else the first data item
            ArrayList dataItem = (ArrayList)entries[0];
            foreach (ArrayList entry in entries)
            {
                // The tag, such as "DataItem;CopyLoop", is matched literally against every line of
                // the entry.
                if (mod.Tag != string.Empty && FindLine(entry, Regex.Escape(mod.Tag)) >= 0)
                {
                    dataItem = entry;
                    break;
                }
            }

            if (mod.Type == Structure.TYPE.DATAITEM || mod.Type == Structure.TYPE.COLUMN)
            {
                // The single space indent makes the written line read "    { 9;1;..." rather than
                // "    {9;1;...". New entries get no marker.
                entries.Insert(entries.IndexOf(dataItem) + 1, this.GetNewLines(mod.NewLines, " ", false));
                return;
            }

            // The last property gets the ";" that parts it from the new lines
            string last = (string)dataItem[dataItem.Count - 1];
            // An entry of one line, or one ending in a blank line, is left alone. A last line such
            // as "ReqFilterFields=No." becomes "ReqFilterFields=No.;".
            if (dataItem.Count > 1 && last.Trim() != string.Empty && !last.TrimEnd().EndsWith(";"))
            {
                dataItem[dataItem.Count - 1] = last.TrimEnd() + ";";
            }

            this.ModifyLines(dataItem, mod, Structure.GetDataItemTriggers(), Structure.GetDataItemTriggerOrder(), PropertiesIndent);
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            ArrayList codelines = new ArrayList();

            codelines.Add(SectionHeaderIndent + Structure.DataSetHeader);
            codelines.Add(SectionHeaderIndent + "{");

            foreach (ArrayList entry in this.CodeLines)
            {
                // A copy, so adding the braces leaves the entry's stored lines as they were and a
                // second call does not wrap them again.
                ArrayList lines = new ArrayList(entry);
                lines[0] = EntryIndent + "{" + lines[0];
                lines[lines.Count - 1] += "}";
                codelines.AddRange(lines);
            }

            codelines.Add(SectionHeaderIndent + "}");

            return codelines;
        }
    }
}
