/*
 * Delegate form of a timestamp validation report with OptionName attributes on both validity
 * codes; it returns nothing.
 */
namespace App.OfficeEncryption {
public delegate void SignatureValidatedHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [OptionName("SignatureValidity")] int ValidationResult, [OptionName("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);

} // end of namespace App.OfficeEncryption
