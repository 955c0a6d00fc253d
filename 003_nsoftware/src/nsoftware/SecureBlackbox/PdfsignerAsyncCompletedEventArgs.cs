/*
 * Carries the outcome of an asynchronous signer call: an error code and description, set
 * internally and read-only from outside.
 */
namespace nsoftware.SecureBlackbox
{
	public class PdfsignerAsyncCompletedEventArgs : System.EventArgs
	{
		// Common members
		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description;
		public string Description { get { return _Description; } }
		public PdfsignerAsyncCompletedEventArgs()
		{
		}
	}
}
