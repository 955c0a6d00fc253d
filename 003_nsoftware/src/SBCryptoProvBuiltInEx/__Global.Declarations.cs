// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBCryptoProvBuiltInEx
{
	public class __Global
	{
		static readonly SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions G_Options = new SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions();
		static readonly TElBuiltInCryptoProviderEx G_Provider = new TElBuiltInCryptoProviderEx();

		public class TElBuiltInCryptoProviderEx
		{
			public SBCryptoProv.TElCustomCryptoProviderOptions Options { get { return G_Options; } }
		}

		public static TElBuiltInCryptoProviderEx BuiltInCryptoProviderEx() { return G_Provider; }
	}
}
