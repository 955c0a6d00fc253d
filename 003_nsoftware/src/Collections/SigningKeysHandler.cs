/*
 * SignatureType is tagged with a Label attribute; nothing is passed back by ref.
 */
using Core;
namespace Collections {
public delegate void SigningKeysHandler(object Sender, string KeyIDs, [Label("PGPSignatureType")] int SignatureType);

}
