namespace NAVReportModifier
{
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// One modification of NAVReportModifications.xml: where it goes and the lines it adds
    /// </summary>
    class Modification
    {
        /// <summary>
        /// The fields are filled by SetModAttributes. A child missing from the node leaves its text
        /// empty.
        /// </summary>
        internal Structure.SECTION Section;
        internal ArrayList SubSections;
        internal Structure.TYPE Type;
        internal string Function;
        internal string Tag;
        internal ArrayList NewLines;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        internal Modification()
        {
            // Both lists start empty rather than null. A node without subsection or line children
            // then yields empty lists, and callers can use Count at once.
            this.SubSections = new ArrayList();
            this.NewLines = new ArrayList();
        }

        /// <summary>
        /// Fill the modification from one modification node of the list
        /// </summary>
        internal void SetModAttributes(XmlNode modNode)
        {
            this.Section = Structure.ConvertToSection(GetText(modNode, "section"));
            this.Type = Structure.ConvertToType(GetText(modNode, "type"));
            this.Function = GetText(modNode, "function");
            this.Tag = GetText(modNode, "tag");

            foreach (XmlNode subSection in modNode.SelectNodes("subsection"))
            {
                // Subsections and lines are kept in document order. Several subsection and line
                // nodes per modification are allowed.
                this.SubSections.Add(Structure.ConvertToSubSection(subSection.InnerText));
            }

            foreach (XmlNode line in modNode.SelectNodes("line"))
            {
                this.NewLines.Add(line.InnerText);
            }
        }

        /// <summary>
        /// Text of a child node, string.Empty when there is none
        /// </summary>
        private static string GetText(XmlNode modNode, string name)
        {
            XmlNode node = modNode.SelectSingleNode(name);
            // Only the first child with that name is read. Further ones are ignored.
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
