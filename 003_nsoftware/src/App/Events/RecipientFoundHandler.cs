/*
 * Reports a recipient hash as bytes and whether its certificate was found.
 */
namespace App.Events
{
    public delegate void RecipientFoundHandler(object Sender, byte[] RecipientHash, bool CertFound);
}
