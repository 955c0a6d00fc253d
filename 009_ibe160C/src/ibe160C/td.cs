namespace ibe160C {
    // Stands in for the outside crypto provider (the Windows crypto API that tO turns to when the
    // built-in security code is switched off or the key is an EC key). That API cannot be had here,
    // so each operation fails the way tO reports an unavailable crypto API.
    internal sealed class td {
        private tO owner;

        public td(tO owner) {
            this.owner = owner;
        }

        private static void Unavailable() {
            throw new EdiEngineException(204, "The outside crypto API is not available here; use the internal security API (UseInternalSecurityAPI=true).");
        }

        /// <summary>Starts an operation.</summary>
        public void o() { Unavailable(); }

        /// <summary>Ends an operation.</summary>
        public void x() { }

        public void T(EngineStream input, EngineStream output, EngineArrayList headers, EngineArrayList parameters) { Unavailable(); }
        public void b(EngineStream input, EngineStream output, EngineArrayList headers, EngineArrayList parameters) { Unavailable(); }
        public void u(EngineStream input, EngineStream output, EngineArrayList headers, EngineArrayList parameters) { Unavailable(); }
        public void C(EngineStream input, EngineStream output, EngineArrayList headers, EngineArrayList parameters) { Unavailable(); }
        public void m(EngineStream input, EngineStream output, EngineArrayList headers, EngineArrayList parameters) { Unavailable(); }
        public void P(EngineStream input, EngineStream output, EngineArrayList headers, EngineArrayList parameters) { Unavailable(); }
    }
}
