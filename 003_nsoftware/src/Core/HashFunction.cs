/*
 * Computes a plain digest, an HMAC, or a JWS signed with an HMAC key over bytes, a file or a
 * stream, as set by the encoding type, hash algorithm and key given beforehand. Each one-shot
 * Compute method calls InitializeHash to build native objects from the current settings, produces
 * its output, and releases them in a finally block. Incremental hashing follows Reset, then any
 * number of Update, UpdateFile or UpdateStream calls, then Finish, which returns the digest and
 * releases the objects again. The native objects are shared fields, so a one-shot call made
 * between Reset and Finish discards the incremental state. A nested singleton factory creates
 * instances and also serves as the value converter.
 */
namespace Core
{
using Core;
using System;

using nsoftware.SecureBlackbox;

using SBCryptoProv;
using SBX509;
using SBHashFunction;
using SBJSON;
using SBJWCrypto;
using SBSymmetricCrypto;
using SBASN1Tree;
using SBTypes;
using SBStrUtils;
using SBUtils;

/// <summary>
/// Holds settings in fields until a Compute method or Reset turns them into native objects; a
/// non-null FHashFunction or FJWSignature marks the object as initialized, and the encoding type
/// cannot change while either is set.
/// </summary>
[TypeInfoAttribute("HashFunction", 5383, "")]
public class JwsHashFunction: ProviderSettings
{

/// <summary>
/// Native digest or HMAC engine, created only for encodings other than 3 and 4; the Update methods
/// and Finish refuse to run while it is null.
/// </summary>
protected internal SBHashFunction.TElHashFunction FHashFunction;

/// <summary>
/// HMAC key holder built from keyMaterial.KeyData on the non-JWS path; kept as a field so
/// ReleaseComponents can dispose it along with the engine.
/// </summary>
protected internal SBHashFunction.TElHMACKeyMaterial FHMACKeyMaterial;

/// <summary>
/// JWS signer, created only when encodingType is 3 or 4, together with FJWKey.
/// </summary>
protected internal SBJWCrypto.TElJWSignature FJWSignature;

protected internal SBJWCrypto.TElJWKey FJWKey;

/// <summary>
/// Passed as the provider argument when InitializeHash creates key material objects.
/// </summary>
protected internal SBCryptoProv.TElCustomCryptoProvider Prov;

protected internal int encodingType;

protected internal string hashAlgorithm;

/// <summary>
/// A CryptoKey2 created by SetKeyMaterial and filled from the caller's key; this class disposes it
/// on replacement and in DisposeManaged.
/// </summary>
protected internal CryptoKey2 keyMaterial;

/// <summary>
/// Stored reference only; ComputeStreamHash and UpdateStream read from it without disposing it.
/// </summary>
protected internal System.IO.Stream inputStream;

protected internal JwsSettingsStore jwsSettings;

/// <summary>
/// Set by the constructor only when its first argument implements IStatusEvents; otherwise it stays
/// null.
/// </summary>
protected internal IStatusEvents owner;

/// <summary>
/// Value of the TempPath configuration key, passed through GetConverter on both get and set.
/// </summary>
protected internal string tempPath;

// Methods

protected internal void InitializeHash()
{
	JwsHashFunction f = this;
	// Drops any objects from an earlier call first, so repeated initialization leaves nothing
	// undisposed, and any incremental hash in progress is discarded.
	f.ReleaseComponents();
	int a;
	if (keyMaterial != null)
	{
		// A key must wrap either HMAC or symmetric key material; with a key the name is resolved
		// as a digest algorithm, without one as a plain hash algorithm.
		if (!(!((object)keyMaterial.NativeKey is SBHashFunction.TElHMACKeyMaterial) ? (object)keyMaterial.NativeKey is SBSymmetricCrypto.TElSymmetricKeyMaterial : true))
		{
			ValueUtilities.ThrowWithCode(1048578, "Invalid key type");
		}
		a = CryptoHelpers.GetDigestAlgorithmId(hashAlgorithm);
	}
	else
	{
		a = CryptoHelpers.GetHashAlgorithmId(hashAlgorithm);
	}
	// An id of 32767 is treated as unsupported and stops initialization before any native object
	// is created.
	if (a == 32767)
	{
		ValueUtilities.ThrowWithCode(1048578, "Unsupported hash algorithm");
	}
	// Encodings 3 and 4 produce a JWS instead of a raw digest, and a JWS cannot be produced
	// without a key.
	if ((encodingType != 3 ? encodingType == 4 : true))
	{
		if (keyMaterial == null)
		{
			ValueUtilities.ThrowWithCode(1048578, "No key provided");
		}
		FJWSignature = new SBJWCrypto.TElJWSignature();
		SBSymmetricCrypto.TElSymmetricKeyMaterial b;
		object c;
		// Only three ids map to an HMAC JWS algorithm, e.g. 29444 gives HS384; any other id
		// disposes the new signer and throws, so no half-built signer is left in the field.
		switch (a)
		{
			case 29443:
				FJWSignature.@Algorithm = SBJWCrypto.TSBJWSignAlgorithm.@jwsalHS256;
				break;
			case 29444:
				FJWSignature.@Algorithm = SBJWCrypto.TSBJWSignAlgorithm.@jwsalHS384;
				break;
			case 29445:
				FJWSignature.@Algorithm = SBJWCrypto.TSBJWSignAlgorithm.@jwsalHS512;
				break;
			default:
				c = FJWSignature;
				ValueUtilities.DisposeAndNull(ref c);
				FJWSignature = (SBJWCrypto.TElJWSignature)c;
				FJWSignature = null;
				ValueUtilities.ThrowWithCode(1048578, "Unsupported hash algorithm");
				break;
		}
		FJWKey = new SBJWCrypto.TElJWKey(FJWSignature);
		// Symmetric key material loads directly; for HMAC key material its KeyData is assigned to
		// a temporary symmetric key that is disposed right after loading.
		if ((object)keyMaterial.NativeKey is SBSymmetricCrypto.TElSymmetricKeyMaterial)
		{
			FJWKey.@LoadFromKeyMaterial(keyMaterial.NativeKey);
		}
		else
		{
			b = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Prov);
			try
			{
				b.@Key = keyMaterial.KeyData;
				FJWKey.@LoadFromKeyMaterial(b);
			}
			finally
			{
				c = b;
				ValueUtilities.DisposeAndNull(ref c);
				b = (SBSymmetricCrypto.TElSymmetricKeyMaterial)c;
			}
		}
		FJWKey.@KeyUse = SBJWCrypto.TSBJWKeyUse.@jwuseSignature;
		// Each header may be a JSON object or an array and goes to the matching singular or plural
		// property; a null header leaves the signer's header unset.
		if ((object)jwsSettings.NativeProtectedHeader is SBJSON.TElJsonObject)
		{
			FJWSignature.@ProtectedHeader = (object)jwsSettings.NativeProtectedHeader as SBJSON.TElJsonObject;
		}
		else if ((object)jwsSettings.NativeProtectedHeader is SBJSON.TElJsonArray)
		{
			FJWSignature.@ProtectedHeaders = (object)jwsSettings.NativeProtectedHeader as SBJSON.TElJsonArray;
		}
		if ((object)jwsSettings.NativeUnprotectedHeader is SBJSON.TElJsonObject)
		{
			FJWSignature.@UnprotectedHeader = (object)jwsSettings.NativeUnprotectedHeader as SBJSON.TElJsonObject;
		}
		else if ((object)jwsSettings.NativeUnprotectedHeader is SBJSON.TElJsonArray)
		{
			FJWSignature.@UnprotectedHeaders = (object)jwsSettings.NativeUnprotectedHeader as SBJSON.TElJsonArray;
		}
		// Header parameter name lists are passed on as plain strings, for example the default kid
		// from JwsSettingsStore.
		FJWSignature.@KeyHeaderParams = jwsSettings.KeyHeaderParams;
		FJWSignature.@UnprotectedHeaderParams = jwsSettings.UnprotectedHeaderParams;
	}
	else
	{
		// Non-JWS path: a key turns the engine into an HMAC over KeyData; without a key a plain
		// digest engine is built with a null provider.
		if (keyMaterial != null)
		{
			FHMACKeyMaterial = new SBHashFunction.TElHMACKeyMaterial(Prov);
			FHMACKeyMaterial.@Key = keyMaterial.KeyData;
			FHashFunction = new SBHashFunction.TElHashFunction(a, FHMACKeyMaterial);
		}
		else
		{
			FHashFunction = new SBHashFunction.TElHashFunction(a, (SBCryptoProv.TElCustomCryptoProvider)null);
		}
		// Encoding 2 asks the engine for Base64 output; other values leave the engine's default
		// output encoding.
		if (encodingType == 2)
		{
			FHashFunction.@OutputEncoding = SBHashFunction.TSBHashEncoding.@heBase64;
		}
	}
}


/// <summary>
/// Disposes and nulls each native object that is set; a second call finds all four fields null and
/// does nothing. Afterwards the Update methods and Finish report the function as not initialized.
/// </summary>
protected internal void ReleaseComponents()
{
	object a;
	if (FHMACKeyMaterial != null)
	{
		a = FHMACKeyMaterial;
		ValueUtilities.DisposeAndNull(ref a);
		FHMACKeyMaterial = (SBHashFunction.TElHMACKeyMaterial)a;
		FHMACKeyMaterial = null;
	}
	if (FHashFunction != null)
	{
		a = FHashFunction;
		ValueUtilities.DisposeAndNull(ref a);
		FHashFunction = (SBHashFunction.TElHashFunction)a;
		FHashFunction = null;
	}
	if (FJWKey != null)
	{
		a = FJWKey;
		ValueUtilities.DisposeAndNull(ref a);
		FJWKey = (SBJWCrypto.TElJWKey)a;
		FJWKey = null;
	}
	if (FJWSignature != null)
	{
		a = FJWSignature;
		ValueUtilities.DisposeAndNull(ref a);
		FJWSignature = (SBJWCrypto.TElJWSignature)a;
		FJWSignature = null;
	}
}

public int GetEncodingType()
{
	int a = encodingType;
	return a;
}

public void SetEncodingType([LabelAttribute("CryptoEncodingType")] int a)
{
	// The encoding is fixed while native objects exist, that is between Reset and Finish, because
	// InitializeHash chose the object types from it.
	if (FHashFunction == null ? !(FJWSignature == null) : true)
	{
		ValueUtilities.ThrowWithCode(1048579, "Cannot change encoding for initialized function");
	}
	int b = ~a;
	int d;
	if ((b != 0 && b != 1 && b != 2 && b != 3 && b != 4))
	{
		d = 0;
	}
	else
	{
		d = 1;
	}
	if (d != 0)
	{
		ValueUtilities.ThrowWithCode(1048580, "Unsupported output encoding");
	}
	encodingType = a;
}

public string GetHashAlgorithm()
{
	string a = hashAlgorithm;
	return a;
}

public void SetHashAlgorithm(string a)
{
	// Not validated here; an unknown name fails only when InitializeHash looks it up.
	hashAlgorithm = a;
}

public CryptoKey2 GetKeyMaterial()
{
	CryptoKey2 a = keyMaterial;
	return a;
}

public void SetKeyMaterial(CryptoKey2 a)
{
	// Passing the instance already held does nothing, which avoids disposing it and then filling a
	// new key from the disposed object.
	if ((object)a != (object)keyMaterial)
	{
		if (keyMaterial != null)
		{
			try
			{
				object b = keyMaterial;
				ValueUtilities.DisposeAndNull(ref b);
				keyMaterial = (CryptoKey2)b;
			}
			finally
			{
				keyMaterial = null;
			}
		}
		// The caller's object is never stored: a new CryptoKey2 is filled from it with CopyFrom,
		// so disposal here touches only the instance this class created. Otherwise the key stays
		// null.
		if (StreamUtils.IsNotNull(a))
		{
			keyMaterial = new CryptoKey2();
			keyMaterial.CopyFrom((CloneableItem)a);
		}
	}
}

public System.IO.Stream GetInputStream()
{
	System.IO.Stream a = inputStream;
	return a;
}

public void SetInputStream(System.IO.Stream a)
{
	inputStream = a;
}

public JwsSettingsStore GetJwsSettings()
{
	JwsSettingsStore a = jwsSettings;
	return a;
}

protected internal override string GetConfig(string a)
{
	string b;
	// Only TempPath is handled here; every other key goes to the base class.
	if (SBStrUtils.__Global.@StringEquals(a, "TempPath", true))
	{
		b = GetConverter().FormatString(tempPath);
	}
	else
	{
		b = base.GetConfig(a);
	}
	return b;
}

protected internal override void SetConfig(string a, string b)
{
	if (SBStrUtils.__Global.@StringEquals(a, "TempPath", true))
	{
		tempPath = GetConverter().FormatRaw(b);
	}
	else
	{
		base.SetConfig(a, b);
	}
}

/// <summary>
/// Starts unconfigured: SHA256, encoding type 0, no key or stream, and an empty JwsSettingsStore;
/// no native object exists until Reset or a Compute method runs.
/// </summary>
public JwsHashFunction(object a, object b) : base(a, b)
{
	if (a is IStatusEvents)
	{
		owner = (IStatusEvents)a;
	}
	FHashFunction = null;
	FHMACKeyMaterial = null;
	FJWSignature = null;
	FJWKey = null;
	Prov = null;
	encodingType = 0;
	hashAlgorithm = "SHA256";
	keyMaterial = null;
	inputStream = null;
	jwsSettings = new JwsSettingsStore();
	tempPath = "";
	RetrieverRegistrar.GetInstance().EnsureInitialized();
}

public override void DisposeManaged()
{
	JwsHashFunction b = this;
	// Native objects go first, then the owned key copy and the JWS settings, then the base class.
	b.ReleaseComponents();
	object a = keyMaterial;
	ValueUtilities.DisposeAndNull(ref a);
	keyMaterial = (CryptoKey2)a;
	a = jwsSettings;
	ValueUtilities.DisposeAndNull(ref a);
	jwsSettings = (JwsSettingsStore)a;
	base.DisposeManaged();
}

public static void RegisterSelf()
{
	RegisterDescriptor(JwsHashFunction.HashFunctionFactory.Instance12);
}

public static void UnregisterSelf()
{
	UnregisterDescriptor(JwsHashFunction.HashFunctionFactory.Instance12);
}

[MethodInfoAttribute("Hash")]
public byte[] ComputeHash(byte[] a)
{
	JwsHashFunction g = this;
	g.InitializeHash();
	try
	{
		// Encoding 3 makes the signer emit compact JWS, encoding 4 the JSON form, whose temporary
		// object is disposed once its Text is read; either string is returned as UTF-8 bytes.
		if ((encodingType != 3 ? encodingType == 4 : true))
		{
			FJWSignature.@Payload = a;
			SBJSON.TElJsonObject b;
			string c;
			if (encodingType == 3)
			{
				c = FJWSignature.@SignToCompact(FJWKey);
			}
			else
			{
				b = FJWSignature.@SignToJSON(FJWKey);
				try
				{
					c = b.@Text;
				}
				finally
				{
					object d = b;
					ValueUtilities.DisposeAndNull(ref d);
					b = (SBJSON.TElJsonObject)d;
				}
			}
			return SBStrUtils.__Global.@StrToUTF8(c);
		}
		else
		{
			FHashFunction.@Update(a);
			return FHashFunction.@Finish();
		}
	}
	finally
	{
		// Runs on every exit, so the object is left uninitialized and a following Update needs
		// Reset first.
		g.ReleaseComponents();
	}
}

[MethodInfoAttribute("HashFile")]
public byte[] ComputeFileHash(string a)
{
	JwsHashFunction h = this;
	// Filename checks run before InitializeHash, so a bad name leaves an incremental hash in
	// progress intact; a valid call discards it.
	if (ValueUtilities.IsNullOrEmptyString(a))
	{
		ValueUtilities.ThrowWithCode(1048577, "The source filename is empty");
	}
	if (!System.IO.File.Exists(a))
	{
		ValueUtilities.ThrowWithCode(42991618, "The source file does not exist");
	}
	h.InitializeHash();
	try
	{
		SBJSON.TElJsonObject b;
		System.IO.Stream c = StreamUtils.OpenReadStream(a);
		string d;
		object e;
		try
		{
			if ((encodingType != 3 ? encodingType == 4 : true))
			{
				// The JWS path reads the whole file into memory as the payload, while the digest
				// path feeds the stream through the engine.
				FJWSignature.@Payload = SBStreams.__Global.@StreamReadAllFromCurrentPosition(c);
				if (encodingType == 3)
				{
					d = FJWSignature.@SignToCompact(FJWKey);
				}
				else
				{
					b = FJWSignature.@SignToJSON(FJWKey);
					try
					{
						d = b.@Text;
					}
					finally
					{
						e = b;
						ValueUtilities.DisposeAndNull(ref e);
						b = (SBJSON.TElJsonObject)e;
					}
				}
				return SBStrUtils.__Global.@StrToUTF8(d);
			}
			else
			{
				FHashFunction.@UpdateStream(c, 0L);
				return FHashFunction.@Finish();
			}
		}
		finally
		{
			// The file stream is opened in this method, so it is disposed here, before
			// ReleaseComponents runs in the outer finally.
			e = c;
			ValueUtilities.DisposeAndNull(ref e);
			c = (System.IO.Stream)e;
		}
	}
	finally
	{
		h.ReleaseComponents();
	}
}

[MethodInfoAttribute("HashStream")]
public byte[] ComputeStreamHash()
{
	JwsHashFunction f = this;
	// The JWS path reads from the stream's current position; the stream is not disposed here and
	// stays with whoever set it.
	if (inputStream == null)
	{
		ValueUtilities.ThrowWithCode(1048578, "No input stream provided");
	}
	f.InitializeHash();
	try
	{
		if ((encodingType != 3 ? encodingType == 4 : true))
		{
			FJWSignature.@Payload = SBStreams.__Global.@StreamReadAllFromCurrentPosition(inputStream);
			SBJSON.TElJsonObject a;
			string b;
			if (encodingType == 3)
			{
				b = FJWSignature.@SignToCompact(FJWKey);
			}
			else
			{
				a = FJWSignature.@SignToJSON(FJWKey);
				try
				{
					b = a.@Text;
				}
				finally
				{
					object c = a;
					ValueUtilities.DisposeAndNull(ref c);
					a = (SBJSON.TElJsonObject)c;
				}
			}
			return SBStrUtils.__Global.@StrToUTF8(b);
		}
		else
		{
			FHashFunction.@UpdateStream(inputStream, 0L);
			return FHashFunction.@Finish();
		}
	}
	finally
	{
		f.ReleaseComponents();
	}
}

[MethodInfoAttribute("Reset")]
public override void Reset()
{
	JwsHashFunction b = this;
	// Only digest and HMAC encodings support incremental hashing; for encodings 3 and 4 it throws
	// before touching existing objects. Otherwise it rebuilds the engine, discarding any data
	// already fed in.
	if ((encodingType != 3 ? encodingType == 4 : true))
	{
		ValueUtilities.ThrowWithCode(1048578, "Partial hashing is not yet implemented for JSON encoding");
	}
	b.InitializeHash();
}

[MethodInfoAttribute("Update")]
public void Update(byte[] a)
{
	// Requires a prior Reset, since outside the Compute methods FHashFunction exists only between
	// Reset and Finish.
	if (FHashFunction == null)
	{
		ValueUtilities.ThrowWithCode(1048579, "The hash function is not initialized");
	}
	FHashFunction.@Update(a);
}

[MethodInfoAttribute("UpdateFile")]
public void UpdateFile(string a)
{
	if (FHashFunction == null)
	{
		ValueUtilities.ThrowWithCode(1048579, "The hash function is not initialized");
	}
	if (ValueUtilities.IsNullOrEmptyString(a))
	{
		ValueUtilities.ThrowWithCode(1048577, "The source filename is empty");
	}
	if (!System.IO.File.Exists(a))
	{
		ValueUtilities.ThrowWithCode(42991618, "The source file does not exist");
	}
	// Opens and disposes its own stream; the data is added to the running hash, which is not
	// finished here.
	System.IO.Stream b = StreamUtils.OpenReadStream(a);
	try
	{
		FHashFunction.@UpdateStream(b, 0L);
	}
	finally
	{
		object c = b;
		ValueUtilities.DisposeAndNull(ref c);
		b = (System.IO.Stream)c;
	}
}

[MethodInfoAttribute("UpdateStream")]
public void UpdateStream()
{
	if (FHashFunction == null)
	{
		ValueUtilities.ThrowWithCode(1048579, "The hash function is not initialized");
	}
	// Both the initialized engine and an input stream are required; the stream is fed in but not
	// closed.
	if (inputStream == null)
	{
		ValueUtilities.ThrowWithCode(1048578, "No input stream provided");
	}
	FHashFunction.@UpdateStream(inputStream, 0L);
}

[MethodInfoAttribute("Finish")]
public byte[] Finish()
{
	JwsHashFunction b = this;
	if (FHashFunction == null)
	{
		ValueUtilities.ThrowWithCode(1048579, "The hash function is not initialized");
	}
	// Completes the digest, then releases every native object, so the next incremental hash needs
	// another Reset. If the engine's Finish throws, the objects stay in place.
	byte[] a = FHashFunction.@Finish();
	b.ReleaseComponents();
	return a;
}

public override ComponentBase.ValueConverter GetConverter()
{
	// The factory singleton doubles as this component's value converter, used by the TempPath
	// config methods.
	return JwsHashFunction.HashFunctionFactory.Instance12;
}

/// <summary>
/// The argument is not used; the call forwards to Open2 on the shared
/// ProviderSettings.ProviderFactory.Instance.
/// </summary>
public static void RegisterDescriptor(ComponentBase.ValueConverter a)
{
	ProviderSettings.ProviderFactory.Instance.Open2();
}

public static void UnregisterDescriptor(ComponentBase.ValueConverter a)
{
	ProviderSettings.ProviderFactory.Instance.Close2();
}


/// <summary>
/// Singleton factory: Instance12 is built once in the static constructor, the constructor is
/// protected, and CreateComponent passes both arguments straight to the JwsHashFunction
/// constructor.
/// </summary>
public class HashFunctionFactory : ProviderSettings.ProviderFactory
{
	public static readonly JwsHashFunction.HashFunctionFactory Instance12;

	// Methods

	protected internal HashFunctionFactory()
	{
	}

	static HashFunctionFactory()
	{
		Instance12 = new JwsHashFunction.HashFunctionFactory();
	}

	public override System.Type GetComponentType()
	{
		return typeof(JwsHashFunction);
	}

	public override object CreateComponent(object a, object b)
	{
		return new JwsHashFunction(a, b);
	}

	/// <summary>
	/// Open2 and Close2 route back to the static RegisterDescriptor and UnregisterDescriptor,
	/// passing this factory.
	/// </summary>
	public override void Open2()
	{
		JwsHashFunction.RegisterDescriptor(this);
	}

	public override void Close2()
	{
		JwsHashFunction.UnregisterDescriptor(this);
	}
}
}
}
