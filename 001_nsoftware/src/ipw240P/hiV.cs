/*
 * Builds b, an hso joining an huV over the given stream with an hsJ of the given size. The hsJ has
 * this object registered through SW. Writes through a and d go to b, and callbacks to Co feed b.c.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ipw240p {
  internal sealed class hiV : hsq, hsl {
    public hiV(hap stream, int size, hsl handler) {
      H = new huV(stream, handler);
      hsJ sink = new hsJ(size);
      sink.SW(this);
      b = new hso(H, sink);
      s = true;
    }

    public override void a(byte[] buffer, int offset, int count) {
      b.Cz(buffer, offset, count);
    }

    public async override Task d(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
      await b.Lu(buffer, offset, count);
    }

    /// <summary>
    /// Passes the buffer and count to b.c, ignoring offset, and drops any IOException.
    /// </summary>
    public void Co(byte[] buffer, int offset, int count) {
      try {
        this.b.c(buffer, count);
      }
      catch (IOException) {
      }
    }

    protected internal override void hW() {
    }

    protected internal override void hm() {
    }
  }
}
