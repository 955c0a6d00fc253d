/*
 * Derives key material from a password and salt, splitting one derived block into an encryption
 * key, a MAC key and two check bytes. Repeated inputs reuse the stored results. DeriveKeysWithSalt
 * chooses a salt before deriving.
 */
using System;
using nsoftware.IPWorksEncrypt;
using nsoftware.Sys.Internal.Public;

namespace XmlEncryption {
  internal sealed class EncryptionData {
    internal byte[] EncryptionKey = null;
    internal byte[] MacKey = null;
    internal byte[] CheckBytes = null;
    
    //encryption params
    internal int KeyLength = 0;
    internal byte[] Salt = new byte[0];
    internal byte[] Password = new byte[0];

    internal bool CacheSalt = false;
  
    public EncryptionData() {
    }

    public void SetCacheSalt(bool cache) { CacheSalt = cache; }
    
    public byte[] GetEncryptionKey() {
      return EncryptionKey;
    }

    public byte[] GetMacKey() {
      return MacKey;
    }

    public byte[] GetCheckBytes() {
      return CheckBytes;
    }

    public byte[] GetSalt() {
      return Salt;
    }

    public void DeriveKeys(byte[] password, byte[] salt, AesStrength chdr) {
      
      // If StringUtils.a holds for both password and salt against the stored ones, and the key
      // length is unchanged, the previous keys are kept.
      if (StringUtils.a(password, Password)) if (StringUtils.a(salt, Salt)) if (KeyLength == chdr.GetKeyLength()) return;

      int keysize = chdr.GetKeyLength();
      
      // Example: with keysize 32, TKey is 66 bytes. Bytes 0–31 become EncryptionKey, 32–63 become
      // MacKey, and 64–65 become CheckBytes.
      byte[] TKey = new byte[2 + 2 * keysize];

      Pbkdf1Deriver h = new Pbkdf1Deriver();
      h.I("hmacsha1");
      h.W(StringUtils.nP(password));
      h.k(salt);
      h.k(1000, TKey, null, false);

      EncryptionKey = new byte[keysize];
      MacKey = new byte[keysize];
      CheckBytes = new byte[2];      
      Array.Copy(TKey, 0, EncryptionKey, 0, keysize);
      Array.Copy(TKey, keysize, MacKey, 0, keysize);
      Array.Copy(TKey, keysize*2, CheckBytes, 0, 2);

      Password = password;
      Salt = salt;
      KeyLength = chdr.GetKeyLength();      
    }

    
    public void DeriveKeysWithSalt(byte[] password, AesStrength chdr) {
      byte[] key = null;
      
      // The stored salt is reused only when caching is on and its length fits. It starts empty, so
      // the first call normally gets a new salt.
      if (CacheSalt && Salt.Length == chdr.GetSaltLength())
        key = Salt;
      else
        key = CryptoHelper.U(chdr.GetSaltLength());
      
      DeriveKeys(password, key, chdr);
    }
  } // /class


} // /namespace
