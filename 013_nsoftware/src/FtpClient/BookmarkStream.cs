/*
 * Buffers single bytes in a 1000-byte array and passes all data on to a StreamAdapter target, an
 * IDataWriter, or both, draining that buffer before any other write so byte order is kept. Named
 * marks record positions of target.D, but only when it can seek and no data writer is attached.
 * SeekToMark jumps back to a mark after saving the current position, and RestorePosition returns
 * to that saved spot. Every method that reads or moves the position calls Emit first, so the
 * position counts the bytes that were buffered.
 */
#pragma warning disable
using System;
using System.IO;

namespace FtpClient {
internal sealed class BookmarkStream : StreamBase {
    private StreamAdapter target;
    /// <summary>
    /// Names and Positions are parallel lists: entry i of each describes the same mark. A name may
    /// be added more than once.
    /// </summary>
    internal ObjectList Names = new ObjectList();
    internal ObjectList Positions = new ObjectList();
    /// <summary>
    /// Set by every SeekToMark that passes its checks, even when the name is not found.
    /// </summary>
    internal long SavedPosition = 0L;
    private IDataWriter dataWriter;

    // write buffering
    internal byte[] Buffer = new byte[1000];
    internal int BufferedCount = 0;

    /// <summary>
    /// When set, Finish also calls target.bt after draining the buffer.
    /// </summary>
    private bool flushOnClose = false;
    public void SetFlushOnClose(bool value) { flushOnClose = value; }

    public BookmarkStream(StreamAdapter stream, IDataWriter writer) {
        target = stream;
        dataWriter = writer;
    }

    /// <summary>
    /// Called as Emit(null, 0, 0) to drain the buffer only; a zero count skips the second block, so
    /// a null array is never touched.
    /// </summary>
    public void Emit(byte[] data, int offset, int count) {
        if (BufferedCount != 0) {
            if (target != null)   target.y(Buffer, 0, BufferedCount);
            if (dataWriter != null)   dataWriter.WriteData(Buffer, 0, BufferedCount);
            BufferedCount = 0;
        }
        if (count != 0) {
            if (target != null)   target.y(data, offset, count);
            if (dataWriter != null)   dataWriter.WriteData(data, offset, count);
        }
    }

    /// <summary>
    /// Same order as Emit, but awaits target.F; dataWriter is still called synchronously.
    /// </summary>
    public async System.Threading.Tasks.Task WriteAsync(byte[] data, int offset, int count) {
        if (BufferedCount != 0) {
            if (target != null)   {
                await target.F(Buffer, 0, BufferedCount);
            }
            if (dataWriter != null)   dataWriter.WriteData(Buffer, 0, BufferedCount);
            BufferedCount = 0;
        }
        if (count != 0) {
            if (target != null)   {
                await target.F(data, offset, count);
            }
            if (dataWriter != null)   dataWriter.WriteData(data, offset, count);
        }
    }

    public void WriteByte(int value) {
        // The buffer is drained only when it is full and another byte arrives. For example, the
        // 1001st byte sends 1000 bytes on and is then stored at index 0.
        if (BufferedCount == Buffer.Length) {
            if (target != null)           target.y(Buffer, 0, Buffer.Length);
            if (dataWriter != null)           dataWriter.WriteData(Buffer, 0, Buffer.Length);
            BufferedCount = 0;
        }
        Buffer[BufferedCount++] = (byte) value;
    }

    public void Flush() {
        Emit(null, 0, 0);
        if (target != null)       target.bv();
    }

    public async System.Threading.Tasks.Task FlushAsync() {
        await WriteAsync(null, 0, 0);
        if (target != null)       await target.q();
    }

    public void Finish() {
        Emit(null, 0, 0);
        if (target != null)       if (flushOnClose)         target.bt();
    }

    public void Mark(string name) {
        // The call is ignored silently when a data writer is attached or the target cannot seek.
        if (target != null && dataWriter == null && target.D.CanSeek) {
            Emit(null, 0, 0);
            Names.Add(name);
            Positions.Add(target.D.Position);
        }
    }

    public bool SeekToMark(string name) {
        if (!(dataWriter == null && target != null) || !target.D.CanSeek) {
            return false;
        }
        Emit(null, 0, 0);
        SavedPosition = target.D.Position;
        // The search runs from the end, so the newest mark with a repeated name wins.
        for (int f = Names.r() - 1; f >= 0; --f) {
            if (((string) Names.q(f)).Equals(name)) {
                target.D.Seek((long) Positions.q(f), SeekOrigin.Begin);
                return true;
            }
        }
        return false;
    }

    public void RestorePosition() {
        if (!(dataWriter == null && target != null) || !target.D.CanSeek) {
            return;
        }
        Emit(null, 0, 0);
        target.D.Seek(SavedPosition, SeekOrigin.Begin);
    }

    /// <summary>
    /// Returns the negation of the condition that Mark and SeekToMark need.
    /// </summary>
    public bool NeedsBuffering() {
        if (dataWriter == null && target != null && target.D.CanSeek) {
            return false;
        }
        return true;
    }
}

}

#pragma warning restore
