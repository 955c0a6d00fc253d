/*
 * Wraps the Windows CNG AES provider for authenticated encryption. The constructor opens the
 * provider. Each SetKey stores the key and imports it as a key data blob, which produces the key
 * handle every transform uses, so a key must be set before any data is processed.
 * CreateEncryptorCore and CreateDecryptorCore apply any non-null key, IV, associated data and tag,
 * then wrap a private CngAesTransform in an encryptor or decryptor. The transform builds a cipher
 * context from the owner's IV, associated data and tag, and passes chained blocks to
 * NCryptConstants.Encrypt or Decrypt. It clears the persistent flag before the single final call.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security;
namespace TlsHandshake
{
/// <summary>
/// Base class for CNG symmetric algorithms
/// </summary>
[System.Security.SecuritySafeCritical]
internal abstract partial class CngAesBase:AeadSymmetricAlgorithm
{
/// <summary>
/// Context flag bits: FlagPersistent is OR-ed into the context flags in authenticated mode and
/// masked out again in TransformFinalBlock.
/// </summary>
internal static int FlagNone=0;
internal static int FlagPersistent=1;
internal static int FlagFinal=2;

/// <summary>
/// Symmetric Algorithm Provider
/// </summary>
protected IntPtr providerHandle=IntPtr.Zero;
/// <summary>
/// Handle from the provider's key import, read by every Encrypt and Decrypt call of the transforms;
/// SetKey replaces it.
/// </summary>
private IntPtr keyHandle=IntPtr.Zero;
/// <summary>
/// Unmanaged buffer allocated with AllocHGlobal at the provider-reported object length on each
/// import and passed to the import call as key storage.
/// </summary>
private IntPtr keyObject=IntPtr.Zero;
private Boolean disposed;
/// <summary>
/// The chaining mode starts as GCM. IsAuthenticatedMode is true for every mode except CCM, and it
/// decides whether TransformBlock processes data and whether the context is kept persistent.
/// </summary>
private String chainingMode=NCryptConstants.ChainModeGcm;
public Boolean IsAuthenticatedMode {get{return chainingMode!=NCryptConstants.ChainModeCcm;}}
public static String ProviderName="Microsoft Primitive Provider";
public CngAesBase()
{
// Block size is fixed at 128 bits, keys run from 128 to 256 bits in steps of 64, and tags from 96
// to 128 bits in steps of 8; the key size defaults to 128.
LegalBlockSizesValue=new KeySizes[] {new KeySizes(128,128,0)};
LegalKeySizesValue=new KeySizes[] {new KeySizes(128,256,64)};
validTagSizes=new KeySizes[] {new KeySizes(96,128,8)};
BlockSizeValue=128;
KeySizeValue=128;
FeedbackSizeValue=128;

// Sets a default 128-bit tag; a CryptographicException here is swallowed so construction goes on.
try
{SetTagLength(128);}
catch(CryptographicException){}

// A nonzero status means there is no provider handle, so construction fails with error 1003.
if(NCryptConstants.OpenAlgorithmProvider(out providerHandle,"AES",CngAesBase.ProviderName,0)!= 0)
throw new MailException(1003,"Cannot open AES algorithm provider.");

}//CNGSymmetricAlgorithm

/// <summary>
/// Null arguments keep the current key, IV or associated data. A non-null key is imported at once
/// through SetKey, so the encryptor built afterwards uses that key's handle.
/// </summary>
public override ICryptoBlockTransform CreateEncryptorCore(byte[] key,byte[] iv,byte[] associatedData)
{
if(key!=null)
SetKey(key);
if(iv!=null)
SetIvValue(iv);
if(associatedData!=null)
SetAssociatedData(associatedData);
return new CngAesEncryptor(this);
}//CreateEncryptorCore

public override ICryptoBlockTransform CreateDecryptorCore(byte[] key,byte[] iv,byte[] associatedData,byte[] tag)
{
if(key!=null)
SetKey(key);
if(iv!=null)
SetIvValue(iv);
if(associatedData!=null)
SetAssociatedData(associatedData);
// An expected tag set here is read from the owner when the decryptor's transform is built.
if(tag!=null)
SetTag(tag);
return new CngAesDecryptor(this);
}//CreateDecryptorCore

/// <summary>
/// Generates a random symmetric key of the correct length for the current algorithm
/// </summary>
public override void GenerateKey()
{
// KeySizeValue is in bits: 128 gives a 16-byte key and 256 gives a 32-byte key.
SetKey(SecureRandomSource.GenerateRandomBytes(KeySizeValue/8));
}//GenerateKey

public override void SetKey(byte[] key)
{
// The base stores the key first, because ImportKeyBlob reads it back through Key.
base.SetKey(key);
ImportKeyBlob();
}//SetKey

~CngAesBase()
{
Dispose(false);
}

/// <summary>
/// Imports the current key into the provider as a key data blob
/// </summary>
private void ImportKeyBlob()
{
// The key object size is read as the first 32-bit value of the property, and keyObject is
// allocated at that size.
int objectLength=BitConverter.ToInt32(NCryptConstants.GetProperty(providerHandle,NCryptConstants.ObjectLengthProperty),0);
// DestroyKey runs before keyObject is reassigned by the new allocation.
DestroyKey();
keyObject=System.Runtime.InteropServices.Marshal.AllocHGlobal(objectLength);
int versionSize=4;
int lengthSize=4;
// Blob layout is the magic bytes, a 4-byte version, a 4-byte key length, then the key; a 16-byte
// key gives the magic length plus 24 bytes.
byte[] blob=new byte[NCryptConstants.KeyDataBlobMagic.Length+versionSize+lengthSize+Key.Length];
int offset=0;
NetworkHelpers.CopyBytes(NCryptConstants.KeyDataBlobMagic,0,blob,offset,NCryptConstants.KeyDataBlobMagic.Length);
offset+=NCryptConstants.KeyDataBlobMagic.Length;
// Only the low version byte is written, giving version 1; the other three bytes stay zero.
blob[offset]=1;
offset+=versionSize;
// The length comes from BitConverter, so it is written in the machine's byte order.
NetworkHelpers.CopyBytes(BitConverter.GetBytes(Key.Length),0,blob,offset,lengthSize);
offset+=lengthSize;
NetworkHelpers.CopyBytes(Key,0,blob,offset,Key.Length);
UInt32 status=NCryptConstants.ImportKey(providerHandle,IntPtr.Zero,NCryptConstants.KeyDataBlob,out keyHandle,keyObject,objectLength,blob,blob.Length,0u);
if(status!=0)
throw new MailException(1004,String.Format("Cannot import key, status code:{0}",status));
}//ImportKeyBlob

/// <summary>
/// One AEAD pass with the owner's key. It holds the cipher context, a MAC scratch buffer sized to
/// the largest tag, and a flag that lets TransformFinalBlock run once until Reset.
/// </summary>
private class CngAesTransform:ICryptoBlockTransform
{
byte[] macContext;
NCryptConstants.CipherContext context;
CngAesBase owner;
Boolean isEncrypting; // true for encrypt
Boolean finalized=false; // true once TransformFinalBlock has been called

public CngAesTransform(CngAesBase algorithm,bool encrypt)
{
owner=algorithm;
isEncrypting=encrypt;
// Encryption passes LicenseChecker.Empty as the tag, so Initialize builds a tag buffer to be
// filled; decryption takes the expected tag from the owner.
if(encrypt)
Initialize(algorithm.IV,algorithm.GetAssociatedData(),LicenseChecker.Empty,algorithm.GetTagLength());
else
Initialize(algorithm.IV,algorithm.GetAssociatedData(),algorithm.GetTag(),algorithm.GetTagLength());
}//CngAesTransform

private void Initialize(byte[] iv,byte[] associatedData,byte[] tag,int tagLength)
{
try
{
// Bytes 4 to 7, the second 32-bit field of the auth tag length property, are taken as the largest
// tag length and used to size macContext.
byte[] tagLengths=NCryptConstants.GetProperty(owner.providerHandle,NCryptConstants.AuthTagLengthProperty);
int maxTagLength=BitConverter.ToInt32(new byte[]{tagLengths[4],tagLengths[5],tagLengths[6],tagLengths[7]},0);
macContext=new byte[maxTagLength];

// With no tag, a zero tag of tagLength/8 bytes is made, for example 16 bytes for 128 bits.
if(tag==null || tag.Length==0)
tag=new byte[tagLength/8];

// The old context is disposed before it is replaced; on Reset one already exists.
context.Dispose();
context=new NCryptConstants.CipherContext(iv,associatedData,tag,maxTagLength);

// The persistent flag marks the calls as chained, so state carries from block to block until
// TransformFinalBlock clears the flag.
if(owner.IsAuthenticatedMode)
context.Flags=context.Flags | CngAesBase.FlagPersistent;
}
catch
{
// On any failure the context is disposed and the original exception is rethrown.
Dispose();
throw;
}
}//Initialize

/// <summary>
/// Returns a copy of context.TagSize bytes from the context's tag pointer, so after the final
/// encryption call it yields the computed tag.
/// </summary>
public byte[] GetKey()
{
byte[] tag=new byte[context.TagSize];
System.Runtime.InteropServices.Marshal.Copy(context.TagPointer,tag,0,context.TagSize);
return tag;
}//GetKey

/// <summary>
/// Replaces the tag in the context, for example an expected tag supplied after the decryptor was
/// built.
/// </summary>
public void SetKey(byte[] value)
{
context.SetTag(value);
}//SetKey

public bool CanReuseTransform
{
get {return false;}
}// CanReuseTransform

public bool CanTransformMultipleBlocks
{
get {return true;}
}// CanTransformMultipleBlocks

public int InputBlockSize
{
get {return owner.BlockSize;}
}// InputBlockSize

public int OutputBlockSize
{
get {return owner.BlockSize;}
}// InputBlockSize

/// <summary>
/// Input is processed only in authenticated mode. The result is copied into outputBuffer at
/// outputOffset, which must have room for it, and its length is returned; otherwise nothing is
/// written and 0 is returned.
/// </summary>
public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
{
if(owner.IsAuthenticatedMode)
{
byte[] output=Process(inputBuffer,inputOffset,inputCount);
Array.Copy(output,0,outputBuffer,outputOffset,output.Length);
return output.Length;
}// if
return 0;
}// TransformBlock

public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
{
// A second call without Reset returns LicenseChecker.Empty and processes nothing.
if(finalized) return LicenseChecker.Empty; // don't call the function more than once
finalized=true;

// For GCM decryption the context's tag must be exactly the configured length; a 128-bit setting
// needs 16 bytes, and any other length throws 2001 before decryption.
if(isEncrypting==false && owner.chainingMode==NCryptConstants.ChainModeGcm)
{
String message="Failed to decrypt: invalid cipher/tag.";
if(owner.GetTagLength()/8!=GetKey().Length)
throw new MailException(2001,message);
}//if
// Clearing the persistent flag makes this the closing call of the chain.
context.Flags=context.Flags & ~CngAesBase.FlagPersistent;
return Process(inputBuffer,inputOffset,inputCount);
}// TransformFinalBlock

/// <summary>
/// A slice is copied first. Offset 4 with count 16 of a 32-byte buffer copies 16 bytes, while
/// offset 0 with count equal to the length uses the buffer directly.
/// </summary>
private byte[] Process(byte[] input,int offset,int count)
{
byte[] data=null;
try
{
if(offset > 0 || count != input.Length)
{
data=new byte[count];
Array.Copy(input,offset,data,0,data.Length);
}//if
else
data=input;

if(isEncrypting)
return NCryptConstants.Encrypt(owner.keyHandle,data,macContext,ref context);
else
return NCryptConstants.Decrypt(owner.keyHandle,data,macContext,ref context);
}//try
finally
{
// Only the temporary copy is zeroed; the caller's buffer is left untouched.
if(data!=input)
Array.Clear(data,0,data.Length);
}//finally
}// Process

public void Dispose()
{
Dispose(true);
GC.SuppressFinalize(this);
}// Dispose

~CngAesTransform()
{
Dispose(false);
}// Finalize

private void Dispose(Boolean disposing)
{
context.Dispose();
}// Dispose

/// <summary>
/// Clears the finalized flag and rebuilds the context, then records the new tag length on the
/// owner, which the GCM length check reads.
/// </summary>
public void Reset(byte[] iv,byte[] associatedData,byte[] tag,int tagLength)
{
finalized=false;
Initialize(iv,associatedData,tag,tagLength);
owner.SetTagLength(tagLength);
}//Reset
}// CngAesTransform

/// <summary>
/// Symmetric key from a secret
/// </summary>
internal class CngAesEncryptor: CngBlockEncryptorBase,ICryptoBlockTransform
{
CngAesTransform transform;
/// <summary>
/// Both block sizes passed to the base are BlockSize/8, which is 16 bytes by default.
/// </summary>
public CngAesEncryptor(CngAesBase algorithm):base(algorithm.IV,algorithm.BlockSize/8,algorithm.BlockSize/8,CipherMode.CBC,PaddingMode.None,algorithm.FeedbackSize)
{
transform=new CngAesTransform(algorithm,true);
usesNativeTransform=true;
}// EncryptorTransform

public override void ProcessBlocks(byte[] iv,byte[] associatedData,int tagLength)
{
transform.Reset(iv,associatedData,LicenseChecker.Empty,tagLength);
}// ProcessBlocks

protected override void ProcessPendingBlock()
{
// Transforms the pending block in place through TransformBlock, so it has an effect only in
// authenticated mode.
transform.TransformBlock(pendingBlock,0,pendingBlock.Length,pendingBlock,0);
}// ProcessPendingBlock

public override byte[] TransformFinalBlock(byte[] inputBuffer,int inputOffset,int inputCount)
{
return transform.TransformFinalBlock(inputBuffer,inputOffset,inputCount);
}// EncryptFinalBlock

public byte[] GetKey()
{
return transform.GetKey();
}// GetKey

public void SetKey(byte[] value)
{
}//SetKey
}// EncryptorTransform

/// <summary>
/// CBC decryptor
/// </summary>
internal class CngAesDecryptor: CngBlockDecryptorBase, ICryptoBlockTransform
{
CngAesTransform transform;
public CngAesDecryptor(CngAesBase algorithm):base(algorithm.IV,algorithm.BlockSize/8,algorithm.BlockSize/8,CipherMode.CBC,PaddingMode.None,algorithm.FeedbackSize)
{
transform=new CngAesTransform(algorithm,false);
usesNativeTransform=true;
}//CngAesDecryptor

public override void ProcessBlocks(byte[] iv,byte[] associatedData,byte[] tag,int tagLength)
{
transform.Reset(iv,associatedData,tag,tagLength);
}// ProcessBlocks

protected override void ProcessPendingBlock()
{
transform.TransformBlock(pendingBlock,0,pendingBlock.Length,pendingBlock,0);
}// ProcessPendingBlock

public override byte[] TransformFinalBlock(byte[] inputBuffer,int inputOffset,int inputCount)
{
return transform.TransformFinalBlock(inputBuffer,inputOffset,inputCount);
}// DecryptFinalBlock

/// <summary>
/// A decryptor exposes no tag, so GetKey always throws NotSupportedException.
/// </summary>
public byte[] GetKey()
{
throw new NotSupportedException("Not Supported.");
}// GetKey

/// <summary>
/// Hands an expected tag to the transform's context, where the final call checks it.
/// </summary>
public void SetKey(byte[] value)
{
transform.SetKey(value);
}
}// CngAesDecryptor
}// class
}// namespace
