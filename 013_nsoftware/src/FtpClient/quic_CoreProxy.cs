/*
 * EngineBridge passes each connection callback, with its arguments unchanged, to an IStreamSender
 * supplied at construction. ConnectionFlowControl tracks the window for the whole connection.
 * After each HI call it checks q() and, when that holds, sends a flow-blocked notice with no
 * stream ID. UpdateReceiveWindow only ever raises W, and never past L.
 */
using System;

namespace FtpClient {
    internal sealed class EngineBridge : QuicConnection
    {
        /// <summary>
        /// The third base argument is null here, whereas ConnectionContext passes its endpoint in
        /// that slot.
        /// </summary>
        public EngineBridge(object aa, object ab)
            : base(aa, ab, null) {
            f = null;
            // If aa does not implement IStreamSender, f stays null and every override below does
            // nothing.
            if (aa is IStreamSender) {
                f = (IStreamSender)aa;
            }
        }
        public override async System.Threading.Tasks.Task CloseConnectionAsync(int aa, string ab) {
            if (f != null) await f.WriteAsync(aa, ab);
        }
        public override void OnLogEntry(string aa, int ab, string ac) {
            if (f != null) f.SendText(aa, ab, ac);
        }
        public override async System.Threading.Tasks.Task NotifyErrorAsync(int aa, string ab) {
            if (f != null) await f.SendAsync(aa, ab);
        }
        public override void OnError(int aa, string ab) {
            if (f != null) f.SendLine(aa, ab);
        }
        public override void WriteLog(int aa, string ab, string ac) {
            if (f != null) f.SendFormatted(aa, ab, ac);
        }
        public override void OnStreamOpened(Int64 aa) {
            if (f != null) f.Flush(aa);
        }
        public override void OnStreamClosed(Int64 aa) {
            if (f != null) f.SetOffset(aa);
        }
        public override async System.Threading.Tasks.Task ReceiveStreamDataAsync(Int64 aa, byte[] ab, int ac, int af) {
            if (f != null) await f.WriteChunkAsync(aa, ab, ac, af);
        }
        public override void OnStreamFinished(Int64 aa) {
            if (f != null) f.Close(aa);
        }
        public override void OnStatusMessage(string aa) {
            if (f != null) f.FireSSLStatus(aa);
        }
        public override void OnTransportParameters(byte[] aa, string ab, string ac, string af, bool[] ag) {
            if (f != null) f.FireSSLServerAuthentication(aa, ab, ac, af, ag);
        }
    }
    internal sealed class ConnectionFlowControl : FlowControlBase
    {
        /// <summary>
        /// c sets both V and W at the start, so the two begin equal; f sets L.
        /// </summary>
        public ConnectionFlowControl(QuicConnection a,Int64 c, Int64 f) : base(a) {
            V=c;
            W=c;
            L=f;
        }
    public override void HI(Int64 a) {
            base.HI(a);
        if(q()) {
S("On should update receive window");
// false and -1 mark this as connection-wide, where StreamFlowControl passes true and its b.
D.SendFlowBlocked(false, -1L);
        	                
        }
     
}
public override long by() {
Int64 c= base.by();
return c;
}
    /// <summary>
    /// For example, with W=1000 and L=4000, a call with a=6000 sets W to 4000, and a call with
    /// a=800 changes nothing. C is called only when W actually changes.
    /// </summary>
    public void UpdateReceiveWindow(Int64 a) {
    if(a>W) {
W=Math.Min(a,L);
    	C(Clock.q());
    }
    }
	public override string ToString() {
		return "Connection "+base.ToString();
	}
}


}
