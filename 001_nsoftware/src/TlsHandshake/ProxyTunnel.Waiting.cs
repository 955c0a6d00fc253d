/*
 * Polls in two ways: one waits in 5 ms steps while isVerified is set or callbacks are active,
 * until a deadline passes; the other waits in 20 ms steps until _1TB is set or the watchdog is
 * idle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
    internal partial class ProxyTunnel : ExpectSession, ISslEvents {
        private async Task WaitForPendingOperationsAsync() {
            // A Timeout of zero or less falls back to adding 60000 to the clock reading.
            var deadline = Common.Clock._Ech() + (Timeout > 0 ? Timeout * TimeoutInMilliseconds : 60000);
            while ((isVerified || Volatile.Read(ref activeCallbacks) > 0) && Common.Clock._Ech() < deadline)
                await Task.Delay(5).ConfigureAwait(false);
        }

        private async Task WaitUntilReadyAsync() {
            while (_1TB == null && !Watchdog.IsIdle()) await NetworkHelpers.DelayAsync(_pMe, 20).ConfigureAwait(false);
        }
    }
}
