/*
 * Event data for an external signing step: handlers read the operation id, hash algorithm,
 * parameters and data, and hand back their result through SignedData.
 */
using System;

namespace nsoftware.SecureBlackbox {
    public class XmlsignerExternalSignEventArgs : EventArgs {
        internal string Charset=null;
        internal string _OperationId=null;
        internal string _HashAlgorithm=null;
        internal string _Pars=null;
        internal string _Data=null;
        internal string _SignedData=null;

        public string OperationId {
            get { return _OperationId; }
        }

        public string HashAlgorithm {
            get { return _HashAlgorithm; }
        }

        public string Pars {
            get { return _Pars; }
        }

        public string Data {
            get { return _Data; }
        }

        /// <summary>
        /// SignedData is the only settable property, so it is the one value a handler can pass back
        /// through _SignedData.
        /// </summary>
        public string SignedData {
            get { return _SignedData; }
            set { _SignedData = value; }
        }
    }
} // SecureBlackbox
