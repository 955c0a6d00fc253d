/*
 * Splits bytes queued by N at the delimiter n, and returns at most D bytes at a time when no
 * delimiter lies within that span. g returns the next chunk and sets found[0] when the chunk ended
 * at a delimiter, which it skips. A null result means more data is needed.
 */
using ipw240x;
using nsoftware.IPWorks;

namespace ipw240x {
  internal sealed class ssN {
  
    public byte[] n = NN.aet;

    public int D = 2048;
    private saw buffer = new saw();
 
    private int position = 0;

    public bool v() {
      return n.Length > 0;
    }

    public void y(bool enable) {

      if (enable) n = NN.aex; else n = NN.aet;
    }

    public void N(byte[] data) {

      buffer.c(data);
    }

    /// <summary>
    /// Example with D = 2048 and 5000 unread bytes that contain no delimiter: two calls return 2048
    /// bytes each. The remaining 904 bytes are fewer than D, so the delimiter search fails and null
    /// is returned until more data arrives.
    /// </summary>
    public byte[] g(bool[] found) {

      found[0] = false;

      if (buffer.B() - position == 0) {
        if (position > 0) {

          buffer.D();
          position = 0;
        }
        return null;
      } else if (n.Length == 0) {
  
        byte[] rest = buffer.uH(position);

        buffer.D();
        position = 0;
        return rest;
      } else {
  
        int end = position + D;

        if (end > buffer.B()) {
  
          int index = buffer.m(n, position);
          if (index < 0) {
            if (position > 0) {

              buffer.g(0, position);
              position = 0;
            }
            return null;
          }

          found[0] = true;
          byte[] chunk = saE.P(buffer.r(), position, index - position);

          position = index + n.Length;
          return chunk;
        } else {
  
          int index = buffer.K(n, position, end);
		  byte[] chunk;
          if (index < 0) {
            chunk = saE.P(buffer.r(), position, D);

            position += D;
            return chunk;
          }

          found[0] = true;
          chunk = saE.P(buffer.r(), position, index - position);

          position = index + n.Length;
          return chunk;
        }
      }
    }

  }
}
