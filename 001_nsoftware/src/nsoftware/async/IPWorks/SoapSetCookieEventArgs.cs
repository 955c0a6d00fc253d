using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   Fires for every cookie set in the returned datastream.
    /// </summary>
    public class SoapSetCookieEventArgs : EventArgs {
        /// <summary>
        /// This parameter specifies the cookie's identifier.
        /// </summary>
        public string Name { get { 
            return _Name; 
        } }

        /// <summary>
        /// This parameter specifies the cookie's value.
        /// </summary>
        public string Value { get { 
            return _Value; 
        } }

        /// <summary>
        /// This parameter specifies the Expires property of the cookie.
        /// </summary>
        public string Expires { get { 
            return _Expires; 
        } }

        /// <summary>
        /// This parameter specifies the Domain property of the cookie.
        /// </summary>
        public string Domain { get { 
            return _Domain; 
        } }

        /// <summary>
        /// This parameter specifies the Path property of the cookie.
        /// </summary>
        public string Path { get { 
            return _Path; 
        } }

        /// <summary>
        /// This parameter specifies whether the Secure property of the cookie is set.
        /// </summary>
        public bool Secure { get { 
            return _Secure; 
        } }


        /// <summary>
        /// Charset is internal and never read by these properties.
        /// </summary>
        internal string Charset = null;
        /// <summary>
        /// Every cookie attribute is stored as received; no parsing or validation happens in this
        /// class.
        /// </summary>
        internal string _Name = null;
        internal string _Value = null;
        /// <summary>
        /// Expires is kept as a string, not a DateTime, so handlers must parse it themselves and
        /// accept null.
        /// </summary>
        internal string _Expires = null;
        /// <summary>
        /// Domain and Path default to null when the cookie does not carry them.
        /// </summary>
        internal string _Domain = null;
        internal string _Path = null;
        /// <summary>
        /// Secure defaults to false, so an unassigned value reads the same as a cookie without the
        /// Secure flag.
        /// </summary>
        internal bool _Secure = false;
        public SoapSetCookieEventArgs() { }
    } // class

} // namespace
