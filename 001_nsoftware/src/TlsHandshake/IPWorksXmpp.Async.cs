/*
 * Runs SASL authentication on an XMPP stream for several mechanisms, writes outgoing text under a
 * lock, and sends error and presence stanzas. AuthenticateAsync picks a branch by mechanism and
 * trades auth, challenge and response elements through SendAndWaitAsync and SendAndExpectAsync.
 * After each wait it reads the server's last element through IsLastElement and Parser.GetText. A
 * shared check at the end turns that element into failure, success or an error. On success the
 * streams are reset and reopened. SetAvailabilityAsync keeps isAvailable in step with the presence
 * stanzas it sends.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal partial class XmppClient : ImapClientBase, IMailCommands
	{
		internal async Task AuthenticateAsync(string mechanism)
		{
			Log(2, "Authenticating using " + mechanism + ".");

			// Each branch leaves the server's last element in the parser for the shared check
			// below. A mechanism that matches no branch sends nothing, so the outcome rests on
			// whatever element was parsed last.
			if (ByteArrayUtil.AreEqual(mechanism, MechanismPlain)) {
				PlainResponse plain = new PlainResponse();
				// PLAIN puts its single encoded response inside the auth element and waits
				// directly for success or failure.
				string encoded = ByteArrayUtil.EncodeString(1, plain.ComputeResponse(GetAuthenticationIdentity(), GetPassword(), AuthorizationIdentity));
				await SendAndWaitAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + encoded + "</auth>", SuccessOrFailureNames, SuccessOrFailureNamespaces, false);
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismDigestMd5)) {
				// The server must answer the empty auth with a challenge, and that challenge's
				// text seeds the digest client.
				await SendAndExpectAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", SaslNamespace, false);

				DigestMd5Client digest = new DigestMd5Client();
				digest.SetMode(1);
				digest.SetDigestUri("xmpp/" + GetServerDomain());
				digest.SetChallenge(Parser.GetText());
				string response = digest.ComputeResponse(GetUser(), GetPassword(), AuthorizationIdentity);
				// Line breaks are stripped from the computed response before it is embedded. The
				// reply may be a further challenge or a final element.
				await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response.Replace("\r\n", "") + "</response>", DigestReplyNames, DigestReplyNamespaces, false);

				// A second challenge carries the server's auth value, which is stored in
				// ServerAuthResponse and acknowledged with an empty response.
				if (IsLastElement("challenge", SaslNamespace)) {
					digest.SetChallenge(Parser.GetText());
					ServerAuthResponse = digest.GetServerAuth();
					await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SuccessOrFailureNames, SuccessOrFailureNamespaces, false);
				}
				digest = null;
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismNtlm))
			{
				await SendAndExpectAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", SaslNamespace, false);

				// The loop keeps answering while the server sends challenges and ends once a wait
				// returns any other element.
				while (IsLastElement("challenge", SaslNamespace))
				{
					// A challenge whose text is "=" is passed to ComputeSspiToken as an empty
					// string.
					string challenge = Parser.GetText(); if (challenge.Equals("=")) challenge = ""; string token = ComputeSspiToken("NTLM", GetUser(), GetPassword(), GetServerDomain(), challenge);
					await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", NtlmReplyNames, NtlmReplyNamespaces, false);
				}
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismKerberos))
			{
				// A null or empty SPN falls back to "XMPP/" plus the remote host, so a host h
				// gives "XMPP/h".
				string spn = GetKerberosSpn(); if (spn == null || spn.Length == 0) spn = "XMPP/" + GetRemoteHost();
				string token = ComputeSspiToken("Kerberos", GetUser(), GetPassword(), spn, "");
				await SendAndExpectAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", SaslNamespace, false);
				if (IsLastElement("challenge", SaslNamespace)) {
					// The first challenge is answered with "=". Only a second challenge's text
					// goes to ComputeKerberosReply.
					await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", KerberosReplyNames, KerberosReplyNamespaces, false);
					if (IsLastElement("challenge", SaslNamespace)) {
						token = ComputeKerberosReply(Parser.GetText(), GetUser());
						await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", KerberosReplyNames, KerberosReplyNamespaces, false);
					}
				}
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismFacebook))
			{
				await SendAndExpectAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", SaslNamespace, false);
				// The response joins the decoded challenge, the access token and the API key with
				// '&'. The whole buffer is encoded before it is sent.
				IParseLogger buffer = new IParseLogger(); buffer.AppendBytes(ByteArrayUtil.Decode(1, Parser.GetText())); buffer.AppendSeparator('&'); buffer.AppendChar('&');
				buffer.AppendString("access_token="); buffer.AppendString(ByteArrayUtil.Encode(3, AccessToken)); buffer.AppendChar('&');
				buffer.AppendString("api_key="); buffer.AppendString(ByteArrayUtil.Encode(3, ApiKey));
				await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + ByteArrayUtil.Encode(1, buffer.ToBytes()) + "</response>", SuccessOrFailureNames, SuccessOrFailureNamespaces, false);
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismMessengerOAuth2)) {
				await SendAndWaitAsync("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + AccessToken + "</auth>", SuccessOrFailureNames, SuccessOrFailureNamespaces, false);
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismExternal)) {
				await SendAndWaitAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + ByteArrayUtil.EncodeString(1, GetAuthenticationIdentity()) + "</auth>", SuccessOrFailureNames, SuccessOrFailureNamespaces, false);
			}
			else if (ByteArrayUtil.AreEqual(mechanism, MechanismCramMd5))
			{
				// For each challenge, the base64-decoded text is hashed with HMAC-MD5 keyed by the
				// password. The reply is the user, a space and the hex digest, all base64-encoded.
				await SendAndWaitAsync("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", CramReplyNames, CramReplyNamespaces, false);
				while (IsLastElement("challenge", SaslNamespace)) {
					string challenge = Parser.GetText();
					byte[] hash = ByteArrays.Empty;
					try
					{
						KeyedHashAlgorithm hmac = HmacFactory.Create("hmacmd5");
						HmacFactory.SetKey(hmac, ByteArrayUtil.GetBytes(GetPassword()));
						hash = hmac.ComputeHash(ByteArrayUtil.FromBase64(challenge));
					}
					catch (Exception e) { throw new HandshakeException(e); }
					string reply = GetUser() + " " + ByteArrayUtil.ToHex(hash);
					await SendAndWaitAsync("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + ByteArrayUtil.ToBase64(ByteArrayUtil.GetBytes(reply)) + "</response>", CramReplyNames, CramReplyNamespaces, false);
				}
			}
			if (IsLastElement("failure", SaslNamespace))
				throw new HandshakeException(ErrorAuthenticationFailed, "SASL authentication failed.");
			else if (IsLastElement("success", SaslNamespace))
			{
				Log(2, "SASL authentication succeeded. Reopening XML streams.");
				// Streams are reset before OpenStreamsAsync, so the reopened stream starts fresh.
				ResetStreams();
				await OpenStreamsAsync();
			}
			else
				throw new HandshakeException(ErrorInvalidResponse, "Invalid server response during SASL authentication.");
		}

		internal async Task LockedSendAsync(string payload)
		{
			// The lock covers the whole send and the post-send work, and the finally block
			// releases it even when sending throws.
			await sendLock.WaitAsync();
			try {
				PrepareSend();
				try {
					await Transport.SendAsync(payload);
				}
				finally {
					// EndSend runs whether SendAsync succeeds or throws.
					Transport.EndSend();
				}

				// Logging and OnDataSentAsync run only if the connection survived the send. With a
				// compressor, the encoded payload is compressed first.
				if (IsConnected()) {
					Log(0, payload); pendingText = "";

					if (compressor != null)
					{
						byte[] data = await compressor.ProcessAsync(textEncoder.Encode(payload));
						await OnDataSentAsync(data);
					}
					else
						await OnDataSentAsync(textEncoder.Encode(payload));
				}
			}
			finally {
				sendLock.Release();
			}
		}

		internal async Task SendErrorIqAsync(string to, string id, string errorCondition)
		{
			string iq = "<iq from='" + GetFullJid() + "' to='" + SecurityElement.Escape(to) + "' id='" + SecurityElement.Escape(id) + "' type='error'>";
			// When errorCondition is null or empty, the iq is sent with no error child.
			if (errorCondition != null && errorCondition.Length > 0) {
				iq += "<error type='cancel'><";
				iq += errorCondition;
				iq += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}
			iq += "</iq>";
			await SendXmlAsync(iq);
		}

		internal async Task SendPresenceAsync()
		{
			// ShowValues is indexed by the current presence value.
			await SendXmlAsync("<presence><show>" + ShowValues[presence] + "</show><status>" + status + "</status></presence>");
		}

		internal async Task SetAvailabilityAsync(bool available)
		{
			// While disconnected or suppressed, no stanza is sent, but isAvailable is still
			// updated below.
			if (IsConnected() && !presenceSuppressed) {
				if (available) {
					await SendXmlAsync("<presence/>");
					await SetPresenceAsync(presence, status);
				}
				else if (isAvailable) {
					await SendXmlAsync("<presence type='unavailable'/>");
				}
			}
			isAvailable = available;
		}
	}
}
