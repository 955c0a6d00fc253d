/*
 * Carries a warning code and description to warning event handlers; both are set inside the
 * assembly and are read-only outside it.
 */
using System;

namespace nsoftware.ZenviRio {
    public class CreditmemoWarningEventArgs : EventArgs {
        internal String Charset = null;

        internal int _Code = 0;
        public int Code {
            get {
                return _Code;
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
