/*
 * Runs the client-side steps of a TLS handshake that follow the server's hello. The code picks a
 * key-exchange method from the negotiated cipher suite, builds and sends the ClientKeyExchange
 * message, and derives keys from the pre-master secret. It also checks the peer's certificate
 * chain, sends CertificateVerify and checks the server's key-exchange signature. Protocol version
 * negotiation reports failure by sending an alert and then throwing TlsException.
 * SecurityCredentials owns a native credentials handle, frees it on dispose, and keeps the
 * settings it was built with so a caller can test whether it still fits them.
 */
using System;
namespace Records
{
				internal sealed partial class ClientHandshake : IRecordChannel
				{
					/// <summary>
					/// Dispatches on the key-exchange type: 1 or 2 goes to the RSA sender and 11
					/// through 15 to the ECDH sender. Every other value, including unrecognised
					/// ones, falls through to the DH sender.
					/// </summary>
					private async System.Threading.Tasks.Task SendClientKeyExchange()
					{
						int keyExchange = this.Session.CipherSuite.Info.GetKeyExchangeType();						/* Negotiated key exchange */
						if (keyExchange == 1 || keyExchange == 2)
							await this.SendRsaKeyExchange();
						else if (keyExchange >= 11 && keyExchange <= 15)
							await this.SendEcdhKeyExchange();
					else
						await this.SendDhKeyExchange();

						// Runs only after the chosen sender has sent its message and computed
						// keys; if that sender throws, the session is not updated.
						this.UpdateSession(this.Session);
					}

					private async System.Threading.Tasks.Task SendRsaKeyExchange()
					{
						byte[] premasterSecret = HmacHelper.GetRandomBytes(48);							/* Create 48-byte secret structure */
						// Overwrites the first two random bytes with the client version, high byte
						// first, so ClientVersion 0x0303 gives bytes 0x03, 0x03.
						premasterSecret[0] = (byte)(this.Session.ClientVersion >> 8); premasterSecret[1] = (byte)(this.Session.ClientVersion & 0xff);					/* Client version */

						ByteBuffer message = this.CreateTicketBuffer(16);	/* Pre-master secret */

						byte[] encryptedSecret = this.Session.EncryptPremasterSecret(premasterSecret);			/* Encrypt premaster_secret */

						// Only TLS sessions get a two-byte length prefix; otherwise the encrypted
						// bytes follow the header with no length.
						if (this.Session.IsTls())
							message.WriteUInt16(encryptedSecret.Length);	/* TLS RSA requires 16-bit vector lengths */

						message.WriteBytes(encryptedSecret);

						await this.SendMessage(message);	/* Send message */

						this.LogInfo("ClientKeyExchange message with encrypted pre-master-secret sent");
						// Keys come from the plaintext secret, not the encrypted form that was
						// sent, and are derived only after the send has completed.
						this.ComputeKeys(premasterSecret);

						this.SetPremasterSecret(premasterSecret);
					}

					private async System.Threading.Tasks.Task SendEcdhKeyExchange()
					{
						this.Session.KeyAgreement.GenerateKeyPair();							/* Generate Diffie-Hellman key pair */

						byte[] publicKey = this.Session.KeyAgreement.GetEcPublicKey();			/* Get public part */

						int publicKeyLength = publicKey.Length;
						var writer = this.CreateTicketBuffer(16);	/* Diffie-Hellman public value */
						// The ECDH point carries a one-byte length prefix, unlike the two-byte
						// prefix in the DH path.
						writer.WriteByte(publicKeyLength);								/* Add length */
						writer.WriteBytes(publicKey);							/* Add value */
						await this.SendMessage(writer);

						this.LogInfo("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
						// The shared secret is read only after the client's own key pair exists
						// and its public key has been sent.
						byte[] encodedPoint = this.Session.KeyAgreement.GetSharedSecret();		/* Pre-master secret */
						this.ComputeKeys(encodedPoint);						/* Compute actual keys */

						this.SetPremasterSecret(encodedPoint);
					}

					private async System.Threading.Tasks.Task SendDhKeyExchange()
					{
						this.Session.KeyAgreement.GenerateKeyPair();							/* Generate Diffie-Hellman key pair */
						byte[] publicKey = this.Session.KeyAgreement.GetDhPublicKey();			/* Get public part */

						var writer = this.CreateTicketBuffer(16);					/* Diffie-Hellman message */
						// An odd-length key is sent without its first byte and with the length
						// reduced by one; for example, 257 bytes become a length of 256 followed
						// by bytes 1 to 256. Even lengths go out whole.
						if ((publicKey.Length % 2) != 0)
						{					/* Server may strip leading 0 for even key lengths */
							writer.WriteUInt16(publicKey.Length - 1);				/* Add adjusted length */
							writer.WriteRange(publicKey, 1, publicKey.Length - 1);		/* Add value */
						}
						else
						{
							writer.WriteUInt16(publicKey.Length);					/* Add length */
							writer.WriteBytes(publicKey);							/* Add value */
						}

						await this.SendMessage(writer);						/* Send message */

						this.LogInfo("ClientKeyExchange message with Diffie-Hellman public key sent");
						byte[] encodedKey = this.Session.KeyAgreement.GetSharedSecret();		/* Pre-master secret */
						// Keys are computed from the normalised secret, while the raw shared
						// secret is what gets stored as the pre-master secret.
						this.ComputeKeys(HelloParameters.NormalizeSecret(encodedKey));				/* Compute actual keys */

						this.SetPremasterSecret(encodedKey);
					}

					/// <summary>
					/// Serves both roles through IsClient. It PEM-encodes the chain, verifies it,
					/// adds OCSP and revocation checks for a client, and then leaves the final
					/// decision to the accept callback. When that callback rejects, it sends an
					/// alert and throws, so any value it returns is true.
					/// </summary>
					private async System.Threading.Tasks.Task<bool> VerifyServerCertificate(CertificateData Connection, CertificateCollection Certificates)						/* Verify certificates */
					{
						// The one-element arrays act as output slots that the verification calls
						// fill in; only index 0 is read afterwards.
						string[] certificateIssues = new string[1];
						string[] errors = new string[1];
						string pemChain = "";
						int index;

						// Each certificate is PEM-encoded and joined with CRLF, keeping the
						// received order.
						for (index = 0; index < Certificates.Count; index++)		/* Turn into PEM format */
							pemChain += TextHelper.BytesToString(TextHelper.ToPem((byte[])Certificates[index], "CERTIFICATE")) + "\r\n";		/* First in vector identifies end entity */

						int revocationMode = this.ServerNameIndication.GetRevocationMode();
						uint resultCode = await CertificateUtil.VerifyChainAsync(Connection, pemChain, this.RemoteHost, this.ServerNameIndication.CheckOptions, this.TrustedStore,	/* Chain to verify, host, and validation checks */
				this.ValidationFlags, certificateIssues, errors, revocationMode, this.RequiredPolicies, "");	/* OIDs of policies required */
						uint result = resultCode;
						// The OCSP check runs only when the chain passed, the local side is the
						// client and the session is TLS 1.2 or later. Its code replaces result, so
						// later checks see its outcome.
						if (result == ChainResultCodes.Ok && this.IsClient && this.Session.IsTls12OrLater())
							result = CertificateUtil.CheckOcspResponse(this.OcspResponse, Connection, errors);
						// Revocation-data checking is skipped when bit 0x80000000 of
						// ValidationFlags is set.
						if (result == ChainResultCodes.Ok && this.IsClient && (this.ValidationFlags & 0x80000000L) == 0)
							result = CertificateUtil.CheckRevocation(this.RevocationData, Connection, errors);
						if (revocationMode != 0 && result == ChainResultCodes.Ok)
							this.LogInfo("OCSP/CRL check OK.");
						// A reported issue goes to ReportError but does not by itself stop
						// verification.
						if (!TextHelper.IsEmpty(certificateIssues[0]))
							this.ReportError(280, certificateIssues[0]);
						// Code 280 aborts at once, before the callback runs; any other non-OK code
						// is only logged and reported, and the callback still decides.
						if (result == 280)
						{
							this.LogInfo(errors[0]);
							throw new TlsException(280, errors[0]);
						}
						string peerRole = this.IsClient ? "Server" : "Client";
						if (result != ChainResultCodes.Ok)
						{
							string errorText = "Error verifying " + peerRole + " certificate: " + TextHelper.ToHex(result, 4, true) + " " + errors[0];
							this.LogInfo(errorText);
							this.ReportError(280, errorText);
						}
						// The callback receives the PEM chain, the result code and the first
						// error, so it can accept a chain that failed verification.
						bool accepted = false;
						if (this.IsClient)
							accepted = this.ValidateServerCertificate(TextHelper.StringToBytes(pemChain),
						Connection,
						result,
						errors[0]);
						else	/* Client cert */
					accepted = this.ValidateClientCertificate(TextHelper.StringToBytes(pemChain),
						Connection,
						result,
						errors[0]);
						if (!accepted)
						{
							// The peer is sent the alert before the exception ends the handshake.
							await this.SendAlert(2, 46);
							this.LogInfo(peerRole + " certificate verification failed. Aborting connection...");
							throw new TlsException(280, peerRole + " certificate verification failed. Connection aborted.");
						}
						return accepted;
					}

					/// <summary>
					/// Does nothing without a client certificate. It signs the raw handshake bytes
					/// with SHA1 unless the key type is 1, in which case SignatureHash selects
					/// MD5SHA1, SHA256 or SHA384.
					/// </summary>
					private async System.Threading.Tasks.Task SendCertificateVerify()						/* Send certificate verify */
					{
						if (this.ClientCertificate == null)
							return;
						var writer = this.CreateTicketBuffer(15);
						byte[] handshakeMessages = this.GetHandshakeMessages();
						this.LogBytes("Calc certificate verify, hsMessages:", handshakeMessages);
						string hashAlgorithm = "SHA1";
						if (this.Session.SigningCertificate.GetKeyType() == 1)
						{
							if (this.Session.SignatureHash == SignatureAlgorithms.Md5Sha1) hashAlgorithm = "MD5SHA1";
							if (this.Session.SignatureHash == SignatureAlgorithms.Sha256) hashAlgorithm = "SHA256";
							if (this.Session.SignatureHash == SignatureAlgorithms.Sha384) hashAlgorithm = "SHA384";
						}
						byte[] signature = this.Session.Sign(handshakeMessages, hashAlgorithm, false);
						this.LogBytes("Calc certificate verify, signature:", signature);
						// Only TLS 1.2 and later get a signature-algorithm identifier ahead of the
						// signature, and only they record SignatureInfo.
						if (this.Session.IsTls12OrLater())
						{
							bool isRsa = this.Session.SigningCertificate.GetKeyType() == 1;
							string sigName = "sha1";
							// The identifier is built as hash-then-key, for example "sha256-rsa";
							// any key type other than 1 always yields "sha1-dsa".
							if (isRsa && this.Session.SignatureHash == SignatureAlgorithms.Sha256) sigName = "sha256";
							if (isRsa && this.Session.SignatureHash == SignatureAlgorithms.Sha384) sigName = "sha384";
							writer.WriteBytes(ClientHandshake.EncodeSignatureAlgorithm(sigName + (isRsa ? "-rsa" : "-dsa")));	/* Signature algorithm */
							this.SignatureInfo = this.CreateSignatureInfo(this.Session.SigningCertificate, sigName, false);
						}
						// The signature is sent with a two-byte length prefix.
						writer.WriteUInt16(signature.Length);		/* Add length */
						writer.WriteBytes(signature);				/* Add value */
						await this.SendMessage(writer);			/* Send message */
					}

					/// <summary>
					/// Unlike SendCertificateVerify, this hashes the handshake messages first and
					/// takes the hash name and PSS flag from SignatureScheme.
					/// CertificateVerifyMessage then encodes the scheme and the signature. Nothing
					/// is sent without a client certificate.
					/// </summary>
					private async System.Threading.Tasks.Task SendCertificateVerifyTls12()
					{
						if (this.ClientCertificate != null)
						{

							var writer = this.CreateTicketBuffer(15);
							byte[] handshakeMessages = this.GetHandshakeMessages();
							this.LogBytes("Calc certificate verify, hsMessages:", handshakeMessages);
							byte[] toVerify = this.Session.HashHandshakeMessages(handshakeMessages, true);
							this.LogBytes("Calc certificate verify, toVerify:", toVerify);
							string keyType = ChainResultCodes.GetHashName(this.Session.SignatureScheme);
							bool hashFlag = this.Session.IsPssScheme(this.Session.SignatureScheme);
							byte[] signature = this.Session.Sign(toVerify, keyType, hashFlag);
							this.LogBytes("Calc certificate verify, signature:", signature);
							CertificateVerifyMessage signatureMessage = new CertificateVerifyMessage(true)
							{
								Scheme = this.Session.SignatureScheme,
								Signature = signature,
							};
							writer.WriteBytes(signatureMessage.ToBytes());	/* Add signature */
							await this.SendMessage(writer);	/* Send message */
						}
					}

					private async System.Threading.Tasks.Task VerifyKeyExchangeSignature(byte[] signature, ByteBuffer writer, string hashName, bool isTls12)
					{										/* Verify ServerKeyExchange */
						// The signed data joins the client random, the server random and the bytes
						// passed as signature, in that order.
						byte[] toSign = ChainResultCodes.BuildSignedData(this.Session.ClientRandom, this.Session.ServerRandom, signature);
						// The whole content of the passed buffer is used as the public key.
						byte[] publicKey = writer.GetBytes(writer.GetLength());
						if (!this.Session.VerifySignature(toSign, publicKey, hashName, isTls12))
						{
							// A failed check sends an alert and then throws 276.
							await this.SendAlert(1, 40);
					throw new TlsException(276, "Failed to verify key exchange signature");
						}
					}


					/// <summary>
					/// Rejects Version below 768 with 278. It then walks the client's list in its
					/// own order and returns the first entry enabled locally, so the client's order
					/// is the preference. For example, with [772, 771] and TLS 1.3 disabled, 772 is
					/// skipped and 771 is chosen if TLS 1.2 is enabled.
					/// </summary>
					private async System.Threading.Tasks.Task<short> NegotiateSupportedVersion(ClientHelloInfo clientVersions, bool excludeTls13)				/* Compute selected version */
					{
						if (clientVersions.Version < 768)	/* SSL 2 hello */
							throw new TlsException(278, "SSL 2.0 not supported");
						int[] candidateVersions = clientVersions.GetSupportedVersions();
						string clientVersionList = ""; int index;
						for (index = 0; index < candidateVersions.Length; index++)
						{
							int currentVersion = candidateVersions[index];
							// 772 is eligible only when excludeTls13 is false.
							if ((!excludeTls13 && currentVersion == 772 && this.IsTls13Enabled()) || (currentVersion == 771 && this.IsTls12Enabled()) ||
					(currentVersion == 770 && this.IsTls11Enabled()) || (currentVersion == 769 && this.IsTls10Enabled()) ||
					(currentVersion == 768 && this.IsSsl3Enabled()))
								return (short)currentVersion;
							// Collects the names of the rejected versions for the error text; if
							// negotiation fails, this covers every entry.
							if (clientVersionList.Length > 0) clientVersionList += ",";
							clientVersionList += this.VersionName((short)currentVersion);
						}

						await this.SendAlert(2, 40);
					throw new TlsException(276, "Negotiate SSL version failed: client wants " + clientVersionList);
					}

					/// <summary>
					/// Picks the highest enabled version at or below the client's single version,
					/// from 771 down to 768. Either TLS 1.2 or TLS 1.3 being enabled selects 771,
					/// so this path never returns 772. For example, 770 with TLS 1.1 disabled and
					/// TLS 1.0 enabled gives 769.
					/// </summary>
					private async System.Threading.Tasks.Task<short> NegotiateVersion(short clientVersion)				/* Client requests a protocol */
					{
						if (clientVersion < 768)
					throw new TlsException(278, "SSL 2.0 not supported");
						if ((this.IsTls12Enabled() || this.IsTls13Enabled()) && clientVersion >= 771)				/* Select TLS1.2 */
							return 771;
						if (this.IsTls11Enabled() && clientVersion >= 770)						/* Select TLS1.1 */
							return 770;
						if (this.IsTls10Enabled() && clientVersion >= 769)						/* Select TLS1.0 */
							return 769;
						if (this.IsSsl3Enabled() && clientVersion >= 768)						/* Select SSLv3.0 */
							return 768;
						await this.SendAlert(2, 40);

					throw new TlsException(276, "Client wants " + this.VersionName(clientVersion) + " protocol, but the lowest enabled protocol is " + this.VersionName(this.LowestEnabledVersion()));
					}
				}

				internal sealed class SecurityCredentials : System.IDisposable
				{
					private int protocols;
					private bool option1, option2, option3;
					private int flags;
					private string storeName, subject;
					private System.IntPtr handle;
					nsoftware.Sys.Internal.Public.SecHandle credentialsHandle = null;
					private bool disposedValue = false;

					/// <summary>
					/// Stores the given handle; the cached settings keep their defaults until
					/// Initialize is called.
					/// </summary>
					public SecurityCredentials(nsoftware.Sys.Internal.Public.SecHandle credentials) { this.credentialsHandle = credentials; }
	~SecurityCredentials() { Dispose(false); }

					public nsoftware.Sys.Internal.Public.SecHandle GetCredentials() { return this.credentialsHandle; }

					public void Dispose()
					{
						Dispose(true);
						System.GC.SuppressFinalize(this);
					}

					/// <summary>
					/// Frees the handle at most once, from Dispose or from the finaliser; disposing
					/// does not change what is done. Errors while freeing are ignored, and the
					/// handle is cleared in finally.
					/// </summary>
					void Dispose(bool disposing)
					{
						if (!this.disposedValue)
						{
							if (!(this.credentialsHandle == null))
							{
								try
								{
									try { nsoftware.Sys.Internal.Public.SecurityBase.FreeCredentialsHandle(this.credentialsHandle); } catch { }
								}
								finally
								{
									this.credentialsHandle = null;
								}
							}
						}

						// Set whether or not a handle was present, so later calls do nothing.
						this.disposedValue = true;
					}

	public override bool Equals(object other)
		{
		if (other == null || !(other is SecurityCredentials)) return false;
		SecurityCredentials credentials = other as SecurityCredentials;
		// Two instances are equal only when both still hold handles with the same lower and upper
		// words; after dispose an instance equals nothing.
		if (this.credentialsHandle == null || credentials.GetCredentials() == null) return false; return this.credentialsHandle.dwLower == credentials.GetCredentials().dwLower && this.credentialsHandle.dwUpper == credentials.GetCredentials().dwUpper;
		}
	public override int GetHashCode() { return base.GetHashCode(); }

	public void Initialize(int protocols, bool option1, bool option2, bool option3,			/* cache version of all set configuration properties */
						int flags, string storeName, string subject, nint handle)
					{
						this.protocols = protocols;
						this.option1 = option1;
						this.option2 = option2;
						this.option3 = option3;
						this.flags = flags;
						this.storeName = storeName;
						this.subject = subject;
						this.handle = handle;
					}
					public bool MatchesSettings(int protocols, bool option1, bool option2, bool option3, int flags, string storeName, string subject, System.IntPtr handle)
					{
						// Every cached setting must match. A string matches when both are null or
						// when they are equal by Equals, so a null value never matches a non-null
						// one.
						return this.protocols == protocols && this.option1 == option1 && this.option2 == option2 && this.option3 == option3 && this.flags == flags &&
			((this.storeName == null && storeName == null) || (this.storeName != null && this.storeName.Equals(storeName))) &&
			((this.subject == null && subject == null) || (this.subject != null && this.subject.Equals(subject))) &&
			this.handle == handle;
					}
				}
}
