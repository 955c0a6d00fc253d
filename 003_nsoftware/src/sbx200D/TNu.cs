using System;

namespace sbx200d {

/// <summary>
/// Simplified HTTP client
/// </summary>
public class TNu : Li {

    /// <summary>
    /// Adds nothing to the base teardown; kept so the override chain stays explicit.
    /// </summary>
    public override void SU() {
        base.SU();
    }

    /// <summary>
    /// Sends a request with a JSON body.
    /// </summary>
    public void a(string l, string p) {
        // The content type is set on the shared request parameters before sending, so it stays in
        // effect for later requests until changed.
        TNu client = this;
        client.bX().lT("application/json");
        base.n(l, p);
    }

    /// <summary>
    /// Sends a request with a JSON body.
    /// </summary>
    public void t(string l, string p) {
        TNu client = this;
        client.bX().lT("application/json");
        // Same JSON content type as a, but the send goes through X instead of the base n.
        client.X(l, p);
    }

    /// <summary>
    /// Sends a request with an XML body.
    /// </summary>
    public void n(string l, string p) {
        TNu client = this;
        client.bX().lT("application/xml");
        // This n hides the base n; calling base.n here avoids recursing into this method.
        base.n(l, p);
    }

    /// <summary>
    /// Sends a request with an XML body.
    /// </summary>
    public void j(string l, string p) {
        TNu client = this;
        client.bX().lT("application/xml");
        // XML counterpart of t: sets application/xml, then sends through X.
        client.X(l, p);
    }
    public override Zx.VO Sl() {
        return VM.M;
    }

    /// <summary>
    /// Metadata class for TNu; the static constructor creates the single shared instance M that Sl
    /// returns.
    /// </summary>
    public class VM : Li.VI {

        public override Type SW() {
            return typeof(TNu);
        }

        public VM() {
        }

        static VM() {
            M = new VM();
        }

        public override object O(object l, object p) {
            return new TNu(l, p);
        }

        public override void SA() {
            base.SA();
        }

        public override void Sp() {
            base.Sp();
        }
    }
    public TNu(object l, object p) : base(l, p) {
    }

}

}
