/*
 * Intercept event data: OpId, Id and Obj are read-only outside the assembly, while Charset is the
 * only property callers can set.
 */
using System;
namespace nsoftware.SecureBlackbox {
public class MessageVerifierSupercoreInterceptEventArgs : EventArgs {

	internal string _charset;
	internal Int32 _opId;
	
	public Int32 OpId { get { return _opId; } }
	
	internal string _id;
	
	public string Id { get { return _id; } }
	
	internal object _obj;
	
	public object Obj { get { return _obj; } }

   	
	public string Charset {
		get { return _charset; }
		set { _charset = value; }
	}


	public MessageVerifierSupercoreInterceptEventArgs() { 
	}

}
}
