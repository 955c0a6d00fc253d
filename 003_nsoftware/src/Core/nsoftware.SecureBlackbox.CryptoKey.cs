/*
 * Wraps one native key-material object together with a key id, a key subject, a fallback algorithm
 * name and a provider name, and exposes them as properties. CopyFrom and each AssignKey variant
 * start with ResetState, which disposes the held key and blanks the id, subject and algorithm,
 * then build a fresh key object from the source. Getters branch on the runtime type of FKey
 * (symmetric, HMAC, public-key, EC) and return empty, zero or false when it does not match, while
 * the IV and nonce setters throw for other types. The second namespace declares an exception type
 * and event-argument classes whose read-only properties expose internal fields, with a few setters
 * a handler can write back through.
 */
namespace Core {
[ParamInfo("CryptoKey", 5377, "")]
public class CryptoKey2 : CloneableItem {
    /// <summary>
    /// Provider handed to the key-material objects built in AssignKey; the constructor sets it to
    /// null.
    /// </summary>
    protected internal SBCryptoProv.TElCustomCryptoProvider Prov;

	
	/// <summary>
	/// Owned key material, null until a key is assigned; ResetState and DisposeManaged dispose it.
	/// </summary>
	protected internal SBCustomCrypto.TElKeyMaterial FKey;

	
	protected internal byte[] keyId;

	
	protected internal byte[] keySubject;

	
	/// <summary>
	/// Returned by GetAlgorithm only when FKey is not symmetric, public-key or HMAC material, e.g.
	/// before any key is assigned; SetAlgorithm writes it only while FKey is null.
	/// </summary>
	protected internal string defaultAlgorithm;

	
	/// <summary>
	/// ResetState does not clear this, so it survives AssignKey; when it equals "cloudhsm"
	/// (case-insensitive) the key subject is never copied.
	/// </summary>
	protected internal string providerName;

	
	/// <summary>
	/// DisposeAndNull takes a ref object, so FKey goes through a local and the nulled value is cast
	/// back; providerName and Prov are left as they are.
	/// </summary>
	protected internal void ResetState()
    {
        object a = FKey;
        ValueUtilities.DisposeAndNull(ref a);
        FKey = (SBCustomCrypto.TElKeyMaterial)a;
		keyId = ValueUtilities.EmptyBytes();
		keySubject = ValueUtilities.EmptyBytes();
		defaultAlgorithm = "";
    }

	
	/// <summary>
	/// Throws for a source that is not a CryptoKey2.
	/// </summary>
	public override void CopyFrom(CloneableItem a)
    {
		CryptoKey2 b = this;
        if(!(a is CryptoKey2))
            ValueUtilities.ThrowInvalidObjectType();
        b.ResetState();
		// providerName is copied before AssignKey so the cloudhsm check inside AssignKey sees the
		// source's provider.
		b.providerName = (a as CryptoKey2).providerName;
        if((a as CryptoKey2).FKey != null)
            b.AssignKey((a as CryptoKey2).FKey);
		// Overwrites the keyId that AssignKey took from the native key, so the source's stored id
		// wins over the native key's own KeyID.
		b.keyId = ValueUtilities.CloneBytes((a as CryptoKey2).keyId);
        if(!SBStrUtils.__Global.StringEquals(b.providerName, "cloudhsm", true))
			b.keySubject = ValueUtilities.CloneBytes((a as CryptoKey2).keySubject);
		// Copied last because the ResetState call inside AssignKey would blank it again.
		b.defaultAlgorithm = (a as CryptoKey2).defaultAlgorithm;
    }

	
	public override CloneableItem NewInstance()
    {
		CloneableItem a = new CryptoKey2();
		return a;
    }

	
	/// <summary>
	/// Returns the held object itself, the same one ResetState and DisposeManaged dispose.
	/// </summary>
	[PropertyInfo(false)]
	public SBCustomCrypto.TElKeyMaterial NativeKey {
		
		get{ return FKey;}
    }

	
	
	/// <summary>
	/// HMAC material is rebuilt under Prov with only its Key bytes copied; any other material is
	/// duplicated with Clone. Key is dereferenced, so it must not be null.
	/// </summary>
	public void AssignKey(SBCustomCrypto.TElKeyMaterial Key)
    {
		CryptoKey2 a = this;
		a.ResetState();
        if(Key is SBHashFunction.TElHMACKeyMaterial) {
			a.FKey = new SBHashFunction.TElHMACKeyMaterial(a.Prov);
			(a.FKey as SBHashFunction.TElHMACKeyMaterial).Key = (Key as SBHashFunction.TElHMACKeyMaterial).Key;
        } else
			a.FKey = Key.Clone();
		a.keyId = SBBufferUtils.__Global.CloneArray(Key.KeyID);
        if(!SBStrUtils.__Global.StringEquals(a.providerName, "cloudhsm", true))
			a.keySubject = SBBufferUtils.__Global.CloneArray(Key.KeySubject);
    }

	
	
	/// <summary>
	/// RSA, ECDSA and symmetric JWKs each get new material under Prov filled by SaveToKeyMaterial;
	/// any other type throws code 0x100001 after ResetState, leaving FKey null. keyId is the JWK's
	/// string id encoded as UTF-8, and keySubject stays empty.
	/// </summary>
	public void AssignKey(SBJWCrypto.TElJWKey Key)
    {
		CryptoKey2 b = this;
		b.ResetState();
        switch(Key.KeyType) {
            case SBJWKUtils.__Global.TSBJWKType_jktRSA:
				b.FKey = new SBPublicKeyCrypto.TElRSAKeyMaterial(b.Prov);
				Key.SaveToKeyMaterial(b.FKey, true);
                break;
            case SBJWKUtils.__Global.TSBJWKType_jktECDSA:
				b.FKey = new SBPublicKeyCrypto.TElECKeyMaterial(b.Prov);
				Key.SaveToKeyMaterial(b.FKey, true);
                break;
            case SBJWKUtils.__Global.TSBJWKType_jktSymmetric:
				b.FKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(b.Prov);
				Key.SaveToKeyMaterial(b.FKey, true);
                break;
            default:
                ValueUtilities.ThrowWithCode(0x100001, "Unsupported key type");
                break;
        }
		b.keyId = SBStrUtils.__Global.StrToUTF8(Key.KeyID);
    }

	
	
	/// <summary>
	/// Same as AssignKey for native material, except that non-HMAC keys are duplicated with
	/// Copy(null) instead of Clone.
	/// </summary>
	public void AssignKeyUnderDefaultProv(SBCustomCrypto.TElKeyMaterial Key)
    {
		CryptoKey2 a = this;
		a.ResetState();
        if(Key is SBHashFunction.TElHMACKeyMaterial) {
			a.FKey = new SBHashFunction.TElHMACKeyMaterial(a.Prov);
			(a.FKey as SBHashFunction.TElHMACKeyMaterial).Key = (Key as SBHashFunction.TElHMACKeyMaterial).Key;
        } else
			a.FKey = Key.Copy(null);
		a.keyId = SBBufferUtils.__Global.CloneArray(Key.KeyID);
        if(!SBStrUtils.__Global.StringEquals(a.providerName, "cloudhsm", true))
			a.keySubject = SBBufferUtils.__Global.CloneArray(Key.KeySubject);
    }

	
	/// <summary>
	/// Returns the stored array itself, whereas SetKeyId stores a clone of its input.
	/// </summary>
	public byte[] GetKeyId()
    {
		CryptoKey2 a = this;
		byte[] b = a.keyId;
		return b;
    }

	
	
	public void SetKeyId(byte[] a)
    {
		CryptoKey2 b = this;
		b.keyId = ValueUtilities.CloneBytes(a);
	}

	
	public byte[] GetKeySubject()
    {
		CryptoKey2 a = this;
		byte[] b = a.keySubject;
		return b;
    }

	
	
	public void SetKeySubject(byte[] a)
    {
		CryptoKey2 b = this;
		b.keySubject = ValueUtilities.CloneBytes(a);
	}

	
	/// <summary>
	/// Branch order matters: symmetric first, then any public-key material, then HMAC, and
	/// otherwise the stored defaultAlgorithm.
	/// </summary>
	public string GetAlgorithm()
    {
		string a = null;
		CryptoKey2 b = this;
        if(b.FKey is SBSymmetricCrypto.TElSymmetricKeyMaterial)
            a = CryptoHelpers.GetSymmetricAlgorithmName((b.FKey as SBSymmetricCrypto.TElSymmetricKeyMaterial).Algorithm);
        else if(b.FKey is SBPublicKeyCrypto.TElPublicKeyMaterial)
            a = CryptoHelpers.GetPublicKeyAlgorithmName((b.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).Algorithm);
        else if(b.FKey is SBHashFunction.TElHMACKeyMaterial) {
            a = CryptoHelpers.GetDigestAlgorithmName((b.FKey as SBHashFunction.TElHMACKeyMaterial).Algorithm);
            // When the digest lookup gives "Unknown" or an empty string, the HMAC algorithm is
            // looked up again as a hash name.
            if(SBStrUtils.__Global.StringEquals(a, "Unknown", true) || SBStrUtils.__Global.StringIsEmpty(a))
                a = CryptoHelpers.GetHashAlgorithmName((b.FKey as SBHashFunction.TElHMACKeyMaterial).Algorithm);
        } else
            a = b.defaultAlgorithm;
        return a;
    }

	
	
	/// <summary>
	/// The algorithm can only be set before a key is assigned; afterwards this throws code
	/// 0x2900001.
	/// </summary>
	public void SetAlgorithm(string a)
    {
		CryptoKey2 b = this;
        if(b.FKey == null)
			b.defaultAlgorithm = a;
        else
            ValueUtilities.ThrowWithCode(0x2900001, "Cannot change algorithm for existing key");
    }

	
	public bool IsKeyValid()
    {
		CryptoKey2 a = this;
        // The type test is false for null, so without a key this returns false.
        return a.FKey is SBCustomCrypto.TElKeyMaterial?a.FKey.Valid:false;
    }

	
	/// <summary>
	/// Gives 0 when no key is held.
	/// </summary>
	public int GetBits()
    {
		CryptoKey2 a = this;
        return a.FKey is SBCustomCrypto.TElKeyMaterial?(a.FKey.Bits):0;
    }

	
	public bool IsPublicKeyPresent()
    {
		CryptoKey2 a = this;
        // Only public-key material can report this; symmetric and HMAC keys give false.
        return a.FKey is SBPublicKeyCrypto.TElPublicKeyMaterial && (a.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).PublicKey?true:false;
    }

	
	public bool IsSecretKeyPresent()
    {
		CryptoKey2 a = this;
        // Like the public-key check, this is false for symmetric and HMAC material.
        return a.FKey is SBPublicKeyCrypto.TElPublicKeyMaterial && (a.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey?true:false;
    }

	
	public bool IsSymmetricOrHmac()
    {
		CryptoKey2 a = this;
        return a.FKey is SBSymmetricCrypto.TElSymmetricKeyMaterial || a.FKey is SBHashFunction.TElHMACKeyMaterial?true:false;
    }

	
	public bool IsExportable()
    {
		CryptoKey2 a = this;
        return a.FKey is SBCustomCrypto.TElKeyMaterial && a.FKey.Exportable?true:false;
    }

	
	/// <summary>
	/// Only public-key material has a fingerprint; a null fingerprint gives length 0, and other
	/// keys give "".
	/// </summary>
	public string GetFingerprintHex()
    {
		string a = null;
		CryptoKey2 b = this;
        if(b.FKey is SBPublicKeyCrypto.TElPublicKeyMaterial) {
			byte[] c = (b.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).GetFingerprint();
			a = ValueUtilities.BytesToHex(c, 0, c?.Length??0);
        } else
			a = "";
        return a;
    }

	
	/// <summary>
	/// Symmetric and HMAC keys return their raw Key; public-key material returns the secret part
	/// when it has one, else the public part; anything else, including no key, gives an empty
	/// array.
	/// </summary>
	public byte[] GetKeyData()
    {
		byte[] a = ValueUtilities.EmptyBytes();
		CryptoKey2 b = this;
        if(b.FKey is SBSymmetricCrypto.TElSymmetricKeyMaterial)
            a = (b.FKey as SBSymmetricCrypto.TElSymmetricKeyMaterial).Key;
        else if(b.FKey is SBHashFunction.TElHMACKeyMaterial)
            a = (b.FKey as SBHashFunction.TElHMACKeyMaterial).Key;
        else if(b.FKey is SBPublicKeyCrypto.TElPublicKeyMaterial) {
            if((b.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
                a = (b.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret();
            else
                a = (b.FKey as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic();
        }
        return a;
    }

	
	/// <summary>
	/// Returns the key's IV array, or an empty array when the material is not symmetric.
	/// </summary>
	public byte[] GetIV()
    {
		CryptoKey2 a = this;
        if(a.FKey is SBSymmetricCrypto.TElSymmetricKeyMaterial)
            return (a.FKey as SBSymmetricCrypto.TElSymmetricKeyMaterial).IV;
        else
			return ValueUtilities.EmptyBytes();
    }

	
	
	/// <summary>
	/// Stores a clone of the input; non-symmetric material throws code 0x100002.
	/// </summary>
	public void SetIV(byte[] a)
    {
		CryptoKey2 b = this;
        if(b.FKey is SBSymmetricCrypto.TElSymmetricKeyMaterial)
			(b.FKey as SBSymmetricCrypto.TElSymmetricKeyMaterial).IV = SBBufferUtils.__Global.CloneArray(a);
        else
            ValueUtilities.ThrowWithCode(0x100002, "Unsupported key type");
	}

	
	/// <summary>
	/// Returns the HMAC nonce, or an empty array for any other material.
	/// </summary>
	public byte[] GetNonce()
    {
		CryptoKey2 a = this;
        if(a.FKey is SBHashFunction.TElHMACKeyMaterial)
            return (a.FKey as SBHashFunction.TElHMACKeyMaterial).Nonce;
        else
			return ValueUtilities.EmptyBytes();
    }

	
	
	/// <summary>
	/// Stores a clone of the input; non-HMAC material throws code 0x100002.
	/// </summary>
	public void SetNonce(byte[] a)
    {
		CryptoKey2 b = this;
        if(b.FKey is SBHashFunction.TElHMACKeyMaterial)
			(b.FKey as SBHashFunction.TElHMACKeyMaterial).Nonce = SBBufferUtils.__Global.CloneArray(a);
        else
            ValueUtilities.ThrowWithCode(0x100002, "Unsupported key type");
	}

	
	/// <summary>
	/// The curve id is mapped to a name through FindEcCurveName; non-EC material gives "".
	/// </summary>
	public string GetCurveName()
    {
		CryptoKey2 a = this;
        return a.FKey is SBPublicKeyCrypto.TElECKeyMaterial?CryptoHelpers.FindEcCurveName((a.FKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve):"";
    }

	
	
	/// <summary>
	/// For EC material the name is turned into a curve id with FindEcCurveId; otherwise whether
	/// this throws depends on the current CurveName.
	/// </summary>
	public void SetCurveName(string a)
    {
		CryptoKey2 b = this;
        if(b.FKey is SBPublicKeyCrypto.TElECKeyMaterial)
			(b.FKey as SBPublicKeyCrypto.TElECKeyMaterial).Curve = CryptoHelpers.FindEcCurveId(a);
        else if((b.CurveName?.Length ?? 0) > 0)
            ValueUtilities.ThrowWithCode(0x100002, "Unsupported key type");
	}

	
	/// <summary>
	/// ResetState runs while FKey is still null, leaving empty id and subject and an empty default
	/// algorithm.
	/// </summary>
	public CryptoKey2()
    {
		var a = this;
        a.ResetState();
		a.Prov = null;
	}
		

	
	/// <summary>
	/// Disposes the key material before the base class disposes its own state.
	/// </summary>
	public override void DisposeManaged()
    {
        object a = FKey;
        ValueUtilities.DisposeAndNull(ref a);
        FKey = (SBCustomCrypto.TElKeyMaterial)a;
        base.DisposeManaged();
    }

	
	/// <summary>
	/// This property and the ones after it forward to the Get and Set methods above and keep their
	/// null, empty and throwing behaviour.
	/// </summary>
	public byte[] KeyId {
		
		get {
			CryptoKey2 a = this;
			return a.GetKeyId();
            }
		
		
		set {
			CryptoKey2 a = this;
			a.SetKeyId(value);
            }
        }

	
	public byte[] KeySubject {
		
		get {
			CryptoKey2 a = this;
			return a.GetKeySubject();
            }
		
		
		set {
			CryptoKey2 a = this;
			a.SetKeySubject(value);
            }
        }

	
	public string Algorithm {
		
		get {
			CryptoKey2 a = this;
			return a.GetAlgorithm();
            }
		
		
		set {
			CryptoKey2 a = this;
			a.SetAlgorithm(value);
            }
        }

	
	/// <summary>
	/// Read-only properties that report on the current key material.
	/// </summary>
	public bool Valid {
		
		get {
			CryptoKey2 a = this;
			return a.IsKeyValid();
            }
        }

	
	public int Bits {
		
		get {
			CryptoKey2 a = this;
			return a.GetBits();
            }
        }

	
	public bool HasPublicKey {
		
		get {
			CryptoKey2 a = this;
			return a.IsPublicKeyPresent();
            }
        }

	
	public bool HasSecretKey {
		
		get {
			CryptoKey2 a = this;
			return a.IsSecretKeyPresent();
            }
        }

	
	public bool SymmetricOrHmac {
		
		get {
			CryptoKey2 a = this;
			return a.IsSymmetricOrHmac();
            }
        }

	
	public bool Exportable {
		
		get {
			CryptoKey2 a = this;
			return a.IsExportable();
            }
        }

	
	public byte[] KeyData {
		
		get {
			CryptoKey2 a = this;
			return a.GetKeyData();
            }
        }

	
	public byte[] IV {
		
		get {
			CryptoKey2 a = this;
			return a.GetIV();
            }
		
		
		set {
			CryptoKey2 a = this;
			a.SetIV(value);
            }
        }

	
	public byte[] Nonce {
		
		get {
			CryptoKey2 a = this;
			return a.GetNonce();
            }
		
		
		set {
			CryptoKey2 a = this;
			a.SetNonce(value);
            }
        }

	
	public string CurveName {
		
		get {
			CryptoKey2 a = this;
			return a.GetCurveName();
            }
		
		
		set {
			CryptoKey2 a = this;
			a.SetCurveName(value);
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutCryptoKeyManagerTypeEditor : global::Core.TypeEditorBase {
}
/// <summary>
/// The internal constructor wraps a Core.SecureBlackboxException2 by passing it to the base type.
/// </summary>
[System.Serializable]
public class SecureBlackboxCryptoKeyStorageException : SecureBlackboxException {
    public SecureBlackboxCryptoKeyStorageException() : base() { }
    public SecureBlackboxCryptoKeyStorageException(string msg) : base(msg) { }
    public SecureBlackboxCryptoKeyStorageException(string msg, System.Exception e) : base(msg, e) { }
    internal SecureBlackboxCryptoKeyStorageException (Core.SecureBlackboxException2 e) : base(e) {}
}
/// <summary>
/// OpId, Id and Obj are read-only to handlers; only Charset can be written back.
/// </summary>
public class CryptoKeyStorageSupercoreInterceptEventArgs : System.EventArgs {
	internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    
    public int OpId {
        get { return _opId; }
    }

    
    public string Id {
        get { return _id; }
    }

    
    public object Obj {
        get { return _obj; }
    }

    
    public string Charset {
        get { return _charset; }
        set { _charset = value; }
    }
}
/// <summary>
/// Carries an error code and text whose fields are set inside the assembly.
/// </summary>
public class CryptoKeyStorageErrorEventArgs : System.EventArgs {
	internal string Charset;

	
	internal int _ErrorCode;

	
	internal string _Description;

	
	public int ErrorCode {
		get{ return _ErrorCode; }
    }

	
	public string Description {
		get{ return _Description; }
    }
}
/// <summary>
/// Carries an event id and its parameter as strings.
/// </summary>
public class CryptoKeyStorageNotificationEventArgs : System.EventArgs {
	internal string Charset;

	
	internal string _EventID;

	
	internal string _EventParam;

	
	public string EventID {
		get{ return _EventID; }
    }

	
	public string EventParam {
		get{ return _EventParam; }
    }
}
/// <summary>
/// Password and Cancel are writable so a handler can return a password or abort the operation.
/// </summary>
public class CryptoKeyStoragePasswordNeededEventArgs : System.EventArgs {
	internal string Charset;

	
	internal string _NeededFor;

	
	internal string _Password;

	
	internal bool _Cancel;

	
	public string NeededFor {
		get{ return _NeededFor; }
    }

	
	public string Password {
		get{ return _Password; }
		set{ _Password = value; }
    }

	
	public bool Cancel {
		get{ return _Cancel; }
		set{ _Cancel = value; }
    }
}
/// <summary>
/// Reports the result of an asynchronous operation as an error code and description.
/// </summary>
public class CryptoKeyStorageAsyncCompletedEventArgs : System.EventArgs {
	internal int _ErrorCode;

	
	internal string _Description;

	
	public int ErrorCode {
		get{ return _ErrorCode; }
    }

	
	public string Description {
		get{ return _Description; }
    }
}
}
