/*
 * A signature result notice; ElementName tags ValidationResult as SignatureValidity.
 */
namespace CadesSigning
{
    public delegate void SignatureValidatedHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [ElementName("SignatureValidity")] int ValidationResult);
}
