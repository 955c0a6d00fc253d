/*
 * Empty class marked with the pQ attribute naming WebDAVDepth.
 */
namespace taltalin
{

	[pQ("WebDAVDepth")]
	public class Dao
	{
	    
	}
}
