using System;

namespace melnoLor
{
    /// <summary>
    /// Describes one component property: its name, the names of its setter and getter routines, and
    /// its value type, each held in its own Rop.
    /// </summary>
    internal sealed class Rtt : ICloneable
    {
        // field members
        private Rop propName = new Rop();    // prop name
        private Rop setterName = new Rop();  // setter proc name
        private Rop getterName = new Rop();  // getter proc name
        private Rop returnType = new Rop();  // return type

        // public methods
        public Rtt()
        {
        }
        public Rtt(string name, string setter, string getter, string type)
        {
            this.propName.H(name);
            this.setterName.H(setter);
            this.getterName.H(getter);
            this.returnType.H(type);
        }

        // property methods
        public string L()
        {
            return this.propName.F();
        }
        public void q(string value)
        {
            this.propName.H(value);
        }
        public string a()
        {
            return setterName.F();
        }
        public void Y(string value)
        {
            setterName.H(value);
        }
        public string U()
        {
            return getterName.F();
        }
        public void w(string value)
        {
            getterName.H(value);
        }
        public string X()
        {
            return returnType.F();
        }
        public void k(string value)
        {
            returnType.H(value);
        }
        /// <summary>
        /// Makes a copy with its own four Rop objects holding the same values as this instance,
        /// so the clone does not share them with this instance.
        /// </summary>
        public Object Clone()
        {
            return new Rtt(this.L(), this.a(), this.U(), this.X());
        }
    }
}
