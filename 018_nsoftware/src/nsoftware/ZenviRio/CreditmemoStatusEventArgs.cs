/*
 * Carries a status message to handlers; the message is set inside the assembly and is read-only
 * outside it.
 */
using System;

namespace nsoftware.ZenviRio {
    public class CreditmemoStatusEventArgs : EventArgs {
        internal String Charset = null;

        internal String _Message = null;
        public String Message {
            get {
                return _Message;
            }
        }
        
    }

}
