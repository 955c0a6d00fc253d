using System.IO;
using SBKMIPConstants;
using SBKMIPEncodingCommon;

// Minimal declaration of the KMIP JSON encoder (unit SBKMIPMessageJSONEncoding, absent from the build; the tree's
// SecureBlackbox/KMIPMessageJSONEncoding copy is another version over another JSON unit): the client engine and the
// simple server create it for the JSON encoding; encoding or decoding raises EElKMIPError "Operation is not supported".
namespace SBKMIPMessageJSONEncoding
{
	public class TElKMIPJSONEncoder : SBKMIPMessageEncoding.TElKMIPEncoder
	{
		public override void Encode(TElKMIPNode AMessageNode, Stream AMessage) { throw new EElKMIPError("Operation is not supported"); }
		public override byte[] Encode(TElKMIPNode AMessageNode) { throw new EElKMIPError("Operation is not supported"); }
		public override void Decode(Stream AMessage, TElKMIPNode AMessageNode) { throw new EElKMIPError("Operation is not supported"); }
		public override void Decode(byte[] AMessage, TElKMIPNode AMessageNode) { throw new EElKMIPError("Operation is not supported"); }
		/// <summary>The media type of JSON-encoded KMIP messages (the simple server picks the encoder by it).</summary>
		public static string GetContentType() { return "application/json"; }
	}
}
