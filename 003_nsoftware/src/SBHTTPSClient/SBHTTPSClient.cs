// Absent from the first commit: the HTTP client unit's types around TElHTTPSClient, written from its calls and
// from the engines that name them (the keep-alive policy names are the ones Core's engines use), and the unit's __Global
// (the global user agent and HTTP version, which Core.ProviderSettings sets, and SafePath).
using System;
using SBBaseClasses;

namespace SBHTTPSClient
{
	public enum TSBHTTPKeepAlivePolicy { kapStandardDefined, kapPreferKeepAlive, kapRelyOnServer, kapKeepAlivesDisabled }

	public enum TSBHTTPClientConnStage { csHandshake, csRequest, csResponse }

	public delegate void TSBHTTPCookieEvent(object Sender, string Cookie);

	public delegate void TSBHTTPRedirectionEvent(object Sender, string OldURL, ref string NewURL, ref bool AllowRedirection);

	public delegate void TSBHTTPDynamicDataNeededEvent(object Sender, byte[] Buffer, int MaxSize, ref int Written);

	public delegate void TSBHTTPUnsupportedTransferEncoding(object Sender, string Encoding, ref SBHTTPSCommon.TElHTTPEncodingProcessor Processor, ref bool Success);

	public delegate void TSBHTTPBeforeWebSocketClientUsedEvent(object Sender, SBWebSocketClient.TElWebSocketClient Client, TElHTTPSClient HTTPClient);

	public delegate void TSBHTTPWebSocketConnectionEstablishedEvent(object Sender, SBWebSocketClient.TElWebSocketClient Client);

	public class EElHTTPSClientError : SBHTTPSCommon.EElHTTPSError
	{
		public EElHTTPSClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElHTTPSClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class EElHTTPSConnectionShutdownError : EElHTTPSClientError
	{
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class __Global
	{
		static string G_UserAgent = "";
		internal static SBHTTPSConstants.TSBHTTPVersion G_HTTPVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;

		public static string HTTPGetUserAgent() { return G_UserAgent; }
		public static void HTTPSetUserAgent(string value) { G_UserAgent = value; }
		public static SBHTTPSConstants.TSBHTTPVersion HTTPGetVersion() { return G_HTTPVersion; }
		public static void HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion value) { G_HTTPVersion = value; }

		/// <summary>The request target as sent: characters a URI may not carry (controls, space, non-ASCII as UTF-8, and
		/// "\"<>\\^`{|}") are percent-encoded; '%' escapes already present are kept.</summary>
		public static string SafePath(string Path)
		{
			System.Text.StringBuilder Res = new System.Text.StringBuilder();
			foreach (byte B in System.Text.Encoding.UTF8.GetBytes(Path ?? ""))
			{
				if (B <= 0x20 || B >= 0x7f || "\"<>\\^`{|}".IndexOf((char)B) >= 0)
					Res.Append('%').Append(B.ToString("X2"));
				else
					Res.Append((char)B);
			}
			return Res.ToString();
		}
	}
}
