/*
 * Passes a single read-only SSL status message to event handlers.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPSSLStatusEventArgs : EventArgs {
        public FTPSSLStatusEventArgs() {}

        internal string Charset;
        internal string _Message;
    
        public string Message {
            get {
                return _Message;
            }
        }

    }




}
