/*
 * Holds a name fixed at construction and a value that can be replaced or extended; AppendValue
 * puts one space between existing non-empty text and the new text, so "a" then "b" gives "a b".
 */
using System;
using System.Drawing.Design;

namespace XmlEncryption
{
	/// <summary>
	///   A name paired with a value.
	/// </summary>
	internal sealed class NamedValue : MimeEntityBase
	{
		public NamedValue() : this("", "")
        {}
        private String name = "";
		private String value = "";

		public NamedValue(String s1, String s2) : base()
		{
			name = s1;
			value = s2;
		}

		public String GetName()
		{
			return name;
		}

		public void SetValue(String v)
		{
			value = v;
		}

		public String GetValue()
		{
			return value;
		}

		public void AppendValue(String v)
		{
			if (value.Length > 0)
			{
				value += " ";
			}
			value += v;
		}

		public bool MatchesName(String s)
		{
			return ByteArrayHelper.Ae(s, name);
		}
	}
}
