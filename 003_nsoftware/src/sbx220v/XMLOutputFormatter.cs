/*
 * Controls optional pretty-printing of XML output. SetFormat parses an option string into indent
 * size, indent character, base64 line length, starting level and indent-before-main settings, and
 * GetFormat rebuilds that string from the current values. Reset records the target and context
 * nodes, counts the target's element depth and reads any indentation in front of it on its own
 * line. GetIndent combines these into the indent for a nesting level, which FormatElement and
 * FormatText use to put whitespace around elements and to break long text into lines.
 */
using System;

using SBXMLSec;
using sbx220v;

namespace sbx220v
{
	public class XMLOutputFormatter
	{
		private SBXMLCore.TElXMLDOMNode targetNode;
		private SBXMLCore.TElXMLDOMNode contextNode;
		private string baseIndent;
		/// <summary>
		/// Number of element nodes from the target up through its element ancestors, set by Reset;
		/// 0 when the target is not an element.
		/// </summary>
		private int depth;
		private int base64MaxLength;
		private int indentSize;
		/// <summary>
		/// -1 indents relative to the target node, -2 relative to the document root, and 0 to 1000
		/// from a fixed base level.
		/// </summary>
		private int startingLevel;
		private char indentChar;
		private string indentBeforeMain;
		/// <summary>
		/// Off by default, so FormatElement and FormatText leave their arguments untouched until
		/// SetFormat receives something other than empty or "none".
		/// </summary>
		private bool enabled;

		public XMLOutputFormatter()
		{
			this.targetNode = null;
			contextNode = null;
			baseIndent = "";
			depth = 0;
			base64MaxLength = 64;
			indentSize = 1;
			indentChar = '\t';
			startingLevel = -1;
			indentBeforeMain = "auto";
			enabled = false;
		}

		public void SetFormat(string value)
		{
			try
			{
				string format = ZS.rw(ZS.sx(value));
				// Empty or "none" in any case only switches formatting off and keeps the other
				// settings as they were.
				if (string.IsNullOrEmpty(format) || SBStrUtils.__Global.StringEquals(format, "none", true))
				{
					enabled = false;
					return;
				}
				// Any other value restores every default first, so options the string does not
				// name fall back to defaults rather than keeping earlier values.
				enabled = true;
				base64MaxLength = 64;
				indentSize = 1;
				indentChar = '\t';
				startingLevel = -1;
				indentBeforeMain = "auto";
				if (format == "auto")
				{
					return;
				}
				format = SBStrUtils.__Global.StringReplace(format, ",", ";");
				string[] options = SBStrUtils.__Global.StringSplit(format, ';', true);
				for (int index = 0; index <= (((options != null) ? ((Array)options).Length : 0) - 1); index++)
				{
					string name;
					string optionValue;
					if (!SBStrUtils.__Global.StringSplitPV(options[index], out name, out optionValue, ':'))
					{
						name = options[index];
						optionValue = "";
					}
					name = ZS.sx(name);
					optionValue = ZS.sx(optionValue);
					if (SBStrUtils.__Global.StringEquals(name, "auto", true))
					{
						base64MaxLength = 64;
						indentSize = 1;
						indentChar = '\t';
						startingLevel = -1;
						indentBeforeMain = "auto";
					}
					else 
					if (SBStrUtils.__Global.StringEquals(name, "indent", true))
					{
						indentSize = SBStrUtils.__Global.StrToIntDef(optionValue, 1);
						if (indentSize < 0)
						{
							indentSize = 0;
						}
						if (indentSize > 1000)
						{
							indentSize = 1000;
						}
					}
					else 
					if (SBStrUtils.__Global.StringEquals(name, "indent-char", true))
					{
						if (SBStrUtils.__Global.StringEquals(optionValue, "space", true))
						{
							indentChar = ' ';
						}
						else
						{
							indentChar = '\t';
						}
					}
					else 
					if (SBStrUtils.__Global.StringEquals(name, "indent-before-main", true))
					{
						if (SBStrUtils.__Global.StringEquals(optionValue, "auto", true) || SBStrUtils.__Global.StringEquals(optionValue, "yes", true))
						{
							indentBeforeMain = optionValue;
						}
						else
						{
							indentBeforeMain = "no";
						}
					}
					else 
					if (SBStrUtils.__Global.StringEquals(name, "base64-max-length", true))
					{
						base64MaxLength = SBStrUtils.__Global.StrToIntDef(optionValue, 64);
						if (base64MaxLength < 10)
						{
							base64MaxLength = 10;
						}
					}
					else 
					if (SBStrUtils.__Global.StringEquals(name, "starting-level", true))
					{
						if (SBStrUtils.__Global.StringEquals(optionValue, "root", true))
						{
							startingLevel = -2;
						}
						else 
						if (SBStrUtils.__Global.StringEquals(optionValue, "node", true))
						{
							startingLevel = -1;
						}
						else
						{
							startingLevel = SBStrUtils.__Global.StrToIntDef(optionValue, -1);
						}
						// Numbers can also pick the special modes: "-2" acts like "root" and "-1"
						// like "node", while anything below -2, such as "-5", becomes -1.
						if (startingLevel < -2)
						{
							startingLevel = -1;
						}
						if (startingLevel > 1000)
						{
							startingLevel = 1000;
						}
					}
					else
					{
						// Unknown option names are rejected; this Zt is rethrown as is, while
						// other exceptions go to dyH.K with the same code and message.
						throw new Zt(1048580, "Invalid value");
					}
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.K(ex, 1048580, "Invalid value");
			}
		}

		/// <summary>
		/// Emits only settings that differ from their defaults, joined by semicolons, so the result
		/// can be passed back to SetFormat; "auto" when all are defaults.
		/// </summary>
		public string GetFormat()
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
				{
					result = "indent:" + ZS.rt(indentSize);
				}
				if (indentChar != '\t')
				{
					if (!string.IsNullOrEmpty(result))
					{
						result += ";";
					}
					result += "indent-char:space";
				}
				if (indentBeforeMain != "auto")
				{
					if (!string.IsNullOrEmpty(result))
					{
						result += ";";
					}
					result += "indent-before-main:" + indentBeforeMain;
				}
				if (base64MaxLength != 64)
				{
					if (!string.IsNullOrEmpty(result))
					{
						result += ";";
					}
					result += "base64-max-length:" + ZS.rt(base64MaxLength);
				}
				if (startingLevel != -1)
				{
					if (!string.IsNullOrEmpty(result))
					{
						result += ";";
					}
					result += "starting-level:";
					if (startingLevel == -2)
					{
						result += "root";
					}
					else
					{
						result += ZS.rt(startingLevel);
					}
				}
				if (string.IsNullOrEmpty(result))
				{
					result = "auto";
				}
			}
			catch (Zt)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				dyH.K(ex, 1048580, "Invalid value");
			}
			return result;
		}

		/// <summary>
		/// Example: root mode with depth 3, level 2 and indentSize 2 gives (3 + 2 - 1) * 2 = 8
		/// indent characters. In node mode the base is baseIndent plus one step for an element
		/// target; a count of zero or less adds nothing.
		/// </summary>
		public string GetIndent(int level)
		{
			string result = "";
			int count;
			if (startingLevel == -1)
			{
				result = baseIndent;
				count = ((targetNode is SBXMLCore.TElXMLDOMElement) ? 1 : 0);
			}
			else 
			if (startingLevel == -2)
			{
				count = depth;
			}
			else
			{
				count = startingLevel;
			}
			count = (count + level - 1) * indentSize;
			for (int index = 0; index <= (count - 1); index++)
			{
				result += new string(indentChar, 1);
			}
			return result;
		}

		public bool ShouldIndentBeforeMain(bool isMain)
		{
			if (SBStrUtils.__Global.StringEquals(indentBeforeMain, "yes", true))
			{
				return true;
			}
			else
			{
				return ((!isMain) ? false : SBStrUtils.__Global.StringEquals(indentBeforeMain, "auto", true));
			}
		}

		/// <summary>
		/// Must run before GetIndent in node or root mode, since depth and baseIndent are computed
		/// here.
		/// </summary>
		public void Reset(SBXMLCore.TElXMLDOMNode node, SBXMLCore.TElXMLDOMNode context)
		{
			this.targetNode = node;
			contextNode = context;
			baseIndent = "";
			depth = 0;
			if (!(this.targetNode is SBXMLCore.TElXMLDOMElement))
			{
				return;
			}
			depth++;
			SBXMLCore.TElXMLDOMNode current = node.ParentNode;
			while (true)
			{
				if (!(current != null && current.NodeType == 1))
				{
					break;
				}
				depth++;
				current = current.ParentNode;
			}
			current = node.ParentNode;
			if (current == null)
			{
				return;
			}
			current = current.FirstChild;
			string text = "";
			// Collects the run of text nodes (DOM type 3) just before the target; any other
			// sibling restarts the run, so only the text directly in front of the target counts.
			while (true)
			{
				if (!(current != null && !object.ReferenceEquals(current, node)))
				{
					break;
				}
				if (current.NodeType == 3)
				{
					text += current.NodeValue;
				}
				else
				{
					text = "";
				}
				current = current.NextSibling;
			}
			int length = (((text != null) ? text.Length : 0));
			while (true)
			{
				if (!((length > 0) && (text[length - ZS.j()] == ' ' || text[length - ZS.j()] == '\t')))
				{
					break;
				}
				length--;
			}
			bool hasIndent;
			if (length > 0)
			{
				hasIndent = length < (((text != null) ? text.Length : 0));
			}
			else
			{
				hasIndent = false;
			}
			// After trailing spaces and tabs are stepped over, the indent is kept only when a line
			// break comes before them; a run of only spaces and tabs gives none.
			if (hasIndent && (text[length - ZS.j()] == '\r' || text[length - ZS.j()] == '\n'))
			{
				baseIndent = ZS.n(text, length - ZS.j() + 1, ((text != null) ? text.Length : 0) - length);
			}
			else
			{
				baseIndent = "";
			}
		}

		public void FormatElement(SBXMLCore.TElXMLDOMElement element, int level, string name, ref string before, ref string after)
		{
			if (!enabled)
			{
				return;
			}
			// The after string is set only when dLG.rl accepts the element or for
			// UnsignedSignatureProperties at level 5; otherwise the caller's value stays.
			before = "\n" + GetIndent(level);
			if (((!dLG.rl(element)) ? (level == 5 && element.LocalName == "UnsignedSignatureProperties") : true))
			{
				after = before;
			}
		}

		public void FormatText(ref string text, short nodeType, int level, string name)
		{
			if (!enabled)
			{
				return;
			}
			bool wrap = (nodeType == 1) ? (((text != null) ? text.Length : 0) > base64MaxLength) : false;
			if (wrap)
			{
				string indent = GetIndent(level);
				string rest = text;
				string result = "\n";
				// Each pass adds the indent, a piece taken from rest by ZS.n and a line break,
				// then replaces rest via ZS.g, until rest is no longer than base64MaxLength.
				while (true)
				{
					if (((((rest != null) ? rest.Length : 0) <= base64MaxLength)))
					{
						break;
					}
					result = string.Concat(new string[]{result, indent, ZS.n(rest, ZS.m(), base64MaxLength), "\n"});
					rest = ZS.g(rest, ZS.m() + base64MaxLength);
				}
				if (((((rest != null) ? rest.Length : 0) > 0)))
				{
					result = result + indent + rest + "\n";
				}
				// Ends with the indent one level up, so whatever follows the text sits at the
				// parent's indent.
				result += GetIndent(level - 1);
				text = result;
			}
		}

		public SBXMLCore.TElXMLDOMNode GetTargetNode()
		{
			return this.targetNode;
		}

		public SBXMLCore.TElXMLDOMNode GetContextNode()
		{
			return contextNode;
		}
	}
}
