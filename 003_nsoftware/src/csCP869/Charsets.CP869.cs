/*
 * Registers Cp869Charset.MetaClass.Instance with SBChSConvBase on the first Initialize call, and
 * unregisters that instance in InternalFinalize.
 */
using SBChSConvConsts;
using SBChSConvBase;

namespace csCP869
{
	public static class __Global
	{
		public const string CharsetName = "Greek, Modern (IBM-869)";

		public static void  Initialize()
		{
			// Once bIsInit is true, further Initialize calls leave the registry untouched.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		
		internal static void  InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset( global::csCP869.Cp869Charset.MetaClass.Instance);
		}
		
		internal static void  InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset( global::csCP869.Cp869Charset.MetaClass.Instance);
		}
	}
}
