/*
 * Nested async state machines carry the TLS record-layer steps of TlsClientHandshake: writing an
 * outgoing fragment, parsing a block of extensions, sending a NewSessionTicket, receiving and
 * dispatching one record, reading an SSL 2.0-format record, and decrypting a protected record.
 * Most machines keep their work in a private RunAsync. Their MoveNext starts that task, suspends
 * once on it if needed, and then passes its result or exception to the builder. State is -1 while
 * running, 0 while suspended on pendingAwaiter, and -2 once finished. Every machine reads and
 * changes fields on the shared Owner, so the order in which they run decides the connection state
 * each one sees.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace FtpClient
{
	internal sealed partial class TlsClientHandshake : IEncryptionStream
	{
		private sealed partial class SendFragmentMachine : IAsyncStateMachine
		{
			/// <summary>
			/// The first call sends the fragment. A later call with State 0 comes only after the
			/// awaited write completes, and it only collects that write's outcome.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = State;
				try
				{
					TaskAwaiter awaiter;
					if (state == 0)
					{
						// Clearing pendingAwaiter before GetResult means the finished awaiter is
						// not held. Setting State to -1 first means a call made while GetResult
						// runs or throws is not taken as another resumption.
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						State = state = -1;
						awaiter.GetResult();
					}
					else
					{
						// Jf and JR take the bytes and the count to send from Payload. They are
						// kept in fields because the machine may suspend before the write
						// finishes.
						fragmentData = Payload.Jf();
						fragmentLength = Payload.JR();
						// bkn wins when both are set, and its F call completes synchronously. If
						// neither bkn nor blw is set, the machine finishes without writing
						// anything.
						if (Owner.bkn != null)
						{
							Owner.bkn.F(fragmentData, 0, fragmentLength);
						}
						else if (Owner.blw != null)
						{
							// When the task is already complete, GetResult below runs inline and
							// the machine finishes in this same call without suspending.
							awaiter = Owner.blw.s(fragmentData, 0, fragmentLength, 1, fragmentLength).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								// State 0 tells the resumed MoveNext to take the first branch.
								// AwaitUnsafeOnCompleted schedules this same machine as the
								// continuation.
								State = state = 0;
								pendingAwaiter = awaiter;
								SendFragmentMachine machine = this;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
								return;
							}
							awaiter.GetResult();
						}
					}
				}
				catch (Exception ex)
				{
					// fragmentData is released on both the failure path and the success path, so
					// the payload bytes are not kept alive by a completed machine.
					State = -2;
					fragmentData = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				fragmentData = null;
				Builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Parses a length-prefixed list of extensions from Input into Owner fields. It completes
		/// with the number of bytes consumed, including the list's own length field.
		/// </summary>
		private sealed class ReadExtensionsMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<int> Builder;
			public ByteReader Input;
			public TlsClientHandshake Owner;
			private int totalLength;
			private int consumedLength;
			private int extensionType;
			private int extensionLength;
			private int currentType;
			private ObjectList supportedGroups;
			private int parsedLength;
			private int offset;
			private int nameLength;
			private TaskAwaiter<int> pendingAwaiter;

			/// <summary>
			/// MoveNext only bridges RunAsync to Builder. Any exception from RunAsync, including
			/// one thrown while awaiting Owner.u, surfaces through GetResult and ends in
			/// SetException.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int result;
				try
				{
					TaskAwaiter<int> awaiter;
					if (State == 0)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter<int>);
						State = -1;
					}
					else
					{
						awaiter = RunAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							pendingAwaiter = awaiter;
							ReadExtensionsMachine machine = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					result = awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			/// <summary>
			/// Each entry is a type, a length and a body. The loop compares the running byte total
			/// with the declared list length, not with the bytes that remain in Input.
			/// </summary>
			private async Task<int> RunAsync()
			{
				totalLength = Input.ba();
				consumedLength = 0;
				// Each pass adds at least 4 to consumedLength, so the loop ends even for
				// zero-length extensions. It stops once the sum reaches or passes totalLength. For
				// example, totalLength 10 with one 6-byte extension gives 10 and stops.
				while (consumedLength < totalLength)
				{
					// The mask keeps only the low 16 bits of the type. The default case therefore
					// reports a value from 0 to 65535.
					extensionType = Input.ba() & 65535;
					extensionLength = Input.ba();
					// The added 4 covers the two header fields just read. This is why the running
					// total can be compared directly with the declared list length.
					consumedLength += 4 + extensionLength;
					currentType = extensionType;
					switch (currentType)
					{
						// Type 0 is accepted and its body is skipped unread.
						case 0:
							Input.K(extensionLength);
							break;
						case 1:
							// Each rejected type first skips its body, so Input stays at the next
							// extension if Owner.u returns normally. Only then is Owner.u awaited
							// with the code and a message naming the extension.
							Input.K(extensionLength);
							await Owner.u(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
							break;
						case 10:
							supportedGroups = new ObjectList();
							// p fills supportedGroups and returns how many bytes it parsed. A
							// count that differs from the declared extension length is reported
							// through Owner.u with code 50 instead of 47.
							parsedLength = TlsClientHandshake.p(Input, 2, 2, supportedGroups);
							if (parsedLength != extensionLength)
							{
								await Owner.u(50, "Invalid EXT_SUPPORTED_GROUPS size.");
							}
							break;
						case 14:
							Input.K(extensionLength);
							await Owner.u(47, "Unsupported extension: EXT_USE_SRTP");
							break;
						case 15:
							Input.K(extensionLength);
							await Owner.u(47, "Unsupported extension: EXT_HEARTBEAT");
							break;
						case 16:
							// The first field is read and discarded. offset starts at 2 to account
							// for it, and the body is then read as entries of a one-byte length
							// followed by that many bytes.
							Input.ba();
							offset = 2;
							Owner.bks = "";
							// Example: extensionLength 14 holding names of 2 and 8 bytes. offset
							// moves 2, 5, 14 and stops, and bks becomes the two converted names
							// joined by one comma. A zero-length entry adds nothing but still
							// advances offset by 1.
							while (offset < extensionLength)
							{
								nameLength = Input.bx() & 255;
								if (nameLength > 0 && Owner.bks.Length > 0) Owner.bks = string.Concat(Owner.bks, ",");
								if (nameLength > 0) Owner.bks = string.Concat(Owner.bks, ByteSlicer.cL(Input.sq(nameLength)));
								offset += nameLength + 1;
							}
							break;
						case 19:
							Input.K(extensionLength);
							await Owner.u(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
							break;
						case 42:
							Input.K(extensionLength);
							await Owner.u(47, "Unsupported extension: EXT_EARLY_DATA");
							break;
						case 57:
							// The body of type 57 is stored raw on Owner.bmf without checking it.
							Owner.bmf = Input.sq(extensionLength);
							break;
						default:
							Input.K(extensionLength);
							await Owner.u(47, string.Concat("Unsupported extension: ", extensionType.ToString()));
							break;
					}
				}
				// bkg is set only after every extension has been consumed. Its value depends on
				// bkl.
				Owner.bkg = Owner.bkl ? 8 : 31;
				// The 2 accounts for the list length field read at the start. For example, a
				// 10-byte list returns 12.
				return consumedLength + 2;
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Builds and sends one NewSessionTicket handshake message when sendTicket is set.
		/// Otherwise it completes without doing anything.
		/// </summary>
		private sealed class SendSessionTicketMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public bool sendTicket;
			public TlsClientHandshake Owner;
			private ByteReader message;
			private byte[] ticketData;
			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter awaiter;
					if (State == 0)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						State = -1;
					}
					else
					{
						awaiter = RunAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							pendingAwaiter = awaiter;
							SendSessionTicketMachine machine = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			private async Task RunAsync()
			{
				if (sendTicket)
				{
					message = Owner.TL(4);
					// The ticket bytes come from Owner.M, which is given state from the current
					// bke session and the result of ByteSlicer.q(). Its length is written just
					// before the ticket itself.
					ticketData = Owner.M(Owner.bke.frl.y.ch(), Owner.bke.W, ByteSlicer.q());
					message.sV(604800);
					message.B(TlsEncoding.r(4));
					message.sx(0);
					message.sj(ticketData.Length);
					message.B(ticketData);
					message.sj(0);
					// Tu receives the finished message before it is handed to y for sending as
					// content type 22 with bkf's version. The log line follows only after the send
					// completes.
					Owner.Tu(message);
					await Owner.y((byte)22, Owner.bkf.x, message);
					Owner.TP("NewSessionTicket message sent");
					message = null;
					ticketData = null;
				}
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Takes one received record, unprotects it if the session requires that, and routes it by
		/// content type to the matching Owner handler.
		/// </summary>
		private sealed class ReceiveRecordMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ByteReader Input;
			public TlsClientHandshake Owner;
			private ByteReader record;
			private ByteReader payload;
			private byte contentType;
			private int version;
			private int contentLength;
			private ByteReader nextRecord;
			private byte[] expandedKey;
			private byte recordType;
			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter awaiter;
					if (State == 0)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						State = -1;
					}
					else
					{
						awaiter = RunAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							pendingAwaiter = awaiter;
							ReceiveRecordMachine machine = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					record = null;
					payload = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				record = null;
				payload = null;
				Builder.SetResult();
			}

			private async Task RunAsync()
			{
				record = Input;
				payload = new ByteReader();
				// When bkg is 20, the whole record goes to Owner.P unparsed, and no header is read
				// or dispatched.
				if (Owner.bkg == 20)
				{
					await Owner.P(record.Jf(), 0, record.JR());
					return;
				}
				// o(0) looks at the first byte to choose whether to unprotect. The header itself
				// is read later from whichever record is current.
				contentType = record.o(0);
				if (Owner.bke != null && Owner.bke.j())
				{
					// Unprotection happens only when bke reports j(). When blc is set, only type
					// 23 records are unprotected. When bky is set, a copy of the original bytes is
					// kept in payload for the later f call.
					if (!Owner.blc || contentType == 23)
					{
						if (Owner.bky) payload.B(Input.Jl());
						nextRecord = await Owner.Tw(record);
						record = nextRecord;
						nextRecord = null;
					}
				}
				// The default version comes from bke, then bkf, and then xB(). It is overwritten
				// when a header is read below.
				version = Owner.bke != null ? Owner.bke.x : Owner.bkf != null ? Owner.bkf.x : Owner.xB();
				contentLength = 0;
				// A pending bkp is used exactly once. The record past its first 5 bytes is
				// replaced by HostnameMatcher.q's output and treated as type 22 with that output's
				// full length, and then bkp is cleared.
				if (Owner.bkp != null)
				{
					expandedKey = HostnameMatcher.q(Owner.bkp, record.d(5));
					record = new ByteReader(expandedKey);
					contentType = 22;
					contentLength = expandedKey.Length;
					Owner.bkp = null;
					expandedKey = null;
				}
				else
				{
					contentType = record.bx();
					version = record.ba();
					contentLength = record.ba();
				}
				// f receives the kept original bytes only if the copy is non-empty. Otherwise it
				// receives null.
				if (Owner.bky) Owner.f(record, payload.JR() > 0 ? payload : null, false);
				recordType = contentType;
				switch (recordType)
				{
					case 22:
						await Owner.j(record, contentLength);
						break;
					case 21:
						await Owner.TV(record);
						break;
					case 20:
						// When bka is false and bkf.D is null, Ih is awaited before Dj() runs.
						if (!Owner.bka && Owner.bkf.D == null)
						{
							await Owner.Ih("ChangeCipherSpec");
						}
						Owner.Dj();
						break;
					case 23:
						await Owner.V(record, contentLength);
						break;
					default:
						// An unknown content type is an error except while bkg is 2. In that case
						// the original Input, not a replaced record, goes to Tm.
						if (Owner.bkg != 2)
						{
							throw new EngineException(278, "SSL data packet with unknown Content Type");
						}
						await Owner.Tm(Input);
						break;
				}
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Reads a record in the SSL 2.0 header format and accepts it only if its message type is
		/// 1. It then passes that message to Owner.
		/// </summary>
		private sealed class ReadSsl2RecordMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ByteReader Input;
			public TlsClientHandshake Owner;
			private int length;
			private byte messageType;
			private byte contentType;
			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter awaiter;
					if (State == 0)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						State = -1;
					}
					else
					{
						awaiter = RunAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							pendingAwaiter = awaiter;
							ReadSsl2RecordMachine machine = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			private async Task RunAsync()
			{
				Input.JU();
				// The mask drops the top bit of the 16-bit value. For example, 0x8031 gives a
				// length of 0x31, which is 49.
				length = Input.ba() & 32767;
				messageType = Input.bx();
				contentType = messageType;
				if (contentType != 1)
				{
					throw new EngineException(278, "SSL 2.0 not supported");
				}
				// A fresh ByteReader is placed in Owner.a before O is called with the message
				// type, Input, 2 and the length. IO then receives the same Input.
				Owner.a = new ByteReader();
				Owner.O(messageType, Input, 2, length);
				await Owner.IO(Input);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Turns one protected record into a plain record of type, version, length and content. It
		/// uses either an AEAD cipher or a decrypt followed by MAC and padding checks. It sends
		/// alert 2 with a reason code before every failure it throws.
		/// </summary>
		private sealed class DecryptRecordMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<ByteReader> Builder;
			public ByteReader Input;
			public TlsClientHandshake Owner;
			private ByteReader output;
			private byte contentType;
			private short version;
			private int fragmentLength;
			private ByteReader nonceBuffer;
			private ByteReader additionalData;
			private byte[] ciphertext;
			private byte[] authTag;
			private byte[] nonceKey;
			private long nonceSequence;
			private long sequenceNumber;
			private byte[] explicitNonce;
			private int payloadLength;
			private Exception caughtException;
			private int failureFlag;
			private byte[] plaintext;
			private int paddingCount;
			private byte realContentType;
			private int index;
			private Exception decryptException;
			private byte[] encryptedData;
			private byte[] decryptedData;
			private int decryptedLength;
			private int paddingLength;
			private int macOffset;
			private int macLength;
			private int contentEnd;
			private long macSequence;
			private byte[] expectedMac;
			private int paddingIndex;
			private int macIndex;
			private TaskAwaiter<ByteReader> pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				ByteReader result;
				try
				{
					TaskAwaiter<ByteReader> awaiter;
					if (State == 0)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter<ByteReader>);
						State = -1;
					}
					else
					{
						awaiter = RunAsync().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							pendingAwaiter = awaiter;
							DecryptRecordMachine machine = this;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
							return;
						}
					}
					result = awaiter.GetResult();
				}
				catch (Exception ex)
				{
					State = -2;
					output = null;
					Builder.SetException(ex);
					return;
				}
				State = -2;
				output = null;
				Builder.SetResult(result);
			}

			private async Task<ByteReader> RunAsync()
			{
				output = new ByteReader();
				contentType = Input.bx();
				version = Input.ba();
				fragmentLength = Input.ba();
				// cc() selects the AEAD path. Both paths write the same output layout.
				if (Owner.bke.frl.y.cc())
				{
					nonceBuffer = new ByteReader();
					additionalData = new ByteReader();
					ciphertext = ILicenseGate.D;
					authTag = ILicenseGate.D;
					if (Owner.blc)
					{
						// When blc is set, the nonce is built by y from C() and the sequence
						// number, and the additional data is the record header itself. The
						// fragment must be longer than the tag size g().
						if (fragmentLength <= Owner.bke.frl.y.g())
						{
							await Owner.Dj(2, 50);
							throw new EngineException(286, "AEAD encrypted packet is too short.");
						}
						nonceKey = Owner.bke.frl.C();
						nonceSequence = Owner.bke.frl.V();
						nonceBuffer.B(Owner.y(nonceKey, nonceSequence));
						// The ciphertext is everything left in Input except the trailing tag of
						// g() bytes.
						ciphertext = Input.sq(Input.JO() - Owner.bke.frl.y.g());
						authTag = Input.sq(Owner.bke.frl.y.g());
						additionalData.ss(contentType);
						additionalData.sG(version);
						additionalData.sj(fragmentLength);
						nonceKey = null;
					}
					else
					{
						// Without blc, the fragment carries an 8-byte explicit nonce before the
						// ciphertext. For example, fragmentLength 40 with a 16-byte tag leaves a
						// payloadLength of 16.
						if (fragmentLength < 8 + Owner.bke.frl.y.g())
						{
							await Owner.Dj(2, 50);
							throw new EngineException(286, "AEAD encrypted packet is too short.");
						}
						sequenceNumber = Owner.bke.frl.V();
						explicitNonce = Input.sq(8);
						payloadLength = fragmentLength - 8 - Owner.bke.frl.y.g();
						nonceBuffer.B(Owner.bke.frl.y.i());
						nonceBuffer.B(explicitNonce);
						// The additional data here covers the sequence number, type and version,
						// and the ciphertext length rather than the record length.
						additionalData.sL(sequenceNumber);
						additionalData.ss(contentType);
						additionalData.sG(version);
						additionalData.sj(payloadLength);
						ciphertext = Input.sq(payloadLength);
						authTag = Input.sq(Owner.bke.frl.y.g());
						explicitNonce = null;
					}
					// Exceptions from setup, decryption or stripping the inner type are only
					// recorded here. The alert is awaited and the uniform failure is thrown after
					// the catch block ends. The original message reaches the log only when bkx is
					// set.
					failureFlag = 0;
					try
					{
						Owner.bke.frl.y.T(nonceBuffer.Jl(), additionalData.Jl(), authTag);
						if (Owner.bkx)
						{
							Owner.Dn("AEAD decrypt Nonce", nonceBuffer.Jl());
							Owner.Dn("AEAD decrypt additional_data", additionalData.Jl());
							Owner.Dn("AEAD decrypt tag", authTag);
							Owner.Dn("AEAD encrypted data", ciphertext);
						}
						plaintext = Owner.bke.frl.y.X(ciphertext);
						Owner.Dn("PlainText from Decrypted", plaintext);
						if (Owner.blc)
						{
							paddingCount = 0;
							// Trailing zero bytes are counted back to the last non-zero byte,
							// which becomes the real content type. For example, a plaintext ending
							// 17 00 00 gives paddingCount 2 and keeps Length minus 3 bytes. An
							// all-zero plaintext indexes -1, which is caught as a decrypt failure.
							for (index = plaintext.Length - 1; index >= 0; index--)
							{
								if (plaintext[index] != 0)
								{
									break;
								}
								paddingCount++;
							}
							realContentType = plaintext[plaintext.Length - paddingCount - 1];
							if (Owner.bkx) Owner.Ib(string.Concat("Data realContentType:", realContentType.ToString()));
							plaintext = ByteSlicer.q(plaintext, 0, plaintext.Length - paddingCount - 1);
							output.ss(realContentType);
						}
						else
						{
							output.ss(contentType);
						}
						output.sG(version);
						Owner.Dn("AEAD decrypted plaintext", plaintext);
						output.sj(plaintext.Length);
						output.B(plaintext);
						plaintext = null;
					}
					catch (Exception ex)
					{
						caughtException = ex;
						failureFlag = 1;
					}
					if (failureFlag == 1)
					{
						decryptException = caughtException;
						if (Owner.bkx) Owner.Ib(string.Concat("AEAD decrypt failed. (", EngineException.j(decryptException), ")"));
						await Owner.Dj(2, 20);
						throw new EngineException(286, "AEAD decrypt failed.");
					}
					caughtException = null;
					nonceBuffer = null;
					additionalData = null;
					ciphertext = null;
					authTag = null;
				}
				else
				{
					output.ss(contentType);
					output.sG(version);
					encryptedData = Input.sq(fragmentLength);
					Owner.Dn("Encrypted data", encryptedData);
					decryptedData = Owner.bke.frl.y.X(encryptedData);
					Owner.Dn("Decrypted data", decryptedData);
					decryptedLength = decryptedData.Length;
					paddingLength = 0;
					macOffset = 0;
					macLength = Owner.bke.frl.y.P();
					// The decrypted data must hold at least the MAC. When cm() is false, it must
					// also hold one padding-length byte.
					if (decryptedLength < macLength + (Owner.bke.frl.y.cm() ? 0 : 1))
					{
						await Owner.Dj(2, 20);
						throw new EngineException(286, "Invalid MAC found in encrypted packet");
					}
					if (!Owner.bke.frl.y.cm())
					{
						// The last byte gives the padding length, and it must be smaller than the
						// whole decrypted length.
						paddingLength = decryptedData[decryptedLength - 1] & 255;
						if (paddingLength >= decryptedLength)
						{
							await Owner.Dj(2, 20);
							throw new EngineException(286, "Invalid padding found in encrypted packet");
						}
						// When bke.T() holds, B() leading bytes are skipped before the content
						// starts.
						if (Owner.bke.T())
						{
							macOffset += Owner.bke.frl.y.B();
						}
					}
					// For example, with 64 bytes, a 20-byte MAC, padding 11 and B() equal to 16,
					// the content is bytes 16 to 31. The MAC is bytes 32 to 51, and the padding
					// with its length byte is bytes 52 to 63.
					contentEnd = decryptedLength - macLength - (Owner.bke.frl.y.cm() ? 0 : paddingLength + 1);
					if (contentEnd < macOffset)
					{
						await Owner.Dj(2, 20);
						throw new EngineException(286, "Invalid padding found in encrypted packet");
					}
					macSequence = Owner.bke.frl.V();
					// The expected MAC is computed over the content only, using the current
					// sequence number and the outer content type.
					expectedMac = Owner.c(Owner.bke.frl, decryptedData, macOffset, contentEnd - macOffset, macSequence, contentType);
					int paddingMismatch = 0;
					if (!Owner.bke.frl.y.cm() && Owner.bke.F())
					{
						// When F() holds, each padding byte before the length byte must equal the
						// padding length. Differences are OR-ed together, so the loop does not
						// stop at the first bad byte.
						for (paddingIndex = decryptedLength - 2; paddingIndex >= decryptedLength - 1 - paddingLength; paddingIndex--)
						{
							paddingMismatch |= decryptedData[paddingIndex] ^ paddingLength;
						}
					}
					// An expected MAC shorter than macLength counts as a mismatch. The comparison
					// also runs over every byte instead of stopping early.
					int macMismatch = expectedMac.Length < macLength ? 1 : 0;
					for (macIndex = 0; macIndex < macLength && macIndex < expectedMac.Length; macIndex++)
					{
						macMismatch |= decryptedData[contentEnd + macIndex] ^ expectedMac[macIndex];
					}
					// Both checks finish before either result is reported, and a padding mismatch
					// is reported ahead of a MAC mismatch.
					if (paddingMismatch != 0)
					{
						await Owner.Dj(2, 20);
						throw new EngineException(286, "Invalid padding found in encrypted packet");
					}
					if (macMismatch != 0)
					{
						await Owner.Dj(2, 20);
						throw new EngineException(286, "Invalid MAC found in encrypted packet");
					}
					// Only the content between macOffset and contentEnd is copied. The skipped
					// leading bytes, the MAC and the padding are left out.
					output.sj(contentEnd - macOffset);
					output.F(decryptedData, macOffset, contentEnd - macOffset);
					encryptedData = null;
					decryptedData = null;
					expectedMac = null;
				}
				output.JU();
				return output;
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		private sealed partial class ReceiveCertificateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public ByteReader Input;
			public TlsClientHandshake Owner;
			private int length;
			private bool isComplete;
			private ByteReader buffer;
			private TaskAwaiter pendingAwaiter;
		}
	}
}
