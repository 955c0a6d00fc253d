/*
 * Declares a callback that gets two certificate strings. Validity, ValidationDetails and
 * DoContinue are ref, so the handler can overwrite them for the caller.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CertificateValidityEventHandler(object Sender, string Cert, string CACert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
}
