/*
 * Provides static lookups and constants shared by the handshake code. It holds byte-array
 * concatenation and a mapping from alert codes to names. It also maps signature scheme names to
 * ids and back, and scheme ids to hash names. Group names map to ids and back, and ids map to
 * sizes. The public static fields are byte-string labels that UKj reads in Pu and U, plus further
 * labels and fixed arrays. Lookups from a name, and from a scheme id to a hash name, throw XUZ for
 * unknown input. The reverse name lookups return a fallback string instead.
 */
using System.Security.Cryptography;

using nsoftware.IPWorks;
namespace ipw240T {
    internal sealed class UKo {
        /// <summary>
        /// When either argument is empty, the other array itself is returned rather than a copy, so
        /// the caller may share it. Only when both are non-empty is a new array allocated.
        /// </summary>
        internal static byte[] b(byte[] a, byte[] c) {
            if (c.Length == 0) return a; else if (a.Length == 0) return c; else {
            byte[] d = new byte[a.Length + c.Length];
            XXY.w(a, 0, d, 0, a.Length);
            XXY.w(c, 0, d, a.Length, c.Length);
            return d;
        }
        }
        /// <summary>
        /// Always allocates a new array of the combined length, even when all three inputs are
        /// empty; a null argument throws on .Length.
        /// </summary>
        internal static byte[] o(byte[] a, byte[] c, byte[] d) {
            byte[] f = new byte[a.Length + c.Length + d.Length];
            XXY.w(a, 0, f, 0, a.Length);
            XXY.w(c, 0, f, a.Length, c.Length);
            XXY.w(d, 0, f, a.Length + c.Length, d.Length);
            return f;
        }
        internal static string g(int a, bool c) {
            // == binds tighter than &, so this tests (a == 1) & c; both sides are evaluated. Code
            // 1 with c false reaches the switch, finds no case 1 and gets the fallback name.
            if (1 == a & c) {
                return "ENDOFEARLYDATA";
            } else {
                switch (a) {
                case 0:
                    return "CLOSE_NOTIFY";
                case 10:
                    return "UNEXPECTED_MESSAGE";
                case 20:
                    return "BAD_RECORD_MAC";
                case 21:
                    return "DECRYPTION_FAILED";
                case 22:
                    return "RECORD_OVERFLOW";
                case 30:
                    return "DECOMPRESSION_FAILURE";
                case 40:
                    return "HANDSHAKE_FAILURE";
                case 41:
                    return "NO_CERTIFICATE_RESERVED";
                case 42:
                    return "BAD_CERTIFICATE";
                case 43:
                    return "UNSUPPORTED_CERTIFICATE";
                case 44:
                    return "CERTIFICATE_REVOKED";
                case 45:
                    return "CERTIFICATE_EXPIRED";
                case 46:
                    return "CERTIFICATE_UNKNOWN";
                case 47:
                    return "ILLEGAL_PARAMETER";
                case 48:
                    return "UNKNOWN_CA";
                case 49:
                    return "ACCESS_DENIED";
                case 50:
                    return "DECODE_ERROR";
                case 51:
                    return "DECRYPT_ERROR";
                case 60:
                    return "EXPORT_RESTRICTION_RESERVED";
                case 70:
                    return "PROTOCOL_VERSION";
                case 71:
                    return "INSUFFICIENT_SECURITY";
                case 80:
                    return "INTERNAL_ERROR";
                case 90:
                    return "USER_CANCELED";
                case 100:
                    return "NO_RENEGOTIATION";
                case 109:
                    return "MISSING_EXTENSION";
                case 110:
                    return "UNSUPPORTED_EXTENSION";
                case 111:
                    return "CERTIFICATE_UNOBTAINABLE_RESERVED";
                case 112:
                    return "UNRECOGNIZED NAME";
                case 113:
                    return "BAD_CERTIFICATE_STATUS_RESPONSE";
                case 114:
                    return "BAD_CERTIFICATE_HASH_VALUE_RESERVED";
                case 115:
                    return "UNKNOWN_PSK_IDENTITY";
                case 116:
                    return "CERTIFICATE_REQUIRED";
                case 120:
                    return "NO_APPLICATION_PROTOCOL";
                }
                // Any code without a case, e.g. 5, gets this fallback name; the method never
                // throws.
                return "UNKOWN_ALERT";
            }
        }
        internal static bool w(byte a) {
            // True exactly for 20, 21, 22 and 23; 19 and 24 give false.
            if (a >= 20 && !(a > 23)) return true; else return false;
        }
        internal static int i(string a) {
            // Names are compared with XUq.Am in the order listed. The first match wins, and an
            // unmatched name throws XUZ rather than returning a default.
            if (XUq.Am(a, "rsa_pkcs1_sha256")) {
                return 1025;
            } else if (XUq.Am(a, "rsa_pkcs1_sha384")) {
                return 1281;
            } else if (XUq.Am(a, "rsa_pkcs1_sha512")) {
                return 1537;
            } else if (XUq.Am(a, "ecdsa_secp256r1_sha256")) {
                return 1027;
            } else if (XUq.Am(a, "ecdsa_secp384r1_sha384")) {
                return 1283;
            } else if (XUq.Am(a, "ecdsa_secp521r1_sha512")) {
                return 1539;
            } else if (XUq.Am(a, "rsa_pss_sha256")) {
                return 2052;
            } else if (XUq.Am(a, "rsa_pss_sha384")) {
                return 2053;
            } else if (XUq.Am(a, "rsa_pss_sha512")) {
                return 2054;
            } else if (XUq.Am(a, "ed25519")) {
                return 2055;
            } else if (XUq.Am(a, "ed448")) {
                return 2056;
            } else {
                throw new XUZ("Not supported signature scheme:" + a);
            }
        }
        /// <summary>
        /// Inverse of i for the eleven ids it produces; any other id is returned as its decimal
        /// text, e.g. 2057 gives "2057", without throwing.
        /// </summary>
        internal static string N(int a) {
            if (a == 1025) {
                return "rsa_pkcs1_sha256";
            } else if (a == 1281) {
                return "rsa_pkcs1_sha384";
            } else if (a == 1537) {
                return "rsa_pkcs1_sha512";
            } else if (a == 1027) {
                return "ecdsa_secp256r1_sha256";
            } else if (a == 1283) {
                return "ecdsa_secp384r1_sha384";
            } else if (a == 1539) {
                return "ecdsa_secp521r1_sha512";
            } else if (a == 2052) {
                return "rsa_pss_sha256";
            } else if (a == 2053) {
                return "rsa_pss_sha384";
            } else if (a == 2054) {
                return "rsa_pss_sha512";
            } else if (a == 2055) {
                return "ed25519";
            } else if (a == 2056) {
                return "ed448";
            } else {
                return a + "";
            }
        }
        internal static string A(int a) {
            string c = "";
            // Maps a scheme id to the hash name passed to ILw.w, as in UKj.Pu and S. 2057 to 2059
            // share hashes with 2052 to 2054 although neither i nor N knows them. 513 and 515 both
            // give SHA1.
            switch (a) {
            case 1025:
                c = "SHA256";
                break;
            case 1281:
                c = "SHA384";
                break;
            case 1537:
                c = "SHA512";
                break;
            case 1027:
                c = "SHA256";
                break;
            case 1283:
                c = "SHA384";
                break;
            case 1539:
                c = "SHA512";
                break;
            case 2052:
            case 2057:
                c = "SHA256";
                break;
            case 2053:
            case 2058:
                c = "SHA384";
                break;
            case 2054:
            case 2059:
                c = "SHA512";
                break;
            // The ed schemes get an empty name, so UKj.Pu checks for 2055 and 2056 before calling
            // here and skips hashing.
            case 2055:
            case 2056:
                c = "";
                break;
            case 513:
                c = "SHA1";
                break;
            case 515:
                c = "SHA1";
                break;
            default:
                // Unknown ids throw, so a scheme id UKj.S or Pu has not validated makes signing
                // fail here.
                throw new XUZ("Unknown signature scheme:" + a);
            }
            return c;
        }
        internal static int l(string a) {
            // Same lookup style as i: XUq.Am comparisons in order, with an unmatched name throwing
            // XUZ.
            if (XUq.Am(a, "ffdhe_2048")) {
                return 256;
            } else if (XUq.Am(a, "ffdhe_3072")) {
                return 257;
            } else if (XUq.Am(a, "ffdhe_4096")) {
                return 258;
            } else if (XUq.Am(a, "ffdhe_6144")) {
                return 259;
            } else if (XUq.Am(a, "ffdhe_8192")) {
                return 260;
            } else if (XUq.Am(a, "ecdhe_secp256r1")) {
                return 23;
            } else if (XUq.Am(a, "ecdhe_secp384r1")) {
                return 24;
            } else if (XUq.Am(a, "ecdhe_secp521r1")) {
                return 25;
            } else if (XUq.Am(a, "ecdhe_x25519")) {
                return 29;
            } else if (XUq.Am(a, "ecdhe_x448")) {
                return 30;
            } else {
                throw new XUZ("Not supported group:" + a);
            }
        }
        /// <summary>
        /// Unlike l, an unknown id does not throw but returns a message string containing the id,
        /// e.g. 31 gives "Unknown group name for id: 31".
        /// </summary>
        internal static string m(int a) {
            if (a == 256) {
                return "ffdhe_2048";
            } else if (a == 257) {
                return "ffdhe_3072";
            } else if (a == 258) {
                return "ffdhe_4096";
            } else if (a == 259) {
                return "ffdhe_6144";
            } else if (a == 260) {
                return "ffdhe_8192";
            } else if (a == 23) {
                return "ecdhe_secp256r1";
            } else if (a == 24) {
                return "ecdhe_secp384r1";
            } else if (a == 25) {
                return "ecdhe_secp521r1";
            } else if (a == 29) {
                return "ecdhe_x25519";
            } else if (a == 30) {
                return "ecdhe_x448";
            } else {
                return "Unknown group name for id: " + a;
            }
        }
        /// <summary>
        /// Returns the size for the ffdhe and secp groups, e.g. 25 gives 521. 29 and 30 are
        /// accepted by l and named by m but throw here.
        /// </summary>
        internal static int V(int a) {
            if (a == 256) {
                return 2048;
            } else if (a == 257) {
                return 3072;
            } else if (a == 258) {
                return 4096;
            } else if (a == 259) {
                return 6144;
            } else if (a == 260) {
                return 8192;
            } else if (a == 23) {
                return 256;
            } else if (a == 24) {
                return 384;
            } else if (a == 25) {
                return 521;
            } else {
                throw new XUZ("Not supported gid:" + a);
            }
        }
        /// <summary>
        /// Built with XUq.bA, unlike the labels below, which all use XUq.by.
        /// </summary>
        public static byte[] vfw = XUq.bA("*");
        public static byte[] h = XUq.by("master secret");
        public static byte[] vfx = XUq.by("extended master secret");
        public static byte[] O = XUq.by("client finished");
        public static byte[] vfy = XUq.by("server finished");
        public static byte[] R = XUq.by("key expansion");
        public static byte[] U = XUq.by("client write key");
        public static byte[] vfz = XUq.by("server write key");
        public static byte[] vga = XUq.by("IV block");
        /// <summary>
        /// S and vgb are the labels UKj.U returns when F() holds; O and vfy are used otherwise.
        /// </summary>
        public static byte[] S = XUq.by("CLNT");
        public static byte[] vgb = XUq.by("SRVR");
        public static uint vgc = 0;
        public static uint vgd = 2148204801;
        public static uint r = 2148204809;

        public static byte[] t = XUq.by("external psk binder key");
        public static byte[] D = XUq.by("resumption psk binder key");
        public static byte[] J = XUq.by("client early traffic secret");
        public static byte[] F = XUq.by("early exporter master secret");
        public static byte[] vge = XUq.by("exporter master secret");
        public static byte[] C = XUq.by("resumption master secret");

        public static byte[] vgf = XUq.by("finished");

        /// <summary>
        /// K and Y are the context strings UKj.Pu places after the 64 padding bytes: Y when c
        /// equals u, K otherwise.
        /// </summary>
        public static byte[] K = XUq.by("TLS 1.3, server CertificateVerify");
        public static byte[] Y = XUq.by("TLS 1.3, client CertificateVerify");
        public static byte[] Q = XUq.by("c hs traffic");
        public static byte[] X = XUq.by("s hs traffic");

        public static byte[] vgg = XUq.by("c ap traffic");
        public static byte[] p = XUq.by("s ap traffic");
        public static byte[] e = XUq.by("derived");
        public static byte[] z = XUq.by("resumption");
        public static byte[] hN = XUq.by("res binder");
        public static byte[] hh = XUq.by("res master");
        /// <summary>
        /// Empty label produced through XUq.by, kept separate from the literal empty array hR.
        /// </summary>
        public static byte[] hl = XUq.by("");
        /// <summary>
        /// hO and hm are eight-byte arrays that differ only in their last byte, 1 versus 0.
        /// </summary>
        public static byte[] hO = new byte[] {68, 79, 87, 78, 71, 82, 68, 1};
        public static byte[] hm = new byte[] {68, 79, 87, 78, 71, 82, 68, 0};
        public static byte[] hR = new byte[] { };
    }
}
