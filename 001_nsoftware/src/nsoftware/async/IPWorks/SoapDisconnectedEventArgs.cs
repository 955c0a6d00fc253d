using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   When Disconnected is received
    /// </summary>
    /// <remarks>
    ///   This event is fired when the Soap is disconnected.
    /// </remarks>
    public class SoapDisconnectedEventArgs : EventArgs {
        /// <summary>
        /// The status code of the disconnection.
        /// </summary>
        public int StatusCode { get { 
            return _StatusCode; 
        } }

        /// <summary>
        /// The description of the status code.
        /// </summary>
        public string Description { get { 
            return _Description; 
        } }


        /// <summary>
        /// Charset is internal and not used by this class's members; it defaults to null.
        /// </summary>
        internal string Charset = null;
        /// <summary>
        /// Unassigned, StatusCode reads 0, which is indistinguishable here from an explicitly
        /// reported zero code.
        /// </summary>
        internal int _StatusCode = 0;
        /// <summary>
        /// Description may be null when no text accompanies the disconnection.
        /// </summary>
        internal string _Description = null;
        public SoapDisconnectedEventArgs() { }
    } // class

} // namespace
