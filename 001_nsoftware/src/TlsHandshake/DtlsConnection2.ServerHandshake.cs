/*
 * Runs the server side of a DTLS handshake across two message handlers that share the connection's
 * pendingSecurityContext. HandleClientHelloAsync parses a ClientHello into a fresh pending
 * context. It rejects compression, intersects the client's groups with namedCurveList, picks a
 * cipher suite, and installs that suite on both read and write states. It then either resumes a
 * cached session by sending Finished or leaves handshakeInProgress false to await
 * ClientKeyExchange. HandleClientKeyExchangeAsync must come after it, because it branches on the
 * suite and KeyExchange stored there. It derives the pre-master and master secrets and then sends
 * Finished.
 */
using Common;
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    #pragma warning disable

    internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
	{ 
		#region HandshakeClientHello

		/// <summary>
		/// Handles a ClientHello. When messageSeq is 2 and renegotiation is off, it only logs and
		/// waits, leaving the pending and current security contexts untouched.
		/// </summary>
		private async Task HandleClientHelloAsync(ByteBuffer2 data)
			{ 
				await TraceAsync("ClientHello message received", "SSL").ConfigureAwait(false);

				if (messageSeq == 2 && !sendRenegotiationInfo)
				{ 
                    await LogWarningAsync("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.").ConfigureAwait(false); 
					
					// The same call with 40 as its second argument comes before each
					// handshake-failure exception below; here 100 is passed instead.
					await WaitForRetransmitAsync(2, 100).ConfigureAwait(false); 
				}
				else
				{ 
					//* Start the handshake sequence below
					pendingSecurityContext = CreateSecurityContext(); // here we re init since this is the start of a SSL/TLS connection
                    // Each new ClientHello starts from a fresh pending context, so nothing from an
                    // earlier attempt carries into this one.
                    HelloMessage rr = new HelloMessage(true);
					rr.Parse(data);

					// RequestedVersion starts equal to the client's offered version. ClientVersion
					// is checked again later against the first two bytes of an RSA pre-master
					// secret.
					pendingSecurityContext.ClientVersion = (short)rr.Version;  // client SSL version
					pendingSecurityContext.RequestedVersion = pendingSecurityContext.ClientVersion;  // client requested version
					pendingSecurityContext.ClientRandom = rr.Random;  // client random

					// A non-null result means the client's session ID matched a cached session.
					// That drives both the session ID choice and the early Finished near the end.
					ChangeCipherSpecMessage session = FindSession(rr.SessionId);
					if (session != null)
					{ 
						await TraceAsync("Resuming previous SSL session.", "SSL").ConfigureAwait(false);
					}

                    string clientCiphers = ClientHandshake.FormatCipherSuites(rr.CipherSuites);

                    await LogAsync(clientCiphers, "SSL").ConfigureAwait(false);

                    // Any compression method other than 0 fails the handshake before a cipher
                    // suite is chosen.
                    if (rr.CompressionMethod != 0)
					{ 
						// If compression was requested send compression error
						await WaitForRetransmitAsync(2, 40).ConfigureAwait(false);
						throw new MailException(ErrorHandshakeFailure, "Could not agree on a compression method");
					}

                    string certificate = StringUtil.ToHexString(clientCertificate.GetData());
                    int certkeysize = clientCertificate.GetStoreType();
                    string certkeyxml = clientCertificate.GetStoreName();
                    string certsignxml = clientCertificate.GetKeyName();

                    string[] certTypes = new string[1];
                    string[] certKexs = new string[1];
                    string[] certSigns = new string[1];
                    int[] certKeys = new int[1];

                    // priming to see if a certificate change is required.
                    certTypes[0] = certificate;
                    certKeys[0] = certkeysize;
                    certKexs[0] = certkeyxml;
                    certSigns[0] = certsignxml;

                    bool isSameCert = certTypes[0] == null || certKexs[0] == null || certSigns[0] == null || (certKeys[0] == certkeysize && certTypes[0].Equals(certificate)
                        && certKexs[0].Equals(certkeyxml) && certSigns[0].Equals(certsignxml));



// If a different certificate is targeted, use it instead.
                if (!isSameCert)
                    {
                        clientCertificate = new Certificate2(certKeys[0], certTypes[0], certKexs[0], certSigns[0]);
                    pendingSecurityContext.Certificate = clientCertificate;
                        await LogAsync("The certificate is changed in the event SSLConnectionRequest.", "SSL").ConfigureAwait(false);

                    }

                    ObjectList supGroups = new ObjectList();
                    // Builds supGroups in the client's order, keeping each group name from
                    // extension 10 that case-insensitively matches an allowed entry. For example,
                    // client "A,B" against allowed "B,A" yields [B parsed, then A parsed] in
                    // client order, which is [A, B]. A name listed twice in namedCurveList is
                    // added twice.
                    string[] allowedGroups = StringUtil.Split(namedCurveList, ",", true, false);
                    foreach (string clientGroup in StringUtil.Split(rr.GetExtension(10), ",", true, false))
                    {
                        for (int i = 0; i < allowedGroups.Length; i++)
                        {
                            if (StringUtil.EqualsIgnoreCase(clientGroup, allowedGroups[i]))
                            {
                                supGroups.Add((object)TlsConstants.ParseGroup(clientGroup));
                            }
                        }
                    }

					CipherSuite cipher = null;
					try
					{
						// Any exception during selection is rethrown as a MailException; a null
						// result means no suite matched.
						cipher = CipherSuite.SelectCipherSuite(rr.CipherSuites, clientCertificate, supGroups, expectedHostName, extendedMasterSecret, sessionResumed, false, 771);
					} catch (Exception ex)
                    {
						throw new MailException(ex);
                    }
					if (cipher == null)
					{ 
						// no matches so send handshake error
						await WaitForRetransmitAsync(2, 40).ConfigureAwait(false);
						throw new MailException(ErrorHandshakeFailure, "Could not agree on a cipher suite");
					}

                    await LogAsync("Selected Cipher Suite: " + cipher.ToString(), "SSL").ConfigureAwait(false);

                    bool isECC = cipher.IsEcc();
					if (isECC)
					{ 
						int[] groups;
						// A TLS 1.3 suite takes its group from the curve of the certificate's own
						// EC key, so supGroups is not consulted. Other ECC suites use the first
						// mutually supported group and fail if none exists.
						if (cipher.IsTls13()) {
							AlgorithmParameters gr = (AlgorithmParameters)CertificateHelper.ExtractEcKey(clientCertificate);
							groups = new int[1] { EcdhKeyExchange.MapToCurveAlgorithm(gr.CurveId) };
						} else { 
							if (supGroups.Count == 0) { 
								// no matches so send handshake error
								await WaitForRetransmitAsync(2, 40).ConfigureAwait(false);
								throw new MailException(ErrorHandshakeFailure, "Could not agree on a group");
							}
							groups = new int[1] { (int)supGroups[0] };
						}

						await LogAsync("Selected Group: " + TlsConstants.GetGroupName(groups[0]), "SSL").ConfigureAwait(false);

                        // The created group is cast to EcdhKeyExchange, and the KeyExchange stored
                        // here is what HandleClientKeyExchangeAsync later feeds the client's
                        // public key.
                        KeyAgreement nc = KeyAgreement.CreateGroup();
						((EcdhKeyExchange)nc).SetNamedGroup(groups[0], false);

						pendingSecurityContext.KeyExchange = nc;
					}

					await SendAlertAsync(rr.GetExtension(ExtensionHeartbeat)).ConfigureAwait(false);

					await ProcessCertificateTypesAsync(rr.GetExtension(19), rr.GetExtension(20)).ConfigureAwait(false);

					// if passed a ssl session, try to resume the connection with the session
					byte[] tmpID = session == null ? GenerateSessionId() : rr.SessionId;

					pendingSecurityContext.SessionId = tmpID;

					try
					{
						// Read and write states get the same suite and compression, and Initialize
						// runs only after both are set. A failure in either SetCipherSuite is
						// wrapped in a MailException before Initialize is reached.
						pendingSecurityContext.ReadState.SetCipherSuite(cipher);
					} catch (Exception e)
					{
						throw new MailException(e);
					}
					pendingSecurityContext.ReadState.SetCompression(rr.CompressionMethod);

					try
					{
						pendingSecurityContext.WriteState.SetCipherSuite(cipher);
					} catch (Exception e)
					{ 
						throw new MailException(e);
					}
					pendingSecurityContext.WriteState.SetCompression(rr.CompressionMethod);
					pendingSecurityContext.Initialize();

					// wait for ClientKeyExchange
					messageSeq = 1;
					// An existing current securityContext is kept; one is created only when none
					// exists yet.
					if (securityContext == null) 
						securityContext = CreateSecurityContext();

					// On resumption the master secret comes straight from the cached session and
					// Finished is sent at once, skipping ClientKeyExchange. Otherwise
					// handshakeInProgress stays false until the key exchange arrives.
					if (session != null)
					{ 
						// yes so use it since it must be found in the cache
						pendingSecurityContext.MasterSecret = session.GetMasterSecret();
						handshakeInProgress = true;
						await SendFinishedAsync(pendingSecurityContext).ConfigureAwait(false);
					}
					else
					{ 
						// no known session
						handshakeInProgress = false;
					}
				}

				return; 
			}

		#endregion // HandshakeClientHello

		#region HandshakeClientKeyExchange

		/// <summary>
		/// Derives the shared secret from a ClientKeyExchange according to the suite chosen in
		/// HandleClientHelloAsync, computes the master secret, then sends Finished. Any exception
		/// thrown before the last line prevents Finished from being sent.
		/// </summary>
		private async Task HandleClientKeyExchangeAsync(ByteBuffer2 data)
			{ 
				byte[] tmp = null;
				switch (pendingSecurityContext.ReadState.Suite.GetKeyExchange())
				{
					case 1: // rsa
					case 2: // rsa export
						await LogAsync("ClientKeyExchange message with rsa encrypted pre-master-secret received", "SSL").ConfigureAwait(false);
						// RSA layout: a two-byte length, then that many bytes of encrypted
						// pre-master secret.
						byte[] encPreMS = data.ReadBytes(data.ReadUInt16());
						// The random fallback is generated before decryption is attempted, whether
						// or not it ends up being used.
						byte[] randomPreMS = CryptoProvider.GenerateRandomBytes(48);
						byte[] preMasterSecret = null;
						// A decryption exception is treated the same as a null result, so both
						// reach the fallback check below.
						try {
							preMasterSecret = pendingSecurityContext.DecryptPreMasterSecret(encPreMS);
						}
						catch (Exception)
						{ 
							preMasterSecret = null;
						}

						// If the pre-master-secret cannot be decrypted or does not carry the client version, then use a randomly generated one.
						if (preMasterSecret == null || preMasterSecret.Length != 48
							|| preMasterSecret[0] != (byte)(pendingSecurityContext.ClientVersion >> 8) || preMasterSecret[1] != (byte)(pendingSecurityContext.ClientVersion & 0xFF))
						{
							// The fallback is used when decryption fails or yields anything other
							// than 48 bytes starting with the client version's high and low bytes.
							// For example, ClientVersion 0x0303 requires bytes 0x03, 0x03.
							preMasterSecret = randomPreMS;
							await LogWarningAsync("Failed to decrypt Client RSA pre-master-secret, generating new random one").ConfigureAwait(false);
						}
                        await ProcessPreMasterSecretAsync(preMasterSecret).ConfigureAwait(false);

                        ComputeMasterSecret(preMasterSecret);
						break;
					case 11:
					case 12:
					case 13:
					case 14:
					case 15: // ECDH / ECDHE
						await LogAsync("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received", "SSL").ConfigureAwait(false);
						// ECDH layout: a one-byte length, masked to 0–255, then the client's
						// public point. An empty point is rejected below with one of two errors
						// chosen by whether a peer certificate is present.
						byte[] tmp5 = data.ReadBytes(data.ReadByte() & 0xFF);
						if (tmp5.Length > 0)
						{ 
							pendingSecurityContext.KeyExchange.SetPeerPublicKey(tmp5);
						}
						else
						{ 
							if (pendingSecurityContext.PeerCertificate == null)
							{
								throw new MailException(ErrorTimeout, "Client has no certificate and didn't provide ECDH keys");
							}
							else 
							{
								throw new MailException(ErrorHandshakeFailure, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
							}
						}
						
						// For these two key-exchange ids, the EC key pair taken from
						// clientCertificate is set on the key exchange before the secret is
						// derived.
						if (pendingSecurityContext.ReadState.Suite.GetKeyExchange() == ExtensionUseSrtp || pendingSecurityContext.ReadState.Suite.GetKeyExchange() == ExtensionSignatureAlgorithms)
						{ 
							// Compute Ephemeral DH public/private keys and compute shared secret
							AlgorithmParameters id = (AlgorithmParameters)CertificateHelper.ExtractEcKey(clientCertificate);
							((EcdhKeyExchange)pendingSecurityContext.KeyExchange).SetPeerKeyPair(id);
						}

						try
						{
							// GetSecret, ProcessPreMasterSecretAsync and ComputeMasterSecret run
							// in that order. A failure in any of them surfaces as a MailException,
							// and tmp is cleared after use.
							tmp = pendingSecurityContext.KeyExchange.GetSecret();

							await ProcessPreMasterSecretAsync(tmp).ConfigureAwait(false);

							ComputeMasterSecret(tmp);
							tmp = null;
						} catch (Exception e)
						{
							throw new MailException(e); 
						}

						break;
					default: // DHE
						await LogAsync("ClientKeyExchange with client's diffie-hellman public key received", "SSL").ConfigureAwait(false);
						// DHE layout: a two-byte length, then the client's public value. An empty
						// value is rejected the same way as in the ECDH branch.
						tmp5 = data.ReadBytes(data.ReadUInt16());
						if (tmp5.Length > 0)
						{ 
							pendingSecurityContext.KeyExchange.SetPeerPublicKey(tmp5);
						}
						else
						{ 
							if (pendingSecurityContext.PeerCertificate == null)
							{
								throw new MailException(ErrorTimeout, "Client has no certificate and didn't provide DH keys");
							}
							else 
							{
								throw new MailException(ErrorHandshakeFailure, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
							}
						}
						
						try
						{
							tmp = pendingSecurityContext.KeyExchange.GetSecret();
							
							// ProcessPreMasterSecretAsync receives the NormalizeSecret form of the
							// secret, while ComputeMasterSecret is passed tmp as returned by
							// GetSecret.
							await ProcessPreMasterSecretAsync(HandshakeState.NormalizeSecret(tmp)).ConfigureAwait(false);
							
							ComputeMasterSecret(tmp);
							tmp = null;
						} catch (Exception e)
						{
							throw new MailException(e); 
						}
						break;
				}

                // Every branch that completes without throwing reaches this Finished, sent with
                // the pending context whose master secret was just computed.
                await SendFinishedAsync(pendingSecurityContext).ConfigureAwait(false);
            }

		#endregion
	}
}
