/*
 * Holds an EdDSA key pair as raw byte arrays for the built-in crypto provider, where a 32-byte key
 * is handled as Ed25519 and a 57-byte key as Ed448. Generate, the import methods and SetKeyProp
 * fill the arrays, and the export methods and GetKeyProp copy them out. GetIsValid computes
 * validity once and caches it in FValidityChecked and FIsValid. Each method that replaces or
 * clears a key, or changes a property, resets that cache so the next check recomputes it. Equals
 * and Matches read the other key only through its GetKeyProp values.
 */
using System;

namespace sbx200N {
internal sealed class TElBuiltInEdDSACryptoKey : SBCryptoProvBuiltIn.TElBuiltInCryptoKey
{
  /// <summary>
  /// Raw public key; an empty array means no public part is loaded.
  /// </summary>
  internal byte[] FPublicKey;
  
  internal byte[] FSecretKey;
  
  /// <summary>
  /// When set, GetIsValid also derives the public key from the secret key and requires it to equal
  /// FPublicKey.
  /// </summary>
  internal bool FStrictValidation;
  
  /// <summary>
  /// Cache flag for GetIsValid; while it is false, FIsValid has no meaning.
  /// </summary>
  internal bool FValidityChecked;
  
  internal bool FIsValid;
  
  /// <summary>
  /// Treats null as length zero, so callers handle a null array and an empty one the same way.
  /// </summary>
  private static int LengthOf(byte[] buffer)
  {
    if (buffer != null)
      return buffer.Length;
    else
      return 0;
  }
  
  /// <summary>
  /// Only the two EdDSA sizes pass: 32 for Ed25519 and 57 for Ed448. For example, a 33-byte array
  /// fails, so GetIsPublic reports false for it.
  /// </summary>
  private static bool HasKeyLength(byte[] buffer)
  {
    int length = LengthOf(buffer);
    return length == 32 || length == 57;
  }
  
  protected internal override bool GetIsPublic()
  {
    return HasKeyLength(FPublicKey);
  }
  
  protected internal override bool GetIsSecret()
  {
    return HasKeyLength(FSecretKey);
  }
  
  protected internal override bool GetIsExportable()
  {
    return true;
  }
  
  protected internal override bool GetIsPersistent()
  {
    return false;
  }
  
  /// <summary>
  /// An absent part is allowed. A lone 32-byte public key stays valid, while a 32-byte public key
  /// with a 57-byte secret fails the equal-length check. The costly derivation runs only in strict
  /// mode and only when both parts are present and the length checks passed.
  /// </summary>
  protected internal override bool GetIsValid()
  {
    byte[] derivedPublic = null;
    bool result;
    if (FValidityChecked)
      result = FIsValid;
    else
    {
      result = true;
      if (LengthOf(FPublicKey) > 0)
        result = result && HasKeyLength(FPublicKey);
      if (LengthOf(FSecretKey) > 0)
      {
        result = result && HasKeyLength(FSecretKey);
        if (LengthOf(FPublicKey) > 0)
          result = result && LengthOf(FSecretKey) == LengthOf(FPublicKey);
      }
      if (result && FStrictValidation && LengthOf(FPublicKey) > 0 && LengthOf(FSecretKey) > 0)
      {
        if (LengthOf(FPublicKey) == 32)
        {
          // The buffer is sized to the curve's public key length before the derive call fills it.
          SBUtils.__Global.SetLength(ref derivedPublic, 32);
          SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(FSecretKey, derivedPublic);
          result = SBBufferUtils.__Global.CompareMem(FPublicKey, derivedPublic);
        }
        else if (LengthOf(FPublicKey) == 57)
        {
          SBUtils.__Global.SetLength(ref derivedPublic, 57);
          SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(FSecretKey, derivedPublic);
          result = SBBufferUtils.__Global.CompareMem(FPublicKey, derivedPublic);
        }
        else
          result = false;
      }
      // A false result is cached as well, so an invalid key is not checked again until a key or
      // property changes.
      FIsValid = result;
      FValidityChecked = true;
    }
    
    return result;
  }
  
  protected internal override int GetAlgorithm()
  {
    return 29707;
  }
  
  protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
  {
    return null;
  }
  
  /// <summary>
  /// Reset leaves the new key with empty arrays and an unchecked validity cache.
  /// </summary>
  public TElBuiltInEdDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider provider)
  : base(provider)
  {
    FStrictValidation = false;
    Reset();
  }
  
  public override void Destroy()
  {
    SBUtils.__Global.ReleaseArray(ref FPublicKey);
    SBUtils.__Global.ReleaseArray(ref FSecretKey);
    base.Destroy();
  }
  
  public override void Reset()
  {
    base.Reset();
    SBUtils.__Global.SetLength(ref FPublicKey, 0);
    SBUtils.__Global.SetLength(ref FSecretKey, 0);
    FValidityChecked = false;
    FIsValid = false;
  }
  
  /// <summary>
  /// Parameters are applied through SetKeyProp before the arrays are emptied. A strict-validation
  /// flag passed this way takes effect, but key values passed this way are discarded. bits 256
  /// produces a 32-byte Ed25519 pair, and 456 produces a 57-byte Ed448 pair. Any other value throws
  /// and leaves both keys empty.
  /// </summary>
  public override void Generate(int bits, SBCryptoProv.TElCPParameters parameters = null, SBTypes.TSBProgressFunc progressFunc = null, object data = null)
  {
    if (parameters != null)
    {
      for (int index = 0; index < parameters.Count; index++)
        SetKeyProp(parameters.get_OIDs(index), parameters[index]);
    }
    SBUtils.__Global.SetLength(ref FPublicKey, 0);
    SBUtils.__Global.SetLength(ref FSecretKey, 0);
    FValidityChecked = false;
    FIsValid = false;
    if (bits == 256)
    {
      SBUtils.__Global.SetLength(ref FPublicKey, 32);
      SBUtils.__Global.SetLength(ref FSecretKey, 32);
      SBEdDSA.__Global.Ed25519_GenerateKeys(FPublicKey, FSecretKey);
    }
    else
    {
      if (bits != 456)
        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
      SBUtils.__Global.SetLength(ref FPublicKey, 57);
      SBUtils.__Global.SetLength(ref FSecretKey, 57);
      SBEdDSA.__Global.Ed448_GenerateKeys(FPublicKey, FSecretKey);
    }
  }
  
  /// <summary>
  /// Copies the given range without checking its length. A wrong size shows up only later, through
  /// GetIsPublic or GetIsValid.
  /// </summary>
  public override void ImportPublic(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
  {
    FValidityChecked = false;
    FIsValid = false;
    FPublicKey = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
  }
  
  /// <summary>
  /// As with ImportPublic, the length is not checked here.
  /// </summary>
  public override void ImportSecret(byte[] buffer, int startIndex, int count, SBCryptoProv.TElCPParameters parameters = null)
  {
    FValidityChecked = false;
    FIsValid = false;
    FSecretKey = SBBufferUtils.__Global.CloneArray(buffer, startIndex, count);
  }
  
  /// <summary>
  /// A size of 0 is a query that returns the needed length and writes nothing. Otherwise size must
  /// be at least the key length and is set to the bytes copied. For example, size 64 with a 32-byte
  /// key copies 32 bytes at startIndex and sets size to 32.
  /// </summary>
  public override void ExportPublic(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
  {
    if (size == 0)
      size = LengthOf(FPublicKey);
    else
    {
      if (size < LengthOf(FPublicKey))
        throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
      size = LengthOf(FPublicKey);
      SBBufferUtils.__Global.SBMove(FPublicKey, 0, buffer, startIndex, size);
    }
  }
  
  /// <summary>
  /// Same size-query convention as ExportPublic, applied to the secret key.
  /// </summary>
  public override void ExportSecret(ref byte[] buffer, int startIndex, ref int size, SBCryptoProv.TElCPParameters parameters = null)
  {
    if (size == 0)
      size = LengthOf(FSecretKey);
    else
    {
      if (size < LengthOf(FSecretKey))
        throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
      size = LengthOf(FSecretKey);
      SBBufferUtils.__Global.SBMove(FSecretKey, 0, buffer, startIndex, size);
    }
  }
  
  /// <summary>
  /// The copy gets its own arrays, so later changes to either key do not affect the other. The
  /// cached validity is copied because the key material is identical.
  /// </summary>
  public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters parameters = null)
  {
    TElBuiltInEdDSACryptoKey copy = new TElBuiltInEdDSACryptoKey(FCryptoProvider);
    copy.FStrictValidation = FStrictValidation;
    copy.FPublicKey = SBBufferUtils.__Global.CloneArray(FPublicKey);
    copy.FSecretKey = SBBufferUtils.__Global.CloneArray(FSecretKey);
    copy.FValidityChecked = FValidityChecked;
    copy.FIsValid = FIsValid;
    return copy;
  }
  
  /// <summary>
  /// ClearSecret on the copy also resets the copy's validity cache, while this key is left
  /// unchanged.
  /// </summary>
  public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters parameters = null)
  {
    SBCryptoProv.TElCustomCryptoKey copy = Clone(parameters);
    ((copy as TElBuiltInEdDSACryptoKey)).ClearSecret();
    return copy;
  }
  
  public override void ClearPublic()
  {
    SBUtils.__Global.SetLength(ref FPublicKey, 0);
    FValidityChecked = false;
    FIsValid = false;
  }
  
  public override void ClearSecret()
  {
    SBUtils.__Global.SetLength(ref FSecretKey, 0);
    FValidityChecked = false;
    FIsValid = false;
  }
  
  /// <summary>
  /// For the public and secret key IDs, an empty key yields the cloned default or an empty array.
  /// The strict flag is always returned as a boolean buffer. Any other ID is delegated to the base
  /// class.
  /// </summary>
  public override byte[] GetKeyProp(byte[] propID, byte[] defaultValue = null)
  {
    byte[] result;
    if (LengthOf(defaultValue) > 0)
      result = SBBufferUtils.__Global.CloneArray(defaultValue);
    else
      result = SBUtils.__Global.EmptyArray();
    if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
      result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictValidation);
    else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
    {
      if (LengthOf(FPublicKey) > 0)
        result = SBBufferUtils.__Global.CloneArray(FPublicKey);
    }
    else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
    {
      if (LengthOf(FSecretKey) > 0)
        result = SBBufferUtils.__Global.CloneArray(FSecretKey);
    }
    else
      result = base.GetKeyProp(propID, defaultValue);
    
    return result;
  }
  
  public override void SetKeyProp(byte[] propID, byte[] value)
  {
    // The cache is cleared for every ID, including IDs that the base class handles.
    FValidityChecked = false;
    FIsValid = false;
    if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
      FStrictValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false);
    else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
      FPublicKey = SBBufferUtils.__Global.CloneArray(value);
    else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
      FSecretKey = SBBufferUtils.__Global.CloneArray(value);
    else
      base.SetKeyProp(propID, value);
  }
  
  /// <summary>
  /// No asynchronous work is started by this key, so it reports false.
  /// </summary>
  public override bool AsyncOperationFinished()
  {
    return false;
  }
  
  /// <summary>
  /// The return inside the try still runs the finally block. Secret keys are compared only when the
  /// public keys already matched. A secret-key length mismatch makes the result false even if the
  /// public keys were equal.
  /// </summary>
  public override bool Equals(SBCryptoProv.TElCustomCryptoKey source, bool publicOnly, SBCryptoProv.TElCPParameters parameters = null)
  {
    bool result = false;
    byte[] otherValue = null;
    try
    {
      if (Algorithm != source.Algorithm)
        return false;
      otherValue = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
      if (LengthOf(FPublicKey) == LengthOf(otherValue))
        result = SBBufferUtils.__Global.CompareMem(FPublicKey, 0, otherValue, 0, LengthOf(FPublicKey));
      else
        result = false;
      // The secret parts are compared only when publicOnly is not set.
      if (!publicOnly)
      {
        otherValue = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
        if (result && LengthOf(FSecretKey) == LengthOf(otherValue))
          result = SBBufferUtils.__Global.CompareMem(FSecretKey, 0, otherValue, 0, LengthOf(FSecretKey));
        else
          result = false;
      }
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref otherValue);
    }
    return result;
  }
  
  /// <summary>
  /// Same algorithm and public-key comparison as Equals with publicOnly set, ignoring the secret
  /// parts.
  /// </summary>
  public override bool Matches(SBCryptoProv.TElCustomCryptoKey source, SBCryptoProv.TElCPParameters parameters = null)
  {
    bool result = false;
    byte[] otherValue = null;
    try
    {
      if (Algorithm != source.Algorithm)
        return false;
      otherValue = source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
      if (LengthOf(FPublicKey) == LengthOf(otherValue))
        result = SBBufferUtils.__Global.CompareMem(FPublicKey, 0, otherValue, 0, LengthOf(FPublicKey));
      else
        result = false;
    }
    finally
    {
      SBUtils.__Global.ReleaseArray(ref otherValue);
    }
    return result;
  }
  
  public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
  {
    return TElBuiltInEdDSACryptoKey.EdDSAKeyMetaClass.Instance;
  }
  
  public sealed class EdDSAKeyMetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
  {
    internal static readonly TElBuiltInEdDSACryptoKey.EdDSAKeyMetaClass Instance;
    
    public EdDSAKeyMetaClass()
    {
    }
    
    public override Type ActualType()
    {
      return typeof (TElBuiltInEdDSACryptoKey);
    }
    
    /// <summary>
    /// Creates the shared Instance once, when the type is first used.
    /// </summary>
    static EdDSAKeyMetaClass()
    {
      Instance = new TElBuiltInEdDSACryptoKey.EdDSAKeyMetaClass();
    }
    
    public override object @new(SBCryptoProv.TElCustomCryptoProvider provider)
    {
      return new TElBuiltInEdDSACryptoKey(provider);
    }
  }
}
}
