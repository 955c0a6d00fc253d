/*
 * Holds one record of ten fields (strings, ints and a flag) behind getter and setter pairs, with
 * the two ints eyc and eyd exposed as text through DJz conversion calls. The constructor calls J
 * to load defaults, so yE hands back a default instance, and rs then overwrites every field from
 * another DJH; together they produce a copy. A second group of members (H, z, DJ, DD, P and the
 * rest) only forwards to the plain accessors.
 */
namespace taltalin {
    [pD("ExternalCrypto", 286, "")]
    public class DJH  : pn {
        public string eyb;
        public string W;
        public int eyc;
        public int eyd;
        public int a;
        public string M;
        public string q;
        public bool T;
        public int I;
        public string i;

        public override pn yE() {
            return new DJH();
        }

        public override void rs(pn d) {
            // Only a DJH argument is accepted; any other type is handed to pW.ah() before the
            // field-by-field copy begins.
            if (!(d is DJH)) pW.ah();
            this.eyb = (d as DJH).eyb;
            this.W = (d as DJH).W;
            this.eyc = (d as DJH).eyc;
            this.a = (d as DJH).a;
            this.eyd = (d as DJH).eyd;
            this.M = (d as DJH).M;
            this.q = (d as DJH).q;
            this.T = (d as DJH).T;
            this.I = (d as DJH).I;
            this.i = (d as DJH).i;
        }

        public void J() {
            this.eyb = "";
            this.W = "";
            // eyc and eyd start at fixed non-zero values rather than zero; G(string) falls back to
            // this same eyc value, so the two places must stay in step.
            this.eyc = 28932;
            this.eyd = 32767;
            this.a = 0;
            this.M = "";
            this.q = "";
            this.T = false;
            this.I = 0;
            this.i = "";
        }

        public string D() {
            return this.eyb;
        }

        public string f() {
            return this.W;
        }

        public void u(string d) {
            this.eyb = d;
        }

        public void f(string d) {
            this.W = d;
        }

        public string Q() {
            // The stored int is turned into text by DJz.dC, while G(string) stores through DJz.dO
            // in the other direction.
            return DJz.dC(this.eyc);
        }

        public void G(string d) {
            // When pW.J(d) is true the field is reset to the J() default instead of converting d.
            if (pW.J(d)) this.eyc = 28932; else this.eyc = DJz.dO(d);
        }

        public int V() {
            return this.a;
        }

        public void b(int d) {
            this.a = d;
        }

        public string S() {
            return this.M;
        }

        public void S(string d) {
            this.M = d;
        }

        public string u() {
            return this.q;
        }

        public void t(string d) {
            this.q = d;
        }

        public string m() {
            // The int is turned into text by DJz.dW, while J(string) stores through DJz.dM.
            return DJz.dW(this.eyd);
        }

        public void J(string d) {
            // Unlike G(string) there is no fallback check here, so every input is passed to
            // DJz.dM.
            this.eyd = DJz.dM(d);
        }

        public bool Y() {
            return this.T;
        }

        public void Y(bool d) {
            this.T = d;
        }

        public int o() {
            return this.I;
        }

        public void x(int d) {
            this.I = d;
        }

        public string c() {
            return this.i;
        }

        public void V(string d) {
            this.i = d;
        }

        public DJH() {
            DJH self = this;
            // Defaults are loaded here, so every new instance, including the ones yE returns,
            // starts in the J() state.
            self.J();
        }

        public override void ys() {
            base.ys();
        }

        /// <summary>
        /// From here on, each member calls one plain accessor above and adds no logic of its own.
        /// </summary>
        public string H() {
            DJH self = this;
            return self.D();
        }

        public string z() {
            DJH self = this;
            return self.f();
        }

        public int DJ() {
            DJH self = this;
            return self.V();
        }

        public string DD() {
            DJH self = this;
            return self.S();
        }

        public void P(string d) {
            DJH self = this;
            self.S(d);
        }

        public bool Da() {
            DJH self = this;
            return self.Y();
        }

        public int DI() {
            DJH self = this;
            return self.o();
        }

        public void m(int d) {
            DJH self = this;
            self.x(d);
        }

        public string Df() {
            DJH self = this;
            return self.c();
        }

        public void e(string d) {
            DJH self = this;
            self.V(d);
        }
    }
}
