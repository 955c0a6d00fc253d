/*
 * Notification event data that holds an event identifier and a parameter. Handlers can read both,
 * and only the assembly sets them through internal fields.
 */
namespace nsoftware.SecureBlackbox
{
	
	
	public class PublicKeyCryptoNotificationEventArgs : System.EventArgs
	{
		public string EventID
		{
			get
			{
				return _EventID;
			}
			
		}
		
		public string EventParam
		{
			get
			{
				return _EventParam;
			}
			
		}
		
		internal string Charset;
		
		internal string _EventID;
		
		internal string _EventParam;
		
		public PublicKeyCryptoNotificationEventArgs()
		{
		}
	}
}
