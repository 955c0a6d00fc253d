namespace ibe160C {
    // Runtime-licence check of the components (product id, component type, runtime key). No key is
    // issued here, so every key is refused and no development licence is found.
    internal sealed class n {
        /// <summary>Checks a runtime key; refuses every key.</summary>
        public static void s(int product, System.Type type, string key) {
            throw new System.ComponentModel.LicenseException(type, null,
                "The runtime license key for " + (type == null ? "this component" : type.Name) + " is invalid.");
        }

        /// <summary>Looks up the installed development licence; there is none.</summary>
        public static string E(int product, System.Type type, ref int flags) {
            flags = 0;
            return null;
        }
    }
}
