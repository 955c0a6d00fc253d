/*
 * Holds a Cast error event's code and description as read-only properties over internal fields
 * that the raising code sets.
 */
using System;

namespace nsoftware.@async.IPWorksEncrypt {
    public class CastErrorEventArgs : System.EventArgs {
        internal string Charset = null;

        public int ErrorCode {
          get { return _ErrorCode;}
        }
        internal int _ErrorCode = 0;

        public string Description {
          get {
            return _Description;
          }
        }
        internal string _Description = null;

    }
}
