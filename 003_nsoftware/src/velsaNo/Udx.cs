/*
 * Holds a group of settings whose defaults are a version string "2.0", fqo of 2, fqr of -1, and
 * empty strings and zero elsewhere, together with two owned UdL identifiers, i and a. Both
 * identifiers are exposed as flat strings. PO copies another instance's values into this one, and
 * ha releases the two identifiers before the base cleanup.
 */
namespace velsaNo {
    public class Udx : ZS {
        protected internal string fqn;
        protected internal string p;
        protected internal bool t;
        protected internal int fqo;
        protected internal string L;
        protected internal string G;
        protected internal string fqp;
        protected internal string fqq;
        protected internal int e;
        protected internal UdL i;
        protected internal UdL a;
        protected internal int fqr;

        public override ZS hd() => new Udx();

        public void j() {
            fqn = "2.0";
            t = false;
            L = "";
            fqp = "";
            fqq = "";
            p = "";
            G = "";
            e = 0;
            fqr = -1;
            // a and i must already exist here, because j resets them in place instead of replacing
            // them.
            a.T();
            i.T();
            fqo = 2;
        }

        /// <summary>
        /// The two identifiers are copied into this instance's own UdL objects through their PO, so
        /// objects callers got from am and aL stay attached to this instance.
        /// </summary>
        public override void PO(ZS source) {
            if (!(source is Udx)) ZG.bP();
            fqn = (source as Udx).aR();
            t = (source as Udx).aO();
            L = (source as Udx).ag();
            fqp = (source as Udx).ax();
            fqq = (source as Udx).aN();
            p = (source as Udx).ad();
            G = (source as Udx).aV();
            a.PO(((Udx)source).a);
            i.PO(((Udx)source).i);
            e = (source as Udx).aQ();
        }

        public string N() => fqn;
        public void X(string value) => fqn = value;

        public string R() => p;
        public void m(string value) => p = value;

        public bool g() => t;
        public void E(bool value) => t = value;

        public int Q() => fqo;
        public void D(int value) => fqo = value;

        public string V() => L;
        public void g(string value) => L = value;

        public string B() => G;
        public void H(string value) => G = value;

        public string m() => fqp;
        public void T(string value) => fqp = value;

        public string ai() => fqq;
        public void j(string value) => fqq = value;

        public int aa() => e;
        public void o(int value) => e = value;

        /// <summary>
        /// Reading uses UdL.ToString. Writing hands the string and this same UdL object to
        /// Udy.eA.j().V, so the object is filled in place rather than replaced.
        /// </summary>
        public string at() => i.ToString();
        public void K(string value) => Udy.eA.j().V(value, i);

        public string aj() => a.ToString();
        public void V(string value) => Udy.eA.j().V(value, a);

        public int ak() => fqr;
        public void z(int value) => fqr = value;

        /// <summary>
        /// i and a are created before j runs, because j calls T on both.
        /// </summary>
        public Udx() {
            Udx self = this;
            i = new UdL();
            a = new UdL();
            self.j();
        }

        /// <summary>
        /// Each identifier goes to ZG.I by reference, and the field takes back whatever it returns,
        /// before base.ha runs.
        /// </summary>
        public override void ha() {
            object temp = i;
            ZG.I(ref temp);
            i = (UdL)temp;
            temp = a;
            ZG.I(ref temp);
            a = (UdL)temp;
            base.ha();
        }

        /// <summary>
        /// These second-level accessors forward to the pairs above; for example, aR reads the
        /// version through N and mn writes it through X.
        /// </summary>
        public bool aO() {
            Udx self = this;
            return self.g();
        }
        public void mX(bool value) {
            Udx self = this;
            self.E(value);
        }
        public int ay() {
            Udx self = this;
            return self.Q();
        }
        public void mm(int value) {
            Udx self = this;
            self.D(value);
        }
        public string aN() {
            Udx self = this;
            return self.ai();
        }
        public void mq(string value) {
            Udx self = this;
            self.j(value);
        }
        public string aR() {
            Udx self = this;
            return self.N();
        }
        public void mn(string value) {
            Udx self = this;
            self.X(value);
        }
        public string ad() {
            Udx self = this;
            return self.R();
        }
        public void mE(string value) {
            Udx self = this;
            self.m(value);
        }
        public string ag() {
            Udx self = this;
            return self.V();
        }
        public void mr(string value) {
            Udx self = this;
            self.g(value);
        }
        public int aQ() {
            Udx self = this;
            return self.aa();
        }
        public void mP(int value) {
            Udx self = this;
            self.o(value);
        }
        public string aV() {
            Udx self = this;
            return self.B();
        }
        public void mb(string value) {
            Udx self = this;
            self.H(value);
        }
        public string ax() {
            Udx self = this;
            return self.m();
        }
        public void mD(string value) {
            Udx self = this;
            self.T(value);
        }
        public int aB() {
            Udx self = this;
            return self.ak();
        }
        /// <summary>
        /// Returns the owned UdL itself, so changes made through it show up in this instance.
        /// </summary>
        public UdL am() => i;
        public UdL aL() => a;
    }
}
