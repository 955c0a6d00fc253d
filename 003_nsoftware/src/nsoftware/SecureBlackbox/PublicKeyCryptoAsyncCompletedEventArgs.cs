/*
 * Event data that gives handlers a read-only error code and description. Only code inside the
 * assembly sets the internal backing fields.
 */
namespace nsoftware.SecureBlackbox
{
	
	
	public class PublicKeyCryptoAsyncCompletedEventArgs : System.EventArgs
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
		
		internal int _ErrorCode;
		
		internal string _Description;
		
		public PublicKeyCryptoAsyncCompletedEventArgs()
		{
		}
	}
}
