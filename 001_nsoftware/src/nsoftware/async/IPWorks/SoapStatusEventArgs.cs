using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   Fired to indicate changes in the status of the connection.
    /// </summary>
    public class SoapStatusEventArgs : EventArgs {
        /// <summary>
        /// The HTTP version reported by the remote host.
        /// </summary>
        public string HTTPVersion { get { 
            return _HTTPVersion; 
        } }

        /// <summary>
        /// The status code of the response.
        /// </summary>
        public int StatusCode { get { 
            return _StatusCode; 
        } }

        /// <summary>
        /// The description of the status that was returned.
        /// </summary>
        public string Description { get { 
            return _Description; 
        } }


        internal string Charset = null;
        /// <summary>
        /// HTTPVersion is kept as text as reported, defaulting to null when not assigned.
        /// </summary>
        internal string _HTTPVersion = null;
        /// <summary>
        /// StatusCode defaults to 0, which no real HTTP response uses, so 0 means unset.
        /// </summary>
        internal int _StatusCode = 0;
        /// <summary>
        /// Description may be null; handlers should not assume a reason phrase accompanies the
        /// code.
        /// </summary>
        internal string _Description = null;
        public SoapStatusEventArgs() { }
    } // class

} // namespace
