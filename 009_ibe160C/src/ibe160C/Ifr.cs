namespace ibe160C {
    // Events the WS-Security engine (IEK) raises on its owner.
    internal interface Ifr {
        void cc(string issuer, string serialNumber, string subjectKeyIdentifier, string keyIdentifier);
        void cE(string name, string[] values, string type, bool[] accept);
        void cN(string issuer, string serialNumber, string keyIdentifier);
        void Eh(string logType, string message);
    }
}
