/*
 * Holds seven settings, four strings and three booleans, in protected fields, each with a plain
 * getter and setter. SpecialName methods forward to these, giving every field a second getter and
 * the four string fields a second setter. Through the zs base, Lj gives a new instance with empty
 * strings and false flags, and ko overwrites all seven fields from another QTO by reading through
 * the forwarding getters.
 */
namespace sbx220w {
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// User profile parameters.
    /// </summary>
    public class QTO : zs {
        
        protected internal string q;
        
        protected internal string ffh;
        
        protected internal string s;
        
        protected internal bool w;
        
        protected internal string o;
        
        protected internal bool e;
        
        protected internal bool H;
        
        /// <summary>
        /// Strings start empty rather than null and all three flags start false; ko from a fresh
        /// instance restores exactly this state.
        /// </summary>
        public QTO() {
            q = "";
            ffh = "";
            s = "";
            w = false;
            o = "";
            e = false;
            H = false;
        }
        
        /// <summary>
        /// Creates a new empty instance.
        /// </summary>
        public override zs Lj() {
            return new QTO();
        }
        
        /// <summary>
        /// Copies all values from the specified instance.
        /// </summary>
        public override void ko(zs a) {
            // Any argument that is not a QTO, including null, leads to zE.Y(); the casts below
            // need a QTO.
            if (!(a is QTO)) {
                zE.Y();
            }
            // Getters map to fields as DP to q, DG to ffh, DA to s, Dm to w, Du to o, Dy to e and
            // Do to H, each through one forwarding step, e.g. Dy calls De, which returns e.
            q = ((QTO)(a)).DP();
            ffh = ((QTO)(a)).DG();
            s = ((QTO)(a)).DA();
            w = ((QTO)(a)).Dm();
            o = ((QTO)(a)).Du();
            e = ((QTO)(a)).Dy();
            H = ((QTO)(a)).Do();
        }
        
        public string DX() {
            return q;
        }
        
        public void O(string a) {
            q = a;
        }
        
        public string Dv() {
            return ffh;
        }
        
        public void Y(string a) {
            ffh = a;
        }
        
        public string DT() {
            return s;
        }
        
        public void d(string a) {
            s = a;
        }
        
        public bool Dh() {
            return w;
        }
        
        public void x(bool a) {
            w = a;
        }
        
        /// <summary>
        /// Ds reads and C writes the flag stored in field H; Do forwards to Ds, and ko fills H from
        /// the source's Do.
        /// </summary>
        public bool Ds() {
            return H;
        }
        
        public void C(bool a) {
            H = a;
        }
        
        public string Dw() {
            return o;
        }
        
        /// <summary>
        /// Setter for field o; its SpecialName counterpart n forwards here.
        /// </summary>
        public void b(string a) {
            o = a;
        }
        
        public bool De() {
            return e;
        }
        
        public void U(bool a) {
            e = a;
        }
        
        public override void Lu() {
            base.Lu();
        }
        
        [SpecialName()]
        public string DP() {
            return DX();
        }
        
        [SpecialName()]
        public void J(string a) {
            O(a);
        }
        
        [SpecialName()]
        public string DG() {
            return Dv();
        }
        
        [SpecialName()]
        public void l(string a) {
            Y(a);
        }
        
        [SpecialName()]
        public string DA() {
            return DT();
        }
        
        [SpecialName()]
        public void p(string a) {
            d(a);
        }
        
        [SpecialName()]
        public bool Dm() {
            return Dh();
        }
        
        [SpecialName()]
        public bool Do() {
            return Ds();
        }
        
        [SpecialName()]
        public string Du() {
            return Dw();
        }
        
        [SpecialName()]
        public void n(string a) {
            b(a);
        }
        
        [SpecialName()]
        public bool Dy() {
            return De();
        }
    }
}
