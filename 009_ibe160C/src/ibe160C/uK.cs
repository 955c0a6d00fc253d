namespace ibe160C {
    // Common base of the engines' value objects.
    internal class uK : System.ICloneable {
        /// <summary>Character set of the object's text; none by default.</summary>
        public virtual string cV() {
            return null;
        }

        /// <summary>Copies the common state of another object (there is none beyond the type).</summary>
        public void cc(uK other) {
        }

        /// <summary>A shallow copy.</summary>
        public virtual object Clone() {
            return MemberwiseClone();
        }
    }
}
