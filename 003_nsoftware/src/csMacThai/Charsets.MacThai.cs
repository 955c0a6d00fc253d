/*
 * Makes TPlMacThai available by registering its MetaClass.Instance with SBChSConvBase once, from
 * Initialize, and unregistering it in InternalFinalize; it also holds a category label and a
 * display name.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csMacThai
{
	public static class __Global
	{
		public const string SMacThaiCategory = "South-West Asian";
		public const string SMacThai = "Thai (Mac)";

		public static void  Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				// Reached only when registration did not throw, so a failure leaves the flag false
				// for a retry.
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csMacThai.TPlMacThai.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csMacThai.TPlMacThai.MetaClass.Instance);
		}
	}
}
