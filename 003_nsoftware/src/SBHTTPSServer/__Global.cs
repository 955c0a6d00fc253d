/*
 * Shared constants and static helpers for the HTTPS server: aliases for connection stages and
 * OAuth2 error-report types, error messages, JSON and HTML templates, and default interval values.
 * The helpers map status codes to reason phrases, pull a bracketed index out of a filter string,
 * strip query strings or reduce URLs to paths, create random byte arrays, and look up a session ID
 * in request cookies. None of the helpers keep state between calls. GenerateRandomArray and
 * ExtractSessionID write to the dumper only when one exists and its level is not ddlNone.
 */
using System;
using System.IO;
using SBHTTPSConstants;
using SBDumper;
using SBStrUtils;
using SBStringList;
using SBUtils;
using SBConstants;
using SBX509;
using SBHTTPSCommon;
using SBSSLServer;
using SBSSLConstants;
using SBTypes;
using SBHTTPSClient;
using SBRandom;
using SBSharedResource;
using SBASN1;
using SBASN1Tree;
using SBMath;
using SBSHA;
using SBSymmetricCrypto;
using SBCustomCertStorage;
using SBCryptoProv;
using SBSSLSessionCache;
using SBEncoding;

namespace SBHTTPSServer
{
	public static class __Global
	{
		/// <summary>
		/// These repeat the TSBHTTPServerConnStage enum members as constants, so code that imports
		/// this namespace can use the stage names without qualifying them.
		/// </summary>
		public const TSBHTTPServerConnStage csHeader = TSBHTTPServerConnStage.csHeader;

		public const TSBHTTPServerConnStage csBody = TSBHTTPServerConnStage.csBody;

		public const TSBHTTPServerConnStage csTunnel = TSBHTTPServerConnStage.csTunnel;


		/// <summary>
		/// Returns the standard reason phrase for a status code by exact match. For example, 404
		/// gives "Not Found". Any code the switch does not list, such as 306, 418 or 599, falls
		/// through and returns an empty string, never null.
		/// </summary>
		public static string GetDefaultReasonPhrase(int ResponseCode)
		{
			string Result = "";
			switch (ResponseCode)
			{
				case 100:
					Result = "Continue";
					break;
				case 101:
					Result = "Switching Protocols";
					break;
				case 102:
					Result = "Processing";
					break;
				case 200:
					Result = "OK";
					break;
				case 201:
					Result = "Created";
					break;
				case 202:
					Result = "Accepted";
					break;
				case 203:
					Result = "Non-Authoritative Information";
					break;
				case 204:
					Result = "No Content";
					break;
				case 205:
					Result = "Reset Content";
					break;
				case 206:
					Result = "Partial Content";
					break;
				case 207:
					Result = "Multi-Status";
					break;
				case 300:
					Result = "Multiple Choices";
					break;
				case 301:
					Result = "Moved Permanently";
					break;
				case 302:
					Result = "Found";
					break;
				case 303:
					Result = "See Other";
					break;
				case 304:
					Result = "Not Modified";
					break;
				case 305:
					Result = "Use Proxy";
					break;
				case 307:
					Result = "Temporary Redirect";
					break;
				case 400:
					Result = "Bad Request";
					break;
				case 401:
					Result = "Unauthorized";
					break;
				case 402:
					Result = "Payment Required";
					break;
				case 403:
					Result = "Forbidden";
					break;
				case 404:
					Result = "Not Found";
					break;
				case 405:
					Result = "Method Not Allowed";
					break;
				case 406:
					Result = "Not Acceptable";
					break;
				case 407:
					Result = "Proxy Authentication Required";
					break;
				case 408:
					Result = "Request Time-out";
					break;
				case 409:
					Result = "Conflict";
					break;
				case 410:
					Result = "Gone";
					break;
				case 411:
					Result = "Length Required";
					break;
				case 412:
					Result = "Precondition Failed";
					break;
				case 413:
					Result = "Request Entity Too Large";
					break;
				case 414:
					Result = "Request-URI Too Large";
					break;
				case 415:
					Result = "Unsupported Media Type";
					break;
				case 416:
					Result = "Requested range not satisfiable";
					break;
				case 417:
					Result = "Expectation Failed";
					break;
				case 423:
					Result = "Locked";
					break;
				case 500:
					Result = "Internal Server Error";
					break;
				case 501:
					Result = "Not Implemented";
					break;
				case 502:
					Result = "Bad Gateway";
					break;
				case 503:
					Result = "Service Unavailable";
					break;
				case 504:
					Result = "Gateway Time-out";
					break;
				case 505:
					Result = "HTTP Version not supported";
					break;
			}
			return Result;
		}

		/// <summary>
		/// These repeat the TSBOAUTH2ErrorReportType members as unqualified constants, in the same
		/// way as the stage aliases above.
		/// </summary>
		public const TSBOAUTH2ErrorReportType oerNone = TSBOAUTH2ErrorReportType.oerNone;

		public const TSBOAUTH2ErrorReportType oerParam = TSBOAUTH2ErrorReportType.oerParam;

		public const TSBOAUTH2ErrorReportType oerFragment = TSBOAUTH2ErrorReportType.oerFragment;

		public const string SAuthRealm = "SecureBlackbox";

		public const string SInvalidRequest = "Invalid client request.";

		public const string SInvalidMultipartFormContent = "Error parsing multipart/form-data content.";

		/// <summary>
		/// Each of these messages names a required event handler or property that was not set,
		/// which is why the user could not be authorized.
		/// </summary>
		public const string SOnGetUserDigestAuthInfoNotSet = "Unable to authorize the user using Digest authentication: " +
			"OnGetUserDigestAuthInfo event handler is not assigned";

		public const string SOnVerifyUserAuthInfoNotSet = "Unable to authorize the user: OnVerifyUserAuthInfo event handler i" +
			"s not assigned";

		public const string SOnValidateBearerTokenNotSet = "Unable to authorize the user: OnValidateBearerToken event handler" +
			" is not assigned";

		public const string SAuthRealmNotSet = "Unable to authorize the user: AuthRealm property value not set";

		public const string SNoSessionCreated = "No session exists for current user to initialize OAuth2";

		public const string SWrongConnectionId = "Wrong HTTP(S) connection ID";

		public const string SMethodNotSupportedInWSMode = "The method can not be invoked in WebSockets mode";

		public const string SMethodSupportedInWSMode = "The method can be invoked only in WebSockets mode";

		public const string SWrongRequestFilterFormat = "Wrong request filter string format";

		public const string SWrongResponseFilterFormat = "Wrong response filter string format";

		public const string SJsonInvalidRequest = "{\"error\":\"invalid_request\"}";

		/// <summary>
		/// The doubled braces become literal braces when the string goes through a composite
		/// formatter. {0} to {3} take the access token, lifetime, refresh token and token type. {1}
		/// has no quotes around it, so the lifetime appears as a JSON number.
		/// </summary>
		public const string SJsonAccessToken = "{{\"access_token\":\"{0}\", \"expires_in\":{1}, \"refresh_token\":\"{2}\", \"to" +
			"ken_type\":\"{3}\"}}";

		/// <summary>
		/// The login form posts to %URL%. The input names come from %LOGIN% and %PASSWORD%. A
		/// hidden field named %CSRF% carries %CSRF_TOKEN%, so the posted form returns that token
		/// with the credentials.
		/// </summary>
		public const string SAuthFormTemplate = "<html><head><title>HTTP Login Page</title></head><body><center><h1>Enter login cr" +
			"edentials</h2><form action=\"%URL%\" method=\"POST\">Login:<br/><input type=\"text\" name=\"%LOGIN%\"/><br/>" +
			"Password:<br/><input type=\"password\" name=\"%PASSWORD%\"/><br/><input type=\"hidden\" name=\"%CSRF%\" val" +
			"ue=\"%CSRF_TOKEN%\"/><input type=\"submit\" value=\"Login\"/></form></center></body></html>";

		/// <summary>
		/// The Yes and No buttons use inline script to send the browser to %ALLOW_URL% or
		/// %DENY_URL%. %APPNAME% and %SCOPE% fill in the text the user is asked to confirm.
		/// </summary>
		public const string SConfirmPageTemplate = "<html><head><title>SecureBlackbox OAuth2 Confirmation Page</title></head><body>" +
			"<center><h1>An application would like to connect to your account!</h1><h2>The applicat" +
			"ion %APPNAME% would like the ability to access:</h2><h3>%SCOPE%</h3><button type=\"" +
			"button\" id=\"yes\">Yes</button><button type=\"button\" id=\"no\">No</button></center><script" +
			">document.getElementById('yes').onclick = function() {window.location = \"%ALLOW_URL" +
			"%\";};document.getElementById('no').onclick = function() {window.location = \"%DENY" +
			"_URL%\";};</script></body></html>";

		public const string SUnknownOAuth2Client = "Unknown OAuth2 client request";

		public const int DefaultPurgeInterval = 900;

		public const int DefaultTokenIdleTime = 3600;

		/// <summary>
		/// Returns the text between the first '[' and the first ']'. For "Header[Host]", '[' is at
		/// 6 and ']' at 11, so it takes 4 characters from index 7 and returns "Host". "[]" passes
		/// the check (11 minus 10 style difference of 1) and returns an empty string. It throws
		/// with ErrMes whenever the first ']' does not come after the first '['.
		/// </summary>
		internal static string ExtractFilterIndex(string Filter, string ErrMes)
		{
			int BrOpenPos = SBStrUtils.__Global.StringIndexOf(Filter, '[');
			int BrClosePos = SBStrUtils.__Global.StringIndexOf(Filter, ']');
			if (BrClosePos - BrOpenPos < 1)
			{
				throw new EElSimpleHTTPSServerError(ErrMes);
			}
			string Result = SBStrUtils.__Global.StringSubstring(Filter, BrOpenPos + 1, BrClosePos - BrOpenPos - 1);
			return Result;
		}

		/// <summary>
		/// A URL that starts with '/' is treated as already being a path and is returned unchanged,
		/// query included. Anything else, including null or an empty string, goes to ParseURL, and
		/// only the Path it produces is returned.
		/// </summary>
		internal static string URLExtractPath(string URL)
		{
			// These locals start with values because passing them by ref requires them to be
			// definitely assigned.
			string Scheme = null;
			string Login = null;
			string Password = null;
			string Host = null;
			string Path = null;
			string Query = null;
			string Fragment = null;
			ushort Port = (ushort)0;
			string Result;
			if (URL != null && URL.Length > 0 && URL[0] == '/')
			{
				Result = URL;
			}
			else
			{
				SBStrUtils.__Global.ParseURL(URL, true, ref Scheme, ref Login, ref Password, ref Host, ref Port, ref Path, ref Query, ref Fragment);
				Result = Path;
			}
			return Result;
		}

		/// <summary>
		/// Sizes the array to Size bytes and fills all of it from offset 0 with SBRndGenerate. With
		/// a dumper active, the bytes are written in full at trace level.
		/// </summary>
		internal static byte[] GenerateRandomArray(int Size)
		{
			byte[] Result = default;
			SBUtils.__Global.SetLength(ref Result, Size);
			SBRandom.__Global.SBRndGenerate(Result, 0, Size);
			TElDumper D = SBDumper.__Global.Dumper();
			if (D != null && D.Level != TSBDumperDetailLevel.ddlNone)
			{
				D.WriteString(TSBDumperDetailLevel.ddlTrace, "", "HTTPServer", "SBHTTPSServer", "", "GenerateRandomArray", "Result:");
				// The null check keeps the length argument at 0 if SetLength did not produce an
				// array.
				D.WriteBinary(TSBDumperDetailLevel.ddlTrace, "", "HTTPServer", "SBHTTPSServer", "",
					"GenerateRandomArray", Result, 0, ((Array)Result)!=null? ((Array)Result).Length:(int)0);
			}
			return Result;
		}

		/// <summary>
		/// Cuts the string at the first '?' and drops it and everything after. For example,
		/// "/a?b=1&amp;c=2" becomes "/a". A URL with no '?' comes back unchanged, including any '#'
		/// fragment.
		/// </summary>
		internal static string RemoveURLParams(string URL)
		{
			string Result;
			int I = SBStrUtils.__Global.StringIndexOf(URL, '?');
			if (I < 0)
			{
				Result = URL;
			}
			else
			{
				Result = SBStrUtils.__Global.StringRemove(URL, I);
			}
			return Result;
		}

		/// <summary>
		/// Searches every Cookie header value for a pair whose name matches SessionCookieName under
		/// StringEquals. It returns true with the first such value, or false with SessionID left
		/// empty. For example, the header "a=1; sid=\"xyz\"" with name "sid" splits into "a=1" and
		/// "sid=\"xyz\"". The second pair gives Name "sid" and Value xyz, so the method returns
		/// true.
		/// </summary>
		internal static bool ExtractSessionID(TElHTTPServerRequestParams RequestInfo, string SessionCookieName, string InternalObjectID,
			out string SessionID)
		{
			SessionID = SBStrUtils.__Global.EmptyString;
			bool Result = false;
			TElStringTokenizer CookiesTokenizer = new TElStringTokenizer();
			try
			{
				// The outer pass splits a header at ';' or ','. Quoted text is not split, the
				// quotes are kept for the inner pass, surrounding spaces are trimmed, and empty
				// tokens between delimiters are skipped.
				CookiesTokenizer.Delimiters = ";,";
				CookiesTokenizer.OpeningQuote = '"';
				CookiesTokenizer.ClosingQuote = '"';
				CookiesTokenizer.TrimQuotes = false;
				CookiesTokenizer.TrimSpaces = true;
				CookiesTokenizer.ReturnEmptyTokens = false;
				TElStringTokenizer CookieTokenizer = new TElStringTokenizer();
				try
				{
					// The inner pass splits one cookie at '=' and strips quotes, so a quoted value
					// comes back without them. A match needs both GetNext calls to succeed.
					CookieTokenizer.Delimiters = new string('=', 1);
					CookieTokenizer.TrimQuotes = true;
					CookieTokenizer.ReturnEmptyTokens = true;
					// CookieEnd is set to Count minus 1, then incremented before the do-while, so
					// the loop runs for indexes 0 to Count minus 1. With no cookies it is skipped
					// entirely.
					int CookieEnd = RequestInfo.Cookies.Count - 1;
					int I = 0;
					if (CookieEnd >= I)
					{
						CookieEnd++;
						do
						{
							CookiesTokenizer.SourceString = RequestInfo.Cookies[I];
							TElStringList Cookies = CookiesTokenizer.GetAll();
							try
							{
								int TokenEnd = Cookies.Count - 1;
								int J = 0;
								if (TokenEnd >= J)
								{
									TokenEnd++;
									string Name = null;
									string Value = null;
									do
									{
										CookieTokenizer.SourceString = Cookies[J];
										if (CookieTokenizer.GetNext(ref Name) && CookieTokenizer.GetNext(ref Value) &&
											SBStrUtils.__Global.StringEquals(SessionCookieName, Name))
										{
											// Returning here still runs every finally block, which
											// frees the token list and both tokenizers. It skips
											// the dumper output below, so that output appears only
											// when no session cookie was found.
											SessionID = Value;
											Result = true;
											return Result;
										}
										J++;
									} while (J != TokenEnd);
								}
							}
							finally
							{
								// FreeAndNil takes an object by ref, so the list goes through an
								// object variable and is cast back. The tokenizer cleanups below
								// follow the same pattern.
								object CookiesObj = Cookies;
								SBUtils.__Global.FreeAndNil(ref CookiesObj);
								Cookies = (TElStringList)CookiesObj;
							}
							I++;
						} while (I != CookieEnd);
					}
				}
				finally
				{
					object CookieTokenizerObj = CookieTokenizer;
					SBUtils.__Global.FreeAndNil(ref CookieTokenizerObj);
					CookieTokenizer = (TElStringTokenizer)CookieTokenizerObj;
				}
			}
			finally
			{
				object CookiesTokenizerObj = CookiesTokenizer;
				SBUtils.__Global.FreeAndNil(ref CookiesTokenizerObj);
				CookiesTokenizer = (TElStringTokenizer)CookiesTokenizerObj;
			}
			// The log records only whether a session ID was found. The ID itself is never written,
			// only "(hidden)" or "(none)".
			TElDumper D = SBDumper.__Global.Dumper();
			if (D != null && D.Level != TSBDumperDetailLevel.ddlNone)
			{
				D.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ExtractSessionID",
					"SessionID: " + (string.IsNullOrEmpty(SessionID) ? "(none)" : "(hidden)"));
				D.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "ExtractSessionID",
					"Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			return Result;
		}
	}
	
}
