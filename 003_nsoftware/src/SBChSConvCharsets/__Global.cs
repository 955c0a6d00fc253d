// Written from its caller (SBMIME.TElMessage's class constructor): the charset registration of the absent SBChSConvCharsets unit.
// The converter uses the platform's encodings; on .NET (Core) the code-page encodings are registered here.
namespace SBChSConvCharsets
{
	public static class __Global
	{
		private static bool bIsInit;

		public static void Initialize()
		{
			if (bIsInit) return;
#if NETCOREAPP
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
#endif
			bIsInit = true;
		}
	}
}
