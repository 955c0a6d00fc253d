namespace ibe160C {
    // Licence context the components install for a LicenseManager.Validate call under a web host.
    internal sealed class f : System.ComponentModel.LicenseContext {
        public override System.ComponentModel.LicenseUsageMode UsageMode {
            get { return System.ComponentModel.LicenseUsageMode.Runtime; }
        }
    }
}
