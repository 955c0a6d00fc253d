using System;
using System.IO;
using SBDCSec;
using SBX509;
using SBCloudCore;
using SBStringList;
using SBDCEnc;
using SBUtils;
using SBConstants;
using SBDCJSONEnc;
using SBDCXMLEnc;
using SBCustomCertStorage;
using SBASN1Tree;
using SBStrUtils;
using SBCrypto;
using SBRSA;
using Messaging;

// TElDCClientRequestSignatureHandler (namespace SBDCSec) and SBDCJSONEnc.__Global moved unchanged (issue 21) to
// SBDCSec/TElDCClientRequestSignatureHandler.cs and SBDCJSONEnc/__Global.cs, which are built; this file stays out.

namespace Core
{
	/// <summary>
	/// Converts between a concatenation of standalone async states and one wrapping state
	/// collection, in either JSON (b true) or XML.
	/// </summary>
	public class AsyncStateReplyHelper {
		// UnwrapAsyncStateCollection and WrapAsyncStateCollection moved unchanged (issue 21) to Core/AsyncStateReplyHelper.Wrap.cs.
		
		
		// Async state collection can be either XML or JSON
		//   Each state can be represented as either a standalone XML or JSON message, which are then concatenated
		//		without proper separators (i.e. without commas in JSON, XML header etc)
		//   Nevertheless, XML/JSON object in AsyncReply may be composed from a single state so we can take it for TElDCAsyncState
		
		public static TElDCAsyncState FindStateByDocumentID(string AsyncReply, string DocumentID, bool IsJSON)
		{
			 int i;
			// The reply is wrapped first so that several concatenated states load as one
			// collection.
			string asb = WrapAsyncStateCollection(AsyncReply, IsJSON);
			byte[] B;
			MemoryStream str;
			TElDCAsyncStateCollection Coll;
			TElDCBaseMessage AMsg;
			TElDCOperationRequestMessage DCM;
			TElDCAsyncState Res;
			bool AsyncStateCollection = false;
			if (SBStrUtils.__Global.StringIndexOf(SBStrUtils.__Global.StringToLower(asb), "secureblackboxasyncstatecollection") > -1) {
				AsyncStateCollection = true;
			}
			str = new System.IO.MemoryStream();
			try {
				B = SBStrUtils.__Global.StrToUTF8(asb);
				str.Write(B, 0, B != null ? B.Length : 0);
				str.Position = 0;
				if (AsyncStateCollection) {
					// Async response is a collection of states 
					
					if (SBStrUtils.__Global.StringIsEmpty(DocumentID)) ValueUtilities.ThrowWithCode(28311578, "Async document ID is empty");
					Coll = new TElDCAsyncStateCollection(true);
					
					try {
						if (IsJSON) {
							Coll.LoadFromStream(str, SBDCJSONEnc.__Global.DCJSONEncoding());
						} else {
							Coll.LoadFromStream(str, SBDCXMLEnc.__Global.DCXMLEncoding());
						}
						Res = null;
						for (i = 0; i <= Coll.Count - 1; i++) {
							 // A state matches when its response message refers back to an
							 // operation request with the same document ID; the first match wins.
							 AMsg = Coll[i].FindMessageByType(TElDCOperationResponseMessage.MetaClass.Instance);
							if (AMsg != null && AMsg.OriginalMessage is TElDCOperationRequestMessage)
							{
								DCM = AMsg.OriginalMessage as TElDCOperationRequestMessage;
								if (SBStrUtils.__Global.StringEquals(DCM.DocumentID, DocumentID)) {
									// The state is cloned because the collection that owns it is
									// disposed in the finally block below.
									Res = Coll[i].Clone();
									break;
								}
							}
						}
						// Throws when no state in the collection carries the requested document
						// ID.
						if (Res == null) ValueUtilities.ThrowWithCode(28311579, "Invalid async document ID");
					} finally {
						object collObj = Coll;
						ValueUtilities.DisposeAndNull(ref collObj);
						Coll = null;
					}
				} else {
					// Async response is a single state
					Res = new TElDCAsyncState();
					if (IsJSON) {
						Res.LoadFromStream(str, SBDCJSONEnc.__Global.DCJSONEncoding());
					} else {
						Res.LoadFromStream(str, SBDCXMLEnc.__Global.DCXMLEncoding());
					}
				}
			} finally {
				object strObj = str;
				ValueUtilities.DisposeAndNull(ref strObj);
				str = null;
			}
			return Res;
		}
	}
}

namespace SBBaseClasses
{
	public class Component
	{
	}
}
