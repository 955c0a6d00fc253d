/*
 * Gives error event handlers a read-only error code and description. Charset and the backing
 * fields are internal, so only the assembly sets them.
 */
namespace nsoftware.SecureBlackbox
{
	
	
	public class PublicKeyCryptoErrorEventArgs : System.EventArgs
	{
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
			
		}
		
		public string Description
		{
			get
			{
				return _Description;
			}
			
		}
		
		internal string Charset;
		
		internal int _ErrorCode;
		
		internal string _Description;
		
		public PublicKeyCryptoErrorEventArgs()
		{
		}
	}
}
