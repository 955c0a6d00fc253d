// Moved unchanged from Core/TlsSettingsApplier.cs (that file stays out of the build): the cipher-suite name
// lookups the TLS server host (Core/TlsServerHost.cs) and the TLS settings base (Core/TlsClientSettingsBase.cs) call.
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

		public static int FindCipherSuiteIndex(string name)
		{
			// An unknown name returns 0, the same as a match at index 0, so callers cannot tell
			// them apart.
			int result = 0;
			for (int index = 0; index <= 241; index++)
			{
				if (SBStrUtils.__Global.StringEquals(name, SBSSLConstants.__Global.SSLCipherSuiteNames[index], true))
				{
					result = index;
					break;
				}
			}

			return result;
		}
	}
}
