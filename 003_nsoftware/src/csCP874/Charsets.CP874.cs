/*
 * Makes Cp874Charset available by registering its MetaClass.Instance with SBChSConvBase once, from
 * Initialize, and unregistering it in InternalFinalize; it also holds a category label and a
 * display name.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csCP874
{
	public static class __Global
	{
		public const string SCP874Category = "South-West Asian";
		public const string CharsetName = "Thai (ISO-8859-11/TIS-620/Windows-874)";

		public static void  Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				// Only reached when registration did not throw, so a failure leaves room for a
				// retry.
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csCP874.Cp874Charset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csCP874.Cp874Charset.MetaClass.Instance);
		}
	}
}
