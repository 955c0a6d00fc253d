/*
 * Async state machines for the client handshake object: the structs keep their working values in
 * fields, and MoveNext resumes by State (-1 running, 0 to 2 suspended at a particular await, -2
 * finished), completing Builder with a result or an exception. Outgoing bytes pass through the
 * shared pendingOutput field: FillBufferState and FlushOutputState hand bytes to ReadAsync, which
 * forwards them to handshakeListener or reports all of them taken when there is none, and any
 * untaken tail is kept for the next call. WriteAppDataState cuts application data into chunks,
 * ChangeCipherState splits a buffer of handshake messages into separate record sends, and
 * EncryptRecordStateMachine seals one record before passing it to ProcessFinishedAsync.
 * ProcessAlertState and ExceptionHandlingState turn received alerts and errors into listener,
 * event-sink and status notifications, and ClosingState reports the closing exception before
 * awaiting the listener.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TlsHandshake
{
	internal partial class TlsClientHandshake : IAsyncStream
	{
		[StructLayout(LayoutKind.Auto)]
		private partial struct HandshakeMessageStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public HandshakeReader Buffer;

			public TlsClientHandshake Owner;

			private int position;

			private byte messageType;

			private int messageLength;

			private int bodyEnd;

			private TaskAwaiter handshakeAwaiter;

			private TaskAwaiter<int> intAwaiter;
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ClosingState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public TlsClientHandshake Owner;

			public HandshakeException Exception;

			private TaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				// On first entry State is -1; 0 means resuming after the _vsb await, so the
				// event-sink step is skipped on resume and runs at most once.
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						// Only a LineClient sink is told, and the exception is stored in lastAlert
						// before _UHh receives it.
						if (obj.eventSink != null && obj.eventSink is LineClient lineClient)
						{
							obj.lastAlert = Exception;
							lineClient._UHh(Exception);
						}
					}
					// On resume the listener check is skipped because it was already non-null when
					// the await began; with no listener the method simply completes.
					if (num == 0 || obj.handshakeListener != null)
					{
						if (num != 0)
						{
							awaiter = obj.handshakeListener._vsb().GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								Awaiter = awaiter;
								// Suspends with State 0 so the next MoveNext takes the else branch
								// and reads the saved awaiter.
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = Awaiter;
							Awaiter = default(TaskAwaiter);
							num = (State = -1);
						}
						// Rethrows any failure from _vsb, which the catch below turns into a
						// faulted task.
						awaiter.GetResult();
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
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ReceiveAppDataState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public TlsClientHandshake Owner;

			private TaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						// The buffer is detached from the owner before the await, so a later
						// reader of inputBuffer sees null rather than the buffer
						// ProcessFinishedAsync is still working on.
						HandshakeReader input = obj.inputBuffer;
						obj.inputBuffer = null;
						awaiter = obj.ProcessFinishedAsync(input).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 0);
							Awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					awaiter.GetResult();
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
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ExceptionHandlingState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public Exception Error;

			public TlsClientHandshake Owner;

			private TaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						// An existing HandshakeException is reused as is; any other error is
						// wrapped, so the listener, the sink and the alert all receive the same
						// object.
						HandshakeException handshakeException = (Error is HandshakeException) ? (HandshakeException)Error : new HandshakeException(Error);
						if (obj.handshakeListener != null)
						{
							obj.handshakeListener._10F(handshakeException);
						}
						// The sink gets the value of _aWf from the wrapped exception together with
						// the original error's message, not the wrapper's.
						if (obj.eventSink != null && obj.eventSink is ByteArrays byteArrays)
						{
							byteArrays._jdf(handshakeException._aWf(), Error.Message);
						}
						// No alert is sent while connectionState equals LineFeed; otherwise the
						// alert send is awaited and a failure in it faults this task.
						if (obj.connectionState != LineFeed)
						{
							awaiter = obj.SendAlertAsync(handshakeException).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								Awaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
					}
					else
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
						awaiter.GetResult();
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
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct FlushOutputState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public TlsClientHandshake Owner;

			private TaskAwaiter<int> Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					// Runs only when both a listener and pending output exist. The count returned
					// trims pendingOutput to its unwritten rest, or clears it on a full write.
					if (num == 0 || (obj.handshakeListener != null && obj.pendingOutput != null))
					{
						TaskAwaiter<int> awaiter;
						if (num != 0)
						{
							// The whole pendingOutput array is passed from offset 0, and ReadAsync
							// returns how many bytes were taken.
							awaiter = obj.ReadAsync(obj.pendingOutput, 0, obj.pendingOutput.Length).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								Awaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = Awaiter;
							Awaiter = default(TaskAwaiter<int>);
							num = (State = -1);
						}
						int written = awaiter.GetResult();
						if (written < obj.pendingOutput.Length)
						{
							// With 10 pending bytes and 4 taken, _1gA is given offset 4 and count
							// 6, the part not yet taken.
							obj.pendingOutput = ByteArrayUtil._1gA(obj.pendingOutput, written, obj.pendingOutput.Length - written);
						}
						else
						{
							obj.pendingOutput = null;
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

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct WriteAppDataState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public int TotalLength;

			public TlsClientHandshake Owner;

			public byte[] Data;

			public int Offset;

			public int Mode;

			private int Remaining;

			private int ChunkSize;

			private TaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter;
					// States 0 and 1 are resumptions inside the loop, so Remaining is seeded from
					// TotalLength only on first entry; a TotalLength of 0 or less sends nothing.
					if (num != 0 && num != 1)
					{
						Remaining = TotalLength;
					}
					while (num == 0 || num == 1 || Remaining > 0)
					{
						if (num != 0 && num != 1)
						{
							// Each chunk is capped at MaxPlaintextLength; with a limit of 1000, a
							// TotalLength of 2500 goes out as 1000, 1000 and 500, with Offset and
							// Remaining advanced after each send.
							ChunkSize = Math.Min(MaxPlaintextLength, Remaining);
						}
						if (num != 1)
						{
							// Before every chunk ProcessHandshakeAsync is awaited repeatedly for
							// as long as IsOpen returns true, and the chunk is sent only once
							// IsOpen returns false; resuming in State 0 re-enters this inner loop.
							while (true)
							{
								if (num == 0)
								{
									awaiter = Awaiter;
									Awaiter = default(TaskAwaiter);
									num = (State = -1);
									awaiter.GetResult();
								}
								if (!obj.IsOpen())
								{
									break;
								}
								awaiter = obj.ProcessHandshakeAsync().GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									num = (State = 0);
									Awaiter = awaiter;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
								awaiter.GetResult();
							}
							// Sends the chunk with type 23 and the active cipher's _qVf; State 1
							// resumes directly after this send, skipping the handshake loop.
							awaiter = obj.SendHandshakeMessageAsync(23, obj.activeCipher._qVf, Data, Offset, ChunkSize).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 1);
								Awaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = Awaiter;
							Awaiter = default(TaskAwaiter);
							num = (State = -1);
						}
						awaiter.GetResult();
						// Mode 2 gives the listener its own copy of the chunk just sent, Mode 3
						// passes null, and any other mode notifies nothing.
						if (Mode == 2 && obj.handshakeListener != null)
						{
							byte[] buffer = ByteArrayUtil._1gA(Data, Offset, ChunkSize);
							obj.handshakeListener._uob(buffer);
						}
						else if (Mode == 3 && obj.handshakeListener != null)
						{
							obj.handshakeListener._uob(null);
						}
						Offset += ChunkSize;
						Remaining -= ChunkSize;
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
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ProcessAlertState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public HandshakeReader Input;

			public TlsClientHandshake Owner;

			private TaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter = default(TaskAwaiter);
					// After resuming in State 0 or 2, only State is reset to -1; num keeps its
					// value so the code below knows whether ReadLoopAsync or HandleExceptionAsync
					// has finished. State 1 resumes inside the handshake-loop try block.
					if (num == 0 || num == 2)
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						State = -1;
					}
					else if (num != 1)
					{
						// The alert is read as two bytes in order: the level first, then the
						// description.
						byte level = Input._cSF();
						byte description = Input._cSF();
						string text = ChainStatusCodes._7jb(description, obj.isInitialized);
						// Description 1 on an initialized connection calls SendCloseNotify with
						// the same input before the level is looked at.
						if (obj.isInitialized && description == 1)
						{
							obj.SendCloseNotify(Input);
						}
						// Description 0 is treated as close notify whatever its level: the read
						// loop is awaited, then the closing steps below run.
						if (description == 0)
						{
							awaiter = obj.ReadLoopAsync().GetAwaiter();
							num = 0;
						}
						else if (level == 2)
						{
							// Any other alert at level 2 is fatal and goes through
							// HandleExceptionAsync; other levels are only reported as warnings,
							// after which the method completes.
							awaiter = obj.HandleExceptionAsync(new HandshakeException(ProtocolErrorFourth, "Received fatal alert: " + text)).GetAwaiter();
							num = 2;
						}
						else
						{
							obj.FireStatus("Warning Alert: " + text);
						}
						// Only the close-notify and fatal branches set an awaiter; the warning
						// branch leaves num at -1 and falls straight through to completion.
						if ((num == 0 || num == 2) && !awaiter.IsCompleted)
						{
							State = num;
							Awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					if (num == 2)
					{
						awaiter.GetResult();
					}
					else if (num == 0 || num == 1)
					{
						if (num == 0)
						{
							awaiter.GetResult();
							obj.FireStatus("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
						}
						// The handshake loop runs unless connectionState is already
						// ChangeCipherSpecType; a HandshakeException from it is swallowed so
						// closing still finishes, while any other exception faults the task.
						if (num == 1 || obj.connectionState != ChangeCipherSpecType)
						{
							try
							{
								if (num != 1)
								{
									awaiter = obj.RunHandshakeLoopAsync().GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										num = (State = 1);
										Awaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
								}
								else
								{
									awaiter = Awaiter;
									Awaiter = default(TaskAwaiter);
									num = (State = -1);
								}
								awaiter.GetResult();
							}
							catch (HandshakeException)
							{
							}
						}
						// Set last, so a second close notify skips the handshake loop.
						obj.connectionState = ChangeCipherSpecType;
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
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct FillBufferState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public TlsClientHandshake Owner;

			public HandshakeReader Source;

			public int Count;

			private int Offset;

			private byte[] Data;

			private TaskAwaiter<int> Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					// With no listener nothing is sent and pendingOutput is left untouched.
					if (num == 0 || num == 1 || obj.handshakeListener != null)
					{
						TaskAwaiter<int> awaiter;
						int written;
						bool sendData = true;
						if (num != 1)
						{
							if (num != 0)
							{
								written = 0;
								// Offset and Data come from Source and Count from the caller, so
								// the bytes sent are Data from Offset up to Offset plus Count.
								Offset = Source._UR();
								Data = Source._FYD();
							}
							// Older pending bytes are pushed first so output keeps its order.
							if (num == 0 || obj.pendingOutput != null)
							{
								if (num != 0)
								{
									awaiter = obj.ReadAsync(obj.pendingOutput, 0, obj.pendingOutput.Length).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										num = (State = 0);
										Awaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
								}
								else
								{
									awaiter = Awaiter;
									Awaiter = default(TaskAwaiter<int>);
									num = (State = -1);
								}
								written = awaiter.GetResult();
								// If the old bytes were not all taken, the new data is queued
								// behind their unwritten rest instead of being sent; for example,
								// 10 pending bytes with 4 taken and a Count of 20 build a 26-byte
								// pendingOutput.
								if (written < obj.pendingOutput.Length)
								{
									HandshakeReader combined = new HandshakeReader(obj.pendingOutput.Length - written + Count);
									combined._eQC(obj.pendingOutput, written, obj.pendingOutput.Length - written);
									combined._eQC(Data, Offset, Count);
									obj.pendingOutput = combined._FYD();
									sendData = false;
								}
							}
						}
						// Reached with sendData still true only when there was no pending output
						// or all of it was taken.
						if (sendData)
						{
							if (num != 1)
							{
								awaiter = obj.ReadAsync(Data, Offset, Count).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									num = (State = 1);
									Awaiter = awaiter;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
							}
							else
							{
								awaiter = Awaiter;
								Awaiter = default(TaskAwaiter<int>);
								num = (State = -1);
							}
							written = awaiter.GetResult();
							// A short write keeps the unsent tail, starting at Offset plus
							// written, as the new pendingOutput; a full write clears it.
							if (written < Count)
							{
								obj.pendingOutput = ByteArrayUtil._1gA(Data, Offset + written, Count - written);
							}
							else
							{
								obj.pendingOutput = null;
							}
							// Releases the reference to Source's array once no later await needs
							// it.
							Data = null;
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

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ReadAsyncState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder<int> Builder;

			public TlsClientHandshake Owner;

			public byte[] Data;

			public int Offset;

			public int Count;

			private TaskAwaiter<int> Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				int result;
				try
				{
					// Without a listener, every byte counts as taken and Count is returned at
					// once, so callers treat the write as complete.
					if (num != 0 && obj.handshakeListener == null)
					{
						result = Count;
					}
					else
					{
						TaskAwaiter<int> awaiter;
						if (num != 0)
						{
							// With a listener, the count from _lzF is passed back unchanged as
							// this task's result.
							awaiter = obj.handshakeListener._lzF(Data, Offset, Count).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								Awaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = Awaiter;
							Awaiter = default(TaskAwaiter<int>);
							num = (State = -1);
						}
						result = awaiter.GetResult();
					}
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct ChangeCipherState : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public HandshakeReader Reader;

			public int Remaining;

			public TlsClientHandshake Owner;

			private int Size;

			private TaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter;
					// States 0 and 1 both resume after a record send and do the same bookkeeping:
					// clear sendBuffer and subtract the Size just sent.
					if (num == 0 || num == 1)
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
						awaiter.GetResult();
						obj.sendBuffer = null;
						Remaining -= Size;
					}
					while (Remaining > 0)
					{
						// Each message starts at the reader's current position; the length read at
						// position plus 1, plus 4 header bytes, gives Size.
						int position = Reader._UR();
						int length = Reader._yWF(position + 1);
						Size = length + 4;
						// With Remaining 100, a 40-byte body gives Size 44 and is sent as a
						// fragment, leaving 56; a 52-byte body then gives Size 56, equal to
						// Remaining, so the rest of the reader is sent and the loop ends.
						if (Size == Remaining)
						{
							awaiter = obj.SendRecordBufferAsync(Reader).GetAwaiter();
							num = 0;
						}
						else if (Size < Remaining)
						{
							// A smaller message is sent on its own, as a new reader built from
							// _RdC(Size).
							HandshakeReader fragment = new HandshakeReader(Reader._RdC(Size));
							awaiter = obj.SendRecordBufferAsync(fragment).GetAwaiter();
							num = 1;
						}
						else
						{
							// A message longer than the bytes left is kept in sendBuffer from its
							// start, nothing is sent, and the loop stops.
							obj.sendBuffer = Reader._Hcd(position);
							Remaining = 0;
							continue;
						}
						if (!awaiter.IsCompleted)
						{
							State = num;
							Awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
						awaiter.GetResult();
						obj.sendBuffer = null;
						Remaining -= Size;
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
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		private partial struct EncryptRecordStateMachine : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				TlsClientHandshake obj = Owner;
				try
				{
					TaskAwaiter awaiter;
					// Both resume states are handled the same way; they differ only in which
					// cipher path suspended.
					if (num == 0 || num == 1)
					{
						awaiter = Awaiter;
						Awaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					else
					{
						// The record header is read from Payload as type, version, then length;
						// innerType keeps the original type in case the outer type is replaced.
						byte contentType = Payload._cSF();
						byte innerType = contentType;
						short version = Payload._CYe();
						// Once isInitialized is set the outer record type is always 23, and the
						// real type travels inside the encrypted data.
						if (obj.isInitialized)
						{
							contentType = 23;
						}
						int length = Payload._CYe();
						HandshakeReader plainBuffer = new HandshakeReader();
						int blockSize = obj.activeCipher._zMG._qSg._pif();
						byte[] data = Payload._RdC(length);
						if (obj.isInitialized)
						{
							obj.LogBytes("AEAD plainText", data);
							// extraPadding is fixed at 0, so the plaintext grows by exactly one
							// byte, the inner type, and the zero-fill loop does not run; 5 data
							// bytes become 6, with innerType last.
							int extraPadding = 0;
							byte[] padded = new byte[data.Length + 1 + extraPadding];
							Array.Copy(data, 0, padded, 0, data.Length);
							padded[data.Length] = innerType;
							for (int i = 0; i < extraPadding; i++)
							{
								padded[data.Length + i + 1] = 0;
							}
							data = padded;
							obj.LogBytes("AEAD plainTextWithPadding", padded);
						}
						Output = obj.BuildRecordWithSize(contentType, version);
						int awaitState;
						// _P1F selects the AEAD path; otherwise the path below that adds an
						// explicit IV and padding is used.
						if (obj.activeCipher._zMG._qSg._P1F())
						{
							HandshakeReader nonce = new HandshakeReader();
							HandshakeReader additionalData = new HandshakeReader();
							long sequenceNumber = obj.activeCipher._zMG._QGb();
							// Initialized: the nonce is the IV combined with the sequence number
							// by XorSequenceNumber, and the additional data is type, version and
							// the plaintext length plus _eMf. Otherwise the nonce is the IV
							// followed by the sequence number, and the additional data starts with
							// the sequence number and uses the header length.
							if (obj.isInitialized)
							{
								byte[] iv = obj.activeCipher._zMG._UWh();
								nonce._tWc(obj.XorSequenceNumber(iv, sequenceNumber));
								additionalData._jNF(contentType);
								additionalData._Uib(version);
								additionalData._cxB(data.Length + obj.activeCipher._zMG._qSg._eMf());
							}
							else
							{
								nonce._tWc(obj.activeCipher._zMG._UWh());
								nonce._JUD(sequenceNumber);
								additionalData._JUD(sequenceNumber);
								additionalData._jNF(contentType);
								additionalData._Uib(version);
								additionalData._cxB(length);
							}
							// The nonce and additional data are passed to _orD before _SEe, so the
							// encryption below uses them.
							obj.activeCipher._zMG._qSg._orD(nonce._bce(), additionalData._bce(), null);
							if (obj.debugLogging)
							{
								obj.LogBytes("AEAD encrypt Nonce", nonce._bce());
								obj.LogBytes("AEAD encrypt additional_data", additionalData._bce());
							}
							byte[] encrypted = obj.activeCipher._zMG._qSg._SEe(data);
							obj.LogBytes("AEAD encrypted data+tag", encrypted);
							// Initialized records carry only the ciphertext; otherwise the
							// sequence number is written ahead of it and the record length counts
							// 8 more bytes.
							if (obj.isInitialized)
							{
								Output._cxB(encrypted.Length);
								Output._tWc(encrypted);
							}
							else
							{
								Output._cxB(8 + encrypted.Length);
								Output._JUD(sequenceNumber);
								Output._tWc(encrypted);
							}
							awaitState = 0;
						}
						else
						{
							// An explicit IV of blockSize bytes from HmacFactory._RqF is written
							// first only when _5sb is false and _iqE is true.
							if (!obj.activeCipher._zMG._qSg._5sb() && obj.activeCipher._iqE())
							{
								byte[] explicitIv = HmacFactory._RqF(blockSize);
								plainBuffer._tWc(explicitIv);
							}
							plainBuffer._tWc(data);
							long sequence = obj.activeCipher._zMG._QGb();
							// EncryptAndAppend runs after the data is in plainBuffer and before
							// padding, so the padding below is computed from plainBuffer's _qME
							// value at that point.
							obj.EncryptAndAppend(data, plainBuffer, sequence, contentType);
							if (!obj.activeCipher._zMG._qSg._5sb())
							{
								int used = plainBuffer._qME();
								// padding plus 1 calls of _CIg(padding) follow; with blockSize 16
								// and used 37, padding is 16 - 38 % 16 = 10, and 37 + 11 = 48 is a
								// multiple of 16, while used 31 gives 16, reset to 0, so a single
								// call writes 0.
								int padding = blockSize - (used + 1) % blockSize;
								if (padding == blockSize)
								{
									padding = 0;
								}
								for (int j = 0; j < padding; j++)
								{
									plainBuffer._CIg(padding);
								}
								plainBuffer._CIg(padding);
							}
							byte[] plain = plainBuffer._bce();
							obj.LogBytes("Plain", plain);
							byte[] cipherText = obj.activeCipher._zMG._qSg._SEe(plain);
							obj.LogBytes("Encrypted", cipherText);
							Output._cxB(cipherText.Length);
							Output._tWc(cipherText);
							awaitState = 1;
						}
						// Both paths hand the finished Output to ProcessFinishedAsync; awaitState
						// records which path suspended.
						awaiter = obj.ProcessFinishedAsync(Output).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = awaitState);
							Awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					awaiter.GetResult();
					// Payload and Output are logged together only after the send has completed.
					if (obj.traceEnabled)
					{
						obj.LogRecord(Payload, Output, true);
					}
				}
				catch (Exception exception)
				{
					State = -2;
					// Output is cleared on both exit paths so the finished machine holds no
					// record.
					Output = null;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Output = null;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}
	}
}
