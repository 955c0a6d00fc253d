namespace ibe160C {
    // Events the S/MIME code raises on the engine that drives it.
    internal interface Kt {
        void ch(string name, string value, string detail);
        void cY(string name, string value);
        void FireError(int code, string description);
    }
}
