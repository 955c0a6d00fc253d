/*
 * Holds DomainKeys constants and the string, time and header-parsing helpers behind signature
 * checks. ParseSignature is the main path. It reads each tag through ExtractParamValue, stores the
 * parsed values in a TElDKSignature, and returns a verifier error code at the first tag it
 * rejects. Fields set before a rejection stay set. RemoveWhiteSpacesBeforeSemicolon prepares the
 * b= value for Base64 decoding, and the remaining helpers handle seconds since 1970-01-01 and
 * domain or mail matching.
 */
using System;
using System.Text;

using SBConstants;
using SBDNS;
using SBDNSMessages;
using SBDNSTypes;
using SBDNSUtils;
using SBEncoding;
using SBMIME;
using SBStrUtils;
using SBUtils;

namespace SBDomainKeys
{
	/// <summary>
	/// The class holds global constants, variables, and routines used by SecureBlackbox.
	/// </summary>
	public class __Global
	{
		public const TSBDomainKeysSignerState 
			dksHeaders = TSBDomainKeysSignerState.dksHeaders,
			dksBody = TSBDomainKeysSignerState.dksBody;

		/// <summary>
		/// The groups share values; dkRSA, dkSimple, dkSHA1, dkDNS and dkNone are all 0. A code
		/// therefore means something only inside the field it is stored in.
		/// </summary>
		public const short
			dkRSA = 0, 
			dkSimple = 0, 
			dkRelaxed = 1, 
			dkSHA1 = 0, 
			dkSHA256 = 1, 
			dkDNS = 0, 
			dkNone = 0, 
			dkGood = 1, 
			dkBad = 2, 
			dkNoKey = 3, 
			dkRevoked = 4, 
			dkNoSignature = 5, 
			dkBadFormat = 6, 
			dkNonParticipant = 7, 
			dkExpired = 8, 
			dkNotExact = 9, 
			dkBadGranularity = 10, 
			dkUnknown = 11, 
			dkvHeaders = 0, 
			dkvBody = 1, 
			dkvSender = 0, 
			dkvAuthor = 1;

		/// <summary>
		/// DNS, signer and verifier codes are separate ranges, and each uses 0 for success.
		/// </summary>
		public const int 
			SB_DK_DNS_ERROR_SUCCESS = 0, 
			SB_DK_DNS_ERROR_NODATA = 1, 
			SB_DK_DNS_ERROR_NOPARAMS = 2, 
			SB_DK_DNS_ERROR_NOKEY = 3, 
			SB_DK_DNS_ERROR_INVALID_KEYTYPE = 4, 
			SB_DK_DNS_ERROR_INVALID_KEYDATA = 5, 
			SB_DK_SIGNER_ERROR_SUCCESS = 0, 
			SB_DK_SIGNER_ERROR_INVALID_STATE = 1, 
			SB_DK_SIGNER_ERROR_INVALID_HEADER = 2, 
			SB_DK_SIGNER_ERROR_EMPTY_HEADER = 3, 
			SB_DK_SIGNER_ERROR_INVALID_SENDER = 4, 
			SB_DK_SIGNER_ERROR_SEVERAL_SENDERS = 5, 
			SB_DK_SIGNER_ERROR_NO_DOMAIN = 6, 
			SB_DK_SIGNER_ERROR_NO_AUTHOR = 7, 
			SB_DK_SIGNER_ERROR_NO_PRIVATE_KEY = 8, 
			SB_DK_SIGNER_ERROR_NO_SELECTOR = 9, 
			SB_DK_SIGNER_ERROR_FAILURE = 10, 
			SB_DK_VERIFIER_ERROR_SUCCESS = 0, 
			SB_DK_VERIFIER_ERROR_INVALID_STATE = 1, 
			SB_DK_VERIFIER_ERROR_INVALID_HEADER = 2, 
			SB_DK_VERIFIER_ERROR_NO_ADDRESS = 3, 
			SB_DK_VERIFIER_ERROR_NO_SIGNATURE = 4, 
			SB_DK_VERIFIER_ERROR_INVALID_FORMAT = 5, 
			SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM = 6, 
			SB_DK_VERIFIER_ERROR_FAILURE = 7, 
			SB_DK_VERIFIER_ERROR_DOMAIN_MISMATCH = 8, 
			SB_DK_VERIFIER_ERROR_INVALID_TIMESTAMP = 9, 
			SB_DK_VERIFIER_ERROR_SIGNATURE_EXPIRED = 10;

		public const string 
			SDKInvalidPrivateKey = "Invalid private key", 
			SDKInvalidSignerState = "Cannot change property value in the current state", 
			SDKCannotGenerateKey = "Cannot generate DNS key";


		internal static string LowerCase(string S)
		{
			string Result = S.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return Result;
		}

		internal static bool IsNumeric(string S)
		{
			int i;
			bool Result = true;

			// A null or empty string skips the loop and returns true.
			int stop0 = ((S != null) ? S.Length : 0) - 1;
			i = 0;
			if (i <= stop0) do
			{
				Result = Result && (((int) S[i] >= (int) '0') && ((int) S[i] <= (int) '9'));
				i++;
			} while (i != stop0 + 1);
			return Result;
		}

		internal static uint GetSecondsCount(DateTime NewTime)
		{
			double 
				Origin,
				Delta;
			uint
				Result;

			// The difference of OLE automation dates is in days, so multiplying by 86400 gives
			// seconds. Example: 1970-01-02 gives a delta of 1.0, which is 86400.
			Origin = SBDateUtils.__Global.DateTimeToOADate(new DateTime(1970, 1, 1));
			Delta = SBDateUtils.__Global.DateTimeToOADate(NewTime) - Origin;
			Result = (uint) Math.Round(Delta * 86400);
			return Result;
		}

		internal static DateTime GetDateTimeFromSecondsCount(uint Seconds)
		{
			DateTime Result;
			
			// Inverse of GetSecondsCount: the seconds are added to midnight 1970-01-01.
			Result = new System.DateTime(1970, 1, 1, 0, 0, 0);
			Result = Result.AddSeconds(Seconds);
			return Result;
		}

		internal static string RemoveWhiteSpaces(string S)
		{
			int i;
			char Chr;
			bool IsWhiteSpace;
			string Result = "";
			int WhiteSpaceLength = 0;
			StringBuilder Output = new StringBuilder();

			if ((S != null) && (S.Length > 0))
			{
				int stop0 = S.Length - 1;
				i = 0;
				if (i <= stop0) do
				{
					Chr = S[i];
					// Tab, CR and LF become spaces. A run of spaces then keeps only its first, and
					// trailing whitespace is trimmed. Example: "a \t\r\nb " becomes "a b".
					IsWhiteSpace = (Chr == '\t') || (Chr == '\n') || (Chr == '\r');
					if (IsWhiteSpace) Chr = ' ';
					if (Chr == ' ')
					{
						if (WhiteSpaceLength == 0) Output.Append(Chr);
						WhiteSpaceLength++;
					}
					else
					{
						Output.Append(Chr);
						WhiteSpaceLength = 0;
					}
					i++;
				} while (i != stop0 + 1);
				Result = (Output.ToString().TrimEnd(null));
			}
			return Result;
		}

		internal static bool SameDomainOrSubdomain(string Subdomain, string Domain, bool Exact)
		{
			bool Result;
			int
				SubLen,
				DomLen;

			// Only the part of Domain after the first '@' is kept, so an address can be passed in.
			// Both sides are lowercased before comparing.
			Domain = SBStrUtils.__Global.StringToLower(Domain);
			if (SBStrUtils.__Global.StringIndexOf(Domain, '@') >= 0) Domain = SBStrUtils.__Global.StringSubstring(Domain, SBStrUtils.__Global.StringIndexOf(Domain, '@') + 1, Domain.Length);
			Subdomain = SBStrUtils.__Global.StringToLower(Subdomain);
			Result = Domain.Equals(Subdomain);
			if (!Result && !Exact)
			{
				SubLen = (Subdomain != null) ? Subdomain.Length : 0;
				DomLen = Domain.Length;
				Result = (SubLen > DomLen) && (SBStrUtils.__Global.StringIndexOf(Subdomain, "." + Domain) == SubLen - DomLen - 1);
			}
			return Result;
		}

		internal static bool MatchMail(string Mask, string Domain)
		{
			bool Result = false;

			// Returns false without '@'. Otherwise the part before the first '@' is matched
			// against Mask.
			if (SBStrUtils.__Global.StringIndexOf(Domain, '@') < 0) return Result;
			Domain = SBStrUtils.__Global.StringSubstring(Domain, 0, SBStrUtils.__Global.StringIndexOf(Domain, '@') - 0);
			Result = SBStrUtils.__Global.FilenameMatchesMask(Domain, Mask, false);
			return Result;
		}

		internal static string ExtractParamValue(TElMessageHeaderField Field, string Name)
		{
			StringBuilder Tag;
			string Result;

			// Prefers the field's parsed parameter. Otherwise it accepts a field value that starts
			// with "Name=", returning the rest with leading whitespace removed, or "" if the value
			// does not start that way.
			if (Field.ParamExists(Name)) 
				Result = SBStrUtils.__Global.StringTrim(Field.GetParamValue(Name));
			else
			{
				Result = SBStrUtils.__Global.StringTrim(Field.Value);
				Tag = new StringBuilder(Name);
				Tag.Append('=');
				if (String.Compare(Result, 0, Tag.ToString(), 0, Tag.Length, SBConstants.__Global.BoolStringCompareOption[1]) == 0)
					Result = Result.Substring(Tag.Length).TrimStart(new char[] {'\r', '\n', ' ', '\t'});
				else
					Result = "";
			}
			return Result;
		}

		internal static int ParseSignature(TElMessageHeaderField Field, TElDKSignature Signature)
		{
			string
				Temp,
				Algorithm;
			int
				Len,
				Pos,
				Result;

			Algorithm = ExtractParamValue(Field, new string('a', 1));
			// A missing a= tag defaults to rsa-sha1. Only rsa-sha1 and rsa-sha256 are accepted,
			// both with RSA signatures.
			if (SBStrUtils.__Global.StringIsEmpty(Algorithm)) Algorithm = "rsa-sha1";
			if (Algorithm.Equals("rsa-sha1"))
			{
				Signature.FDigestAlgorithm = dkSHA1;
				Signature.FSignatureAlgorithm = dkRSA;
			}
			else
				if (Algorithm.Equals("rsa-sha256"))
				{
					Signature.FDigestAlgorithm = dkSHA256;
					Signature.FSignatureAlgorithm = dkRSA;
				}
				else
				{
					Result = SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM;
					return Result;
				}

			// The b= tag is required. Its whitespace is removed and the copy stops after the first
			// ';'.
			Temp = ExtractParamValue(Field, new string('b', 1));
			if (SBStrUtils.__Global.StringIsEmpty(Temp))
			{
				Result = SB_DK_VERIFIER_ERROR_INVALID_FORMAT;
				return Result;
			}
			Temp = RemoveWhiteSpacesBeforeSemicolon(Temp);
			Len = Temp.Length;
			// The buffer is sized to the encoded length, since the decoded data is shorter. On
			// success it is cut to the decoded length, and on failure it is emptied.
			SBUtils.__Global.SetLength(ref Signature.FData, Len);
			if (SBEncoding.__Global.Base64Decode(Encoding.UTF8.GetBytes(Temp), ref Signature.FData, ref Len) == 0)
				SBUtils.__Global.SetLength(ref Signature.FData, Len);
			else
			{
				SBUtils.__Global.SetLength(ref Signature.FData, 0);
				Result = SB_DK_VERIFIER_ERROR_INVALID_FORMAT;
				return Result;
			}

			Algorithm = ExtractParamValue(Field, new string('c', 1));
			if (SBStrUtils.__Global.StringIsEmpty(Algorithm))
			{
				Algorithm = "simple/simple";
			}
			// c= is "header/body"; without a '/' the whole value is the header mode and body
			// defaults to simple. A missing c= tag defaults to simple/simple.
			Pos = SBStrUtils.__Global.StringIndexOf(Algorithm, '/');
			if (Pos >= 0)
			{
				Temp = SBStrUtils.__Global.StringSubstring(Algorithm, Pos + 1, Algorithm.Length);
				Algorithm = SBStrUtils.__Global.StringSubstring(Algorithm, 0, Pos - 0);
			}
			else
				Temp = "simple";
			if (String.Compare(Algorithm, "simple", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FHCanonicalization = dkSimple;
			else
				if (String.Compare(Algorithm, "relaxed", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
					Signature.FHCanonicalization = dkRelaxed;
				else
				{
					Result = SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM;
					return Result;
				}

			if (String.Compare(Temp, "simple", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FBCanonicalization = dkSimple;
			else
				if (String.Compare(Temp, "relaxed", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
					Signature.FBCanonicalization = dkRelaxed;
				else
				{
					Result = SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM;
					return Result;
				}

			// h= is stored as given and may be empty.
			Signature.FHeaderFields = ExtractParamValue(Field, new string('h', 1));

			Algorithm = ExtractParamValue(Field, new string('q', 1));
			// A missing q= defaults to dns/txt, and without a '/' the type defaults to txt. Only
			// the dns method with the txt type passes.
			if (SBStrUtils.__Global.StringIsEmpty(Algorithm)) Algorithm = "dns/txt";
			Pos = SBStrUtils.__Global.StringIndexOf(Algorithm, '/');
			if (Pos >= 0)
			{
				Temp = SBStrUtils.__Global.StringSubstring(Algorithm, Pos + 1, Algorithm.Length);
				Algorithm = SBStrUtils.__Global.StringSubstring(Algorithm, 0, Pos - 0);
			}
			else
				Temp = "txt";
			if (String.Compare(Algorithm, "dns", SBConstants.__Global.BoolStringCompareOption[1]) == 0)
				Signature.FQueryType = dkDNS;
			else
			{
				Result = SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM;
				return Result;
			}

			if (!(String.Compare(Temp, "txt", SBConstants.__Global.BoolStringCompareOption[1]) == 0))
			{
				Result = SB_DK_VERIFIER_ERROR_UNKNOWN_ALGORITHM;
				return Result;
			}

			Signature.FSelector = ExtractParamValue(Field, new string('s', 1));
			// QueryType can only be dkDNS here, so a selector is always required.
			if (SBStrUtils.__Global.StringIsEmpty(Signature.FSelector) && Signature.QueryType == dkDNS)
			{
				Result = SB_DK_VERIFIER_ERROR_INVALID_FORMAT;
				return Result;
			}
			Result = SB_DK_VERIFIER_ERROR_SUCCESS;
			return Result;
		}

		internal static string RemoveWhiteSpacesBeforeSemicolon(string S)
		{
			int i;
			string Result = "";

			int stop0 = ((S != null) ? S.Length : 0) - 1;
			i = 0;
			if (i <= stop0) do
			{
				// Tab, LF, CR and space are dropped, and copying ends after the first ';'.
				// Example: " ab c;d" gives "abc;".
				if ((S[i] != '\t') && (S[i] != '\n') && (S[i] != '\r') && (S[i] != ' ') && S[i] != '\n') Result = Result + new string(S[i], 1);
				if (S[i] == ';') break;
				i++;
			} while (i != stop0 + 1);
			return Result;
		}
	}
}
