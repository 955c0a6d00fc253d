/*
 * Queues written bytes as chunks and hands them to a blocking reader, with every access guarded by
 * a lock object the owner supplies. Writers stall once more than 8 MiB is queued. The first read
 * starts a background thread that, until Close, keeps calling the connection's
 * RestartMainLoopAsync while the queue is below the cap.
 */
using System.Threading;
using Common;

namespace TlsHandshake {
internal class FlowBuffer : StreamAdapter {
    /// <summary>
    /// 8 MiB (8 × 1024 × 1024); the write and pump loops repeat this literal.
    /// </summary>
    private const int MaxBufferedBytes = 8388608;
    private long _bufferedLength;
    private object _syncRoot;
    private bool _closed = false;
    private TcpClientSocket _connection;
    private bool _pumpStarted;
    private ObjectList _chunks = new ObjectList();

    public FlowBuffer(object syncRoot, TcpClientSocket connection) {
        this._syncRoot = syncRoot;
        this._connection = connection;
    }

    public override void WriteByte(int value) {
        this.WriteBytes(new byte[]{(byte) (value & 0xFF)}, 0, 1);
    }

    public override void WriteBytes(byte[] buffer, int offset, int count) {
        lock (_syncRoot) {
            _chunks.Add(StringUtil._z0j(buffer, offset, count));
            _bufferedLength += count;
            // The chunk is already queued, so one write can overshoot the cap before the writer
            // waits in 20 ms steps for reads to drain it.
            while (_bufferedLength > 8388608) {
                NetworkHelpers.DelayAsync(_syncRoot, 20);
            }

        }

    }

    public long BufferedLength() {
        return _bufferedLength;
    }

    public override int ReadInto(byte[] buffer, int offset, int count) {
        int total = 0;
        if (!_pumpStarted) {
            _pumpStarted = true;
            FlowSuppression.StartThread(new Thread(new ThreadStart(PumpLoop)));
        }

        lock (_syncRoot) {
            // Returns fewer than count bytes only after Close.
            while (!_closed && total < count) {
                if (_chunks.Count > 0) {
                    byte[] chunk = (byte[]) _chunks[0];
                    int remaining = count - total;
                    if (chunk.Length <= remaining) {
                        _chunks.RemoveAt(0);
                        System.Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                        total += chunk.Length;
                        offset += chunk.Length;
                    } else {
                        System.Array.Copy(chunk, 0, buffer, offset, remaining);
                        total += remaining;
                        offset += remaining;
                        // E.g. a 5-byte head chunk with 3 bytes wanted: 3 are copied, and the last
                        // 2 stay as the new head.
                        _chunks.SetAt(StringUtil._z0j(chunk, remaining, chunk.Length - remaining), 0);
                    }

                } else {
                    NetworkHelpers.DelayAsync(_syncRoot, 20);
                    _connection.RestartMainLoopAsync();
                }

            }

            // Subtracted once, after the loop, still under the lock.
            _bufferedLength -= total;
        }

        return total;
    }

    public override void Close() {
        lock (_syncRoot) {
            _closed = true;
        }

    }

    private void PumpLoop() {
        while (!_closed) {
            lock (_syncRoot) {
                if (_bufferedLength < 8388608) {
                    _connection.RestartMainLoopAsync();
                }

                NetworkHelpers.DelayAsync(_syncRoot, 20);
            }
        }

    }
}
}
