/*
 * Stores one namespace binding, a URI with its prefix, plus a mark flag that callers can set and
 * read. It can be compared against a plain string, and it renders itself as an xmlns attribute for
 * output.
 */
using System;

namespace ipw240P {
	internal sealed class XmlNamespaceDecl : dxN {
		private string uri;
		private string prefix;
		private bool marked;

		public XmlNamespaceDecl() : this("", "") {
		}

		public XmlNamespaceDecl(string namespaceUri, string namespacePrefix) {
			uri = namespaceUri;
			prefix = namespacePrefix;
		}

		public string GetUri() {
			return uri;
		}

		public string GetPrefix() {
			return prefix;
		}

		public bool IsMarked() {
			return marked;
		}

		public void SetUri(string value) {
			uri = value;
		}

		public void SetPrefix(string value) {
			prefix = value;
		}

		public void SetMarked(bool value) {
			marked = value;
		}

		/// <summary>
		/// A string argument is compared with the stored URI in both branches, so "a:b" equals this
		/// declaration only when the URI is "a:b". Any other argument uses the base comparison.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is string) {
				string value = (string)obj;
				if (value.IndexOf(":", StringComparison.Ordinal) > 0) {
					return (prefix + ":" + value).Equals(prefix + ":" + uri);
				}
				else
					return value.Equals(uri);
			}
			else {
				return base.Equals(obj);
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// A prefix of "xmlns" gives the default form xmlns="uri". Otherwise the prefix is added,
		/// so prefix "a" with URI "u" gives xmlns:a="u". The URI is written as it stands.
		/// </summary>
		public override string ToString() {
			dSr builder = new dSr();
			builder.CL("xmlns");
			if (!prefix.Equals("xmlns")) {
				builder.CL(":" + prefix);
			}
			builder.CL("=\"" + uri + "\"");
			return builder.Y();
		}

		/// <summary>
		/// The field-by-field copy is independent because every field is an immutable string or a
		/// bool.
		/// </summary>
		public override object Clone() {
			return this.MemberwiseClone();
		}

		public bool UriMatches(string value) {
			return dxa.sF(uri, value);
		}
	}
}
