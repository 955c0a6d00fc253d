/*
 * Provides a license provider and the argument types for the XML decryptor's events. At runtime
 * the provider reads a saved key from the license context, passes it with a trailing null
 * character to the key type, and stores it on the instance. If no key is found there, it fetches
 * one through a helper call and saves it into the context. The event-argument classes get their
 * data through internal fields. Only Charset, CancelDecryption and Data have setters a handler can
 * write back through.
 */
namespace nsoftware.SecureBlackbox {
using System;
using System.Text;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using sbx220w = nsoftware.SecureBlackbox.SecureBlackboxKey;
using System.Security.Permissions;
using System.Security;

internal sealed class XadesverifierExtraValues : System.ComponentModel.LicenseProvider {
  /// <summary>
  /// With no context it returns null. A runtime key found in the context is returned at once.
  /// Otherwise the result is built from null, whether or not a key was fetched and saved.
  /// </summary>
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
    int _res = 0;
    sbx220w.K lic = null;
    if (context == null) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      try {
        // A SecurityException here is swallowed, so key stays null and the fetch path below runs.
        key = context.GetSavedLicenseKey(type, null);
      } catch (SecurityException) {
      }
      if (key != null) {
        // The key gets a trailing '\0' and is encoded with the system default code page.
        lic = new sbx220w.K(Encoding.Default.GetBytes(key + '\0'));
        // The instance is cast to Xadesverifier and given the raw key string as RuntimeLicense.
        Xadesverifier e = (Xadesverifier) instance;
        e.RuntimeLicense = key;
      }
      if (lic != null) {
        return lic;
      }
    }
    if (lic == null) {
      string license_key = null;
      try {
         // Any exception from this call leaves license_key null, so nothing is saved into the
         // context.
         license_key = sbx220w.f.S(784, type, ref _res);
      } catch (Exception) {
      }
      if (license_key != null) {
        context.SetSavedLicenseKey(type, license_key);
      }
    }
    return new sbx220w.K(null);
  }
}

/// <summary>
/// OpId, Id and Obj are read-only to handlers; only Charset can be changed.
/// </summary>
public class XmldecryptorSupercoreInterceptEventArgs : System.EventArgs {
	public int OpId { 
		get { 
			return _opId;
		}
	}
	public string Id { 
		get { 
			return _id;
		}
	}
	public object Obj { 
		get { 
			return _obj;
		}
	}
	public string Charset { 
		get { 
			return _charset;
		}
		set { 
			_charset = value;
		}
	}
	internal string _charset = null;
	internal string _id = null;
	internal object _obj = null;
	internal int _opId = 0;
}

public class XmldecryptorDecryptionInfoNeededEventArgs : System.EventArgs {
	internal string Charset = null;
	public bool CancelDecryption { 
		get { 
			return _CancelDecryption;
		}
		set { 
			_CancelDecryption = value;
		}
	}
	internal bool _CancelDecryption = false;
}

public class XmldecryptorErrorEventArgs : System.EventArgs {
	internal string Charset = null;
	public int ErrorCode { 
		get { 
			return _ErrorCode;
		}
	}
	public string Description { 
		get { 
			return _Description;
		}
	}
	internal int _ErrorCode = 0;
	internal string _Description = null;
}

public class XmldecryptorExternalDecryptEventArgs : System.EventArgs {
	internal string Charset = null;
	public string OperationId { 
		get { 
			return _OperationId;
		}
	}
	public string Algorithm { 
		get { 
			return _Algorithm;
		}
	}
	public string Pars { 
		get { 
			return _Pars;
		}
	}
	public string EncryptedData { 
		get { 
			return _EncryptedData;
		}
	}
	/// <summary>
	/// Data is the only writable member here, so a handler's reply to EncryptedData goes back
	/// through it.
	/// </summary>
	public string Data { 
		get { 
			return _Data;
		}
		set { 
			_Data = value;
		}
	}
	internal string _OperationId = null;
	internal string _Algorithm = null;
	internal string _Pars = null;
	internal string _EncryptedData = null;
	internal string _Data = null;
}

public class XmldecryptorNotificationEventArgs : System.EventArgs {
	internal string Charset = null;
	public string EventID { 
		get { 
			return _EventID;
		}
	}
	public string EventParam { 
		get { 
			return _EventParam;
		}
	}
	internal string _EventID = null;
	internal string _EventParam = null;
}

public class XmldecryptorSaveExternalDataEventArgs : System.EventArgs {
	internal string Charset = null;
	/// <summary>
	/// The stored array is returned without a copy, so a handler's changes reach the same buffer.
	/// </summary>
	public byte[] ExternalData { 
		get { 
			return _ExternalData;
		}
	}
	internal byte[] _ExternalData = null;
}

}
