/*
 * Holds an XML namespace as a name and prefix pair, compares it with plain strings by name, writes
 * it as an attribute-style fragment, and copies it shallowly.
 */
namespace ipc220B {
	using System;
	using System.Xml.Schema;
	using System.Net.Sockets;

	internal sealed class XmlNamespace : jEf
	{
		string name;
		string prefix;

		/// <summary>
		/// Empty strings rather than null keep the prefix checks in ToString from throwing.
		/// </summary>
		public XmlNamespace()
			: this("", "")
		{
		}

		public XmlNamespace(string Name, string Prefix)
		{
			name = Name;
			prefix = Prefix;
		}

		public string GetName(){ return name; }

		public string GetPrefix(){ return prefix; }

		public override bool Equals(object o)
		{
			if (o is string)
			{
				string s = (string)o;

				// Both branches end up comparing the string with name, ordinally and
				// case-sensitively.
				if (s.IndexOf(":", System.StringComparison.Ordinal) > 0)
				{
					return (prefix + ":" + s).Equals(prefix + ":" + name);
				}
				else return s.Equals(name);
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

		public override string ToString()
		{
			QEk builder = new QEk();

			builder.DD("");

			// A prefix of exactly xmlns gets no colon segment; any other prefix, even an empty
			// one, is written after a colon.
			if (!prefix.Equals("xmlns"))
			{
				builder.DD(":" + prefix);
			}

			builder.DD("=\"" + name + "\"");
			return builder.N();
		}

		public override System.Object Clone()
		{
			return this.MemberwiseClone();
		}
	}

}
