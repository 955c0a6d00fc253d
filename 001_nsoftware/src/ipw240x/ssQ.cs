/*
 * Collects everything written through t in buf until h marks it closed, after which writes throw
 * IOException; il returns the bytes and then calls buf.D().
 */
using System.IO;
using ipw240x;

namespace ipw240x {
  internal sealed class ssQ : sa {

    private saw buf = new saw();

    private bool closed = false;

    public ssQ() {
    }

    override public void t(byte[] buffer, int offset, int count) {
      if (closed) throw new IOException("Output stream was already closed.");
      buf.j(buffer, offset, count);
    }

    override public void h() {
      closed = true;
    }

    public byte[] il() {
      byte[] ret = buf.j();
      buf.D();
      return ret;
    }
  }
}
