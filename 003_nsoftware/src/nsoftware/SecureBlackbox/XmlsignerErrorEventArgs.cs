/*
 * Carries an error code and its description to error handlers; both are read-only outside the
 * assembly.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerErrorEventArgs : EventArgs {
        internal string Charset=null;
        internal int _ErrorCode=0;
        internal string _Description=null;

        public int ErrorCode {
            get { return _ErrorCode; }
        }

        public string Description {
            get { return _Description; }
        }
    }
} // SecureBlackbox
