using System.ComponentModel;
using System;

namespace nsoftware.@async.IPWorksEncrypt {

    #region Event Args

    /// <summary>
    /// The event argument class for the EzRand.Error event.
    /// </summary>
    public class EzRandErrorEventArgs : EventArgs {
        #region Fields
        /// <summary>
        /// Fields set internally; they stay at 0 and null until the event is raised.
        /// </summary>
        internal String Charset = null;
        internal int _ErrorCode = 0;
        internal String _Description = null;
        #endregion

        #region Access Methods

        /// <summary>
        /// The error code received from the component.
        /// </summary>
        [Category("Data")]
        public int ErrorCode {
          // Read-only to handlers; only code inside the assembly assigns the value.
          get {
            return _ErrorCode;
          }
        }

        /// <summary>
        /// The error message received from the component.
        /// </summary>
        [Category("Data")]
        public String Description {
          // Null when no message was supplied with the error.
          get {
            return _Description;
          }
        }
        #endregion
    }
    #endregion
}
