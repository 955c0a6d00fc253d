


/*
 * Declares five public classes with no fields or members beyond an empty parameterless
 * constructor, each tagged with an aF attribute whose string argument repeats the class's own
 * name.
 */
namespace sbx240J {
    [aF("ExternalCryptoMode")]
    public class ExternalCryptoMode {
        public ExternalCryptoMode() {
        }
    }
    [aF("PKCS11SessionType")]
    public class PKCS11SessionType {
        public PKCS11SessionType() {
        }
    }
    [aF("QualifiedStatementsType")]
    public class QualifiedStatementsType {
        public QualifiedStatementsType() {
        }
    }
    [aF("CertTypes")]
    public class CertTypes {
        public CertTypes() {
        }
    }
    [aF("PKISources")]
    public class PKISources {
        public PKISources() {
        }
    }
}
