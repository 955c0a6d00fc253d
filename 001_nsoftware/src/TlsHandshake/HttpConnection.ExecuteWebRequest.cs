/*
 * Sends one HTTP request through the platform HttpWebRequest client and reports its progress and
 * reply back to the session. The request is built from session fields: the TLS protocol bits, the
 * URI, the credentials, the request flags, a parsed header block and a proxy. When HasStarted is
 * true, a body is streamed from defaultBody and then from an optional source stream or file, and
 * each chunk is reported. The reply's status, headers and body then go to the session's buffers or
 * output file, and ValidateResponseStatus runs last whether reading succeeds or fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using Common;
using System.Text;

#pragma warning disable 1591

namespace TlsHandshake {
internal partial class HttpConnection : TransferSession {

	internal async Task ExecuteWebRequestAsync(string Url, bool HasStarted)
	{
		int timeout = GetTimeout() * TimeoutInMilliseconds;
		int protocols = 0;
		int sslOptions = GetSslOptions();
		// Each bit pair is added only when both of its bits are set in sslOptions; for example,
		// 0xF0 adds 48 and 192, giving protocols 240.
		if ((48 & sslOptions) == 48)
		{
			protocols |= 48;
		}
		if ((192 & sslOptions) == 192)
		{
			protocols |= 192;
		}
		// The higher pairs are added only when SecurityProtocolType defines that value, so the
		// enum cast below never gets an undefined bit.
		if (Enum.IsDefined(typeof(SecurityProtocolType), 768) && (0x300 & sslOptions) == 768)
		{
			protocols |= 768;
		}
		if (Enum.IsDefined(typeof(SecurityProtocolType), 3072) && (0xC00 & sslOptions) == 3072)
		{
			protocols |= 3072;
		}
		// The global protocol setting is left as it is when no pair matched.
		if (protocols != 0)
		{
			ServicePointManager.SecurityProtocol = (SecurityProtocolType)protocols;
		}
		// userInfo supplies the scheme, and the port is always written into the URI, even when it
		// is the default.
		string uriText = userInfo + "://" + hostName + ":" + port.ToString() + pathText;
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(uriText));
		request.Method = Url;
		// requestSent decides whether a parsed "Authorization" header is copied below; it is true
		// for named credentials only when Timeout2 is 0, and with no user name only when Timeout2
		// is not 2.
		bool requestSent = false;
		if (Timeout2 == 2)
		{
			request.Headers["Authorization"] = authorizationValue;
		}
		// An empty or null charset with Timeout2 4 or 5 uses the process's default credentials; a
		// non-empty charset builds explicit credentials from charset, userAgentValue and
		// ServiceName.
		if ((charset == null || charset.Length == 0) && (Timeout2 == 4 || Timeout2 == 5))
		{
			request.Credentials = CredentialCache.DefaultCredentials;
		}
		else if (charset != null && charset.Length != 0)
		{
			request.Credentials = new NetworkCredential(charset, userAgentValue, ServiceName);
			if (Timeout2 == 0)
			{
				requestSent = true;
			}
		}
		else if (Timeout2 != 2)
		{
			requestSent = true;
		}
		request.AllowAutoRedirect = proxyPort != 0;
		request.SendChunked = isRedirecting;
		request.KeepAlive = keepAlive;
		request.PreAuthenticate = followRedirects;
		if (useCookies)
		{
			request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
		}
		request.Timeout = (timeout == 0) ? (-1) : timeout;
		request.ReadWriteTimeout = (timeout == 0) ? (-1) : timeout;
		await ExecuteRequestAsync(request);

		// A Content-Type in the parsed header block is applied later, so it overrides this value.
		if (requestBody != null && requestBody.Length > 0)
		{
			request.ContentType = requestBody;
		}
		request.AllowWriteStreamBuffering = false;
		bodyBuffer = await GetBytesAsync(Url);
		ObjectList context = new ObjectList();
		HeaderBlock.ParseInto(context, await ReadBodyAsync(Url, false));
		// HttpWebRequest rejects restricted headers in its Headers collection, so those are routed
		// to their typed properties. Connection, Host, Proxy-Authorization and Transfer-Encoding
		// are dropped, and Content-Length or a date that won't parse throws here.
		foreach (Directive header in context)
		{
			switch (header.GetName11())
			{
			// break, not continue, lets an allowed Authorization header fall through to the
			// generic assignment.
			case "Authorization":
				if (!requestSent)
				{
					continue;
				}
				break;
			case "Accept":
				request.Accept = header.GetValue();
				continue;
			case "Content-Type":
				request.ContentType = header.GetValue();
				continue;
			case "Content-Length":
				request.ContentLength = long.Parse(header.GetValue());
				continue;
			case "If-Modified-Since":
				request.IfModifiedSince = DateTime.Parse(header.GetValue());
				continue;
			case "Referer":
				request.Referer = header.GetValue();
				continue;
			case "User-Agent":
				request.UserAgent = header.GetValue();
				continue;
			case "Date":
				request.Date = DateTime.Parse(header.GetValue());
				continue;
			case "Connection":
			case "Host":
			case "Proxy-Authorization":
			case "Transfer-Encoding":
				continue;
			}
			request.Headers[header.GetName11()] = header.GetValue();
		}

		bool proxySet = false;
		// The session's Proxy object wins; proxySettings is consulted only when Proxy neither
		// auto-detects nor names firewall type 1, 4 or 5.
		if (Proxy.IsAutoDetect())
		{
			request.Proxy = WebProxy.GetDefaultProxy();
			proxySet = true;
		}
		else
		{
			switch (Proxy.GetFirewallType())
			{
			case 0:
				break;
			case 1:
			case 4:
			case 5:
				request.Proxy = new WebProxy(Proxy.GetHost(), Proxy.GetPort());
				proxySet = true;
				if (Proxy.GetUser() != null && Proxy.GetUser().Length > 0)
				{
					request.Proxy.Credentials = new NetworkCredential(Proxy.GetUser(), Proxy.GetPassword());
				}
				else
				{
					request.Proxy.Credentials = CredentialCache.DefaultCredentials;
				}
				break;
			default:
				// Any firewall type other than 0, 1, 4 or 5 stops the request before anything is
				// sent.
				throw new MailException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
			}
		}
		if (!proxySet)
		{
			if (proxySettings.IsAutoDetect())
			{
				request.Proxy = WebProxy.GetDefaultProxy();
			}
			else if (!StringUtil.IsNullOrEmpty(proxySettings.GetServer()))
			{
				request.Proxy = new WebProxy(proxySettings.GetServer(), proxySettings.GetPort());
				if (!StringUtil.IsNullOrEmpty(proxySettings.GetUser()))
				{
					request.Proxy.Credentials = new NetworkCredential(proxySettings.GetUser(), proxySettings.GetPassword());
				}
				else
				{
					request.Proxy.Credentials = CredentialCache.DefaultCredentials;
				}
			}
		}
		// The body is sent without first waiting for a 100-continue reply.
		request.ServicePoint.Expect100Continue = false;

		IAsyncResult asyncResult = null;
		SharedFlag requestState = new SharedFlag();
		if (HasStarted)
		{
			Stream responseStream = null;
			try
			{
				asyncResult = request.BeginGetRequestStream(new AsyncCallback(OnRequestCompleted), requestState);
				// Polls until requestState.isSet is true, checking for an abort and yielding
				// through FinishAsync on each pass; requestState is the state object handed to
				// OnRequestCompleted.
				while (!requestState.isSet)
				{
					AbortIfRequested(request);
					await FinishAsync();
				}
				responseStream = request.EndGetRequestStream(asyncResult);
				// Reports success with null once the request stream exists; the failure path
				// reports the wrapped error before throwing it.
				await ReportExceptionAsync(null);
			}
			catch (WebException ex)
			{
				MailException settings = new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot get HTTP request stream: " + MailException.GetMessage(ex));
				await ReportExceptionAsync(settings);
				throw settings;
			}
			// finished marks which upload sources are closed after copying: the compression stream
			// and an opened file always are, and SourceStream only when useBlocking is set.
			using (Stream sourceStream = responseStream)
			{
				Stream targetStream = null;
				bool finished = false;
				string checksum = "";
				// In the compression branch, WriteOffset, TotalSize and defaultBody are not
				// touched, so the later TotalSize check uses whatever value it already held.
				if (authState.IsCompressionEnabled())
				{
					StreamAdapter adapter = await ConnectSocketAsync();
					targetStream = StreamAdapter.GetStream(adapter);
					finished = true;
					checksum = "DeflateStream";
				}
				else
				{
					targetStream = StreamAdapter.GetStream(SourceStream);
					finished = useBlocking;
					checksum = "UploadStream";
					if (targetStream == null && LocalPath != null && LocalPath.Length > 0)
					{
						try
						{
							targetStream = new FileStream(LocalPath, FileMode.Open, FileAccess.Read);
							checksum = "AttachedFile";
							finished = true;
						}
						catch (IOException ex)
						{
							throw new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot open AttachedFile: " + MailException.GetMessage(ex));
						}
					}
					WriteOffset = 0L;
					Segments[0].TotalSize = 0L;
					if (defaultBody != null)
					{
						Segments[0].TotalSize += defaultBody.Length;
					}
					if (targetStream != null)
					{
						Segments[0].TotalSize += targetStream.Length;
					}
					// The start of the upload phase is signalled only when there is something to
					// send or isAuthenticating is set; ReadHeaderAsync at the end uses the same
					// condition, so the two calls stay paired.
					if (Segments[0].TotalSize > 0L || isAuthenticating)
					{
						await WaitForReplyAsync(0, GetCancellationToken());
					}
					if (defaultBody != null)
					{
						try
						{
							int bytesRead = defaultBody.Length;
							int totalLength = 0;
							// defaultBody goes out in pieces of at most 4096 bytes; 10000 bytes
							// are sent as 4096, 4096 and 1808.
							int chunkSize = Math.Min(bytesRead, 4096);
							while (chunkSize > 0)
							{
								AbortIfRequested(request);
								responseStream.Write(defaultBody, totalLength, chunkSize);
								if (responseHeaders != null)
								{
									responseHeaders.Write(defaultBody, totalLength, chunkSize);
								}
								WriteOffset = WriteOffset + chunkSize;
								responseCode = chunkSize;
								// Each chunk is mirrored to responseHeaders when present, added to
								// WriteOffset and reported with its own copy of the bytes.
								await WriteChunkAsync(0, WriteOffset, StringUtil.CopyRange(defaultBody, totalLength, chunkSize), GetCancellationToken());
								bytesRead -= chunkSize;
								totalLength += chunkSize;
								chunkSize = Math.Min(bytesRead, 4096);
							}
						}
						catch (IOException ex)
						{
							throw new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot upload data: " + MailException.GetMessage(ex));
						}
					}
				}
				if (targetStream != null)
				{
					try
					{
						try
						{
							int count = 0;
							byte[] buffer = new byte[4096];
							// Data from the source is copied in 4096-byte reads until Read returns
							// 0, with the same mirroring and progress reporting as the defaultBody
							// loop.
							while ((count = targetStream.Read(buffer, 0, buffer.Length)) > 0)
							{
								AbortIfRequested(request);
								responseStream.Write(buffer, 0, count);
								if (responseHeaders != null)
								{
									responseHeaders.Write(buffer, 0, count);
								}
								WriteOffset = WriteOffset + count;
								responseCode = count;
								await WriteSliceAsync(0, WriteOffset, buffer, 0, count, GetCancellationToken());
							}
						}
						catch (IOException ex)
						{
							throw new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot upload " + checksum + ": " + MailException.GetMessage(ex));
						}
					}
					finally
					{
						if (finished)
						{
							targetStream.Close();
						}
					}
				}
				if (Segments[0].TotalSize > 0L || isAuthenticating)
				{
					await ReadHeaderAsync(0, GetCancellationToken());
				}
			}
		}
		else if (isAuthenticating)
		{
			await WaitForReplyAsync(0, GetCancellationToken());
			await ReadHeaderAsync(0, GetCancellationToken());
		}

		int attempt = 0;
		string responseText = "";
		// The same flag object is reused to wait for the response, so it must be cleared first.
		requestState.isSet = false;
		HttpWebResponse response = null;
		MailException proxyOptions = null;
		try
		{
			asyncResult = request.BeginGetResponse(new AsyncCallback(OnRequestCompleted), requestState);
			while (!requestState.isSet)
			{
				AbortIfRequested(request);
				await FinishAsync();
			}
			response = (HttpWebResponse)request.EndGetResponse(asyncResult);
		}
		catch (WebException ex)
		{
			// An error status that still carries a response, such as a 404, is read like a normal
			// reply; only a missing response becomes an error.
			if (ex.Response != null)
			{
				response = (HttpWebResponse)ex.Response;
			}
			else
			{
				proxyOptions = new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot retrieve HTTP response: " + MailException.GetMessage(ex));
			}
		}
		catch (MailException ex)
		{
			proxyOptions = ex;
		}
		catch (Exception ex)
		{
			proxyOptions = new MailException(ex, ErrorKeepAliveNotAllowed, "Cannot retrieve HTTP response: " + MailException.GetMessage(ex));
		}
		// With HasStarted the outcome was already reported after the request stream opened;
		// otherwise it is reported here, with null on success.
		if (!HasStarted)
		{
			await ReportExceptionAsync(proxyOptions);
		}
		if (proxyOptions != null)
		{
			throw proxyOptions;
		}

		using (HttpWebResponse fallbackResponse = response)
		{
			attempt = (int)response.StatusCode;
			responseText = response.StatusDescription;
			await ExecuteCommandAsync(GetHttpVersion(), attempt, responseText, GetCancellationToken());
			// Holds a status line such as "HTTP/1.1 200 OK" when GetHttpVersion returns "1.1".
			ResponseText = "HTTP/" + GetHttpVersion() + " " + attempt.ToString() + " " + responseText;
			context.Clear();
			requestHeaderCollection.Reset();
			foreach (string name in response.Headers.Keys)
			{
				// Each value of a repeated header becomes its own "name: value" line and its own
				// WriteHeadersAsync call.
				string[] headers = response.Headers.GetValues(name);
				for (int i = 0; i < headers.Length; i++)
				{
					string msg = headers[i];
					requestHeaderCollection.Append(StringUtil.GetBytes(name + ": " + msg + "\r\n", textSettings.GetEncoding()));
					await WriteHeadersAsync(name, msg);
				}
			}
			try
			{
				try
				{
					using (Stream responseStream = response.GetResponseStream())
					{
						CloseOutputs();
						responseHeaderCollection.Clear();
						// Mode 2 passes the body to WriteAndTerminateAsync and opens an output
						// file when RemotePath is set; mode 1 collects it in
						// responseHeaderCollection.
						if (HasPendingData2())
						{
							BytesReceived = 2;
							if (RemotePath != null && RemotePath.Length > 0)
							{
								await OpenOutputFileAsync(GetContentLength());
							}
						}
						else
						{
							BytesReceived = 1;
						}
						int count = 0;
						byte[] buffer = new byte[4096];
						await WaitForReplyAsync(1, GetCancellationToken());
						while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							AbortIfRequested(request);
							bytesRemaining = bytesRemaining + count;
							totalBytesRead = totalBytesRead + count;
							if (BytesReceived == 1)
							{
								if (bytesPending > 0L)
								{
									// When bytesPending is positive, only that many bytes are kept
									// in total. With bytesPending 5000 and bytesRemaining starting
									// at zero, two 4096-byte reads keep 4096 and then 904, and
									// later reads keep 0 while still being counted and reported.
									count = Math.Max(0, Math.Min(count, (int)Math.Max(0L, bytesPending - (bytesRemaining - count))));
								}
								if (count > 0)
								{
									responseHeaderCollection.Write(buffer, 0, count);
								}
								responseCode = count;
								await WriteChunkAsync(1, bytesRemaining, StringUtil.CopyRange(buffer, 0, count), GetCancellationToken());
							}
							else if (BytesReceived == 2)
							{
								try
								{
									await WriteAndTerminateAsync(buffer, 0, count, LicenseChecker.Empty);
									responseCode = 0;
									await WriteChunkAsync(1, bytesRemaining, LicenseChecker.Empty, GetCancellationToken());
								}
								catch (MailException ex)
								{
									// After a write error, BytesReceived 0 matches neither branch,
									// so the rest of the body is still read and counted but
									// discarded.
									BytesReceived = 0;
									OnError(ex);
									await FireErrorAsync(ex);
								}
							}
						}
						await ReadHeaderAsync(1, GetCancellationToken());
					}
					await NotifyFailureAsync(null);
				}
				catch (Exception ex)
				{
					// Any failure while reading the reply is wrapped as a protocol error and
					// reported through NotifyFailureAsync before it is thrown; success reports
					// null.
					MailException settings = new MailException(ex, ErrorProtocolFailure, "HTTP protocol error. Cannot read reply: " + MailException.GetMessage(ex));
					await NotifyFailureAsync(settings);
					throw settings;
				}
			}
			finally
			{
				ValidateResponseStatus();
			}
		}
	}
}
}
