/*
 * Handles replies, failures and outgoing writes for a ChatSession connection. A reply's second
 * byte drives a step machine held in pendingStep. Writes and error recovery share one pattern.
 * When authInfo is present, active and has a non-zero mode, that mode picks the path; otherwise a
 * default path runs. Any TlsException is recorded with SetLastError, connectionState drops to 0
 * when retryCount is 1, and state is reset with its own TlsException swallowed.
 */
namespace Records
{
    #region Manual

    internal partial class ChatSession : ClientBase, IClient
    {
        /// <summary>
        /// Reads data[1] in every step but 4, and data[3] and data[4] when step 3 succeeds, so the
        /// buffer must be long enough or indexing throws IndexOutOfRangeException.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessSocksReplyAsync(byte[] data)
        {
            switch (pendingStep)
            {
                // Status 2 moves to step 2 and reads an alert, and 0 skips straight to step 3.
                // Status 255 resets pendingStep to 0 before throwing, while any other value throws
                // and leaves pendingStep at 1.
                case 1:
                    if (data[1] == 2)
                    {
                        pendingStep = 2;
                        await ReadAlertAsync();
                    }
                    else if (data[1] == 0)
                    {
                        pendingStep = 3;
                        await ProcessCertificatesAsync();
                    }
                    else if (data[1] == 255)
                    {
                        pendingStep = 0;
                        throw new TlsException(118, "Firewall error. Authentication method not accepted by server.");
                    }
                    else
                    {
                        throw new TlsException(118, "Firewall error. Authentication method not accepted by server.");
                    }
                    break;

                // Step 2 accepts only status 0; any other value throws with the user name from
                // authInfo.
                case 2:
                    if (data[1] == 0)
                    {
                        pendingStep = 3;
                        await ProcessCertificatesAsync();
                    }
                    else
                    {
                        throw new TlsException(118, "Firewall error. User " + authInfo.GetUser() + " not accepted.");
                    }
                    break;

                // Step 3: a zero status passes bytes 3 and 4 to ConfigureProxyFrame. Otherwise the
                // status indexes cipherNames for the message, e.g. status 5 gives "5: " followed
                // by entry 5.
                case 3:
                    if (data[1] == 0)
                    {
                        ConfigureProxyFrame(data[3], data[4]);
                    }
                    else
                    {
                        string message;
                        try
                        {
                            message = data[1].ToString() + ": " + cipherNames[(int)data[1]];
                        }

                        catch (System.Exception)
                        {
                            // A failed lookup, such as an index past the end of cipherNames,
                            // yields "Unassigned", so the thrown message always carries the
                            // numeric status.
                            message = data[1].ToString() + ": Unassigned";
                        }

                        throw new TlsException(118, "Firewall error." + message + ".");
                    }
                    break;

                // Step 4 passes the whole buffer on without checking any byte here.
                case 4:
                    await ProcessProxyResponseAsync(data);
                    break;
            }
        }

        /// <summary>
        /// A non-null failure is logged, recorded and sent as an alert, and the method returns.
        /// Only a null failure closes and resets the session and reruns the start-up path chosen by
        /// authInfo's mode.
        /// </summary>
        private async System.Threading.Tasks.Task HandleErrorAsync(TlsException failure)
        {
            if (failure != null)
            {
                LogMessage("Remote host disconnected.", failure);
                SetLastError(failure);
                await SendAlertAsync(failure);
                return;
            }

            Close();
            ResetState();

            // Holds the exception so recovery runs after the try block has finished.
            object caughtValue = null;
            int exceptionCaught = 0;

            try
            {
                // A missing authInfo, mode 0 or an inactive authInfo falls through to
                // NegotiateCipherAsync.
                if (authInfo != null && authInfo.GetMode() != 0 && authInfo.IsActive())
                {
                    hasPendingData = ((ConnectionBase)state).HasPendingData();
                    outgoingBytes = ((ConnectionBase)state).GetOutgoingBytes();
                    state.SetBuffering(false);

                    // Modes not listed here (such as 6, 7 or 9) do nothing beyond the capture and
                    // buffering change above.
                    switch (authInfo.GetMode())
                    {
                        case 1:
                            state.SetContent(EmptyArrays.Bytes);
                            options.Reset();
                            rawAddress = null;
                            await SendInitialHandshakeAsync();
                            break;

                        case 8:
                            state.SetBuffering(true);
                            options.Reset();
                            rawAddress = null;
                            sessionTicket.Clear();
                            await DrainOutputAsync();
                            break;

                        case 4:
                        case 5:
                            state.SetBuffering(true);
                            options.Reset();
                            rawAddress = null;
                            await ProcessPendingRecordsAsync();
                            break;

                        case 2:
                            state.SetContent(EmptyArrays.ContentLength);
                            state.SetFlags(8);
                            await FlushHandshakeAsync();
                            break;

                        case 10:
                            state.SetContent(EmptyArrays.ContentLength);
                            state.SetFlags(8);
                            await RenegotiateAsync();
                            break;

                        // Rewinds pendingStep to 1 so the next reply handled by
                        // ProcessSocksReplyAsync is treated as step 1.
                        case 3:
                            pendingStep = 1;
                            state.SetContent(EmptyArrays.ContentLength);
                            state.SetFlags(2);
                            await CloseConnectionAsync();
                            break;
                    }
                }
                else
                {
                    await NegotiateCipherAsync();
                }
            }

            catch (TlsException ex)
            {
                caughtValue = ex;
                exceptionCaught = 1;
            }

            if (exceptionCaught == 1)
            {
                TlsException lastFailure = (TlsException)caughtValue;
                SetLastError(lastFailure);

                if (retryCount == 1)
                {
                    connectionState = 0;
                }

                try
                {
                    // A TlsException from the reset is discarded, so the error already passed to
                    // SetLastError stays recorded.
                    await state.ResetAsync(false, false);
                }

                catch (TlsException)
                {
                }
            }
        }

        /// <summary>
        /// Returns at once once lastError is set, so every write after a recorded failure is
        /// dropped without notice.
        /// </summary>
        private async System.Threading.Tasks.Task WriteAuthDataAsync(byte[] buffer, bool isFinal)
        {
            if (lastError != null)
            {
                return;
            }

            bool isEstablished = connectionState == 2;

            if (isEstablished)
            {
                // While LastErrorText is null, bytes collect in inputQueue. A final write, or a
                // queue count reaching a positive keyUpdates (e.g. keyUpdates 100 and count 120),
                // closes the session. The queue is then turned into LastErrorText, cleared, and
                // dataSignal is signalled.
                if ((object)LastErrorText == null)
                {
                    // When UseInternalSecurityApi is set, CertStoreFlags is used as the byte count
                    // instead of buffer.Length, here and in the writes below.
                    inputQueue.Write(buffer, 0, UseInternalSecurityApi ? CertStoreFlags : buffer.Length);

                    if (isFinal || (keyUpdates > 0 && inputQueue.GetCount() >= keyUpdates))
                    {
                        await CloseAsync(false);

                        // With no proxyAddress the queue is read with ToText; otherwise its bytes
                        // are decoded using proxyAddress.
                        if ((object)proxyAddress == null)
                        {
                            LastErrorText = inputQueue.ToText();
                        }

                        else
                        {
                            LastErrorText = TextHelper.Decode(inputQueue.ToArray(), proxyAddress);
                        }

                        inputQueue.Clear();
                        AddressResolver.Signal(dataSignal);
                    }
                }
                else
                {
                    // Once LastErrorText is set, bytes go to currentRequest instead. A failure
                    // there is recorded rather than thrown, so the send below still runs.
                    try
                    {
                        if (currentRequest != null)
                        {
                            await currentRequest.WriteAsync(buffer, 0, UseInternalSecurityApi ? CertStoreFlags : buffer.Length);
                        }
                    }

                    catch (System.Exception ex)
                    {
                        SetLastError(ex);
                    }
                }

                // A positive peerUpdates sends through WriteBufferedAsync; otherwise SendAsync2 is
                // used.
                if (peerUpdates > 0)
                {
                    await WriteBufferedAsync(buffer, 0, UseInternalSecurityApi ? CertStoreFlags : buffer.Length, isFinal);
                    return;
                }

                await SendAsync2(buffer, isFinal);
                return;
            }

            object caughtObject = null;
            int catchState = 0;

            try
            {
                if (authInfo != null && authInfo.GetMode() != 0 && authInfo.IsActive())
                {
                    // Every active mode except 1 reports the buffer through OnDataSent before
                    // dispatch.
                    if (authInfo.GetMode() != 1)
                    {
                        OnDataSent(buffer);
                    }

                    switch (authInfo.GetMode())
                    {
                        case 1:
                            await SendHandshakeRecordAsync(buffer, isFinal);
                            break;

                        case 8:
                            await SendEncryptedAsync(buffer, isFinal);
                            break;

                        case 4:
                        case 5:
                            await SendPlainAsync(buffer, isFinal);
                            break;

                        case 2:
                        case 10:
                            await ReceiveRecordAsync(buffer, isFinal);
                            break;

                        case 3:
                            await SendAuthPacketAsync(buffer, isFinal);
                            break;
                    }
                }
                else
                {
                    // With no active mode, the loop waits on dataSignal with a timeout of 100. It
                    // runs while the current message is unchanged and connectionState is not 3.
                    // When the state becomes 2, the recursive call takes the established branch. A
                    // null message ends the wait without writing.
                    object previousToken = ((ConnectionBase)state).GetCurrentMessage();

                    while (previousToken == ((ConnectionBase)state).GetCurrentMessage() && connectionState != 3)
                    {
                        await AddressResolver.WaitAsync(dataSignal, 100);

                        if (connectionState == 2)
                        {
                            await WriteAuthDataAsync(buffer, isFinal);
                            break;
                        }

                        if (((ConnectionBase)state).GetCurrentMessage() == null)
                        {
                            break;
                        }
                    }
                }
            }

            catch (TlsException ex)
            {
                caughtObject = ex;
                catchState = 1;
            }

            if (catchState == 1)
            {
                TlsException failure = (TlsException)caughtObject;
                SetLastError(failure);

                if (retryCount == 1)
                {
                    connectionState = 0;
                }

                try
                {
                    await state.ResetAsync(false, false);
                }

                catch (TlsException)
                {
                }
            }
        }

        /// <summary>
        /// A null failure keeps any earlier lastError. State 1 sends an alert built from lastError,
        /// or a generic 32000 exception when lastError is null. Other non-zero states call
        /// NotifyAsync, and state 0 sends nothing. authInfo is deactivated last in all cases.
        /// </summary>
        private async System.Threading.Tasks.Task NotifyErrorAsync(TlsException failure)
        {
            if (failure != null)
            {
                SetLastError(failure);
            }

            ReleaseResources();
            handshakeStep = 0;

            if (connectionState == 1)
            {
                await SendAlertAsync(lastError == null ? new TlsException(32000, "Could not establish connection.") : lastError);
            }

            else if (connectionState != 0)
            {
                await NotifyAsync(lastError);
            }

            if (authInfo != null)
            {
                authInfo.SetActive(false);
            }
        }

        /// <summary>
        /// For protocolVersion 1 the test is handshakeStep == 3 instead of connectionState == 2.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessPendingAsync()
        {
            bool shouldWait = connectionState == 2;

            if (protocolVersion == 1)
            {
                shouldWait = handshakeStep == 3;
            }

            if (shouldWait)
            {
                await WaitAndProcessAsync();
            }
        }
    }
#endregion

}
