/*
 * Builds a CNG-backed symmetric cipher for Windows from an algorithm name, key, IV, mode, padding
 * and options string, and keeps the resulting encryptor or decryptor in the inherited transform
 * field. Options are applied to the algorithm before the key, IV, mode and padding. The XTS
 * settings reach the transform only after it is created. Static helpers write and strip block
 * padding.
 */
using System;
using System.Security.Cryptography;
using System.Security;
namespace TlsHandshake
{
/// <summary>
/// A bridge between .NET managed and CNG unmanaged objects
/// </summary>
[System.Security.SecuritySafeCritical]
internal class CngSymmetricCipher: SymmetricCipherWrapper
{
/// <summary>
/// Compared with the requested mode to decide whether the XTS settings are passed to the transform.
/// </summary>
private const System.Security.Cryptography.CipherMode XtsMode=(System.Security.Cryptography.CipherMode)7;

/// <summary>
/// Initialize a CNGSymmetricAlgorithm decryptor or encryptor
/// </summary>
public override void InitializeCipher(String algorithmName, Byte[] key, Byte[] iv, Boolean decrypt,
System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, String options)
{
if( !LicenseChecker.IsWindows() )
throw new CryptographicException("CNG implementation is only applicable on Windows.");

symmetricAlgorithm=null;
// Names match case-insensitively: "aes" gives CBC, "aes-gcm" gives GCM, and "3des" or "tripledes"
// gives triple DES; any other name throws.
if (((algorithmName.ToLower() == "aes") ))
symmetricAlgorithm=new CngAesCbc();
else
if (algorithmName.ToLower() == "aes-gcm")
symmetricAlgorithm=new CngAesGcm();
else
if ((algorithmName.ToLower() == "3des" || algorithmName.ToLower() == "tripledes"))
symmetricAlgorithm=new FipsTripleDesAlgorithm();
else
throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithmName + "\" not supported.");

long initialTweak=0;
int dataUnitLength=0;
bool useCngXts=false;
// Options are comma-separated name=value pairs whose names match without case, for example
// "AESXTSDataUnitLength=512,UseCNGXTS=1". Items without exactly one '=' and unknown names are
// skipped.
if(options.Length>0)
{
String[] settings=StringUtil.Split(options,",");
foreach(String setting in settings)
{
String[] pair=StringUtil.Split(setting,"=");
if(pair.Length==2)
{
TextBuffer name=new TextBuffer();
TextBuffer value=new TextBuffer();
name.SetText(pair[0]);
value.SetText(pair[1]);

if(name.EqualsIgnoreCase("AESXTSInitialTweak")) initialTweak=value.ToLong();
else if(name.EqualsIgnoreCase("AESXTSDataUnitLength")) dataUnitLength=value.ToInt();
else if(name.EqualsIgnoreCase("UseCNGXTS") || name.EqualsIgnoreCase("AESXTSWinImpl")) useCngXts=value.ToInt()!=0;
else if(name.EqualsIgnoreCase("BlockSize")) symmetricAlgorithm.BlockSize=value.ToInt();
else if(name.EqualsIgnoreCase("FeedbackSize")) symmetricAlgorithm.FeedbackSize=value.ToInt();
}
}
}

((BlockCipherBase)symmetricAlgorithm).SetKey(key);

// An empty IV keeps the algorithm's own IV.
if(iv.Length!=0)
((BlockCipherBase)symmetricAlgorithm).SetIvValue(iv);

// A mode or padding of zero keeps the algorithm's defaults.
if(mode>0) symmetricAlgorithm.Mode=mode;
if(padding > 0) symmetricAlgorithm.Padding=padding;

isDecrypting=decrypt;
if (decrypt==true)
transform=symmetricAlgorithm.CreateDecryptor();
else
transform=symmetricAlgorithm.CreateEncryptor();

// XTS settings apply only to a CngSymmetricTransform in XTS mode; the tweak and the data unit
// length are passed only when positive.
if((transform is CngSymmetricTransform) && mode==XtsMode)
{
CngSymmetricTransform xtsTransform=(CngSymmetricTransform)transform;
xtsTransform.SetCngXts(useCngXts);
if(initialTweak>0) xtsTransform.SetInitialTweak(initialTweak);
if(dataUnitLength>0) xtsTransform.SetDataUnitLength(dataUnitLength);
}
}// InitializeCipher




/// <summary>
/// Perform padding for encryption
/// </summary>
public static void PadBlock(byte[] text,int indexStart,int dataLen,System.Security.Cryptography.PaddingMode padding)
{
// Here dataLen is the pad length. For 5 bytes, ANSIX923 writes four zeros then 5, ISO10126 writes
// four random bytes then 5, PKCS7 writes five bytes of 5, and Zeros writes five zeros. Other modes
// and a dataLen of 0 write nothing, and only the low byte of dataLen is stored.
if(dataLen>0)
{
switch(padding)
{
case PaddingMode.Zeros:
{
for(int i=0;i<dataLen;i++)
text[indexStart+i]=0;
break;
}//case PaddingMode.Zeros
case PaddingMode.ANSIX923:
{
for(int i=0;i<dataLen-1;i++)
text[indexStart+i]=0;
text[indexStart+dataLen-1]=(byte)(dataLen&0xFF);
break;
}//case PaddingMode.ANSIX923
case PaddingMode.ISO10126:
{
SecureRandomSource.FillRandom(text,indexStart,dataLen-1);
text[indexStart+dataLen-1]=(byte)(dataLen&0xFF);
break;
}//case PaddingMode.ISO10126
case PaddingMode.PKCS7:
{
for(int i=0;i<dataLen;i++)
text[indexStart+i]=(byte)(dataLen&0xFF);
break;
}//case PaddingMode.PKCS7
default:{return;}
}//switch PaddingMode

}//if

}// PerformPadding

/// <summary>
/// Perform padding for decryption
/// </summary>
/// <returns></returns>
public static byte[] UnpadBlock(byte[] data,int indexStart,int dataLen,System.Security.Cryptography.PaddingMode padding)
{
// Here dataLen is the whole data length. Zeros counts trailing zero bytes, and the other named
// modes read the last byte as the pad length, so 16 bytes ending in 4 give 12; other modes strip
// nothing.
int paddingLength=0;
if(dataLen>0)
{
switch(padding)
{
case PaddingMode.Zeros:
{
while(dataLen > paddingLength)
{
if(data[indexStart+dataLen-paddingLength-1]!=0)
break;
paddingLength++;
}//while
break;
}//case PaddingMode.Zeros
case PaddingMode.ANSIX923:
{
paddingLength=data[indexStart+dataLen-1];
break;
}//case PaddingMode.ANSIX923
case PaddingMode.ISO10126:
{
paddingLength=data[indexStart+dataLen-1];
break;
}//case PaddingMode.ISO10126
case PaddingMode.PKCS7:
{
paddingLength=data[indexStart+dataLen-1];
break;
}//case PaddingMode.PKCS7
}//switch PaddingMode

// A pad length larger than the data throws 1002; the other pad bytes are not checked.
if(paddingLength>dataLen)
throw new MailException(1002,"Invalid padding. This may be an indication that the key is incorrect.");
}//if

// A dataLen of 0 gives an empty array.
byte[] result=new byte[dataLen-paddingLength];
Array.Copy(data,indexStart,result,0,result.Length);
return result;
}// RemovePadding

}// class CNGSymmetricAlgorithm
}// namespace
