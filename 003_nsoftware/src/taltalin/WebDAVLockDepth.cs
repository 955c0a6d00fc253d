/*
 * Declares an empty WebDAVLockDepth class with only a parameterless constructor.
 */
namespace taltalin
{
    [pQ("WebDAVLockDepth")]
    public class WebDAVLockDepth
    {
        public WebDAVLockDepth()
        {
        }
    }
}
