// Absent from the first commit: TElHTTPSClient.ParseHeader, the response header parser HandleIncomingData calls
// while no final header is parsed, written from its callers (the fields HandleIncomingData, ProcessDataBlock and
// HandleExchangeError read). A complete header block (up to the empty line) in Buffer gives: the status line (server
// version, status code, reason phrase), the header lines in ResponseHeaders, Content-Length, the transfer codings (upper
// case, in order; "chunked" ends the message by itself, RFC 9112 6.3), the content coding (gzip/deflate: the content
// decoder is set), Connection (close / keep-alive over the version default), Date, one OnCookie per Set-Cookie, the
// challenges of a 401/407, then OnReceivingHeaders; FContentStart is the body's offset. An incomplete block leaves FHeaderParsed false.
using System;
using SBStringList;
using SBHTTPSCommon;

namespace SBHTTPSClient
{
	public partial class TElHTTPSClient
	{
		protected internal void ParseHeader(byte[] Buffer)
		{
			int Len = Buffer != null ? Buffer.Length : 0;
			int Eoh = -1;
			for (int i = 0; i + 3 < Len; i++)
				if (Buffer[i] == 13 && Buffer[i + 1] == 10 && Buffer[i + 2] == 13 && Buffer[i + 3] == 10)
				{
					Eoh = i;
					break;
				}
			FHeaderParsed = false;
			if (Eoh < 0)
				return;
			string[] Lines = System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(Buffer, 0, Eoh).Split(new string[] { "\r\n" }, StringSplitOptions.None);
			string[] Status = Lines[0].Split(new char[] { ' ' }, 3);
			int Code;
			if (Status.Length < 2 || !Status[0].StartsWith("HTTP/", StringComparison.Ordinal) || !int.TryParse(Status[1], out Code))
				throw new EElHTTPSClientError(100356, "Invalid response status line \"{0}\"", Lines[0]);
			FServerVersion = Status[0] == "HTTP/1.0" ? SBHTTPSConstants.TSBHTTPVersion.hvHTTP10 : SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			FServerStatusCode = Code;
			FServerReasonPhrase = Status.Length > 2 ? Status[2] : "";
			FResponseHeaders.Clear();
			for (int i = 1; i < Lines.Length; i++)
			{
				// An obsolete folded line continues the previous header (RFC 9112 5.2).
				if (Lines[i].Length > 0 && (Lines[i][0] == ' ' || Lines[i][0] == '\t') && FResponseHeaders.Count > 0)
					FResponseHeaders[FResponseHeaders.Count - 1] = FResponseHeaders[FResponseHeaders.Count - 1] + " " + Lines[i].Trim();
				else if (Lines[i].Length > 0)
					FResponseHeaders.Add(Lines[i]);
			}

			FContentLength = -1;
			string Value = TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Content-Length");
			long Length;
			if (Value.Length > 0 && long.TryParse(Value, out Length))
				FContentLength = Length;

			FTransferEncodings = null;
			FChunked = false;
			TElStringList Values = new TElStringList();
			TElHTTPUtils.GetHeadersByName(FResponseHeaders, "Transfer-Encoding", Values);
			for (int i = 0; i < Values.Count; i++)
				foreach (string Coding in Values[i].Split(','))
				{
					string Name = Coding.Trim().ToUpperInvariant();
					if (Name.Length == 0 || Name == "IDENTITY")
						continue;
					if (FTransferEncodings == null)
						FTransferEncodings = new TElStringList();
					FTransferEncodings.Add(Name == "DEFLATE" ? "DEFLATED" : Name);
					if (Name == "GZIP")
						FRespTransCompressedProcessor.Gzipped = true;
					else if (Name == "DEFLATE")
						FRespTransCompressedProcessor.Deflated = true;
				}
			if (FTransferEncodings != null)
			{
				InitTransferEncodingStates(FTransferEncodings.Count + 1);
				FChunked = FTransferEncodings[FTransferEncodings.Count - 1] == "CHUNKED";
				// The length of a chunked message is its framing's, not a Content-Length (RFC 9112 6.3).
				if (FChunked)
					FContentLength = -1;
			}

			string ContentCoding = TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Content-Encoding").Trim().ToLowerInvariant();
			if (ContentCoding == "gzip" || ContentCoding == "x-gzip")
				FRespCompressedProcessor.Gzipped = true;
			else if (ContentCoding == "deflate")
				FRespCompressedProcessor.Deflated = true;

			string Connection = TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Connection").ToLowerInvariant();
			if (Connection.Contains("close"))
				FCurrentKeepAlive = false;
			else if (Connection.Contains("keep-alive"))
				FCurrentKeepAlive = FCurrentKeepAlive || FKeepAlivePolicy == TSBHTTPKeepAlivePolicy.kapRelyOnServer;
			else if (FServerVersion == SBHTTPSConstants.TSBHTTPVersion.hvHTTP10)
				FCurrentKeepAlive = false;

			DateTime Date;
			if (DateTime.TryParse(TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Date"), System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out Date))
				FDate = Date;

			Values.Clear();
			TElHTTPUtils.GetHeadersByName(FResponseHeaders, "Set-Cookie", Values);
			for (int i = 0; i < Values.Count; i++)
			{
				if (FCookieManager != null)
					FCookieManager.SetCookie(FURL, Values[i]);
				RaiseCookieReceived(Values[i]);
			}
			// A 401/407's challenges are the ones AuthModifyBefore answers on the next request.
			if (Code == 401 || Code == 407)
			{
				TElStringList Challenges = Code == 401 ? AuthorizationRequest : ProxyAuthRequest;
				Challenges.Clear();
				TElHTTPUtils.GetHeadersByName(FResponseHeaders, Code == 401 ? "WWW-Authenticate" : "Proxy-Authenticate", Challenges);
			}

			RaiseReceivingHeaders(FResponseHeaders);
			FContentStart = Eoh + 4;
			FHeaderParsed = true;
		}
	}
}
