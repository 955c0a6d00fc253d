// AsyncStateReplyHelper.FindStateByDocumentID, moved out of SBDCSec/SbDCClientTemplates.pas.cs (which stays out:
// it repeats SBBaseClasses.Component); it replaces Core/AsyncStateReplyHelper.Declarations.cs. The state it returns is the
// signer engines' Messaging.TElDCAsyncState (the first-commit SBDC state under that name).
using System.IO;
using SBDC;
using TElDCAsyncState = Messaging.TElDCAsyncState;

namespace Core
{
	public partial class AsyncStateReplyHelper {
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
									// The state is copied (into the engines' state type) because the collection that owns it is
									// disposed in the finally block below.
									Res = new TElDCAsyncState(); Res.Assign(Coll[i], true);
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
