/*
 * Declares a callback whose handler may set Validity, ValidationDetails and DoContinue by ref for
 * the raiser to read.
 */
namespace Collections {
public delegate void CertValidateRequestHandler(object Sender, string Cert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);

}
