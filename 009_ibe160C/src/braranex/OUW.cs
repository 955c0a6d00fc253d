/*
 * Wraps a stream so that a lone CR, a lone LF and a CRLF pair each read as CRLF. pending holds the
 * LF still owed after a CR is returned, skipLineFeed drops the LF of an original CRLF, and m fills
 * a buffer by calling NJ repeatedly.
 */
namespace braranex {
  internal sealed class OUW : fs {
    
    private fs inner = null;
    
    private int pending = -1;
    
    private bool skipLineFeed = false;
      
    internal OUW(fs stream)  {
      inner = stream;
    }
    
    public override int NJ() {
      var next = 0;
      if (pending != -1) {
        if (pending == 13) {
          skipLineFeed = true;
        }
        pending = -1;
        return 10;
      }
      next = inner.NJ();
      if (skipLineFeed) {
        skipLineFeed = false;
        if (next == 10) {
          return NJ();
        }
      }
      if (next == 13 || next == 10) {
        pending = next;
        return 13;
      }
      return next;
    }
    
    public override int m(byte[] buffer, int offset, int count) {
      var position = offset;
      var read = 0;
      while (read < count && position < buffer.Length) {
        var next = NJ();
        if (next == -1) {
          break;
        }
        buffer[position] = (byte)next;
        read += 1;
        position += 1;
      }
      // Returns 0, not -1, once the stream is exhausted.
      return position - offset;
    }
  }
}
