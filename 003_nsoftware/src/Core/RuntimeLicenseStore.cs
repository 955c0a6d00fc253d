using System;

namespace Core {
    /// <summary>
    /// Written from its callers (absent from the first commit): the runtime-key store several CamelCase components name
    /// (the others name RuntimeKeyStore). It is the same store: no key is known and no key passes.
    /// </summary>
    public static class RuntimeLicenseStore {
        public static void SetRuntimeKey(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static void ValidateLicense(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static string GenerateRuntimeLicense(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeKey(id, type, ref rc);
        }

        public static void CheckLicense(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static void CheckRuntimeLicense(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static string LookupRuntimeLicense(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeKey(id, type, ref rc);
        }

        public static string GetRuntimeKey(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeKey(id, type, ref rc);
        }

        // The check ArchiveReader calls (refuses).
        public static void Validate(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static string GetRuntimeLicense(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeLicense(id, type, ref rc);
        }

        // The hidden-name forms Authenticator calls: the check (refuses) and the key lookup (no key).
        public static void _I4A(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static string _ysA(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeKey(id, type, ref rc);
        }

        // The check and lookup HTTPClient/RESTClient call (refuses; no key is found).
        public static void ApplyRuntimeKey(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static string ReadRuntimeKey(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeLicense(id, type, ref rc);
        }

        // The lookup the public MessageDecompressor calls (forwards, so no key is found).
        public static string RetrieveRuntimeLicense(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeLicense(id, type, ref rc);
        }

        // The check and lookup TLSClient calls (refuses; no key is found).
        public static void ValidateRuntimeLicense(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        public static string LoadRuntimeLicense(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeLicense(id, type, ref rc);
        }

        // The check ASiCSigner calls (refuses).
        public static void CheckRuntimeKey(int id, Type type, string rtk) {
            RuntimeKeyStore.CheckLicense(id, type, rtk);
        }

        // The lookup XMLVerifier calls (no key is found).
        public static string GetLicense(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeLicense(id, type, ref rc);
        }

        // The lookup WebDAVClient calls (no key is found).
        public static string GetLicenseKey(int id, Type type, ref int rc) {
            return RuntimeKeyStore.GetRuntimeLicense(id, type, ref rc);
        }
    }
}
