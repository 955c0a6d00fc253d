using System;

using Core;

namespace nsoftware.SecureBlackbox {
	///<summary><p>See the base class documentation for details.</p></summary>
[Serializable]
public class SecureBlackboxSOAPQuickSignerException : SecureBlackboxException {
	/// Initializes a new instance of the SecureBlackboxSOAPQuickSignerException class.
	public SecureBlackboxSOAPQuickSignerException() : base(){}

	/// Initializes a new instance of the SecureBlackboxSOAPQuickSignerException class, taking an exception message string.
	public SecureBlackboxSOAPQuickSignerException(string msg) : base(msg){}

	/// Initializes a new instance of the SecureBlackboxSOAPQuickSignerException class, taking an exception message string, and an inner exception.
	public SecureBlackboxSOAPQuickSignerException(string msg, Exception e) : base(msg, e){}

	/// <summary>
	/// Internal so that only the library builds this exception from a core error object; callers
	/// use the public constructors that take a message.
	/// </summary>
	internal SecureBlackboxSOAPQuickSignerException(SecureBlackboxErrorBase _e) : base(_e){}

	internal SecureBlackboxSOAPQuickSignerException(Core.SecureBlackboxException2 _e) : base(_e){}
}

}
