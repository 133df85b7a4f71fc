/*
 * Holds compile-time build constants: a build timestamp string, a build tag and two flags.
 */
namespace GalleLio
{
    class ApplicationInfo
    {
        public const string BuildDate = "11/11/2024 02:52:47 PM UTC";
        public const string BuildTag = "624";
        public const bool Modified = false;
        public const bool Mixed = false;
    }
}
