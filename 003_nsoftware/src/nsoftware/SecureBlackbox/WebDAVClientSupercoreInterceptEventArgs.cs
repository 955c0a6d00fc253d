/*
 * Carries an operation number, an id string and an arbitrary object to intercept handlers. Unlike
 * the other WebDAV client event arguments, Charset here is a public read-write property, and a
 * public constructor is declared.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Standard Supercore event args.
    /// </summary>
    public class WebDAVClientSupercoreInterceptEventArgs : EventArgs
	{
        internal string _charset;

        internal int _opId;
        internal string _id;
        internal object _obj;

        public int OpId { get { return _opId; } }
        public string Id { get { return _id; } }
        public object Obj { get { return _obj; } }

        /// <summary>
        /// Gets or sets the charset.
        /// </summary>
        public string Charset { get { return _charset; } set { _charset = value; } }

        public WebDAVClientSupercoreInterceptEventArgs() : base() { }
 	}
}
