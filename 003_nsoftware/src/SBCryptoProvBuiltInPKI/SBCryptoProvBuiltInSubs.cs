/*
 * Base class for built-in public-key operations: encrypt, decrypt, sign, detached sign, verify and
 * detached verify, each for byte buffers and for streams. Every one-shot method checks capability
 * and key kind, clears state with PrepareForOperation, then drives the virtual Init, Update and
 * Final hooks. In this class those hooks throw, so a subclass must override them. The hooks hand
 * results back through WriteToOutput, which appends to FOutput in buffer mode or writes to
 * FOutputStream in stream mode. The buffer methods also support a size query: passing OutSize 0
 * returns the estimated size and does no work. The nested MetaClass singleton answers class-level
 * queries and builds key objects by algorithm number.
 */
using System;
using System.IO;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBStreams;
using SBUtils;
using SBBufferUtils;
using talvilin;

#pragma warning disable CS0219
#pragma warning disable CS0693
#pragma warning disable CS0108

namespace SBCryptoProvBuiltInPKI
{

/// <summary>
/// Holds the state of one operation at a time. Every public entry point resets the output fields
/// first, so an instance must not run two operations at once.
/// </summary>
public class TElBuiltInPublicKeyCrypto : SBBaseClasses.TSBDisposableBase {
/// <summary>
/// Encrypt and Verify require this key to report IsPublic. Decrypt and Sign require IsSecret. A
/// null key fails those checks with the "key not found" error.
/// </summary>
protected internal TElCustomCryptoKey FKeyMaterial;
/// <summary>
/// Collects the result in buffer mode. WriteToOutput grows it, and the buffer methods copy it out
/// or compare its length with OutSize.
/// </summary>
protected internal byte[] FOutput;
protected internal Stream FOutputStream;
/// <summary>
/// Chooses where WriteToOutput sends data. The stream methods set it to true only after
/// PrepareForOperation, because PrepareForOperation clears it.
/// </summary>
protected internal bool FOutputIsStream;
/// <summary>
/// This class only ever clears this flag, in Reset and PrepareForOperation.
/// </summary>
protected internal bool FFinished;
protected internal bool FInputIsHash;
/// <summary>
/// This class only clears this reference, in Destroy.
/// </summary>
protected internal TElCustomCryptoProvider FCryptoProvider;
protected internal TSBHardwareCryptoUsePolicy FHardwareCryptoUsePolicy;

/// <summary>
/// The base version throws, so reading SupportsEncryption on a plain instance raises an error
/// instead of returning false. Encrypt and Decrypt read that property first.
/// </summary>
protected internal virtual bool GetSupportsEncryption()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

protected internal virtual bool GetSupportsSigning()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

/// <summary>
/// The base version only stores the key. The KeyMaterial setter routes through here, so an override
/// sees every assignment.
/// </summary>
protected internal virtual void SetKeyMaterial(TElCustomCryptoKey Material)
{
	FKeyMaterial = Material;
}

/// <summary>
/// Gives subclass hooks one path for emitting output in either mode. In buffer mode it grows
/// FOutput and copies the new bytes to the end; a null FOutput counts as length 0. Example: with 10
/// bytes already held and Size 6, FOutput becomes 16 bytes, and the new data lands at positions 10
/// to 15.
/// </summary>
protected internal virtual void WriteToOutput(byte[] Buffer, int Index, int Size)
{
	if (FOutputIsStream)
		SBStreams.__Global.StreamWrite(FOutputStream, Buffer, Index, Size);
	else
	{
		var I = (FOutput != null) ? FOutput.Length : 0;
		SBUtils.__Global.SetLength(ref FOutput, I + Size);
		SBBufferUtils.__Global.SBMove(Buffer, Index, FOutput, I, Size);
	}
}

/// <summary>
/// Has the same body as PrepareForOperation. It empties the output and returns to buffer mode with
/// no stream attached.
/// </summary>
protected internal virtual void Reset()
{
	SBUtils.__Global.SetLength(ref FOutput, 0);
	FOutputStream = null;
	FOutputIsStream = false;
	FFinished = false;
}

/// <summary>
/// Each public operation calls this before estimating size, so output from an earlier call never
/// leaks into the next result.
/// </summary>
protected internal virtual void PrepareForOperation()
{
	SBUtils.__Global.SetLength(ref FOutput, 0);
	FOutputStream = null;
	FOutputIsStream = false;
	FFinished = false;
}

/// <summary>
/// Forwards to CheckAlgorithmSupport with the base MetaClass singleton; in this class that answers
/// false for every input.
/// </summary>
protected internal static bool IsAlgorithmSupported(int Alg)
{
	return CheckAlgorithmSupport(MetaClass.Instance, Alg);
}

protected internal static bool IsAlgorithmSupported(byte[] OID)
{
	return CheckAlgorithmSupport(MetaClass.Instance, OID);
}

/// <summary>
/// Forwards to ReadDisplayName and ReadDescriptionText with the base singleton.
/// </summary>
protected internal static string GetName()
{
	return ReadDisplayName(MetaClass.Instance);
}

protected internal static string GetDescription()
{
	return ReadDescriptionText(MetaClass.Instance);
}

public TElCustomCryptoKey KeyMaterial
{
	get { return FKeyMaterial; }
	set
	{
		SetKeyMaterial(value);
	}
}

public bool SupportsEncryption
{
	get { return GetSupportsEncryption(); }
}

public bool SupportsSigning
{
	get { return GetSupportsSigning(); }
}

public bool InputIsHash
{
	get { return FInputIsHash; }
	set { FInputIsHash = value; }
}

public TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy
{
	get { return FHardwareCryptoUsePolicy; }
	set { FHardwareCryptoUsePolicy = value; }
}

/// <summary>
/// Hardware use defaults to hcupAuto. The other constructors chain here.
/// </summary>
public TElBuiltInPublicKeyCrypto() : base()
{
	FHardwareCryptoUsePolicy = TSBHardwareCryptoUsePolicy.hcupAuto;
}

/// <summary>
/// The base class ignores the OID and Alg arguments; both constructors only run the parameterless
/// one.
/// </summary>
public TElBuiltInPublicKeyCrypto(byte[] OID) : this()
{
}

public TElBuiltInPublicKeyCrypto(int Alg) : this()
{
}

/// <summary>
/// Frees the output buffer and drops references to the key, stream and provider. It does not
/// dispose the stream or the key.
/// </summary>
public override void Destroy()
{
	SBUtils.__Global.ReleaseArray(ref FOutput);
	FKeyMaterial = null;
	FOutputStream = null;
	FCryptoProvider = null;
	base.Destroy();
}

/// <summary>
/// Sign, Verify, Encrypt and Decrypt each use their Init/Update/Final hooks as a group. The
/// one-shot methods always call Final from a finally block, so Final also runs when Update throws.
/// </summary>
public virtual void SignInit(bool Detached)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void SignUpdate(byte[] Buffer, int Index, int Size)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void EncryptInit()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void EncryptUpdate(byte[] Buffer, int Index, int Size)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void EncryptFinal()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void DecryptInit()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void DecryptUpdate(byte[] Buffer, int Index, int Size)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void DecryptFinal()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual void VerifyUpdate(byte[] Buffer, int Index, int Size)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

public virtual int VerifyFinal()
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

/// <summary>
/// Checks run in this order: capability, then public key, then size. Example with an estimate of
/// 256: OutSize 0 sets OutSize to 256 and returns without encrypting. OutSize 100 throws "Buffer
/// too small". OutSize 300 runs the operation.
/// </summary>
public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
{
	if (!SupportsEncryption)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsPublic)))
		throw new EElBuiltInCryptoProviderError(88098, "Public key not found");

	PrepareForOperation();

	var EstimatedSize = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoEncrypt);
	if (EstimatedSize > OutSize)
	{
		if (OutSize == 0)
		{
			OutSize = EstimatedSize;
			return;
		}
		else
			throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
	};

	// EncryptFinal sits in the finally block, so it runs even when EncryptUpdate throws. An
	// exception from Final replaces the one from Update.
	EncryptInit();
	try
	{
		EncryptUpdate(InBuffer, InIndex, InSize);
	}
	finally
	{
		EncryptFinal();
	};

	// Buffer mode is active here, so the ciphertext sits in FOutput. It is checked against the
	// caller's capacity, OutSize is set to its real length, and then it is copied to OutIndex.
	if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
		throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
	else
		OutSize = (FOutput != null) ? FOutput.Length : 0;

	SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
}

/// <summary>
/// Count 0 means "everything left in InStream". The size estimate's return value is ignored, but an
/// exception from it stops the call before EncryptInit.
/// </summary>
public void Encrypt(Stream InStream, Stream OutStream, int Count = 0)
{
  if (!SupportsEncryption)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsPublic)))
		throw new EElBuiltInCryptoProviderError(88098, "Public key not found");

	byte[] Buffer = null;

	SBUtils.__Global.SetLength(ref Buffer, 4096);

	PrepareForOperation();

	if (Count == 0)
		Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);

	EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoEncrypt);

	// Switches to stream mode so that hook output written through WriteToOutput goes straight to
	// OutStream, not into FOutput.
	FOutputStream = OutStream;
	FOutputIsStream = true;

	EncryptInit();
	try
	{
		while (Count > 0)
		{
			// Each pass reads at most 4096 bytes or the remaining Count, whichever is smaller.
			// Example: Count 10000 gives reads of 4096, 4096 and 1808.
			int I = SBStreams.__Global.StreamReadAvailable(InStream, Buffer, 0, (int)Math.Min((long)((Buffer != null) ? Buffer.Length : 0), (long)Count));
			EncryptUpdate(Buffer, 0, I);
			Count -= I;
		};
	}
	finally
	{
		EncryptFinal();
	};

	SBUtils.__Global.ReleaseArray(ref Buffer);
}

/// <summary>
/// Decryption is gated on SupportsEncryption too, because there is no separate decryption
/// capability. It needs the secret key. Otherwise it follows the same size-query and copy steps as
/// Encrypt.
/// </summary>
public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
{
	if (!SupportsEncryption)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsSecret)))
		throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");

	PrepareForOperation();

	var EstimatedSize = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoDecrypt);
	if (EstimatedSize > OutSize)
	{
		if (OutSize == 0)
		{
			OutSize = EstimatedSize;
			return;
		}
		else
			throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
	};

	DecryptInit();
	try
	{
		DecryptUpdate(InBuffer, InIndex, InSize);
	}
	finally
	{
		DecryptFinal();
	};

	if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
		throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
	else
		OutSize = (FOutput != null) ? FOutput.Length : 0;

	SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
}

/// <summary>
/// This is the stream form of Decrypt and uses the same 4096-byte chunking and the same Count-0
/// rule as the Encrypt stream overload.
/// </summary>
public void Decrypt(Stream InStream, Stream OutStream, int Count = 0)
{
  if (!SupportsEncryption)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsSecret)))
		throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");

	byte[] Buffer = null;

	SBUtils.__Global.SetLength(ref Buffer, 4096);

	PrepareForOperation();

	if (Count == 0)
		Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);

	EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoDecrypt);

	FOutputStream = OutStream;
	FOutputIsStream = true;

	DecryptInit();
	try
	{
		while (Count > 0)
		{
			int I = SBStreams.__Global.StreamReadAvailable(InStream, Buffer, 0, (int)Math.Min((long)((Buffer != null) ? Buffer.Length : 0), (long)Count));
			DecryptUpdate(Buffer, 0, I);
			Count -= I;
		}
	}
	finally
	{
		DecryptFinal();
	};

	SBUtils.__Global.ReleaseArray(ref Buffer);
}

/// <summary>
/// Unlike Encrypt, this passes OutBuffer, OutIndex and OutSize straight to SignFinal, which writes
/// the signature and updates OutSize itself. Nothing is copied from FOutput afterwards; FOutput's
/// length is only compared with the OutSize that SignFinal left.
/// </summary>
public void Sign(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
{
	if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsSecret)))
		throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");

	PrepareForOperation();

	int EstimatedSize = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoSign);
	if (EstimatedSize > OutSize)
	{
		if (OutSize == 0)
		{
			OutSize = EstimatedSize;
			return;
		}
		else
			throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
	};

	// SignInit(false) selects the non-detached form; SignDetached passes true.
	SignInit(false);
	try
	{
		SignUpdate(InBuffer, InIndex, InSize);
	}
	finally
	{
		SignFinal(ref OutBuffer, OutIndex, ref OutSize);
	};

	if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
		throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
}

/// <summary>
/// Stream signing relies on the hooks sending output through WriteToOutput to OutStream.
/// </summary>
public void Sign(Stream InStream, Stream OutStream, int Count = 0)
{
  if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsSecret)))
		throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");

	byte[] Buffer = null;
	byte[] Temp = null;
	int I, Size;

	SBUtils.__Global.SetLength(ref Buffer, 4096);

	PrepareForOperation();

	if (Count == 0)
		Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);

	EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoSign);

	FOutputStream = OutStream;
	FOutputIsStream = true;

	SignInit(false);
	try
	{
		while (Count > 0)
		{
			I = SBStreams.__Global.StreamReadAvailable(InStream, Buffer, 0, (int)Math.Min((long)((Buffer != null) ? Buffer.Length : 0), (long)Count));
			SignUpdate(Buffer, 0, I);
			Count -= I;
		}
	}
	finally
	{
    // SignFinal gets an empty array and Size 0, so no signature is placed in Temp by this method.
    // Any bytes must reach OutStream through WriteToOutput.
    Size = 0;

		Temp = SBUtils.__Global.EmptyArray();
		SignFinal(ref Temp, 0, ref Size);
	};

	SBUtils.__Global.ReleaseArray(ref Buffer);
}

/// <summary>
/// Same flow as Sign, but it sizes the output with pkoSignDetached and starts the hooks with
/// SignInit(true).
/// </summary>
public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
{
	if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsSecret)))
		throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");

	PrepareForOperation();

	var EstimatedSize = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoSignDetached);
	if (EstimatedSize > OutSize)
	{
		if (OutSize == 0)
		{
			OutSize = EstimatedSize;
			return;
		}
		else
			throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
	};

	SignInit(true);
	try
	{
		SignUpdate(InBuffer, InIndex, InSize);
	}
	finally
	{
		SignFinal(ref OutBuffer, OutIndex, ref OutSize);
	};

	if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
		throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
}

/// <summary>
/// Same flow as the Sign stream overload, with the detached flag and the matching estimate.
/// </summary>
public void SignDetached(Stream InStream, Stream OutStream, int Count = 0)
{
  if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsSecret)))
		throw new EElBuiltInCryptoProviderError(88098, "Secret key not found");

	byte[] Buffer = null;
	byte[] Temp = null;
	int I, Size;

	SBUtils.__Global.SetLength(ref Buffer, 4096);

	PrepareForOperation();

	if (Count == 0)
		Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);

	EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoSignDetached);

	FOutputStream = OutStream;
	FOutputIsStream = true;

	SignInit(true);
	try
	{
		while (Count > 0)
		{
			I = SBStreams.__Global.StreamReadAvailable(InStream, Buffer, 0, (int)Math.Min((long)((Buffer != null) ? Buffer.Length : 0), (long)Count));
			SignUpdate(Buffer, 0, I);
			Count -= I;
		}
	}
	finally
	{
    Size = 0;

		Temp = SBUtils.__Global.EmptyArray();
		SignFinal(ref Temp, 0, ref Size);
	};

	SBUtils.__Global.ReleaseArray(ref Buffer);
}

/// <summary>
/// The return value comes from VerifyFinal. In the size-query case (OutSize 0 with a larger
/// estimate), it returns 3 with OutSize set and runs no verification.
/// </summary>
public int Verify(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
{
	int result = 0;
	if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsPublic)))
		throw new EElBuiltInCryptoProviderError(88098, "Public key not found");

	PrepareForOperation();

	var EstimatedSize = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoVerify);
	if (EstimatedSize > OutSize)
	{
		if (OutSize == 0)
		{
			OutSize = EstimatedSize;
			result = 3;
			return result;
		}
		else
			throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
	};

	// No separate signature is passed: the signed data is expected to arrive through VerifyUpdate.
	VerifyInit(false, null, 0, 0);
	try
	{
		VerifyUpdate(InBuffer, InIndex, InSize);
	}
	finally
	{
		// VerifyFinal runs in the finally block. If VerifyUpdate throws, that exception
		// propagates, and the value captured here is lost.
		result = VerifyFinal();
	};

	// Any recovered content is in FOutput because buffer mode is active. It is size-checked and
	// copied to OutBuffer just as in Encrypt.
	if (((FOutput != null) ? FOutput.Length : 0) > OutSize)
		throw new EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
	else
		OutSize = (FOutput != null) ? FOutput.Length : 0;

	SBBufferUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
	return result;
}

/// <summary>
/// Recovered content goes to OutStream. The method returns VerifyFinal's result.
/// </summary>
public int Verify(Stream InStream, Stream OutStream, int Count = 0)
{
  int result = 0;
  if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsPublic)))
		throw new EElBuiltInCryptoProviderError(88098, "Public key not found");

	byte[] Buffer = null;
	int I;
	SBUtils.__Global.SetLength(ref Buffer, 4096);

	PrepareForOperation();

	if (Count == 0)
		Count = (int)SBStreams.__Global.StreamBytesRemaining(InStream);

	EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoVerify);

	FOutputStream = OutStream;
	FOutputIsStream = true;

	VerifyInit(false, null, 0, 0);
	try
	{
		while (Count > 0)
		{
			I = SBStreams.__Global.StreamReadAvailable(InStream, Buffer, 0, (int)Math.Min((long)((Buffer != null) ? Buffer.Length : 0), (long)Count));
			VerifyUpdate(Buffer, 0, I);
			Count -= I;
		}
	}
	finally
	{
		result = VerifyFinal();
	};

	SBUtils.__Global.ReleaseArray(ref Buffer);

	return result;
}

/// <summary>
/// The signature bytes go directly to VerifyInit; the data follows through a single VerifyUpdate.
/// This overload does no size estimate.
/// </summary>
public int VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize)
{
	int result = 0;
	if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsPublic)))
		throw new EElBuiltInCryptoProviderError(88098, "Public key not found");

	VerifyInit(true, SigBuffer, SigIndex, SigSize);
	try
	{
		VerifyUpdate(InBuffer, InIndex, InSize);
	}
	finally
	{
		result = VerifyFinal();
	};

	return result;
}

/// <summary>
/// A count of 0 for either stream means "read to its end". The whole signature is read into memory
/// before any data is processed, because VerifyInit needs it up front.
/// </summary>
public int VerifyDetached(Stream InStream, Stream SigStream, int InCount = 0, int SigCount = 0)
{
  int result = 0;
  if (!SupportsSigning)
		throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");

	if (!((FKeyMaterial != null) && (FKeyMaterial.IsPublic)))
		throw new EElBuiltInCryptoProviderError(88098, "Public key not found");

	byte[] Buffer = null;
	byte[] OurSigBuffer = null;
	int I;

	// The outer finally frees the signature copy and the chunk buffer even when reading or
	// verification throws.
	try
	{
		SBUtils.__Global.SetLength(ref Buffer, 4096);

		PrepareForOperation();

		if (InCount == 0)
			InCount = (int)SBStreams.__Global.StreamBytesRemaining(InStream);

		if (SigCount == 0)
			SigCount = (int)SBStreams.__Global.StreamBytesRemaining(SigStream);

		SBUtils.__Global.SetLength(ref OurSigBuffer, SigCount);
		// Reads exactly SigCount bytes into a fresh buffer of that size, so that VerifyInit
		// receives a buffer owned by this method.
		SBStreams.__Global.StreamRead(SigStream, OurSigBuffer, 0, SigCount);

		VerifyInit(true, OurSigBuffer, 0, SigCount);
		try
		{
			while (InCount > 0)
			{
				I = SBStreams.__Global.StreamReadAvailable(InStream, Buffer, 0, (int)Math.Min((long)((Buffer != null) ? Buffer.Length : 0), (long)InCount));
				VerifyUpdate(Buffer, 0, I);
				InCount -= I;
			}
		}
		finally
		{
			result = VerifyFinal();
		};
	}
	finally
	{
    SBUtils.__Global.ReleaseArray(ref OurSigBuffer);
    SBUtils.__Global.ReleaseArray(ref Buffer);
  };

	return result;
}

/// <summary>
/// Subclasses must override this. Every one-shot method calls it, so without an override those
/// methods fail here after passing their capability checks.
/// </summary>
public virtual long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
{
	throw new EElBuiltInCryptoProviderError(88067, "Unsupported operation");
}

/// <summary>
/// Estimates from a length alone by passing a zero-length array at index 0. The override must
/// therefore not depend on the buffer's contents.
/// </summary>
public virtual long EstimateOutputSize(long InSize, TSBBuiltInPublicKeyOperation Operation)
{
	long result = 0;
	byte[] B = null;
	SBUtils.__Global.SetLength(ref B, 0);
	result = EstimateOutputSize(B, 0, InSize, Operation);

	return result;
}

/// <summary>
/// Uses the base MetaClass singleton, so the mapping below applies.
/// </summary>
public static TElCustomCryptoKey CreateKeyObject(TElCustomCryptoProvider Owner, int Algorithm, int Mode, byte[] AlgOID, byte[] AlgParams, TElCPParameters AParams = null)
{
	return CreateKeyByAlgorithm(MetaClass.Instance, Owner, Algorithm, Mode, AlgOID, AlgParams, AParams);
}

public virtual MetaClass GetMetaClass()
{
    return MetaClass.Instance;
}

/// <summary>
/// The base metaclass reports no support for any algorithm number or OID.
/// </summary>
protected internal static bool CheckAlgorithmSupport(MetaClass AClass, int Alg)
{
	bool result = false;
	return result;
}

protected internal static bool CheckAlgorithmSupport(MetaClass AClass, byte[] OID)
{
	bool result = false;
	return result;
}

/// <summary>
/// The base class gives a placeholder name and a description marking it as abstract in practice.
/// </summary>
protected internal static string ReadDisplayName(MetaClass AClass)
{
	string result = "Empty";
	return result;
}

protected internal static string ReadDescriptionText(MetaClass AClass)
{
	string result = "Base class for public key encryption. Do not instantiate.";
	return result;
}

/// <summary>
/// Picks a key class from the Algorithm number alone. Each listed constant maps to one built-in key
/// class, created with Owner. Any other value returns null, so callers must check for null. AClass,
/// Mode, AlgOID, AlgParams and AParams are not read here.
/// </summary>
public static TElCustomCryptoKey CreateKeyByAlgorithm(MetaClass AClass, TElCustomCryptoProvider Owner, int Algorithm, int Mode, byte[] AlgOID, byte[] AlgParams, TElCPParameters AParams = null)
{
	TElCustomCryptoKey result = null;
	if (Algorithm == 29697)
		result = new TElBuiltInRSACryptoKey(Owner);
	else if (Algorithm == 29698)
		result = new TElBuiltInDSACryptoKey(Owner);
	else if (Algorithm == 29699)
		result = new TElBuiltInElgamalCryptoKey(Owner);
	else if (Algorithm == 29703)
		result = new TElBuiltInDHCryptoKey(Owner);
	else if (Algorithm == 29701)
		result = new TElBuiltInECCryptoKey(Owner);
	else if (Algorithm == 29707)
		result = new TElBuiltInEdDSACryptoKey(Owner);
	else if (Algorithm == 29700)
		result = new TElBuiltInGOST341094CryptoKey(Owner);
	else if (Algorithm == 29706)
		result = new TElBuiltInGOST34102001CryptoKey(Owner);
	else if (Algorithm == 29708)
		result = new TElBuiltInMLDSACryptoKey(Owner);
	else if (Algorithm == 29709)
		result = new TElBuiltInMLKEMCryptoKey(Owner);
	else
		result = null;

	return result;
}

/// <summary>
/// A singleton that stands in for the class itself. Its virtual methods pass this instance into the
/// static helpers, so the AClass arguments there identify the metaclass that made the call.
/// </summary>
public class MetaClass
{
	public static readonly MetaClass Instance;

	protected internal MetaClass()
	{
	}

	static MetaClass()
	{
		Instance = new MetaClass();
	}

	public virtual Type ActualType()
	{
		return typeof(TElBuiltInPublicKeyCrypto);
	}

	/// <summary>
	/// Lets the metaclass be used wherever a Type is expected, through ActualType.
	/// </summary>
	public static implicit operator Type(MetaClass aInst)
  {
	  return aInst.ActualType();
  }

  protected internal virtual bool IsAlgorithmSupported(int Alg)
  {
	  return TElBuiltInPublicKeyCrypto.CheckAlgorithmSupport(this, Alg);
  }

  protected internal virtual bool IsAlgorithmSupported(byte[] OID)
  {
	  return TElBuiltInPublicKeyCrypto.CheckAlgorithmSupport(this, OID);
  }

  protected internal virtual string GetName()
  {
	  return TElBuiltInPublicKeyCrypto.ReadDisplayName(this);
  }

  protected internal virtual string GetDescription()
  {
	  return TElBuiltInPublicKeyCrypto.ReadDescriptionText(this);
  }

  /// <summary>
  /// Each CreateInstance overload builds the base class, whose OID and Alg constructors ignore
  /// their argument.
  /// </summary>
  public virtual object CreateInstance(byte[] OID)
  {
	  return new TElBuiltInPublicKeyCrypto(OID);
  }

  public virtual object CreateInstance(int Alg)
  {
	  return new TElBuiltInPublicKeyCrypto(Alg);
  }

  public virtual object CreateInstance()
  {
	  return new TElBuiltInPublicKeyCrypto();
  }

  /// <summary>
  /// Delegates to CreateKeyByAlgorithm with this metaclass, so the numeric mapping and the null
  /// result for unknown values both apply.
  /// </summary>
  public virtual TElCustomCryptoKey CreateKeyObject(TElCustomCryptoProvider Owner, int Algorithm, int Mode, byte[] AlgOID, byte[] AlgParams, TElCPParameters AParams = null)
  {
	  return TElBuiltInPublicKeyCrypto.CreateKeyByAlgorithm(this, Owner, Algorithm, Mode, AlgOID, AlgParams, AParams);
  }

}

}

}
