using System;
using System.Text;
using System.Security;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace nsoftware.ZenviRio {
    internal sealed class EmployeeExtraValues : System.ComponentModel.LicenseProvider {
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
            int _result = 0;
            App.Transactions.LicenseBlob license = null;

            // A null context yields no license at all rather than throwing.
            if (null == context) {
                return null;
            }
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                // A SecurityException while reading the saved key is swallowed; the key stays null
                // and control falls through to the key-generation path below.
                try {
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException) {}
                if (key != null) {
                    // The key is encoded with the system default code page, with a NUL appended,
                    // so the blob always receives a NUL-terminated byte string.
                    license = new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes(key + '\0'));
                    // At runtime the instance must be an Employee, or this cast throws; the saved
                    // key is copied onto it as RuntimeLicense.
                    Employee _object = (Employee)instance;
                    _object.RuntimeLicense = key;
                }
                if (license != null) {
                    return license;
                }
            }
            
            // Reached at design time, or at runtime when no saved key was found.
            if (license == null) {
                string key = null;
                try {
                    // Any exception from key generation is swallowed, and then nothing is saved to
                    // the context. The 37 matches the value the about editor passes.
                    key = App.Transactions.LicenseKeyGenerator.GenerateKey(37, type, ref _result);
                }
                catch (System.Exception) {}
                if (key != null) {
                    // Storing the key in the context lets a later runtime lookup through
                    // GetSavedLicenseKey find it.
                    context.SetSavedLicenseKey(type, key);
                }
            }

            // Returned whether or not a key was generated and saved.
            return new App.Transactions.LicenseBlob(null);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutEmployeeTypeEditor : App.Transactions.TypeEditorBase {
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            return EditLicenseValue(37, context, provider, value);
        }
    }

/// <summary>
/// The EstimateErrorEventArgs type represents an error event received by the component.
/// </summary>
public class EstimateErrorEventArgs : EventArgs {
	internal String Charset = null;
	
	/// <summary>
	/// This is the numeric code of the error received (if any).
	/// </summary>
	public int ErrorCode {
		get { return _ErrorCode; }
	}
	
	/// <summary>
	/// This is the description of the error received (if any).
	/// </summary>
	public string Description {
		get { return _Description; }
	}
	
	internal int _ErrorCode = 0;
	internal string _Description = null;
	
	/// <summary>
	/// Default constructor.
	/// </summary>
	public EstimateErrorEventArgs() {
		
	}
	
}

/// <summary>
/// The EstimateSSLServerAuthenticationEventArgs type represents an ssl serverauthentication event received by the component.
/// </summary>
public class EstimateSSLServerAuthenticationEventArgs : EventArgs {
	internal String Charset = null;
	
	/// <summary>
	/// This is the certificate that further describes the requested connection.
	/// </summary>
	public byte[] CertEncodedB {
		get { return _CertEncodedB; }
	}
	
	/// <summary>
	/// This is the certificate that further describes the requested connection.
	/// </summary>
	public string CertEncoded {
		// Decoded from CertEncodedB on every read, using this object's Charset.
		get { return App.Transactions.CertificateTextEncoder.Decode(CertEncodedB, Charset); }
	}
	
	/// <summary>
	/// This is the subject of the certificate that the server is passing in.
	/// </summary>
	public string CertSubject {
		get { return _CertSubject; }
	}
	
	/// <summary>
	/// This is the issuer of the certificate that the server is passing in.
	/// </summary>
	public string CertIssuer {
		get { return _CertIssuer; }
	}
	
	/// <summary>
	/// This is the status of the certificate that the server is passing in.
	/// </summary>
	public string Status {
		get { return _Status; }
	}
	
	/// <summary>
	/// You can accept or not accept a certificate with this field.
	/// </summary>
	public bool Accept {
		get { return _Accept; }
		set { _Accept = value; }
	}
	
	internal byte[] _CertEncodedB = null;
	internal string _CertSubject = null;
	internal string _CertIssuer = null;
	internal string _Status = null;
	internal bool _Accept = false;
	
	/// <summary>
	/// Default constructor.
	/// </summary>
	public EstimateSSLServerAuthenticationEventArgs() {
		
	}
	
}

/// <summary>
/// The EstimateSSLStatusEventArgs type represents an ssl status event received by the component.
/// </summary>
public class EstimateSSLStatusEventArgs : EventArgs {
	internal String Charset = null;
	
	/// <summary>
	/// This is the message coming from the SSL.
	/// </summary>
	public string Message {
		get { return _Message; }
	}
	
	internal string _Message = null;
	
	/// <summary>
	/// Default constructor.
	/// </summary>
	public EstimateSSLStatusEventArgs() {
		
	}
	
}

/// <summary>
/// The EstimateStatusEventArgs type represents a connection status event received by the component.
/// </summary>
public class EstimateStatusEventArgs : EventArgs {
	internal String Charset = null;
	
	/// <summary>
	/// Status message.
	/// </summary>
	public string Message {
		get { return _Message; }
	}
	
	internal string _Message = null;
	
	/// <summary>
	/// Default constructor.
	/// </summary>
	public EstimateStatusEventArgs() {
		
	}
	
}

/// <summary>
/// The EstimateWarningEventArgs type represents a warning event received by the component.
/// </summary>
public class EstimateWarningEventArgs : EventArgs {
	internal String Charset = null;
	
	/// <summary>
	/// The code of the warning.
	/// </summary>
	public int Code {
		get { return _Code; }
	}
	
	/// <summary>
	/// Warning description.
	/// </summary>
	public string Description {
		get { return _Description; }
	}
	
	internal int _Code = 0;
	internal string _Description = null;
	
	/// <summary>
	/// Default constructor.
	/// </summary>
	public EstimateWarningEventArgs() {
		
	}
	
}

}
