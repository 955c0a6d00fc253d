/*
 * Both classes pass bytes through while doubling any '.' (byte 46) that starts a line, where a
 * line starts at stream start or after a byte 10. hJa pulls its bytes from a wrapped hap and hJw
 * from its base class's reads. Each keeps unsent bytes in a private buffer between calls, so a
 * doubled dot or a refill can span two reads. The sync and async reads share that buffer and line
 * state, so they should not run at once.
 */
namespace ipw240p {
  internal sealed class hJa : hap {
    internal hap inner;

    /// <summary>
    /// Holds input bytes fetched but not yet copied out; the unsent ones run from position for
    /// count bytes.
    /// </summary>
    private byte[] buffer = new byte[0];

    private int position = 0;

    private int count = 0;

    /// <summary>
    /// True at stream start and after every byte 10, so a leading '.' on the first line is also
    /// doubled.
    /// </summary>
    private bool atLineStart = true;

    internal hJa(hap source) {
      inner = source;
    }

    /// <summary>
    /// Reads one byte and returns 0 to 255, or -1 once no bytes remain.
    /// </summary>
    public override int CW() {
      byte[] single = new byte[1];
      return i(single, 0, 1) == -1 ? -1 : single[0] & 255;
    }

    public override int i(byte[] target, int offset, int length) {
      int written, end;
      // The buffer is refilled only when it holds fewer than length bytes. Leftover bytes move to
      // the front, and the rest of a length-sized buffer is read from inner. For example, 3
      // leftover bytes and length 10 means reading 7 more at index 3.
      if (length > count) {
        byte[] previous = buffer;
        buffer = new byte[length];
        System.Array.Copy(previous, position, buffer, 0, count);
        int read = inner.i(buffer, count, length - count);
        if (read == -1) {
          // End of input returns -1 only when no leftover bytes remain; otherwise those are still
          // delivered.
          if (count == 0) return -1;
        } else count += read;
        position = 0;
      }
      written = 0;
      end = position + count;
      while (written < length && position < end) {
        if (buffer[position] == 46) {
          if (atLineStart) {
            target[offset + written++] = 46;
            atLineStart = false;
            // The extra dot is written without advancing position, so the next pass writes the
            // real dot with atLineStart false. If length runs out between the two, the pair is
            // finished on the next call.
            continue;
          }
        }
        atLineStart = buffer[position] == 10;
        target[offset + written++] = buffer[position++];
      }
      // Doubling can fill target before all input is used; unsent bytes stay counted for the next
      // call.
      count = end - position;
      return written;
    }

    /// <summary>
    /// Same as i, but the refill awaits inner.b with the cancellation token.
    /// </summary>
    public override async System.Threading.Tasks.Task<int> b(byte[] target, int offset, int length, System.Threading.CancellationToken cancellationToken) {
      int written, end;
      if (length > count) {
        byte[] previous = buffer;
        buffer = new byte[length];
        System.Array.Copy(previous, position, buffer, 0, count);
        int read = await inner.b(buffer, count, length - count, cancellationToken);
        if (read == -1) {
          if (count == 0) return -1;
        } else count += read;
        position = 0;
      }
      written = 0;
      end = position + count;
      while (written < length && position < end) {
        if (buffer[position] == 46) {
          if (atLineStart) {
            target[offset + written++] = 46;
            atLineStart = false;
            continue;
          }
        }
        atLineStart = buffer[position] == 10;
        target[offset + written++] = buffer[position++];
      }
      count = end - position;
      return written;
    }

    /// <summary>
    /// Delegates to the wrapped source.
    /// </summary>
    public override void Cm() {
      inner.Cm();
    }
  }

  /// <summary>
  /// Same dot doubling as hJa, applied to the bytes returned by haM's own Tq and TV.
  /// </summary>
  internal sealed class hJw : haM {
    private byte[] buffer = new byte[0];

    private int position;

    private int count;

    private bool atLineStart = true;

    public override int Tq(byte[] target, int offset, int length) {
      int written, end;
      if (length > count) {
        byte[] previous = this.buffer;
        this.buffer = new byte[length];
        System.Array.Copy(previous, position, this.buffer, 0, count);
        int read = base.Tq(this.buffer, count, length - count);
        if (read == -1) {
          if (count == 0) return -1;
        } else count += read;
        position = 0;
      }
      written = 0;
      end = position + count;
      while (written < length && position < end) {
        if (this.buffer[position] == 46) {
          if (this.atLineStart) {
            target[offset + written++] = 46;
            this.atLineStart = false;
            continue;
          }
        }
        this.atLineStart = this.buffer[position] == 10;
        target[offset + written++] = this.buffer[position++];
      }
      count = end - position;
      return written;
    }

    public override async System.Threading.Tasks.Task<int> TV(byte[] target, int offset, int length) {
      int written, end;
      if (length > count) {
        byte[] previous = this.buffer;
        this.buffer = new byte[length];
        System.Array.Copy(previous, position, this.buffer, 0, count);
        // The async path of Tq, awaiting base.TV for the refill.
        int read = await base.TV(this.buffer, count, length - count);
        if (read == -1) {
          if (count == 0) return -1;
        } else count += read;
        position = 0;
      }
      written = 0;
      end = position + count;
      while (written < length && position < end) {
        if (this.buffer[position] == 46) {
          if (this.atLineStart) {
            target[offset + written++] = 46;
            this.atLineStart = false;
            continue;
          }
        }
        this.atLineStart = this.buffer[position] == 10;
        target[offset + written++] = this.buffer[position++];
      }
      count = end - position;
      return written;
    }
  }
}
