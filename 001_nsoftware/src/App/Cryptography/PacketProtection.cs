/*
 * Holds one direction's QUIC packet protection for one encryption level. Create expands a TLS
 * traffic secret into a packet key, an IV and a header-protection key, then builds an AEAD cipher
 * for payloads and a separate transform for header masks. Encrypt and Decrypt load the nonce,
 * associated data and tag into the shared cipher before each call. NextGeneration derives the next
 * key-update generation and carries header protection over unchanged.
 */
using System.Security.Cryptography;

namespace App.Cryptography
{
internal class PacketProtection {
private CipherSuite _cipher;
private ICryptoTransform _headerProtection;
public byte[] Secret=Constants.EmptyBytes;
public byte[] Key=Constants.EmptyBytes;
public byte[] Iv=Constants.EmptyBytes;
public byte[] HeaderKey=Constants.EmptyBytes;
/// <summary>
/// A value of -1 means no packet number has been recorded for these keys yet.
/// </summary>
public long LargestPacketNumber=(-1L);
private PacketProtection(){
}
/// <summary>
/// For the AES suites the 16-byte sample is ECB-encrypted and that output is the mask. For the
/// ChaCha20 suite (0x1303), the first four sample bytes become the block counter and the next
/// twelve the nonce. Five zero bytes are then encrypted, so the mask is the first five keystream
/// bytes.
/// </summary>
public byte[] GetHeaderMask(byte[] sample){ 
if(Constants.FipsMode && _cipher.GetId()==0x1303) {
 throw new AtomException("ChaCha is not supported in FIPS compliance mode.");
}
 if(_cipher.GetId()==0x1303) {
 long counter=DeviceInfoCodec.ReadUInt32(sample,0,4,true);
 byte[] nonce=DeviceInfoCodec.Slice(sample,4,12);
 ((ChaCha20Transform)_headerProtection).Reset(HeaderKey,nonce,counter);
 sample=new byte[5];
}
 return _headerProtection.TransformFinalBlock(sample,0,sample.Length);
}
public byte[] Decrypt(byte[] data,byte[] associatedData,byte[] nonce,byte[] tag){
 // The nonce, associated data and tag are state on the shared cipher, so they must be set again
 // before every Decrypt.
 _cipher.SetParameters(nonce,associatedData,tag);
 return _cipher.Decrypt(data);
}
public byte[] Encrypt(byte[] data,byte[] associatedData,byte[] nonce){
 _cipher.SetParameters(nonce,associatedData,null);
 return _cipher.Encrypt(data);
}
public static PacketProtection Create(byte[] secret,CipherSuite suite){
 PacketProtection keys = new PacketProtection();
 // A null suite selects the Initial-level defaults: a 16-byte key, hash id 3, a 12-byte IV and
 // cipher 0x1301, the same values CreateAes128Gcm uses.
 int keyLength=suite==null?16:suite.GetKeyLength();
 int hashAlgorithm=suite==null?3:suite.GetHashAlgorithm();
 int ivLength=suite==null?12:suite.GetIvLength();
 keys.Secret=secret;
 keys.Key=ExpandLabel(hashAlgorithm,secret,"quic key",keyLength);
 keys.Iv=ExpandLabel(hashAlgorithm,secret,"quic iv",ivLength);
 keys.HeaderKey=ExpandLabel(hashAlgorithm,secret,"quic hp",keyLength);
 int cipherId=suite==null?0x1301:suite.GetId();
 if(cipherId==0x1301||cipherId==0x1302) {
 SymmetricAlgorithm aes=ByteArrayUtil.CreateAlgorithm("AES");
 aes.Mode=CipherMode.ECB;
 aes.KeySize=keyLength*8;
 aes.Key=keys.HeaderKey;
 keys._headerProtection=aes.CreateEncryptor();
 keys._cipher=keyLength==16?PacketProtection.CreateAes128Gcm():PacketProtection.CreateAes256Gcm();
 keys._cipher.SetKey(keys.Key,Constants.EmptyBytes);
 return keys;
}
 if(cipherId==0x1303) {
 SymmetricAlgorithm chacha=ByteArrayUtil.CreateAlgorithm("chacha20");
 chacha.KeySize=keyLength*8;
 chacha.Key=keys.HeaderKey;
 keys._headerProtection=chacha.CreateEncryptor();
 keys._cipher=PacketProtection.CreateChaCha20();
 keys._cipher.SetKey(keys.Key,Constants.EmptyBytes);
 return keys;
}
 throw new AtomException(202,"Unsupported cipher: "+ suite.GetName()+"");
}
public static PacketProtection NextGeneration(PacketProtection current){
 PacketProtection next = Create(ExpandLabel(current._cipher.GetHashAlgorithm(),current.Secret,"quic ku",current.Secret.Length),current._cipher);
 // A key update does not rotate header protection. The freshly derived header key is therefore
 // replaced by a copy of the current one, and the same transform object is shared between
 // generations.
 next.HeaderKey=DeviceInfoCodec.Copy(current.HeaderKey);
 next._headerProtection=current._headerProtection;
 return next;
}
public static byte[] ExpandLabel(int hashAlgorithm,byte[] secret,string label,int length){
 return CipherSuite.HkdfExpandLabel(hashAlgorithm,secret,DeviceInfoCodec.GetBytes(label),Constants.EmptyBytes,length,GroupSizeMapper.LabelPrefix);
}
public static CipherSuite CreateAes128Gcm(){
 CipherSuite suite = new CipherSuite("TLS_AES_128_GCM_SHA256",0x1301,0,3,"AES-GCM",128,1,0,0x304);
 suite.SetBlockCipher(true);
 return suite;
}
public static CipherSuite CreateAes256Gcm(){
 CipherSuite suite = new CipherSuite("TLS_AES_256_GCM_SHA384",0x1302,0,4,"AES-GCM",256,1,0,0x304);
 suite.SetBlockCipher(true);
 return suite;
}
public static CipherSuite CreateChaCha20(){
 CipherSuite suite = new CipherSuite("TLS_CHACHA20_POLY1305_SHA256 ",0x1303,0,3,"CHACHA20-POLY1305",256,1,0,0x304);
 suite.SetBlockCipher(false);
 return suite;
}
}
}
