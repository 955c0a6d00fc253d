/*
 * Carries an error code and description to error event handlers; both are set inside the assembly
 * and are read-only outside it.
 */
using System;

namespace nsoftware.ZenviRio {
    public class CreditmemoErrorEventArgs : EventArgs {
        internal String Charset = null;

        internal int _ErrorCode = 0;
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        internal String _Description = null;
        public String Description {
            get {
                return _Description;
            }
        }
        
    }

}
