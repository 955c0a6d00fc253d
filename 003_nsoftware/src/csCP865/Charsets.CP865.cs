/*
 * Registers Cp865Charset.MetaClass.Instance with SBChSConvBase on the first Initialize call and
 * unregisters it in InternalFinalize; it also defines a category label and a display name.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csCP865
{
	public static class __Global
	{
		public const string SCP865Category = "North European";
		public const string CharsetName = "DOS Nordic (IBM-865)";

		public static void  Initialize()
		{
			// The guard means only the first successful Initialize call registers the instance.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csCP865.Cp865Charset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csCP865.Cp865Charset.MetaClass.Instance);
		}
	}
}
