/*
 * Carries the details of an incoming TFTP connection request to event handlers. Host, port, file
 * name, transfer mode and operation are read-only properties backed by internal fields. Accept is
 * the only property with a setter, so it is the one value a handler can change.
 */
using System;
using norviNor;
namespace nsoftware.@async.IPWorks {
    public class TftpserverConnectionRequestEventArgs : EventArgs {
        public TftpserverConnectionRequestEventArgs() {
        }
        public String RemoteHost {
            get {
                return _RemoteHost;
            }
        }
        public int RemotePort {
            get {
                return _RemotePort;
            }
        }
        public String Filename {
            get {
                return _Filename;
            }
        }
        public String TransferMode {
            get {
                return _TransferMode;
            }
        }
        public int Operation {
            get {
                return _Operation;
            }
        }
        public bool Accept {
            get {
                return _Accept;
            }
            set {
                _Accept = value;
            }
        }
        /// <summary>
        /// Charset is kept with the fields but no property of this class reads it.
        /// </summary>
        internal String Charset = null;
        internal String _RemoteHost = null;
        internal int _RemotePort = 0;
        internal String _Filename = null;
        internal String _TransferMode = null;
        internal int _Operation = 0;
        /// <summary>
        /// Accept starts false, so unless a handler sets it the value read back is false.
        /// </summary>
        internal bool _Accept = false;
    }
}
