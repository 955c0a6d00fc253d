/*
 * A timestamp result notice with a time string; ElementName tags the two results as
 * SignatureValidity and ChainValidity.
 */
namespace CadesSigning
{
    public delegate void TimestampValidatedHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [ElementName("SignatureValidity")] int ValidationResult, [ElementName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
}
