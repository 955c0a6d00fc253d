/*
 * Empty class marked with the pQ attribute naming OTPAlgorithm.
 */
namespace taltalin
{

	[pQ("OTPAlgorithm")]
	public class DaH
	{
	    
	}
}
