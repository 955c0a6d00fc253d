/*
 * Produces canonical XML text from a stream of parse events. HandleElement takes each event kind
 * and rewrites text, processing instructions, CDATA and tags into a fixed form, and HandleText
 * writes the pieces with newline rules around top-level nodes. Start tags get their namespace
 * declarations from SelectNamespaceAttributes, which are then sorted, escaped and assembled in
 * BuildStartTag. In modes 2 and 3 the writer runs in two passes: the first pass only records, per
 * element number, which prefixes each element uses (elementStates), and CompleteOutput then
 * switches to the second pass, where those records decide which declarations are written. Element
 * numbering restarts at each pass, so records and elements match by number.
 */
namespace XmlEncryption
{
	using System;
	using System.Windows.Forms;
	using System.Threading.Tasks;

	
	internal sealed class CanonicalXmlWriter : NamespaceScopeWriter
	{
		/// <summary>
		/// Set by SetWriteState. Values 2 and 3 turn on the two-pass behaviour (IsExclusive), and
		/// values 1, 3 and 5 let event kind 3 through.
		/// </summary>
		private int mode;
		/// <summary>
		/// Set after a top-level kind 3 or 5 node, so the next data with positive r is preceded by
		/// a newline.
		/// </summary>
		private bool pendingNewline;
		/// <summary>
		/// Becomes true once data with positive r has been written. A top-level kind 3 or 5 node
		/// gets a leading newline only when this is set.
		/// </summary>
		private bool hasOutput;
		private bool emitComments;
		private bool normalizeNewlines;
		private bool bufferOutput;
		/// <summary>
		/// 0 for the recording pass and 1 for the writing pass; it only changes in the exclusive
		/// modes.
		/// </summary>
		private int pass;
		/// <summary>
		/// Counts start events within the current pass and is the key that links an element to its
		/// ElementState in both passes.
		/// </summary>
		private int elementCount;
		/// <summary>
		/// Prefixes given to SetFallbackInputFile. Entries are removed as SelectNamespaceAttributes
		/// matches them, so a matched entry is acted on once per list.
		/// </summary>
		private StringList inclusivePrefixes = new StringList();
		/// <summary>
		/// ElementState records from the recording pass, kept in creation order.
		/// </summary>
		private EntryList elementStates = new EntryList();

		public CanonicalXmlWriter(object obj, object eventObj) :
			base(obj, eventObj)
		{
			ResetState();
		}

		public void SetWriteState(int WhitespaceFilter)
		{
			mode = WhitespaceFilter;
			// The exclusive modes also switch SetXmlFileEnabled on, and the other modes switch it
			// off.
			this.SetXmlFileEnabled(IsExclusive());
		}

		public void SetPendingText(string NamespaceMappings)
		{
			// Forwards to SetOutputText, which compiles each comma-separated entry into a path
			// filter.
			SetOutputText(NamespaceMappings);
		}

		public void SetFallbackInputFile(string XSLNamespaceDeclarations)
		{
			// U() runs before the null check, so a null argument or one with r of 0 still resets
			// the list instead of keeping earlier prefixes.
			inclusivePrefixes.U();
			if (XSLNamespaceDeclarations == null || ((Constants)this).r(XSLNamespaceDeclarations) == 0)
				return;
			// Entries are split on single spaces.
			this.D(XSLNamespaceDeclarations, " ", inclusivePrefixes);
		}

		public void SetEmitComments(bool ConvertInvalidChars)
		{
			emitComments = ConvertInvalidChars;
		}

		public void SetNormalizeNewlines(bool NormalizeLineEndings)
		{
			normalizeNewlines = NormalizeLineEndings;
		}

		public void SetBufferOutput(bool StandaloneEscaping)
		{
			bufferOutput = StandaloneEscaping;
		}

		/// <summary>
		/// Called from the constructor. normalizeNewlines defaults to true and every other flag to
		/// off; inclusivePrefixes is not touched here.
		/// </summary>
		private void ResetState()
		{
			mode = 0;
			pendingNewline = false;
			hasOutput = false;
			pass = 0;
			elementCount = 0;
			elementStates.Clear();
			emitComments = false;
			normalizeNewlines = true;
			bufferOutput = false;
		}

		/// <summary>
		/// Text goes through three steps: optional newline normalization, entity decoding through
		/// DecodeEntities, and, at depth 0, removal of leading characters that Sb accepts. Text
		/// made only of such characters returns "". In the last loop any remaining CR gets k("")
		/// instead of the character itself.
		/// </summary>
		private string CanonicalizeText(string p0)
		{
			ByteBuffer3 normalized = new ByteBuffer3();
			int length;
			if (normalizeNewlines)
			{
				length = ((Constants)this).r(p0);
				for (int i = 0; i < length; i++)
				{
					char ch = p0[i];
					// With normalization on, the CR of a CR LF pair is skipped and the LF kept,
					// and a lone CR becomes LF. Example: "a\r\nb\rc" becomes "a\nb\nc".
					if (ch == '\r')
					{
						if (i + 1 < length && p0[i+1] == '\n')
						{
							continue;
						}
						else
						{
							ch = '\n';
						}
					}
					normalized.I(ch);
				}
				p0 = normalized.xw();
			}
			ByteBuffer3 decoded = new ByteBuffer3();
			this.DecodeEntities(p0, decoded);
			p0 = decoded.xw();
			// Leading text is dropped only outside any element; i stops at the first character
			// that Sb rejects.
			if (GetDepth() == 0)
			{
				int i;
				length = ((Constants)this).r(p0);
				for (i = 0; i < length; i++)
				{
					if (!this.Sb(p0[i]))
					{
						break;
					}
				}
				if (i < length)
					p0 = StringUtils.sf(p0, i);
				else
					return "";
			}
			ByteBuffer3 result = new ByteBuffer3();
			length = ((Constants)this).r(p0);
			for (int i = 0; i < length; i++)
			{
				char ch = p0[i];
				if (ch == '\r')
				{
					result.k("");
				}
				else
					result.I(ch);
			}
			P.v(result.xw());
			return P.xw();
		}

		/// <summary>
		/// Rewrites a processing instruction with a character state machine. States 0 and 1 keep
		/// only "&lt;?" and drop anything before it, state 2 skips Sb characters before the target,
		/// 3 copies the target and data, 4 follows a line break, 5 follows a run of Sb characters,
		/// 6 follows '?', and 7 ends everything after "?&gt;". In state 3, line breaks become '\n'
		/// when normalizeNewlines is set and are kept as written otherwise.
		/// </summary>
		private string CanonicalizeProcessingInstruction(string p0)
		{
			ByteBuffer3 result = new ByteBuffer3();
			int state = 0;
			int length = ((Constants)this).r(p0);
			for (int i = 0; i < length; i++)
			{
				char ch = p0[i];
				switch (state)
				{
					case 0:
						if (ch == '<')
						{
							result.I(ch);
							state = 1;
						}
						break;
					case 1:
						if (ch == '?')
						{
							result.I(ch);
							state = 2;
						}
						break;
					case 2:
						if (this.Sb(ch))
							break;
						result.I(ch);
						if (ch == '?')
							state = 6;
						else
							state = 3;
						break;
					case 3:
						// Example, assuming Sb rejects both letters: with normalization on,
						// "<?a\r\nb?>" becomes "<?a\nb?>". The CR LF pair is written once, and i
						// skips the LF.
						if (ch == '\r')
						{
							if (length > i + 1 && p0[i + 1] == '\n')
							{
								if (normalizeNewlines)
								{
									result.I('\n');
								}
								else
								{
									result.k("\r\n");
								}
								i++;
							}
							else
							{
								result.I((char)(normalizeNewlines ? '\n' : ch));
							}
							state = 4;
						}
						else if (ch == '\n')
						{
							result.I(ch);
							state = 4;
						}
						else if (this.Sb(ch))
						{
							// A run of Sb characters collapses. State 5 swallows the rest of the
							// run and writes one space before the next character, or nothing if
							// the run ends at '?'.
							state = 5;
						}
						else
						{
							result.I(ch);
						}
						break;
					case 4:
						// After a line break, every character up to the next '?' is copied
						// unchanged, Sb characters included.
						result.I(ch);
						if (ch == '?')
							state = 6;
						break;
					case 6:
						result.I(ch);
						// A '?' not followed by '>' returns to state 3; after "?>", state 7
						// ignores the rest of the input.
						if (ch == '>')
							state = 7;
						else
							state = 3;
						break;
					case 7:
						break;
					case 5:
						if (this.Sb(ch))
							break;
						if (ch == '?')
						{
							result.I(ch);
							state = 6;
						}
						else
						{
							result.I(' ');
							result.I(ch);
							state = 3;
						}
						break;
				}
			}
			P.v(result.xw());
			return P.xw();
		}

		/// <summary>
		/// Starts from p1, the URI argument. When p0 passes p with "CDATA" and bufferOutput is off,
		/// the &amp;, &lt; and &gt; replacements are applied through U. Otherwise p2, the event
		/// Data, is passed to v and no replacement is made.
		/// </summary>
		private string CanonicalizeCData(string p0, string p1, string p2)
		{
			ByteBuffer3 result = new ByteBuffer3();
			result.v(p1);
			if (this.p(p0, "CDATA") && !bufferOutput)
			{
				result.U("&", "&amp;");
				result.U("<", "&lt;");
				result.U(">", "&gt;");
			}
			else
			{
				result.v(p2);
			}
			P.v(result.xw());
			return P.xw();
		}

		/// <summary>
		/// Fills p0 with the element's namespace declarations and p1 with its other attributes,
		/// narrows p0 through SelectNamespaceAttributes, and sorts both lists. It then builds the
		/// value lists p2 and p3 index for index: namespace values by resolving each entry at the
		/// current element, and attribute values through WriteText.
		/// </summary>
		private void PrepareAttributes(StringList p0, StringList p1, StringList p2, StringList p3)
		{
			ByteBuffer3 value = new ByteBuffer3();
			NamespaceScope scope = GetCurrentElement();
			scope.CopyAllNamespaces(p0);
			scope.AppendUsedNamespaces(p1);
			SelectNamespaceAttributes(p0);
			SortNamespaces(p0);
			SortAttributes(p1);
			for (int i = 0; i < p0.X(); i++)
			{
				// A blanked entry keeps its place with an "" value, so p2 stays aligned with p0
				// and BuildStartTag can skip it by index.
				if (p(p0.p(i), ""))
				{
					p2.e("");
				}
				else
				{
					this.EscapeAttributeValue(ResolvePrefix(p0.p(i), true), value);
					p2.e(value.xw());
				}
			}
			for (int i = 0; i < p1.X(); i++)
			{
				this.EscapeAttributeValue(WriteText(p1.p(i)), value);
				p3.e(value.xw());
			}
		}

		private void AppendEndTag(string p0, ByteBuffer3 p1)
		{
			p1.k("</");
			p1.k(p0);
			p1.k(">");
		}

		/// <summary>
		/// Bubble sort of the namespace entries. Neighbours swap when ByteBuffer3.l of the pair is
		/// positive, giving ascending order by l; blank entries are sorted like any other.
		/// </summary>
		private void SortNamespaces(StringList p0)
		{
			ByteBuffer3 first = new ByteBuffer3();
			ByteBuffer3 second = new ByteBuffer3();
			for (int i = 0; i < p0.X() - 1; ++i)
			{
				for (int j = 0; j < p0.X() - i - 1; ++j)
				{
					first.v(p0.p(j));
					second.v(p0.p(j + 1));
					if (ByteBuffer3.l(first.xw(), second.xw()) > 0)
					{
						p0.a(j, second.xw());
						p0.a(j + 1, first.xw());
					}

				}

			}
		}

		/// <summary>
		/// Bubble sort of attribute names after k splits each one into a prefix part and a name
		/// part. An entry whose prefix fails Q("") goes after one whose prefix passes it, two
		/// passing entries order by name, and two failing entries order by resolved namespace and
		/// then by name.
		/// </summary>
		private void SortAttributes(StringList p0)
		{
			ByteBuffer3 firstPrefix = new ByteBuffer3();
			ByteBuffer3 firstName = new ByteBuffer3();
			ByteBuffer3 secondPrefix = new ByteBuffer3();
			ByteBuffer3 secondName = new ByteBuffer3();
			ByteBuffer3 first = new ByteBuffer3();
			ByteBuffer3 second = new ByteBuffer3();
			for (int i = 0; i < p0.X() - 1; ++i)
			{
				for (int j = 0; j < p0.X() - i - 1; ++j)
				{
					first.v(p0.p(j));
					second.v(p0.p(j + 1));
					this.k(first.xw(), firstPrefix, firstName);
					this.k(second.xw(), secondPrefix, secondName);
					if((!firstPrefix.Q("") && secondPrefix.Q("")) || (firstPrefix.Q("") && secondPrefix.Q("") && ByteBuffer3.l(firstName.xw(), secondName.xw()) > 0))
					{
						p0.a(j, second.xw());
						p0.a(j + 1, first.xw());
					}
					else if (!firstPrefix.Q("") && !secondPrefix.Q(""))
					{
						// Each prefix is resolved as "xmlns:" plus the prefix at the current
						// element; names are compared only when the two resolutions are equal.
						firstPrefix.v(this.ResolvePrefix(this.BB("xmlns:", firstPrefix.xw()), true));
						secondPrefix.v(this.ResolvePrefix(this.BB("xmlns:", secondPrefix.xw()), true));
						if (ByteBuffer3.l(firstPrefix.xw(), secondPrefix.xw()) > 0 || (ByteBuffer3.l(firstPrefix.xw(), secondPrefix.xw()) == 0 && ByteBuffer3.l(firstName.xw(), secondName.xw()) > 0))
						{
							p0.a(j, second.xw());
							p0.a(j + 1, first.xw());
						}
					}
				}
			}
		}

		/// <summary>
		/// p1 is reset with xF and refilled. Entities in the input are decoded first. Then only '"'
		/// is written as &amp;quot; and characters that IsControlChar accepts become hex
		/// references; other characters, '&amp;' and '&lt;' among them, are copied unchanged.
		/// </summary>
		private void EscapeAttributeValue(string p0, ByteBuffer3 p1)
		{
			ByteBuffer3 source = new ByteBuffer3();
			ByteBuffer3 decoded = new ByteBuffer3();
			p1.xF();
			source.v(p0);
			this.DecodeEntities(source.xw(), decoded);
			p0 = decoded.xw();
			int i;
			int length = ((Constants)this).r(p0);
			for (i = 0; i < length; ++i)
			{
				char ch = p0[i];
				if (ch == '"')
				{
					p1.k("&quot;");
				}
				else if (this.IsControlChar(ch))
				{
					this.AppendHexReference(p1, ch);
				}
				else
				{
					p1.I(ch);
				}
			}
		}

		/// <summary>
		/// Chooses which namespace entries in p0 are written. In the exclusive modes the list is
		/// replaced by the prefixes recorded for this element in the first pass, plus any inclusive
		/// prefixes that resolve here. Otherwise p0 keeps the element's own declarations, minus
		/// those an ancestor already made identically.
		/// </summary>
		private void SelectNamespaceAttributes(StringList p0)
		{
			NamespaceScope scope = GetCurrentElement();
			if (IsExclusive())
			{
				// Records were keyed by elementCount in the recording pass, so the same number
				// finds this element's record now. When there is no record, p0 goes through U
				// instead.
				ElementState state = FindElementState(elementCount);
				if (state == null)
				{
					p0.U();
				}
				else
				{
					state.CopyUsed(p0);
				}
				if (inclusivePrefixes.X() > 0)
				{
					ByteBuffer3 uri = new ByteBuffer3();
					ByteBuffer3 prefix = new ByteBuffer3();
					StringList ancestorPrefixes = new StringList();
					this.ApplyNodes(ancestorPrefixes);
					StringList matched = new StringList();
					int i;
					for (i = 0; i < inclusivePrefixes.X(); i++)
					{
						prefix.v("");
						prefix.k(inclusivePrefixes.p(i));
						uri.xF();
						// An entry equal to "xmlns:#default" is looked up as the "" prefix.
						if (prefix.Q("xmlns:#default"))
							prefix.v("");
						scope.FindNamespace(prefix.xw(), uri);
						// A prefix not declared on this element is looked for among the ancestor
						// mappings gathered by ApplyNodes, and is then resolved from the parent
						// outward.
						if (!(uri.xu() > 0))
						{
							int index = ancestorPrefixes.G(prefix.xw());
							if (!(index == -1))
							{
								uri.v(this.ResolvePrefix(prefix.xw(), false));
							}
						}
						if (uri.xu() > 0)
						{
							if (p0.G(prefix.xw()) < 0)
							{
								p0.e(prefix.xw());
							}
							matched.a(i);
							// PruneNamespace then stops later records that map the same prefix to
							// the same URI from listing it again.
							if (IsExclusive())
							{
								state.AddUsed(prefix.xw());
								this.PruneNamespace(prefix.xw(), uri.xw());
							}
						}
					}
					// inclusivePrefixes is rebuilt from the unmatched entries only, so later
					// elements do not emit the matched ones again.
					if (matched.X() > 0)
					{
						StringList remaining = new StringList();
						for (i = 0; i < inclusivePrefixes.X(); i++)
						{
							bool found = false;
							for (int j = 0; j < matched.X(); j++)
							{
								int matchedIndex = matched.k(j);
								if (matchedIndex == i)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								remaining.e(inclusivePrefixes.p(i));
							}
						}
						inclusivePrefixes.U();
						for (int j = 0; j < remaining.X(); j++)
						{
							inclusivePrefixes.e(remaining.p(j));
						}
					}
				}
			}
			else
			{
				// Outside the exclusive modes, the first element of a matched filter subtree
				// (flagged) also receives every ancestor mapping it does not declare itself, so
				// the subtree keeps the namespaces it inherits.
				if (scope.IsFlagged())
				{
					StringList ancestorPrefixes = new StringList();
					this.ApplyNodes(ancestorPrefixes);
					for (int i = 0; i < ancestorPrefixes.X(); i++)
					{
						string name = ancestorPrefixes.p(i);
						ByteBuffer3 uri = new ByteBuffer3();
						if (!scope.FindNamespace(name, uri))
						{
							scope.AddNamespace(name, this.ResolvePrefix(name, false));
							p0.e(name);
						}
					}
				}
				ByteBuffer3 value = new ByteBuffer3();
				for (int i = 0; i < p0.X(); i++)
				{
					string name = p0.p(i);
					// Entries are blanked rather than removed, which keeps indices aligned. An
					// entry is blanked when this element has no mapping for it or when
					// IsDeclaredByAncestor finds the same URI above.
					if (!scope.FindNamespace(name, value) || this.IsDeclaredByAncestor(name, value.xw()))
					{
						p0.a(i, "");
					}
				}
			}
		}

		/// <summary>
		/// Decodes one reference starting at p1 and returns the index just past it, or -1 unless it
		/// is &amp;apos;, &amp;quot;, &amp;#x...; or &amp;#...;. Hex values above 0xff, decimal
		/// values above 65535 and any non-digit before the ';' give -1. Example: "&amp;#x41;" gives
		/// 4*16+1 = 65, "&amp;#65;" gives 65, and "&amp;amp;" gives -1 here.
		/// </summary>
		private int DecodeEntity(string p0, int p1, ByteBuffer3 p2)
		{
			if (p1 + 5 < ((Constants)this).r(p0) && SignatureUtilities.j(this.v(p0, p1, p1 + 6), "&apos;"))
			{
				p2.v("'");
				return p1 + 6;
			}
			else if (p1 + 5 < ((Constants)this).r(p0) && SignatureUtilities.j(this.v(p0, p1, p1 + 6), "&quot;"))
			{
				p2.v("\"");
				return p1 + 6;
			}
			else if (p1 + 3 >= ((Constants)this).r(p0))
				return -1;
			else if (SignatureUtilities.j(this.v(p0, p1, p1 + 3), "&#x"))
			{
				int end;
				end = this.o(p0, ";", p1 + 3);
				if (end < 0)
					return -1;
				int value = 0;
				for (int i = p1 + 3; i < end; ++i)
				{
					char ch = p0[i];
					if ((ch >= '0') && (ch <= '9'))
					{
						value = (value * 16) + ((
							ch - '0'));
					}
					else if ((ch >= 'a') && (ch <= 'f'))
					{
						value = (value * 16) + ((
							ch - 'a') + 10);
					}
					else if ((ch >= 'A') && (ch <= 'F'))
					{
						value = (value * 16) + ((
							ch - 'A') + 10);
					}
					else
					{
						return -1;
					}
				}
				if (value > 0xff)
					return -1;
				p2.xF();
				p2.I((char)value);
				return end + 1;
			}
			else if (SignatureUtilities.j(this.v(p0, p1, p1 + 2), "&#"))
			{
				int end;
				end = this.o(p0, ";", p1 + 2);
				if (end < 0)
					return -1;
				int value = 0;
				for (int i = p1 + 2; i < end; ++i)
				{
					char ch;
					ch = p0[i];
					if ((ch >= '0') && (ch <= '9'))
					{
						value = (value * 10) + ((ch - '0'));
					}
					else
					{
						return -1;
					}
				}
				if(value > 65535)
					return -1;
				p2.xF();
				p2.I((char)value);
				return end + 1;
			}
			else
				return -1;
		}

		/// <summary>
		/// Handles p0 one '&amp;' at a time. Text before it is passed on as is, a reference
		/// DecodeEntity accepts is replaced by its character, and a '&amp;' that DecodeEntity
		/// rejects is kept literally. The loop ends when no '&amp;' remains.
		/// </summary>
		private void DecodeEntities(string p0, ByteBuffer3 p1)
		{
			ByteBuffer3 entity = new ByteBuffer3();
			while (true)
			{
				int i;
				i = this.o(p0, "&", 0);
				if (i < 0)
				{
					p1.k(p0);
					return;
				}
				p1.k(this.v(p0, 0, i));
				int j;
				j = this.DecodeEntity(p0, i, entity);
				if (j < 0)
				{
					p1.k("&");
					p0 = this.BI(p0, i + 1);
				}
				else
				{
					p1.k(entity.xw());
					p0 = this.BI(p0, j);
				}
			}
		}

		/// <summary>
		/// Only the low 8 bits of p1 are used. Digits are collected least significant first and
		/// then written in reverse. Example: 0x1B is 27, which gives "B" and then "1", written as
		/// "&amp;#x1B;".
		/// </summary>
		private void AppendHexReference(ByteBuffer3 p0, char p1)
		{
			p0.k("&#x");
			StringList parts = new StringList();
			string[] digits = new string[16];
			digits[0] = "0";
			digits[1] = "1";
			digits[2] = "2";
			digits[3] = "3";
			digits[4] = "4";
			digits[5] = "5";
			digits[6] = "6";
			digits[7] = "7";
			digits[8] = "8";
			digits[9] = "9";
			digits[10] = "A";
			digits[11] = "B";
			digits[12] = "C";
			digits[13] = "D";
			digits[14] = "E";
			digits[15] = "F";
			for (int value = p1 & 0xff; value > 0; value /= 16)
			{
				int j;
				j = value % 16;
				parts.e(digits[j]);
			}
			for (int i = parts.X() - 1; i >= 0; i--)
			{
				p0.k(parts.p(i));
			}
			p0.k(";");
		}

		/// <summary>
		/// Writes namespace entries from p1 with values from p3, then attributes from p2 with
		/// values from p4, each as name="value". p1 entries for which SignatureUtilities.j with ""
		/// holds are left out.
		/// </summary>
		private void BuildStartTag(string p0, StringList p1, StringList p2, StringList p3, StringList p4, ByteBuffer3 p5)
		{
			p5.k("<");
			p5.k(p0);
			for (int i = 0; i < p1.X(); i++)
			{
				if (SignatureUtilities.j(p1.p(i), ""))
				{
					continue;
				}
				p5.k(" ");
				p5.k(p1.p(i));
				p5.k("=\"");
				p5.k(p3.p(i));
				p5.k("\"");
			}
			for (int i = 0; i < p2.X(); i++)
			{
				p5.k(" ");
				p5.k(p2.p(i));
				p5.k("=\"");
				p5.k(p4.p(i));
				p5.k("\"");
			}
			p5.k(">");
		}

		private bool IsControlChar(char p0)
		{
			// Only the low byte is examined; codes 0x00 to 0x1F and 0x7F match.
			int code = (int)p0 & 0xff;
			return (code == 0x7f) || ((code >= 0x0) && (code < 0x20));
		}

		/// <summary>
		/// Reports whether prefix p0 with URI p1 is already in effect from above; a flagged current
		/// element always gives false. Ancestors are searched from the parent outward, stopping
		/// after the first flagged one, and the first declaration of p0 decides by comparing its
		/// URI with p1. With no declaration found, only an r(p1) of 0 counts as in effect.
		/// </summary>
		private bool IsDeclaredByAncestor(string p0, string p1)
		{
			NamespaceScope current = GetCurrentElement();
			if (current.IsFlagged())
				return false;
			ByteBuffer3 uri = new ByteBuffer3();
			int m = GetDepth() - 2;
			bool l = false;
			for (int i = m; i >= 0; i--)
			{
				if (l)
					break;
				NamespaceScope ancestor = this.GetElementAt(i);
				if (ancestor.IsFlagged())
				{
					l = true;
				}
				if (ancestor.FindNamespace(p0, uri))
				{
					return uri.Q(p1);
				}
			}
			if (((Constants)this).r(p1) == 0)
				return true;
			return false;
		}

		private bool IsExclusive()
		{
			return mode == 3 || mode == 2;
		}

		/// <summary>
		/// Newest records are checked first; the result is null when no record carries that number.
		/// </summary>
		private ElementState FindElementState(int p0)
		{
			for (int i = elementStates.Count - 1; i >= 0; i--)
			{
				ElementState state = (ElementState)elementStates[i];
				if (state.GetElementId() == p0)
					return state;
			}
			return null;
		}

		/// <summary>
		/// Walks elementStates in creation order. After the first record that uses p0, each later
		/// record whose own mapping for p0 is missing or equal to p1 drops p0. Records left with no
		/// used prefixes are then removed from the end backwards, so indices stay valid.
		/// </summary>
		private void PruneNamespace(string p0, string p1)
		{
			bool found = false;
			for (int i = 0; i < elementStates.Count; i++)
			{
				ElementState state = (ElementState)elementStates[i];
				if (!found)
				{
					if (state.IsUsed(p0))
					{
						found = true;
					}
				}
				else
				{
					ByteBuffer3 uri = new ByteBuffer3();
					state.FindElementNamespace(p0, uri);
					if (uri.xu() <= 0 || uri.Q(p1))
					{
						state.RemoveUsed(p0);
					}
				}
			}
			for (int i = elementStates.Count - 1; i >= 0; i--)
			{
				ElementState state = (ElementState)elementStates[i];
				if (state.GetUsedCount() == 0)
				{
					elementStates.RemoveAt(i);
				}
			}
		}

		private void RemoveElementState(ElementState p0)
		{
			for (int i = elementStates.Count - 1; i >= 0; i--)
			{
				ElementState state = (ElementState)elementStates[i];
				if (state == p0)
				{
					elementStates.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// In the recording pass, a start event (1) creates a record numbered by elementCount. It
		/// marks as used each prefix of the element name and attributes that IsPrefixInherited
		/// rejects, plus declarations listed in inclusivePrefixes, and CopyToScope then hands the
		/// record to the scope. An end event (2) discards the element's record when nothing was
		/// marked used.
		/// </summary>
		private void TrackExclusiveElement(int p0)
		{
			if (p0 == 1)
			{
				StringList prefixes = new StringList();
				ElementState created = new ElementState();
				elementStates.Add(created);
				ElementState state = (ElementState)ListExtensions.Q(elementStates);
				NamespaceScope scope = GetCurrentElement();
				// The element number is stored on the scope through SetDepth; IsPrefixInherited
				// and the end event read it back with GetDepth to find this record.
				scope.SetDepth(elementCount);
				state.SetElementId(elementCount);
				CollectPrefixes(scope, prefixes);
				for (int i = 0; i < prefixes.X(); i++)
				{
					if (!IsPrefixInherited(prefixes.p(i)))
						state.AddUsed(prefixes.p(i));
				}
				if (inclusivePrefixes.X() > 0)
				{
					StringList declared = new StringList();
					scope.CopyAllNamespaces(declared);
					for (int i = 0; i < declared.X(); i++)
					{
						ByteBuffer3 prefix = new ByteBuffer3();
						prefix.v(declared.p(i));
						if (prefix.G(""))
						{
							prefix.v(BI(prefix.xw(), 5));
							if (prefix.G(":"))
							{
								prefix.v(BI(prefix.xw(), 1));
							}
						}
						if (!(inclusivePrefixes.G(prefix.xw()) == -1))
						{
							state.AddUsed(declared.p(i));
						}
					}
				}
				state.CopyToScope(scope);
			}
			else if (p0 == 2)
			{
				NamespaceScope scope = GetCurrentElement();
				ElementState state = FindElementState(scope.GetDepth());
				if (state.GetUsedCount() == 0)
				{
					RemoveElementState(state);
				}
			}
		}

		/// <summary>
		/// Rebuilds p1 from the attribute names and then the element name. A name whose ':' sits
		/// past position 0 contributes one entry, and duplicates are skipped. The element name's
		/// entry is added even when it has no such ':'.
		/// </summary>
		private void CollectPrefixes(NamespaceScope p0, StringList p1)
		{
			ByteBuffer3 name = new ByteBuffer3();
			ByteBuffer3 prefix = new ByteBuffer3();
			StringList used = new StringList();
			p1.U();
			int i = -1;
			p0.AppendUsedNamespaces(used);
			for (int j = 0; j < used.X(); j++)
			{
				prefix.v("");
				name.v(used.p(j));
				i = name.T(":");
				if (i > 0)
				{
					name.a(0, i);
					prefix.k(":");
					prefix.k(name.xw());
					if (p1.G(prefix.xw()) < 0)
					{
						p1.e(prefix.xw());
					}
				}
			}
			prefix.v("");
			name.v(p0.GetCurrentName());
			i = name.T(":");
			if (i > 0)
			{
				name.a(0, i);
				prefix.k(":");
				prefix.k(name.xw());
			}
			if (p1.G(prefix.xw()) < 0)
			{
				p1.e(prefix.xw());
			}
		}

		/// <summary>
		/// Searches ancestors from the parent outward for a record that marks p0 as used, and the
		/// first one found decides. p0 counts as inherited when the URI resolved from that ancestor
		/// equals the one resolved at the current element. With no such record, it counts as
		/// inherited only when p holds between "" and its resolution here.
		/// </summary>
		private bool IsPrefixInherited(string p0)
		{
			for (int i = GetDepth() - 2; i >= 0; i--)
			{
				NamespaceScope scope = this.GetElementAt(i);
				ElementState state = FindElementState(scope.GetDepth());
				if (state != null)
				{
					if (state.IsUsed(p0))
					{
						ByteBuffer3 uri = new ByteBuffer3();
						uri.v(this.ResolvePrefixFrom(p0, i));
						return uri.Q(this.ResolvePrefix(p0, true));
					}

				}

			}
			if (p("", this.ResolvePrefix(p0, true)))
				return true;

			return false;
		}

		protected internal override void HandleElement(int ExtraInfo, string Data, string Prefix, string URI, string Type)
		{
			// Only start events advance the number, in both passes, so the two passes number
			// elements identically.
			if (ExtraInfo == 1)
				elementCount++;
			// In the recording pass of the exclusive modes nothing is written; start and end
			// events only update elementStates.
			if (IsExclusive() && pass == 0)
			{
				TrackExclusiveElement(ExtraInfo);
			}
			else if (ExtraInfo == 1)
			{
				StringList namespaces = new StringList();
				StringList attributes = new StringList();
				StringList namespaceValues = new StringList();
				StringList attributeValues = new StringList();
				ByteBuffer3 tag = new ByteBuffer3();
				PrepareAttributes(namespaces, attributes, namespaceValues, attributeValues);
				BuildStartTag(URI, namespaces, attributes, namespaceValues, attributeValues, tag);
				HandleText(ExtraInfo, tag.xw());
			}
			else if (ExtraInfo == 2)
			{
				ByteBuffer3 tag = new ByteBuffer3();
				AppendEndTag(Type, tag);
				HandleText(ExtraInfo, tag.xw());
			}
			else if (ExtraInfo == 5)
			{
				ByteBuffer3 instruction = new ByteBuffer3();
				instruction.v(this.CanonicalizeProcessingInstruction(Data));
				// Instructions whose canonical text satisfies EE("xml version"), or has an xu() of
				// 0, are not written.
				if (instruction.EE("xml version"))
					return;
				if (instruction.xu() == 0)
					return;
				HandleText(ExtraInfo, instruction.xw());
			}
			else if (ExtraInfo == 3)
			{
				// Event kind 3 is passed through unchanged, and only in modes 1, 3 and 5.
				if (mode == 1 || mode == 3 || mode == 5)
				{
					HandleText(ExtraInfo, Data);
				}
			}
			else if (ExtraInfo == 0)
			{
				HandleText(ExtraInfo, CanonicalizeText(Data));
			}
			else if (ExtraInfo == 6)
			{
				HandleText(ExtraInfo, CanonicalizeCData(Prefix, URI, Data));
			}
			else if (ExtraInfo == 4)
			{
				// Kind 4 is written only when SetEmitComments has turned it on, and it goes
				// through the same canonicalization as text.
				if (emitComments)
				{
					HandleText(ExtraInfo, CanonicalizeText(Data));
				}
			}

		}

		/// <summary>
		/// In the exclusive modes, the first call only ends the recording pass. It sets pass to 1,
		/// restarts element numbering, and calls CloseOutputFile and Flush without the base
		/// completion. The second call resets pass, clears the records and completes normally.
		/// </summary>
		protected internal override void CompleteOutput()
		{
			if (IsExclusive())
			{
				if (pass == 0)
				{
					pass = 1;
					elementCount = 0;
					CloseOutputFile();
					Flush();
				}
				else
				{
					pass = 0;
					elementCount = 0;
					elementStates.Clear();
					base.CompleteOutput();
				}
			}
			else
			{
				base.CompleteOutput();
			}
		}
		
		/// <summary>
		/// Follows the same two-call sequence as CompleteOutput, using the asynchronous flush and
		/// base completion.
		/// </summary>
		protected internal override async Task CompleteOutputAsync()
		{
			if (IsExclusive())
			{
				if (pass == 0)
				{
					pass = 1;
					elementCount = 0;
					CloseOutputFile();
					await ((XmlStreamWriter)this).FlushAsync();
				}
				else
				{
					pass = 0;
					elementCount = 0;
					elementStates.Clear();
					await base.CompleteOutputAsync();
				}
			}
			else
			{
				await base.CompleteOutputAsync();
			}
		}
		/// <summary>
		/// Kinds 5 and 3 at depth 0 go on their own line. A newline precedes them if anything was
		/// already written, and pendingNewline adds one before the next data with positive r.
		/// Example: a top-level instruction followed by the root start tag is written as the
		/// instruction, "\n", then the tag.
		/// </summary>
		protected internal override void HandleText(int ExtraInfo, string Data)
		{
			if ((ExtraInfo == 5 || ExtraInfo == 3) && GetDepth() == 0)
			{
				if (hasOutput)
					WriteOutput("\n");
				WriteOutput(Data);
				pendingNewline = true;
			}
			else
			{
				if (pendingNewline && ((Constants)this).r(Data) > 0)
				{
					WriteOutput("\n");
					pendingNewline = false;
				}
				WriteOutput(Data);
			}
			if (!hasOutput && ((Constants)this).r(Data) > 0)
				hasOutput = true;
		}
	}
}
