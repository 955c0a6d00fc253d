/*
 * Wraps an HTTPS server object as a configurable component on top of TlsServerHost, with a
 * settings surface, request and response helpers, and event forwarding. CreateServer stores the
 * HTTPS-specific server in FHTTPSServer, and Reset4 then hooks that object's events. Those
 * handlers pass each event on to EventSink, which SetEventSink only fills when the sink implements
 * IHttpServerEvents2. Users collected in DefaultList are copied into the server's user list on
 * each Start. The public read and write helpers act on a single connection id, and most of them
 * refuse to run unless the server is active.
 */
using System;
using System.IO;

namespace Core
{
	public class HttpsServerComponent : TlsServerHost
	{
		/// <summary>
		/// The same object the base class creates through CreateServer, kept under its HTTPS type
		/// so that HTTP-only members can be reached without casting each time.
		/// </summary>
		protected internal SBHTTPSServer.TElSimpleHTTPSServer FHTTPSServer;
		/// <summary>
		/// Owned user store. It is created in the constructor, disposed in DisposeManaged, and read
		/// by Start to fill the server's user list.
		/// </summary>
		protected internal UserCollection DefaultList;
		/// <summary>
		/// Either DefaultList or null. SetActiveList never points it at a caller's collection.
		/// </summary>
		protected internal UserCollection CurrentList;
		/// <summary>
		/// Shared reset for the constructor and ClearState. SubscribeServerEvents dereferences
		/// FHTTPSServer, so CreateServer must have run before this is called.
		/// </summary>
		internal void Reset4()
		{
			DefaultList.Clear();
			DualStack = false;
			SubscribeServerEvents();
		}

		/// <summary>
		/// Creates the HTTPS server and keeps a typed reference in FHTTPSServer. The base class
		/// receives the same instance as its SSL server.
		/// </summary>
		protected internal override SBSSLServer.TElSimpleSSLServer CreateServer()
		{
			SBSSLServer.TElSimpleSSLServer Result = new SBHTTPSServer.TElSimpleHTTPSServer();
			FHTTPSServer = Result as SBHTTPSServer.TElSimpleHTTPSServer;
			return Result;
		}

		/// <summary>
		/// A sink that does not implement IHttpServerEvents2 leaves EventSink unchanged. The
		/// handlers below cast EventSink to IHttpServerEvents2 on that assumption.
		/// </summary>
		protected internal override void SetEventSink(object sink, object context)
		{
			if (sink is IHttpServerEvents2)
			{
				EventSink = sink as IConnectionEvents;
			}
		}

		/// <summary>
		/// Connects the six server events to this class's virtual handlers, so a subclass can
		/// override a handler without subscribing again.
		/// </summary>
		protected internal virtual void SubscribeServerEvents()
		{
			FHTTPSServer.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(tsbsimpleHttpsServerRequestEventCallback);
			FHTTPSServer.OnFileError += new SBHTTPSServer.TSBSimpleHTTPSServerFileErrorEvent(HandleFileError);
			FHTTPSServer.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
			FHTTPSServer.OnPreparedHeaders += new SBHTTPSServer.TSBSimpleHTTPSServerPreparedHeadersEvent(tsbsimpleHttpsServerPreparedHeadersEventCallback);
			FHTTPSServer.OnRenegotiationStart += new SBSSLCommon.TSBRenegotiationStartEvent(HandleRenegotiationStart);
			FHTTPSServer.OnResolveOAuth2User += new SBHTTPSServer.TSBSimpleHTTPSServerResolveOAuth2UserEvent(HandleResolveOAuth2User);
		}

		/// <summary>
		/// Pulls the number out of a name such as "RequestFilter[3]". The text between the brackets
		/// is "3", so 3 is returned. If the closing bracket is not after the opening one, or the
		/// text between them does not parse, the same format error with code 19922946 is thrown.
		/// </summary>
		protected internal int ParseRequestFilterIndex(string name)
		{
			int Result = -1;
			int openPos = SBStrUtils.__Global.StringIndexOf(name, '[');
			int closePos = SBStrUtils.__Global.StringIndexOf(name, ']');
			// A difference under 1 means the closing bracket sits at or before the opening one.
			if (closePos - openPos < 1)
			{
				ValueUtilities.ThrowWithCode(19922946, "Wrong request filter string format");
			}

			try
			{
				// Start and length are chosen so that both brackets are left out of the parsed
				// text.
				string indexText = SBStrUtils.__Global.StringSubstring(name, openPos + 1, closePos - openPos - 1);
				Result = ValueUtilities.ParseInt(indexText);
			}
			catch (Exception)
			{
				ValueUtilities.ThrowWithCode(19922946, "Wrong request filter string format");
			}

			return Result;
		}

		/// <summary>
		/// Copies up to count bytes from the source's current position into target, in chunks of at
		/// most 10240 bytes. For count = 25000 the chunks are 10240, 10240 and 4520; count then
		/// reaches 0, the next read asks for 0 bytes, and the loop ends. A negative count copies
		/// full buffers until a read returns 0. The source position is restored afterwards.
		/// </summary>
		protected internal void CopyStreamPart(Stream source, Stream target, long count)
		{
			byte[] buffer = null;
			SBUtils.__Global.SetLength(ref buffer, 10240);
			int bytesRead;
			long savedPosition = source.Position;
			try
			{
				do
				{
					// When count is negative the whole buffer is requested; otherwise the smaller
					// of the buffer size and the remaining count.
					int chunkSize = (int)(count < 0L ? (buffer == null ? 0 : buffer.Length) : SBUtils.__Global.Min(buffer == null ? 0 : buffer.Length, count));
					bytesRead = source.Read(buffer, 0, chunkSize);
					if (bytesRead > 0)
					{
						target.Write(buffer, 0, bytesRead);
					}

					// The requested size is subtracted, not the size actually read. The loop still
					// stops once a read returns 0.
					count -= chunkSize;
				}
				while (bytesRead > 0);
			}
			finally
			{
				// Puts the source back where it stood on entry, even if a read or write throws, so
				// the caller sees the stream unmoved.
				source.Position = savedPosition;
			}
		}

		/// <summary>
		/// Parses "name=head tail" and registers the scope on the server. For "scope=a b" this
		/// gives AddScope("scope", "a", "b"). A null or empty definition does nothing, and any
		/// other missing part raises code 1048577.
		/// </summary>
		protected internal void AddOAuthScopeDefinition(string definition)
		{
			if (ValueUtilities.IsNullOrEmptyString(definition))
			{
				return;
			}

			string scopeName;
			string scopeValue;
			string spaceHead;
			string spaceTail;
			SBStrUtils.__Global.StringSplitPV(definition, out scopeName, out scopeValue, '=');
			// Throws when the name is empty, or when the name is present but the value is empty.
			if (!ValueUtilities.IsNullOrEmptyString(scopeName) ? ValueUtilities.IsNullOrEmptyString(scopeValue) : true)
			{
				ValueUtilities.ThrowWithCode(1048577, "Invalid scope definition");
			}

			// The value after the '=' is split again at the first space, and both halves must be
			// non-empty. The parts before and after that space are what is stored with the scope
			// name.
			SBStrUtils.__Global.StringSplitPV(scopeValue, out spaceHead, out spaceTail, ' ');
			if (!ValueUtilities.IsNullOrEmptyString(spaceHead) ? ValueUtilities.IsNullOrEmptyString(spaceTail) : true)
			{
				ValueUtilities.ThrowWithCode(1048577, "Invalid scope definition");
			}

			FHTTPSServer.OAuthScopes.AddScope(scopeName, spaceHead, spaceTail);
		}

		/// <summary>
		/// An empty name is ignored rather than rejected, which matches how AddOAuthScopeDefinition
		/// treats an empty definition.
		/// </summary>
		protected internal void RemoveOAuthScopeDefinition(string scopeName)
		{
			if (ValueUtilities.IsNullOrEmptyString(scopeName))
			{
				return;
			}

			FHTTPSServer.OAuthScopes.RemoveScope(scopeName);
		}

		/// <summary>
		/// Runs in two stages. The sink first gets a resource-access check that can deny the
		/// request with 403 or redirect it with 302. Only if neither happens does the sink get the
		/// event for the specific method. Without a sink, Handled is returned unchanged.
		/// </summary>
		protected internal virtual void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled)
		{
			if (EventSink != null)
			{
				// One-element arrays let the sink change these values. Access starts as allowed
				// and the redirect target starts as empty.
				bool[] allowed = ValueUtilities.PackBool(true);
				string[] redirectLocation = ValueUtilities.PackString(ValueUtilities.Empty());
				(EventSink as IHttpServerEvents2).FireResourceAccess(ConnectionId, Request.MethodStr, Request.URL, allowed, redirectLocation);
				// A denial wins over a redirect: the 403 is set and the method returns before
				// redirectLocation is checked.
				if (!allowed[0])
				{
					FHTTPSServer.SetResponseStatus(ConnectionId, 403);
					Handled = true;
					return;
				}

				if (!ValueUtilities.IsNullOrEmptyString(redirectLocation[0]))
				{
					FHTTPSServer.SetResponseStatus(ConnectionId, 302);
					FHTTPSServer.SetResponseHeader(ConnectionId, "Location", redirectLocation[0]);
					Handled = true;
					return;
				}
			}

			bool[] handled;
			// The incoming Handled value is packed so the per-method event sees it and may change
			// it. It is unpacked again at the end.
			handled = ValueUtilities.PackBool(Handled);
			if (EventSink != null)
			{
				// Method numbers 0 to 6 map to GET, POST, HEAD, OPTIONS, DELETE, TRACE and PUT in
				// that order. Any other value is reported as a custom request together with its
				// CustomMethod text.
				switch ((int)Request.Method)
				{
					case 0:
						(EventSink as IHttpServerEvents2).FireGetRequest(ConnectionId, Request.URL, handled);
						break;

					case 1:
						(EventSink as IHttpServerEvents2).FirePostRequest(ConnectionId, Request.URL, handled);
						break;

					case 2:
						(EventSink as IHttpServerEvents2).FireHeadRequest(ConnectionId, Request.URL, handled);
						break;

					case 3:
						(EventSink as IHttpServerEvents2).FireOptionsRequest(ConnectionId, Request.URL, handled);
						break;

					case 4:
						(EventSink as IHttpServerEvents2).FireDeleteRequest(ConnectionId, Request.URL, handled);
						break;

					case 5:
						(EventSink as IHttpServerEvents2).FireTraceRequest(ConnectionId, Request.URL, handled);
						break;

					case 6:
						(EventSink as IHttpServerEvents2).FirePutRequest(ConnectionId, Request.URL, handled);
						break;

					default:
						(EventSink as IHttpServerEvents2).FireCustomRequest(ConnectionId, Request.URL, Request.CustomMethod, handled);
						break;
				}
			}

			Handled = ValueUtilities.UnpackBool(handled);
		}

		protected internal virtual void HandleFileError(object Sender, long ConnectionId, string Path, int ErrorCode)
		{
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents2).FireFileError(ConnectionId, Path, ErrorCode);
			}
		}

		/// <summary>
		/// Accept comes in with the server's own decision. The sink can overwrite it through the
		/// packed array, and the result is written back even when there is no sink.
		/// </summary>
		protected internal virtual void HandleAuthAttempt(object Sender, long ConnectionId, string Username, string Password, string WWWAuthHeader, string WWWAuthHeaders, string Response, ref bool Accept)
		{
			bool[] accept = ValueUtilities.PackBool(Accept);
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents2).FireAuthAttempt(ConnectionId, Username, Password, WWWAuthHeader, WWWAuthHeaders, Response, accept);
			}

			Accept = ValueUtilities.UnpackBool(accept);
		}

		/// <summary>
		/// Only the connection id is forwarded. The prepared Headers list is not handed to the
		/// sink.
		/// </summary>
		protected internal virtual void tsbsimpleHttpsServerPreparedHeadersEventCallback(object Sender, long ConnectionId, SBStringList.TElStringList Headers)
		{
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents2).FireHeadersPrepared(ConnectionId);
			}
		}

		/// <summary>
		/// Allow is changed only when the options report mode code 1, and then it is set to
		/// ClientInitiated. In every other mode the incoming value stands.
		/// </summary>
		protected internal virtual void HandleRenegotiationStart(object Sender, bool ClientInitiated, ref bool Allow)
		{
			HttpsServerComponent self = this;
			if (self.Options.GetRenegotiationAttackPreventionModeCode() == 1)
			{
				Allow = ClientInitiated;
			}
		}

		/// <summary>
		/// Announces the lookup to the sink as a notification, then returns whatever Username is
		/// stored on the connection's thread. SetOAuthLocalUser writes that value through the
		/// "OAuthLocalUser[...]" config name. Without a sink, UserName is left as it came in.
		/// </summary>
		protected internal virtual void HandleResolveOAuth2User(object Sender, long ConnectionId, string UserID, ref string UserName)
		{
			if (EventSink == null)
			{
				return;
			}

			EventSink.FireNotification("OAuthResolveUserID", "ConnectionId=" + ValueUtilities.LongToString(ConnectionId) + ";UserID=" + UserID);
			// The long connection id is narrowed to int for the thread lookup. A thread of another
			// type leaves UserName unchanged.
			SBTCPServer.TElTCPServerClientThread clientThread = FServer.GetClientThreadByID((int)ConnectionId);
			if (clientThread is SBHTTPSServer.TElSimpleHTTPSServerThread)
			{
				UserName = (clientThread as SBHTTPSServer.TElSimpleHTTPSServerThread).Username;
			}
		}

		public UserCollection GetActiveList()
		{
			UserCollection Result = CurrentList;
			return Result;
		}

		/// <summary>
		/// A non-null value has its contents copied into DefaultList through CopyFrom, and
		/// CurrentList is then set to DefaultList. Passing null empties DefaultList and sets
		/// CurrentList to null. Passing the object that is already current does nothing.
		/// </summary>
		public void SetActiveList(UserCollection value)
		{
			if ((object)value != (object)CurrentList)
			{
				if (StreamUtils.IsNotNull(value))
				{
					DefaultList.CopyFrom((ObjectCollection)value);
					CurrentList = DefaultList;
				}
				else
				{
					DefaultList.Clear();
					CurrentList = null;
				}
			}
		}

		public string GetDocumentRoot()
		{
			string Result = FHTTPSServer.DocumentRoot;
			return Result;
		}

		public void SetDocumentRoot(string value)
		{
			FHTTPSServer.DocumentRoot = value;
		}

		public string GetAuthRealm()
		{
			string Result = FHTTPSServer.AuthRealm;
			return Result;
		}

		public void SetAuthRealm(string value)
		{
			FHTTPSServer.AuthRealm = value;
		}

		public bool GetAllowKeepAlive()
		{
			bool Result = FHTTPSServer.AllowKeepAlive;
			return Result;
		}

		public void SetAllowKeepAlive(bool value)
		{
			FHTTPSServer.AllowKeepAlive = value;
		}

		public bool GetAuthBasic()
		{
			bool Result = FHTTPSServer.AuthBasic;
			return Result;
		}

		public void SetAuthBasic(bool value)
		{
			FHTTPSServer.AuthBasic = value;
		}

		public bool GetAuthDigest()
		{
			bool Result = FHTTPSServer.AuthDigest;
			return Result;
		}

		public void SetAuthDigest(bool value)
		{
			FHTTPSServer.AuthDigest = value;
		}

		public bool GetUseChunkedTransfer()
		{
			bool Result = FHTTPSServer.UseChunkedTransfer;
			return Result;
		}

		public void SetUseChunkedTransfer(bool value)
		{
			FHTTPSServer.UseChunkedTransfer = value;
		}

		public bool GetUseCompression()
		{
			bool Result = FHTTPSServer.UseCompression;
			return Result;
		}

		public void SetUseCompression(bool value)
		{
			FHTTPSServer.UseCompression = value;
		}

		public int GetAuthDigestExpire()
		{
			int Result = FHTTPSServer.AuthDigestExpire;
			return Result;
		}

		public void SetAuthDigestExpire(int value)
		{
			FHTTPSServer.AuthDigestExpire = value;
		}

		public int GetCompressionLevel()
		{
			int Result = FHTTPSServer.CompressionLevel;
			return Result;
		}

		public void SetCompressionLevel(int value)
		{
			FHTTPSServer.CompressionLevel = value;
		}

		/// <summary>
		/// Builds a bit mask from the three flags: Basic = 1, Digest = 2, OAuth2 = 16. Basic plus
		/// OAuth2 gives 17.
		/// </summary>
		public int GetAuthMethods()
		{
			int Result = 0;
			if (FHTTPSServer.AuthBasic)
			{
				Result |= 1;
			}

			if (FHTTPSServer.AuthDigest)
			{
				Result |= 2;
			}

			if (FHTTPSServer.AuthOAuth2)
			{
				Result |= 16;
			}

			return Result;
		}

		/// <summary>
		/// Every flag is set from the mask, so bits that are missing turn the method off. A value
		/// of 3 enables Basic and Digest and disables OAuth2.
		/// </summary>
		public void SetAuthMethods(int value)
		{
			FHTTPSServer.AuthBasic = (value & 1) == 1;
			FHTTPSServer.AuthDigest = (value & 2) == 2;
			FHTTPSServer.AuthOAuth2 = (value & 16) == 16;
		}

		public bool GetAllowCustomRequests()
		{
			bool Result = FHTTPSServer.AllowCustomRequests;
			return Result;
		}

		public void SetAllowCustomRequests(bool value)
		{
			FHTTPSServer.AllowCustomRequests = value;
		}

		/// <summary>
		/// Does nothing while the server is inactive. Otherwise the name must split into exactly
		/// two parts, and the second must parse to a nonzero connection id; a value that does not
		/// parse becomes 0 and is rejected the same way.
		/// </summary>
		public void SetOAuthLocalUser(string name, string userName)
		{
			if (!FServer.Active)
			{
				return;
			}

			string[] parts = ValueUtilities.SplitBracketSuffix(name);
			if ((parts == null ? 0 : parts.Length) != 2)
			{
				ValueUtilities.ThrowWithCode(1048577, "ConnectionId not specified");
			}

			long connectionId = ValueUtilities.ParseLongOrDefault(ValueUtilities.TrimOrEmpty(parts[1]), 0);
			if (connectionId == 0L)
			{
				ValueUtilities.ThrowWithCode(1048577, "Cannot find a connection with the specified connectionID");
			}

			// The stored name is what HandleResolveOAuth2User later returns for this connection.
			// If no HTTPS thread has that id, nothing is stored and no error is raised.
			SBTCPServer.TElTCPServerClientThread clientThread = FServer.GetClientThreadByID((int)connectionId);
			if (clientThread is SBHTTPSServer.TElSimpleHTTPSServerThread)
			{
				(clientThread as SBHTTPSServer.TElSimpleHTTPSServerThread).Username = userName;
			}
		}

		/// <summary>
		/// Serialises the key set to JSON text and disposes the temporary JSON object once Write
		/// has produced the string, whether or not Write succeeds.
		/// </summary>
		public string GetOAuthTokenValidationKeysJson()
		{
			SBJSON.TElJsonObject json = FHTTPSServer.OAuthTokenValidationKeys.SaveToJSON(true, false);
			try
			{
				return json.Write();
			}
			finally
			{
				object jsonObject = json;
				ValueUtilities.DisposeAndNull(ref jsonObject);
				json = (SBJSON.TElJsonObject)jsonObject;
			}
		}

		/// <summary>
		/// Whatever exception the loader throws is replaced by code 1048577, and the original error
		/// is not passed on.
		/// </summary>
		public void LoadOAuthTokenValidationKeys(string value)
		{
			try
			{
				FHTTPSServer.OAuthTokenValidationKeys.LoadFromString(value, "", SBJWCrypto.TSBJWKeyUse.jwuseSignature);
			}
			catch (Exception)
			{
				ValueUtilities.ThrowWithCode(1048577, "Unable to load JW keys from the provided value");
			}
		}

		/// <summary>
		/// Setting names are matched without regard to case. TempDir and TempPath both read
		/// FHTTPSServer.TempDir. Names not listed here go to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string Result;
			HttpsServerComponent self = this;

			if (ValueUtilities.EqualsIgnoreCase(name, "DocumentRoot"))
			{
				Result = GetConverter().FormatString(self.GetDocumentRoot());
			}
			else
				if (ValueUtilities.EqualsIgnoreCase(name, "TempDir"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.TempDir);
			}
			else
					if (ValueUtilities.EqualsIgnoreCase(name, "AuthRealm"))
			{
				Result = GetConverter().FormatString(self.GetAuthRealm());
			}
			else
						if (ValueUtilities.EqualsIgnoreCase(name, "AllowKeepAlive"))
			{
				Result = GetConverter().FormatBool(self.GetAllowKeepAlive());
			}
			else
							if (ValueUtilities.EqualsIgnoreCase(name, "AuthBasic"))
			{
				Result = GetConverter().FormatBool(self.GetAuthBasic());
			}
			else
								if (ValueUtilities.EqualsIgnoreCase(name, "AuthDigest"))
			{
				Result = GetConverter().FormatBool(self.GetAuthDigest());
			}
			else
									if (ValueUtilities.EqualsIgnoreCase(name, "AllowOptionsResponseWithoutAuth"))
			{
				Result = GetConverter().FormatBool(FHTTPSServer.AllowOptionsResponseWithoutAuth);
			}
			else
										if (ValueUtilities.EqualsIgnoreCase(name, "UseChunkedTransfer"))
			{
				Result = GetConverter().FormatBool(self.GetUseChunkedTransfer());
			}
			else
											if (ValueUtilities.EqualsIgnoreCase(name, "UseCompression"))
			{
				Result = GetConverter().FormatBool(self.GetUseCompression());
			}
			else
												if (ValueUtilities.EqualsIgnoreCase(name, "AuthDigestExpire"))
			{
				Result = GetConverter().FormatLong(self.GetAuthDigestExpire());
			}
			else
													if (ValueUtilities.EqualsIgnoreCase(name, "CompressionLevel"))
			{
				Result = GetConverter().FormatLong(self.GetCompressionLevel());
			}
			else
														if (ValueUtilities.EqualsIgnoreCase(name, "HomePage"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.HomePage);
			}
			else
															if (ValueUtilities.EqualsIgnoreCase(name, "RequestFilter"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.RequestFilter);
			}
			else
																if (SBStrUtils.__Global.StringStartsWith(name, "RequestFilter["))
			{
				int index;
				index = self.ParseRequestFilterIndex(name);
				if (index >= 0)
				{
					try
					{
						Result = FHTTPSServer.GetRequestFilter(index);
					}
					catch (Exception ex)
					{
						throw new SecureBlackboxErrorBase(ex, 19922946, "Wrong request filter string format");
					}
				}
				else
				{
					Result = ValueUtilities.Empty();
				}
			}
			else
																	if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.TempDir);
			}
			else
																		if (ValueUtilities.EqualsIgnoreCase(name, "OAuthAllowAccessByDefault"))
			{
				Result = GetConverter().FormatBool(FHTTPSServer.OAuthAllowAccessByDefault);
			}
			else
																			if (ValueUtilities.EqualsIgnoreCase(name, "OAuthAutoValidateTokens"))
			{
				Result = GetConverter().FormatBool(FHTTPSServer.OAuthAutoValidateTokens);
			}
			else
																				if (ValueUtilities.EqualsIgnoreCase(name, "OAuthIntrospectionClientID"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.OAuthIntrospectionClientID);
			}
			else
																					if (ValueUtilities.EqualsIgnoreCase(name, "OAuthIntrospectionClientSecret"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.OAuthIntrospectionClientSecret);
			}
			else
																						if (ValueUtilities.EqualsIgnoreCase(name, "OAuthIntrospectionURL"))
			{
				Result = GetConverter().FormatString(FHTTPSServer.OAuthIntrospectionURL);
			}
			else
																							if (ValueUtilities.EqualsIgnoreCase(name, "OAuthTokenValidationKeys"))
			{
				Result = GetConverter().FormatString(self.GetOAuthTokenValidationKeysJson());
			}
			else
			{
				Result = base.GetConfig(name);
			}

			return Result;
		}

		/// <summary>
		/// Mirrors GetConfig, with these additions: "OAuthLocalUser[...]" is write-only, and
		/// "OAuthTokenValidationKeys" accepts key text through LoadOAuthTokenValidationKeys rather
		/// than JSON output.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			HttpsServerComponent self = this;

			if (ValueUtilities.EqualsIgnoreCase(name, "DocumentRoot"))
			{
				self.SetDocumentRoot(GetConverter().FormatRaw(value));
			}
			else
				if (ValueUtilities.EqualsIgnoreCase(name, "TempDir"))
			{
				FHTTPSServer.TempDir = GetConverter().FormatRaw(value);
			}
			else
					if (ValueUtilities.EqualsIgnoreCase(name, "AuthRealm"))
			{
				self.SetAuthRealm(GetConverter().FormatRaw(value));
			}
			else
						if (ValueUtilities.EqualsIgnoreCase(name, "AllowKeepAlive"))
			{
				self.SetAllowKeepAlive(GetConverter().ParseBoolValue(value));
			}
			else
							if (ValueUtilities.EqualsIgnoreCase(name, "AuthBasic"))
			{
				self.SetAuthBasic(GetConverter().ParseBoolValue(value));
			}
			else
								if (ValueUtilities.EqualsIgnoreCase(name, "AuthDigest"))
			{
				self.SetAuthDigest(GetConverter().ParseBoolValue(value));
			}
			else
									if (ValueUtilities.EqualsIgnoreCase(name, "AllowOptionsResponseWithoutAuth"))
			{
				FHTTPSServer.AllowOptionsResponseWithoutAuth = GetConverter().ParseBoolValue(value);
			}
			else
										if (ValueUtilities.EqualsIgnoreCase(name, "UseChunkedTransfer"))
			{
				self.SetUseChunkedTransfer(GetConverter().ParseBoolValue(value));
			}
			else
											if (ValueUtilities.EqualsIgnoreCase(name, "UseCompression"))
			{
				self.SetUseCompression(GetConverter().ParseBoolValue(value));
			}
			else
												if (ValueUtilities.EqualsIgnoreCase(name, "AuthDigestExpire"))
			{
				self.SetAuthDigestExpire(GetConverter().ParseIntValue(value));
			}
			else
													if (ValueUtilities.EqualsIgnoreCase(name, "CompressionLevel"))
			{
				self.SetCompressionLevel(GetConverter().ParseIntValue(value));
			}
			else
														if (ValueUtilities.EqualsIgnoreCase(name, "HomePage"))
			{
				FHTTPSServer.HomePage = GetConverter().FormatRaw(value);
			}
			else
															if (ValueUtilities.EqualsIgnoreCase(name, "RequestFilter"))
			{
				FHTTPSServer.RequestFilter = GetConverter().FormatRaw(value);
			}
			else
																if (SBStrUtils.__Global.StringStartsWith(name, "RequestFilter["))
			{
				int index;
				index = self.ParseRequestFilterIndex(name);
				if (index >= 0)
				{
					try
					{
						FHTTPSServer.SetRequestFilter(index, value);
					}
					catch (Exception ex)
					{
						throw new SecureBlackboxErrorBase(ex, 19922946, "Wrong request filter string format");
					}
				}
			}
			else
																	if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
			{
				FHTTPSServer.TempDir = GetConverter().FormatRaw(value);
			}
			else
																		if (SBStrUtils.__Global.StringStartsWith(name, "OAuthLocalUser["))
			{
				self.SetOAuthLocalUser(name, value);
			}
			else
																			if (ValueUtilities.EqualsIgnoreCase(name, "OAuthAllowAccessByDefault"))
			{
				FHTTPSServer.OAuthAllowAccessByDefault = GetConverter().ParseBoolValue(value);
			}
			else
																				if (ValueUtilities.EqualsIgnoreCase(name, "OAuthAutoValidateTokens"))
			{
				FHTTPSServer.OAuthAutoValidateTokens = GetConverter().ParseBoolValue(value);
			}
			else
																					if (ValueUtilities.EqualsIgnoreCase(name, "OAuthIntrospectionClientID"))
			{
				FHTTPSServer.OAuthIntrospectionClientID = GetConverter().FormatRaw(value);
			}
			else
																						if (ValueUtilities.EqualsIgnoreCase(name, "OAuthIntrospectionClientSecret"))
			{
				FHTTPSServer.OAuthIntrospectionClientSecret = GetConverter().FormatRaw(value);
			}
			else
																							if (ValueUtilities.EqualsIgnoreCase(name, "OAuthIntrospectionURL"))
			{
				FHTTPSServer.OAuthIntrospectionURL = GetConverter().FormatRaw(value);
			}
			else
																								if (ValueUtilities.EqualsIgnoreCase(name, "OAuthTokenValidationKeys"))
			{
				self.LoadOAuthTokenValidationKeys(value);
			}
			else
			{
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// The base state is cleared first, then this class's defaults and event hooks are applied
		/// through Reset4.
		/// </summary>
		protected internal override void ClearState()
		{
			HttpsServerComponent self = this;
			base.ClearState();
			self.Reset4();
		}

		/// <summary>
		/// DefaultList must exist before Reset4, because Reset4 clears it.
		/// </summary>
		public HttpsServerComponent(object owner, object context) : base(owner, context)
		{
			HttpsServerComponent self = this;
			DefaultList = new UserCollection();
			CurrentList = DefaultList;
			self.Reset4();
		}

		/// <summary>
		/// DefaultList is disposed and set to null before the base class releases its own
		/// resources.
		/// </summary>
		public override void DisposeManaged()
		{
			object list = DefaultList;
			ValueUtilities.DisposeAndNull(ref list);
			DefaultList = (UserCollection)list;
			base.DisposeManaged();
		}

		public static void RegisterFactory3()
		{
			RegisterFactoryInstance(HttpsServerComponent.ComponentFactory.Instance38);
		}

		public static void UnregisterFactory3()
		{
			UnregisterFactoryInstance(HttpsServerComponent.ComponentFactory.Instance38);
		}

		/// <summary>
		/// Both local actions return an empty string. Any other action name goes to the base class.
		/// </summary>
		public override string DoAction(string action, string parameter)
		{
			string Result;
			HttpsServerComponent self = this;

			if (ValueUtilities.EqualsIgnoreCase(action, "AddOAuthScope"))
			{
				self.AddOAuthScopeDefinition(parameter);
				Result = ValueUtilities.Empty();
			}
			else
				if (ValueUtilities.EqualsIgnoreCase(action, "RemoveOAuthScope"))
			{
				self.RemoveOAuthScopeDefinition(parameter);
				Result = ValueUtilities.Empty();
			}
			else
			{
				Result = base.DoAction(action, parameter);
			}

			return Result;
		}

		/// <summary>
		/// Pushes component settings into the server just before starting it. The server's user
		/// list is cleared and rebuilt from DefaultList on every start, so users added to the
		/// server directly do not survive a restart.
		/// </summary>
		public override void Start()
		{
			HttpsServerComponent self = this;
			FHTTPSServer.SocketSettings.DualStack = DualStack;
			FHTTPSServer.Users.UniqueUsernames = DefaultList.UniqueUsernames;
			FHTTPSServer.Users.Clear();
			for (int index = 0, lastIndex = DefaultList.Count - 1; index <= lastIndex; index++)
			{
				FHTTPSServer.Users.AddUniversalUser(DefaultList.GetUser(index).NativeUser);
			}

			// The intercept fires after users and socket settings are applied and before the base
			// start, so a hook sees the server fully configured.
			self.RaiseIntercept(0, "CHTTPServer.BeforeStartServer.HTTPSServer", FServer);
			base.Start();
		}

		public override void Stop()
		{
			HttpsServerComponent self = this;
			self.RaiseIntercept(0, "CHTTPServer.BeforeStopServer.HTTPSServer", FServer);
			base.Stop();
		}

		/// <summary>
		/// Applies filter to the connection and then streams the selected request data into target.
		/// Filter problems raise code 19922946; read problems are rethrown with a "Failed to read
		/// the request data" message.
		/// </summary>
		public void CopyRequestData(long connectionId, string filter, Stream target)
		{
			HttpsServerComponent self = this;
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			System.Exception error;
			try
			{
				FHTTPSServer.SetRequestFilter(connectionId, filter);
			}
			catch (Exception ex)
			{
				error = ex;
				{
					throw new SecureBlackboxErrorBase(error, 19922946, "Wrong request filter string format");
				}
			}

			long startPosition = 0L;
			long length = 0L;
			try
			{
				Stream requestStream;
				requestStream = FHTTPSServer.GetRequestStream(connectionId, ref startPosition, ref length);
				// CopyStreamPart starts at the current position, so the stream is moved to the
				// reported start first. Afterwards the stream is left back at that start.
				requestStream.Position = startPosition;
				self.CopyStreamPart(requestStream, target, length);
			}
			catch (Exception ex)
			{
				error = ex;
				{
					StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
				}
			}
		}

		/// <summary>
		/// Same order as CopyRequestData: the filter must be set on the connection before
		/// GetRequestBytes reads.
		/// </summary>
		public byte[] ReadRequestBytes(long connectionId, string filter)
		{
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			System.Exception error;
			try
			{
				FHTTPSServer.SetRequestFilter(connectionId, filter);
			}
			catch (Exception ex)
			{
				error = ex;
				{
					throw new SecureBlackboxErrorBase(error, 19922946, "Wrong request filter string format");
				}
			}

			byte[] Result = default;
			try
			{
				Result = FHTTPSServer.GetRequestBytes(connectionId);
			}
			catch (Exception ex)
			{
				error = ex;
				{
					StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
				}
			}

			return Result;
		}

		/// <summary>
		/// Same order as ReadRequestBytes, returning the data as a string.
		/// </summary>
		public string ReadRequestString(long connectionId, string filter)
		{
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			System.Exception error;
			try
			{
				FHTTPSServer.SetRequestFilter(connectionId, filter);
			}
			catch (Exception ex)
			{
				error = ex;
				{
					throw new SecureBlackboxErrorBase(error, 19922946, "Wrong request filter string format");
				}
			}

			string Result = default;
			try
			{
				Result = FHTTPSServer.GetRequestString(connectionId);
			}
			catch (Exception ex)
			{
				error = ex;
				{
					StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
				}
			}

			return Result;
		}

		public string ReadRequestHeader(long connectionId, string headerName)
		{
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			string Result = default;
			try
			{
				Result = FHTTPSServer.GetRequestHeader(connectionId, headerName);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
			}

			return Result;
		}

		/// <summary>
		/// Unlike the request readers, this one does not check that the server is active.
		/// </summary>
		public string ReadResponseHeader(long connectionId, string headerName)
		{
			string Result = default;
			try
			{
				Result = FHTTPSServer.GetResponseHeader(connectionId, headerName);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to read the response data");
			}

			return Result;
		}

		/// <summary>
		/// Returns the server's own result for the header write. On failure ThrowWithMessage is
		/// called after Result is set to false.
		/// </summary>
		public bool WriteResponseHeader(long connectionId, string headerName, string headerValue)
		{
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			bool Result;
			try
			{
				Result = FHTTPSServer.SetResponseHeader(connectionId, headerName, headerValue);
			}
			catch (Exception error)
			{
				Result = false;
				StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
			}

			return Result;
		}

		public string ReadRequestUsername(long connectionId)
		{
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			string Result = default;
			try
			{
				Result = FHTTPSServer.GetRequestUsername(connectionId);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
			}

			return Result;
		}

		/// <summary>
		/// Each response writer checks the server is active, raises an intercept named for its kind
		/// of write, and only then hands the content to the server. Server errors are rethrown as
		/// "Failed to write the response data".
		/// </summary>
		public void WriteResponseString(long connectionId, string content, string contentType, string extraHeaders)
		{
			HttpsServerComponent self = this;
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			self.RaiseIntercept(0, "CHTTPServer.BeforeSetResponseString.HTTPSServer", FServer);
			try
			{
				FHTTPSServer.SetResponseString(connectionId, content, contentType, extraHeaders);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
			}
		}

		public void WriteResponseFile(long connectionId, string fileName, string contentType, string extraHeaders)
		{
			HttpsServerComponent self = this;
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			self.RaiseIntercept(0, "CHTTPServer.BeforeSetResponseFile.HTTPSServer", FServer);
			try
			{
				FHTTPSServer.SetResponseFile(connectionId, fileName, contentType, extraHeaders);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
			}
		}

		public void WriteResponseBytes(long connectionId, byte[] data, string contentType, string extraHeaders)
		{
			HttpsServerComponent self = this;
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			self.RaiseIntercept(0, "CHTTPServer.BeforeSetResponseBytes.HTTPSServer", FServer);
			try
			{
				FHTTPSServer.SetResponseBytes(connectionId, data, contentType, extraHeaders);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
			}
		}

		/// <summary>
		/// closeStream is passed through to the server together with the stream.
		/// </summary>
		public void WriteResponseStream(long connectionId, Stream data, bool closeStream, string contentType, string extraHeaders)
		{
			HttpsServerComponent self = this;
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			self.RaiseIntercept(0, "CHTTPServer.BeforeSetResponseStream.HTTPSServer", FServer);
			try
			{
				FHTTPSServer.SetResponseStream(connectionId, data, closeStream, contentType, extraHeaders);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
			}
		}

		public void WriteResponseStatus(long connectionId, int statusCode)
		{
			HttpsServerComponent self = this;
			if (!FHTTPSServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}

			self.RaiseIntercept(0, "CHTTPServer.BeforeSetResponseStatus.HTTPSServer", FServer);
			try
			{
				FHTTPSServer.SetResponseStatus(connectionId, statusCode);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to write the response data");
			}
		}

		/// <summary>
		/// Runs a request through the server without a socket, under a caller-chosen id. The id
		/// must not belong to a live client thread, and the data must not be null or empty.
		/// </summary>
		public byte[] ProcessGenericRequestBytes(long connectionId, byte[] requestData)
		{
			if (FHTTPSServer.GetClientThreadByID((int)connectionId) != null)
			{
				ValueUtilities.ThrowWithCode(1048577, "Connection with the specified ID already exists");
			}

			if ((requestData == null ? 0 : requestData.Length) == 0)
			{
				ValueUtilities.ThrowWithCode(1048577, "No input data");
			}

			byte[] Result = FHTTPSServer.ProcessGenericRequest(connectionId, requestData);
			return Result;
		}

		/// <summary>
		/// Streaming form of ProcessGenericRequestBytes. The headers must not be empty, while
		/// requestBody and responseStream are passed on unchecked.
		/// </summary>
		public void ProcessGenericRequestStreams(long connectionId, string requestHeaders, Stream requestBody, Stream responseStream)
		{
			if (FHTTPSServer.GetClientThreadByID((int)connectionId) != null)
			{
				ValueUtilities.ThrowWithCode(1048577, "Connection with the specified ID already exists");
			}

			if (ValueUtilities.IsNullOrEmptyString(requestHeaders))
			{
				ValueUtilities.ThrowWithCode(1048577, "No request headers provided");
			}

			FHTTPSServer.ProcessGenericRequest(connectionId, requestHeaders, requestBody, responseStream);
		}

		public bool AllowCustomRequests
		{
			get
			{
				HttpsServerComponent self = this;
				return self.GetAllowCustomRequests();
			}
			set
			{
				HttpsServerComponent self = this;
				self.SetAllowCustomRequests(value);
			}
		}

		/// <summary>
		/// Reading returns CurrentList, which is DefaultList or null. Writing copies into
		/// DefaultList as SetActiveList describes.
		/// </summary>
		public UserCollection ActiveList
		{
			get
			{
				HttpsServerComponent self = this;
				return self.GetActiveList();
			}
			set
			{
				HttpsServerComponent self = this;
				self.SetActiveList(value);
			}
		}

		/// <summary>
		/// The shared ComponentFactory instance also serves as this component's value converter for
		/// GetConfig and SetConfig.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return ComponentFactory.Instance38;
		}

		/// <summary>
		/// Calls Open2 on the base factory's shared Instance37.
		/// </summary>
		public static void RegisterFactoryInstance(ComponentBase.ValueConverter factory)
		{
			TlsServerHost.TlsServerFactory.Instance37.Open2();
		}

		public static void UnregisterFactoryInstance(ComponentBase.ValueConverter factory)
		{
			TlsServerHost.TlsServerFactory.Instance37.Close2();
		}

		/// <summary>
		/// Factory for this component. Its single shared instance is created in the static
		/// constructor and used both to create components and to convert setting values.
		/// </summary>
		public class ComponentFactory : TlsServerHost.TlsServerFactory
		{
			public static readonly ComponentFactory Instance38;
			protected internal ComponentFactory()
			{
			}

			static ComponentFactory()
			{
				Instance38 = new ComponentFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(HttpsServerComponent);
			}

			/// <summary>
			/// The owner and context are passed through unchanged to the component constructor.
			/// </summary>
			public override object CreateComponent(object owner, object context)
			{
				return new HttpsServerComponent(owner, context);
			}

			public override void Open2()
			{
				RegisterFactoryInstance(this);
			}

			public override void Close2()
			{
				UnregisterFactoryInstance(this);
			}
		}
	}
}
