/*
 * Reports a timestamp validation; the signature and chain results each carry a Label attribute
 * from Core naming their kind.
 */
using Core;
namespace App.Events
{
    public delegate void TimestampValidatedHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")]
     int ValidationResult, [Label("ChainValidity")]
     int ChainValidationResult, int ChainValidationDetails);
}
