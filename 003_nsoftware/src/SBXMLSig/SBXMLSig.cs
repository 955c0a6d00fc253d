/*
 * Declares a remote-signing callback that returns its result through ref SignedHash, and a
 * reference resolver callback.
 */
using System;

namespace SBXMLSig {
	public delegate void TSBXMLRemoteSignEvent(Object Sender, byte[] Hash, ref byte[] SignedHash);
	public delegate void TSBXMLResolveReferenceEvent(Object Sender, String URI, SBXMLSec.TElXMLReference Reference);
}
