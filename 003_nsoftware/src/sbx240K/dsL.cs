/*
 * Lays out whitespace for XML output and turns X509 key-info data into a flat list of records. dsL
 * is configured by L from an option string, and G writes that string back. E is then given the
 * node where output starts, so that W can build indent strings from that node's depth and the
 * whitespace already in front of it. U and B use W to make line-break prefixes for elements and to
 * wrap long text values. dsO holds one issuer/serial, subject-name or SKI entry, and dsJ.J fills a
 * dsJ list with such entries from a TElXMLKeyInfo.
 */
using System;
using System.Collections;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace sbx240K
{
	public class dsL
	{
		/// <summary>
		/// Start node and reference node set by E; W checks node's type in node mode, and P and M
		/// return the two nodes.
		/// </summary>
		private SBXMLCore.TElXMLDOMNode node;
		private SBXMLCore.TElXMLDOMNode refNode;
		/// <summary>
		/// Spaces and tabs that follow the last line break before node, found by E; W starts from
		/// them in node mode.
		/// </summary>
		private string baseIndent;
		/// <summary>
		/// Start element plus its consecutive element ancestors, counted by E; root mode uses it as
		/// the base level.
		/// </summary>
		private int nodeDepth;
		private int base64MaxLength;
		private int indentSize;
		/// <summary>
		/// -1 means relative to node (the default), -2 relative to the root (uses nodeDepth), and
		/// 0..1000 is a fixed base level.
		/// </summary>
		private int startingLevel;
		private char indentChar;
		private string indentBeforeMain;
		/// <summary>
		/// Stays false until L gets a value other than an empty one or none; while false, U and B
		/// leave their outputs untouched.
		/// </summary>
		private bool enabled;
		public dsL()
		{
			dsL self = this;
			self.c();
		}
		/// <summary>
		/// Puts every setting back to its default and drops the node state, so formatting is off
		/// until L turns it on.
		/// </summary>
		public void c()
		{
			this.node = null;
			this.refNode = null;
			this.baseIndent = "";
			this.nodeDepth = 0;
			base64MaxLength = 64;
			indentSize = 1;
			indentChar = '\t';
			this.startingLevel = -1;
			indentBeforeMain = "auto";
			enabled = false;
		}
		public void L(string value)
		{
			try
			{
				string text = Qe.WD(Qe.b(value));
				// Turning formatting off keeps the other settings as they were; they are not reset
				// here.
				if (Qe.W(text) || SBStrUtils.__Global.StringEquals(text, "none", true))
				{
					enabled = false;
					return;
				}
				// Each call that turns formatting on starts from the defaults, so options not
				// named in value revert; the exact text auto keeps only the defaults.
				enabled = true;
				base64MaxLength = 64;
				indentSize = 1;
				indentChar = '\t';
				this.startingLevel = -1;
				indentBeforeMain = "auto";
				if (text == "auto")
				{
					return;
				}
				// Commas and semicolons both separate options; each option is key:value, and a
				// part with no colon is read as a key with an empty value.
				text = SBStrUtils.__Global.StringReplace(text, ",", ";");
				string[] parts = SBStrUtils.__Global.StringSplit(text, ';', true);
				int last = (( parts == null )?(  0 ): (((Array)parts).Length)) - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						string key;
						string val;
						if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out val, ':'))
						{
							key = parts[index];
							val = "";
						}
						key = Qe.b(key);
						val = Qe.b(val);
						// An auto entry resets every setting, so only entries after it count; for
						// example, indent:3;auto leaves indentSize at 1.
						if (SBStrUtils.__Global.StringEquals(key, "auto", true))
						{
							base64MaxLength = 64;
							indentSize = 1;
							indentChar = '\t';
							this.startingLevel = -1;
							indentBeforeMain = "auto";
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(key, "indent", true))
							{
								// A non-numeric value falls back to 1, and the result is clamped
								// to 0..1000 characters per level, where 0 gives no indentation.
								indentSize = SBStrUtils.__Global.StrToIntDef(val, 1);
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
							{
								if (SBStrUtils.__Global.StringEquals(key, "indent-char", true))
								{
									// Any value other than space, including an empty one, selects
									// tab.
									if (SBStrUtils.__Global.StringEquals(val, "space", true))
									{
										indentChar = ' ';
									}
									else
									{
										indentChar = '\t';
									}
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(key, "indent-before-main", true))
									{
										// yes and auto are stored as given; any other value
										// becomes no.
										if (!SBStrUtils.__Global.StringEquals(val, "auto", true) && !SBStrUtils.__Global.StringEquals(val, "yes", true))
										{
											indentBeforeMain = "no";
										}
										else
										{
											indentBeforeMain = val;
										}
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(key, "base64-max-length", true))
										{
											// A non-numeric value gives 64; there is a floor of 10
											// but no upper limit.
											base64MaxLength = SBStrUtils.__Global.StrToIntDef(val, 64);
											if (base64MaxLength < 10)
											{
												base64MaxLength = 10;
											}
										}
										else
										{
											if (SBStrUtils.__Global.StringEquals(key, "starting-level", true))
											{
												// root maps to -2 and node to -1; any other value is
												// read as a number, so a plain -2 also means root,
												// numbers below -2 fall back to -1 and those above
												// 1000 are capped.
												if (SBStrUtils.__Global.StringEquals(val, "root", true))
												{
													this.startingLevel = -2;
												}
												else
												{
													if (SBStrUtils.__Global.StringEquals(val, "node", true))
													{
														this.startingLevel = -1;
													}
													else
													{
														this.startingLevel = SBStrUtils.__Global.StrToIntDef(val, -1);
													}
												}
												if (this.startingLevel < -2)
												{
													this.startingLevel = -1;
												}
												if (this.startingLevel > 1000)
												{
													this.startingLevel = 1000;
												}
											}
											else
											{
												// An unknown key stops the call with this error, and
												// entries earlier in the list stay applied.
												throw new Qr(1048580, "Invalid value");
											}
										}
									}
								}
							}
						}
						index++;
					}
					while ( index != last );
				}
			}
			catch (Qr)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				// Exceptions other than Qr are handed to zs.l with the same code as an unknown
				// key.
				zs.l(ex, 1048580, "Invalid value");
			}
		}
		/// <summary>
		/// Builds a string L accepts: none when disabled, otherwise only the non-default settings
		/// joined by ';', or auto when all are default; for example, indentSize 2 with spaces gives
		/// indent:2;indent-char:space.
		/// </summary>
		public string G()
		{
			string result = null;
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
					result = "indent:" + Qe.Wv(indentSize);
				}
				if (indentChar != '\t')
				{
					if (!Qe.W(result))
					{
						result = result + ";";
					}
					result = result + "indent-char:space";
				}
				if (indentBeforeMain != "auto")
				{
					if (!Qe.W(result))
					{
						result = result + ";";
					}
					result = (string)result + "indent-before-main:" + indentBeforeMain;
				}
				if (base64MaxLength != 64)
				{
					if (!Qe.W(result))
					{
						result = result + ";";
					}
					result = result + "base64-max-length:" + Qe.Wv(base64MaxLength);
				}
				if (this.startingLevel != -1)
				{
					if (!Qe.W(result))
					{
						result = result + ";";
					}
					result += "starting-level:";
					// -2 is written back as root, and other levels as numbers.
					if (this.startingLevel == -2)
					{
						result += "root";
					}
					else
					{
						result += Qe.Wv(this.startingLevel);
					}
				}
				if (Qe.W(result))
				{
					result = "auto";
				}
			}
			catch (Qr)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zs.l(ex, 1048580, "Invalid value");
			}
			return result;
		}
		/// <summary>
		/// The indent holds (base + level - 1) * indentSize indent characters, and none when that
		/// product is zero or negative; the base depends on startingLevel.
		/// </summary>
		public string W(int level)
		{
			string result = "";
			int count;
			// Node mode continues from baseIndent and counts node as one level if it is an
			// element; for example, an element, level 2 and indentSize 1 give baseIndent plus two
			// tabs.
			if (this.startingLevel == -1)
			{
				result = this.baseIndent;
				count = ((this.node is SBXMLCore.TElXMLDOMElement)?( 1 ): (0));
			}
			else
			{
				if (this.startingLevel == -2)
				{
					// Root mode uses the full depth from E with no baseIndent; depth 3, level 1
					// and indentSize 2 give six characters.
					count = this.nodeDepth;
				}
				else
				{
					count = this.startingLevel;
				}
			}
			count = (count + level - 1) * indentSize;
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					result = (string)result + new string(indentChar, 1);
					index++;
				}
				while ( index != last );
			}
			return result;
		}
		/// <summary>
		/// True when indentBeforeMain is yes, or when it is auto and isMain is set.
		/// </summary>
		public bool F(bool isMain)
		{
			return SBStrUtils.__Global.StringEquals(indentBeforeMain, "yes", true) || (isMain && SBStrUtils.__Global.StringEquals(indentBeforeMain, "auto", true));
		}
		/// <summary>
		/// Must run before W in node and root modes, since it sets node, nodeDepth and baseIndent;
		/// a start node that is not an element leaves depth 0 and an empty base indent.
		/// </summary>
		public void E(SBXMLCore.TElXMLDOMNode startNode, SBXMLCore.TElXMLDOMNode referenceNode)
		{
			this.node = startNode;
			this.refNode = referenceNode;
			this.baseIndent = "";
			this.nodeDepth = 0;
			if (!(this.node is SBXMLCore.TElXMLDOMElement))
			{
				return;
			}
			// Depth counts the start element plus each parent whose NodeType is 1, and stops at
			// the first parent that fails zs.dB or is not an element.
			this.nodeDepth++;
			SBXMLCore.TElXMLDOMNode current = startNode.ParentNode;
			while (!(!zs.dB(current) || current.NodeType != 1))
			{
				this.nodeDepth++;
				current = current.ParentNode;
			}
			current = startNode.ParentNode;
			if (!zs.dB(current))
			{
				return;
			}
			// Gathers the run of text siblings (NodeType 3) right before startNode; any other node
			// type in between starts the run again.
			current = current.FirstChild;
			string text = "";
			while (!(!zs.dB(current) || current == startNode))
			{
				if (current.NodeType == 3)
				{
					text = (string)text + current.NodeValue;
				}
				else
				{
					text = "";
				}
				current = current.NextSibling;
			}
			int length = ((text != null)?( text.Length ): (0));
			// Backs length off past trailing spaces and tabs.
			while (length > 0 && (text[length - Qe.s()] == ' ' || text[length - Qe.s()] == '\t'))
			{
				length--;
			}
			// Set only when some trailing spaces or tabs were found and a CR or LF comes right
			// before them; baseIndent then gets exactly those trailing characters, so a line break
			// plus two tabs gives two tabs.
			if (length > 0 && length < ((text == null)?( 0 ): (text.Length)) && (text[length - Qe.s()] == '\r' || text[length - Qe.s()] == '\n'))
			{
				dsL self = this;
				string source = text;
				int start = length - Qe.s() + 1;
				string whole = text;
				self.baseIndent = Qe.r(source, start, ((whole == null)?( 0 ): (whole.Length)) - length);
			}
			else
			{
				this.baseIndent = "";
			}
		}
		/// <summary>
		/// Sets prefix to a line break plus this level's indent; suffix gets the same string only
		/// for elements accepted by dsK.pD or an UnsignedSignatureProperties element at level 5.
		/// When formatting is off, both ref values stay as the caller passed them.
		/// </summary>
		public void U(SBXMLCore.TElXMLDOMElement element, int level, string name, ref string prefix, ref string suffix)
		{
			dsL self = this;
			if (!enabled)
			{
				return;
			}
			prefix = "\n" + self.W(level);
			if (dsK.pD(element) || (level == 5 && element.LocalName == "UnsignedSignatureProperties"))
			{
				suffix = prefix;
			}
		}
		/// <summary>
		/// Wraps nodeType 1 values longer than base64MaxLength into lines of that size, each
		/// indented by W(level), and ends with W(level - 1); shorter values, other node types, or
		/// formatting being off leave value unchanged.
		/// </summary>
		public void B(ref string value, short nodeType, int level, string name)
		{
			dsL self = this;
			if (!enabled)
			{
				return;
			}
			if (nodeType == 1 && ((value != null)?( value.Length ): (0)) > base64MaxLength)
			{
				string indent = self.W(level);
				string rest = value;
				string result = "\n";
				// For example, 150 characters with a limit of 64 give lines of 64, 64 and 22
				// characters.
				while (((rest != null)?( rest.Length ): (0)) > base64MaxLength)
				{
					result = result + indent + Qe.r(rest, Qe.d(), base64MaxLength) + "\n";
					rest = Qe.JC(rest, Qe.d() + base64MaxLength);
				}
				if (((rest != null)?( rest.Length ): (0)) > 0)
				{
					result = result + indent + rest + "\n";
				}
				result += self.W(level - 1);
				value = result;
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public SBXMLCore.TElXMLDOMNode P()
		{
			return this.node;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public SBXMLCore.TElXMLDOMNode M()
		{
			return this.refNode;
		}
	}
	/// <summary>
	/// One key-info record; an entry from dsJ.J fills either v with K (issuer DN and serial), j
	/// alone (subject DN), or f alone (SKI).
	/// </summary>
	[ap("XMLKeyInfoItem", 1802, "")]
	public class dsO : Qm
	{
		public string v;
		public byte[] K;
		public string j;
		public byte[] f;
		public override Qm vS()
		{
			return new dsO();
		}
		/// <summary>
		/// Copies all four values from another dsO through the setters, so byte arrays pass through
		/// QX.J; Qe.Q is called first when source is not a dsO.
		/// </summary>
		public override void YB(Qm source)
		{
			dsO self = this;
			if (!(source is dsO))
			{
				Qe.Q();
			}
			self.E((source as dsO).pS());
			self.W((source as dsO).po());
			self.c((source as dsO).pn());
			self.h((source as dsO).pU());
		}
		public string pp()
		{
			return this.v;
		}
		public void E(string value)
		{
			this.v = value;
		}
		public byte[] pD()
		{
			return this.K;
		}
		public void W(byte[] value)
		{
			this.K = QX.J(value);
		}
		public string pK()
		{
			return this.j;
		}
		public void c(string value)
		{
			this.j = value;
		}
		public byte[] pH()
		{
			return this.f;
		}
		public void h(byte[] value)
		{
			this.f = QX.J(value);
		}
		  public dsO()
		  : base()
		  {
		    this.v = Qe.G();
		    this.K = Qe.u();
		    this.j = Qe.G();
		    this.f = Qe.u();
		  }
		  public override void vo()
		  {
		    base.vo();
		  }
		  /// <summary>
		  /// pS, po, pn and pU return the same values as pp, pD, pK and pH.
		  /// </summary>
		  [System.Runtime.CompilerServices.SpecialName]
		  public string pS()
		  {
		    dsO self = this;
		    return self.pp();
		  }
		  [System.Runtime.CompilerServices.SpecialName]
		  public byte[] po()
		  {
		    dsO self = this;
		    return self.pD();
		  }
		  [System.Runtime.CompilerServices.SpecialName]
		  public string pn()
		  {
		    dsO self = this;
		    return self.pK();
		  }
		  [System.Runtime.CompilerServices.SpecialName]
		  public byte[] pU()
		  {
		    dsO self = this;
		    return self.pH();
		  }
	}
	[aO("XMLKeyInfoList", "XMLKeyInfoItem")]
	public class dsJ : QC, System.Collections.IList
	{
		/// <summary>
		/// vn and vU let the base list create a new list and a new dsO item.
		/// </summary>
		public override QC vn()
		{
		  return new dsJ();
		}
		public override Qm vU()
		{
			return new dsO();
		}
		public dsJ()
			: base()
		{
		}
		public override void vo()
		{
			base.vo();
		}
		/// <summary>
		/// Copies only from another dsJ; Qe.Q is called first for any other type.
		/// </summary>
		public override void Ya(QC source)
		{
			if (!(source is dsJ))
			{
				Qe.Q();
			}
			base.Ya(source);
		}
		/// <summary>
		/// Clears the list, then adds entries only from X509 data items, in keyInfo's order; within
		/// each item, issuer serials come first, then subject names, then SKIs.
		/// </summary>
		public void J(SBXMLSec.TElXMLKeyInfo keyInfo)
		{
			dsJ self = this;
			self.Clear();
			int last = keyInfo.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBXMLSec.TElXMLKeyInfoItem item = keyInfo[index];
					if (item is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						SBXMLSec.TElXMLKeyInfoX509Data data = (SBXMLSec.TElXMLKeyInfoX509Data)(item as SBXMLSec.TElXMLKeyInfoX509Data);
						// Issuer and serial number are paired by the same index i.
						int count = data.IssuerSerialCount - 1;
						int i = 0;
						if (i <= count)
						{
							count++;
							do
							{
								dsO entry = new dsO();
								try
								{
									entry.E(data.get_IssuerSerials(i).SaveToDNString());
									entry.W(data.get_SerialNumbers(i));
								}
								catch (System.Exception)
								{
									// If reading a value fails, the half-filled entry goes to Qe.G
									// and the exception is rethrown without adding it; entries
									// added earlier stay in the list.
									object obj = entry;
									Qe.G(ref obj);
									entry = (dsO)obj;
									throw;
								}
								self.df(entry);
								i++;
							} while ( i != count );
						}
						count = data.SubjectRDNCount - 1;
						i = 0;
						if (i <= count)
						{
							count++;
							do
							{
								dsO entry = new dsO();
								try
								{
									entry.c(data.get_SubjectRDNs(i).SaveToDNString());
								}
								catch (System.Exception)
								{
									object obj = entry;
									Qe.G(ref obj);
									entry = (dsO)obj;
									throw;
								}
								self.df(entry);
								i++;
							} while ( i != count );
						}
						count = data.SKICount - 1;
						i = 0;
						if (i <= count)
						{
							count++;
							do
							{
								dsO entry = new dsO();
								try
								{
									entry.h(data.get_SKIs(i));
								}
								catch (System.Exception)
								{
									object obj = entry;
									Qe.G(ref obj);
									entry = (dsO)obj;
									throw;
								}
								self.df(entry);
								i++;
							} while ( i != count );
						}
					}
					index++;
				} while ( index != last );
			}
		}
	}
}
