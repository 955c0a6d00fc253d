/*
 * Holds one XML attribute's name, value, prefix and raw data, and matches it against a tag string
 * or another attribute; ToString writes the prefixed name with the data field rather than the
 * value.
 */
namespace ipw240T
{
  using System;

	// An attribute in an XML element.
	internal sealed class XmlAttr : XmlItem
	{
	  internal string name;
    internal string value;
    internal string prefix;
		internal string data;

		public XmlAttr(string name, string value, string prefix, string data)
		{
			this.name = name;
			this.value = value;
			this.prefix = prefix;
			this.data = data;
		}

		public XmlAttr()
		{
			this.name = "";
			this.value = "";
			this.prefix = "";
			this.data = "";
		}

	  public string GetName()
		{
			return name;
		}
		public string GetValue()
		{
			return value;
		}
	  public void SetValue(string value)
	  {
      this.value = value;
		}
    public string GetPrefix()
    {
      return prefix;
    }
		public string GetData()
		{
			return data;
		}

		public bool Matches(string tag)
		{
			// A colon after the first character marks a prefixed tag, compared with prefix:name;
			// otherwise only the bare name is compared, so "x:id" matches prefix "x" and name
			// "id".
			if (tag.IndexOf(":", StringComparison.Ordinal) > 0)
			{
				return tag.Equals(prefix + ":" + name);
			}
			return tag.Equals(name);
		}
		public override bool Equals(object o)
		{
      if (o is string)
			{
				return Matches((string)o);
			}
			else if (o is XmlAttr)
			{
        XmlAttr obj = (XmlAttr)o;
				// Attributes compare by value and name only; prefix and data are ignored.
				return value.Equals(obj.value) && name.Equals(obj.name);
			}
			else
			{
				return base.Equals(o);
			}
		}
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
		public override String ToString()
		{
      TextBuilder stringBuffer = new TextBuilder();
		  if (prefix.Length > 0)
			{
				stringBuffer.Append(prefix + ":");
			}
		  // Double quotes are used unless data already holds one, so data a"b gives name='a"b'.
		  char quoteString = data.IndexOf("\"", StringComparison.Ordinal) >= 0 ? '\'' : '"';
		  stringBuffer.Append(name + "=" + quoteString + data + quoteString);
			return stringBuffer.GetText();
		}
    public override object Clone()
		{
      return MemberwiseClone();
		}
	}
}
