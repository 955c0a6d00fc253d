/*
 * Holds one namespace declaration: a URI, its prefix and a used flag. Tree nodes search these
 * declarations when they resolve prefixes, and each one can be compared directly with a URI string
 * or rendered as an xmlns attribute.
 */
using System;
using nsoftware.System.IO;
namespace ipw240P 
{
    internal sealed class XmlNamespaceDeclaration : euQ {
        private String uri;
        private String prefix;
        private bool used = false;
        public XmlNamespaceDeclaration() : this("", "") {
        }
        public XmlNamespaceDeclaration(String uri, String prefix) {
            this.uri = uri;
            this.prefix = prefix;
        }
        public String GetUri()
        {
            return this.uri;
        }
        public String GetPrefix()
        {
            return prefix;
        }
        public bool IsUsed()
        {
            return used;
        }
        public void SetUri(String value)
        {
            this.uri = value;
        }
        public void SetPrefix(String value)
        {
            prefix = value;
        }
        public void SetUsed(bool value)
        {
            used = value;
        }
        /// <summary>
        /// A string argument is compared ordinally with the URI. When the string has a colon after
        /// its first character, the prefix plus ':' is put in front of both sides before comparing.
        /// </summary>
        public override bool Equals(Object obj) {
            if (obj is String) {
                String other = (String) obj;
                if (other.IndexOf(":", StringComparison.Ordinal) > 0) {
                    return (prefix + ":" + other).Equals(prefix + ":" + this.uri);
                }
                return other.Equals(this.uri);
            } else {
                return base.Equals(obj);
            }
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        /// <summary>
        /// The pieces handed to the builder are "xmlns", then ':' plus the prefix unless the prefix
        /// is exactly "xmlns", then ="uri". The default constructor's empty prefix still
        /// contributes the ':' piece.
        /// </summary>
        public override String ToString() {
            eaT builder = new eaT();
            builder.aj("xmlns");
            if (!prefix.Equals("xmlns")) {
                builder.aj(":" + prefix);
            }
            builder.aj("=\"" + this.uri + "\"");
            return builder.Y();
        }
        public override Object Clone() {
            return MemberwiseClone();
        }
        public bool UriMatches(String value)
        {
            return euT.JJ(this.uri, value);
        }
    }
}
