using TSBWebDAVDepth = SBWebDAVCommon.TSBWebDAVDepth;

namespace taltalin
{

	/// <summary>
	/// Maps the WebDAV depth to 0, 1 or 2. Unknown values map to 0, the same as wddZero.
	/// </summary>
	public class DaE
	{
		
		public static int u(TSBWebDAVDepth depth)
		{
			int result;
			switch ((int) depth)
			{
				case (int) TSBWebDAVDepth.wddZero:
					result = 0;
					break;
				
				case (int) TSBWebDAVDepth.wddOne:
					result = 1;
					break;
				
				case (int) TSBWebDAVDepth.wddInfinity:
					result = 2;
					break;
				
				default:
					result = 0;
					break;
				
			}
			return result;
		}
	}
}
