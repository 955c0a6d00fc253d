using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   Shows the progress of the secure connection.
    /// </summary>
    public class SoapSSLStatusEventArgs : EventArgs {
        /// <summary>
        /// A message describing the progress of the secure connection.
        /// </summary>
        public string Message { get { 
            return _Message; 
        } }


        internal string Charset = null;
        /// <summary>
        /// Message defaults to null; the class only stores whatever progress text the component
        /// assigns.
        /// </summary>
        internal string _Message = null;
        public SoapSSLStatusEventArgs() { }
    } // class

} // namespace
