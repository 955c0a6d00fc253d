/*
 * Holds two CNG-backed crypto classes. CngRsaAlgorithm keeps an RSA key handle and a cached
 * RSAParameters value. It creates a key on first export when none exists, and exports by asking
 * the provider for the blob size, then the blob, then parsing its header and fields. It signs and
 * verifies hashes with PSS or PKCS#1 padding, and can fill in missing private CRT values by
 * importing and re-exporting a key. CngSymmetricTransform adapts a CngCipherEngine to
 * ICryptoTransform, passing a final flag to the engine and widening a partial CFB block at the
 * end.
 */
using System;
using System.Security.Cryptography;
using System.Security;
namespace TlsHandshake
{
/// <summary>
/// Implements a new algorithm class based on the Windows CNG API
/// </summary>
[System.Security.SecuritySafeCritical]
internal partial class CngRsaAlgorithm : AsymmetricAlgorithm,ICryptoProvider
{
/// <summary>
/// Filled by each export. ExportPublicKey returns it as last stored, so it holds private values
/// after GenerateKey or an export with includePrivate.
/// </summary>
private RSAParameters keyParameters=new RSAParameters();
/// <summary>
/// Stays zero until a key is created or imported; Sign and Verify throw while it is zero.
/// </summary>
private IntPtr keyHandle=IntPtr.Zero;
~CngRsaAlgorithm()
{
Dispose(false);
}// Finalize

static String algorithmName="RSA";
public void ImportKey(RSAParameters parameters)
{
ImportKeyParameters(parameters);
}// ImportParameters

/// <summary>
/// Gets the RSA parameters held by this object.
/// </summary>
public RSAParameters ExportPublicKey()
{
return keyParameters;
}// ExportParameters

/// <summary>
/// Creates a key of the given size if none exists and gets its public and private parameters.
/// </summary>
/// <param name="keySize">Size of the key to create</param>
/// <returns></returns>
public RSAParameters GenerateKey(int keySize)
{
// keySize takes effect only when no key handle exists yet; an existing key is exported unchanged.
return ExportParameters(keySize,true);
}// ExportParameters

/// <summary>
/// Gets the parameters of the CNG RSA object, creating a key of the given size if none exists.
/// </summary>
/// <param name="includePrivate">Indicates whether the RSA parameter returned contains private parameters</param>
/// <returns></returns>
public RSAParameters ExportParameters(int keySize,Boolean includePrivate)
{
if(keyHandle==IntPtr.Zero)
CreateKey(keySize);

ExportKeyBlob(includePrivate,ref keyParameters);
return keyParameters;
}// ExportParameters

private void ExportKeyBlob(Boolean includePrivate,ref RSAParameters parameters)
{
UInt32 status=0;
int result=0;
String blobType=includePrivate?"RSAFULLPRIVATEBLOB":"RSAPUBLICBLOB";
// The first call passes no buffer and only learns the size in result; the second call fills a
// buffer of that size.
status=CngNativeMethods.ExportKey(keyHandle,IntPtr.Zero,blobType,IntPtr.Zero,null,0,out result,0);
if(status!=0)
ThrowOnError(status);

byte[] blob=new byte[result];
status=CngNativeMethods.ExportKey(keyHandle,IntPtr.Zero,blobType,IntPtr.Zero,blob,blob.Length,out result,0);
if(status!=0)
ThrowOnError(status);

parameters=new RSAParameters();
String blobKind="";
int offset=0;
// The first 4 bytes identify the blob kind; if none matches, blobKind stays empty and the public
// layout is read.
if(ByteBuffer.RangeEquals(blob,0,NCryptConstants.RsaFullPrivateMagic,offset,4))
blobKind=NCryptConstants.RsaFullPrivateBlob;
else if(ByteBuffer.RangeEquals(blob,0,NCryptConstants.RsaPrivateMagic,offset,4))
blobKind=NCryptConstants.RsaPrivateBlob;
else
if(ByteBuffer.RangeEquals(blob,0,NCryptConstants.RsaPublicMagic,offset,4))
blobKind=NCryptConstants.RsaPublicBlob;


offset+=4;
// The next 4-byte field is read and discarded; the exponent and modulus lengths follow it.
StringUtil.ReadInt(blob,offset,4);

offset+=4;
int exponentLength=(int)StringUtil.ReadInt(blob,offset,4);
offset+=4;
int modulusLength=(int)StringUtil.ReadInt(blob,offset,4);
offset+=4;
int prime1Length=0;
int prime2Length=0;

// Prime lengths appear only in private blobs, and other blobs skip those 8 bytes, so the key
// values always start 24 bytes in.
if(blobKind==NCryptConstants.RsaFullPrivateBlob || blobKind==NCryptConstants.RsaPrivateBlob)
{
prime1Length=(int)StringUtil.ReadInt(blob,offset,4);
offset+=4;
prime2Length=(int)StringUtil.ReadInt(blob,offset,4);
offset+=4;
}// if
else
offset+=8;

// Values follow in order: exponent, modulus, then P and Q for private blobs. A 2048-bit key with
// exponent 65537 gives 3, 256, 128 and 128 bytes.
parameters.Exponent=new byte[exponentLength];
Array.Copy(blob,offset,parameters.Exponent,0,exponentLength);
offset+=exponentLength;

parameters.Modulus=new byte[modulusLength];
Array.Copy(blob,offset,parameters.Modulus,0,modulusLength);
offset+=modulusLength;

if(blobKind==NCryptConstants.RsaFullPrivateBlob || blobKind==NCryptConstants.RsaPrivateBlob)
{
parameters.P=new byte[prime1Length];
Array.Copy(blob,offset,parameters.P,0,prime1Length);
offset+=prime1Length;

parameters.Q=new byte[prime2Length];
Array.Copy(blob,offset,parameters.Q,0,prime2Length);
offset+=prime2Length;

// Only the full private blob carries DP, DQ and InverseQ, each the size of a prime, followed by D,
// the size of the modulus.
if(blobKind==NCryptConstants.RsaFullPrivateBlob)
{
parameters.DP=new byte[prime1Length];
Array.Copy(blob,offset,parameters.DP,0,prime1Length);
offset+=prime1Length;

parameters.DQ=new byte[prime2Length];
Array.Copy(blob,offset,parameters.DQ,0,prime2Length);
offset+=prime2Length;

parameters.InverseQ=new byte[prime1Length];
Array.Copy(blob,offset,parameters.InverseQ,0,prime1Length);
offset+=prime1Length;

parameters.D=new byte[modulusLength];
Array.Copy(blob,offset,parameters.D,0,modulusLength);
}// if
}// if
}// ExportKeyBlob

/// <summary>
/// Signs a hash value with PSS or PKCS#1 padding
/// </summary>
/// <param name="hash">hash value to sign</param>
/// <param name="hashAlgorithm">hash algorithm type</param>
/// <param name="usePss">true for PSS padding, false for PKCS#1 padding</param>
/// <param name="keyAlgorithm">not used</param>
/// <param name="saltLength">PSS salt length, -1 to use the length of the hash</param>
/// <param name="includeHashAlgorithm">pass the hash algorithm in the padding information</param>
/// <returns></returns>
public byte[] Sign(byte[] hash,String hashAlgorithm,bool usePss,String keyAlgorithm,int saltLength,bool includeHashAlgorithm)
{
byte[] signature=null;
UInt32 status=0;
int result=0;
if(keyHandle==IntPtr.Zero)
throw new MailException("Specified RSA keys are invalid.");

if(usePss)
{
NCryptConstants.PssPaddingInfo pssInfo=new NCryptConstants.PssPaddingInfo();
// A salt length of -1 means the hash length, for example 32 for a SHA-256 hash.
if(saltLength==-1)
saltLength=hash.Length;
pssInfo.SaltLength=saltLength;

// The hash name is sent only when includeHashAlgorithm is set; otherwise the id stays null.
pssInfo.AlgorithmId=includeHashAlgorithm?NormalizeHashAlgorithm(hashAlgorithm):null;

// Same two-call pattern as export: first get the signature size, then sign into a buffer of that
// size.
status=CngNativeMethods.SignHashPss(keyHandle,ref pssInfo,hash,hash.Length,null,0,out result,CngNativeMethods.PadPss);
if(status!=0)
ThrowOnError(status);

signature=new byte[result];
status=CngNativeMethods.SignHashPss(keyHandle,ref pssInfo,hash,hash.Length,signature,signature.Length,out result,CngNativeMethods.PadPss);
if(status!=0)
ThrowOnError(status);
}// if
else
{
NCryptConstants.HashPaddingInfo pkcs1Info=new NCryptConstants.HashPaddingInfo();
pkcs1Info.AlgorithmId=includeHashAlgorithm?NormalizeHashAlgorithm(hashAlgorithm):null;

status=CngNativeMethods.SignHashPkcs1(keyHandle,ref pkcs1Info,hash,hash.Length,null,0,out result,CngNativeMethods.PadPkcs1);
if(status!=0)
ThrowOnError(status);

signature=new byte[result];
status=CngNativeMethods.SignHashPkcs1(keyHandle,ref pkcs1Info,hash,hash.Length,signature,signature.Length,out result,CngNativeMethods.PadPkcs1);
if(status!=0)
ThrowOnError(status);

} //else
return signature;
}//Sign

/// <summary>
/// Any nonzero status, including a bad signature, gives false rather than an exception; only a
/// missing key handle throws.
/// </summary>
public bool Verify(byte[] signature,byte[] hash,String hashAlgorithm,bool usePss,String keyAlgorithm,int saltLength,bool includeHashAlgorithm)
{
if(keyHandle==IntPtr.Zero)
throw new MailException("Specified ECC keys are invalid.");

UInt32 status=0;
if(usePss)
{
NCryptConstants.PssPaddingInfo pssInfo=new NCryptConstants.PssPaddingInfo();
if(saltLength==-1)
saltLength=hash.Length;
pssInfo.SaltLength=saltLength;
pssInfo.AlgorithmId=includeHashAlgorithm?NormalizeHashAlgorithm(hashAlgorithm):null;

status=CngNativeMethods.VerifySignaturePss(keyHandle,ref pssInfo,hash,hash.Length,signature,signature.Length,CngNativeMethods.PadPss);
}//if
else
{
NCryptConstants.HashPaddingInfo pkcs1Info=new NCryptConstants.HashPaddingInfo();
pkcs1Info.AlgorithmId=includeHashAlgorithm?NormalizeHashAlgorithm(hashAlgorithm):null;

status=CngNativeMethods.VerifySignaturePkcs1(keyHandle,ref pkcs1Info,hash,hash.Length,signature,signature.Length,CngNativeMethods.PadPkcs1);
}//else
return status==0;
}//Verify

/// <summary>
/// Matching ignores case. Null or empty gives SHA1, "sha256" gives SHA256, and any name outside the
/// seven listed gives an empty string.
/// </summary>
public String NormalizeHashAlgorithm(String hashAlgorithm)
{
if(StringUtil.IsNullOrEmpty(hashAlgorithm))
return "SHA1";
hashAlgorithm=hashAlgorithm.ToUpper();
if(hashAlgorithm.Equals("SHA1"))
return "SHA1";
if(hashAlgorithm.Equals("SHA256"))
return "SHA256";
if(hashAlgorithm.Equals("SHA384"))
return "SHA384";
if(hashAlgorithm.Equals("SHA512"))
return "SHA512";
if(hashAlgorithm.Equals("MD2"))
return "MD2";
if(hashAlgorithm.Equals("MD4"))
return "MD4";
if(hashAlgorithm.Equals("MD5"))
return "MD5";
return "";
}// NormalizeHashAlgorithm

public override string SignatureAlgorithm
{
get {return CngRsaAlgorithm.algorithmName;}
}// SignatureAlgorithm

public void EnsureExportable(ref RSAParameters parameters)
{
// Needs Exponent, Modulus, P and Q, and returns unchanged if any is missing or if D, DP, DQ and
// InverseQ are all already present.
if
(
parameters.Exponent==null || parameters.Exponent.Length==0 ||
parameters.Modulus==null || parameters.Modulus.Length==0 ||
parameters.P==null || parameters.P.Length==0 ||
parameters.Q==null || parameters.Q.Length==0
)
return;

if
(
parameters.D!=null && parameters.D.Length!=0 &&
parameters.DP!=null && parameters.DP.Length!=0 &&
parameters.DQ!=null && parameters.DQ.Length!=0 &&
parameters.InverseQ!=null && parameters.InverseQ.Length!=0
)
return;

// Imports the key, sets its Export Policy to allow plaintext export, then exports a full private
// blob that overwrites every field of parameters.
ImportKeyParameters(parameters);

UInt32 status=0;
byte[] policy=BitConverter.GetBytes(CngNativeMethods.AllowPlaintextExportFlag);

status=CngNativeMethods.SetProperty(keyHandle,"Export Policy",policy,policy.Length,0x80000000u);
if(status!=0)
ThrowOnError(status);

ExportKeyBlob(true,ref parameters);


}//EnsureExportable

/// <summary>
/// Zero returns quietly. A few known codes get their own messages; any other status throws with its
/// value in lowercase hex, so 0x80090020 gives "Inner Error: 0x80090020".
/// </summary>
private void ThrowOnError(UInt32 status)
{
if(status==0) return; // success!
if(status==0x80090026u) throw new MailException("Inner Error: The supplied handle is invalid.");
if(status==0x80090028u) throw new MailException("Inner Error: The buffer supplied to a function was too small.");
if(status==0x80090029u) throw new MailException("Inner Error: The requested operation is not supported.");
if(status==0x80090027u) throw new MailException("Inner Error: The parameter is incorrect.");
if(status==0x8010006Eu) throw new MailException("Inner Error: The action was canceled by the user.");
throw new MailException("Inner Error: 0x"+Convert.ToString(status,16));

}// ThrowOnError

public override String ToXmlString(Boolean includePrivateParameters)
{
return "";
}//ToXmlString

public override void FromXmlString(String xmlString){}

public override String KeyExchangeAlgorithm
{
get {return null;}
}// KeyExchangeAlgorithm
}// class CNGRSAImplementation

/// <summary>
/// Crypto transform backed by the CNG cipher engine
/// </summary>
internal class CngSymmetricTransform : ICryptoTransform, IDisposable
{
private bool isEncrypting;
/// <summary>
/// Each transform owns its own engine, which Dispose releases.
/// </summary>
private CngCipherEngine engine=new CngCipherEngine();

public int InputBlockSize
{
get {return 128;}
}// InputBlockSize

public int OutputBlockSize
{
get {return 128;}
}// OutputBlockSize

public bool CanTransformMultipleBlocks
{
get {return true;}
}// CanTransformMultipleBlocks

public bool CanReuseTransform
{
get {return true;}
}// CanReuseTransform

public CngSymmetricTransform(byte[] key,byte[] iv,bool encrypt,CipherMode mode,PaddingMode padding,int feedbackSize)
{
isEncrypting=encrypt;
engine.Initialize(key,iv,encrypt,mode,padding,feedbackSize);
}// CngSymmetricTransform

/// <summary>
/// Intermediate blocks go to the engine with the final flag false.
/// </summary>
public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
{
if(isEncrypting)
return engine.Encrypt(inputBuffer,inputOffset,inputCount,outputBuffer,outputOffset,false);
return engine.Decrypt(inputBuffer,inputOffset,inputCount,outputBuffer,outputOffset,false);
}// TransformBlock

public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
{
int length=0;
byte[] output;
byte[] result;
// In CFB without padding, a trailing partial block is widened. With a 16-byte block and 20 input
// bytes, 32 bytes are processed and the first 20 returned; whole-block input takes the normal
// path.
if(engine.GetMode()==CipherMode.CFB && engine.GetPadding()==PaddingMode.None)
{
int blockSize=engine.GetBlockSize();
if(inputCount%blockSize!=0)
{
// widen a partial CFB block to a whole block, then cut the output back
byte[] padded=new byte[(inputCount/blockSize+1)*blockSize];
Array.Copy(inputBuffer,inputOffset,padded,0,inputCount);
output=new byte[padded.Length];
if(isEncrypting)
engine.Encrypt(padded,0,padded.Length,output,0,true);
else
engine.Decrypt(padded,0,padded.Length,output,0,true);
result=new byte[inputCount];
Array.Copy(output,0,result,0,inputCount);
return result;
}//if
}//if

if(isEncrypting)
{
// Encryption output gets 16 extra bytes for growth in the final block, and decryption output is at
// most the input size; the result is trimmed to the length the engine returns.
output=new byte[inputCount+16];
length=engine.Encrypt(inputBuffer,inputOffset,inputCount,output,0,true);
}//if
else
{
output=new byte[inputCount];
length=engine.Decrypt(inputBuffer,inputOffset,inputCount,output,0,true);
}//else
result=new byte[length];
Array.Copy(output,0,result,0,length);
return result;
}// TransformFinalBlock

/// <summary>
/// The XTS setters only forward to the engine; CngSymmetricCipher calls them after creating the
/// transform.
/// </summary>
public void SetDataUnitLength(int length)
{
engine.SetDataUnitLength(length);
}// SetDataUnitLength

public void SetInitialTweak(long tweak)
{
engine.SetInitialTweak(tweak);
}// SetInitialTweak

public void SetCngXts(bool useCngXts)
{
engine.SetCngXts(useCngXts);
}// SetCngXts

public void Dispose()
{
engine.Release();
GC.SuppressFinalize(this);
}// Dispose
}// class CngSymmetricTransform
}// namespace
