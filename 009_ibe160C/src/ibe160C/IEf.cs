namespace ibe160C {
    // A trust service provider of a trusted list (IEv): its name, trade name, address and services.
    internal sealed class IEf {
        private string name = "", tradeName = "", address = "";
        private EngineArrayList services = new EngineArrayList();

        public void A(string value) { name = value ?? ""; }
        public void w(string value) { tradeName = value ?? ""; }
        public void m(string value) { address = value ?? ""; }
        public void d(IEA service) { services.Add(service); }
    }
}
