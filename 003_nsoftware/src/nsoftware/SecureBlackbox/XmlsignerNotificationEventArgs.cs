/*
 * Passes a notification to handlers as two read-only strings, an event id and a parameter.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerNotificationEventArgs : EventArgs {
        internal string Charset=null;
        internal string _EventID=null;
        internal string _EventParam=null;

        public string EventID {
            get { return _EventID; }
        }

        public string EventParam {
            get { return _EventParam; }
        }
    }
} // SecureBlackbox
