/*
 * Holds shared assembly metadata as compile-time string constants, which are copied into every
 * assembly that references them.
 */
namespace Bellerix
{
    public static class AssemblyGlobal
    {
        public const string Company = "UXDivers";
        public const string ProductLine = "Grial UIKit";
        public const string Year = "2017";
        public const string Copyright = "UXDivers - 2017";
        public const string Configuration = "Release";
    }
}
