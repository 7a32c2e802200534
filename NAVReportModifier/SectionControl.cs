/*
 * Parses one control of a report section and writes it back in column layout. The constructor
 * reads six fixed fields from the semicolon-separated first line and collects every remaining
 * non-empty piece, plus each later non-empty line, as a property. GetOutputCode pads the fields
 * and puts the first property on the opening line. Each further property goes on its own deeply
 * indented line, and the control closes after the last one.
 */
namespace NAVReportModifier
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    class SectionControl
    {
        private const string ControlIndent = "            ";

        private const string SecondLineIndent = "                                                         ";

        private const string DataSetFieldName = "DataSetFieldName";

        public string Id { get; private set; }

        public string Type { get; private set; }

        public string YPos { get; private set; }

        public string XPos { get; private set; }

        public string Width { get; private set; }

        public string Height { get; private set; }

        public List<string> Properties { get; private set; }

        /// <summary>
        /// Assigns SectionControl Properties from information in passed line
        /// </summary>
        public SectionControl(ArrayList lines)
        {
            Properties = new List<string>();
            // For example, "1;Label;0;0;1000;423;Caption=Name;" splits into eight parts; the first
            // six fill the fields and the trailing empty part is skipped, leaving one property.
            // The fields themselves are not trimmed.
            string[] properties = ((string)lines[0]).Split(';');

            if (properties.Length < 6)
            {
                throw new Exception("Control is in unknown format");
            }

            Id = properties[0];
            Type = properties[1];
            YPos = properties[2];
            XPos = properties[3];
            Width = properties[4];
            Height = properties[5];

            for (int i = 6; i < properties.Length; i++)
            {
                if (properties[i].Trim() != string.Empty)
                {
                    Properties.Add(properties[i].Trim());
                }
            }

            for (int j = 1; j < lines.Count; j++)
            {
                string line = (string)lines[j];
                if (line.Trim() != string.Empty)
                {
                    // Later lines drop their trailing ';' so output can add separators uniformly.
                    Properties.Add(line.Trim().TrimEnd(';'));
                }
            }
        }

        public void GetOutputCode(ref ArrayList lines, Constants.NavVersionNumber navVersion)
        {
            // Only the first property starting with DataSetFieldName is removed, and it is removed
            // from the stored list, not just from this output.
            if (navVersion < Constants.NavVersionNumber.NAV6)
            {
                // Earlier to 2009, there was no DataSetFieldName
                // Hence removing it from control
                for (int i = 0; i < Properties.Count; i++)
                {
                    if (Properties[i].Trim().StartsWith(DataSetFieldName))
                    {
                        Properties.RemoveAt(i);
                        break;
                    }
                }
            }

            string line = ControlIndent + "{";
            // PadRight only widens, so a longer value such as a five-character Id is kept whole
            // and shifts the later columns.
            line += string.Format("{0};{1};{2};{3};{4};{5}", Id.PadRight(4), Type.PadRight(13), YPos.PadRight(5), XPos.PadRight(5), Width.PadRight(5), Height.PadRight(5));

            if (Properties.Count > 0)
            {
                line += ';' + Properties[0];
            }

            // With properties [A, B, C] the first line ends ";A;", followed by indented lines "B;"
            // and "C }". With one property the first line ends ";A }", and with none it ends with
            // " }" right after the padded height column.
            if (Properties.Count > 1)
            {
                line += ";";
            }
            else
            {
                // last line
                line += " }";
            }

            lines.Add(line);

            if (Properties.Count <= 1)
            {
                // Control end with first line
                return;
            }
            else
            {
                // Else proceed with rest of properties
                for (int i = 1; i < Properties.Count - 1; i++)
                {
                    string controlProperty = Properties[i];
                    lines.Add(SecondLineIndent + controlProperty + ";");
                }

                // End with lastline
                lines.Add(SecondLineIndent + Properties[Properties.Count - 1] + " }");
            }
        }
    }
}
