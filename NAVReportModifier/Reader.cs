/*
 * Contract for reading report text line by line: open, read until end of report, then close.
 */
namespace NAVReportModifier
{
	internal interface Reader
	{
		string ReadLine();
		bool EndOfReport();
		void OpenReportFile();
		void CloseReportFile();
	}
}
