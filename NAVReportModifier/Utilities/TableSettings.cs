/*
 * Keeps a list of mappings from a table ID to a data item name, optionally tied to a report ID,
 * and saves or loads that list as XML. Lookups scan the list in order, so when entries share an ID
 * the earliest one wins. Lookups by table alone ignore the report ID, while the indexer setter and
 * GetSetting match on both. Save and Load use the encoding from FileReader.CodePage, so a file
 * must be read with the same code page it was written with.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace NAVReportModifier.Utilities
{
    public class TableSetting
    {
        public int TableID { get; set; }
        public string DataItemName { get; set; }
        public int ReportID { get; set; }
    }

    public class TableSettings
    {
        /// <summary>
        /// Only this list is written by the serializer; a report ID of 0 marks an entry added
        /// without a report.
        /// </summary>
        public List<TableSetting> Settings { get; set; }

        public TableSettings()
		{
            Settings = new List<TableSetting>();
		}

		/// <summary>
		/// Kept out of serialization so that only the Settings list reaches the XML.
		/// </summary>
		[XmlIgnore]
        public TableSetting this[int tableId]
		{
			// Returns the first entry with this table ID, whatever its report ID, or null if none
			// matches.
			get
			{
                foreach (TableSetting tableSetting in Settings)
				{
					if(tableSetting.TableID == tableId)
                        return tableSetting;
				}
                return null;
			}
			// Removes at most one entry matching both the value's table and report IDs, then
			// appends the value, so a replaced entry moves to the end of the list.
			set
			{
                for (int i = 0; i < Settings.Count; i++)
                {
                    if (Settings[i].TableID == value.TableID &&
                        Settings[i].ReportID == value.ReportID)
                    {
                        Settings.RemoveAt(i);
                        break;
                    }
                }
                Settings.Add(value);
			}
		}

		/// <summary>
		/// Stores the entry with report ID 0.
		/// </summary>
		public void Add(int tableId, string dataItemName)
		{
			Add(tableId, dataItemName, 0);
		}

		/// <summary>
		/// Appends without checking for duplicates; a later duplicate is shadowed by the earlier
		/// one in lookups.
		/// </summary>
		public void Add(int tableId, string dataItemName, int reportId)
		{
            TableSetting tableSetting = new TableSetting()
            {
				TableID = tableId,
				ReportID = reportId,
				DataItemName = dataItemName
            };
			Settings.Add(tableSetting);
		}

        public TableSetting GetSetting(int tableId, int reportId)
		{
			foreach (TableSetting tableSetting in Settings)
			{
				if(tableSetting.TableID == tableId && tableSetting.ReportID == reportId)
                    return tableSetting;
			}
            return null;
		}

        public void Save(string filename)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(TableSettings));

			// File.Create truncates any existing file, and disposing the writer flushes the XML.
			using (StreamWriter writer = new StreamWriter(File.Create(filename), Encoding.GetEncoding(FileReader.CodePage)))
				serializer.Serialize(writer, this);
        }

        public static TableSettings Load(string filename)
		{
            TableSettings settings = null;
			using (StreamReader reader = new StreamReader(filename, Encoding.GetEncoding(FileReader.CodePage)))
				{
                    XmlSerializer serializer = new XmlSerializer(typeof(TableSettings));
                    // Yields null rather than throwing if the root does not deserialize to
                    // TableSettings; read or format errors still propagate.
                    settings = serializer.Deserialize(reader) as TableSettings;
                }
            return settings;
        }
    }
}
