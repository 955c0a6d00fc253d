/*
 * Runs the FTP client's asynchronous steps as IAsyncStateMachine structs, each resuming in
 * MoveNext at the await recorded in its state field. The open variants pass a host, an optional
 * user and a secure flag to ConnectToHostAsync, and the connect-and-login machine either logs in
 * and then closes the data channel or connects when not yet connected. A command is written as one
 * CRLF-terminated line and can then await ReadReplyAsync. The reply reader reads lines until a
 * final reply, gathering multi-line text into replyText and turning 4xx, 5xx and unknown replies
 * into a HandshakeException. They share the owner's replyLine, replyText, replyComplete,
 * commandArgument and dataChannel.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TlsHandshake
{
	internal partial class FtpClient : ImapClientBase
	{
		private partial struct ReplyReaderStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Reads reply lines until a final reply ends the loop. State 0 resumes after
			/// ReadLineAsync, 1 after DrainAsync and 2 after CloseAsync, and any other state starts
			/// fresh. A fresh start resets the five-character code buffer to all '\0', clears the
			/// done flag and drops any stored error.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					// When resuming, the loop is entered whatever _osH holds and the reset below
					// is skipped, so control returns to the matching await.
					bool resuming = num == 0 || num == 1 || num == 2;
					if (!resuming)
					{
						_ycB = new char[5];
						_osH = false;
						_LLh = null;
					}
					while (resuming || !_osH)
					{
						TaskAwaiter awaiter;
						// A new line is read on a fresh pass or on resuming from state 0. States 1
						// and 2 go straight to the data channel cleanup further down.
						if (!resuming || num == 0)
						{
							if (!resuming)
							{
								awaiter = o.ReadLineAsync().GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									// The awaiter is saved and state set to 0 before scheduling,
									// so the next MoveNext takes the resume branch and calls
									// GetResult on that same awaiter.
									num = (state = 0);
									_mZb = awaiter;
									builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
							}
							else
							{
								awaiter = _mZb;
								_mZb = default(TaskAwaiter);
								num = (state = -1);
								resuming = false;
							}
							// GetResult rethrows a failed read, which reaches the catch below and
							// faults the task.
							awaiter.GetResult();
							o.LogTrail(1, o.replyLine);
							// Blank lines are skipped and the next line is read.
							if (o.replyLine.Length == 0)
							{
								continue;
							}
							// _ycB[0] equal to '\0' means no multi-line reply is open.
							if (_ycB[0] == '\0')
							{
								// A line such as "150-Opening" (longer than three characters, with
								// '-' at index 3) opens a multi-line reply. "150 " is kept in _ycB
								// and replyText restarts empty. Any other line falls through as a
								// single-line reply.
								if (o.replyLine.Length > 3 && o.replyLine[3] == '-')
								{
									_ycB[0] = o.replyLine[0];
									_ycB[1] = o.replyLine[1];
									_ycB[2] = o.replyLine[2];
									_ycB[3] = ' ';
									_ycB[4] = '\0';
									o.replyText = "";
									continue;
								}
							}
							else if (o.replyLine.Length < 3 || _ycB[0] != o.replyLine[0] || _ycB[1] != o.replyLine[1] || _ycB[2] != o.replyLine[2] || (o.replyLine.Length > 3 && o.replyLine[3] != '\0' && _ycB[3] != o.replyLine[3]))
							{
								// Inside a multi-line reply, a line is body text if it is shorter
								// than three characters, does not start with the stored code, or
								// has a fourth character other than the stored space (e.g.
								// "150-more"). Body text is appended to replyText with CRLF.
								o.replyText = o.replyText + o.replyLine + "\r\n";
								continue;
							}
							else
							{
								// A line such as "150 Done", or just "150", closes the reply.
								// Clearing _ycB[0] ends the multi-line tracking, and the line is
								// then classified like a single-line reply.
								_ycB[0] = '\0';
							}
							// The first digit of the final line decides the outcome.
							switch (o.replyLine[0])
							{
							case '1':
								// A 1xx preliminary reply starts the transfer on the data channel.
								// With keepReading set, the read ends here. Otherwise the loop
								// goes on to read the next reply.
								o.dataChannel.BeginTransfer();
								if (keepReading)
								{
									_osH = true;
								}
								continue;
							case '2':
							case '3':
								// 2xx and 3xx replies end the loop without an error.
								_osH = true;
								continue;
							case '4':
							case '5':
								// 4xx and 5xx leave the switch for the error path below, which
								// drains and closes the data channel before deciding on the error.
								break;
							default:
								// Any other first character ends the read. An error is stored only
								// when reportErrors is set.
								if (reportErrors)
								{
									_LLh = new HandshakeException(ProtocolErrorCode, "Unexpected server response: " + o.replyLine);
								}
								_osH = true;
								continue;
							}
						}
						// State 2 resumes after CloseAsync and goes straight to its GetResult.
						// State 1 resumes after DrainAsync and re-enters the drain loop.
						if (resuming && num == 2)
						{
							awaiter = _mZb;
							_mZb = default(TaskAwaiter);
							num = (state = -1);
							resuming = false;
						}
						else
						{
							if (resuming)
							{
								awaiter = _mZb;
								_mZb = default(TaskAwaiter);
								num = (state = -1);
								resuming = false;
								awaiter.GetResult();
							}
							// Data still pending on the data channel is drained one DrainAsync at
							// a time until HasPendingData returns false, and only then is the
							// channel closed.
							while (o.dataChannel.HasPendingData())
							{
								awaiter = o.dataChannel.DrainAsync().GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									num = (state = 1);
									_mZb = awaiter;
									builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
									return;
								}
								awaiter.GetResult();
							}
							awaiter = o.dataChannel.CloseAsync(false, false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (state = 2);
								_mZb = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						awaiter.GetResult();
						// If the data channel is no longer connected after the close, its state is
						// reset to 0.
						if (!o.dataChannel.IsConnected())
						{
							o.dataChannel.SetState(0);
						}
						// The three-character code, e.g. "550" from "550 No such file", is looked
						// up in ignoredReplyCodes. A match clears reportErrors, so no error is
						// stored or thrown for that reply.
						string code = ByteArrayUtil.Substring(o.replyLine, 0, 3);
						object[] ignoredCodes = o.ignoredReplyCodes;
						if (ByteArrayUtil.Contains(ignoredCodes, code))
						{
							reportErrors = false;
						}
						if (reportErrors)
						{
							_LLh = new HandshakeException(ProtocolErrorCode, "FTP protocol error: " + o.replyLine);
						}
						_osH = true;
					}
					// replyComplete is set only when the loop exits normally. A failed await skips
					// it.
					o.replyComplete = true;
					if (reportErrors && _LLh != null)
					{
						// The stored error is thrown inside the try, so the catch passes it to
						// SetException.
						throw _LLh;
					}
				}
				catch (Exception exception)
				{
					// On both failure and success the state becomes -2 and the code buffer and
					// stored error are released before the task completes.
					state = -2;
					_ycB = null;
					_LLh = null;
					builder.SetException(exception);
					return;
				}
				state = -2;
				_ycB = null;
				_LLh = null;
				builder.SetResult();
			}

			/// <summary>
			/// Forwards to the builder, which uses it to tie the builder to the boxed copy of this
			/// struct.
			/// </summary>
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits ConnectToHostAsync with a host only, a null user and the secure flag false.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct OpenStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// MoveNext reads 0 as resuming after the connect, so state must hold some other value,
			/// such as -1, before the first call. It holds -2 once the task has completed.
			/// </summary>
			public int state;

			public AsyncTaskMethodBuilder builder;

			public FtpClient owner;

			public string host;

			/// <summary>
			/// Holds the awaiter while suspended. It is reset to default on resume so the struct
			/// stops referencing the task.
			/// </summary>
			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						awaiter = o.ConnectToHostAsync(host, null, false, true).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							int num2 = (num = 0);
							state = num2;
							pendingAwaiter = awaiter;
							// Schedules MoveNext to run again when the connect finishes, then
							// returns so the caller gets a task that is not yet complete.
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						int num3 = (num = -1);
						state = num3;
					}
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Same as the host-only open, but passes user on to ConnectToHostAsync.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct OpenWithUserStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public FtpClient owner;

			public string host;

			public string user;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						awaiter = o.ConnectToHostAsync(host, user, false, true).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							int num2 = (num = 0);
							state = num2;
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						int num3 = (num = -1);
						state = num3;
					}
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Passes host, user and isSecure to ConnectToHostAsync. Each of the three open variants
		/// passes true as the last argument.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct OpenSecureStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public FtpClient owner;

			public string host;

			public string user;

			public bool isSecure;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						awaiter = o.ConnectToHostAsync(host, user, isSecure, true).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							int num2 = (num = 0);
							state = num2;
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						int num3 = (num = -1);
						state = num3;
					}
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Sends one command line and can then wait for its reply. State 0 is suspended on the
		/// write and state 1 on ReadReplyAsync.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct SendCommandStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public string command;

			public string argument;

			public FtpClient owner;

			public bool shouldFlush;

			public bool flushMode;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 1)
					{
						if (num != 0)
						{
							string text = command;
							// A null or empty argument sends the bare command, e.g. "NOOP".
							// Otherwise the command and argument are joined by one space, e.g.
							// "RETR a.txt".
							if (argument != null && argument.Length > 0)
							{
								text = text + " " + argument;
							}
							string text2 = text;
							// With masking on, only the logged copy of a PASS command is masked,
							// one '*' per argument character. "PASS secret" is logged as "PASS
							// ******" while the real text is sent.
							if (o.IsPasswordMaskingEnabled() && command.Equals("PASS"))
							{
								text2 = command + " ";
								for (int i = 0; i < argument.Length; i++)
								{
									text2 += "*";
								}
							}
							o.LogTrail(0, text2);
							// replyComplete is cleared before the write, so it stays false until a
							// reply read for this command sets it.
							o.replyComplete = false;
							awaiter = o.WriteLineAsync(text + "\r\n").GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (state = 0);
								pendingAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = pendingAwaiter;
							pendingAwaiter = default(TaskAwaiter);
							num = (state = -1);
						}
						awaiter.GetResult();
						// Without shouldFlush the task completes right after the write, and the
						// reply is left for a later read. flushMode is passed to ReadReplyAsync
						// unchanged.
						if (shouldFlush)
						{
							awaiter = o.ReadReplyAsync(flushMode).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (state = 1);
								pendingAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (state = -1);
						awaiter.GetResult();
					}
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Awaits ExecuteAsync for the stored code, so a failure there faults this task.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ExecuteCodeStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public FtpClient owner;

			public int code;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						awaiter = o.ExecuteAsync(code).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							int num2 = (num = 0);
							state = num2;
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						int num3 = (num = -1);
						state = num3;
					}
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct AssignAndSendStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public FtpClient owner;

			public string value;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						// commandArgument must be set before ExecuteAsync runs. A null value is
						// stored as an empty string.
						o.commandArgument = ((value != null) ? value : "");
						awaiter = o.ExecuteAsync(AssignCommandCode).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							int num2 = (num = 0);
							state = num2;
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						int num3 = (num = -1);
						state = num3;
					}
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// With autoLogin false, it awaits LoginAsync and then closes the data channel (states 1
		/// and 2). With autoLogin true, it connects only when not connected (state 0), and when
		/// already connected it completes at once.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ConnectAndLoginStateMachine : IAsyncStateMachine
		{
			public int state;

			public AsyncTaskMethodBuilder builder;

			public bool autoLogin;

			public FtpClient owner;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = state;
				FtpClient o = owner;
				try
				{
					TaskAwaiter awaiter;
					switch (num)
					{
					case 0:
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (state = -1);
						awaiter.GetResult();
						break;
					// Resuming after LoginAsync goes on to the data channel close, the same step
					// taken when the login completes without suspending.
					case 1:
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (state = -1);
						awaiter.GetResult();
						awaiter = o.dataChannel.CloseAsync(false, false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (state = 2);
							pendingAwaiter = awaiter;
							builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
						awaiter.GetResult();
						break;
					case 2:
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (state = -1);
						awaiter.GetResult();
						break;
					default:
						if (!autoLogin)
						{
							// This branch runs only when autoLogin is false, so LoginAsync always
							// receives false.
							awaiter = o.LoginAsync(autoLogin).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (state = 1);
								pendingAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
							awaiter = o.dataChannel.CloseAsync(false, false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (state = 2);
								pendingAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
						else if (!o.IsConnected())
						{
							// The target host and port are logged before PrepareConnect(true) and
							// ConnectAsync. Both run only when IsConnected returns false.
							o.LogTrail(2, "Connecting to FTP server at " + o.GetRemoteHost() + ":" + o.GetRemotePort().ToString() + ".");
							o.PrepareConnect(true);
							awaiter = o.ConnectAsync().GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (state = 0);
								pendingAwaiter = awaiter;
								builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
						break;
					}
				}
				catch (Exception exception)
				{
					state = -2;
					builder.SetException(exception);
					return;
				}
				state = -2;
				builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private partial struct CommandStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Follows the same convention as the other machines: MoveNext resumes at the await
			/// numbered by state, and -2 marks completion.
			/// </summary>
			public int state;

			public AsyncTaskMethodBuilder builder;

			public FtpClient owner;

			public int mode;

			private Buffers.ContentStream sourceStream;

			private Buffers.ContentStream targetStream;

			private Buffers.FileEntry fileEntry;

			private bool transferring;

			private HandshakeException pendingError;

			private bool aborted;

			private bool finished;

			/// <summary>
			/// Holds the awaiter while suspended, as in the other machines. The fields above it
			/// keep the command's streams, entry, flags and pending error across awaits.
			/// </summary>
			private TaskAwaiter pendingAwaiter;

			private Iso8601Parser dateParser;

			private object result;

			private int count;
		}
	}
}
