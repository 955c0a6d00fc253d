/*
 * Declares the callback that hands a hash to application code and receives the signature through
 * ref SignedHash.
 */
namespace SBX509Ex
{
    public delegate void TSBCertRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);
}
