/*
 * Integer codes for the WebDAV lock scope: exclusive or shared.
 */
namespace Core
{
    [ClassName("WebDAVLockScope")]
    public class WebDAVLockScope
    {
        public const int Exclusive = 0;
        public const int Shared = 1;
    }
}
