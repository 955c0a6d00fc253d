using System;
using SBBaseClasses;
using SBOTPCommon;

namespace SBOTPServer
{
	/// <summary>
	/// HOTP verifier (absent from the first commit; written from Core.OtpServerCore's calls): the password is valid if it
	/// equals the SBOTPCommon generator's password for Counter or one of the next Delta counters (the RFC 4226 look-ahead
	/// window).
	/// </summary>
	public class TElHOTPServer : TSBComponentBase
	{
		public int Delta;

		public TElHOTPServer(TSBComponentBase AOwner) : base()
		{
		}

		public bool IsPasswordValid(byte[] KeySecret, int PasswordLen, int Counter, string Password)
		{
			using (TElHOTPPasswordGenerator Generator = new TElHOTPPasswordGenerator(KeySecret, PasswordLen))
			{
				for (int i = Counter; i <= Counter + Delta; i++)
					if (Generator.GeneratePassword(i) == Password)
						return true;
			}
			return false;
		}
	}

	/// <summary>
	/// TOTP verifier (absent, as above): the password is valid if it equals the generator's password for Time or for a
	/// time up to Delta intervals before or after it (the RFC 6238 drift window).
	/// </summary>
	public class TElTOTPServer : TSBComponentBase
	{
		public int Delta;

		public TElTOTPServer(TSBComponentBase AOwner) : base()
		{
		}

		public bool IsPasswordValid(byte[] KeySecret, int PasswordLen, int TimeInterval, int HashAlgorithm, string Password, DateTime Time)
		{
			using (TElTOTPPasswordGenerator Generator = new TElTOTPPasswordGenerator(KeySecret, PasswordLen))
			{
				Generator.HashAlgorithm = HashAlgorithm;
				Generator.TimeInterval = TimeInterval;
				for (int i = -Delta; i <= Delta; i++)
					if (Generator.GeneratePassword(Time.AddSeconds((double)i * TimeInterval)) == Password)
						return true;
			}
			return false;
		}
	}
}
