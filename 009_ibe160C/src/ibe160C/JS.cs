namespace ibe160C {
    // TLS events a component receives from its engine.
    internal interface JS {
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
