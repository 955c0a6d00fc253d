/*
 * Async state machines for ClientHandshake. One formats a byte payload as a hex dump and passes
 * the text to NotifyCloseAsync. Another takes an incoming TLS record, works out its content type
 * and routes it to the owner's handler for that type. A third declares only fields, for a machine
 * whose task yields a ByteBuffer2. Each machine keeps its position in State: -1 while running, -2
 * once finished, and any other value names the await to resume after. While suspended, each
 * machine holds the pending awaiter in a field.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Annotations;

namespace TlsHandshake
{
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		private partial struct HexDumpStateMachine : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				ClientHandshake owner = Owner;
				try
				{
					// Work is done only when resuming after the earlier await (State 0) or when
					// compressionEnabled is set. Otherwise the task completes at once and nothing
					// is produced.
					if (num == 0 || owner.compressionEnabled)
					{
						ConfiguredTaskAwaitable.ConfiguredTaskAwaiter configuredTaskAwaiter;
						if (num == 0)
						{
							configuredTaskAwaiter = Awaiter;
							Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
							State = -1;
						}
						else
						{
							// The header line carries the label and byte count, e.g. Label "X"
							// with 3 bytes gives "==X==(3 bytes)" followed by CRLF.
							string text = "==" + Label + "==(" + Payload.Length + " bytes)\r\n";
							string text2 = "0123456789ABCDEF";
							string ce = "";
							for (int i = 0; i < Payload.Length; i++)
							{
								// Each byte becomes two hex digits plus a space, taken from its
								// high and low nibble. For example, 0xAB maps to text2[10] and
								// text2[11], giving "AB ".
								text = text + text2[(Payload[i] & 0xFF) >> 4] + text2[Payload[i] & 0xF] + " ";
								// Bytes from WritingState up to 126 are shown as themselves in the
								// character column; any other byte shows as a dot.
								if (Payload[i] >= WritingState && Payload[i] <= 126)
								{
									ce += (char)Payload[i];
								}
								else
								{
									ce += ".";
								}
								// After every 16th byte, the character column is appended after
								// four spaces and the row ends with CRLF.
								if ((i + 1) % 16 == 0)
								{
									text = text + "    " + ce + "\r\n";
									ce = "";
								}
							}
							// A partial last row is padded with three spaces per missing byte so
							// its character column lines up. ce holds one character per byte, so
							// 20 bytes leave 4 in the row and 12 × 3 = 36 spaces are added. The
							// final row gets no trailing CRLF.
							if (ce.Length > 0)
							{
								for (int j = 0; j < 16 - ce.Length; j++)
								{
									text += "   ";
								}
								text = text + "    " + ce;
							}
							configuredTaskAwaiter = owner.NotifyCloseAsync(text).ConfigureAwait(false).GetAwaiter();
							if (!configuredTaskAwaiter.IsCompleted)
							{
								// Suspends and resumes at State 0, which skips the formatting and
								// only collects the result.
								State = 0;
								Awaiter = configuredTaskAwaiter;
								Builder.AwaitUnsafeOnCompleted(ref configuredTaskAwaiter, ref this);
								return;
							}
						}
						// GetResult rethrows any failure from NotifyCloseAsync, which then
						// completes the task through the catch block.
						configuredTaskAwaiter.GetResult();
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

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine([DataTag((byte)1)] IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Reads one record and dispatches it by TLS content type: 20 change cipher spec, 21 alert,
		/// 22 handshake, 23 application data. Helper methods return true when they have suspended
		/// the machine, and MoveNext must then return immediately.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ProcessServerKeyExchangeState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public ByteBuffer2 Input;

			public ClientHandshake Owner;

			private ByteBuffer2 currentRecord;

			private ByteBuffer2 outgoingRecord;

			private byte contentType;

			private int payloadLength;

			private ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter innerAwaiter;

			private ConfiguredTaskAwaitable<ByteBuffer2>.ConfiguredTaskAwaiter recordAwaiter;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter ioAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				ClientHandshake owner = Owner;
				try
				{
					// States 1, 2 and 5 continue the chain of steps after resuming. States 0, 3,
					// 4, 6, 7 and 8 were the last await of their path, so only the result is
					// collected. Any other value, in practice -1 on first entry, starts from
					// Start.
					switch (num)
					{
					case 0:
					{
						ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter awaiter = innerAwaiter;
						innerAwaiter = default(ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter);
						State = -1;
						awaiter.GetResult();
						break;
					}
					case 1:
					{
						ConfiguredTaskAwaitable<ByteBuffer2>.ConfiguredTaskAwaiter awaiter = recordAwaiter;
						recordAwaiter = default(ConfiguredTaskAwaitable<ByteBuffer2>.ConfiguredTaskAwaiter);
						State = -1;
						currentRecord = awaiter.GetResult();
						if (ParseRecord(owner))
						{
							return;
						}
						break;
					}
					case 2:
						ResumeIo().GetResult();
						if (DispatchRecord(owner))
						{
							return;
						}
						break;
					case 5:
						ResumeIo().GetResult();
						if (AwaitResponse(owner))
						{
							return;
						}
						break;
					case 3:
					case 4:
					case 6:
					case 7:
					case 8:
						ResumeIo().GetResult();
						break;
					default:
						if (Start(owner))
						{
							return;
						}
						break;
					}
				}
				catch (Exception exception)
				{
					State = -2;
					// Both buffer references are cleared on every exit path, whether the task
					// failed or succeeded.
					currentRecord = null;
					outgoingRecord = null;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				currentRecord = null;
				outgoingRecord = null;
				Builder.SetResult();
			}

			private bool Start(ClientHandshake owner)
			{
				currentRecord = Input;
				outgoingRecord = new ByteBuffer2();
				// In the closing state, the record's bytes go to ReadApplicationDataAsync and the
				// machine finishes. The int result is discarded.
				if (owner.connectionState == ClosingState)
				{
					ConfiguredTaskAwaitable<int> configuredTaskAwaitable = owner.ReadApplicationDataAsync(currentRecord._jJG(), 0, currentRecord._8yC()).ConfigureAwait(false);
					ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter awaiter3 = configuredTaskAwaitable.GetAwaiter();
					if (!awaiter3.IsCompleted)
					{
						State = 0;
						innerAwaiter = awaiter3;
						Builder.AwaitUnsafeOnCompleted(ref awaiter3, ref this);
						return true;
					}
					awaiter3.GetResult();
					return false;
				}
				// Byte 0 of the input is read as the content type before the record may be
				// replaced below.
				contentType = currentRecord._fOB(0);
				// When the security parameters' check passes, the record is replaced by the result
				// of ReadNextRecordAsync. Under session resumption, this happens only for
				// application data (23).
				if (owner.securityParameters != null && owner.securityParameters._GxB() && (!owner.sessionResumed || contentType == 23))
				{
					if (owner.extendedMasterSecret)
					{
						outgoingRecord._IhC(Input._9RC());
					}
					ConfiguredTaskAwaitable<ByteBuffer2> configuredTaskAwaitable2 = owner.ReadNextRecordAsync(currentRecord).ConfigureAwait(false);
					ConfiguredTaskAwaitable<ByteBuffer2>.ConfiguredTaskAwaiter awaiter2 = configuredTaskAwaitable2.GetAwaiter();
					if (!awaiter2.IsCompleted)
					{
						State = 1;
						recordAwaiter = awaiter2;
						Builder.AwaitUnsafeOnCompleted(ref awaiter2, ref this);
						return true;
					}
					currentRecord = awaiter2.GetResult();
				}
				return ParseRecord(owner);
			}

			private bool ParseRecord(ClientHandshake owner)
			{
				if (owner.securityParameters == null)
				{
					if (owner.handshakeState == null)
					{
						owner._86d();
					}
					else
					{
						_ = owner.handshakeState._4fG;
					}
				}
				else
				{
					_ = owner.securityParameters._4fG;
				}
				payloadLength = 0;
				// A pending writeBuffer is combined with the record contents from offset 5 and
				// treated as a handshake record whose length is the combined size. writeBuffer is
				// cleared so it is used once.
				if (owner.writeBuffer != null)
				{
					byte[] data = TlsConstants._tiB(owner.writeBuffer, currentRecord._01b(5));
					currentRecord = new ByteBuffer2(data);
					contentType = 22;
					payloadLength = data.Length;
					owner.writeBuffer = null;
				}
				else
				{
					contentType = currentRecord._XmD();
					_ = currentRecord._RgJ();
					// The value from the first of two successive reads is discarded; the second is
					// kept as the payload length.
					payloadLength = currentRecord._RgJ();
				}
				if (owner.extendedMasterSecret)
				{
					// When extendedMasterSecret is set, the owner's _4jj step runs before
					// dispatch. outgoingRecord is passed only if something was written into it in
					// Start.
					if (AwaitIo(owner._4jj(currentRecord, (outgoingRecord._8yC() > 0) ? outgoingRecord : null, false).ConfigureAwait(false).GetAwaiter(), 2))
					{
						return true;
					}
				}
				return DispatchRecord(owner);
			}

			private bool DispatchRecord(ClientHandshake owner)
			{
				switch (contentType)
				{
				case 22:
					return AwaitIo(owner.WriteSegmentAsync(currentRecord, payloadLength).ConfigureAwait(false).GetAwaiter(), 3);
				case 21:
					return AwaitIo(owner.SendRequestAsync(currentRecord).ConfigureAwait(false).GetAwaiter(), 4);
				case 20:
					if (owner.sessionResumed)
					{
						return false;
					}
					// The ChangeCipherSpec text is sent only when strict checking is off and the
					// handshake state's _njE is null. A response is then awaited from State 5.
					if (!owner.strictChecking && owner.handshakeState._njE == null)
					{
						if (AwaitIo(owner.SendTextAsync("ChangeCipherSpec").ConfigureAwait(false).GetAwaiter(), 5))
						{
							return true;
						}
					}
					return AwaitResponse(owner);
				case 23:
					return AwaitIo(owner.ProcessRecordAsync(currentRecord, payloadLength).ConfigureAwait(false).GetAwaiter(), 7);
				default:
					// Unknown content types are tolerated only when connectionState is 2, in which
					// case the original Input, not the possibly replaced record, is processed.
					if (owner.connectionState != 2)
					{
						throw new MailException(ErrorProtocolVersion, "SSL data packet with unknown Content Type");
					}
					return AwaitIo(owner.ProcessCertificateRequestAsync(Input).ConfigureAwait(false).GetAwaiter(), 8);
				}
			}

			private bool AwaitResponse(ClientHandshake owner)
			{
				return AwaitIo(owner.ReadResponseAsync().ConfigureAwait(false).GetAwaiter(), 6);
			}

			/// <summary>
			/// Shared await step. If the awaiter is still pending, it stores the awaiter, records
			/// resumeState so MoveNext knows where to continue, and returns true. Otherwise it
			/// collects the result at once, which rethrows any failure, and returns false.
			/// </summary>
			private bool AwaitIo(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter, int resumeState)
			{
				if (!awaiter.IsCompleted)
				{
					State = resumeState;
					ioAwaiter = awaiter;
					Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
					return true;
				}
				awaiter.GetResult();
				return false;
			}

			/// <summary>
			/// Takes the stored awaiter, clears the field and marks the machine as running again.
			/// The caller then calls GetResult on the returned awaiter.
			/// </summary>
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter ResumeIo()
			{
				ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter = ioAwaiter;
				ioAwaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
				State = -1;
				return awaiter;
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine([DataTag((byte)1)] IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct DecryptPacketStateMachine : IAsyncStateMachine
		{
			public int State;

			/// <summary>
			/// Unlike the other two machines, this builder completes its task with a ByteBuffer2
			/// value.
			/// </summary>
			public AsyncTaskMethodBuilder<ByteBuffer2> Builder;

			public ByteBuffer2 Input;

			public ClientHandshake Owner;

			private ByteBuffer2 Output;

			private byte ContentType;

			private short Version;

			private ByteBuffer2 Header;

			private byte[] Ciphertext;

			private byte[] AuthTag;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			private object CapturedError;

			private int ErrorFlag;

			private byte[] Plaintext;

			private int PaddingLength;

			private byte RealContentType;
		}
	}
}
