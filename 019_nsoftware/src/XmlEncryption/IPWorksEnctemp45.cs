/*
 * Runs XML parse events through a chain of processors that keep one namespace frame per open
 * element, can narrow output to subtrees picked by node filters, and in the canonical subclass
 * render each event as canonical XML text. OnEvent pushes a NamespaceMapping on each start event
 * (type 1), applies filters, forwards events that are not suppressed to HandleEvent, and pops the
 * frame after the end event (type 2). In exclusive modes CanonicalXmlProcessor makes a first pass
 * that only records visibly used prefixes, and ToggleSuspendState starts the rendering pass.
 * TransformPipe2 feeds the first processor and hands each processor's data to the next, collecting
 * the last one's in Result; DigestPipe2 hashes it instead.
 */
using System;

namespace XmlEncryption
{
	internal class XmlProcessor : XmlProcessorBase
	{
		/// <summary>
		/// Chooses what IsSuppressed hides while filters exist: 0 hides events while matchedFilter
		/// holds no match, 1 hides them while it holds one, 2 hides nothing.
		/// </summary>
		private int mode; 
		/// <summary>
		/// Stack of NamespaceMapping frames, one per open element, innermost last. OnEvent pushes
		/// on a start event and pops after the end event, so every lookup method here sees the
		/// current nesting.
		/// </summary>
		private HeaderList frames = new HeaderList();
		private HeaderList filters = new HeaderList();
		/// <summary>
		/// Holds the k() of the filter that matched, set in ApplyFilters and cleared with G() when
		/// a frame marked found ends; GetOutput returns its c().
		/// </summary>
		private ByteBuffer matchedFilter = new ByteBuffer();
		/// <summary>
		/// Reset is called inside the try, so a CryptoException it throws does not stop
		/// construction.
		/// </summary>
		public XmlProcessor(object owner, System.Object context) : base (owner, context)
		{
			try
			{
				Reset();
			}
			catch(CryptoException ex)
			{
			}
		}

		public string GetOutput()
		{
			return matchedFilter.c();
		}

	
		/// <summary>
		/// Any earlier filters are dropped; each entry Y puts into names from filterList and the
		/// "," separator becomes one NodeFilter, in list order, which ApplyFilters uses as
		/// priority.
		/// </summary>
		public void SetFilters(string filterList)
		{
			StringList names = new StringList();
			Y(filterList, ",", names);
			filters.Clear();

			for(int i = 0; i < names.k(); i++)
			{
				NodeFilter filter = new NodeFilter();
				filter.S(names.k(i));
				filters.Add(filter);
			}
		}


		public void SetMode(int value)
		{
			mode = value;
		}

		public int GetFrameCount()
		{
			return frames.Count;
		}

			
		/// <summary>
		/// With no open frame nothing is looked up before lmi.c() is returned.
		/// </summary>
		public string RenderCurrentFrame(string name)
		{
			lmi.G();

			if(frames.Count > 0)
			{
				NamespaceMapping frame = GetCurrentFrame();
				frame.FindByOutputNamespace(name, lmi);
			}
			return lmi.c();
		}


		/// <summary>
		/// Calls lmi.S with "/" and then each frame's name from index 0 upward, outermost element
		/// first.
		/// </summary>
		public string RenderPath()
		{
			lmi.G();

			for(int i = 0; i < GetFrameCount(); i++)
			{
				NamespaceMapping frame = GetFrameAt(i);
				lmi.S("/");
				lmi.S(frame.GetName());
			}

			return lmi.c();
		}


		/// <summary>
		/// Walks frames from innermost outward and returns at the first frame whose TryFindPrefix
		/// succeeds, so an inner declaration shadows an outer one. With includeCurrent false the
		/// walk starts at the parent; with a single frame start is -1 and no frame is searched.
		/// </summary>
		public string ResolvePrefix(string prefix, bool includeCurrent)
		{
			lmi.G();

			int start = includeCurrent ? frames.Count - 1 : frames.Count - 2;
			for(int i = start; i >= 0; i--)
			{
				NamespaceMapping frame = (NamespaceMapping)frames[i];
				if(frame.TryFindPrefix(prefix, lmi))
					return lmi.c();
			}
			return lmi.c();
		}


		/// <summary>
		/// Same walk as ResolvePrefix, but starting at startIndex, which lets IsPrefixRendered see
		/// a prefix as an ancestor frame sees it; startIndex must be below the frame count.
		/// </summary>
		public string ResolvePrefixFrom(string prefix, int startIndex)
		{
			lmi.G();

			for(int i = startIndex; i >= 0; i--)
			{
				NamespaceMapping frame = (NamespaceMapping)frames[i];
				if(frame.TryFindPrefix(prefix, lmi))
					return lmi.c();
			}
			return lmi.c();
		}

		
		/// <summary>
		/// Gathers prefixes from every ancestor frame, parent first, leaving out the innermost
		/// frame.
		/// </summary>
		public void CollectNamespaces(StringList prefixes)
		{
			for(int i = frames.Count - 2; i >= 0; i--)
			{
				NamespaceMapping frame = (NamespaceMapping)frames[i];
				frame.CopyPrefixes(prefixes, true);
			}
		}


		/// <summary>
		/// Returns null only when no element is open; callers such as the end branch of OnEvent and
		/// PrepareAttributes use the result directly, so they rely on an open frame.
		/// </summary>
		public NamespaceMapping GetCurrentFrame()
		{
			if(frames.Count == 0)
				return null;
			else
				return (NamespaceMapping)frames[frames.Count - 1];
		}


		/// <summary>
		/// index is not range-checked here; only an empty stack yields null.
		/// </summary>
		public NamespaceMapping GetFrameAt(int index)
		{
			if(frames.Count == 0)
				return null;
			else
				return (NamespaceMapping)frames[index];
		}

		
		/// <summary>
		/// H splits qualifiedName into prefix and local parts; the prefix is resolved over all
		/// frames including the current one, and the result holds only when local.AA(localName) and
		/// cB of the resolved value against namespaceUri both hold.
		/// </summary>
		public bool MatchesNodeSet(string qualifiedName, string localName, string namespaceUri)
		{
			ByteBuffer prefixName = new ByteBuffer();
			ByteBuffer local = new ByteBuffer();
			ByteBuffer prefix = new ByteBuffer();

			H(qualifiedName, prefix, local);

			if(prefix.l() > 0)
			{
				prefixName.l("");
				prefixName.S(prefix.c());
			}
			else
			{
				prefixName.l("");
			}

			return local.AA(localName) && cB(ResolvePrefix(prefixName.c(), true), namespaceUri);
		}

		/// <summary>
		/// Resets the filter mode to 0 after the base reset.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			mode = 0;
		}


		/// <summary>
		/// names and values are filled in parallel, so index i of both lists belongs to the same
		/// attribute of this.w. A ":" is inserted between prefix and local name only when name.l()
		/// is positive after loading the prefix.
		/// </summary>
		private void ReadAttributes(StringList names, StringList values)
		{
			for(int count = this.w.Count, i = 0; i < count; i++)
			{
				ByteBuffer name = new ByteBuffer();
				AttributeItem attribute = (AttributeItem)this.w[i];

				string prefix = attribute.m();
				string localName = attribute.k();
				string value = attribute.U();

				name.l(prefix);
				if(name.l() > 0)
				{
					name.S(":");
				}

				name.S(localName);

				names.U(name.c());
				values.U(value);
			}
		}
		


		/// <summary>
		/// The element name is stored before attributes are read so RenderPath and
		/// CollectVisiblyUsedPrefixes can use it. Each attribute goes to AddNamespace when cc(name,
		/// "") holds and to AddOutputNamespace otherwise.
		/// </summary>
		private void BeginFrame(NamespaceMapping frame, string elementName)
		{
			StringList names = new StringList();
			StringList values = new StringList();
			frame.SetName(elementName);
			ReadAttributes(names, values);

			for(int i = 0; i < names.k(); i++)
			{
				string name = names.k(i);
				string value = values.k(i);

				if(cc(name, ""))
				{
					frame.AddNamespace(name, value);
				}
				else
				{
					frame.AddOutputNamespace(name, value);
				}
			}
		}
		


		/// <summary>
		/// Every filter receives H(parent, frame) on every start event, with a null parent at the
		/// root, even when a match is already held. While matchedFilter.l() is positive no new
		/// match is taken, so an element nested in a matched element is not a second match;
		/// otherwise the first filter whose c(frame) holds wins.
		/// </summary>
		private bool ApplyFilters(NamespaceMapping frame)
		{
			for(int i = 0; i < filters.Count; i++)
			{
				NamespaceMapping parent = frames.Count < 2 ? null : (NamespaceMapping)frames[frames.Count - 2];

				NodeFilter filter = (NodeFilter)filters[i];
				filter.H(parent, frame);
			}

			if(matchedFilter.l() > 0)
			   return false;


			for(int i = 0; i < filters.Count; i++)
			{
				NodeFilter filter = (NodeFilter)filters[i];
				if(filter.c(frame))
				{
					matchedFilter.l(filter.k());
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// With no filters nothing is suppressed whatever the mode, and a mode other than 0, 1 or 2
		/// also falls through to false.
		/// </summary>
		private bool IsSuppressed()
		{
			if(filters.Count > 0)
			{
				switch(mode)
				{
				case 2:
					return false;
				case 1:
					return matchedFilter.l() > 0;
				case 0:
					return matchedFilter.l() == 0;
				}
			}
			return false;
		}
			
		/// <summary>
		/// On a start event the frame is pushed and filtered before the suppression check, so a
		/// matching element's own start tag already counts as matched and the handler sees its
		/// declarations as the innermost frame.
		/// </summary>
		protected internal override void OnEvent(int eventType, string text, string kind, string name, string endName)
		{
			if(eventType == 1)
			{
				NamespaceMapping newFrame = new NamespaceMapping();
				frames.Add(newFrame);
			
				NamespaceMapping frame = GetCurrentFrame();
				BeginFrame(frame, name);

				if(ApplyFilters(frame))
				{
					frame.SetFound(true);
				}

				if(!this.IsSuppressed())
				{
					HandleEvent(eventType, text, kind, name, endName);
				}
			}
			else if(eventType == 2)
			{
				// The end event is handled before the match is cleared and the frame popped, so
				// the end tag is suppressed or passed exactly like its start tag and still sees
				// its frame.
				if(!this.IsSuppressed())
				{
					HandleEvent(eventType, text, kind, name, endName);
				}

				NamespaceMapping frame = GetCurrentFrame();
				if(frame.IsFound())
				{
					matchedFilter.G();
				}
				frames.RemoveAt(frames.Count - 1);
			}
			else
			{
				// Every other event type only goes through the suppression check.
				if(!this.IsSuppressed())
				{
					HandleEvent(eventType, text, kind, name, endName);
				}
			}
		}
	}



	/// <summary>
	/// Renders events as canonical XML, sorting namespace declarations and attributes and escaping
	/// values, with exclusive modes needing two passes over the input.
	/// </summary>
	internal sealed class CanonicalXmlProcessor : XmlProcessor
	{
		/// <summary>
		/// Value from ParseTransformMethod: 0 C14N, 1 C14N_COMMENTS, 2 EXC_C14N, 3
		/// EXC_C14N_COMMENTS, 4 C14N11, 5 C14N11_COMMENTS.
		/// </summary>
		private int canonicalMode;
		/// <summary>
		/// Set after a processing instruction or type 3 text written outside the root, so the next
		/// non-empty output starts on a new line.
		/// </summary>
		private bool pendingNewline;
		/// <summary>
		/// Becomes true with the first non-empty write and decides whether top-level output is
		/// preceded by "\n".
		/// </summary>
		private bool hasOutput;
		private bool includeComments;
		private bool normalizeNewlines;
		private bool noCDataEscape;
		/// <summary>
		/// 0 for the tracking pass and 1 for the rendering pass in exclusive modes; it stays 0 in
		/// the other modes.
		/// </summary>
		private int pass;
		/// <summary>
		/// Counts start events within one pass and serves as the element id tying NamespaceUsage
		/// records to frames; ToggleSuspendState sets it back to 0 so both passes number elements
		/// the same way.
		/// </summary>
		private int elementCount;
		/// <summary>
		/// Filled by SetInclusivePrefixes; FilterNamespaceDeclarations removes an entry once its
		/// declaration has been forced onto an element.
		/// </summary>
		private StringList inclusivePrefixes = new StringList();
		/// <summary>
		/// NamespaceUsage records, one added per start event in the tracking pass, looked up by
		/// element id.
		/// </summary>
		private HeaderList usages = new HeaderList();
		public CanonicalXmlProcessor(object owner, System.Object context) : base (owner, context)
		{
			ResetState();
		}

		
		/// <summary>
		/// Hides XmlProcessor.SetMode instead of overriding it, so the filter mode of the base
		/// stays as Reset left it. Whether the new mode is exclusive is passed to S.
		/// </summary>
		public new void SetMode(int value)
		{
			canonicalMode = value;
			this.S(IsExclusive());
		}

		
		/// <summary>
		/// The text is used as the comma-separated filter list.
		/// </summary>
		public void SetInputText(string text)
		{
			SetFilters(text);
		}


		/// <summary>
		/// A null value, or one for which e() gives zero, leaves the list as m() left it; otherwise
		/// Y fills it using a space separator.
		/// </summary>
		public void SetInclusivePrefixes(string prefixes)
		{
			this.inclusivePrefixes.m();

			if(prefixes == null || this.e(prefixes) == 0)
				return;

			Y(prefixes, " ", this.inclusivePrefixes);
		}


		public void SetIncludeComments(bool value)
		{
			includeComments = value;
		}

		 
		public void SetNormalizeNewlines(bool value)
		{
			this.normalizeNewlines = value;
		}
		

		public void SetNoCDataEscape(bool value)
		{
			noCDataEscape = value;
		}



		private void ResetState()
		{
			canonicalMode = 0;
			pendingNewline = false;
			hasOutput = false;
			pass = 0;
			this.elementCount = 0;
			this.usages.Clear();
			includeComments = false;
			// Newline normalization is on unless SetNormalizeNewlines turns it off.
			this.normalizeNewlines = true;	
			noCDataEscape = false;		
		}



		/// <summary>
		/// With normalization on, CR LF becomes one LF and a lone CR becomes LF: "a\r\nb\rc" turns
		/// into "a\nb\nc". References are decoded afterwards.
		/// </summary>
		private string CanonicalizeText(string text)
		{
			ByteBuffer normalized = new ByteBuffer();
			int length;
			ByteBuffer decoded, result;
			int index;
			char ch;

			if(this.normalizeNewlines)
			{
				length = this.e(text);
				for(index = 0; index < length; index++)
				{
					ch = text[index];
					if(ch == '\r')
					{
						if(index + 1 < length && text[index + 1] == '\n')
							continue;
						ch = '\n';
					}
					normalized.r(ch);
				}
				text = normalized.c();
			}

			decoded = new ByteBuffer();
			DecodeReferences(text, decoded);
			text = decoded.c();

			// Outside any element, leading characters for which kR holds are dropped, and text
			// made only of such characters yields "".
			if(GetFrameCount() == 0)
			{
				int start = 0;
				length = this.e(text);
				for(; start < length; start++)
				{
					if(!kR(text[start]))
					{
						break;
					}
				}

				if(start < length)
					text = EncodingHelper.Al(text, start);
				else
					return "";						
			}

			result = new ByteBuffer();
			length = this.e(text);
			int position = 0;
			while(position < length)
			{
				// Any '\r' left over goes through result.S("") instead of being copied with r like
				// every other character.
				char current = text[position];
				if(current == '\r')
				{
					result.S("");
				}
				else
					result.r(current);
				position++;
			}
			lmi.l(result.c());

			return lmi.c();
		}


		/// <summary>
		/// Rebuilds a processing instruction with a state machine: 0 waits for '&lt;', 1 for '?', 2
		/// skips kR characters before the target, 3 copies the target, 5 collapses a kR run, 4
		/// copies data verbatim after a line break, 6 follows '?', and 7 drops everything after
		/// '&gt;'. If kR holds for space, "&lt;?pi  x ?&gt;" gives "&lt;?pi x?&gt;": the space run
		/// becomes one space before 'x', and the run before '?' disappears.
		/// </summary>
		private string CanonicalizeProcessingInstruction(string text)
		{
			ByteBuffer result = new ByteBuffer();
			int state = 0;
			int length = this.e(text);
			int index = 0;
			
			while(index < length)
			{
				char ch = text[index];
				
				switch(state)
				{
					case 0:
						if(ch == '<')
						{
							result.r(ch);
							state = 1;
						}
						break;
					case 1:
						if(ch == '?')
						{
							result.r(ch);
							state = 2;
						}
						break;
					case 2:
						if(kR(ch))
						{
							break;
						}

						result.r(ch);

						if(ch == '?')
							state = 6;
						else
							state = 3;
						break;
					case 3:
						// CR LF is written as a single LF when normalizing and as CR LF otherwise;
						// index++ skips the LF so it is not read again.
						if(ch == '\r')
						{
							if(length > index + 1 && text[index + 1] == '\n')
							{
								if(this.normalizeNewlines)
								{
									result.r('\n');
								}
								else
								{
									result.S("\r\n");
								}
								index++;
							}
							else
							{
								result.r(this.normalizeNewlines ? '\n' : ch);
							}
							state = 4;
						}
						else if(ch == '\n')
						{
							result.r(ch);
							state = 4;
						}
						else if(kR(ch))
						{
							state = 5;
						}
						else
						{
							result.r(ch);
						}
						break;
					case 4:
						result.r(ch);

						if(ch == '?')
							state = 6;
						break;
					case 6:
						result.r(ch);

						if(ch == '>')
							state = 7;
						else
							state = 3;
						break;
					case 7:
						break;
					// A kR run followed by '?' is dropped; followed by anything else it becomes
					// exactly one space.
					case 5:
						if(kR(ch))
						{
							break;
						}

						if(ch == '?')
						{
							result.r(ch);
							state = 6;
						}
						else
						{
							result.r(' ');
							result.r(ch);
							state = 3;
						}
						break;
				}
				index++;
			}
			lmi.l(result.c());
			return lmi.c();
		}


		/// <summary>
		/// HandleEvent passes the element name as value and the raw text as raw. Escaping applies
		/// only when cB(kind, "CDATA") holds and noCDataEscape is off; otherwise result is reloaded
		/// from raw, so value is not used.
		/// </summary>
		private string CanonicalizeCData(string kind, string value, string raw)
		{
			ByteBuffer result = new ByteBuffer();

			result.l(value);
			
			if(this.cB(kind, "CDATA") && !noCDataEscape)
			{
				result.b("&", "&amp;");
				result.b("<", "&lt;");
				result.b(">", "&gt;");
			}
			else
			{
				result.l(raw);
			}

			lmi.l(result.c());
			return lmi.c();
		}


		/// <summary>
		/// Names are sorted before their values are computed, so namespaceValues and
		/// attributeValues line up index for index with the sorted name lists. Names that
		/// FilterNamespaceDeclarations set to "" get a "" value so the lists stay parallel.
		/// </summary>
		private void PrepareAttributes(StringList namespaceNames, StringList attributeNames, StringList namespaceValues, StringList attributeValues)	
		{
			ByteBuffer escaped = new ByteBuffer();

			NamespaceMapping frame = GetCurrentFrame();
			frame.CopyAllPrefixes(namespaceNames);
			frame.CopyOutputPrefixes(attributeNames);

			this.FilterNamespaceDeclarations(namespaceNames);
			this.SortNames(namespaceNames);
			SortAttributes(attributeNames);

			for(int i = 0; i < namespaceNames.k(); i++)
			{
				if(this.cB(namespaceNames.k(i), ""))
				{
					namespaceValues.U("");
				} 
				else
				{
					EscapeAttributeValue(ResolvePrefix(namespaceNames.k(i), true), escaped);
					namespaceValues.U(escaped.c());
				}
			}

			for(int i = 0; i < attributeNames.k(); i++)
			{
				EscapeAttributeValue(RenderCurrentFrame(attributeNames.k(i)), escaped);
				attributeValues.U(escaped.c());
			}
		}


		private void WriteEndTag(string name, ByteBuffer output)	
		{
			output.S("</");
			output.S(name);
			output.S(">");
		}
		

		/// <summary>
		/// Bubble sort by ByteBuffer.H: each outer pass moves the greatest remaining name to the
		/// end, so n names take at most n(n-1)/2 comparisons.
		/// </summary>
		private void SortNames(StringList names) 
		{
			ByteBuffer first = new ByteBuffer();
			ByteBuffer second = new ByteBuffer();

			for(int i = 0; i < names.k() - 1; i++)
			{
				for(int j = 0; j < names.k() - i - 1; j++)
				{
					first.l(names.k(j));
					second.l(names.k(j + 1));

					if(ByteBuffer.H(first.c(), second.c()) > 0)
					{
						names.k(j, second.c());
						names.k(j + 1, first.c());
					}
				}
			}
		}
		

		/// <summary>
		/// Bubble sort with two swap tests per pair. The first uses the AA("") results of both
		/// prefixes and, when both pass, the local names; the second applies when neither passes
		/// and compares the values ResolvePrefix returns for each prefix, then the local names on a
		/// tie. The first test needs secondPrefix to pass AA("") and the second needs it to fail,
		/// so a pair is swapped at most once.
		/// </summary>
		private void SortAttributes(StringList names)
		{
			ByteBuffer firstPrefix = new ByteBuffer();
			ByteBuffer firstLocal = new ByteBuffer();
			ByteBuffer secondPrefix = new ByteBuffer();
			ByteBuffer secondLocal = new ByteBuffer();
			ByteBuffer first = new ByteBuffer();
			ByteBuffer second = new ByteBuffer();

			for(int i = 0; i < names.k() - 1; i++)
			{
				for(int j = 0; j < names.k() - i - 1; j++)
				{
					first.l(names.k(j));
					second.l(names.k(j + 1));

					H(first.c(), firstPrefix, firstLocal);
					H(second.c(), secondPrefix, secondLocal);

					if((!firstPrefix.AA("") && secondPrefix.AA("")) || (firstPrefix.AA("") && secondPrefix.AA("") && ByteBuffer.H(firstLocal.c(), secondLocal.c()) > 0))
					{
						names.k(j, second.c());
						names.k(j + 1, first.c());
					}

					if(!firstPrefix.AA("") && !secondPrefix.AA(""))
					{
						firstPrefix.l(this.ResolvePrefix(cw("xmlns:", firstPrefix.c()), true));
						secondPrefix.l(this.ResolvePrefix(cw("xmlns:", secondPrefix.c()), true));

						if(ByteBuffer.H(firstPrefix.c(), secondPrefix.c()) > 0 || 
							(ByteBuffer.H(firstPrefix.c(), secondPrefix.c()) == 0 && ByteBuffer.H(firstLocal.c(), secondLocal.c()) > 0))
						{
						   names.k(j, second.c());
						   names.k(j + 1, first.c());
						}
					}
				}
			}
		}

		
		/// <summary>
		/// References are decoded first, then '"' becomes &amp;quot; and each character
		/// IsControlChar accepts becomes a hex reference, so a tab (code 9) is written as
		/// "&amp;#x9;". Other characters are copied unchanged.
		/// </summary>
		private void EscapeAttributeValue(string value, ByteBuffer output)
		{
			ByteBuffer source = new ByteBuffer();
			ByteBuffer decoded = new ByteBuffer();

			output.G();
			source.l(value);

			this.DecodeReferences(source.c(), decoded);
			value = decoded.c();

			int length = this.e(value);

			for(int i = 0; i < length; i++)
			{
				char ch = value[i];
				if(ch == '"')
				{
					output.S("&quot;");
				}
				else if(IsControlChar(ch))
				{
					AppendCharReference(output, ch);
				}
				else
				{
					output.r(ch);
				}
			}
		}


		/// <summary>
		/// Decides which namespace declarations the current start tag writes, setting entries to ""
		/// in place instead of removing them so indices stay aligned.
		/// </summary>
		private void FilterNamespaceDeclarations(StringList names) 
		{
			NamespaceMapping frame = GetCurrentFrame();

			if(IsExclusive())
			{
				// In exclusive modes the list is replaced by the prefixes the tracking pass marked
				// for this element id, or m() is called on it when no record exists.
				NamespaceUsage usage = FindUsage(this.elementCount);

				if(usage == null)
				{
					names.m();
				}
				else
				{
					usage.CopyUsed(names);
				}

				if(this.inclusivePrefixes.k() > 0) 
				{
					ByteBuffer uri = new ByteBuffer();
					ByteBuffer prefixName = new ByteBuffer();
					StringList ancestorPrefixes = new StringList();

					this.CollectNamespaces(ancestorPrefixes);
					StringList handled = new StringList();

					for(int i = 0; i < this.inclusivePrefixes.k(); i++) 
					{
						prefixName.l("");
						prefixName.S(this.inclusivePrefixes.k(i));

						uri.G();

						// The "xmlns:#default" entry is rewritten before lookup; the prefix is
						// looked for on the current frame, and then among ancestors, resolving
						// from the parent outward.
						if (prefixName.AA("xmlns:#default")) prefixName.l("");

						frame.TryFindPrefix(prefixName.c(), uri);

						if(uri.l() <= 0) 
						{
							int position = ancestorPrefixes.I(prefixName.c());
							if(position != -1)
							{
								uri.l(this.ResolvePrefix(prefixName.c(), false));	
							}
						}

						if(uri.l() > 0) 
						{
							if(names.I(prefixName.c()) < 0)
							{
								/* Force the output of the declaration */
								names.U(prefixName.c());
							}

							// Indices of forced prefixes are collected and removed from
							// inclusivePrefixes below, so each inclusive prefix is forced on at
							// most one element: the first where it resolves.
							handled.m(i);

							if(IsExclusive())
							{
								usage.MarkUsed(prefixName.c());	
								ReleasePrefix(prefixName.c(), uri.c());
							}
						}
					}

					if(handled.k() > 0)
					{
						StringList remaining = new StringList();
						for(int j = 0; j < inclusivePrefixes.k(); j++) 
						{
							bool isHandled = false;
							for(int h = 0; h < handled.k(); h++) 
							{
								int handledIndex = handled.o(h);
								if(handledIndex == j) 
								{
									isHandled = true;
									break;
								}
							}
							if(!isHandled) 
							{
								remaining.U(inclusivePrefixes.k(j));
							}
						}
						inclusivePrefixes.m();
						for(int j = 0; j < remaining.k(); j++) 
						{
							inclusivePrefixes.U(remaining.k(j));
						}
					}
				}
			}
			else
			{
				// At the root of a matched subtree, ancestor declarations the frame lacks are
				// copied into it and listed, so the subtree's output carries the namespaces it
				// inherits.
				if(frame.IsFound())
				{
					StringList ancestorPrefixes = new StringList();
					this.CollectNamespaces(ancestorPrefixes);

					for(int i = 0; i < ancestorPrefixes.k(); i++) 
					{
						string prefixName = ancestorPrefixes.k(i);

						ByteBuffer uri = new ByteBuffer();
						if(!frame.TryFindPrefix(prefixName, uri))
						{
							frame.AddNamespace(prefixName, this.ResolvePrefix(prefixName, false));
							names.U(prefixName);
						}
					}
				}

				ByteBuffer declaredUri = new ByteBuffer();
		
				// A name is dropped when the current frame does not declare it or when
				// IsRedundantDeclaration says an output ancestor already declares the same value.
				for(int i = 0; i < names.k(); i++) 
				{
					string name = names.k(i);
					if(!frame.TryFindPrefix(name, declaredUri) || this.IsRedundantDeclaration(name, declaredUri.c())) 
					{
						names.k(i, "");
					}
				}
			}
		}
		

		/// <summary>
		/// Returns the index just past a recognised reference, or -1. Only &amp;apos;, &amp;quot;
		/// and numeric references are handled. Hex "&amp;#x1F;" gives 1*16+15 = 31 and returns
		/// start+6; decimal "&amp;#65;" gives 65. Hex values above 255 and decimal values above
		/// 65535 yield -1, and so does any non-digit before the end.
		/// </summary>
		private int DecodeReference(string text, int start, ByteBuffer decoded) 
		{
			if(start + 5 < this.e(text)) 
			{
				if(PipeBase.p(this.f(text, start, start + 6), "&apos;"))
				{
					decoded.l("'");
					return start + 6;
				}
			}

			if(start + 5 < this.e(text)) 
			{
				if(PipeBase.p(this.f(text, start, start + 6), "&quot;"))
				{
					decoded.l("\"");
					return start + 6;
				}
			}

			if(!(start + 3 < this.e(text)))
			{
				return -1;
			}

			if(PipeBase.p(this.f(text, start, start + 3), "&#x"))
			{
				int end = this.k(text, ";", start + 3);

				if(end < 0) 
				{
					return -1;
				}

				int value = 0;
				for(int i = start + 3; i < end; i++) 
				{
					char ch = text[i];
					if(ch >= '0' && ch <= '9') 
					{
						value = value * 16 + ch - '0';
					}
					else if(ch >= 'a' && ch <= 'f')
					{
						value = value * 16 + ch - 'a' + 10;
					}
					else if(ch >= 'A' && ch <= 'F')
					{
						value = value * 16 + ch - 'A' + 10;
					}
					else
					{
						return -1;
					}
				}

				if(value > 255) 
				{
					return -1;
				}

				decoded.G();
				decoded.r((char)value);

				return end + 1;
			}

			if(PipeBase.p(this.f(text, start, start + 2), "&#"))
			{
				int end = this.k(text, ";", start + 2);

				if(end < 0) 
				{
					return -1;
				}

				int value = 0;
				for(int i = start + 2; i < end; i++) 
				{
					char ch = text[i];
					if(ch >= '0' && ch <= '9') 
					{
						value = value * 10 + ch - '0';
					}
					else
					{
						return -1;
					}
				}

				if(value > 65535)
				{
					return -1;
				}

				decoded.G();
				decoded.r((char)value);

				return end + 1;
			}

			return -1;
		}
		

		/// <summary>
		/// When DecodeReference gives -1, the '&amp;' itself is written and scanning resumes just
		/// past it, so references such as &amp;amp; stay literal. Each iteration moves past at
		/// least the '&amp;', so the loop ends.
		/// </summary>
		private void DecodeReferences(string text, ByteBuffer output)	
		{
			ByteBuffer decoded = new ByteBuffer();
			while(true)
			{
				int ampersand = this.k(text, "&", 0);
				if(ampersand < 0) 
				{
					output.S(text);
					return;
				}

				output.S(this.f(text, 0, ampersand));

				int next = this.DecodeReference(text, ampersand, decoded);
				if(next < 0) 
				{
					output.S("&");
					text = this.cY(text, ampersand + 1);
				}
				else
				{
					output.S(decoded.c());
					text = this.cY(text, next);
				}
			}
		}


		/// <summary>
		/// Only the low byte is used, and its hex digits are gathered least significant first and
		/// then written in reverse: 31 yields digit 15 ('F'), then 1, giving "&amp;#x1F;".
		/// </summary>
		private void AppendCharReference(ByteBuffer output, char ch)
		{
			output.S("&#x");
			StringList digits = new StringList();
			string[] hexDigits = new string[] { "0", "1", "2", "3", "4", "5", "6",
				"7", "8", "9", "A", "B", "C", "D", "E", "F" };

			int value = ch & 0xFF;
			while(value > 0)
			{
				int digit = value % 16;
				value /= 16;
				digits.U(hexDigits[digit]);
			}

			for(int i = digits.k() - 1; i >= 0; i--)
			{
				output.S(digits.k(i));
			}
			output.S(";");
		}	
		

		/// <summary>
		/// Namespace declarations come first and attributes after, each list in sorted order;
		/// declaration entries set to "" are skipped.
		/// </summary>
		private void WriteStartTag(string name, StringList namespaceNames, StringList attributeNames, StringList namespaceValues, StringList attributeValues, ByteBuffer output)
		{
			output.S("<");
			output.S(name);

			for(int i = 0; i < namespaceNames.k(); i++)
			{
				if(PipeBase.p(namespaceNames.k(i), ""))
					continue;

				output.S(" ");
				output.S(namespaceNames.k(i));
				output.S("=\"");
				output.S(namespaceValues.k(i));
				output.S("\"");
			}

			for(int i = 0; i < attributeNames.k(); i++)
			{
				output.S(" ");
				output.S(attributeNames.k(i));
				output.S("=\"");
				output.S(attributeValues.k(i));
				output.S("\"");
			}

			output.S(">");
		}

		
		/// <summary>
		/// Only the low byte counts: codes 0 to 31 and 127 match.
		/// </summary>
		private bool IsControlChar(char ch) 
		{
			int code = ch & 0xFF;
			return code == 127 || (code >= 0 && code <= 31);
		}
		

		/// <summary>
		/// A frame that matched a filter never has a redundant declaration. Otherwise ancestors are
		/// walked from the parent outward, stopping after the first found ancestor, and the first
		/// one declaring the prefix decides by comparing values. With no declaring ancestor, a
		/// declaration is redundant only when e(uri) is zero.
		/// </summary>
		private bool IsRedundantDeclaration(string prefix, string uri)
		{
			NamespaceMapping frame = GetCurrentFrame();
			if(frame.IsFound())
				return false;

			ByteBuffer found = new ByteBuffer();
			int start = GetFrameCount() - 2;

			bool reachedFilterRoot = false;
			for(int i = start; i >= 0; i--)
			{
				if(reachedFilterRoot)
				{
					break;
				}

				NamespaceMapping ancestor = GetFrameAt(i);
				if(ancestor.IsFound())
				{
					reachedFilterRoot = true;
				}

				if(ancestor.TryFindPrefix(prefix, found))
				{
					return found.AA(uri);
				}
			}

			if(this.e(uri) == 0)
				return true;

			return false;
		}


		/// <summary>
		/// Modes 2 and 3 are the ones ParseTransformMethod gives to EXC_C14N and EXC_C14N_COMMENTS.
		/// </summary>
		private bool IsExclusive()
		{
			return canonicalMode == 3 || canonicalMode == 2;
		}
		

		/// <summary>
		/// Searches newest first, so the latest record for an id wins.
		/// </summary>
		private NamespaceUsage FindUsage(int elementId)	
		{
			for(int i = this.usages.Count - 1; i >= 0; i--)
			{
				NamespaceUsage usage = (NamespaceUsage)this.usages[i];
				if(usage.GetElementId() == elementId)
					return usage;
			}
			return null;
		}
		

		/// <summary>
		/// Finds the first record that marks the prefix as used; each later record whose Lookup
		/// gives nothing or the same uri has the prefix unmarked. Records left with no used
		/// prefixes are then removed, walking backward so removals do not shift entries not yet
		/// visited.
		/// </summary>
		private void ReleasePrefix(string prefix, string uri)	
		{
			bool found = false;
			int index = 0;
		
			while(index < this.usages.Count)
			{
				NamespaceUsage usage = (NamespaceUsage)this.usages[index];
				if(!found)
				{
					if(usage.IsUsed(prefix))
					{
						found = true;
					}
				}
				else
				{
					ByteBuffer declared = new ByteBuffer();
					usage.Lookup(prefix, declared);

					if(declared.l() <= 0 || declared.AA(uri))
					{
						usage.Unmark(prefix);
					}
				}
				index++;
			}

			for(int i = this.usages.Count - 1; i >= 0; i--)
			{
				NamespaceUsage candidate = (NamespaceUsage)this.usages[i];
				if(candidate.UsedCount() == 0)
				{
					this.usages.RemoveAt(i);
				}
			}
		}
		

		/// <summary>
		/// Matches by reference and removes one record only.
		/// </summary>
		private void RemoveUsage(NamespaceUsage usage)
		{
			for(int i = this.usages.Count - 1; i >= 0; i--)
			{
				NamespaceUsage candidate = (NamespaceUsage)this.usages[i];
				if(candidate == usage)
				{
					this.usages.RemoveAt(i);
					return;
				}
			}
		}
			
	
		/// <summary>
		/// Runs only in the tracking pass. On a start event the record and the frame both get
		/// elementCount, which HandleEvent has already raised, so the end event and the rendering
		/// pass can find the record again.
		/// </summary>
		private void TrackExclusiveNamespaces(int eventType)
		{
			if(eventType == 1)
			{
				StringList prefixes = new StringList();

				NamespaceUsage newUsage = new NamespaceUsage();
				this.usages.Add(newUsage);

				NamespaceUsage usage = (NamespaceUsage)this.usages[this.usages.Count - 1];
				NamespaceMapping frame = this.GetCurrentFrame();

				frame.SetIndex(this.elementCount);
				usage.SetElementId(this.elementCount);

				CollectVisiblyUsedPrefixes(frame, prefixes);

				// A visibly used prefix is marked only when IsPrefixRendered says no ancestor
				// already renders it with the same value.
				for(int i = 0; i < prefixes.k(); i++)
				{
					if(IsPrefixRendered(prefixes.k(i)))
						continue;
					usage.MarkUsed(prefixes.k(i));
				}

				// Declared names are trimmed through cY before being checked against
				// inclusivePrefixes, and a match is marked with its untrimmed name.
				if(this.inclusivePrefixes.k() > 0)
				{
					StringList declared = new StringList();
					frame.CopyAllPrefixes(declared);

					for(int i = 0; i < declared.k(); i++) 
					{
						ByteBuffer prefixName = new ByteBuffer();
						prefixName.l(declared.k(i));
						if(prefixName.AN("")) 
						{
							prefixName.l(cY(prefixName.c(), 5));
							if(prefixName.AN(":")) 
							{
								prefixName.l(cY(prefixName.c(), 1));
							}
						}
						if(!(inclusivePrefixes.I(prefixName.c()) == -1))
						{
							usage.MarkUsed(declared.k(i));
						}
					}
				}

				usage.CopyTo(frame);
			}
			else if(eventType == 2)
			{
				// A record that ends up with no used prefixes is dropped at the end tag.
				NamespaceMapping frame = this.GetCurrentFrame();
				NamespaceUsage usage = this.FindUsage(frame.GetIndex());
				if(usage.UsedCount() == 0)
				{
					this.RemoveUsage(usage);
				}
			}
		}
		
	
		/// <summary>
		/// Collects ":"-led prefixes from output names whose Af(":") result is positive and from
		/// the element name, skipping duplicates. The element's entry is added even when its name
		/// has no such position.
		/// </summary>
		private void CollectVisiblyUsedPrefixes(NamespaceMapping frame, StringList prefixes)
		{
			ByteBuffer name = new ByteBuffer();
			ByteBuffer prefixName = new ByteBuffer();
			StringList attributeNames = new StringList();

			prefixes.m();
			int colon = -1;

			frame.CopyOutputPrefixes(attributeNames);

			for(int i = 0; i < attributeNames.k(); i++)
			{
				prefixName.l("");
				name.l(attributeNames.k(i));
				colon = name.Af(":");
				if(colon > 0)
				{
					name.d(0, colon);
					prefixName.S(":");
					prefixName.S(name.c());
					if (prefixes.I(prefixName.c()) < 0)
					{
						prefixes.U(prefixName.c());
					}
				}
			}
			prefixName.l("");
			name.l(frame.GetName());
			colon = name.Af(":");
			if(colon > 0)
			{
				name.d(0, colon);
				prefixName.S(":");
				prefixName.S(name.c());
			}

			if(prefixes.I(prefixName.c()) < 0)
			{
				prefixes.U(prefixName.c());
			}
		}
		

		/// <summary>
		/// Walks ancestors from the parent outward; the first one whose record marks the prefix
		/// decides: rendered only when the value seen there equals the current value. With no such
		/// ancestor, the result follows cB("", resolved value).
		/// </summary>
		private bool IsPrefixRendered(string prefix) 
		{
			for(int i = this.GetFrameCount() - 2; i >= 0; i--)
			{
				NamespaceMapping frame = this.GetFrameAt(i);
				NamespaceUsage usage = this.FindUsage(frame.GetIndex());
				if(usage != null)
				{
					if(usage.IsUsed(prefix))
					{
						ByteBuffer rendered = new ByteBuffer();
						rendered.l(this.ResolvePrefixFrom(prefix, i));
						return rendered.AA(this.ResolvePrefix(prefix, true));
					}
				}
			}

			if(cB("", this.ResolvePrefix(prefix, true)))
			{
				return true;
			}

			return false;
		}


		protected internal override void HandleEvent(int eventType, string text, string kind, string name, string endName)
		{
			// Counted on every start event in both passes, so element ids match between tracking
			// and rendering.
			if(eventType == 1)
				this.elementCount++;

			// In the exclusive tracking pass nothing is written; events only feed
			// TrackExclusiveNamespaces.
			if(IsExclusive() && pass == 0)
			{
				this.TrackExclusiveNamespaces(eventType);
			}
			else if(eventType == 1)
			{
				StringList namespaceNames = new StringList();
				StringList attributeNames = new StringList();
				StringList namespaceValues = new StringList();
				StringList attributeValues = new StringList();

				PrepareAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);

				ByteBuffer tag = new ByteBuffer();
				this.WriteStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, tag);
				this.WriteOutput(eventType, tag.c());
			}
			else if(eventType == 2) 
			{
				ByteBuffer tag = new ByteBuffer();
				this.WriteEndTag(endName, tag);
				this.WriteOutput(eventType, tag.c());
			}
			else if(eventType == 5) 
			{
				ByteBuffer instruction = new ByteBuffer();
				instruction.l(CanonicalizeProcessingInstruction(text));

				/* Skip over xml version declaration */
				if(instruction.AG("xml version"))
					return;

				/* Skip over empty declaration */
				if(instruction.l() == 0)
					return;

				this.WriteOutput(eventType, instruction.c());
			}
			else if(eventType == 3) 
			{
				// Type 3 text is written unchanged only in modes 1, 3 and 5, the ones
				// ParseTransformMethod gives to the _COMMENTS methods.
				if(this.canonicalMode == 1 || this.canonicalMode == 3 || this.canonicalMode == 5)
				{
					this.WriteOutput(eventType, text);
				}
			}
			else if(eventType == 0) 
			{
				this.WriteOutput(eventType, this.CanonicalizeText(text));
			}
			else if(eventType == 6) 
			{
				this.WriteOutput(eventType, this.CanonicalizeCData(kind, name, text));
			}
			else if(eventType == 4) 
			{
				if(includeComments)
				{
					this.WriteOutput(eventType, this.CanonicalizeText(text));
				}
			}
		}


		/// <summary>
		/// In exclusive modes the first call switches to the rendering pass, resets the element
		/// count and calls U() and a() instead of the base method. The second call returns to pass
		/// 0, clears usages and calls the base, so the base runs once per two calls.
		/// </summary>
		protected internal override void ToggleSuspendState() 
		{
			if(IsExclusive()) 
			{
				if(pass == 0) 
				{
					pass = 1;
					elementCount = 0;
					U();
					a();
				}
				else 
				{
					pass = 0;
					elementCount = 0;
					usages.Clear();
					base.ToggleSuspendState();
				}
			}
			else 
			{
				base.ToggleSuspendState();
			}
		}


		/// <summary>
		/// Outside the root, a processing instruction or type 3 text is preceded by "\n" once
		/// something has been written, and sets pendingNewline. For example, a PI before the root
		/// element is written and then "\n" comes ahead of the root start tag; empty text does not
		/// use up pendingNewline.
		/// </summary>
		protected internal override void WriteOutput(int eventType, string text) 
		{
			if((eventType == 5 || eventType == 3) && GetFrameCount() == 0) 
			{
				if(this.hasOutput)
					base.cc("\n");
				base.cc(text);
				pendingNewline = true;
			}
			else 
			{
				if(pendingNewline && this.e(text) > 0) 
				{
					base.cc("\n");
					pendingNewline = false;
				}
				base.cc(text);
			}
			if(!hasOutput && this.e(text) > 0)
				hasOutput = true;
		}
	}



	/// <summary>
	/// Ordered list of processors in which the output of each one becomes the input of the next.
	/// </summary>
	internal class TransformPipe2 : PipeBase, IPipeline2
	{
		/// <summary>
		/// Each processor gets its position through n(), which lets WriteToProcessor and
		/// FlushProcessor find the following one.
		/// </summary>
		protected internal HeaderList Processors = new HeaderList();
		/// <summary>
		/// Gathers what the last processor writes; DigestPipe2 stores the digest here instead.
		/// </summary>
		protected internal ByteBuffer Result = new ByteBuffer();
		
		internal TransformPipe2() 
		{
			Reset();
		}
		
		public int GetProcessorCount()
		{
			return this.Processors.Count;
		}


		/// <summary>
		/// Processor built with a null owner, while AddConfiguredProcessor passes this pipe;
		/// S(true) is called only when k() is not null.
		/// </summary>
		public void AddBasicProcessor(string filterList, int mode) 
		{
			XmlProcessor processor = new XmlProcessor(null, new System.Object());
			this.Processors.Add(processor);
			
			XmlProcessor added = (XmlProcessor)this.Processors[this.Processors.Count - 1];
			added.e(this);
			added.k(this.k());
			added.n(this.Processors.Count - 1);
			added.Q(false);
			added.SetMode(mode);
			added.SetFilters(filterList);
			if(added.k() != null) 
			{
				added.S(true);
			}	
		}


		public void AddCanonicalProcessor(string method, string filterList, bool includeComments, bool normalizeNewlines, string inclusivePrefixes) 
		{
			// CDATA escaping stays on for this variant.
			this.AddConfiguredProcessor(method, filterList, includeComments, normalizeNewlines, inclusivePrefixes, false);
		}


		public void AddConfiguredProcessor(string method, string filterList, bool includeComments, bool normalizeNewlines, string inclusivePrefixes, bool noCDataEscape) 
		{
			CanonicalXmlProcessor processor = new CanonicalXmlProcessor(this, new System.Object());
			this.Processors.Add(processor);
			
			CanonicalXmlProcessor added = (CanonicalXmlProcessor)this.Processors[this.Processors.Count - 1];
			added.e(this);
			added.k(this.k());
			added.n(this.Processors.Count - 1);
			added.Q(false);

			added.SetInputText(filterList);
			// An unsupported method name makes ParseTransformMethod throw here.
			added.SetMode(this.ParseTransformMethod(method));
			added.SetIncludeComments(includeComments);
			added.SetNormalizeNewlines(normalizeNewlines);
			added.SetInclusivePrefixes(inclusivePrefixes);
			added.SetNoCDataEscape(noCDataEscape);

			if(added.k() != null) 
			{
				added.S(true);	
			}
		}

		public override void ResetPipe()
		{
			this.Processors.Clear();
			Result.G();
		}


		/// <summary>
		/// Only the first processor is fed directly; later ones get data through WriteToProcessor.
		/// The report is written on the final chunk.
		/// </summary>
		public void ProcessInput(string input, bool isFinal) 
		{
			if(this.Processors.Count > 0) 
			{
				XmlProcessor first = (XmlProcessor)this.Processors[0];
				first.S(input, isFinal);
			}

			if(isFinal)
			{
				this.WriteReport();
			}
		}


		/// <summary>
		/// Result.G() runs before the first processor gets the input, and a report is written after
		/// a() is called on it.
		/// </summary>
		public void SetPipeInput(string input) 
		{
			Result.G();
			if(this.Processors.Count > 0) 
			{
				XmlProcessor first = (XmlProcessor)this.Processors[0];
				first.v(input);
				first.a();
			}

			WriteReport();
		}
		

		public virtual string GetResult()
		{
			return Result.c();
		}


		/// <summary>
		/// Data from processor index goes to the next one as a non-final chunk; data from the last
		/// one goes to Result.
		/// </summary>
		public virtual void WriteToProcessor(int index, string data)
		{
			if(index < GetProcessorCount() - 1) 
			{
				XmlProcessor next = (XmlProcessor)this.Processors[index + 1];
				next.S(data, false);
			} 
			else 
			{
				Result.S(data);
			}
		}


		/// <summary>
		/// The next processor gets a final call with no data; for the last processor nothing
		/// happens here.
		/// </summary>
		public virtual void FlushProcessor(int index) 
		{
			if(index < GetProcessorCount() - 1) 
			{
				XmlProcessor next = (XmlProcessor)Processors[index + 1];
				next.S("", true);
			}
		}


		/// <summary>
		/// Maps method names to canonicalMode values through AK, e.g. "EXC_C14N_COMMENTS" gives 3.
		/// Any other name throws CryptoException 602 with the name put into the message.
		/// </summary>
		private int ParseTransformMethod(string method) 
		{
			int mode = -1;
			ByteBuffer name = new ByteBuffer();
			name.l(method);

			if(name.AK("EXC_C14N")) 
			{
				mode = 2;
			} 
			else if(name.AK("EXC_C14N_COMMENTS")) 
			{
				mode = 3;
			} 
			else if(name.AK("C14N")) 
			{
				mode = 0;
			} 
			else if(name.AK("C14N_COMMENTS")) 
			{
				mode = 1;
			} 
			else if(name.AK("C14N11")) 
			{
				mode = 4;
			} 
			else if(name.AK("C14N11_COMMENTS")) 
			{
				mode = 5;
			} 
			else 
			{
				ByteBuffer message = new ByteBuffer();
				message.l("The transform method '{0}' is not supported.");
				message.b("{0}", method);
				throw new CryptoException(602, message.c());
			}

			return mode;
		}


		/// <summary>
		/// Runs only when k() is not null; each processor's p() is reported and then G("") is
		/// called on it.
		/// </summary>
		protected internal virtual void WriteReport() 
		{
			if(this.k() == null)
				return;

			U(this.co("The pipe contains {0} XML processors.",
				this.Processors.Count));

			for(int i = 0; i < Processors.Count; i++) 
			{
				XmlProcessor processor = (XmlProcessor)this.Processors[i];
				U(this.co("Input for processor {0}:", i));
				U(processor.p());

				processor.G("");
			}

			U("Output for the last processor:");
			U(this.Result.c());
		}
	}


	/// <summary>
	/// Hashes the last processor's output instead of storing it, counting the bytes fed to the
	/// hash.
	/// </summary>
	internal sealed class DigestPipe2 : TransformPipe2	
	{
		private HashEngine hashEngine; 
		/// <summary>
		/// Number of bytes hashed so far; the GetProcessorCount declared here hides the base one
		/// and returns this, while base.GetProcessorCount still gives the processor count.
		/// </summary>
		private long byteCount; 
		private ByteBuffer algorithm = new ByteBuffer();
		private ByteBuffer traceOutput = new ByteBuffer();
		public DigestPipe2() 
		{
			hashEngine = new HashEngine(null, new System.Object());
			hashEngine.v(false);
			byteCount = 0L;
		}

		/// <summary>
		/// SHA1, SHA256 and SHA512 select 0, 2 and 4 on hashEngine.k; any other name throws
		/// CryptoException 602.
		/// </summary>
		public void SetAlgorithm(string name) 
		{
			algorithm.l(name);
			if(algorithm.AK("SHA1")) 
			{ 
				hashEngine.k(0);
			} 
			else if(algorithm.AK("SHA256")) 
			{
				hashEngine.k(2);
			} 
			else if(algorithm.AK("SHA512")) 
			{
				hashEngine.k(4);
			} 
			else 
			{
				ByteBuffer message = new ByteBuffer();
				message.l("The hash algorithm '{0}' is not supported.");
				message.b("{0}", name);
				throw new CryptoException(602, message.c());
			}
		}


		public void SetByteCount(long count) 
		{
			byteCount = count;
		}


		public new long GetProcessorCount() 
		{
			return byteCount;
		}


		/// <summary>
		/// Output of the last processor is encoded with EncodingHelper.nw, counted and passed to
		/// hashEngine.H with false; output of earlier processors moves on through the base.
		/// </summary>
		public override void WriteToProcessor(int index, string data)
		{
			if(index == base.GetProcessorCount() - 1) 
			{
				this.AppendTrace(data);
				byte[] bytes = EncodingHelper.nw(data);
				byteCount += bytes.Length;
				hashEngine.H(bytes, false);
			}
			else 
			{
				base.WriteToProcessor(index, data);
			}
		}


		/// <summary>
		/// hashEngine.H gets an empty array with true, and Result is set from hashEngine.e()
		/// through EncodingHelper.
		/// </summary>
		public override void FlushProcessor(int index) 
		{
			if(index == base.GetProcessorCount() - 1) 
			{
				hashEngine.H(new byte[0], true);
				Result.l(EncodingHelper.nf(EncodingHelper.r(hashEngine.e())));
			}
			else 
			{
				base.FlushProcessor(index);
			}
		}

		
		/// <summary>
		/// The gathered trace is passed to l and then G() is called on traceOutput after the
		/// report.
		/// </summary>
		protected internal override void WriteReport() 
		{
			if(this.k() == null)
				return;

			U(this.cL("The digest method of the pipe is {0}.",
				algorithm.c()));

			U(co("There are {0} XML processors.",
				this.Processors.Count));

			for(int i = 0; i < Processors.Count; i++) 
			{
				XmlProcessor processor = (XmlProcessor)this.Processors[i];
				U(this.co("Input for processor {0}:", i));
				U(processor.p());

				processor.G("");
			}

			this.l("Output for the last processor:");
			this.l(this.traceOutput.c());

			U("The digest value of the pipe:");
			U(this.Result.c());

			this.traceOutput.G();
		}


		/// <summary>
		/// Data is kept for the report only when k() is not null and its Lh() equals 3.
		/// </summary>
		private void AppendTrace(string data) 
		{
			if(this.k() != null && this.k().Lh() == 3)
				this.traceOutput.S(data);
		}
	}
}
