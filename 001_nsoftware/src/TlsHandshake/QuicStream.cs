/*
 * Keeps the send and receive state of one QUIC stream. Callers append outgoing bytes with
 * WriteChunk into a send buffer. TakeOutgoingFrame cuts that buffer into StreamFrames within the
 * flow-control window and records each frame as in flight by its offset. Each in-flight frame
 * stays there until AcknowledgeFrameAsync drops it or RequeueFrame moves it back for
 * retransmission. Incoming frames pass through a reassembler in ReadFrameAsync. The low two bits
 * of the stream id fix the stream type, which, together with connection.IsBidiStreamAllowed,
 * decides whether this side may write and which control frames GetPendingControlFrames emits.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    internal class QuicStream : CancellableBase
    {
        /// <summary>
        /// The four type values match the low two bits of a QUIC stream id: bit 0 set means
        /// server-initiated and bit 1 set means unidirectional.
        /// </summary>
        public const int ClientBidiType = 0;
        public const int ServerBidiType = 1;
        public const int ClientUniType = 2;
        public const int ServerUniType = 3;
        private long streamId;
        private int streamType;
        private bool closed;
        private int bytesWritten;
        private bool written;
        private bool blocked;
        /// <summary>
        /// Bytes appended but not yet acknowledged; GetWritableBytes caps this at 1048576.
        /// </summary>
        private int unackedBytes;
        private long sendOffset;
        private bool stopSending;
        private bool finPending;
        private bool receiveClosed;
        private bool finalFrame;
        private long errorCode;
        private StreamFlowController flowController;
        private QuicConnection connection;
        private ChunkBuffer sendBuffer = new ChunkBuffer();
        private ObjectList retransmitFrames = new ObjectList();
        /// <summary>
        /// Frames sent and awaiting acknowledgement, keyed by their stream offset.
        /// </summary>
        private Hashtable inFlightFrames = new Hashtable();
        private StreamReassembler reassembler = new StreamReassembler();

        public QuicStream(QuicConnection connection, long streamId)
        {
            // For example, stream id 7 gives 7 & 3 = 3, a server-initiated unidirectional stream.
            streamType = (int)(streamId & 3L);
            this.streamId = streamId;
            this.connection = connection;
            FrameReader reader = connection.GetConnectionIds()._hfG();
            long maxData = reader._K6e;
            // Unidirectional streams keep the first reader value; for the two bidirectional types,
            // the type and the IsBidiStreamAllowed result choose between the other two values.
            if (streamType == 0 || streamType == 1)
            {
                maxData = ((streamType == 0 && connection.IsBidiStreamAllowed()) || (streamType == 1 && !connection.IsBidiStreamAllowed()) ? reader._iyd : reader._OdA);
            }
            flowController = new StreamFlowController(connection, this.streamId, connection.GetInitialMaxStreamData(), connection.GetMaxStreamDataLimit(), maxData);
        }

        public int WriteChunk(byte[] buffer, int offset, int count, bool fin)
        {
            EnsureWritable();
            // Accepts only what fits now. For example, with count 5000 and 3000 writable bytes,
            // 3000 bytes are buffered and counted as unacked, then the would-block exception is
            // thrown.
            bytesWritten = (int)Math.Min((long)count, GetWritableBytes());
            if (bytesWritten > 0)
            {
                sendBuffer.Append(buffer, offset, bytesWritten);
            }
            unackedBytes += bytesWritten;
            if (bytesWritten < count)
            {
                // Remembers the block only when the connection call returns 0;
                // AcknowledgeFrameAsync later clears it and calls SeekAsync for this stream.
                blocked = (connection._qpA() == 0);
                throw new MailException(1003, "Operation would block.");
            }
            // The fin flag is stored only on a full write, so a partial write never marks the
            // stream as ending.
            written = true;
            finPending = fin;
            return bytesWritten;
        }

        public async Task<byte[]> ReadFrameAsync(StreamFrame frame)
        {
            written = true;
            finalFrame = finalFrame || frame.IsFinished();
            // A frame without an offset is treated as starting at stream offset 0.
            long offset = 0;
            if (frame.HasOffset())
            {
                offset = frame.Offset;
            }
            // A result of -1 (duplicate) or 1 (out of order) only triggers a ping carrying a
            // message; any data that is ready is returned either way.
            switch (reassembler.Receive(offset, frame.Data))
            {
                case -1:
                    await connection.SendPingAsync("Duplicated Stream Frame received: stream id: " + frame.StreamId.ToString() + ", offset: " + offset.ToString() + ", expected offset: " + reassembler.GetNextOffset().ToString()).ConfigureAwait(false);
                    break;
                case 1:
                    await connection.SendPingAsync("Out of order Stream Frame received: stream id: " + frame.StreamId.ToString() + ", offset: " + offset.ToString() + ", expected offset: " + reassembler.GetNextOffset().ToString()).ConfigureAwait(false);
                    break;
            }
            return reassembler.GetReadyData();
        }

        public void OnStopSending(StopSendingFrame frame)
        {
            // Drops everything buffered, queued or in flight, and the flag makes EnsureWritable
            // reject later writes.
            sendBuffer = new ChunkBuffer();
            retransmitFrames.Clear();
            inFlightFrames.Clear();
            unackedBytes = 0;
            stopSending = true;
        }

        public void OnResetStream(ResetStreamFrame frame)
        {
            reassembler.Reset();
            receiveClosed = true;
        }

        /// <summary>
        /// After this, IsAborted is true, so TakeOutgoingFrame returns null and writes throw.
        /// </summary>
        public void AbortStream(long error)
        {
            receiveClosed = true;
            stopSending = true;
            closed = true;
            errorCode = error;
        }

        public StreamFrame TakeOutgoingFrame(int maxLength)
        {
            if (IsAborted() || !HasPendingData())
            {
                return null;
            }
            // Clamps to the flow-control window, so a frame never exceeds what the peer allows.
            if (maxLength > flowController.GetAvailableSendWindow())
            {
                maxLength = (int)flowController.GetAvailableSendWindow();
            }
            StreamFrame frame = null;
            // Retransmissions come first: the first queued frame that fits is taken whole, because
            // queued frames are never split.
            if (retransmitFrames.Count > 0)
            {
                for (int i = 0; i < retransmitFrames.Count; i++)
                {
                    StreamFrame candidate = (StreamFrame)retransmitFrames[i];
                    if (maxLength >= candidate.Data.Length)
                    {
                        retransmitFrames.RemoveAt(i);
                        frame = candidate;
                        break;
                    }
                }
            }
            if (frame == null && sendBuffer.GetLength() > 0)
            {
                byte[] data = sendBuffer.Take(maxLength);
                // New data is numbered from sendOffset, which then moves past it so the next frame
                // continues the byte sequence.
                frame = new StreamFrame(streamId, sendOffset, data.Length, data, false);
                sendOffset += (long)data.Length;
            }
            if (frame != null)
            {
                // Counts toward flow control; RequeueFrame subtracts the same amount, so a resent
                // frame is counted once.
                flowController.AddBytesSent(frame.Data.Length);
                NetworkHelpers.SyncSet(inFlightFrames, frame.Offset, frame);
            }
            // Fin is set only when a fin was requested, the buffer is drained, and this frame ends
            // exactly at sendOffset, that is, it carries the last byte sent.
            if (finPending && sendBuffer.GetLength() == 0 && frame != null && frame.Offset + frame.Data.Length == sendOffset)
            {
                frame.SetFinished(true);
            }
            return frame;
        }

        public bool HasPendingData()
        {
            return sendBuffer.GetLength() > 0 || retransmitFrames.Count > 0;
        }

        public int GetBufferedLength()
        {
            int length = sendBuffer.GetLength();
            if (retransmitFrames.Count > 0)
            {
                for (int i = 0; i < retransmitFrames.Count; i++)
                {
                    StreamFrame frame = (StreamFrame)retransmitFrames[i];
                    length += frame.Data.Length;
                }
            }
            return length;
        }

        public ObjectList GetPendingControlFrames()
        {
            ObjectList frames = new ObjectList();
            // ShouldSendFin returns true only when no fin is pending. A zero error code then
            // yields a zero-length fin frame at sendOffset; any other code yields a reset frame.
            if (ShouldSendFin())
            {
                if (errorCode == 0L)
                {
                    frames.Add(new StreamFrame(streamId, sendOffset, 0, LicenseChecker.Empty, true));
                }
                else
                {
                    frames.Add(new ResetStreamFrame(streamId, errorCode, sendOffset));
                }
            }
            if (ShouldSendStopSending())
            {
                frames.Add(new StopSendingFrame(streamId, errorCode));
            }
            return frames;
        }

        public async Task AcknowledgeFrameAsync(StreamFrame frame)
        {
            inFlightFrames.Remove(frame.Offset);
            // Lowers the count that GetWritableBytes uses, which frees room for further writes.
            unackedBytes -= frame.Data.Length;
            if (blocked)
            {
                blocked = false;
                await connection.SeekAsync(streamId).ConfigureAwait(false);
            }
        }

        public void RequeueFrame(StreamFrame frame)
        {
            inFlightFrames.Remove(frame.Offset);
            retransmitFrames.Add(frame);
            flowController.AddBytesSent(-1 * frame.Data.Length);
        }

        public StreamFlowController GetFlowController()
        {
            return flowController;
        }

        private bool ShouldSendFin()
        {
            // For types 2 and 3, the IsBidiStreamAllowed result decides, matching which side
            // EnsureWritable lets write to that stream.
            if (!finPending)
            {
                if (streamType == 0 || streamType == 1)
                {
                    return true;
                }
                if (streamType == 2)
                {
                    return connection.IsBidiStreamAllowed();
                }
                if (streamType == 3)
                {
                    return !connection.IsBidiStreamAllowed();
                }
            }
            return false;
        }

        private bool ShouldSendStopSending()
        {
            // Bidirectional types always qualify; for unidirectional types, the
            // IsBidiStreamAllowed result is the reverse of the one ShouldSendFin tests.
            if (streamType == 0 || streamType == 1)
            {
                return true;
            }
            if (streamType == 2)
            {
                return !connection.IsBidiStreamAllowed();
            }
            if (streamType == 3)
            {
                return connection.IsBidiStreamAllowed();
            }
            return false;
        }

        private void EnsureWritable()
        {
            if (closed)
            {
                throw new MailException(1003, "Cannot write to a closed stream");
            }
            if (stopSending)
            {
                throw new MailException(1003, "Cannot write to a stop sending stream");
            }
            // Bidirectional streams pass through; each unidirectional type is writable only for
            // one IsBidiStreamAllowed result.
            switch (streamType)
            {
                case 2:
                    if (!connection.IsBidiStreamAllowed())
                    {
                        throw new MailException(1003, "Server cannot write to a Client-Initiated Unidirectional Stream");
                    }
                    return;
                case 3:
                    if (connection.IsBidiStreamAllowed())
                    {
                        throw new MailException(1003, "Client cannot write to a Server-Initiated Unidirectional Stream");
                    }
                    return;
            }
        }

        public long GetWritableBytes()
        {
            // Takes the smallest of the send window and the connection's GetIdleTimeout value,
            // subtracts buffered bytes, then caps by the remaining unacked allowance. For example,
            // window 10000, idle value 8000, buffered 2000 and unacked 1048000 give min(8000 -
            // 2000, 576) = 576.
            long sendWindow = flowController.GetAvailableSendWindow();
            int buffered = GetBufferedLength();
            int remaining = 1048576 - unackedBytes;
            long writable = connection.GetIdleTimeout();
            writable = Math.Min(sendWindow, writable);
            writable -= (long)buffered;
            writable = Math.Min(writable, remaining);
            // A negative result, for example when buffered bytes exceed the window, is reported as
            // 0.
            return Math.Max(writable, 0L);
        }

        public QuicStream()
        {
        }

        public QuicStream(long id, int offset, int length, bool fin, byte[] data)
        {
        }

        public long GetStreamId()
        {
            return streamId;
        }

        public void SetStreamId(long id)
        {
            streamId = id;
        }

        public int GetStreamType()
        {
            return streamType;
        }

        public void SetStreamType(int type)
        {
            streamType = type;
        }

        public int GetBytesWritten()
        {
            return bytesWritten;
        }

        public void SetBytesWritten(int count)
        {
            bytesWritten = count;
        }

        public bool IsAborted()
        {
            return closed;
        }

        public bool CanSendMore()
        {
            // Requires the connection's migration check as well as at least one writable byte.
            return connection.IsMigrationEnabled() && GetWritableBytes() > 0L;
        }

        public bool HasWritten()
        {
            return written;
        }

        public bool HasUnackedData()
        {
            return unackedBytes > 0;
        }

        public bool IsFinalFrame()
        {
            return finalFrame;
        }
    }
}
