/*
 * Asks handlers to resolve one reference, given its index and URI, both read-only.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerResolveReferenceEventArgs : EventArgs {
        internal string Charset=null;
        internal int _ReferenceIndex=0;
        internal string _URI=null;

        public int ReferenceIndex {
            get { return _ReferenceIndex; }
        }

        public string URI {
            get { return _URI; }
        }
    }
} // SecureBlackbox
