/*
 * Handles the server side of a received ClientHello and then dispatches ClientKeyExchange
 * processing. ProcessClientHello parses the hello field by field into a shared Context: version,
 * random, session id, cipher suites, compression methods and the extension block. It then lets the
 * OnConnectionRequest hook swap the certificate, picks a signature scheme, cipher suite and
 * key-exchange group, and either answers with a HelloRetryRequest or fixes the security parameters
 * and calls SendServerFlight. ProcessClientKeyExchange routes the later key-exchange message to an
 * RSA, ECDH or DH handler, chosen from the key-exchange algorithm of the suite selected here.
 */
using System;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake {
internal partial class TlsClientHandshake : IAsyncStream
	{
		private async Task ProcessClientHello(HandshakeReader reader)
		{
			this.Log("ClientHello message received");
			// A hello on an established connection is a renegotiation; when that is not allowed, a
			// warning-level (1) no_renegotiation (100) alert is sent and the message is dropped
			// without touching the Context.
			if (this.HandshakeState == StateEstablished && !this.IsRenegotiationAllowed())
			{
				this.Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				await this.SendAlertRecord(1, 100);
				return;
			}
			else if (this.HandshakeState != StateEstablished && this.HandshakeState != 2)
			{
				await this.HandleUnexpectedMessage("ClientHello");
			}
			this.Log(this.DescribeHandshake());
			// A fresh Context is made for every hello except the second hello of a TLS 1.3
			// exchange after a HelloRetryRequest, which must keep the state and transcript built
			// by the first one.
			bool flag = !this.SendCertificateChain || this.Context == null || !this.Context.HelloRetryRequestReceived;
			if (flag)
			{
				this.Context = this.CreateContext();
			}
			short cipherCode = reader.ReadInt16();
			this.Context.ClientVersion = cipherCode;
			cipherCode = await this.NegotiateVersion(cipherCode);
			this.Context.NegotiatedVersion = cipherCode;
			this.Context.ClientRandom = reader.ReadBytes(32);
			byte[] publicKey = reader.ReadBytes((int)reader.ReadByte());
			KeyMaterialSource keyParameters = this.FindSession(publicKey);
			flag = keyParameters != null;
			if (flag)
			{
				this.Log("Resuming previous SSL session.");
			}
			// The cipher suite list length is in bytes and each suite takes two, so 6 bytes give 3
			// suites; the mask turns the signed short into its unsigned value, e.g. -16337 back to
			// 49199.
			int count = (int)(reader.ReadInt16() / 2);
			int[] groupIds = new int[count];
			int i;
			for (i = 0; i < count; i++)
			{
				groupIds[i] = (int)(reader.ReadInt16() & 65535);
			}
			this.Log(TlsClientHandshake.DescribeCipherSuites(groupIds));
			byte[] methods = reader.ReadBytes((int)reader.ReadByte());
			// The value stays -1 unless the client offers method 0, so a list without the null
			// method ends in a fatal handshake_failure alert.
			int compressionMethod = -1;
			int m;
			for (m = 0; m < methods.Length; m++)
			{
				bool flag2 = methods[m] == 0;
				if (flag2)
				{
					compressionMethod = (int)methods[m];
					break;
				}
			}
			flag = compressionMethod != 0;
			if (flag)
			{
				await this.SendAlertRecord(2, 40);
				throw new HandshakeException(ErrorHandshakeFailure, "Could not agree on a compression method");
			}
			ObjectList extensionTypes, extensionData;
			extensionTypes = new ObjectList();
			extensionData = new ObjectList();
			int remaining = reader.Available();
			// The extension block is split into parallel type and data lists; if the bytes
			// consumed differ from the bytes left, a decode_error (50) alert is sent.
			flag = remaining > 0 && TlsClientHandshake.ReadHelloRetryGroup(reader, 2, 2, 2, extensionTypes, extensionData) != remaining;
			if (flag)
			{
				await this.SendAlert(50, "Invalid Extensions.");
			}
			ObjectList hashAlgorithms, certificateTypes, clientGroups, keyShares, sessionIds;
			int e;
			hashAlgorithms = new ObjectList();
			certificateTypes = new ObjectList();
			clientGroups = new ObjectList();
			keyShares = new ObjectList();
			sessionIds = new ObjectList();
			for (e = 0; e < (int)extensionTypes.Count; e++)
			{
				int extensionType = (int)extensionTypes[e];
				byte[] data = (byte[])extensionData[e];
				switch (extensionType)
				{
				case 43:
				{
						ObjectList payload = new ObjectList();
						TlsClientHandshake.ReadSupportedGroupsExtension(new HandshakeReader(data), 1, 2, payload);
						for (int index = 0; index < payload.Count; index++)
						{
							// Client versions are tried in the client's order. When downgrade
							// protection is on, a TLS 1.3 entry is taken as is; any other entry
							// must pass NegotiateVersion. An exception moves on to the next entry,
							// and the break ends the search at the first accepted one.
							cipherCode = (short)((int)payload[index] & 65535);
							try
							{
								if (!(CipherSuitePolicy.IsTls13(cipherCode) && this.IsDowngradeProtectionEnabled()))
								{
									cipherCode = await this.NegotiateVersion(cipherCode);
								}
								// SendCertificateChain acts as the TLS 1.3 flag for the rest of
								// the method: it selects the group list, key-share handling and
								// session id rules below.
								this.SendCertificateChain = CipherSuitePolicy.IsTls13(cipherCode);
								this.Context.NegotiatedVersion = cipherCode;
								break;
							}
							catch (Exception)
							{
							}
						}
						break;
				}
				case 10:
				{
						ObjectList payload = new ObjectList();
						flag = TlsClientHandshake.ReadSupportedGroupsExtension(new HandshakeReader(data), 2, 2, payload) != data.Length;
						if (flag)
						{
							await this.SendAlert(50, "Invalid EXT_SUPPORTED_GROUPS");
						}
						string[] tls13Groups = ByteArrayUtil.SplitList(this.Tls13Groups, ",", true, false);
						string[] groups = ByteArrayUtil.SplitList(this.SupportedGroups, ",", true, false);
						// Each client group is checked against both configured lists in client
						// order, so one group can land in clientGroups (the TLS 1.3 list) and also
						// in keyShares (the list used by older versions).
						for (int g = 0; g < payload.Count; g++)
						{
							int group = (int)payload[g];
							for (int j = 0; j < tls13Groups.Length; j++)
							{
								if (ChainStatusCodes.GroupCode(tls13Groups[j]) == group)
								{
									clientGroups.Add(group);
									break;
								}
							}
							for (int k = 0; k < groups.Length; k++)
							{
								if (ChainStatusCodes.GroupCode(groups[k]) == group)
								{
									keyShares.Add(group);
									break;
								}
							}
						}
						break;
				}
				case 51:
				{
						// The key share extension is read as pairs: hashAlgorithms receives each
						// share's group and certificateTypes its key bytes, at matching indexes.
						flag = TlsClientHandshake.ReadHelloRetryGroup(new HandshakeReader(data), 2, 2, 2, hashAlgorithms, certificateTypes) != data.Length;
						if (flag)
						{
							await this.SendAlert(50, "Invalid EXT_KEY_SHARE");
						}
						break;
				}
				case 45:
				{
						HandshakeReader modes = new HandshakeReader(data);
						// The modes list is a count byte followed by that many one-byte modes; the
						// modes are only skipped, and leftover bytes mean the length was wrong.
						for (int n = modes.ReadByte(); n > 0; n--)
						{
							modes.ReadByte();
						}
						flag = modes.Available() != 0;
						if (flag)
						{
							await this.SendAlert(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
						}
						break;
				}
				case 13:
				{
						flag = TlsClientHandshake.ReadSupportedGroupsExtension(new HandshakeReader(data), 2, 2, sessionIds) != data.Length;
						if (flag)
						{
							await this.SendAlert(50, "Invalid EXT_SIG_ALG");
						}
						break;
				}
				case 0:
				case 16:
				default:
				{
						break;
				}
				}
			}
			string cipherNames, schemeNames;
			cipherNames = "";
			schemeNames = "";
			for (i = 0; i < groupIds.Length; i++)
			{
				string name = CipherSuiteNames.GetName(groupIds[i]);
				// Suites the name table does not know are left out of the comma-separated list
				// passed to OnConnectionRequest.
				bool flag2 = !name.StartsWith("Unknown", StringComparison.Ordinal);
				if (flag2)
				{
					flag = cipherNames.Length > 0;
					if (flag)
					{
						cipherNames += ",";
					}
					cipherNames += name;
				}
			}
			for (i = 0; i < sessionIds.Count; i++)
			{
				string schemeName = ChainStatusCodes.SignatureSchemeName((int)sessionIds[i]);
				// An unknown scheme comes back as its decimal number, so a name equal to that
				// string marks an unnamed scheme, which is skipped.
				flag = !schemeName.Equals((int)sessionIds[i] + "");
				if (flag)
				{
					flag = schemeNames.Length > 0;
					if (flag)
					{
						schemeNames += ",";
					}
					schemeNames += schemeName;
				}
			}
			// The one-element arrays let OnConnectionRequest replace the store type, store,
			// password and subject. A new Certificate is built only when all three strings are
			// non-null and at least one value differs from the current certificate.
			string store = ByteArrayUtil.BytesToString(this.ClientCertificate.GetStore());
			int[] storeTypes = new int[]
			{
				this.ClientCertificate.GetStoreType()
			};
			string[] stores = new string[]
			{
				store
			};
			string[] passwords = new string[]
			{
				this.ClientCertificate.GetStorePassword()
			};
			string[] subjects = new string[]
			{
				this.ClientCertificate.GetSubject()
			};
			this.OnConnectionRequest(cipherNames, schemeNames, storeTypes, stores, passwords, subjects);
			bool flag3 = stores[0] != null && passwords[0] != null && subjects[0] != null;
			if (flag3)
			{
				bool flag4 = storeTypes[0] != this.ClientCertificate.GetStoreType() || !stores[0].Equals(store) || !passwords[0].Equals(this.ClientCertificate.GetStorePassword()) || !subjects[0].Equals(this.ClientCertificate.GetSubject());
				if (flag4)
				{
					this.ClientCertificate = new Certificate(storeTypes[0], stores[0], passwords[0], subjects[0]);
					this.Context.Certificate = this.ClientCertificate;
					this.Log("The certificate is changed in the event SSLConnectionRequest.");
				}
			}
			int selectedScheme = 0;
			if (sessionIds.Count != 0)
			{
				ObjectList supportedSchemes = TlsClientHandshake.GetSignatureSchemes(this.ClientCertificate, this.SignatureSchemes);
				// The first client scheme, in client order, that the certificate supports is used
				// for both the peer and the local signature scheme.
				for (i = 0; i < sessionIds.Count; i++)
				{
					int scheme = (int)sessionIds[i];
					for (int s = 0; s < supportedSchemes.Count; s++)
					{
						bool flag5 = scheme == (int)supportedSchemes[s];
						if (flag5)
						{
							this.Context.PeerSignatureScheme = scheme;
							selectedScheme = scheme;
							break;
						}
					}
					bool flag6 = selectedScheme != 0;
					if (flag6)
					{
						this.Context.LocalSignatureScheme = selectedScheme;
						break;
					}
				}
				flag = this.VerboseLogging;
				if (flag)
				{
					this.LogVerbose("Selected Tls13_PeerSignatureScheme:" + ChainStatusCodes.SignatureSchemeName(this.Context.PeerSignatureScheme));
					this.LogVerbose("Selected Tls13_OurSignatureScheme:" + ChainStatusCodes.SignatureSchemeName(this.Context.LocalSignatureScheme));
				}
			}
			// Under the TLS 1.3-only policy, any other negotiated version ends the handshake with
			// a fatal handshake_failure (40) alert.
			flag = this.VersionPolicy == Tls13OnlyPolicy && !this.SendCertificateChain;
			if (flag)
			{
				await this.SendAlertRecord(2, 40);
				throw new HandshakeException(ErrorHandshakeFailure, "Could not agree on tls version. Only tls 1.3 is accepted.");
			}
			flag = this.SendCertificateChain && selectedScheme == 0;
			if (flag)
			{
				await this.SendAlert(40, "Cannot find a matching signature scheme.");
			}
			int[] offeredSuites = groupIds;
			Certificate certificate = this.ClientCertificate;
			ObjectList groupList = this.SendCertificateChain ? clientGroups : keyShares;
			CipherSuiteNames cipherSuite = CipherSuiteNames.SelectSuite(offeredSuites, certificate, groupList, this.CipherSuiteList, this.AllowedProtocols, this.SslFlags, this.SendCertificateChain, this.UseStrictPolicy());
			flag = cipherSuite == null;
			if (flag)
			{
				await this.SendAlertRecord(2, 40);
				throw new HandshakeException(ErrorHandshakeFailure, "Could not agree on a cipher suite");
			}
			// If TLS 1.3 was negotiated but the chosen suite reports a version other than 772 (TLS
			// 1.3), the handshake falls back to the suite's own version.
			flag = this.SendCertificateChain && cipherSuite.ProtocolVersion() != 772;
			if (flag)
			{
				this.SendCertificateChain = false;
				cipherCode = (short)(cipherSuite.ProtocolVersion() & 65535);
				this.Context.NegotiatedVersion = cipherCode;
			}
			this.Log(TlsClientHandshake.DescribeVersion(cipherCode));
			this.Log("Selected Cipher Suite: " + cipherSuite.ToString());
			// For a negotiated TLS 1.2 (771) or older version (768 to 770), the matching sentinel
			// overwrites the last bytes of ServerRandom when downgrade protection is on.
			flag = this.IsDowngradeProtectionEnabled() && !CipherSuitePolicy.IsTls13(cipherCode) && !this.SendCertificateChain;
			if (flag)
			{
				byte[] sentinel = null;
				flag = cipherCode == 771;
				if (flag)
				{
					sentinel = ChainStatusCodes.DowngradeTls12;
				}
				else
				{
					flag = cipherCode >= 768 && cipherCode <= 770;
					if (flag)
					{
						sentinel = ChainStatusCodes.DowngradeTls11;
					}
				}
				flag = sentinel != null;
				if (flag)
				{
					Array.Copy(sentinel, 0, this.Context.ServerRandom, this.Context.ServerRandom.Length - sentinel.Length, sentinel.Length);
				}
			}
			if (this.SendCertificateChain)
			{
				byte[] buffer = null;
				int groupCode = 0;
				bool flag13 = clientGroups.Count == 0;
				if (flag13)
				{
					await this.SendAlertRecord(2, 40);
					throw new HandshakeException(ErrorHandshakeFailure, "Could not agree on a group");
				}
				// The first client key share, in client order, whose group is in clientGroups
				// supplies the peer's public key bytes and the group code.
				for (i = 0; i < certificateTypes.Count; i++)
				{
					int shareGroup = (int)hashAlgorithms[i];
					for (int j = 0; j < clientGroups.Count; j++)
					{
						flag = (int)clientGroups[j] == shareGroup;
						if (flag)
						{
							buffer = (byte[])certificateTypes[i];
							groupCode = shareGroup;
							break;
						}
					}
					bool flag14 = buffer != null;
					if (flag14)
					{
						break;
					}
				}
				this.Log("Selected Group: " + ChainStatusCodes.GroupName(groupCode));
				bool flag15 = buffer == null;
				if (flag15)
				{
					// With no usable share on the first hello, a HelloRetryRequest asks for
					// clientGroups[0]. The transcript is first replaced by a synthetic message:
					// type 254, a three-byte length whose top two bytes are zero, then the hash of
					// the first hello. A second hello that still lacks a usable share gets a
					// decode_error alert instead.
					bool flag16 = clientGroups.Count > 0 && !this.Context.HelloRetryRequestReceived;
					if (flag16)
					{
						this.Context.SessionId = publicKey;
						this.Context.SecurityParameters.SetCipherSuite(cipherSuite);
						this.Context.SecurityParameters.SetCompressionMethod(compressionMethod);
						this.Context.ApplySecurityParameters();
						byte[] messageHash = this.Context.HashMessage(this.Transcript.ToArray());
						this.Transcript.Clear();
						this.Transcript.AppendByte(254);
						this.Transcript.AppendBytes(new byte[2]);
						this.Transcript.AppendByte(messageHash.Length);
						this.Transcript.AppendBytes(messageHash);
						await this.SendHelloRetryRequest(this.Context, cipherSuite.GetId(), (int)clientGroups[0]);
						return;
					}
					await this.SendAlert(50, "Invalid key share for DHE group.");
				}
				DiffieHellman keyExchange;
				// Elliptic-curve groups use a managed ECDH object with a freshly generated key
				// pair; other groups use a finite-field responder initialised for the group code.
				if (TlsClientHandshake.IsEcdhGroup(groupCode))
				{
					keyExchange = DiffieHellman.CreateManaged();
					EcdhKeyAgreement ecdh = (EcdhKeyAgreement)(object)keyExchange;
					ecdh.SetGroup(groupCode, true);
					ecdh.GenerateKeyPair();
				}
				else
				{
					keyExchange = DiffieHellman.CreateResponder();
					keyExchange.Initialize(false, groupCode, true);
				}
				this.Context.KeyExchange = keyExchange;
				this.LogBytes("selectedKeyShare", buffer);
				this.Context.KeyExchange.SetPeerPublicKeyBytes(buffer);
				buffer = null;
			}
			else if (cipherSuite.IsEcdhe())
			{
				int selectedGroup;
				// Some ECDHE suites tie the group to the certificate's own curve; the rest take
				// the first group from keyShares, so an empty list is fatal.
				if (cipherSuite.UsesCertificateCurve())
				{
					selectedGroup = EcdhKeyAgreement.GroupFromCurve(((CertificateConfig)ChainValidator.GetPublicKeyConfig(this.ClientCertificate)).Curve);
				}
				else
				{
					bool flag17 = keyShares.Count == 0;
					if (flag17)
					{
						await this.SendAlertRecord(2, 40);
						throw new HandshakeException(ErrorHandshakeFailure, "Could not agree on a group");
					}
					selectedGroup = (int)keyShares[0];
				}
				this.Log("Selected Group: " + ChainStatusCodes.GroupName(selectedGroup));
				DiffieHellman agreement = DiffieHellman.CreateManaged();
				((EcdhKeyAgreement)(object)agreement).SetGroup(selectedGroup, false);
				this.Context.KeyExchange = agreement;
			}
			// Before TLS 1.3, a new session needs a fresh server session id. A resumed session
			// keeps the client's id, and TLS 1.3 echoes whatever id the client sent.
			if (!this.SendCertificateChain && keyParameters == null)
			{
				publicKey = this.GenerateSessionId();
			}
			this.Context.SessionId = publicKey;
			// Both the current and pending parameter sets get the chosen suite and compression
			// method before ApplySecurityParameters and the server flight, which depend on them.
			this.Context.SecurityParameters.SetCipherSuite(cipherSuite);
			this.Context.SecurityParameters.SetCompressionMethod(compressionMethod);
			this.Context.PendingSecurityParameters.SetCipherSuite(cipherSuite);
			this.Context.PendingSecurityParameters.SetCompressionMethod(compressionMethod);
			this.Context.ApplySecurityParameters();
			await this.SendServerFlight(keyParameters);
		}
		private async Task ProcessClientKeyExchange(HandshakeReader reader, int exchangeFlag)
		{
			// ClientKeyExchange is expected only in handshake states 8 and 4.
			bool flag = this.HandshakeState != 8 && this.HandshakeState != 4;
			if (flag)
			{
				await this.HandleUnexpectedMessage("ClientKeyExchange");
			}
			// The algorithm code comes from the suite fixed in ProcessClientHello: codes 1 and 2
			// go to the RSA handler, 11 through 15 to the ECDH handler, and every other code to
			// the DH handler.
			int algorithm = this.Context.SecurityParameters.PrfParameters.KeyExchangeAlgorithm();
			switch (algorithm)
			{
			case 1:
			case 2:
			{
					this.ProcessRsaKeyExchange(reader, exchangeFlag);
					return;
			}
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
			{
					this.ProcessEcdhKeyExchange(reader);
					return;
			}
			default:
			{
					this.ProcessDhKeyExchange(reader, exchangeFlag);
					return;
			}
			}
		}
	}
}
