using System;
using System.ComponentModel;

namespace Core {
    /// <summary>
    /// Runtime licence keys of the components. No key store is available here, so no key is
    /// known and no key passes: CheckLicense refuses every key, the way a bad key is refused.
    /// </summary>
    public static class RuntimeKeyStore {
        public static void CheckLicense(int id, Type type, string rtk) {
            throw new LicenseException(type, null, "The runtime license key for " + type.Name + " is not valid.");
        }

        public static void CheckRuntimeKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static void ValidateKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The check RESTClient calls (refuses).
        public static void ValidateLicense(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The key lookup PGPKeyManager's RuntimeLicense getter calls (no key).
        public static string DeriveKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        public static string RetrieveKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        public static string GetRuntimeLicense(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The hidden-name forms UserManager calls: the check (refuses) and the key lookup (no key).
        public static void _I4A(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static string _ysA(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The stored-key lookup SSHKeyManager's RuntimeLicense getter calls: no key store, so no key.
        public static string LoadRuntimeKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The check MailWriter/MailReader call (refuses).
        public static void ValidateRuntimeKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The key registration MailReader calls: the key is checked first, and refused.
        public static void RegisterRuntimeKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The key registration MessageTimestampVerifier calls: the key is checked first, and refused.
        public static void RegisterKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The check and the key lookup ArchiveWriter calls (refuses; no key).
        public static void Validate(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static string Retrieve(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The stored-key lookup Utils' RuntimeLicense getter calls: no key store, so no key.
        public static string GetKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The deferred check-in TLSServer calls (refuses) and its stored-key lookup (no key).
        public static void CheckIn(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static string GetLicensedRuntimeKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The deferred check DTLSClient calls before its first operation and the eager one DTLSServer calls (both refuse).
        public static void SetRuntimeKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static void Verify(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The check RESTServer calls (refuses) and the key its RuntimeLicense reads (none).
        public static void CheckKey(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static string ReadKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The key HTTPServer's RuntimeLicense reads (none).
        public static string ReadRuntimeKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The key JAdESSigner's RuntimeLicense reads (none).
        public static string LoadKey(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The key SFTPServer's RuntimeLicense reads (none).
        public static string GetLicense(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        // The check and the key lookup KMIPClient calls (refuses / no key).
        public static void CheckRuntimeLicense(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        // The check KMIPServer calls (refuses).
        public static void ValidateRuntimeLicense(int id, Type type, string rtk) {
            CheckLicense(id, type, rtk);
        }

        public static string FindRuntimeLicense(int id, Type type, ref int rc) {
            return GetRuntimeKey(id, type, ref rc);
        }

        public static string GetRuntimeKey(int id, Type type, ref int rc) {
            rc = -1;
            return "";
        }
    }
}
