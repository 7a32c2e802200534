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
                if (mod.Tag != string.Empty && FindLine(item.Properties, Regex.Escape(mod.Tag)) >= 0)
                {
                    dataItem = item;
                    break;
                }
            }

            if (mod.Type == Structure.TYPE.DATAITEM)
            {
                DataItem newDataItem = new ReportReader().GetDataItemFrom(this.GetNewLines(mod.NewLines, string.Empty, false));
                dataItems.Insert(dataItems.IndexOf(dataItem) + 1, newDataItem);
                return;
            }

            bool inSection = mod.SubSections.Contains(Structure.SUBSECTION.SECTIONS);
            string indent = inSection ? SectionPropertiesIndent : PropertiesIndent;
            this.CodeLines = inSection ? ((Section)dataItem.Sections[0]).Properties : dataItem.Properties;
            try
            {
                if (mod.Type == Structure.TYPE.TRIGGERS)
                {
                    this.TriggerList = inSection ? Structure.GetSectionTriggers() : Structure.GetDataItemTriggers();
                    this.ChangeTrigger(mod.Function, mod.NewLines, inSection ? Structure.GetSectionTriggerOrder() : Structure.GetDataItemTriggerOrder(), indent);
                }
                else
                {
                    this.AddProperties(mod.NewLines, indent);
                }
            }
            finally
            {
                this.CodeLines = dataItems;
            }
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            ArrayList codelines = new ArrayList();

            codelines.Add(SectionHeaderIndent + Structure.DataItemsHeader);
            codelines.Add(SectionHeaderIndent + "{");

            foreach (DataItem dataItem in this.CodeLines)
            {
                codelines.Add(DataItemIndent + "{ " + Structure.PropertiesHeader);
                codelines.Add(DataItemIndent + "  {");
                codelines.AddRange(dataItem.Properties);
                codelines.Add(DataItemIndent + "  }");
                codelines.Add(DataItemIndent + "  " + Structure.SectionsHeader);
                codelines.Add(DataItemIndent + "  {");

                foreach (Section section in dataItem.Sections)
                {
                    codelines.Add(SectionIndent + "{ " + Structure.PropertiesHeader);
                    codelines.Add(SectionIndent + "  {");
                    codelines.AddRange(section.Properties);
                    codelines.Add(SectionIndent + "  }");
                    codelines.Add(SectionIndent + "  " + Structure.ControlsHeader);
                    codelines.Add(SectionIndent + "  {");

                    foreach (SectionControl control in section.Controls)
                    {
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
    }
}
