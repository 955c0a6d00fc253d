namespace App.Events
{
    /// <summary>
    /// The labels name which result each of the two ints carries.
    /// </summary>
    public delegate void TimestampValidatedHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [ResultLabel("SignatureValidity")]
     int ValidationResult, [ResultLabel("ChainValidity")]
     int ChainValidationResult, int ChainValidationDetails);
}
