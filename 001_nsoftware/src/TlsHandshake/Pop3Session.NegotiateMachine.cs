/*
 * Runs a Pop3Session negotiation as a resumable async step machine. It awaits
 * ChangeSecurityAsync(true), then awaits StartAsync repeatedly while the session's pendingCount is
 * nonzero, and finally awaits ChangeSecurityAsync(false). When an await has not finished, it
 * stores the awaiter, records a resume point in State and returns; Builder calls MoveNext again on
 * completion, and MoveNext continues from that point. Any exception ends the task as faulted.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
namespace TlsHandshake
{
	internal partial class Pop3Session : TransferSession, IMailSession
	{
		private partial struct BuilderOnlyStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Forwards to Builder, which keeps the given machine for later resumption.
			/// </summary>
			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct NegotiateStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Values 0, 1 and 2 name the await to resume after, -1 means running and -2 means
			/// finished; any other value starts from the beginning.
			/// </summary>
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public Pop3Session Owner;

			private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				Pop3Session session = Owner;
				try
				{
					ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
					// A fresh start, with any State outside 0..2 such as the initial value, begins
					// with the first security change.
					if (num < 0 || num > 2)
					{
						awaiter = session.ChangeSecurityAsync(true).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 0;
							this.awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						// On resume the stored awaiter is taken and the field is cleared so it no
						// longer refers to the finished task.
						awaiter = this.awaiter;
						this.awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
						State = -1;
					}
					// From states 0 and 1 the awaiter belongs to the first security change or to
					// StartAsync, so GetResult rethrows its failure before the loop re-tests
					// pendingCount; state 2 goes straight to the final GetResult.
					if (num != 2)
					{
						awaiter.GetResult();
						while (session.pendingCount != 0)
						{
							awaiter = session.StartAsync().ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								State = 1;
								this.awaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
						awaiter = session.ChangeSecurityAsync(false).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							State = 2;
							this.awaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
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
	}
}
