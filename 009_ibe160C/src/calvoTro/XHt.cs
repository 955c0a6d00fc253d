/*
 * Wraps another pX and normalises line endings: a lone CR, a lone LF and a CR LF pair from the
 * source each come out as CR followed by LF.
 */
namespace calvoTro {
  internal sealed class XHt : pX {
    private pX source = null;
    private int pending = -1;
    private bool skipLineFeed = false;


    internal XHt(pX source) {
      this.source = source;
    }

    public override int Eg() {
      int ch;

      // A CR or LF read on the previous call is answered now with LF. For source CR LF x the
      // output is CR, then LF; the source LF is then skipped by the recursive call, and x follows.
      if (pending != -1) {
        if (pending == '\r') {
          skipLineFeed = true;
        }

        pending = -1;
        return '\n';
      }

      ch = source.Eg();

      if (skipLineFeed) {
        skipLineFeed = false;

        if (ch == '\n') {
          return Eg();
        }
      }

      if (ch == '\r' || ch == '\n') {
        pending = ch;
        return '\r';
      } else return ch;
    }

    /// <summary>
    /// Each char is cast to byte. The loop stops at end of input, after count bytes or at the end
    /// of the buffer, and returns the number of bytes written.
    /// </summary>
    public override int U(byte[] buffer, int offset, int count) {
      int position = offset;

      for (int i = 0; i < count && position < buffer.Length; i++) {
        int ch = Eg();

        if (ch == -1) {
          break;
        } else {
          buffer[position] = (byte) ch;
        }

        position++;
      }

      return position - offset;
    }
  }
}
