/*
 * Parses a SEF definition text into an OLb, one line at a time. Lines starting with "." switch the
 * current section through GetSection, and every other non-blank line goes to ParseLine, which
 * hands it to the static SefLineParser method for that section and adds the result to the shared
 * sefFile. SefLineParser methods read tokens one after another from an OLz line, and several of
 * them pass a current token holder or int[1] counters (ordinal, position, increment) down through
 * nested and recursive calls. Errors that are not already Mz are rethrown as Mz code 1000 with the
 * line number.
 */
#pragma warning disable 1591

using System;
using System.IO;
namespace braranex {
	internal sealed class SefFileParser : Lz {
		/// <summary>
		/// Result under construction; Parse replaces it at the start of every call, so a parser
		/// instance returns a fresh OLb per file.
		/// </summary>
		private OLb sefFile;
		/// <summary>
		/// Section code from GetSection: 0 INI, 1 SETS, 2 SEGS, 3 COMS, 4 ELMS, 5 CODES, 6 TEXT, 7
		/// unrecognised; -1 means no header seen yet, and ParseLine drops lines in -1 and 7.
		/// </summary>
		private int currentSection;
		/// <summary>
		/// Subtype of the last TEXT header (0 SETS, 1 SEGS, 2 COMS, 3 ELMS), passed to ParseText;
		/// Parse does not reset it.
		/// </summary>
		private int textSection;
		public SefFileParser() {
			currentSection = -1;
			textSection = -1;
		}
		/// <summary>
		/// The reader over the file is closed by Parse, while ParseStream passes false so the
		/// caller's stream stays open.
		/// </summary>
		public OLb ParseFile(String fileName) {
			TextReader reader = new StreamReader(new xf(fileName));
			return Parse(reader, true);
		}
		public OLb ParseStream(fs stream) {
			TextReader reader = new StreamReader(stream);
			return Parse(reader, false);
		}
		private OLb Parse(TextReader reader, bool closeReader) {
			int lineNumber = 0;
			String line;
			try {
				line = null;
				// Reset so lines before the first header of this input are ignored instead of
				// going to the section where a previous parse ended.
				currentSection = -1;
				sefFile = new OLb();
				while (((line = reader.ReadLine()) != null)) {
					// Counts every physical line, headers and blank lines included, so error
					// messages point at the real line.
					lineNumber++;
					// Any line starting with "." changes the section, even an unrecognised one,
					// whose following lines are then skipped until the next header.
					if (line.StartsWith(".")) {
						currentSection = GetSection(line);
					} else if ((line.Trim().Length > 0)) {
						ParseLine(line, lineNumber);
					}
				}
			}
			catch (Mz) {
				throw;
			}
			catch (Exception ex) {
				throw new Mz(1000, "Error while parsing SEF file at line " + lineNumber + ": " + Mz.M(ex));
			}
			finally {
				if (((reader != null) && closeReader)) reader.Close();
			}
			return sefFile;
		}
		private int GetSection(String line) {
			// The name ends at the first space, or at the line end when there is none, so ".SEGS"
			// and ".SEGS 4" both give the name SEGS.
			int end = line.IndexOf(' ');
			if (end < 0) end = line.Length;
			var name = new dk();
			name.d(Mq.p(line, 1, end));
			name.n();
			if (name.R("INI")) {
				return 0;
			} else if (name.R("SETS")) {
				return 1;
			} else if (name.R("SEGS")) {
				return 2;
			} else if (name.R("COMS")) {
				return 3;
			} else if (name.R("ELMS")) {
				return 4;
			} else if (name.R("CODES")) {
				return 5;
			} else if (name.S("TEXT")) {
				if (name.j("SETS")) {
					textSection = 0;
				} else if (name.j("SEGS")) {
					textSection = 1;
				} else if (name.j("COMS")) {
					textSection = 2;
				} else if (name.j("ELMS")) {
					textSection = 3;
				} else {
					return 7;
				}
				return 6;
			} else return 7;
		}
		private void ParseLine(String line, int lineNumber) {
			OLz sefLine = new OLz(line, lineNumber);
			// The numbers here must stay in step with those returned by GetSection.
			if ((currentSection == 0)) {
				ParseIni(line);
			} else if ((currentSection == 1)) {
				sefFile.Jx(SefLineParser.ParseSet(sefLine));
			} else if ((currentSection == 2)) {
				sefFile.JO(SefLineParser.ParseSegment(sefLine));
			} else if ((currentSection == 3)) {
				sefFile.JH(SefLineParser.ParseComposite(sefLine));
			} else if ((currentSection == 4)) {
				sefFile.JU(SefLineParser.ParseElement(sefLine));
			} else if ((currentSection == 5)) {
				sefFile.Jr(SefLineParser.ParseCodes(sefLine));
			} else if ((currentSection == 6)) {
				sefFile.Jp(SefLineParser.ParseText(sefLine, textSection));
			}
		}
		/// <summary>
		/// Fields 0, 3 and 2 are stored in that order; a line with fewer than four comma parts
		/// throws IndexOutOfRangeException, which Parse wraps with the line number.
		/// </summary>
		private void ParseIni(String line) {
			String[] parts = Mq.S(line, ",", true, true);
			sefFile.JK(parts[0].Trim());
			sefFile.JV(parts[3].Trim());
			sefFile.Jy(parts[2].Trim());
		}
	}
	/// <summary>
	/// Static helpers that each consume the tokens of one definition line in a fixed order,
	/// reporting errors through the OLz line.
	/// </summary>
	internal sealed class SefLineParser {
		/// <summary>
		/// Expects "number=type,min,max": the number is read up to '=', then the type, then two
		/// comma-separated lengths.
		/// </summary>
		public static OLA ParseElement(OLz line) {
			var number = new dk();
			var dataType = new dk();
			number.d(line.j('='));
			line.L(number.h(), "Element number");
			line.d(dataType);
			line.L(dataType.h(), "Element data type");
			line.w(line.X(), ",");
			String minText = line.X();
			int minLength = OUy.k(minText);
			line.L(minText, "Element min length");
			line.w(line.X(), ",");
			String maxText = line.X();
			int maxLength = OUy.k(maxText);
			line.L(maxText, "Element max length");
			return new OLA(number.h(), dataType.h(), minLength, maxLength);
		}
		/// <summary>
		/// Reads "number=" and a version list, then "[...]" code sets until no token remains.
		/// </summary>
		public static OLd ParseCodes(OLz line) {
			var number = new dk();
			var version = new dk();
			line.d(number);
			line.L(number.h(), "Element number");
			line.w(line.X(), "=");
			String next = null;
			var codes = new OLd(number.h());
			while (true) {
				line.d(version);
				// The version list ends at an empty token or "%".
				if (!(version.Q() > 0 && !version.R("%"))) {
					break;
				}
				next = line.X();
				// A version followed by nothing or by "%" is the last one.
				if ((OUy.d(next) || OUy.h(next, "%"))) {
					codes.h(version.h());
					break;
				}
				// A version followed by ":" is stored joined with its qualifier as
				// "version:qualifier", and the extra X call consumes the token after the
				// qualifier.
				if ((OUy.h(next, ":"))) {
					next = line.X();
					codes.h(version.h() + ":" + next);
					line.X();
				} else {
					codes.h(version.h());
				}
			}
			var token = new dk();
			line.d(token);
			// Sets without an explicit "(n)" take the running index, and an explicit number moves
			// it to n+1; for [..], [(5)..], [..] the numbers are 1, 5, 6.
			int index = 1;
			while ((token.Q() > 0)) {
				// ParseCodeSet leaves the token after its set in token, which is what ends or
				// continues this loop.
				OLp codeSet = ParseCodeSet(line, token);
				if ((codeSet.d() == 0)) {
					codeSet.h(index);
					index++;
				} else {
					index = codeSet.d() + 1;
				}
				codes.L(codeSet);
			}
			return codes;
		}
		/// <summary>
		/// Parses one "[...]" code set. "(n)" gives an explicit number, "{...}" marks codes as
		/// braced, "*" sets a flag, "#" reads a value, and "a-b" or "a:b" is joined into one token.
		/// A lone "-" marks the set as a range; the values after it are stored as range values. Trailing
		/// "+" groups are parsed as used places.
		/// </summary>
		public static OLp ParseCodeSet(OLz line, dk token) {
			var codeSet = new OLp();
			// On entry token holds the "[" that the caller already read.
			line.w(token.h(), "[");
			line.d(token);
			if (line.b(token.h(), "(")) {
				line.d(token);
				codeSet.h(token.g());
				line.d(token);
				line.w(token.h(), ")");
				line.d(token);
			}
			var inBraces = false;
			var isRange = false;
			var next = new dk();
			var buffer = new dk();
			// The loop ends at "]" or when tokens run out.
			while ((token.Q() > 0)) {
				if (line.b(token.h(), "]")) {
					break;
				}
				if (line.b(token.h(), "{")) {
					inBraces = true;
				} else if (line.b(token.h(), "}")) {
					inBraces = false;
				} else if (line.b(token.h(), "*")) {
					codeSet.Y(true);
					buffer.d("-[#");
					next.d(line.j());
					if (buffer.eH(next.h())) {
						line.I("Failed to parse CodeSet.");
					}
				} else if (line.b(token.h(), "-")) {
					isRange = true;
					next.d(line.j());
					if (!line.o(next.h())) {
						line.I("Failed to parse CodeSet.");
					}
				} else if (!line.b(token.h(), ",")) {
					if (line.b(token.h(), "#")) {
						line.d(token);
						codeSet.j(token.g());
					} else if (line.b(token.h(), "|")) {
						line.I("Failed to parse CodeSet.'|' is not supported.");
					} else {
						// When the token from j is "-" or ":", two X calls take it and the range
						// end, and the three pieces are joined, so "A", "-", "C" becomes the
						// single value "A-C".
						next.d(line.j());
						if ((line.b(next.h(), "-") || line.b(next.h(), ":"))) {
							line.X();
							String rangeEnd = line.X();
							if (!line.o(rangeEnd)) {
								line.I("Failed to parse CodeSet.");
							}
							buffer.d(token.h());
							buffer.P(next.h());
							buffer.P(rangeEnd);
							token.d(buffer.h());
						}
						if (isRange) {
							codeSet.w(token.h());
						} else {
							codeSet.Y(token.h(), inBraces);
						}
					}
				}
				line.d(token);
			}
			// After "]", each "+" group is parsed as a used place; the first other token stays in
			// token for ParseCodes.
			line.d(token);
			while ((token.Q() > 0)) {
				if (line.b(token.h(), "+")) {
					codeSet.c(ParseCodeSetUsedPlace(line, token));
				} else {
					break;
				}
			}
			return codeSet;
		}
		/// <summary>
		/// Two layouts: "+//name//P" sets E to 1 and stores name in g, and "+name/A///P" stores
		/// name in m; both take an optional "-L" and leave the next token in token.
		/// </summary>
		public static OLf ParseCodeSetUsedPlace(OLz line, dk token) {
			var usedPlace = new OLf();
			line.w(token.h(), "+");
			line.d(token);
			if (line.b(token.h(), "/")) {
				usedPlace.E = 1;
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				if (!line.o(token.h())) {
					line.I("Failed to parse CodeSetUsedPlace.");
				}
				usedPlace.g.d(token.h());
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				usedPlace.P = token.g();
				line.d(token);
				if (line.b(token.h(), "-")) {
					line.d(token);
					usedPlace.L = token.g();
					line.d(token);
				}
			} else {
				if (!line.o(token.h())) {
					line.I("Failed to parse CodeSetUsedPlace.");
				}
				usedPlace.m.d(token.h());
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				usedPlace.A = token.g();
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				line.w(token.h(), "/");
				line.d(token);
				usedPlace.P = token.g();
				line.d(token);
				if (line.b(token.h(), "-")) {
					line.d(token);
					usedPlace.L = token.g();
					line.d(token);
				}
			}
			return usedPlace;
		}
		/// <summary>
		/// Reads one "[id@n;x:y,r,v]" reference. A leading "[" is skipped if present, and null is
		/// returned when the line is empty or ends before "]".
		/// </summary>
		public static OLM ParseElementReference(OLz line, int[] ordinal) {
			var reference = new OLM();
			String token = line.X();
			if (line.b(token, "[")) {
				token = line.X();
			}
			if (OUy.d(token)) {
				return null;
			}
			// A first token accepted by X(token) is stored as one character, and the ID comes in
			// the next token.
			if (line.X(token)) {
				reference.d(token[0]);
				token = line.X();
				line.L(token, "ID");
			}
			reference.a(token);
			token = line.X();
			bool requirementSeen = false;
			bool ordinalSet = false;
			// In the branches below, continue re-dispatches the token just read instead of reading
			// past it.
			while (!line.b(token, "]") && !OUy.d(token)) {
				if (line.b(token, "@")) {
					token = line.X();
					line.L(token, "Ordinal");
					ordinal[0] = OUy.k(token);
					reference.w(ordinal[0]);
					ordinalSet = true;
				} else if (line.b(token, ";")) {
					token = line.X();
					if (line.X(token)) continue;
					reference.n(OUy.k(token));
				} else if (line.b(token, ":")) {
					token = line.X();
					if (line.X(token)) continue;
					reference.Q(OUy.k(token));
				} else if (line.b(token, ",")) {
					token = line.X();
					if (line.X(token)) {
						requirementSeen = true;
						continue;
					}
					if (!requirementSeen) {
						reference.M(token[0]);
						requirementSeen = true;
					} else {
						reference.F(OUy.k(token));
					}
				}
				token = line.X();
			}
			// The shared ordinal numbers references without "@" as the previous one plus 1, so
			// [a][b@5][c] gives 1, 5, 6.
			if (line.b(token, "]")) {
				if (!ordinalSet) {
					ordinal[0]++;
					reference.w(ordinal[0]);
				}
				return reference;
			}
			return null;
		}
		/// <summary>
		/// Reads "[...]" references and "{count ...}" groups until another token, such as "}", "+"
		/// or ",", is left in token for the caller.
		/// </summary>
		public static void ParseElementReferences(OLz line, fL items, dk token, int[] ordinal) {
			while (true) {
				line.d(token);
				if (line.b(token.h(), "[")) {
					// A null from an unterminated reference is still added.
					items.Add(ParseElementReference(line, ordinal));
				} else if (line.b(token.h(), "{")) {
					var repeated = new fL();
					line.d(token);
					int count = OUy.k(token.h());
					// Group contents are parsed once, so ordinals advance once per reference, and
					// the list is appended count times: "{2 [a][b]}" yields a, b, a, b.
					ParseElementReferences(line, repeated, token, ordinal);
					for (int i = 0; i < count; i++) {
						for (int j = 0; j < repeated.e(); j++) {
							items.Add(repeated.d(j));
						}
					}
				} else {
					return;
				}
			}
		}
		public static OLs ParseComposite(OLz line) {
			String number = line.X();
			line.L(number, "Composite Number");
			var composite = new OLs(number);
			line.w(line.X(), "=");
			fL items = composite.n();
			var token = new dk();
			int[] ordinal = new int[1];
			ParseElementReferences(line, items, token, ordinal);
			// As in ParseSegment, a token is read after the rules, so the "," check below sees
			// the token that follows them.
			if (line.b(token.h(), "+")) {
				while (true) {
					// Rules are read until ParseSyntaxRule returns null.
					OLC rule = ParseSyntaxRule(line);
					if ((rule == null)) {
						break;
					}
					composite.L(rule);
				}
				line.d(token);
			}
			if (line.b(token.h(), ",")) {
				while (true) {
					// Notes are read up to each ',' until an empty note is met while line.w() is
					// true.
					String note = line.j(',');
					if (OUy.d(note) && line.w()) break;
					composite.X(note);
				}
			}
			return composite;
		}
		/// <summary>
		/// Rules of kind 'D' take a token and the text up to ')'; other kinds not matched by line.S
		/// take the remaining text via w(1); a kind matched by S ends the rule list with null.
		/// </summary>
		public static OLC ParseSyntaxRule(OLz line) {
			var rule = new OLC();
			var token = new dk();
			char kind = line.c();
			if ((kind == 'D')) {
				line.d(token);
				String rest = line.j(')');
				rule.F(token.h(), rest);
				return rule;
			}
			if (!line.S(kind)) {
				String rest = line.w(1);
				rule.F("" + kind, rest);
				return rule;
			} else return null;
		}
		/// <summary>
		/// Same token sequence as ParseComposite, filling the segment's lists.
		/// </summary>
		public static OLH ParseSegment(OLz line) {
			String number = line.X();
			line.L(number, "Composite Number");
			var segment = new OLH(number);
			line.w(line.X(), "=");
			fL items = segment.a();
			var token = new dk();
			int[] ordinal = new int[1];
			ParseElementReferences(line, items, token, ordinal);
			if (line.b(token.h(), "+")) {
				while (true) {
					OLC rule = ParseSyntaxRule(line);
					if ((rule == null)) {
						break;
					}
					segment.w(rule);
				}
				line.d(token);
			}
			if (line.b(token.h(), ",")) {
				while (true) {
					String note = line.j(',');
					if (OUy.d(note) && line.w()) break;
					segment.t(note);
				}
			}
			return segment;
		}
		/// <summary>
		/// Like ParseElementReference, but with "*n" mask values and a different comma handling.
		/// </summary>
		public static OLy ParseSegmentReference(OLz line, int[] ordinal) {
			var reference = new OLy();
			String token = line.X();
			if (line.b(token, "[")) {
				token = line.X();
			}
			if (OUy.d(token)) {
				return null;
			}
			if (line.X(token)) {
				reference.S(token[0]);
				token = line.X();
				line.L(token, "ID");
			}
			reference.Q(token);
			token = line.X();
			bool requirementSeen = false;
			bool ordinalSet = false;
			while (!line.b(token, "]") && !OUy.d(token)) {
				if (line.b(token, "*")) {
					token = line.X();
					line.L(token, "Mask");
					reference.o(OUy.k(token));
				} else if (line.b(token, "@")) {
					token = line.X();
					line.L(token, "Ordinal");
					ordinal[0] = OUy.k(token);
					reference.n(ordinal[0]);
					ordinalSet = true;
				} else if (line.b(token, ",")) {
					token = line.X();
					// A second comma right after a comma skips the requirement slot, so "[S,,5]"
					// stores 5 through g with no requirement.
					if (line.b(token, ",")) {
						requirementSeen = true;
						continue;
					}
					if (!requirementSeen) {
						reference.j(token[0]);
						requirementSeen = true;
					} else {
						// A ">" value, plus the token after it, is stored as 200000.
						if (line.b(token, ">")) {
							line.X();
							reference.g(200000);
						} else {
							reference.g(OUy.k(token));
						}
					}
				}
				token = line.X();
			}
			if (line.b(token, "]")) {
				if (!ordinalSet) {
					ordinal[0]++;
					reference.n(ordinal[0]);
				}
				return reference;
			}
			return null;
		}
		/// <summary>
		/// position, increment and ordinal are int[1] shared across recursion, so nested loops
		/// continue the same numbering.
		/// </summary>
		public static void ParseSetItems(OLz line, fL items, dk token, int[] position, int[] increment, int[] ordinal) {
			while (true) {
				line.d(token);
				// A "^" token is skipped.
				if (line.b(token.h(), "^")) {
					;
				} else if (line.b(token.h(), "+")) {
					line.d(token);
					increment[0] = OUy.k(token.h());
				} else if (line.b(token.h(), "-")) {
					line.d(token);
					increment[0] = -1 * OUy.k(token.h());
				} else if (line.b(token.h(), "{")) {
					var loop = new OLE();
					token.d(line.j());
					// A loop may begin with an ID, then ":" and a count, where ">" means
					// int.MaxValue.
					if (!line.X(token.h())) {
						loop.Q(line.X());
						token.d(line.j());
					}
					if (line.b(token.h(), ":")) {
						line.d(token);
						line.d(token);
						if (line.b(token.h(), ">")) {
							line.d(token);
							loop.h(int.MaxValue);
						} else {
							loop.h(OUy.k(token.h()));
						}
						token.d(line.j());
					}
					ParseSetItems(line, loop.o(), token, position, increment, ordinal);
					loop.n();
					items.Add(loop);
				} else if (line.b(token.h(), "}") || line.w()) {
					return;
				} else {
					OLy reference = ParseSegmentReference(line, ordinal);
					// The position advances even when the reference is null and nothing is added.
					position[0] += increment[0];
					if (!(reference == null)) {
						reference.h(position[0]);
						items.Add(reference);
					}
				}
			}
		}
		public static OLq ParseSet(OLz line) {
			String name = line.X();
			line.L(name, "Set Name");
			var set = new OLq(name);
			line.w(line.X(), "=");
			int[] position = new int[1];
			int[] increment = new int[1];
			// Position starts at 0 and steps by 10 until a "+" or "-" token changes the step.
			increment[0] = 10;
			int[] ordinal = new int[1];
			fL items = set.R();
			var token = new dk();
			ParseSetItems(line, items, token, position, increment, ordinal);
			return set;
		}
		/// <summary>
		/// Collects usage entries from the text until ParseUsage returns null at the end.
		/// </summary>
		public static fL ParseUsages(String text) {
			var usages = new fL();
			var line = new OLz(text);
			while (true) {
				OLg usage = ParseUsage(line);
				if ((usage == null)) break;
				usages.Add(usage);
			}
			return usages;
		}
		private static OLg ParseUsage(OLz line) {
			String token = line.X();
			if (OUy.d(token)) {
				return null;
			}
			char first = '\0';
			char second = '\0';
			// -2 marks a value that was not given.
			int value1 = -2;
			int value2 = -2;
			int value3 = -2;
			int count = -2;
			first = token[0];
			token = line.j();
			if (!OUy.d(token) && token.Length > 0 && OUy.h(token[0])) {
				second = token[0];
				line.X();
				token = line.j();
			}
			// "[a:b:c]" supplies up to three values, and entries whose b is not positive stay -2;
			// "*n" supplies a count instead.
			if (line.b(token, "[")) {
				line.X();
				token = line.j(']');
				var values = new dR();
				OUy.I(token, ':', values);
				if ((values.j() > 0) && (values.b(0) > 0)) value1 = values.S(0);
				if ((values.j() > 1) && (values.b(1) > 0)) value2 = values.S(1);
				if ((values.j() > 2) && (values.b(2) > 0)) value3 = values.S(2);
			} else if (line.b(token, "*")) {
				line.X();
				count = OUy.k(line.X());
			}
			return new OLg(first, second, value1, value2, value3, count);
		}
		/// <summary>
		/// Expects "where,what,content", where what must be an integer; literal \r and \n in the
		/// content become CR and LF.
		/// </summary>
		public static OLt ParseText(OLz line, int section) {
			var what = new dk();
			var where = new dk();
			where.d(line.j(','));
			line.L(where.h(), "WHERE the text is");
			what.d(line.j(','));
			OUy.z(what);
			line.L(what.h(), "WHAT the text is");
			if (!IsInteger(what.h())) {
				what.P(" can not be parsed as integer");
				line.I(what.h());
			}
			var content = new dk();
			content.d(line.j('\0'));
			content.J("\\r", "\r");
			content.J("\\n", "\n");
			var text = new OLt();
			text.h(section);
			text.ri(content.h());
			text.z(what.g());
			var parts = new dR();
			// WHERE is split on "~" with trimmed fields; its meaning depends on the TEXT subtype.
			Split(where.h(), "~", parts);
			int count = parts.j();
			// Sections 0, 1 and 2 or 3 have three, two and one leading fields. An optional integer
			// follows, then a string and two numbers; if the integer is absent, the later fields
			// shift one place left, so in section 2 "A~X~1~2" gives e("X"), n(1), a(2).
			switch (section) {
			case 0:
				if ((count > 0)) {
					text.Y(parts.c(0));
				}
				if ((count > 1)) {
					text.w(parts.S(1));
				}
				if ((count > 2)) {
					text.Q(parts.S(2));
				}
				if ((count > 3)) {
					if (IsInteger(parts.c(3))) {
						text.k(parts.S(3));
						if ((count > 4)) {
							text.e(parts.c(4));
						}
						if ((count > 5)) {
							text.n(parts.S(5));
						}
						if ((count > 6)) {
							text.a(parts.S(6));
						}
					} else {
						text.e(parts.c(3));
						if ((count > 4)) {
							text.n(parts.S(4));
						}
						if ((count > 5)) {
							text.a(parts.S(5));
						}
					}
				}
				break;
			case 1:
				if ((count > 0)) {
					text.g(parts.c(0));
				}
				if ((count > 1)) {
					text.Q(parts.S(1));
				}
				if ((count > 2)) {
					if (IsInteger(parts.c(2))) {
						text.k(parts.S(2));
						if ((count > 3)) {
							text.e(parts.c(3));
						}
						if ((count > 4)) {
							text.n(parts.S(4));
						}
						if ((count > 5)) {
							text.a(parts.S(5));
						}
					} else {
						text.e(parts.c(2));
						if ((count > 3)) {
							text.n(parts.S(3));
						}
						if ((count > 4)) {
							text.a(parts.S(4));
						}
					}
				}
				break;
			case 2:
				if ((count > 0)) {
					text.o(parts.c(0));
				}
				if ((count > 1)) {
					if (IsInteger(parts.c(1))) {
						text.k(parts.S(1));
						if ((count > 2)) {
							text.e(parts.c(2));
						}
						if ((count > 3)) {
							text.n(parts.S(3));
						}
						if ((count > 4)) {
							text.a(parts.S(4));
						}
					} else {
						text.e(parts.c(1));
						if ((count > 2)) {
							text.n(parts.S(2));
						}
						if ((count > 3)) {
							text.a(parts.S(3));
						}
					}
				}
				break;
			case 3:
				if ((count > 0)) {
					text.c(parts.c(0));
				}
				if ((count > 1)) {
					if (IsInteger(parts.c(1))) {
						text.k(parts.S(1));
						if ((count > 2)) {
							text.e(parts.c(2));
						}
						if ((count > 3)) {
							text.n(parts.S(3));
						}
						if ((count > 4)) {
							text.a(parts.S(4));
						}
					} else {
						text.e(parts.c(1));
						if ((count > 2)) {
							text.n(parts.S(2));
						}
						if ((count > 3)) {
							text.a(parts.S(3));
						}
					}
				}
				break;
			}
			return text;
		}
		private static void Split(String value, String separator, dR parts) {
			var tokenizer = new dN(value, separator, false);
			while (tokenizer.I()) parts.d(tokenizer.u().Trim());
		}
		/// <summary>
		/// int.Parse throws on null, non-numeric or out-of-range text, so each of these gives
		/// false.
		/// </summary>
		private static bool IsInteger(String value) {
			try {
				int.Parse(value);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
