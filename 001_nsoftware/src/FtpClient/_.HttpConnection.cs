/*
 * Sends one HTTP request through HttpWebRequest and reads the reply into the session's response
 * buffer, raising status, header and transfer events along the way. It first sets the process-wide
 * security protocol mask, then builds the URL and credentials from fields and copies headers from
 * BuildHeaderTextAsync onto the request, routing restricted names to their typed properties. A
 * proxy comes from the firewall settings first, and from the plain proxy settings only if the
 * firewall set none. When useSynchronousPath is true, the body is written in 4096-byte chunks
 * before the response is fetched. Both begin/end steps are polled with CheckAbort and
 * PollDelayAsync rather than blocking, and response bytes go to the buffer as payload or to
 * ProcessRedirectDataAsync for redirects.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace FtpClient {
	internal partial class HttpConnection : ImapSessionBase {
		/// <summary>
		/// Connection, upload and response failures surface as OAuthException with
		/// RequestErrorCode; failures while reading the reply use ProtocolErrorCode.
		/// </summary>
		internal async Task ExecuteRequestAsync(string httpMethod, bool useSynchronousPath) {
			int timeoutMs;
			int protocols = 0;
			int enabledProtocols = 0;

			{
				// configure security protocols
				timeoutMs = this.GetTimeout() * timeoutUnit;
				protocols = 0;
				enabledProtocols = GetSecurityProtocols();
				// A mask is added only when every one of its bits is enabled: enabledProtocols 240
				// contains both 48 and 192, so protocols becomes 240, while 32 alone matches
				// neither and leaves protocols at 0.
				if ((48 & enabledProtocols) == 48) {
					protocols |= 48;
				}
				if ((192 & enabledProtocols) == 192) {
					protocols |= 192;
				}
				// These two masks are first checked against SecurityProtocolType, so a value the
				// runtime's enum lacks is never cast into the setting.
				if (Enum.IsDefined(typeof(SecurityProtocolType), 768) && ((768 & enabledProtocols) == 768)) {
					protocols |= 768;
				}
				if (Enum.IsDefined(typeof(SecurityProtocolType), 3072) && ((3072 & enabledProtocols) == 3072)) {
					protocols |= 3072;
				}
				if (protocols != 0) {  // don't modify based on return value if nothing configured
					// ServicePointManager.SecurityProtocol is process-wide, so this also affects
					// later requests made anywhere in the process.
					ServicePointManager.SecurityProtocol = (SecurityProtocolType)protocols;
				}
			}

			string url = urlScheme + "://" + urlHost + ":" + urlPort + urlPath;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
			request.Method = httpMethod;
			bool sendAuthorizationHeader = false;

			// For this scheme sendAuthorizationHeader stays false on every branch below, so an
			// Authorization entry from the built headers never overwrites this value.
			if (authScheme == AuthSchemes.Proprietary) {
				request.Headers["Authorization"] = authorization;
			}
			// With no user, NTLM and Negotiate use the current logon credentials, while other
			// non-proprietary schemes rely on the Authorization header from the header text. With
			// a user, a NetworkCredential is used, and Basic also sends the header so the first
			// request already carries it.
			if (user == null || user.Length == 0) {
				if (authScheme == AuthSchemes.Ntlm
				    || authScheme == AuthSchemes.Negotiate) {
					request.Credentials = CredentialCache.DefaultCredentials;
				}
				else if (authScheme != AuthSchemes.Proprietary) {
					sendAuthorizationHeader = true;
				}
			} else {
				request.Credentials = new NetworkCredential(user, password, domain);
				if (authScheme == AuthSchemes.Basic) {
					sendAuthorizationHeader = true;
				}
			}

			// Any non-zero followRedirects lets HttpWebRequest follow redirects itself; zero hands
			// 3xx replies to the redirect branch further down.
			request.AllowAutoRedirect = (followRedirects == 0) ? false : true;
			request.SendChunked = sendChunked;
			request.KeepAlive = keepAlive;
			request.PreAuthenticate = preAuthenticate;
			if (acceptCompression) {
				request.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
			}
			request.Timeout = (timeoutMs == 0) ? -1 : timeoutMs;
			request.ReadWriteTimeout = (timeoutMs == 0) ? -1 : timeoutMs;

			// user-supplied custom http request

			CustomizeRequest(request);

			// Check for supplied content-type

			if (contentType != null && contentType.Length > 0) {
				request.ContentType = contentType;
			}
			// Without write buffering, the body streams straight to the socket, so unless
			// SendChunked is on, Content-Length must already be set, for example by the header
			// loop below.
			request.AllowWriteStreamBuffering = false;

			// Build Headers

			this.requestHeaderData = await BuildHeaderBytesAsync(httpMethod);
			{
				bool proxySet;
				IEnumerator headerEnumerator;
				FtpLogging.ObjectList requestHeaders = new FtpLogging.ObjectList();
				string headerText;

				// The header text is parsed back into name/value entries so each one can be routed
				// to the HttpWebRequest member that accepts it.
				headerText = await BuildHeaderTextAsync(httpMethod, false);
				HeaderParser.ParseHeaders(requestHeaders, headerText);

				headerEnumerator = requestHeaders.GetEnumerator();
				while (headerEnumerator.MoveNext()) {
					HeaderEntry entry = (HeaderEntry)headerEnumerator.Current;
					// Names match by exact, case-sensitive string, so any spelling not listed here
					// goes to the generic Headers indexer.
					switch (entry.GetName()) {
						case "Authorization":
							// continue here skips to the next header in the while loop, dropping
							// Authorization for schemes that must not send it.
							if (!sendAuthorizationHeader) continue;
							request.Headers[entry.GetName()] = entry.GetValue();
							break;
						case "Accept":
							request.Accept = entry.GetValue();
							break;
						case "Content-Type":
							request.ContentType = entry.GetValue();
							break;
						case "Content-Length":
							// long.Parse and DateTime.Parse throw on malformed values, and that
							// exception leaves this method before anything is sent.
							request.ContentLength = long.Parse(entry.GetValue());
							break;
						case "If-Modified-Since":
							request.IfModifiedSince = DateTime.Parse(entry.GetValue());
							break;
						case "Referer":
							request.Referer = entry.GetValue();
							break;
						case "User-Agent":
							request.UserAgent = entry.GetValue();
							break;
						case "Date":
							request.Date = DateTime.Parse(entry.GetValue());
							break;

						// Read-only (throws error on set). Will Remove manually set headers
						case "Connection":
							break;
						case "Host":
							break;
						case "Proxy-Authorization":
							break;
						case "Transfer-Encoding":
							break;
						// Use generic
						default:
							request.Headers[entry.GetName()] = entry.GetValue();
							break;
					}
				}
				proxySet = false;
				if (firewall.IsAutoDetect()) {
					request.Proxy = WebProxy.GetDefaultProxy();
					proxySet = true;
				} else {
					switch (firewall.GetFirewallType()) {
						case FirewallTypes.None:
							break;
						case FirewallTypes.Tunnel:
						case FirewallTypes.Ntlm:
						case FirewallTypes.Negotiate:
							request.Proxy = new WebProxy(firewall.GetHost(), firewall.GetPort());
							proxySet = true;
							if (firewall.GetUser() != null && firewall.GetUser().Length > 0) {
								request.Proxy.Credentials = new NetworkCredential(firewall.GetUser(), firewall.GetPassword());
							} else {
								request.Proxy.Credentials = CredentialCache.DefaultCredentials;
							}
							break;
						default:
							// Any other firewall type stops the request here, before a connection
							// is attempted.
							throw new OAuthException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
					}
				}
				// A blank proxy server leaves request.Proxy at its default.
				if (!proxySet) {
					if (proxy.IsAutoDetect()) {
						request.Proxy = WebProxy.GetDefaultProxy();
					} else if (!StringUtil.IsBlank(proxy.GetServer())) { // not nothing
						request.Proxy = new WebProxy(proxy.GetServer(), proxy.GetPort());
						if (!StringUtil.IsBlank(proxy.GetUser())) {
							request.Proxy.Credentials = new NetworkCredential(proxy.GetUser(), proxy.GetPassword());
						} else {
							request.Proxy.Credentials = CredentialCache.DefaultCredentials;
						}
					}
				}
				// With Expect100Continue off, the body follows the headers at once instead of
				// waiting for an interim 100 reply.
				request.ServicePoint.Expect100Continue = false;

				IAsyncResult asyncResult = null;
				// The same state object serves both begin/end pairs; Completed is reset before the
				// response call so the second poll loop does not exit at once.
				RequestAsyncState asyncState = new RequestAsyncState();

				if (useSynchronousPath) {
					Stream requestStream = null;
					try {
						asyncResult = request.BeginGetRequestStream(this.OnAsyncCompleted, asyncState);  // Begin async process
						while (true) {
							if (asyncState.Completed) break;
							this.CheckAbort(request);
							await this.PollDelayAsync();
						}
						requestStream = request.EndGetRequestStream(asyncResult);
						await this.NotifyConnectedAsync(null);
					} catch (WebException caughtException) {
						OAuthException wrappedError = new OAuthException(caughtException, RequestErrorCode, "Cannot get HTTP request stream: " + OAuthException.Describe(caughtException));
						await this.NotifyConnectedAsync(wrappedError);
						throw wrappedError;
					}

					// uploadTarget lets the finally below dispose the request stream even when
					// writing the body throws.
					Stream uploadTarget = requestStream;
					try {
						Stream bodyStream = null;
						bool closeBodyStream = false;
						string streamLabel = "";
						// Write user-supplied string after headers
						if (this.requestCompression.IsDeflate()) {
							bodyStream = FtpLogging.ByteStream.AsStream(await this.CompressBodyAsync()); // handles null conversion
							closeBodyStream = true;
							streamLabel = "DeflateStream";
						} else {
							bodyStream = FtpLogging.ByteStream.AsStream(uploadStream); // handles null conversion
							// A caller-supplied stream is closed afterwards only when
							// closeUploadStream asks for it, while streams opened here are always
							// closed.
							closeBodyStream = closeUploadStream;
							streamLabel = "UploadStream";
							// The attached file is read only when there is no upload stream.
							if (bodyStream == null && attachedFile != null && attachedFile.Length > 0) {  // not nothing
								try {
									bodyStream = new FileStream(attachedFile, FileMode.Open, FileAccess.Read);
									streamLabel = "AttachedFile";

									closeBodyStream = true;
								} catch (IOException ioError) {
									throw new OAuthException(ioError, RequestErrorCode, "Cannot open AttachedFile: " + OAuthException.Describe(ioError));
								}
							}

							// The total combines both sources; 100 bytes of postData plus a
							// 5000-byte file give 5100.
							bytesSent = 0;
							transfers[0].TotalBytes = 0;
							if (postData != null) {  // not nothing
								transfers[0].TotalBytes += postData.Length;
							}
							if (bodyStream != null) {  // not nothing
								transfers[0].TotalBytes += bodyStream.Length;
							}
							if ((transfers[0].TotalBytes > 0) || fireEmptyTransfers) {
								FireStartTransfer(0);
							}
							if (postData != null) {  // not nothing
								try {
									int chunkOffset, chunkLength;
									int remainingBytes = postData.Length;
									chunkOffset = 0;
									// 10000 bytes of postData go out as chunks of 4096, 4096 and
									// 1808, then chunkLength becomes 0; an empty array writes
									// nothing.
									chunkLength = Math.Min(remainingBytes, 4096);
									while (chunkLength > 0) {
										// Check for abort
										this.CheckAbort(request);
										requestStream.Write(postData, chunkOffset, chunkLength);
										// Send outgoing data to tracefile, if set
										if (traceStream != null) {
											traceStream.Write(postData, chunkOffset, chunkLength);
										}
										bytesSent += chunkLength;
										this.lastChunkSize = chunkLength;
										await this.FireTransferAsync(0, bytesSent, StringUtil.BytesToString(postData, chunkOffset, chunkLength));
										remainingBytes -= chunkLength;
										chunkOffset += chunkLength;
										chunkLength = Math.Min(remainingBytes, 4096);
									}
								} catch (IOException ioError) {
									throw new OAuthException(ioError, RequestErrorCode, "Cannot upload data: " + OAuthException.Describe(ioError));
								}
							}
						}
						// The stream is written after postData, so when both exist, postData comes
						// first in the request body.
						if (bodyStream != null) { // not nothing
							try {
								int nRead = 0;
								byte[] buffer = new byte[4096]; // 4K read buffer
								while ((nRead = bodyStream.Read(buffer, 0, buffer.Length)) > 0) {
									// Check for abort
									this.CheckAbort(request);
									requestStream.Write(buffer, 0, nRead);
									// Send outgoing data to tracefile, if set
									if (traceStream != null) {
										traceStream.Write(buffer, 0, nRead);
									}
									bytesSent += nRead;
									this.lastChunkSize = nRead;
									await this.FireTransferBytesAsync(0, bytesSent, buffer, 0, nRead);
								}
								buffer = null;
							} catch (IOException ioError) {
								throw new OAuthException(ioError, RequestErrorCode, ("Cannot upload " + streamLabel + ": " + OAuthException.Describe(ioError)));
							} finally {
								if (closeBodyStream) bodyStream.Close();
							}
						}
						if ((transfers[0].TotalBytes > 0) || fireEmptyTransfers) {
							FireEndTransfer(0);
						}
						bodyStream = null;
						streamLabel = null;
					} finally {
						if (uploadTarget != null) uploadTarget.Dispose();
					}
					uploadTarget = null;
					requestStream = null;
				} else {
					// No body is written on this path; with fireEmptyTransfers, start and end fire
					// back to back.
					if (fireEmptyTransfers) {
						FireStartTransfer(0);
						FireEndTransfer(0);
					}
				}

				int statusCode = 0;
				string statusText;
				statusText = "";

				HttpWebResponse responseToDispose = null;
				HttpWebResponse response = null;
				OAuthException failure = null;

				asyncState.Completed = false;
				try {
					asyncResult = request.BeginGetResponse(this.OnAsyncCompleted, asyncState); // Begin async process
					while (true) {
						if (asyncState.Completed) break;
						this.CheckAbort(request);
						await this.PollDelayAsync();
					}
					// A WebException that carries a response, such as a 404, is treated as a
					// normal reply so its status, headers and body are still read; only one
					// without a response becomes a failure.
					response = (HttpWebResponse)request.EndGetResponse(asyncResult);
				} catch (WebException e) {
					/* 3xx HttpWebResponse return because AllowAutoRedirect = false */
					if (e.Response != null) {
						response = (HttpWebResponse) e.Response;
					} else {
						failure = new OAuthException(e, RequestErrorCode, "Cannot retrieve HTTP response: " + OAuthException.Describe(e));
					}
				} catch (OAuthException e) {
					failure = e;
				} catch (Exception e) {
					failure = new OAuthException(e, RequestErrorCode, "Cannot retrieve HTTP response: " + OAuthException.Describe(e));
				}

				// On the body-less path the connection is reported only now, with the failure or
				// null.
				if (!useSynchronousPath) {
					await this.NotifyConnectedAsync(failure);
				}
				if (failure != null) throw failure;

				responseToDispose = response;
				try {
					// Analyze response
					statusCode = (int) response.StatusCode;
					statusText = response.StatusDescription;
					this.FireStatus(this.GetHttpVersion(), statusCode, statusText);

					// The version comes from GetHttpVersion, not from the response.
					this.statusLine = "HTTP/" + this.GetHttpVersion() + " " + statusCode + " " + statusText;

					requestHeaders.Clear();
					responseHeaders.Clear();

					// responseHeaders is rebuilt as CRLF-terminated "Name: value" lines in the
					// charset's code page; a header with several values yields one line and one
					// FireHeader call per value.
					IEnumerator headerNames = response.Headers.Keys.GetEnumerator();
					while (headerNames.MoveNext()) {
						string headerName = (string)headerNames.Current;
						foreach (string headerValue in response.Headers.GetValues(headerName)) {
							responseHeaders.Append(StringUtil.ToBytes(headerName + ": " + headerValue + "\r\n", charset.GetCodePage()));
							this.FireHeader(headerName, headerValue);
						}
					}

					// Receive data

					try {
						try {
							int nRead;
							nRead = 0;

							Stream responseStream = response.GetResponseStream();
							try {
								// Check for abort
								this.ThrowIfAborted();

								// Clear buffer
								this.responseBuffer.Clear();

								// For a redirect, the URL is switched to the Location target
								// before the body is read, and the body goes to
								// ProcessRedirectDataAsync instead of the buffer.
								if (this.IsRedirect()) {
									this.transferMode = 2; /* redirect content */

									if (location != null && location.Length > 0) {  // not nothing
										this.SetUrl(this.GetLocationUrl());
									}
								} else {
									this.transferMode = 1; /* payload */
								}

								nRead = 0;
								byte[] buffer = new byte[4096]; // 4K read buffer
								this.FireStartTransfer(1);
								while ((nRead = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
									// Check for abort
									this.CheckAbort(request);
									this.bytesReceived = this.bytesReceived + nRead;
									this.totalBytesReceived = this.totalBytesReceived + nRead;

									if (this.transferMode == 1 /* payload */) {
										// If contentLength greater than 0, only read up to content length bytes

										if (contentLength > 0) {
											// bytesReceived already includes this chunk, so the
											// room left is measured from the count before it.
											nRead = Math.Max(0, Math.Min(nRead, (int) Math.Max(0L, contentLength - (this.bytesReceived - nRead))));
										}

										// With contentLength 5000, 4096 bytes before this chunk
										// and a read of 4096, the room is 5000 - 4096 = 904, so
										// 904 are stored; later chunks clamp to 0, store nothing
										// and still fire a transfer event with empty text.
										if (nRead > 0) {
											// Store in Memory...
											this.responseBuffer.Write(buffer, 0, nRead);
										}

										this.lastChunkSize = nRead;
										await this.FireTransferAsync(1, bytesReceived, StringUtil.BytesToString(buffer, 0, nRead));
									} else
									if (this.transferMode == 2 /* redirect content */) {
										/* Full response for 3xx redirect */
										try {
											await this.ProcessRedirectDataAsync(buffer, 0, nRead, Defaults.EmptyText);
											this.lastChunkSize = 0;
											await this.FireTransferAsync(1, bytesReceived, Defaults.EmptyText);
										} catch (OAuthException redirectError) {
											// After a redirect processing error, mode 0 makes the
											// loop read and discard the remaining bytes instead of
											// aborting, and the error is reported through events
											// and RecordError.
											this.transferMode = 0; /* none */

											this.FireError(redirectError);
											this.RecordError(redirectError);
										}
									}
								}
								this.FireEndTransfer(1);

								buffer = null;
							} finally {
								if (responseStream != null) responseStream.Dispose();
							}
							responseStream = null;

							// Close

							await this.NotifyDisconnectedAsync(null);

						} catch (Exception caughtException) {
							// Every exception raised while reading, including an OAuthException
							// from the abort checks, is rewrapped here with ProtocolErrorCode.
							OAuthException wrappedError = new OAuthException(caughtException, ProtocolErrorCode, "HTTP protocol error. Cannot read reply: " + OAuthException.Describe(caughtException));
							await this.NotifyDisconnectedAsync(wrappedError);
							throw wrappedError;
						}
					} finally {
						// FinishRequest runs whether reading succeeded or failed, and before the
						// outer finally disposes the response.
						this.FinishRequest();
					}
				} finally {
					if (responseToDispose != null) responseToDispose.Dispose();
				}
				responseToDispose = null;
			}
		}
	}
}
