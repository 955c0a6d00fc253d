using System;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data for an error raised during verification, giving an error code and a text description.
/// </summary>
public class MessageVerifierErrorEventArgs : EventArgs {

	internal string Charset;
	
	internal Int32 _ErrorCode;
	
		/// <summary>The error code.</summary>
	public Int32 ErrorCode { get { return _ErrorCode; } }
	
	internal string _Description;
	
		/// <summary>A description of the last error.</summary>
	public string Description { get { return _Description; } }


	public MessageVerifierErrorEventArgs() { 
	}

}
}
