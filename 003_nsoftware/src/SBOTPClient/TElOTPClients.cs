using System;

namespace SBOTPClient
{
	/// <summary>
	/// HOTP client (the SBOTPClient unit is absent; written from OTPClientEngine's calls): the SBOTPCommon generator
	/// under the client's names.
	/// </summary>
	public class TElHOTPClient : SBOTPCommon.TElHOTPPasswordGenerator
	{
		public TElHOTPClient(byte[] KeySecret, int PasswordLength) : base(KeySecret, PasswordLength) { }

		public string GetPassword(int Counter)
		{
			return GeneratePassword(Counter);
		}
	}

	/// <summary>
	/// TOTP client (absent, as above): GetPassword() takes the current UTC time.
	/// </summary>
	public class TElTOTPClient : SBOTPCommon.TElTOTPPasswordGenerator
	{
		public TElTOTPClient(byte[] KeySecret, int PasswordLength) : base(KeySecret, PasswordLength) { }

		public string GetPassword()
		{
			return GeneratePassword(DateTime.UtcNow);
		}

		public string GetPassword(DateTime Time)
		{
			return GeneratePassword(Time);
		}
	}
}
