/*
 * Holds one cookie's name, value, expiry, domain, path and secure flag, built either from a header
 * string by Parse or directly by the constructors. Fields are set only at construction and read
 * through getters, while equality compares the identifying fields and ToString gives the
 * name=value pair.
 */
using System;

namespace ipc220B
{
    internal sealed class Cookie : jEf
    {
        private string domain;
        private string expires;
        private string name;
        private string path;
        private bool secure;
        private string value;
        /// <summary>
        /// True for the empty cookie made by the parameterless constructor. Parse always passes
        /// false, and the full constructor takes the flag from its caller.
        /// </summary>
        private bool blank;

        public static Cookie Parse(string header)
        {
            QkY directives = jLD.Q(header);
            // An empty directive list yields null rather than a blank cookie, so callers must
            // check for null.
            if (directives.Count > 0)
            {
                // The first directive carries the cookie's own name and value. Expiry, domain,
                // path and secure are looked up by attribute name across the whole list.
                jLD first = (jLD) directives[0];
                string cookieName = first.Q();
                string cookieValue = first.r();
                string cookieExpires = jLD.L(directives, "expires");
                string cookieDomain = jLD.L(directives, "domain");
                string cookiePath = jLD.L(directives, "path");
                bool cookieSecure = jLD.s(directives, "secure");
                return new Cookie(cookieName, cookieValue, cookieExpires, cookieDomain, cookiePath, cookieSecure, false);
            }
            else
                return null;
        }

        public Cookie()
            : this("", "", "", "", "", false, true)
        {
        }

        public Cookie(string name, string value, string expires, string domain, string path, bool secure, bool blank)
        {
            this.name = name;
            this.value = value;
            this.expires = expires;
            this.domain = domain;
            this.path = path;
            this.secure = secure;
            this.blank = blank;
        }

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

        public bool IsBlank()
        {
            return blank;
        }

        /// <summary>
        /// A string argument matches on name alone. Another Cookie matches when name, domain and
        /// path agree, so value, expiry and the secure flag are ignored.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other is string)
            {
                return name.Equals(other);
            }
            else if (other is Cookie)
            {
                Cookie cookie = (Cookie) other;
                return name.Equals(cookie.name) && domain.Equals(cookie.domain) && path.Equals(cookie.path);
            }
            else
            {
                // Default behavior
                return base.Equals(other);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override String ToString()
        {
            // For example, name id and value 42 give id=42, and the attributes are left out.
            return name + "=" + value;
        }

        public override Object Clone()
        {
            // Gives a member-wise copy. All fields are strings and bools, so the copy shares
            // nothing mutable with the original.
            return MemberwiseClone();
        }
    }
}
