// Written from its callers (SBX509, SBCRL, SBPKCS10 and SBPKCS7 try base64 before PEM and raw DER; TElX509Certificate's
// format probe raises the decode result; TElPEMProcessor and SBX509 pass the cipher mode): SBPEM members absent from the
// first commit. The result codes are Decode's.
using System;

namespace SBPEM
{
	public partial class __Global
	{
		static bool IsBase64Char(int C)
		{
			return (C >= 'A' && C <= 'Z') || (C >= 'a' && C <= 'z') || (C >= '0' && C <= '9') || C == '+' || C == '/' || C == '=';
		}

		static bool IsSpace(int C)
		{
			return C == ' ' || C == '\t' || C == '\r' || C == '\n';
		}

		/// <summary>True when Buffer[StartIndex..+Size) is base64 text (ASCII; line breaks and blanks allowed) with at least one character.</summary>
		public static bool IsBase64Sequence(byte[] Buffer, int StartIndex, int Size)
		{
			int n = 0;
			for (int i = StartIndex; i < StartIndex + Size; i++)
			{
				if (IsBase64Char(Buffer[i]))
					n++;
				else if (!IsSpace(Buffer[i]))
					return false;
			}
			return n > 0;
		}

		/// <summary>The same for base64 text held as UTF-16 (little-endian) characters: an even size, every high byte zero.</summary>
		public static bool IsBase64UnicodeSequence(byte[] Buffer, int StartIndex, int Size)
		{
			if (Size < 2 || Size % 2 != 0)
				return false;
			int n = 0;
			for (int i = StartIndex; i < StartIndex + Size; i += 2)
			{
				if (Buffer[i + 1] != 0)
					return false;
				if (IsBase64Char(Buffer[i]))
					n++;
				else if (!IsSpace(Buffer[i]))
					return false;
			}
			return n > 0;
		}

		static readonly byte[] BeginLine = System.Text.Encoding.ASCII.GetBytes("-----BEGIN ");
		static readonly byte[] EndLine = System.Text.Encoding.ASCII.GetBytes("-----END ");

		/// <summary>True when Buffer holds a "-----BEGIN " line followed by a "-----END " line.</summary>
		public static bool IsPEMSequence(byte[] Buffer)
		{
			int b = SBStrUtils.__Global.SBPos(BeginLine, Buffer, 0);
			return b >= 0 && SBStrUtils.__Global.SBPos(EndLine, Buffer, b) >= 0;
		}

		/// <summary>Raises EElPEMError for a nonzero Decode result.</summary>
		public static void RaisePEMError(int ErrorCode)
		{
			switch (ErrorCode)
			{
				case 0:
					return;
				case PEM_DECODE_RESULT_INVALID_FORMAT:
					throw new EElPEMError(ErrorCode, "Invalid PEM format");
				case PEM_DECODE_RESULT_NEED_MORE_DATA:
					throw new EElPEMError(ErrorCode, "Incomplete PEM data");
				case PEM_DECODE_RESULT_NOT_ENOUGH_SPACE:
					throw new EElPEMError(ErrorCode, "Buffer too small");
				case PEM_DECODE_RESULT_INVALID_PASSPHRASE:
					throw new EElPEMError(ErrorCode, "Invalid passphrase");
				default:
					throw new EElPEMError(ErrorCode, "PEM error", true);
			}
		}

		/// <summary>EncodeEx with the cipher mode: blocks are written in CBC mode (the default), other modes fail.</summary>
		public static bool EncodeEx(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, string Header, int Algorithm,
			SBSymmetricCrypto.TSBSymmetricCryptoMode Mode, string Passphrase)
		{
			if (Algorithm != 28682 && Mode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault && Mode != SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC)
				return false;
			return EncodeEx(InBuffer, ref OutBuffer, ref OutSize, Header, Algorithm, Passphrase);
		}
	}
}
