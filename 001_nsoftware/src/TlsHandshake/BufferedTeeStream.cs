/*
 * Buffers single bytes in a 1000-byte array and sends each drained or passed-through chunk to up
 * to two destinations, a stream adapter and then a byte sink. Every direct write, flush or end
 * drains the pending buffer first, so both destinations see bytes in write order. When a seekable
 * adapter is the only destination, named marks record stream positions that can be rewound to and
 * later left again.
 */
using Common;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
    internal class BufferedTeeStream : IBufferedOutput {
        internal HandshakeBase Source;

        /// <summary>
        /// Position captured by RewindToMark just before it seeks; RestorePosition seeks back to
        /// it.
        /// </summary>
        internal long SavedPosition;
        private StreamAdapter adapter;
        private IByteSink sink;

        /// <summary>
        /// Count of bytes at the start of WriteBuffer not yet sent, from 0 to WriteBuffer.Length.
        /// </summary>
        internal int BufferCount;

        /// <summary>
        /// Set through SetAutoFlush; EndStream closes the adapter only when this is true.
        /// </summary>
        private bool closeOnEnd;

        public void SetSource(HandshakeBase source) => Source = source;

        /// <summary>
        /// Without a source, callers get a token that never cancels.
        /// </summary>
        public CancellationToken GetCancellationToken() {
            HandshakeBase? source = Source;
            if (source == null)
                return CancellationToken.None;
            return source.GetCancellationToken();
        }

        public void SetAutoFlush(bool value) => closeOnEnd = value;

        /// <summary>
        /// Parallel lists: entry i of MarkNames pairs with entry i of MarkPositions, and names may
        /// repeat.
        /// </summary>
        internal ObjectList MarkNames = new ObjectList();
        internal ObjectList MarkPositions = new ObjectList();
        internal byte[] WriteBuffer = new byte[1000];

        public BufferedTeeStream(StreamAdapter? adapter, IByteSink? sink) {
            this.adapter = adapter;
            this.sink = sink;

            if (sink is HandshakeBase)
                SetSource((HandshakeBase)sink);
        }

        public void WriteThrough(byte[]? data, int offset, int count) {
            // Pending bytes go out before the new data to keep order; a call with count 0 only
            // drains the buffer, which is how the flush, end and mark methods use it.
            if (BufferCount != 0) {
                if (adapter != null)
                    adapter.WriteBytes(WriteBuffer, 0, BufferCount);
                if (sink != null)
                    sink.WriteChunk(WriteBuffer, 0, BufferCount);
                BufferCount = 0;
            }

            if (count != 0) {
                if (adapter != null)
                    adapter.WriteBytes(data, offset, count);
                if (sink != null)
                    sink.WriteChunk(data, offset, count);
            }
        }

        public async Task WriteBufferedAsync(byte[]? data, int offset, int count) {
            if (BufferCount != 0) {
                if (adapter != null)
                    await adapter.WriteAsync(WriteBuffer, 0, BufferCount).ConfigureAwait(false);
                if (sink != null)
                    await sink.WriteChunkAsync(WriteBuffer, 0, BufferCount).ConfigureAwait(false);
                BufferCount = 0;
            }

            if (count != 0) {
                if (adapter != null)
                    await adapter.WriteAsync(data, offset, count).ConfigureAwait(false);
                if (sink != null)
                    await sink.WriteChunkAsync(data, offset, count).ConfigureAwait(false);
            }
        }

        public void WriteSingleByte(int value) {
            // Drains only when full: the 1001st byte sends bytes 0 to 999 to both destinations,
            // then lands at index 0, leaving BufferCount at 1.
            if (BufferCount == WriteBuffer.Length) {
                if (adapter != null)
                    adapter.WriteBytes(WriteBuffer, 0, WriteBuffer.Length);
                if (sink != null)
                    sink.WriteChunk(WriteBuffer, 0, WriteBuffer.Length);
                BufferCount = 0;
            }
            WriteBuffer[BufferCount++] = (byte)value;
        }

        public void FinishWrite() {
            WriteThrough(null, 0, 0);
            if (adapter != null)
                adapter.Flush();
        }

        public async Task FlushBufferedAsync() {
            await WriteBufferedAsync(null, 0, 0).ConfigureAwait(false);
            if (adapter != null)
                await adapter.FlushAsync().ConfigureAwait(false);
        }

        public void EndStream() {
            WriteThrough(null, 0, 0);
            if (adapter != null) {
                if (closeOnEnd)
                    adapter.Close();
            }
        }

        public void SetMark(string? name) {
            // Recorded only for a sole, seekable adapter, otherwise nothing happens; draining
            // first makes Position include every byte written so far.
            if ((adapter != null) && (sink == null) &&
                adapter.baseStream.CanSeek) {
                WriteThrough(null, 0, 0);
                MarkNames.Add(name);
                MarkPositions.Add(adapter.baseStream.Position);
            }
        }

        public bool RewindToMark(string name) {
            if ((sink != null) || (adapter == null) ||
                !adapter.baseStream.CanSeek)
                return false;
            WriteThrough(null, 0, 0);
            SavedPosition = adapter.baseStream.Position;
            // Searches newest first, so the latest mark with a repeated name wins; an unknown name
            // returns false without moving the stream.
            for (int i = MarkNames.GetCount() - 1; i >= 0; i--) {
                if (((string)MarkNames.GetAt(i))!.Equals(name)) {
                    adapter.baseStream.Seek((long)MarkPositions.GetAt(i)!,
                        SeekOrigin.Begin);
                    return true;
                }
            }
            return false;
        }

        public void RestorePosition() {
            if ((sink != null) || (adapter == null) ||
                !adapter.baseStream.CanSeek)
                return;
            WriteThrough(null, 0, 0);
            adapter.baseStream.Seek(SavedPosition, SeekOrigin.Begin);
        }

        public bool IsForwardOnly() {
            // Same condition the mark methods require, so only an adapter-only, seekable setup
            // counts as rewindable.
            if ((sink == null) && (adapter != null) &&
                adapter.baseStream.CanSeek)
                return false;
            return true;
        }
    }
}
