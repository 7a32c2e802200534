namespace NAVReportModifier
{
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Base of every section of a report: its lines and the helpers that modify them
    /// </summary>
    abstract class ReportSection
    {
        /// <summary>
        /// Lines of the section as ReportReader reads them
        /// </summary>
        internal ArrayList CodeLines;

        /// <summary>
        /// Values of the @@var:Name@ tags of the new lines
        /// </summary>
        protected Hashtable Variables;

        /// <summary>
        /// Trigger names and the pattern of their first line
        /// </summary>
        protected Hashtable TriggerList;

        /// <summary>
        /// Constructor to assign the memory to resources and initialise variable
        /// </summary>
        protected ReportSection()
        {
            // Variables and TriggerList stay null here. ApplyMod must set Variables, and callers
            // must set TriggerList before GetNewLines or ChangeTrigger read them.
            this.CodeLines = new ArrayList();
        }

        internal abstract void ApplyMod(Modification mod, Hashtable variables);

        /// <summary>
        /// May return null where the section writes nothing for the version, as ReqPageSection does
        /// before NAV6.
        /// </summary>
        internal abstract ArrayList GetOutputCode(Constants.NavVersionNumber navVersion);

        /// <summary>
        /// Replace the line that holds the tag by the new lines
        /// </summary>
        protected void ModifyExistingLine(string tag, ArrayList lines, string indent)
        {
            // FindLine takes a regular expression, so the tag is escaped to match literally. Only
            // the first line holding it is replaced.
            int index = FindLine(this.CodeLines, Regex.Escape(tag));
            if (index < 0)
            {
                throw new Exception("No line holds " + tag);
            }

            this.CodeLines.RemoveAt(index);
            this.CodeLines.InsertRange(index, this.GetNewLines(lines, indent, false));
        }

        /// <summary>
        /// Add the new property lines
        /// </summary>
        protected void AddProperties(ArrayList lines, string indent)
        {
            this.CodeLines.AddRange(this.GetNewLines(lines, indent, false));
        }

        /// <summary>
        /// Add the new lines to the code of a trigger; a trigger the lines lack is
        /// written at the place that the trigger order gives it
        /// </summary>
        protected void ChangeTrigger(string function, ArrayList lines, ArrayList triggerOrder, string indent)
        {
            // function must be a key of TriggerList, whose value is the pattern of the trigger's
            // first line.
            int index = FindLine(this.CodeLines, (string)this.TriggerList[function]);

            if (index < 0)
            {
                // Before the first trigger that follows it in NAV's order, else at the end
                index = this.CodeLines.Count;
                // The loop stops at the first later trigger present. A function missing from
                // triggerOrder gives IndexOf -1, so the scan starts from the first trigger.
                for (int i = triggerOrder.IndexOf(function) + 1; i < triggerOrder.Count && index == this.CodeLines.Count; i++)
                {
                    int next = FindLine(this.CodeLines, (string)this.TriggerList[triggerOrder[i]]);
                    if (next >= 0)
                    {
                        index = next;
                    }
                }

                string begin = indent + function + "=BEGIN";
                // This puts END; under BEGIN. With an indent of six spaces and "OnInit", begin is
                // 18 characters; minus 5 for BEGIN, that gives 13 spaces.
                string endIndent = new string(' ', begin.Length - Structure.FunctionStart.Length);
                ArrayList trigger = this.GetNewLines(lines, endIndent + "  ", true);
                trigger.Insert(0, begin);
                trigger.Add(endIndent + "END;");
                this.CodeLines.InsertRange(index, trigger);
                return;
            }

            // The trigger's END; stands under the BEGIN that follows its "="
            string end = new string(' ', ((string)this.CodeLines[index]).IndexOf('=') + 1);
            int endIndex = index + 1;
            // END; is matched with its exact indent, so END; lines of inner blocks at other
            // columns are passed over. The trigger must have its own END; or the index runs past
            // the list.
            while (((string)this.CodeLines[endIndex]).TrimEnd() != end + "END;")
            {
                endIndex++;
            }

            // The check covers the trigger from its first line up to its END;, so a trigger that
            // already carries marked code is not changed twice.
            CheckNotConverted(this.CodeLines.GetRange(index, endIndex - index), function);
            // Inserting at the END; index appends the new lines after the trigger's existing code.
            this.CodeLines.InsertRange(endIndex, this.GetNewLines(lines, end + "  ", true));
        }

        /// <summary>
        /// Apply a properties or trigger modification to lines that the section holds, such as a data item's
        /// </summary>
        protected void ModifyLines(ArrayList lines, Modification mod, Hashtable triggers, ArrayList triggerOrder, string indent)
        {
            ArrayList sectionLines = this.CodeLines;
            // The given list is changed in place, since the helpers work on CodeLines. The finally
            // puts the section's own lines back even when a helper throws; TriggerList keeps the
            // given table afterwards.
            this.CodeLines = lines;
            this.TriggerList = triggers;
            try
            {
                if (mod.Type == Structure.TYPE.TRIGGERS)
                {
                    this.ChangeTrigger(mod.Function, mod.NewLines, triggerOrder, indent);
                }
                else
                {
                    this.AddProperties(mod.NewLines, indent);
                }
            }
            finally
            {
                this.CodeLines = sectionLines;
            }
        }

        /// <summary>
        /// The new lines, indented, with their variable tags replaced; code lines end with the added code comment
        /// </summary>
        protected ArrayList GetNewLines(ArrayList lines, string indent, bool code)
        {
            ArrayList newLines = new ArrayList();

            foreach (string line in lines)
            {
                string newLine;
                string replaced = indent + line;
                // Each pass replaces one @@var:Name@ tag, and the loop ends when a pass changes
                // nothing. A name missing from Variables is replaced by nothing, since
                // concatenating null gives an empty string.
                do
                {
                    newLine = replaced;
                    string name = Structure.GetInfoBetween(Structure.VarTag, Structure.VarEndTag, newLine);
                    replaced = Structure.InsertAtTags((string)this.Variables[name], Structure.VarTag, Structure.VarEndTag, newLine);
                }
                while (replaced != newLine);

                if (code)
                {
                    // The marker matches Structure.AddedCodeTag, which CheckNotConverted looks
                    // for. With version 2.1, a line ends in " //--EQ2.1--".
                    newLine += " //--EQ" + this.Variables[Structure.VarMajorVersionNumber] + "." + this.Variables[Structure.VarMinorVersionNumber] + "--";
                }

                newLines.Add(newLine);
            }

            return newLines;
        }

        /// <summary>
        /// Raise AlreadyConvertedException where the lines hold code added by this tool
        /// </summary>
        protected static void CheckNotConverted(ArrayList lines, string where)
        {
            if (FindLine(lines, Structure.AddedCodeTag) >= 0)
            {
                throw new Exceptions.AlreadyConvertedException("The report has already been modified: code added by this tool stands in " + where + ".");
            }
        }

        /// <summary>
        /// Index of the first line that matches the pattern, -1 where none does
        /// </summary>
        protected static int FindLine(ArrayList lines, string pattern)
        {
            // The pattern is not anchored, so a match anywhere in a line counts.
            Regex regex = new Regex(pattern);
            for (int i = 0; i < lines.Count; i++)
            {
                if (regex.IsMatch((string)lines[i]))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
