using System; 

namespace nsoftware.@async.IPWorks { 
    /// <summary>
    ///   When Connected is received
    /// </summary>
    /// <remarks>
    ///    The event is fired on connection complete or problem.
    /// </remarks>
    public class SoapConnectedEventArgs : EventArgs {
        /// <summary>
        /// Returns the status code of the connection attempt.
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
        /// Charset is never read by any member shown here; it stays null unless something in the
        /// assembly assigns it.
        /// </summary>
        internal string Charset = null;
        /// <summary>
        /// Fields are internal so only the component can fill them; handlers see read-only
        /// properties, and an unset code reads 0.
        /// </summary>
        internal int _StatusCode = 0;
        /// <summary>
        /// Description stays null until assigned, so handlers should allow for a null string.
        /// </summary>
        internal string _Description = null;
        public SoapConnectedEventArgs() { }
    } // class

} // namespace
