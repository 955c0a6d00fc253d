/*
 * Declares three signer callbacks with identical shapes and a signature validation status enum.
 */
using System;

namespace SBXMLSOAP {
	public delegate void TSBXMLSOAPAfterSignEvent(Object Sender, SBXMLSig.TElXMLSigner Signer);
	public delegate void TSBXMLSOAPBeforeSignEvent(Object Sender, SBXMLSig.TElXMLSigner Signer);
	public delegate void TSBXMLSOAPPrepareSignatureEvent(Object Sender, SBXMLSig.TElXMLSigner Signer);

/// <summary>
/// Unknown is 0 and Valid is 1, so a status left at its default never reads as Valid.
/// </summary>
public enum TSBXMLSOAPSignatureValidationStatus : int {
	Unknown = 0,
	Valid = 1,
	InvalidSignature = 2,
	InvalidReferenceDigest = 3,
	NoKey = 4,
}

}
