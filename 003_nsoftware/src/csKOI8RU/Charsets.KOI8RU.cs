/*
 * Registers Koi8RuCharset.MetaClass.Instance with SBChSConvBase the first time Initialize runs,
 * and passes that same instance to UnregisterCharset in InternalFinalize.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csKOI8RU
{
	public static class __Global
	{
		public const string CharsetName = "Cyrillic/Russian-Belarusian-Ukrainian (KOI8-RU)";
		
		public static void  Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				// The flag is set after registration succeeds, so if RegisterCharset throws, a
				// later Initialize call tries again.
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csKOI8RU.Koi8RuCharset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csKOI8RU.Koi8RuCharset.MetaClass.Instance);
		}
	}
}
