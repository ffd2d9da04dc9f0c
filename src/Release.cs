/*
 * Builds version strings from fixed parts: the full string joins prefix, four numbers and build
 * stamp with separators, and the main one keeps only major and minor.
 */
namespace RALNOLIO.Multitouch
{
    static class Release
    {
        static string prefix = "Beta";
        static int majorVer = 1;
        static int minorVer = 1;
        static int buildVer = 9;
        static int revisionVer = 6800;

        static string buildDate = "20100322";
        public static string fullVersion = prefix + "-" + majorVer + "." + minorVer + "." + buildVer + "." + revisionVer + "." + buildDate;
        public static string mainVersion = majorVer + "." + minorVer;
    }
}
