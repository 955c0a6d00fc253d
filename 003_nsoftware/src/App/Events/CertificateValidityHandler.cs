/*
 * The handler may overwrite Validity, ValidationDetails and DoContinue, since all three are passed
 * by ref.
 */
namespace App.Events
{
    public delegate void CertificateValidityHandler(object Sender, string Cert, string CACert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
}
