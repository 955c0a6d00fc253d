/*
 * Display names for four operating systems; the class name also matches System.OperatingSystem.
 */
namespace Secure.Auth.Suite.Common.Utils
{
    internal static class OperatingSystem
    {
        internal const string OS_ANDROID = "Android";
        internal const string OS_IOS     = "iOS";
        internal const string OS_MACOS   = "Mac OS";
        internal const string OS_WINDOWS = "Windows";
    }
}
