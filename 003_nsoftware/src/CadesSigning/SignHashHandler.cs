/*
 * The handler receives a hash and writes the signature bytes into ref Signature.
 */
namespace CadesSigning
{
    public delegate void SignHashHandler(object Sender, byte[] Hash, ref byte[] Signature);
}
