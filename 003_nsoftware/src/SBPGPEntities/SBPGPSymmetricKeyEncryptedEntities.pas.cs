/*
 * Reads, writes and uses OpenPGP symmetric-key encrypted session key packets (type 3), where a
 * passphrase run through an S2K specifier protects the message session key. BodyLoaded splits the
 * body into version, cipher, optional AEAD id, S2K specifier, optional nonce and encrypted key,
 * and BeforeSave lays them out again per version. EncryptSessionKey and DecryptSessionKey both
 * derive the wrapping key with FS2K.GetSymmetricKey, so the S2K settings, cipher id, AEAD id and
 * FIV must match between them. Versions 5 and 6 use AEAD with a four-byte header as associated
 * data, and v6 first passes the key through HKDF. Version 4 uses the plain cipher with a zero IV
 * and prepends the session key's cipher id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Numerics;
using SBPGPConstants;
using SBPGPExceptions;
using SBPGPUtils;
using SBSymmetricCrypto;
using SBBufferUtils;
using SBBaseClasses;

namespace SBPGPEntities
{
  #pragma warning disable 219
  public class TElPGPSymmetricKeyEncryptedSessionKeyEntity : TElPGPEntity
  {
    /// <summary>
    /// BodyLoaded accepts only 4, 5 and 6. BeforeSave writes any other value in the v4 layout.
    /// </summary>
    protected internal byte FVersion;
    
    /// <summary>
    /// Stored as an int but written as a single byte, so only the low 8 bits survive a save.
    /// </summary>
    protected internal int FSymmetricAlgorithm;
    
    protected internal byte FAEADAlgorithm;
    
    /// <summary>
    /// The AEAD nonce for versions 5 and 6; it is not read or written for version 4.
    /// </summary>
    protected internal byte[] FIV;
    
    protected internal byte[] FEncryptedKey;
    
    protected internal TElPGPS2K FS2K;
    
    protected internal override bool IsValidType(byte PacketType)
    {
      bool result = PacketType == 3;
      return result;
    }
    
    /// <summary>
    /// Moves pos forward and len down for each field, and throws EElPGPInvalidPacketException
    /// before any read past the end.
    /// </summary>
    protected internal override void BodyLoaded()
    {
      int i;
      int bodyLen = 0;
      int aeadAlgorithm = 0;
      int pos;
      int len;
      pos = 0;
      len = (FBuffer != null ) ? FBuffer.Length : 0;
      if (len < 1)
        throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      FVersion = FBuffer[pos];
      pos++;
      len--;
      if (FVersion != 4 && FVersion != 5 && FVersion != 6)
        throw new EElPGPInvalidPacketException( "Unknown PGP packet version" );
      if (FVersion == 6)
      // v6 only
      {
        if (len < 1)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        // The v6 count byte for the following fields; it is only checked against the bytes left,
        // not used to locate them.
        bodyLen = FBuffer[pos];
        pos++;
        len--;
        if (len < bodyLen)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      }
      if (len < 1)
        throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      FSymmetricAlgorithm = ((int)FBuffer[pos]);
      pos++;
      len--;
      if (FVersion == 5 )
      {
        if (len < 1)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        FAEADAlgorithm = FBuffer[pos];
        pos++;
        len--;
      }
      if (FVersion == 6)
      // v6 only
      {
        // v6 stores the AEAD id and then the S2K specifier length. That length is held in
        // aeadAlgorithm and checked once the specifier has been parsed.
        if (len < 2)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        FAEADAlgorithm = FBuffer[pos];
        pos++;
        len--;
        aeadAlgorithm = FBuffer[pos];
        pos++;
        len--;
      }
      if (len < 1)
        throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      // Load reports how many bytes it consumed. A negative count, or one larger than the bytes
      // left, rejects the packet.
      i = FS2K.Load(FBuffer, pos);
      if (i < 0 || i > len)
        throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      pos = pos + i;
      len = len - i;
      if (FVersion == 6)
      // v6 only
      {
        // The S2K length byte must equal what Load consumed: a byte 20 with a 20-byte specifier
        // passes, while a 19-byte specifier throws.
        if (i != aeadAlgorithm)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      }
      if (FVersion == 6 || FVersion == 5 )
      {
        int ivLen;
        // The nonce length comes from the AEAD id, so that id decides where the encrypted key
        // starts.
        ivLen = SBPGPUtils.__Global.AEADGetNonceSize(FAEADAlgorithm);
        if (len < ivLen)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        SBUtils.__Global.SetLength(ref FIV, ivLen);
        SBBufferUtils.__Global.SBMove(FBuffer, pos, FIV, 0, ivLen);
        pos = pos + ivLen;
        len = len - ivLen;
      }
      // The rest is the encrypted key. For v4 it may be empty, and DecryptSessionKey then returns
      // the S2K key itself.
      SBUtils.__Global.SetLength(ref FEncryptedKey, len);
      SBBufferUtils.__Global.SBMove(FBuffer, pos, FEncryptedKey, 0, len);
    }
    
    /// <summary>
    /// Rebuilds the body in FInternalBuffer, sized per version, in this order: version, header
    /// fields, S2K, nonce, encrypted key. The finally block releases the specifier bytes even if a
    /// copy fails.
    /// </summary>
    protected internal override void BeforeSave()
    {
      byte[] s2kData = null;
      int i;
      int s2kLen;
      int keyLen;
      int aeadLen;
      int bodyLen;
      try
      {
        s2kData = FS2K.Write();
        s2kLen = (s2kData != null ) ? s2kData.Length : 0;
        keyLen = (FEncryptedKey != null ) ? FEncryptedKey.Length : 0;
        aeadLen = 0;
        i = 0;
        if (FVersion == 6)
        // v6 only
        {
          aeadLen = SBPGPUtils.__Global.AEADGetNonceSize(FAEADAlgorithm);
          // For v6, bodyLen covers version, count, cipher, AEAD id, S2K length byte, specifier and
          // nonce. With a 20-byte specifier and a 12-byte nonce it is 37, the count byte is 35,
          // and the buffer is 37 plus the key.
          bodyLen = aeadLen + s2kLen + 5;
          SBUtils.__Global.SetLength(ref FInternalBuffer, bodyLen + keyLen);
          
          FInternalBuffer[i] = FVersion;
          i++;
          // The count leaves out the version byte and itself, which matches the check in
          // BodyLoaded.
          FInternalBuffer[i] = ((byte)(bodyLen - 2));
          i++;
          FInternalBuffer[i] = ((byte)(FSymmetricAlgorithm));
          i++;
          FInternalBuffer[i] = FAEADAlgorithm;
          i++;
          FInternalBuffer[i] = ((byte)(s2kLen));
          i++;
        }
        else
        {
          if (FVersion == 5 )
          // v5 only
          {
            aeadLen = SBPGPUtils.__Global.AEADGetNonceSize(FAEADAlgorithm);
            SBUtils.__Global.SetLength(ref FInternalBuffer, aeadLen + 3 + s2kLen + keyLen);
            FInternalBuffer[i] = FVersion;
            i++;
            FInternalBuffer[i] = ((byte)(FSymmetricAlgorithm));
            i++;
            FInternalBuffer[i] = FAEADAlgorithm;
            i++;
          }
          else
          // v3, v4
          {
            // v4 writes only the version and cipher before the specifier, followed by the key with
            // no nonce.
            SBUtils.__Global.SetLength(ref FInternalBuffer, 2 + s2kLen + keyLen);
            FInternalBuffer[i] = FVersion;
            i++;
            FInternalBuffer[i] = ((byte)(FSymmetricAlgorithm));
            i++;
          }
        }
        
        // S2K
        SBBufferUtils.__Global.SBMove( s2kData, 0, FInternalBuffer, i, s2kLen);
        i = i + s2kLen;
        
        // IV - v6, v5
        if (FVersion == 6 || FVersion == 5 )
        {
          // Copies aeadLen bytes from FIV, so FIV must hold at least the nonce size of
          // FAEADAlgorithm before saving.
          SBBufferUtils.__Global.SBMove( FIV, 0, FInternalBuffer, i, aeadLen);
          i = i + aeadLen;
        }
        
        SBBufferUtils.__Global.SBMove( FEncryptedKey, 0, FInternalBuffer, i, keyLen);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref s2kData);
      }
    }
    
    protected internal void SetIV(byte[] Value)
    {
      FIV = SBBufferUtils.__Global.CloneArray(Value);
    }
    
    protected internal void SetEncryptedKey(byte[] EncKey)
    {
      FEncryptedKey = SBBufferUtils.__Global.CloneArray(EncKey);
    }
    
    public TElPGPSymmetricKeyEncryptedSessionKeyEntity() : base()
    {
      FS2K = new TElPGPS2K();
      FPacketType = 3;
      FAEADAlgorithm = 0;
      // New entities default to version 4, the layout with no AEAD id and no nonce.
      FVersion = 4;
    }
    
    public override void Destroy()
    {
      object s2k = FS2K;
      SBUtils.__Global.FreeAndNil(ref s2k);
      FS2K = (TElPGPS2K)(s2k);
      SBUtils.__Global.ReleaseArray(ref FEncryptedKey);
      base.Destroy();
    }
    
    public override void Assign(object Source)
    {
      // The base fields are copied before the type check, so a wrong Source has already changed
      // them when the exception is thrown.
      base.Assign(Source);
      if (!(Source is TElPGPSymmetricKeyEncryptedSessionKeyEntity))
      {
        throw new EElPGPInvalidTypeCastException( "Invalid type cast" );
      }
      
      FVersion = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FVersion;
      FSymmetricAlgorithm = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FSymmetricAlgorithm;
      FAEADAlgorithm = (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FAEADAlgorithm;
      FIV = SBBufferUtils.__Global.CloneArray((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FIV);
      
      SBUtils.__Global.SetLength(ref FEncryptedKey, (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey != null  ? (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey.Length : 0);
      SBBufferUtils.__Global.SBMove( (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FEncryptedKey, 0, FEncryptedKey, 0, FEncryptedKey != null  ? FEncryptedKey.Length : 0);
      
      // Also copies the raw loaded packet body along with the parsed fields.
      SBUtils.__Global.SetLength(ref FBuffer, (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer != null  ? (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer.Length : 0);
      SBBufferUtils.__Global.SBMove( (Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FBuffer, 0, FBuffer, 0, FBuffer != null  ? FBuffer.Length : 0);
      
      FS2K.Assign((Source as TElPGPSymmetricKeyEncryptedSessionKeyEntity).FS2K);
    }
    
    public override void AssignTo(object Dest)
    {
      if (!(Dest is TElPGPSymmetricKeyEncryptedSessionKeyEntity))
      {
        throw new EElPGPInvalidTypeCastException( "Invalid type cast" );
      }
      
      (Dest as TElPGPSymmetricKeyEncryptedSessionKeyEntity).Assign(this);
    }
    
    public byte Version
    {
      get
      {
        return FVersion;
      }
      
      set
      {
        FVersion = value;
      }
    }
    
    public int SymmetricAlgorithm
    {
      get
      {
        return FSymmetricAlgorithm;
      }
      
      set
      {
        FSymmetricAlgorithm = value;
      }
    }
    
    public byte AEADAlgorithm
    {
      get
      {
        return FAEADAlgorithm;
      }
      
      set
      {
        FAEADAlgorithm = value;
      }
    }
    
    public byte[] IV
    {
      get
      {
        return FIV;
      }
      
      set
      {
        SetIV(value);
      }
    }
    
    public byte[] EncryptedKey
    {
      get
      {
        return FEncryptedKey;
      }
      
      set
      {
        SetEncryptedKey(value);
      }
    }
    
    public TElPGPS2K S2K
    {
      get
      {
        return FS2K;
      }
    }
    
    /// <summary>
    /// Fills FEncryptedKey from SessionKey. FS2K, FVersion, FSymmetricAlgorithm, FAEADAlgorithm
    /// and, for v5/v6, FIV must be set first, because nothing here creates the nonce.
    /// </summary>
    public void EncryptSessionKey(string Passphrase, int EncSymAlgorithm, byte[] SessionKey)
    {
      int keyLen;
      byte[] key;
      byte[] header1 = null;
      byte[] header2 = null;
      byte[] dataToEncrypt = null;
      byte[] ivec = null;
      TElSymmetricCrypto crypto = null;

      keyLen = SBPGPUtils.__Global.SKGetKeySize(FSymmetricAlgorithm);
      // The wrapping key has the length SKGetKeySize gives for FSymmetricAlgorithm, e.g. 32 bytes
      // when it returns 32.
      key = FS2K.GetSymmetricKey(Passphrase, keyLen);

      if (FVersion == 6 || FVersion == 5 )
      {
        try
        {
          // v6 only. optional key derivation
          if (FVersion == 6)
          {
            SBUtils.__Global.SetLength(ref header2, 4);
            // The HKDF input block is the new-format packet tag byte (0xC0 | 3 = 0xC3), then
            // version, cipher id and AEAD id. The key is replaced by HKDF output of the same
            // cipher key size.
            header2[0] = ((byte)(0xC0 | FPacketType));
            header2[1] = FVersion;
            header2[2] = ((byte)(FSymmetricAlgorithm));
            header2[3] = FAEADAlgorithm;
            key = SBPGPUtils.__Global.HKDF(key, header2, SBUtils.__Global.EmptyArray(), SBPGPUtils.__Global.SKGetKeySize(FSymmetricAlgorithm));
          }

          // The same four bytes serve as associated data, so decryption fails if any of these
          // fields changes after encrypting.
          SBUtils.__Global.SetLength(ref header1, 4);
          header1[0] = ((byte)(0xC0 | FPacketType));
          header1[1] = FVersion;
          header1[2] = ((byte)(FSymmetricAlgorithm));
          header1[3] = FAEADAlgorithm;
          // The AEAD output is the session key plus the tag, e.g. 32 + 16 = 48 bytes when
          // AEADGetTagSize returns 16. Only the v4 path includes EncSymAlgorithm.
          keyLen = ((int)(SessionKey != null  ? SessionKey.Length : 0)) + SBPGPUtils.__Global.AEADGetTagSize(FAEADAlgorithm);
          SBUtils.__Global.SetLength(ref FEncryptedKey, keyLen);

          SBPGPUtils.__Global.SymmetricInitialize(FSymmetricAlgorithm, ((int)(FAEADAlgorithm)), ref  crypto, key, FIV);
          crypto.EncryptAEAD(header1, 0, (header1 != null  ? header1.Length : 0), SessionKey, 0, (SessionKey != null  ? SessionKey.Length : 0), ref  FEncryptedKey, 0, ref  keyLen);
          SBPGPUtils.__Global.SymmetricFinalize(ref  crypto);
        }
        finally
        {
          SBUtils.__Global.ReleaseArrays(ref header1, ref header2);
        }
      }
      else
      {
        try
        {
          // v4 uses an all-zero IV of one cipher block and prepends EncSymAlgorithm, which
          // DecryptSessionKey strips back off.
          SBUtils.__Global.SetLength(ref ivec, SBPGPUtils.__Global.SKGetBlockSize(FSymmetricAlgorithm));
          SBBufferUtils.__Global.FillByteArray(ivec, (byte)0);
          
          // prepend sym. algorithm to key
          SBUtils.__Global.SetLength(ref dataToEncrypt, (SessionKey != null  ? SessionKey.Length : 0) + 1);
          dataToEncrypt[0] = ((byte)(EncSymAlgorithm));
          SBBufferUtils.__Global.SBMove( SessionKey, 0, dataToEncrypt, 1, SessionKey != null  ? SessionKey.Length : 0);
          // The output length equals the input length, so a 32-byte session key becomes 33
          // encrypted bytes.
          keyLen = dataToEncrypt != null  ? dataToEncrypt.Length : 0;
          
          SBUtils.__Global.SetLength(ref FEncryptedKey, keyLen);
          SBPGPUtils.__Global.SymmetricInitialize(FSymmetricAlgorithm, ref  crypto, key, ivec);
          crypto.Encrypt(dataToEncrypt, 0, dataToEncrypt != null  ? dataToEncrypt.Length : 0, ref  FEncryptedKey, 0, ref  keyLen);
          SBPGPUtils.__Global.SymmetricFinalize(ref  crypto);
        }
        finally
        {
          SBUtils.__Global.ReleaseArrays(ref dataToEncrypt, ref ivec);
        }
      }
    }
    
    /// <summary>
    /// Returns the session key and reports in EncSymAlgorithm which cipher it belongs to. It reads
    /// the same fields EncryptSessionKey used, so they must still match.
    /// </summary>
    public byte[] DecryptSessionKey(string Passphrase, out int EncSymAlgorithm)
    {
      byte[] result = null;
      int keyLen;
      int outputLen;
      byte[] key;
      byte[] header1 = null;
      byte[] header2 = null;
      byte[] ivec = null;
      TElSymmetricCrypto crypto = null;
      
      // Defaults to the wrapping cipher, which is what v5 and v6 callers receive because only the
      // v4 path overwrites it.
      EncSymAlgorithm = FSymmetricAlgorithm;
      
      keyLen = SBPGPUtils.__Global.SKGetKeySize(FSymmetricAlgorithm);
      key = FS2K.GetSymmetricKey(Passphrase, keyLen);
      // An empty encrypted key means the S2K output is the session key itself.
      if ((FEncryptedKey != null  ? FEncryptedKey.Length : 0) == 0)
      {
        result = SBBufferUtils.__Global.CloneArray(key);
        return result;
      }
      try
      {
        if (FVersion == 6 || FVersion == 5 )
        {
          try
          {
            // v6 only. optional key derivation
            if (FVersion == 6)
            {
              SBUtils.__Global.SetLength(ref header2, 4);
              header2[0] = ((byte)(0xC0 | FPacketType));
              header2[1] = FVersion;
              header2[2] = ((byte)(FSymmetricAlgorithm));
              header2[3] = FAEADAlgorithm;
              key = SBPGPUtils.__Global.HKDF(key, header2, SBUtils.__Global.EmptyArray(), SBPGPUtils.__Global.SKGetKeySize(FSymmetricAlgorithm));
            }
            
            SBUtils.__Global.SetLength(ref header1, 4);
            // The header is rebuilt exactly as in EncryptSessionKey, because it is the associated
            // data checked while decrypting.
            header1[0] = ((byte)(0xC0 | FPacketType));
            header1[1] = FVersion;
            header1[2] = ((byte)(FSymmetricAlgorithm));
            header1[3] = FAEADAlgorithm;
            // The plaintext is the encrypted key minus the AEAD tag, e.g. 48 - 16 = 32 bytes.
            keyLen = ((int)(FEncryptedKey != null  ? FEncryptedKey.Length : 0)) - SBPGPUtils.__Global.AEADGetTagSize(FAEADAlgorithm);
            SBUtils.__Global.SetLength(ref result, keyLen);
            SBPGPUtils.__Global.SymmetricInitialize(FSymmetricAlgorithm, ((int)(FAEADAlgorithm)), ref  crypto, key, FIV);
            crypto.DecryptAEAD(header1, 0, header1 != null  ? header1.Length : 0, FEncryptedKey, 0, FEncryptedKey != null  ? FEncryptedKey.Length : 0, ref  result, 0, ref  keyLen);
            SBPGPUtils.__Global.SymmetricFinalize(ref  crypto);
          }
          finally
          {
            SBUtils.__Global.ReleaseArrays(ref header1, ref header2);
          }
        }
        else
        {
          try
          {
            SBUtils.__Global.SetLength(ref ivec, SBPGPUtils.__Global.SKGetBlockSize(FSymmetricAlgorithm));
            SBBufferUtils.__Global.FillByteArray(ivec, (byte)0);
            SBPGPUtils.__Global.SymmetricInitialize(FSymmetricAlgorithm, ref  crypto, key, ivec);
            // If SymmetricInitialize leaves crypto null, an empty array is returned instead of
            // decrypting.
            if (crypto != null )
            {
              keyLen = FEncryptedKey != null  ? FEncryptedKey.Length : 0;
              SBUtils.__Global.SetLength(ref result, keyLen);
              crypto.Decrypt(FEncryptedKey, 0, keyLen, ref  result, 0, ref  keyLen);
              SBPGPUtils.__Global.SymmetricFinalize(ref  crypto);
              // The first decrypted byte is the session key's cipher id, and the remaining bytes
              // shift down one place. For example, 33 bytes starting with 9 give EncSymAlgorithm 9
              // and a 32-byte key.
              if ((result != null  ? result.Length : 0) >= 1)
              {
                EncSymAlgorithm = result[0];
                SBBufferUtils.__Global.SBMove( result, 1, result, 0, (result != null  ? result.Length : 0) - 1);
                SBUtils.__Global.SetLength(ref result, (result != null  ? result.Length : 0) - 1);
              }
            }
            else
              result = SBUtils.__Global.EmptyArray();
          }
          finally
          {
            SBUtils.__Global.ReleaseArray(ref ivec);
          }
        }
      }
      catch (System.Exception E)
      {
        // DefaultExceptionHandler decides whether the error propagates. If it returns false, the
        // method returns an empty array, so an empty result can signal failure.
        if (SBBaseClasses.__Global.DefaultExceptionHandler( E, ""))
          throw;
        result = SBUtils.__Global.EmptyArray();
      }
      return result;
    }
  }

  #pragma warning restore 219
}
