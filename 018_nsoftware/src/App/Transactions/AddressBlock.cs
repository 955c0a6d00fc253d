/*
 * Holds one postal address as plain strings, reads it from an XML fragment and writes it back as
 * child elements. Load and Reload clear every field and then let ParseXml fill them by element
 * name, while each setter stores a value and passes it to QbXmlRequest.ValidateText. BuildBody
 * chooses which elements to write from the owner's version support and the IsRestricted,
 * Line3Allowed and IsLegacyFormat flags, and it can throw QbStatus 211. TryBuildBody turns any
 * such failure into an empty string, but BuildXml lets the error out and wraps the body in the tag
 * from GetTagName. Name and DefaultShipTo each have a separate "set" flag, so they are written
 * only once assigned.
 */
using System;
namespace App.Transactions
{
	internal sealed class AddressBlock : QbField
	{
		private System.String m_Addr1;
		private System.String m_Addr2;
		private System.String m_Addr3;
		private System.String m_Addr4;
		private System.String m_Addr5;
		private System.String m_City;
		private System.String m_State;
		private System.String m_PostalCode;
		private System.String m_Country;
		private System.String m_Note;
		private System.String m_Extra;
		/// <summary>
		/// Becomes true once SetAddressName has run, even for an empty name. This flag, not the
		/// text, decides whether a Name element is written and whether IsEmpty counts the name.
		/// </summary>
		private System.String name;
		private bool nameSet;
		/// <summary>
		/// The bool alone cannot tell false apart from never set, so defaultShipAddressSet gates
		/// the DefaultShipTo element the same way nameSet gates Name.
		/// </summary>
		private bool defaultShipAddress;
		private bool defaultShipAddressSet;

		public void  OnParseError(NativeException error)
		{
		}

		public System.Object GetParent()
		{
			return Owner;
		}

		public void  SetParent(System.Object parent)
		{
			Owner = parent;
		}
		
		/// <summary>
		/// When true, BuildBody leaves out Country and Note. It also drops Addr3 to Addr5 unless
		/// Line3Allowed is set, and throws instead of writing a non-empty Addr3 or, in the pre-7.0
		/// edit case, a non-empty state.
		/// </summary>
		internal bool IsRestricted = false;
		internal bool Line3Allowed = false;
		internal bool IsLegacyFormat = false;
		internal System.Object Owner = null;
		
		/// <summary>
		/// Stores the second argument as Owner; the first argument is not used here. m_Extra is set
		/// on its own because ClearFields does not touch it.
		/// </summary>
		public AddressBlock(System.Object xx, System.Object xy)
		{
			Owner = xy;
			m_Extra = "";
			ClearFields();
			IsRestricted = false;
			IsLegacyFormat = false;
			Line3Allowed = false;
		}

		/// <summary>
		/// Resets every text field except m_Extra to an empty string and clears both set flags.
		/// After this, IsEmpty returns false until something is assigned or parsed.
		/// </summary>
		private void  ClearFields()
		{
			m_Addr1 = "";
			m_Addr2 = "";
			m_Addr3 = "";
			m_Addr4 = "";
			m_Addr5 = "";
			m_City = "";
			m_State = "";
			m_PostalCode = "";
			m_Country = "";
			m_Note = "";
			this.name = "";
			this.nameSet = false;
			defaultShipAddress = false;
			this.defaultShipAddressSet = false;
		}

		/// <summary>
		/// Passes v, t, a, b and i to the QbField base and fills every text field, m_Extra
		/// included, with s. Owner is null, and the name and DefaultShipTo flags start cleared.
		/// </summary>
		internal AddressBlock(System.Object x, System.String s, System.String v, System.String t, System.Int32 a, System.Int32 b, System.Int32 i):base(x, v, t, a, b, i)
		{
			m_Addr1 = s;
			m_Addr2 = s;
			m_Addr3 = s;
			m_Addr4 = s;
			m_Addr5 = s;
			m_Note = s;
			m_City = s;
			m_State = s;
			m_PostalCode = s;
			m_Country = s;
			m_Extra = s;
			Owner = null;
			this.name = "";
			this.nameSet = false;
			defaultShipAddress = false;
			this.defaultShipAddressSet = false;
		}
		
		/// <summary>
		/// The field is assigned before ValidateText runs, so if that call throws, the new value
		/// stays stored. The other text setters below follow the same order.
		/// </summary>
		public void  SetAddr1(System.String s)
		{
			m_Addr1 = s;
			QbXmlRequest.ValidateText(s);
		}

		public System.String GetAddr1()
		{
			return m_Addr1;
		}
		
		public void  SetAddr2(System.String s)
		{
			m_Addr2 = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetAddr2()
		{
			return m_Addr2;
		}
		
		public void  SetAddr3(System.String s)
		{
			m_Addr3 = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetAddr3()
		{
			return m_Addr3;
		}
		
		public void  SetAddr4(System.String s)
		{
			m_Addr4 = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetAddr4()
		{
			return m_Addr4;
		}
		
		public void  SetAddr5(System.String s)
		{
			m_Addr5 = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetAddr5()
		{
			return m_Addr5;
		}
		
		public void  SetCity(System.String s)
		{
			m_City = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetCity()
		{
			return m_City;
		}
		
		public void  SetState(System.String s)
		{
			m_State = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetState()
		{
			return m_State;
		}
		
		public void  SetPostalCode(System.String s)
		{
			m_PostalCode = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetPostalCode()
		{
			return m_PostalCode;
		}
		
		public void  SetCountry(System.String s)
		{
			m_Country = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetCountry()
		{
			return m_Country;
		}
		
		public void  SetNote(System.String s)
		{
			m_Note = s;
			QbXmlRequest.ValidateText(s);
		}
		
		public System.String GetNote()
		{
			return m_Note;
		}
		
		public void  SetRestricted(bool restricted)
		{
			IsRestricted = restricted;
		}
		
		public void  SetLine3Allowed(bool allowed)
		{
			Line3Allowed = allowed;
		}
		
		public void  SetLegacyFormat(bool legacy)
		{
			IsLegacyFormat = legacy;
		}
		
		public bool GetLine3Allowed()
		{
			return Line3Allowed;
		}
		
		public bool GetLegacyFormat()
		{
			return IsLegacyFormat;
		}
		
		/// <summary>
		/// nameSet becomes true only after ValidateText returns, so a throwing check leaves the
		/// name stored but still unflagged.
		/// </summary>
		public void  SetAddressName(System.String Name)
		{
			this.name = Name;
			QbXmlRequest.ValidateText(Name);
			this.nameSet = true;
		}

		public System.String GetName()
		{
			return this.name;
		}

		/// <summary>
		/// Marks the value as set even when it is false, so BuildBody writes a DefaultShipTo
		/// element with false rather than leaving it out.
		/// </summary>
		public void  SetDefaultShipTo(bool defaultShipTo)
		{
			this.defaultShipAddress = defaultShipTo;
			this.defaultShipAddressSet = true;
		}

		public bool GetDefaultShipTo()
		{
			return this.defaultShipAddress;
		}

		public void Load(System.String xml)
        {
			this.Reload(xml, true);
        }

        /// <summary>
        /// ClearFields runs first, so elements missing from the new XML end up empty instead of
        /// keeping their old values.
        /// </summary>
        public void Reload(System.String xml, bool doValidate)
        {
			ClearFields();
			this.ParseXml(xml, doValidate);
        }
		
		public System.String TryBuildBody()
		{
			try
			{
				return BuildBody();
			}
			catch (System.Exception)
			{
				return "";
			}
		}
	
		internal override void SetValue(System.String xml)
        {
			Load(xml);
        }
		
		internal override System.String GetFormattedValue()
        {
			return TryBuildBody();
        }

		internal void SetAddress(System.String xml)
		{
			this.Load(xml);
        }

        internal System.String GetAddressXml()
        {
			return TryBuildBody();
        }

        internal void ApplyXml(System.String xml)
        {
			this.Load(xml);
        }

		/// <summary>
		/// With doValidate the input is read as a run of sibling elements and wrapped in a Dummy
		/// root so it parses as one document. Without it, the input must already have its own root,
		/// and that first element's children are read. Load always passes true.
		/// </summary>
		private void  ParseXml(System.String xmlin, bool doValidate)
		{
			QbXmlRequest h = new QbXmlRequest();
			try
			{
				h.Reset();
				h.SetBuildDom(true);
				
				if (doValidate)
				{
					h.LoadXml("<Dummy>" + xmlin + "</Dummy>");
					h.SelectPath("/Dummy");
				}
				else
				{
					h.LoadXml(xmlin);
					h.SelectPath("/[1]");
				}
				
				NativeList v = h.GetChildren();
				int SCDInC = v.GetCount();
				
				// Element names are matched exactly and are case-sensitive. Unknown elements are
				// skipped, and a repeated element overwrites the earlier value.
				for (int i = 0; i < SCDInC; i++)
				{
					RequestMessage SCP = (RequestMessage) v.GetItem(i);
					System.String str = SCP.GetName();
					// State, Province and County all land in m_State, so whichever comes last
					// wins; BuildBody picks the output tag name on its own. Name and DefaultShipTo
					// go through their setters so the set flags are raised. DefaultShipTo is true
					// only for the text true in any letter case: "True" gives true, "yes" gives
					// false.
					if (str.Equals("Addr1"))
						m_Addr1 = SCP.GetText();
					else if (str.Equals("Addr2"))
						m_Addr2 = SCP.GetText();
					else if (str.Equals("Addr3"))
						m_Addr3 = SCP.GetText();
					else if (str.Equals("Addr4"))
						m_Addr4 = SCP.GetText();
					else if (str.Equals("Addr5"))
						m_Addr5 = SCP.GetText();
					else if (str.Equals("Note"))
						m_Note = SCP.GetText();
					else if (str.Equals("City"))
						m_City = SCP.GetText();
					else if (str.Equals("State"))
						m_State = SCP.GetText();
					else if (str.Equals("Province"))
						m_State = SCP.GetText();
					else if (str.Equals("County"))
						m_State = SCP.GetText();
					else if (str.Equals("PostalCode"))
						m_PostalCode = SCP.GetText();
					else if (str.Equals("Country"))
						m_Country = SCP.GetText();
					else if (str.Equals("Name"))
						SetAddressName(SCP.GetText());
					else if (str.Equals("DefaultShipTo"))
						this.SetDefaultShipTo(SCP.GetText().ToLower().Equals("true"));
				}
			}
			catch (NativeException exy)
			{
				// Only NativeException is rewrapped, as QbStatus 901 carrying the message and the
				// raw input. Other exceptions pass through unchanged.
				throw new QbStatus(901, "Error parsing XML in Address: " + exy.GetMessageText(), xmlin);
			}
		}
		
		/// <summary>
		/// Returns true as soon as any text field is non-empty or either set flag is raised. It
		/// returns false only when all are blank and unset; m_Extra is not checked.
		/// </summary>
		internal override bool IsEmpty()
		{
			if (!m_Addr1.Equals(""))
				return true;
			if (!m_Addr2.Equals(""))
				return true;
			if (!m_Addr3.Equals(""))
				return true;
			if (!m_Addr4.Equals(""))
				return true;
			if (!m_Addr5.Equals(""))
				return true;
			if (!m_Note.Equals(""))
				return true;
			if (!m_City.Equals(""))
				return true;
			if (!m_State.Equals(""))
				return true;
			if (!m_PostalCode.Equals(""))
				return true;
			if (!m_Country.Equals(""))
				return true;
			if (this.nameSet)
				return true;
			if (defaultShipAddressSet)
				return true;
			return false;
		}
		
		/// <summary>
		/// Trims first, then accepts exactly 5 or 9 digits, or 10 characters with a hyphen at index
		/// 5 and digits elsewhere. For example " 12345 " passes after trimming, "12345 6789" fails
		/// at index 5, "1234" fails on length, and an empty code fails too.
		/// </summary>
		internal bool HasValidPostalCode()
		{
			// 44070 for five-digit
			// 44070-5555 for nine-digit
			int i = 0;
			System.String s = m_PostalCode.Trim();
			int x = s.Length;
			
			if (!(x == 5 || x == 9))
			{
				if (x == 10)
				{
					for (i = 0; i < 10; i++)
					{
						if (i == 5)
						{
							if (s[i] != '-')
								return false;
						}
						else
						{
							if (s[i] < '0' || s[i] > '9')
								return false;
						}
					}
				}
				else
					return false;
			}
			else
			{
				for (i = 0; i < x; i++)
				{
					if (s[i] < '0' || s[i] > '9')
						return false;
				}
			}
			return true;
		}
		
		internal bool HasRegion()
		{
			if (m_State.Length > 0)
				return true;
			return false;
		}
		
		/// <summary>
		/// Returns true straight away when OwnerAllowsEdit or Line3Allowed is true. Otherwise it
		/// needs one of Addr1 to Addr3, a non-empty city, a non-empty state, and a postal code that
		/// passes HasValidPostalCode.
		/// </summary>
		internal bool IsComplete()
		{
			if (base.OwnerAllowsEdit())
				return true;
			if (this.GetLine3Allowed())
				return true;
			return (!m_Addr1.Equals("") || !m_Addr2.Equals("") || !m_Addr3.Equals("")) && (m_City.Equals("") == false && HasRegion()) && HasValidPostalCode();
		}
		
		public System.String GetRef()
		{
			return null;
		}
		
		internal System.String WrapElement(System.String x, System.String v)
		{
			return WrapElementOptional(x, v, true);
		}
		
		/// <summary>
		/// An empty value is dropped only when force is false; with force true it still yields an
		/// empty pair such as &lt;City&gt;&lt;/City&gt;. Only the value is escaped, so the tag name
		/// must already be a valid XML name.
		/// </summary>
		internal System.String WrapElementOptional(System.String x, System.String v, bool force)
		{
			if (v.Length == 0 && !force)
				return "";
			return "<" + x + ">" + QbXmlRequest.EscapeXml(v) + "</" + x + ">";
		}

		/// <summary>
		/// With no owner every version check passes, so BuildBody then writes all version-gated
		/// elements such as Addr4, Addr5 and Note.
		/// </summary>
		internal bool IsVersionAtLeast(string version)
		{
			if (GetOwner() == null)
				return true;
			return GetOwner().IsVersionSupported(version);
		}

		/// <summary>
		/// Elements are appended in a fixed order: Name, Addr1 to Addr5, City, the state tag,
		/// PostalCode, Country, Note, DefaultShipTo. Empty Addr5 and Note are left out, while the
		/// other elements are written even when empty.
		/// </summary>
		internal System.String BuildBody()
		{
			System.String xtra = "";
			
			// The state element is named State unless the owner is below 7.0 and OwnerAllowsEdit
			// is true. In that case a QbxmlVersion starting with CA gives Province, an
			// unrestricted address gives County, and a restricted address may not carry a state at
			// all. The owner must be an AccountingConnection here, or the cast throws.
			System.String s1 = "State";
			if (!IsVersionAtLeast("7.0"))
			{
				if (base.OwnerAllowsEdit())
				{
					if (((AccountingConnection) GetOwner()).QbxmlVersion.StartsWith("CA"))
						s1 = "Province";
					else if (!IsRestricted)
						s1 = "County";
					else
					{
						if (m_State.Length > 0)
							throw new QbStatus(211, "Address state/county is not allowed in UK, AU, or OZ Employee addresses.");
					}
				}
			}
			if (IsVersionAtLeast("6.0") && GetLegacyFormat())
			{
				xtra += WrapElement("Addr1", m_Addr1);
				xtra += WrapElement("Addr2", m_Addr2);
				xtra += WrapElement("Addr3", m_Addr3);
				xtra += WrapElement("Addr4", m_Addr4);
				xtra += WrapElement("Addr5", m_Addr5);
				return xtra;
			}
			// This check comes before any element is written, so a restricted address with text in
			// Addr3 fails as a whole rather than silently losing the line.
			if (m_Addr3.Length > 0 && IsRestricted && !Line3Allowed)
				throw new QbStatus(211, "Address line 3 is not allowed for this operation.");
			if (this.nameSet)
			{
				xtra += WrapElement("Name", this.name);
			}
			xtra += WrapElement("Addr1", m_Addr1);
			xtra += WrapElement("Addr2", m_Addr2);
			// Addr3 to Addr5 are written only when the address is unrestricted or Line3Allowed is
			// set. Addr4 also needs version 2.0, and Addr5 needs version 6.0 and a non-empty
			// value.
			if (!(IsRestricted && !Line3Allowed))
			{
				xtra += WrapElement("Addr3", m_Addr3);
				if (IsVersionAtLeast("2.0"))
					xtra += WrapElement("Addr4", m_Addr4);
				if (IsVersionAtLeast("6.0"))
					xtra += WrapElementOptional("Addr5", m_Addr5, false);
			}
			xtra += WrapElement("City", m_City);
			xtra += WrapElement(s1, m_State);
			xtra += WrapElement("PostalCode", m_PostalCode);
			if (!IsRestricted)
			{
				xtra += WrapElement("Country", m_Country);
			}
			if (IsVersionAtLeast("6.0") && !IsRestricted)
			{
				xtra += WrapElementOptional("Note", m_Note, false);
			}
			
			if (this.defaultShipAddressSet)
			{
				xtra += WrapElement("DefaultShipTo", defaultShipAddress == true ? "true" : "false");
			}
			
			return xtra;
		}
		
		internal override System.String BuildXml()
		{
			return "<" + GetTagName() + ">" + BuildBody() + "</" + GetTagName() + ">";
		}

		/// <summary>
		/// Handles only the Name and DefaultShipTo keys. A query returns the current value and an
		/// assignment returns an empty string. A DefaultShipTo query returns "True" or "False", the
		/// .NET text of a bool, and any other key throws NativeException 202.
		/// </summary>
		public System.String ProcessConfig(System.String key)
		{
			ConnectorSettings ka = new ConnectorSettings(key);

			if (ka.IsNamed("Name"))
            {
				if (ka.IsQuery())
					return GetName();
				this.SetAddressName(ka.GetValue());
				return "";
            }
			if (ka.IsNamed("DefaultShipTo"))
            {
				if (ka.IsQuery())
					return "" + this.GetDefaultShipTo();
				this.SetDefaultShipTo(ka.GetBoolValue());
				return "";
			}

			throw new NativeException(202, "Unknown config property name.");
        }

		public void MarkClean()
        {
			this.MarkClean(true);
        }

        public void MarkClean(bool docallbacks)
        {
		}
	}
}
