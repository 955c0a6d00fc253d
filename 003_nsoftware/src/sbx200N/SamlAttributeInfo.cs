/*
 * Holds one SAML attribute as flat fields and moves it to and from a TElSAMLAttributeElement. The
 * fields are name, name format, friendly name and a text block of values. LoadFromAttribute first
 * decrypts an encrypted attribute through the given handler. It then writes each value as a
 * "ContentType=...;Value=..." line ending in CRLF. SaveToAttribute parses that same text back and
 * adds one attribute value per line, so text edited between the two calls must keep this format.
 * tG copies every field from another instance, including index, which neither load nor save
 * touches.
 */
using System;
using SBXMLSAMLCore;

namespace sbx200N
{
	public class SamlAttributeInfo : Dy
	{
		/// <summary>
		/// Starts at -1 in the constructor; LoadFromAttribute and SaveToAttribute leave it
		/// unchanged.
		/// </summary>
		protected internal int index;
		protected internal string friendlyName;
		/// <summary>
		/// Text block with one "ContentType=...;Value=..." line per attribute value, e.g. two
		/// values give "ContentType=a;Value=x\r\nContentType=b;Value=y\r\n".
		/// </summary>
		protected internal string values;
		protected internal string nameFormat;
		protected internal string name;
		
		public override Dy oG()
		{
			return new SamlAttributeInfo();
		}
		
		public override void tG(Dy source)
		{
			// Every field is read through the source's accessor methods, so source is expected to
			// be a SamlAttributeInfo; Di.D() is called when it is not.
			if (!(source is SamlAttributeInfo))
				Di.D();
			this.index = (source as SamlAttributeInfo).IndexProperty();
			friendlyName = (source as SamlAttributeInfo).FriendlyNameProperty();
			values = (source as SamlAttributeInfo).ValuesProperty();
			nameFormat = (source as SamlAttributeInfo).NameFormatProperty();
			name = (source as SamlAttributeInfo).NameProperty();
		}
		
		public void LoadFromAttribute(SBXMLSAMLCore.TElSAMLAttributeElement attribute, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			if (!(attribute is SBXMLSAMLCore.TElSAMLAttributeElement))
				Di.D();
			// For an encrypted attribute, the caller's handler is attached to the encrypted
			// element and Decrypt is called before any name or value is read below.
			if (attribute is SBXMLSAMLCore.TElSAMLEncryptedAttributeElement)
			{
				(attribute as SBXMLSAMLCore.TElSAMLEncryptedAttributeElement).EncryptedElement.Handler = handler;
				(attribute as SBXMLSAMLCore.TElSAMLEncryptedAttributeElement).Decrypt();
			}
			friendlyName = attribute.FriendlyName;
			nameFormat = attribute.NameFormat;
			name = attribute.Name;
			// values starts over from Di.q(), and one line is then appended per value.
			values = Di.q();
			// The loop runs once per value index: upper is raised past the last index and the
			// do-while stops when i reaches it. ValueCount 3 gives i = 0, 1, 2, and ValueCount 0
			// skips the loop.
			int upper = attribute.ValueCount - 1;
			int i = 0;
			if (i <= upper)
			{
				upper++;
				do
				{
					SBXMLSAMLCore.TElSAMLAttributeValue value = attribute[i];
					values = values + "ContentType=" + value.ContentType + ";" + "Value=" + value.Value + "\r\n";
					i++;
				}
				while(i != upper);
			}
		}
		
		public void SaveToAttribute(SBXMLSAMLCore.TElSAMLAttributeElement attribute, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			attribute.FriendlyName = friendlyName;
			attribute.NameFormat = nameFormat;
			attribute.Name = name;
			// Each element of vrf.sQ(values) is handled as one value line; a null array counts as
			// zero lines, so nothing is added.
			string[] lines = vrf.sQ(values);
			int upper = ((lines == null ? 0 : lines.Length)) - 1;
			int i = 0;
			if (i <= upper)
			{
				upper++;
				do
				{
					// The value slot is added before parsing so its fields can be set by index;
					// the catch below removes it again if the line is rejected.
					int valueIndex = attribute.AddValue();
					try
					{
						// A line must give exactly two ';' parts, each with exactly two '=' parts.
						// Keys are lowercased before they are matched against "contenttype" or
						// "value", so "Value=x;ContentType=a" is accepted in either order. Any
						// other key throws DT 1048580.
						string[] parts = Di.V(lines[i], ';', true);
						if ((parts == null ? 0 : parts.Length) != 2)
							throw new DT(1048580, "Invalid value");
						string[] pair = Di.V(parts[0], '=', true);
						if ((pair == null ? 0 : pair.Length) != 2)
							throw new DT(1048580, "Invalid value");
						if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
							attribute[valueIndex].ContentType = pair[1];
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
							attribute[valueIndex].Value = pair[1];
						else
							throw new DT(1048580, "Invalid value");
						pair = Di.V(parts[1], '=', true);
						if ((pair == null ? 0 : pair.Length) != 2)
							throw new DT(1048580, "Invalid value");
						if (SBStrUtils.__Global.StringEquals("contenttype", SBStrUtils.__Global.StringToLower(pair[0])))
							attribute[valueIndex].ContentType = pair[1];
						else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
							attribute[valueIndex].Value = pair[1];
						else
							throw new DT(1048580, "Invalid value");
					}
					catch (Exception)
					{
						// Only the slot for the failing line is removed before rethrowing; values
						// added for earlier lines stay on the attribute.
						attribute.RemoveValue(valueIndex);
						throw;
					}
					i++;
				}
				while(i != upper);
			}
		}
		
		public int GetIndex()
		{
			return this.index;
		}
		
		public void SetIndex(int value)
		{
			index = value;
		}
		
		public string GetFriendlyName()
		{
			return friendlyName;
		}
		
		public void SetFriendlyName(string value)
		{
			friendlyName = value;
		}
		
		public string GetValues()
		{
			return values;
		}
		
		public void SetValues(string value)
		{
			values = value;
		}
		
		public string GetNameFormat()
		{
			return nameFormat;
		}
		
		public void SetNameFormat(string value)
		{
			nameFormat = value;
		}
		
		public string GetName()
		{
			return name;
		}
		
		public void SetName(string value)
		{
			name = value;
		}
		
		public SamlAttributeInfo()
		{
			this.index = (-1);
			friendlyName = "";
			values = "";
			nameFormat = "";
			name = "";
		}
		
		public override void oh()
		{
			base.oh();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int IndexProperty()
		{
			SamlAttributeInfo tthis = this;
			return tthis.GetIndex();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIndexProperty(int value)
		{
			SamlAttributeInfo tthis = this;
			tthis.SetIndex(value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string FriendlyNameProperty()
		{
			SamlAttributeInfo tthis = this;
			return tthis.GetFriendlyName();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string ValuesProperty()
		{
			SamlAttributeInfo tthis = this;
			return tthis.GetValues();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string NameFormatProperty()
		{
			SamlAttributeInfo tthis = this;
			return tthis.GetNameFormat();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string NameProperty()
		{
			SamlAttributeInfo tthis = this;
			return tthis.GetName();
		}
	}
}
