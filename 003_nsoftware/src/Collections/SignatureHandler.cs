/*
 * Declares a callback that receives a hash and returns signature bytes through the ref Signature.
 */
namespace Collections {
public delegate void SignatureHandler(object Sender, byte[] Hash, ref byte[] Signature);

}
