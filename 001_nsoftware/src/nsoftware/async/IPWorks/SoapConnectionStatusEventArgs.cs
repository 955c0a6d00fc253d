using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   Fires when the status of the connection changes.
    /// </summary>
    public class SoapConnectionStatusEventArgs : EventArgs {
        /// <summary>
        /// A string containing the name of the event.
        /// </summary>
        public string ConnectionEvent { get { 
            return _ConnectionEvent; 
        } }

        /// <summary>
        /// Returns the status code.
        /// </summary>
        public int StatusCode { get { 
            return _StatusCode; 
        } }

        /// <summary>
        /// Returns the description of the status code.
        /// </summary>
        public string Description { get { 
            return _Description; 
        } }


        /// <summary>
        /// Charset is internal and unread here; the public properties return raw stored values
        /// without any conversion.
        /// </summary>
        internal string Charset = null;
        /// <summary>
        /// ConnectionEvent defaults to null, so a handler comparing event names should check for
        /// null first.
        /// </summary>
        internal string _ConnectionEvent = null;
        /// <summary>
        /// StatusCode defaults to 0 when the component never assigns it; 0 alone does not prove
        /// success.
        /// </summary>
        internal int _StatusCode = 0;
        internal string _Description = null;
        public SoapConnectionStatusEventArgs() { }
    } // class

} // namespace
