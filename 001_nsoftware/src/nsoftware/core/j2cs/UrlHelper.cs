      
/*
 * Delegates string URL encoding to System.Web's HttpUtility.UrlEncode, which writes spaces as plus
 * signs.
 */
namespace nsoftware.core.j2cs
{
	internal class UrlHelper
	{
		internal static string UrlEncode(string value)
		{
         return System.Web.HttpUtility.UrlEncode(value);
		}
	}
}
