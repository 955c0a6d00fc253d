/*
 * Formats and collects data for XML signatures. XmlIndentStyle parses a style string such as
 * "indent:2;indent-char:space". SetContext then records the node being written and its depth.
 * DoIndent and DoEncode use that state to produce line breaks, indentation and wrapped long
 * element text. XmlKeyInfoItem and XmlKeyInfoList flatten the X509Data entries of a key info into
 * issuer/serial, subject and subject-key-id records. XmlSignatureObjects keeps four indexed record
 * lists behind string-named properties and, through SaveToObjectList, turns them into xmldsig
 * Object, SignatureProperties and Manifest entries.
 */
using System;
using System.Collections;

namespace velsaNo
{
	/// <summary>
	/// Holds indentation settings plus per-node context; SetStyle configures it, SetContext must
	/// run before GetIndent when startingLevel is -1 or -2, and DoIndent/DoEncode do nothing until
	/// a style other than "none" enables it.
	/// </summary>
	public class XmlIndentStyle
	{
		private SBXMLCore.TElXMLDOMNode node;
		private SBXMLCore.TElXMLDOMNode contextNode;
		/// <summary>
		/// Whitespace found after the last line break that precedes the current node among its
		/// siblings; only used when startingLevel is -1.
		/// </summary>
		private string baseIndent;
		/// <summary>
		/// Count of element levels from the current node up through its element ancestors, set by
		/// SetContext; used when startingLevel is -2.
		/// </summary>
		private int nodeDepth;
		private int base64MaxLength;
		private int indentSize;
		/// <summary>
		/// -1 means indent relative to the current node, -2 means from the document root, any other
		/// value is a fixed starting count.
		/// </summary>
		private int startingLevel;
		private char indentChar;
		/// <summary>
		/// One of "auto", "yes" or "no", or the caller's casing of "auto"/"yes", since SetStyle
		/// stores the given text as is.
		/// </summary>
		private string indentBeforeMain;
		private bool enabled;

		public XmlIndentStyle()
		{
			Reset();
		}

		/// <summary>
		/// Restores the defaults that GetStyle treats as "auto" and disables indentation, and
		/// clears the node context.
		/// </summary>
		public void Reset()
		{
			node = null;
			contextNode = null;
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
		/// Empty input or "none" disables formatting; anything else enables it and first resets
		/// every option to its default, so only the listed options change. Options are separated by
		/// ";" or "," and written as name:value, and names are compared without regard to case. An
		/// "auto" entry resets everything parsed before it. For example, "indent:4;auto" ends with
		/// an indent of 1. An unknown option name throws, leaving the options parsed before it in
		/// effect.
		/// </summary>
		public void SetStyle(string value)
		{
			try
			{
				string style = aT.qh(aT.b(value));
				if (aT.a(style) || SBStrUtils.__Global.StringEquals(style, "none", true))
				{
					enabled = false;
					return;
				}
				enabled = true;
				base64MaxLength = 64;
				indentSize = 1;
				indentChar = '\t';
				startingLevel = -1;
				indentBeforeMain = "auto";
				if (style == "auto")
					return;
				// Commas are turned into semicolons so both separators split the same way.
				style = SBStrUtils.__Global.StringReplace(style, ",", ";");
				string[] parts = SBStrUtils.__Global.StringSplit(style, ';', true);
				int last = ((parts == null) ? 0 : parts.Length) - 1;
				int index = 0;
				if (index <= last)
				{
					// Raising last by one turns it into an exclusive bound for the do-while, which
					// runs once per part and only when at least one part exists.
					last++;
					do
					{
						string name, param;
						// An entry without ":" is taken whole as the option name with an empty
						// value.
						if (!SBStrUtils.__Global.StringSplitPV(parts[index], out name, out param, ':'))
						{
							name = parts[index];
							param = "";
						}
						name = aT.b(name);
						param = aT.b(param);
						if (SBStrUtils.__Global.StringEquals(name, "auto", true))
						{
							base64MaxLength = 64;
							indentSize = 1;
							indentChar = '\t';
							startingLevel = -1;
							indentBeforeMain = "auto";
						} else if (SBStrUtils.__Global.StringEquals(name, "indent", true))
						{
							// Unparseable values fall back to 1, and the result is clamped to
							// 0..1000; 0 yields no indent characters at all.
							indentSize = SBStrUtils.__Global.StrToIntDef(param, 1);
							if (indentSize < 0)
								indentSize = 0;
							if (indentSize > 1000)
								indentSize = 1000;
						} else if (SBStrUtils.__Global.StringEquals(name, "indent-char", true))
						{
							// Only "space" selects a space; any other value, including empty,
							// selects tab.
							if (SBStrUtils.__Global.StringEquals(param, "space", true))
								indentChar = ' ';
							else
								indentChar = '\t';
						} else if (SBStrUtils.__Global.StringEquals(name, "indent-before-main", true))
						{
							// Any value besides auto or yes becomes "no".
							if (SBStrUtils.__Global.StringEquals(param, "auto", true) || SBStrUtils.__Global.StringEquals(param, "yes", true))
								indentBeforeMain = param;
							else
								indentBeforeMain = "no";
						} else if (SBStrUtils.__Global.StringEquals(name, "base64-max-length", true))
						{
							// Unparseable values give 64, and anything under 10 is raised to 10,
							// so wrapped lines are never shorter than 10 characters.
							base64MaxLength = SBStrUtils.__Global.StrToIntDef(param, 64);
							if (base64MaxLength < 10)
								base64MaxLength = 10;
						} else if (SBStrUtils.__Global.StringEquals(name, "starting-level", true))
						{
							// "root" maps to -2 and "node" to -1. A number is used as given, so -1
							// and -2 typed as digits mean the same as node and root. Values below
							// -2 become -1 and values above 1000 become 1000.
							if (SBStrUtils.__Global.StringEquals(param, "root", true))
								startingLevel = -2;
							else if (SBStrUtils.__Global.StringEquals(param, "node", true))
								startingLevel = -1;
							else
								startingLevel = SBStrUtils.__Global.StrToIntDef(param, -1);
							if (startingLevel < -2)
								startingLevel = -1;
							if (startingLevel > 1000)
								startingLevel = 1000;
						} else
							throw new aY(1048580, "Invalid value");
						index++;
					}
					while (index != last);
				}
			}
			catch (aY)
			{
				// aY exceptions pass through unchanged; any other exception is handed to zq.f with
				// the same error code.
				throw;
			} catch (Exception ex)
			{
				zq.f(ex, 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Builds a string SetStyle can read back, listing only settings that differ from the
		/// defaults. For example, indent 2 with space characters gives
		/// "indent:2;indent-char:space". With all defaults it returns "auto", and when disabled it
		/// returns "none".
		/// </summary>
		public string GetStyle()
		{
			string result = default(string);
			try
			{
				if (!enabled)
					return "none";
				result = "";
				if (indentSize != 1)
					result = "indent:" + aT.qC(indentSize);
				if (indentChar != '\t')
				{
					if (!aT.a(result))
						result += ";";
					result += "indent-char:space";
				}
				// This comparison is case-sensitive, so an indentBeforeMain stored as "Auto" is
				// still written out.
				if (indentBeforeMain != "auto")
				{
					if (!aT.a(result))
						result += ";";
					result = result + "indent-before-main:" + indentBeforeMain;
				}
				if (base64MaxLength != 64)
				{
					if (!aT.a(result))
						result += ";";
					result = result + "base64-max-length:" + aT.qC(base64MaxLength);
				}
				if (startingLevel != -1)
				{
					if (!aT.a(result))
						result += ";";
					result += "starting-level:";
					if (startingLevel == -2)
						result += "root";
					else
						result += aT.qC(startingLevel);
				}
				if (aT.a(result))
					result = "auto";
			} catch (aY)
			{
				throw;
			} catch (Exception ex)
			{
				zq.f(ex, 1048580, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// The unit count is (start + level - 1) * indentSize. With startingLevel -1, an element
		/// node, level 2 and indentSize 1, that is (1 + 2 - 1) * 1 = 2 characters appended after
		/// baseIndent. With a non-element node the start is 0, giving 1 character. A zero or
		/// negative count adds nothing.
		/// </summary>
		public string GetIndent(int level)
		{
			string result = "";
			int count;
			// Only the node-relative mode prefixes baseIndent; root and fixed modes build
			// indentation purely from indentChar.
			if (startingLevel == -1)
			{
				result = baseIndent;
				if (node is SBXMLCore.TElXMLDOMElement)
					count = 1;
				else
					count = 0;
			}
			else if (startingLevel == -2)
				count = nodeDepth;
			else
				count = startingLevel;
			count = (count + level - 1)*indentSize;
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					result += new string(indentChar, 1);
					index++;
				}
				while (index != last);
			}
			return result;
		}

		/// <summary>
		/// "yes" applies to every element; "auto" applies only when the caller marks the element as
		/// the main one; "no" never applies.
		/// </summary>
		public bool ShouldIndentBeforeMain(bool isMain)
		{
			return SBStrUtils.__Global.StringEquals(indentBeforeMain, "yes", true) || (isMain && SBStrUtils.__Global.StringEquals(indentBeforeMain, "auto", true));
		}

		/// <summary>
		/// Records the node being written and derives nodeDepth and baseIndent from its position in
		/// the tree. Non-element nodes leave both at zero or empty.
		/// </summary>
		public void SetContext(SBXMLCore.TElXMLDOMNode newNode, SBXMLCore.TElXMLDOMNode newContextNode)
		{
			node = newNode;
			contextNode = newContextNode;
			baseIndent = "";
			nodeDepth = 0;
			if (!(node is SBXMLCore.TElXMLDOMElement))
				return;
			// Depth counts the node itself plus each ancestor with DOM node type 1 (element),
			// stopping at the first non-element such as the document node.
			nodeDepth++;
			SBXMLCore.TElXMLDOMNode current = newNode.ParentNode;
			while (zq.ka(current) && current.NodeType == 1)
			{
				nodeDepth++;
				current = current.ParentNode;
			}
			current = newNode.ParentNode;
			if (!zq.ka(current))
				return;
			// Concatenates the text-node values (type 3) among the siblings before newNode,
			// restarting whenever a non-text sibling appears, so only the text directly before
			// newNode remains.
			current = current.FirstChild;
			string text = "";
			while (zq.ka(current) && (object)current != (object)newNode)
			{
				if (current.NodeType == 3)
					text += current.NodeValue;
				else
					text = "";
				current = current.NextSibling;
			}
			// pos backs up over trailing spaces and tabs. baseIndent is taken only when at least
			// one was skipped (pos < length) and a CR or LF sits just before them (pos > 0);
			// otherwise it stays empty.
			int length = ((text == null) ? 0 : text.Length);
			int pos = length;
			while (pos > 0 && (text[pos - aT.s()] == ' ' || text[pos - aT.s()] == '\t'))
				pos--;
			if (pos > 0 && pos < length && (text[pos - aT.s()] == '\r' || text[pos - aT.s()] == '\n'))
				baseIndent = aT.p(text, pos - aT.s() + 1, length - pos);
			else
				baseIndent = "";
		}

		/// <summary>
		/// Sets the text placed before the element to a line break plus the indent for level. The
		/// text after the element gets the same value only when JiH.FX accepts the element, or at
		/// level 5 for an UnsignedSignatureProperties element.
		/// </summary>
		public void DoIndent(SBXMLCore.TElXMLDOMElement element, int level, string localName, ref string before, ref string after)
		{
			if (!enabled)
				return;
			before = "\n" + GetIndent(level);
			if (JiH.FX(element) || (level == 5 && element.LocalName == "UnsignedSignatureProperties"))
				after = before;
		}

		/// <summary>
		/// Only elementType 1 text longer than base64MaxLength is wrapped; text of exactly that
		/// length stays on one line. Each wrapped line is indented for level and ends with a line
		/// break, and the indent for level - 1 follows so the closing tag lines up with its opening
		/// tag.
		/// </summary>
		public void DoEncode(ref string buffer, short elementType, int level, string localName)
		{
			if (!enabled)
				return;
			bool split;
			if (elementType == 1)
				split = ((buffer == null) ? 0 : buffer.Length) > base64MaxLength;
			else
				split = false;
			if (split)
			{
				string indent = GetIndent(level);
				string rest = buffer;
				string result = "\n";
				while (((rest == null) ? 0 : rest.Length) > base64MaxLength)
				{
					result = result + indent + aT.p(rest, aT.f(), base64MaxLength) + "\n";
					rest = aT.xJ(rest, aT.f() + base64MaxLength);
				}
				if (((rest == null) ? 0 : rest.Length) > 0)
					result = result + indent + rest + "\n";
				result = result + GetIndent(level - 1);
				buffer = result;
			}
		}

		public SBXMLCore.TElXMLDOMNode Node
		{
			get { return node; }
		}

		public SBXMLCore.TElXMLDOMNode ContextNode
		{
			get { return contextNode; }
		}
	}

	/// <summary>
	/// Record for one X509Data detail: an issuer with serial number, a subject name, or a subject
	/// key identifier; the list fills only the fields for its kind.
	/// </summary>
	[aJ("XMLKeyInfoItem", 1802, "")]
	public class XmlKeyInfoItem : aw
	{
		public string FIssuer;
		public byte[] FSerialNumber;
		public string FSubject;
		public byte[] FSubjectKeyId;

		public override aw xV()
		{
			return new XmlKeyInfoItem();
		}

		/// <summary>
		/// Copies all four fields from another XmlKeyInfoItem; the byte arrays go through the same
		/// setters as direct assignment.
		/// </summary>
		public override void ES(aw source)
		{
			XmlKeyInfoItem x = this;
			if (!(source is XmlKeyInfoItem))
				aT.c();
			x.SetIssuer((source as XmlKeyInfoItem).Issuer);
			x.SetSerialNumber((source as XmlKeyInfoItem).SerialNumber);
			x.SetSubject((source as XmlKeyInfoItem).Subject);
			x.SetSubjectKeyId((source as XmlKeyInfoItem).SubjectKeyId);
		}

		public string GetIssuer()
		{
			return FIssuer;
		}

		public void SetIssuer(string value)
		{
			FIssuer = value;
		}

		public byte[] GetSerialNumber()
		{
			return FSerialNumber;
		}

		public void SetSerialNumber(byte[] value)
		{
			FSerialNumber = aG.L(value);
		}

		public string GetSubject()
		{
			return FSubject;
		}

		public void SetSubject(string value)
		{
			FSubject = value;
		}

		public byte[] GetSubjectKeyId()
		{
			return FSubjectKeyId;
		}

		public void SetSubjectKeyId(byte[] value)
		{
			FSubjectKeyId = aG.L(value);
		}

		/// <summary>
		/// Fields start from aT.e() and aT.P() rather than null.
		/// </summary>
		public XmlKeyInfoItem()
		{
			FIssuer = aT.e();
			FSerialNumber = aT.P();
			FSubject = aT.e();
			FSubjectKeyId = aT.P();
		}

		public override void xC()
		{
			base.xC();
		}

		public string Issuer
		{
			get
			{
				XmlKeyInfoItem n = this;
				return n.GetIssuer();
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				XmlKeyInfoItem n = this;
				return n.GetSerialNumber();
			}
		}

		public string Subject
		{
			get
			{
				XmlKeyInfoItem n = this;
				return n.GetSubject();
			}
		}

		public byte[] SubjectKeyId
		{
			get
			{
				XmlKeyInfoItem n = this;
				return n.GetSubjectKeyId();
			}
		}
	}

	/// <summary>
	/// List of XmlKeyInfoItem records, created through xg, filled from an SBXMLSec key info.
	/// </summary>
	[ad("XMLKeyInfoList", "XMLKeyInfoItem")]
	public class XmlKeyInfoList : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new XmlKeyInfoList();
		}

		public override aw xg()
		{
			return new XmlKeyInfoItem();
		}

		public XmlKeyInfoList()
		{
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// The source must be another XmlKeyInfoList; aT.c() is called otherwise, before the base
		/// copy runs.
		/// </summary>
		public override void Ep(ac source)
		{
			if (!(source is XmlKeyInfoList))
				aT.c();
			base.Ep(source);
		}

		/// <summary>
		/// Clears the list, then for each X509Data item adds one record per issuer/serial pair,
		/// then one per subject name, then one per subject key identifier, in that order. Key info
		/// items of other types are skipped. Issuer and subject names are stored as DN strings.
		/// </summary>
		public void LoadFromKeyInfo(SBXMLSec.TElXMLKeyInfo keyInfo)
		{
			XmlKeyInfoList x = this;
			x.Clear();
			int last = keyInfo.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					SBXMLSec.TElXMLKeyInfoItem item = keyInfo[i];
					if (item is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						SBXMLSec.TElXMLKeyInfoX509Data data = (SBXMLSec.TElXMLKeyInfoX509Data)item;
						int lastEntry = data.IssuerSerialCount - 1;
						int t = 0;
						XmlKeyInfoItem entry;
						object released;
						if (t <= lastEntry)
						{
							lastEntry++;
							do
							{
								entry = new XmlKeyInfoItem();
								// If setting a field throws, the half-built entry goes to aT.j and
								// the exception is rethrown, so it is never passed to h and
								// records already added stay in the list.
								try
								{
									entry.SetIssuer(data[t].SaveToDNString());
									entry.SetSerialNumber(data.get_SerialNumbers(t));
								} catch (Exception)
								{
									released = entry;
									aT.j(ref released);
									entry = (XmlKeyInfoItem)released;
									throw;
								}
								x.h(entry);
								t++;
							} while (t != lastEntry);
						}
						lastEntry = data.SubjectRDNCount - 1;
						t = 0;
						if (t <= lastEntry)
						{
							lastEntry++;
							do
							{
								entry = new XmlKeyInfoItem();
								try
								{
									entry.SetSubject(data.get_SubjectRDNs(t).SaveToDNString());
								} catch (Exception)
								{
									released = entry;
									aT.j(ref released);
									entry = (XmlKeyInfoItem)released;
									throw;
								}
								x.h(entry);
								t++;
							} while (t != lastEntry);
						}
						lastEntry = data.SKICount - 1;
						t = 0;
						if (t <= lastEntry)
						{
							lastEntry++;
							do
							{
								entry = new XmlKeyInfoItem();
								try
								{
									entry.SetSubjectKeyId(data.get_SKIs(t));
								} catch (Exception)
								{
									released = entry;
									aT.j(ref released);
									entry = (XmlKeyInfoItem)released;
									throw;
								}
								x.h(entry);
								t++;
							} while (t != lastEntry);
						}
					}
					i++;
				}
				while (i != last);
			}
		}
	}

	/// <summary>
	/// Four lists of indexed records, addressed by property name and index. Objects have XML, ID,
	/// encoding and MIME type. Signature-properties groups are tied to an object index, and single
	/// signature properties are tied to a group index. Manifests are tied to an object index.
	/// nextDataIndex is one counter shared by groups and manifests, so their creation order fixes
	/// their order inside an object.
	/// </summary>
	public class XmlSignatureObjects : aP
	{
		private System.Collections.ArrayList objects;
		private System.Collections.ArrayList propertiesGroups;
		private System.Collections.ArrayList propertyItems;
		private System.Collections.ArrayList manifests;
		/// <summary>
		/// Next position handed to a newly created signature-properties group or manifest; reset
		/// only by Reset.
		/// </summary>
		private int nextDataIndex;

		/// <summary>
		/// Each slot is nulled before its record is passed to aT.j, and the list is emptied
		/// afterwards; the Clear helpers below follow the same pattern.
		/// </summary>
		private void ClearObjects()
		{
			int last = objects.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					JiV item = objects[index] as JiV;
					objects[index] = null;
					object released = item;
					aT.j(ref released);
					item = (JiV)released;
					index++;
				}
				while (index != last);
			}
			objects.Clear();
		}

		private void ClearSignatureProperties()
		{
			int last = propertiesGroups.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					Jii item = propertiesGroups[index] as Jii;
					propertiesGroups[index] = null;
					object released = item;
					aT.j(ref released);
					item = (Jii)released;
					index++;
				}
				while (index != last);
			}
			propertiesGroups.Clear();
		}

		private void ClearSignaturePropertyItems()
		{
			int last = propertyItems.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					Jir item = propertyItems[index] as Jir;
					propertyItems[index] = null;
					object released = item;
					aT.j(ref released);
					item = (Jir)released;
					index++;
				}
				while (index != last);
			}
			propertyItems.Clear();
		}

		private void ClearManifests()
		{
			int last = manifests.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					JiM item = manifests[index] as JiM;
					manifests[index] = null;
					object released = item;
					aT.j(ref released);
					item = (JiM)released;
					index++;
				}
				while (index != last);
			}
			manifests.Clear();
		}

		public XmlSignatureObjects()
		{
			objects = new System.Collections.ArrayList();
			propertiesGroups = new System.Collections.ArrayList();
			propertyItems = new System.Collections.ArrayList();
			manifests = new System.Collections.ArrayList();
			nextDataIndex = 0;
		}

		/// <summary>
		/// Empties all four lists, passes each list itself to aT.j, then runs the base xC; the
		/// instance should not be used afterwards.
		/// </summary>
		public override void xC()
		{
			XmlSignatureObjects x = this;
			x.ClearObjects();
			x.ClearSignatureProperties();
			x.ClearSignaturePropertyItems();
			x.ClearManifests();
			object released = objects;
			aT.j(ref released);
			objects = (System.Collections.ArrayList)released;
			released = propertiesGroups;
			aT.j(ref released);
			propertiesGroups = (System.Collections.ArrayList)released;
			released = propertyItems;
			aT.j(ref released);
			propertyItems = (System.Collections.ArrayList)released;
			released = manifests;
			aT.j(ref released);
			manifests = (System.Collections.ArrayList)released;
			base.xC();
		}

		/// <summary>
		/// Empties all lists but keeps them for reuse, and restarts the shared data position
		/// counter at 0.
		/// </summary>
		public void Reset()
		{
			XmlSignatureObjects x = this;
			x.ClearObjects();
			x.ClearSignatureProperties();
			x.ClearSignaturePropertyItems();
			x.ClearManifests();
			nextDataIndex = 0;
		}

		/// <summary>
		/// Reads one record field or a list count by name. Names that pass aT.s yield both a
		/// property name and an index through aT.X and aT.h; other names use index 0. Field reads
		/// require an existing index, 0 to Count - 1. Count names ignore the index, and unknown
		/// names are reported through aT.R.
		/// </summary>
		public string GetProperty(string name)
		{
			XmlSignatureObjects x = this;
			string propName;
			int index;
			string result = default(string);
			try
			{
				if (aT.s(name))
				{
					propName = aT.X(name);
					index = aT.h(name);
				}
				else
				{
					propName = name;
					index = 0;
				}
				if (SBStrUtils.__Global.StringEquals(propName, "ObjectXML", true))
				{
					x.CheckObjectIndex(index);
					result = ((JiV)(objects[index])).g;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectID", true))
				{
					x.CheckObjectIndex(index);
					result = ((JiV)(objects[index])).a;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectEncoding", true))
				{
					x.CheckObjectIndex(index);
					result = ((JiV)(objects[index])).q;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectMimeType", true))
				{
					x.CheckObjectIndex(index);
					result = ((JiV)(objects[index])).y;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectCount", true))
					result = aT.qC(objects.Count);
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesXML", true))
				{
					x.CheckSignaturePropertiesIndex(index);
					result = ((Jii)(propertiesGroups[index])).k;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesID", true))
				{
					x.CheckSignaturePropertiesIndex(index);
					result = ((Jii)(propertiesGroups[index])).f;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesObjectIndex", true))
				{
					x.CheckSignaturePropertiesIndex(index);
					result = aT.qC(((Jii)(propertiesGroups[index])).L);
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesCount", true))
					result = aT.qC(propertiesGroups.Count);
				else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyXML", true))
				{
					x.CheckSignaturePropertyIndex(index);
					result = ((Jir)(propertyItems[index])).S;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyID", true))
				{
					x.CheckSignaturePropertyIndex(index);
					result = ((Jir)(propertyItems[index])).frp;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyTarget", true))
				{
					x.CheckSignaturePropertyIndex(index);
					result = ((Jir)(propertyItems[index])).J;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyPropertiesIndex", true))
				{
					x.CheckSignaturePropertyIndex(index);
					result = aT.qC(((Jir)(propertyItems[index])).L);
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyCount", true))
					result = aT.qC(propertyItems.Count);
				else if (SBStrUtils.__Global.StringEquals(propName, "ManifestXML", true))
				{
					x.CheckManifestIndex(index);
					result = ((JiM)(manifests[index])).frr;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestID", true))
				{
					x.CheckManifestIndex(index);
					result = ((JiM)(manifests[index])).frq;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestObjectIndex", true))
				{
					x.CheckManifestIndex(index);
					result = aT.qC(((JiM)(manifests[index])).L);
				} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestCount", true))
					result = aT.qC(manifests.Count);
				else
					aT.R("Unknown config property name: " + name);
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.f(ex, 1048580, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// Writes a record field by name, creating the record when the index equals the current
		/// count. Any larger index is rejected by the Ensure helpers. Creating a signature
		/// property, a group or a manifest also creates object 0 (and, for a property, group 0) if
		/// those are missing.
		/// </summary>
		public void SetProperty(string name, string value)
		{
			XmlSignatureObjects x = this;
			try
			{
				string propName;
				int index;
				if (aT.s(name))
				{
					propName = aT.X(name);
					index = aT.h(name);
				}
				else
				{
					propName = name;
					index = 0;
				}
				if (SBStrUtils.__Global.StringEquals(propName, "ObjectXML", true))
				{
					x.EnsureObject(index);
					((JiV)(objects[index])).g = value;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectID", true))
				{
					x.EnsureObject(index);
					((JiV)(objects[index])).a = value;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectEncoding", true))
				{
					x.EnsureObject(index);
					((JiV)(objects[index])).q = value;
				} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectMimeType", true))
				{
					x.EnsureObject(index);
					((JiV)(objects[index])).y = value;
				} else
				{
					int count;
					if (SBStrUtils.__Global.StringEquals(propName, "ObjectCount", true))
					{
						// A count is accepted from 0 to one more than the current size, but it can
						// only shrink the list; a larger value adds no records.
						count = aT.qb(value);
						if (count < 0 || count > objects.Count + 1)
							aT.Ed(1048580, "Property index out of bound");
						// Setting the object count to 0 also empties groups, single properties and
						// manifests, since they all refer to objects by index. Shrinking to a
						// non-zero count removes objects only.
						if (count == 0)
						{
							x.ClearObjects();
							x.ClearSignatureProperties();
							x.ClearSignaturePropertyItems();
							x.ClearManifests();
						}
						while (count < objects.Count)
							x.RemoveLastObject();
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesXML", true))
					{
						x.EnsureSignatureProperties(index);
						((Jii)propertiesGroups[index]).k = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesID", true))
					{
						x.EnsureSignatureProperties(index);
						((Jii)propertiesGroups[index]).f = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesObjectIndex", true))
					{
						x.EnsureSignatureProperties(index);
						((Jii)propertiesGroups[index]).L = aT.qb(value);
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertiesCount", true))
					{
						count = aT.qb(value);
						if (count < 0 || count > propertiesGroups.Count + 1)
							aT.Ed(1048580, "Property index out of bound");
						// Removing all groups also empties the single properties that point to
						// them.
						if (count == 0)
						{
							x.ClearSignatureProperties();
							x.ClearSignaturePropertyItems();
						}
						while (count < propertiesGroups.Count)
							x.RemoveLastSignatureProperties();
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyXML", true))
					{
						x.EnsureSignatureProperty(index);
						((Jir)propertyItems[index]).S = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyID", true))
					{
						x.EnsureSignatureProperty(index);
						((Jir)propertyItems[index]).frp = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyTarget", true))
					{
						x.EnsureSignatureProperty(index);
						((Jir)propertyItems[index]).J = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyPropertiesIndex", true))
					{
						x.EnsureSignatureProperty(index);
						((Jir)propertyItems[index]).L = aT.qb(value);
					} else if (SBStrUtils.__Global.StringEquals(propName, "ObjectSignaturePropertyCount", true))
					{
						count = aT.qb(value);
						if (count < 0 || count > propertyItems.Count + 1)
							aT.Ed(1048580, "Property index out of bound");
						if (count == 0)
							x.ClearSignaturePropertyItems();
						while (count < propertyItems.Count)
							x.RemoveLastSignatureProperty();
					} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestXML", true))
					{
						x.EnsureManifest(index);
						((JiM)manifests[index]).frr = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestID", true))
					{
						x.EnsureManifest(index);
						((JiM)manifests[index]).frq = value;
					} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestObjectIndex", true))
					{
						x.EnsureManifest(index);
						((JiM)manifests[index]).L = aT.qb(value);
					} else if (SBStrUtils.__Global.StringEquals(propName, "ManifestCount", true))
					{
						count = aT.qb(value);
						if (count < 0 || count > manifests.Count + 1)
							aT.Ed(1048580, "Property index out of bound");
						if (count == 0)
							x.ClearManifests();
						while (count < manifests.Count)
							x.RemoveLastManifest();
					} else
						aT.R("Unknown config property name: " + name);
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.f(ex, 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// For each object, in order, adds an SBXMLSig object and copies its ID, MIME type and
		/// encoding. Next come the deep-cloned nodes parsed from its XML. Then, for each data
		/// position 0 to nextDataIndex - 1, it adds the matching signature-properties groups
		/// followed by the matching manifests. A group or manifest whose object index or position
		/// matches nothing is never written.
		/// </summary>
		public void SaveToObjectList(SBXMLSig.TElXMLObjectList list, SBXMLCore.TElXMLDOMDocument document)
		{
			int lastObject = objects.Count - 1;
			int i = 0;
			if (i <= lastObject)
			{
				lastObject++;
				do
				{
					JiV objectData = (JiV)(objects[i]);
					SBXMLSig.TElXMLObject xmlObject = new SBXMLSig.TElXMLObject();
					// The object is added to the list before its fields are set.
					list.Add(xmlObject);
					xmlObject.ID = objectData.a;
					xmlObject.MimeType = objectData.y;
					xmlObject.Encoding = objectData.q;
					SBXMLCore.TElXMLDOMNodeList nodes;
					object released;
					if (!aT.a(objectData.g))
					{
						nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(objectData.g, document);
						if (zq.ka(nodes))
						{
							try
							{
								int lastNode = nodes.Length - 1;
								int n = 0;
								if (n <= lastNode)
								{
									lastNode++;
									SBXMLCore.TElXMLDOMNode dataNode;
									do
									{
										dataNode = nodes.get_ItemDefault(n);
										xmlObject.DataList.Add(dataNode.CloneNode(true));
										n++;
									} while (n != lastNode);
								}
							}
							finally
							{
								// The parsed node list goes to aT.j in finally, so the release
								// happens even if cloning throws; the clones added to DataList are
								// kept.
								released = nodes;
								aT.j(ref released);
								nodes = (SBXMLCore.TElXMLDOMNodeList)released;
							}
						}
					}
					int lastData = nextDataIndex - 1;
					int dataIndex = 0;
					if (dataIndex <= lastData)
					{
						lastData++;
						do
						{
							int lastItem = propertiesGroups.Count - 1;
							int itemIndex = 0;
							if (itemIndex <= lastItem)
							{
								lastItem++;
								do
								{
									Jii group = (Jii)(propertiesGroups[itemIndex]);
									// A group belongs here when its ObjectIndex equals this
									// object's position i and its stored data position equals
									// dataIndex.
									if (group.L == i && group.O == dataIndex)
									{
										SBXMLSig.TElXMLSignatureProperties properties = new SBXMLSig.TElXMLSignatureProperties();
										xmlObject.DataList.Add(properties);
										properties.ID = group.f;
										if (!aT.a(group.k))
										{
											nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(group.k, document);
											if (zq.ka(nodes))
											{
												try
												{
													int lastNode = nodes.Length - 1;
													int n = 0;
													if (n <= lastNode)
													{
														lastNode++;
														SBXMLCore.TElXMLDOMNode propertyNode;
														SBXMLCore.TElXMLDOMElement propertyElement;
														SBXMLSec.TElXMLProperty parsedProperty;
														do
														{
															propertyNode = nodes.get_ItemDefault(n);
															// Only SignatureProperty elements in the xmldsig
															// namespace are kept; text nodes and other elements
															// in the group XML are skipped.
															if (propertyNode.NodeType == 1 && propertyNode.LocalName == "SignatureProperty" && propertyNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
															{
																propertyElement = propertyNode as SBXMLCore.TElXMLDOMElement;
																parsedProperty = new SBXMLSec.TElXMLProperty();
																properties.Add(parsedProperty);
																parsedProperty.ID = propertyElement["Id"];
																parsedProperty.Target = propertyElement["Target"];
																parsedProperty.PropertyNode = propertyElement.CloneNode(true) as SBXMLCore.TElXMLDOMElement;
																parsedProperty.OwnPropertyNode = true;
															}
															n++;
														} while (n != lastNode);
													}
												}
												finally
												{
													released = nodes;
													aT.j(ref released);
													nodes = (SBXMLCore.TElXMLDOMNodeList)released;
												}
											}
										}
										// Single properties are then appended to this group when
										// their PropertiesIndex equals the group's index in
										// propertiesGroups, after any properties parsed from the
										// group XML.
										int lastProperty = propertyItems.Count - 1;
										int propertyIndex = 0;
										if (propertyIndex <= lastProperty)
										{
											lastProperty++;
											do
											{
												Jir propertyData = (Jir)(propertyItems[propertyIndex]);
												if (propertyData.L == itemIndex)
												{
													SBXMLSec.TElXMLProperty property = new SBXMLSec.TElXMLProperty();
													properties.Add(property);
													property.ID = propertyData.frp;
													property.Target = propertyData.J;
													if (!aT.a(propertyData.S))
													{
														// The property node is a new "temp" element, owned
														// by the property, whose inner XML is set to the
														// stored XML text.
														property.PropertyNode = document.CreateElement("temp");
														property.OwnPropertyNode = true;
														property.PropertyNode.InnerXML = propertyData.S;
													}
												}
												propertyIndex++;
											}
											while (propertyIndex != lastProperty);
										}
									}
									itemIndex++;
								}
								while (itemIndex != lastItem);
							}
							lastItem = manifests.Count - 1;
							itemIndex = 0;
							if (itemIndex <= lastItem)
							{
								lastItem++;
								do
								{
									JiM manifestData = (JiM)(manifests[itemIndex]);
									// Manifests are matched on ManifestObjectIndex and their own
									// data position, the same way groups are.
									if (manifestData.L == i && manifestData.J == dataIndex)
									{
										SBXMLSig.TElXMLManifest manifest = new SBXMLSig.TElXMLManifest();
										xmlObject.DataList.Add(manifest);
										manifest.ID = manifestData.frq;
										if (!aT.a(manifestData.frr))
										{
											nodes = SBXMLUtils.__Global.ParseNodeListFromXMLString(manifestData.frr, document);
											if (zq.ka(nodes))
											{
												try
												{
													int lastNode = nodes.Length - 1;
													int n = 0;
													if (n <= lastNode)
													{
														lastNode++;
														SBXMLCore.TElXMLDOMNode referenceNode;
														do
														{
															referenceNode = nodes.get_ItemDefault(n);
															// Only Reference elements in the xmldsig namespace
															// become manifest references; each loads from the
															// parsed element.
															if (referenceNode.NodeType == 1 && referenceNode.LocalName == "Reference" && referenceNode.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#")
															{
																SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
																manifest.Add(reference);
																reference.LoadFromXML(referenceNode as SBXMLCore.TElXMLDOMElement);
															}
															n++;
														}
														while (n != lastNode);
													}
												}
												finally
												{
													released = nodes;
													aT.j(ref released);
													nodes = (SBXMLCore.TElXMLDOMNodeList)released;
												}
											}
										}
									}
									itemIndex++;
								}
								while (itemIndex != lastItem);
							}
							dataIndex++;
						}
						while (dataIndex != lastData);
					}
					i++;
				}
				while (i != lastObject);
			}
		}

		/// <summary>
		/// The Check helpers require an existing record, 0 to Count - 1, and report an out-of-bound
		/// index through aT.Ed.
		/// </summary>
		private void CheckObjectIndex(int index)
		{
			if (index < 0 || index >= objects.Count)
				aT.Ed(1048580, "Property index out of bound");
		}

		private void CheckSignaturePropertiesIndex(int index)
		{
			if (index < 0 || index >= propertiesGroups.Count)
				aT.Ed(1048580, "Property index out of bound");
		}

		private void CheckSignaturePropertyIndex(int index)
		{
			if (index < 0 || index >= propertyItems.Count)
				aT.Ed(1048580, "Property index out of bound");
		}

		private void CheckManifestIndex(int index)
		{
			if (index < 0 || index >= manifests.Count)
				aT.Ed(1048580, "Property index out of bound");
		}

		/// <summary>
		/// Allows indexes 0 to Count. An index equal to Count appends one new record, so records
		/// must be created in order without gaps.
		/// </summary>
		private void EnsureObject(int index)
		{
			if (index < 0 || index > objects.Count)
				aT.Ed(1048580, "Property index out of bound");
			if (index >= objects.Count)
				objects.Add(new JiV());
		}

		/// <summary>
		/// A new group needs object 0 to exist. It takes the next data position, which later places
		/// it inside its object's data list.
		/// </summary>
		private void EnsureSignatureProperties(int index)
		{
			XmlSignatureObjects x = this;
			if (index < 0 || index > propertiesGroups.Count)
				aT.Ed(1048580, "Property index out of bound");
			if (index >= propertiesGroups.Count)
			{
				x.EnsureObject(0);
				propertiesGroups.Add(new Jii());
				((Jii)propertiesGroups[propertiesGroups.Count - 1]).O = nextDataIndex;
				nextDataIndex++;
			}
		}

		/// <summary>
		/// A new single property ensures object 0 and group 0 exist; it gets no data position of
		/// its own, since it is written inside its group.
		/// </summary>
		private void EnsureSignatureProperty(int index)
		{
			XmlSignatureObjects x = this;
			if (index < 0 || index > propertyItems.Count)
				aT.Ed(1048580, "Property index out of bound");
			if (index >= propertyItems.Count)
			{
				x.EnsureObject(0);
				x.EnsureSignatureProperties(0);
				propertyItems.Add(new Jir());
			}
		}

		/// <summary>
		/// A new manifest needs object 0 and takes the next data position from the counter it
		/// shares with groups.
		/// </summary>
		private void EnsureManifest(int index)
		{
			XmlSignatureObjects x = this;
			if (index < 0 || index > manifests.Count)
				aT.Ed(1048580, "Property index out of bound");
			if (index >= manifests.Count)
			{
				x.EnsureObject(0);
				manifests.Add(new JiM());
				((JiM)manifests[manifests.Count - 1]).J = nextDataIndex;
				nextDataIndex++;
			}
		}

		/// <summary>
		/// Removes only the last record, after checking the list is not empty; the other RemoveLast
		/// helpers do the same for their lists.
		/// </summary>
		private void RemoveLastObject()
		{
			if (objects.Count == 0)
				aT.Ed(1048580, "Property index out of bound");
			int last = objects.Count - 1;
			JiV item = objects[last] as JiV;
			objects.RemoveAt(last);
			object released = item;
			aT.j(ref released);
			item = (JiV)released;
		}

		private void RemoveLastSignatureProperties()
		{
			if (propertiesGroups.Count == 0)
				aT.Ed(1048580, "Property index out of bound");
			int last = propertiesGroups.Count - 1;
			Jii item = propertiesGroups[last] as Jii;
			propertiesGroups.RemoveAt(last);
			object released = item;
			aT.j(ref released);
			item = (Jii)released;
		}

		private void RemoveLastSignatureProperty()
		{
			if (propertyItems.Count == 0)
				aT.Ed(1048580, "Property index out of bound");
			int last = propertyItems.Count - 1;
			Jir item = propertyItems[last] as Jir;
			propertyItems.RemoveAt(last);
			object released = item;
			aT.j(ref released);
			item = (Jir)released;
		}

		private void RemoveLastManifest()
		{
			if (manifests.Count == 0)
				aT.Ed(1048580, "Property index out of bound");
			int last = manifests.Count - 1;
			JiM item = manifests[last] as JiM;
			manifests.RemoveAt(last);
			object released = item;
			aT.j(ref released);
			item = (JiM)released;
		}
	}
}
