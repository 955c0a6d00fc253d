/*
 * Event data carrying an error code and a description, exposed as read-only properties over
 * internal fields that only this assembly can set.
 */
namespace nsoftware.SecureBlackbox {
	public class CertificateValidatorAsyncCompletedEventArgs : System.EventArgs {
    internal int _ErrorCode;
    internal string _Description;


	/// <summary>
/// error code
/// </summary>

		public int
		ErrorCode {
			get {
				return this._ErrorCode;
			}
		}
				
	/// <summary>
/// error description
/// </summary>

		public string
		Description {
			get {
				return this._Description;
			}
		}
				
	}
}
