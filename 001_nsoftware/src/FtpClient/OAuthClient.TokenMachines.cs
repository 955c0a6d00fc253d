/*
 * Runs the OAuth client's asynchronous steps as state machines: posting to the token endpoint and
 * reading the JSON reply into name and value lists, turning an image path into HTML, raising
 * connect and disconnect events, answering the browser redirect received by the embedded web
 * server, and reading a stored credential from the cache. Each struct keeps its progress in State,
 * where -1 means running, a non-negative value names the await to resume after, and -2 means
 * finished. MoveNext parks the pending awaiter in a field and returns, and it runs again when that
 * await completes. The structs holding a Client read and write that client's response lists, query
 * parameters, cached pages and web server, so each step sees what earlier ones left there.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FtpClient {
	internal partial class OAuthClient : HttpConnection {
		/// <summary>
		/// Posts to EndpointUrl with the access token as a query parameter, then reads the reply as
		/// JSON. State 0 resumes after the one-second wait and state 1 resumes after the parse.
		/// Each top-level JSON member is added to ResponseNames (lowercased) and ResponseValues at
		/// matching indexes. An OAuthException from the wait is held back, so that the error fields
		/// in the reply can still be read before it is raised again.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct FetchTokenStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {

			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

			public OAuthClient Client;

			private OAuthException PendingError;

			private string ErrorDescription;

			private System.Runtime.CompilerServices.TaskAwaiter Awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				// Only the first entry, which is neither 0 nor 1, clears the lists and the held
				// error; a resume must not throw away what was gathered before the await.
				int num = State;
				OAuthClient client = Client;
				try {
					TaskAwaiter taskAwaiter;
					if (num != 1) {
						if (num != 0) {
							client.ResponseValues.Clear();
							client.ResponseNames.Clear();
							PendingError = null;
						}
						try {
							if (num != 0) {
								client.SetHttpMethod(Defaults.PostMethod);
								// The URL is built fresh on each call, so a changed endpoint or
								// token takes effect on the next fetch.
								client.SetUrl(client.EndpointUrl + "?access_token=" + client.GetAccessToken());
								taskAwaiter = client.WaitSecondsAsync(1).GetAwaiter();
								if (!taskAwaiter.IsCompleted) {
									num = (State = 0);
									Awaiter = taskAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
									return;
								}
							} else {
								taskAwaiter = Awaiter;
								Awaiter = default(TaskAwaiter);
								num = (State = -1);
							}
							taskAwaiter.GetResult();
						}
						catch (OAuthException ex) {
							// The exception is kept rather than thrown, so that the response body
							// can still be read for an error description.
							PendingError = ex;
						}
						string text = client.Serializer.Decode(client.GetResponseText());
						// With an error pending and nothing to parse, the original exception goes
						// out unchanged.
						if (PendingError != null && IsEmpty(text)) {
							throw PendingError;
						}
						ErrorDescription = "";
						text = text.Trim();
						// A reply that isn't a JSON object fails here even when an error is
						// pending, so the caller then sees UnexpectedResponseError and not the
						// held code.
						if (!text.StartsWith("{", StringComparison.Ordinal)) {
							throw new OAuthException(UnexpectedResponseError, "Unexpected response: " + text);
						}
						client.JsonParser.Reset();
						client.JsonParser.SetBuildDom(true);
						client.JsonParser.SetValidate(true);
						taskAwaiter = client.JsonParser.ParseAsync(text).GetAwaiter();
						if (!taskAwaiter.IsCompleted) {
							num = (State = 1);
							Awaiter = taskAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					} else {
						taskAwaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					taskAwaiter.GetResult();
					client.JsonParser.SelectPath("/");
					for (JsonNode node = client.JsonParser.Root.FirstChild(); node != null; node = node.NextSibling()) {
						string name = node.GetName().ToLower(System.Globalization.CultureInfo.InvariantCulture);
						string item = node.GetValue();
						// For example, {"error":"invalid_grant"} puts invalid_grant in
						// ErrorDescription, which is then used as the message of the rethrown
						// error.
						if (name.Equals("error")) {
							ErrorDescription = item;
						}
						client.ResponseNames.Add(name);
						client.ResponseValues.Add(item);
					}
					if (PendingError != null) {
						// The held error's code is kept, but its message is replaced by the
						// server's "error" value, or by an empty string if the reply had none.
						throw new OAuthException(PendingError.GetCode(), ErrorDescription);
					}
				}
				catch (Exception exception) {
					// The per-call fields are cleared on both exits, so a finished machine holds
					// no reference to the last error.
					State = -2;
					PendingError = null;
					ErrorDescription = null;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				PendingError = null;
				ErrorDescription = null;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Turns ImagePath into HTML. An http or https address becomes an img tag pointing at it. A
		/// missing file gives null. An existing file is read in 64 KiB chunks: a name ending in
		/// .svg gives the file's own text, and any other name gives an img tag with a base64
		/// image/png data URI. State 0 resumes after a pending read.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct EmbedImageStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string> Builder;

			public string ImagePath;

			private FtpLogging.ByteBufferStream Source;

			private ByteCollector Buffer;

			private byte[] ReadBuffer;

			private FtpLogging.BodyStream Reader;

			private System.Runtime.CompilerServices.TaskAwaiter<int> ReadAwaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = State;
				string result = null;
				try {
					bool readFile = true;
					if (num != 0) {
						if (ImagePath.StartsWith("http://", StringComparison.Ordinal) || ImagePath.StartsWith("https://", StringComparison.Ordinal)) {
							result = "<img src=\"" + ImagePath + "\" />";
							readFile = false;
						} else {
							Source = new FtpLogging.ByteBufferStream(ImagePath);
							if (!Source.Exists()) {
								result = null;
								readFile = false;
							} else {
								Buffer = new ByteCollector();
								ReadBuffer = new byte[65536];
								Reader = null;
							}
						}
					}
					if (readFile) {
						TaskAwaiter<int> taskAwaiter;
						try {
							try {
								if (num != 0) {
									Reader = new FtpLogging.BodyStream(Source);
									taskAwaiter = Reader.ReadAsync(ReadBuffer).GetAwaiter();
								} else {
									taskAwaiter = ReadAwaiter;
									ReadAwaiter = default(TaskAwaiter<int>);
									num = (State = -1);
								}
								// The loop ends when a read returns zero or less. Each chunk is
								// appended before the next read, because ReadBuffer is reused for
								// every read.
								while (true) {
									if (!taskAwaiter.IsCompleted) {
										num = (State = 0);
										ReadAwaiter = taskAwaiter;
										Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
										return;
									}
									int count = taskAwaiter.GetResult();
									if (count <= 0) {
										break;
									}
									Buffer.Append(ReadBuffer, 0, count);
									taskAwaiter = Reader.ReadAsync(ReadBuffer).GetAwaiter();
								}
								Reader.Close();
							}
							catch (Exception) {
								// Any read failure, including one from Close, is reported as code
								// 305 with the file's path. The original exception is not kept.
								throw new OAuthException(305, "Could not read file (" + Source.GetPath() + ").");
							}
						}
						finally {
							// The finally block also runs when MoveNext returns to wait on a read;
							// at that point num is 0, so the num < 0 check keeps the reader open
							// across the await.
							if (num < 0 && Reader != null) {
								try {
									Reader.Close();
								}
								catch (Exception) {
								}
							}
						}
						// The extension test is case-sensitive, so "logo.SVG" is base64-encoded
						// like any other image.
						if (ImagePath.EndsWith(".svg", StringComparison.Ordinal)) {
							result = StringUtil.FromBytes(Buffer.ToArray());
						} else {
							string text = StringUtil.ToBase64(Buffer.ToArray());
							result = "<img src=\"data:image/png;base64," + text + "\" />";
						}
					}
				}
				catch (Exception exception) {
					State = -2;
					Source = null;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Source = null;
				Builder.SetResult(result);
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Raises the Connected event at once when Events is set. There is no await, so State goes
		/// straight from the start to -2.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct RaiseConnectedStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {

			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

			public OAuthClient Client;

			public int ConnectionId;

			public string ConnectionInfo;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				OAuthClient client = Client;
				try {
					if (client.Events != null) {
						client.Events.FireConnected(ConnectionId, ConnectionInfo);
					}
				}
				catch (Exception exception) {
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits ReleaseConnectionAsync for the connection and only then raises Disconnected. If
		/// the release throws, the event is not raised and the task faults.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct RaiseDisconnectedStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

			public OAuthClient Client;

			public int ConnectionId;

			public string ConnectionInfo;

			private TaskAwaiter Awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = State;
				OAuthClient client = Client;
				try {
					TaskAwaiter taskAwaiter;
					if (num != 0) {
						taskAwaiter = client.ReleaseConnectionAsync(ConnectionId, ConnectionInfo).GetAwaiter();
						if (!taskAwaiter.IsCompleted) {
							num = (State = 0);
							Awaiter = taskAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					} else {
						taskAwaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					taskAwaiter.GetResult();
					if (client.Events != null) {
						client.Events.FireDisconnected(ConnectionId, ConnectionInfo);
					}
				}
				catch (Exception exception) {
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Handles one request that the embedded web server received on the redirect URL, and fills
		/// the client's query parameters, tokens or consent fields from it. It then sends a
		/// success, failure or 404 page, closes that connection and, unless a sub-path was asked
		/// for, stops the server. Resume points: 0 is after the fragment page is sent, 1 and 2
		/// after the success and failure pages load, 3 after the response is sent, 4 after the
		/// connection closes, and 5 after the server stops.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct HandleRedirectStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {

			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

			public OAuthClient Client;

			public string ResponseId;

			public string RedirectUrl;

			public string Query;

			private string Path;

			private string QueryString;

			private bool Succeeded;

			private bool IsSubPath;

			private TaskAwaiter Awaiter;

			private TaskAwaiter<string> StringAwaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = State;
				OAuthClient client = Client;
				try {
					TaskAwaiter taskAwaiter;
					TaskAwaiter<string> stringAwaiter;
					// respond is true only when resuming at states 1 to 5. Resuming at 0, after
					// the fragment page, ends the call without a further response.
					bool respond = num > 0;
					if (num == 0) {
						taskAwaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
						taskAwaiter.GetResult();
					} else if (num < 0) {
						// When an owner is set and the current owner is a different one, the
						// request is queued with its three values and the owner is notified.
						// Nothing else runs in this call.
						if (client.Owner != null && !ReferenceEquals(ArrayUtil.CurrentOwner(), client.Owner)) {
							client.PendingRedirects.Enqueue(ResponseId, RedirectUrl, Query);
							client.NotifyOwner();
						} else {
							Path = RedirectUrl;
							QueryString = "";
							// An explicit Query wins. Otherwise RedirectUrl is split at its first
							// '?'. For example, "/cb?code=abc&state=x" gives Path "/cb" and
							// QueryString "code=abc&state=x". A '?' at index 0 is not split.
							if (Query.Length > 0) {
								QueryString = Query;
							} else {
								int separator = RedirectUrl.IndexOf("?", StringComparison.Ordinal);
								if (separator > 0) {
									Path = StringUtil.Substring(RedirectUrl, 0, separator);
									QueryString = StringUtil.SubstringFrom(RedirectUrl, separator + 1);
								}
							}
							Succeeded = false;
							var pairs = new ParameterList();
							client.SplitInto(QueryString, "&", pairs);
							client.QueryParameters.Clear();
							var pair = new ParameterList();
							for (int i = 0; i < pairs.Count(); i++) {
								pair.Clear();
								client.SplitInto(pairs.Get(i), "=", pair);
								// Only pairs that split into exactly two parts are kept. Only the
								// value is URL-decoded, and the name is used as sent.
								if (pair.Count() == 2) {
									pair.Set(1, StringUtil.UrlDecode(pair.Get(1)));
									client.QueryParameters.Add(new QueryParameter(pair.Get(0), pair.Get(1), false));
								}
							}
							// This branch reads an admin-consent reply. Success depends only on
							// admin_consent being "true" in any case. tenant, error and
							// error_description are copied to the client.
							if (client.PkceMethod == 4) {
								for (int j = 0; j < client.QueryParameters.Count; j++) {
									string name = ((QueryParameter)client.QueryParameters[j]).GetName().ToLower(System.Globalization.CultureInfo.InvariantCulture);
									string value = ((QueryParameter)client.QueryParameters[j]).GetValue();
									if (name.Equals("tenant")) {
										client.Tenant = value;
									} else if (name.Equals("admin_consent")) {
										Succeeded = StringUtil.EqualsIgnoreCase(value, "true");
										client.AdminConsent = Succeeded;
									} else if (name.Equals("error")) {
										client.ConsentError = value;
									} else if (name.Equals("error_description")) {
										client.ConsentErrorDescription = value;
									}
								}
								respond = true;
							} else if (client.HasGrantType(1)) {
								// With no query and a path other than the resolver path, the
								// values must be in the URL fragment, which the browser doesn't
								// send. The returned page's script takes the text after '#' and
								// requests the resolver path on the same host and port with that
								// text as the query. That second request takes the else branch.
								if (Query.Length == 0 && !Path.Equals(FragmentResolverPath)) {
									string page = "<!DOCTYPE html>\n<html lang=\"en\">\n    <HEAD>\n      <script>\n          window.onload = function(e) {\n              var url = window.location.href\n              var pos = url.indexOf('#')\n              var para = url.substring(pos + 1)\n              var getUrl = '" + ((!client.WebServer.IsSecure()) ? "http://" : "https://") + client.HostName + ":" + client.WebServer.GetPort() + "/nsoftwareURLFragmentResolver?' + para\n              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n              http.open('GET', getUrl, true);\n              http.send(null);\n          }\n      </script>\n    </HEAD>\n    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
									string message = "HTTP/1.1 200 OK\r\nContent-Length: " + page.Length + "\r\nContent-Type: text/html\r\n";
									message = message + "\r\n" + page;
									taskAwaiter = client.WebServer.SendAsync(ResponseId, StringUtil.GetBytes(message)).GetAwaiter();
									if (!taskAwaiter.IsCompleted) {
										num = (State = 0);
										Awaiter = taskAwaiter;
										Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
										return;
									}
									taskAwaiter.GetResult();
								} else {
									// The path is forced to "/", so that the resolver request gets
									// a normal page and the server stops afterwards.
									Path = "/";
									for (int k = 0; k < client.QueryParameters.Count; k++) {
										string name = ((QueryParameter)client.QueryParameters[k]).GetName().ToLower(System.Globalization.CultureInfo.InvariantCulture);
										string value = ((QueryParameter)client.QueryParameters[k]).GetValue();
										if (name.Equals("access_token")) {
											client.SetAccessToken(value);
											Succeeded = true;
										} else if (name.Equals("refresh_token")) {
											client.SetRefreshToken(value);
										} else if (name.Equals("token_type")) {
											client.SetTokenType(value);
										} else if (name.Equals("expires_in")) {
											client.SetExpiry(value);
										} else if (name.Equals("code")) {
											client.SetAuthorizationCode(value);
										}
									}
									respond = true;
								}
							} else {
								// Only the first parameter named "code" is taken. Matching goes
								// through NamesEqual and not through the lowercase comparison used
								// above.
								for (int l = 0; l < client.QueryParameters.Count; l++) {
									if (OAuthClient.NamesEqual(((QueryParameter)client.QueryParameters[l]).GetName(), "code")) {
										client.AuthorizationCode = ((QueryParameter)client.QueryParameters[l]).GetValue();
										Succeeded = true;
										break;
									}
								}
								respond = true;
							}
						}
					}
					if (respond) {
						// IsSubPath is set only on the first pass, because Path is not recomputed
						// on a resume. For example, RedirectUrl "/?code=abc" gives Path "/" and a
						// real page, while "/favicon.ico" gives a 404 and leaves the server
						// running.
						if (num < 0) {
							IsSubPath = false;
							if (Path != null && !Path.Equals("/")) {
								IsSubPath = true;
							}
						}
						// Each page is loaded once and cached on the client, so a later redirect
						// reuses the stored text. Each resumed branch sets num back to -1, so the
						// steps after it run as they would on a fresh pass.
						if (num == 1 || (num < 0 && client.SuccessPage.Length == 0)) {
							if (num == 1) {
								stringAwaiter = StringAwaiter;
								StringAwaiter = default(TaskAwaiter<string>);
								num = (State = -1);
							} else {
								stringAwaiter = client.LoadPageAsync(client.SuccessPageSource, client.SuccessPageDefault).GetAwaiter();
								if (!stringAwaiter.IsCompleted) {
									num = (State = 1);
									StringAwaiter = stringAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref stringAwaiter, ref this);
									return;
								}
							}
							client.SuccessPage = stringAwaiter.GetResult();
						}
						if (num == 2 || (num < 0 && client.FailurePage.Length == 0)) {
							if (num == 2) {
								stringAwaiter = StringAwaiter;
								StringAwaiter = default(TaskAwaiter<string>);
								num = (State = -1);
							} else {
								stringAwaiter = client.LoadPageAsync(client.FailurePageSource, client.FailurePageDefault).GetAwaiter();
								if (!stringAwaiter.IsCompleted) {
									num = (State = 2);
									StringAwaiter = stringAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref stringAwaiter, ref this);
									return;
								}
							}
							client.FailurePage = stringAwaiter.GetResult();
						}
						if (num < 0 || num == 3) {
							if (num == 3) {
								taskAwaiter = Awaiter;
								Awaiter = default(TaskAwaiter);
								num = (State = -1);
							} else {
								// After a failure, the error and error_description parameters are
								// kept so the caller can report why.
								if (!Succeeded) {
									for (int m = 0; m < client.QueryParameters.Count; m++) {
										if (OAuthClient.NamesEqual(((QueryParameter)client.QueryParameters[m]).GetName(), "error")) {
											client.AuthError = ((QueryParameter)client.QueryParameters[m]).GetValue();
										} else if (OAuthClient.NamesEqual(((QueryParameter)client.QueryParameters[m]).GetName(), "error_description")) {
											client.AuthErrorDescription = ((QueryParameter)client.QueryParameters[m]).GetValue();
										}
									}
								}
								string[] headers = new string[1] { "Content-Type: text/html\r\n" };
								string[] bodies = new string[1] { Succeeded ? client.SuccessPage : client.FailurePage };
								if (IsSubPath) {
									headers[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
									bodies[0] = "Not Found";
								}
								client.Log("Redirecting to the embedded web server.");
								// The header and body are read back from the arrays after this
								// call, so whatever the arrays hold once it returns is what gets
								// sent.
								client.FireReturnUrl(Path, QueryString, headers, bodies);
								string response = headers[0];
								// A header without a status line gets "HTTP/1.1 200 OK". It is
								// then made to end in CRLF, and Content-Length is added from the
								// body's character count unless a header already names it.
								if (!response.StartsWith("HTTP/", StringComparison.Ordinal)) {
									response = "HTTP/1.1 200 OK\r\n" + response;
								}
								if (!response.EndsWith("\r\n", StringComparison.Ordinal)) {
									response += "\r\n";
								}
								if (response.IndexOf("Content-Length", StringComparison.Ordinal) < 0) {
									response = response + "Content-Length: " + bodies[0].Length + "\r\n";
								}
								response = response + "\r\n" + bodies[0];
								taskAwaiter = client.WebServer.SendAsync(ResponseId, StringUtil.GetUtf8Bytes(response)).GetAwaiter();
								if (!taskAwaiter.IsCompleted) {
									num = (State = 3);
									Awaiter = taskAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
									return;
								}
							}
							taskAwaiter.GetResult();
						}
						if (num < 0 || num == 4) {
							if (num == 4) {
								taskAwaiter = Awaiter;
								Awaiter = default(TaskAwaiter);
								num = (State = -1);
							} else {
								taskAwaiter = client.WebServer.CloseConnectionAsync(ResponseId).GetAwaiter();
								if (!taskAwaiter.IsCompleted) {
									num = (State = 4);
									Awaiter = taskAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
									return;
								}
							}
							taskAwaiter.GetResult();
						}
						// A sub-path request leaves the server listening, so the real redirect can
						// still arrive.
						if (!IsSubPath) {
							if (num == 5) {
								taskAwaiter = Awaiter;
								Awaiter = default(TaskAwaiter);
								num = (State = -1);
							} else {
								client.WebServer.SetListening(false);
								taskAwaiter = client.WebServer.StopAsync().GetAwaiter();
								if (!taskAwaiter.IsCompleted) {
									num = (State = 5);
									Awaiter = taskAwaiter;
									Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
									return;
								}
							}
							taskAwaiter.GetResult();
						}
						Path = null;
						QueryString = null;
					}
				}
				catch (Exception exception) {
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Looks up the client's cache key and copies that entry's name, secret, issue time and
		/// expiry into the first element of each caller-supplied array. The cache is loaded only
		/// when CacheKeys is empty. If the key isn't found, the arrays are left untouched.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct LoadStoredCredentialStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {

			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

			public OAuthClient Client;

			public string[] Names;

			public string[] Secrets;

			public long[] IssuedAt;

			public long[] ExpiresAt;

			private TaskAwaiter Awaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = State;
				OAuthClient client = Client;
				try {
					TaskAwaiter taskAwaiter;
					if (num != 0) {
						if (client.CacheKeys.Count == 0) {
							taskAwaiter = client.LoadCacheAsync().GetAwaiter();
							if (!taskAwaiter.IsCompleted) {
								num = (State = 0);
								Awaiter = taskAwaiter;
								Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
								return;
							}
							taskAwaiter.GetResult();
						}
					} else {
						taskAwaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
						taskAwaiter.GetResult();
					}
					int index = client.CacheKeys.IndexOf(client.GetCacheKey());
					if (index >= 0) {
						// CacheEntries is flat, with four strings per key in the order name,
						// secret, issued-at and expires-at. For example, index 2 reads entries 8
						// to 11.
						Names[0] = client.CacheEntries[index * 4];
						Secrets[0] = client.CacheEntries[index * 4 + 1];
						// long.Parse throws on a malformed stored number, and that faults the
						// returned task.
						IssuedAt[0] = long.Parse(client.CacheEntries[index * 4 + 2]);
						ExpiresAt[0] = long.Parse(client.CacheEntries[index * 4 + 3]);
					}
				}
				catch (Exception exception) {
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits the HTML for LogoSource and returns it unchanged. State 0 resumes after that
		/// await.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ReadFirstStringStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string> Builder;

			public OAuthClient Client;

			private TaskAwaiter<string> StringAwaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = State;
				OAuthClient client = Client;
				string result;
				try {
					TaskAwaiter<string> taskAwaiter;
					if (num != 0) {
						taskAwaiter = OAuthClient.EmbedImageAsync(client.LogoSource).GetAwaiter();
						if (!taskAwaiter.IsCompleted) {
							num = (State = 0);
							StringAwaiter = taskAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					} else {
						taskAwaiter = StringAwaiter;
						StringAwaiter = default(TaskAwaiter<string>);
						num = (State = -1);
					}
					result = taskAwaiter.GetResult();
				}
				catch (Exception exception) {
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits the HTML for ProductIconSource and returns it unchanged. State 0 resumes after
		/// that await.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ReadSecondStringStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {

			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string> Builder;

			public OAuthClient Client;

			private TaskAwaiter<string> StringAwaiter;

			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = State;
				OAuthClient client = Client;
				string result;
				try {
					TaskAwaiter<string> taskAwaiter;
					if (num != 0) {
						taskAwaiter = OAuthClient.EmbedImageAsync(client.ProductIconSource).GetAwaiter();
						if (!taskAwaiter.IsCompleted) {
							num = (State = 0);
							StringAwaiter = taskAwaiter;
							Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
							return;
						}
					} else {
						taskAwaiter = StringAwaiter;
						StringAwaiter = default(TaskAwaiter<string>);
						num = (State = -1);
					}
					result = taskAwaiter.GetResult();
				}
				catch (Exception exception) {
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			[DebuggerHidden]
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct BrowserLoginStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {

			public int State;

			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;

			public OAuthClient Client;

			private TaskAwaiter Awaiter;

			private TaskAwaiter<string> StringAwaiter;
		}
	}
}
