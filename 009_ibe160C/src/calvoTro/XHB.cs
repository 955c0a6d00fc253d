/*
 * Converts between segment objects and an XML form by delegating to an inner XHd. Y(int) picks
 * that inner handler from the first segment name in an interchange's Meta block (ISA, UNB or STX),
 * and most overrides forward to it, doing nothing or falling back to base while it is null. The
 * public a(fg, fg, fg) reads one XML fragment and returns a header, a segment, or a trailer built
 * from running counters when the fragment is a bare closing tag. N(Xwa, ...) goes the other way
 * and emits markup for one segment. Each header resets the lower counters, so fragments must be
 * read in document order.
 */
using System;

namespace calvoTro
{
	internal sealed class XHB : XHd
	{
		/// <summary>
		/// Null until Y selects a handler; while null, the forwarding overrides either do nothing
		/// or defer to base.
		/// </summary>
		private XHd inner;
		/// <summary>
		/// Segments read since the last transaction header; the transaction trailer is given this
		/// value plus two.
		/// </summary>
		private int segmentCount;
		/// <summary>
		/// Transactions read since the last interchange or group header.
		/// </summary>
		private int transactionCount;
		/// <summary>
		/// Groups read since the interchange header; when it is zero, the interchange trailer takes
		/// transactionCount instead.
		/// </summary>
		private int groupCount;
		/// <summary>
		/// Each header is kept so that a later closing tag can build the matching trailer from it.
		/// </summary>
		private Xwa interchangeHeader;
		private Xwa groupHeader;
		private Xwa transactionHeader;
		/// <summary>
		/// Set only when the current interchange element carried a Delimiters attribute that was
		/// applied through Ro; reported by w().
		/// </summary>
		private bool delimitersFromXml;
		/// <summary>
		/// Passed to the Xaa constructor when format 0 is chosen; Rf sets it back to true.
		/// </summary>
		private bool x12Setting;
		/// <summary>
		/// Chooses between writing schema descriptions as XML comments or as desc attributes, and
		/// enables the code-value comment in AppendElement.
		/// </summary>
		private bool descriptionsAsComments;
		private bool alternateNames;
		/// <summary>
		/// Name of the transaction element that N opened, so the next tag accepted by base.c closes
		/// it first.
		/// </summary>
		private fg currentTransactionName = new fg();
		/// <summary>
		/// When non-empty, this XML is read as the Interchange Meta block in place of the element's
		/// first child, and it lets an unclosed Interchange tag pass the initial check in a().
		/// </summary>
		private fg interchangeTemplate = new fg();
		private fg groupTemplate = new fg();
		private fg transactionTemplate = new fg();

		/// <summary>
		/// Registers the container tag names and sets the same defaults that Rf restores.
		/// </summary>
		public XHB() : base()
		{
			RegisterTags();
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			delimitersFromXml = false;
			x12Setting = true;
			descriptionsAsComments = false;
			alternateNames = false;
		}

		public XHB(bool setting) : base()
		{
			RegisterTags();
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			delimitersFromXml = false;
			x12Setting = setting;
			descriptionsAsComments = false;
			alternateNames = false;
		}

		public void G(bool setting)
		{
			x12Setting = setting;
		}

		/// <summary>
		/// Acts only on a change and forwards it to inner, so both stay in step; Y also copies j()
		/// into newly created Xaa and XHR handlers.
		/// </summary>
		public override void RK(bool value)
		{
			if (value != j())
			{
				base.RK(value);
				if (inner != null)
				{
					inner.RK(value);
				}
			}
		}

		public void S(bool value)
		{
			descriptionsAsComments = value;
		}

		public void l(bool value)
		{
			alternateNames = value;
		}

		public void c(string template)
		{
			interchangeTemplate.N(template);
		}

		public void O(string template)
		{
			groupTemplate.N(template);
		}

		public void F(string template)
		{
			transactionTemplate.N(template);
		}

		public bool w()
		{
			return delimitersFromXml;
		}

		/// <summary>
		/// Applies only when inner reports Ry() == 1, the XHR case that the cast relies on;
		/// otherwise the value is ignored.
		/// </summary>
		public void a(int value)
		{
			if (inner != null && inner.Ry() == 1)
			{
				XHR edifact = (XHR)inner;
				edifact.Rf(value);
			}
		}

		/// <summary>
		/// Falls back to 1 when there is no inner handler or it is not the XHR kind.
		/// </summary>
		public int H()
		{
			if (inner != null && inner.Ry() == 1)
			{
				XHR edifact = (XHR)inner;
				return edifact.S();
			}
			else
			{
				return 1;
			}
		}

		public void d(string value)
		{
			if (inner != null && inner.Ry() == 1)
			{
				XHR edifact = (XHR)inner;
				edifact.Rp(value);
			}
		}

		public XHd P()
		{
			return inner;
		}

		public override int Ry()
		{
			return 2;
		}

		/// <summary>
		/// Sets all five delimiter slots to '\0'.
		/// </summary>
		public override void Rt(XHO delimiters)
		{
			delimiters.r('\0');
			delimiters.G('\0');
			delimiters.P('\0');
			delimiters.M('\0');
			delimiters.N('\0');
		}

		public override void Eq(Xwa segment, fg output)
		{
			if (inner != null)
			{
				inner.Eq(segment, output);
			}
		}

		public override void EU(Xwa segment, fg output)
		{
			if (inner != null)
			{
				inner.EU(segment, output);
			}
		}

		public override void EC(Xwa segment, fg output)
		{
			if (inner != null)
			{
				inner.EC(segment, output);
			}
		}

		public override void EE(Xwa segment, fg output)
		{
			if (inner != null)
			{
				inner.EE(segment, output);
			}
		}

		public override string RA()
		{
			if (inner != null)
			{
				return inner.RA();
			}
			else
			{
				return base.RA();
			}
		}

		/// <summary>
		/// Forwards to inner first, then always applies the value to base as well.
		/// </summary>
		protected internal override void RD(string value)
		{
			if (inner != null)
			{
				inner.RD(value);
			}
			base.RD(value);
		}

		public override Xaw Ri(string name)
		{
			if (inner != null)
				return inner.Ri(name);
			else
				return null;
		}

		public override string Ry(Xwa segment)
		{
			if (inner != null)
				return inner.Ry(segment);
			else
				return base.Ry(segment);
		}

		public override void RJ(Xwa segment)
		{
			if (inner != null)
			{
				inner.RJ(segment);
			}
		}

		/// <summary>
		/// Parses through a(), discarding any loop name and error text it produces.
		/// </summary>
		public override Xwa Rn(fg xml)
		{
			fg loopName = new fg();
			fg error = new fg();
			return a(xml, loopName, error);
		}

		public override void Rs(fg output)
		{
			output.I();
		}

		public override void RW(Xwa segment)
		{
			if (inner != null)
			{
				inner.RW(segment);
			}
			segment.a(this.a());
		}

		public override void RB(Xwa segment)
		{
			if (inner != null)
			{
				inner.RB(segment);
			}
			segment.a(this.u());
		}

		public override void Lt(Xaf schema, string name, Xwa segment)
		{
			if (inner != null)
			{
				inner.Lt(schema, name, segment);
			}
			segment.a(T());
		}

		public override void RA(Xwa segment)
		{
		}

		public override void Eh(Xwa header, Xwa trailer)
		{
			trailer.a(this.Y());
		}

		public override void ER(Xwa header, Xwa trailer)
		{
			trailer.a(r());
		}

		public override void LJ(Xaf schema, Xwa header, Xwa trailer)
		{
			trailer.a(base.Q());
		}

		/// <summary>
		/// Clears the templates, counters and flags; inner is left as it is.
		/// </summary>
		public override void Rf()
		{
			base.Rf();
			currentTransactionName.I();
			interchangeTemplate.I();
			transactionTemplate.I();
			groupTemplate.I();
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			delimitersFromXml = false;
			x12Setting = true;
			descriptionsAsComments = false;
			alternateNames = false;
		}

		/// <summary>
		/// Format 0 creates Xaa from x12Setting and j() and then calls Y(false) on it; 1 creates
		/// XHR with j(); 3 creates Xat without copying j(); any other value, such as the -1 used
		/// for an unknown Meta name, clears inner.
		/// </summary>
		public void Y(int format)
		{
			if (format == 0)
			{
				inner = new Xaa(x12Setting);
				inner.RK(j());
				Xaa x12 = (Xaa)inner;
				x12.Y(false);
			}
			else if (format == 1)
			{
				inner = new XHR();
				inner.RK(j());
			}
			else if (format == 3)
			{
				inner = new Xat();
			}
			else
			{
				inner = null;
			}
		}

		/// <summary>
		/// b is the XML fragment, q receives a loop name on loop open or close, and s receives an
		/// error message. A cheap text check rejects fragments before the full parse.
		/// </summary>
		public Xwa a(fg b, fg q, fg s)
		{
			bool accept = false;
			int start = b.u("<");
			// Skips leading XML comments: while the found '<' begins "<!--", the search continues
			// after it, so "<!-- x --><N1 ...>" starts at the N1 tag.
			while (start >= 0 && b.a() > start + 3 && b.bj(start + 1) == '!' && b.bj(start + 2) == '-' && b.bj(start + 3) == '-')
			{
				start = b.l("<", start + 4);
			}
			if (start >= 0 && b.a() > 2)
			{
				// A fragment that starts with a closing tag is accepted so the reader's error path
				// below can turn it into a trailer or a loop end.
				if (b.bj(start + 1) == '/')
				{
					accept = true;
				}
				else
				{
					// Otherwise needs a closing tag after the opening one. The opening name is
					// read with the closing name's length, so "<N1 type=...>...</N1>" matches. A
					// mismatch is still accepted when the stripped closing name is one of the four
					// container names.
					int closeStart = b.Z("</");
					int end = b.Z(">");
					if (closeStart > start && end > closeStart)
					{
						fg openName = new fg();
						fg closeName = new fg();
						closeName.R(b.bR(closeStart + 2), end - closeStart - 2);
						openName.G(b.bR(start + 1), closeName.a());
						accept = openName.F(closeName.e());
						if (!accept)
						{
							closeName.N(StripPrefix(closeName.e()));
							accept = closeName.F("Meta") || closeName.F("TransactionSet") || closeName.F("FunctionalGroup") || closeName.F("Interchange");
						}
					}
					else if (end > start)
					{
						// With no closing tag, only a fragment passing the Loop test, or a
						// container opening whose template is set, is accepted, since its Meta
						// content comes from the template.
						accept = b.bi("Loop")
							|| (transactionTemplate.a() > 0 && b.bi("TransactionSet"))
							|| (groupTemplate.a() > 0 && b.bi("FunctionalGroup"))
							|| (interchangeTemplate.a() > 0 && b.bi("Interchange"));
					}
				}
			}
			if (!accept)
			{
				return null;
			}

			VH reader = new VH(null, new object());
			try
			{
				reader.tg(true);
				reader.d(b.e());
				Vp root = reader.tj("/[1]");
				if (root == null)
					return null;
				string name = StripPrefix(root.Q());
				string type = GetAttribute(root, "type");
				if (name.Equals("Interchange"))
				{
					delimitersFromXml = false;
					// A single Delimiters attribute is unescaped, prefixed with "UNA" and merged
					// into the current delimiters through XHR.x before Ro applies them.
					if (root.P.Q() == 1 && ((Vt)root.P.M(0)).Y().Equals("Delimiters"))
					{
						fg una = new fg();
						una.N("UNA");
						una.b(Unescape(((Vt)root.P.M(0)).G()));
						XHO delimiters = new XHO();
						this.O(delimiters);
						XHR.x(una, delimiters);
						Ro(delimiters);
						delimitersFromXml = true;
					}
					Vp meta;
					if (interchangeTemplate.a() > 0)
					{
						reader.UB();
						reader.d(interchangeTemplate.e());
						meta = reader.tj("/[1]");
					}
					else
					{
						meta = root.a(0);
					}
					// The Meta element must have content (t greater than ati) and a stripped name
					// of Meta; otherwise nothing is returned for the interchange.
					if (meta != null && meta.t > meta.ati && StripPrefix(meta.Q()).Equals("Meta"))
					{
						string content = reader.l(meta.atj, meta.K);
						Vp first = meta.a(0);
						if (first == null)
							return null;
						name = StripPrefix(first.Q());
						if (name.StartsWith("ISA"))
						{
							this.Y(0);
							v = inner.v;
							if (delimitersFromXml)
							{
								XHO delimiters = new XHO();
								this.O(delimiters);
								// For ISA with delimiters taken from the XML, the N slot, which
								// AppendDelimiters writes as a space for an Ry() == 0 handler, is
								// cleared again.
								delimiters.N('\0');
								Ro(delimiters);
							}
						}
						else if (name.StartsWith("UNB"))
						{
							this.Y(1);
							v = inner.v;
						}
						else if (name.StartsWith("STX"))
						{
							this.Y(3);
							v = inner.v;
						}
						else
						{
							this.Y(-1);
						}
						// The header is built only when the first Meta child's name starts with
						// inner.a(). Wrap puts the Meta's raw content under that tag and
						// ParseSegment reads it back.
						if (inner != null && name.StartsWith(inner.a()))
						{
							interchangeHeader = ParseSegment(Wrap(inner.a(), content));
							if (inner is XHR)
							{
								// For XHR, a non-empty second component of the first composite
								// element is parsed with XHJ.l and passed to Rf.
								Xug element = interchangeHeader.V(0);
								if (element != null && element.KK())
								{
									string value = element.O(1).l();
									if (!Vm.sU(value))
										((XHR)inner).Rf(XHJ.l(value));
								}
							}
							segmentCount = 0;
							transactionCount = 0;
							groupCount = 0;
							return interchangeHeader;
						}
					}
				}
				else if (name.Equals("FunctionalGroup"))
				{
					Vp meta;
					if (groupTemplate.a() > 0)
					{
						reader.UB();
						reader.d(groupTemplate.e());
						meta = reader.tj("/[1]");
					}
					else
					{
						meta = root.a(0);
					}
					if (meta != null && meta.t > meta.ati && StripPrefix(meta.Q()).Equals("Meta"))
					{
						string content = reader.l(meta.atj, meta.K);
						Vp first = meta.a(0);
						if (first == null)
							return null;
						// Entering a group increments groupCount and restarts the segment and
						// transaction counts.
						if (inner != null && StripPrefix(first.Q()).StartsWith(inner.u()))
						{
							groupHeader = ParseSegment(Wrap(inner.u(), content));
							groupCount++;
							segmentCount = 0;
							transactionCount = 0;
							return groupHeader;
						}
					}
				}
				else if (name.StartsWith("TX-") && XHJ.O(type, "TransactionSet"))
				{
					Vp meta;
					if (transactionTemplate.a() > 0)
					{
						reader.UB();
						reader.d(transactionTemplate.e());
						meta = reader.tj("/[1]");
					}
					else
					{
						meta = root.a(0);
					}
					if (meta != null && meta.t > meta.ati && StripPrefix(meta.Q()).Equals("Meta"))
					{
						string content = reader.l(meta.atj, meta.K);
						if (inner != null)
						{
							transactionHeader = ParseSegment(Wrap(inner.T(), content));
							transactionCount++;
							segmentCount = 0;
							return transactionHeader;
						}
					}
				}
				else
				{
					// A Loop element yields no segment; its name is reported through q instead.
					if (XHJ.O(type, "Loop"))
					{
						q.N(name);
						return null;
					}
					// Elements named like the three trailers are ignored, because closing
					// container tags produce trailers from the counters.
					if (name.Equals(base.Q()) || name.Equals(r()) || name.Equals(this.Y()))
					{
						return null;
					}
					// A segment needs content and type Segment, and each one increments
					// segmentCount.
					if (root.t > root.ati && XHJ.O(type, "Segment"))
					{
						Xwa segment = ParseSegment(b);
						segmentCount++;
						return segment;
					}
					if (!XHJ.G(type) && !XHJ.O(type, "TransactionSet") && !XHJ.O(type, "Segment"))
					{
						s.N("Invalid type value (");
						s.b(type);
						s.b("), it must be ");
						s.b("TransactionSet");
						s.b(", ");
						s.b("Loop");
						s.b(", or ");
						s.b("Segment");
						s.b(".");
						return null;
					}
				}
			}
			catch (VC error)
			{
				// Error 201 is treated as an unmatched closing tag, which is the case the precheck
				// let through. For example, after five segments "</TransactionSet>" yields a
				// trailer given 5 + 2 = 7.
				if (error.S() == 201 && inner != null)
				{
					int closeStart = b.Z("</");
					int end = b.Z(">");
					if (!(closeStart >= 0 && end > closeStart))
						return null;
					fg closeName = new fg();
					closeName.R(b.bR(closeStart + 2), end - closeStart - 2);
					closeName.b();
					closeName.N(StripPrefix(closeName.e()));
					fg path = new fg();
					path.N("/");
					path.b(closeName.e());
					if (path.F("/Interchange"))
					{
						Xwa trailer = new Xwa();
						inner.Eh(interchangeHeader, trailer);
						// An interchange without groups counts its transactions; one with groups
						// counts the groups.
						trailer.e(0, groupCount == 0 ? transactionCount : groupCount);
						return trailer;
					}
					if (path.F("/FunctionalGroup"))
					{
						Xwa trailer = new Xwa();
						inner.ER(groupHeader, trailer);
						trailer.e(0, transactionCount);
						return trailer;
					}
					if (path.F("/TransactionSet"))
					{
						Xwa trailer = new Xwa();
						inner.LJ(null, transactionHeader, trailer);
						trailer.e(0, segmentCount + 2);
						return trailer;
					}
					// Closing a loop passes its name out through q and returns no segment.
					if (closeName.bi("Loop"))
					{
						q.bb(closeName);
						return null;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// b is the segment, q the newline text placed between lines, s selects which element and
		/// repetition counts are used, and t receives the markup. Container tags, transaction
		/// openings and plain segments each take their own branch.
		/// </summary>
		public void N(Xwa b, string q, bool s, fg t)
		{
			fg output = new fg();
			bool inMeta = false;
			string tag = b.c();
			// Closing container tags, and those accepted by base.F, are written bare, with no
			// elements.
			if (T(tag) || base.F(tag))
			{
				output.b("<");
				output.b(tag);
				output.b(">");
				t.bb(output);
				return;
			}
			// Before a new transaction opens, the transaction element left open by the previous
			// one is closed.
			if (base.c(tag))
			{
				if (currentTransactionName.a() > 0)
				{
					output.b("</");
					output.b(currentTransactionName.e());
					output.b(">");
					output.b(q);
				}
				currentTransactionName.I();
				output.b("<");
				output.b(tag);
				output.b(">");
				t.bb(output);
				return;
			}
			if (l(tag))
			{
				output.b("<");
				output.b(tag);
				AppendDelimiters(output);
				if (!XHJ.G(base.H()))
				{
					output.b("");
					output.b(base.H());
					output.b("\"");
				}
				output.b(">");
				output.b(q);
				output.b("<");
				output.b("Meta");
				output.b(">");
				output.b(q);
				inMeta = true;
			}
			else if (base.d(tag))
			{
				output.b("<");
				output.b(tag);
				output.b(">");
				output.b(q);
				output.b("<");
				output.b("Meta");
				output.b(">");
				output.b(q);
				inMeta = true;
			}
			else if (a(tag))
			{
				output.b("<");
				output.b(tag);
				output.b(">");
				output.b(q);
				currentTransactionName.I();
				// The element name comes from the schema chain, or is "TX-NoSchema" when no node
				// there has V() == 0.
				GetTransactionSetName(b.w(), currentTransactionName);
				if (currentTransactionName.a() > 0)
				{
					output.b("<");
					output.b(currentTransactionName.e());
					output.b(" ");
					output.b("type");
					output.b("=\"");
					output.b("TransactionSet");
					output.b("\">");
					output.b(q);
				}
				output.b("<");
				output.b("Meta");
				output.b(">");
				output.b(q);
				inMeta = true;
			}
			else
			{
				Xaw schema = b.w();
				if (schema != null && descriptionsAsComments)
				{
					AppendComment(((XfX)schema).l(), q, output);
				}
				output.b("<");
				output.b(tag);
				output.b(" ");
				output.b("type");
				output.b("=\"");
				output.b("Segment");
				output.b("\"");
				fg segmentName = new fg();
				segmentName.N(b.G());
				if (segmentName.a() > 0)
				{
					output.b(" ");
					output.b("SegmentName");
					output.b("=\"");
					output.G(segmentName.e(), segmentName.a());
					output.b("\"");
				}
				if (schema != null && !descriptionsAsComments)
				{
					AppendDescription(((XfX)schema).l(), output);
				}
				output.b(">");
				output.b(q);
			}

			// seenNames holds the last name written. A separate element with the same name then
			// gets repeat="false", which stops ParseSegment from merging it into the previous
			// element.
			fg seenNames = new fg();
			int elementCount = s ? b.N() : b.M();
			for (int elementIndex = 0; elementIndex < elementCount; elementIndex++)
			{
				Xug element = b.V(elementIndex);
				// With zero repetitions, the element is written once with -1, so no repetition is
				// selected.
				int repeats = s ? element.O() : element.V();
				if (element.KK())
				{
					if (repeats > 0)
					{
						for (int repeat = 0; repeat < repeats; repeat++)
						{
							AppendComposite(output, element, repeat, q, seenNames, s);
						}
					}
					else
					{
						AppendComposite(output, element, -1, q, seenNames, s);
					}
				}
				else
				{
					if (repeats > 0)
					{
						for (int repeat = 0; repeat < repeats; repeat++)
						{
							AppendElement(output, element, repeat, q, seenNames);
						}
					}
					else
					{
						AppendElement(output, element, -1, q, seenNames);
					}
				}
			}
			// Container branches close only Meta; the container element itself is closed by a
			// later closing tag.
			if (inMeta)
			{
				output.b("</");
				output.b("Meta");
				output.b(">");
			}
			else
			{
				output.b("</");
				output.b(tag);
				output.b(">");
			}
			t.bb(output);
		}

		private void RegisterTags()
		{
			v.b("Interchange");
			v.b("FunctionalGroup");
			v.b("TransactionSet");
			v.b("/TransactionSet");
			v.b("/FunctionalGroup");
			v.b("/Interchange");
		}

		/// <summary>
		/// For example, Wrap("ISA", "&lt;ISA01&gt;00&lt;/ISA01&gt;") gives
		/// "&lt;ISA&gt;&lt;ISA01&gt;00&lt;/ISA01&gt;&lt;/ISA&gt;".
		/// </summary>
		private static fg Wrap(string tag, string content)
		{
			fg xml = new fg();
			xml.N("<");
			xml.b(tag);
			xml.b(">");
			xml.b(content);
			xml.b("</");
			xml.b(tag);
			xml.b(">");
			return xml;
		}

		private void AppendComment(string text, string newline, fg output)
		{
			if (!(text != null && text.Length > 0))
			{
				return;
			}
			output.b("<!--");
			AppendEscaped(text, output);
			output.b("-->");
			output.b(newline);
		}

		private void AppendDescription(string text, fg output)
		{
			if (!(text != null && text.Length > 0))
			{
				return;
			}
			output.b(" ");
			output.b("desc");
			output.b("=\"");
			AppendEscaped(text, output);
			output.b("\"");
		}

		/// <summary>
		/// Returns the value of the first attribute whose name matches exactly, or "" when none
		/// does; the type and repeat checks compare against this.
		/// </summary>
		private string GetAttribute(Vp node, string attributeName)
		{
			for (int i = 0; i < node.P.Q(); i++)
			{
				Vt attribute = (Vt)node.P.k(i);
				if (attribute.Y().Equals(attributeName))
				{
					return attribute.G();
				}
			}
			return "";
		}

		/// <summary>
		/// The stripped root name becomes the segment name, and a non-empty SegmentName attribute
		/// is added. Adjacent children with the same name and composite flag and no repeat="false"
		/// merge into one element after KN(), so two REF children in a row give one element, not
		/// two.
		/// </summary>
		private Xwa ParseSegment(fg xml)
		{
			Xwa segment = new Xwa();
			VH reader = new VH(null, new object());
			string rootPath = "/[1]";
			reader.tg(true);
			reader.d(xml.e());
			reader.tP(rootPath);
			segment.a(StripPrefix(reader.BS()));
			string segmentName = reader.Q("SegmentName");
			if (!XHJ.G(segmentName))
			{
				segment.a(segmentName);
			}
			int childCount = reader.BO();
			Xug previous = null;
			fg previousName = new fg();
			bool previousIsComposite = false;
			for (int childIndex = 1; childIndex <= childCount; childIndex++)
			{
				Vp child = reader.tj(rootPath + "/[" + childIndex + "]");
				string name = StripPrefix(child.Q());
				bool isComposite = XHJ.O(GetAttribute(child, "type"), "Composite");
				bool noRepeat = XHJ.O(GetAttribute(child, "repeat"), "false");
				bool isNew = true;
				Xug element;
				if (!noRepeat && previous != null && previousName.F(name) && previousIsComposite == isComposite)
				{
					element = previous;
					element.KN();
					isNew = false;
				}
				else
				{
					element = new Xug();
					element.w(name);
					previous = element;
					previousName.N(name);
					previousIsComposite = isComposite;
				}
				if (isComposite)
				{
					for (int partIndex = 0; partIndex < child.d(); partIndex++)
					{
						Vp part = child.a(partIndex);
						XuY component = new XuY();
						component.a(StripPrefix(part.Q()));
						component.Q(part.N());
						element.x(component);
					}
				}
				else
				{
					element.F(child.N());
				}
				if (isNew)
				{
					segment.N(element);
				}
			}
			return segment;
		}

		/// <summary>
		/// Unnamed components fall back to the composite name, a dot and the one-based index; for
		/// example, component index 1 of C040 becomes "C040.2". allComponents chooses Kg() over
		/// Ke() for the count.
		/// </summary>
		private void AppendComposite(fg output, Xug element, int repeat, string newline, fg seenNames, bool allComponents)
		{
			XuX info = element.N();
			fg name = new fg();
			element.P(alternateNames);
			XHJ.Q(element.e(), name);
			if (info != null && descriptionsAsComments)
			{
				AppendComment(info.M(), newline, output);
			}
			output.b("<");
			output.b(name.e());
			output.b(" ");
			output.b("type");
			output.b("=\"");
			output.b("Composite");
			output.b("\"");
			if (!seenNames.F(name.e()))
			{
				seenNames.N(name.e());
			}
			else if (repeat == -1 || repeat == 0)
			{
				output.b(" ");
				output.b("repeat");
				output.b("=\"");
				output.b("false");
				output.b("\"");
			}
			if (info != null && !descriptionsAsComments)
			{
				AppendDescription(info.M(), output);
			}
			output.b(">");
			if (repeat != -1)
			{
				element.Y(repeat);
			}
			int componentCount = allComponents ? element.Kg() : element.Ke();
			for (int componentIndex = 0; componentIndex < componentCount; componentIndex++)
			{
				XuY component = element.O(componentIndex);
				fg componentName = new fg();
				component.c(alternateNames);
				XHJ.Q(component.Q(), componentName);
				if (componentName.a() <= 0)
				{
					componentName.b(name.e());
					componentName.b(".");
					componentName.M(componentIndex + 1);
				}
				output.b("<");
				output.G(componentName.e(), componentName.a());
				output.b(">");
				AppendEscaped(component.l(), output);
				output.b("</");
				output.G(componentName.e(), componentName.a());
				output.b(">");
			}
			output.b("</");
			output.b(name.e());
			output.b(">");
			output.b(newline);
		}

		/// <summary>
		/// An element whose escaped value is empty is written as a self-closing tag. A non-empty
		/// value may be preceded by a comment holding its code-list meaning.
		/// </summary>
		private void AppendElement(fg output, Xug element, int repeat, string newline, fg seenNames)
		{
			if (repeat != -1)
			{
				element.Y(repeat);
			}
			XuX info = element.N();
			if (info != null && descriptionsAsComments)
			{
				AppendComment(info.M(), newline, output);
			}
			fg name = new fg();
			element.P(alternateNames);
			XHJ.Q(element.e(), name);
			output.b("<");
			output.b(name.e());
			if (!seenNames.F(name.e()))
			{
				seenNames.N(name.e());
			}
			else if (repeat == -1 || repeat == 0)
			{
				output.b(" ");
				output.b("repeat");
				output.b("=\"");
				output.b("false");
				output.b("\"");
			}
			if (info != null && !descriptionsAsComments)
			{
				AppendDescription(info.M(), output);
			}
			fg value = new fg();
			AppendEscaped(element.I(), value);
			if (value.a() <= 0)
			{
				output.b("/>");
			}
			else
			{
				output.b(">");
				if (info != null && descriptionsAsComments && !info.N())
				{
					Xfp codeList = (Xfp)(object)info;
					string meaning = codeList.O(element.I());
					if (!XHJ.G(meaning))
					{
						output.b("<!--");
						output.b(meaning);
						output.b("-->");
					}
				}
				output.b(value.e());
				output.b("</");
				output.b(name.e());
				output.b(">");
			}
			output.b(newline);
		}

		/// <summary>
		/// Writes nothing when delimiters.w() is true. Otherwise the order is P, r, '.', the repeat
		/// slot (a space for an Ry() == 0 handler), M (a space if '\0'), then G if set; for example
		/// "+:.*?'". This needs a non-null inner.
		/// </summary>
		private void AppendDelimiters(fg output)
		{
			XHO delimiters = new XHO();
			this.O(delimiters);
			if (!delimiters.w())
			{
				fg tailDelimiter = new fg();
				fg repeatDelimiter = new fg();
				fg all = new fg();
				if (delimiters.M() == '\0')
				{
					tailDelimiter.b(" ");
				}
				else
				{
					tailDelimiter.T(delimiters.M());
				}
				if (inner.Ry() == 0)
				{
					repeatDelimiter.b(" ");
				}
				else
				{
					repeatDelimiter.T(delimiters.N());
				}
				all.T(delimiters.P());
				all.T(delimiters.r());
				all.T('.');
				all.G(repeatDelimiter.e(), repeatDelimiter.a());
				all.G(tailDelimiter.e(), tailDelimiter.a());
				char terminator = delimiters.G();
				if (terminator != '\0')
				{
					all.T(terminator);
				}
				output.b(" ");
				output.b("Delimiters");
				output.b("=\"");
				AppendEscaped(all.e(), output);
				output.b("\"");
			}
		}

		/// <summary>
		/// Walks up through Q() to the first node with V() == 0 and names the transaction from it.
		/// </summary>
		private void GetTransactionSetName(XfX node, fg output)
		{
			while (node != null)
			{
				if (node.V() == 0)
				{
					V((Xaf)(object)node, output);
					return;
				}
				node = node.Q();
			}
			output.b("TX-NoSchema");
		}

		/// <summary>
		/// Only a colon after the first character counts as a prefix separator; with none, or one
		/// at index 0, the name is returned unchanged.
		/// </summary>
		private string StripPrefix(string name)
		{
			int colon = name.IndexOf(':');
			if (colon > 0)
			{
				return Vm.XY(name, colon + 1);
			}
			else
			{
				return name;
			}
		}

		/// <summary>
		/// Replaces the five XML special characters and writes the runs between them in pieces, so
		/// "a&lt;b" becomes "a&amp;lt;b". Text without any is written whole, and text must not be
		/// null.
		/// </summary>
		private static void AppendEscaped(string text, fg output)
		{
			int start = 0;
			int i;
			for (i = 0; i < text.Length; i++)
			{
				string entity;
				switch (text[i])
				{
					case '<':
						entity = "&lt;";
						break;
					case '>':
						entity = "&gt;";
						break;
					case '&':
						entity = "&amp;";
						break;
					case '\'':
						entity = "&apos;";
						break;
					case '"':
						entity = "&quot;";
						break;
					default:
						entity = null;
						break;
				}
				if (entity != null)
				{
					if (i > start)
						output.b(Vm.a(text, start, i));
					output.b(entity);
					start = i + 1;
				}
			}
			if (start == 0)
			{
				output.b(text);
			}
			else if (i > start)
			{
				output.b(Vm.a(text, start, i));
			}
		}

		/// <summary>
		/// Recognizes only the five named entities; anything else, such as "&amp;amp b;", is left
		/// as it stands. The input is returned unchanged when nothing was replaced.
		/// </summary>
		private static string Unescape(string text)
		{
			Lt builder = new Lt();
			int start = 0;
			int i;
			for (i = 0; i < text.Length; i++)
			{
				if (text[i] != '&')
				{
					continue;
				}
				int semicolon = text.IndexOf(";", i);
				if (semicolon <= i)
				{
					continue;
				}
				string entity = Vm.a(text, i, semicolon + 1);
				string replacement;
				switch (entity)
				{
					case "&lt;":
						replacement = "<";
						break;
					case "&gt;":
						replacement = ">";
						break;
					case "&amp;":
						replacement = "&";
						break;
					case "&apos;":
						replacement = "'";
						break;
					case "&quot;":
						replacement = "\"";
						break;
					default:
						replacement = null;
						break;
				}
				if (replacement != null)
				{
					if (i > start)
					{
						builder.Cq(Vm.a(text, start, i));
					}
					builder.Cq(replacement);
					i = semicolon;
					start = semicolon + 1;
				}
			}
			if (start == 0)
				return text;
			if (i > start)
				builder.Cq(Vm.a(text, start, i));
			return builder.Cm();
		}

		/// <summary>
		/// Writes "TX-" followed by the schema's name, which is the prefix that a() requires on
		/// transaction elements.
		/// </summary>
		public static void V(Xaf schema, fg output)
		{
			fg name = new fg();
			schema.gK(name);
			output.b("TX-");
			output.G(name.e(), name.a());
		}
	}
}
