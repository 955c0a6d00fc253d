using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Linq;

#pragma warning disable 1591
#if !CORECLR
#pragma warning disable 1573
#endif

namespace TlsHandshake {
	internal partial class XmppSession : TransferSession, IRemoteCommands
	{
		public async Task AuthenticateWithMechanismAsync(string mechanism)
		{
			await this.NotifyProgressAsync(2, "Authenticating using " + mechanism + ".", this.GetCancelToken()).ConfigureAwait(false);
			
			if(StringUtil.EqualsIgnoreCase(mechanism, SaslPlain)) {
				PlaibribeMexator plainAuth = new PlaibribeMexator();
				plainAuth.SetCipherType(1);
				String authentication = plainAuth.BuildCredentials(this.GetJid(), this.GetProxyUser(), this.password);
				await this.SendMechanismsAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + authentication + "</auth>", XmppSession.SaslOutcomeNames, XmppSession.SaslOutcomeNamespaces, false).ConfigureAwait(false);
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslDigestMd5)) {
				await this.SendAuthIqAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", NamespaceSasl, false).ConfigureAwait(false);
				
				DigestAuthenticator2 digestSession = new DigestAuthenticator2();
				digestSession.SetCipherType(1);
				digestSession.SetDigestUri("xmpp/" + this.GetServerName2());
				digestSession.ProcessChallenge(this.reader.GetText());
				String authentication = digestSession.BuildCredentials(this.GetUserName(), this.GetProxyUser(), this.password);
				await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + authentication.Replace("\r\n", "") + "</response>", XmppSession.SaslResultNames, XmppSession.SaslResultNamespaces, false).ConfigureAwait(false);
				
				if(this.MatchElement("challenge", NamespaceSasl)) {
					digestSession.ProcessChallenge(this.reader.GetText());
					this.proxyPassword = digestSession.GetServerAuth();
					await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", XmppSession.SaslOutcomeNames, XmppSession.SaslOutcomeNamespaces, false).ConfigureAwait(false);
				}
				
				digestSession = null;
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslNtlm)) {
				await this.SendAuthIqAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", NamespaceSasl, false).ConfigureAwait(false);
				
				while(this.MatchElement("challenge", NamespaceSasl)) {
					String cspnCh = this.reader.GetText();
					if(cspnCh.Equals("=")) {
						cspnCh = "";
					}
					
					String authentication = this.GenerateNtlmToken("NTLM", this.GetUserName(), this.GetProxyUser(), this.GetServerName2(), cspnCh);
					await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + authentication + "</response>", XmppSession.SaslStepNames, XmppSession.SaslStepNamespaces, false).ConfigureAwait(false);
				}
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslGssapi)) {
				String gssCtx = this.GetErrorMessage();
				if(gssCtx == null || gssCtx.Length == 0) {
					gssCtx = "XMPP/" + this.GetRemoteHost();
				}
				
				String authentication = this.GenerateNtlmToken("Kerberos", this.GetUserName(), this.GetProxyUser(), gssCtx, "");
				await this.SendAuthIqAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + authentication + "</auth>", "challenge", NamespaceSasl, false).ConfigureAwait(false);
				
				if(this.MatchElement("challenge", NamespaceSasl)) {
					await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", XmppSession.SaslChallengeNames, XmppSession.SaslChallengeNamespaces, false).ConfigureAwait(false);
					
					if(this.MatchElement("challenge", NamespaceSasl)) {
						String respBuf = this.reader.GetText();
						authentication = this.BuildSignedToken(respBuf, this.GetUserName());
						
						await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + authentication + "</response>", XmppSession.SaslChallengeNames, XmppSession.SaslChallengeNamespaces, false).ConfigureAwait(false);
					}
				}
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslFacebookPlatform)) {
				await this.SendAuthIqAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", NamespaceSasl, false).ConfigureAwait(false);
				
				var headers = new TextBuffer();
				headers.SetText(StringUtil.DecodeString(1, this.reader.GetText()));
				headers.TrimEnd('&');
				headers.AppendChar('&');
				headers.Append("access_token=");
				headers.Append(StringUtil.EncodeString(3, this.accessToken));
				headers.AppendChar('&');
				headers.Append("api_key=");
				headers.Append(StringUtil.EncodeString(3, this.apiKey));
				
				var headers2 = headers.GetText();
				String encodedResponse = StringUtil.EncodeString(1, headers2);
				await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + encodedResponse + "</response>", XmppSession.SaslOutcomeNames, XmppSession.SaslOutcomeNamespaces, false).ConfigureAwait(false);
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslMessengerOAuth2)) {
				await this.SendMechanismsAsync("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + this.accessToken + "</auth>", XmppSession.SaslOutcomeNames, XmppSession.SaslOutcomeNamespaces, false).ConfigureAwait(false);
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslExternal)) {
				await this.SendMechanismsAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringUtil.EncodeUtf8(1, this.GetJid()) + "</auth>", XmppSession.SaslOutcomeNames, XmppSession.SaslOutcomeNamespaces, false).ConfigureAwait(false);
			}
			else if(StringUtil.EqualsIgnoreCase(mechanism, SaslCramMd5)) {
				await this.SendMechanismsAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", XmppSession.SaslTerminalNames, XmppSession.SaslTerminalNamespaces, false).ConfigureAwait(false);
				
				while(this.MatchElement("challenge", NamespaceSasl)) {
					String challengeStr = this.reader.GetText();
					Byte[] hmacData = LicenseChecker.Empty;
					try {
						hmacData = CryptoProvider.ComputeHmac("hmacmd5", StringUtil.GetBytes(this.GetProxyUser()), StringUtil.FromBase64(challengeStr));
					} catch(Exception ex) {
						throw new MailException(ex);
					}
					
					String autResp = this.GetUserName() + " " + StringUtil.ToHex(hmacData);
					await this.SendMechanismsAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringUtil.ToBase64(StringUtil.GetBytes(autResp)) + "</response>", XmppSession.SaslTerminalNames, XmppSession.SaslTerminalNamespaces, false).ConfigureAwait(false);
				}
			}
			
			if(this.MatchElement("failure", NamespaceSasl)) {
				throw new MailException(ErrorNotSupported, "SASL authentication failed.");
			}
			
			if(this.MatchElement("success", NamespaceSasl)) {
				await this.NotifyProgressAsync(2, "SASL authentication succeeded. Reopening XML streams.", this.GetCancelToken()).ConfigureAwait(false);
				await this.AuthenticateAsync().ConfigureAwait(false);
				await this.StartSessionAsync().ConfigureAwait(false);
			}
			else {
				throw new MailException(ErrorInvalidResponse, "Invalid server response during SASL authentication.");
			}
		}
		
		public async Task SendRawXmlAsync(String xml)
		{
			await readLock.WaitAsync().ConfigureAwait(false);
			try {
				this.ResetIdleTimer();
				try {
					await plainStreamIn.WriteAsync(xml).ConfigureAwait(false);
				}
				finally {
					await plainStreamIn.FlushAsync().ConfigureAwait(false);
				}
				
				if(IsConnected3()) {
					TextBuffer logText = new TextBuffer();
					if(GetVerifyPeer()) {
						if(xml.StartsWith("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>", StringComparison.Ordinal)) {
							logText.SetText("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>******</auth>");
						}
						else { if(xml.Contains("<password>")) {
							logText.SetText(StringUtil.Substring(xml, 0, xml.IndexOf("<password>", StringComparison.Ordinal) + 10));
							logText.Append("******");
							logText.Append(StringUtil.SubstringFrom(xml, xml.IndexOf("</password>", StringComparison.Ordinal)));
						}}
					}
					
					await NotifyProgressAsync(0, logText.GetLength() == 0 ? xml : logText.GetText(), this.GetCancelToken()).ConfigureAwait(false);
					
					ResponseText = "";
					if(tlsState != null) {
						await WriteAsync2(tlsState.Encrypt(textEncoding.GetBytes(xml))).ConfigureAwait(false);
					}
					else {
						await WriteAsync2(textEncoding.GetBytes(xml)).ConfigureAwait(false);
					}
				}
			}
			finally { readLock.Release(); }
		}
	}
}
#pragma warning restore 1573, 1591
