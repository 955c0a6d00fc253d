/*
 * Converts one SAML attribute element to and from a flat record holding a name, a name format, a
 * friendly name and a text block of values. AssignNative reads a native element and writes each of
 * its values as a "ContentType=...;Value=..." line, joining the lines with CRLF. If the element is
 * an encrypted attribute, AssignNative decrypts it in place before reading it. ExportNative
 * reverses this and adds one native value per line. A line that does not parse becomes an
 * xs:string value holding the raw line. Clone and Assign copy the five fields between records.
 */
using System;

using SBXMLSAMLCore;

namespace App.Items
{
	public class AttributeRecord : CryptoKeyBase
	{
		/// <summary>
		/// Starts at -1 from the constructor. Assign copies it, but AssignNative and ExportNative
		/// neither read nor set it.
		/// </summary>
		protected internal int position;

		protected internal string friendlyName;

		protected internal string valueText;

		protected internal string nameFormat;

		protected internal string name;

		public override CryptoKeyBase Clone()
		{
			AttributeRecord copy = new AttributeRecord();
			copy.Assign(this);
			return copy;
		}

		public override void Assign(CryptoKeyBase a)
		{
			if (!(a is AttributeRecord))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			AttributeRecord source = a as AttributeRecord;
			position = source.Position;
			friendlyName = source.FriendlyName;
			valueText = source.ValueText;
			nameFormat = source.NameFormat;
			name = source.Name;
		}

		public void AssignNative(TElSAMLAttributeElement Source, TElSAMLSecurityHandler Handler)
		{
			if (!(Source is TElSAMLAttributeElement))
			{
				ApiHelper.RaiseInvalidTypeError();
			}
			// An encrypted attribute gets the handler and is decrypted first, so the reads below
			// see its decrypted names and values.
			TElSAMLEncryptedAttributeElement encrypted = Source as TElSAMLEncryptedAttributeElement;
			if (encrypted != null)
			{
				encrypted.EncryptedElement.Handler = Handler;
				encrypted.Decrypt();
			}
			friendlyName = Source.FriendlyName;
			nameFormat = Source.NameFormat;
			name = Source.Name;
			// The value text is rebuilt from empty on each call, so values from an earlier
			// assignment do not pile up.
			valueText = ApiHelper.EmptyString();
			int count = Source.ValueCount;
			for (int i = 0; i < count; i++)
			{
				TElSAMLAttributeValue value = Source[i];
				// Example: the values (xs:string, "a") and (xs:int, "5") give
				// "ContentType=xs:string;Value=a\r\nContentType=xs:int;Value=5". CRLF goes only
				// between lines, never after the last one.
				valueText = valueText + "ContentType=" + value.ContentType + ";Value=" + value.Value;
				if (i < Source.ValueCount - 1)
				{
					valueText += "\r\n";
				}
			}
		}

		public void ExportNative(TElSAMLAttributeElement Dest, TElSAMLSecurityHandler Handler)
		{
			string[] parts = null;
			Dest.FriendlyName = friendlyName;
			Dest.NameFormat = nameFormat;
			Dest.Name = name;
			// When SplitLines gives null, the three names are still written to Dest but no values
			// are added.
			string[] lines = BindingConverter.SplitLines(valueText);
			if (lines == null)
			{
				return;
			}
			for (int i = 0; i < lines.Length; i++)
			{
				// The value is added before parsing so that the catch block can remove it again if
				// anything below throws.
				int index = Dest.AddValue();
				try
				{
					bool parsed = true;
					// The line is split at its first semicolon only. Everything after it,
					// including further semicolons, goes into the second part.
					int separator = ApiHelper.StringIndexOf(lines[i], ";");
					if (separator >= ApiHelper.StringStartOffset())
					{
						parts = ApiHelper.SetLength(parts, 2);
						parts[0] = ApiHelper.StringCopy(lines[i], ApiHelper.StringStartOffset(), separator - ApiHelper.StringStartOffset());
						parts[1] = ApiHelper.StringCopyFrom(lines[i], separator + 1);
					}
					else
					{
						parsed = false;
					}
					if (parsed)
					{
						// Both halves must be a recognised key=value pair, in either order. If
						// only one half parses, the fallback below overwrites what that half had
						// set.
						parsed = ApplyValuePart(Dest[index], parts[0]) && ApplyValuePart(Dest[index], parts[1]);
					}
					if (!parsed)
					{
						// Example: "hello" has no semicolon, so it becomes ContentType xs:string
						// with Value "hello".
						Dest[index].ContentType = "xs:string";
						Dest[index].Value = lines[i];
					}
				}
				catch (Exception)
				{
					Dest.RemoveValue(index);
					throw;
				}
			}
		}

		/// <summary>
		/// Splits one part at its first equals sign and compares the key case-insensitively with
		/// contenttype and value. It returns false, leaving the value untouched, when there is no
		/// equals sign or the key is anything else. Example: "CONTENTTYPE=xs:int" sets ContentType
		/// to xs:int.
		/// </summary>
		private static bool ApplyValuePart(TElSAMLAttributeValue value, string part)
		{
			string[] pair = null;
			int equals = ApiHelper.StringIndexOf(part, "=");
			if (equals >= ApiHelper.StringStartOffset())
			{
				pair = ApiHelper.SetLength(pair, 2);
				pair[0] = ApiHelper.StringCopy(part, ApiHelper.StringStartOffset(), equals - ApiHelper.StringStartOffset());
				pair[1] = ApiHelper.StringCopyFrom(part, equals + 1);
			}
			if (pair == null || pair.Length != 2)
			{
				return false;
			}
			string key = SBStrUtils.__Global.StringToLower(pair[0]);
			if (SBStrUtils.__Global.StringEquals("contenttype", key))
			{
				value.ContentType = pair[1];
			}
			else if (SBStrUtils.__Global.StringEquals("value", key))
			{
				value.Value = pair[1];
			}
			else
			{
				return false;
			}
			return true;
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int a)
		{
			position = a;
		}

		public string GetFriendlyName()
		{
			return friendlyName;
		}

		public void SetFriendlyName(string a)
		{
			friendlyName = a;
		}

		public string GetValueText()
		{
			return valueText;
		}

		public void SetValueText(string a)
		{
			valueText = a;
		}

		public string GetNameFormat()
		{
			return nameFormat;
		}

		public void SetNameFormat(string a)
		{
			nameFormat = a;
		}

		public string GetName()
		{
			return name;
		}

		public void SetName(string a)
		{
			name = a;
		}

		public AttributeRecord()
		{
			position = -1;
			friendlyName = "";
			valueText = "";
			nameFormat = "";
			name = "";
		}

		public override void ResetState()
		{
			base.ResetState();
		}

		public int Position
		{
			get
			{
				return GetPosition();
			}
			set
			{
				SetPosition(value);
			}
		}

		public string FriendlyName
		{
			get
			{
				return GetFriendlyName();
			}
			set
			{
				SetFriendlyName(value);
			}
		}

		public string ValueText
		{
			get
			{
				return GetValueText();
			}
			set
			{
				SetValueText(value);
			}
		}

		public string NameFormat
		{
			get
			{
				return GetNameFormat();
			}
			set
			{
				SetNameFormat(value);
			}
		}

		public string Name
		{
			get
			{
				return GetName();
			}
			set
			{
				SetName(value);
			}
		}
	}
}
