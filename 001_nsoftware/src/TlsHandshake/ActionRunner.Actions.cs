/*
 * Runs one numbered action at a time on the session and rejects a second while one is busy. Most
 * actions negotiate first, then run their own step. Cleanup then closes any connection the action
 * opened and rethrows the recorded error.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class ActionRunner : TransferSession, IMailSession
	{
		internal async Task DelayAsync4(int action)
		{
			// Action 0 interrupts whatever is running, so it skips the busy check.
			if (action == 0)
			{
				await InterruptInternalAsync().ConfigureAwait(false);
				return;
			}

			lock (syncRoot)
			{
				// A nonzero state means an action is running, so the call throws instead of
				// waiting.
				if (state != 0)
				{
					throw new MailException(ErrorCancelled, "Busy performing current action.");
				}
				ResetSession();
				state = action;
			}

			// Checked before the action starts: unless already connected or action 1, the finally
			// block calls RetryAsync.
			bool keepConnection = IsConnected3() || action == 1;
			try
			{
				switch (action)
				{
					case 1:
						await NegotiateAsync().ConfigureAwait(false);
						break;
					case 2:
						await RetryAsync().ConfigureAwait(false);
						break;
					case 4:
						ClearFields();
						break;
					case 5:
						await NegotiateAsync().ConfigureAwait(false);
						await CloseConnectionAsync().ConfigureAwait(false);
						break;
					case 6:
						await NegotiateAsync().ConfigureAwait(false);
						await ReadGreetingAsync3().ConfigureAwait(false);
						break;
					case 10:
						await NegotiateAsync().ConfigureAwait(false);
						if (mailerName.Length > 0)
						{
							await ReadCommandAsync(mailerName).ConfigureAwait(false);
						}
						break;
					case 3:
					case 7:
					case 8:
					case 9:
						if (connection == null)
						{
							await NegotiateAsync().ConfigureAwait(false);
						}
						await WaitAsync(action).ConfigureAwait(false);
						break;
				}
			}
			finally
			{
				MailException error = LastError;
				if (!keepConnection)
				{
					await RetryAsync().ConfigureAwait(false);
				}
				try
				{
					if (error != null)
					{
						if (error.GetErrorCode() == 201)
						{
							await ConnectAsync(false).ConfigureAwait(false);
						}
						throw error;
					}
				}
				finally
				{
					// Runs even when the error is rethrown, so state is cleared while
					// FinishOperation is skipped.
					state = 0;
				}
				FinishOperation();
			}
		}
	}
}
