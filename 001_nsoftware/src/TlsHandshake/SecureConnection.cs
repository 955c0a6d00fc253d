/*
 * Wraps a DtlsConnection session, created once in the constructor and reused across reconnects,
 * behind the TlsListener and IConnectionOps operations. Opening, closing, sending and polling all
 * go through the session's sender. The overridden callbacks forward base-class notifications to an
 * EventSink when the events object passed in is one; otherwise they do nothing. OpenAsync carries
 * the connect and disconnect order that ReconnectAsync, CloseAsync, DelayAsync and ReadDataAsync
 * all rely on.
 */
namespace TlsHandshake
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Threading;
    #nullable disable warnings
    using Annotations;
    
    
    internal class SecureConnection : TlsListener, IConnectionOps
    {
        /// <summary>
        /// Created in the constructor and kept for the object's lifetime; OpenAsync(true) resets
        /// and reconfigures it rather than replacing it.
        /// </summary>
        private DtlsConnection connection;
        
        /// <summary>
        /// Stays null when the events object is not an EventSink, so every forwarding override
        /// below returns a completed task instead of raising an event.
        /// </summary>
        private EventSink eventSink;
        
        public SecureConnection(
                object events,
                object context) : 
                base(events, context, true, false)
        {
            if ((events is EventSink))
            {
                this.eventSink = ((EventSink)(events));
            }
            // The session is created after the base constructor has run, so CreateSession can use
            // base state.
            this.connection = this.CreateSession();
        }
        
        public bool IsReady()
        {
            // Checks whether the sender is open, while IsReceiving checks the session's own
            // connected state; the two can differ.
            return this.connection.GetSender().IsOpen();
        }
        
        public async Task OpenAsync(
                bool reopen)
        {
            // When reopen is true the order is: reapply the remote host, mark the base active,
            // reset the session, configure it with the current remote address and port, then
            // connect. Configuring must follow Reset so the new address is not cleared.
            if (reopen)
            {
                try
                {
                    await this.ReapplyRemoteHostAsync().ConfigureAwait(false);
                    await base.SetActiveAsync(true).ConfigureAwait(false);
                    this.connection.Reset();
                    this.ConfigureSession(this.connection, this.GetRemoteAddressString(), this.GetRemotePort());
                    await this.connection.GetSender().ConnectAsync().ConfigureAwait(false);
                }
                catch (Exception error)
                {
                    // A failure at any step leaves the base inactive before the exception is
                    // rethrown, so a failed reopen does not look active.
                    await base.SetActiveAsync(false).ConfigureAwait(false);
                    throw error;
                }
            }
            else
            {
                // When reopen is false the sender is disconnected first and the base is marked
                // inactive only afterwards; if DisconnectAsync throws, the base stays active.
                await this.connection.GetSender().DisconnectAsync().ConfigureAwait(false);
                await base.SetActiveAsync(false).ConfigureAwait(false);
            }
        }
        
        public override bool IsReceiving()
        {
            return this.connection.IsConnected();
        }
        
        public override async Task SetReceivingAsync(
                bool enable)
        {
            await this.connection.SetConnectionAsync(enable).ConfigureAwait(false);
        }
        
        public override async Task SendAllAsync(
                byte[] payload)
        {
            await this.connection.GetSender().SendAsync(payload).ConfigureAwait(false);
        }
        
        public override async Task SendRangeAsync(
                byte[] buffer,
                int offset,
                int length)
        {
            // Sends only the slice that CopyRange builds from buffer, offset and length. For
            // example, offset 2 and length 3 on a 10-byte buffer sends the bytes at indexes 2, 3
            // and 4.
            await this.connection.GetSender().SendAsync(StringUtil.CopyRange(buffer, offset, length)).ConfigureAwait(false);
        }
        
        public override async Task SendTextAsync(
                string text)
        {
            // The text is converted to bytes with the encoding from GetEncoding, so the bytes on
            // the wire depend on that setting.
            await this.connection.GetSender().SendAsync(StringUtil.ToBytes(text, this.GetEncoding())).ConfigureAwait(false);
        }
        
        public async Task ReconnectAsync()
        {
            await this.OpenAsync(true).ConfigureAwait(false);
        }
        
        public async Task CloseAsync()
        {
            await this.OpenAsync(false).ConfigureAwait(false);
        }
        
        public override async Task StartReceivingAsync()
        {
            await this.SetReceivingAsync(true).ConfigureAwait(false);
        }
        
        public override async Task StopReceivingAsync()
        {
            await this.SetReceivingAsync(false).ConfigureAwait(false);
        }
        
        internal override async Task DelayAsync(
                int cycles)
        {
            // Only MailException is caught. Any other exception from the base delay or the poll
            // propagates without raising an error or closing the connection.
            MailException failure = null;
            try
            {
                await base.DelayAsync(cycles).ConfigureAwait(false);
                await this.connection.GetSender().PollAsync().ConfigureAwait(false);
            }
            catch (MailException error)
            {
                failure = error;
            }
            if ((failure != null))
            {
                // On failure the error event is raised with code 0 before the connection is
                // closed, and a new MailException wrapping the original is then thrown to the
                // caller.
                await this.RaiseErrorAsync(0, ("DoEvents error: " + failure.GetErrorMessage()), this.GetCancellationToken()).ConfigureAwait(false);
                await this.CloseAsync().ConfigureAwait(false);
                throw new MailException(failure);
            }
        }
        
        protected internal override async Task ResetFieldsAsync()
        {
            await base.ResetFieldsAsync().ConfigureAwait(false);
            // Set after the base reset so the base defaults do not overwrite it.
            this.SetTimeout8(60);
        }
        
        protected internal override Task LogEventAsync(
                string connectionId, 
                string remoteHost, 
                int remotePort, 
                int port, 
                string dataHeaderIn, 
                CancellationToken cancellationToken)
        {
            if ((this.eventSink != null))
            {
                // Ignores the remoteHost and remotePort arguments and reports the host and port
                // held by this object, together with the given port and header, as a Connected
                // event.
                return this.eventSink.FireConnected(this.GetRemoteHostAddress(), this.GetRemotePort(), port, dataHeaderIn, cancellationToken);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        
        protected internal override async Task ReadDataAsync(
                string connectionId, 
                int statusCode, 
                string description, 
                CancellationToken cancellationToken)
        {
            try
            {
                // Any error while closing is swallowed so the Disconnected event below is still
                // raised.
                await this.OpenAsync(false).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }
            if ((this.eventSink != null))
            {
                // Reports a fixed status of 0 and an empty description, whatever statusCode and
                // description were passed in.
                await this.eventSink.FireDisconnected(this.GetRemoteHostAddress(), this.GetRemotePort(), 0, "", cancellationToken).ConfigureAwait(false);
            }
        }
        
        protected internal override Task WriteDataAsync(
                string connectionId, 
                string direction, 
                int status, 
                byte[] data, 
                CancellationToken cancellationToken)
        {
            if ((this.eventSink != null))
            {
                // Forwards the data to the DataIn event with the direction and status it was
                // given.
                return this.eventSink.FireDataIn(data, direction, status, cancellationToken);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        
        protected internal override Task ReportStatusAsync(
                string connectionId, 
                int messageId, 
                string originator, 
                string message, 
                CancellationToken cancellationToken)
        {
            if ((this.eventSink != null))
            {
                // Forwards the message ID, originator and message to the Log event.
                return this.eventSink.FireLog(messageId, originator, message, cancellationToken);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        
        protected internal override Task NotifyAsync(
                string connectionId, 
                int errorCode, 
                string description, 
                CancellationToken cancellationToken)
        {
            if ((this.eventSink != null))
            {
                return this.eventSink.FireError(errorCode, description, cancellationToken);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        
        protected internal override Task CloseAsync(
                string connectionId, 
                string message, 
                CancellationToken cancellationToken)
        {
            if ((this.eventSink != null))
            {
                // This three-argument overload is a base callback, not the parameterless
                // CloseAsync. It only forwards the message to the SSLStatus event and does not
                // close anything.
                return this.eventSink.FireSSLStatus(message, cancellationToken);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        
        protected internal override Task HandshakeAsync(
                string connectionId, 
                byte[] certEncoded, 
                string certSubject, 
                string certIssuer, 
                string status, 
                bool[] accept, 
                CancellationToken cancellationToken)
        {
            if ((this.eventSink != null))
            {
                // The accept array is passed through unchanged, so a handler can set its element
                // to choose whether the server certificate is accepted. Without an event sink it
                // is left as the caller set it.
                return this.eventSink.FireSSLServerAuthentication(this.GetRemoteHostAddress(), this.GetRemotePort(), certEncoded, certSubject, certIssuer, status, accept, cancellationToken);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
    }
}
