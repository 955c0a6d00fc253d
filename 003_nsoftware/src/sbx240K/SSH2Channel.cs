/*
 * SshTerm exposes terminal settings (columns, rows, pixel sizes, protocol, terminal type,
 * encoding, echo and opcodes) as get/set pairs that forward to an attached Handle object. While
 * nothing is attached, each getter returns 0, an empty string, false or the result of Qe.u(), and
 * each setter does nothing. Attach replaces any current handle, and vo clears it before calling
 * the base. SshTermList is a list type whose overrides create SshTermList and SshTerm instances.
 */
namespace sbx240K
{
    [ap("SSHTerm", 2384, "")]
    public class SshTerm : Qm
    {
        /// <summary>
        /// Null means detached, and every accessor checks it before forwarding.
        /// </summary>
        public zz Handle;

        public int GetColumns() { if (this.Handle != null) return this.Handle.gl(); else return 0; }

        public void SetColumns(int c) { if (this.Handle != null) this.Handle.vl(c); }

        public int GetRows() { if (this.Handle != null) return this.Handle.gf(); else return 0; }

        public void SetRows(int c) { if (this.Handle != null) this.Handle.vf(c); }

        public int GetPixelWidth() { if (this.Handle != null) return this.Handle.gr(); else return 0; }

        public void SetPixelWidth(int c) { if (this.Handle != null) this.Handle.vr(c); }

        public int GetPixelHeight() { if (this.Handle != null) return this.Handle.gq(); else return 0; }

        public void SetPixelHeight(int c) { if (this.Handle != null) this.Handle.vq(c); }

        public string GetProtocol() { if (this.Handle != null) return this.Handle.gw(); else return ""; }

        public void SetProtocol(string c) { if (this.Handle != null) this.Handle.vw(c); }

        public string GetTerminalType() { if (this.Handle != null) return this.Handle.gB(); else return ""; }

        public void SetTerminalType(string c) { if (this.Handle != null) this.Handle.vB(c); }

        public string GetEncoding() { if (this.Handle != null) return this.Handle.ga(); else return ""; }

        public void SetEncoding(string c) { if (this.Handle != null) this.Handle.va(c); }

        public bool GetEchoEnabled() { if (this.Handle != null) return this.Handle.gj(); else return false; }

        public void SetEchoEnabled(bool c) { if (this.Handle != null) this.Handle.vj(c); }

        public byte[] GetOpcodes() { if (this.Handle != null) return this.Handle.gi(); else return Qe.u(); }

        public void SetOpcodes(byte[] c) { if (this.Handle != null) this.Handle.vi(c); }

        public SshTerm() { this.Handle = null; }

        public override void vo() { this.Handle = null; base.vo(); }

        public void Attach(object c)
        {
            SshTerm term = this;
            // Detach runs first, so passing an object that is not a zz leaves the term detached
            // rather than keeping the old handle.
            term.Detach();
            if (c is zz) this.Handle = (zz) c;
        }

        public void Detach()
        {
            if (this.Handle != null)
                this.Handle = null;
        }
    }

    [aO("SSHTermList", "SSHTerm")]
    public class SshTermList : QC, System.Collections.IList
    {
        public override QC vn() { return new SshTermList(); }

        public override Qm vU() { return new SshTerm(); }

        public SshTermList() { }

        public override void vo() { base.vo(); }

        public override void Ya(QC b)
        {
            // Any source that is not an SshTermList triggers Qe.Q() before base.Ya is reached.
            if (!((b is SshTermList))) Qe.Q();
            base.Ya(b);
        }
    }
}
