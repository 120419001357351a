/*
 * Holds the version string of the assembly containing LibrarySetup, which the static constructor
 * reads once on first use.
 */
using System.Reflection;

namespace TORVATIA.Worker
{
    static class About
    {
        public static string LPECoreVersion { get; private set; }
        public static bool IsDevelopmentEdition { get; private set; }

        // CTOR
        static About()
        {
            LPECoreVersion = typeof(QuataNex.LPE.Core.LibrarySetup).Assembly.GetName().Version.ToString();
        }

    }
}
