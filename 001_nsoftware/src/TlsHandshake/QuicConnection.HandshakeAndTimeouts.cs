/*
 * Runs the connection's lifecycle through numeric phases and a shared connectionState.
 * HandleTimeoutAsync handles four phases: phase 0 opens the connection and waits for state 8,
 * phase 1 closes it through ProcessHandshakeAsync, phase 2 sends on a stream, and phase 4 aborts a
 * stream and removes it. CloseStreamAsync stores its arguments in idleTimeoutTicks and
 * lastActivityTicks, and phase 4 then reads them back. Waiting is done by awaiting StartAsync over
 * and over until a tick deadline passes or a condition changes.
 */
namespace TlsHandshake {
   using System;
   using System.Threading.Tasks;

   using Common;

   internal partial class QuicConnection : AsyncDataChannel
   {
      internal async Task ProcessHandshakeAsync(bool isRetry, ConnectionCloseFrame message)
      {
         try
         {
            await ReceiveLoopAsync().ConfigureAwait(false);

            // When this is not a retry, state 5 on an open connection counts as success. Any other
            // outcome throws the frame's error code and description.
            if (!isRetry)
            {
               if (!IsClosed() && connectionState == 5)
                  return;
               throw new MailException((int)message.ErrorCode, message.GetErrorDescription());
            }

            AppDataPacket reply = await SendPacketAsync(message).ConfigureAwait(false);
            await ProcessControlFrameAsync(reply).ConfigureAwait(false);
            connectionState = 5;

            // The wait is three probe timeouts, using the local MaxAckDelay, or 0 when there are
            // no local settings. For example, a probe timeout of 100 gives 300. It is capped at
            // maxAckDelayExponent * ErrorInternal when that field is non-negative.
            long timeout = 3L * cryptoStreamState.GetProbeTimeout(GetLocalSettings() == null ? 0 : GetLocalSettings().MaxAckDelay);
            if (maxAckDelayExponent >= 0 && timeout > maxAckDelayExponent * ErrorInternal)
               timeout = maxAckDelayExponent * ErrorInternal;

            // Only the clock ends this loop.
            long deadlineTicks = timeout + Clock.GetTickCount();
            while (Clock.GetTickCount() < deadlineTicks)
               await StartAsync().ConfigureAwait(false);
         }
         finally
         {
            // Each cleanup step swallows its own exception, so the state still reaches 7 and
            // ReadHeaderAsync still runs.
            try
            {
               requestTracker.Clear();
            }
            catch (Exception)
            {
            }

            try
            {
               await CallBaseFlagAsync(false).ConfigureAwait(false);
            }
            catch (Exception)
            {
            }

            connectionState = 7;
            await ReadHeaderAsync((int)message.ErrorCode, StringUtil.GetString(message.Reason)).ConfigureAwait(false);
         }
      }

      internal async Task NoOpAsync()
      {
      }

      internal async Task DiscardKeysAsync(int level)
      {
         ObjectList discarded = await packetNumbers.DiscardSpaceAsync(level).ConfigureAwait(false);
         rateLimiter.OnPacketsDiscarded(discarded);

         // Walks backwards so that RemoveAt does not shift entries not yet visited.
         for (int i = completedPackets.Count - 1; i >= 0; i--)
         {
            if (((QuicPacket)completedPackets[i]).GetTokenLength() == level)
               completedPackets.RemoveAt(i);
         }

         // Level 0 sets isReading and level 1 sets isWriting; any other level only discards
         // packets.
         if (level == 0)
         {
            isReading = true;
            await SendHandshakeDoneAsync("Discard Initial Key").ConfigureAwait(false);
         }
         else if (level == 1)
         {
            isWriting = true;
            await SendHandshakeDoneAsync("Discard Handshake Key").ConfigureAwait(false);
         }
      }

      internal async Task HandleTimeoutAsync(int phase)
      {
         QuicStream stream;

         // Runs for every phase, including values the switch does not list.
         ResetSession();

         switch (phase)
         {
         case 0:
            if (IsClosed())
               return;

            await SendNewConnectionIdAsync("Start to connect to the remote server").ConfigureAwait(false);

            Reset();

            // The deadline defaults to 60000 ticks. A positive retryCount takes precedence over
            // GetTimeout, and the chosen value is scaled by ErrorInternal.
            long timeoutTicks = Clock.GetTickCount() + 60000L;
            if (retryCount > 0)
               timeoutTicks = Clock.GetTickCount() + retryCount * ErrorInternal;
            else if (GetTimeout() > 0)
               timeoutTicks = Clock.GetTickCount() + GetTimeout() * ErrorInternal;

            connectionState = 1;

            if (!IsActive())
            {
               await SetActiveAsync(true).ConfigureAwait(false);
               ScheduleStreamProcessing();
            }

            await ProcessDatagramAsync(null).ConfigureAwait(false);

            while (!IsClosed() && Clock.GetTickCount() < timeoutTicks && connectionState != 8)
               await StartAsync().ConfigureAwait(false);

            // Reaching state 8 leaves early, without the success message.
            if (connectionState == 8)
               break;

            if (!IsClosed())
            {
               await ReceiveLoopAsync();
               await CallBaseFlagAsync(false).ConfigureAwait(false);
            }

            if (!IsClosed())
               throw new MailException(201, "Connection timeout");

            await SendNewConnectionIdAsync("Connected to the remote server successfully").ConfigureAwait(false);
            break;
         case 1:
            await SendNewConnectionIdAsync("Start to disconnect from the remote server").ConfigureAwait(false);
            // Closing uses the retry path with a frame built from fixed values.
            await ProcessHandshakeAsync(true, new ConnectionCloseFrame(29, 0L, "", 0)).ConfigureAwait(false);
            await SendNewConnectionIdAsync("Disconnect from the remote server successfully").ConfigureAwait(false);
            break;
         case 2:
            if (!IsClosed())
               throw new MailException(ErrorTransportParameter, "Action impossible while not connected.");

            // The stream id is whatever idleTimeoutTicks holds when this phase starts.
            stream = requestTracker.GetStream(idleTimeoutTicks);
            if (stream == null)
               throw new MailException(202, "invalid stream id");

            // Writes directly when datagramsPending is set or no timeout is configured; otherwise
            // it awaits the send.
            if (datagramsPending || GetTimeout() <= 0)
            {
               WriteToStream(stream, sessionToken, sendBufferCount, receiveBufferCount, ackElicited);
               break;
            }

            await SendOnStreamAsync(stream, sessionToken, sendBufferCount, receiveBufferCount, ackElicited).ConfigureAwait(false);
            break;
         case 4:
            await SendNewConnectionIdAsync(string.Concat("Close stream: ", idleTimeoutTicks.ToString(), ", Error: ", lastActivityTicks.ToString())).ConfigureAwait(false);

            stream = requestTracker.GetStream(idleTimeoutTicks);
            if (stream == null)
               throw new MailException(202, "invalid stream id");

            // A stream that has written is aborted with the stored code and waited on until the
            // tracker stops returning it. The stream is removed either way.
            if (stream.HasWritten())
            {
               stream.AbortStream(lastActivityTicks);
               TrackRequest(stream);

               while (requestTracker.GetStream(stream.GetStreamId()) != null)
                  await StartAsync().ConfigureAwait(false);
            }

            requestTracker.RemoveStream(stream.GetStreamId());
            break;
         }
      }

      internal async Task CheckIdleTimeoutAsync(int index)
      {
         await CallBaseSendAsync(index).ConfigureAwait(false);

         // Fires only when both values are positive and their sum is below the current tick.
         // Zeroing lastReceivedPacket stops later calls from throwing again until it is set.
         if (lastAckedPacket > 0L && lastReceivedPacket > 0L && lastAckedPacket + lastReceivedPacket < Clock.GetTickCount())
         {
            lastReceivedPacket = 0L;
            throw new MailException(ErrorFrameEncoding, "Idle timeout");
         }
      }

      internal async Task CloseStreamAsync(long streamId, long errorCode)
      {
         // These fields carry the arguments into phase 4.
         idleTimeoutTicks = streamId;
         lastActivityTicks = errorCode;
         await HandleTimeoutAsync(4).ConfigureAwait(false);
      }
   }
}
