using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ipw240P {
  internal sealed class ForwardingTcpClient : od {
    private daW owner = null;

    /// <summary>
    /// A null is passed where the base expects an events target, while this class still overrides
    /// the callbacks itself.
    /// </summary>
    public ForwardingTcpClient(daW connection, Object context) : base(null, context) {  // no events, but the TCP client still needs that arg
      owner = connection;
      yO(false);
      EE(Md.bfx);
    }

    // Called when the TCP socket connection has data available.
    public override async Task E(byte[] data, bool more) {
      // just pass it back up
      await owner.SendToClientAsync(data, more);
    }

    // Called when the TCP connection is closed.
    public override async Task a(int code, String description) {
      await owner.OnForwardClosedAsync(code, description); // pass it back up too
    }

    public override void FireError(int code, String description) {
      // Every TCP-side error is reported to the owner under code 4204, with the original code kept
      // at the start of the text.
      owner.FireError(4204, code.ToString() + ": " + description);
    }

  }
}
