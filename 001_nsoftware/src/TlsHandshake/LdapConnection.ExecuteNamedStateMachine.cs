/*
 * Blocking wrapper that sends a password change through SendPasswordChangeAsync. It rejects a zero
 * timeout, binds only when not connected, and applies RetryPolicy via SetBaseDn. It abandons its
 * own binding before rethrowing any error.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task ChangePasswordBlockingAsync( string password)
		{
			if (GetTimeout() == 0) throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
			bool mustBind = !IsConnected3();
			await HandleTlsAsync(false, true).ConfigureAwait(false);
			if (mustBind) await BindAsync().ConfigureAwait(false);
			Exception pendingError = null;
			try {
				SetBaseDn(RetryPolicy);
				await SendPasswordChangeAsync(password).ConfigureAwait(false);
			}
			catch (Exception ex) {
				pendingError = ex;
			}
			if (mustBind) await AbandonAsync().ConfigureAwait(false);
			// ExceptionDispatchInfo rethrows the original exception with its stack trace intact.
			if (pendingError != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError).Throw();
		}
	}
}
