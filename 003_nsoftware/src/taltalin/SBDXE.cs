/*
 * Formats the whitespace of generated XML-signature markup, turns X509 key-info data into flat
 * entry lists, and keeps an indexed store of signature objects that is later turned into DOM
 * objects. DXE parses a settings string into indent fields; rn fixes the anchor node, and m, G and
 * k then build indent text from the state rn leaves. DXl walks a TElXMLKeyInfo and adds one DXH
 * per issuer-serial pair, subject RDN and SKI. DXp keeps four lists that named config properties
 * read and write, and its o method copies them into a TElXMLObjectList. In DXp, a shared group
 * counter fixes the order in which signature-properties and manifest entries are emitted.
 */
using System;
using System.Collections;
using SBXMLCore;

namespace taltalin
{
	/// <summary>
	/// Keeps formatting settings plus state about the current anchor node. u or x set the settings;
	/// rn must run before m, G or k, because m reads targetNode, baseIndent and nodeDepth, which
	/// only rn sets.
	/// </summary>
	public class DXE
	{
		/// <summary>
		/// These are the DOM node-type codes for element and text nodes, tested against NodeType in
		/// rn.
		/// </summary>
		private const short ElementNodeType = 1;
		private const short TextNodeType = 3;

		private TElXMLDOMNode targetNode;
		private TElXMLDOMNode relatedNode;
		/// <summary>
		/// Leading whitespace copied from the text just before the anchor element; m starts from it
		/// only when startingLevel is -1.
		/// </summary>
		private string baseIndent;
		/// <summary>
		/// One plus the number of element ancestors of the anchor, or 0 when the anchor is not an
		/// element.
		/// </summary>
		private int nodeDepth;
		private int base64MaxLength;
		private int indentSize;
		/// <summary>
		/// -1 means indent relative to the anchor node (baseIndent plus one level for an element),
		/// -2 means count from the document root using nodeDepth, and 0 to 1000 is a fixed base
		/// level.
		/// </summary>
		private int startingLevel;
		private char indentChar;
		/// <summary>
		/// Holds "auto", "yes" or "no"; V reads it.
		/// </summary>
		private string indentBeforeMain;
		/// <summary>
		/// When false, G and k return without touching their arguments, and f reports "none".
		/// </summary>
		private bool enabled;

		public DXE()
		{
			x();
		}

		/// <summary>
		/// Resets settings and anchor state to defaults. The same defaults appear twice in u and as
		/// the comparison values in f, so a change to a default has to be made in all four places
		/// or f stops round-tripping.
		/// </summary>
		public void x()
		{
			targetNode = null;
			relatedNode = null;
			baseIndent = "";
			nodeDepth = 0;
			base64MaxLength = 64;
			indentSize = 1;
			indentChar = '\t';
			startingLevel = -1;
			indentBeforeMain = "auto";
			enabled = false;
		}

		/// <summary>
		/// Parses a settings string such as "indent:2;indent-char:space". Fields are assigned as
		/// each item is read, so if a later item throws, the earlier items stay applied and
		/// formatting stays enabled.
		/// </summary>
		public void u(string value)
		{
			try
			{
				string options = pW.WF(pW.D(value));
				// An empty string or "none" (any case) turns formatting off and keeps every other
				// field as it was.
				if (pW.J(options) || (SBStrUtils.__Global.StringEquals(options, "none", true)))
				{
					enabled = false;
					return;
				}
				else
					enabled = true;
				// Every enabling call starts from defaults, so a setting left out of the string
				// reverts to its default rather than keeping its earlier value.
				base64MaxLength = 64;
				indentSize = 1;
				indentChar = '\t';
				startingLevel = -1;
				indentBeforeMain = "auto";
				// This exact, case-sensitive match returns early; a differently cased "AUTO" still
				// ends at the defaults, through the "auto" key branch below.
				if (options == "auto") return;

				// Commas are rewritten to semicolons, so both work as item separators;
				// "indent:2,indent-char:space" and "indent:2;indent-char:space" give the same
				// result.
				options = SBStrUtils.__Global.StringReplace(options, ",", ";");

				string[] items = SBStrUtils.__Global.StringSplit(options, ';', true);
				int last = (items == null ? 0 : items.Length) - 1;
				int index = 0;
				if (index <= last)
				{
					var end = last + 1;
					do
					{
						string key,
							argument;
						// An item without a colon becomes a key with an empty argument, so
						// "indent-char" alone selects tab and "indent" alone passes an empty
						// string to StrToIntDef.
						if (!SBStrUtils.__Global.StringSplitPV(items[index], out key, out argument, ':'))
						{
							key = items[index];
							argument = "";
						}
						key = pW.D(key);
						argument = pW.D(argument);
						// Keys match case-insensitively in this order. Any other key throws pT,
						// which the outer catch rethrows unchanged.
						if (SBStrUtils.__Global.StringEquals(key, "auto", true))
						{
							base64MaxLength = 64;
							indentSize = 1;
							indentChar = '\t';
							startingLevel = -1;
							indentBeforeMain = "auto";
						}
						else if (SBStrUtils.__Global.StringEquals(key, "indent", true))
						{
							// Indent width counts indentChar repetitions per level and is clamped
							// to 0..1000; 0 makes m emit only baseIndent.
							indentSize = SBStrUtils.__Global.StrToIntDef(argument, 1);
							if (indentSize < 0) indentSize = 0;
							if (indentSize > 1000) indentSize = 1000;
						}
						else if (SBStrUtils.__Global.StringEquals(key, "indent-char", true))
						{
							// Only "space" selects a space; every other argument, including an
							// empty one, selects tab.
							if (SBStrUtils.__Global.StringEquals(argument, "space", true))
								indentChar = ' ';
							else
								indentChar = '\t';
						}
						else if (SBStrUtils.__Global.StringEquals(key, "indent-before-main", true))
						{
							// Any value other than auto or yes becomes "no". An accepted value is
							// stored with its original case, which f then writes back unless it is
							// exactly "auto".
							if (!(SBStrUtils.__Global.StringEquals(argument, "auto", true) || SBStrUtils.__Global.StringEquals(argument, "yes", true)))
								argument = "no";
							indentBeforeMain = argument;
						}
						else if (SBStrUtils.__Global.StringEquals(key, "base64-max-length", true))
						{
							// No upper bound is applied; values under 10, and text StrToIntDef
							// falls back on, give 10 and 64 respectively.
							base64MaxLength = SBStrUtils.__Global.StrToIntDef(argument, 64);
							if (base64MaxLength < 10) base64MaxLength = 10;
						}
						else if (SBStrUtils.__Global.StringEquals(key, "starting-level", true))
						{
							// "root" maps to -2 and "node" to -1; a literal "-2" also passes the
							// checks and means root. Example: "-7" falls back to -1, "5000"
							// becomes 1000, "3" stays 3.
							if (SBStrUtils.__Global.StringEquals(argument, "root", true))
								startingLevel = -2;
							else if (SBStrUtils.__Global.StringEquals(argument, "node", true))
								startingLevel = -1;
							else
								startingLevel = SBStrUtils.__Global.StrToIntDef(argument, -1);
							if (startingLevel < -2) startingLevel = -1;
							if (startingLevel > 1000) startingLevel = 1000;
						}
						else
							throw new pT(1048580, "Invalid value");

						index++;
					} while (index != end);
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Exceptions other than pT are passed to lm.o with the same code and text used for
				// a bad key.
				lm.o(ex, 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Rebuilds a settings string that u accepts, listing only values that differ from the
		/// defaults, in a fixed order and separated by ";". Example: indentSize 2 with a space
		/// indent gives "indent:2;indent-char:space".
		/// </summary>
		public string f()
		{
			string result = default(string);
			try
			{
				if (!enabled)
				{
					result = "none";
					return result;
				}
				result = "";

				if (indentSize != 1)
					result = "indent:" + pW.WD(indentSize);
				if (indentChar != '\t')
				{
					// The separator is added only once an earlier entry exists, so the string
					// never starts with ";".
					if (!pW.J(result)) result = result + ";";
					result = result + "indent-char:space";
				}
				if (indentBeforeMain != "auto")
				{
					if (!pW.J(result)) result = result + ";";
					result = result + "indent-before-main:" + indentBeforeMain;
				}
				if (base64MaxLength != 64)
				{
					if (!pW.J(result)) result = result + ";";
					result = result + "base64-max-length:" + pW.WD(base64MaxLength);
				}
				if (startingLevel != -1)
				{
					if (!pW.J(result)) result = result + ";";
					result = result + "starting-level:";
					if (startingLevel == -2)
						result = result + "root";
					else
						result = result + pW.WD(startingLevel);
				}

				// When every setting is at its default, the result is "auto", which u reads back
				// as enabled with defaults.
				if (pW.J(result)) result = "auto";
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.o(ex, 1048580, "Invalid value");
			}

			return result;
		}

		/// <summary>
		/// Builds the indent for a nesting level: a base level chosen by startingLevel, plus level
		/// minus one, times indentSize indentChar repetitions. Example: startingLevel -1, an
		/// element anchor, baseIndent "\t", level 2 and indentSize 1 give count (1+2-1)*1 = 2, so
		/// "\t\t\t".
		/// </summary>
		public string m(int level)
		{
			string result = "";
			int count;
			if (startingLevel == -1)
			{
				result = baseIndent;
				// Only in node mode does the result start with baseIndent; an element anchor adds
				// one level and any other anchor adds none.
				if (targetNode is TElXMLDOMElement) count = 1; else count = 0;
			}
			else if (startingLevel == -2)
				count = nodeDepth;
			else
				count = startingLevel;

			// A zero or negative product appends nothing. For example, a base of 0 with level 0
			// gives -1*indentSize, and the loop below is skipped.
			count = (count + level - 1) * indentSize;

			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				var end = last + 1;
				do
				{
					result = result + new string(indentChar, 1);
					index++;
				} while (index != end);
			}

			return result;
		}

		/// <summary>
		/// True when indentBeforeMain is "yes", or when it is "auto" and the caller passes isMain;
		/// "no" always yields false. The comparisons ignore case.
		/// </summary>
		public bool V(bool isMain)
		{
			return (SBStrUtils.__Global.StringEquals(indentBeforeMain, "yes", true)) || (isMain && (SBStrUtils.__Global.StringEquals(indentBeforeMain, "auto", true)));
		}

		/// <summary>
		/// Records the anchor and related nodes and derives nodeDepth and baseIndent from where the
		/// anchor sits in its tree. A non-element anchor leaves both at 0 and "".
		/// </summary>
		public void rn(TElXMLDOMNode node, TElXMLDOMNode related)
		{
			targetNode = node;
			relatedNode = related;
			baseIndent = "";
			nodeDepth = 0;

			if (!(targetNode is TElXMLDOMElement)) return;

			nodeDepth++;

			TElXMLDOMNode current = node.ParentNode;
			// Climbing stops at the first ancestor that is not an element, such as the document
			// node. An element under a root element under the document therefore gets depth 2.
			while (current != null && current.NodeType == ElementNodeType)
			{
				nodeDepth++;
				current = current.ParentNode;
			}

			current = node.ParentNode;
			if (current == null) return;
			current = current.FirstChild;
			string text = "";

			// Concatenates the text siblings before the anchor and restarts whenever a non-text
			// sibling appears, so text holds only the text run directly in front of the anchor.
			while (current != null && !object.ReferenceEquals(current, node))
			{
				if (current.NodeType == TextNodeType)
					text = text + current.NodeValue;
				else
					text = "";

				current = current.NextSibling;
			}

			int length = (text == null ? 0 : text.Length);
			while (length > 0 && ((text[length - pW.dZ()] == ' ') || (text[length - pW.dZ()] == '\t'))) length--;

			// length below the full length means at least one space or tab was stripped. The
			// stripped run counts as indentation only if a CR or LF comes right before it;
			// otherwise baseIndent stays empty.
			if (length > 0 && length < (text == null ? 0 : text.Length) && ((text[length - pW.dZ()] == '\r') || (text[length - pW.dZ()] == '\n')))
			{
				baseIndent = pW.Q(text, length - pW.dZ() + 1, (text == null ? 0 : text.Length) - length);
			}
			else
				baseIndent = "";
		}

		/// <summary>
		/// Sets before to a newline plus the level's indent. after gets the same text only for
		/// elements DXz.Ga accepts, or for an UnsignedSignatureProperties element at level 5;
		/// otherwise after keeps whatever the caller passed.
		/// </summary>
		public void G(TElXMLDOMElement element, int level, string name, ref string before, ref string after)
		{
			if (!enabled) return;

			before = "\n" + m(level);
			if (DXz.Ga(element) || ((level == 5) && (element.LocalName == "UnsignedSignatureProperties")))
				after = before;
		}

		/// <summary>
		/// For content type 1 longer than base64MaxLength, each pass cuts base64MaxLength
		/// characters off the front and puts them on their own indented line. A closing newline
		/// plus the indent for level - 1 lines the closing tag up with its parent.
		/// </summary>
		public void k(ref string content, short contentType, int level, string name)
		{
			if (!enabled) return;

			if ((contentType == 1) && ((content == null ? 0 : content.Length) > base64MaxLength))
			{
				string indent = m(level);
				string rest = content;
				string wrapped = "\n";
				while ((rest == null ? 0 : rest.Length) > base64MaxLength)
				{
					wrapped = wrapped + indent + pW.Q(rest, pW.dn(), base64MaxLength) + "\n";
					rest = pW.D(rest, pW.dn() + base64MaxLength);
				}
				// A remainder is added only when characters are left, so a length that is an exact
				// multiple of the limit produces no empty indented line.
				if ((rest == null ? 0 : rest.Length) > 0) wrapped = wrapped + indent + rest + "\n";
				wrapped = wrapped + m(level - 1);

				content = wrapped;
			}
		}

		/// <summary>
		/// Returns the anchor node last passed to rn, or null after x.
		/// </summary>
		public TElXMLDOMNode w()
		{
			return targetNode;
		}

		public TElXMLDOMNode e()
		{
			return relatedNode;
		}
	}


	/// <summary>
	/// Key-info entry of four fields: DXl fills H and G from an issuer DN string and serial number,
	/// C from a subject RDN string, and R from an SKI. Byte-array setters route values through
	/// pE.m.
	/// </summary>
	[pD("XMLKeyInfoItem", 1802, "")]
	public class DXH: pn
	{
		public string H;
		public byte[] G;
		public string C;
		public byte[] R;

		public override pn yE()
		{
			return new DXH();
		}

		/// <summary>
		/// Copies the four fields from another DXH through its accessor chain. A source of any
		/// other type goes to pW.ah first.
		/// </summary>
		public override void rs(pn source)
		{
			if (!(source is DXH))
				pW.ah();

			J((source as DXH).@as());
			u((source as DXH).aM());
			L((source as DXH).aW());
			P((source as DXH).ap());
		}

		public string aI()
		{
			return H;
		}

		public void J(string value)
		{
			H = value;
		}

		public byte[] aO()
		{
			return G;
		}

		public void u(byte[] value)
		{
			G = pE.m(value);
		}

		public string aC()
		{
			return C;
		}

		public void L(string value)
		{
			C = value;
		}

		public byte[] aE()
		{
			return R;
		}

		public void P(byte[] value)
		{
			R = pE.m(value);
		}

		public DXH():
			base()
		{
			H = pW.aT();
			G = pW.ar();
			C = pW.aT();
			R = pW.ar();
		}

		public override void ys()
		{
			base.ys();
		}
		/// <summary>
		/// These four forward to aI, aO, aC and aE; rs reads the source through them.
		/// </summary>
		public string @as()
		{
			DXH @this = this;
			return @this.aI();
		}

		public byte[] aM()
		{
			DXH @this = this;
			return @this.aO();
		}

		public string aW()
		{
			DXH @this = this;
			return @this.aC();
		}

		public byte[] ap()
		{
			DXH @this = this;
			return @this.aE();
		}
	}


	/// <summary>
	/// List whose items are DXH entries; yW supplies a new DXH for each item the base list creates.
	/// </summary>
	[pI("XMLKeyInfoList", "XMLKeyInfoItem")]
	public class DXl: pm, IList
	{
		public override pm yM()
		{
			return new DXl();
		}

		public override pn yW()
		{
			return new DXH();
		}

		public DXl():
			base()
		{
		}

		public override void ys()
		{
			base.ys();
		}

		public override void rM(pm source)
		{
			if (!(source is DXl))
				pW.ah();
			base.rM(source);
		}

		/// <summary>
		/// Clears the list, then flattens the key info. Each X509Data item adds one entry per
		/// issuer-serial pair, then one per subject RDN, then one per SKI; other item kinds are
		/// skipped. Example: one X509Data with two issuer serials and one SKI gives three entries,
		/// the last holding only R.
		/// </summary>
		public void G(SBXMLSec.TElXMLKeyInfo source)
		{
			DXl @this = this;

			Clear();
			int lastItem = source.Count - 1;
			int itemIndex = 0;
			if (itemIndex <= lastItem)
			{
				var itemEnd = lastItem + 1;
				do
				{
					SBXMLSec.TElXMLKeyInfoItem item = source[itemIndex];
					if (item is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						SBXMLSec.TElXMLKeyInfoX509Data x509Data = item as SBXMLSec.TElXMLKeyInfoX509Data;
						int last = x509Data.IssuerSerialCount - 1;
						int index = 0;
						if (index <= last)
						{
							var end = last + 1;
							do
							{
								DXH entry = new DXH();
								// If reading a value fails, the half-filled entry goes to pW.e
								// before the exception is rethrown, so it is never added. Entries
								// added before it stay in the list.
								try
								{
									entry.J(x509Data[index].SaveToDNString());
									entry.u(x509Data.get_SerialNumbers(index));
								}
								catch (Exception)
								{
									object released = entry;
									pW.e(ref released);
									entry = (DXH)released;
									throw;
								}
								@this.N(entry);

								index++;
							} while (index != end);
						}
						last = x509Data.SubjectRDNCount - 1;
						index = 0;
						if (index <= last)
						{
							var end = last + 1;
							do
							{
								DXH entry = new DXH();
								try
								{
									entry.L(x509Data.get_SubjectRDNs(index).SaveToDNString());
								}
								catch (Exception)
								{
									object released = entry;
									pW.e(ref released);
									entry = (DXH)released;
									throw;
								}
								@this.N(entry);

								index++;
							} while (index != end);
						}
						last = x509Data.SKICount - 1;
						index = 0;
						if (index <= last)
						{
							var end = last + 1;
							do
							{
								DXH entry = new DXH();
								try
								{
									entry.P(x509Data.get_SKIs(index));
								}
								catch (Exception)
								{
									object released = entry;
									pW.e(ref released);
									entry = (DXH)released;
									throw;
								}
								@this.N(entry);

								index++;
							} while (index != end);
						}
					}
					itemIndex++;
				} while (itemIndex != itemEnd);
			}
		}
	}


	/// <summary>
	/// Indexed store behind the object-related config properties. Objects, signature-properties
	/// groups, single properties and manifests sit in separate lists that refer to each other by
	/// index; o turns them into XML-signature objects.
	/// </summary>
	public class DXp: pr
	{
		private const short ElementNodeType = 1;
		private const string XmlSignatureNamespace = "http://www.w3.org/2000/09/xmldsig#";

		private ArrayList objects;
		private ArrayList signatureProperties;
		private ArrayList properties;
		private ArrayList manifests;
		/// <summary>
		/// Next group number. Each new signature-properties or manifest entry takes a distinct
		/// value, and o emits those entries in that order, so they come out in creation order. Only
		/// L resets it; count-0 clears do not.
		/// </summary>
		private int groupCount;

		/// <summary>
		/// This and the three Clear methods below null each slot and pass its entry to pW.e before
		/// emptying the list.
		/// </summary>
		private void ClearObjects()
		{
			int last = objects.Count - 1;
			int index = 0;
			if (index <= last)
			{
				var end = last + 1;
				do
				{
					DgJ item = objects[index] as DgJ;
					objects[index] = null;
					object released = item;
					pW.e(ref released);
					item = (DgJ)released;

					index++;
				} while (index != end);
			}

			objects.Clear();
		}

		private void ClearSignatureProperties()
		{
			int last = signatureProperties.Count - 1;
			int index = 0;
			if (index <= last)
			{
				var end = last + 1;
				do
				{
					DgD item = signatureProperties[index] as DgD;
					signatureProperties[index] = null;
					object released = item;
					pW.e(ref released);
					item = (DgD)released;

					index++;
				} while (index != end);
			}

			signatureProperties.Clear();
		}

		private void ClearProperties()
		{
			int last = properties.Count - 1;
			int index = 0;
			if (index <= last)
			{
				var end = last + 1;
				do
				{
					Dga item = properties[index] as Dga;
					properties[index] = null;
					object released = item;
					pW.e(ref released);
					item = (Dga)released;

					index++;
				} while (index != end);
			}

			properties.Clear();
		}

		private void ClearManifests()
		{
			int last = manifests.Count - 1;
			int index = 0;
			if (index <= last)
			{
				var end = last + 1;
				do
				{
					DgI item = manifests[index] as DgI;
					manifests[index] = null;
					object released = item;
					pW.e(ref released);
					item = (DgI)released;

					index++;
				} while (index != end);
			}

			manifests.Clear();
		}
		public DXp():
			base()
		{
			objects = new ArrayList();
			signatureProperties = new ArrayList();
			properties = new ArrayList();
			manifests = new ArrayList();
			groupCount = 0;
		}

		/// <summary>
		/// Empties the four lists, then passes each list itself to pW.e, before base teardown.
		/// </summary>
		public override void ys()
		{
			DXp @this = this;

			@this.ClearObjects();
			@this.ClearSignatureProperties();
			@this.ClearProperties();
			@this.ClearManifests();

			{
				object released = objects;
				pW.e(ref released);
				objects = (ArrayList)released;
			}
			{
				object released = signatureProperties;
				pW.e(ref released);
				signatureProperties = (ArrayList)released;
			}
			{
				object released = properties;
				pW.e(ref released);
				properties = (ArrayList)released;
			}
			{
				object released = manifests;
				pW.e(ref released);
				manifests = (ArrayList)released;
			}
			base.ys();
		}

		/// <summary>
		/// Like a count-0 reset on every list, but it also restarts group numbering at 0.
		/// </summary>
		public void L()
		{
			DXp @this = this;

			@this.ClearObjects();
			@this.ClearSignatureProperties();
			@this.ClearProperties();
			@this.ClearManifests();
			groupCount = 0;
		}

		/// <summary>
		/// Reads a config property. When pW.R accepts the name, pW.S and pW.V give the base name
		/// and index; otherwise the index is 0. Item reads need an index in 0..Count-1; the *Count
		/// names return the list length as text. Unknown names go to pW.i.
		/// </summary>
		public string u(string name)
		{
			DXp @this = this;

			int index;
			string propertyName;
			string result = default(string);
			try
			{
				if (pW.R(name))
				{
					propertyName = pW.S(name);
					index = pW.V(name);
				}
				else
				{
					propertyName = name;
					index = 0;
				}

				if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectXML", true))
				{
					@this.CheckObjectIndex(index);
					result = (objects[index] as DgJ).V;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectID", true))
				{
					@this.CheckObjectIndex(index);
					result = (objects[index] as DgJ).b;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectEncoding", true))
				{
					@this.CheckObjectIndex(index);
					result = (objects[index] as DgJ).l;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectMimeType", true))
				{
					@this.CheckObjectIndex(index);
					result = (objects[index] as DgJ).U;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectCount", true))
				{
					result = pW.WD(objects.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesXML", true))
				{
					@this.CheckSignaturePropertiesIndex(index);
					result = (signatureProperties[index] as DgD).R;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesID", true))
				{
					@this.CheckSignaturePropertiesIndex(index);
					result = (signatureProperties[index] as DgD).G;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesObjectIndex", true))
				{
					@this.CheckSignaturePropertiesIndex(index);
					result = pW.WD((signatureProperties[index] as DgD).J);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesCount", true))
				{
					result = pW.WD(signatureProperties.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyXML", true))
				{
					@this.CheckPropertyIndex(index);
					result = (properties[index] as Dga).y;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyID", true))
				{
					@this.CheckPropertyIndex(index);
					result = (properties[index] as Dga).m;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyTarget", true))
				{
					@this.CheckPropertyIndex(index);
					result = (properties[index] as Dga).r;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyPropertiesIndex", true))
				{
					@this.CheckPropertyIndex(index);
					result = pW.WD((properties[index] as Dga).b);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyCount", true))
				{
					result = pW.WD(properties.Count);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestXML", true))
				{
					@this.CheckManifestIndex(index);
					result = (manifests[index] as DgI).y;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestID", true))
				{
					@this.CheckManifestIndex(index);
					result = (manifests[index] as DgI).J;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestObjectIndex", true))
				{
					@this.CheckManifestIndex(index);
					result = pW.WD((manifests[index] as DgI).u);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestCount", true))
				{
					result = pW.WD(manifests.Count);
				}
				else
					pW.i("Unknown config property name: " + name);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.o(ex, 1048580, "Invalid value");
			}

			return result;
		}

		/// <summary>
		/// Writes a config property, splitting the name the same way as u. Item writes go through
		/// the Ensure methods, which allow an existing index or exactly Count, which appends one
		/// new entry, so entries are created in order.
		/// </summary>
		public void m(string name, string value)
		{
			DXp @this = this;

			try
			{
				string propertyName;
				int index;
				if (pW.R(name))
				{
					propertyName = pW.S(name);
					index = pW.V(name);
				}
				else
				{
					propertyName = name;
					index = 0;
				}

				if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectXML", true))
				{
					@this.EnsureObject(index);
					(objects[index] as DgJ).V = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectID", true))
				{
					@this.EnsureObject(index);
					(objects[index] as DgJ).b = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectEncoding", true))
				{
					@this.EnsureObject(index);
					(objects[index] as DgJ).l = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectMimeType", true))
				{
					@this.EnsureObject(index);
					(objects[index] as DgJ).U = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectCount", true))
				{
					// The new count may range from 0 to Count+1, but only shrinking has an effect:
					// trailing objects are removed until the count is reached. 0 also empties the
					// signature-properties, property and manifest lists.
					int count = pW.Wy(value);

					if ((count < 0) || (count > (objects.Count + 1))) pW.R(1048580, "Property index out of bound");
					if (count == 0)
					{
						@this.ClearObjects();
						@this.ClearSignatureProperties();
						@this.ClearProperties();
						@this.ClearManifests();
					}
					while (count < objects.Count)
					{
						@this.RemoveLastObject();
					}
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesXML", true))
				{
					@this.EnsureSignatureProperties(index);
					(signatureProperties[index] as DgD).R = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesID", true))
				{
					@this.EnsureSignatureProperties(index);
					(signatureProperties[index] as DgD).G = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesObjectIndex", true))
				{
					@this.EnsureSignatureProperties(index);
					(signatureProperties[index] as DgD).J = pW.Wy(value);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertiesCount", true))
				{
					int count = pW.Wy(value);

					// Setting 0 also empties the property list; shrinking to a nonzero count
					// touches only this list.
					if ((count < 0) || (count > (signatureProperties.Count + 1))) pW.R(1048580, "Property index out of bound");
					if (count == 0)
					{
						@this.ClearSignatureProperties();
						@this.ClearProperties();
					}
					while (count < signatureProperties.Count)
					{
						@this.RemoveLastSignatureProperties();
					}
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyXML", true))
				{
					@this.EnsureProperty(index);
					(properties[index] as Dga).y = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyID", true))
				{
					@this.EnsureProperty(index);
					(properties[index] as Dga).m = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyTarget", true))
				{
					@this.EnsureProperty(index);
					(properties[index] as Dga).r = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyPropertiesIndex", true))
				{
					@this.EnsureProperty(index);
					(properties[index] as Dga).b = pW.Wy(value);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ObjectSignaturePropertyCount", true))
				{
					int count = pW.Wy(value);

					if ((count < 0) || (count > (properties.Count + 1))) pW.R(1048580, "Property index out of bound");
					if (count == 0) @this.ClearProperties();
					while (count < properties.Count)
					{
						@this.RemoveLastProperty();
					}
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestXML", true))
				{
					@this.EnsureManifest(index);
					(manifests[index] as DgI).y = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestID", true))
				{
					@this.EnsureManifest(index);
					(manifests[index] as DgI).J = value;
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestObjectIndex", true))
				{
					@this.EnsureManifest(index);
					(manifests[index] as DgI).u = pW.Wy(value);
				}
				else if (SBStrUtils.__Global.StringEquals(propertyName, "ManifestCount", true))
				{
					int count = pW.Wy(value);

					if ((count < 0) || (count > (manifests.Count + 1))) pW.R(1048580, "Property index out of bound");
					if (count == 0) @this.ClearManifests();
					while (count < manifests.Count)
					{
						@this.RemoveLastManifest();
					}
				}
				else
					pW.i("Unknown config property name: " + name);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.o(ex, 1048580, "Invalid value");
			}
		}


		/// <summary>
		/// Adds one TElXMLObject per stored object. Its data list gets, in order, the nodes parsed
		/// from ObjectXML, then, group by group, each signature-properties entry and manifest whose
		/// object index matches this object. Since group numbers are distinct, each group adds at
		/// most one item.
		/// </summary>
		public void o(SBXMLSig.TElXMLObjectList list, TElXMLDOMDocument document)
		{
			int lastObject = objects.Count - 1;
			int objectIndex = 0;
			if (objectIndex <= lastObject)
			{
				var objectEnd = lastObject + 1;
				do
				{
					DgJ objectSource = objects[objectIndex] as DgJ;
					SBXMLSig.TElXMLObject xmlObject = new SBXMLSig.TElXMLObject();
					list.Add(xmlObject);
					xmlObject.ID = objectSource.b;
					xmlObject.MimeType = objectSource.U;
					xmlObject.Encoding = objectSource.l;

					if (!pW.J(objectSource.V))
					{
						// Parsed nodes are deep-cloned before they are added, because the parsed
						// list goes to pW.e in the finally block.
						TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(objectSource.V, document);
						if (nodes != null)
						{
							try
							{
								int lastNode = nodes.Length - 1;
								int nodeIndex = 0;
								if (nodeIndex <= lastNode)
								{
									var nodeEnd = lastNode + 1;
									do
									{
										TElXMLDOMNode node = nodes[nodeIndex];
										xmlObject.DataList.Add(node.CloneNode(true));

										nodeIndex++;
									} while (nodeIndex != nodeEnd);
								}
							}
							finally
							{
								object released = nodes;
								pW.e(ref released);
								nodes = (TElXMLDOMNodeList)released;
							}
						}
					}

					int lastGroup = groupCount - 1;
					int groupIndex = 0;
					if (groupIndex <= lastGroup)
					{
						var groupEnd = lastGroup + 1;
						do
						{
							int lastProperties = signatureProperties.Count - 1;
							int propertiesIndex = 0;
							if (propertiesIndex <= lastProperties)
							{
								var propertiesEnd = lastProperties + 1;
								do
								{
									DgD propertiesSource = signatureProperties[propertiesIndex] as DgD;
									// Both the owning object index and the group must match;
									// entries pointing to a missing object are never emitted.
									if ((propertiesSource.J == objectIndex) && (propertiesSource.D == groupIndex))
									{
										SBXMLSig.TElXMLSignatureProperties xmlProperties = new SBXMLSig.TElXMLSignatureProperties();
										xmlObject.DataList.Add(xmlProperties);
										xmlProperties.ID = propertiesSource.G;

										if (!pW.J(propertiesSource.R))
										{
											TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(propertiesSource.R, document);
											if (nodes != null)
											{
												try
												{
													int lastNode = nodes.Length - 1;
													int nodeIndex = 0;
													if (nodeIndex <= lastNode)
													{
														var nodeEnd = lastNode + 1;
														do
														{
															TElXMLDOMNode node = nodes[nodeIndex];
															// From the stored XML, only SignatureProperty
															// elements in the XML Signature namespace are taken;
															// other nodes are dropped. Id and Target are read
															// from the element's attributes, and the property
															// owns a clone of the element.
															if (((node.NodeType == ElementNodeType) && (node.LocalName == "SignatureProperty")) && (node.NamespaceURI == XmlSignatureNamespace))
															{
																TElXMLDOMElement element = node as TElXMLDOMElement;
																SBXMLSec.TElXMLProperty property = new SBXMLSec.TElXMLProperty();
																xmlProperties.Add(property);
																property.ID = element["Id"];
																property.Target = element["Target"];
																property.PropertyNode = element.CloneNode(true) as TElXMLDOMElement;
																property.OwnPropertyNode = true;
															}
															nodeIndex++;
														} while (nodeIndex != nodeEnd);
													}
												}
												finally
												{
													object released = nodes;
													pW.e(ref released);
													nodes = (TElXMLDOMNodeList)released;
												}
											}
										}

										// Single properties attach by their position in the
										// signature-properties list (propertiesIndex), not by
										// group number. They follow the properties parsed from
										// XML.
										int lastProperty = properties.Count - 1;
										int propertyIndex = 0;
										if (propertyIndex <= lastProperty)
										{
											var propertyEnd = lastProperty + 1;
											do
											{
												Dga propertySource = properties[propertyIndex] as Dga;
												if (propertySource.b == propertiesIndex)
												{
													SBXMLSec.TElXMLProperty property = new SBXMLSec.TElXMLProperty();
													xmlProperties.Add(property);
													property.ID = propertySource.m;
													property.Target = propertySource.r;
													if (!pW.J(propertySource.y))
													{
														// The stored XML becomes the children of a
														// placeholder element named "temp", which the
														// property owns.
														property.PropertyNode = document.CreateElement("temp");
														property.OwnPropertyNode = true;
														property.PropertyNode.InnerXML = propertySource.y;
													}
												}
												propertyIndex++;
											} while (propertyIndex != propertyEnd);
										}
									}
									propertiesIndex++;
								} while (propertiesIndex != propertiesEnd);
							}

							int lastManifest = manifests.Count - 1;
							int manifestIndex = 0;
							if (manifestIndex <= lastManifest)
							{
								var manifestEnd = lastManifest + 1;
								do
								{
									DgI manifestSource = manifests[manifestIndex] as DgI;
									if ((manifestSource.u == objectIndex) && (manifestSource.f == groupIndex))
									{
										SBXMLSig.TElXMLManifest xmlManifest = new SBXMLSig.TElXMLManifest();
										xmlObject.DataList.Add(xmlManifest);
										xmlManifest.ID = manifestSource.J;

										if (!pW.J(manifestSource.y))
										{
											TElXMLDOMNodeList nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(manifestSource.y, document);
											if (nodes != null)
											{
												try
												{
													int lastNode = nodes.Length - 1;
													int nodeIndex = 0;
													if (nodeIndex <= lastNode)
													{
														var nodeEnd = lastNode + 1;
														do
														{
															TElXMLDOMNode node = nodes[nodeIndex];
															// Only Reference elements in the XML Signature
															// namespace become manifest references, each loaded
															// from its element.
															if (((node.NodeType == ElementNodeType) && (node.LocalName == "Reference")) && (node.NamespaceURI == XmlSignatureNamespace))
															{
																SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
																xmlManifest.Add(reference);
																reference.LoadFromXML(node as TElXMLDOMElement);
															}
															nodeIndex++;
														} while (nodeIndex != nodeEnd);
													}
												}
												finally
												{
													object released = nodes;
													pW.e(ref released);
													nodes = (TElXMLDOMNodeList)released;
												}
											}
										}
									}
									manifestIndex++;
								} while (manifestIndex != manifestEnd);
							}

							groupIndex++;
						} while (groupIndex != groupEnd);
					}

					objectIndex++;
				} while (objectIndex != objectEnd);
			}
		}

		/// <summary>
		/// These checks allow 0..Count-1 and report out-of-range indexes through pW.R for reads.
		/// </summary>
		private void CheckObjectIndex(int index)
		{
			if ((index < 0) || (index >= objects.Count)) pW.R(1048580, "Property index out of bound");
		}

		private void CheckSignaturePropertiesIndex(int index)
		{
			if ((index < 0) || (index >= signatureProperties.Count)) pW.R(1048580, "Property index out of bound");
		}

		private void CheckPropertyIndex(int index)
		{
			if ((index < 0) || (index >= properties.Count)) pW.R(1048580, "Property index out of bound");
		}

		private void CheckManifestIndex(int index)
		{
			if ((index < 0) || (index >= manifests.Count)) pW.R(1048580, "Property index out of bound");
		}

		/// <summary>
		/// Allows 0..Count; only index == Count appends, so setting index 2 on a two-object list
		/// adds a third object, while index 3 fails.
		/// </summary>
		private void EnsureObject(int index)
		{
			if ((index < 0) || (index > objects.Count)) pW.R(1048580, "Property index out of bound");
			if (index >= objects.Count)
				objects.Add(new DgJ());
		}

		/// <summary>
		/// A new entry first makes sure object 0 exists and then takes the next group number.
		/// </summary>
		private void EnsureSignatureProperties(int index)
		{
			DXp @this = this;
			if ((index < 0) || (index > signatureProperties.Count)) pW.R(1048580, "Property index out of bound");
			if (index >= signatureProperties.Count)
			{
				@this.EnsureObject(0);
				signatureProperties.Add(new DgD());
				(signatureProperties[signatureProperties.Count - 1] as DgD).D = groupCount;
				groupCount++;
			}
		}

		/// <summary>
		/// A new property makes sure object 0 and signature-properties entry 0 exist; it does not
		/// assign a group.
		/// </summary>
		private void EnsureProperty(int index)
		{
			DXp @this = this;
			if ((index < 0) || (index > properties.Count)) pW.R(1048580, "Property index out of bound");
			if (index >= properties.Count)
			{
				@this.EnsureObject(0);
				@this.EnsureSignatureProperties(0);
				properties.Add(new Dga());
			}
		}

		/// <summary>
		/// A new manifest makes sure object 0 exists and takes the next group number from the same
		/// counter as signature properties.
		/// </summary>
		private void EnsureManifest(int index)
		{
			DXp @this = this;

			if ((index < 0) || (index > manifests.Count)) pW.R(1048580, "Property index out of bound");
			if (index >= manifests.Count)
			{
				@this.EnsureObject(0);
				manifests.Add(new DgI());
				(manifests[manifests.Count - 1] as DgI).f = groupCount;
				groupCount++;
			}
		}

		/// <summary>
		/// Removes the last entry from the list, then passes it to pW.e; an empty list is reported
		/// through pW.R first. The three methods below do the same for their own lists.
		/// </summary>
		private void RemoveLastObject()
		{
			if (objects.Count == 0) pW.R(1048580, "Property index out of bound");
			int last = objects.Count - 1;
			DgJ item = objects[last] as DgJ;
			objects.RemoveAt(last);
			object released = item;
			pW.e(ref released);
			item = (DgJ)released;
		}

		private void RemoveLastSignatureProperties()
		{
			if (signatureProperties.Count == 0) pW.R(1048580, "Property index out of bound");
			int last = signatureProperties.Count - 1;
			DgD item = signatureProperties[last] as DgD;
			signatureProperties.RemoveAt(last);
			object released = item;
			pW.e(ref released);
			item = (DgD)released;
		}

		private void RemoveLastProperty()
		{
			if (properties.Count == 0) pW.R(1048580, "Property index out of bound");
			int last = properties.Count - 1;
			Dga item = properties[last] as Dga;
			properties.RemoveAt(last);
			object released = item;
			pW.e(ref released);
			item = (Dga)released;
		}

		private void RemoveLastManifest()
		{
			if (manifests.Count == 0) pW.R(1048580, "Property index out of bound");
			int last = manifests.Count - 1;
			DgI item = manifests[last] as DgI;
			manifests.RemoveAt(last);
			object released = item;
			pW.e(ref released);
			item = (DgI)released;
		}
	}
}
