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

namespace SBDCSec
{
	/// <summary>
	/// Base handler whose operations all throw, so a subclass must override each operation it
	/// supports.
	/// </summary>
	public class TElDCClientRequestSignatureHandler : SBBaseClasses.TSBDisposableBase {
		public virtual byte[] SignHash(byte[] Hash, TElDCParameters Pars, SBStringList.TElStringList SigParams)
		{
			 throw new EElDCSigningError("Unsupported operation");
		}
		
		public virtual string GetName()
		{
			 throw new EElDCSigningError("Unsupported operation");
		}
	}
}

namespace SBDCJSONEnc
{
	public class __Global {
		internal static SBDCEnc.TElDCEncoding G_DCJSONEncoding = null;

		/// <summary>
		/// Creates the shared JSON encoding on first call and registers it once as a global object;
		/// later calls return that same instance.
		/// </summary>
		public static SBDCEnc.TElDCEncoding DCJSONEncoding()
		{
			{
				if (G_DCJSONEncoding == null) {
					G_DCJSONEncoding = new TElDCJSONEncoding();
					SBUtils.__Global.RegisterGlobalObject(G_DCJSONEncoding);
				}
				SBDCEnc.TElDCEncoding result = G_DCJSONEncoding;
				return result;
			}
		}
	}
}

namespace Core
{
	/// <summary>
	/// Converts between a concatenation of standalone async states and one wrapping state
	/// collection, in either JSON (b true) or XML.
	/// </summary>
	public class AsyncStateReplyHelper {
		// For some reasons Messaging.TElDCAsyncStateCollection.LoadFromStream doesn't work with the set of input XML/JSON data.
		//   This function "fixes" XML/JSON before loading the data
		public static string UnwrapAsyncStateCollection(string a, bool b)
		{
			 int c, d;
			// Markers are searched in a lower-cased copy so any casing matches, while edits are
			// applied to the original text.
			string e = SBStrUtils.__Global.StringToLower(a);
			string f;
			
			if (b) {
				if (SBStrUtils.__Global.StringIndexOf(e, "\"secureblackboxasyncstatecollection\"") > -1) {
					// Correct the structure: remove sections headers/footers,
					//   split the collection into individual states
					
					 c = SBStrUtils.__Global.StringIndexOf(e, "{\"secureblackboxasyncstate\":");
					// The state key {"SecureBlackboxAsyncState": is 28 characters long, so this
					// drops everything up to and past the first state's key; it is put back once
					// just below.
					f = SBStrUtils.__Global.StringRemove(a, 0, c + 1 + 28);
					f = "{\"SecureBlackboxAsyncState\":" + f;
					f = SBStrUtils.__Global.StringReplace(f, "}},{\"Type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"");
					// Lower-case "type" keys are rewritten with "Type" so every split state has
					// the same opening.
					f = SBStrUtils.__Global.StringReplace(f, "}},{\"type\"", "}}}{\"SecureBlackboxAsyncState\":{\"Type\"");
					f = SBStrUtils.__Global.StringReplace(f, "]}}}", new string('}', 1));
				} else {
					// Pass this text unchanged
					f = a;
				}
			} else {
				 d = SBStrUtils.__Global.StringIndexOf(e, "<secureblackboxasyncstatecollection>");
				if (d > -1) {
					// Correct the structure: remove sections headers/footers
					c = SBStrUtils.__Global.StringIndexOf(e, "<secureblackboxasyncstate>");
					f = SBStrUtils.__Global.StringRemove(a, d, c + 1 - d);
					e = SBStrUtils.__Global.StringToLower(f);
					c = SBStrUtils.__Global.StringIndexOf(e, "</states>");
					f = SBStrUtils.__Global.StringRemove(f, c + 1);
				} else {
					// Pass this text unchanged
					f = a;
				}
			}
			
			return f;
		}
		
		
		// For some reasons Messaging.TElDCAsyncStateCollection.LoadFromStream doesn't work with the set of input XML/JSON data.
		//   This function "fixes" XML/JSON before loading the data
		public static string WrapAsyncStateCollection(string a, bool b)
		{
			 int c, d;
			string e = SBStrUtils.__Global.StringToLower(a);
			string f, g;
			
			
			if (b) {
				// Adjacent states show up as "}{", since concatenated JSON states have no comma
				// between them.
				c = SBStrUtils.__Global.StringIndexOf(a, "}{");
				// Only wraps when the text is not already a collection and holds at least two
				// states; a single state passes unchanged.
				if (SBStrUtils.__Global.StringIndexOf(e, "\"secureblackboxasyncstatecollection\"") == -1 && c > -1) {
					// Combine the states: craft the common header, extract messages from individual states, 
					//   join them up in a single section, then append the footer
					
					 f = a;
					g = "{\"SecureBlackboxAsyncStateCollection\":{\"Type\":\"StateCollection.Generic\",\"UserData\":\"\",\"States\":{\"SecureBlackboxAsyncState\":[";
					do {
						// Skips the 28-character state key and stops before the "}" at the "}{"
						// boundary, so only the inner state object is added to the array.
						g = g + SBStrUtils.__Global.StringSubstring(f, 28, c + 1 - 28 - 1) + ",";
						f = SBStrUtils.__Global.StringRemove(f, 0, c + 1);
						c = SBStrUtils.__Global.StringIndexOf(f, "}{");
					} while (!(c == -1));
					g += SBStrUtils.__Global.StringSubstring(f, 28);
					// Drops the last state's wrapper closing brace, which the loop never removed.
					g = SBStrUtils.__Global.StringRemove(g, (g ?? "").Length - 1);
					g += "]}}}";
				}
				else {
					// Pass this text unchanged
					g = a;
				}
			}
			else {
				c = SBStrUtils.__Global.StringIndexOf(e, "<secureblackboxasyncstate>");
				// Wrapping needs a second <SecureBlackboxAsyncState> after the first one.
				if (SBStrUtils.__Global.StringIndexOf(e, "<secureblackboxasyncstatecollection>") == -1 && SBStrUtils.__Global.StringIndexOf(e, "<secureblackboxasyncstate>", c + 1) > -1) {
					// Combine the states: craft the common header, extract messages from individual states, 
					//   remove XML headers
					//   join them up in a single section, then append the footer
					
					g = a;
					d = SBStrUtils.__Global.StringIndexOf(g, "<?xml ");
					c = SBStrUtils.__Global.StringIndexOf(g, "?>");
					// Every XML declaration is removed, because one can only stand at the start of
					// the combined document.
					while (d > -1 && c > -1) {
						g = SBStrUtils.__Global.StringRemove(g, d, c - d + 2);
						d = SBStrUtils.__Global.StringIndexOf(g, "<?xml ");
						c = SBStrUtils.__Global.StringIndexOf(g, "?>");
					}
					
					g = "<SecureBlackboxAsyncStateCollection><Type>StateCollection.Generic</Type><UserData></UserData><States>" + g + "</States></SecureBlackboxAsyncStateCollection>";
				}
				else {
					// Pass this text unchanged
					g = a;
				}
			}

			
			return g;
		}
		
		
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
