/*
 * Supplies licensing for the Deposit component, a type editor hook, and the event-argument classes
 * that carry error, status, warning and certificate details to handlers. The event-argument types
 * expose read-only properties over internal fields that assembly code fills before raising an
 * event, and the handler can write back only Accept.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO.Compression;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using App.Transactions;

namespace nsoftware.ZenviRio {
internal sealed class DepositExtraValues : LicenseProvider {
	/// <summary>
	/// Returns null when context is null. At runtime, a saved key takes precedence: its bytes plus
	/// a trailing NUL become the returned license, and instance must be a Deposit so the key can be
	/// copied to its RuntimeLicense.
	/// </summary>
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		int keyStatus = 0;
		LicenseBlob license = null;
		String key;
		Deposit component;
		bool proceed = !(null == context);
		if(!proceed) return null;
		proceed = !(context.UsageMode == LicenseUsageMode.Runtime);
		if(!proceed) {
			key = null;
			try {
				key = context.GetSavedLicenseKey(type, null);
			} catch(System.Security.SecurityException) {
			}
			proceed = key == null;
			if(!proceed) {
				license = new LicenseBlob(Encoding.Default.GetBytes(key + "\0"));
				component = (Deposit)instance;
				component.RuntimeLicense = key;
			}
			proceed = license == null;
			if(!proceed) return license;
		}
		proceed = !(license == null);
		// Reached at design time, or at runtime when no key was saved. Any exception from key
		// generation is swallowed, and the context stores the key only when it is non-null.
		if(!proceed) {
			key = null;
			try {
				key = LicenseKeyGenerator.B(90, type, ref keyStatus);
			} catch(Exception) {
			}
			proceed = key == null;
			if(!proceed) context.SetSavedLicenseKey(type, key);
		}
		return new LicenseBlob(null);
	}
}
[ComVisible(false)]
public class AboutDepositTypeEditor : TypeEditorBase {
	public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
		return p(90, context, provider, value);
	}
}
public class EmployeeErrorEventArgs : EventArgs {
	public int ErrorCode { 
		get { 
			return _ErrorCode; 
		}
	}
	
	public String Description { 
		get { 
			return _Description; 
		}
	}
	
	internal String Charset = null;
	internal int _ErrorCode = 0;
	internal String _Description = null;
}
public class EmployeeSSLServerAuthenticationEventArgs : EventArgs {
	public byte[] CertEncodedB { 
		get { 
			return _CertEncodedB; 
		}
	}
	
	public String CertEncoded { 
		// Recomputed from the raw bytes and Charset on every read instead of being stored.
		get {
			return CertificateTextEncoder.G(CertEncodedB, Charset);
		}
	}
	
	public String CertSubject { 
		get { 
			return _CertSubject; 
		}
	}
	
	public String CertIssuer { 
		get { 
			return _CertIssuer; 
		}
	}
	
	public String Status { 
		get { 
			return _Status; 
		}
	}
	
	/// <summary>
	/// This is the only writable property, so the code that raised the event can read the handler's
	/// decision after the event returns.
	/// </summary>
	public bool Accept { 
		get { 
			return _Accept; 
		}
		set { 
			_Accept = value; 
		}
	}
	
	internal String Charset = null;
	internal byte[] _CertEncodedB = null;
	internal String _CertSubject = null;
	internal String _CertIssuer = null;
	internal String _Status = null;
	internal bool _Accept = false;
}
public class EmployeeSSLStatusEventArgs : EventArgs {
	public String Message { 
		get { 
			return _Message; 
		}
	}
	
	internal String Charset = null;
	internal String _Message = null;
}
public class EmployeeStatusEventArgs : EventArgs {
	public String Message { 
		get { 
			return _Message; 
		}
	}
	
	internal String Charset = null;
	internal String _Message = null;
}
public class EmployeeWarningEventArgs : EventArgs {
	public int Code { 
		get { 
			return _Code; 
		}
	}
	
	public String Description { 
		get { 
			return _Description; 
		}
	}
	
	internal String Charset = null;
	internal int _Code = 0;
	internal String _Description = null;
}
}
