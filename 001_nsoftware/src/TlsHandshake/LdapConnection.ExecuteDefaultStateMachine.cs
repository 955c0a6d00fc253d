/*
 * Blocking wrapper around ReceiveResponseAsync. It rejects a zero timeout, binds when not yet
 * connected, and applies RetryPolicy through SetBaseDn. It abandons any binding it made before
 * rethrowing a captured error.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task ReceiveResponseBlockingAsync()
		{
			if (GetTimeout() == 0) throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
			bool mustBind = !IsConnected3();
			await HandleTlsAsync(false, true).ConfigureAwait(false);
			if (mustBind) await BindAsync().ConfigureAwait(false);
			Exception pendingError = null;
			try {
				SetBaseDn(RetryPolicy);
				await ReceiveResponseAsync().ConfigureAwait(false);
			}
			catch (Exception ex) {
				// The error is held until AbandonAsync has run, so cleanup is never skipped.
				pendingError = ex;
			}
			if (mustBind) await AbandonAsync().ConfigureAwait(false);
			if (pendingError != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError).Throw();
		}
	}
}
