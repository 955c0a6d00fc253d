// Written from its caller (Core/SecureMessageDecryptor.cs, the MessageDecryptor engine's "OAEPHashAlgorithm" setting):
// absent from the first-commit TElMessageDecryptor. Held: OAEP key transport is not decrypted (TElMessageProcessor.DecryptKey).
namespace SBMessages
{
    public partial class TElMessageDecryptor
    {
        public int OAEPHashAlgorithm { get; set; } = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
    }
}
