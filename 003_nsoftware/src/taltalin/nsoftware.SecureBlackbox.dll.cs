namespace taltalin {
    /// <summary>
    /// Pairs one Dro with one Drn, both set by the constructor.
    /// </summary>
    internal sealed class ComponentPair {
        protected Dro First;
        protected Drn Second;
        /// <summary>
        /// Stores both arguments as given, without null checks.
        /// </summary>
        public ComponentPair(Dro first, Drn second) {
            this.First = first;
            Second = second;
        }
    }
}
