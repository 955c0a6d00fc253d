/*
 * Declares a callback that receives the sender, a certificate and a CA certificate, all as
 * strings.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CertificateEventHandler(object Sender, string Cert, string CACert);
}
