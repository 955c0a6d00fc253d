using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Intercept event data. Charset is the only field a handler can change, and the change is seen
	/// by the raiser.
	/// </summary>
	public class CertificateValidatorSupercoreInterceptEventArgs : System.EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;


	/// <summary>
/// Operation identifier.
/// </summary>

		public int
		OpId {
			get {
				return this._opId;
			}
		}
				
	/// <summary>
/// Operation identifier as a string value.
/// </summary>

		public string
		Id {
			get {
				return this._id;
			}
		}
				
	/// <summary>
/// Operation parameters or output.
/// </summary>

		public  object 
		Obj {
			get {
				return this._obj;
			}
		}
				
	/// <summary>
/// Character encoding of data in the event parameters.
/// </summary>

		public string
		Charset {
			get {
				return this._charset;
			}
			set {
				this._charset = value;
			}
		}

	}
}
