/*
 * Makes TPlHPRoman8 available through SBChSConvBase by registering its MetaClass.Instance once,
 * from Initialize; InternalFinalize unregisters it.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csHPRoman8
{
	public static class __Global
	{
		public const string SHPRoman8 = "HP Roman-8";
		
		public static void  Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				// If registration throws, this assignment is skipped and the next Initialize call
				// retries.
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csHPRoman8.TPlHPRoman8.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csHPRoman8.TPlHPRoman8.MetaClass.Instance);
		}
	}
}
