/*
 * Resolves a license for an As1receiver component and defines the event argument types that the
 * AS1 sender passes to its handlers. At runtime the provider reads a saved key from the license
 * context, copies it onto the component and wraps it in a license object. Otherwise it asks a
 * helper for a key and saves that key back into the context. A designer type editor forwards
 * editing to an inherited routine. Each event argument class exposes read-only values kept in
 * internal fields, and Charset is used to turn byte payloads into strings.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ibe160C;
namespace nsoftware.InEDI {

#region As1receiverExtraValues Class
internal sealed class As1receiverExtraValues : System.ComponentModel.LicenseProvider {
	#region LicenseProvider Implementation
	public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
		int l = 0;
		Y lic = null;
		// A null context yields no license at all, rather than the fallback object returned at the
		// end.
		if (null == context)
			return null;
		if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
		{
			string key = null;
			// A SecurityException while reading the saved key is swallowed, which leaves key null
			// so the code falls through to the later branch.
			try {
				key = context.GetSavedLicenseKey(type, null);
			} catch (System.Security.SecurityException) {
			}
			if (null != key)
			{
				// The key gets a trailing NUL before encoding with the default encoding, so an
				// ASCII key "abc" becomes four bytes.
				lic = new Y(System.Text.Encoding.Default.GetBytes(key + "\0"));
				// Here instance must be an As1receiver, because the saved key is also copied into
				// its RuntimeLicense property.
				As1receiver a_As1receiver = (As1receiver)instance;
				a_As1receiver.RuntimeLicense = key;
			}
			if (null != lic)
				return lic;
		}
		// This is reached at design time, or at runtime when no saved key was found, so lic is
		// always null here.
		if (null == lic) {
			string str = null; 
			try
			{
				// Any exception from this lookup is discarded, so a failure only skips saving a
				// key.
				str = ibe160C.n.E(96, type, ref l);
			} catch (System.Exception) {
			}
			if (null != str)
			{
				context.SetSavedLicenseKey(type, str);
			}
		}
		// Every path past the runtime branch returns a license built from null, never a null
		// result.
		return new Y(null);
	}
	#endregion
}
#endregion

#region AboutAs1receiverTypeEditor Class
[ComVisible(false)]
public class AboutAs1receiverTypeEditor : I {
	#region Methods
	/// <summary>
	/// Passes the same 96 used in the license lookup, together with the editor arguments, to the
	/// inherited be routine.
	/// </summary>
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		return be(96, context, provider, value);
	}
	#endregion
}
#endregion

#region As1senderConnectionStatusEventArgs Class
public class As1senderConnectionStatusEventArgs : System.EventArgs {
	public string ConnectionEvent {
		get { return _ConnectionEvent; }
	}
	public int StatusCode {
		get { return _StatusCode; }
	}
	public string Description {
		get { return _Description; }
	}
	/// <summary>
	/// Charset starts null and is only assignable within the assembly.
	/// </summary>
	internal string Charset = null;
	internal string _ConnectionEvent = null;
	internal int _StatusCode = 0;
	internal string _Description = null;
}
#endregion

#region As1senderEndTransferEventArgs Class
public class As1senderEndTransferEventArgs : System.EventArgs {
	internal string Charset = null;
}
#endregion

#region As1senderErrorEventArgs Class
public class As1senderErrorEventArgs : System.EventArgs {
	public int ErrorCode {
		get { return _ErrorCode; }
	}
	public string Description {
		get { return _Description; }
	}
	internal string Charset = null;
	internal int _ErrorCode = 0;
	internal string _Description = null;
}
#endregion

#region As1senderHeaderEventArgs Class
public class As1senderHeaderEventArgs : System.EventArgs {
	public string Field {
		get { return _Field; }
	}
	public string Value {
		get { return _Value; }
	}
	internal string Charset = null;
	internal string _Field = null;
	internal string _Value = null;
}
#endregion

#region As1senderLogEventArgs Class
public class As1senderLogEventArgs : System.EventArgs {
	public string LogType {
		get { return _LogType; }
	}
	public byte[] LogMessageB {
		get { return _LogMessageB; }
	}
	/// <summary>
	/// The string is rebuilt from the raw bytes with Charset on every read.
	/// </summary>
	public string LogMessage {
		get { return Kb.U(LogMessageB, Charset); }
	}
	internal string Charset = null;
	internal string _LogType = null;
	internal byte[] _LogMessageB = null;
}
#endregion

#region As1senderPITrailEventArgs Class
public class As1senderPITrailEventArgs : System.EventArgs {
	public int Direction {
		get { return _Direction; }
	}
	public string Message {
		get { return _Message; }
	}
	internal string Charset = null;
	internal int _Direction = 0;
	internal string _Message = null;
}
#endregion

#region As1senderSSLServerAuthenticationEventArgs Class
public class As1senderSSLServerAuthenticationEventArgs : System.EventArgs {
	public byte[] CertEncodedB {
		get { return _CertEncodedB; }
	}
	public string CertEncoded {
		// The text form is decoded from the raw bytes with Charset on each read.
		get { return Kb.U(CertEncodedB, Charset); }
	}
	public string CertSubject {
		get { return _CertSubject; }
	}
	public string CertIssuer {
		get { return _CertIssuer; }
	}
	public string Status {
		get { return _Status; }
	}
	/// <summary>
	/// Accept is the only settable property among these argument classes, and it starts false.
	/// </summary>
	public bool Accept {
		get { return _Accept; }
		set { _Accept = value; }
	}
	internal string Charset = null;
	internal byte[] _CertEncodedB = null;
	internal string _CertSubject = null;
	internal string _CertIssuer = null;
	internal string _Status = null;
	internal bool _Accept = false;
}
#endregion

#region As1senderSSLStatusEventArgs Class
public class As1senderSSLStatusEventArgs : System.EventArgs {
	public string Message {
		get { return _Message; }
	}
	internal string Charset = null;
	internal string _Message = null;
}
#endregion

#region As1senderStartTransferEventArgs Class
public class As1senderStartTransferEventArgs : System.EventArgs {
	internal string Charset = null;
}
#endregion

#region As1senderTransferEventArgs Class
public class As1senderTransferEventArgs : System.EventArgs {
	/// <summary>
	/// The count is held as a long, so values beyond the int range are kept.
	/// </summary>
	public long BytesTransferred {
		get { return _BytesTransferred; }
	}
	internal string Charset = null;
	internal long _BytesTransferred = 0L;
}
#endregion

}
