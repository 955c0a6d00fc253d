/*
 * Blocking wrapper around ValidateDnAsync. It rejects a zero timeout, binds only when not
 * connected, and applies RetryPolicy via SetBaseDn. It abandons its own binding before any
 * captured error is rethrown.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task ValidateDnBlockingAsync( string dn)
		{
			if (GetTimeout() == 0) throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
			bool mustBind = !IsConnected3();
			await HandleTlsAsync(false, true).ConfigureAwait(false);
			if (mustBind) await BindAsync().ConfigureAwait(false);
			Exception pendingError = null;
			try {
				SetBaseDn(RetryPolicy);
				await ValidateDnAsync(dn).ConfigureAwait(false);
			}
			catch (Exception ex) {
				pendingError = ex;
			}
			if (mustBind) await AbandonAsync().ConfigureAwait(false);
			// Rethrows the original exception with its stack trace preserved.
			if (pendingError != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError).Throw();
		}
	}
}
