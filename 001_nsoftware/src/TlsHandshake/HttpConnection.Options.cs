/*
 * Reads or writes named connection settings. Each ConfigSetting is matched by name. A query
 * returns the current value as a string, and a set converts the supplied value with BoolValue,
 * IntValue, LongValue, StringValue or RawValue and stores it, returning an empty string. Values
 * live in fields of this partial class or in the helper objects it holds: proxySettings,
 * proxyHandler, connectionPool, authState, cookieHandler and responseHeaderCollection. A few
 * settings await FlushRequestAsync or connectionPool.ConfigAsync first. Names matched nowhere here
 * pass to the TransferSession base handler.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class HttpConnection : TransferSession
	{
		/// <summary>
		/// Names are tested in a fixed order and the first match returns, so a name that appears in
		/// two branches is handled only by the earlier one. A query-only name such as
		/// TransferredData, when sent as a set, matches nothing here and reaches the base handler.
		/// </summary>
		internal override async Task<string> HandleRequestAsync(ConfigSetting source)
		{
			// The Http3QuicVersion query compares the stored value against this constant to report
			// "2", and a set of 2 stores it. It is below int.MaxValue, so the int cast in that
			// branch keeps it whole.
			const long QuicVersion2 = 1798521807L;

			if(source.Is("UsePlatformHTTPClient"))
			{
				// Boolean settings answer with bool.ToString, so a query returns "True" or "False"
				// rather than a number.
				if(source.IsQuery())
					return GetIsChunked().ToString();
				SetIsChunked(source.BoolValue());
				return "";
			}
			if(source.Is("HttpVersion"))
			{
				if(source.IsQuery())
					return GetHttpVersion();
				SetHttpVersion(source.StringValue());
				return "";
			}
			if(source.Is("HTTPMethodOverride"))
			{
				if(source.IsQuery())
					return allowKeepAliveReuse.ToString();
				allowKeepAliveReuse = source.BoolValue();
				return "";
			}
			if(source.Is("UseChunkedEncoding"))
			{
				if(source.IsQuery())
					return GetAutoDecompress2().ToString();
				SetAutoDecompress(source.BoolValue());
				return "";
			}
			// Accepted and answered with an empty string whether queried or set. Nothing is
			// stored, and the setting never reaches the base handler.
			if(source.Is("IgnoreInvalidChunkHeaders"))
				return "";
			if(source.Is("AllowHTTPCompression"))
			{
				if(source.IsQuery())
					return GetKeepAlive2().ToString();
				SetKeepAlive(source.BoolValue());
				return "";
			}
			if(source.Is("UserAgent"))
			{
				if(source.IsQuery())
					return GetAcceptCharset();
				SetAcceptCharset(source.StringValue());
				return "";
			}
			if(source.Is("Authorization"))
			{
				if(source.IsQuery())
				{
					// Awaited before the getter runs, so whatever FlushRequestAsync updates is in
					// place when the authorization header is read.
					await FlushRequestAsync(false);
					return GetAuthorizationHeader();
				}
				SetAuthorization(source.StringValue());
				return "";
			}
			if(source.Is("AuthorizationString"))
			{
				if(source.IsQuery())
				{
					await FlushRequestAsync(false);
					return GetAuthorization();
				}
				SetAuthorization2(source.StringValue());
				return "";
			}
			// Both names share bytesPending, so a value set through either one is what a query of
			// the other returns. LongValue allows limits beyond the int range.
			if(source.Is("TransferredDataLimit") || source.Is("MaxTransferredData"))
			{
				if(source.IsQuery())
					return bytesPending.ToString();
				bytesPending = source.LongValue();
				return "";
			}
			if(source.Is("TransferredData") && source.IsQuery())
				return StringUtil.BytesToString(GetRequestBody());
			// This setting acts only when it arrives as a query. It runs FlushBuffer and returns
			// an empty string, while a set form falls through to the base handler.
			if(source.Is("ResetTransferredData") && source.IsQuery())
			{
				FlushBuffer();
				return "";
			}
			if(source.Is("TransferredHeaders") && source.IsQuery())
				return GetRawData();
			if(source.Is("StatusLine") && source.IsQuery())
				return GetStatusLine();
			if(source.Is("StatusCode") && source.IsQuery())
			{
				string statusLine = GetStatusLine();
				// A null or empty status line returns "" without calling ParseStatusLine, so the
				// parser only ever sees a non-empty line.
				if(StringUtil.IsNullOrEmpty(statusLine))
					return "";
				return ParseStatusLine(statusLine);
			}
			if(source.Is("TransferredRequest"))
			{
				if(source.IsQuery())
					return GetBufferedContent() ?? "";
				// Buffering is turned on only when the raw value equals "On", ignoring case. Any
				// other value, such as "off", "1" or "true", passes false.
				EnableBuffering(StringUtil.EqualsIgnoreCase(source.RawValue(), "On"));
				return "";
			}
			if(source.Is("SentHeaders") && source.IsQuery())
				return bodyBuffer == null ? "" : ApplyCustomHeaders(StringUtil.BytesToString(bodyBuffer), proxyAuthValue);
			if(source.Is("SecureHeaderFields"))
			{
				if(source.IsQuery())
					return proxyAuthValue;
				proxyAuthValue = source.RawValue();
				return "";
			}
			if(source.Is("ReturnedContentType") && source.IsQuery())
				return GetAccept();
			if(source.Is("KeepAlive"))
			{
				if(source.IsQuery())
					return GetKeepAlive().ToString();
				SetKeepAlive2(source.BoolValue());
				return "";
			}
			if(source.Is("ProxyAuthScheme"))
			{
				// The scheme is held by proxySettings as an integer: the set path uses IntValue
				// and the query formats the stored number with ToString.
				if(source.IsQuery())
					return proxySettings.GetAuthScheme().ToString();
				proxySettings.SetAuthScheme(source.IntValue());
				return "";
			}
			if(source.Is("ProxyAuthorization"))
			{
				if(source.IsQuery())
					return proxySettings.GetAuthorization();
				proxySettings.SetAuthorization(source.StringValue());
				return "";
			}
			if(source.Is("ProxyPassword"))
			{
				if(source.IsQuery())
					return proxySettings.GetPassword();
				proxySettings.SetPassword(source.StringValue());
				return "";
			}
			if(source.Is("ProxyUser"))
			{
				if(source.IsQuery())
					return proxySettings.GetUser();
				proxySettings.SetUser(source.StringValue());
				return "";
			}
			if(source.Is("ProxyServer"))
			{
				if(source.IsQuery())
					return proxySettings.GetServer();
				proxySettings.SetServer(source.StringValue());
				return "";
			}
			if(source.Is("ProxyPort"))
			{
				if(source.IsQuery())
					return proxySettings.GetPort().ToString();
				proxySettings.SetPort(source.IntValue());
				return "";
			}
			if(source.Is("ProxySSL"))
			{
				if(source.IsQuery())
					return proxySettings.GetSsl().ToString();
				proxySettings.SetSsl(source.IntValue());
				return "";
			}
			if(source.Is("ProxyKerberosSPN"))
			{
				if(source.IsQuery())
					return proxySettings.GetKerberosSpn();
				proxySettings.SetKerberosSpn(source.StringValue());
				return "";
			}
			if(source.Is("IfModifiedSince"))
			{
				if(source.IsQuery())
					return GetAcceptLanguage();
				SetAcceptLanguage(source.RawValue());
				return "";
			}
			if(source.Is("LocalFile"))
			{
				if(source.IsQuery())
					return GetRemotePath();
				SetRemotePath(source.RawValue());
				return "";
			}
			if(source.Is("MaxHTTPCookies"))
			{
				if(source.IsQuery())
					return lastStatusIndex.ToString();
				lastStatusIndex = source.IntValue();
				return "";
			}
			if(source.Is("MaxHeaders"))
			{
				if(source.IsQuery())
					return lastHeaderIndex.ToString();
				lastHeaderIndex = source.IntValue();
				return "";
			}
			if(source.Is("AcceptEncoding"))
			{
				// A null acceptEncoding is reported as "" so a query never returns null.
				if(source.IsQuery())
					return acceptEncoding ?? "";
				acceptEncoding = source.StringValue();
				return "";
			}
			if(source.Is("EncodeURL"))
			{
				if(source.IsQuery())
					return GetFollowRedirects().ToString();
				SetFollowRedirects2(source.BoolValue());
				return "";
			}
			if(source.Is("EncodeQueryString"))
			{
				if(source.IsQuery())
					return useKeepAlive.ToString();
				useKeepAlive = source.BoolValue();
				return "";
			}
			if(source.Is("EncodeRedirectLocation"))
			{
				if(source.IsQuery())
					return isSecure.ToString();
				isSecure = source.BoolValue();
				return "";
			}
			if(source.Is("GetOn302Redirect"))
			{
				if(source.IsQuery())
					return expectContinue.ToString();
				expectContinue = source.BoolValue();
				return "";
			}
			if(source.Is("AbsoluteURI"))
			{
				if(source.IsQuery())
					return isStreaming.ToString();
				isStreaming = source.BoolValue();
				return "";
			}
			if(source.Is("AuthenticateAfterHeader"))
			{
				// AuthenticateAfterHeader and PreAuthenticate share followRedirects with opposite
				// sense. Setting AuthenticateAfterHeader to true stores false, after which a
				// PreAuthenticate query reports "False".
				if(source.IsQuery())
					return (!followRedirects).ToString();
				followRedirects = !source.BoolValue();
				return "";
			}
			if(source.Is("PreAuthenticate"))
			{
				if(source.IsQuery())
					return followRedirects.ToString();
				followRedirects = source.BoolValue();
				return "";
			}
			if(source.Is("Append"))
			{
				if(source.IsQuery())
					return autoDecompress.ToString();
				autoDecompress = source.BoolValue();
				return "";
			}
			if(source.Is("PostDataAfterNegotiate"))
			{
				if(source.IsQuery())
					return autoRedirect.ToString();
				autoRedirect = source.BoolValue();
				return "";
			}
			if(source.Is("DontClearCookiesOnUrlChange"))
			{
				if(source.IsQuery())
					return closed.ToString();
				closed = source.BoolValue();
				return "";
			}
			if(source.Is("FollowRedirects"))
			{
				if(source.IsQuery())
					return GetRedirectMode().ToString();
				SetRedirectMode(source.IntValue());
				return "";
			}
			if(source.Is("MaxRedirectAttempts"))
			{
				if(source.IsQuery())
					return maxRedirects.ToString();
				maxRedirects = source.IntValue();
				return "";
			}
			if(source.Is("HttpCookies"))
			{
				if(source.IsQuery())
					return redirectLocation ?? "";
				redirectLocation = source.StringValue();
				return "";
			}
			// Query-only: a set of BytesTransferred falls through to the base handler.
			if(source.Is("BytesTransferred") && source.IsQuery())
				return bytesRemaining.ToString();
			if(source.Is("ChunkSize"))
			{
				if(source.IsQuery())
					return bufferSize.ToString();
				bufferSize = source.IntValue();
				// The same size is stored in bufferSize and handed to proxyHandler.SetChunkSize,
				// keeping both in step. A query reads only bufferSize.
				proxyHandler.SetChunkSize(bufferSize);
				return "";
			}
			if(source.Is("AllowIdenticalRedirectURL"))
			{
				if(source.IsQuery())
					return useProxyAuth.ToString();
				useProxyAuth = source.BoolValue();
				return "";
			}
			if(source.Is("ProxyAuthenticateAfterHeader"))
			{
				if(source.IsQuery())
					return (!hasAuthorization).ToString();
				// The value is stored inverted in hasAuthorization. Setting true stores false, and
				// the query inverts it back, so it reports "True".
				hasAuthorization = !source.BoolValue();
				return "";
			}
			if(source.Is("SpnegoSecurityData"))
			{
				// Only a set whose value equals "kerberos", ignoring case, calls
				// ComputeAuthTokenAsync. Because && short-circuits, StringValue is not read on a
				// query. Queries and all other values go to ResolveCredentialAsync, and either
				// awaited string is returned.
				if(!source.IsQuery() && StringUtil.EqualsIgnoreCase(source.StringValue(), "kerberos"))
					return await ComputeAuthTokenAsync().ConfigureAwait(false);
				return await ResolveCredentialAsync().ConfigureAwait(false);
			}
			if(source.Is("OtherHeaders"))
			{
				if(source.IsQuery())
					return GetCookieValue() ?? "";
				SetCookieValue(source.StringValue());
				return "";
			}
			if(source.Is("KerberosToken") && !source.IsQuery())
			{
				// Set-only: the scheme is set to 2 first, then the raw value is prefixed, so a
				// value of abc gives "Negotiate abc". A query of KerberosToken falls through to
				// the base handler.
				SetAuthScheme(2);
				SetAuthorization("Negotiate " + source.RawValue());
				return "";
			}
			// Query-only: returns contentEncoding as stored, with no fallback to an empty string.
			if(source.Is("NegotiatedHTTPVersion") && source.IsQuery())
				return contentEncoding;
			if(source.Is("LogLevel"))
			{
				if(source.IsQuery())
					return GetTimeout().ToString();
				SetTimeout(source.IntValue());
				return "";
			}
			if(source.Is("AllowNTLMFallback"))
			{
				if(source.IsQuery())
					return isDisposed.ToString();
				isDisposed = source.BoolValue();
				return "";
			}
			if(source.Is("AllowHTTPFallback"))
			{
				if(source.IsQuery())
					return ignoreCertErrors.ToString();
				ignoreCertErrors = source.BoolValue();
				return "";
			}
			if(source.Is("HTTP2HeadersWithoutIndexing"))
			{
				if(source.IsQuery())
					return proxyHandler.GetHeadersWithoutIndexing();
				proxyHandler.SetHeadersWithoutIndexing(source.StringValue());
				return "";
			}
			if(source.Is("UseInternalKerberos"))
			{
				if(source.IsQuery())
					return isValidated.ToString();
				isValidated = source.BoolValue();
				return "";
			}
			// Both queries and sets of this name and of KerberosEncryptionTypes are forwarded
			// whole to connectionPool.ProcessOptionAsync, and its awaited result is returned.
			if(source.Is("KerberosKeytabFile"))
				return await connectionPool.ProcessOptionAsync(source).ConfigureAwait(false);
			if(source.Is("KerberosEncryptionTypes"))
				return await connectionPool.ProcessOptionAsync(source).ConfigureAwait(false);
			if(source.Is("KerberosUseTCP"))
			{
				if(source.IsQuery())
					return connectionPool.GetUseTcp().ToString();
				connectionPool.SetUseTcp(source.BoolValue());
				return "";
			}
			if(source.Is("KerberosCredentialsCacheFile"))
			{
				if(source.IsQuery())
					return connectionPool.GetCredentialsCacheFile();
				connectionPool.SetCredentialsCacheFile(source.StringValue());
				return "";
			}
			if(source.Is("KerberosTGSKDCHost"))
			{
				if(source.IsQuery())
					return connectionPool.GetTgsKdcHost();
				connectionPool.SetTgsKdcHost(source.StringValue());
				return "";
			}
			if(source.Is("KerberosTGSKDCPort"))
			{
				if(source.IsQuery())
					return connectionPool.GetTgsKdcPort().ToString();
				connectionPool.SetTgsKdcPort(source.IntValue());
				return "";
			}
			// Both realm names read and write the same TGS realm in connectionPool.
			if(source.Is("KerberosTGSRealm") || source.Is("KerberosServiceRealm"))
			{
				if(source.IsQuery())
					return connectionPool.GetTgsRealm();
				connectionPool.SetTgsRealm(source.StringValue());
				return "";
			}
			if(source.Is("KerberosKDCPort"))
			{
				if(source.IsQuery())
					return connectionPool.GetKdcPort().ToString();
				connectionPool.SetKdcPort(source.IntValue());
				return "";
			}
			if(source.Is("KerberosAutoRefreshToken"))
			{
				if(source.IsQuery())
					return connectionPool.GetAutoRefreshToken().ToString();
				connectionPool.SetAutoRefreshToken(source.BoolValue());
				return "";
			}
			if(source.Is("KerberosMaxAuthRetryCount"))
			{
				if(source.IsQuery())
					return connectionPool.GetMaxAuthRetryCount().ToString();
				connectionPool.SetMaxAuthRetryCount(source.IntValue());
				return "";
			}
			if(source.Is("KerberosGSSChecksum"))
			{
				// These Kerberos settings are forwarded as text: a query sends the bare name and a
				// set sends name=value. Setting KerberosIntermediateTGSCount to 3 sends
				// "IntermediateTGSCount=3".
				if(source.IsQuery())
					return await connectionPool.ConfigAsync("GSSChecksum").ConfigureAwait(false);
				await connectionPool.ConfigAsync("GSSChecksum=" + source.StringValue()).ConfigureAwait(false);
				return "";
			}
			if(source.Is("KerberosIncludePAC"))
			{
				if(source.IsQuery())
					return await connectionPool.ConfigAsync("IncludePAC").ConfigureAwait(false);
				// Before forwarding, isValidated is set to true (the field the UseInternalKerberos
				// setting reports) and SetUseTcp(true) is called. Because bool.ToString is used,
				// the forwarded text reads "IncludePAC=True" or "IncludePAC=False".
				isValidated = true;
				connectionPool.SetUseTcp(true);
				await connectionPool.ConfigAsync("IncludePAC=" + source.BoolValue().ToString()).ConfigureAwait(false);
				return "";
			}
			if(source.Is("KerberosIntermediateTGSCount"))
			{
				if(source.IsQuery())
					return await connectionPool.ConfigAsync("IntermediateTGSCount").ConfigureAwait(false);
				await connectionPool.ConfigAsync("IntermediateTGSCount=" + source.IntValue().ToString()).ConfigureAwait(false);
				return "";
			}
			if(source.Is("KerberosIntermediateTGSKDCHosts"))
			{
				if(source.IsQuery())
					return await connectionPool.ConfigAsync("IntermediateTGSKDCHosts").ConfigureAwait(false);
				await connectionPool.ConfigAsync("IntermediateTGSKDCHosts=" + source.StringValue()).ConfigureAwait(false);
				return "";
			}
			if(source.Is("KerberosIntermediateTGSKDCPorts"))
			{
				if(source.IsQuery())
					return await connectionPool.ConfigAsync("IntermediateTGSKDCPorts").ConfigureAwait(false);
				await connectionPool.ConfigAsync("IntermediateTGSKDCPorts=" + source.IntValue().ToString()).ConfigureAwait(false);
				return "";
			}
			if(source.Is("KerberosIntermediateTGSRealms"))
			{
				if(source.IsQuery())
					return await connectionPool.ConfigAsync("IntermediateTGSRealms").ConfigureAwait(false);
				await connectionPool.ConfigAsync("IntermediateTGSRealms=" + source.StringValue()).ConfigureAwait(false);
				return "";
			}
			if(source.Is("RetryErrorCodes"))
			{
				// RetryErrorCodes keeps the raw, unconverted value in cookieDomain and returns it
				// unchanged on query.
				if(source.IsQuery())
					return cookieDomain;
				cookieDomain = source.RawValue();
				return "";
			}
			if(source.Is("UseIDNs"))
			{
				if(source.IsQuery())
					return isChunked.ToString();
				isChunked = source.BoolValue();
				return "";
			}
			if(source.Is("PreserveConnection"))
			{
				if(source.IsQuery())
					return pipelining.ToString();
				pipelining = source.BoolValue();
				return "";
			}
			if(source.Is("FireTransferForProxyAuthErrors"))
			{
				if(source.IsQuery())
					return isTimedOut.ToString();
				isTimedOut = source.BoolValue();
				return "";
			}
			if(source.Is("AlwaysFireStartTransfer"))
			{
				if(source.IsQuery())
					return isAuthenticating.ToString();
				isAuthenticating = source.BoolValue();
				return "";
			}
			if(source.Is("UsePlatformDeflate"))
			{
				if(source.IsQuery())
					return authState.GetUsePlatformDeflate().ToString();
				// Compression-related flags are held by authState, not by fields of this class.
				authState.SetUsePlatformDeflate(source.BoolValue());
				return "";
			}
			if(source.Is("CompressHTTPRequest"))
			{
				if(source.IsQuery())
					return authState.GetCompressRequest().ToString();
				authState.SetCompressRequest(source.BoolValue());
				return "";
			}
			if(source.Is("CalculateAuthorization"))
			{
				if(source.IsQuery())
					return useNagle.ToString();
				useNagle = source.BoolValue();
				return "";
			}
			if(source.Is("InBufferSize"))
			{
				// A set first applies the size to responseHeaderCollection. Queries and sets both
				// continue to the base handler, and its result is what the caller gets.
				if(!source.IsQuery())
					responseHeaderCollection.SetInBufferSize(source.IntValue());
				return await base.HandleRequestAsync(source).ConfigureAwait(false);
			}
			if(source.Is("HTTP2LocalWindowSize"))
			{
				if(source.IsQuery())
					return proxyHandler.GetLocalWindowSize().ToString();
				// The window size is stored only in proxyHandler; this class keeps no copy.
				proxyHandler.SetLocalWindowSize(source.IntValue());
				return "";
			}
			if(source.Is("ReuseDigest"))
			{
				if(source.IsQuery())
					return useAuthentication.ToString();
				useAuthentication = source.BoolValue();
				return "";
			}
			if(source.Is("HTTP2KeepaliveInterval"))
			{
				if(source.IsQuery())
					return proxyHandler.GetKeepaliveInterval().ToString();
				proxyHandler.SetKeepaliveInterval(source.IntValue());
				return "";
			}
			if(source.Is("FallBackToHttpProxy"))
			{
				if(source.IsQuery())
					return proxyEnabledByDefault.ToString();
				proxyEnabledByDefault = source.BoolValue();
				return "";
			}
			if(source.Is("Http3EnableQUICLogs"))
			{
				// A null cookieHandler throws MailException 702 before any query or set is looked
				// at, and the same check guards Http3QuicVersion.
				if(cookieHandler == null)
					throw new MailException(702, "Please set HTTPVersion to 3 before using the feature.");
				if(source.IsQuery())
					return cookieHandler.GetQuicLogsEnabled().ToString();
				cookieHandler.SetQuicLogsEnabled(source.BoolValue());
				return "";
			}
			if(source.Is("Http3QuicVersion"))
			{
				if(cookieHandler == null)
					throw new MailException(702, "Please set HTTPVersion to 3 before using the feature.");
				// Reports "2" only when the stored version equals the constant. Any other stored
				// value is reported as "1".
				if(source.IsQuery())
					return cookieHandler.GetQuicVersion() == QuicVersion2 ? "2" : "1";
				// Only 1 or 2 are accepted; a value such as 3 throws MailException 202. A value of
				// 1 is stored as 1 and a value of 2 is stored as the constant.
				if(source.IntValue() != 1 && source.IntValue() != 2)
					throw new MailException(202, "Invalid QUIC Version");
				cookieHandler.SetQuicVersion((int)(source.IntValue() == 1 ? 1L : QuicVersion2));
				return "";
			}
			if(source.Is("UseProxyAutoConfigURL"))
			{
				// UseProxyAutoConfigURL reads and writes keepAliveDefault directly.
				if(source.IsQuery())
					return keepAliveDefault.ToString();
				keepAliveDefault = source.BoolValue();
				return "";
			}
			if(source.Is("HTTPIPv4Only"))
			{
				if(source.IsQuery())
					return isHeaderSent.ToString();
				isHeaderSent = source.BoolValue();
				return "";
			}
			// The SSLNegotiated settings go to cookieHandler only while httpVersion equals
			// Http30Version. Under any other version they fall through to the base handler.
			if(httpVersion.Equals(Http30Version) &&
				(source.Is("SSLNegotiatedVersion") ||
				source.Is("SSLNegotiatedCipher") ||
				source.Is("SSLNegotiatedCipherEncAlg") ||
				source.Is("SSLNegotiatedCipherSuite") ||
				source.Is("SSLNegotiatedKeySize") ||
				source.Is("SSLNegotiatedKeyExchange") ||
				source.Is("SSLNegotiatedKeyExchangeSize")))
			{
				return await cookieHandler.ProcessOptionAsync(source).ConfigureAwait(false);
			}
			// Every name not handled above, plus query-only names sent as sets, ends here and
			// returns whatever the base handler produces.
			return await base.HandleRequestAsync(source).ConfigureAwait(false);
		}
	}
}
