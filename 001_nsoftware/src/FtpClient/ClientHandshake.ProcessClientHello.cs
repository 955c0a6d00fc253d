using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/************************ ClientHandshake *************************/

using FtpClient;
using FtpLogging;

namespace FtpClient
{
	internal partial class ClientHandshake : ISocketClient
	{
		internal async Task ProcessClientHelloAsync(ByteBuffer2 reader, int length)
		{
			FtpLogging.ObjectList sharedGroups = new FtpLogging.ObjectList();
			List<KeyShare> keyShares = new List<KeyShare>();
			FtpLogging.ObjectList signatureSchemes = new FtpLogging.ObjectList();
			CipherSuiteNames selectedSuite = null;
			string[] groupNames;
			ClientHelloMessage clientHello = new ClientHelloMessage(); // storage for the data we find in the incoming ClientHello.

			resumingSession = true;
			recordVersion = -1;
			alertState = null;
			cipherSuite = clientHello;

			// modify the record to exclude the record header and the handshake header
			clientHello._R5G = StringUtil._U8H(reader._uyA(), reader._Fqg() - 4, length + 4);

			clientHello._wq(reader._yYg(), new Int32[] { reader._Fqg() });

			Int16 version = await ProcessHelloMessageAsync(clientHello, false);

			if (VersionPolicy._PKg(version))
			{
				// we now need to ensure that the key exchange methods overlap
				if (clientHello._xff._QyH(10)) // supported_groups
				{
					// Shared groups keep the client's offer order, so sharedGroups[0] is the
					// client's most preferred group we also accept. The inner break adds each
					// offered group at most once.
					FtpLogging.ObjectList offeredGroups = clientHello._xff._Kdc(10)._rhA();
					groupNames = StringUtil._ssF(keyShareGroupNames, ",", true, false);
					for (int i = 0; i < offeredGroups.Count; i++)
					{
						int group = (int)(offeredGroups[i]);
						for (int j = 0; j < groupNames.Length; j++)
						{
							// When Defaults._OaD is set, only names also in DefaultKeyShareGroups
							// may match.
							if (Defaults._OaD == false || DefaultKeyShareGroups.Contains(groupNames[j]))
							{
								if (TlsConstants._23h(groupNames[j]) == group)
								{
									sharedGroups.Add(group);
									break;
								}
							}
						}
					}
				}

				selectedSuite = CipherSuiteNames._7hH(clientHello._Z6C, certificateInfo, sharedGroups, serverNameIndication, verifyPeer, allowRenegotiation, true, version);
				if (selectedSuite != null && selectedSuite._ZFc() != 772)
					resumingSession = false; // the selected suite must belong to TLS 1.3 (0x0304)
			}
			else
				resumingSession = false; // TLS 1.3 disabled

			if (resumingSession == false)
			{
				// In this configuration there is no legacy fallback. The alert goes out before the
				// throw so the peer learns why.
				if (cipherFlags == MaskProtocol)
				{
					await SendAlertAsync(2, 40); // fatal handshake_failure
					throw new OAuthException(ErrorCodeHandshake, "Could not agree on tls version. Only tls 1.3 is accepted.");
				}

				// continue with the legacy handshake
				await ReadMessageAsync(reader, length);
			}
			else
			{
				// A second ClientHello on a connected session is only answered with a warning. The
				// connection stays open and nothing else is processed.
				if (connectionState == StateConnected && GetEnableClientAuth() == false)
				{
					FireStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");

					await SendAlertAsync(1, 100); // warning no_renegotiation
					return;
				}
				else if (connectionState != StateConnected && connectionState != 2)
				{
					await SetServerNameAsync("ClientHello");
				}

				FireStatus(EnabledVersionsText());

				// always create a new record if we dont have one already or its no longer active
				if (currentContext == null || currentContext._7n == false)
					currentContext = CreateClientHelloState();

				currentContext._0TC = (short)clientHello._osB; // set the modified protocol version
				currentContext._6pi = version; // set by the operation above

				// store random client data
				currentContext._pYC = clientHello._PGB;

				// session id is the same id as the client provided
				byte[] sessionId = clientHello._mmG;
				SessionState resumedSession = LookupSession(sessionId);
				if (resumedSession != null)
				{
					FireStatus("Resuming previous SSL session.");
				}

				FireStatus(FormatCipherSuites(clientHello._Z6C));

				// The list must be exactly one entry of 0 (null compression). An empty list or any
				// extra method aborts.
				if (clientHello._rcD.Length != 1 || clientHello._rcD[0] != 0)
				{
					await SendAlertAsync(2, 40); // fatal handshake_failure
					throw new OAuthException(ErrorCodeHandshake, "Could not agree on a compression method");
				}

				if (clientHello._xff._QyH(13)) // signature_algorithms
					signatureSchemes = clientHello._xff._Kdc(13)._UQD();

				if (clientHello._xff._QyH(51)) // key_share
					keyShares = clientHello._xff._Kdc(51)._T5e();

				if (clientHello._xff._QyH(41)) // pre_shared_key
				{
					byte[] identities = clientHello._xff._Kdc(41)._QVg;
					byte[] transcript = reader._dDH(5, length + 4);
					// Single-element array used as an out slot. It stays -1 when no identity is
					// accepted, which leaves handshakeDone false and disables early data.
					int[] selectedIdentity = new Int32[] { -1 };
					alertState = SelectPskIdentity(identities, transcript, selectedIdentity);
					resumptionSecret = (alertState == null ? Defaults.Standard : alertState._gdD);
					keyBlock = Defaults.Standard;
					recordVersion = selectedIdentity[0];
					handshakeDone = (recordVersion >= 0);
					earlyDataEnabled = (handshakeDone && clientHello._xff._QyH(42) && alertState._y5G > 0);
				}
				// we can only echo extended_master_secret if we also offered it at the ClientHello stage.
				if (clientHello._xff._QyH(23) && extensionFlags._JAG)  // extended_master_secret
					extendedMasterSecret = true;

				string cipherNames = "";
				string schemeNames = "";
				for (int i = 0; i < clientHello._Z6C.Length; i++)
				{
					// Seeing this value anywhere in the list sets allowUnsafeLegacy, whatever the
					// other suites are.
					if (clientHello._Z6C[i] == 255) // TLS_EMPTY_RENEGOTIATION_INFO_SCSV
					{
						allowUnsafeLegacy = true;
						serverKeyShare = clientKeyShare = Defaults.Standard; // ensure empty flags for the next connection
					}

					string name = CipherSuiteNames._AEA(clientHello._Z6C[i]);
					if (name.StartsWith("Unknown", StringComparison.Ordinal) == false)
					{
						if (cipherNames.Length > 0)
							cipherNames += ",";
						cipherNames += name;
					}
				}
				for (int i = 0; i < signatureSchemes.Count; i++)
				{
					string name = TlsConstants._GED((int)(signatureSchemes[i]));
					// A scheme the lookup cannot name comes back as its own number and is left out
					// of the event text.
					if (name.Equals(((int)(signatureSchemes[i])).ToString()) == false)
					{
						if (schemeNames.Length > 0)
							schemeNames += ",";
						schemeNames += name;
					}
				}

				string storeData = StringUtil._dQC(certificateInfo.GetStoreData());
				int[] storeTypes = new int[] { certificateInfo.GetStoreType() };
				string[] stores = new string[] { storeData };
				string[] passwords = new string[] { certificateInfo.GetStorePassword() };
				string[] subjects = new string[] { certificateInfo.GetDistinguishedName() };
				// The handler may overwrite the single array elements. The arrays act as
				// by-reference slots.
				FireConnectionRequest(cipherNames, schemeNames, storeTypes, stores, passwords, subjects);

				// if cert info was changed in the event - then we need to load the new cert.
				if (stores[0] != null && passwords[0] != null && subjects[0] != null)
				{
					// The certificate is reloaded only when all three strings are non-null and at
					// least one of the four values changed.
					if (storeTypes[0] != certificateInfo.GetStoreType() || stores[0].Equals(storeData) == false || passwords[0].Equals(certificateInfo.GetStorePassword()) == false || subjects[0].Equals(certificateInfo.GetDistinguishedName()) == false)
					{
						certificateInfo = new StoredCertificate(storeTypes[0], stores[0], passwords[0], subjects[0]);
						currentContext._Hsh = certificateInfo;
						FireStatus("The certificate is changed in the event SSLConnectionRequest.");
					}
				}

				// the first scheme offered by the client that our certificate supports is selected.
				int selectedScheme = 0;
				if (signatureSchemes.Count > 0)
				{
					FtpLogging.ObjectList supportedSchemes = ClientHandshake.FilterGroupsForKeyExchange(certificateInfo, protocolVersions);
					// The outer loop runs over the client's list, so client preference decides
					// among schemes our certificate supports.
					for (int i = 0; i < signatureSchemes.Count; i++)
					{
						int scheme = (int)(signatureSchemes[i]);
						for (int j = 0; j < supportedSchemes.Count; j++)
						{
							if (scheme == (int)(supportedSchemes[j]))
							{
								currentContext._7wg = scheme;
								selectedScheme = scheme;
								break;
							}
						}
						if (selectedScheme != 0)
						{
							currentContext._uXG = selectedScheme;
							break;
						}
					}

					if (DebugEnabled)
					{
						LogMessage("Selected Tls13_PeerSignatureScheme:" + TlsConstants._GED(currentContext._7wg));
						LogMessage("Selected Tls13_OurSignatureScheme:" + TlsConstants._GED(currentContext._uXG));
					}

				}

				if (selectedScheme == 0)
				{
					await SendChangeCipherAsync(40, "Cannot find a matching signature scheme.");
				}
				if (selectedSuite == null)
				{
					await SendAlertAsync(2, 40); // fatal handshake_failure
					throw new OAuthException(ErrorCodeHandshake, "Could not agree on a cipher suite");
				}
				FireStatus(VersionName(version));
				FireStatus("Selected Cipher Suite: " + selectedSuite);
				byte[] keyShare = null;
				int groupId = 0;

				if (sharedGroups.Count == 0)
				{
					await SendAlertAsync(2, 40); // fatal handshake_failure
					throw new OAuthException(ErrorCodeHandshake, "Could not agree on a group");
				}

				// The key share is taken in the client's key_share order. It can belong to a group
				// other than sharedGroups[0].
				for (int i = 0; i < keyShares.Count; i++)
				{
					KeyShare entry = keyShares[i];
					for (int j = 0; j < sharedGroups.Count; j++)
					{
						if ((int)(sharedGroups[j]) == entry._wlH)
						{
							keyShare = entry._Kki;
							groupId = entry._wlH;
							break;
						}
					}
					if (keyShare != null)
					{
						break;
					}
				}

				FireStatus("Selected Group: " + TlsConstants._fcF(groupId));

				if (keyShare == null)
				{
					// the client sent no key for a shared group: ask it to retry with the first shared group, unless we already did.
					if (sharedGroups.Count > 0 && currentContext._7n == false)
					{
						currentContext._P4c = sessionId;
						currentContext._4JI._DKb(selectedSuite);
						currentContext._vS();
						// The transcript so far is replaced by a synthetic message_hash message
						// holding its hash.
						byte[] hash = currentContext._zmE(handshakeBuffer._yYg()); //hash

						handshakeBuffer._AjI();
						handshakeBuffer._Std(254); // type = message_hash
						// Only the last length byte carries the hash size. A 32-byte hash gives 00
						// 00 20, so the hash must be shorter than 256 bytes.
						handshakeBuffer._Ri(new byte[] { 0x00, 0x00 }); // 24-bit length, completed by the hash length below
						handshakeBuffer._Std(hash.Length);
						handshakeBuffer._Ri(hash);

						await ProcessFinishedAsync(currentContext, selectedSuite._jje(), (int)(sharedGroups[0])); // passes in the selected group
						return; // does not go on to send ServerHello, EncryptedExtensions etc...
					}

					await SendChangeCipherAsync(50, "Invalid key share for DHE group.");
				}

				SupportedGroup keyExchange;
				// Each factory returns SupportedGroup; the cast picks the concrete type that fits
				// this group id.
				if (IsNamedGroup(groupId))
				{
					keyExchange = SupportedGroup._7Ie();
					EcdheKeyShare ecdhe = (EcdheKeyShare)(object)keyExchange;
					ecdhe._45B(groupId, true);
					ecdhe._LKe();
				}
				else if (IsSignatureSchemeCode(groupId))
				{
					keyExchange = SupportedGroup._p8e();
					((DheKeyShare)(object)keyExchange)._H6A(groupId);
				}
				else if (IsHybridGroup(groupId))
				{
					keyExchange = SupportedGroup._8hG();
					X25519KeyShare x25519 = (X25519KeyShare)(object)keyExchange;
					x25519._IlB(groupId);
					x25519._4wH();
				}
				else
				{
					keyExchange = SupportedGroup._WEF();
					keyExchange._tQH(false, groupId, true);
				}

				// The exchange object must be stored before _xiF consumes the client's key.
				currentContext._ymH = keyExchange;
				LogHexDump("selectedKeyShare", keyShare);
				currentContext._ymH._xiF(keyShare);

				// This is the same context setup as the retry branch, plus _8R, before the server
				// flight is sent.
				currentContext._P4c = sessionId;
				currentContext._4JI._DKb(selectedSuite);
				currentContext._8R._DKb(selectedSuite);
				currentContext._vS();

				await SendServerKeyExchangeAsync(resumedSession);
			}
		}
	}
}
