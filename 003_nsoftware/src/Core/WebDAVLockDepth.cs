/*
 * Integer codes for the WebDAV lock depth: zero, one or infinity.
 */
namespace Core
{
    [ClassName("WebDAVLockDepth")]
    public class WebDAVLockDepth
    {
        public const int Zero = 0;
        public const int One = 1;
        public const int Infinity = 2;
    }
}
