/*
 * Mirrors one SAML attribute (name, name format, friendly name and its values) in string fields so
 * it can be read and rebuilt. W reads an attribute element, decrypting it first when it is
 * encrypted, and flattens each value into a line of the form ContentType=...;Value=.... F writes
 * the fields back onto an element and parses those lines. A line that does not fit the format
 * becomes a plain xs:string value instead of causing an error.
 */
using System;

namespace sbx240K
{
	public class dGp : Qm
	{
		/// <summary>
		/// -1 from the constructor. W and F never change it. Only YB and the setters do.
		/// </summary>
		protected internal int index;

		protected internal string friendlyName;

		/// <summary>
		/// One value per line as ContentType=...;Value=..., with lines joined by CRLF.
		/// </summary>
		protected internal string values;

		protected internal string nameFormat;

		protected internal string name;

		public override Qm vS()
		{
			return new dGp();
		}

		public override void YB(Qm c)
		{
			if (!(c is dGp))
			{
				Qe.Q();
			}
			this.index = (c as dGp).G();
			this.friendlyName = (c as dGp).b();
			this.values = (c as dGp).R();
			this.nameFormat = (c as dGp).Z();
			this.name = (c as dGp).vW();
		}

		/// <summary>
		/// The element must be a TElSAMLAttributeElement, and the handler f is used only to decrypt
		/// an encrypted attribute before its fields are read.
		/// </summary>
		public void W(SBXMLSAMLCore.TElSAMLAttributeElement c, SBXMLSAMLCore.TElSAMLSecurityHandler f)
		{
			if (!(c is SBXMLSAMLCore.TElSAMLAttributeElement))
			{
				Qe.Q();
			}
			if (c is SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)
			{
				(c as SBXMLSAMLCore.TElSAMLEncryptedAttributeElement).EncryptedElement.Handler = f;
				(c as SBXMLSAMLCore.TElSAMLEncryptedAttributeElement).Decrypt();
			}
			this.friendlyName = c.FriendlyName;
			this.nameFormat = c.NameFormat;
			this.name = c.Name;
			this.values = Qe.G();
			// A value with content type "xs:string" and text "alice" becomes
			// "ContentType=xs:string;Value=alice", with CRLF before each later value.
			for (int i = 0; i < c.ValueCount; i++)
			{
				SBXMLSAMLCore.TElSAMLAttributeValue tElSAMLAttributeValue = c[i];
				this.values = string.Concat(new string[]
				{
					this.values,
					"ContentType=",
					tElSAMLAttributeValue.ContentType,
					";",
					"Value=",
					tElSAMLAttributeValue.Value
				});
				if (i < c.ValueCount - 1)
				{
					this.values += "\r\n";
				}
			}
		}

		/// <summary>
		/// Sets the names, then adds one value per line. The handler f is not used here.
		/// </summary>
		public void F(SBXMLSAMLCore.TElSAMLAttributeElement c, SBXMLSAMLCore.TElSAMLSecurityHandler f)
		{
			string[] parts = null;
			c.FriendlyName = this.friendlyName;
			c.NameFormat = this.nameFormat;
			c.Name = this.name;
			string[] lines = dtu.jv(this.values);
			for (int i = 0; i < ((lines != null) ? lines.Length : 0); i++)
			{
				// The value is added before parsing, so the catch knows which index to drop.
				int valueIndex = c.AddValue();
				try
				{
					bool parsed = true;
					// A position at or past Qe.d() counts as a found ';'. The line is cut there
					// into a left half and the rest.
					int separatorPos = Qe.u(lines[i], ";");
					if (separatorPos >= Qe.d())
					{
						// The same parts array is reused for every line and sized to two entries
						// before it is filled.
						parts = Qe.s(parts, 2);
						parts[0] = Qe.r(lines[i], Qe.d(), separatorPos - Qe.d());
						parts[1] = Qe.JC(lines[i], separatorPos + 1);
					}
					else
					{
						parsed = false;
					}
					if (parsed)
					{
						// The left half must be exactly key=value with the key contenttype or
						// value in any case, or parsing is marked as failed.
						string[] pair = Qe.f(parts[0], '=', true);
						if (((pair != null) ? pair.Length : 0) == 2)
						{
							if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
							{
								c[valueIndex].ContentType = pair[1];
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
								{
									c[valueIndex].Value = pair[1];
								}
								else
								{
									parsed = false;
								}
							}
						}
						else
						{
							parsed = false;
						}
						// The right half is checked the same way only when the left half passed.
						if (parsed)
						{
							pair = Qe.f(parts[1], '=', true);
							if (((pair != null) ? pair.Length : 0) == 2)
							{
								if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
								{
									c[valueIndex].ContentType = pair[1];
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
									{
										c[valueIndex].Value = pair[1];
									}
									else
									{
										parsed = false;
									}
								}
							}
							else
							{
								parsed = false;
							}
						}
					}
					// A failed parse overwrites anything set so far. "ContentType=xs:int;Foo=1"
					// sets xs:int first, then fails on Foo, and ends as content type xs:string
					// with the whole line as the value.
					if (!parsed)
					{
						c[valueIndex].ContentType = "xs:string";
						c[valueIndex].Value = lines[i];
					}
				}
				catch (Exception)
				{
					// Only the value for the failing line is removed before the exception is
					// rethrown, and earlier values stay.
					c.RemoveValue(valueIndex);
					throw;
				}
			}
		}

		public int W()
		{
			return this.index;
		}

		public void I(int c)
		{
			this.index = c;
		}

		public string F()
		{
			return this.friendlyName;
		}

		public void L(string c)
		{
			this.friendlyName = c;
		}

		public string X()
		{
			return this.values;
		}

		public void s(string c)
		{
			this.values = c;
		}

		public string M()
		{
			return this.nameFormat;
		}

		public void u(string c)
		{
			this.nameFormat = c;
		}

		public string N()
		{
			return this.name;
		}

		public void J(string c)
		{
			this.name = c;
		}

		public dGp()
		{
			this.index = -1;
			this.friendlyName = "";
			this.values = "";
			this.nameFormat = "";
			this.name = "";
		}

		public override void vo()
		{
			base.vo();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int G()
		{
			dGp self = this;
			return self.W();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void O(int c)
		{
			dGp self = this;
			self.I(c);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string b()
		{
			dGp self = this;
			return self.F();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string R()
		{
			dGp self = this;
			return self.X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void E(string c)
		{
			dGp self = this;
			self.s(c);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Z()
		{
			dGp self = this;
			return self.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void k(string c)
		{
			dGp self = this;
			self.u(c);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string vW()
		{
			dGp self = this;
			return self.N();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void W(string c)
		{
			dGp self = this;
			self.J(c);
		}
	}
}
