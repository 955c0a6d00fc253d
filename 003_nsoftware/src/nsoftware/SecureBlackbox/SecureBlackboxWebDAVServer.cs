using System;
using Core;

namespace nsoftware.SecureBlackbox {
	[Serializable]
	public class SecureBlackboxWebDAVServerException : SecureBlackboxException { 
		public SecureBlackboxWebDAVServerException() : base() { }
        public SecureBlackboxWebDAVServerException(string msg) : base(msg) { }
        public SecureBlackboxWebDAVServerException(string msg, Exception e) : base(msg, e) { } 
		internal SecureBlackboxWebDAVServerException(SecureBlackboxErrorBase e) : base(e) { } 
	}

    /// <summary>
    ///Exposes supercore intercept data.
    /// </summary>
    public class WebDAVServerSupercoreInterceptEventArgs : EventArgs {
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal object _obj;

		/// <summary>
		///The operation identifier.
		/// </summary>
        public int OpId {
            get { return _opId; }
        }

		/// <summary>
		///The data identifier.
		/// </summary>
        public string Id {
            get { return _id; }
        }

		/// <summary>
		///The data object.
		/// </summary>
        public object Obj {
            get { return _obj; }
        }

		/// <summary>
		///The encoding to return the object identifier in. binary returns the data as Iso-8859-1 encoded.
		/// </summary>
        public string Charset {
            get { return _charset; }
            set { _charset = value; }
        }
			
    }
}
