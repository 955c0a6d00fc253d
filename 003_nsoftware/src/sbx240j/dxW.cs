/*
 * Maps WebDAV depth values to integers and declares two empty tag classes marked with aF names.
 */
using sbx240J;
using SBWebDAVCommon;

namespace sbx240J
{
	[aF("WebDAVDepth")]
	public class WebDAVDepthTag
	{
	public WebDAVDepthTag()
	{
	}
	}

public class dxN
{
	/// <summary>
	/// Zero, one and infinity map to 0, 1 and 2; any other value also yields 0.
	/// </summary>
	public static int fR(TSBWebDAVDepth depth)
	{
		switch (depth)
		{
			case TSBWebDAVDepth.wddZero: 
				return 0;
			case TSBWebDAVDepth.wddOne: 
				return 1;
			case TSBWebDAVDepth.wddInfinity: 
				return 2;
		}
		return 0;
	}

public dxN()
{
}

}

	[aF("OTPAlgorithm")]
	public class OTPAlgorithmTag
	{
	public OTPAlgorithmTag()
	{
	}
	}
}
