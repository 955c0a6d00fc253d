using System;
using System.Security.Cryptography;

namespace SBOTPCommon
{
	/// <summary>
	/// The byte overload of GeneratePassword (absent from the first commit, written from the counter and time overloads
	/// that call it): HMAC of the 8-byte counter under the key secret with FHashAlgorithm, dynamic truncation, the last
	/// PasswordLen decimal digits.
	/// </summary>
	public partial class TElHOTPPasswordGenerator
	{
		public string GeneratePassword(byte[] Data)
		{
			if (FKeySecret == null || FKeySecret.Length == 0)
				throw new EElOTPError(__Global.SB_OTP_ERROR_KEY_EMPTY);
			if (FPasswordLen <= 0)
				throw new EElOTPError(__Global.SB_OTP_ERROR_NO_PASSWORD_LENGTH);
			if (Data == null || Data.Length == 0)
				throw new EElOTPError(__Global.SB_OTP_ERROR_DATA_EMPTY);
			if (Data.Length > 8)
				throw new EElOTPError(__Global.SB_OTP_ERROR_DATA_TOO_LONG);
			byte[] Counter = new byte[8];
			Array.Copy(Data, 0, Counter, 8 - Data.Length, Data.Length);
			HMAC Mac;
			if (FHashAlgorithm == 29443)
				Mac = new HMACSHA256(FKeySecret);
			else if (FHashAlgorithm == 29445)
				Mac = new HMACSHA512(FKeySecret);
			else if (FHashAlgorithm == 29441)
				Mac = new HMACSHA1(FKeySecret);
			else
				throw new EElOTPError(__Global.SB_OTP_ERROR_NOT_SUPPORTED_ALGORITHM);
			byte[] Hash;
			using (Mac)
				Hash = Mac.ComputeHash(Counter);
			int Offset = Hash[Hash.Length - 1] & 0x0F;
			long Code = ((Hash[Offset] & 0x7F) << 24) | (Hash[Offset + 1] << 16) | (Hash[Offset + 2] << 8) | Hash[Offset + 3];
			if (FPasswordLen < 10)
			{
				long Modulus = 1;
				for (int i = 0; i < FPasswordLen; i++)
					Modulus *= 10;
				Code %= Modulus;
			}
			return Code.ToString().PadLeft(FPasswordLen, '0');
		}
	}
}
