namespace ibe160C {
    // Events the profile store engine (IEC) raises on its owner.
    internal interface IJI {
        void FireError(int errorCode, string description);
        void FirePartner(string name, string value);
        void FirePartnerDirectory(string name, string[] directory);
        void FireProperty(string name, string value);
    }
}
