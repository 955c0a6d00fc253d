/*
 * Async state machines for Pop3Session: each struct implements IAsyncStateMachine and runs one
 * short sequence of awaits on its Owner session. MoveNext reads State, then either starts the body
 * or resumes at a saved awaiter. If the awaited task is still pending, MoveNext parks the struct
 * through the Builder and returns. On completion or exception it sets State to -2 and completes
 * the builder's task. Several machines read or change the owner's shared fields (maxRetries,
 * serverName, logFile and the connection fields), so the order of awaits and assignments inside
 * each body decides what state other session code sees afterwards.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class Pop3Session : TransferSession, IMailSession
	{
		#region CountStateMachine

		private partial struct CountStateMachine : IAsyncStateMachine
		{
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				// Forwards to the builder so that it keeps a reference to the boxed copy of this
				// struct, which is the copy later resumptions run on.
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region ReadStringStateMachine

		/// <summary>
		/// Auto layout lets the runtime reorder the fields; no code here depends on their order.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ReadStringStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// State 0 means suspended at the await, -1 means running after a resume, and -2 means
			/// finished; any other value starts the body from the top.
			/// </summary>
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			public Pop3Session Owner;

			/// <summary>
			/// Held in a field because locals do not survive MoveNext returning at a suspension
			/// point.
			/// </summary>
			private ConfiguredTaskAwaitable<string>.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				string result;
				try
				{
					ConfiguredTaskAwaitable<string>.ConfiguredTaskAwaiter awaiter;
					if (state != 0)
					{
						// ConfigureAwait(false) keeps the continuation from being posted back to a
						// captured synchronization context.
						awaiter = owner.ReadStatusAsync().ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							// State and Awaiter are written before AwaitUnsafeOnCompleted because
							// the builder copies this struct to the heap during that call, and
							// later writes would only reach the stack copy.
							this.State = 0;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = this.Awaiter;
						// Resetting the stored awaiter drops its reference to the completed task
						// once it is no longer needed.
						this.Awaiter = default(ConfiguredTaskAwaitable<string>.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					// GetResult returns the status string or rethrows the awaited task's
					// exception, which the catch below turns into a faulted task.
					result = awaiter.GetResult();
				}
				catch (Exception e)
				{
					// The exception is stored on the builder's task instead of escaping MoveNext,
					// so callers see it only when they await.
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region ReadLongStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct ReadLongStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder<long> Builder;
			public Pop3Session Owner;

			private ConfiguredTaskAwaitable<long>.ConfiguredTaskAwaiter Awaiter;

			/// <summary>
			/// Same single-await shape as ReadStringStateMachine, awaiting GetCountAsync and
			/// completing with its long result.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				long result = default(long);
				try
				{
					ConfiguredTaskAwaitable<long>.ConfiguredTaskAwaiter awaiter;
					if (state != 0)
					{
						awaiter = owner.GetCountAsync().ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.State = 0;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable<long>.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					result = awaiter.GetResult();
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult(result);
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region ConnectStateMachine2

		[StructLayout(LayoutKind.Auto)]
		private struct ConnectStateMachine2 : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					// Two suspension points: state 0 resumes after BaseQuitAsync, state 1 after
					// ConnectAsync; any other value starts with the quit.
					if (state != 1)
					{
						if (state != 0)
						{
							awaiter = owner.BaseQuitAsync().ConfigureAwait(false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								this.State = 0;
								this.Awaiter = awaiter;
								this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = this.Awaiter;
							this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
							this.State = -1;
						}
						// If BaseQuitAsync faulted, GetResult throws here, so none of the resets
						// below run and the session fields keep their old values.
						awaiter.GetResult();

						// Resets the session only after the quit has finished and before the new
						// connect, so ConnectAsync starts from cleared fields.
						owner.ResetMessage();
						owner.isConnected = false;
						owner.connectionState = 0;
						owner.pendingCount = 0;
						owner.port = 0;
						owner.totalSize = 0L;
						// Not every field returns to zero: maxMessages becomes 1 and
						// currentRecipientIndex becomes -1.
						owner.maxMessages = 1;
						owner.maxRetries = 0;
						owner.isAuthenticated = false;
						owner.messageIndex = 0;
						owner.currentRecipientIndex = -1;
						owner.timestamp = "";
						owner.serverName = "";
						owner.host = "";
						owner.password = "";
						owner.extraText = "";
						owner.logFile = "";
						owner.lastResponse = null;
						// A fresh ObjectList replaces the old recipients object instead of
						// emptying it.
						owner.recipients = new ObjectList();

						// Reuses the same Awaiter slot as the quit, since both calls return a
						// non-generic configured awaitable.
						awaiter = owner.contextHolder.ConnectAsync().ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.State = 1;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					awaiter.GetResult();
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region DelayThenClearStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct DelayThenClearStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					if (state != 0)
					{
						awaiter = owner.RetrieveAsync(5).ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.State = 0;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					awaiter.GetResult();
					// logFile is cleared only after RetrieveAsync(5) succeeds; if it throws,
					// GetResult skips this line and logFile is left unchanged.
					owner.logFile = "";
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region ProcessStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct ProcessStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;

			/// <summary>
			/// The target segment is kept in a field so it is still available after a suspension at
			/// the count await.
			/// </summary>
			private ProgressTracker Buffer;
			/// <summary>
			/// Separate awaiter fields exist because the two awaits return different awaitable
			/// types (int and non-generic).
			/// </summary>
			private ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter IntAwaiter;
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					if (state != 1)
					{
						ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter intAwaiter;
						int count;
						if (state == 0)
						{
							intAwaiter = this.IntAwaiter;
							this.IntAwaiter = default(ConfiguredTaskAwaitable<int>.ConfiguredTaskAwaiter);
							this.State = -1;
							count = intAwaiter.GetResult();
						}
						else
						{
							// The segment is read before the await, so the count is written to
							// whichever object Segments[1] held when the machine started.
							this.Buffer = owner.Segments[1];
							if (owner.isStarted)
							{
								intAwaiter = owner.GetNewMessageCountAsync().ConfigureAwait(false).GetAwaiter();
								if (!intAwaiter.IsCompleted)
								{
									this.State = 0;
									this.IntAwaiter = intAwaiter;
									this.Builder.AwaitUnsafeOnCompleted(ref intAwaiter, ref this);
									return;
								}
								count = intAwaiter.GetResult();
							}
							else
							{
								// When the session has not started, the count is 0 and
								// GetNewMessageCountAsync is never called.
								count = 0;
							}
						}
						this.Buffer.Total = count;
						// Clearing the field drops the reference to the segment before the next
						// await.
						this.Buffer = null;

						// RetrieveAsync(3) runs only after Total has been set, whether the count
						// came from the server or was 0.
						awaiter = owner.RetrieveAsync(3).ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.State = 1;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					awaiter.GetResult();
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region RetryStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct RetryStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;

			/// <summary>
			/// The owner's maxRetries value is saved here so it can be restored after
			/// RetrieveAsync(3) runs with -1.
			/// </summary>
			private int SavedMaxRetries;
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					if (state != 0)
					{
						// Runs only on first entry; on resume the saved value is already in the
						// field and must not be overwritten with the temporary -1.
						this.SavedMaxRetries = owner.maxRetries;
						owner.maxRetries = -1;
					}
					try
					{
						ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
						if (state != 0)
						{
							awaiter = owner.RetrieveAsync(3).ConfigureAwait(false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								// The local state is updated with the field so that the finally
								// block below sees 0 on suspension.
								state = 0;
								this.State = 0;
								this.Awaiter = awaiter;
								this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = this.Awaiter;
							this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
							state = -1;
							this.State = -1;
						}
						awaiter.GetResult();
					}
					finally
					{
						// Restores maxRetries only when the body has really finished, whether it
						// succeeded or threw. A suspension leaves state at 0, so -1 stays in place
						// while RetrieveAsync(3) is pending. Example: maxRetries 4 becomes -1, the
						// call suspends, then on resume it completes and 4 is written back.
						if (state < 0)
						{
							owner.maxRetries = this.SavedMaxRetries;
						}
					}
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region SetNameStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct SetNameStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;
			public string Name;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					if (state != 0)
					{
						// A null Name is stored as an empty string, so serverName is never null
						// after this step.
						owner.serverName = this.Name != null ? this.Name : "";
						// serverName is assigned before the await, so RetrieveMessageAsync(6)
						// already sees the new name.
						awaiter = owner.RetrieveMessageAsync(6).ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.State = 0;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					awaiter.GetResult();
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region ApplyConfigStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct ApplyConfigStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;
			public StreamAdapter Config;

			/// <summary>
			/// Has no await, so it always runs straight through in one call and State is never 0.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				Pop3Session owner = this.Owner;
				try
				{
					owner.SetLocalStream(this.Config);
					// RemotePath is cleared only when SetLocalStream left a non-null LocalStream;
					// otherwise RemotePath is kept.
					if (owner.LocalStream != null)
					{
						owner.RemotePath = "";
					}
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region NotifyConnectedStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct NotifyConnectedStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public int Flag;
			public Pop3Session Owner;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					// States 0 and 1 resume the same way because both branches store the same
					// awaiter type in one slot; the two values only record which call was pending.
					if (state != 0 && state != 1)
					{
						// Flag 0 reports a successful connect through NotifyProgressAsync. Any
						// other value reports a MailException through FireErrorAsync instead, so
						// exactly one of the two notifications is sent.
						if (this.Flag == 0)
						{
							awaiter = owner.NotifyProgressAsync(2, "Connected.", owner.GetCancellationToken()).ConfigureAwait(false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								this.State = 0;
								this.Awaiter = awaiter;
								this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							// The error is passed to FireErrorAsync rather than thrown, so this
							// machine's task faults only if FireErrorAsync itself fails.
							awaiter = owner.FireErrorAsync(new MailException(ResponseCode172, "Error communicating with server.")).ConfigureAwait(false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								this.State = 1;
								this.Awaiter = awaiter;
								this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
					}
					else
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						this.State = -1;
					}
					awaiter.GetResult();
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region FireStatusStateMachine

		[StructLayout(LayoutKind.Auto)]
		private struct FireStatusStateMachine : IAsyncStateMachine
		{
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Owner;
			public string Host;
			public int Code;
			public string Message;
			public CancellationToken Token;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int state = this.State;
				Pop3Session owner = this.Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					if (state == 0)
					{
						awaiter = this.Awaiter;
						this.Awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						this.State = -1;
						// When resuming, GetResult is called inside this branch because the start
						// path calls its own GetResult after a synchronous completion.
						awaiter.GetResult();
					}
					else if (owner.listener != null)
					{
						// With no listener the body is skipped and the task completes at once,
						// without raising any status event.
						awaiter = owner.listener.FireConnectionStatus(this.Host, this.Code, this.Message, this.Token).ConfigureAwait(false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							this.State = 0;
							this.Awaiter = awaiter;
							this.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
						awaiter.GetResult();
					}
				}
				catch (Exception e)
				{
					this.State = -2;
					this.Builder.SetException(e);
					return;
				}
				this.State = -2;
				this.Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				this.Builder.SetStateMachine(stateMachine);
			}
		}

		#endregion

		#region CommandLoopStateMachine

		[StructLayout(LayoutKind.Auto)]
		private partial struct CommandLoopStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// State, Builder and the owning session follow the same pattern as the other machines;
			/// here the owner field is named Connection.
			/// </summary>
			public int State;
			public AsyncTaskMethodBuilder Builder;
			public Pop3Session Connection;
			public bool Flag;
			public byte[] Data;

			/// <summary>
			/// The Awaiter and the fields below it are private, so they can only be set from within
			/// this struct, where they hold values across suspension points.
			/// </summary>
			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter Awaiter;
			private object CaughtException;
			private int ExceptionFlag;
			private string Header;
			private string Footer;
		}

		#endregion
	}
}
