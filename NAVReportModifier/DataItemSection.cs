/*
 * Keeps the DATAITEMS section of NAV5 and NAV 2009 as a list of DataItem objects, each with
 * property lines and Section objects holding controls. ApplyMod picks the data item whose
 * properties hold the mod's tag, or the first one, then either inserts a whole new data item after
 * it or passes its properties, or its first section's properties, to ModifyLines with the matching
 * trigger names and order. GetOutputCode writes the nested brace layout again with fixed indents.
 */
namespace NAVReportModifier
{
    using System.Collections;
    using System.Text.RegularExpressions;

    /// <summary>
    /// The DATAITEMS section of NAV 5 and 2009: data items with their sections and controls
    /// </summary>
    class DataItemSection : ReportSection
    {
        private const string SectionHeaderIndent = "  ";
        private const string DataItemIndent = "    ";
        private const string PropertiesIndent = "        ";
        private const string SectionIndent = "        ";
        private const string SectionPropertiesIndent = "            ";

        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            this.Variables = variables;
            ArrayList dataItems = this.CodeLines;

            // The data item whose properties hold the tag, else the first one
            DataItem dataItem = (DataItem)dataItems[0];
            foreach (DataItem item in dataItems)
            {
                // Regex.Escape makes FindLine match the tag literally, so characters such as "."
                // or "=" in it match themselves; an empty tag keeps the first data item.
                if (mod.Tag != string.Empty && FindLine(item.Properties, Regex.Escape(mod.Tag)) >= 0)
                {
                    dataItem = item;
                    break;
                }
            }

            if (mod.Type == Structure.TYPE.DATAITEM)
            {
                // The new lines get no indent and no marker, and a fresh ReportReader parses them
                // into a DataItem.
                DataItem newDataItem = new ReportReader().GetDataItemFrom(this.GetNewLines(mod.NewLines, string.Empty, false));
                // The new data item goes right after the target: after CopyLoop at index 1, it
                // lands at index 2.
                dataItems.Insert(dataItems.IndexOf(dataItem) + 1, newDataItem);
                return;
            }

            // Any subsection of the mod may name the sections; then only the first Section of the
            // data item is changed.
            if (mod.SubSections.Contains(Structure.SUBSECTION.SECTIONS))
            {
                this.ModifyLines(((Section)dataItem.Sections[0]).Properties, mod, Structure.GetSectionTriggers(), Structure.GetSectionTriggerOrder(), SectionPropertiesIndent);
            }
            else
            {
                this.ModifyLines(dataItem.Properties, mod, Structure.GetDataItemTriggers(), Structure.GetDataItemTriggerOrder(), PropertiesIndent);
            }
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            ArrayList codelines = new ArrayList();

            codelines.Add(SectionHeaderIndent + Structure.DataItemsHeader);
            codelines.Add(SectionHeaderIndent + "{");

            foreach (DataItem dataItem in this.CodeLines)
            {
                // For a data item this writes "    { PROPERTIES", "      {", the properties, "
                // }", "      SECTIONS", "      {"; the two closing lines below finish with "
                // }" and "       }".
                AddBlockStart(codelines, DataItemIndent, dataItem.Properties, Structure.SectionsHeader);

                foreach (Section section in dataItem.Sections)
                {
                    AddBlockStart(codelines, SectionIndent, section.Properties, Structure.ControlsHeader);

                    foreach (SectionControl control in section.Controls)
                    {
                        // Each control appends its own lines to the shared list, passed by ref.
                        control.GetOutputCode(ref codelines, navVersion);
                    }

                    codelines.Add(SectionIndent + "  }");
                    codelines.Add(SectionIndent + "   }");
                }

                codelines.Add(DataItemIndent + "  }");
                codelines.Add(DataItemIndent + "   }");
            }

            codelines.Add(SectionHeaderIndent + "}");

            return codelines;
        }

        /// <summary>
        /// Start of a data item or section: its properties, then the header of what it holds
        /// </summary>
        private static void AddBlockStart(ArrayList codelines, string indent, ArrayList properties, string header)
        {
            codelines.Add(indent + "{ " + Structure.PropertiesHeader);
            codelines.Add(indent + "  {");
            codelines.AddRange(properties);
            codelines.Add(indent + "  }");
            codelines.Add(indent + "  " + header);
            codelines.Add(indent + "  {");
        }
    }
}
