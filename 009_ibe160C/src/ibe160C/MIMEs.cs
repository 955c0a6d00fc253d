/*
 * Maps cipher and digest algorithm names to dotted object identifiers and back through one static
 * table, and declares three sealed exception types that only pass an error code, a message and,
 * for two of them, an inner exception on to EdiEngineException. Both lookups scan the table from
 * the start and return the first match. When several names share an OID, the reverse lookup yields
 * the earliest name listed. Null, empty or unmatched input comes back unchanged.
 */
using System;

namespace ibe160C {
	internal sealed class AlgorithmOID {
        public string Identifier = "";
        public string OID = "";

        public AlgorithmOID(String ident, String oid) {
            Identifier = ident;
            OID = oid;
            }

        /// <summary>
        /// The match uses string.Equals, which is ordinal and case-sensitive. For example "SHA-256"
        /// and "SHA256" both give "2.16.840.1.101.3.4.2.1", while "sha256" matches nothing and is
        /// returned as given.
        /// </summary>
        static internal string ConvertIDtoOID(String ident) {

            if (ident == null || ident.Length <= 0) return ident;
            for (int i = 0; i < OIDs.Length; i++) {
                if (ident.Equals(OIDs[i].Identifier))
                    return OIDs[i].OID;
                }
            return ident;
            }

        /// <summary>
        /// Because the scan stops at the first hit, "1.2.840.113549.3.2" maps back to "RC2" and
        /// never to an RC2CBC alias. Likewise "1.2.840.113549.3.7" gives "3DES" and "1.3.14.3.2.7"
        /// gives "DES".
        /// </summary>
        static internal string ConvertOIDtoID(String oid) {

            if (oid == null || oid.Length <= 0) return oid;
            for (int i = 0; i < OIDs.Length; i++) {
                if (oid.Equals(OIDs[i].OID))
                    return OIDs[i].Identifier;
                }
            return oid;
            }

        /// <summary>
        /// Entry order only affects ConvertOIDtoID: among aliases that share an OID, the one listed
        /// first is the name returned.
        /// </summary>
        private static AlgorithmOID[] OIDs = {
            new AlgorithmOID("RC2", "1.2.840.113549.3.2"),
            new AlgorithmOID("RC2CBC40", "1.2.840.113549.3.2"),
            new AlgorithmOID("RC2CBC64", "1.2.840.113549.3.2"),
            new AlgorithmOID("RC2CBC128", "1.2.840.113549.3.2"),
            new AlgorithmOID("SHA1", "1.3.14.3.2.26"),
            new AlgorithmOID("MD2", "1.2.840.113549.2.2"),
            new AlgorithmOID("MD5", "1.2.840.113549.2.5"),
            new AlgorithmOID("MD2RSA", "1.2.840.113549.1.1.2"),
            new AlgorithmOID("MD4RSA", "1.2.840.113549.1.1.3"),
            new AlgorithmOID("MD5RSA", "1.2.840.113549.1.1.4"),
            new AlgorithmOID("SHA1RSA", "1.2.840.113549.1.1.5"),
            new AlgorithmOID("RC2CBC", "1.2.840.113549.3.2"),
            new AlgorithmOID("RC4", "1.2.840.113549.3.4"),
            new AlgorithmOID("DES", "1.3.14.3.2.7"),
            new AlgorithmOID("3DES", "1.2.840.113549.3.7"), 
            new AlgorithmOID("DESCBC", "1.3.14.3.2.7"),
            new AlgorithmOID("3DESCBC", "1.2.840.113549.3.7"),
            new AlgorithmOID("DES_EDE3_CBC", "1.2.840.113549.3.7"),
            new AlgorithmOID("AES", "2.16.840.1.101.3.4.1.2"),
            new AlgorithmOID("AESCBC128", "2.16.840.1.101.3.4.1.2"), 
            new AlgorithmOID("AESCBC192", "2.16.840.1.101.3.4.1.22"),
            new AlgorithmOID("AESCBC256", "2.16.840.1.101.3.4.1.42"),
            new AlgorithmOID("SHA256", "2.16.840.1.101.3.4.2.1"),
            new AlgorithmOID("SHA-256", "2.16.840.1.101.3.4.2.1"),
            new AlgorithmOID("SHA384", "2.16.840.1.101.3.4.2.2"),
            new AlgorithmOID("SHA-384", "2.16.840.1.101.3.4.2.2"),
            new AlgorithmOID("SHA512", "2.16.840.1.101.3.4.2.3"),
            new AlgorithmOID("SHA-512", "2.16.840.1.101.3.4.2.3"),
            new AlgorithmOID("SHA224", "2.16.840.1.101.3.4.2.4"),
            new AlgorithmOID("SHA-224", "2.16.840.1.101.3.4.2.4")
            };
        }
    }
namespace ibe160C {
    internal sealed class CodeException : EdiEngineException {
        internal CodeException(int code, string message) : base(code, message) {}
        }
    }
namespace ibe160C {
	internal sealed class WrappedCodeException : EdiEngineException {
		internal WrappedCodeException(int code, string message) : base(code, message) {}
		internal WrappedCodeException(System.Exception e, int code, string message) : base(e, code, message) {}
		}
	}
namespace ibe160C {
    internal sealed class ChainedCodeException : EdiEngineException {
        internal ChainedCodeException(int code, string message) : base(code, message) { }
        internal ChainedCodeException(System.Exception e, int code, string message) : base(e, code, message) { }
        }
    }
