/*
 * Runs each of these awaitable operations on the shared obj engine through the same pattern, so
 * the methods differ only in their guard field and the engine call they await. Each method runs
 * RTKCheck, then, unless the component is disposed, waits on its own guard so that calls of that
 * method run one at a time. It then hands the caller's token to obj.c and awaits the engine call.
 * Its finally block resets obj.c to CancellationToken.None and releases the guard only if this
 * call took it.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using FtpClient;

namespace nsoftware.@async.GardeLia {
	#pragma warning disable CS1591
	public partial class Imap : System.ComponentModel.Component, IImapEvents, ISslEvents {
		public async Task ResetAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			// RTKCheck sits outside the try, so an exception from it is never wrapped, no guard is
			// taken and obj.c is not reset by this call.
			RTKCheck();
			bool acquired = false;
			try {
				// Once disposed is true the wait is skipped and the engine call runs at once, so
				// this guard no longer keeps concurrent calls apart.
				if (!disposed) {
				// If the token is cancelled during the wait, the wait throws before acquired is
				// set. That exception is not an EngineException, so it escapes unwrapped, and
				// finally does not release a guard this call never took.
				await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				// The token is handed over only after the guard is held, so a caller that is still
				// waiting cannot replace the token of the call that is running.
				obj.c(cancellationToken);
				await obj.xR().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				// This runs before wrapping, so any exception it throws takes the place of the
				// GardeLiaImapException below.
				CheckCancelException(ex);
				// Engine failures reach callers only as GardeLiaImapException, with the engine
				// exception kept inside. Other exception types pass through unwrapped.
				throw new GardeLiaImapException(ex);
			} finally {
				// This runs on every exit from the try block, including a failed or cancelled
				// wait, so obj.c ends up with CancellationToken.None.
				obj.c(CancellationToken.None);
				// Without the acquired check, a cancelled wait would still release and raise the
				// guard's count. If disposed became true while the engine call ran, the guard is
				// left as it is.
				if (acquired && !disposed) ResetGuard.Release();
			}
		}
		public async Task ResetMessageFlagsAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await ResetMessageFlagsGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				await obj.Pg().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				// The operands are in the reverse order from ResetAsync, but both are plain
				// fields, so the result is the same.
				if (!disposed && acquired) ResetMessageFlagsGuard.Release();
			}
		}
		public async Task SearchMailboxAsync(string searchCriteria, CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await SearchMailboxGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				// searchCriteria goes to the engine unchanged, and this method does no check for
				// null or empty text.
				await obj.V(searchCriteria).ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) SearchMailboxGuard.Release();
			}
		}
		public async Task SelectMailboxAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await SelectMailboxGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				await obj.PD().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) SelectMailboxGuard.Release();
			}
		}
		public async Task SendCommandAsync(string command, CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await SendCommandGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				await obj.o(command).ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) SendCommandGuard.Release();
			}
		}
		public async Task SetMailboxACLAsync(string user, string rights, CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await SetMailboxACLGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				// user and rights are passed through as given, with no validation here.
				await obj.xH(user, rights).ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) SetMailboxACLGuard.Release();
			}
		}
		public async Task SetMessageStreamAsync(System.IO.Stream messageStream, CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await SetMessageStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				// The cast is inside the try, but a failure from it is not an EngineException, so
				// it reaches the caller unwrapped.
				await obj.C((StreamAdapter)messageStream).ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) SetMessageStreamGuard.Release();
			}
		}
		public async Task StartIdleAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await StartIdleGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				await obj.X().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) StartIdleGuard.Release();
			}
		}
		public async Task StopIdleAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await StopIdleGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				// StopIdleAsync waits only on StopIdleGuard, so nothing here makes it wait for a
				// StartIdleAsync call that is still in progress.
				await obj.A().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) StopIdleGuard.Release();
			}
		}
		public async Task SubscribeMailboxAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await SubscribeMailboxGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				await obj.Pq().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) SubscribeMailboxGuard.Release();
			}
		}
		public async Task UnsetMessageFlagsAsync(CancellationToken cancellationToken = default(CancellationToken)) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
				await UnsetMessageFlagsGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
				acquired = true;
				}
				obj.c(cancellationToken);
				// This follows the same steps as ResetMessageFlagsAsync, but it has its own guard
				// and awaits obj.PM.
				await obj.PM().ConfigureAwait(false);
			} catch (FtpClient.EngineException ex) {
				CheckCancelException(ex);
				throw new GardeLiaImapException(ex);
			} finally {
				obj.c(CancellationToken.None);
				if (!disposed && acquired) UnsetMessageFlagsGuard.Release();
			}
		}
	#pragma warning restore CS1591
	}
}
