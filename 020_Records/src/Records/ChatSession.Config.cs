/*
 * Answers named get and set configuration requests for a chat session. ConfigAsync checks the
 * request name against one setting after another, and the first match wins. A get returns the
 * current value as text, and a set parses the value, stores it and returns an empty string. Names
 * it does not handle, and set requests for names that only support get, go on to ResolveHostAsync.
 * Firewall settings live in an authInfo object that is created the first time any firewall setting
 * is touched. The small helpers below poll the connection until a timeout budget runs out, close
 * it, reset its handshake state, or receive with a wait that depends on IdleTimeout.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace Records {
	internal partial class ChatSession : ClientBase, IClient {
		/// <summary>
		/// Each branch reads or writes one backing value, so the order of the checks only matters
		/// where a branch has no set path. For CurrentNTLMUser, KerberosLog, NegotiateLog,
		/// RemoteHostIP and the SSLNegotiated names, a set request has no return in its branch. It
		/// falls through every later check and ends at ResolveHostAsync.
		/// </summary>
		private async Task<string> ConfigAsync(ReadRequest request) {
			if (request.IsName("Domain")) {
				if (request.IsGet()) return authTarget;
				// Stored from GetRawValue, while most text settings below use GetValue. The two
				// readers are not interchangeable when a branch is changed.
				authTarget = request.GetRawValue();
				return "";
			}
			
			if (request.IsName("ShareLocalPort")) {
				// state is cast to ConnectionBase here to reach the share-port accessors, which
				// the RecvBufferSize branch reaches without a cast.
				if (request.IsGet()) return ((ConnectionBase)state).GetShareLocalPort().ToString() ?? "";
				((ConnectionBase)state).SetShareLocalPort(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("LocalHost")) {
				if (request.IsGet()) return GetLocalHost();
				SetLocalHost(request.GetValue());
				return "";
			}
			
			if (request.IsName("LocalPort")) {
				if (request.IsGet()) return GetLocalPort().ToString() ?? "";
				SetLocalPort(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("FirewallData")) {
				// The stored bytes are turned into text with TextHelper.FromBytes, and a set turns
				// the raw text back with ToBytes. A value read here can be written back through
				// the same pair.
				if (request.IsGet()) return TextHelper.FromBytes(GetCertBytes());
				SetCertBytes(TextHelper.ToBytes(request.GetRawValue()));
				return "";
			}
			
			if (request.IsName("FirewallListener")) {
				if (request.IsGet()) return GetRenegotiating().ToString() ?? "";
				SetRenegotiate2(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("SingleLineMode")) {
				if (request.IsGet()) return GetSingleLineMode().ToString() ?? "";
				SetHalted(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("TcpNoDelay")) {
				if (request.IsGet()) return IsSessionResumed().ToString() ?? "";
				SetSessionResume(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("InBufferSize")) {
				if (request.IsGet()) return GetHeartbeatMode().ToString() ?? "";
				SetHeartbeatMode(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("OutBufferSize")) {
				if (request.IsGet()) return GetSignatureAlgorithm().ToString() ?? "";
				SetSignatureAlgorithm(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("MaxLineLength")) {
				if (request.IsGet()) return GetWindowSize().ToString() ?? "";
				SetWindowSize(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("UseHTTPPolicyFileMethod")) {
				if (request.IsGet()) return CanRenegotiate().ToString() ?? "";
				SetRenegotiate(request.GetBoolValue());
				return "";
			}
			
			// Both names read and write the same isLogging field, so setting either one changes
			// what a get of the other returns.
			if (request.IsName("hf13FireConnectionStatusFromMainThread") || request.IsName("SynchronizeConnectionStatusEvent")) {
				if (request.IsGet()) return isLogging.ToString() ?? "";
				isLogging = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("HF12FireFromMasterThread")) {
				if (request.IsGet()) return GetFireFromMainThread().ToString() ?? "";
				SetFireFromMainThread(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("UseIPv6")) {
				// UseIPv6 accepts two kinds of input on set, while a get always reports
				// GetUseIPv6.
				if (request.IsGet()) {
					return GetUseIPv6().ToString() ?? "";
				} else if (request.GetValue().Trim().Equals(2.ToString() ?? "") || request.GetValue().Trim().Equals(3.ToString() ?? "")) {
					SetIPVersionMode(request.GetIntValue());
				} else {
					SetUseIPv6(request.GetBoolValue());
				}
				
				return "";
			}
			
			if (request.IsName("MaxTransferRate")) {
				if (request.IsGet()) return GetDateTicks().ToString() ?? "";
				SetDateTicks(request.GetLongValue());
				return "";
			}
			
			if (request.IsName("RaiseProxyReadErrors")) {
				if (request.IsGet()) return useSystemProxy.ToString() ?? "";
				useSystemProxy = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("RecvBufferSize")) {
				// state is already typed as TcpConnection, so the buffer accessors are called on
				// it without a cast.
				TcpConnection d = state;
				if (request.IsGet()) return d.GetRecvBufferLength().ToString() ?? "";
				d.SetRecvBufferSize(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("IgnoreResetErrors")) {
				if (request.IsGet()) return ((ConnectionBase)state).GetIgnoreResetErrors().ToString() ?? "";
				((ConnectionBase)state).SetIgnoreResetErrors(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("Blocking")) {
				if (request.IsGet()) return state.IsBlocking().ToString() ?? "";
				state.SetBlocking(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("ForceDisconnectOnSSLExpiredContext")) {
				if (request.IsGet()) return IsReadable().ToString() ?? "";
				SetWritable(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("CertChainFlags")) {
				if (request.IsGet()) return ProxyPortCache.ToString() ?? "";
				ProxyPortCache = request.GetIntValue();
				return "";
			}
			
			if (request.IsName("GracefullyShutDownSSL")) {
				if (request.IsGet()) return state.GetGracefulSslShutdown().ToString() ?? "";
				state.SetGracefulSslShutdown(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("SSLAlgorithmList")) {
				// SSLAlgorithmList and SSLEnabledCipherSuites use the same getter and setter, so
				// they act as two names for one value.
				if (request.IsGet()) return GetAllowedHosts();
				SetCipherSuites(request.GetRawValue());
				return "";
			}
			
			if (request.IsName("SSLSecurityFlags")) {
				if (request.IsGet()) return GetReceiveBufferSize().ToString() ?? "";
				SetSecurityFlags(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("CurrentNTLMUser")) {
				// This branch is get-only and returns an empty string when no authenticator exists
				// yet. A set request falls through to the later checks.
				if (request.IsGet()) {
					return authenticator == null ? "" : authenticator.GetCurrentUser();
				}
			}
			
			if (request.IsName("TLS12SignatureAlgorithms")) {
				if (request.IsGet()) return SignatureAlgorithms;
				// The value is stored only after ClientHandshake.ValidateTls12SignatureAlgorithms
				// returns. If that call throws, SignatureAlgorithms keeps its previous value.
				SignatureAlgorithms = ClientHandshake.ValidateTls12SignatureAlgorithms(request.GetValue());
				return "";
			}
			
			if (request.IsName("ALPNExtension")) {
				if (request.IsGet()) return clientCertPath;
				clientCertPath = request.GetValue();
				return "";
			}
			
			if (request.IsName("SSLExtensions")) {
				// Encoded with TextHelper.EncodeBytes on get and decoded with DecodeBytes on set,
				// so the two must stay a matching pair.
				if (request.IsGet()) return TextHelper.EncodeBytes(certBytes) ?? "";
				certBytes = TextHelper.DecodeBytes(request.GetValue());
				return "";
			}
			
			if (request.IsName("AllowWeakDHKeys")) {
				if (request.IsGet()) return isTrustedCert.ToString() ?? "";
				isTrustedCert = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("SSLIncludeCertChain")) {
				if (request.IsGet()) return GetIncludeCertChain().ToString() ?? "";
				SetIncludeCertChain(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("SSLEnabledCipherSuites")) {
				if (request.IsGet()) return GetAllowedHosts();
				SetCipherSuites(request.GetRawValue());
				return "";
			}
			
			if (request.IsName("ReuseSSLSession")) {
				if (request.IsGet()) return GetReuseSession().ToString() ?? "";
				SetReuseSession(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("SSLProvider")) {
				if (request.IsGet()) return GetSecurityProviderDisplay() ?? "";
				SetSecurityProviderOption(request.GetValue());
				return "";
			}
			
			if (request.IsName("SSLCipherStrength")) {
				if (request.IsGet()) return GetMaxRetries().ToString() ?? "";
				SetCipherStrength(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("SSLEnabledProtocols")) {
				if (request.IsGet()) return GetSocketFlags().ToString() ?? "";
				SetSocketFlags(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("SSLClientMode")) {
				if (request.IsGet()) return GetClientMode().ToString() ?? "";
				SetClientMode(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("SSLKeyLogFile")) {
				if (request.IsGet()) return sniHostName;
				sniHostName = request.GetValue();
				return "";
			}
			
			if (request.IsName("UseDefaultCredentials")) {
				if (request.IsGet()) return GetUseDefaultCredentials().ToString() ?? "";
				SetUseDefaultCredentials(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("AcceptAnyServerCert")) {
				if (request.IsGet()) return GetSkipCheck().ToString() ?? "";
				SetAcceptAnyServerCert(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("SSLEnableRenegotiation")) {
				if (request.IsGet()) return GetEnableRenegotiation().ToString() ?? "";
				SetEnableRenegotiation(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("ExtendedProtection")) {
				if (request.IsGet()) return requireClientAuth.ToString() ?? "";
				requireClientAuth = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("FirewallAutoDetect")) {
				// authInfo is created here even for a get. Reading any firewall setting therefore
				// leaves a default FirewallSettings in place, and IdleCheckLoopAsync then consults
				// its connection state.
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetAutoDetect().ToString() ?? "";
				authInfo.SetAutoDetect(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("FirewallType")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetFirewallType().ToString() ?? "";
				authInfo.SetFirewallType(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("FirewallHost")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetHost();
				authInfo.SetHost(request.GetValue());
				return "";
			}
			
			if (request.IsName("FirewallPort")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetPort().ToString() ?? "";
				authInfo.SetPort(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("FirewallUser")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetUser();
				authInfo.SetUser(request.GetValue());
				return "";
			}
			
			if (request.IsName("FirewallPassword")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetPassword();
				authInfo.SetPassword(request.GetValue());
				return "";
			}
			
			if (request.IsName("FirewallTunnelDigestAuthURI")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetTarget();
				authInfo.SetTarget(request.GetRawValue());
				return "";
			}
			
			if (request.IsName("FirewallAuthorization")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				if (request.IsGet()) return authInfo.GetAuthorization();
				authInfo.SetAuthorization(request.GetValue());
				return "";
			}
			
			if (request.IsName("FirewallTunnelAuthScheme")) {
				if (authInfo == null) {
					authInfo = new FirewallSettings();
				}
				
				// The scheme is not stored on its own. It is derived from, and written to, the
				// same firewall type that FirewallType exposes.
				if (request.IsGet()) {
					// On get, type 8 reports 1, type 4 reports 4, type 5 reports 5, and every
					// other type reports 3.
					if (authInfo.GetFirewallType() == 8) {
						return 1.ToString() ?? "";
					} else if (authInfo.GetFirewallType() == 4) {
						return 4.ToString() ?? "";
					} else if (authInfo.GetFirewallType() == 5) {
						return 5.ToString() ?? "";
					} else {
						return 3.ToString() ?? "";
					}
				} else {
					// On set, the mapping runs the other way: 3 becomes type 1, 1 becomes 8, and 4
					// and 5 stay as they are. Setting 3 and then reading back gives 3, because
					// type 1 falls into the default branch of the get.
					int w = request.GetIntValue();
					if (w == 3) {
						authInfo.SetFirewallType(1);
					} else if (w == 1) {
						authInfo.SetFirewallType(8);
					} else if (w == 4) {
						authInfo.SetFirewallType(4);
					} else if (w == 5) {
						authInfo.SetFirewallType(5);
					} else {
						// Any other code throws before the type is changed, so the firewall type
						// stays as it was. authInfo may still have just been created above.
						throw new TlsException(202, "Invalid FirewallTunnelAuthScheme value(" + w + ")");
					}
					
					return "";
				}
			}
			
			if (request.IsName("CloseStreamAfterTransfer")) {
				if (request.IsGet()) return AutoReconnect.ToString() ?? "";
				AutoReconnect = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("UseSystemSSPI")) {
				if (request.IsGet()) return allowInsecure.ToString() ?? "";
				allowInsecure = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("KerberosSPN")) {
				if (request.IsGet()) return LastSessionText;
				LastSessionText = request.GetValue();
				return "";
			}
			
			if (request.IsName("TCPKeepAlive")) {
				if (request.IsGet()) return HasAlert().ToString() ?? "";
				SetAlertOnClose(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("KeepAliveTime")) {
				if (request.IsGet()) return GetCompressionMethod().ToString() ?? "";
				SetCompressionMethod(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("KeepAliveInterval")) {
				if (request.IsGet()) return GetMaxFragmentLength().ToString() ?? "";
				SetMaxFragmentLength(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("LingerTime")) {
				if (request.IsGet()) return GetCipherSuite().ToString() ?? "";
				SetProtocolVersion(request.GetIntValue());
				return "";
			}
			
			if (request.IsName("Linger")) {
				if (request.IsGet()) return IsCertificateRequested().ToString() ?? "";
				SetVerifyPeer(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("NoLMResponseNTLMv1")) {
				if (request.IsGet()) return useCredentials.ToString() ?? "";
				useCredentials = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("UseNTLMV2")) {
				if (request.IsGet()) return GetUseNtlmV2().ToString() ?? "";
				SetUseNtlmV2(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("KerberosKDC")) {
				if (request.IsGet()) return sessionId;
				sessionId = request.GetValue();
				return "";
			}
			
			if (request.IsName("KerberosLog") || request.IsName("NegotiateLog")) {
				// Get-only branch shared by two names. It returns the authenticator's log, or an
				// empty string when there is no authenticator.
				if (request.IsGet()) {
					return authenticator == null ? "" : authenticator.GetLog();
				}
			}
			
			if (request.IsName("HTTPErrorEncoding")) {
				if (request.IsGet()) return DefaultEncoding;
				DefaultEncoding = request.GetValue();
				return "";
			}
			
			if (request.IsName("ConnectionTimeout")) {
				if (request.IsGet()) return timeoutSeconds.ToString() ?? "";
				timeoutSeconds = request.GetIntValue();
				return "";
			}
			
			if (request.IsName("CACertFilePaths")) {
				// A null CaBundlePaths is reported as an empty string rather than null.
				if (request.IsGet()) return CaBundlePaths ?? "";
				CaBundlePaths = request.GetRawValue();
				return "";
			}
			
			if (request.IsName("TLS13SignatureAlgorithms")) {
				if (request.IsGet()) return SignatureSchemes;
				SignatureSchemes = ClientHandshake.ValidateTls13SignatureAlgorithms(request.GetValue());
				return "";
			}
			
			if (request.IsName("TLS13KeyShareGroups")) {
				if (request.IsGet()) return DefaultGroups;
				// Both TLS 1.3 group lists are validated with the flag set to true, and the TLS
				// 1.2 list below with false. Moving a setting between these branches changes which
				// check it gets.
				DefaultGroups = ClientHandshake.ValidateSupportedGroups(request.GetValue(), true);
				return "";
			}
			
			if (request.IsName("TLS13SupportedGroups")) {
				if (request.IsGet()) return KeyExchangeGroups;
				KeyExchangeGroups = ClientHandshake.ValidateSupportedGroups(request.GetValue(), true);
				return "";
			}
			
			if (request.IsName("TLS12SupportedGroups")) {
				if (request.IsGet()) return ECDHECurves;
				ECDHECurves = ClientHandshake.ValidateSupportedGroups(request.GetValue(), false);
				return "";
			}
			
			if (request.IsName("LogSSLPackets")) {
				if (request.IsGet()) return allowInsecure2.ToString() ?? "";
				allowInsecure2 = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("SSLDebugEnabled")) {
				if (request.IsGet()) return ignoreHostMismatch.ToString() ?? "";
				ignoreHostMismatch = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("ProxyExceptionsList")) {
				if (request.IsGet()) return GetProxyExceptions();
				SetProxyExceptions(request.GetRawValue());
				return "";
			}
			
			if (request.IsName("MaskSensitiveData") || request.IsName("MaskSensitive")) {
				if (request.IsGet()) return GetMaskSensitive().ToString() ?? "";
				SetMaskSensitive(request.GetBoolValue());
				return "";
			}
			
			if (request.IsName("AllowPlatformAES")) {
				if (request.IsGet()) return verifyPeer.ToString() ?? "";
				verifyPeer = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("ReduceMemoryAllocation")) {
				if (request.IsGet()) return UseInternalSecurityApi.ToString() ?? "";
				UseInternalSecurityApi = request.GetBoolValue();
				return "";
			}
			
			// The two CA names share serverCertPath, and the next pair shares serverKeyPath.
			if (request.IsName("CACerts") || request.IsName("SSLCACerts")) {
				if (request.IsGet()) return serverCertPath;
				serverCertPath = request.GetRawValue();
				return "";
			}
			
			if (request.IsName("SSLServerCACerts") || request.IsName("SSLClientCACerts")) {
				if (request.IsGet()) return serverKeyPath;
				serverKeyPath = request.GetRawValue();
				return "";
			}
			
			if (request.IsName("SSLExcludedCACerts")) {
				// These settings live on SessionInfo rather than on fields of this class.
				if (request.IsGet()) return SessionInfo.ExcludedCaCerts;
				SessionInfo.ExcludedCaCerts = request.GetRawValue();
				return "";
			}
			
			if (request.IsName("CheckCRL") || request.IsName("SSLCheckCRL")) {
				if (request.IsGet()) return SessionInfo.CrlCheck.ToString() ?? "";
				SessionInfo.CrlCheck = request.GetIntValue();
				return "";
			}
			
			if (request.IsName("CheckOCSP") || request.IsName("SSLCheckOCSP")) {
				if (request.IsGet()) return SessionInfo.OcspCheck.ToString() ?? "";
				SessionInfo.OcspCheck = request.GetIntValue();
				return "";
			}
			
			if (request.IsName("RemoteHostIP")) {
				// Get-only: the remote address is returned on get, and a set falls through.
				if (request.IsGet()) return GetRemoteAddress();
			}
			
			// The negotiated-session names below answer only gets. A set for any of them finds no
			// match here and reaches ResolveHostAsync.
			if (request.IsGet()) {
				if (request.IsName("SSLNegotiatedVersion") || request.IsName("SSLNegotiatedCipher") || request.IsName("SSLNegotiatedCipherEncAlg") || request.IsName("SSLNegotiatedCipherSuite") || request.IsName("SSLNegotiatedKeySize") || request.IsName("SSLNegotiatedKeyExchange") || request.IsName("SSLNegotiatedKeyExchangeSize")) {
					Hashtable w = null;
					// The negotiated info is read only when state exists. A missing state or a
					// null table both produce an empty string.
					if (state != null) w = ((ConnectionBase)state).GetNegotiatedInfo();
					
					if (w == null) return "";
					// SSLNegotiatedCipherEncAlg has no entry of its own. It returns the
					// SSLNegotiatedCipher entry when that key exists, and otherwise falls to the
					// general lookup.
					if (request.IsName("SSLNegotiatedCipherEncAlg") && w.ContainsKey("SSLNegotiatedCipher")) {
						return (string)AddressResolver.GetEntry(w, "SSLNegotiatedCipher");
					}
					
					// The other names are looked up with the request name itself as the key, and a
					// missing key gives an empty string instead of an error.
					if (!w.ContainsKey(request.GetName())) {
						return "";
					} else return (string)AddressResolver.GetEntry(w, request.GetName());
				}
			}
			
			if (request.IsName("IgnoreUnsupportedTLSVersions")) {
				if (request.IsGet()) return tls13Fallback.ToString() ?? "";
				tls13Fallback = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("SSLUseExtendedMasterSecret")) {
				if (request.IsGet()) return SessionInfo.UseExtendedMasterSecret.ToString() ?? "";
				SessionInfo.UseExtendedMasterSecret = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("SSLRequireReuseSSLSession")) {
				if (request.IsGet()) return SessionInfo.RequireSessionReuse.ToString() ?? "";
				SessionInfo.RequireSessionReuse = request.GetBoolValue();
				return "";
			}
			
			if (request.IsName("MaxEarlyDataSize")) {
				if (request.IsGet()) return SessionInfo.MaxEarlyDataSize.ToString() ?? "";
				SessionInfo.MaxEarlyDataSize = request.GetIntValue();
				return "";
			}
			
			// Reached for every name not handled above, and for set requests on get-only names.
			return await ResolveHostAsync(request);
		}
		
		private async Task IdleCheckLoopAsync() {
			// The budget in milliseconds is the timeout multiplied by TimeoutScale. If
			// TimeoutScale were 1000, a timeout of 5 would give 5000 ms, which is at most 250
			// passes of 20 ms. A timeout of 0 skips the loop entirely.
			int remainingMs = GetTimeout() * TimeoutScale;
			// The loop also keeps running while only the firewall side reports a connection, as
			// long as authInfo exists.
			while (remainingMs > 0 && (IsConnected() || authInfo != null && authInfo.GetIsConnected())) {
				await AddressResolver.DelayAsync(syncRoot, 20);
				// The budget is reduced by the nominal 20 ms delay, not by the time actually
				// elapsed.
				remainingMs -= 20;
				// The connection is polled and the queue drained only when running on
				// OwnerContext. In any other context a pass only waits and spends budget.
				if (object.ReferenceEquals(AddressResolver.GetCurrentContext(), OwnerContext)) {
					// Poll runs under syncRoot, the same object passed to DelayAsync, while the
					// queue is drained after the lock is released.
					lock (syncRoot) {
						((ConnectionBase)state).Poll();
					}
					
					await messageQueue.DrainAsync();
				}
			}
		}
		
		private async Task ConnectionWaitAsync() {
			// Waiting here only means closing: the method awaits CloseAsync and does nothing else.
			await CloseAsync();
		}
		
		private async Task ResetCounterAsync() {
			// The connection state is reset first, and handshakeStep returns to 0 only after that
			// completes. If ResetAsync throws, the step counter keeps its old value.
			await state.ResetAsync();
			handshakeStep = 0;
		}
		
		private async Task TimeoutWaitAsync() {
			// With a nonzero IdleTimeout, the receive uses PollInterval as its wait; otherwise it
			// uses a fixed 20.
			await ReceiveAsync(IdleTimeout != 0L ? PollInterval : 20);
		}
	}
}
