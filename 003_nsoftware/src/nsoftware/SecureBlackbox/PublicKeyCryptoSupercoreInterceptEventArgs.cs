/*
 * Event data that carries an operation number, an identifier and an arbitrary object, all
 * read-only to handlers. Charset is the only property with a public setter, so it is the one value
 * a handler can change.
 */
namespace nsoftware.SecureBlackbox
{
	
	
	public class PublicKeyCryptoSupercoreInterceptEventArgs : System.EventArgs
	{
		public int OpId
		{
			get
			{
				return _opId;
			}
			
		}
		
		public string Id
		{
			get
			{
				return _id;
			}
			
		}
		
		public object Obj
		{
			get
			{
				return _obj;
			}
			
		}
		
		public string Charset
		{
			get
			{
				return _charset;
			}
			
			set
			{
				_charset = value;
			}
			
		}
		
		internal string _charset;
		
		internal int _opId;
		
		internal string _id;
		
		internal System.Object _obj;
		
		public PublicKeyCryptoSupercoreInterceptEventArgs()
		{
		}
	}
}
