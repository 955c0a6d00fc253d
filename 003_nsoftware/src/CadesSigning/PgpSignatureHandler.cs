/*
 * Read-only callback carrying KeyIDs and an int SignatureType.
 */
namespace CadesSigning
{
public delegate void PgpSignatureHandler(object Sender, string KeyIDs, [ElementName("PGPSignatureType")] int SignatureType);
}
