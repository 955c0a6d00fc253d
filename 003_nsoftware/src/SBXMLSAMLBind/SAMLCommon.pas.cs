/*
 * Helpers and shared constants for the SAML binding code: HTML-form markers and a self-submitting
 * form template for the POST binding, SAML binding URIs, gzip header flag bits, and error message
 * texts. ParseHTTPParameters splits a query string into raw name=value pieces, and DecodeParam
 * decodes a single value. Base64EncodeStream streams data into Base64 in fixed-size chunks, and
 * GetRequestIssuer parses a SAML message to read its Issuer. FindZero scans a byte buffer for a
 * zero byte. None of the helpers keep state between calls; each one creates and frees its own
 * objects.
 */
using SBXMLDefs;
using SBXMLEnc;
using SBXMLUtils;
using SBTypes;
using SBUtils;
using SBConstants;
using SBXMLCore;
using SBXMLSAMLProtocol;
using System.IO;
using SBX509;
using SBRDN;
using SBRSA;
using SBDSA;
using SBGOSTCommon;
using SBSHA2;
using SBPEM;
using SBCustomCertStorage;
using SBStrUtils;
using SBEncoding;
using SBASN1Tree;
using SBDumper;
using SBRandom;
using SBStringList;
using System.Text;

namespace SBXMLSAMLBind
{
	/// <summary>
	/// Form and parameter markers appear twice: as byte-array constants for searching raw buffers
	/// and as plain strings (the _STR members) for searching text.
	/// </summary>
	public class __Global
	{
		//! @cond
		internal static SBConstants.TByteArrayConst SB_FORM_START_L = "<form ";
		internal static SBConstants.TByteArrayConst SB_FORM_START_H = "<FORM ";
		internal static SBConstants.TByteArrayConst SB_FORM_END_L = "</form>";
		internal static SBConstants.TByteArrayConst SB_FORM_END_H = "</FORM>";
		/// <summary>
		/// The quoted forms match a name="..." attribute inside an HTML form, while the _P forms
		/// match a name= prefix in URL-encoded parameter text.
		/// </summary>
		internal static SBConstants.TByteArrayConst SB_SAML_RESP = "=\"SAMLResponse\"";
		internal static SBConstants.TByteArrayConst SB_SAML_REQ = "=\"SAMLRequest\"";
		internal static SBConstants.TByteArrayConst SB_SAML_RESP_P = "SAMLResponse=";
		internal static SBConstants.TByteArrayConst SB_SAML_REQ_P = "SAMLRequest=";
		/// <summary>
		/// These aliases mirror enum members so callers can use the short names without qualifying
		/// the enum type.
		/// </summary>
		public const TSBSAMLDataType sdtNone = TSBSAMLDataType.sdtNone;
		public const TSBSAMLDataType sdtRequest = TSBSAMLDataType.sdtRequest;
		public const TSBSAMLDataType sdtResponse = TSBSAMLDataType.sdtResponse;
		public const TSBSAMLDataType sdtArtifact = TSBSAMLDataType.sdtArtifact;
		public const TSAMLGZHeaderSkipped gzNone = TSAMLGZHeaderSkipped.gzNone;
		public const TSAMLGZHeaderSkipped gzMagic = TSAMLGZHeaderSkipped.gzMagic;
		public const TSAMLGZHeaderSkipped gzMethod = TSAMLGZHeaderSkipped.gzMethod;
		public const TSAMLGZHeaderSkipped gzFlags = TSAMLGZHeaderSkipped.gzFlags;
		public const TSAMLGZHeaderSkipped gzTimeXFlagsOSCode = TSAMLGZHeaderSkipped.gzTimeXFlagsOSCode;
		public const TSAMLGZHeaderSkipped gzExtra = TSAMLGZHeaderSkipped.gzExtra;
		public const TSAMLGZHeaderSkipped gzFileName = TSAMLGZHeaderSkipped.gzFileName;
		public const TSAMLGZHeaderSkipped gzFileComment = TSAMLGZHeaderSkipped.gzFileComment;
		public const TSAMLGZHeaderSkipped gzCRC = TSAMLGZHeaderSkipped.gzCRC;
		public const TSAMLGZHeaderSkipped gzAll = TSAMLGZHeaderSkipped.gzAll;
		public const TSBSAMLPOSTBindingMode spmClient = TSBSAMLPOSTBindingMode.spmClient;
		public const TSBSAMLPOSTBindingMode spmServer = TSBSAMLPOSTBindingMode.spmServer;
		/// <summary>
		/// SAML binding identifier URIs, for SAML 2.0 and for 1.1.
		/// </summary>
		public const string samlBindingSOAP = "urn:oasis:names:tc:SAML:2.0:bindings:SOAP";
		public const string samlBindingPAOS = "urn:oasis:names:tc:SAML:2.0:bindings:PAOS";
		public const string samlBindingRedirect = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect";
		public const string samlBindingPOST = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
		public const string samlBindingHTTPArtifact = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact";
		public const string samlRedirectBindingEncodingDeflate = "urn:oasis:names:tc:SAML:2.0:bindings:URL-Encoding:DEFLATE";
		public const string samlBindingSOAP11 = "urn:oasis:names:tc:SAML:1.1:bindings:SOAP";
		public const string samlBindingPAOS11 = "urn:oasis:names:tc:SAML:1.1:bindings:PAOS";
		public const string samlBindingRedirect11 = "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-Redirect";
		public const string samlBindingPOST11 = "urn:oasis:names:tc:SAML:1.1:bindings:HTTP-POST";
		public const string SCannotParseGZHeader = "Invalid GZIP header.";
		public const string SCannotInflateCompressedData = "Cannot inflate compressed data.";
		/// <summary>
		/// Distinct powers of two (1, 2, 4, 8, 16, 32), so several binding types can be OR-ed into
		/// one mask, for example SOAP|POST = 18.
		/// </summary>
		public const short sbtNone = 1;
		public const short sbtSOAP = 2;
		public const short sbtPAOS = 4;
		public const short sbtRedirect = 8;
		public const short sbtPOST = 16;
		public const short sbtArtifact = 32;
		public const string SAssignSignerHandler = "You should assign OnRedirectBinderSign event handler";
		public const string SRelayStateLenExceeded = "Relay state must not exceed 80 bytes";
		public const string SArtifactPartLenExceeded = "Artifact part must be 20 bytes long";
		public const string SWrongArtifactFormat = "Wrong artifact format";
		public const string SWrongRedirectFormat = "Wrong redirect data format";
		public const string SWrongRedirectSignature = "Wrong redirect signature";
		public const string SOnParseFormHandlerMissing = "OnParseForm event handler missing";
		public const string SWrongForm = "Wrong HTML form format";
		public const string SUnknownSignAlg = "Unknown signing algorithm";
		public const string SNoKeyMaterial = "No key material set for signing procedure";
		/// <summary>
		/// The placeholders %URL%, %RelayState%, %SAMLType% and %SAML% are replaced before the page
		/// is sent. On load, the page borrows submit from a freshly created form element and calls
		/// it on this form, so the call still works if a control on the form shadows the submit
		/// property. The visible Continue button is a manual fallback.
		/// </summary>
		public const string SFormTemplate = "<html><head></head><body onload=\"document.createElement('form').submit.call(document.getElementById('sbb'))\"><form id=\"sbb\" name=\"sbb\" action=\"%URL%\" method=\"post\"><input type=\"hidden\" name=\"RelayState\" value=\"%RelayState%\"/><input type=\"hidden\" name=\"%SAMLType%\" value=\"%SAML%\"/><input type=\"submit\" value=\"Continue\"/></form></body></html>";
		public const string SB_FORM_START_L_STR = "<form ";
		public const string SB_FORM_START_H_STR = "<FORM ";
		public const string SB_FORM_END_L_STR = "</form>";
		public const string SB_FORM_END_H_STR = "</FORM>";
		public const string SB_SAML_RESP_STR = "=\"SAMLResponse\"";
		public const string SB_SAML_REQ_STR = "=\"SAMLRequest\"";
		public const string SB_SAML_RESP_P_STR = "SAMLResponse=";
		public const string SB_SAML_REQ_P_STR = "SAMLRequest=";
		/// <summary>
		/// These are bit values of the gzip FLG header byte. RESERVED covers the top three bits,
		/// 0xE0.
		/// </summary>
		public const int HEAD_CRC = 2;
		public const int EXTRA_FIELD = 4;
		public const int ORIG_NAME = 8;
		public const int COMMENT = 16;
		public const int RESERVED = 0xE0;
		//! @endcond

		public static void ParseHTTPParameters (string S, TElStringList Output)
		{
			// Splits S on '&' and appends each piece to Output, without decoding it; DecodeParam
			// is the separate decoding step.
			TElStringTokenizer Tok;
			string Token = null;
			// The raw input is logged at debug level only when a dumper exists and its level is
			// not ddlNone.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString (TSBDumperDetailLevel.ddlDebug, "", "SAMLCommon", "SBXMLSAMLBind", "", "ParseHTTPParameters", "S: " + S);
			}
			// The leading '?' is removed so the first piece is clean: "?a=1&b=2" yields "a=1" and
			// "b=2", not "?a=1".
			if ((S != null ? S.Length : 0) > 0 && S[0] == '?')
			{
				S = SBStrUtils.__Global.StringSubstring (S, 1);
			}
			Tok = new TElStringTokenizer ();
			try
			{
				Tok.Delimiters = new string('&', 1);
				Tok.SourceString = S;
				while (Tok.GetNext (ref Token))
				{
					Output.Add (Token);
				}
			}
			finally
			{
				// FreeAndNil takes an object by reference, so the variable goes through an object
				// temporary and back.
				object tempObject = Tok;
				SBUtils.__Global.FreeAndNil (ref tempObject);
				Tok = (TElStringTokenizer)tempObject;
			}

		}

		//! @cond
		internal static void Base64EncodeStream (Stream Input, Stream Output)
		{
			// Reads Input until Read returns 0 and writes Base64 text to Output. EOL marker emNone
			// means the output contains no line breaks.
			TSBBase64Context Context = default(TSBBase64Context);
			byte[] Buf = null;
			byte[] OutBuf = null;
			int RLen = 0;
			int BLen = 0;
			Context.Initialize ();
			SBEncoding.__Global.B64InitializeEncoding (ref Context, 0, TSBEOLMarker.emNone, false);
			// Input is read in 100 KB (102400-byte) chunks.
			SBUtils.__Global.SetLength (ref Buf, 102400);
			do
			{
				RLen = Input.Read (Buf, 0, Buf != null ? Buf.Length : 0);
				if (RLen > 0)
				{
					// The output buffer is sized from the estimate, but only the BLen bytes that
					// B64Encode reports as written are sent to Output.
					BLen = SBEncoding.__Global.B64EstimateEncodedSize (Context, RLen);
					SBUtils.__Global.SetLength (ref OutBuf, BLen);
					SBEncoding.__Global.B64Encode (ref Context, Buf, 0, RLen, ref OutBuf, 0, ref BLen);
					Output.Write (OutBuf, 0, BLen);
					SBUtils.__Global.ReleaseArray (ref OutBuf);
				}
			} while (!(RLen == 0));
			// The same context serves every chunk and is finalized once after the loop, so
			// anything not yet emitted is written at the end.
			BLen = 0;
			SBUtils.__Global.SetLength (ref OutBuf, 0);
			// The first finalize call gets an empty buffer and BLen 0. The buffer is then resized
			// to whatever BLen holds before the second call fills it.
			SBEncoding.__Global.B64FinalizeEncoding (ref Context, ref OutBuf, 0, ref BLen);
			SBUtils.__Global.SetLength (ref OutBuf, BLen);
			SBEncoding.__Global.B64FinalizeEncoding (ref Context, ref OutBuf, 0, ref BLen);
			if (BLen > 0)
			{
				Output.Write (OutBuf, 0, BLen);
			}
			SBUtils.__Global.ReleaseArray (ref OutBuf);
		}

		/// <summary>
		/// Returns the Issuer value of a SAML request, or of a response if the XML is not a
		/// request, and "" when neither applies or no Issuer is present. Parse errors propagate
		/// after all objects are freed.
		/// </summary>
		internal static string GetRequestIssuer (string Req)
		{
			string result = "";
			TElXMLDOMDocument Doc;
			MemoryStream Buf;
			byte[] StrBuf;
			TElSAMLRequestAbstractType Request;
			TElSAMLStatusResponseType Response;
			Doc = new TElXMLDOMDocument ();
			try
			{
				Buf = new MemoryStream ();
				try
				{
					// The string is loaded as UTF-8 bytes. The position is rewound because writing
					// leaves the stream at its end, and LoadFromStream would then read nothing.
					StrBuf = SBStrUtils.__Global.StrToUTF8 (Req);
					Buf.Write (StrBuf, 0, StrBuf != null ? StrBuf.Length : 0);
					Buf.Position = 0;
					SBUtils.__Global.ReleaseArray (ref StrBuf);
					Doc.LoadFromStream (Buf);
				}
				finally
				{
					object tempObject = Buf;
					SBUtils.__Global.FreeAndNil (ref tempObject);
					Buf = (MemoryStream)tempObject;
				}
				// GetInstance yields null when the document is not a recognised request type, and
				// that null triggers the response attempt below.
				Request = TElSAMLRequestAbstractType.GetInstance (Doc);
				try
				{
					if (Request != null)
					{
						Request.LoadFromXML (Doc.DocumentElement);
						if (Request.Issuer != null)
						{
							result = Request.Issuer.Value;
						}
					}
					else
					{
						// Response is freed in its own finally block, so it is freed even if
						// LoadFromXML throws.
						Response = TElSAMLResponseElement.GetInstance (Doc);
						try
						{
							if (Response != null)
							{
								Response.LoadFromXML (Doc.DocumentElement);
								if (Response.Issuer != null)
								{
									result = Response.Issuer.Value;
								}
							}
						}
						finally
						{
							object tempObject2 = Response;
							SBUtils.__Global.FreeAndNil (ref tempObject2);
							Response = (TElSAMLStatusResponseType)tempObject2;
						}
					}
				}
				finally
				{
					object tempObject3 = Request;
					SBUtils.__Global.FreeAndNil (ref tempObject3);
					Request = (TElSAMLRequestAbstractType)tempObject3;
				}
			}
			finally
			{
				object tempObject4 = Doc;
				SBUtils.__Global.FreeAndNil (ref tempObject4);
				Doc = (TElXMLDOMDocument)tempObject4;
			}
			return result;
		}

		internal static string DecodeParam (string S)
		{
			// Either URL decoding or XML entity decoding is applied, never both. "a%3Db" becomes
			// "a=b". "a&amp;b" is unchanged by URL decoding, so it becomes "a&b".
			string result = SBEncoding.__Global.URLDecode (S, false);
			if (SBStrUtils.__Global.StringEquals (S, result))
			{
				result = SBXMLUtils.__Global.DecodeXMLEntities (S);
			}
			return result;
		}

		/// <summary>
		/// Returns the index of the first zero byte at or after StartOffset, or Buf's length if
		/// there is none. For {65, 66, 0, 67} and StartOffset 0 the result is 2. A null Buf, or a
		/// start at or past the end, returns StartOffset unchanged.
		/// </summary>
		internal static int FindZero (byte[] Buf, int StartOffset)
		{
			int result = StartOffset;
			while (result < (Buf != null ? Buf.Length : 0) && Buf[result] != 0)
			{
				result++;
			}
			return result;
		}

		//! @endcond


		public __Global()
		{
		}
	}
}
