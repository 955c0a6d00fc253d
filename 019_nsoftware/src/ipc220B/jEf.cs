/*
 * Abstract base giving shallow cloning and overridable hooks; Equals and GetHashCode simply defer
 * to jAi.
 */
namespace ipc220B {
    using System;
    abstract class jEf : jAi, ICloneable {
        public virtual object Clone() {
            // Shallow copy: reference fields stay shared with the clone.
            return MemberwiseClone();
        }
        public override bool Equals(Object c) {
            return base.Equals(c);
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        public virtual String ol() {
            return null;
        }
        public virtual void wP(jEf c) {
        }
    }
}
