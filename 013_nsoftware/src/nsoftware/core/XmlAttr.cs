/*
 * Holds one XML attribute's local name, namespace URI, prefix and value, matches it against a
 * qualified name string or another attribute, and renders it as name=value text.
 */
namespace nsoftware.core
{
    using System;

    internal class XmlAttr : XmlObject
    {
        internal string name;
        internal string namespaceUri;
        internal string prefix;
        internal string value;

        public XmlAttr(string name, string namespaceUri, string prefix, string value)
        {
            this.name = name;
            this.namespaceUri = namespaceUri;
            this.prefix = prefix;
            this.value = value;
        }

        /// <summary>
        /// Empty strings rather than nulls let Matches, Equals and ToString use the fields
        /// directly.
        /// </summary>
        public XmlAttr()
        {
            this.name = "";
            this.namespaceUri = "";
            this.prefix = "";
            this.value = "";
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetNamespaceUri()
        {
            return this.namespaceUri;
        }

        public string GetPrefix()
        {
            return this.prefix;
        }

        public string GetValue()
        {
            return this.value;
        }

        public bool Matches(string qualifiedName)
        {
            // A colon past the first character means a prefixed name; with prefix "a" and name
            // "id", "a:id" and "id" match but "b:id" does not.
            if (qualifiedName.IndexOf(":") > 0)
            {
                return qualifiedName.Equals(this.prefix + ":" + this.name);
            }
            return qualifiedName.Equals(this.name);
        }

        public override bool Equals(object o)
        {
            if (o is string)
            {
                return this.Matches((string) o);
            }
            if (o is XmlAttr)
            {
                XmlAttr other = (XmlAttr) o;
                // Prefix and value are ignored, so attributes with the same namespace URI and
                // local name are equal even when their prefixes differ.
                return (this.namespaceUri.Equals(other.namespaceUri) && this.name.Equals(other.name));
            }
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            j2cs.StringBuffer buffer = new j2cs.StringBuffer();
            if (this.prefix.Length > 0)
            {
                buffer.Append(this.prefix + ":");
            }
            // A value containing a double quote is wrapped in single quotes, so say "x" prints as
            // 'say "x"'.
            char ch = (this.value.IndexOf("\"") >= 0) ? '\'' : '"';
            buffer.Append(this.name + "=" + ch + this.value + ch);
            return buffer.ToString();
        }

        public override object Clone()
        {
            // Shallow copy.
            return base.MemberwiseClone();
        }
    }
}
