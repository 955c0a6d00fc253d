/*
 * Stream-level flow control that is paired with the connection object m taken from the connection,
 * so that each HI and Hm call updates both. The reported bR is the smaller of this instance's
 * value and m's value. Any growth of W inside by() is passed up to m at 1.5 times the new W.
 */
using System;

namespace FtpClient {
    internal sealed class StreamFlowControl : FlowControlBase
    {
        public StreamFlowControl(QuicConnection a, Int64 c,Int64 f, Int64 g,Int64 h) : base(a) {
            m = null;
            b=0L;
            T=false;
            m = a.GetCongestionControl();
            b=c;
            T=false;

           V=f;
            W=f;
            L=g;
            s=h;

	}
        public override void HI(Int64 a) {
            base.HI(a);
           if(CanUpdateReceiveWindow()) {
S("On should update receive window");
D.SendFlowBlocked(true, this.b);              
        }
        m.HI(a);
}
        public override void Hm(Int64 a) {
            base.Hm(a);
            m.Hm(a);
        }
        public override long bR() {
        return Math.Min(base.bR(),m.bR());
        }
       public bool CanUpdateReceiveWindow() {
return !T && base.q();
}
   public override long by() {
// While T is set, no window is granted and m is left unchanged.
if(T)return 0L;
// W is saved before base.by() so growth can be detected; for example, W going from 1000 to 2000
// sends 3000 to m.
Int64  a=W;
Int64 c= base.by();
if(W>a) {
m.UpdateReceiveWindow((Int64)(1.5*W));
}
return c;
}
	public override string ToString() {
		return "StreamID("+b+"), "+base .ToString();
	}
}
 
}
