/*
 * Registers Cp1133Charset.MetaClass.Instance with SBChSConvBase the first time Initialize runs,
 * and unregisters it in InternalFinalize; it also defines a category label and a display name.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csCP1133
{
	public static class __Global
	{
		public const string SCP1133Category = "Southeast Asian";
		public const string CharsetName = "ISO-8 Lao (IBM)";

		public static void  Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				// Setting the flag only after registration means a failed registration leaves it
				// false for a retry.
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csCP1133.Cp1133Charset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csCP1133.Cp1133Charset.MetaClass.Instance);
		}
	}
}
