/*
 * Gives each report version a number that rises with each release, so versions can be compared
 * with < and >=.
 */
namespace NAVReportModifier.Constants
{
	public enum NavVersionNumber
	{
		NAV5 = 50,
		NAV6 = 60,
		NAV7 = 70,
		NAV71 = 71,
		NAV8 = 80,
		NAV9 = 90,
		NAV10 = 100,
		NAV11 = 110,
		BC = 130
	}
}
