/*
 * Registers Cp1006Charset.MetaClass.Instance with SBChSConvBase on the first Initialize call and
 * unregisters it in InternalFinalize; it also holds a category label and a display name.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csCP1006
{
	public static class __Global
	{
		public const string SCP1006Category = "South-West Asian";
		public const string CharsetName = "IBM AIX Pakistan (Urdu)";

		public static void  Initialize()
		{
			if (!bIsInit)
			{
				// If RegisterCharset throws here, bIsInit is never set, so a later Initialize call
				// retries.
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csCP1006.Cp1006Charset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csCP1006.Cp1006Charset.MetaClass.Instance);
		}
	}
}
