/*
 * Carries an error code and its description as event data, read-only to handlers while code inside
 * the assembly sets the backing fields.
 */
namespace nsoftware.async.IPWorks {
    using System;

    public class McastErrorEventArgs : EventArgs {
        public System.Int32 ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        public System.String Description {
            get {
                return _Description;
            }
        }

        internal string Charset = null;
        /// <summary>
        /// These stay 0 and null until assembly code assigns them.
        /// </summary>
        internal int _ErrorCode = 0;
        internal string _Description = null;
    }
}
