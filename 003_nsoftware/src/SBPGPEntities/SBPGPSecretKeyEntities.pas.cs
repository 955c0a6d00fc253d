/*
 * Parses and rebuilds the body of an OpenPGP secret key or secret subkey packet (types 5 and 7),
 * on top of the public key fields that the base class handles. BodyLoaded reads the public part
 * and then the S2K usage byte. It then reads the optional cipher, AEAD and S2K specifier fields
 * and the IV or nonce, and keeps all remaining bytes as the encrypted key material. BeforeSave
 * appends the same layout after SavePublicKeyFields. Both methods branch on the same usage values
 * (253 to 255 versus anything else) and on key version 5 or 6, so any layout change must be made
 * in both.
 */
using System;
using System.Runtime.CompilerServices;
using System.Numerics;
using SBPGPExceptions;
using SBPGPUtils;
using SBBufferUtils;
using System.Security.Cryptography;
using SBSymmetricCrypto;
using SBHashFunction;
using SBBaseClasses;
using SBConstants;
using SBUtils;
using SBPGPConstants;

namespace SBPGPEntities
{
  #pragma warning disable 219
  // TElPGPSecretKeyEntity
  public class TElPGPSecretKeyEntity : TElPGPPublicKeyEntity
  {
    /// <summary>
    /// Holds 253, 254 or 255 when an S2K specifier follows. Any other byte read from the packet is
    /// moved into FSymmetricAlgorithm, and this field is reset to 0.
    /// </summary>
    protected internal byte FS2KUsage;
    
    protected internal byte FSymmetricAlgorithm;
    
    protected internal byte FAEADAlgorithm;
    
    /// <summary>
    /// Owned by this entity: both constructors create it and Destroy frees it. Loading, saving and
    /// Assign all expect it to be non-null.
    /// </summary>
    protected internal TElPGPS2K FS2K;
    
    protected internal byte[] FIV;
    
    /// <summary>
    /// Every byte after the IV in the packet body, kept as raw bytes; nothing in this class
    /// decrypts it.
    /// </summary>
    protected internal byte[] FEncryptedKey;
    
    protected internal override bool IsValidType(byte PacketType)
    {
      return (PacketType == 5) || (PacketType == 7);
    }
    
    /// <summary>
    /// Walks FBuffer with offset as the read position and bufLength as the bytes left. It throws
    /// EElPGPInvalidPacketException whenever a field would run past the end.
    /// </summary>
    protected internal override void BodyLoaded()
    {
      int offset;
      int bufLength;
      int s2kSpecLength;
      int dataSpecLength;
      
      offset = 0;
      
      bufLength = (FBuffer != null ) ? FBuffer.Length : 0;
      
      LoadPublicKeyFields(ref offset, ref bufLength);
      if (bufLength < 1)
        throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      // The first byte after the public key fields; its value selects which optional fields
      // follow.
      FS2KUsage = FBuffer[offset];
      offset++;
      bufLength--;
      if (FS2KUsage == 253 || FS2KUsage == 254 || FS2KUsage == 255)
      {
        if (FVersion == 5 || FVersion == 6)
        {
          if (bufLength < 1)
            throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
          // For v5 and v6 a count byte comes first. It is only used to check that that many bytes
          // remain, and parsing then continues field by field.
          dataSpecLength = FBuffer[offset];
          offset++;
          bufLength--;
          if (bufLength < dataSpecLength)
            throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        }
        if (bufLength < 1)
          throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        FSymmetricAlgorithm = FBuffer[offset];
        offset++;
        bufLength--;
        if (FS2KUsage == 253)
        // Usage - AEAD
        {
          if (bufLength < 1)
            throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
          FAEADAlgorithm = FBuffer[offset];
          offset++;
          bufLength--;
        }
        if (FVersion == 6)
        // v6 only
        {
          if (bufLength < 1)
            throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
          // v6 carries one more byte here, which BeforeSave fills with the S2K specifier length;
          // it is stepped over without reading its value.
          offset++;
          bufLength--;
        }
        // Load returns how many bytes the specifier took, and the remaining length shrinks by that
        // amount.
        s2kSpecLength = FS2K.Load(FBuffer, offset);
        offset = offset + s2kSpecLength;
        bufLength = bufLength - s2kSpecLength;
      }
      else
      {
        // A usage byte outside 253 to 255 is itself the cipher id, e.g. a byte 9 gives
        // FSymmetricAlgorithm 9 and FS2KUsage 0. A byte 0 skips the v5/v6 count byte.
        FSymmetricAlgorithm = FS2KUsage;
        FS2KUsage = 0;
        if (FSymmetricAlgorithm > 0 && (FVersion == 5 || FVersion == 6))
        // Version
        {
          if (bufLength < 1)
            throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
          dataSpecLength = FBuffer[offset];
          offset++;
          bufLength--;
          if (bufLength < dataSpecLength)
            throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
        }
      }
      
      int IVCount;
      // With usage 253 the IV is the AEAD nonce; otherwise it is one cipher block, e.g. 16 bytes
      // when SKGetBlockSize returns 16.
      if (FS2KUsage == 253)
        IVCount = SBPGPUtils.__Global.AEADGetNonceSize(FAEADAlgorithm);
      else
        IVCount = SBPGPUtils.__Global.SKGetBlockSize(FSymmetricAlgorithm);
      if (bufLength < IVCount)
        throw new EElPGPInvalidPacketException( "Invalid PGP packet" );
      SBUtils.__Global.SetLength(ref FIV, IVCount);
      if (IVCount > 0)
        SBBufferUtils.__Global.SBMove(FBuffer, offset, FIV, 0, IVCount);
      offset = offset + IVCount;
      bufLength = bufLength - IVCount;
      
      // All bytes left after the IV become the encrypted key, which may be empty.
      SBUtils.__Global.SetLength(ref FEncryptedKey, bufLength);
      SBBufferUtils.__Global.SBMove(FBuffer, offset, FEncryptedKey, 0, bufLength);
    }
    
    /// <summary>
    /// Appends the secret fields to FInternalBuffer after the public fields. The buffer is sized
    /// once up front, so every index written below stays inside it.
    /// </summary>
    protected internal override void BeforeSave()
    {
      int s2kSpecLength;
      int s2kDataLength;
      int dataSpecLength;
      int i;
      byte[] s2kSpecData = null;
      
      SavePublicKeyFields();
      i = ((int)(FInternalBuffer != null  ? FInternalBuffer.Length : 0));
      SBUtils.__Global.SetLength(ref s2kSpecData, 0);
      // dataSpecLength counts the encrypted key plus the one usage or cipher byte. s2kSpecLength
      // starts as the IV length and grows with each optional field.
      dataSpecLength = (FEncryptedKey != null  ? FEncryptedKey.Length : 0) + 1;
      s2kSpecLength = FIV != null  ? FIV.Length : 0;
      if (FS2KUsage == 253 || FS2KUsage == 254 || FS2KUsage == 255)
      {
        s2kSpecData = FS2K.Save();
        s2kDataLength = ((int)(s2kSpecData != null  ? s2kSpecData.Length : 0));
        s2kSpecLength = s2kSpecLength + s2kDataLength;
        if (FS2KUsage == 253)
        // Usage - AEAD
        {
          s2kSpecLength = s2kSpecLength + 1;
        }
        if (FVersion == 6)
        // v6 only
        {
          s2kSpecLength = s2kSpecLength + 1;
        }
        // The extra byte for v5 and v6 is the count byte written below. For example, v4 with usage
        // 254, a 16-byte IV, an 11-byte specifier and 100 key bytes adds 101 + 27 + 1 = 129 bytes.
        if (FVersion == 5 || FVersion == 6)
          SBUtils.__Global.SetLength(ref FInternalBuffer, i + dataSpecLength + s2kSpecLength + 2);
        else
          SBUtils.__Global.SetLength(ref FInternalBuffer, i + dataSpecLength + s2kSpecLength + 1);
        FInternalBuffer[i] = FS2KUsage;
        i++;
        if (FVersion == 5 || FVersion == 6)
        {
          // The count byte is s2kSpecLength plus one, cast to a byte, so totals above 255 wrap.
          FInternalBuffer[i] = ((byte)(s2kSpecLength + 1));
          i++;
        }
        FInternalBuffer[i] = FSymmetricAlgorithm;
        i++;
        if (FS2KUsage == 253)
        // Usage - AEAD
        {
          FInternalBuffer[i] = FAEADAlgorithm;
          i++;
        }
        if (FVersion == 6)
        // v6 only
        {
          // v6 records the specifier length just before the specifier, and BodyLoaded steps over
          // this byte.
          FInternalBuffer[i] = ((byte)(s2kSpecData != null  ? s2kSpecData.Length : 0));
          i++;
        }
        SBBufferUtils.__Global.SBMove( s2kSpecData, 0, FInternalBuffer, i, s2kSpecData != null  ? s2kSpecData.Length : 0);
        i = i + (s2kSpecData != null  ? s2kSpecData.Length : 0);
        SBUtils.__Global.ReleaseArray(ref s2kSpecData);
      }
      else
      {
        // Without an S2K specifier, only the cipher byte, the IV and the key are written.
        SBUtils.__Global.SetLength(ref FInternalBuffer, i + dataSpecLength + s2kSpecLength);
        FInternalBuffer[i] = FSymmetricAlgorithm;
        i++;
        if (FSymmetricAlgorithm > 0 && (FVersion == 5 || FVersion == 6))
        {
          // Grows the buffer by one for the v5/v6 count byte, which on this path holds the IV
          // length.
          SBUtils.__Global.SetLength(ref FInternalBuffer, (FInternalBuffer != null  ? FInternalBuffer.Length : 0) + 1);
          FInternalBuffer[i] = ((byte)(s2kSpecLength));
          i++;
        }
      }
      
      // Written whenever FIV is non-empty, on both paths; the encrypted key always comes last.
      if ((FIV != null  ? FIV.Length : 0) > 0)
      {
        SBBufferUtils.__Global.SBMove( FIV, 0, FInternalBuffer, i, FIV != null  ? FIV.Length : 0);
        i = i + (FIV != null  ? FIV.Length : 0);
      }
      SBBufferUtils.__Global.SBMove( FEncryptedKey, 0, FInternalBuffer, i, FEncryptedKey != null  ? FEncryptedKey.Length : 0);
    }
    
    protected internal void SetEncryptedKey(byte[] EncKey)
    {
      FEncryptedKey = SBBufferUtils.__Global.CloneArray(EncKey);
    }
    
    protected internal void SetIV(byte[] IV)
    {
      FIV = SBBufferUtils.__Global.CloneArray(IV);
    }
    
    /// <summary>
    /// Defaults to a primary secret key with cipher id 7 and AEAD id 0.
    /// </summary>
    public TElPGPSecretKeyEntity() : base()
    {
      FPacketType = 5;
      FSymmetricAlgorithm = 7;
      FAEADAlgorithm = 0;
      FS2K = new TElPGPS2K();
    }
    
    /// <summary>
    /// Unlike the parameterless constructor, this one leaves FSymmetricAlgorithm and FAEADAlgorithm
    /// at zero.
    /// </summary>
    public TElPGPSecretKeyEntity(bool Subkey) : base()
    {
      if (Subkey)
        FPacketType = 7;
      else
        FPacketType = 5;
      FS2K = new TElPGPS2K();
    }
    
    public override void Destroy()
    {
      // FreeAndNil takes an object by ref, so the field goes through a local and the result is
      // written back.
      object s2k = FS2K;
      SBUtils.__Global.FreeAndNil(ref s2k);
      FS2K = (TElPGPS2K)(s2k);
      SBUtils.__Global.ReleaseArray(ref FIV);
      SBUtils.__Global.ReleaseArray(ref FEncryptedKey);
      base.Destroy();
    }
    
    public override void Assign(object Source)
    {
      // The base fields are copied before the type check, so a wrong Source has already changed
      // them when the exception is thrown.
      base.Assign(Source);
      if (!(Source is TElPGPSecretKeyEntity))
      {
        throw new EElPGPInvalidTypeCastException( "Invalid type cast" );
      }
      
      SBUtils.__Global.SetLength(ref FIV, (Source as TElPGPSecretKeyEntity).FIV != null  ? (Source as TElPGPSecretKeyEntity).FIV.Length : 0);
      SBBufferUtils.__Global.SBMove( (Source as TElPGPSecretKeyEntity).FIV, 0, FIV, 0, (Source as TElPGPSecretKeyEntity).FIV != null  ? (Source as TElPGPSecretKeyEntity).FIV.Length : 0);
      
      SBUtils.__Global.SetLength(ref FEncryptedKey, (Source as TElPGPSecretKeyEntity).FEncryptedKey != null  ? (Source as TElPGPSecretKeyEntity).FEncryptedKey.Length : 0);
      SBBufferUtils.__Global.SBMove( (Source as TElPGPSecretKeyEntity).FEncryptedKey, 0, FEncryptedKey, 0, (Source as TElPGPSecretKeyEntity).FEncryptedKey != null  ? (Source as TElPGPSecretKeyEntity).FEncryptedKey.Length : 0);
      
      FS2KUsage = (Source as TElPGPSecretKeyEntity).FS2KUsage;
      FSymmetricAlgorithm = (Source as TElPGPSecretKeyEntity).FSymmetricAlgorithm;
      FAEADAlgorithm = (Source as TElPGPSecretKeyEntity).FAEADAlgorithm;
      
      // Copies into the existing FS2K instead of sharing the source's instance.
      FS2K.Assign((Source as TElPGPSecretKeyEntity).FS2K);
    }
    
    public override void AssignTo(object Dest)
    {
      if (!(Dest is TElPGPSecretKeyEntity))
      {
        throw new EElPGPInvalidTypeCastException( "Invalid type cast" );
      }
      
      (Dest as TElPGPSecretKeyEntity).Assign(this);
    }
    
    public byte SymmetricAlgorithm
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
    
    /// <summary>
    /// Destroy frees whatever instance is set here, so this entity takes it over.
    /// </summary>
    public TElPGPS2K S2K
    {
      get
      {
        return FS2K;
      }
      
      set
      {
        FS2K = value;
      }
    }
    
    public byte S2KUsage
    {
      get
      {
        return FS2KUsage;
      }
      
      set
      {
        FS2KUsage = value;
      }
    }
    
    /// <summary>
    /// On reload, BodyLoaded expects this length: the AEAD nonce size for usage 253, otherwise the
    /// cipher block size.
    /// </summary>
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
  }

  #pragma warning restore 219
}
