// Moved unchanged from Core/TlsSettingsApplier.cs (issue 21; that file stays out of the build): the cipher-suite name
// lookup the TLS server host (Core/TlsServerHost.cs) calls.
namespace Core
{
	public partial class TlsSettingsApplier
	{
		public static string GetCipherSuiteName(int index)
		{
			string result;
			// Indexes outside 0..241 give an empty string rather than an exception.
			if ((index >= 0) && (index <= 241))
			{
				result = SBSSLConstants.__Global.SSLCipherSuiteNames[index];
			}
			else
			{
				result = "";
			}

			return result;
		}
	}
}
