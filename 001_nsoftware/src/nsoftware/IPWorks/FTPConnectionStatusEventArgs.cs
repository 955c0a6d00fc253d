/*
 * Carries connection-status details to event handlers as read-only values: an event name, a
 * numeric status code and a description. Code inside the assembly fills them through the internal
 * fields.
 */
using System;

namespace nsoftware.IPWorks {

    public class FTPConnectionStatusEventArgs : EventArgs {
        public FTPConnectionStatusEventArgs() {}

        internal string Charset;
        internal string _ConnectionEvent;
    
        public string ConnectionEvent {
            get {
                return _ConnectionEvent;
            }
        }

        internal int _StatusCode;
    
        public int StatusCode {
            get {
                return _StatusCode;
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
