namespace ibe160C {
    // Events the POP3 client (Pop3ClientEngine) raises on its owner.
    internal interface Pg {
        void FireHeader(string field, string value);
        void FirePITrail(int direction, string text);
    }
}
