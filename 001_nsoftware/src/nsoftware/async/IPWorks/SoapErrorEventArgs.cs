using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   Information about errors.
    /// </summary>
    public class SoapErrorEventArgs : EventArgs {
        /// <summary>
        /// The error code as an integer.
        /// </summary>
        public int ErrorCode { get { 
            return _ErrorCode; 
        } }

        /// <summary>
        /// The description of the error code.
        /// </summary>
        public string Description { get { 
            return _Description; 
        } }


        /// <summary>
        /// Charset is internal state only; nothing in this class reads it.
        /// </summary>
        internal string Charset = null;
        /// <summary>
        /// ErrorCode defaults to 0 and Description to null until the component fills them before
        /// raising the event.
        /// </summary>
        internal int _ErrorCode = 0;
        internal string _Description = null;
        public SoapErrorEventArgs() { }
    } // class

} // namespace
