/*
 * Feeds XML text into a growing StringBuilder, passes pending text spans to EU and vh, can build a
 * DOM of dFJ nodes, and selects nodes in it by slash-separated paths. Name and whitespace tests
 * use a 65536-entry table built once in the static constructor; fN, fz and Xb extend it through
 * the instance reference A. Input arrives through pK, w or fQ, which first detects the encoding in
 * fR. The half-open offset pairs v/D, lwa/lwb and lwc/lwd mark spans of the buffer, and XQ flushes
 * lwa..lwb. A synchronous parse runs in the order shown in e: pL resets, XX(true) turns on DOM
 * building, pK feeds, XO flushes and checks the end state, and XW selects the root.
 */
namespace ipw240P
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    internal partial class dFV : Md
    {
        /// <summary>
        /// The pattern captures a word-character name, then an optional opening quote. The value
        /// runs to the matching quote or, when unquoted, over word characters, and \2? consumes the
        /// closing quote. For name='a b' the groups are name, the single quote, and a b.
        /// </summary>
        private static dxH O = new dxH("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
        /// <summary>
        /// Character-class table indexed by a char's code, so every char value falls inside its
        /// 65536 entries. Bit 1 marks whitespace, bit 2 a character that may start a name, and bit
        /// 4 one that may appear inside a name.
        /// </summary>
        public static byte[] lvd;

        /// <summary>
        /// Runs once per process. Space, tab, LF, CR and form feed get the whitespace bit. The
        /// ranges given 6 (bits 2 and 4) follow XML's name-start character ranges. The ranges given
        /// only 4 add characters that XML allows inside a name but not at its start, such as '-',
        /// '.', the digits, 0xB7 and the combining marks at 0x300-0x36F.
        /// </summary>
        static dFV()
        {
            lvd = new byte[0x10000];
            lvd[0x20] = (byte) (lvd[0x20] | 1);
            lvd[9] = (byte) (lvd[9] | 1);
            lvd[10] = (byte) (lvd[10] | 1);
            lvd[13] = (byte) (lvd[13] | 1);
            lvd[12] = (byte) (lvd[12] | 1);
            lvd[0x3a] = (byte) (lvd[0x3a] | 6);
            lvd[0x5f] = (byte) (lvd[0x5f] | 6);
            for (int i = 0x41; i <= 90; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0x61; i <= 0x7a; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0xc0; i <= 0xd6; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0xd8; i <= 0xf6; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0xf8; i <= 0x2ff; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 880; i <= 0x37d; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0x37f; i <= 0x1fff; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0x200c; i <= 0x200d; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0x2070; i <= 0x218f; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0x2c00; i <= 0x2fef; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0x3001; i <= 0xd7ff; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0xf900; i <= 0xfdcf; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            for (int i = 0xfdf0; i <= 0xfffd; i++)
            {
                lvd[i] = (byte) (lvd[i] | 6);
            }
            // Bit 4 alone lets these continue a name but not begin one, so for '-' b() is false
            // and X() is true.
            lvd[0x2d] = (byte) (lvd[0x2d] | 4);
            lvd[0x2e] = (byte) (lvd[0x2e] | 4);
            lvd[0xb7] = (byte) (lvd[0xb7] | 4);
            for (int i = 0x30; i <= 0x39; i++)
            {
                lvd[i] = (byte) (lvd[i] | 4);
            }
            for (int i = 0x300; i <= 0x36f; i++)
            {
                lvd[i] = (byte) (lvd[i] | 4);
            }
            for (int i = 0x203f; i <= 0x2040; i++)
            {
                lvd[i] = (byte) (lvd[i] | 4);
            }
        }

        /// <summary>
        /// Keeps input only when it is a dBk; any other value is ignored. LV then creates the
        /// collections and calls Lx, so the spans, counters and collections start from their reset
        /// state.
        /// </summary>
        public dFV(object input, object context) : base(context)
        {
            if (input is dBk)
            {
                lwg = (dBk) input;
            }
            this.LV();
        }
        public bool t()
        {
            return this.I;
        }
        public void e(bool value)
        {
            this.I = value;
        }
        public void l(string value)
        {
        }
        /// <summary>
        /// True unless lvg is set while lvj is clear.
        /// </summary>
        private bool Wa()
        {
            return !this.lvg || this.lvj;
        }
        /// <summary>
        /// Sets or clears bit 0 of f. Since f starts at 3, this bit and bit 1 (set by fb) are both
        /// on by default. &amp; -2 clears only the lowest bit, because -2 has every other bit set.
        /// </summary>
        public void z(bool value)
        {
            this.f = value ? (this.f | 1) : (this.f & -2);
        }
        public bool z()
        {
            return ((this.f & 1) != 0);
        }
        /// <summary>
        /// Bit 1 of f; &amp; -3 clears only that bit and leaves bit 0 alone.
        /// </summary>
        public void fb(bool value)
        {
            this.f = value ? (this.f | 2) : (this.f & -3);
        }
        public bool LR()
        {
            return ((this.f & 2) != 0);
        }
        /// <summary>
        /// r is passed to dFJ.jE on every path walk in XI.
        /// </summary>
        public void ff(bool value)
        {
            this.r = value;
        }
        /// <summary>
        /// lwp changes two things: m(), which then skips ahead to a qualifying node, and the last
        /// argument XI passes to jE.
        /// </summary>
        public void fX(bool value)
        {
            this.lwp = value;
        }
        public bool LW()
        {
            return this.lwp;
        }
        /// <summary>
        /// When a is false, s(string) stops adding declared namespaces to lvo but still updates lwn
        /// or lvn.
        /// </summary>
        public void fv(bool value)
        {
            this.a = value;
        }
        /// <summary>
        /// Sets lwo; pL clears it again.
        /// </summary>
        public void R()
        {
            this.lwo = true;
        }
        /// <summary>
        /// Without lwp the root is lvr itself. With lwp the method follows ET() from lvr until it
        /// reaches a node whose EN() is true, and returns null if the chain ends first. XR, Xm and
        /// fy treat that null as "no DOM".
        /// </summary>
        public dFJ m()
        {
            if (this.lwp)
            {
                dFJ node = this.lvr;
                while ((node != null) && !node.EN())
                {
                    node = node.ET();
                }
                return node;
            }
            return this.lvr;
        }

        /// <summary>
        /// Raw root, without the filtering that m() applies under lwp.
        /// </summary>
        public dFJ V() {
            return this.lvr;
        }
        public void h(dFJ node) {
            this.lvr = node;
        }
        /// <summary>
        /// Tests the name-start bit in the shared static lvd, not in the instance's A. Any char
        /// value indexes within the table.
        /// </summary>
        internal static bool b(char value) {
            return ((lvd[value] & 2) != 0);
        }


        /// <summary>
        /// Tests the name-character bit in lvd. The static constructor also sets this bit for every
        /// name-start character.
        /// </summary>
        internal static bool X(char value) {
            return ((lvd[value] & 4) != 0);
        }

        /// <summary>
        /// Instance reference to the character table. XQ trims whitespace through it, and Xb, fN
        /// and fz call fR() before writing to it.
        /// </summary>
        private byte[] A = lvd;
        private SemaphoreSlim lwr = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Parser state. XO accepts only 0 or 8 as a final state. pL and XO extend the pending span
        /// to lvz only in states 0, 8 or 14.
        /// </summary>
        private int lve = 0;
        private NameTable j = null;
        private string B = null;
        private string lvf = null;
        /// <summary>
        /// Holds the input text appended so far. The span fields and the node offsets read by WR
        /// and WL are character offsets into it.
        /// </summary>
        protected internal StringBuilder Q = null;
        /// <summary>
        /// With lvg set, XO rejects unbalanced elements and input in which lvk was never set.
        /// </summary>
        private bool lvg = false;
        /// <summary>
        /// DOM-building flag. fh requires it, XO's requireDom check depends on it, and text reaches
        /// the current node through kf only while it is set.
        /// </summary>
        private bool C = false;
        /// <summary>
        /// When true, new text goes straight into Q. When false, Wz runs before each append, and WR
        /// and WL return empty strings.
        /// </summary>
        private bool lvh = true;
        private bool lvi = true;
        private bool lvj = false;
        private bool lvk = false;
        private bool lvl = false;
        /// <summary>
        /// XO reports unbalanced elements (error 206) while lvg is set and this collection is not
        /// empty.
        /// </summary>
        protected internal dSJ lvm = null;
        private dFa lvn;
        /// <summary>
        /// Namespace list read by Lc, fe and Ly. s(string) adds to it, and XR replaces it with the
        /// selected node's n collection.
        /// </summary>
        protected internal dSJ lvo = null;
        private bool a = true;
        /// <summary>
        /// Path of the last node that XR selected, returned by Ws.
        /// </summary>
        private string lvp = "";
        private bool I = true;
        /// <summary>
        /// Attribute list searched by fO and R. b(...) appends to it, and XR replaces it with the
        /// selected node's lux collection.
        /// </summary>
        protected internal dSJ lvq = null;
        protected internal dFJ lvr = null;
        /// <summary>
        /// Current node. It is the start of relative path walks, the node that the W* accessors
        /// read, and the node fh edits.
        /// </summary>
        protected internal dFJ lvs = null;
        private string lvt;
        private string lvu;
        /// <summary>
        /// Y and lvv cache the last XI lookup. pK, w, fQ, fh and pL clear lvv so that the next
        /// lookup walks the tree again.
        /// </summary>
        private dFJ Y;
        private string lvv;
        private int f = 3;
        /// <summary>
        /// v..D and lwa..lwb are half-open spans of Q. lwa..lwb is text still waiting for XQ to
        /// flush, and v..D is what Lf returns.
        /// </summary>
        private int v;
        private int D;
        private int U;
        private int lwa;
        private int lwb;
        /// <summary>
        /// lwc..lwd is the span read by LG and LK.
        /// </summary>
        private int lwc;
        private int lwd;
        private dSr lwf = new dSr();
        /// <summary>
        /// When N is set, LK builds its result through lwf instead of returning the raw span.
        /// </summary>
        private bool N = false;
        private int W;
        private int lwe;
        private int T;
        private dBk lwg = null;
        /// <summary>
        /// When true, fQ calls l() after each chunk it reads.
        /// </summary>
        private bool E = true;
        private bool lwh = false;
        private bool lwi = false;
        protected internal bool lwj = true;
        private bool lvw = true;
        private bool u = false;
        private bool lwk = false;
        private int lwl = 0;
        private string lwm = "";
        /// <summary>
        /// When this stack holds entries, s(string) fills their empty M values instead of
        /// registering the namespace in lvn.
        /// </summary>
        private Stack<dFu> lwn = new Stack<dFu>();
        private bool lwo = false;
        private bool r = true;
        /// <summary>
        /// When set, XQ mode 2 keeps trailing whitespace in the text it sends. An empty span is
        /// also re-anchored to lvz even in state 8.
        /// </summary>
        private bool lvx = false;
        private bool G = false;
        private bool L = true;
        /// <summary>
        /// Makes fO and R throw error 107 for a missing attribute instead of returning an empty
        /// string.
        /// </summary>
        private bool lvy = false;
        /// <summary>
        /// Read by Lz. pL and XO use it as the end of input when closing the pending span, and the
        /// feeding methods pass lvz plus the new length to vv.
        /// </summary>
        private int lvz = 0;
        private bool lwp = false;
        private int lwq = 0;

        /// <summary>
        /// Drops the references to the collections, tree, name table and buffer, then passes value
        /// on to the base S.
        /// </summary>
        public override void S(bool value) {
            this.lvm = null;
            this.lvn = null;
            this.lvq = null;
            this.lvo = null;
            this.j = null;
            this.lvr = null;
            this.lvs = null;
            this.Q = null;
            base.S(value);
        }
        protected internal bool s() {
            return this.lvx;
        }
        protected internal void m(bool value) {
            this.lvx = value;
        }
        protected internal bool i() {
            return this.lwi;
        }
        protected internal void R(bool value) {
            this.lwi = value;
        }
        protected internal bool n() {
            return this.lwj;
        }
        protected internal void g(bool value) {
            this.lwj = value;
        }
        protected internal bool c() {
            return this.u;
        }
        protected internal void J(bool value) {
            this.u = value;
        }
        protected internal bool o() {
            return this.lwk;
        }
        protected internal void P(bool value) {
            this.lwk = value;
        }
        protected internal int q() {
            return this.lwl;
        }
        protected internal void k(int value) {
            this.lwl = value;
        }
        /// <summary>
        /// Creates the collections, then calls Lx. Lx only clears these collections rather than
        /// replacing them, so they must exist before Lx runs.
        /// </summary>
        private void LV() {
            this.lvm = new dSJ();
            this.lvn = new dFa();
            this.lvq = new dSJ();
            this.lvo = new dSJ();
            this.Lx();
        }
        /// <summary>
        /// Zeroes every span, counter and state value, empties the collections, detaches the tree,
        /// and starts a fresh name table and buffer. jM gets utf-8 as the default; fQ later passes
        /// it whatever encoding fR detects.
        /// </summary>
        private void Lx() {
            this.lve = 0;
            this.G = false;
            this.B = "";
            this.lvf = "";
            this.lvz = 0;
            this.T = 0;
            this.v = 0;
            this.D = 0;
            this.U = 0;
            this.lwa = 0;
            this.lwb = 0;
            this.lwc = 0;
            this.lwd = 0;
            this.W = 0;
            this.lwe = 0;
            this.lvm.Clear();
            this.lvn.X();
            this.lvr = null;
            this.lvs = null;
            this.lvq.Clear();
            this.lvo.Clear();
            this.j = new NameTable();
            this.Q = new StringBuilder();
            this.jM("utf-8");
            this.lwq = 0;
        }
        public bool Lq() {
            return this.lwh;
        }

        /// <summary>
        /// Like fN and fz, this calls fR() before changing A. lwh only records the setting for Lq.
        /// </summary>
        public void Xb(bool value) {
            this.fR();
            // Digits gain or lose the name-start bit, so names may or may not begin with a digit.
            for (int num = 0x30; num < 0x3a; ++num) {
                this.A[num] = value ? (byte) (this.A[num] | 2) : (byte) (this.A[num] & ~2);
            }
            this.lwh = value;
        }

        public bool Lt() {
            return this.lvw;
        }

        public void Xf(bool value) {
            this.lvw = value;
        }

        public bool Lp() {
            return this.C;
        }
        /// <summary>
        /// Turning DOM building on also forces lvg and lvh on, so the strict end checks apply and
        /// text stays in Q. Turning it off clears only lvh and leaves lvg as it was.
        /// </summary>
        public void XX(bool value) {
            this.C = value;
            if (value) {
                this.lvg = true;
                this.lvh = true;
            } else {
                this.lvh = false;
            }
        }

        public bool LH() {
            return this.lvg;
        }
        public void Xv(bool value) {
            this.lvg = value;
        }
        /// <summary>
        /// Parses a complete string in one call, always resetting first; see e.
        /// </summary>
        public void l(string text, bool requireDom)
        {
            this.e(text, requireDom, true);
        }
        /// <summary>
        /// Task form of l. eMH receives this instance, the text and requireDom, and the returned
        /// task completes when eMH finishes.
        /// </summary>
        [AsyncStateMachine(typeof(eMH))]
        public System.Threading.Tasks.Task c(string text, bool requireDom)
        {
            eMH stateMachine = new eMH();
            stateMachine.h = AsyncTaskMethodBuilder.Create();
            stateMachine.R = this;
            stateMachine.Q = text;
            stateMachine.f = requireDom;
            stateMachine.lxm = -1;
            stateMachine.h.Start(ref stateMachine);
            return stateMachine.h.Task;
        }
        /// <summary>
        /// One-shot parse. When reset is true, pL clears the previous document; otherwise the text
        /// is appended after what Q already holds. XX(true) enables the DOM, pK feeds the text,
        /// XO(requireDom) flushes and checks the end state, and XW("/") makes the root current. If
        /// XO throws, no root is selected.
        /// </summary>
        public void e(string text, bool requireDom, bool reset)
        {
            if (reset)
            {
                this.pL();
            }
            this.XX(true);
            this.pK(text);
            this.XO(requireDom);
            this.XW("/");
        }

        public int Lz() {
            return this.lvz;
        }
        /// <summary>
        /// Task form of e; eMS receives the instance and all three arguments.
        /// </summary>
        [AsyncStateMachine(typeof(eMS))]
        public System.Threading.Tasks.Task V(string text, bool requireDom, bool reset) {
            eMS stateMachine = new eMS();
            stateMachine.b = AsyncTaskMethodBuilder.Create();
            stateMachine.lxp = this;
            stateMachine.lxn = text;
            stateMachine.f = requireDom;
            stateMachine.lxo = reset;
            stateMachine.U = -1;
            stateMachine.b.Start(ref stateMachine);
            return stateMachine.b.Task;
        }
        /// <summary>
        /// Finishes a parse that was fed earlier through pK or w, and requires a DOM when DOM
        /// building is on.
        /// </summary>
        public virtual void LD() {
            this.XO(true);
        }
        public bool LL() {
            return this.r;
        }
        [AsyncStateMachine(typeof(eMR))]
        public virtual System.Threading.Tasks.Task pI(string text)
        {
            eMR stateMachine = new eMR();
            stateMachine.lxr = AsyncTaskMethodBuilder.Create();
            stateMachine.Q = this;
            stateMachine.lxs = text;
            stateMachine.lxq = -1;
            stateMachine.lxr.Start(ref stateMachine);
            return stateMachine.lxr.Task;
        }
        /// <summary>
        /// Clears the XI cache key and appends text to Q, running Wz first when lvh is off. vv then
        /// receives the length after the append: with lvz at 100 and a 20-character text, vv gets
        /// 120.
        /// </summary>
        public virtual void pK(string text)
        {
            this.lvv = "";
            if (this.lvh)
            {
                this.Q.Append(text);
            }
            else
            {
                this.Wz();
                this.Q.Append(text);
            }
            int length = text.Length;
            this.vv(this.lvz + length);
        }

        [AsyncStateMachine(typeof(eMZ))]
        public virtual System.Threading.Tasks.Task q(char[] buffer, int offset, int count)
        {
            eMZ stateMachine = new eMZ();
            stateMachine.R = AsyncTaskMethodBuilder.Create();
            stateMachine.lxu = this;
            stateMachine.Q = buffer;
            stateMachine.g = offset;
            stateMachine.I = count;
            stateMachine.f = -1;
            stateMachine.R.Start(ref stateMachine);
            return stateMachine.R.Task;
        }

        /// <summary>
        /// Serialized on the base's bgm lock. A null buffer or negative offset is ignored silently.
        /// count is clipped to what the buffer holds past offset, so offset 4 and count 20 on a
        /// 10-char buffer append 6 characters.
        /// </summary>
        public virtual void w(char[] buffer, int offset, int count) {
        lock (this.bgm) {
                if ((buffer == null) || (offset < 0))
                {
                    return;
                }
                this.lvv = "";
                if ((offset + count) > buffer.Length)
                {
                    count = buffer.Length - offset;
                }
                if (this.lvh)
                {
                    this.Q.Append(buffer, offset, count);
                }
                else
                {
                    this.Wz();
                    this.Q.Append(buffer, offset, count);
                }
                this.lvv = "";
                this.vv(this.lvz + count);
            }
        }

        [AsyncStateMachine(typeof(eNO))]
        public System.Threading.Tasks.Task XD(bool value) {
            eNO stateMachine = new eNO();
            stateMachine.U = AsyncTaskMethodBuilder.Create();
            stateMachine.i = this;
            stateMachine.lxw = value;
            stateMachine.lxv = -1;
            stateMachine.U.Start(ref stateMachine);
            return stateMachine.U.Task;
        }
        [AsyncStateMachine(typeof(eNk))]
        public System.Threading.Tasks.Task XU(bool value) {
            eNk stateMachine = new eNk();
            stateMachine.lxy = AsyncTaskMethodBuilder.Create();
            stateMachine.f = this;
            stateMachine.lxz = value;
            stateMachine.R = -1;
            stateMachine.lxy.Start(ref stateMachine);
            return stateMachine.lxy.Task;
        }

        /// <summary>
        /// Edits the tree at the current node, so it needs DOM building on and a current node, or
        /// it throws error 210. With value true the current node goes to its parent's kO and the
        /// parent becomes current; at the root, no node is current afterwards. With false the
        /// node's Ev runs and it stays current. Y and lvv are then cleared so XI does not return a
        /// stale node.
        /// </summary>
        public void fh(bool value) {
            if (!(this.C && (this.lvs != null))) {
                throw new dxQ(210, "BuildDOM must have been enabled when parsing the file");
            }
            if (value) {
                if (this.lvs.EW() == null) {
                    this.lvs = null;
                }
                else {
                    dFJ parent = this.lvs.EW();
                    parent.kO(this.lvs);
                    this.lvs = parent;
                }
            }
            else {
                this.lvs.Ev();
            }
            this.Y = null;
            this.lvv = "";
        }
        public virtual void fW(string text) {
            this.pK(text);
        }
        public string fm(string name) {
            return this.fO(name);
        }
        [AsyncStateMachine(typeof(eMg))]
        protected internal override System.Threading.Tasks.Task<string> H(dxV source) {
            eMg stateMachine = new eMg();
            stateMachine.h = AsyncTaskMethodBuilder<string>.Create();
            stateMachine.O = this;
            stateMachine.R = source;
            stateMachine.t = -1;
            stateMachine.h.Start(ref stateMachine);
            return stateMachine.h.Task;
        }
        [AsyncStateMachine(typeof(eMu))]
        public System.Threading.Tasks.Task k(char[] buffer, int offset, int count) {
            eMu stateMachine = new eMu();
            stateMachine.A = AsyncTaskMethodBuilder.Create();
            stateMachine.b = this;
            stateMachine.h = buffer;
            stateMachine.g = offset;
            stateMachine.I = count;
            stateMachine.f = -1;
            stateMachine.A.Start(ref stateMachine);
            return stateMachine.A.Task;
        }
        /// <summary>
        /// Splits a prefix:uri string at the first colon, so in "x:urn:a" the split is at index 1
        /// and the later colon stays on the uri side. A string with no colon is ignored. The new
        /// dFe joins lvo only when a is set.
        /// </summary>
        public void s(string value) {
            int separator = value.IndexOf(":", StringComparison.Ordinal);
            if (separator > -1) {
                string prefix = dxa.t(value, 0, separator);
                string uri = dxa.sa(value, separator + 1);
                dFe entry = new dFe(uri, prefix);
                if (this.a) {
                    this.lvo.Add(entry);
                }
                // When lwn has entries, each entry whose j equals the prefix and whose M is still
                // empty gets the uri, and lvn is not touched. Only with an empty lwn is the entry
                // registered through lvn.EN.
                int count = this.lwn.Count;
                if (count > 0) {
                    System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator) this.lwn.GetEnumerator();
                    while (enumerator.MoveNext()) {
                        dFu item = (dFu) enumerator.Current;
                        if (item.j.Equals(prefix) && item.M.Equals("")) {
                            item.M = uri;
                        }
                    }
                }
                else {
                    this.lvn.EN(entry);
                }
            }
        }
        /// <summary>
        /// Detects the encoding from the first bytes, stores its name in lwm, and consumes those
        /// bytes from input. A UTF-8 mark (EF BB BF) only sets lwm and feeds nothing. Otherwise a
        /// fourth byte is read. The UTF-32 marks 00 00 FE FF and FF FE 00 00 are tested before the
        /// two-byte UTF-16 marks, because FF FE 00 00 also begins with FF FE.
        /// </summary>
        private void fR(dSy input) {
            this.lwm = "";
            bool hasBom = false;
            dxo bytes = new dxo();
            int num = input.yQ() & 0xff;
            int num2 = input.yQ() & 0xff;
            int num3 = input.yQ() & 0xff;
            if (((num == 0xef) && (num2 == 0xbb)) && (num3 == 0xbf)) {
                this.lwm = "UTF-8";
            }
            else {
                int num4 = input.yQ() & 0xff;
                if ((((num == 0) && (num2 == 0)) && (num3 == 0xfe)) && (num4 == 0xff)) {
                    this.lwm = "UTF-32BE";
                }
                else if ((((num == 0xff) && (num2 == 0xfe)) && (num3 == 0)) && (num4 == 0)) {
                    this.lwm = "UTF-32LE";
                }
                else if ((num == 0xfe) && (num2 == 0xff)) {
                    this.lwm = "UTF-16BE";
                    hasBom = true;
                }
                else if ((num == 0xff) && (num2 == 0xfe)) {
                    this.lwm = "UTF-16LE";
                    hasBom = true;
                }
                // When dxa.RR(lwm) is false, the method returns here unless hasBom is set, leaving
                // the bytes it read consumed. With hasBom (a UTF-16 mark), the two bytes read
                // after the mark are kept as content. In the other branch, 00 3C 00 3F or 3C 00 3F
                // 00 ('<?' in 16-bit form) selects UTF-16BE or LE, anything else selects UTF-8,
                // and all four bytes are kept.
                if (!dxa.RR(this.lwm)) {
                    if (!hasBom) {
                        return;
                    }
                    bytes.e(new byte[] { (byte) num3, (byte) num4 });
                }
                else {
                    if (((num == 0) && (num2 == 60)) && ((num3 == 0) && (num4 == 0x3f))) {
                        this.lwm = "UTF-16BE";
                    }
                    else if (((num == 60) && (num2 == 0)) && ((num3 == 0x3f) && (num4 == 0))) {
                        this.lwm = "UTF-16LE";
                    }
                    else {
                        this.lwm = "UTF-8";
                    }
                    bytes.e(new byte[] { (byte) num, (byte) num2, (byte) num3, (byte) num4 });
                }
                // Copies bytes up to and including the first 0x3E ('>'), or until yE() is no
                // longer positive. The bytes already taken from the stream therefore still reach
                // the buffer.
                byte current = 0;
                do {
                    current = (byte) (input.yQ() & 0xff);
                    bytes.l(current);
                }
                while ((current != 0x3e) && (input.yE() > 0));
                // A 0x3E byte may be only half of a 16-bit '>'. In UTF-16LE '>' is 3E 00, so
                // decoding stops with a dangling byte, and this loop adds one byte at a time until
                // the decoded text ends with '>' or input runs out.
                string text = dxa.sm(bytes.Dj(), this.lwm);
                while (!text.EndsWith(">", StringComparison.Ordinal) && (input.yE() > 0)) {
                    bytes.l((byte) (input.yQ() & 0xff));
                    text = dxa.sm(bytes.Dj(), this.lwm);
                }
                // The decoded prefix enters Q through pK, ahead of the text that fQ then reads
                // from the rest of the stream.
                this.pK(text);
            }
        }
        public int Lc() {
            return this.lvo.Count;
        }

        internal int Ls() {
            return this.lvq.Count;
        }

        /// <summary>
        /// Accepts 0 through Count-1 of lvo; any other index throws error 202.
        /// </summary>
        internal void fl(int index) {
            if ((index < 0) || (index >= this.lvo.Count)) {
                throw new dxQ(202, "Invalid NamespaceIndex.");
            }
        }

        [AsyncStateMachine(typeof(eMy))]
        private System.Threading.Tasks.Task fT(dSy input) {
            eMy stateMachine = new eMy();
            stateMachine.U = AsyncTaskMethodBuilder.Create();
            stateMachine.R = this;
            stateMachine.f = input;
            stateMachine.h = -1;
            stateMachine.U.Start(ref stateMachine);
            return stateMachine.U.Task;
        }

        [AsyncStateMachine(typeof(eMM))]
        public virtual System.Threading.Tasks.Task La() {
            eMM stateMachine = new eMM();
            stateMachine.h = AsyncTaskMethodBuilder.Create();
            stateMachine.b = this;
            stateMachine.V = -1;
            stateMachine.h.Start(ref stateMachine);
            return stateMachine.h.Task;
        }

        [AsyncStateMachine(typeof(eMN))]
        public virtual System.Threading.Tasks.Task fI(string text) {
            eMN stateMachine = new eMN();
            stateMachine.f = AsyncTaskMethodBuilder.Create();
            stateMachine.R = this;
            stateMachine.h = text;
            stateMachine.U = -1;
            stateMachine.f.Start(ref stateMachine);
            return stateMachine.f.Task;
        }

        [AsyncStateMachine(typeof(eMD))]
        public System.Threading.Tasks.Task fg(dSy input) {
            eMD stateMachine = new eMD();
            stateMachine.P = AsyncTaskMethodBuilder.Create();
            stateMachine.C = this;
            stateMachine.S = input;
            stateMachine.i = -1;
            stateMachine.P.Start(ref stateMachine);
            return stateMachine.P.Task;
        }

        [AsyncStateMachine(typeof(eMj))]
        public virtual System.Threading.Tasks.Task fa(string fileName) {
            eMj stateMachine = new eMj();
            stateMachine.x = AsyncTaskMethodBuilder.Create();
            stateMachine.c = this;
            stateMachine.X = fileName;
            stateMachine.O = -1;
            stateMachine.x.Start(ref stateMachine);
            return stateMachine.x.Task;
        }
        /// <summary>
        /// Synchronous file parse. fR consumes the leading bytes, feeds them and picks the
        /// encoding, and jM applies it. The rest of the stream is read through the TextReader from
        /// MM.D in chunks of 10000 chars (0x2710). Each chunk is appended to Q and passed to vv;
        /// with E set, l() runs after each one. The root is selected with XW("/") when m() finds
        /// one.
        /// </summary>
        public virtual void fQ(string fileName) {
            dSy stream = null;
            TextReader reader = null;
            this.lvv = "";
            try {
                stream = new dST(fileName);
                this.fR(stream);
                this.jM(this.lwm);
                reader = MM.D((dSy) (Stream) new dSF((Stream) stream), this.H());
                char[] buffer = new char[0x2710];
                int read = 0;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
                    if (!this.lvh) {
                        this.Wz();
                    }
                    this.Q.Append(buffer, 0, read);
                    this.vv(this.lvz + read);
                    if (this.E) {
                        this.l();
                    }
                }
                if (this.m() != null) {
                    this.XW("/");
                }
            }
            catch (IOException exception) {
                // Only IOException is converted, to error 303 (0x12f), with the original passed to
                // dxQ; other exceptions pass through unchanged.
                throw new dxQ(exception, 0x12f, "Could not parse XML file: " + dxQ.g(exception));
            }
            finally {
                if (reader != null) {
                    try {
                        reader.Close();
                    }
                    catch (IOException) {
                    }
                }
                if ((reader == null) && (stream != null)) {
                    try {
                        stream.yD();
                    }
                    catch (Exception) {
                    }
                }
            }
        }
        [AsyncStateMachine(typeof(eMt))]
        public virtual System.Threading.Tasks.Task LU() {
            eMt stateMachine = new eMt();
            stateMachine.x = AsyncTaskMethodBuilder.Create();
            stateMachine.F = this;
            stateMachine.P = -1;
            stateMachine.x.Start(ref stateMachine);
            return stateMachine.x.Task;
        }
        public virtual void Li() {
            this.pL();
        }
        [AsyncStateMachine(typeof(eMp))]
        public System.Threading.Tasks.Task fC(string text) {
            eMp stateMachine = new eMp();
            stateMachine.lxf = AsyncTaskMethodBuilder.Create();
            stateMachine.V = this;
            stateMachine.U = text;
            stateMachine.Q = -1;
            stateMachine.lxf.Start(ref stateMachine);
            return stateMachine.lxf.Task;
        }

        [AsyncStateMachine(typeof(eMc))]
        public System.Threading.Tasks.Task fJ(dSy input) {
            eMc stateMachine = new eMc();
            stateMachine.V = AsyncTaskMethodBuilder.Create();
            stateMachine.f = this;
            stateMachine.lxi = input;
            stateMachine.lxh = -1;
            stateMachine.V.Start(ref stateMachine);
            return stateMachine.V.Task;
        }
        public virtual bool fP(string path) {
            return this.Xm(path);
        }
        /// <summary>
        /// Like XR, but it returns false instead of throwing when there is no root. A path that
        /// resolves becomes the current node.
        /// </summary>
        public bool fy(string path) {
            if ((path == null) || path.Equals("") || path.Equals(".")) {
                return false;
            }
            if (this.m() == null) {
                return false;
            }
            return this.XR(path);
        }

        [AsyncStateMachine(typeof(eML))]
        public System.Threading.Tasks.Task fk(string path) {
            eML stateMachine = new eML();
            stateMachine.V = AsyncTaskMethodBuilder.Create();
            stateMachine.lxl = this;
            stateMachine.b = path;
            stateMachine.U = -1;
            stateMachine.V.Start(ref stateMachine);
            return stateMachine.V.Task;
        }
        public void fs(bool value) {
            this.lvh = value;
        }
        public bool Lj() {
            return this.lvh;
        }
        public dSJ Ln() {
            return this.lvq;
        }
        /// <summary>
        /// Appends a daI built from the four values to lvq without checking for an existing name,
        /// so fO returns whichever duplicate was added first.
        /// </summary>
        internal void b(string name, string prefix, string value, string uri) {
            daI attribute = new daI(name, prefix, value, uri);
            this.lvq.Add(attribute);
        }
        /// <summary>
        /// Returns a fresh empty collection when no node is current, so callers never receive null.
        /// </summary>
        public dSJ LE() {
            if (this.lvs == null) {
                return new dSJ();
            }
            return this.lvs.Ex();
        }
        /// <summary>
        /// fl checks the index before the cast, so an out-of-range index throws error 202.
        /// </summary>
        public dFe fe(int index) {
            this.fl(index);
            return (dFe) this.lvo[index];
        }
        /// <summary>
        /// k() of the attribute at index. This method does no range check of its own.
        /// </summary>
        internal string fD(int index) {
            daI attribute = (daI) this.lvq[index];
            return attribute.k();
        }
        public dSJ Ly() {
            return this.lvo;
        }
        internal string fU(int index) {
            daI attribute = (daI) this.lvq[index];
            return attribute.q();
        }

        /// <summary>
        /// Searches linearly with exact, case-sensitive equality on k(), and the first match wins.
        /// On a miss it returns an empty string unless lvy makes it throw 107, so with lvy off a
        /// missing attribute and an empty value look the same.
        /// </summary>
        internal string fO(string name) {
            daI attribute;
            for (int i = 0; i < this.lvq.Count; i++) {
                attribute = (daI) this.lvq[i];
                if (attribute.k().Equals(name)) {
                    return attribute.q();
                }
            }
            if (this.lvy) {
                throw new dxQ(107, "Attribute does not exist.");
            }
            return "";
        }

        /// <summary>
        /// With ignoreCase false this is exactly fO. Otherwise names are compared through dxa.sF,
        /// with the same first-match and miss rules.
        /// </summary>
        internal string R(string name, bool ignoreCase) {
            if (!ignoreCase) {
                return this.fO(name);
            }
            for (int i = 0; i < this.lvq.Count; i++) {
                daI attribute = (daI) this.lvq[i];
                if (dxa.sF(attribute.k(), name)) {
                    return attribute.q();
                }
            }
            if (this.lvy) {
                throw new dxQ(107, "Attribute does not exist.");
            }
            return "";
        }
        /// <summary>
        /// Empty when fN has never accepted any characters.
        /// </summary>
        public string LB() {
            return ((this.lvt == null) ? "" : this.lvt);
        }

        /// <summary>
        /// Gives each char both the name-start and name bits (6) in A and remembers the string for
        /// LB. A null or empty argument changes nothing and keeps the previous value. fN only adds
        /// bits and never removes them.
        /// </summary>
        public void fN(string chars) {
            if ((chars == null) || (chars.Length == 0)) {
                return;
            }
            this.fR();
            for (int i = 0; i < chars.Length; i++) {
                this.A[chars[i]] = (byte) (this.A[chars[i]] | 6);
            }
            this.lvt = chars;
        }
        public string Lo() {
            return ((this.lvu == null) ? "" : this.lvu);
        }
        /// <summary>
        /// Adds the whitespace bit for each char, which XQ then trims like a space. It follows the
        /// same null and empty rule as fN.
        /// </summary>
        public void fz(string chars) {
            if ((chars == null) || (chars.Length == 0)) {
                return;
            }
            this.fR();
            for (int i = 0; i < chars.Length; i++) {
                this.A[chars[i]] |= 1;
            }
            this.lvu = chars;
        }

        /// <summary>
        /// Flushes pending text, then resets through Lx. If nothing is pending (lwa &gt;= lwb) in
        /// state 0, 8 or 14, lwb moves to lvz so the unconsumed tail becomes pending. With lwa 5,
        /// lwb 5 and lvz 12, characters 5 to 11 are flushed whole by XQ(0).
        /// </summary>
        public virtual void pL() {
            if ((this.lwa >= this.lwb) && ((this.lve == 8) || (this.lve == 0) || (this.lve == 14))) {
                this.lwb = this.lvz;
            }
            this.XQ(0);
            this.Lx();
            this.lvp = "";
            this.lvv = "";
            this.Y = null;
            ((Md) this).T(null);
            this.lvk = false;
            this.lwo = false;
        }

        [AsyncStateMachine(typeof(eNB))]
        public virtual System.Threading.Tasks.Task pZ() {
            eNB stateMachine = new eNB();
            stateMachine.O = AsyncTaskMethodBuilder.Create();
            stateMachine.g = this;
            stateMachine.b = -1;
            stateMachine.O.Start(ref stateMachine);
            return stateMachine.O.Task;
        }
        /// <summary>
        /// Closes a parse. D is set to the end of input, the tail becomes pending as in pL, and
        /// XQ(2) flushes it with trailing whitespace split off. The checks then run in order:
        /// unbalanced elements under lvg (206), no current node when building a DOM with requireDom
        /// (210), a state other than 0 or 8 (205), and lvk unset under lvg (205). Text reaches EU
        /// even when a check throws.
        /// </summary>
        internal void XO(bool requireDom) {
            this.D = this.lvz;
            if ((this.lwa >= this.lwb) && ((this.lve == 8) || (this.lve == 0) || (this.lve == 14))) {
                this.lwb = this.lvz;
            }
            this.XQ(2);
            if (this.lvg && (this.lvm.Count > 0)) {
                throw new dxQ(0xce, "Document contains unbalanced elements.");
            }
            if (this.C && (requireDom && (this.lvs == null))) {
                throw new dxQ(210, "DOM tree unavailable: no XML markup was found in input text.");
            }
            if ((this.lve != 0) && (this.lve != 8)) {
                throw new dxQ(0xcd, "Invalid end state for parser.");
            }
            if (this.lvg && !this.lvk) {
                throw new dxQ(0xcd, "no XML markup was found in input text.");
            }
            this.lvk = false;
        }
        [AsyncStateMachine(typeof(eNe))]
        internal System.Threading.Tasks.Task Xh(bool requireDom) {
            eNe stateMachine = new eNe();
            stateMachine.A = AsyncTaskMethodBuilder.Create();
            stateMachine.O = this;
            stateMachine.n = requireDom;
            stateMachine.V = -1;
            stateMachine.A.Start(ref stateMachine);
            return stateMachine.A.Task;
        }
        /// <summary>
        /// Substring of Q between the current node's luz and lva offsets. It is empty without a
        /// current node or when lvh is off.
        /// </summary>
        public string WR() {
            if (((this.lvs == null) || !this.lvh)) {
                return "";
            }
            return this.b(this.lvs.luz, this.lvs.lva);
        }
        /// <summary>
        /// Ey() of the current node's parent; empty at the root or when no node is current.
        /// </summary>
        public string WG() {
            if (this.lvs == null) {
                return "";
            }
            if (this.lvs.EW() == null) {
                return "";
            }
            return this.lvs.EW().Ey();
        }
        /// <summary>
        /// Substring of Q between the current node's M and N offsets, under the same conditions as
        /// WR.
        /// </summary>
        public string WL() {
            if (((this.lvs == null) || !this.lvh)) {
                return "";
            }
            return this.b(this.lvs.M, this.lvs.N);
        }
        public int WK() {
            if (this.lvs == null) {
                return 0;
            }
            return this.lvs.EO();
        }
        public string WW() {
            if (this.lvs == null) {
                return "";
            }
            return this.lvs.Ey();
        }
        public string WV() {
            if (this.lvs == null) {
                return "";
            }
            return this.lvs.Ep();
        }
        public string Wf() {
            if (this.lvs == null) {
                return "";
            }
            return this.lvs.EE();
        }
        public string Wx() {
            if (this.lvs == null) {
                return "";
            }
            return this.lvs.EH();
        }
        public string Wm() {
            if (this.lvs == null) {
                return "";
            }
            return this.lvs.EB();
        }
        /// <summary>
        /// Requires v &lt;= D, because StringBuilder.ToString rejects a negative length. LG has the
        /// same requirement for lwc &lt;= lwd.
        /// </summary>
        public string Lf() {
            return this.Q.ToString(this.v, this.D - this.v);
        }
        /// <summary>
        /// The pending span that XQ modes 0 and 1 send whole.
        /// </summary>
        public string Lm() {
            return this.Q.ToString(this.lwa, this.lwb - this.lwa);
        }
        public string LG() {
            return this.Q.ToString(this.lwc, this.lwd - this.lwc);
        }
        /// <summary>
        /// With N set, the current lwc..lwd span, when not empty, is passed to lwf.CL, and lwf.Y()
        /// is returned. Otherwise the raw span is returned, or an empty string when the span is
        /// empty or inverted.
        /// </summary>
        public string LK() {
            if (this.N) {
                if (this.lwc < this.lwd) {
                    this.lwf.CL(this.Q.ToString(this.lwc, this.lwd - this.lwc));
                }
                return this.lwf.Y();
            }
            if (this.lwd > this.lwc) {
                return this.Q.ToString(this.lwc, this.lwd - this.lwc);
            }
            return "";
        }
        /// <summary>
        /// end is exclusive, so s(2, 5) returns three characters; b is identical.
        /// </summary>
        public string s(int start, int end) {
            return this.Q.ToString(start, end - start);
        }
        public string b(int start, int end) {
            return this.Q.ToString(start, end - start);
        }
        public string Ws() {
            return this.lvp;
        }
        /// <summary>
        /// Tests whether a path exists. Null, empty or "." and a missing root give false without
        /// throwing. XI still updates its cache, but the current node is left alone.
        /// </summary>
        public bool Xm(string path) {
            if ((path == null) || path.Equals("") || path.Equals(".")) {
                return false;
            }
            if (this.m() == null) {
                return false;
            }
            return (this.XI(path) != null);
        }
        /// <summary>
        /// Resolves a path without changing the current node. A repeated absolute path returns the
        /// cached Y, even when that is null. Relative paths are always resolved again, because
        /// their result depends on lvs.
        /// </summary>
        public dFJ XI(string path) {
            if (path.Equals(this.lvv) && this.lvv.StartsWith("/", StringComparison.Ordinal)) {
                return this.Y;
            }
            this.lvv = path;
            bool absolute = false;
            if (path.StartsWith("/", StringComparison.Ordinal)) {
                absolute = true;
                path = dxa.sa(path, 1);
            }
            dFJ node = null;
            // A leading '/' starts the walk at m(). Otherwise it starts at the current node, or at
            // m() when no node is current.
            if (absolute || (this.lvs == null)) {
                node = this.m();
            }
            else {
                node = this.lvs;
            }
            dxx tokens = new dxx(path, "/");
            tokens.X(true);
            // The remaining path is split on '/' and walked by jE using r and lwp. When tokens.c()
            // is false, the start node itself is the result.
            if (tokens.c() && (node != null)) {
                node = node.jE(tokens, absolute, this.r, this.lwp);
            }
            this.Y = node;
            return node;
        }
        /// <summary>
        /// Null, empty and "." do nothing. Any other path must resolve, or error 207 is thrown; a
        /// missing root gives 210 from XR.
        /// </summary>
        public virtual void XW(string path) {
            if ((path == null) || path.Equals("") || path.Equals(".")) {
                return;
            }
            if (!this.XR(path)) {
                throw new dxQ(207, "Invalid XPath.");
            }
        }
        public bool XR(string path) {
            if ((path == null) || path.Equals("") || path.Equals(".")) {
                return false;
            }
            if (this.m() == null) {
                throw new dxQ(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
            }
            dFJ node = this.XI(path);
            if (node != null) {
                this.lvs = node;
                this.lvq = this.lvs.lux;
                this.lvo = this.lvs.n;
                if (this.I) {
                    path = node.EQ();
                }
                this.lvp = path;
            }
            return node != null;
        }
        /// <summary>
        /// Passes value to kV of the current node; with no current node the call does nothing.
        /// </summary>
        public void XT(string value) {
            if (this.lvs != null) {
                this.lvs.kV(value);
            }
        }
        /// <summary>
        /// Sends text to EU and, when building a DOM, to the current node's kf. It then marks both
        /// spans consumed (v = D, lwa = lwb). Empty text is dropped without touching the spans.
        /// </summary>
        private void Xg(string text) {
            if (text.Length <= 0) {
                return;
            }
            this.EU(text);
            if (this.C && (this.lvs != null)) {
                this.lvs.kf(text);
            }
            this.v = this.D;
            this.lwa = this.lwb;
        }

        [AsyncStateMachine(typeof(eNf))]
        private System.Threading.Tasks.Task XC(int mode) {
            eNf stateMachine = new eNf();
            stateMachine.lyc = AsyncTaskMethodBuilder.Create();
            stateMachine.f = this;
            stateMachine.M = mode;
            stateMachine.O = -1;
            stateMachine.lyc.Start(ref stateMachine);
            return stateMachine.lyc.Task;
        }

        [AsyncStateMachine(typeof(eNV))]
        private System.Threading.Tasks.Task Xa(string text) {
            eNV stateMachine = new eNV();
            stateMachine.U = AsyncTaskMethodBuilder.Create();
            stateMachine.t = this;
            stateMachine.f = text;
            stateMachine.V = -1;
            stateMachine.U.Start(ref stateMachine);
            return stateMachine.U.Task;
        }
        /// <summary>
        /// Flushes the pending span lwa..lwb of Q. When nothing is pending, lwa moves to lvz unless
        /// the state is 8 with lvx off, and nothing is sent. Mode 0 sends the whole span to EU and
        /// the current node, and mode 1 sends it to vh. Every mode except 3, including unknown
        /// ones, marks both spans consumed at the end.
        /// </summary>
        private void XQ(int mode) {
            if (this.lwa >= this.lwb) {
                if (this.lvx || (this.lve != 8)) {
                    this.lwa = this.lvz;
                }
                return;
            }
            switch (mode) {
                case 0:
                    string text = this.Lm();
                    this.EU(text);
                    if (this.C && (this.lvs != null)) {
                        this.lvs.kf(text);
                    }
                    break;

                case 1:
                    this.vh(this.Lm());
                    break;

                // Trailing chars with bit 1 in A are split off unless lvx is set. For "abc \n" at
                // 10..15 the loop stops at 13, so "abc" goes to EU and kf and " \n" goes to vh. A
                // span that is all whitespace sends nothing to EU.
                case 2: {
                        int end = this.lwb;
                        if (!this.lvx) {
                            while ((end > this.lwa) && ((this.A[this.Q[end - 1]] & 1) != 0)) {
                                end--;
                            }
                        }
                        if (end > this.lwa) {
                            text = this.Q.ToString(this.lwa, end - this.lwa);
                            this.EU(text);
                            if (this.C && (this.lvs != null)) {
                                this.lvs.kf(text);
                            }
                        }
                        if (end < this.lwb) {
                            this.vh(this.Q.ToString(end, this.lwb - end));
                        }
                        break;
                    }
                // Always trims, whatever lvx says, and sends only the part before the trailing
                // whitespace. It sets v = D only when something was sent, and leaves lwa at the
                // start of the whitespace so that whitespace stays pending. It returns before the
                // common reset.
                case 3: {
                        int end = this.lwb;
                        while ((end > this.lwa) && ((this.A[this.Q[end - 1]] & 1) != 0)) {
                            end--;
                        }
                        if (end > this.lwa) {
                            text = this.Q.ToString(this.lwa, end - this.lwa);
                            this.EU(text);
                            this.v = this.D;
                            if (this.C && (this.lvs != null)) {
                                this.lvs.kf(text);
                            }
                        }
                        this.lwa = end;
                        return;
                    }
            }
            this.v = this.D;
            this.lwa = this.lwb;
        }
    }
}
