// Written from their caller (Core.TlsSettingsApplier's socket settings): the SBSocket unit's SOCKS authentication and
// version codes, in the int form TElBaseSocketClient's SocksAuthentication/SocksVersion hold.
namespace SBSocket
{
	public static class TElSocksAuthentication
	{
		public const int saNoAuthentication = 0;
		public const int saUsercode = 1;
	}

	public static class TElSocksVersion
	{
		public const int elSocks4 = 0;
		public const int elSocks5 = 1;
	}
}
