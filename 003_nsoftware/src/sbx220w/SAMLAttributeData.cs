/*
 * Holds one SAML attribute as plain strings and converts it to and from a SAML attribute element.
 * LoadFromElement decrypts an encrypted attribute through the given handler, then flattens every
 * value into one text block of "ContentType=...;Value=..." lines. SaveToElement parses such a
 * block back, adding one element value per line. ko copies all five fields from another instance,
 * and Lj creates a blank one.
 */
using System;

namespace sbx220w
{
	public class SAMLAttributeData : zs
	{
		/// <summary>
		/// Starts at -1 from the constructor. It is the only field with a settable property; the
		/// others change only through their Set methods or ko.
		/// </summary>
		protected internal int index;
		protected internal string friendlyName;
		protected internal string values;
		protected internal string nameFormat;
		protected internal string name;

		public override zs Lj()
		{
			return new SAMLAttributeData();
		}

		public override void ko(zs source)
		{
			if (!(source is SAMLAttributeData)) zE.Y();
			SAMLAttributeData other = source as SAMLAttributeData;
			this.index = other.Index;
			friendlyName = other.FriendlyName;
			values = other.Values;
			nameFormat = other.NameFormat;
			name = other.Name;
		}

		public void LoadFromElement(SBXMLSAMLCore.TElSAMLAttributeElement element, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			// The parameter already has this type, so the is test fails only when element is null.
			if (!(element is SBXMLSAMLCore.TElSAMLAttributeElement)) zE.Y();
			SBXMLSAMLCore.TElSAMLEncryptedAttributeElement encrypted = element as SBXMLSAMLCore.TElSAMLEncryptedAttributeElement;
			// Decryption runs before the names and values are read, so those reads see the
			// decrypted attribute rather than the encrypted wrapper.
			if (encrypted != null)
			{
				encrypted.EncryptedElement.Handler = handler;
				encrypted.Decrypt();
			}
			friendlyName = element.FriendlyName;
			nameFormat = element.NameFormat;
			name = element.Name;
			values = zE.f();
			// Example: values (xs:string, "a") and (xs:int, "5") give
			// "ContentType=xs:string;Value=a\r\nContentType=xs:int;Value=5\r\n".
			for (int r = 0; r < element.ValueCount; r++)
			{
				SBXMLSAMLCore.TElSAMLAttributeValue value = element[r];
				values = values + "ContentType=" + value.ContentType + ";" + "Value=" + value.Value + "\r\n";
			}
		}

		public void SaveToElement(SBXMLSAMLCore.TElSAMLAttributeElement element, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			string[] parts = null;
			element.FriendlyName = friendlyName;
			element.NameFormat = nameFormat;
			element.Name = name;
			string[] lines = Qar.Ir(values);
			// A null result from Qar.Ir counts as zero lines, so no values are added.
			int lineCount = lines != null ? lines.Length : 0;
			for (int r = 0; r < lineCount; r++)
			{
				int valueIndex = element.AddValue();
				try
				{
					// Each piece must be a key=value pair keyed ContentType or Value. If the
					// separator test fails or either piece is refused, the whole line is stored as
					// the value with type xs:string. Example: "ContentType=xs:int;Value=5" sets
					// both fields, while "hello" becomes Value "hello" of type xs:string.
					bool parsed = true;
					int separator = zE.E(lines[r], ";");
					if (separator >= zE.S())
					{
						parts = zE.l(parts, 2);
						parts[0] = zE.M(lines[r], zE.S(), separator - zE.S());
						parts[1] = zE.O(lines[r], separator + 1);
					}
					else parsed = false;
					if (parsed) parsed = AssignPair(element, valueIndex, parts[0]);
					if (parsed) parsed = AssignPair(element, valueIndex, parts[1]);
					// An accepted first piece may already have set ContentType, and this fallback
					// overwrites it, so a partly valid line never keeps only half its pairs.
					if (!parsed)
					{
						element[valueIndex].ContentType = "xs:string";
						element[valueIndex].Value = lines[r];
					}
				}
				catch (Exception)
				{
					// The value added for this line is removed before rethrowing. Values from
					// earlier lines stay, but no half-filled one remains.
					element.RemoveValue(valueIndex);
					throw;
				}
			}
		}

		private static bool AssignPair(SBXMLSAMLCore.TElSAMLAttributeElement element, int valueIndex, string text)
		{
			string[] pair = zE.o(text, '=', true);
			int pairLength = pair != null ? pair.Length : 0;
			// Text that does not yield exactly two pieces is refused. So is any key other than the
			// two known ones; both are matched after lowering, so "ContentType" and "contenttype"
			// are treated alike.
			if (pairLength != 2) return false;
			string key = SBStrUtils.__Global.StringToLower(pair[0]);
			if (SBStrUtils.__Global.StringEquals("contenttype", key))
				element[valueIndex].ContentType = pair[1];
			else if (SBStrUtils.__Global.StringEquals("value", key))
				element[valueIndex].Value = pair[1];
			else
				return false;
			return true;
		}

		public int GetIndex()
		{
			return this.index;
		}

		public void SetIndex(int value)
		{
			this.index = value;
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

		public SAMLAttributeData()
		{
			this.index = -1;
			friendlyName = "";
			values = "";
			nameFormat = "";
			name = "";
		}

		public override void Lu()
		{
			base.Lu();
		}

		public int Index
		{
			get { return GetIndex(); }
			set { SetIndex(value); }
		}

		public string FriendlyName
		{
			get { return GetFriendlyName(); }
		}

		public string Values
		{
			get { return GetValues(); }
		}

		public string NameFormat
		{
			get { return GetNameFormat(); }
		}

		public string Name
		{
			get { return GetName(); }
		}
	}

}
