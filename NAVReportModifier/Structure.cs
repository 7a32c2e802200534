/*
 * Holds the keywords, table numbers and file names that mark the parts of an exported report
 * object, plus helpers built on them. GetSectionHeader maps a 1-based top-level block position to
 * the header keyword expected there for a version, and Validator checks each block against it. The
 * trigger methods come in pairs: a Hashtable from trigger name to a regex for the line that opens
 * that trigger's body, and an ArrayList listing the same names in a fixed sequence. The string
 * helpers cut text out of a line around tags or replace a tagged part, and on any exception they
 * return the input line instead of throwing. GetFunctionVariable reads a table-settings XML beside
 * the executable and creates it with defaults the first time.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace NAVReportModifier
{
	internal static class Structure
	{
		/// <summary>
		/// Braces delimit the nested blocks of the report text; Validator tracks depth with its own
		/// copies of these characters.
		/// </summary>
		internal const string SectionStart = "{";
		internal const string SectionEnd = "}";

		//  Report File Structure
		//Header
		internal const string Header = "OBJECT";
		/// <summary>
		/// The text before the report's first brace must contain both Header and this tag, or
		/// ValidateReportHeader records an error.
		/// </summary>
		internal const string ReportTitleTag = "Report";
		//End Header

		//Sections
		internal const string ObjectPropertiesHeader = "OBJECT-PROPERTIES";
		internal const string PropertiesHeader = "PROPERTIES";
		internal const string DataItemsHeader = "DATAITEMS";
		internal const string DataSetHeader = "DATASET";
		internal const string LabelsHeader = "LABELS";
		internal const string RequestFormHeader = "REQUESTFORM";
		internal const string RequestPageHeader = "REQUESTPAGE";
		internal const string CodeHeader = "CODE";
		internal const string RDLDataHeader = "RDLDATA";
		internal const string RDLDataFooter = "END_OF_RDLDATA";

		// Global Variable
		internal const string GlobalVariableHeader = "VAR";

		internal const string SectionsHeader = "SECTIONS";
		internal const string ControlsHeader = "CONTROLS";

		//Procedures
		internal const string ProceduresHeader = "PROCEDURE";
		/// <summary>
		/// Contains PROCEDURE as a substring, so a search for ProceduresHeader also finds local
		/// procedure lines.
		/// </summary>
		internal const string LocalProcedureHeader = "LOCAL PROCEDURE";
		//End Procedures
		
		//Functions
		internal const string FunctionStart = "BEGIN";
		/// <summary>
		/// The period is part of the marker, which sets it apart from a plain END.
		/// </summary>
		internal const string FunctionsEnd = "END.";
		/// <summary>
		/// Same text as GlobalVariableHeader, so a line holding VAR matches both.
		/// </summary>
		internal const string FunctionVariable = "VAR";
		//End Functions
		
		//Notes
		internal const string TableTypeTag = "DataItemTable";

		//Code
		internal const string CommentTag = @"//";
		/// <summary>
		/// A regex, not literal text: any prefix, then //--EQ, digits, a dot, digits and --; for
		/// example it matches x := 1; //--EQ1.2--.
		/// </summary>
		internal const string AddedCodeTag = @".*//--EQ\d+\.\d+--";
		//End Code

		internal const string VarID = @"ID";
		internal const string VarTitle = @"Title";
		
		internal const string VarTime = @"TimeNow";
		internal const string VarDate = @"DateNow";
		
		internal const string VarCopyLoopExpr = @"CopyLoopExpr";
		internal const string VarCopyLoopIndent = @"CopyLoopIndent";
		internal const string VarRecVar = @"RecordVariable";

		internal const string VarMajorVersionNumber = @"MajorVersionNumber";
		internal const string VarMinorVersionNumber = @"MinorVersionNumber";

		// Table numbers
		internal const int CustomerTable = 18;
		/// <summary>
		/// These numbers are the keys that initDefaultSettings writes into the table settings file
		/// and that GetFunctionVariable looks up.
		/// </summary>
		internal const int SalesHeaderTable = 36;
		internal const int SalesShipmentTable = 110;
		internal const int SalesInvoiceTable = 112;
		internal const int SalesCrMemoTable = 114;
		internal const int ReturnReceiptTable = 6660;
		internal const int PurchaseHeader = 38;
		internal const int ReturnShipmentHeader = 6650;
		internal const int PurchaseInvoiceHeader = 122;
		internal const int PurchaseCreditMemoHeader = 124;
		internal const int PurchaseReceiptHeader = 120;
		internal const int GenJournalLine = 81;
		internal const int VendorLedgerEntry = 25;

		// Var tag for RDLC-based reports
		internal const string VarTag = @"@@var:";
		internal const string VarEndTag = @"@";

		/// <summary>
		/// Expected count of top-level blocks for versions before NAV6, matching the five NAV5
		/// positions in GetSectionHeader; NAV6SectionNumber applies to NAV6 and every later
		/// version, which have seven.
		/// </summary>
		internal const int SectionNumber = 5;
		internal const int NAV6SectionNumber = 7;

		/// <summary>
		/// ModFilename is what GetModFile returns; GetFunctionVariable resolves
		/// TableSettingsFilename against Application.StartupPath.
		/// </summary>
		internal const string ModFilename = "NAVReportModifications.xml";
		internal const string ModExtFilename = "NavExportOptionsExt.xml";
		internal const string ModIntFilename = "NavExportOptionsInt.xml";
		internal const string TableSettingsFilename = "NavTableSettings.xml";

		/// <summary>
		/// Finds the data item name for a report's record variable by table number. The settings
		/// file is loaded, or created, on every call. A setting for this exact report id wins over
		/// one for the table alone, and when neither exists a plain Exception with no message is
		/// thrown, so callers must catch it.
		/// </summary>
		internal static void GetFunctionVariable(int table, int reportId, out string recVariable)
		{
			string str = System.IO.Path.Combine(Application.StartupPath, TableSettingsFilename);

			Utilities.TableSettings tset;

			// On first run the defaults are written to disk, so later calls load the same file and
			// it can be edited.
			if (!System.IO.File.Exists(str))
			{
				tset = new Utilities.TableSettings();
				initDefaultSettings(tset);
				tset.Save(str);
			}
			else
			{
				tset = Utilities.TableSettings.Load(str);
			}

			Utilities.TableSetting tsetItem = tset.GetSetting(table, reportId);
			// No entry for this report id, so fall back to the table-wide one through the indexer.
			if (tsetItem == null)
			{
				tsetItem = tset[table];
			}

			if (tsetItem != null)
			{
				recVariable = tsetItem.DataItemName;
				return;
			}

			throw new Exception();
		}

		/// <summary>
		/// Seeds one entry for each table constant above; every name except Customer is stored with
		/// surrounding double quotes, which are part of the string.
		/// </summary>
		private static void initDefaultSettings(Utilities.TableSettings settings)
		{
			settings.Add(CustomerTable, @"Customer");
			settings.Add(SalesHeaderTable, @"""Sales Header""");
			settings.Add(SalesShipmentTable, @"""Sales Shipment Header""");
			settings.Add(SalesInvoiceTable, @"""Sales Invoice Header""");
			settings.Add(SalesCrMemoTable, @"""Sales Cr.Memo Header""");
			settings.Add(GenJournalLine, @"""Gen. Journal Line""");
			settings.Add(ReturnReceiptTable, @"""Return Receipt Header""");
			settings.Add(PurchaseHeader, @"""Purchase Header""");
			settings.Add(VendorLedgerEntry, @"""Vendor Ledger Entry""");
			settings.Add(ReturnShipmentHeader, @"""Return Shipment Header""");
			settings.Add(PurchaseInvoiceHeader, @"""Purch. Inv. Header""");
			settings.Add(PurchaseCreditMemoHeader, @"""Purch. Cr. Memo Hdr.""");
			settings.Add(PurchaseReceiptHeader, @"""Purch. Rcpt. Header""");
		}

		/// <summary>
		/// Returns the header keyword expected at a 1-based top-level position for a version;
		/// Validator passes its running section count. NAV5 has five positions and NAV6 has seven,
		/// with both REQUESTFORM and REQUESTPAGE. Later versions use DATASET in place of DATAITEMS
		/// and add LABELS, so position 3 gives DATAITEMS for NAV6 but DATASET for NAV9. Any
		/// position outside the list throws.
		/// </summary>
		internal static string GetSectionHeader(int sectionIndex, Constants.NavVersionNumber version)
		{
			switch(version)
			{
				case Constants.NavVersionNumber.NAV5:
				{
					switch (sectionIndex)
					{
						case 1:
						{
							return ObjectPropertiesHeader;
						}
						case 2:
						{
							return PropertiesHeader;
						}
						case 3:
						{
							return DataItemsHeader;
						}
						case 4:
						{
							return RequestFormHeader;
						}
						case 5:
						{
							return CodeHeader;
						}
						default:
						{
							throw new Exception("No such section");
						}
					}
				}
				case Constants.NavVersionNumber.NAV6:
				{
					switch (sectionIndex)
					{
						case 1:
						{
							return ObjectPropertiesHeader;
						}
						case 2:
						{
							return PropertiesHeader;
						}
						case 3:
						{
							return DataItemsHeader;
						}
						case 4:
						{
							return RequestFormHeader;
						}
						case 5:
						{
							return RequestPageHeader;
						}
						case 6:
						{
							return CodeHeader;
						}
						case 7:
						{
							return RDLDataHeader;
						}
						default:
						{
							throw new Exception("No such section");
						}
					}
				}
				case Constants.NavVersionNumber.NAV7:
				case Constants.NavVersionNumber.NAV71:
				case Constants.NavVersionNumber.NAV8:
				case Constants.NavVersionNumber.NAV9:
				case Constants.NavVersionNumber.NAV10:
				case Constants.NavVersionNumber.NAV11:
				// BC and any unlisted enum value fall through to the newest layout.
				default:
				{
					switch (sectionIndex)
					{
						case 1:
						{
							return ObjectPropertiesHeader;
						}
						case 2:
						{
							return PropertiesHeader;
						}
						case 3:
						{
							return DataSetHeader;
						}
						case 4:
						{
							return RequestPageHeader;
						}
						case 5:
						{
							return LabelsHeader;
						}
						case 6:
						{
							return CodeHeader;
						}
						case 7:
						{
							return RDLDataHeader;
						}
						default:
						{
							throw new Exception("No such section");
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps each report-level trigger name to a regex: optional whitespace, the name, an equals
		/// sign with optional spaces, then BEGIN or VAR. Both "  OnPreReport=BEGIN" and
		/// "OnPreReport = VAR" match, and since the patterns are unanchored they can match anywhere
		/// in a line.
		/// </summary>
		internal static Hashtable GetPropertiesTriggers()
		{
			Hashtable h = new Hashtable();
			string trigger = @"\s*OnInitReport\s*=\s*(BEGIN|VAR)";
			h.Add("OnInitReport", trigger);
			trigger = @"\s*OnPreReport\s*=\s*(BEGIN|VAR)";
			h.Add("OnPreReport", trigger);
			trigger = @"\s*OnPostReport\s*=\s*(BEGIN|VAR)";
			h.Add("OnPostReport", trigger);
			trigger = @"\s*OnCreateHyperlink\s*=\s*(BEGIN|VAR)";
			h.Add("OnCreateHyperlink", trigger);
			trigger = @"\s*OnHyperlink\s*=\s*(BEGIN|VAR)";
			h.Add("OnHyperlink", trigger);
			
			return h;
		}

		/// <summary>
		/// Hashtable enumeration order is not defined, so this list fixes the sequence; its entries
		/// must match the GetPropertiesTriggers keys exactly.
		/// </summary>
		internal static ArrayList GetPropTriggerOrder()
		{
			ArrayList triggers = new ArrayList();
			triggers.Add("OnInitReport");
			triggers.Add("OnPreReport");
			triggers.Add("OnPostReport");
			triggers.Add("OnCreateHyperlink");
			triggers.Add("OnHyperlink");
			
			return triggers;
		}

		/// <summary>
		/// Data item triggers in the same regex form; the keys must stay in step with
		/// GetDataItemTriggerOrder.
		/// </summary>
		internal static Hashtable GetDataItemTriggers()
		{
			Hashtable h = new Hashtable();
			string trigger = @"\s*OnPreDataItem\s*=\s*(BEGIN|VAR)";
			h.Add("OnPreDataItem", trigger);
			trigger = @"\s*OnAfterGetRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnAfterGetRecord", trigger);
			trigger = @"\s*OnPostDataItem\s*=\s*(BEGIN|VAR)";
			h.Add("OnPostDataItem", trigger);
			
			return h;
		}

		/// <summary>
		/// Names must match the GetSectionTriggers keys.
		/// </summary>
		internal static ArrayList GetSectionTriggerOrder()
		{
			//Order Specified by Navision
			ArrayList withoutTriggers = new ArrayList();
			withoutTriggers.Add("OnPreSection");
			withoutTriggers.Add("OnPostSection");

			return withoutTriggers;
		}

		/// <summary>
		/// Section-level triggers, with the same regex shape as the report and data item maps.
		/// </summary>
		internal static Hashtable GetSectionTriggers()
		{
			Hashtable h = new Hashtable();
			string trigger = @"\s*OnPreSection\s*=\s*(BEGIN|VAR)";
			h.Add("OnPreSection", trigger);
			trigger = @"\s*OnPostSection\s*=\s*(BEGIN|VAR)";
			h.Add("OnPostSection", trigger);
			
			return h;
		}


		/// <summary>
		/// Lists exactly the keys of GetDataItemTriggers.
		/// </summary>
		internal static ArrayList GetDataItemTriggerOrder()
		{
			//Order Specified by Navision
			ArrayList triggers = new ArrayList();
			triggers.Add("OnPreDataItem");
			triggers.Add("OnAfterGetRecord");
			triggers.Add("OnPostDataItem");

			return triggers;
		}

		/// <summary>
		/// Request form triggers use Form in the open, close and activate names, while
		/// GetRequestPageTriggers uses Page there; a new trigger therefore goes into both maps and
		/// both order lists.
		/// </summary>
		internal static Hashtable GetRequestFormTriggers()
		{
			Hashtable h = new Hashtable();
			string trigger = @"\s*OnInit\s*=\s*(BEGIN|VAR)";
			h.Add("OnInit", trigger);
			trigger = @"\s*OnOpenForm\s*=\s*(BEGIN|VAR)";
			h.Add("OnOpenForm", trigger);
			trigger = @"\s*OnCloseForm\s*=\s*(BEGIN|VAR)";
			h.Add("OnCloseForm", trigger);
			trigger = @"\s*OnQueryCloseForm\s*=\s*(BEGIN|VAR)";
			h.Add("OnQueryCloseForm", trigger);
			trigger = @"\s*OnActivateForm\s*=\s*(BEGIN|VAR)";
			h.Add("OnActivateForm", trigger);
			trigger = @"\s*OnDeactivateForm\s*=\s*(BEGIN|VAR)";
			h.Add("OnDeactivateForm", trigger);
			trigger = @"\s*OnFindRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnFindRecord", trigger);
			trigger = @"\s*OnNextRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnNextRecord", trigger);
			trigger = @"\s*OnAfterGetRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnAfterGetRecord", trigger);
			trigger = @"\s*OnAfterGetCurrRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnAfterGetCurrRecord", trigger);
			trigger = @"\s*OnBeforePutRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnBeforePutRecord", trigger);
			trigger = @"\s*OnNewRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnNewRecord", trigger);
			trigger = @"\s*OnInsertRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnInsertRecord", trigger);
			trigger = @"\s*OnModifyRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnModifyRecord", trigger);
			trigger = @"\s*OnDeleteRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnDeleteRecord", trigger);
			trigger = @"\s*OnTimer\s*=\s*(BEGIN|VAR)";
			h.Add("OnTimer", trigger);
			trigger = @"\s*OnCreateHyperlink\s*=\s*(BEGIN|VAR)";
			h.Add("OnCreateHyperlink", trigger);
			trigger = @"\s*OnHyperlink\s*=\s*(BEGIN|VAR)";
			h.Add("OnHyperlink", trigger);
			
			return h;
		}

		/// <summary>
		/// Must list the same names as GetRequestFormTriggers, in this order.
		/// </summary>
		internal static ArrayList GetReqFormTriggerOrder()
		{
			ArrayList triggers = new ArrayList();
			triggers.Add("OnInit");
			triggers.Add("OnOpenForm");
			triggers.Add("OnCloseForm");
			triggers.Add("OnQueryCloseForm");
			triggers.Add("OnActivateForm");
			triggers.Add("OnDeactivateForm");
			triggers.Add("OnFindRecord");
			triggers.Add("OnNextRecord");
			triggers.Add("OnAfterGetRecord");
			triggers.Add("OnAfterGetCurrRecord");
			triggers.Add("OnBeforePutRecord");
			triggers.Add("OnNewRecord");
			triggers.Add("OnInsertRecord");
			triggers.Add("OnModifyRecord");
			triggers.Add("OnDeleteRecord");
			triggers.Add("OnTimer");
			triggers.Add("OnCreateHyperlink");
			triggers.Add("OnHyperlink");
			
			return triggers;
		}

		/// <summary>
		/// Same set as the request form map, with Page replacing Form in the open, close and
		/// activate names.
		/// </summary>
		internal static Hashtable GetRequestPageTriggers()
		{
			Hashtable h = new Hashtable();
			string trigger = @"\s*OnInit\s*=\s*(BEGIN|VAR)";
			h.Add("OnInit", trigger);
			trigger = @"\s*OnOpenPage\s*=\s*(BEGIN|VAR)";
			h.Add("OnOpenPage", trigger);
			trigger = @"\s*OnClosePage\s*=\s*(BEGIN|VAR)";
			h.Add("OnClosePage", trigger);
			trigger = @"\s*OnQueryClosePage\s*=\s*(BEGIN|VAR)";
			h.Add("OnQueryClosePage", trigger);
			trigger = @"\s*OnActivatePage\s*=\s*(BEGIN|VAR)";
			h.Add("OnActivatePage", trigger);
			trigger = @"\s*OnDeactivatePage\s*=\s*(BEGIN|VAR)";
			h.Add("OnDeactivatePage", trigger);
			trigger = @"\s*OnFindRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnFindRecord", trigger);
			trigger = @"\s*OnNextRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnNextRecord", trigger);
			trigger = @"\s*OnAfterGetRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnAfterGetRecord", trigger);
			trigger = @"\s*OnAfterGetCurrRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnAfterGetCurrRecord", trigger);
			trigger = @"\s*OnBeforePutRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnBeforePutRecord", trigger);
			trigger = @"\s*OnNewRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnNewRecord", trigger);
			trigger = @"\s*OnInsertRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnInsertRecord", trigger);
			trigger = @"\s*OnModifyRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnModifyRecord", trigger);
			trigger = @"\s*OnDeleteRecord\s*=\s*(BEGIN|VAR)";
			h.Add("OnDeleteRecord", trigger);
			trigger = @"\s*OnTimer\s*=\s*(BEGIN|VAR)";
			h.Add("OnTimer", trigger);
			trigger = @"\s*OnCreateHyperlink\s*=\s*(BEGIN|VAR)";
			h.Add("OnCreateHyperlink", trigger);
			trigger = @"\s*OnHyperlink\s*=\s*(BEGIN|VAR)";
			h.Add("OnHyperlink", trigger);
			
			return h;
		}

		/// <summary>
		/// Must list the same names as GetRequestPageTriggers.
		/// </summary>
		internal static ArrayList GetReqPageTriggerOrder()
		{
			ArrayList triggers = new ArrayList();
			triggers.Add("OnInit");
			triggers.Add("OnOpenPage");
			triggers.Add("OnClosePage");
			triggers.Add("OnQueryClosePage");
			triggers.Add("OnActivatePage");
			triggers.Add("OnDeactivatePage");
			triggers.Add("OnFindRecord");
			triggers.Add("OnNextRecord");
			triggers.Add("OnAfterGetRecord");
			triggers.Add("OnAfterGetCurrRecord");
			triggers.Add("OnBeforePutRecord");
			triggers.Add("OnNewRecord");
			triggers.Add("OnInsertRecord");
			triggers.Add("OnModifyRecord");
			triggers.Add("OnDeleteRecord");
			triggers.Add("OnTimer");
			triggers.Add("OnCreateHyperlink");
			triggers.Add("OnHyperlink");
			
			return triggers;
		}

		/// <summary>
		/// GetModFile accepts this value but returns one file name either way.
		/// </summary>
		internal enum REPORT_TYPE
		{
			NORMAL = 1,
			UNKNOWN = -1
		}

		/// <summary>
		/// Identifiers returned by ConvertToSection; these values are not the positions that
		/// GetSectionHeader numbers.
		/// </summary>
		internal enum SECTION
		{
			HEADER = 1,
			OBJECT_PROPERTIES = 2,
			PROPERTIES = 3,
			DATAITEMS = 4,
			REQUESTFORM = 5,
			REQUESTPAGE = 6,
			CODE = 7,
			RDLDATA = 8,
			DATASET = 9,
			LABELS = 10

		}
		
		internal enum SUBSECTION
		{
			PROPERTIES = 1,
			SECTIONS = 2,
			CONTROLS = 3,
			VARIABLES = 4,
			PROCEDURES = 5
		}

		internal enum SUBTYPE
		{
			CODE = 1,
			VARIABLES = 2,
		}

		/// <summary>
		/// No text converts to CONTROLS in ConvertToType.
		/// </summary>
		internal enum TYPE
		{
			PROPERTIES = 1,
			TRIGGERS = 2,
			VARIABLES = 3,
			PROCEDURES = 4,
			CONTROLS = 5,
			DATAITEM = 6,
			COLUMN = 7
		}

		/// <summary>
		/// The report type is ignored, so every caller gets ModFilename.
		/// </summary>
		internal static string GetModFile(REPORT_TYPE reportType)
		{
			return ModFilename;
		}

		/// <summary>
		/// Case-insensitive through ToLower; unknown names throw, and a null argument throws a
		/// NullReferenceException from ToLower.
		/// </summary>
		internal static SECTION ConvertToSection(string sect)
		{
			switch (sect.ToLower())
			{
				case "header":
				{
					return SECTION.HEADER;
				}
				case "object-properties":
				{
					return SECTION.OBJECT_PROPERTIES;
				}
				case "properties":
				{
					return SECTION.PROPERTIES;
				}
				case "dataitems":
				{
					return SECTION.DATAITEMS;
				}
				case "requestform":
				{
					return SECTION.REQUESTFORM;
				}
				case "requestpage":
				{
					return SECTION.REQUESTPAGE;
				}
				case "code":
				{
					return SECTION.CODE;
				}
				case "rdldata":
				{
					return SECTION.RDLDATA;
				}
				case "dataset":
				{
					return SECTION.DATASET;
				}
				case "labels":
				{
					return SECTION.LABELS;
				}
				default:
				{
					throw new Exception("Unknown section");
				}
			}
		}

		/// <summary>
		/// The singular text section maps to SECTIONS while the other names are plural; unknown
		/// text throws.
		/// </summary>
		internal static SUBSECTION ConvertToSubSection(string subSect)
		{
			switch (subSect.ToLower())
			{
				case "section":
				{
					return SUBSECTION.SECTIONS;
				}
				case "properties":
				{
					return SUBSECTION.PROPERTIES;
				}
				case "procedures":
				{
					return SUBSECTION.PROCEDURES;
				}
				case "variables":
				{
					return SUBSECTION.VARIABLES;
				}
				case "controls":
				{
					return SUBSECTION.CONTROLS;
				}
				default:
				{
					throw new Exception("Unknown Subsection");
				}
			}
		}

		/// <summary>
		/// Unlike ConvertToSection, unknown text does not throw but falls back to PROPERTIES; the
		/// trigger text is singular.
		/// </summary>
		internal static TYPE ConvertToType(string type)
		{
			switch (type.ToLower())
			{
				case "properties":
				{
					return TYPE.PROPERTIES;
				}
				case "trigger":
				{
					return TYPE.TRIGGERS;
				}
				case "variables":
				{
					return TYPE.VARIABLES;
				}
				case "procedures":
				{
					return TYPE.PROCEDURES;
				}
				case "dataitem":
				{
					return TYPE.DATAITEM;
				}
				case "column":
				{
					return TYPE.COLUMN;
				}
				default:
				{
					return TYPE.PROPERTIES;
				}
			}
		}

		/// <summary>
		/// Anything other than variables, including unknown text, gives CODE.
		/// </summary>
		internal static SUBTYPE ConvertToSubtype(string subtype)
		{
			switch (subtype.ToLower())
			{
				case "code":
				{
					return SUBTYPE.CODE;
				}
				case "variables":
				{
					return SUBTYPE.VARIABLES;
				}
				default:
				{
					return SUBTYPE.CODE;
				}
			}
		}

		/// <summary>
		/// Gives the NAV5 block headers plus SECTIONS and CONTROLS; DATASET, REQUESTPAGE, LABELS
		/// and RDLDATA are not in the list.
		/// </summary>
		internal static ArrayList GetPossibleHeaders()
		{
			ArrayList headers = new ArrayList();
			headers.Add(ObjectPropertiesHeader);
			headers.Add(PropertiesHeader);
			headers.Add(DataItemsHeader);
			headers.Add(SectionsHeader);
			headers.Add(ControlsHeader);
			headers.Add(RequestFormHeader);
			headers.Add(CodeHeader);

			return headers;
		}

		/// <summary>
		/// Returns the text after the first occurrence of tag, so GetInfoAfter("=", "ID=50000")
		/// gives 50000. A missing tag returns the whole line, and any exception, such as on a null
		/// line, also returns line.
		/// </summary>
		internal static string GetInfoAfter(string tag, string line)
		{
			try
			{
				int index = line.IndexOf(tag);
				if(index < 0)
				{
					return line;
				}

				// The tag ends the line, so nothing follows it.
				if(line.Length <= index + tag.Length)
				{
					return string.Empty;
				}

				string value = line.Substring(index + tag.Length, line.Length - (index + tag.Length));
				return value;

			}
			catch
			{
				return line;
			}
		}

		internal static string GetInfoBetween(string begTag, string endTag, string line)
		{
			try
			{
				int begIndex = line.IndexOf(begTag);
				if(begIndex < 0)
				{
					return line;
				}

				string str = line.Substring(begIndex + begTag.Length, line.Length - (begIndex + begTag.Length));
				int endIndex = str.IndexOf(endTag);
				if(endIndex < 0)
				{
					return str;
				}

				str = str.Substring(0, endIndex);
				return str;
			}
			catch
			{
				return line;
			}
		}

		internal static string InsertAtTags(string varValue, string begTag, string endTag, string line)
		{
			try
			{
				int begIndex = line.IndexOf(begTag);
				// A begTag at index 0 counts the same as a missing one, so a line that starts with
				// the tag comes back unchanged.
				if(begIndex <= 0)
				{
					return line;
				}

				string beforeEndTag = line.Substring(0, begIndex);
				line = line.Remove(0, begIndex + begTag.Length);

				int endIndex = line.IndexOf(endTag);
				if(endIndex < 0)
				{
					return line;
				}

				if(line.Length < endIndex + endTag.Length)
				{
					return line;
				}

				string afterEndTag = line.Substring(endIndex + endTag.Length, line.Length - (endIndex + endTag.Length));
				return beforeEndTag + varValue + afterEndTag;
			}
			catch
			{
				return line;
			}
		}

		/// <summary>
		/// Text before the first tag; empty when the tag is missing or starts the line.
		/// </summary>
		internal static string GetInfoBefore(string tag, string line)
		{
			try
			{
				int index = line.IndexOf(tag);
				if(index <= 0)
				{
					return string.Empty;
				}

				string value = line.Substring(0, index);
				return value;

			}
			catch
			{
				return line;
			}
		}

		/// <summary>
		/// Drops double-quoted passages along with their quotes and keeps the text around them.
		/// Name="Sales Header"; yields Name=; because Name= goes to beforeQuote, the quoted part is
		/// skipped and the tail ; is appended. A line with no quote, or one starting with a quote,
		/// is returned unchanged.
		/// </summary>
		internal static string GetUnquotedInfo(string currentLine)
		{
			try
			{
				string unquotedLine = string.Empty;
				string beforeQuote = string.Empty;
				int index;

				index = currentLine.IndexOf('"');
				if(index <= 0)
				{
					return currentLine;
				}
				// Each pass consumes one opening quote and, if there is one, its closing quote; an
				// unmatched quote is simply dropped, so a"b gives ab.
				while(currentLine.IndexOf('"') >= 0)
				{
					index = currentLine.IndexOf('"');
					if(index >= 0)
					{
						beforeQuote = beforeQuote + GetInfoBefore("\"", currentLine);
						currentLine = GetInfoAfter("\"", currentLine);
					}

					index = currentLine.IndexOf('"');
					if(index >= 0)
					{
						unquotedLine = unquotedLine + GetInfoBefore("\"", currentLine);
						currentLine = GetInfoAfter("\"", currentLine);
					}
				}
				return beforeQuote + currentLine;
			}
			catch
			{
				return currentLine;
			}
		}
	}
}
