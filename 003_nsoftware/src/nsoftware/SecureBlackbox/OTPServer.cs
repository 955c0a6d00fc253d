/*
 * Exception and event-argument types for the OTP server component, shaped like their OTPClient
 * counterparts. Argument fields are internal, so only code in this assembly fills them, and
 * handlers read them through getters. Charset on the intercept arguments is the one member a
 * handler can set.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.SecureBlackbox
{
	
	[Serializable()]
	public class SecureBlackboxOTPServerException : SecureBlackboxException
	{
		public SecureBlackboxOTPServerException()
			:base()
		{}
		
		public SecureBlackboxOTPServerException(string msg)
			:base(msg)
		{}
		
		public SecureBlackboxOTPServerException(string msg, Exception e)
			:base(msg, e)
		{}
		
		/// <summary>
		/// Wraps a core SecureBlackboxErrorBase in the public server exception; being internal, it
		/// can only be called from this assembly.
		/// </summary>
		internal SecureBlackboxOTPServerException(Core.SecureBlackboxErrorBase e)
			:base(e)
		{}
	
		
	}

	/// <summary>
	/// OpId, Id and Obj are read-only to handlers, while Charset has a public setter.
	/// </summary>
	public class OTPServerSupercoreInterceptEventArgs: EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;
		public int OpId{get{return _opId;}}
		
		public string Id{get{return _id;}}
		
		public object Obj{get{return _obj;}}
		
		public string Charset {
            get { return _charset; }
            set { _charset = value; }
        }
	}

	public class OTPServerErrorEventArgs : EventArgs
	{
	    internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode{get{return _ErrorCode;}}
		

		public string Description{get{return _Description;}}
		

	}

	public class OTPServerNotificationEventArgs: EventArgs
	{
	    internal string Charset;
		internal string _EventID;
		internal string _EventParam;
		public string EventID{get{return _EventID;}}
		

		public string EventParam{get{return _EventParam;}}
		

	}

}
