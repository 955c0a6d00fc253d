/*
 * Runs ReadRootDseAsync in blocking mode. It binds first only when not already connected, and then
 * abandons that temporary binding even if the read fails.
 */
using System;

namespace TlsHandshake {
	internal partial class LdapConnection {
		internal async System.Threading.Tasks.Task ReadRootDseBlockingAsync()
		{
			// A zero timeout is rejected here with error 702.
			if (GetTimeout() == 0) throw new MailException(702, "This operation cannot be performed in a non-blocking manner.");
			bool mustBind = !IsConnected3();
			await HandleTlsAsync(false, false).ConfigureAwait(false);
			if (mustBind) await BindAsync().ConfigureAwait(false);
			Exception pendingError = null;
			try {
				SetBaseDn(Options);
				await ReadRootDseAsync().ConfigureAwait(false);
			}
			catch (Exception ex) {
				pendingError = ex;
			}
			// This runs before any rethrow, so the binding is released on failure too.
			if (mustBind) await AbandonAsync().ConfigureAwait(false);
			if (pendingError != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError).Throw();
		}
	}
}
