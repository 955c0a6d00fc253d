/*
 * Wraps each IMAP engine operation in one async pattern: it runs RTKCheck, waits on a guard kept
 * for that operation alone, passes the caller's cancellation token through the shared
 * obj.cancellationToken field, and awaits the matching method on obj. FtpClient.EngineException is
 * first handed to CheckCancelException and then rethrown as GardeLiaImapException. Every method
 * clears the token field and releases its guard in finally. Calls of the same method queue on that
 * method's guard, while calls of different methods hold different guards and can overlap on obj.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.async.GardeLia;
namespace nsoftware.async.GardeLia{
	public partial class Imap : System.ComponentModel.Component, FtpClient.IImapEvents, FtpClient.ISslEvents {
		#pragma warning disable 1591

		/// <summary>
		/// Wraps the engine's part fetch: waits on a guard for this operation, hands the token to
		/// the engine for the call, and turns engine errors into GardeLiaImapException. Calls of
		/// this method are serialized, but other operations hold other guards and may overlap it.
		/// </summary>
		public async Task FetchMessagePartAsync(string partId, CancellationToken cancellationToken) {
			// RTKCheck runs before any guard is awaited or token set, so if it throws, nothing
			// needs releasing or resetting.
			RTKCheck();
			// This flag makes finally release the guard only when this call acquired it.
			bool guardTaken = false;
			try {
				// Once disposed is set, the call skips the guard and goes straight to obj.
				// guardTaken stays false, so nothing is released afterwards.
				if (!disposed) {
					// If the token is cancelled during this wait, the OperationCanceledException
					// is not an EngineException, so it escapes the catch. guardTaken is still
					// false, so finally releases nothing but still resets the token field.
					await FetchMessagePartGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				// The token reaches obj through this field, not as an argument, and it stays set
				// only for the length of the call.
				obj.cancellationToken = cancellationToken;
				await obj.FetchMessagePartAsync(partId);
			} catch (FtpClient.EngineException e) {
				// CheckCancelException runs before the wrap, so any exception it throws propagates
				// instead of GardeLiaImapException.
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				// Reset on every exit path, including a failed guard wait, so the field keeps no
				// finished call's token.
				obj.cancellationToken = CancellationToken.None;
				// Both conditions are required: the guard is released only if this call took it
				// and the instance has not been disposed since.
				if (guardTaken && !disposed) FetchMessagePartGuard.Release();
			}
		}

		/// <summary>
		/// Same pattern with its own guard, so a headers fetch can run while FetchMessagePartAsync
		/// holds FetchMessagePartGuard.
		/// </summary>
		public async Task FetchMessagePartHeadersAsync(string partId, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await FetchMessagePartHeadersGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.FetchMessagePartHeadersAsync(partId);
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) FetchMessagePartHeadersGuard.Release();
			}
		}

		/// <summary>
		/// Takes no part id. The engine call uses whatever state obj already holds.
		/// </summary>
		public async Task FetchMessageTextAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await FetchMessageTextGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.FetchMessageTextAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) FetchMessageTextGuard.Release();
			}
		}

		/// <summary>
		/// Guarded, token-passing wrapper, like the fetch methods.
		/// </summary>
		public async Task GetMailboxACLAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await GetMailboxACLGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.GetMailboxACLAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) GetMailboxACLGuard.Release();
			}
		}

		/// <summary>
		/// InterruptAsync waits only on InterruptGuard, so a fetch or list call holding a different
		/// guard does not block it.
		/// </summary>
		public async Task InterruptAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await InterruptGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.InterruptAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) InterruptGuard.Release();
			}
		}

		/// <summary>
		/// ListMailboxesAsync and ListSubscribedMailboxesAsync each have their own guard, so the
		/// two listings can run at the same time.
		/// </summary>
		public async Task ListMailboxesAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await ListMailboxesGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.ListMailboxesAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) ListMailboxesGuard.Release();
			}
		}

		public async Task ListSubscribedMailboxesAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await ListSubscribedMailboxesGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.ListSubscribedMailboxesAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) ListSubscribedMailboxesGuard.Release();
			}
		}

		/// <summary>
		/// Returns the engine's string. The finally block runs after the await and before the
		/// caller sees retVal. On an engine error, no value is returned.
		/// </summary>
		public async Task<string> LocalizeDateAsync(string dateTime, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await LocalizeDateGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				string retVal = await obj.LocalizeDateAsync(dateTime);
				return retVal;
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) LocalizeDateGuard.Release();
			}
		}

		/// <summary>
		/// Takes no arguments and relies on state already set on obj.
		/// </summary>
		public async Task MoveToMailboxAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await MoveToMailboxGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.MoveToMailboxAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) MoveToMailboxGuard.Release();
			}
		}

		/// <summary>
		/// Even a no-op is serialized through NoopGuard and wraps engine errors the same way.
		/// </summary>
		public async Task NoopAsync(CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await NoopGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.NoopAsync();
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				if (guardTaken && !disposed) NoopGuard.Release();
			}
		}

		/// <summary>
		/// newName goes to obj unchanged, with no check here for null or an empty string.
		/// </summary>
		public async Task RenameMailboxAsync(string newName, CancellationToken cancellationToken) {
			RTKCheck();
			bool guardTaken = false;
			try {
				if (!disposed) {
					await RenameMailboxGuard.WaitAsync(cancellationToken);
					guardTaken = true;
				}
				obj.cancellationToken = cancellationToken;
				await obj.RenameMailboxAsync(newName);
			} catch (FtpClient.EngineException e) {
				CheckCancelException(e);
				throw new GardeLiaImapException(e);
			} finally {
				obj.cancellationToken = CancellationToken.None;
				// The last release in the file follows the same rule as every other one: no
				// release after disposal.
				if (guardTaken && !disposed) RenameMailboxGuard.Release();
			}
		}
		#pragma warning restore 1591
	}
}
