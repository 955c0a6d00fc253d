using System.Drawing.Design;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


using sbx240G;

#pragma warning disable 1591		
		

namespace sbx240G {
    // ExternalCryptoMode configures who does the private key-related operations,
    // such as decryption, signing and key agreement.
    [YK("ExternalCryptoMode")]
	public class ExternalCryptoMode
	{
		public ExternalCryptoMode() {}
	}

    /// <summary>
    /// The class body is empty, so the group's name is carried only by the YK attribute, which must
    /// match the class name.
    /// </summary>
    [YK("CertTypes")]
	public class CertTypes
	{
		public CertTypes() {}
	}

    /// <summary>
    /// Same pattern as CertTypes.
    /// </summary>
    [YK("QualifiedServiceStatus")]
	public class QualifiedServiceStatus
	{
		public QualifiedServiceStatus() {}
	}

}
#pragma warning restore 1591		
