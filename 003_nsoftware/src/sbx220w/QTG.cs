/*
 * Holds five values, four strings and one integer, in protected fields, each with a plain getter
 * and setter. Every field also has a SpecialName getter that forwards to its plain getter, and
 * three fields have a forwarding setter as well. Through the zs base, Lj yields a fresh empty
 * instance and ko copies another QTG's fields by reading them through the forwarding getters.
 * Strings start empty and the integer starts at zero, so copying from a fresh instance clears this
 * one.
 */
namespace sbx220w {
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// Represents an authentication attempt result.
    /// </summary>
    public class QTG : zs {
        
        protected internal string y;
        
        protected internal string Q;
        
        protected internal int X;
        
        protected internal string n;
        
        protected internal string ffi;
        
        /// <summary>
        /// Strings are set to empty rather than left null, so getters on a new instance return
        /// empty text; X keeps the int default of zero.
        /// </summary>
        public QTG() {
            y = "";
            Q = "";
            this.n = "";
            ffi = "";
        }
        
        /// <summary>
        /// Creates a new empty instance.
        /// </summary>
        public override zs Lj() {
            return new QTG();
        }
        
        /// <summary>
        /// Copies all values from the specified instance.
        /// </summary>
        public override void ko(zs a) {
            // Any argument that is not a QTG, including null, leads to zE.Y(); the casts that
            // follow depend on the argument being a QTG.
            if (!(a is QTG)) {
                zE.Y();
            }
            // Each value is read through a two-step chain, e.g. W calls O, which returns y, so the
            // copy takes the source's current field values.
            y = ((QTG)(a)).W();
            Q = ((QTG)(a)).x();
            X = ((QTG)(a)).Y();
            n = ((QTG)(a)).V();
            ffi = ((QTG)(a)).l();
        }
        
        public string O() {
            return y;
        }
        
        public void IB(string a) {
            y = a;
        }
        
        public string H() {
            return Q;
        }
        
        public void IN(string a) {
            Q = a;
        }
        
        public int S() {
            return X;
        }
        
        public void IX(int a) {
            X = a;
        }
        
        public string U() {
            return this.n;
        }
        
        public void Iv(string a) {
            this.n = a;
        }
        
        public string M() {
            return ffi;
        }
        
        public void IT(string a) {
            ffi = a;
        }
        
        public override void Lu() {
            base.Lu();
        }
        
        [SpecialName()]
        public string W() {
            return O();
        }
        
        [SpecialName()]
        public void Ih(string a) {
            IB(a);
        }
        
        [SpecialName()]
        public string x() {
            return H();
        }
        
        [SpecialName()]
        public int Y() {
            return S();
        }
        
        [SpecialName()]
        public string V() {
            return U();
        }
        
        [SpecialName()]
        public void Is(string a) {
            Iv(a);
        }
        
        [SpecialName()]
        public string l() {
            return M();
        }
        
        [SpecialName()]
        public void Iw(string a) {
            IT(a);
        }
    }
}
