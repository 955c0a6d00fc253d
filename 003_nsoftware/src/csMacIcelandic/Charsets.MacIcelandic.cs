/*
 * Registers TPlMacIcelandic.MetaClass.Instance with SBChSConvBase once, through Initialize, and
 * unregisters that same instance through InternalFinalize.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csMacIcelandic
{
	public static class __Global
	{
		public const string SMacIcelandic = "Icelandic (Mac)";

		public static void  Initialize()
		{
			// This guard keeps repeated Initialize calls from adding the instance to the registry
			// twice.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csMacIcelandic.TPlMacIcelandic.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csMacIcelandic.TPlMacIcelandic.MetaClass.Instance);
		}
	}
}
