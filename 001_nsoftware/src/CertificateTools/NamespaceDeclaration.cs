/*
 * Holds one namespace binding, a prefix and a URI, plus a flag recording whether it has been
 * declared. Equals against a string compares that string with the URI, and ToString writes the
 * binding as an xmlns attribute. ElementNode.LookupNamespaceUri reads the prefix and URI of these
 * objects from its namespace list.
 */
using System;
using Asn1Support;
namespace CertificateTools
{
	internal class NamespaceDeclaration : CloneableBase
	{
		private string _namespaceUri;

		private string _prefix;

		private bool _declared;

		public NamespaceDeclaration()
			: this("", "")
		{
		}

		public NamespaceDeclaration(string namespaceUri, string prefix)
		{
			_namespaceUri = namespaceUri;
			_prefix = prefix;
		}

		public string GetNamespaceUri()
		{
			return _namespaceUri;
		}

		public string GetPrefix()
		{
			return _prefix;
		}

		public bool IsDeclared()
		{
			return _declared;
		}

		public void SetNamespaceUri(string value)
		{
			_namespaceUri = value;
		}

		public void SetPrefix(string value)
		{
			_prefix = value;
		}

		public void SetDeclared(bool value)
		{
			_declared = value;
		}

		public override bool Equals(object value)
		{
			// Both string branches come down to comparing the text with the URI, since the same
			// prefix is put in front of each side; other objects fall back to the base
			// implementation.
			if (value is string)
			{
				string text = (string)value;
				if (text.IndexOf(":", StringComparison.Ordinal) > 0)
				{
					return (_prefix + ":" + text).Equals(_prefix + ":" + _namespaceUri);
				}
				return text.Equals(_namespaceUri);
			}
			return base.Equals(value);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			TextBuffer buffer = new TextBuffer();
			buffer.AppendString("xmlns");
			// A prefix of "xmlns" writes a default declaration such as xmlns="urn:x", while prefix
			// a gives xmlns:a="urn:x".
			if (!_prefix.Equals("xmlns"))
			{
				buffer.AppendString(":" + _prefix);
			}
			buffer.AppendString("=\"" + _namespaceUri + "\"");
			return buffer.ToText();
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}

		public bool MatchesNamespace(string namespaceUri)
		{
			return StringUtil.AreEqual(_namespaceUri, namespaceUri);
		}
	}
}
