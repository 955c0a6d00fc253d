namespace ibe160C {
    // Owner of a message logger (Ivd): fills in log names and takes logged data.
    internal interface Ifn {
        bool Eg(TextBuilder output, string name);
        void Eh(string logType, byte[] data);
    }
}
