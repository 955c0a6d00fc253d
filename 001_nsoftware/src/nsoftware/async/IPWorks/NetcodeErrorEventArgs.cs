/*
 * Hands event handlers an error code and description as read-only properties over internal fields
 * that code in the same assembly sets.
 */
using System;

namespace nsoftware.async.IPWorks {
    public class NetcodeErrorEventArgs : EventArgs {
        public int ErrorCode {
            get {
                return this._ErrorCode;
            }
        }

        public string Description {
            get {
                return this._Description;
            }
        }

        internal String Charset = null;
        /// <summary>
        /// Reads as zero until assigned.
        /// </summary>
        internal int _ErrorCode = (int)0;
        internal String _Description = null;
    }
}
