/*
 * Builds a daW object for each accepted socket. Its event methods do nothing unless b is set, and
 * otherwise pass their arguments on to b.
 */
using System;
using System.Threading.Tasks;

namespace nsoftware.IPWorksInternal {
  #pragma warning disable CS1591
  internal sealed partial class iinternv : dax {
    protected internal override od jQ(System.Net.Sockets.Socket socket, string connectionId) {
      // The new object gets this instance, the socket, the shared bgm lock and R and V; f is
      // applied through pK before it is returned.
      daW eg = new daW(this, socket, bgm, connectionId, R, V);
      eg.pK(f);
      return eg;
    }

    public void FireRecordData(string zone, string name, string type, string value, string[] ns, string minlife, string serial, int[] flags, string[] keys, string[] values, int[] ttls) {
      if ((b != null))
        b.f(zone, name, type, value, ns, minlife, serial, flags, keys, values, ttls);
    }

    public void FireFileData(string fileName, byte[] data, int size) {
      if ((b != null))
        b.h(fileName, data, size);
    }

    public override void EM(string zone) {
      if ((b != null))
        b.U(zone);
    }

    /// <summary>
    /// The cancel array is passed through unchanged, so a handler can write into it and the caller
    /// will see the change.
    /// </summary>
    protected internal override void jy(string zone, int textLength, bool[] cancel) {
      if ((b != null))
        b.C(zone, textLength, cancel);
    }

    public override async System.Threading.Tasks.Task jp(string zone, int textLength, string text) {
      // The base handling runs before b is notified; the four-argument overload below does not
      // call the base.
      await base.jp(zone, textLength, text);
      if ((b != null))
        b.g(zone, textLength, text);
    }

    protected internal override void jE(string connectionId, int statusCode, string statusDescription) {
      if ((b != null))
        b.i(connectionId, statusCode, statusDescription);
    }

    public override void jp(string zone, int textLength, string text, string hostIds) {
      if ((b != null))
        b.V(zone, textLength, text, hostIds);
    }

  }
  #pragma warning restore CS1591
}
