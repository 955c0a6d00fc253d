/*
 * Declares the read-only counterpart of CertValidateRequestHandler: the validity values arrive by
 * value, not ref.
 */
namespace Collections {
public delegate void CertValidityHandler(object Sender, string Cert, int Validity, int ValidationDetails);

}
