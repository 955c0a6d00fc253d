/*
 * Static helpers for key vault HTTP calls. They cover Base64url conversion of byte arrays, mapping
 * key type and algorithm enums to their wire strings, a bit mask of permitted key operations and
 * its JSON form, and parsing of header values and object IDs. ProcessServerResponse is the central
 * path. It takes the media type through GetContentType and GetFieldValue, passes unexpected
 * statuses to EElKeyVaultServerError.Report together with any JSON error body read by
 * ReadJsonObject, and wraps the header and either the raw body or the parsed JSON in a
 * TElKeyVaultResponse. The class keeps no state.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Security;
using System.Net.Mail;
using System.Linq;
using SBBaseClasses;
using SBClient;
using SBConstants;
using SBMessages;
using SBUtils;
using SBSharedResource;
using SBSharedMethods;
using SBStringUtils;
using SBStringList;
using SBTypes;
using SBJSON;
using SBSSLSources;
using SBSSLConnection;
using SBSSLClient;
using SBHTTPSCommon;
using SBHTTPSClient;
using SBKeyVault;

using System.Runtime.CompilerServices;

namespace SBKeyVault
{
	public class TElKeyVaultUtils
	{
		/// <summary>
		/// Converts the URL-safe alphabet back to standard Base64, then decodes it. An empty input
		/// gives an empty array rather than null.
		/// </summary>
		public static byte[] Base64UrlDecodeArray(string Data)
		{
			byte[] Result;
			string Base64;
			
			if (SBStrUtils.__Global.StringIsEmpty(Data))
				Result = SBUtils.__Global.EmptyArray();
			else
			{
				Base64 = SBEncoding.__Global.Base64UrlToBase64(Data);
				Result = SBEncoding.__Global.Base64DecodeArray(Base64);
				// The intermediate Base64 string is released once decoding has finished with it.
				SBUtils.__Global.ReleaseString(ref Base64);
			}
			return Result;
		}
		
		/// <summary>
		/// Null and zero-length arrays both map to an empty string. Otherwise the data is
		/// Base64-encoded and then converted to the URL-safe form.
		/// </summary>
		public static string Base64UrlEncodeArray(byte[] Data)
		{
			string Result;
			string TempB64;
			
			if (Data == null || Data.Length == 0)
				Result = SBStrUtils.__Global.EmptyString;
			else
			{
				TempB64 = SBEncoding.__Global.Base64EncodeArray(Data, false);
				Result = SBEncoding.__Global.Base64ToBase64Url(TempB64);
				SBUtils.__Global.ReleaseString(ref TempB64);
			}
			return Result;
		}
		
		/// <summary>
		/// Maps the encryption enum to its algorithm name string. Any value without a case raises
		/// EElKeyVaultError with code 28673, the code this class uses for every unsupported enum
		/// value.
		/// </summary>
		public static string EncryptionAlgorithmToStr(TSBKeyVaultEncryptionAlgorithm Algorithm)
		{
			string Result;
			TSBKeyVaultEncryptionAlgorithm LocalAlgorithm = Algorithm;
			switch (LocalAlgorithm)
			{
				case TSBKeyVaultEncryptionAlgorithm.vaultEncryptionRSA1_5:
					Result = "RSA1_5";
					break;
				case TSBKeyVaultEncryptionAlgorithm.vaultEncryptionRSA_OAEP:
					Result = "RSA-OAEP";
					break;
				case TSBKeyVaultEncryptionAlgorithm.vaultEncryptionRSA_OAEP256:
					Result = "RSA-OAEP-256";
					break;
				default:
					throw new EElKeyVaultError(28673, "Unsupported encryption algorithm");
			}
			return Result;
		}
		
		/// <summary>
		/// Turns the operation bit mask into a JSON array of names. The bits are 1 encrypt, 2
		/// decrypt, 4 sign, 8 verify, 16 wrapKey and 32 unwrapKey, and names are appended in
		/// alphabetical order. For example, Operations = 5 yields ["encrypt","sign"], and 0 yields
		/// an empty array.
		/// </summary>
		public static TElJsonArray FormatOperations(int Operations)
		{
			TElJsonArray Result = new TElJsonArray();
			if (IsOperationAllowed(Operations, 2))
				Result.Append("decrypt");
			
			if (IsOperationAllowed(Operations, 1))
				Result.Append("encrypt");
			
			if (IsOperationAllowed(Operations, 4))
				Result.Append("sign");
			
			if (IsOperationAllowed(Operations, 32))
				Result.Append("unwrapKey");
			
			if (IsOperationAllowed(Operations, 8))
				Result.Append("verify");
			
			if (IsOperationAllowed(Operations, 16))
				Result.Append("wrapKey");
			
			return Result;
		}
		
		/// <summary>
		/// Extracts one parameter value from a bearer challenge string. Only the parameter name is
		/// lower-cased, not BearerValue. For `realm="abc", scope=xyz` with ParamName "Scope", the
		/// search text is "scope=". The value is unquoted, so it runs to the next comma or to the
		/// end, giving "xyz". Asking for realm instead gives "abc" without the quotes.
		/// </summary>
		public static string GetBearerParam(string BearerValue, string ParamName)
		{
			string Result;
			string ParamNameFull;
			int ParamPosition;
			int ParamEnd;
			
			Result = SBStrUtils.__Global.EmptyString;
			ParamNameFull = SBStrUtils.__Global.StringToLower(ParamName) + "=";
			ParamPosition = SBStrUtils.__Global.StringIndexOf(BearerValue, ParamNameFull);
			if (ParamPosition < 0)
				return Result;
			
			ParamPosition = ParamPosition + ParamNameFull.Length;
			// A quoted value ends at the closing quote. If that quote is missing, an empty string
			// is returned rather than a partial value.
			if (BearerValue[ParamPosition] == '"')
			{
				ParamPosition++;
				ParamEnd = SBStrUtils.__Global.StringIndexOf(BearerValue, '"', ParamPosition);
				if (ParamEnd < 0)
					return Result;
			}
			else
			{
				// An unquoted value ends at the next comma, or at the end of the string when there
				// is no comma.
				ParamEnd = SBStrUtils.__Global.StringIndexOf(BearerValue, ',', ParamPosition + 1);
				if (ParamEnd < 0)
					ParamEnd = BearerValue.Length;
			}
			
			Result = SBStrUtils.__Global.StringSubstring(BearerValue, ParamPosition, ParamEnd - ParamPosition);
			return Result;
		}
		
		/// <summary>
		/// Returns the Content-Type media type without its parameters. For example,
		/// "application/json; charset=utf-8" becomes "application/json". A missing or empty header
		/// gives an empty result.
		/// </summary>
		public static string GetContentType(TElStringList Header)
		{
			string Result;
			
			Result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(Header, "Content-Type");
			if (!SBStrUtils.__Global.StringIsEmpty(Result))
				Result = GetFieldValue(Result);
			return Result;
		}
		
		/// <summary>
		/// Cuts the field at the first ';' and does not trim whitespace. "text/plain;x=1" gives
		/// "text/plain", and a field with no ';' is returned whole.
		/// </summary>
		public static string GetFieldValue(string FieldBody)
		{
			int PosEnd;
			string Result = SBStrUtils.__Global.EmptyString;
			if (SBStrUtils.__Global.StringIsEmpty(FieldBody))
				return Result;
			
			PosEnd = SBStrUtils.__Global.StringIndexOf(FieldBody, ';');
			if (PosEnd < 0)
				Result = FieldBody;
			else
				Result = SBStrUtils.__Global.StringSubstring(FieldBody, 0, PosEnd);
			return Result;
		}
		
		public static string GetUrlOnly(string Url)
		{
			string Result = SBHTTPSCommon.TElHTTPUtils.RemoveURLParams(Url);
			return Result;
		}
		
		/// <summary>
		/// An exact, case-insensitive comparison. Callers pass in the value after GetContentType
		/// has already removed any parameters.
		/// </summary>
		public static bool IsJson(string ContentType)
		{
			bool Result = SBStrUtils.__Global.StringEquals(ContentType, "application/json", true);
			return Result;
		}
		
		/// <summary>
		/// Accepts only ASCII letters, digits and '-'. "my-key1" passes, while "my_key", "my key"
		/// and the empty string are all rejected.
		/// </summary>
		public static bool IsNameValid(string Name)
		{
			int i;
			int ch;
			bool Result = false;
			if (SBStrUtils.__Global.StringIsEmpty(Name))
				return Result;
			
			for (i = 0; i <= Name.Length - 1; i++)
			{
				ch = Name[i];
				if (((ch != 45) && (ch < 48 || ch > 57)) && (ch < 65 || ch > 90) && (ch < 97 || ch > 122))
					return Result;
				
			}
			Result = true;
			return Result;
		}
		
		/// <summary>
		/// True when any bit of Operation is set in Operations. For a single-bit Operation, this is
		/// a plain membership test.
		/// </summary>
		public static bool IsOperationAllowed(int Operations, int Operation)
		{
			bool Result = (Operations & Operation) != 0;
			return Result;
		}
		
		public static string KeyTypeToStr(TSBKeyVaultKeyType KeyType)
		{
			string Result;
			TSBKeyVaultKeyType LocalKeyType = KeyType;
			switch (LocalKeyType)
			{
				case TSBKeyVaultKeyType.vaultKeyRSA:
					Result = "RSA";
					break;
				case TSBKeyVaultKeyType.vaultKeyEC:
					Result = "EC";
					break;
				default:
					throw new EElKeyVaultError(28673, "Unsupported key type");
			}
			return Result;
		}
		
		/// <summary>
		/// An ExpectedStatus of 0 turns off the status check. On a mismatch, the body is parsed as
		/// JSON only when the content type is JSON, and the result or null is passed to
		/// EElKeyVaultServerError.Report.
		/// </summary>
		public static TElKeyVaultResponse ProcessServerResponse(int HttpStatus, string HttpMessage, TElStringList HttpHeader, ref Stream HttpBody, int ExpectedStatus, bool NeedResponseHeader, bool JsonExpected, bool AllowEmptyResponse)
		{
			string ContentType;
			TElJsonObject ResponseObject;
			TElKeyVaultResponse Result;
			
			ContentType = GetContentType(HttpHeader);
			if (ExpectedStatus != 0 && HttpStatus != ExpectedStatus)
			{
				if (IsJson(ContentType))
					ResponseObject = ReadJsonObject(HttpBody);
				else
					ResponseObject = null;
				EElKeyVaultServerError.Report(HttpStatus, HttpMessage, ResponseObject);
			}
			
			// When the caller does not need the header, it is not passed into the response object.
			if (!NeedResponseHeader)
				HttpHeader = null;
			
			// A null or zero-length body yields a response with no content if AllowEmptyResponse
			// is set; otherwise it raises error 28676.
			if (HttpBody == null || SBStreams.__Global.StreamSize(HttpBody) == 0)
			{
				if (!AllowEmptyResponse)
					throw new EElKeyVaultError(28676, "Empty server response received");
				
				Result = new TElKeyVaultResponse(HttpStatus, HttpMessage, HttpHeader, null);
				return Result;
			}
			
			// The raw stream moves into the response, and the caller's HttpBody is set to null
			// through the ref parameter, so the caller no longer holds it.
			if (!JsonExpected)
			{
				Result = new TElKeyVaultResponse(HttpStatus, HttpMessage, HttpHeader, HttpBody);
				HttpBody = null;
				return Result;
			}
			
			// When JSON is expected, the media type must be exactly application/json, ignoring
			// case. Any other type raises error 28676 before the body is read.
			if (!IsJson(ContentType))
				throw new EElKeyVaultError(28676, String.Format("Invalid content type received: {0}; expected: \"{1}\" or similar", ContentType, "application/json"));
			
			// ReadJsonObject returns null for a parse failure or a non-object top-level value such
			// as an array. Both cases are reported here as an invalid format.
			ResponseObject = ReadJsonObject(HttpBody);
			if (ResponseObject == null)
				throw new EElKeyVaultError(28676, "Invalid received data format or JSON type");
			
			Result = new TElKeyVaultResponse(HttpStatus, HttpMessage, HttpHeader, ResponseObject);
			return Result;
		}
		
		/// <summary>
		/// Returns null for a null or empty stream, for an unparseable body, or for JSON whose top
		/// level is not an object. In the last two cases the parsed entity is freed before
		/// returning, and any parse exception is swallowed rather than passed on.
		/// </summary>
		public static TElJsonObject ReadJsonObject(Stream Stream)
		{
			TElJsonEntity Parser = null;
			byte[] Data;
			TElJsonObject Result = null;
			object TempEntity;
			
			if (Stream == null || SBStreams.__Global.StreamSize(Stream) == 0)
				return Result;
			
			try
			{
				Data = SBStreams.__Global.StreamReadAll(Stream);
				if (Data != null && Data.Length != 0)
				{
					Parser = TElJsonEntity.Read(Data);
					if (Parser is TElJsonObject)
						Result = Parser as TElJsonObject;
					else
					{
						TempEntity = Parser;
						SBUtils.__Global.FreeAndNil(ref TempEntity);
						Parser = (TElJsonEntity)TempEntity;
					}
				}
			}
			catch (Exception)
			{
				TempEntity = Parser;
				SBUtils.__Global.FreeAndNil(ref TempEntity);
				Parser = (TElJsonEntity)TempEntity;
			}
			return Result;
		}
		
		/// <summary>
		/// Sets or clears the Operation bits in the mask. For example, Operations = 5 with
		/// Operation = 4 and Allow false gives 5 &amp; ~4 = 1, while Allow true leaves it at 5.
		/// </summary>
		public static void SetOperation(ref int Operations, int Operation, bool Allow)
		{
			if (Allow)
				Operations = Operations | Operation;
			else
				Operations = Operations & ~Operation;
			
		}
		
		/// <summary>
		/// Maps the signature enum to its algorithm identifier string. Unknown values raise error
		/// 28673.
		/// </summary>
		public static string SignatureAlgorithmToStr(TSBKeyVaultSignatureAlgorithm Algorithm)
		{
			string Result;
			TSBKeyVaultSignatureAlgorithm LocalAlgorithm = Algorithm;
			switch (LocalAlgorithm)
			{
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureRS256:
					Result = "RS256";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureRS384:
					Result = "RS384";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureRS512:
					Result = "RS512";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignaturePS256:
					Result = "PS256";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignaturePS384:
					Result = "PS384";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignaturePS512:
					Result = "PS512";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureES256:
					Result = "ES256";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureES256K:
					Result = "ES256K";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureES384:
					Result = "ES384";
					break;
				case TSBKeyVaultSignatureAlgorithm.vaultSignatureES512:
					Result = "ES512";
					break;
				default:
					throw new EElKeyVaultError(28673, "Unsupported signature algorithm");
			}
			return Result;
		}
		
		public static void SplitRawId(string Value, string PathStart, out string Name, out string Version)
		{
			string s;
			string[] Parts;
			int pPos;
			
			Name = SBStrUtils.__Global.EmptyString;
			Version = SBStrUtils.__Global.EmptyString;
			if (SBStrUtils.__Global.StringIsEmpty(Value))
				return;
			
			pPos = SBStrUtils.__Global.StringIndexOf(Value, "://");
			if (pPos < 0)
				throw new EElKeyVaultError(28676, "Invalid object ID \"{0}\" - cannot extract its name", Value);
			
			pPos = SBStrUtils.__Global.StringIndexOf(Value, '/', pPos + 3);
			if (pPos < 0)
				throw new EElKeyVaultError(28676, "Invalid object ID \"{0}\" - cannot extract its name", Value);
			
			s = SBStrUtils.__Global.StringSubstring(Value, pPos + 1);
			Parts = SBStrUtils.__Global.StringSplit(s, '/');
			SBUtils.__Global.ReleaseString(ref s);
			// At least two path segments are required. The first segment must equal PathStart,
			// ignoring case, unless PathStart is empty, which skips that check.
			if (Parts == null || Parts.Length < 2 || (!SBStrUtils.__Global.StringIsEmpty(PathStart) && !SBStrUtils.__Global.StringEquals(Parts[0], PathStart, true)))
				throw new EElKeyVaultError(28676, "Invalid object ID \"{0}\" - cannot extract its name", Value);
			
			Name = Parts[1];
			if (Parts.Length > 2)
				Version = Parts[2];
			
		}
		
	}
}
