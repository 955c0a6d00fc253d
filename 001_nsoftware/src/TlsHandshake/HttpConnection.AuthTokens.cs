/*
 * Obtains a WS-Trust security context token over SOAP, either by a Kerberos/SPNEGO exchange
 * (ComputeAuthTokenAsync) or by a two-leg NTLM exchange (GetNtlmTokenAsync). Each method builds a
 * RequestSecurityToken envelope around a client token, sends it through SetBody and
 * RespondToChallengeAsync, then reads the reply from GetRequestBody into a DocumentLoader. Fields
 * read from the reply are joined with semicolons into one result string. The two Fire helpers
 * forward TLS events to logSink only when one is attached.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading.Tasks;
using nsoftware.Async.BribeNex;

namespace TlsHandshake {
	internal partial class HttpConnection : TransferSession {

		/// <summary>
		/// Configures an ErrorText context from this connection and connectionPool, sends one
		/// SPNEGO token, and returns "key;tokenAttr;identifier;expires;responseAttr" built from a
		/// single server reply.
		/// </summary>
		public async Task<string> ComputeAuthTokenAsync()
			{
				// The loader must build a DOM so that ValidateXPath can later select nodes in the
				// reply.
				DocumentLoader document = new DocumentLoader(null, _pMe);
				document.SetBuildDom(true);

				requestBody = " application/soap+xml; charset=utf-8";

				ErrorText context = new ErrorText(null, new object());
				// The principal falls back to "HTTP/" plus hostName when _Hch reports true for the
				// GetErrorMessage value, so host "srv1" gives "HTTP/srv1".
				string servicePrincipal = GetErrorMessage();
				if(StringUtil._Hch(servicePrincipal))
					servicePrincipal = "HTTP/" + hostName;
				context._SZg(servicePrincipal);

				// caFile takes precedence over hostName for this setting; hostName is used only
				// when _Hch reports true for caFile.
				if(!StringUtil._Hch(caFile))
					context._dpb(caFile);
				else
					context._dpb(hostName);
				context._HuI(charset);
				context._5hH(userAgentValue);
				// Each pool value is copied into the context only when present (non-zero for
				// _oqj), so context defaults stay in place otherwise.
				if(!StringUtil._Hch(connectionPool._VaH()))
					context._bsA(connectionPool._VaH());
				if(!StringUtil._Hch(connectionPool._4lA()))
					context._x7i(connectionPool._4lA());
				if(!StringUtil._Hch(connectionPool._knI()))
					context._j2j(connectionPool._knI());
				if(connectionPool._oqj() != 0)
					context._h9B(connectionPool._oqj());
				if(!StringUtil._Hch(connectionPool._Jvi()))
					context._ptd(connectionPool._Jvi());

				// KerberosEncryptionTypes is passed on in both branches; the pool's GSSChecksum is
				// forwarded only when _Hch reports false for it.
				if(!StringUtil._Hch(await connectionPool._YZf("GSSChecksum").ConfigureAwait(false)))
				{
					await context._YZf("GSSChecksum=" + await connectionPool._YZf("GSSChecksum").ConfigureAwait(false)).ConfigureAwait(false);
					await context._YZf("KerberosEncryptionTypes=" + await connectionPool._YZf("KerberosEncryptionTypes").ConfigureAwait(false)).ConfigureAwait(false);
				}
				else
				{
					await context._YZf("KerberosEncryptionTypes=" + await connectionPool._YZf("KerberosEncryptionTypes").ConfigureAwait(false)).ConfigureAwait(false);
				}

				context._urj(connectionPool._FbE());
				context._YFD(connectionPool._MOg());

				const int GSS_C_MUTUAL_FLAG = 2, GSS_C_REPLAY_FLAG = 4, GSS_C_SEQUENCE_FLAG = 8, GSS_C_CONF_FLAG = 16, GSS_C_INTEG_FLAG = 32;
				// 24-byte checksum: a 4-byte length field at offset 0 holding 16, then 16 zero
				// bytes at offsets 4 to 19, then a 4-byte flags field at offset 20.
				byte[] checksum = new byte[8 + 8 + 8];
				StringUtil._CsF(16L, checksum, 0, 4);
				// The five flags OR together to 2 + 4 + 8 + 16 + 32 = 62.
				StringUtil._CsF(GSS_C_CONF_FLAG | GSS_C_INTEG_FLAG | GSS_C_MUTUAL_FLAG | GSS_C_REPLAY_FLAG | GSS_C_SEQUENCE_FLAG, checksum, 20, 4);
				await context._YZf("GSSChecksum=" + StringUtil._uxe(checksum)).ConfigureAwait(false);
				// _QRg is awaited only after every setting and the checksum have been passed, and
				// before _GYI supplies the data for the initial token.
				await context._QRg().ConfigureAwait(false);

				string token, messageId;
				token = StringUtil._FXI(StringUtil._TdC(BuildInitialToken(context._GYI()), false));
				messageId = StringUtil._GFi();
				// Two separate values: messageId goes in the WS-Addressing header, contextId in
				// the Context attribute as "uuid-<contextId>-1".
				string contextId = StringUtil._GFi();

				string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">";
				envelope += "  <s:Header>";
				envelope += "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>";
				envelope += "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>";
				envelope += "    <a:ReplyTo>";
				envelope += "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>";
				envelope += "    </a:ReplyTo>";
				envelope += "    <a:To s:mustUnderstand=\"1\">" + GetCurrentUrl() + "</a:To>";
				envelope += "  </s:Header>";
				envelope += "  <s:Body>";
				envelope += "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">";
				envelope += "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>";
				envelope += "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>";
				envelope += "      <t:KeySize>256</t:KeySize>";
				// The BinaryExchange element carries the client token, declared as SPNEGO and
				// Base64Binary.
				envelope += "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>";
				envelope += "    </t:RequestSecurityToken>";
				envelope += "  </s:Body></s:Envelope>";

				SetBody(_IqG._ysG(envelope));
				// After this request completes, the reply is read back through GetRequestBody and
				// decoded by _IqG._LzA.
				await RespondToChallengeAsync(2).ConfigureAwait(false);

				string response = _IqG._LzA(GetRequestBody());
				await document.WriteStringAsync(response).ConfigureAwait(false);

				// Paths use local names without namespace prefixes; each ValidateXPath selects the
				// node that the next GetNodeInnerText or GetAttributeList call reads.
				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/BinaryExchange");
				byte[] serverToken = StringUtil._djj(document.GetNodeInnerText());
				// The server's SPNEGO token goes through ParseNegotiateToken before the context
				// receives it as ParseAPRep, which precedes key decryption.
				await context._YZf("ParseAPRep=" + StringUtil._FXI(StringUtil._TdC(ParseNegotiateToken(serverToken), false))).ConfigureAwait(false);

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
				// The issued key comes back from the context as the first field of the result.
				string issuedKey = await context._YZf("DecryptIssuedKey=" + document.GetNodeInnerText()).ConfigureAwait(false);

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
				// Takes the first attribute of SecurityContextToken, so the element must carry at
				// least one attribute.
				string withToken = issuedKey + ";" + ((AttributeEntry2)document.GetAttributeList()[0]).GetValue();

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
				string withIdentifier = withToken + ";" + document.GetNodeInnerText();

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
				string withExpiry = withIdentifier + ";" + document.GetNodeInnerText();

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
				// For example key "k", attributes "a1" and "a2", identifier "id" and expiry "e"
				// give "k;a1;id;e;a2".
				string result = withExpiry + ";" + ((AttributeEntry2)document.GetAttributeList()[0]).GetValue();

				return result;
			}

		/// <summary>
		/// Runs an NTLM handshake as two SOAP round trips: a negotiate token with no challenge,
		/// then a response token built from the server's challenge; the issued key is decrypted by
		/// the NTLM context itself.
		/// </summary>
		public async Task<string> GetNtlmTokenAsync()
			{
				NtlmContext ntlm = new NtlmContext(false, false, false);

				ntlm._xZE(GetAllowRenegotiation());

				ntlm._2gG(true);

				DocumentLoader document = new DocumentLoader(null, _pMe);
				document.SetBuildDom(true);

				string token;
				// LicenseChecker.Empty stands where the server challenge goes in the later call,
				// producing the first message of the exchange.
				token = StringUtil._NrF(ntlm._beg("NTLM", charset, "", userAgentValue, "", LicenseChecker.Empty, null));

				string messageId, contextId;
				messageId = StringUtil._GFi();
				contextId = StringUtil._GFi();

				string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">";
				envelope += "  <s:Header>";
				envelope += "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>";
				envelope += "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>";
				envelope += "    <a:ReplyTo>";
				envelope += "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>";
				envelope += "    </a:ReplyTo>";
				envelope += "    <a:To s:mustUnderstand=\"1\">" + GetCurrentUrl() + "</a:To>";
				envelope += "  </s:Header>";
				envelope += "  <s:Body>";
				envelope += "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">";
				envelope += "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>";
				envelope += "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>";
				envelope += "      <t:KeySize>256</t:KeySize>";
				envelope += "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>";
				envelope += "    </t:RequestSecurityToken>";
				envelope += "  </s:Body></s:Envelope>";

				SetBody(_IqG._ysG(envelope));
				await RespondToChallengeAsync(2).ConfigureAwait(false);

				string response = _IqG._LzA(GetRequestBody());
				await document.WriteStringAsync(response).ConfigureAwait(false);

				// The first reply is a bare RequestSecurityTokenResponse, not the collection used
				// in the final reply.
				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
				byte[] challenge = StringUtil._djj(document.GetNodeInnerText());

				// Same call as the first token, now fed the server's challenge bytes.
				token = StringUtil._NrF(ntlm._beg("NTLM", charset, "", userAgentValue, "", challenge, null));

				// A fresh messageId per request, while contextId is reused so that the Context
				// attribute matches the first request.
				messageId = StringUtil._GFi();
				string answer = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">";
				answer += "  <s:Header>";
				// The second message uses the RSTR/Issue action and sends a
				// RequestSecurityTokenResponse, continuing the negotiation.
				answer += "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>";
				answer += "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>";
				answer += "    <a:ReplyTo>";
				answer += "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>";
				answer += "    </a:ReplyTo>";
				answer += "    <a:To s:mustUnderstand=\"1\">" + GetCurrentUrl() + "</a:To>";
				answer += "  </s:Header>";
				answer += "  <s:Body>";
				answer += "    <t:RequestSecurityTokenResponse Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">";
				answer += "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>";
				answer += "    </t:RequestSecurityTokenResponse>";
				answer += "  </s:Body></s:Envelope>";

				SetBody(_IqG._ysG(answer));
				await RespondToChallengeAsync(2).ConfigureAwait(false);

				string finalResponse = _IqG._LzA(GetRequestBody());
				// The loader already holds the first reply; ParseNextAsync runs before the final
				// reply is written into the same loader.
				await document.ParseNextAsync().ConfigureAwait(false);

				await document.WriteStringAsync(finalResponse).ConfigureAwait(false);

				// One flag, derived from userInfo and HttpsScheme through _f4b, is passed to _SFI
				// along with the encrypted key.
				bool[] flags = new bool[] { StringUtil._f4b(userInfo, HttpsScheme) };
				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
				byte[] encryptedKey = StringUtil._djj(document.GetNodeInnerText());
				// Unlike the Kerberos path, the key is decrypted by the NTLM context from the raw
				// CipherValue bytes.
				string issuedKey = StringUtil._NrF(ntlm._SFI(encryptedKey, 0, flags));

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
				// The remaining fields and their order match ComputeAuthTokenAsync, so both
				// methods return the same five-part layout.
				string withToken = issuedKey + ";" + ((AttributeEntry2)document.GetAttributeList()[0]).GetValue();

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
				string withIdentifier = withToken + ";" + document.GetNodeInnerText();

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
				string withExpiry = withIdentifier + ";" + document.GetNodeInnerText();

				document.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
				string result = withExpiry + ";" + ((AttributeEntry2)document.GetAttributeList()[0]).GetValue();

				return result;
			}
		/// <summary>
		/// Raises the server-certificate event with the current retry delay; nothing happens when
		/// logSink is null.
		/// </summary>
		async Task FireSslServerAuthenticationAsync(byte[] certificateData, string hostName, string protocolName, string certificateThumbprint, string reserved, bool[] policyFlags)
			{
				if(logSink != null) await logSink.FireSSLServerAuthentication(certificateData, hostName, protocolName, certificateThumbprint, policyFlags, GetRetryDelay()).ConfigureAwait(false);
			}
		/// <summary>
		/// Forwards a TLS status message to logSink with the current retry delay, skipped when no
		/// sink is attached.
		/// </summary>
		async Task FireSslStatusAsync(string statusMessage)
			{
				if(logSink != null) await logSink.FireSSLStatus(statusMessage, GetRetryDelay()).ConfigureAwait(false);
			}
	}
}
