using System;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// Event data raised when an asynchronous operation finishes, with an error code and a description.
/// </summary>
public class MessageVerifierAsyncCompletedEventArgs : EventArgs {

	internal Int32 _ErrorCode;
	
		/// <summary>The error code.</summary>
	public Int32 ErrorCode { get { return _ErrorCode; } }
	
	internal string _Description;
	
		/// <summary>A description of the last error.</summary>
	public string Description { get { return _Description; } }


	public MessageVerifierAsyncCompletedEventArgs() { 
	}

}
}
