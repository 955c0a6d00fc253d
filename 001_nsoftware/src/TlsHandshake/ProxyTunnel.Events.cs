/*
 * Forwards disconnect and error notifications to an optional event sink and runs the steps that
 * follow a transport connecting or disconnecting. The connect sequence reports status, adding a
 * firewall message when a proxy is configured, and then finishes the handshake. The disconnect
 * sequence either reports a given exception and stops, or reconfigures the transport's delimiter,
 * buffer size and auto-adjust flag for the proxy type and starts that type's exchange. Without an
 * enabled proxy it goes straight to negotiation.
 */
namespace TlsHandshake {
    internal partial class ProxyTunnel : ExpectSession, ISslEvents {
        public async System.Threading.Tasks.Task FireDisconnected(int code, string message) {
            // When no sink is set, the notification is dropped. This method takes its token from
            // GetCancellationToken, while FireError passes on the caller's token.
            if (EventSink != null) await EventSink.FireDisconnected(code, message, GetCancellationToken()).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task FireError(int connectionId, string message, System.Threading.CancellationToken token) {
            if (EventSink != null) await EventSink.FireError(connectionId, message, token).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task FireInputAvailable() {
        }

        public async System.Threading.Tasks.Task ConnectSequenceAsync() {
            RecordBufferActivity();
            // A direct connection reports only the remote-host status before FinishHandshakeAsync.
            if (HasProxyConfigured())
                await ReportStatusAsync("Firewall connection complete.", null).ConfigureAwait(false);
            await ReportStatusAsync("Remote host connection complete.", null).ConfigureAwait(false);
            await FinishHandshakeAsync().ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task DisconnectSequenceAsync(MailException exception = null) {
            // With an exception, the method reports status, raises OnError and reports the
            // exception, then returns without touching the transport or proxy settings.
            if (exception != null) {
                await ReportStatusAsync("Remote host disconnected.", exception).ConfigureAwait(false);
                OnError(exception);
                await ReportExceptionAsync(exception).ConfigureAwait(false);
                return;
            }
            RecordBufferActivity();
            StartRecording();
            try {
                // All three conditions must hold. A proxy type of 0 or a disabled proxy takes the
                // else branch and calls NegotiateAsync.
                if (Proxy != null && Proxy.GetProxyType() != 0 && Proxy.IsEnabled()) {
                    // The current auto-adjust flag and delimiter are kept in fields before the
                    // switch overwrites them.
                    savedSettings = Transport2.GetAutoAdjust();
                    writeBuffer = Transport2.GetDelimiter();
                    Transport2.SetAutoAdjust(false);
                    switch (Proxy.GetProxyType()) {
                        case 1:
                            // Clearing receiveLog and pendingData keeps leftovers from an earlier
                            // exchange out of the new one.
                            Transport2.SetDelimiter(CertificateTools.ByteConstants.HeaderEnd);
                            receiveLog.Clear();
                            pendingData = null;
                            await ProbeAsync().ConfigureAwait(false);
                            break;
                        case 8:
                            Transport2.SetAutoAdjust(true);
                            receiveLog.Clear();
                            pendingData = null;
                            cookieJar.Reset();
                            await CloseSocketAsync().ConfigureAwait(false);
                            break;
                        case 4:
                        case 5:
                            Transport2.SetAutoAdjust(true);
                            receiveLog.Clear();
                            pendingData = null;
                            await RetryAsync().ConfigureAwait(false);
                            break;
                        case 2:
                            // Cases 2 and 10 share the same transport setup and differ only in the
                            // exchange they start.
                            Transport2.SetDelimiter(LicenseChecker.Empty);
                            Transport2.SetBufferSize(8);
                            await NegotiateAsync2().ConfigureAwait(false);
                            break;
                        case 10:
                            Transport2.SetDelimiter(LicenseChecker.Empty);
                            Transport2.SetBufferSize(8);
                            await ResetAsync2().ConfigureAwait(false);
                            break;
                        case 3:
                            // pendingState is set to 1 before PollAsync2 runs, and the buffer size
                            // here is 2 rather than 8.
                            pendingState = 1;
                            Transport2.SetDelimiter(LicenseChecker.Empty);
                            Transport2.SetBufferSize(2);
                            await PollAsync2().ConfigureAwait(false);
                            break;
                        case 11:
                            Transport2.SetAutoAdjust(true);
                            receiveLog.Clear();
                            pendingData = null;
                            await HandshakeAsync().ConfigureAwait(false);
                            break;
                        // For any other type, auto-adjust stays off and no exchange starts.
                        default:
                            break;
                    }
                } else {
                    await NegotiateAsync().ConfigureAwait(false);
                }
            } catch (MailException error) {
                OnError(error);
                // state is reset only at handshake stage 1. A MailException from the following
                // transport call is swallowed, so the error already passed to OnError is the only
                // one raised.
                if (handshakeStage == 1)
                    state = 0;
                try { await Transport2.ConnectInternalAsync(false, false).ConfigureAwait(false); }
                catch (MailException) { }
            }
        }
    }
}
