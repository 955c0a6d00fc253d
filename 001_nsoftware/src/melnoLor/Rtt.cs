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
        /// MemberwiseClone makes a shallow copy, so the clone refers to the same four Rop objects
        /// as this instance rather than to new ones.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
