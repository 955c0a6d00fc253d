namespace ibe160C {
    // Events the SMTP client (Yv) raises on its owner.
    internal interface Pg {
        void FirePITrail(int direction, string text);
    }
}
