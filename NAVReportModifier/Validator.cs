/*
 * Checks that a report text file is well formed before it is worked on, by scanning it character
 * by character while tracking brace depth. Text before the first brace must name a report object.
 * Each block opened inside the object must start with the header GetSectionHeader expects for its
 * position and version, and closing the object checks the section count. Quoted text is skipped
 * and the rest of a line after // is ignored. Errors are recorded in errorMsg and thrown, with the
 * line count, on the next loop pass or after the last line.
 */
using System;

namespace NAVReportModifier
{
	internal class Validator
	{
		private const char openSectionToken = '{';
		private const char endSectionToken = '}';
		private const char quoteToken = '"';

		/// <summary>
		/// Current brace depth: 0 outside the object, 1 inside it, 2 inside a top-level section.
		/// </summary>
		private int section;
		private int line;
		/// <summary>
		/// Sections opened at depth 1 so far, which is the 1-based position passed to
		/// GetSectionHeader.
		/// </summary>
		private int sectionIndex;
		private bool quoted;
		/// <summary>
		/// Set when the object's outer brace closes; every later character is ignored.
		/// </summary>
		private bool reportEnded;
		private string errorMsg;

		private FileReader repReader;
		private string filename;
		private Constants.NavVersionNumber NAVVersion;

		internal Validator(string reportFilename, Constants.NavVersionNumber NAVVersion)
		{
			filename = reportFilename;
			repReader = new FileReader(filename);
			section = 0;
			sectionIndex = 0;
			quoted = false;
			line = 0;
			errorMsg = string.Empty;
			this.NAVVersion = NAVVersion;
		}

		internal void ReadAndValidate()
		{
			string currentLine = string.Empty;
			string reportTitle = string.Empty;
			string sectionHeader = string.Empty;

			repReader.OpenReportFile();
			
			while(!repReader.EndOfReport())
			{
				// An error from the previous line is thrown here after closing the file, so line
				// counts the lines read so far.
				if(errorMsg != string.Empty)
				{
					repReader.CloseReportFile();
					errorMsg = errorMsg + "\nbefore line #" + line;
					throw new Exception(errorMsg);
				}
				
				currentLine = repReader.ReadLine();
				line++;

				for(int i=0; i<currentLine.Length; i++)
				{
					// Characters before the first brace, and between sections at depth 1, are
					// gathered for the header checks.
					if(section == 0 && !reportEnded)
					{
						reportTitle = reportTitle + currentLine[i];
					}
	
					if(section == 1 && !reportEnded)
					{
						sectionHeader = sectionHeader + currentLine[i];
					}
					
					//If it's quoted and we have not finished then skip everything till the end of quote
					if(quoted && !reportEnded)
					{
						if(currentLine[i].Equals(quoteToken))
						{
							quoted = !quoted;
						}
					}
					//If it's not quoted and we have not finished, check all the tokens
					else if(!reportEnded)
					{
						if(currentLine[i].Equals(openSectionToken))
						{
							EnterNewSection(ref section, ref reportTitle, ref sectionHeader);
						}
						if(currentLine[i].Equals(endSectionToken))
						{
							ExitSection(ref section);
						}
						if(currentLine[i].Equals(quoteToken))
						{
							quoted = !quoted;
						}
					
						// Runs after the quote check, so // inside quotes never ends the line;
						// only the rest of this line is skipped.
						if(i>0 && currentLine[i-1]=='/' && currentLine[i]=='/')
						{
							break;
						}
					}
				}
			}
			repReader.CloseReportFile();
			if(errorMsg != string.Empty)
			{
				errorMsg = errorMsg + "\nbefore line #" + line;
				throw new Exception(errorMsg);
			}
			// Depth must come back to zero, or a brace has no partner.
			if(section != 0)
			{
				throw new Exception("The report is not valid : \"}\" of \"{\" character expected");
			}
		}

		private void ExitSection(ref int section)
		{
			if(section == 1)
			{
				reportEnded = true;

				// NAV6 and later need seven sections, earlier versions five; a mismatch is only
				// recorded, then thrown by ReadAndValidate.
				if(NAVVersion >= Constants.NavVersionNumber.NAV6 && sectionIndex != Structure.NAV6SectionNumber)
				{
					errorMsg = "There is a section or a \"{\" character missing";
				}
			
				if(NAVVersion < Constants.NavVersionNumber.NAV6 && sectionIndex != Structure.SectionNumber)
				{
					errorMsg = "There is a section or a \"{\" character missing";
				}
			}
			section--;
		}

		private void EnterNewSection(ref int section, ref string reportTitle, ref string sectionHeader)
		{
			// Going from depth 0 to 1 checks the title text; going from 1 to 2 counts one more
			// section and checks its header before the gathered text is cleared.
			if(section == 0)
			{
				ValidateReportHeader(reportTitle);
				reportTitle = string.Empty;
			}
			if(section == 1)
			{
				sectionIndex++;
				ValidateSectionHeader(sectionHeader);
				sectionHeader = string.Empty;
			}
			section++;
		}

		private void ValidateReportHeader(string title)
		{
			if(!title.Contains(Structure.ReportTitleTag) || !title.Contains(Structure.Header))
			{
				errorMsg = "The report doesn't have a title";
			}
		}

		private void ValidateSectionHeader(string sectionHeader)
		{
			string validHeader = Structure.GetSectionHeader(sectionIndex, NAVVersion);
			if(!sectionHeader.Contains(validHeader))
			{
				errorMsg = @"There is a section missing or an unexpected section in the report";
			}
		}

	}

	internal interface IReport
	{
		Report.StatusList Status { get; }
		bool EnableZetadocs(long newID, string newTitle, string newFilename);
		bool GetBasicInfo(out long ID, out string Title);
	}
}
