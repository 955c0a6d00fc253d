// Moved unchanged out of OTPServer.Component.cs (a file of concatenated units): the PasswordVault exception and event args,
// so that PasswordVault builds without the OTP server.
using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox {
[Serializable()]
public class SecureBlackboxPasswordVaultException : SecureBlackboxException {
	public SecureBlackboxPasswordVaultException() {
	}

	public SecureBlackboxPasswordVaultException(string msg) : base(msg) {
	}

	public SecureBlackboxPasswordVaultException(string msg, System.Exception e) : base(msg, e) {
	}

	internal SecureBlackboxPasswordVaultException(Core.SecureBlackboxErrorBase e) : base(e) {
	}
}
}  
namespace nsoftware.SecureBlackbox {
public class PasswordVaultSupercoreInterceptEventArgs : System.EventArgs {
	internal string  _charset;

	public int OpId { get { return _opId; } } internal int _opId;
	public string Id { get { return _id; } } internal string _id;
	public object Obj { get { return _obj; } } internal object _obj;

	public string Charset {
		get { return _charset; }
		set { _charset = value; }
	}

}
}  
namespace nsoftware.SecureBlackbox {
public class PasswordVaultEntryKeyNeededEventArgs : System.EventArgs {
	internal string Charset;

	public string EntryName { get { return _EntryName; } } internal string _EntryName;
	public bool Cancel { get { return _Cancel; } set { _Cancel = value; } } internal bool _Cancel;

}
}  
namespace nsoftware.SecureBlackbox {
public class PasswordVaultErrorEventArgs : System.EventArgs {
	internal string Charset;

	public int ErrorCode { get { return _ErrorCode; } } internal int _ErrorCode;
	public string Description { get { return _Description; } } internal string _Description;

}
}  
namespace nsoftware.SecureBlackbox {
public class PasswordVaultKeyNeededEventArgs : System.EventArgs {
	internal string Charset;

	public bool Cancel { get { return _Cancel; } set { _Cancel = value; } } internal bool _Cancel;

}
}  
namespace nsoftware.SecureBlackbox {
public class PasswordVaultNotificationEventArgs : System.EventArgs {
	internal string Charset;

	public string EventID { get { return _EventID; } } internal string _EventID;
	public string EventParam { get { return _EventParam; } } internal string _EventParam;

}
}  
namespace nsoftware.SecureBlackbox {
public class PasswordVaultAsyncCompletedEventArgs : System.EventArgs {
	public int ErrorCode { get { return _ErrorCode; } } internal int _ErrorCode;
	public string Description { get { return _Description; } } internal string _Description;

}
}   
