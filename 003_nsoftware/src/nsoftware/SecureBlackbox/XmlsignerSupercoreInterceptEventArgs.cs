/*
 * Event data carrying an operation number, an id string and an arbitrary object, all read-only.
 * Unlike the other event classes shown, Charset here is a public read-write property.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerSupercoreInterceptEventArgs : EventArgs {
        internal string _charset=null;
        internal string _id = null;
        internal object _obj = null;
        internal int _opId = 0;

        public int OpId {
            get { return _opId; }
        }

        public string Id {
            get { return _id; }
        }

        public object Obj {
            get { return _obj; }
        }

        public string Charset {
            get { return _charset; }
            set { _charset = value; }
        }
    }
} // SecureBlackbox
