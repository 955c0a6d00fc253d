/*
 * Parses an incoming ClientHello from a ByteBuffer and turns it into a negotiated handshake state.
 * The reader is consumed in wire order: version data, 32 bytes, session ID, cipher suites,
 * compression methods, then extensions, so the read calls cannot be reordered. Offered groups are
 * filtered against the configured curves, and renegotiation info is checked against the stored
 * client Finished data. The handler hook may swap the server certificate before a cipher suite is
 * chosen. The chosen suite, compression method, group and session ID are written into
 * currentState, and any resumed session is then passed to ReadTicketAsync.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using nsoftware.DraviNix;

namespace Records {
	internal sealed partial class ClientHandshake : IRecordChannel
	{
		private async Task ProcessClientHelloAsync(ByteBuffer reader)
		{
			// In state 10 with peer verification off, the message is refused instead of parsed,
			// and the rest of reader is left unread.
			if ((this.connectionState == 10) && (!this.GetVerifyPeer()))
			{
				this.LogMessage("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				await this.ReadRecordAsync(1, 100);
			}
			else
			{
				// Outside states 10 and 2 an alert is sent, but parsing still continues below.
				if (this.connectionState != 10 && this.connectionState != 2)
				{
					await this.SendAlertAsync("ClientHello");
				}
				this.LogMessage(this.DescribeEnabledVersions());

				// A fresh state object replaces currentState before any field is filled, and every
				// later assignment targets it.
				this.currentState = this.BuildClientHello2();

				ClientHelloMessage clientHello = new ClientHelloMessage();
				clientHello.M(reader.B(), new int[] { reader.s() });
				reader.l();
				this.currentState.dah = (short)(clientHello.B);

				// The returned value is used as the negotiated protocol version for suite
				// selection and logging.
				short flags = await this.ReadServerHelloAsync(clientHello, true);

				short protocolVersion = flags;
				this.isResumingSession = false;
				this.currentState.q = protocolVersion;
				this.currentState.daj = reader.kN(32);

				byte[] receivedSessionId = reader.kN(reader.V());
				byte[] sessionId = receivedSessionId;

				// A null result means no stored session matched the offered ID, which later causes
				// a new session ID to be generated.
				TlsCredentials resumedSession = this.LoadSessionState(sessionId);

				if (resumedSession != null)
				{
					this.LogMessage("Resuming previous SSL session.");
				}

				// The length prefix counts bytes and each suite takes two, so 8 bytes yields 4
				// suites.
				int cipherCount = reader.l() / 2;
				int[] cipherSuites = new int[cipherCount];

				for (int i = 0; i < cipherCount; i++)
				{
					// Masking keeps only the low 16 bits.
					cipherSuites[i] = (int)(reader.l() & ushort.MaxValue);
				}

				this.LogMessage(ClientHandshake.DescribeCipherSuites(cipherSuites));

				byte[] compressionMethods = reader.kN(reader.V());
				int compressionMethod = -1;

				// Only null compression (0) is accepted. For a list of {1, 0} the loop stops at
				// index 1 and compressionMethod becomes 0, while a list without 0 leaves -1 and
				// fails below.
				for (int j = 0; j < compressionMethods.Length; j++)
				{
					if (compressionMethods[j] == 0)
					{
						compressionMethod = (int)compressionMethods[j];
						break;
					}
				}

				if (compressionMethod != 0)
				{
					await this.ReadRecordAsync(2, 40);
					throw new TlsException(278, "Could not agree on a compression method");
				}

				CertificateCollection extensionTypes = new CertificateCollection();
				CertificateCollection extensionData = new CertificateCollection();
				int extensionsLength = reader.W();

				if (extensionsLength > 0)
				{
					// The return value is the number of bytes consumed. A mismatch with the
					// declared length only sends a warning, and processing continues with what was
					// parsed.
					int readLength = ClientHandshake.ReadPairedVector(reader, 2, 2, 2, extensionTypes, extensionData);

					if (readLength != extensionsLength)
					{
						await this.SendWarningAsync(50, "Invalid Extensions.");
					}
				}

				CertificateCollection unusedList = new CertificateCollection();
				CertificateCollection supportedGroups = new CertificateCollection();
				CertificateCollection signatureAlgorithms = new CertificateCollection();

				for (int i = 0; i < extensionTypes.Count; i++)
				{
					int extensionType = (int)extensionTypes[i] & 65535;
					byte[] bytes = (byte[])extensionData[i];

					switch (extensionType)
					{
					case 10:
						CertificateCollection offeredGroups = new CertificateCollection();
						int groupsLength = ClientHandshake.ReadVector(new ByteBuffer(bytes), 2, 2, offeredGroups);

						if (groupsLength != bytes.Length)
						{
							await this.SendWarningAsync(50, "Invalid EXT_SUPPORTED_GROUPS");
						}

						string[] groupNames = Records.TextHelper.Q(this.namedCurves, ",", true, false);

						// Keeps the intersection of offered and configured groups in the client's
						// order, so supportedGroups[0] is the client's most preferred group that
						// is also configured.
						for (int groupIndex = 0; groupIndex < offeredGroups.Count; groupIndex++)
						{
							int groupId = (int)offeredGroups[groupIndex];

							for (int nameIndex = 0; nameIndex < groupNames.Length; nameIndex++)
							{
								int configuredId = ChainResultCodes.n(groupNames[nameIndex]);
								if (configuredId == groupId)
								{
									supportedGroups.Add(groupId);
									break;
								}
							}
						}
						break;

					case 13:
						int signaturesLength = ClientHandshake.ReadVector(new ByteBuffer(bytes), 2, 2, signatureAlgorithms);

						if (signaturesLength != bytes.Length)
						{
							await this.SendWarningAsync(50, "Invalid EXT_SIG_ALG");
						}
						break;

					case 65281:
						ByteBuffer renegotiationReader = new ByteBuffer(bytes);
						int renegotiationLength = renegotiationReader.V();

						// An empty renegotiation_info outside state 10 resets both Finished values
						// to EmptyArrays.ContentLength. Any other value must match the stored
						// client Finished data exactly, or the handshake is aborted.
						if (renegotiationLength == 0 && this.connectionState != 10)
						{
							this.serverFinishedVerify = (this.clientFinishedVerify = EmptyArrays.ContentLength);
							this.earlyDataAccepted = true;
						}
						else
						{
							if (renegotiationLength != 12 && renegotiationLength != 36)
							{
								await this.ReadRecordAsync(2, 47);
								throw new TlsException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}

							if (!Records.TextHelper.n(renegotiationReader.kN(renegotiationLength), this.clientFinishedVerify))
							{
								await this.ReadRecordAsync(2, 47);
								throw new TlsException(286, "Invalid EXT_RENEGOTIATION_INFO");
							}

							if (this.connectionState == 10)
							{
								this.handshakeActive = true;
								this.LogMessage("Rehandshake start");
							}
							this.earlyDataAccepted = true;
						}
						break;

					case 23:
						if (this.clientExtensions.com)
						{
							this.isRenegotiation = true;
						}
						break;
					}
				}

				string cipherNames = "";
				string signatureNames = "";
				int index;

				for (index = 0; index < cipherCount; index++)
				{
					// Suite 255 is the renegotiation signalling value. It is rejected in state 10
					// and otherwise treated like an empty renegotiation_info.
					if (cipherSuites[index] == 255)
					{
						if (this.connectionState == 10)
						{
							await this.ReadRecordAsync(2, 40);
							throw new TlsException(286, "Invalid EXT_RENEGOTIATION_INFO");
						}
						this.earlyDataAccepted = true;
						this.serverFinishedVerify = (this.clientFinishedVerify = EmptyArrays.ContentLength);
					}

					string cipherName = CipherSuite.NameOf(cipherSuites[index]);

					// Names starting with "Unknown" are left out of the comma-separated list
					// passed to the handler.
					if (!cipherName.StartsWith("Unknown", StringComparison.Ordinal))
					{
						if (cipherNames.Length > 0)
						{
							cipherNames += ",";
						}

						cipherNames += cipherName;
					}
				}

				for (index = 0; index < signatureAlgorithms.Count; index++)
				{
					string signatureName = ChainResultCodes.U((int)signatureAlgorithms[index]);

					// A name equal to the plain number means no name is known, so it is skipped.
					if (!signatureName.Equals(signatureAlgorithms[index].ToString()))
					{
						if (signatureNames.Length > 0)
						{
							signatureNames += ",";
						}

						signatureNames += signatureName;
					}
				}

				string certificateName = Records.TextHelper.Uy(this.keyCredentials.O());
				// Single-element arrays let ReportHandshakeParams replace the certificate values
				// in place.
				int[] certificateCodes = new int[] { this.keyCredentials.g() };
				string[] certificateSubjects = new string[] { certificateName };
				string[] certificateIssuers = new string[] { this.keyCredentials.C() };
				string[] certificateSerials = new string[] { this.keyCredentials.it() };

				this.ReportHandshakeParams(cipherNames, signatureNames, certificateCodes, certificateSubjects, certificateIssuers, certificateSerials);

				// The certificate is replaced only when all three strings come back non-null and
				// at least one value differs from the current credentials.
				if (certificateSubjects[0] != null && certificateIssuers[0] != null && certificateSerials[0] != null && (certificateCodes[0] != this.keyCredentials.g() || !certificateSubjects[0].Equals(certificateName) || !certificateIssuers[0].Equals(this.keyCredentials.C()) || !certificateSerials[0].Equals(this.keyCredentials.it())))
				{
					this.keyCredentials = new CertificateData(certificateCodes[0], certificateSubjects[0], certificateIssuers[0], certificateSerials[0]);
					this.currentState.dam = this.keyCredentials;
					this.LogMessage("The certificate is changed in the event SSLConnectionRequest.");
				}

				// Runs after the possible certificate swap, so the suite is chosen against the
				// credentials actually in use.
				CipherSuite suite = CipherSuite.SelectSuite(cipherSuites, this.keyCredentials, supportedGroups, this.expectedHost, this.bit, this.allowSrp, false, (int)(protocolVersion));

				if (suite == null)
				{
					await this.ReadRecordAsync(2, 40);
					throw new TlsException(278, "Could not agree on a cipher suite");
				}

				this.LogMessage(ClientHandshake.DescribeSelectedVersion((int)(protocolVersion)));
				this.LogMessage("Selected Cipher Suite: " + suite.ToString());

				if (suite.IsEcdh())
				{
					int selectedGroup;

					// Static ECDH takes its group from the certificate's key. Ephemeral ECDH uses
					// the first shared group and fails when none was shared.
					if (suite.IsEcdhStatic())
					{
						selectedGroup = GroupBase.E(((CertificateEntry3)CertificateUtil.h(this.keyCredentials)).ahi);
					}
					else
					{
						if (supportedGroups.Count == 0)
						{
							await this.ReadRecordAsync(2, 40);
							throw new TlsException(278, "Could not agree on a group");
						}

						selectedGroup = (int)supportedGroups[0];
					}

					this.LogMessage("Selected Group: " + ChainResultCodes.Q(selectedGroup));
					EcGroup group = EcGroup.n();
					((GroupBase)(object)group).X(selectedGroup, false);
					this.currentState.dao = group;
				}

				// isResumingSession is set false above, so this depends only on whether a stored
				// session was found. A resumed session keeps the client's ID.
				if (!this.isResumingSession && resumedSession == null)
				{
					sessionId = this.GenerateRandomValue();
				}

				this.currentState.dai = sessionId;

				// v and dap both receive the same suite and compression method before d() is
				// called.
				this.currentState.v.F(suite);
				this.currentState.v.g(compressionMethod);
				this.currentState.dap.F(suite);
				this.currentState.dap.g(compressionMethod);

				this.currentState.d();

				await this.ReadTicketAsync(resumedSession);
			}
		}
	}
}
