using System;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle(NAVReportModifier.VersionInfo.Application)]
[assembly: AssemblyProduct(NAVReportModifier.VersionInfo.Application)]
[assembly: AssemblyCompany(NAVReportModifier.VersionInfo.CompanyName)]
[assembly: AssemblyCopyright(NAVReportModifier.VersionInfo.Copyright)]
[assembly: AssemblyVersion(NAVReportModifier.VersionInfo.AppVersion)]
[assembly: InternalsVisibleTo("NAVReportModifier.Tests")]

namespace NAVReportModifier
{
    /// <summary>
    /// Holds only constants and a static property, so it is never instantiated.
    /// </summary>
    public abstract class VersionInfo
    {
        public const string AppVersion =      "11.0.2006";
        public const string Application  =    "Zetadocs Report Modification Tool";
        public const string Copyright    =    "Copyright © PRIBEVEL Ltd, London";
        public const string CompanyName  =    "Pribevel";
        public const string CompanyInfo  =    "Pribevel Ltd www.pribevel.com";

        public static int AppVersionInt
        {
            get
            {
                //get major version from a version like '4.x.x'
                int index = AppVersion.IndexOf(".", 0);
                // Cuts from the first dot to the end, e.g. "7.1.3" has its dot at 1, leaving "7",
                // which parses to 7; a version with no dot gives index -1 and Remove throws.
                string ver = AppVersion.Remove(index, AppVersion.Length - index);
                return int.Parse(ver);
            }
        }
    }
}
