/*
 * Converts EDI segments to and from an XML form, one XML fragment or one segment per call. The
 * b(string, bool[], string[]) method screens a fragment with string checks, parses it, and returns
 * an interchange, group or transaction header, a data segment, a trailer or null. A trailer is
 * built when the parse throws code 201 on a close tag. The Meta block of the Interchange fragment
 * picks the inner handler through q(int), and most overrides forward to that handler. An
 * Interchange must therefore be read first. Counters, loopStack and pendingTrailer carry state
 * between calls, and P(segment, ...) uses openTransactionTag to close a TX- element on a later
 * call.
 */
using System;

namespace ibe160C {
	/// <summary>
	/// Until an Interchange fragment sets the inner handler, the forwarding overrides return empty
	/// strings, null or base results.
	/// </summary>
	internal sealed class Iuv: EdiStandardHandler {
		/// <summary>
		/// The parameterless form ends with x12Flag true: P(false) sets it false, and the
		/// assignment below sets it back.
		/// </summary>
		public Iuv() : base() {
			InitTags();
			this.P(false);
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			hasDelimiters = false;
			x12Flag = true;
			descriptionMode = 0;
			elementNameFlag = false;
			parserFlag = false;
		}

		/// <summary>
		/// x12Flag ends equal to the argument, and the later q(0) passes it to a new
		/// X12StandardHandler.
		/// </summary>
		public Iuv(bool x12) : base() {
			InitTags();
			this.P(x12);
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			hasDelimiters = false;
			x12Flag = x12;
			descriptionMode = 0;
			elementNameFlag = false;
			parserFlag = false;
		}

		/// <summary>
		/// Order matters: pk() sets x12Flag to true, so the assignment of x12 must come after it.
		/// Handler and headers are cleared here, not in pk().
		/// </summary>
		public void P(bool x12) {
			base.pE();
			pk();
			handler = null;
			interchangeHeader = null;
			groupHeader = null;
			transactionHeader = null;
			pendingTrailer = null;
			x12Flag = x12;
			descriptionMode = 0;
			elementNameFlag = false;
			parserFlag = false;
		}

		/// <summary>
		/// Affects only handlers that q(0) creates later, not the current one.
		/// </summary>
		public void y(bool x12) {
			x12Flag = x12;
		}

		/// <summary>
		/// Forwards only when the value differs from base.m(), so repeated equal calls do nothing.
		/// q(0) and q(1) copy base.m() into each new handler.
		/// </summary>
		public override void QY(bool value) {
			bool unchanged;
			unchanged = value == base.m();
			if (!unchanged) {
				base.QY(value);
				unchanged = handler == null;
				if (!unchanged) {
					handler.QY(value);
				}
			}
		}

		/// <summary>
		/// Mode 1 writes schema text as XML comments, mode 0 writes it as desc attributes, and any
		/// other value writes neither.
		/// </summary>
		public void e(int mode) {
			descriptionMode = mode;
		}

		/// <summary>
		/// Applied to each element and component through n/F just before its name is read in the
		/// writers.
		/// </summary>
		public void U(bool value) {
			elementNameFlag = value;
		}

		/// <summary>
		/// Passed to reader.F on every XmlDocumentReader created in b and ParseSegment.
		/// </summary>
		public void b(bool value) {
			parserFlag = value;
		}

		/// <summary>
		/// When non-empty, b parses this string for the Interchange Meta instead of the fragment's
		/// first child, and the prescreen accepts a bare Interchange open tag.
		/// </summary>
		public void n(string meta) {
			interchangeMeta = meta;
		}

		public void d(string meta) {
			groupMeta = meta;
		}

		public void v(string meta) {
			transactionMeta = meta;
		}

		/// <summary>
		/// True only after an Interchange fragment whose single Delimiters attribute gave a string
		/// of at least 8 characters.
		/// </summary>
		public bool P() {
			return hasDelimiters;
		}

		/// <summary>
		/// Acts only when the handler's pg() is 1, which the cast treats as an
		/// EdifactStandardHandler. Otherwise the call is ignored.
		/// </summary>
		public void S(int value) {
			if (!(handler == null ? true : !(handler.pg() == 1))) {
				EdifactStandardHandler edifactHandler = (EdifactStandardHandler) handler;
				edifactHandler.w(value);
			}
		}

		/// <summary>
		/// Returns 1 when there is no handler or its pg() is not 1.
		/// </summary>
		public int m() {
			if (!(handler == null ? true : !(handler.pg() == 1))) {
				EdifactStandardHandler edifactHandler = (EdifactStandardHandler) handler;
				return edifactHandler.U();
			}
			else return 1;
		}

		public void r(string value) {
			if (!(handler == null ? true : !(handler.pg() == 1))) {
				EdifactStandardHandler edifactHandler = (EdifactStandardHandler) handler;
				edifactHandler.S(value);
			}
		}

		public override int pg() {
			return 2;
		}

		/// <summary>
		/// Sets five delimiter slots to '\0'. In XML the delimiters travel in the Delimiters
		/// attribute that WriteDelimiters writes.
		/// </summary>
		public override void QN(EdiDelimiters delimiters) {
			delimiters.P('\0');
			delimiters.S('\0');
			delimiters.C('\0');
			delimiters.b('\0');
			delimiters.T('\0');
		}

		/// <summary>
		/// This and the next three lookups return "" until an Interchange has chosen a handler.
		/// </summary>
		public override string Qf(EdiSegment segment) {
			if (handler != null) {
				return handler.Qf(segment);
			}
			else return "";
		}

		public override string QJ(EdiSegment segment) {
			if (handler != null) {
				return handler.QJ(segment);
			}
			else return "";
		}

		public override string Qu(EdiSegment segment) {
			if (handler != null) {
				return handler.Qu(segment);
			}
			else return "";
		}

		public override string QB(EdiSegment segment) {
			if (handler != null) {
				return handler.QB(segment);
			}
			else return "";
		}

		public override string pO() {
			if (handler != null) {
				return handler.pO();
			}
			else return base.pO();
		}

		/// <summary>
		/// The handler sees the value first, then the base class.
		/// </summary>
		protected internal override void QL(string value) {
			if (handler != null) {
				handler.QL(value);
			}

			base.QL(value);
		}

		public override EdifactSegment QW(string name) {
			if (handler != null) return handler.QW(name);
			else return null;
		}

		public override string pc(EdiSegment segment) {
			if (handler != null) return handler.pc(segment);
			else return base.pc(segment);
		}

		public override bool pt() {
			return handler != null ? handler.pt() : base.pt();
		}

		/// <summary>
		/// Null before an Interchange is read, or after q(int) gets an unknown type.
		/// </summary>
		public override EdiStandardHandler pI() {
			return handler;
		}

		public override void QD(EdiSegment segment) {
			if (handler != null) {
				handler.QD(segment);
			}
		}

		/// <summary>
		/// Without a skip flag or error slot, a skipped fragment and a rejected one both look like
		/// null here.
		/// </summary>
		public override EdiSegment QM(string xml) {
			return b(xml, new bool[1], null);
		}

		public override string ph() {
			return "";
		}

		/// <summary>
		/// The handler fills the segment first, then QN is called with this class's G(), so the
		/// value from this class is applied last.
		/// </summary>
		public override void Qa(EdiSegment segment) {
			if (handler != null) {
				handler.Qa(segment);
			}

			segment.QN(G());
		}

		public override void Qz(EdiSegment segment) {
			if (handler != null) {
				handler.Qz(segment);
			}

			segment.QN(y());
		}

		public override void cB(EdifactMessageDescriptor schema, string value, EdiSegment header) {
			if (handler != null) {
				handler.cB(schema, value, header);
			}

			header.QN(q());
		}

		public override void ps(EdiSegment segment) {
		}

		/// <summary>
		/// Called from b's catch with groupCount, or with transactionCount when no group was read.
		/// </summary>
		public override void cf(EdiSegment header, EdiSegment trailer, int count) {
			if (handler != null) {
				handler.cf(header, trailer, count);
			}

			trailer.QN(e());
		}

		public override void cJ(EdiSegment header, EdiSegment trailer, int count) {
			if (handler != null) {
				handler.cJ(header, trailer, count);
			}

			trailer.QN(o());
		}

		public override void cg(EdifactMessageDescriptor schema, EdiSegment header, EdiSegment trailer, int count) {
			if (handler != null) {
				handler.cg(schema, header, trailer, count);
			}

			trailer.QN(this.S());
		}

		/// <summary>
		/// Clears the text state, counters and loop stack but not the handler or headers. P(bool)
		/// clears those.
		/// </summary>
		public override void pk() {
			base.pk();
			openTransactionTag = "";
			interchangeMeta = "";
			transactionMeta = "";
			groupMeta = "";
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			hasDelimiters = false;
			x12Flag = true;
			descriptionMode = 0;
			elementNameFlag = false;
			parserFlag = false;
			this.loopStack.Clear();
		}

		/// <summary>
		/// Type 0 gives an X12 handler built with x12Flag, 1 an EDIFACT handler, and 3, 4 and 5
		/// give ICg, ICh and IuC. Any other value leaves handler null. Only types 0 and 1 receive
		/// base.m(). From b, ISA selects 0, UNB 1, STX 3 and FHS 5.
		/// </summary>
		public void q(int type) {
			X12StandardHandler x12Handler;
			bool notMatched;
			notMatched = !(type == 0);
			if (!notMatched) {
				handler = new X12StandardHandler(x12Flag);
				handler.QY(base.m());
				x12Handler = (X12StandardHandler) handler;
				x12Handler.S(false);
			}
			else {
				notMatched = !(type == 1);
				if (!notMatched) {
					handler = new EdifactStandardHandler();
					handler.QY(base.m());
				}
				else {
					notMatched = !(type == 3);
					if (!notMatched) {
						handler = new ICg();
					}
					else {
						notMatched = !(type == 4);
						if (!notMatched) {
							handler = new ICh();
						}
						else {
							notMatched = !(type == 5);
							if (!notMatched) {
								handler = new IuC();
							}
							else {
								handler = null;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null with skipped[0] true for a declaration-only fragment, a loop open or close,
		/// or a stashed trailer. It returns null with skipped[0] false for a rejected fragment.
		/// errors[0] is written only for a bad type value.
		/// </summary>
		public EdiSegment b(string xml, bool[] skipped, string[] errors) {
			int start = xml.IndexOf("<");
			int end = xml.IndexOf(">", start + 1);
			bool accepted = false;
			// Captured before parsing. It lets an Interchange without Meta reuse the current
			// handler when pp() is false.
			bool handlerOpen = handler != null && !handler.pp();
			skipped[0] = false;

			// Skips an XML declaration. For "<?xml ...?><X>", start moves to the '<' of X. A
			// declaration with nothing after it is reported as skipped.
			if (start >= 0 && end > start + 3 && xml[start + 1] == '?' && xml[end - 1] == '?') {
				start = xml.IndexOf("<", end + 1);
				if (start < 0) {
					skipped[0] = true;
					return null;
				}
			}

			// Steps past each "<!--" to the next '<' so comments are not taken as the first tag.
			while (start >= 0 && xml.Length > start + 3 && xml[start + 1] == '!' && xml[start + 2] == '-' && xml[start + 3] == '-') {
				start = xml.IndexOf("<", start + 4);
			}

			if (start >= 0 && xml.Length > 2) {
				// A fragment that starts with a close tag is passed on; the catch block below
				// handles it.
				if (xml[start + 1] == '/') {
					accepted = true;
				}
				else {
					// Compares the final close tag's name with an equally long span after the
					// first '<'. For "<BEG ...>...</BEG>" both are "BEG". For "<Interchange
					// ...><Meta>...</Meta>" they differ, but "Meta" is in the fallback list, so
					// the fragment still passes.
					int closeStart = xml.LastIndexOf("</");
					end = xml.LastIndexOf(">");
					if (closeStart > start && end > closeStart) {
						string closeName = Pb.W(xml, closeStart + 2, end);
						string openName = Pb.W(xml, start + 1, start + 1 + closeName.Length);
						accepted = openName.Equals(closeName);
						if (!accepted && closeName.IndexOf('>') < 0) {
							closeName = StripPrefix(closeName);
							accepted = closeName.Equals("Meta") || closeName.Equals("TransactionSet") || closeName.Equals("FunctionalGroup") || closeName.Equals("Interchange");
						}
					}
					else if (end > start) {
						// An open tag with no close: attributes have their spaces removed before
						// the test. With any attributes only type="Loop" counts, and the tag name
						// is not searched for "Loop". For example, `<L2000 type="Loop">` passes.
						// Container names pass only when the matching meta string is set, or, for
						// Interchange, when handlerOpen.
						string openTag = Pb.W(xml, start + 1, xml.IndexOf('>', start + 1));
						string attributes = "";
						int space = openTag.IndexOf(" ");
						if (space > 0) {
							attributes = Pb.fE(openTag, space + 1).Replace(" ", "");
							openTag = Pb.W(openTag, 0, space);
						}

						accepted = (attributes.Length > 0 ? attributes.Contains("type=\"Loop\"") : openTag.Contains("Loop"))
							|| (transactionMeta.Length > 0 && openTag.Equals("TransactionSet"))
							|| (groupMeta.Length > 0 && openTag.Equals("FunctionalGroup"))
							|| ((interchangeMeta.Length > 0 || handlerOpen) && openTag.Equals("Interchange"));
					}
				}
			}

			if (!accepted) {
				return null;
			}

			XmlDocumentReader reader = new XmlDocumentReader(null, new object());
			try {
				reader.Qr(true);
				reader.F(parserFlag);
				reader.m(xml);
				XmlElementNode root = reader.oH();
				if (root == null) return null;
				string name = StripPrefix(root.j());
				string type = GetAttribute(root, "type");
				XmlElementNode meta;
				string metaXml;
				string headerXml;

				if (name.Equals("Interchange")) {
					hasDelimiters = false;
					// The attribute is used only when it is the only attribute. "UNA" is put in
					// front, so at least five attribute characters are needed to reach 8.
					if (root.bbs.j() == 1 && ((XmlAttributeNode) root.bbs.T(0)).v().Equals("Delimiters")) {
						string una = "UNA" + UnescapeXml(((XmlAttributeNode) root.bbs.T(0)).G());
						if (una.Length >= 8) {
							EdiDelimiters delimiters = j();
							EdifactStandardHandler.m(una, delimiters);
							QI(delimiters);
							hasDelimiters = true;
						}
					}

					if (interchangeMeta.Length > 0) {
						reader.OQ();
						reader.m(interchangeMeta);
						meta = reader.QJ("/[1]");
					}
					else {
						meta = root.d(0);
					}

					metaXml = "";
					// The Meta block counts only if it passes the bbw > bbv test and its name is
					// Meta after the prefix is removed. Its raw text becomes metaXml.
					if (meta != null && meta.bbw > meta.bbv && StripPrefix(meta.j()).Equals("Meta")) {
						metaXml = reader.q(meta.bbx, meta.bby);
						XmlElementNode first = meta.d(0);
						// An empty Meta is allowed only when the current handler's pg() is 5, and
						// it is then treated as FHS.
						if (first == null) {
							if (handler != null && handler.pg() == 5) {
								name = "FHS";
							}
							else {
								return null;
							}
						}
						else {
							name = StripPrefix(first.j());
						}

						// Each match replaces base.p, the six names from InitTags, with the
						// handler's table. For ISA with parsed delimiters, slot T is cleared on a
						// copy and the copy is applied.
						if (name.StartsWith("ISA")) {
							q(0);
							base.p = handler.p;
							if (hasDelimiters) {
								EdiDelimiters delimiters = new EdiDelimiters();
								delimiters.cc(j());
								delimiters.T('\0');
								QI(delimiters);
							}
						}
						else if (name.StartsWith("UNB")) {
							q(1);
							base.p = handler.p;
						}
						else if (name.StartsWith("STX")) {
							q(3);
							base.p = handler.p;
						}
						else if (name.StartsWith("FHS")) {
							q(5);
							base.p = handler.p;
						}
						else {
							q(-1);
						}

						// After q(-1) the handler is null, so an unknown first child returns null
						// here.
						if (!(handler != null && name.StartsWith(handler.G()))) {
							return null;
						}
					}
					else {
						if (handlerOpen) {
							base.p = handler.p;
						}
						else {
							return null;
						}
					}

					// The header is made by wrapping the Meta contents in the handler's G() tag.
					// pendingTrailer is cleared so a trailer from an earlier interchange is not
					// reused.
					headerXml = "<" + handler.G() + ">" + metaXml + "</" + handler.G() + ">";
					interchangeHeader = ParseSegment(headerXml);
					pendingTrailer = null;
					// For an EDIFACT handler, a value from the header's first composite element
					// goes through Iul.v to the handler's w, the same setter that S(int) reaches.
					if (handler is EdifactStandardHandler) {
						Ivm versionElement = interchangeHeader.Qu(0);
						if (versionElement != null && versionElement.Qe()) {
							string version = versionElement.m(1).l();
							if (!Pb.Dp(version)) ((EdifactStandardHandler) handler).w(Iul.v(version));
						}
					}

					// New interchange, so all three counts restart at zero.
					segmentCount = transactionCount = groupCount = 0;
					return interchangeHeader;
				}

				if (name.Equals("FunctionalGroup")) {
					if (groupMeta.Length > 0) {
						reader.OQ();
						reader.m(groupMeta);
						meta = reader.QJ("/[1]");
					}
					else {
						meta = root.d(0);
					}

					if (meta != null && meta.bbw > meta.bbv && StripPrefix(meta.j()).Equals("Meta")) {
						metaXml = reader.q(meta.bbx, meta.bby);
						XmlElementNode first = meta.d(0);
						if (first == null) return null;
						// The group header is accepted only when the Meta's first child starts
						// with handler.y(). Otherwise control falls to the final return null.
						if (handler != null && StripPrefix(first.j()).StartsWith(handler.y())) {
							headerXml = "<" + handler.y() + ">" + metaXml + "</" + handler.y() + ">";
							groupHeader = ParseSegment(headerXml);
							pendingTrailer = null;
							groupCount++;
							segmentCount = transactionCount = 0;
							return groupHeader;
						}
					}
				}
				else if (name.StartsWith("TX-") && Iul.U(type, "TransactionSet")) {
					if (transactionMeta.Length > 0) {
						reader.OQ();
						reader.m(transactionMeta);
						meta = reader.QJ("/[1]");
					}
					else {
						meta = root.d(0);
					}

					if (meta != null && meta.bbw > meta.bbv && StripPrefix(meta.j()).Equals("Meta")) {
						metaXml = reader.q(meta.bbx, meta.bby);
						if (handler != null) {
							headerXml = "<" + handler.q() + ">" + metaXml + "</" + handler.q() + ">";
							transactionHeader = ParseSegment(headerXml);
							pendingTrailer = null;
							transactionCount++;
							segmentCount = 0;
							return transactionHeader;
						}
					}
				}
				else {
					// A loop open is recorded so its close tag can be matched in the catch block;
					// it yields no segment.
					if (Iul.U(type, "Loop") || (Iul.w(type) && name.Contains("Loop"))) {
						this.loopStack.Add(name);
						skipped[0] = true;
						return null;
					}

					// A trailer element is parsed and held in pendingTrailer. TakePending uses it
					// when the container's close tag arrives.
					if (name.Equals(this.S()) || name.Equals(o()) || name.Equals(e())) {
						pendingTrailer = ParseSegment(xml);
						skipped[0] = true;
						return null;
					}

					// A data segment clears any held trailer and counts toward the transaction
					// count passed at its close.
					if (root.bbw > root.bbv && (Iul.w(type) || Iul.U(type, "Segment"))) {
						pendingTrailer = null;
						EdiSegment segment = ParseSegment(xml);
						segmentCount++;
						return segment;
					}

					if (!Iul.w(type) && !Iul.U(type, "TransactionSet") && !Iul.U(type, "Segment")) {
						if (errors != null && errors.Length > 0) {
							errors[0] = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment.";
						}

						return null;
					}
				}
			}
			catch (EdiEngineException ex) {
				// Other exception codes, or no handler, fall through to return null with
				// skipped[0] false.
				if (ex.U() == 201 && handler != null) {
					int closeStart = xml.LastIndexOf("</");
					int closeEnd = xml.LastIndexOf(">");
					if (!(closeStart >= 0 && closeEnd > closeStart)) return null;
					string closeName = Pb.W(xml, closeStart + 2, closeEnd).Trim();
					closeName = StripPrefix(closeName);
					string endTag = "/" + closeName;
					EdiSegment trailer;
					if (endTag.Equals("/Interchange")) {
						trailer = TakePending(e());
						// With 0 groups and 3 transactions the count is 3. With 2 groups it is 2.
						handler.cf(interchangeHeader, trailer, groupCount == 0 ? transactionCount : groupCount);
						return trailer;
					}

					if (endTag.Equals("/FunctionalGroup")) {
						trailer = TakePending(o());
						handler.cJ(groupHeader, trailer, transactionCount);
						return trailer;
					}

					if (endTag.Equals("/TransactionSet")) {
						trailer = TakePending(this.S());
						// Five data segments give 7.
						handler.cg(null, transactionHeader, trailer, segmentCount + 2);
						return trailer;
					}

					// Only the most recent loop name can match. An unmatched close returns null
					// without a skip.
					if (this.loopStack.j() > 0 && closeName.Equals(this.loopStack.r())) {
						this.loopStack.y(this.loopStack.j() - 1);
						skipped[0] = true;
						return null;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Writes one segment as XML. A header segment opens its container and a Meta element and
		/// closes only Meta. A TX- element opened here stays open until the next segment that takes
		/// the second branch closes it.
		/// </summary>
		public void P(EdiSegment segment, string lineEnd, bool all, bool codeValues, TextBuilder output) {
			bool inMeta = false;
			string tag = segment.T();
			string segmentTag = tag;

			// Writes only the bare open tag, with no elements and no close tag.
			if (b(tag) || base.d(tag)) {
				output.hg('<');
				output.hg(tag);
				output.hg('>');
			}
			else if (q(tag)) {
				// Closes the TX- element left open by an earlier transaction header before writing
				// this tag.
				if (openTransactionTag.Length > 0) {
					output.hg("</");
					output.hg(openTransactionTag);
					output.hg('>');
					output.hg(lineEnd);
				}

				openTransactionTag = "";
				output.hg('<');
				output.hg(tag);
				output.hg('>');
			}
			else {
				if (this.S(tag)) {
					output.hg('<');
					output.hg(tag);
					WriteDelimiters(output);
					if (!Iul.w(r())) {
						output.hg("");
						output.hg(r());
						output.hg("\"");
					}

					output.hg(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
					// With an open handler, the Interchange tag is written without a Meta block or
					// elements.
					if (handler != null && !handler.pp()) {
						return;
					}

					output.hg(lineEnd);
					output.hg('<');
					output.hg("Meta");
					output.hg('>');
					output.hg(lineEnd);
					inMeta = true;
				}
				else if (i(tag)) {
					output.hg('<');
					output.hg(tag);
					output.hg('>');
					output.hg(lineEnd);
					output.hg('<');
					output.hg("Meta");
					output.hg('>');
					output.hg(lineEnd);
					inMeta = true;
				}
				else if (base.l(tag)) {
					output.hg('<');
					output.hg(tag);
					output.hg('>');
					output.hg(lineEnd);
					// Walks the segment's schema for the transaction name. "TX-NoSchema" is used
					// when none is found.
					openTransactionTag = GetTransactionTag(segment.w());
					if (openTransactionTag.Length > 0) {
						output.hg('<');
						output.hg(openTransactionTag);
						output.hg(" ");
						output.hg("type");
						output.hg("=\"");
						output.hg("TransactionSet");
						output.hg("\">");
						output.hg(lineEnd);
					}

					output.hg('<');
					output.hg("Meta");
					output.hg('>');
					output.hg(lineEnd);
					inMeta = true;
				}
				else {
					EdifactSegment schema = segment.w();
					if (schema != null && descriptionMode == 1) {
						WriteComment(schema.b(), lineEnd, output);
					}

					// When Iul.r changes the tag, the original tag is kept through QB. The
					// SegmentName attribute written below is what ParseSegment reads back as the
					// segment's name.
					segmentTag = Iul.r(tag, 'S');
					if (Iul.w(segment.F()) && !segmentTag.Equals(tag)) {
						segment.QB(tag);
					}

					output.hg('<');
					output.hg(segmentTag);
					output.hg(" ");
					output.hg("type");
					output.hg("=\"");
					output.hg("Segment");
					output.hg("\"");
					if (!Iul.w(segment.F())) {
						output.hg(" ");
						output.hg("SegmentName");
						output.hg("=\"");
						output.hg(segment.F());
						output.hg("\"");
					}

					if (schema != null && descriptionMode == 0) {
						WriteDescription(schema.b(), output);
					}

					output.hg('>');
					output.hg(lineEnd);
				}

				// Shared by all elements of this segment, so a name equal to the previous one can
				// be marked repeat="false".
				string[] lastElement = new string[1];
				int elementCount = all ? segment.i() : segment.q();
				for (int index = 0; index < elementCount; index++) {
					Ivm element = segment.Qu(index);
					int repeats = all ? element.QM() : element.QW();
					if (element.Qe()) {
						// A repeat index of -1 tells the writers not to select a repeat through
						// element.o.
						if (repeats > 0) {
							for (int repeat = 0; repeat < repeats; repeat++) {
								WriteComposite(output, element, repeat, lineEnd, lastElement, all, codeValues);
							}
						}
						else {
							WriteComposite(output, element, -1, lineEnd, lastElement, all, codeValues);
						}
					}
					else {
						if (repeats > 0) {
							for (int repeat = 0; repeat < repeats; repeat++) {
								WriteElement(output, element, repeat, lineEnd, lastElement, codeValues);
							}
						}
						else {
							WriteElement(output, element, -1, lineEnd, lastElement, codeValues);
						}
					}
				}

				if (inMeta) {
					output.hg("</");
					output.hg("Meta");
					output.hg('>');
				}
				else {
					output.hg("</");
					output.hg(segmentTag);
					output.hg('>');
				}
			}
		}

		/// <summary>
		/// Uses the held trailer only when Iul.T matches its name against the expected name.
		/// Otherwise it makes an empty segment with that name. Either way the held trailer is
		/// consumed.
		/// </summary>
		private EdiSegment TakePending(string name) {
			EdiSegment trailer = pendingTrailer;
			pendingTrailer = null;
			if (!(trailer == null ? false : Iul.T(trailer.T(), name))) {
				trailer = new EdiSegment();
				trailer.QN(name);
			}

			return trailer;
		}

		/// <summary>
		/// Opening names in nesting order, then closing names in reverse order. An Interchange
		/// replaces these with the handler's table.
		/// </summary>
		private void InitTags() {
			base.p = new string[] {
				"Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange"
			};
		}

		/// <summary>
		/// Null or empty text writes nothing. Otherwise the text is escaped and followed by
		/// lineEnd.
		/// </summary>
		private void WriteComment(string text, string lineEnd, TextBuilder output) {
			if (text != null && text.Length > 0) {
				output.hg("<!--");
				EscapeXml(text, output);
				output.hg("-->");
				output.hg(lineEnd);
			}
		}

		/// <summary>
		/// The caller passes code already escaped. With codeValues the output is
		/// &lt;Code&gt;code&lt;/Code&gt;&lt;Value&gt;escaped description&lt;/Value&gt;; otherwise
		/// it is only the code. Mode 1 also puts the description in a comment before it.
		/// </summary>
		private void WriteCodeValue(string code, string value, bool codeValues, TextBuilder output) {
			if (descriptionMode == 1) {
				WriteComment(value, "", output);
			}

			if (codeValues) {
				output.hg("<");
				output.hg("Code");
				output.hg(">");
				output.hg(code);
				output.hg("</");
				output.hg("Code");
				output.hg("><");
				output.hg("Value");
				output.hg(">");
				EscapeXml(value, output);
				output.hg("</");
				output.hg("Value");
				output.hg(">");
			}
			else {
				output.hg(code);
			}
		}

		private void WriteDescription(string text, TextBuilder output) {
			if (text != null && text.Length > 0) {
				output.hg(" ");
				output.hg("desc");
				output.hg("=\"");
				EscapeXml(text, output);
				output.hg("\"");
			}
		}

		/// <summary>
		/// Compares the full attribute name, prefix included. A missing attribute gives "", the
		/// same as an empty one.
		/// </summary>
		private string GetAttribute(XmlElementNode node, string name) {
			for (int index = 0; index < node.bbs.j(); index++) {
				XmlAttributeNode attribute = (XmlAttributeNode) node.bbs.q(index);
				if (attribute.v().Equals(name)) {
					return attribute.G();
				}
			}

			return "";
		}

		/// <summary>
		/// Builds an EdiSegment from one XML element. It is named by the root tag without prefix,
		/// or by a non-empty SegmentName attribute. Each child becomes a simple or composite
		/// element.
		/// </summary>
		private EdiSegment ParseSegment(string xml) {
			EdiSegment segment = new EdiSegment();
			XmlDocumentReader reader = new XmlDocumentReader(null, new object());
			string rootPath = "/[1]";
			reader.Qr(true);
			reader.F(parserFlag);
			reader.m(xml);
			reader.QD(rootPath);
			segment.QN(StripPrefix(reader.oS()));
			string segmentName = reader.H("SegmentName");
			if (!Iul.w(segmentName)) {
				segment.QN(segmentName);
			}

			int childCount = reader.oR();
			Ivm previous = null;
			string previousName = "";
			bool previousComposite = false;
			// Positions in the path start at 1, so the loop runs from 1 to childCount.
			for (int index = 1; index <= childCount; index++) {
				XmlElementNode node = reader.QJ(rootPath + "/[" + index + "]");
				Ivm element;
				string name = StripPrefix(node.j());
				// A node is composite if marked so, or if it has children that are not exactly a
				// Code/Value pair. For example, <X><Code>A</Code><Value>Text</Value></X> stays
				// simple and takes the Code text.
				bool composite = Iul.U(GetAttribute(node, "type"), "Composite") || node.T() > 0 && (!(node.T() == 2 && "Code".Equals(node.d(0).j())) || !"Value".Equals(node.d(1).j()));
				bool noRepeat = Iul.U(GetAttribute(node, "repeat"), "false");
				bool isNew = true;
				// Adjacent siblings with the same name and kind become repeats of one element
				// through gC(), unless repeat="false" is present, which the writers emit for that
				// case.
				if (!noRepeat && previous != null && previousName.Equals(name) && previousComposite == composite) {
					element = previous;
					element.gC();
					isNew = false;
				}
				else {
					element = new Ivm();
					element.S(name);
					previous = element;
					previousName = name;
					previousComposite = composite;
				}

				if (composite) {
					for (int componentIndex = 0; componentIndex < node.T(); componentIndex++) {
						XmlElementNode child = node.d(componentIndex);
						Ivg component = new Ivg();
						component.U(StripPrefix(child.j()));
						bool childComposite = Iul.U(GetAttribute(child, "type"), "Composite") || child.T() > 0 && (!(child.T() == 2 && "Code".Equals(child.d(0).j())) || !"Value".Equals(child.d(1).j()));
						if (childComposite) {
							for (int subIndex = 0; subIndex < child.T(); subIndex++) {
								XmlElementNode subNode = child.d(subIndex);
								Ivg subComponent = new Ivg();
								subComponent.U(StripPrefix(subNode.j()));
								subComponent.K(subNode.QX());
								component.m(subComponent);
							}
						}
						else if (child.T() > 0) {
							component.K(child.d(0).QX());
						}
						else {
							component.K(child.QX());
						}

						element.d(component);
					}
				}
				else if (node.T() > 0) {
					element.T(node.d(0).QX());
				}
				else {
					element.T(node.QX());
				}

				// A repeat was already added with its first occurrence, so only new elements are
				// appended.
				if (isNew) {
					segment.Qa(element);
				}
			}

			return segment;
		}

		/// <summary>
		/// Writes one composite occurrence. Components without a name are numbered from 1 after the
		/// composite, so an unnamed second component of C040 becomes C040.2. Sub-components follow
		/// the same rule one level down.
		/// </summary>
		private void WriteComposite(TextBuilder output, Ivm element, int repeat, string lineEnd, string[] lastElement, bool all, bool codeValues) {
			IvA schema = element.v();
			element.n(elementNameFlag);
			string name = Iul.o(element.e());
			if (schema != null && descriptionMode == 1) {
				WriteComment(schema.j(), lineEnd, output);
			}

			output.hg("<");
			output.hg(name);
			output.hg(" ");
			output.hg("type");
			output.hg("=\"");
			output.hg("Composite");
			output.hg("\"");
			// The first of a run of same-named elements records the name. A later one with repeat
			// -1 or 0 gets repeat="false", so ParseSegment keeps them separate.
			if (!Iul.T(lastElement[0], name)) {
				lastElement[0] = name;
			}
			else if (repeat == -1 || repeat == 0) {
				output.hg(" ");
				output.hg("repeat");
				output.hg("=\"");
				output.hg("false");
				output.hg("\"");
			}

			if (schema != null && descriptionMode == 0) {
				WriteDescription(schema.j(), output);
			}

			output.hg(">");
			output.hg(lineEnd);
			// The repeat is selected after the open tag is written, so the component loop reads
			// that occurrence.
			if (repeat != -1) {
				element.o(repeat);
			}

			int componentCount = all ? element.Qr() : element.Qu();
			for (int index = 0; index < componentCount; index++) {
				Ivg component = element.m(index);
				component.F(elementNameFlag);
				string componentName = Iul.o(component.F());
				if (componentName.Length <= 0) {
					componentName = name + "." + (index + 1);
				}

				IvA componentSchema = component.S();
				bool isComposite = componentSchema != null && componentSchema.H();
				if (componentSchema != null && descriptionMode == 1) {
					WriteComment(componentSchema.j(), lineEnd, output);
				}

				output.hg("<");
				output.hg(componentName);
				if (componentSchema != null && descriptionMode == 0) {
					WriteDescription(componentSchema.j(), output);
				}

				if (isComposite) {
					output.hg(" ");
					output.hg("type");
					output.hg("=\"");
					output.hg("Composite");
					output.hg("\"");
				}

				output.hg(">");
				TextBuilder value = new TextBuilder();
				// The escaped value is buffered so that a code description, when found, can
				// replace it through WriteCodeValue.
				if (!isComposite) {
					EscapeXml(component.l(), value);
					if (componentSchema != null && (descriptionMode == 1 || codeValues)) {
						string description = ((IJO) componentSchema).n(component.l());
						if (!Iul.w(description)) {
							WriteCodeValue(value.H(), description, codeValues, output);
							value = null;
						}
					}
				}
				else {
					int subCount = all ? component.r() : component.e();
					if (subCount > 0) {
						output.hg(lineEnd);
					}

					for (int subIndex = 0; subIndex < subCount; subIndex++) {
						Ivg subComponent = component.j(subIndex);
						subComponent.F(elementNameFlag);
						string subName = Iul.o(subComponent.F());
						if (subName.Length <= 0) {
							subName = componentName + "." + (subIndex + 1);
						}

						IJO subSchema = (IJO) subComponent.S();
						if (subSchema != null && descriptionMode == 1) {
							WriteComment(subSchema.j(), lineEnd, output);
						}

						output.hg("<");
						output.hg(subName);
						if (subSchema != null && descriptionMode == 0) {
							WriteDescription(subSchema.j(), output);
						}

						output.hg(">");
						TextBuilder subValue = new TextBuilder();
						EscapeXml(subComponent.l(), subValue);
						if (subSchema != null && (descriptionMode == 1 || codeValues)) {
							string description = subSchema.n(subComponent.l());
							if (!Iul.w(description)) {
								WriteCodeValue(subValue.H(), description, codeValues, output);
								subValue = null;
							}
						}

						if (subValue != null) output.hg(subValue.H());
						output.hg("</");
						output.hg(subName);
						output.hg(">");
						output.hg(lineEnd);
					}
				}

				if (value != null) output.hg(value.H());
				output.hg("</");
				output.hg(componentName);
				output.hg(">");
				output.hg(lineEnd);
			}

			output.hg("</");
			output.hg(name);
			output.hg(">");
			output.hg(lineEnd);
		}

		/// <summary>
		/// Writes one simple element occurrence, either self-closed when empty or with its escaped
		/// text.
		/// </summary>
		private void WriteElement(TextBuilder output, Ivm element, int repeat, string lineEnd, string[] lastElement, bool codeValues) {
			IJO schema;
			string name;
			TextBuilder value;
			string description;
			if (repeat != -1) {
				element.o(repeat);
			}

			schema = (IJO) element.v();
			if (schema != null && descriptionMode == 1) {
				WriteComment(schema.j(), lineEnd, output);
			}

			element.n(elementNameFlag);
			name = Iul.o(element.e());
			output.hg("<");
			output.hg(name);
			if (!name.Equals(lastElement[0])) {
				lastElement[0] = name;
			}
			else if (repeat == -1 || repeat == 0) {
				output.hg(" ");
				output.hg("repeat");
				output.hg("=\"");
				output.hg("false");
				output.hg("\"");
			}

			if (schema != null && descriptionMode == 0) {
				WriteDescription(schema.j(), output);
			}

			value = new TextBuilder();
			EscapeXml(element.i(), value);
			if (value.U() <= 0) {
				// An empty value is self-closed. It adds xsi:nil="true" only when schema.m() holds
				// and schema.b() is above 0.
				output.hg(schema != null && schema.m() && schema.b() > 0 ? " xsi:nil=\"true\"/>" : "/>");
			}
			else {
				output.hg(">");
				// Code descriptions are looked up only when schema.H() is false.
				if (schema != null && (descriptionMode == 1 || codeValues) && !schema.H()) {
					description = schema.n(element.i());
					if (!Iul.w(description)) {
						WriteCodeValue(value.H(), description, codeValues, output);
						value = null;
					}
				}

				if (value != null) output.hg(value.H());
				output.hg("</");
				output.hg(name);
				output.hg(">");
			}

			output.hg(lineEnd);
		}

		/// <summary>
		/// With b() '+', i() ':', release '?', no repetition and terminator '\'', the text is "+:.?
		/// '" and is escaped when written. When b reads it back, "UNA+:.? '" has 9 characters,
		/// enough for the 8-character check.
		/// </summary>
		private void WriteDelimiters(TextBuilder output) {
			EdiDelimiters delimiters = j();
			char release, repetition;
			string text;
			char terminator;
			if (!(delimiters == null || delimiters.j())) {
				// When the handler's pg() is 0, the release slot is written as a space.
				release = handler.pg() == 0 ? ' ' : delimiters.y();
				repetition = delimiters.S();
				if (repetition == '\0') {
					repetition = ' ';
				}

				text = "" + delimiters.b() + delimiters.i() + '.' + release + repetition;
				terminator = delimiters.m();
				if (terminator != '\0') {
					text += terminator;
				}

				output.hg(" ");
				output.hg("Delimiters");
				output.hg("=\"");
				EscapeXml(text, output);
				output.hg("\"");
			}
		}

		/// <summary>
		/// Walks up the schema chain through F() to the first node with T() of 0 and names it with
		/// Mf.
		/// </summary>
		private string GetTransactionTag(IlP schema) {
			while (schema != null) {
				if (schema.T() == 0) {
					return Mf((EdifactMessageDescriptor) schema);
				}

				schema = schema.F();
			}

			return "TX-NoSchema";
		}

		/// <summary>
		/// Only a colon after the first character counts, so "ns:BEG" gives "BEG" and ":X" is
		/// returned unchanged.
		/// </summary>
		private string StripPrefix(string name) {
			int colon = name.IndexOf(':');
			if (colon > 0) {
				return Pb.fE(name, colon + 1);
			}
			else return name;
		}

		/// <summary>
		/// Copies runs of plain text between the five special characters. For "a&lt;b" it writes
		/// "a", "&amp;lt;", "b". When start is still 0, nothing was replaced and the text is
		/// written whole.
		/// </summary>
		private static void EscapeXml(string text, TextBuilder output) {
			int start = 0;
			int index;
			for (index = 0; index < text.Length; index++) {
				char ch = text[index];
				string entity;
				if (ch == '<') {
					entity = "&lt;";
				}
				else if (ch == '>') {
					entity = "&gt;";
				}
				else if (ch == '&') {
					entity = "&amp;";
				}
				else if (ch == '\'') {
					entity = "&apos;";
				}
				else if (ch == '"') {
					entity = "&quot;";
				}
				else {
					continue;
				}

				if (index > start) output.hg(Pb.W(text, start, index));
				output.hg(entity);
				start = index + 1;
			}

			if (start == 0) {
				output.hg(text);
			}
			else if (index > start) {
				output.hg(Pb.W(text, start, index));
			}
		}

		/// <summary>
		/// Only the five named entities are replaced. Others, such as numeric ones, are copied
		/// unchanged. When nothing was replaced, the original string is returned.
		/// </summary>
		private static string UnescapeXml(string text) {
			TextBuilder output = new TextBuilder();
			int start = 0;
			int index;
			for (index = 0; index < text.Length; index++) {
				if (text[index] != '&') {
					continue;
				}

				int end = text.IndexOf(";", index);
				if (end <= index) {
					continue;
				}

				string entity = Pb.W(text, index, end + 1);
				string replacement;
				if (entity.Equals("&lt;")) {
					replacement = "<";
				}
				else if (entity.Equals("&gt;")) {
					replacement = ">";
				}
				else if (entity.Equals("&amp;")) {
					replacement = "&";
				}
				else if (entity.Equals("&apos;")) {
					replacement = "'";
				}
				else if (entity.Equals("&quot;")) {
					replacement = "\"";
				}
				else {
					continue;
				}

				if (index > start) {
					output.hg(Pb.W(text, start, index));
				}

				output.hg(replacement);
				index = end;
				start = end + 1;
			}

			if (start == 0) return text;
			else {
				if (index > start) output.hg(Pb.W(text, start, index));
				return output.H();
			}
		}

		/// <summary>
		/// Gives the "TX-" name that b requires of a transaction root.
		/// </summary>
		public static string Mf(EdifactMessageDescriptor schema) {
			return "TX-" + schema.T();
		}

		/// <summary>
		/// Null until an Interchange fragment picks it through q(int).
		/// </summary>
		private EdiStandardHandler handler;
		/// <summary>
		/// Segments in the current transaction, reset by each header. It is passed plus 2 at the
		/// transaction's close.
		/// </summary>
		private int segmentCount;
		private int transactionCount;
		private int groupCount;
		private bool hasDelimiters;
		private EdiSegment interchangeHeader;
		private EdiSegment groupHeader;
		private EdiSegment transactionHeader;
		/// <summary>
		/// Trailer element held by b until the matching close tag, and cleared by each header or
		/// data segment.
		/// </summary>
		private EdiSegment pendingTrailer;
		/// <summary>
		/// TX- element left open by P(segment, ...) for a later call to close.
		/// </summary>
		private string openTransactionTag = "";
		private string interchangeMeta = "";
		private string groupMeta = "";
		private string transactionMeta = "";
		private bool x12Flag;
		private int descriptionMode = 0;
		private bool elementNameFlag = false;
		private bool parserFlag = false;
		/// <summary>
		/// Names of open loops, matched last-first against close tags.
		/// </summary>
		private EngineArrayList loopStack = new EngineArrayList();
	}
}
