/*
 * Holds one cookie's name, value and its expires, domain, path and secure attributes, either built
 * by the constructors or read from header text by Parse. Parse splits the text into name/value
 * pairs, takes the first pair as the cookie itself and looks the attributes up by name. Equality
 * against a string matches the name alone, and against another Cookie matches name, domain and
 * path, ignoring value and expires.
 */
using System;
using Asn1Support;

namespace CertificateTools
{
	internal class Cookie : CloneableBase
	{
		// class variables:
		private string domain;	// "domain" attribute
		private string expires;	// "expires" attribute
		private string name;	// name of the cookie
		private string path;	// "path" attribute
		private bool   secure;	// if true, the secure attribute was set
		private string value;  // value of the cookie
		private bool   isDefault = false;	// false when the cookie was parsed from a header
		/* END Class Variables */

		/* BEGIN Method Implementation */
		public static Cookie Parse(string e)
		{
			ObjectList headers = NameValuePair.Parse(e);
			// Input that yields no pairs gives null rather than an empty cookie, so callers must
			// check the result.
			if (headers.Count > 0)
			{
				NameValuePair first		= (NameValuePair)(headers[0]);
				string cookieName		= first.GetPairName();
				string cookieValue		= first.GetPairValue();
				string cookieExpires	= NameValuePair.FindValue(headers, "expires");
				string cookieDomain		= NameValuePair.FindValue(headers, "domain");
				string cookiePath		= NameValuePair.FindValue(headers, "path");
				// Secure is a flag attribute: only its presence is tested, and any value it
				// carries is ignored.
				bool   cookieSecure		= NameValuePair.ContainsName(headers, "secure");

				return new Cookie(cookieName, cookieValue, cookieExpires, cookieDomain, cookiePath, cookieSecure, false);
			}
			return null;
		}

		/// <summary>
		/// The shorter constructors fill every unset attribute with an empty string rather than
		/// null, so Equals compares them as strings, and they mark the cookie as default.
		/// </summary>
		public Cookie() : this("", "", "", "", "", false, true)
		{
		}

		public Cookie( string name, string value) : this(name, value, "", "", "", false, true)
		{
		}

		public Cookie( string name, string value, string expires, string domain, string path, bool secure, bool isDefault)
		{
			this.name = name;
			this.value = value;
			this.expires = expires;
			this.domain = domain;
			this.path = path;
			this.secure = secure;
			this.isDefault = isDefault;
			return;
		}
		/* END Method Implementation */

		/* BEGIN Class Methods */
		public string GetName()
		{
			return name;
		}
		public string GetValue()
		{
			return value;
		}
		public string GetExpires()
		{
			return expires;
		}
		public string GetDomain()
		{
			return domain;
		}
		public string GetPath()
		{
			return path;
		}
		public bool IsSecure()
		{
			return secure;
		}
		public void SetName(string e)
		{
			name = e;
			return;
		}
		public void SetValue(string e)
		{
			value = e;
			return;
		}
		public bool IsDefault()
		{
			return isDefault;
		}
		/* END Class Methods */

		/* BEGIN Overrides */
		public override bool Equals( object e)
		{
			if (e is string)
			{
				return name.Equals((string)e);
			}
			if (e is Cookie)
			{
				Cookie other = (Cookie)e;
				return name.Equals(other.name) && domain.Equals(other.domain) && path.Equals(other.path);
			}
			return base.Equals(e);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + "=" + value;
		}

		public override object Clone()
		{
			// A shallow copy is enough here because every field is a string or a bool.
			return base.MemberwiseClone();
		}
		/* END Overrides */
	}
}
