/*
 * Drives the client side of a handshake from fields shared across the class, chiefly
 * handshakeState and connectionState. ProcessPendingAsync picks a follow-up step from a numeric
 * code read through handshakeState. AuthenticateAsync takes either a resumed-session path or a
 * full path, and moves connectionState to the next value. CloseConnectionAsync switches to
 * ClosingState. The last two methods call ScheduleAsync with code 2 and then throw MailException.
 */
namespace TlsHandshake {
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection {
        async System.Threading.Tasks.Task ProcessPendingAsync()
        {
            // Codes 5 to 10 go to _bvc and codes 11, 12 and 15 go to _RLb. Code 2 waits for an
            // acknowledgement only when _PYG() is true, and any other code does nothing.
            switch (handshakeState._fqf._PsG._4iE()) {
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    await _bvc().ConfigureAwait(false);
                    break;
                case 11:
                case 12:
                case 15:
                    await _RLb().ConfigureAwait(false);
                    break;
                case 2:
                    if (handshakeState._PYG()) {
                        await WaitForAckAsync().ConfigureAwait(false);
                    }
                    break;
            }
        }

        async System.Threading.Tasks.Task CloseConnectionAsync()
        {
            // On the first call the state becomes ClosingState even if BeginHandshakeAsync throws,
            // because the exception is swallowed. A repeat call only clears handshakeMessage.
            if (connectionState != ClosingState) {
                try {
                    await BeginHandshakeAsync().ConfigureAwait(false);;
                } catch (System.Exception) {
                    // no logging here
                }
                connectionState = ClosingState;
            } else {
                handshakeMessage = null;
            }
        }

        async System.Threading.Tasks.Task AuthenticateAsync(ChangeCipherSpecMessage handshake)
        {
            // Resumed sessions run this fixed sequence and return early, so nothing below it runs
            // for them.
            if (sessionResumed) {
                await ApplyStateAsync(handshakeState).ConfigureAwait(false);
                await ConnectAsync().ConfigureAwait(false);
                await ValidateStateAsync(handshakeState).ConfigureAwait(false);
                // closeNotified is the flag the else-branch at the end of this method sets, so
                // once it is true StartSessionAsync and _Dzb are skipped.
                if (!closeNotified) {
                    if (serverMode && !handshakeState._fqf._PsG._2be()) {
                        await CheckTimeoutAsync().ConfigureAwait(false);
                    }
                    await StartSessionAsync().ConfigureAwait(false);
                    await _Dzb().ConfigureAwait(false);
                }
                await UpdateStateAsync(handshakeState).ConfigureAwait(false);
                await SetFlagAsync(true).ConfigureAwait(false);
                // With TLS 1.3 the state becomes WritingState. Otherwise it becomes 3 in server
                // mode when _2be() is false, the same test that gates CheckTimeoutAsync, and 8 in
                // every other case.
                if (useTls13) {
                    handshakeState._6wb(handshakeState._WEh, handshakeState._h7I);
                    handshakeState._fqf._yjc(handshakeState._h7I);
                    connectionState = WritingState;
                } else {
                    connectionState = serverMode && !handshakeState._fqf._PsG._2be() ? 3 : 8;
                }
                return;
            }
            await SendStateAsync(handshakeState).ConfigureAwait(false);
            connectionState = 8;
            // securityParameters is fetched only while it is null, so a value already set is kept.
            if (securityParameters == null) {
                securityParameters = await _9QE().ConfigureAwait(false);
            }
            if (handshake == null) {
                InitFragmentBuffer();
                System.Object pendingError = null;
                // An exception from any of these steps is held so ProcessClientFinishedAsync still
                // runs. It is rethrown afterwards through ExceptionDispatchInfo, which keeps its
                // original stack trace.
                try {
                    if (keyProvider != null && !handshakeState._fqf._PsG._2be()) {
                        await ClearBufferAsync().ConfigureAwait(false);
                    }
                    await StopSessionAsync().ConfigureAwait(false);
                    if (serverMode && !handshakeState._fqf._PsG._2be()) {
                        await FlushBufferAsync().ConfigureAwait(false);
                    }
                    await GatherSessionAsync().ConfigureAwait(false);
                } catch (System.Exception ex) {
                    System.Object caught = ex;
                    pendingError = caught;
                }
                await ProcessClientFinishedAsync().ConfigureAwait(false);
                if (pendingError != null) {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(pendingError as System.Exception).Throw();
                }
            } else {
                handshakeState._njE = handshake._dGB();
                closeNotified = true;
                await _btg(handshakeState).ConfigureAwait(false);
                await ResumeAsync().ConfigureAwait(false);
                await UpdateStateAsync(handshakeState).ConfigureAwait(false);
            }
        }

        async System.Threading.Tasks.Task AbortAsync(System.Int32 sequence, System.String message)
        {
            // The throw happens only after ScheduleAsync completes. If ScheduleAsync throws, that
            // exception propagates instead of MailException.
            await ScheduleAsync(2, sequence).ConfigureAwait(false);
            throw new MailException(message);
        }

        async System.Threading.Tasks.Task RejectUnexpectedMessageAsync(System.String messageKind)
        {
            // Code 2 is scheduled with ConnectedState and a close is sent with text naming the
            // message kind. Only after both finish is MailException thrown with
            // ErrorUnrecognizedSsl and that kind.
            await ScheduleAsync(2, ConnectedState).ConfigureAwait(false);
            await NotifyCloseAsync("Unexpected " + messageKind + " message received from peer. Aborting.").ConfigureAwait(false);
            throw new MailException(ErrorUnrecognizedSsl, messageKind);
        }
    }
}
