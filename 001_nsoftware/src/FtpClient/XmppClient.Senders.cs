/*
 * Runs the SASL exchange for one chosen mechanism and sends the other outgoing XML for the
 * session. PendingSend sends auth and response elements and waits for the server after each one,
 * then reads currentElement to pick the next step. It ends by checking for failure or success, and
 * on success it resets and restarts the XML streams. SendLogin writes one raw request while
 * holding sendLock, runs the send hooks, logs the request with secrets masked, and compresses it
 * when a compressor is set. SendError and SendPresence build stanzas and hand them to SendXml.
 */
using System;
using System.Security;
using System.Threading.Tasks;

namespace FtpClient
{
    internal partial class XmppClient : ImapSessionBase, IFtpCommands
    {
        /// <summary>
        /// Chooses a branch by case-insensitive match on the mechanism. An unmatched mechanism
        /// sends nothing and falls through to the final checks, which throw unless currentElement
        /// already holds a success element.
        /// </summary>
        private async Task PendingSend(string mechanism)
        {
            Log(2, "Authenticating using " + mechanism + ".");

            if (StringUtil.EqualsIgnoreCase(mechanism, MechanismPlain))
            {
                PlainSasl plain = new PlainSasl();
                plain.SetFormat(1);
                string token = plain.CreateResponse(GetLoginName(), GetPassword(), authorizationId);
                await SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + token + "</auth>", SaslResultElements, SaslResultNamespaces, false);
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismDigestMd5))
            {
                // DIGEST-MD5 starts with an empty auth element and waits for a challenge before
                // any response is built.
                await SendAndExpectElement("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", SaslNamespace, false);

                DigestMd5Sasl digestSession = new DigestMd5Sasl();
                digestSession.SetFormat(1);
                digestSession.SetDigestUri("xmpp/" + GetDomain());
                // The server's challenge content must be processed before CreateResponse is called
                // on the same session object.
                digestSession.ProcessChallenge(currentElement.GetContent());
                string response = digestSession.CreateResponse(GetUser(), GetPassword(), authorizationId);
                // Line breaks are removed from the response so it fits inside one element body.
                await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response.Replace("\r\n", "") + "</response>", DigestResponseElements, DigestResponseNamespaces, false);

                // A second challenge is fed to the same session, its rspauth value is kept in
                // digestRspAuth, and it is answered with an empty response. After that a success
                // or failure element is expected.
                if (IsElement("challenge", SaslNamespace))
                {
                    digestSession.ProcessChallenge(currentElement.GetContent());
                    digestRspAuth = digestSession.GetRspAuth();
                    await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslResultElements, SaslResultNamespaces, false);
                }
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismNtlm))
            {
                await SendAndExpectElement("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", SaslNamespace, false);

                // The loop runs for as long as the server keeps sending challenges and answers
                // each one with a new token. It stops at the first element that is not a
                // challenge.
                while (IsElement("challenge", SaslNamespace))
                {
                    string challenge = currentElement.GetContent();
                    // In XMPP SASL "=" marks empty content, so it becomes an empty challenge
                    // before the token is computed.
                    if (challenge.Equals("="))
                    {
                        challenge = "";
                    }
                    string token = GetSecurityToken("NTLM", GetUser(), GetPassword(), GetDomain(), challenge);
                    await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", NtlmResponseElements, NtlmResponseNamespaces, false);
                }
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismGssapi))
            {
                string spn = GetKerberosSpn();
                // A null or empty configured SPN falls back to "XMPP/" followed by the remote host
                // name.
                if (spn == null || spn.Length == 0)
                {
                    spn = "XMPP/" + GetRemoteHost();
                }
                string token = GetSecurityToken("Kerberos", GetUser(), GetPassword(), spn, "");
                await SendAndExpectElement("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", SaslNamespace, false);

                if (IsElement("challenge", SaslNamespace))
                {
                    // The first challenge after the initial GSSAPI token is answered with "=", an
                    // empty response. If another challenge follows, its content goes through
                    // GetKerberosWrapResponse and the result is sent.
                    await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", GssapiResponseElements, GssapiResponseNamespaces, false);

                    if (IsElement("challenge", SaslNamespace))
                    {
                        token = GetKerberosWrapResponse(currentElement.GetContent(), GetUser());
                        await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", GssapiResponseElements, GssapiResponseNamespaces, false);
                    }
                }
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismFacebookPlatform))
            {
                await SendAndExpectElement("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", SaslNamespace, false);

                // The body starts from the processed challenge text. Trailing '&' characters are
                // trimmed so exactly one separator comes before the added parameters. For example,
                // text "a=1&" becomes "a=1&access_token=…&api_key=…".
                BodyBuilder body = new BodyBuilder();
                body.AppendText(StringUtil.Decode(1, currentElement.GetContent()));
                body.TrimEnd('&');
                body.AppendChar('&');
                body.Append("access_token=");
                body.Append(StringUtil.Substring(3, accessToken));
                body.AppendChar('&');
                body.Append("api_key=");
                body.Append(StringUtil.Substring(3, apiKey));
                await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringUtil.Substring(1, body.Build()) + "</response>", SaslResultElements, SaslResultNamespaces, false);
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismMessengerOAuth2))
            {
                await SendAndExpect("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + accessToken + "</auth>", SaslResultElements, SaslResultNamespaces, false);
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismExternal))
            {
                await SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringUtil.Encode(1, GetLoginName()) + "</auth>", SaslResultElements, SaslResultNamespaces, false);
            }
            else if (StringUtil.EqualsIgnoreCase(mechanism, MechanismCramMd5))
            {
                // CRAM-MD5 sends an empty auth element and then answers every challenge the server
                // returns.
                await SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", CramMd5ResponseElements, CramMd5ResponseNamespaces, false);

                while (IsElement("challenge", SaslNamespace))
                {
                    string challenge = currentElement.GetContent();
                    byte[] digest = Defaults.EmptyBytes;
                    try
                    {
                        // The HMAC-MD5 key is the password bytes and the message is the
                        // base64-decoded challenge. Any failure here is rethrown as
                        // OAuthException.
                        digest = BlockPadding.ComputeMac("hmacmd5", StringUtil.ToBytes(GetPassword()), StringUtil.FromBase64(challenge));
                    }
                    catch (Exception ex)
                    {
                        throw new OAuthException(ex);
                    }
                    // The reply is the user name, one space and the hex digest, and it is
                    // base64-encoded before sending.
                    string reply = GetUser() + " " + StringUtil.ToHex(digest);
                    await SendAndExpect("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringUtil.ToBase64(StringUtil.ToBytes(reply)) + "</response>", CramMd5ResponseElements, CramMd5ResponseNamespaces, false);
                }
            }

            // Failure is checked before success. Any other element ends in the invalid-response
            // exception.
            if (IsElement("failure", SaslNamespace))
            {
                throw new OAuthException(ErrorAuthFailed, "SASL authentication failed.");
            }
            if (IsElement("success", SaslNamespace))
            {
                Log(2, "SASL authentication succeeded. Reopening XML streams.");
                // After SASL success the old streams are reset and a new stream is opened before
                // the session goes on.
                await ResetStreams();
                await StartStream();
            }
            else
            {
                throw new OAuthException(ErrorInvalidResponse, "Invalid server response during SASL authentication.");
            }
        }

        private async Task SendLogin(string request)
        {
            // sendLock lets only one send run at a time. The finally block releases it even when
            // CheckConnected or a hook throws.
            await sendLock.WaitAsync();
            try
            {
                CheckConnected();

                try
                {
                    // AfterSend runs even if BeforeSend throws. The exception still propagates and
                    // the request is not sent.
                    await sendHooks.BeforeSend(request);
                }
                finally
                {
                    await sendHooks.AfterSend();
                }

                // The connection is checked again after the hooks. If it has dropped, nothing is
                // logged or sent and no error is raised.
                if (IsConnected())
                {
                    BodyBuilder masked = new BodyBuilder();
                    // A PLAIN auth element is replaced in the log as a whole. Otherwise only the
                    // text between the password tags is replaced. The +10 is the length of
                    // "<password>", so the opening tag stays in the log.
                    if (MaskSensitiveData())
                    {
                        if (request.StartsWith("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>", StringComparison.Ordinal))
                        {
                            masked.AppendText("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>******</auth>");
                        }
                        else if (request.Contains("<password>"))
                        {
                            masked.AppendText(StringUtil.Slice(request, 0, request.IndexOf("<password>", StringComparison.Ordinal) + 10));
                            masked.Append("******");
                            masked.Append(StringUtil.Tail(request, request.IndexOf("</password>", StringComparison.Ordinal)));
                        }
                    }
                    // An empty builder means no masking applied, so the raw request is logged.
                    Log(0, masked.GetLength() == 0 ? request : masked.Build());
                    // lastResponseText is cleared before each send so it holds only text that
                    // arrives after this request.
                    lastResponseText = "";

                    // The request is encoded first and then compressed, when a compressor is set.
                    if (streamCompressor != null)
                    {
                        await SendBytes(streamCompressor.Compress(encoder.Encode(request)));
                    }
                    else
                    {
                        await SendBytes(encoder.Encode(request));
                    }
                }
            }
            finally
            {
                sendLock.Release();
            }
        }

        private async Task SendError(string to, string id, string errorCondition)
        {
            // The to and id values are XML-escaped.
            string stanza = "<iq from='" + GetJid() + "' to='" + SecurityElement.Escape(to) + "' id='" + SecurityElement.Escape(id) + "' type='error'>";
            // An error element is added only for a non-empty condition, and the condition becomes
            // the element name. For example, "item-not-found" gives <error
            // type='cancel'><item-not-found xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>.
            if (errorCondition != null && errorCondition.Length > 0)
            {
                stanza += "<error type='cancel'><";
                stanza += errorCondition;
                stanza += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
            }
            stanza += "</iq>";
            await SendXml(stanza);
        }

        private async Task SendPresence()
        {
            // presenceStatus is used as an index into PresenceShowValues, and statusMessage is
            // inserted as it stands.
            await SendXml("<presence><show>" + PresenceShowValues[presenceStatus] + "</show><status>" + statusMessage + "</status></presence>");
        }
    }
}
