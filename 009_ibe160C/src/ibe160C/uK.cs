namespace ibe160C {
    // Common base of the engines' value objects.
    internal class uK {
        /// <summary>Character set of the object's text; none by default.</summary>
        public virtual string cV() {
            return null;
        }
    }
}
