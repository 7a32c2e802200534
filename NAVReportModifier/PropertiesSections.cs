/*
 * Two report sections that take modifications and turn their stored lines back into text. Each
 * ApplyMod either rewrites an existing line picked by the modification's Tag or, when the Tag is
 * empty, adds lines. GetOutputCode wraps the stored lines, unchanged, in the section keyword and a
 * pair of braces indented by two spaces.
 */
using System;
using System.Collections;

namespace NAVReportModifier
{
    class ObjPropSection : ReportSection
    {
        #region Fields
        private const string HeaderIndent = "  ";
        private const string PropertiesIndent = "    ";
        #endregion //Fields

        #region Methods
        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            // The parser's shared variable table is stored on the section at every call, before
            // any change is made.
            this.Variables = variables;

            // A non-empty Tag edits an existing line in place and ends the call, so NewLines are
            // never also appended.
            if (mod.Tag != string.Empty)
            {
                ModifyExistingLine(mod.Tag, mod.NewLines, ObjPropSection.PropertiesIndent);
                return;
            }

            // Without a Tag, each new line is appended only if an identical string is not already
            // stored, so applying the same modification twice adds nothing the second time.
            foreach (string ln in mod.NewLines)
            {
                if (!this.CodeLines.Contains(ln))
                    this.CodeLines.Add(ln);
            }
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            ArrayList output = new ArrayList();

            output.Add("  OBJECT-PROPERTIES");
            output.Add("  {");

            foreach (string ln in this.CodeLines) output.Add(ln);

            output.Add("  }");

            return output;
        }
        #endregion //Methods
    }

    class PropertiesSection : ReportSection
    {
        #region Fields
        private const string HeaderIndent = "  ";
        private const string PropertiesIndent = "    ";
        #endregion //Fields

        #region Methods
        internal override void ApplyMod(Modification mod, Hashtable variables)
        {
            this.Variables = variables;

            if (mod.Tag != string.Empty)
            {
                ModifyExistingLine(mod.Tag, mod.NewLines, PropertiesSection.PropertiesIndent);
                return;
            }
            
            // Modifications without a Tag are routed by Type; any type other than properties or
            // triggers throws, and the caller records that as a failed item.
            switch(mod.Type)
            {
                case Structure.TYPE.PROPERTIES:
                    this.AddProperties(mod.NewLines, PropertiesSection.PropertiesIndent);
                    break;
                case Structure.TYPE.TRIGGERS:
                    // The trigger list for the properties section is loaded into TriggerList
                    // before ChangeTrigger runs, together with the expected trigger order.
                    this.TriggerList = Structure.GetPropertiesTriggers();
                    this.ChangeTrigger(mod.Function, mod.NewLines, Structure.GetPropTriggerOrder(), PropertiesSection.PropertiesIndent);
                    break;
                default:
                    throw new Exception("No such type in Properties section");
            }
        }

        internal override ArrayList GetOutputCode(Constants.NavVersionNumber navVersion)
        {
            ArrayList output = new ArrayList();

            output.Add("  PROPERTIES");
            output.Add("  {");

            foreach (string ln in this.CodeLines) output.Add(ln);

            output.Add("  }");

            return output;
        }
        #endregion Methods
    }
}
