/*
 * Registers Armscii8Charset.MetaClass.Instance with SBChSConvBase on the first Initialize call,
 * and unregisters that same instance in InternalFinalize.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csARMSCII_8
{
	public static class __Global
	{
		public const string CharsetName = "Armenian (ARMSCII-8)";

		public static void  Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				// The flag is set only after registration returns, so if RegisterCharset throws it
				// stays false and the next Initialize tries again.
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csARMSCII_8.Armscii8Charset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csARMSCII_8.Armscii8Charset.MetaClass.Instance);
		}
	}
}
