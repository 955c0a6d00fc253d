// The state-collection text helpers Core.SigningService calls, moved unchanged out of SBDCSec/SbDCClientTemplates.pas.cs
// (see SBDCSec/TElDCClientRequestSignatureHandler.cs); the class's FindStateByDocumentID is in AsyncStateReplyHelper.FindState.cs.
namespace Core
{
	/// <summary>
	/// Converts between a concatenation of standalone async states and one wrapping state
	/// collection, in either JSON (b true) or XML.
	/// </summary>
	public partial class AsyncStateReplyHelper {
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
					f = SBStrUtils.__Global.StringRemove(a, d, c - d);
					e = SBStrUtils.__Global.StringToLower(f);
					c = SBStrUtils.__Global.StringIndexOf(e, "</states>");
					f = SBStrUtils.__Global.StringRemove(f, c);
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
	}
}
