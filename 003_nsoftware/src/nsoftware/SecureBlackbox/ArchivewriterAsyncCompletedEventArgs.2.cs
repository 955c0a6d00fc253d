/*
 * Carries an error code and description for a completed asynchronous archive writer operation.
 */
namespace nsoftware.SecureBlackbox
{
	public class ArchivewriterAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return this._ErrorCode; } }
		public string Description { get { return this._Description; } }
	}
}
