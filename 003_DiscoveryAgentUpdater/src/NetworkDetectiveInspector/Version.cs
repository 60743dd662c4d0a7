/*
 * Holds build-wide static settings read by other code: the version string that the updater prints
 * for -v and writes to its log, plus flags and marker-file paths for choosing update servers and
 * other features.
 */
namespace NetworkDetectiveInspector
{
    public static class Version
    {
        /// <summary>
        /// Printed by the -v switch and logged each time Work.Start runs, so changing it changes
        /// what both report.
        /// </summary>
        public static string version = "2026.07.11.01";

        public static bool allowEuroZoning = true;

        // update server info
        public static bool useSdsOverride = false;
        public static bool useDev = false;
        public static bool useStaging = false;

        // production settings
        public static string internalFile = @"c:\rfshare\useinternal.txt";
        public static string supportFile = @"c:\rfshare\usesupport.txt";
        public static string alphaFile = @"c:\rfshare\usealpha.txt";
        public static string betaFile = @"c:\rfshare\usebeta.txt";
        public static string internalWsFile = @"c:\rfshare\usewsinternal.txt";
        public static string rftdcFile = @"c:\rfshare\userftdc.txt";
        public static bool useRftdc = false;
        public static string farmReportServerFile = @"c:\rfshare\farm-report-server.txt";
        public static bool isFarmReportServer = false;
        public static bool isBetaFarmReportServer = false;
        public static string gvm10File = @"c:\rfshare\usegvm10.txt";
        public static bool useGvm10 = false;

        public static bool useRegistration = true;
    }
}
