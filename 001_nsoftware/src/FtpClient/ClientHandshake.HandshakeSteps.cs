/*
 * Handles incoming handshake messages for the client side of a TLS/SSL connection, reading each
 * message from a ByteBuffer2 and recording what it learns on PendingSession. The handlers cover a
 * server renegotiation request, an SSL2-format ClientHello, TLS 1.3 and legacy CertificateRequest
 * messages, and the DH and ECDH ServerKeyExchange messages. The key exchange handlers verify the
 * server's signature over the parameters and then store a SignatureContext. Several handlers check
 * HandshakeState first, and some advance it or set flags that later steps rely on.
 */
using System.Threading.Tasks;

namespace FtpClient {
	internal partial class ClientHandshake : ISocketClient {

			private async Task RenegotiateAsync() { 
				Log("HelloRequest message received; server wants to renegotiate connection");
				// A HelloRequest is acted on only when the handshake is already established; in
				// any other state it is logged and then dropped without a reply.
				if (HandshakeState == StateEstablished)
				{
					if (!RenegotiationEnabled())
					{
						Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
						await SendAlert(1, 100);
					}
					else
					{
						await BeginRenegotiationAsync();
					}
				}
			}

			private async Task ClientHelloAsync(ByteBuffer2 reader) {
				short version;
				Log("ClientHello (SSL2) message received");
				// In the SSL2 layout, the version and all three length fields come before any of
				// the data. That is why every length is read before the cipher list.
				version = reader.ReadUInt16();
				if (version < MinSsl2ClientVersion) 
				{
					throw new OAuthException(ErrorHandshakeFailed, "SSL2 not supported");
				}
				PendingSession = CreateSession();
				PendingSession.ClientVersion = version;
				// ClientVersion keeps the version the peer offered, while Version holds the
				// negotiated result that later decides cipher selection.
				version = await NegotiateVersionAsync(version);
				PendingSession.Version = version;
				// Each SSL2 cipher entry takes three bytes, so a 30-byte cipher list gives 10
				// suites, each read with ReadUInt24.
				int suiteCount = reader.ReadUInt16() / 3;
				int sessionIdLen = reader.ReadUInt16();
				int challengeLen = reader.ReadUInt16();
				int[] suites = new int[suiteCount];
				for (int i = 0; i < suiteCount; i++)
				{
					suites[i] = reader.ReadUInt24();
				}
				Log(DescribeCipherSuites(suites));
				// Chooses a suite from the offered list using the local settings, the enabled
				// suites and the weak-key policy. A null result means no overlap, which leads to
				// an alert and then an exception.
				CipherSuiteNames suite = CipherSuiteNames.Select(suites, Settings, null, EnabledCipherSuites, CipherFlags, AllowWeakKeys, false, version);
				if (suite == null)
				{
					await SendAlert(2, 40);
					throw new OAuthException(ErrorHandshakeFailed, "Could not agree on a cipher suite");
				}
				Log(DescribeVersion(version));
				Log("Selected Cipher Suite: " + suite);
				// The peer's session id bytes are read only to move the reader past them; a fresh
				// id from NewSessionId is what gets stored.
				byte[] sessionId = reader.ReadBytes(sessionIdLen);
				sessionId = NewSessionId();
				byte[] challenge = reader.ReadBytes(challengeLen);
				// The challenge becomes the client random, fitted to exactly RandomLength bytes. A
				// short challenge is right-aligned with leading zeros: a 20-byte challenge is
				// copied to offset RandomLength − 20. A long challenge keeps only its last
				// RandomLength bytes.
				if (challengeLen < 16)
				{
					throw new OAuthException(ErrorHandshakeFailed, "SSL2 ClientHello challenge too short");
				}
				else if (challengeLen >= 16 && challengeLen < RandomLength)
				{
					byte[] fix = new byte[RandomLength];
					System.Array.Copy(challenge, 0, fix, fix.Length - challengeLen, challengeLen);
					challenge = fix;
				}
				else if (challengeLen > RandomLength)
				{
					byte[] fix = new byte[RandomLength];
					System.Array.Copy(challenge, challenge.Length - fix.Length, fix, 0, fix.Length);
					challenge = fix;
				}
				PendingSession.SessionId = sessionId;
				PendingSession.ClientRandom = challenge;
				// Both directions get the chosen suite and a zero sequence number before
				// Initialize runs. After that, ContinueHandshakeAsync drives the next step.
				PendingSession.ReadState.SetCipherSuite(suite);
				PendingSession.WriteState.SetCipherSuite(suite);
				PendingSession.ReadState.SetSequenceNumber(0);
				PendingSession.WriteState.SetSequenceNumber(0);
				PendingSession.Initialize();
				await ContinueHandshakeAsync(null);
			}

			private async Task CertificateRequestAsync(ByteBuffer2 reader) {
				Log("CertificateRequest message received");
				if (HandshakeState != StateAwaitingCertificateRequest)
				{
					await UnexpectedMessageAsync("CertificateRequest");
				}
				CertificateRequestMessage schemeSet = new CertificateRequestMessage();
				// The message is parsed directly from the reader's underlying buffer, starting at
				// its current position.
				schemeSet.Parse(reader.GetBuffer(), new int[] { reader.GetPosition() });
				PendingSession.CertificateRequestContext = schemeSet.Context;
				bool usedTls13Scheme = false;
				for (int index = 0; index < schemeSet.Extensions.GetCount(); index++)
				{
					CertificateRequestBody extension = schemeSet.Extensions.Get(index);
					// The log labels show that type 13 carries EXT_SIG_ALG and type 50 carries
					// EXT_SIG_ALG_CERT. Other extension types are logged and skipped.
					if (extension.Type == 13 || extension.Type == 50)
					{
						FtpLogging.ObjectList clientSchemes = extension.GetSignatureSchemes();
						FtpLogging.ObjectList serverSchemes = ParseSignatureSchemes(Settings, SignatureAlgorithms);
						if (serverSchemes.Count == 0)
						{
							await SendFatalAlertAsync(40, "Invalid signature schemes: " + SignatureAlgorithms);
						}
						// Takes the first scheme in the extension's list that also appears in the
						// locally configured list, so the extension's ordering wins. A result of 0
						// means no scheme matched.
						int selectedScheme = 0;
						for (int i = 0; i < clientSchemes.Count; i++)
						{
							int scheme = (int)clientSchemes[i];
							for (int j = 0; j < serverSchemes.Count; j++)
							{
								if (scheme == (int)serverSchemes[j])
								{
									selectedScheme = scheme;
									break;
								}
							}
							if (selectedScheme > 0)
							{
								break;
							}
						}
						if (selectedScheme == 0)
						{
							await SendFatalAlertAsync(109, "No matching signature scheme.");
						}
						// A type-50 match always sets SignatureScheme and then blocks any later
						// type-13 extension from replacing it. A type-13 match before it, however,
						// is overwritten.
						if (extension.Type == 50)
						{
							if (VerboseLogging)
							{
								LogVerbose("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + TlsConstants.SignatureSchemeName(selectedScheme));
							}
							usedTls13Scheme = true;
							PendingSession.SignatureScheme = selectedScheme;
						}
						else if (!usedTls13Scheme)
						{
							if (VerboseLogging)
							{
								LogVerbose("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + TlsConstants.SignatureSchemeName(selectedScheme));
							}
							PendingSession.SignatureScheme = selectedScheme;
						}
					}
					else
					{
						Log("Unknown extension \"" + extension.Type.ToString() + "\" in the CertificateRequest, ignore it.");
					}
				}
				// Marks that a certificate was requested, which the following handshake steps
				// read.
				HandshakeState = 3;
				PendingSession.CertificateRequested = true;
			}

			private async Task CertificateRequestLegacyAsync(ByteBuffer2 reader) {
				Log("CertificateRequest message received");
				if (HandshakeState != 1)
				{
					await UnexpectedMessageAsync("CertificateRequest");
				}
				// Reads the one-byte count of certificate types, then one byte per type into a
				// local array.
				int typeCount = reader.ReadByte() & 0xFFFF;
				int[] certificateTypes = new int[typeCount];
				for (int i = 0; i < typeCount; i++)
				{
					certificateTypes[i] = reader.ReadByte();
				}
				int authoritiesLen = reader.ReadUInt16();
				// The certificate authorities list is skipped by reading its length-prefixed bytes
				// without parsing them.
				reader.ReadBytes(authoritiesLen);
				PendingSession.CertificateRequested = true;
			}

			private async Task ServerKeyExchangeDhAsync(ByteBuffer2 reader) { 
				SupportedGroup dhParams = SupportedGroup.CreateDh();
				// The start position is captured so that the exact bytes of prime, generator and
				// public key can be copied out later as the signed data.
				int start = reader.GetPosition();
				dhParams.SetPrime(reader.ReadBytes(reader.ReadUInt16()));
				dhParams.SetGenerator(reader.ReadBytes(reader.ReadUInt16()));
				dhParams.SetPublicKey(reader.ReadBytes(reader.ReadUInt16()));
				// The size check uses the prime's byte length times 8. A 96-byte prime (768 bits)
				// is rejected unless AllowWeakKeys is set, while a 128-byte prime passes.
				if (!AllowWeakKeys && dhParams.GetPrime().Length * 8 < 1024)
				{
					await SendAlert(2, 47);
					throw new OAuthException(ErrorWeakKey, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
				}
				int signedLen = reader.GetPosition() - start;
				byte[] signedData = reader.CopyBytes(start, signedLen);
				if (!PendingSession.ReadState.Suite.IsAnonymous())
				{
					bool useSha2 = false;
					// The default hash is MD5SHA1 for RSA suites and SHA1 otherwise. When
					// signature algorithms are in use, an RSA suite first moves up to SHA256, or
					// to SHA384 when PrfAlgorithm is 2, and then the scheme value overrides that
					// choice.
					string hashAlgorithm = PendingSession.ReadState.Suite.UsesRsa() ? "MD5SHA1" : "SHA1";
					if (PendingSession.UsesSignatureAlgorithms())
					{
						int scheme = reader.ReadUInt16();
						if (PendingSession.ReadState.Suite.UsesRsa())
						{
							hashAlgorithm = "SHA256";
							if (PendingSession.PrfAlgorithm == 2)
							{
								hashAlgorithm = "SHA384";
							}
						}
						// An unknown scheme is only logged, so the hash chosen before the switch
						// stays in effect. The 0x08xx cases also set useSha2.
						switch (scheme)
						{
							case 0x0201:
							case 0x0202: hashAlgorithm = "SHA1"; break;
							case 0x0302: hashAlgorithm = "SHA224"; break;
							case 0x0401:
							case 0x0402: hashAlgorithm = "SHA256"; break;
							case 0x0501:
							case 0x0502: hashAlgorithm = "SHA384"; break;
							case 0x0601:
							case 0x0602: hashAlgorithm = "SHA512"; break;
							case 0x0804:
							case 0x0809: hashAlgorithm = "SHA256"; useSha2 = true; break;
							case 0x0805:
							case 0x080A: hashAlgorithm = "SHA384"; useSha2 = true; break;
							case 0x0806:
							case 0x080B: hashAlgorithm = "SHA512"; useSha2 = true; break;
							default:
								Log("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(scheme));
								break;
						}
					}
					// Verification reads the signature from the reader, which sits just after the
					// scheme field. The context is built only after verification returns.
					await VerifyServerSignatureAsync(signedData, reader, hashAlgorithm, useSha2);
					SignatureContext = CreateSignatureContext(PendingSession.ServerCertificate, hashAlgorithm, useSha2);
				}
				PendingSession.ServerKeyParameters = dhParams;
			}

			private async Task ServerKeyExchangeEcdhAsync(ByteBuffer2 reader) { 
				SupportedGroup ecParams = SupportedGroup.CreateEc();
				int start = reader.GetPosition();
				// Only curve type 3 is handled, which reads a two-byte group id and a public point
				// with a one-byte length. Any other type throws.
				byte curveType = reader.ReadByte();
				if (curveType == 3)
				{
					int group = reader.ReadUInt16() & 0xFFFF;
					Log("Selected Group: " + TlsConstants.GroupName(group));
					byte[] publicPoint = reader.ReadBytes(reader.ReadByte() & 0xFF);
					EcParameters curve = (EcParameters)(object)ecParams;
					curve.SetGroup(group, false);
					curve.SetPublicKey(publicPoint);
				}
				else
				{
					throw new OAuthException("Unsupported curve type: " + curveType.ToString());
				}
				int signedLen = reader.GetPosition() - start;
				byte[] signedData = reader.CopyBytes(start, signedLen);
				if (!PendingSession.ReadState.Suite.IsAnonymous())
				{
					bool useSha2 = false;
					string hashAlgorithm = PendingSession.ReadState.Suite.UsesRsa() ? "MD5SHA1" : "SHA1";
					if (PendingSession.UsesSignatureAlgorithms())
					{
						int hashId = reader.ReadByte();
						// The two bytes are combined into one scheme value: bytes 0x08 and 0x04
						// give 0x0804, which maps to SHA256 with useSha2. The first byte alone
						// decides most cases, and the combined value is consulted only in the
						// default branch.
						int scheme = hashId << 8 | reader.ReadByte();
						switch (hashId)
						{
							// A hash byte of 1 is rejected with an alert before the exception is
							// thrown.
							case 1:
								await SendAlert(2, 47);
								throw new OAuthException(ErrorHandshakeFailed, "MD5 signatures are not supported in Server Key Exchange handshake message.");
							case 2: hashAlgorithm = "SHA1"; break;
							case 3: hashAlgorithm = "SHA224"; break;
							case 4: hashAlgorithm = "SHA256"; break;
							case 5: hashAlgorithm = "SHA384"; break;
							case 6: hashAlgorithm = "SHA512"; break;
							default:
								switch (scheme)
								{
									case 0x0804:
									case 0x0809: hashAlgorithm = "SHA256"; useSha2 = true; break;
									case 0x0805:
									case 0x080A: hashAlgorithm = "SHA384"; useSha2 = true; break;
									case 0x0806:
									case 0x080B: hashAlgorithm = "SHA512"; useSha2 = true; break;
									default:
										Log("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(scheme));
										break;
								}
								break;
						}
					}
					await VerifyServerSignatureAsync(signedData, reader, hashAlgorithm, useSha2);
					SignatureContext = CreateSignatureContext(PendingSession.ServerCertificate, hashAlgorithm, useSha2);
				}
				PendingSession.ServerKeyParameters = ecParams;
			}
	}
}
