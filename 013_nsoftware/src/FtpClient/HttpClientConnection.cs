/*
 * Sends one HTTP request through the platform HttpWebRequest client and feeds the reply back into
 * the connection's state and events. SendRequestAsync sets the TLS protocol flags, credentials,
 * request options, headers and proxy in that order, then optionally streams a body, then waits for
 * and reads the response. Both the request-stream wait and the response wait poll a CompletionFlag
 * that is passed to Ks as the async state, calling KH and awaiting xI on each pass. DispatchAsync
 * logs the method and version and picks the handler for the configured HTTP version.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace FtpClient {
	internal partial class HttpClientConnection : FileAttachable {
		private async Task SendRequestAsync(string Method, bool CompleteSynchronously) {
			// Timeout is o() scaled by apb; a result of 0 becomes -1 (infinite) for both Timeout
			// and ReadWriteTimeout below.
			var TimeoutMs = ((ITimeoutProvider)this).o() * apb;
			int SecurityFlags = 0;
			var ProtocolFlags = mu();
			// A bit group from mu() is copied only when all of its bits are set; the two higher
			// groups are also checked against the runtime's SecurityProtocolType so an undefined
			// value is never assigned.
			if ((48 & ProtocolFlags) == 48) SecurityFlags |= 48;
			if ((192 & ProtocolFlags) == 192) SecurityFlags |= 192;
			if (Enum.IsDefined(typeof(SecurityProtocolType), 768)) {
				if ((768 & ProtocolFlags) == 768) SecurityFlags |= 768;
			}
			if (Enum.IsDefined(typeof(SecurityProtocolType), 3072)) {
				if ((3072 & ProtocolFlags) == 3072) SecurityFlags |= 3072;
			}
			// ServicePointManager.SecurityProtocol is process-wide, so this affects every request
			// in the process, and it is left unchanged when no group matched.
			if (SecurityFlags != 0) ServicePointManager.SecurityProtocol = (SecurityProtocolType)SecurityFlags;
			string RequestUrl = u + "://" + cuh + ":" + cvq.ToString() + cui;
			var Request = (HttpWebRequest)WebRequest.Create(new Uri(RequestUrl));
			Request.Method = Method;
			var AnonymousAccess = false;
			// Credential choice, first match wins: default credentials when cuo is empty and dso
			// is 4 or 5, explicit credentials when cuo is set, otherwise anonymous unless dso is
			// 2, which sends the raw cuq Authorization header.
			if (dso == 2) Request.Headers["Authorization"] = cuq;
			if ((cuo == null || cuo.Length == 0) && (dso == 4 || dso == 5)) {
				Request.Credentials = CredentialCache.DefaultCredentials;
			} else if (cuo != null && cuo.Length != 0) { 
				Request.Credentials = new NetworkCredential(cuo, cup, awt);
			} else if (!(dso == 2)) {
				AnonymousAccess = true;
			}
			Request.AllowAutoRedirect = cum != 0;
			Request.SendChunked = cua;
			Request.KeepAlive = ctx;
			Request.PreAuthenticate = cvi;
			if (ctz) Request.AutomaticDecompression = (DecompressionMethods.GZip | DecompressionMethods.Deflate);
			Request.Timeout = TimeoutMs == 0 ? -1 : TimeoutMs;
			Request.ReadWriteTimeout = TimeoutMs == 0 ? -1 : TimeoutMs;
			Kp(Request);
			if (z != null && z.Length > 0) 
				Request.ContentType = z;
			Request.AllowWriteStreamBuffering = false;
			var RequestBytes = await Kt(Method);
			cvw = RequestBytes;
			var ResponseHeaders = new ObjectList();
			var HeaderSink = ResponseHeaders;
			// Headers produced by w are parsed into FilterRule entries and copied onto the
			// request; the list is emptied again once the response arrives.
			HeaderCollection.T(HeaderSink, await w(Method, false));
			IEnumerator HeaderEnumerator = ResponseHeaders.GetEnumerator();
			try {
				while (HeaderEnumerator.MoveNext()) {
					var CurrentHeader = (FilterRule)HeaderEnumerator.Current;
					var CurrentHeaderName = CurrentHeader.GetPattern();
					switch (CurrentHeaderName) {
						case "Authorization":
							// An Authorization entry from the list is applied only for anonymous
							// access, so it cannot override explicit credentials or the dso 2
							// header.
							if (!AnonymousAccess) continue;
							Request.Headers[CurrentHeader.GetPattern()] = CurrentHeader.GetText();
							continue;
						case "Connection":
						case "Host":
						case "Proxy-Authorization":
						case "Transfer-Encoding":
							// These entries are dropped; the connection, host and chunking are
							// driven by KeepAlive, the Uri and SendChunked instead.
							continue;
						case "Accept":
							Request.Accept = CurrentHeader.GetText();
							continue;
						case "Content-Type":
							Request.ContentType = CurrentHeader.GetText();
							continue;
						case "Content-Length":
							// long.Parse and DateTime.Parse throw on malformed values, which
							// aborts the request before anything is sent.
							Request.ContentLength = long.Parse(CurrentHeader.GetText());
							continue;
						case "If-Modified-Since":
							Request.IfModifiedSince = DateTime.Parse(CurrentHeader.GetText());
							continue;
						case "Referer":
							Request.Referer = CurrentHeader.GetText();
							continue;
						case "User-Agent":
							Request.UserAgent = CurrentHeader.GetText();
							continue;
						default:
							Request.Headers[CurrentHeader.GetPattern()] = CurrentHeader.GetText();
							continue;
					}
				}
			} finally {
				var headerDisposable = HeaderEnumerator as IDisposable;
				if (headerDisposable != null) headerDisposable.Dispose();
			}
			var ProxyConfigured = false;
			// Firewall settings in axa take precedence; the cwc proxy below is consulted only when
			// axa configured nothing.
			if (axa.bx()) {
				Request.Proxy = WebProxy.GetDefaultProxy();
				ProxyConfigured = true;
			} else {
				int ProxyMode = axa.Jf();
				switch (ProxyMode) {
					case 1:
					case 4:
					case 5:
						Request.Proxy = new WebProxy(axa.JU(), axa.Jl());
						ProxyConfigured = true;
						if (axa.JZ() != null && axa.JZ().Length > 0) Request.Proxy.Credentials = new NetworkCredential(axa.JZ(), axa.JO());
						else Request.Proxy.Credentials = CredentialCache.DefaultCredentials;
						break;
					case 0:
						break;
					default:
						// Any firewall mode other than 0, 1, 4 or 5 is rejected with error 118.
						throw new EngineException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
				}
			}
			if (!ProxyConfigured) {
				if (cwc.h()) Request.Proxy = WebProxy.GetDefaultProxy();
				else if (!ByteSlicer.qm(cwc.q())) {
					Request.Proxy = new WebProxy(cwc.q(), cwc.T());
					if (!ByteSlicer.qm(cwc.d())) Request.Proxy.Credentials = new NetworkCredential(cwc.d(), cwc.L());
					else Request.Proxy.Credentials = CredentialCache.DefaultCredentials;
				}
			}
			AsyncCallback asyncCallback = Ks;
			IAsyncResult AsyncResult = null;
			var CallbackState = new CompletionFlag();
			// When true, the request stream is opened and the body written here; otherwise no body
			// is sent and only the JU(0)/JO(0) pair is raised when cud is set.
			if (CompleteSynchronously) {
				Stream RequestStream = null;
				try {
					AsyncResult = Request.BeginGetRequestStream(asyncCallback, CallbackState);
					// Polls until CallbackState.v is set, calling KH with the request on each
					// pass.
					while (!CallbackState.v) {
						KH(Request);
						await xI();
					}
					RequestStream = Request.EndGetRequestStream(AsyncResult);
					// GB is reported once per request: here on success or failure of the stream,
					// or after the response in the other branch.
					await GB(null);
				} catch (WebException StreamException) {
					var StreamError = new EngineException(StreamException, 151, "Cannot get HTTP request stream: " + EngineException.j(StreamException));
					await GB(StreamError);
					throw StreamError;
				}
				var UploadStream = RequestStream;
				try {
					Stream ContentStream = null;
					bool DisposeContent = false;
					var UploadLabel = "";
					// Content from Hi is always closed afterwards; dsj is closed only if axo says
					// so; a file opened from dsk is always closed.
					if (cwi.bm()) {
						var CompressedContent = await Hi();
						ContentStream = (Stream)CompressedContent;
						DisposeContent = true;
						UploadLabel = "DeflateStream";
					} else {
						ContentStream = (Stream)dsj;
						DisposeContent = axo;
						UploadLabel = "UploadStream";
						if (ContentStream == null && dsk != null && dsk.Length > 0) {
							try {
								ContentStream = new FileStream(dsk, FileMode.Open, FileAccess.Read);
								UploadLabel = "AttachedFile";
								DisposeContent = true;
							} catch (IOException CompressedException) {
								throw new EngineException(CompressedException, 151, "Cannot open AttachedFile: " + EngineException.j(CompressedException));
							}
						}
						// Upload total is cvt's length plus the content stream's length; JU(0)
						// fires when that is positive or cud is set, and JO(0) is its matching end
						// event.
						dsp = 0L;
						dsq[0].S = 0L;
						if (cvt != null) dsq[0].S += cvt.Length;
						if (ContentStream != null) dsq[0].S += ContentStream.Length;
						if (dsq[0].S > 0L || cud) JU(0);
						if (cvt != null) {
							try {
								int ChunkLength = cvt.Length;
								int ChunkOffset = 0;
								// cvt is written in blocks of at most 4096: for 10000 bytes, 4096,
								// 4096, then 1808, with progress reported after each block.
								var ChunkSize = Math.Min(ChunkLength, 4096);
								while (ChunkSize > 0) {
									KH(Request);
									RequestStream.Write(cvt, ChunkOffset, ChunkSize);
									if (cvx != null) 
										cvx.K(cvt, ChunkOffset, ChunkSize);
									dsp += (long)ChunkSize;
									W(0, dsp, cvt);
									ChunkLength -= ChunkSize;
									ChunkOffset += ChunkSize;
									ChunkSize = Math.Min(ChunkLength, 4096);
								}
							} catch (IOException UploadException) {
								throw new EngineException(UploadException, 151, "Cannot upload data: " + EngineException.j(UploadException));
							}
						}
					}
					if (ContentStream != null) {
						try {
							int ReadCount = 0;
							var ReadBuffer = new byte[4096];
							while (true) {
								// The content stream is copied in 4096-byte reads until Read
								// returns 0, each block also passed to cvx when it is set.
								ReadCount = ContentStream.Read(ReadBuffer, 0, ReadBuffer.Length);
								if (ReadCount <= 0) break;
								KH(Request);
								RequestStream.Write(ReadBuffer, 0, ReadCount);
								if (cvx != null) 
									cvx.K(ReadBuffer, 0, ReadCount);
								dsp += ReadCount;
								T(0, dsp, ReadBuffer, 0, ReadCount);
							}
						} catch (IOException ReadException) {
							throw new EngineException(ReadException, 151, "Cannot upload " + UploadLabel + ": " + EngineException.j(ReadException));
						} finally {
							if (DisposeContent) ContentStream.Close();
						}
					}
					if (dsq[0].S > 0L || cud) JO(0);
				} finally {
					if (UploadStream != null) ((IDisposable)UploadStream).Dispose();
				}
			} else {
				if (cud) {
					JU(0);
					JO(0);
				}
			}
			var StatusCode = 0;
			var StatusText = "";
			// The same flag is reused for the response wait, so it must be reset first.
			CallbackState.v = false;
			HttpWebResponse Response = null;
			EngineException PendingError = null;
			try {
				AsyncResult = Request.BeginGetResponse(asyncCallback, CallbackState);
				while (!CallbackState.v) {
					KH(Request);
					await xI();
				}
				Response = (HttpWebResponse)Request.EndGetResponse(AsyncResult);
			} catch (WebException WebFailure) {
				// A WebException that carries a response (an error status) is treated as a normal
				// reply; only failures without one become error 151.
				if (WebFailure.Response != null) 
					Response = (HttpWebResponse)WebFailure.Response;
				else
					PendingError = new EngineException(WebFailure, 151, "Cannot retrieve HTTP response: " + EngineException.j(WebFailure));
			} catch (EngineException TransferFailure) {
				// An EngineException, such as one thrown by KH, is kept as it is instead of being
				// wrapped.
				PendingError = TransferFailure;
			} catch (Exception ResponseFailure) {
				PendingError = new EngineException(ResponseFailure, 151, "Cannot retrieve HTTP response: " + EngineException.j(ResponseFailure));
			}
			if (!CompleteSynchronously) { await GB(PendingError); }
			if (PendingError != null) throw PendingError;
			var ResponseHolder = Response;
			try {
				StatusCode = (int)Response.StatusCode;
				StatusText = Response.StatusDescription;
				c(iU(), StatusCode, StatusText);
				// cux keeps the status line built from iU(), the code and the description.
				cux = "HTTP/" + iU() + " " + StatusCode + " " + StatusText;
				ResponseHeaders.Clear();
				cvz.F();
				IEnumerator ResponseHeaderEnumerator = Response.Headers.Keys.GetEnumerator();
				try {
					while (ResponseHeaderEnumerator.MoveNext()) {
						var HeaderKey = (string)ResponseHeaderEnumerator.Current;
						var HeaderValues = Response.Headers.GetValues(HeaderKey);
						for (int HeaderIndex = 0; HeaderIndex < HeaderValues.Length; HeaderIndex++) {
							var HeaderValue = HeaderValues[HeaderIndex];
							// Each header value is stored in cvz as a raw "Key: value\r\n" line
							// encoded with aln.d(), so a multi-valued header gives one line per
							// value, and each pair is also passed to i.
							cvz.d(ByteSlicer.cB(HeaderKey + ": " + HeaderValue + "\r\n", aln.d()));
							i(HeaderKey, HeaderValue);
						}
					}
				} finally {
					var keyDisposable = ResponseHeaderEnumerator as IDisposable;
					if (keyDisposable != null) keyDisposable.Dispose();
				}
				try {
					var ReplyStream = Response.GetResponseStream();
					try {
						((FileAttachable)this).j();
						cwa.i();
						// Reply mode: 2 routes data through S, 1 writes it to cwa; mode 0, set
						// after an S failure, keeps reading but discards the data.
						if (((FileAttachable)this).A()) {
							ctu = 2;
							if (dsl != null && dsl.Length > 0) 
								X(Hb());
						} else 
							ctu = 1;
						var ReplyCount = 0;
						var ReplyBuffer = new byte[4096];
						JU(1);
						while (true) {
							ReplyCount = ReplyStream.Read(ReplyBuffer, 0, ReplyBuffer.Length);
							if (ReplyCount <= 0) break;
							KH(Request);
							// ctv and ctw count every byte read, before any limit trimming.
							ctv += ReplyCount;
							ctw += ReplyCount;
							if (ctu == 1) {
								// With a limit cvv, only the part below it is kept: cvv 10000,
								// 8192 already read, 4096 read now gives 10000 - 8192 = 1808
								// bytes.
								if (cvv > 0L) ReplyCount = Math.Max(0, Math.Min(ReplyCount, (int)Math.Max(0L, cvv - (ctv - ReplyCount))));
								if (ReplyCount > 0) cwa.K(ReplyBuffer, 0, ReplyCount);
								W(1, ctv, ByteSlicer.q(ReplyBuffer, 0, ReplyCount));
							} else if (ctu == 2) {
								try {
									await S(ReplyBuffer, 0, ReplyCount, ILicenseGate.D);
									W(1, ctv, ILicenseGate.D);
								} catch (EngineException ProtocolError) {
									ctu = 0;
									// An error from S is reported through s and v and the rest of
									// the body is drained, not rethrown.
									s(ProtocolError);
									v(ProtocolError);
								}
							}
						}
						JO(1);
					} finally {
						if (ReplyStream != null) ((IDisposable)ReplyStream).Dispose();
					}
					// Gm is called once, with null on success or with the wrapped error 163 on
					// failure.
					await Gm(null);
				} catch (Exception ProtocolException) {
					var ProtocolFailure = new EngineException(ProtocolException, 163, "HTTP protocol error. Cannot read reply: " + EngineException.j(ProtocolException));
					await Gm(ProtocolFailure);
					throw ProtocolFailure;
				} finally {
					// K runs on every path after reading, including failures.
					K();
				}
			} finally {
				if (ResponseHolder != null) ((IDisposable)ResponseHolder).Dispose();
			}
		}
	
		private async Task DispatchAsync(string Method, bool IncludeBody) {
			tn(cuy);
			Vc("HTTP Method: " + Method, "Info");
			Vc("HTTP Version: " + cuy, "Info");
			cva = cuy;
			if (!ax()) V("");
			VV("UsePlatformHTTPClient: " + cvb, "Info");
			// The internal security API is reported as used for version "3.0" or whenever K() is
			// true.
			VV("UseInternalSecurityAPI: " + (cuy.Equals("3.0") || ((ILicenseGate)this).K()), "Info");
			// Version "2.0" goes to X, "3.0" to e, and any other value, including "1.1", to o.
			if (cuy.Equals("2.0")) 
				await X(Method, IncludeBody);
			else if (cuy.Equals("3.0")) 
				await e(Method, IncludeBody);
			else 
				await o(Method, IncludeBody);
		}
	}
}
