/*
 * A notification giving a recipient hash and whether its certificate was found.
 */
namespace CadesSigning
{
    public delegate void RecipientFoundHandler(object Sender, byte[] RecipientHash, bool CertFound);
}
