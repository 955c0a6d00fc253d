/*
 * Passes an error to handlers as a numeric code and a text description. Both are read-only outside
 * the assembly, which fills the internal fields.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPErrorEventArgs : EventArgs {
        public FTPErrorEventArgs() {}

        internal string Charset;
        internal int _ErrorCode;
    
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        internal string _Description;
    
        public string Description {
            get {
                return _Description;
            }
        }

    }




}
