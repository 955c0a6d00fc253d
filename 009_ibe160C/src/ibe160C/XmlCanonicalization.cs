/*
 * Turns XML node events into canonical XML (C14N, exclusive C14N or C14N 1.1, each with or without
 * comments) and chains such processors into a pipe. IAw.o creates and configures IAn processors, x
 * feeds data to the first one, and EO receives each processor's output by its index, passing it to
 * the next processor or into the buffer g that y returns. Inside IAn, J receives one event per
 * node and renders it through FormatText, FormatCData, CompressDeclaration or AppendStartTag, and
 * EE writes the result with newline handling. Exclusive methods take two passes: the first only
 * records in namespaceLevels which declarations each element needs, the first kD call switches
 * finishState, and the second pass renders using those records.
 */
using System;
using System.Timers;
using System.Windows.Forms;

using System.Net.Sockets;
using System.Net.Security;
using System.Net.Mime;
using System.Security.Cryptography.X509Certificates;

namespace ibe160C
{
	// XML canonicalization (C14N) processor used inside a processor pipe
	internal sealed class IAn : IAC 
	{
		/// <summary>
		/// Values accepted by r; ParseTransformMethod in IAw maps method names onto them, and the
		/// odd values are the variants that let NodeRaw events through in J.
		/// </summary>
		internal const int MethodC14N = 0;
		internal const int MethodC14NComments = 1;
		internal const int MethodExcC14N = 2;
		internal const int MethodExcC14NComments = 3;
		internal const int MethodC14N11 = 4;
		internal const int MethodC14N11Comments = 5;

		/// <summary>
		/// Node type codes compared against the first argument of J and EE.
		/// </summary>
		private const int NodeText = 0;
		private const int NodeStartTag = 1;
		private const int NodeEndTag = 2;
		private const int NodeRaw = 3;
		private const int NodeComment = 4;
		private const int NodeInstruction = 5;
		private const int NodeCData = 6;

		// selected canonicalization method
		private int transformMethod;

		// a newline is due before the next output
		private bool pendingNewline;

		// something has been output already
		private bool hasOutput;

		/// <summary>
		/// Set by q; gates NodeComment events in J independently of whether the method is a
		/// comments variant.
		/// </summary>
		private bool withComments;

		/// <summary>
		/// Set by T; when true, FormatText and CompressDeclaration turn CR LF and lone CR into LF.
		/// </summary>
		private bool fullDocument;

		// 0 while namespaces are tracked, 1 while output is written (exclusive methods)
		private int finishState;

		// level of the current element
		private int elementLevel;

		/// <summary>
		/// Filled from the space-separated list given to x; in exclusive mode ResolveAttributes
		/// removes each prefix once it has resolved on an element.
		/// </summary>
		private uS inclusiveNamespaces = new uS();

		// namespace declarations per element level
		private CI namespaceLevels = new CI();
		public IAn (Object owner, Object context) : base (owner, context) { Initialize(); }
		/// <summary>
		/// Stores the method and passes to G whether it is one of the two exclusive variants.
		/// </summary>
		public void r (int method)
		{
			transformMethod = method;
			G(IsExclusive());
		}
		public void P (String value) { base.x (value); }
		/// <summary>
		/// Replaces the inclusive prefix list; a null or empty argument leaves it empty after b.
		/// </summary>
		public void x (String namespaces) {
			this.inclusiveNamespaces.b ();
			if ((namespaces == null) || (this.v (namespaces) == 0)) return;
			y (namespaces, " ", this.inclusiveNamespaces);
		}

		public void q (bool value) { withComments = value; }
		public void T (bool value) { fullDocument = value; }
        /// <summary>
        /// Defaults are method 0, comments off and full-document line-ending handling on.
        /// </summary>
        private void Initialize()
		{
			transformMethod = 0;
			pendingNewline = false;
			hasOutput = false;
			finishState = 0;
			elementLevel = 0;
			this.namespaceLevels.Clear ();
			withComments = false;
			fullDocument = true;
		}
        /// <summary>
        /// Line endings are normalized when fullDocument is set, character references are decoded,
        /// leading QC characters are removed when G() is zero, and any CR still present is replaced
        /// by an empty string. Example with fullDocument: "a\r\nb\rc" becomes "a\nb\nc";
        /// "&amp;#13;" decodes to a CR that the last loop drops.
        /// </summary>
        private string FormatText(string text)
		{
			ut normalized = new ut();
			int length, index;
			char ch;
			if (fullDocument) {
				length = this.v (text);
				index = 0;
				for (; index < length; index++) {
					ch = text[index];
					if (ch == '\r') {
						// The CR of a CR LF pair is skipped so only the LF remains; a CR without a
						// following LF becomes LF.
						if (index+1 < length && text[index+1] == '\n') continue;
						else ch = '\n' ;
					}
					normalized.F(ch);
				}
				text = normalized.x();
			}

			ut decoded;
			decoded = new ut();
			this.DecodeCharRefs (text, decoded);
			text = decoded.x();
			// Trimming runs after decoding, so a leading reference that decodes to a QC character
			// is trimmed too.
			if (this.G() == 0) {
				// Stops at the first character for which QC is false; text made only of such
				// characters yields an empty string.
				for (index = 0, length = this.v (text), index = 0; index < length && QC(text[index]); index++);
				if (index >= length) return "";
				else text = Pb.fE(text, index); 
			}
			ut result = new ut();
			length = this.v (text);
			for (index = 0; index < length; index++) {
				ch = text[index];
				if (ch != '\r')
					result.F (ch);
				else
					result.T ("");
			}
			ckn.H (result.x());
			return ckn.x();
		}
        /// <summary>
        /// State machine over an instruction's text: 0 waits for '&lt;', 1 for '?', 2 drops QC
        /// characters after "&lt;?", 3 copies the body, 5 folds a run of QC characters, 6 follows a
        /// '?' and ends at '&gt;' in state 7, which ignores the rest. A line break moves to state
        /// 4, which copies everything verbatim up to the next '?'. Characters before '&lt;' or
        /// between '&lt;' and '?' are dropped.
        /// </summary>
        private string CompressDeclaration(string text)
		{
			ut sb = new ut();
			int state = 0;
			int length = this.v (text);
			for (int index = 0; index < length; index++) {
				char c = text[index];
				bool flag;
				switch (state) {
				case 0:
					flag = ! (c == '<');
					if (!flag) {
						sb.F (c);
						state = 1;
					}
					break;
				
				case 1:
					flag = ! (c == '?');
					if (!flag) {
						sb.F (c);
						state = 2;
					}
					break;
				
				case 2:
					flag = ! QC(c);
					if (!flag) break;
					sb.F(c);
					flag = ! (c == '?');
					if (!flag)
						state = 6;
					else						
						state = 3;
					break;
				
				case 3:
					flag = ! (c == '\r');
					if (!flag) {
						// flag is false only for a CR directly followed by LF; that pair is
						// consumed as one, written as LF in full-document mode and as CR LF
						// otherwise.
						flag = (length <= index + 1 || text[index+1] != '\n');
						if (!flag) {
							flag = ! fullDocument;
							if (!flag) {
								sb.F ('\n');
							}
							else {
								sb.T ("\r\n");
							}
							index++;
						}
						else {
							// A lone CR becomes LF only in full-document mode.
							sb.F (fullDocument ? '\n' : c);
						}
						state = 4;
					}
					else {
						flag = ! (c == '\n');
						if (!flag) {
							sb.F(c);
							state = 4;
						}
						else {
							// The QC character that opens a run is not written here; state 5
							// decides what replaces the run.
							flag = !QC(c);
							if (!flag)
								state = 5;
							else
								sb.F (c);
						}
					}
					break;
				
				case 4:
					sb.F (c);
					flag = ! (c == '?');
					if (!flag) state = 6;
					break;
				
				case 6:
					sb.F (c);
					flag = ! (c == '>');
					// A '?' not followed by '>' returns to the body state.
					if (!flag) state = 7;
					else state = 3;
					break;
				
				case 7:
					break;

				case 5:
					flag = ! QC(c);
					if (!flag) break;
					
					// A QC run directly before '?' is dropped; any other run becomes one space
					// followed by the character that ended it.
					flag = ! (c == '?');
					if (!flag) {
						sb.F (c);
						state = 6;
					}
					else {
						sb.F(' ');
						sb.F(c);
						state = 3;
					}
					break;
				}
			}
			ckn.H(sb.x());
			return ckn.x();
		}
        /// <summary>
        /// Called with the node's kind, name and value. Only a kind that x matches to "CDATA" is
        /// escaped, ampersands first so those in the &amp;lt; and &amp;gt; inserted afterward are
        /// not escaped again; any other kind ends with the third argument passed to sb.H.
        /// </summary>
        private string FormatCData(string kind, string value, string fallback)
		{
			ut sb = new ut();
			sb.H(value);
			if (x(kind, "CDATA")) {
				sb.Y ("&", "&amp;");
				sb.Y ("<", "&lt;");
				sb.Y (">", "&gt;");
			}
			else
				sb.H(fallback);
			ckn.H(sb.x());
			return ckn.x();
		}
        /// <summary>
        /// attrNames is filled by w, the list TrackNamespaces reads as xmlns declarations, and
        /// nsNames by H, whose prefixed names CollectPrefixes reads. The first list is resolved and
        /// sorted by name, the second by SortNamespaces, and each gets a parallel value list in the
        /// same order for AppendStartTag.
        /// </summary>
        private void CollectAttributes(uS attrNames, uS nsNames, uS attrValues, uS nsValues)
		{
			ut escaped = new ut();
			IAA current = y();
			current.w (attrNames);
			current.H(nsNames);
			ResolveAttributes(attrNames);
			SortAttributes(attrNames);
			SortNamespaces(nsNames);
			for (int index=0;index<attrNames.T ();index++) {
				// A name blanked by ResolveAttributes still gets an empty value so both lists keep
				// matching indexes; AppendStartTag skips it.
				if (x(attrNames.P (index), "")) {
					attrValues.e ("");
				}
				else {
					EscapeAttributeValue(T (attrNames.P (index), true), escaped);
					attrValues.e (escaped.x ());
				}
			}
			
			for (int index=0;index<nsNames.T ();index++) {
				EscapeAttributeValue(this.S (nsNames.P(index)), escaped);
				nsValues.e (escaped.x ());
			}
		}
        private void AppendEndTag(string name, ut sb)
		{
			sb.T ("</");
			sb.T (name);
			sb.T (">");
		}
        /// <summary>
        /// Bubble sort by ut.T; adjacent names are swapped by writing back the copies held in name1
        /// and name2. Fewer than two names skip both loops.
        /// </summary>
        private void SortAttributes(uS names)
		{
			ut name1 = new ut();
			ut name2 = new ut();

			for (int i=0;i<=names.T () - 2;i++) {
				for (int j=0;j<=names.T () - i - 2;j++) {
					name1.H(names.P (j));					
					name2.H(names.P (j+1));

					if (ut.T (name1.x (), name2.x ()) > 0) {
						names.a (j, name2.x ());
						names.a (j+1, name1.x ());
					}
				}
			}
		}
        /// <summary>
        /// Bubble sort where names whose prefix passes K("") come before those whose prefix fails
        /// it; two passing names are ordered by local name.
        /// </summary>
        private void SortNamespaces(uS names)
		{
			ut prefix1 = new ut();
			ut localName1 = new ut();

			ut prefix2 = new ut();
			ut localName2 = new ut();
			ut name1 = new ut();
			ut name2 = new ut();

			for (int i=0;i<=names.T () - 2;i++) {
				for (int j=0;j<=names.T () - i - 2;j++) {
					name1.H(names.P (j)); name2.H(names.P (j+1));

					H (name1.x (), prefix1, localName1);
					H (name2.x (), prefix2, localName2);
					
					if ((!prefix1.K("") && prefix2.K("")) || 
						((prefix1.K("") && prefix2.K("")) && 
						ut.T(localName1.x(), localName2.x ()) > 0)) {
						names.a (j, name2.x ());
						names.a (j+1, name1.x ());
					}

					// For two prefixed names the prefix buffers are overwritten with the value T
					// gives for xmlns:prefix, so those values are compared first and local names
					// break ties.
					if (!prefix1.K("") && !prefix2.K("")) {
						prefix1.H (T (o ("xmlns:", prefix1.x()), true));
						prefix2.H (T (o ("xmlns:", prefix2.x ()), true));
						if ((ut.T (prefix1.x (), prefix2.x()) > 0) || 
							(ut.T (prefix1.x (), prefix2.x())==0 && 
							ut.T(localName1.x (), localName2.x ()) > 0)) {
							names.a (j, name2.x ());
							names.a (j+1, name1.x ());
						}
					}
				}
			}
		}
        /// <summary>
        /// Clears result first, so CollectAttributes can reuse one buffer across calls. References
        /// are decoded before escaping, then double quotes become &amp;quot; and control characters
        /// a hex reference; e.g. "a&amp;#9;b" becomes "a&amp;#x9;b".
        /// </summary>
        private void EscapeAttributeValue(string value, ut result)
		{
			ut source = new ut();
			ut decoded = new ut();

			result.C ();
			
			source.H(value);
			
			this.DecodeCharRefs (source.x (), decoded);
			
			value = decoded.x ();
			int length = this.v (value);
			
			for (int index=0;index<length;index++) {
				char ch = value[index];
				if ( ch == '\"' ) {
					result.T ("&quot;");
				}
				else if (IsControlChar (ch)) {
					this.AppendCharRef (result, ch);
				}
				else {
					result.F (ch);
				}
			}
		}
        /// <summary>
        /// In exclusive mode the names are replaced by what the level recorded for this start tag
        /// gives through j, or cleared when no level exists, and inclusive prefixes are then added
        /// where they resolve. Otherwise each name is blanked unless the element holds it through C
        /// and IsDeclaredAbove finds no equal declaration higher up.
        /// </summary>
        private void ResolveAttributes(uS names)
		{
			IAA current = y();
			if (IsExclusive()) {
				IAf level = this.FindLevel(elementLevel);
				if (level == null)
					names.b ();
				else
					level.j (names);
				if (this.inclusiveNamespaces.T () > 0) {
					ut value = new ut();
					ut name = new ut();
					uS inScope = new uS();
					i (inScope);
					uS used = new uS();
					int index;
					// Each inclusive prefix is looked up on the element and, failing that, among
					// the in-scope names from i; one that yields a non-empty value is added once,
					// marked used, recorded on the level and passed to RemoveOverridden.
					for (index=0;index<this.inclusiveNamespaces.T ();index++) {
						name.H("");
						name.T(this.inclusiveNamespaces.P (index));
						value.C ();
						current.C (name.x (), value);
						if (value.w() <= 0) {
							if (inScope.d(name.x ()) != -1)
								value.H (T (name.x (), false));
						}
						if (value.w() > 0) {
							if (names.d(name.x ()) < 0)
								names.e (name.x ());
							used.y (index);
							if (IsExclusive()) {
								level.K (name.x ());
								RemoveOverridden (name.x (), value.x ());
							}
						}
					}
					// Used prefixes are taken off the list, so each is emitted at the first
					// element where it resolves and not repeated below it.
					if (used.T () > 0) {
						uS remaining = new uS();
						for (index=0;index<this.inclusiveNamespaces.T ();index++) {
							bool found = false;
							for (int u=0;u<used.T ();u++) {
								if (used.b(u) == index) {
									found = true;
									break;
								}
							}
							if (!found)
								remaining.e (this.inclusiveNamespaces.P (index));
						}
						this.inclusiveNamespaces.b ();
						for (index=0;index<remaining.T ();index++)
							this.inclusiveNamespaces.e (remaining.P (index));
					}
				}
			}
			else {
				// When m holds for the element, in-scope names it lacks are set on it through P
				// with the value from T and added to the list, so they face the same check as its
				// own declarations.
				if (current.m ()) {
					uS inScope = new uS();
					i (inScope);
					for (int index=0;index<inScope.T ();index++) {
						String name = inScope.P (index);
						ut value = new ut();
						if (!current.C (name, value)) {
							current.P (name, T (name, false));
							names.e (name);
						}
					}
				}
				ut attrValue = new ut();
				for (int index=0;index<names.T ();index++) {
					String name = names.P (index);
					// An element repeating a declaration with the value its nearest holding
					// ancestor has gets a blank entry; a changed value is kept.
					if (!(current.C (name, attrValue) && !IsDeclaredAbove (name, attrValue.x ())))
						names.a (index, "");
				}
			}
		}

        /// <summary>
        /// Returns the index just past the reference with the decoded text in result, or -1.
        /// &amp;apos; and &amp;quot; need six characters from start; numeric forms need at least
        /// four, digits up to ';' and a value no greater than 0xFF. Example: "&amp;#x41;" gives 'A'
        /// and start+6, "&amp;#65;" gives 'A' and start+5, "&amp;#256;" and "&amp;amp;" give -1.
        /// </summary>
        private int ParseCharRef(string text, int start, ut result)
		{
			int end;
			int code;
			int index;

			if (start+5 < this.v (text) && IAu.H(this.m(text, start, start + 6), "&apos;")) {
				result.H("\'");
				return start + 6;
			}
			else if (start + 5 < this.v (text) && IAu.H(this.m(text, start, start + 6), "&quot;")) {
				result.H("\"");
				return start + 6;
			}
			else if (start + 3 >= this.v (text))
				return -1;
			else if (IAu.H(this.m(text, start, start + 3), "&#x")) {
				end = this.w (text, ";", start + 3);
				if (end < 0)
					return -1;
				else {
					code = 0;
					// An empty digit run, as in "&#x;", leaves code at 0 and yields that
					// character.
					for (index = start + 3; index < end; index++) {
						char digit = text[index];
						if (digit >= '0' && digit <= '9')
							code = code * 16 + (digit - '0');
						else if (digit >= 'a' && digit <= 'f')
							code = code * 16 + (digit - 'a' + 0XA);
						else if (digit >= 'A' && digit <= 'F')
							code = code * 16 + (digit - 'A' + 0xA);
						else 
							return -1;
					}
					if (code > 0xff) return -1;
					
					result.C();
					result.F((char) code);
					return end + 1;
				}
			}		   
			else if (IAu.H(this.m(text, start, start + 2), "&#")) {
				end = this.w (text, ";", start + 2);
				if (end < 0)
					return -1;
				else {
					code = 0;
					for (index = start + 2; index < end; index++) {
						char digit = text[index];
						if (digit >= '0' && digit <= '9')
							code = code * 10 + (digit - '0');
						else 
							return -1;
					}
					if (code > 0xff) return -1; else {
						result.C();
						result.F((char)code);
						return end + 1;
					}
				}
			}
			else return -1;
		}		 

        /// <summary>
        /// Appends to result without clearing it. Each pass copies the text before the next '&amp;'
        /// and consumes either the whole reference or just the '&amp;' when ParseCharRef fails, so
        /// the text shrinks and the loop ends once no '&amp;' is left. Example:
        /// "x&amp;amp;&amp;#x42;" gives "x&amp;amp;B".
        /// </summary>
        private void DecodeCharRefs(string text, ut result)
		{
			ut decoded = new ut();

			while(true) { 
				int ampIndex = this.w (text, "&", 0);
				if (ampIndex < 0) {
					result.T (text);
					return;
				}

				result.T (this.m(text, 0, ampIndex));
					int next = ParseCharRef(text, ampIndex, decoded);
					if (next < 0) {
						result.T ("&");
						text = d(text, ampIndex + 1);
					}
					else {
						result.T (decoded.x ());
						text = d(text, next);
					}
			};
		}		   
		
		/// <summary>
		/// Writes the low byte of c as "&amp;#x", uppercase hex and ";". Digits come out least
		/// significant first, so the second loop reads them backward: 0x1B gives 27 % 16 = 11
		/// ("B"), then 1 ("1"), written as "&amp;#x1B;". A zero byte produces no digits.
		/// </summary>
		private void AppendCharRef (ut sb, char c)
		{
			sb.T("&#x");
			uS digits = new uS();
			string[] hex;

			hex = new String[16];
			hex[0] = "0";
			hex[1] = "1";
			hex[2] = "2";
			hex[3] = "3";
			hex[4] = "4";
			hex[5] = "5";
			hex[6] = "6";
			hex[7] = "7";
			hex[8] = "8";
			hex[9] = "9";
			hex[10] = "A";
			hex[11] = "B";
			hex[12] = "C";
			hex[13] = "D";
			hex[14] = "E";
			hex[15] = "F";

			int code = c & 0xff;
			for (;code > 0;) {
				int digit = code % 16;
				code /= 16;
				digits.e (hex [digit]);
			}
				
			for (int index=digits.T()-1; index>=0; index--) {
				sb.T(digits.P(index));
			}
			
			sb.T(";");    
		}
        /// <summary>
        /// Writes the first list, skipping blanked names, before the second, each as name="value"
        /// with the values prepared by CollectAttributes.
        /// </summary>
        private void AppendStartTag(string name, uS attrNames, uS nsNames, uS attrValues, uS nsValues, ut sb)
		{ 
			sb.T("<");
		    sb.T(name);
		      
		    for (int index=0;index<attrNames.T ();index++) {
		        if (IAu.H(attrNames.P(index), "")) {
		        }
				else {
			        sb.T(" ");
				    sb.T(attrNames.P(index));
				    sb.T("=\"");
				    sb.T(attrValues.P(index));
					sb.T("\"");
				}
		    }
		    for (int index=0;index < nsNames.T();index++) {
				sb.T(" ");
				sb.T(nsNames.P(index));
				sb.T("=\"");
				sb.T(nsValues.P(index));
				sb.T("\"");
		    }
		    sb.T(">");
		} 
        private bool IsControlChar(char c)
		{		  
			int code = c & 0xff;
			return (code == 0x7f || ((code >= 0x00) && (code <= 0x1f)));
		}
        /// <summary>
        /// Returns false when m holds for the current element. Otherwise ancestors are walked
        /// innermost first, up to and including the first for which m holds; the nearest that has
        /// the name decides by comparing values with K. With none, only an empty value counts as
        /// declared above, so an empty declaration without an outer one is dropped.
        /// </summary>
        private bool IsDeclaredAbove(string name, string value)
		{
			IAA current = y();
			if (current.m()) return false;

			ut ancestorValue = new ut();
			int start = this.G() - 2;
			bool lastLevel = false;

			for (int index = start; index >= 0; index--) {
				if (lastLevel) break; 
				IAA ancestor = this.K(index);
				if (ancestor.m()) {
					lastLevel = true;
				}

				if (ancestor.C(name, ancestorValue)) {
					return ancestorValue.K(value);
				}
			}
			return this.v (value) == 0;
		}
        private bool IsExclusive()
		{
			return (this.transformMethod == MethodExcC14NComments || this.transformMethod == MethodExcC14N);
		}
        /// <summary>
        /// Searches newest first, so the most recent level tagged with the number wins; null when
        /// none is tagged with it.
        /// </summary>
        private IAf FindLevel(int level)
		{
			int index = this.namespaceLevels.j() - 1;
			for (; index >= 0; index--) {
				IAf entry = (IAf) this.namespaceLevels.T(index);
				if (entry.T() == level)
					return entry;
			}
			return null;
		}
        /// <summary>
        /// Walks levels oldest first until one holds the prefix by F; later levels whose non-empty
        /// value for it differs from value lose the prefix through A. Levels whose P() is zero are
        /// then dropped, walking backward so removals do not shift entries still to be visited.
        /// </summary>
        private void RemoveOverridden(string prefix, string value)
		{
			bool covered = false;
			for (int index=0;index<this.namespaceLevels.j();index++) {
				IAf level = (IAf)this.namespaceLevels.T(index);
				
				if (!covered) {
					if (level.F(prefix)) covered = true;
				}
				else {
					ut levelValue = new ut();
					
					level.b (prefix, levelValue);
					if (levelValue.w() > 0 && !(levelValue.K(value))) {
						level.A (prefix);
					}
				}
			}
			for (int index=this.namespaceLevels.j() - 1;index>=0;index--) {
				IAf level = (IAf)this.namespaceLevels.T(index);
				if (level.P() == 0)
					this.namespaceLevels.y(index);
			}
		}
        /// <summary>
        /// Matches by reference and removes only the newest such entry.
        /// </summary>
        private void RemoveLevel(IAf level)
		{
			int index = this.namespaceLevels.j() - 1;
			for (; index >= 0; index--) {
				IAf entry = (IAf) this.namespaceLevels.T(index);
				if (entry == level) {
					this.namespaceLevels.y(index);
					return;
				}
			}
		}
        /// <summary>
        /// A start tag pushes a level tagged with the current elementLevel, also set on the node
        /// through j so the end tag can find it by G(). The level receives each prefix the element
        /// uses that IsDeclaredInParent does not cover, plus declarations whose prefix is on the
        /// inclusive list. At the end tag a level whose P() is zero is removed.
        /// </summary>
        private void TrackNamespaces(int nodeType)
		{
			if (nodeType == NodeStartTag) {
				uS prefixes = new uS();
				IAf entry = new IAf();
				this.namespaceLevels.Add (entry);

				IAf level = (IAf) this.namespaceLevels.r();
				IAA current = y();
				current.j (elementLevel);
				level.b (elementLevel);
				
				CollectPrefixes(current, prefixes);
				for (int index=0;index<prefixes.T ();index++) {
					if (this.IsDeclaredInParent(prefixes.P (index))) continue;
					else level.K(prefixes.P (index));
				}
				
				if (this.inclusiveNamespaces.T () > 0) {
					uS declared = new uS();
					current.w(declared);
					for (int index=0;index<declared.T();index++) {
						ut prefix = new ut();
						prefix.H(declared.P (index));

						// When l passes, five characters and then a leading colon are removed,
						// turning "xmlns:a" into "a" for the inclusive-list lookup.
						if (prefix.l ("")) {
							prefix.H (d (prefix.x(), 5));
							if (prefix.l (":")) {
								prefix.H (d (prefix.x (), 1));
							}
						}

						if (this.inclusiveNamespaces.d(prefix.x ()) != -1) {
							level.K(declared.P (index));
						}
					}
				}
				
				level.U (current);


			}
			else if (nodeType == NodeEndTag) {
				IAA current = y();
				
				IAf level = FindLevel (current.G ());
				if ((level.P()) == 0)
					RemoveLevel (level);
			}
		}
        /// <summary>
        /// Records each distinct attribute prefix as ':' plus the text before the colon, then the
        /// element name's own entry, which is the empty string when the name has no colon past its
        /// first character.
        /// </summary>
        private void CollectPrefixes(IAA node, uS prefixes) {
			ut prefix = new ut();
			ut xmlnsName = new ut();
			uS attrNames = new uS();

			prefixes.b ();
			
			int colonIndex = -1;

			node.H (attrNames);

			for (int index=0;index<attrNames.T ();index++) {
				xmlnsName.H("");
				prefix.H(attrNames.P (index));

				colonIndex = prefix.Z(":");
				if (colonIndex > 0) {
					prefix.d (0, colonIndex);
					
					xmlnsName.T (":");
					xmlnsName.T (prefix.x ());
					if (prefixes.d(xmlnsName.x ()) < 0) 
						prefixes.e (xmlnsName.x ());
				}
			}

			xmlnsName.H("");
			prefix.H(node.H ());
			colonIndex = prefix.Z(":");
			if (colonIndex > 0) {
				prefix.d (0, colonIndex);
				
				xmlnsName.T (":");
				xmlnsName.T (prefix.x ());
			}
			if (prefixes.d (xmlnsName.x ()) < 0) 
				prefixes.e (xmlnsName.x ());
		}
        /// <summary>
        /// Walks ancestors innermost first; the first whose level holds ns decides by comparing the
        /// value l gives at that depth with T(ns, true). With no such ancestor, the result is
        /// whether x matches the empty string to T(ns, true).
        /// </summary>
        private bool IsDeclaredInParent(string ns)
		{
			for (int index = this.G() - 2; index >= 0; index--) {
				IAA ancestor = this.K(index);
				IAf level = this.FindLevel(ancestor.G ());
				if (level != null) {
					if (level.F(ns)) {
						ut value = new ut();
						value.H (this.l(ns, index));
						return value.K (T (ns, true));
					}
				}
			}
			return x ("", T (ns, true));
		}
        /// <summary>
        /// elementLevel counts start tags since the last reset, not nesting depth; because kD
        /// resets it between passes, when both passes see the same start tags the Nth start tag of
        /// the output pass finds the level tracked for the Nth tag of the first.
        /// </summary>
        protected internal override void J(int nodeType, String value, String kind, String name, String endName)
		{
			if (nodeType == NodeStartTag) elementLevel++;
			if (IsExclusive() && finishState == 0) {
				// first pass of the exclusive methods only tracks namespaces
				this.TrackNamespaces (nodeType);
			}
			else {
				if (nodeType == NodeStartTag) {
					uS attrNames = new uS();
					uS nsNames = new uS();
					uS attrValues = new uS();
					uS nsValues = new uS();
					ut result = new ut();

					this.CollectAttributes(attrNames, nsNames, attrValues, nsValues);
					this.AppendStartTag (name, attrNames, nsNames, attrValues, nsValues, result);
					
					this.EE(nodeType, result.x ());
				}
				else if (nodeType == NodeEndTag) {
					ut result = new ut();
					this.AppendEndTag (endName, result);
					this.EE(nodeType, result.x ());
				}
				else if (nodeType == NodeInstruction)
				{
					ut instruction = new ut();
					instruction.H(this.CompressDeclaration(value));

					// Instructions matched by qc against "xml version" are not written, nor is an
					// empty result.
					if (instruction.qc("xml version")) {
						return;
					}

					if (instruction.w() == 0) return;
					this.EE(nodeType, instruction.x ());
				}
				else if (nodeType == NodeRaw)
				{
					// Raw nodes pass only for the three comment variants.
					if (transformMethod == MethodC14NComments || transformMethod == MethodExcC14NComments || transformMethod == MethodC14N11Comments) {
						this.EE(nodeType, value);
					}
				}
				else if (nodeType == NodeText)
				{
					this.EE(nodeType, FormatText(value));
				}
				else if (nodeType == NodeCData)
				{
					this.EE(nodeType, FormatCData(kind, name, value));
				}
				else if (nodeType == NodeComment)
				{
					if (withComments) {
						this.EE(nodeType, FormatText(value));
					}
				}
			}
		}
        /// <summary>
        /// For exclusive methods the first call ends the tracking pass: finishState becomes 1 and
        /// the tag counter restarts before H and the base x run, so events reaching J afterward are
        /// written out. The second call restores finishState 0, clears the levels and finishes
        /// through the base; other methods finish directly.
        /// </summary>
        protected internal override void kD()
		{
			if (IsExclusive()) {
				if (this.finishState == 0) {
					finishState = 1;
					elementLevel = 0;
					this.H ();

					base.x();
				}
				else {
					finishState = 0;
					elementLevel = 0;
					this.namespaceLevels.Clear ();
					
					base.kD();
				}
			}			
			else {
				base.kD();
			}
		}

        /// <summary>
        /// Instructions and raw nodes while G() is zero get a newline before them if anything was
        /// written and set pendingNewline, so the next non-empty output of another kind also starts
        /// on a new line; a top-level instruction after "&lt;a&gt;&lt;/a&gt;" is written as "\n"
        /// plus the instruction.
        /// </summary>
        protected internal override void EE(int nodeType, string data)
		{
			if (((nodeType == NodeInstruction) || (nodeType == NodeRaw)) 
				&& (this.G() == 0))
			{
				if (hasOutput == true) U("\n");
				U(data);
				pendingNewline = true;
			}
			else
			{
				if (pendingNewline && this.v (data) > 0) {
					U("\n");
					pendingNewline = false;
				}
				U(data);
			}
			// Empty data never sets hasOutput, so leading empty text does not cause a newline
			// before the first instruction.
			if (!hasOutput && this.v (data) > 0)	hasOutput = true;
		}
	}
	// pipe of XML processors with a single input and output
	internal sealed class IAw : IAu, IAY 
	{
		/// <summary>
		/// Processors in pipe order; each one's position here is the index it receives through n in
		/// o.
		/// </summary>
		protected internal CI cla = new CI();
        /// <summary>
        /// Output of the last processor, read through y and cleared by OQ.
        /// </summary>
        protected internal ut g = new ut();

		internal IAw () { Ok(); }
		public int G() { return cla.j(); }
		/// <summary>
		/// ParseTransformMethod runs after the processor is already in cla, so an unsupported
		/// method throws with that processor left in the pipe.
		/// </summary>
		public void o (string method, string label, bool withComments, bool fullDocument, string inclusiveNamespaces) 
		{
			IAn created = new IAn(this, new object());
			this.cla.Add (created);
			IAn processor = (IAn) cla.T(cla.j() - 1);
			processor.A(this);
			((IAu) processor).j(this.m());
			processor.n(cla.j() - 1);
			processor.w(false);
			processor.P(label);
			processor.r(ParseTransformMethod(method));
			processor.q(withComments);
			processor.T(fullDocument);
			processor.x(inclusiveNamespaces);
			if (processor.m() != null)
				processor.G(true);
		}
		public override void OQ () { 
			this.cla.Clear ();
			this.g.C ();
		}

		/// <summary>
		/// Only the first processor gets data directly; when last is set, l runs after the data has
		/// been passed on.
		/// </summary>
		public void x (string data, bool last) { 
			if (this.cla.j() > 0) {
				IAC first = (IAC) this.cla.T(0);
				first.A(data, last);
			}

			if (last) this.l();
		}
		public string y () { return this.g.x (); }
		/// <summary>
		/// Forwards a processor's output to the one after it, or appends it to g when index is the
		/// last position.
		/// </summary>
		public void EO (int index, String data)
		{
			if (index < this.G() - 1)
			{
				IAC next = (IAC) (this.cla.T(index + 1));
				next.A(data, false);
			}
			else
			{
				this.g.T(data);
			}
		}
		/// <summary>
		/// Passes an empty string with true to the next processor; for the last position it does
		/// nothing.
		/// </summary>
		public void kB (int index)
		{
			if (index < this.G() - 1)
			{
				IAC next = (IAC) (this.cla.T(index + 1));
				next.A("", true);
			}
		}

		/// <summary>
		/// Checks the names in a fixed order through A and throws PA with code 602, naming the
		/// method, when none match.
		/// </summary>
		private int ParseTransformMethod (String method)
		{
			int result = -1;
			ut name = new ut();
			name.H(method);
			if (name.A("EXC_C14N")) result = IAn.MethodExcC14N;
			else if (name.A("EXC_C14N_COMMENTS")) result = IAn.MethodExcC14NComments;
			else if (name.A("C14N")) result = IAn.MethodC14N;
			else if (name.A("C14N_COMMENTS")) result = IAn.MethodC14NComments;
			else if (name.A("C14N11")) result = IAn.MethodC14N11;
			else if (name.A("C14N11_COMMENTS")) result = IAn.MethodC14N11Comments;
			else {
				ut message = new ut();
				message.H("The transform method \'{0}\' is not supported.");
				message.Y("{0}", method);
				throw new PA (602, message.x());
			}
			return result;
		}
		
		/// <summary>
		/// Does nothing when m() is not null; otherwise passes to n the processor count, each
		/// processor's v() result and g, calling C("") on each processor after its v() is reported.
		/// </summary>
		protected internal void l () {
			if (this.m() != null)
				return;

			this.n(this.b("The pipe contains {0} XML processors.", cla.j()));
			for (int index=0;index<cla.j();index++) {
				IAC processor = (IAC) cla.T(index);
				this.n(this.b("Input for processor {0}:", index));
				this.n(processor.v());
				processor.C("");
			}
			this.n("Output for the last processor:");
			this.n(this.g.x());
		}
	}
}
