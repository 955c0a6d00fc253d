/*
 * Runs the client side of a record-layer handshake as hand-written async state machines, each a
 * class implementing IAsyncStateMachine whose MoveNext an AsyncTaskMethodBuilder resumes after
 * each await. ConnectStateMachine sequences the whole connect, branching on IsMultiplexedRecords
 * and UseExtendedMasterSecret, which the hello machines set. ServerHelloStateMachine and
 * HelloRetryStateMachine parse the server's hello into the owner's Session, and
 * CertificateStateMachine reads and validates the peer's certificate list for either side. In each
 * machine with a MoveNext shown, an integer state field holds the resume point and an awaiter
 * field carries a pending task across a suspension; -1 means running and -2 means finished.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Records
{
	internal sealed partial class ClientHandshake : IRecordChannel
	{
		private sealed partial class ConnectStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Returned by a step that has registered a continuation; MoveNext must return at once
			/// and wait for the builder to call it again.
			/// </summary>
			private const int StepSuspended = -100;

			/// <summary>
			/// Ends the step loop so the builder's task is completed with a result.
			/// </summary>
			private const int StepDone = -101;

			/// <summary>
			/// Entry into the full-handshake send steps; along with steps 9 to 12 it runs inside
			/// the try that sends failures to cleanup.
			/// </summary>
			private const int StepProtected = 100;

			/// <summary>
			/// Flushes the owner and then rethrows any failure stored by a protected step.
			/// </summary>
			private const int StepCleanup = 101;

			/// <summary>
			/// Resumes at the stored State and runs steps synchronously, each returning the next
			/// step number, until one suspends or the machine is done. A failure from any step
			/// outside the protected set reaches the outer catch and faults the builder's task.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int step = State;
				try
				{
					while (step != StepDone)
					{
						// Only failures from protected steps are caught here: they are kept in
						// Resource and control goes to StepCleanup, so output is flushed before
						// the error surfaces. For example, if SendKeyExchangeAsync faults, step
						// 10's CompleteStep throws, step 101 awaits FlushAsync, and step 13
						// rethrows it.
						if (step == StepProtected || (step >= 9 && step <= 12))
						{
							try
							{
								step = RunProtectedStep(step);
							}
							catch (Exception ex)
							{
								Resource = ex;
								step = StepCleanup;
							}
						}
						else
						{
							step = RunStep(step);
						}
						if (step == StepSuspended)
						{
							return;
						}
					}
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			/// <summary>
			/// Each numbered case is a resume point: it first calls CompleteStep to take the result
			/// of the task awaited by the previous step, which rethrows that task's failure, then
			/// does its own work and awaits the next task through AwaitStep.
			/// </summary>
			private int RunStep(int step)
			{
				switch (step)
				{
					// Starts the path taken when IsMultiplexedRecords is set: handshake keys are
					// derived before the server's remaining messages are read.
					case 0:
						CompleteStep();
						Owner.DeriveHandshakeKeys();
						return AwaitStep(Owner.ReadServerMessagesAsync(Owner.Session), 1);
					case 1:
						CompleteStep();
						// If UseExtendedMasterSecret is already set, the certificate, verify and
						// finished sends are skipped and the session is activated at once.
						// Otherwise certificate and verify go out only with client authentication
						// on a non-anonymous suite.
						if (Owner.UseExtendedMasterSecret)
						{
							return AwaitStep(Owner.ActivateSessionAsync(Owner.Session), 5);
						}
						if (Owner.AuthenticateClients && !Owner.Session.Cipher.Suite.IsAnonymous())
						{
							return AwaitStep(Owner.SendTls13CertificateAsync(), 2);
						}
						return AwaitStep(Owner.SendTls13FinishedAsync(), 4);
					case 2:
						CompleteStep();
						return AwaitStep(Owner.SendTls13VerifyAsync(), 3);
					case 3:
						CompleteStep();
						return AwaitStep(Owner.SendTls13FinishedAsync(), 4);
					case 4:
						CompleteStep();
						return AwaitStep(Owner.ActivateSessionAsync(Owner.Session), 5);
					case 5:
						CompleteStep();
						Owner.SetHandshakeComplete(true);
						if (Owner.IsKeyUpdatePending)
						{
							// With a key update pending, the traffic secret is digested from the
							// handshake secret and installed before RecordVersion becomes 32.
							// Otherwise RecordVersion is 3 for client authentication on a
							// non-anonymous suite, and 8 in every other case.
							Owner.Session.Digest(Owner.Session.HandshakeSecret, Owner.Session.TrafficSecret);
							Owner.Session.Cipher.SetTrafficSecret(Owner.Session.TrafficSecret);
							Owner.RecordVersion = 32;
						}
						else
						{
							Owner.RecordVersion = (Owner.AuthenticateClients && !Owner.Session.Cipher.Suite.IsAnonymous()) ? 3 : 8;
						}
						return StepDone;
					case 6:
						// Follows SendClientHelloAsync on the non-multiplexed path.
						CompleteStep();
						Owner.RecordVersion = 8;
						if (Owner.ActiveSecurityContext == null)
						{
							Owner.ActiveSecurityContext = Owner.CreateRecordContext();
						}
						// A null Message enters the protected full handshake, with Resource
						// cleared so that cleanup sees no stale failure. Otherwise the master
						// secret from Message is installed and the shorter resumption path runs
						// through steps 7 and 8.
						if (Message == null)
						{
							Owner.StartFullHandshake();
							Resource = null;
							Index = 0;
							return StepProtected;
						}
						Owner.Session.MasterSecret = Message.GetMasterSecret();
						Owner.UseExtendedMasterSecret = true;
						Owner.DeriveKeys(Owner.Session);
						return AwaitStep(Owner.FinishResumptionAsync(), 7);
					case 7:
						CompleteStep();
						return AwaitStep(Owner.ActivateSessionAsync(Owner.Session), 8);
					case 8:
						CompleteStep();
						return StepDone;
					// Reached both after step 12 succeeds and after a protected step fails, so the
					// flush happens either way.
					case StepCleanup:
						return AwaitStep(Owner.FlushAsync(), 13);
					case 13:
						{
							CompleteStep();
							// Resource holds an exception only when a protected step failed.
							// ExceptionDispatchInfo rethrows it with its original stack trace, and
							// because this case is outside the protected set, that failure faults
							// the builder's task.
							Exception captured = Resource as Exception;
							if (captured != null)
							{
								ExceptionDispatchInfo.Capture(captured).Throw();
							}
							Resource = null;
							return StepDone;
						}
					// Any state without a case, including the entry state, starts the handshake.
					// IsMultiplexedRecords chooses between processing the server response (resume
					// at 0) and sending the client hello (resume at 6).
					default:
						if (Owner.IsMultiplexedRecords)
						{
							return AwaitStep(Owner.ProcessServerResponseAsync(Owner.Session), 0);
						}
						return AwaitStep(Owner.SendClientHelloAsync(Owner.Session), 6);
				}
			}

			/// <summary>
			/// Runs the full-handshake send sequence in this order: a client certificate only with
			/// a local certificate and a non-anonymous suite, then key exchange, then certificate
			/// verify only with client authentication on a non-anonymous suite, then finished.
			/// Every path ends at StepCleanup, and the default case covers StepProtected.
			/// </summary>
			private int RunProtectedStep(int step)
			{
				switch (step)
				{
					case 9:
						CompleteStep();
						return AwaitStep(Owner.SendKeyExchangeAsync(), 10);
					case 10:
						CompleteStep();
						if (Owner.AuthenticateClients && !Owner.Session.Cipher.Suite.IsAnonymous())
						{
							return AwaitStep(Owner.SendCertificateVerifyAsync(), 11);
						}
						return AwaitStep(Owner.SendFinishedMessagesAsync(), 12);
					case 11:
						CompleteStep();
						return AwaitStep(Owner.SendFinishedMessagesAsync(), 12);
					case 12:
						CompleteStep();
						return StepCleanup;
					default:
						if (Owner.LocalCertificate != null && !Owner.Session.Cipher.Suite.IsAnonymous())
						{
							return AwaitStep(Owner.SendClientCertificateAsync(), 9);
						}
						return AwaitStep(Owner.SendKeyExchangeAsync(), 10);
				}
			}

			/// <summary>
			/// The awaiter is stored even when the task has already completed, so that the resume
			/// case's CompleteStep can read its result. A completed task returns resumeState and
			/// the loop continues without yielding. Otherwise State is set before the machine is
			/// registered, so the builder's next MoveNext lands on that case.
			/// </summary>
			private int AwaitStep(Task task, int resumeState)
			{
				TaskAwaiter pending = task.GetAwaiter();
				Awaiter = pending;
				if (pending.IsCompleted)
				{
					return resumeState;
				}
				State = resumeState;
				ConnectStateMachine machine = this;
				Builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
				return StepSuspended;
			}

			/// <summary>
			/// Clears the awaiter and marks the machine running (-1) before GetResult, so a
			/// rethrown failure leaves no stale awaiter behind.
			/// </summary>
			private void CompleteStep()
			{
				TaskAwaiter pending = Awaiter;
				Awaiter = default(TaskAwaiter);
				State = -1;
				pending.GetResult();
			}

			/// <summary>
			/// The machine is a class, so the builder already holds this same object and nothing
			/// needs to be stored here.
			/// </summary>
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Parses a server hello in one pass with at most one suspension, the ChangeCipherSpec
		/// send; state 0 means the machine is resuming from that await. On both exits sessionId is
		/// cleared and state becomes -2.
		/// </summary>
		private sealed class ServerHelloStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public ByteBuffer reader;

			/// <summary>
			/// Counts the body bytes not yet consumed; each field subtracts its size, and anything
			/// left after the fixed fields means an extensions block follows.
			/// </summary>
			public int remainingLength;

			public ClientHandshake owner;

			private short cipherSuite;

			private byte[] sessionId;

			private int extensionsLength;

			private byte compressionMethod;

			private int extensionsBlockLength;

			private TaskAwaiter awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int current = state;
				try
				{
					if (current != 0)
					{
						owner.LogInfo("ServerHello message received");
						// Before parsing, a ChangeCipherSpec is sent whenever RecordVersion is
						// nonzero.
						if (owner.RecordVersion != 0)
						{
							TaskAwaiter pending = owner.SendChangeCipherSpec("ServerHello").GetAwaiter();
							if (!pending.IsCompleted)
							{
								state = 0;
								awaiter = pending;
								ServerHelloStateMachine machine = this;
								builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
								return;
							}
							pending.GetResult();
						}
					}
					else
					{
						TaskAwaiter resumed = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
						resumed.GetResult();
					}
					// This first 16-bit value is checked with IsVersionAllowed and later stored as
					// Session.Version.
					cipherSuite = reader.ReadInt16();
					if (!owner.IsVersionAllowed(cipherSuite))
					{
						throw new TlsException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
					}
					remainingLength -= 2;
					owner.Session.ServerRandom = reader.ReadBytes(32);
					owner.LogBytes("ServerRandom", owner.Session.ServerRandom);
					remainingLength -= 32;
					owner.Session.Version = cipherSuite;
					// The session id has a one-byte length prefix, so it costs its length plus
					// one. With a 32-byte id that is 33 bytes; adding the 2 before the random, the
					// 32-byte random and the 3 after, 70 bytes are consumed before any extensions.
					sessionId = reader.ReadBytes(reader.ReadByte());
					remainingLength -= sessionId.Length + 1;
					// ReadInt16 is signed, so the mask turns the value into 0 to 65535: bytes 0x80
					// 0x01 read as -32767 and become 32769. That value is what SetCipherSuite
					// receives for both Cipher and PendingCipher.
					extensionsLength = (reader.ReadInt16() & 0xFFFF);
					compressionMethod = reader.ReadByte();
					remainingLength -= 3;
					owner.Session.SessionId = sessionId;
					owner.Session.Cipher.SetCipherSuite(extensionsLength);
					owner.Session.Cipher.SetCompression(compressionMethod);
					owner.Session.PendingCipher.SetCipherSuite(extensionsLength);
					owner.Session.PendingCipher.SetCompression(compressionMethod);
					owner.Session.InitializeCiphers();
					if (remainingLength > 0)
					{
						extensionsBlockLength = reader.ReadInt16();
						owner.ParseServerExtensions(reader, extensionsBlockLength);
					}
					owner.LogInfo(DescribeVersion(owner.Session.Version));
					owner.LogInfo("Selected " + owner.Session.Cipher.Suite?.ToString() + " cipher suite");
					// RecordVersion 1 and a cleared UseExtendedMasterSecret are the full-handshake
					// defaults; the block below overrides both when the session is resumed.
					owner.RecordVersion = 1;
					owner.UseExtendedMasterSecret = false;
					// Resumption needs a session cache, a non-empty session id from the server and
					// a cache match. Then keys are derived, RecordVersion becomes 8, and the
					// session becomes ActiveSecurityContext or is copied into it.
					if (owner.SessionCache != null && sessionId.Length != 0 && owner.SessionCache.Matches(sessionId))
					{
						owner.RecordVersion = 8;
						owner.DeriveKeys(owner.Session);
						// A key log line is written only when a key log file name is set and the
						// version is not 772.
						if (owner.KeyLogFile.Length > 0 && !(owner.Session.Version == 772))
						{
							owner.WriteKeyLog("CLIENT_RANDOM", owner.Session.ClientRandom, owner.Session.MasterSecret);
						}
						if (owner.ActiveSecurityContext == null)
						{
							owner.ActiveSecurityContext = owner.Session;
						}
						else
						{
							owner.ActiveSecurityContext.CopyFrom(owner.Session);
						}
						owner.UseExtendedMasterSecret = true;
						owner.LogInfo("Resuming previous SSL session.");
					}
				}
				catch (Exception ex)
				{
					state = -2;
					sessionId = null;
					builder.SetException(ex);
					return;
				}
				state = -2;
				sessionId = null;
				builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Parses the server hello with ServerHelloMessage. It hands legacy versions to
		/// ProcessLegacyServerHelloAsync and handles the IsMultiplexedRecords path itself,
		/// including a hello retry request. Constants above 100 are synchronous stages; 0 to 10 are
		/// resume points after an awaited send. After a check sends a message through
		/// SendExtensionMessage, the machine goes on to the next stage; only a failed task stops
		/// it.
		/// </summary>
		private sealed class HelloRetryStateMachine : IAsyncStateMachine
		{
			private const int StepSuspended = -100;

			private const int StepDone = -101;

			private const int StepParse = 100;

			private const int StepMarkRetry = 101;

			private const int StepCheckVersion = 102;

			private const int StepSuite = 103;

			private const int StepSelectSuite = 104;

			private const int StepKeyShare = 105;

			private const int StepRetryGroup = 106;

			private const int StepServerShare = 107;

			private const int StepShareFound = 108;

			private const int StepFinish = 109;

			public int state;

			public AsyncTaskMethodBuilder builder;

			public ByteBuffer reader;

			public int retryCount;

			public ClientHandshake owner;

			/// <summary>
			/// Holds the parsed message from StepParse until the machine exits.
			/// </summary>
			private ServerHelloMessage parser;

			private int[] extensionTypes;

			private int selectedVersion;

			/// <summary>
			/// Set only when the server random equals HelloRetryRandom. At StepKeyShare it picks
			/// the group check over the server-share search, and at StepFinish it picks transcript
			/// rebuilding over key derivation.
			/// </summary>
			private bool isRetry;

			private short cipherId;

			private bool suiteFound;

			private byte legacyCompression;

			/// <summary>
			/// The server's key share data, set at StepServerShare and passed to SetPeerKey at
			/// StepFinish.
			/// </summary>
			private byte[] groupKey;

			private byte[] downgradeMarker;

			private string message;

			private int downgradeStart;

			private int downgradeIndex;

			private int suiteIndex;

			private bool groupFound;

			private int groupId;

			private string[] groupNames;

			private int groupIndex;

			private KeyShareEntry keyGroup;

			private int groupSearchIndex;

			private KeyExchange2 candidateGroup;

			private byte[] transcript;

			private int transcriptOffset;

			private byte[] finishedMac;

			private TaskAwaiter awaiter;

			/// <summary>
			/// Uses the same step loop as ConnectStateMachine; on both exits it releases parser,
			/// extensionTypes and groupKey before completing the builder.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int step = state;
				try
				{
					while (step != StepDone)
					{
						step = RunStep(step);
						if (step == StepSuspended)
						{
							return;
						}
					}
				}
				catch (Exception exception)
				{
					state = -2;
					parser = null;
					extensionTypes = null;
					groupKey = null;
					builder.SetException(exception);
					return;
				}
				state = -2;
				parser = null;
				extensionTypes = null;
				groupKey = null;
				builder.SetResult();
			}

			private int RunStep(int step)
			{
				switch (step)
				{
					case 0:
						CompleteStep();
						return StepParse;
					case StepParse:
						parser = new ServerHelloMessage();
						// A one-element array holding the type read from reader; Parse receives it
						// together with the reader's raw buffer.
						extensionTypes = new int[1] { reader.ReadType() };
						parser.Parse(reader.GetBuffer(), extensionTypes);
						selectedVersion = parser.GetSelectedVersion();
						if (!owner.IsVersionAllowed((short)selectedVersion))
						{
							throw new TlsException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
						}
						owner.Session.ServerRandom = parser.Random;
						owner.LogBytes("ServerRandom", owner.Session.ServerRandom);
						owner.Session.Version = (short)selectedVersion;
						// IsMultiplexedRecords is derived here from the selected version, and the
						// connect machine's entry step branches on it.
						owner.IsMultiplexedRecords = HelloParameters.IsTls13Version(selectedVersion);
						if (!owner.IsMultiplexedRecords)
						{
							downgradeMarker = null;
							message = "";
							if (selectedVersion == 771)
							{
								downgradeMarker = ChainResultCodes.Tls12DowngradeMarker;
								message = "tls 1.2 downgrade attack detected.";
							}
							else
							{
								downgradeMarker = ChainResultCodes.Tls11DowngradeMarker;
								message = "tls 1.1 downgrade attack detected.";
							}
							if (downgradeMarker != null)
							{
								// The marker is compared with the tail of ServerRandom from the
								// last byte backwards; a mismatch stops early, and an index of -1
								// means every byte matched. For example, with a 32-byte random and
								// an 8-byte marker, bytes 24 to 31 are compared.
								downgradeStart = owner.Session.ServerRandom.Length - downgradeMarker.Length;
								downgradeIndex = downgradeMarker.Length - 1;
								while (downgradeIndex >= 0)
								{
									if (downgradeMarker[downgradeIndex] != owner.Session.ServerRandom[downgradeStart + downgradeIndex])
									{
										break;
									}
									downgradeIndex--;
								}
								if (downgradeIndex < 0)
								{
									return AwaitStep(owner.SendExtensionMessage(47, message), 1);
								}
							}
							return AwaitStep(owner.ProcessLegacyServerHelloAsync(reader, retryCount), 2);
						}
						isRetry = false;
						// A random equal to HelloRetryRandom marks a retry request. If one was
						// already received in this session a message is sent first, and the retry
						// is still recorded at StepMarkRetry.
						if (TextHelper.BytesEqual(owner.Session.ServerRandom, ChainResultCodes.HelloRetryRandom))
						{
							if (owner.Session.HelloRetryReceived)
							{
								return AwaitStep(owner.SendExtensionMessage(10, "HELLO_RETRY_REQUEST can only be sent once."), 3);
							}
							return StepMarkRetry;
						}
						return StepCheckVersion;
					case 1:
						CompleteStep();
						return AwaitStep(owner.ProcessLegacyServerHelloAsync(reader, retryCount), 2);
					case 2:
						CompleteStep();
						return StepDone;
					case 3:
						CompleteStep();
						return StepMarkRetry;
					case StepMarkRetry:
						isRetry = true;
						owner.Session.HelloRetryReceived = true;
						return StepCheckVersion;
					case StepCheckVersion:
						if (owner.SupportsVersion(772))
						{
							return StepSuite;
						}
						return AwaitStep(owner.SendExtensionMessage(70, "Invalid version."), 4);
					case 4:
						CompleteStep();
						return StepSuite;
					case StepSuite:
						owner.LogInfo(DescribeVersion(772));
						owner.Session.SessionId = parser.SessionId;
						cipherId = (short)parser.CipherSuiteId;
						suiteFound = false;
						suiteIndex = 0;
						// Searches CipherSuiteIds in order for the server's choice; a miss sends a
						// message and selection goes ahead anyway.
						while (suiteIndex < owner.CipherSuiteIds.Length)
						{
							if (cipherId == owner.CipherSuiteIds[suiteIndex])
							{
								suiteFound = true;
								break;
							}
							suiteIndex++;
						}
						if (suiteFound)
						{
							return StepSelectSuite;
						}
						return AwaitStep(owner.SendExtensionMessage(47, "Cipher suite invalid."), 5);
					case 5:
						CompleteStep();
						return StepSelectSuite;
					case StepSelectSuite:
						owner.LogInfo("Selected cipher suite: " + CipherSuite.NameOf(cipherId));
						owner.Session.Cipher.SetCipherSuite(cipherId);
						owner.Session.PendingCipher.SetCipherSuite(cipherId);
						legacyCompression = parser.Compression;
						owner.Session.Cipher.SetCompression(legacyCompression);
						owner.Session.PendingCipher.SetCompression(legacyCompression);
						owner.UseExtendedMasterSecret = false;
						groupKey = null;
						// The value of extension 44 is kept as Session.Cookie. Extension 41 is
						// accepted only with index 0, which sets UseExtendedMasterSecret; any
						// other index sends a message and goes on.
						if (parser.HasExtension(44))
						{
							owner.Session.Cookie = parser.GetCookie();
						}
						if (parser.HasExtension(41))
						{
							if (parser.GetPreSharedKeyIndex() == 0)
							{
								owner.UseExtendedMasterSecret = true;
								return StepKeyShare;
							}
							return AwaitStep(owner.SendExtensionMessage(47, "Invalid EXT_PRE_SHARED_KEY."), 6);
						}
						return StepKeyShare;
					case 6:
						CompleteStep();
						return StepKeyShare;
					case StepKeyShare:
						if (!parser.HasExtension(51))
						{
							return StepFinish;
						}
						// For a retry request, the selected group must match one of these names
						// through GroupIdFromName, and the match is stored as Session.RetryGroup.
						// No server key share is read in that case.
						if (isRetry)
						{
							groupFound = false;
							groupId = parser.GetSelectedGroup();
							groupNames = TextHelper.Split("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
							groupIndex = 0;
							while (groupIndex < groupNames.Length)
							{
								if (groupId == ChainResultCodes.GroupIdFromName(groupNames[groupIndex]))
								{
									groupFound = true;
									break;
								}
								groupIndex++;
							}
							if (groupFound)
							{
								return StepRetryGroup;
							}
							return AwaitStep(owner.SendExtensionMessage(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId.ToString()), 7);
						}
						// A KeyExchange already on the session means the server sent a second
						// share.
						if (owner.Session.KeyExchange != null)
						{
							return AwaitStep(owner.SendExtensionMessage(47, "The server sent more than one server_share entry."), 8);
						}
						return StepServerShare;
					case 7:
						CompleteStep();
						return StepRetryGroup;
					case StepRetryGroup:
						owner.Session.RetryGroup = groupId;
						groupNames = null;
						return StepFinish;
					case 8:
						CompleteStep();
						return StepServerShare;
					case StepServerShare:
						keyGroup = parser.GetKeyShare();
						groupKey = keyGroup.KeyData;
						owner.LogInfo("Selected Group: " + ChainResultCodes.GroupName(keyGroup.Group));
						owner.LogBytes("group_key", keyGroup.KeyData);
						groupSearchIndex = 0;
						// Finds the owner's own KeyShares entry for the server's group, and that
						// entry becomes Session.KeyExchange; candidateGroup is cleared after each
						// miss.
						while (groupSearchIndex < owner.KeyShares.Count)
						{
							candidateGroup = (KeyExchange2)owner.KeyShares[groupSearchIndex];
							if (candidateGroup.GetGroup() == keyGroup.Group)
							{
								owner.Session.KeyExchange = candidateGroup;
								break;
							}
							candidateGroup = null;
							groupSearchIndex++;
						}
						if (owner.Session.KeyExchange != null)
						{
							return StepShareFound;
						}
						return AwaitStep(owner.SendExtensionMessage(47, "No matching group found."), 9);
					case 9:
						CompleteStep();
						return StepShareFound;
					case StepShareFound:
						keyGroup = null;
						return StepFinish;
					case StepFinish:
						// Outside a retry, the server's key is installed and handshake keys are
						// derived, after which RecordVersion becomes 30.
						if (!isRetry)
						{
							owner.LogBytes("group_key", groupKey);
							owner.Session.KeyExchange.SetPeerKey(groupKey);
							owner.DeriveHandshakeKeys();
						}
						if (isRetry)
						{
							owner.Session.SessionId = null;
							owner.Session.InitializeCiphers();
							transcript = owner.HandshakeBuffer.ToArray();
							// Splits the transcript into the earlier messages and the tail that
							// ends it, using the reader's length less 5. For example, a 300-byte
							// transcript with reader length 105 gives an offset of 200: bytes 0 to
							// 199 are digested and bytes 200 to 299 are kept.
							transcriptOffset = transcript.Length - (reader.GetLength() - 4 - 1);
							finishedMac = owner.Session.Digest(owner.HandshakeBuffer.Slice(0, transcriptOffset));
							owner.HandshakeBuffer.Reset();
							// The buffer is rebuilt as byte 254, two zero bytes, a one-byte digest
							// length, the digest, and then the kept tail, so the digest length
							// must fit in one byte.
							owner.HandshakeBuffer.WriteByte(254);
							owner.HandshakeBuffer.WriteBytes(new byte[2]);
							owner.HandshakeBuffer.WriteByte(finishedMac.Length);
							owner.HandshakeBuffer.WriteBytes(finishedMac);
							owner.HandshakeBuffer.WriteRange(transcript, transcriptOffset, transcript.Length - transcriptOffset);
							return AwaitStep(owner.ResendClientHelloAsync(), 10);
						}
						owner.RecordVersion = 30;
						return StepDone;
					case 10:
						CompleteStep();
						transcript = null;
						finishedMac = null;
						return StepDone;
					default:
						owner.LogInfo("ServerHello message received");
						if (owner.RecordVersion == 0)
						{
							return StepParse;
						}
						return AwaitStep(owner.SendChangeCipherSpec("ServerHello"), 0);
				}
			}

			private int AwaitStep(Task task, int resumeState)
			{
				TaskAwaiter pending = task.GetAwaiter();
				awaiter = pending;
				if (pending.IsCompleted)
				{
					return resumeState;
				}
				state = resumeState;
				HelloRetryStateMachine machine = this;
				builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
				return StepSuspended;
			}

			private void CompleteStep()
			{
				TaskAwaiter pending = awaiter;
				awaiter = default(TaskAwaiter);
				state = -1;
				pending.GetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Reads a certificate list and validates it for either side, using owner.IsClient. State 0
		/// resumes after the ChangeCipherSpec send, state 1 resumes after ValidateCertificateAsync,
		/// and any other state starts fresh.
		/// </summary>
		private sealed class CertificateStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public ByteBuffer reader;

			public int pendingCount;

			public ClientHandshake owner;

			private int certificatesSize;

			private CertificateCollection certificates;

			private int certificatesLength;

			private int certificatesOffset;

			private int certificateLength;

			private byte[] certificateBytes;

			private KeyExchange2 candidateGroup;

			private DheKeyExchange groupWriter;

			private CertificateInfo certificateWrapper;

			private TaskAwaiter awaiter;

			/// <summary>
			/// A separate typed awaiter for the Task&lt;bool&gt; returned by validation.
			/// </summary>
			private TaskAwaiter<bool> verifyAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int current = state;
				try
				{
					TaskAwaiter<bool> verify;
					if (current == 1)
					{
						verify = verifyAwaiter;
						verifyAwaiter = default(TaskAwaiter<bool>);
						state = -1;
					}
					else
					{
						if (current == 0)
						{
							TaskAwaiter resumed = awaiter;
							awaiter = default(TaskAwaiter);
							state = -1;
							resumed.GetResult();
						}
						else
						{
							owner.LogInfo("Certificate message received");
							// A ChangeCipherSpec goes out first unless RecordVersion is 1 on a
							// client or 3 on a server.
							if ((owner.IsClient && owner.RecordVersion != 1) || (!owner.IsClient && owner.RecordVersion != 3))
							{
								TaskAwaiter pending = owner.SendChangeCipherSpec("Certificate").GetAwaiter();
								if (!pending.IsCompleted)
								{
									state = 0;
									awaiter = pending;
									CertificateStateMachine machine = this;
									builder.AwaitUnsafeOnCompleted(ref pending, ref machine);
									return;
								}
								pending.GetResult();
							}
						}
						certificatesSize = 0;
						certificates = new CertificateCollection();
						// A 24-bit total length is followed by entries that each carry their own
						// 24-bit length. certificatesOffset adds each prefix and body:
						// certificates of 500 and 700 bytes give 3+500+3+700 = 1206, which must
						// reach certificatesLength to end the loop.
						certificatesLength = reader.ReadInt24();
						certificatesSize += 3;
						certificatesOffset = 0;
						while (certificatesOffset < certificatesLength)
						{
							certificateLength = reader.ReadInt24();
							certificatesOffset += 3;
							if (certificateLength > 0)
							{
								certificateBytes = reader.ReadBytes(certificateLength);
								certificates.Add(certificateBytes);
								certificatesOffset += certificateLength;
								if (!owner.SendApplicationData())
								{
									break;
								}
								certificateBytes = null;
							}
						}
						// The first certificate in list order becomes the peer certificate.
						if (certificates.Count > 0)
						{
							owner.Session.PeerCertificate = new CertificateData((byte[])certificates[0]);
						}
						// Only a server that requires client authentication rejects an empty list
						// here; a client goes on to validation.
						if (owner.Session.PeerCertificate == null && !owner.IsClient && owner.AuthenticateClients)
						{
							throw new TlsException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
						}
						verify = owner.ValidateCertificateAsync(owner.Session.PeerCertificate, certificates).GetAwaiter();
						if (!verify.IsCompleted)
						{
							state = 1;
							verifyAwaiter = verify;
							CertificateStateMachine machine = this;
							builder.AwaitUnsafeOnCompleted(ref verify, ref machine);
							return;
						}
					}
					// GetResult rethrows any failure from validation.
					verify.GetResult();
					// For key exchange ids 13 and 14, a KeyExchange2 is created, given the peer
					// certificate's info through its DheKeyExchange view, and stored on the
					// session.
					if (owner.Session.Cipher.Suite.GetKeyExchange() == 13 || owner.Session.Cipher.Suite.GetKeyExchange() == 14)
					{
						candidateGroup = KeyExchange2.Create();
						groupWriter = (DheKeyExchange)(object)candidateGroup;
						certificateWrapper = (CertificateInfo)CertificateUtil.GetInfo(owner.Session.PeerCertificate);
						groupWriter.SetCertificate(certificateWrapper);
						owner.Session.KeyExchange = candidateGroup;
						candidateGroup = null;
						groupWriter = null;
						certificateWrapper = null;
					}
					// Only the server side changes RecordVersion here, setting it to 4.
					if (!owner.IsClient)
					{
						owner.RecordVersion = 4;
					}
					owner.PeerCertificateDetails = owner.Session.PeerCertificate.GetDetails();
				}
				catch (Exception exception)
				{
					state = -2;
					certificates = null;
					builder.SetException(exception);
					return;
				}
				state = -2;
				certificates = null;
				builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		private sealed partial class CertificateStateMachine2 : IAsyncStateMachine
		{
			/// <summary>
			/// These fields follow CertificateStateMachine, with differently named public members,
			/// plus retryCount, an extension type array, and a CertificateEntryList where that
			/// machine has a CertificateCollection.
			/// </summary>
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public ByteBuffer Reader;

			public int retryCount;

			public ClientHandshake Client;

			private int[] extensionTypes;

			private CertificateEntryList certificateList;

			private KeyExchange2 keyContext;

			private DheKeyExchange keyContextWriter;

			private CertificateInfo certificateWrapper;

			private TaskAwaiter awaiter;

			/// <summary>
			/// Holds an awaiter for a Task&lt;bool&gt;, separate from the plain awaiter above, so
			/// each kind of suspension keeps its own typed result.
			/// </summary>
			private TaskAwaiter<bool> verifyAwaiter;
		}
	}
}
