/*
 * Asynchronous state machines that carry TLS records between the raw byte stream and the handshake
 * logic. Every struct's MoveNext starts its static RunAsync, parks on the awaiter if that task is
 * still pending, and on resume hands the outcome to its builder. KeyBlockState prepends buffered
 * input to new bytes and processes them; FlushRecordStateMachine writes application data once the
 * handshake loop stops. ParseServerHelloState reads a record header, may decrypt the record, and
 * dispatches it by content type. DecryptRecordStateMachine does AEAD or MAC-and-padding checks.
 * Failures in these paths run HandshakeException-related cleanup (HandleExceptionAsync or
 * WaitAsync) before a HandshakeException surfaces.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class TlsClientHandshake : IAsyncStream
	{
		private partial struct KeyBlockState : IAsyncStateMachine
		{
			/// <summary>
			/// A state other than 0 means first entry, so RunAsync is started; state 0 means
			/// resumption after an await, when the stored awaiter is taken back and cleared. State
			/// -2 marks the machine finished, whether it succeeded or failed.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter pending;
					if (state != 0)
					{
						// length2 is passed as the offset and length as the byte count.
						pending = RunAsync(owner, buffer, length2, length).GetAwaiter();
						if (!pending.IsCompleted)
						{
							state = 0;
							awaiter = pending;
							// Registers MoveNext to run again when the task completes; returning
							// here leaves the builder's task pending.
							builder.AwaitUnsafeOnCompleted(ref pending, ref this);
							return;
						}
					}
					else
					{
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					// GetResult rethrows any exception from RunAsync, which the catch below moves
					// onto the builder's task.
					pending.GetResult();
				}
				catch (Exception ex)
				{
					state = -2;
					builder.SetException(ex);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			/// <summary>
			/// A zero count returns at once and leaves pendingInput untouched.
			/// </summary>
			private static async Task RunAsync(TlsClientHandshake handshake, byte[] data, int offset, int count)
			{
				if (count == 0)
					return;

				// Leftover bytes in pendingInput are written ahead of the new data, so they are
				// read first; 3 pending bytes plus 10 new give a reader sized 13.
				int pendingLength = handshake.pendingInput != null ? handshake.pendingInput.Length : 0;
				HandshakeReader input = new HandshakeReader(pendingLength + count);
				if (pendingLength > 0)
					input._tWc(handshake.pendingInput);
				input._eQC(data, offset, count);

				try
				{
					await handshake.ProcessIncomingAsync(input);
				}
				catch (Exception ex)
				{
					// HandleExceptionAsync runs before rethrowing; HandshakeException passes
					// through as is, and any other exception is wrapped in one.
					await handshake.HandleExceptionAsync(ex);
					if (ex is HandshakeException)
						throw (HandshakeException)ex;
					throw new HandshakeException(ex);
				}

				// Only after successful processing in the ChangeCipherSpecType state is the
				// listener told true.
				if (handshake.connectionState == ChangeCipherSpecType && handshake.handshakeListener != null)
					handshake.handshakeListener._g9d(true);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct FlushRecordStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// State numbering here and in the other machines: -1 running, 0 suspended on the
			/// awaiter, -2 finished.
			/// </summary>
			public int state;
			public AsyncTaskMethodBuilder builder;
			public TlsClientHandshake owner;
			public byte[] buffer;
			public int offset;
			public int count;
			public int flags;
			/// <summary>
			/// Holds the pending awaiter while the machine is suspended; it is reset to default
			/// once resumed.
			/// </summary>
			private TaskAwaiter awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter pending;
					if (state != 0)
					{
						pending = RunAsync(owner, buffer, offset, count, flags).GetAwaiter();
						if (!pending.IsCompleted)
						{
							state = 0;
							awaiter = pending;
							builder.AwaitUnsafeOnCompleted(ref pending, ref this);
							return;
						}
					}
					else
					{
						pending = awaiter;
						awaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch (Exception ex)
				{
					state = -2;
					builder.SetException(ex);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			private static async Task RunAsync(TlsClientHandshake handshake, byte[] data, int offset, int count, int flags)
			{
				// In the ChangeCipherSpecType state the listener takes the whole write, with count
				// passed twice, and nothing else runs.
				if (handshake.connectionState == ChangeCipherSpecType && handshake.handshakeListener != null)
				{
					await handshake.handshakeListener._iH(data, offset, count, flags, count);
					return;
				}

				// The handshake is driven step by step until IsOpen returns false; only then is
				// application data written.
				while (handshake.IsOpen())
					await handshake.ProcessHandshakeAsync();

				try
				{
					await handshake.WriteApplicationDataAsync(data, offset, count, flags);
				}
				catch (Exception ex)
				{
					await handshake.HandleExceptionAsync(ex);
					if (ex is HandshakeException)
						ExceptionDispatchInfo.Capture(ex).Throw();
					throw new HandshakeException(ex);
				}
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ParseServerHelloState : IAsyncStateMachine
		{
			public int state;
			public AsyncTaskMethodBuilder builder;
			public HandshakeReader inputBuffer;
			public TlsClientHandshake owner;
			private TaskAwaiter recordAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter pending;
					if (state != 0)
					{
						pending = RunAsync(owner, inputBuffer).GetAwaiter();
						if (!pending.IsCompleted)
						{
							state = 0;
							recordAwaiter = pending;
							builder.AwaitUnsafeOnCompleted(ref pending, ref this);
							return;
						}
					}
					else
					{
						pending = recordAwaiter;
						recordAwaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch (Exception ex)
				{
					state = -2;
					builder.SetException(ex);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			private static async Task RunAsync(TlsClientHandshake handshake, HandshakeReader record)
			{
				HandshakeReader input = record;
				// plainCopy keeps the raw encrypted bytes for tracing; it stays empty unless
				// tracing is on and the record is decrypted.
				HandshakeReader plainCopy = new HandshakeReader();

				// In the ChangeCipherSpecType state the whole record is handed to ReadAsync and no
				// header parsing occurs.
				if (handshake.connectionState == ChangeCipherSpecType)
				{
					await handshake.ReadAsync(input._FYD(), 0, input._qME());
					return;
				}

				// Byte 0 of a TLS record header is the content type; 23 is application data.
				byte contentType = input._Zvb(0);
				// Decryption happens only with an active cipher whose _E5c is true, and, once
				// isInitialized is set, only for application-data records.
				if (handshake.activeCipher != null && handshake.activeCipher._E5c() && (!handshake.isInitialized || contentType == 23))
				{
					if (handshake.traceEnabled)
						plainCopy._tWc(record._bce());
					input = await handshake.ReadFragmentAsync(input);
				}

				if (handshake.activeCipher == null)
				{
					if (handshake.pendingCipher == null)
						handshake.GetHighestVersion();
					else
						_ = handshake.pendingCipher._qVf;
				}
				else
				{
					_ = handshake.activeCipher._qVf;
				}

				int length = 0;
				if (handshake.sendBuffer != null)
				{
					// Bytes in sendBuffer are combined with the input and the result is treated as
					// one handshake record (type 22) whose length is the merged array's length;
					// clearing sendBuffer makes those bytes count once.
					byte[] merged = ChainStatusCodes._jQh(handshake.sendBuffer, input._Hcd(5));
					input = new HandshakeReader(merged);
					contentType = 22;
					length = merged.Length;
					handshake.sendBuffer = null;
				}
				else
				{
					// Reads the 5-byte header: type, a version that is discarded, then the body
					// length.
					contentType = input._cSF();
					input._CYe();
					length = input._CYe();
				}

				if (handshake.traceEnabled)
					handshake.LogRecord(input, plainCopy._qME() > 0 ? plainCopy : null, false);

				// 22 handshake, 21 alert, 20 change cipher spec, 23 application data; any other
				// type is only accepted when connectionState is 2, where the untouched record goes
				// to ParseClientHelloAsync.
				switch (contentType)
				{
					case 22:
						await handshake.ProcessChangeCipherAsync(input, length);
						break;
					case 21:
						await handshake.ProcessAlertAsync(input);
						break;
					case 20:
						if (!handshake.isClient && handshake.pendingCipher._tKH == null)
							await handshake.WriteLogAsync("ChangeCipherSpec");
						handshake.ChangeCipherSpec();
						break;
					case 23:
						await handshake.SendAsync(input, length);
						break;
					default:
						if (handshake.connectionState != 2)
							throw new HandshakeException(ErrorUnsupportedCertificate, "SSL data packet with unknown Content Type");
						await handshake.ParseClientHelloAsync(record);
						break;
				}
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct DecryptRecordStateMachine : IAsyncStateMachine
		{
			public int state;
			public AsyncTaskMethodBuilder<HandshakeReader> builder;
			public HandshakeReader record;
			public TlsClientHandshake owner;
			private TaskAwaiter<HandshakeReader> decryptAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				HandshakeReader result;
				try
				{
					TaskAwaiter<HandshakeReader> pending;
					if (state != 0)
					{
						pending = RunAsync(owner, record).GetAwaiter();
						if (!pending.IsCompleted)
						{
							state = 0;
							decryptAwaiter = pending;
							builder.AwaitUnsafeOnCompleted(ref pending, ref this);
							return;
						}
					}
					else
					{
						pending = decryptAwaiter;
						decryptAwaiter = default(TaskAwaiter<HandshakeReader>);
						state = -1;
					}
					result = pending.GetResult();
				}
				catch (Exception ex)
				{
					state = -2;
					builder.SetException(ex);
					return;
				}
				state = -2;
				builder.SetResult(result);
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			/// <summary>
			/// Rebuilds a plain record: the same header fields with the length replaced by the
			/// plaintext length, followed by the decrypted body.
			/// </summary>
			private static async Task<HandshakeReader> RunAsync(TlsClientHandshake handshake, HandshakeReader input)
			{
				HandshakeReader result = new HandshakeReader();
				byte contentType = input._cSF();
				short version = input._CYe();
				int length = input._CYe();
				var security = handshake.activeCipher._gs;

				if (security._qSg._P1F())
				{
					HandshakeReader nonce = new HandshakeReader();
					HandshakeReader additionalData = new HandshakeReader();
					byte[] cipherText = ByteArrays._Gyf;
					byte[] tag = ByteArrays._Gyf;

					// With isInitialized, the nonce is the IV XORed with the sequence number, the
					// body is ciphertext plus tag, and the additional data is the received header.
					if (handshake.isInitialized)
					{
						// The body must be longer than the tag; with a 16-byte tag, a 16-byte body
						// is rejected.
						if (length <= security._qSg._eMf())
						{
							await handshake.WaitAsync(2, 50);
							throw new HandshakeException(ProtocolErrorFourth, "AEAD encrypted packet is too short.");
						}
						byte[] iv = security._UWh();
						long sequence = security._QGb();
						nonce._tWc(handshake.XorSequenceNumber(iv, sequence));
						cipherText = input._RdC(input._UEB() - security._qSg._eMf());
						tag = input._RdC(security._qSg._eMf());
						additionalData._jNF(contentType);
						additionalData._Uib(version);
						additionalData._cxB(length);
					}
					else
					{
						// Otherwise the body starts with an 8-byte explicit nonce; with a 16-byte
						// tag and length 40, the ciphertext is 40 - 8 - 16 = 16 bytes.
						if (length < 8 + security._qSg._eMf())
						{
							await handshake.WaitAsync(2, 50);
							throw new HandshakeException(ProtocolErrorFourth, "AEAD encrypted packet is too short.");
						}
						long sequence = security._QGb();
						byte[] explicitNonce = input._RdC(8);
						int dataLength = length - 8 - security._qSg._eMf();
						nonce._tWc(security._qSg._HmH());
						nonce._tWc(explicitNonce);
						// Additional data here is sequence, type, version and the ciphertext
						// length, not the record length.
						additionalData._JUD(sequence);
						additionalData._jNF(contentType);
						additionalData._Uib(version);
						additionalData._cxB(dataLength);
						cipherText = input._RdC(dataLength);
						tag = input._RdC(security._qSg._eMf());
					}

					try
					{
						// Nonce, additional data and tag are supplied before _NrA decrypts.
						security._qSg._orD(nonce._bce(), additionalData._bce(), tag);
						if (handshake.debugLogging)
						{
							handshake.LogBytes("AEAD decrypt Nonce", nonce._bce());
							handshake.LogBytes("AEAD decrypt additional_data", additionalData._bce());
							handshake.LogBytes("AEAD decrypt tag", tag);
							handshake.LogBytes("AEAD encrypted data", cipherText);
						}
						byte[] plainText = security._qSg._NrA(cipherText);
						handshake.LogBytes("PlainText from Decrypted", plainText);
						if (handshake.isInitialized)
						{
							int padding = 0;
							// Trailing zero bytes are padding and the last non-zero byte is the
							// real content type; for ..., 0x17, 0, 0 the padding is 2 and the type
							// 0x17. An all-zero plaintext indexes -1 and ends in the
							// decrypt-failed path below.
							for (int i = plainText.Length - 1; i >= 0; i--)
							{
								if (plainText[i] != 0)
									break;
								padding++;
							}
							byte realContentType = plainText[plainText.Length - padding - 1];
							if (handshake.debugLogging)
								handshake.LogMessage("Data realContentType:" + realContentType.ToString());
							plainText = ByteArrayUtil._1gA(plainText, 0, plainText.Length - padding - 1);
							result._jNF(realContentType);
						}
						else
						{
							result._jNF(contentType);
						}
						result._Uib(version);
						handshake.LogBytes("AEAD decrypted plaintext", plainText);
						result._cxB(plainText.Length);
						result._tWc(plainText);
					}
					catch (Exception ex)
					{
						if (handshake.debugLogging)
							handshake.LogMessage("AEAD decrypt failed. (" + HandshakeException._pTg(ex) + ")");
						// Every failure in the block above, whatever its cause, becomes the same
						// "AEAD decrypt failed." error.
						await handshake.WaitAsync(2, ChangeCipherSpecType);
						throw new HandshakeException(ProtocolErrorFourth, "AEAD decrypt failed.");
					}
				}
				else
				{
					result._jNF(contentType);
					result._Uib(version);
					byte[] encrypted = input._RdC(length);
					handshake.LogBytes("Encrypted data", encrypted);
					byte[] decrypted = security._qSg._NrA(encrypted);
					handshake.LogBytes("Decrypted data", decrypted);
					int total = decrypted.Length;
					int padding = 0;
					int start = 0;

					// An explicit IV of _pif bytes at the front is skipped when the cipher is not
					// a stream (_5sb false) and _iqE is true.
					if (!security._qSg._5sb() && handshake.activeCipher._iqE())
						start += security._qSg._pif();

					int macLength = security._qSg._X7D();
					// The smallest valid plaintext is IV, MAC and, for block ciphers, one
					// padding-length byte; a 16-byte IV and a 20-byte MAC give 37.
					int minimumLength = start + macLength + (security._qSg._5sb() ? 0 : 1);
					if (total < minimumLength)
					{
						await handshake.WaitAsync(2, ChangeCipherSpecType);
						throw new HandshakeException(ProtocolErrorFourth, "Invalid MAC found in encrypted packet");
					}

					bool paddingValid = true;
					if (!security._qSg._5sb())
					{
						// The last byte gives the padding length; one too large is flagged and
						// treated as 0, so the checks below stay within the array.
						padding = decrypted[total - 1] & 255;
						if (padding > total - minimumLength)
						{
							paddingValid = false;
							padding = 0;
						}
					}

					// For total 64, MAC 20 and padding 11, dataEnd is 64 - 20 - 12 = 32; with
					// start 16 the data is 16 bytes.
					int dataEnd = total - macLength - (security._qSg._5sb() ? 0 : padding + 1);
					long sequence = security._QGb();
					// The returned bytes are the expected MAC over the data, computed with the
					// sequence number and content type.
					byte[] mac = handshake.EncryptRecord(security, decrypted, start, dataEnd - start, sequence, contentType);

					int paddingDiff = 0;
					if (!security._qSg._5sb() && handshake.activeCipher._MNA())
					{
						// Each padding byte must equal the padding value; differences are ORed so
						// the loop never stops early.
						for (int i = total - 2; i >= total - 1 - padding; i--)
							paddingDiff |= decrypted[i] ^ padding;
					}

					int macDiff = 0;
					for (int i = 0; i < macLength; i++)
						macDiff |= decrypted[dataEnd + i] ^ mac[i];

					// Padding and MAC are judged together by one check, with a single error
					// message for both.
					if (!paddingValid || paddingDiff != 0 || macDiff != 0)
					{
						await handshake.WaitAsync(2, ChangeCipherSpecType);
						throw new HandshakeException(ProtocolErrorFourth, "Invalid MAC found in encrypted packet");
					}

					result._cxB(dataEnd - start);
					result._eQC(decrypted, start, dataEnd - start);
				}

				result._n6g();
				return result;
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ProcessHandshakeState : IAsyncStateMachine
		{
			public int state;
			public AsyncTaskMethodBuilder builder;
			public TlsClientHandshake owner;
			private TaskAwaiter flushAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				try
				{
					TaskAwaiter pending;
					if (state != 0)
					{
						pending = RunAsync(owner).GetAwaiter();
						if (!pending.IsCompleted)
						{
							state = 0;
							flushAwaiter = pending;
							builder.AwaitUnsafeOnCompleted(ref pending, ref this);
							return;
						}
					}
					else
					{
						pending = flushAwaiter;
						flushAwaiter = default(TaskAwaiter);
						state = -1;
					}
					pending.GetResult();
				}
				catch (Exception ex)
				{
					state = -2;
					builder.SetException(ex);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}

			/// <summary>
			/// Without a listener this completes at once, doing nothing.
			/// </summary>
			private static async Task RunAsync(TlsClientHandshake handshake)
			{
				if (handshake.handshakeListener != null)
					await handshake.handshakeListener._F2e();
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct EncryptRecordStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Same layout as the other machines: a state number, a builder with no result, inputs
			/// Payload and Owner, and private Output and Awaiter slots.
			/// </summary>
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public HandshakeReader Payload;
			public TlsClientHandshake Owner;
			private HandshakeReader Output;
			private TaskAwaiter Awaiter;
		}
	}
}
