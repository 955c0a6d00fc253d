/*
 * Stores one attribute of a tree node: its local name, namespace URI, prefix and value. A string
 * argument to Equals matches the attribute by its qualified or local name. ToString renders the
 * attribute as name="value", switching to single quotes when the value holds a double quote.
 */
using System;

namespace ipw240P {
	internal sealed class XmlNodeAttribute : dxN {
		internal string Name;
		internal string Namespace;
		internal string Prefix;
		internal string Value;

		public XmlNodeAttribute(string name, string namespaceUri, string prefix, string value) {
			Name = name;
			Namespace = namespaceUri;
			Prefix = prefix;
			Value = value;
		}

		/// <summary>
		/// The parameterless form starts every field as an empty string, so the string methods
		/// below never see null.
		/// </summary>
		public XmlNodeAttribute() {
			Name = "";
			Namespace = "";
			Prefix = "";
			Value = "";
		}

		public string GetName() {
			return Name;
		}

		public string GetNamespace() {
			return Namespace;
		}

		public void SetNamespace(string namespaceUri) {
			Namespace = namespaceUri;
		}

		public string GetPrefix() {
			return Prefix;
		}

		public string GetValue() {
			return Value;
		}

		/// <summary>
		/// A name with a colon after its first character must equal Prefix:Name exactly, so "x:id"
		/// matches prefix "x" with name "id". A name without a colon is compared to the local name
		/// only, whatever the prefix. A leading colon counts as having no colon.
		/// </summary>
		public bool Matches(string name) {
			if (name.IndexOf(":", StringComparison.Ordinal) > 0) {
				return name.Equals(Prefix + ":" + Name);
			}
			else
				return name.Equals(Name);
		}

		/// <summary>
		/// Two attributes are equal when their namespace and local name agree. Prefix and value are
		/// ignored, so p:id="1" equals q:id="2" when both p and q map to the same URI.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is string) {
				return Matches((string)obj);
			}
			else if (obj is XmlNodeAttribute) {
				XmlNodeAttribute other = (XmlNodeAttribute)obj;
				return Namespace.Equals(other.Namespace) && Name.Equals(other.Name);
			}
			else {
				return base.Equals(obj);
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			dSr builder = new dSr();
			if (Prefix.Length > 0) {
				builder.CL(Prefix + ":");
			}
			// Prefix "p", name "id" and value 1 give p:id="1". A value such as a"b gives id='a"b'.
			// The value is not escaped, so a value holding both quote kinds is written as it is.
			char quote = (Value.IndexOf("\"", StringComparison.Ordinal) >= 0) ? '\'' : '"';
			builder.CL(Name + "=" + quote + Value + quote);
			return builder.Y();
		}

		public override object Clone() {
			return this.MemberwiseClone();
		}
	}
}
