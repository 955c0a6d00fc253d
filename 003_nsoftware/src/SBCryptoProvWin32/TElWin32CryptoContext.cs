/*
 * Wraps one Windows CryptoAPI operation (cipher, hash or public-key) behind the provider's generic
 * context interface. Both constructors store the key, algorithm, operation and provider, fill in
 * defaults, and then call Init. Init classifies the algorithm, applies the caller's parameters
 * through SetContextProp, and calls PrepareOperation. PrepareOperation either starts a helper hash
 * context for detached signing or verifying, or duplicates the Win32 key handle, so the context
 * owns native handles of its own. Those handles, and the helper context, are released exactly once
 * by Dispose or, failing that, by the finalizer. Both paths use the FSecCriticalDisposed flag to
 * make sure of this.
 */
namespace SBCryptoProvWin32
{
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBMath;
using SBUtils;
using SBCryptoProv;
using SBBlockCipher;
using SBStreamCipher;
using SBRSA;
using SBWinCrypt;
using SBASN1Tree;
using SBASN1;

/// <summary>
/// Nearly every property setter here throws. Only padding and the named context properties can be
/// changed after construction.
/// </summary>
internal class TElWin32CryptoContext : TElCustomCryptoContext
{
  /// <summary>
  /// An algorithm identifier. The second constructor gets it from an OID.
  /// </summary>
  protected internal int FAlgorithm;  // int
  protected internal TElCustomCryptoKey FKey;  // TElCustomCryptoKey
  protected internal byte[] FSpool;  // array of byte { dynamic array }
  protected internal byte[] FOtherSpool;  // array of byte { dynamic array }
  protected internal byte[] FSignSource;  // array of byte { dynamic array }
  /// <summary>
  /// Set once in Init from FAlgorithm. Padding, salt size, trailer field and MGF changes are only
  /// accepted for the matching context type.
  /// </summary>
  protected internal TSBWin32CryptoContextType FContextType;  // TSBWin32CryptoContextType
  protected internal int FHashAlgorithm;  // int
  /// <summary>
  /// When false, a detached sign or verify operation gets a helper hash context in
  /// PrepareOperation, so the input is hashed first.
  /// </summary>
  protected internal bool FInputIsHash;  // boolean
  protected internal byte[] FHashFuncOID;  // array of byte { dynamic array }
  /// <summary>
  /// Context made by another provider for hashing the input. It is released through that provider
  /// in SecurityCriticalDispose.
  /// </summary>
  protected internal TElCustomCryptoContext FHashContext;  // TElCustomCryptoContext
  protected internal TSBWin32CryptoContextOperation FOperation;  // TSBWin32CryptoContextOperation
  protected internal bool FUseOAEP;  // boolean
  protected internal bool FUsePSS;  // boolean
  protected internal int FSaltSize;  // int
  protected internal int FTrailerField;  // int
  protected internal int FMGFAlgorithm;  // int
  /// <summary>
  /// Native CryptoAPI handles. Zero means none is held. Each is destroyed and reset to zero during
  /// cleanup.
  /// </summary>
  protected internal IntPtr FProvHandle;  // HCRYPTPROV
  protected internal IntPtr FHashHandle;  // HCRYPTHASH
  protected internal IntPtr FExtraHashHandle;  // HCRYPTHASH
  protected internal IntPtr FKeyHandle;  // HCRYPTKEY
  protected internal bool FOperationDone;  // boolean
  protected internal int FOperationResult;  // int
  protected internal byte[] FSignature;  // array of byte { dynamic array }
  protected internal int FPadding;  // int
  protected internal bool FUseAlgorithmPrefix;  // boolean
  protected internal bool FPlainECDSA;  // boolean
  /// <summary>
  /// Guards cleanup so that native handles are destroyed at most once, whether cleanup comes
  /// through Dispose or the finalizer.
  /// </summary>
  protected internal bool FSecCriticalDisposed;  // boolean

  protected internal override int GetAlgorithm()
  {
    int result = 0;
    result = FAlgorithm;
    return result;
  } // TElWin32CryptoContext.GetAlgorithm

  /// <summary>
  /// The class is looked up by the provider from the stored algorithm, not kept in a field.
  /// </summary>
  protected internal override int GetAlgorithmClass()
  {
    int result = 0;
    result = FProvider.GetAlgorithmClass(FAlgorithm);
    return result;
  } // TElWin32CryptoContext.GetAlgorithmClass

  /// <summary>
  /// Reports the key's bit size, or 0 when the context was built without a key.
  /// </summary>
  protected internal override int GetKeySize()
  {
    int result = 0;
    if (FKey != null)
      result = FKey.Bits;
    else
      result = 0;
    return result;
  } // TElWin32CryptoContext.GetKeySize

  protected internal override void SetKeySize(int Value)
  {
    throw new EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
  } // TElWin32CryptoContext.SetKeySize

  protected internal override void SetBlockSize(int Value)
  {
    throw new EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
  } // TElWin32CryptoContext.SetBlockSize

  protected internal override int GetDigestSize()
  {
    throw new EElWin32CryptoProviderError(88066, "Feature not available");
  } // TElWin32CryptoContext.GetDigestSize

  protected internal override void SetDigestSize(int Value)
  {
    throw new EElWin32CryptoProviderError(88066, "Feature not available");
  } // TElWin32CryptoContext.SetDigestSize

  /// <summary>
  /// Always reports 0, whatever Mode was passed to the constructor.
  /// </summary>
  protected internal override int GetMode()
  {
    int result = 0;
    result = 0;
    return result;
  } // TElWin32CryptoContext.GetMode

  protected internal override void SetMode(int Value)
  {
    throw new EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
  } // TElWin32CryptoContext.SetMode

  protected internal override int GetPadding()
  {
    int result = 0;
    result = FPadding;
    return result;
  } // TElWin32CryptoContext.GetPadding

  /// <summary>
  /// Only symmetric cipher contexts accept a padding value; every other context type throws error
  /// 88074.
  /// </summary>
  protected internal override void SetPadding(int Value)
  {
    if (TSBWin32CryptoContextType.cctSymCrypto == FContextType)
      FPadding = Value;
    else
      throw new EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
  } // TElWin32CryptoContext.SetPadding

  /// <summary>
  /// The context type must be set before the loop, because SetContextProp checks FContextType when
  /// it handles padding, salt size, trailer field and MGF.
  /// </summary>
  protected internal void Init(TElCPParameters Params)
  {
    if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
      FContextType = TSBWin32CryptoContextType.cctPKICrypto;
    else
      if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
        FContextType = TSBWin32CryptoContextType.cctSymCrypto;
      else
        if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm) || SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
          FContextType = TSBWin32CryptoContextType.cctHash;
        else
          FContextType = TSBWin32CryptoContextType.cctUndefined;
    // The parameters are applied after the constructor defaults, so they override them. They are
    // applied before PrepareOperation, so the hash algorithm and input-is-hash flag decide whether
    // a helper hash context is created.
    if (Params != null)
    {
      int i = 0;
      int stop1 = Params.Count - 1;
      i = 0;
      // The loop runs over indices 0 to Count-1. With Count 3, stop is 3 and i takes 0, 1 and 2.
      // With Count 0, stop1 is -1 and the loop is skipped.
      if (i <= stop1)
      {
        int stop = stop1 + 1;
        do
        {
          SetContextProp(Params.get_OIDs(i), Params[i]);
          i++;
        } while (!(i == stop));
      }
    }
    FHashContext = null;
    PrepareOperation();
  } // TElWin32CryptoContext.Init

  protected internal void PrepareOperation()
  {
    TElCustomCryptoProvider prov = null;
    IntPtr hKey = new IntPtr();
    int err = 0;
    hKey = new IntPtr();
    // For detached sign or verify on raw data, asks the provider manager for a provider that
    // handles FHashAlgorithm and starts hashing there.
    if (((FOperation == TSBWin32CryptoContextOperation.ccoSignDetached || FOperation == TSBWin32CryptoContextOperation.ccoVerifyDetached)) && FInputIsHash == false)
    {
      prov = (FProvider as TElWin32CryptoProvider).ReturnCryptoProviderManager().GetSuitableProvider(7, FHashAlgorithm, 0, null, null);
      FHashContext = prov.HashInit(FHashAlgorithm, null, null, null, null);
    }
    // Only symmetric and hash contexts holding a Win32 key with a non-zero handle get a duplicated
    // handle. Any other key leaves FKeyHandle at zero.
    if (((FContextType == TSBWin32CryptoContextType.cctSymCrypto || FContextType == TSBWin32CryptoContextType.cctHash)) && (FKey != null) && (FKey is TElWin32CryptoKey) && (((TElWin32CryptoKey)FKey).FHandle != new IntPtr(0)))
    {
      // The key handle is duplicated so this context can destroy its own copy in cleanup without
      // touching the handle stored in the key object. A zero return from CryptDuplicateKey means
      // failure.
      if (SBWinCrypt.__Global.CryptDuplicateKey(((TElWin32CryptoKey)FKey).FHandle, 0, 0, ref hKey) == 0)
      {
        err = Marshal.GetLastWin32Error();
        // The Win32 error value goes both into the supplementary code and into the message.
        throw new EElWin32CryptoProviderError(88265, err, "Win32 error: {0}", err);
      }
      FKeyHandle = hKey;
    }
  } // TElWin32CryptoContext.PrepareOperation

  /// <summary>
  /// Releases the helper hash context, the two hash handles and the key handle. After each release
  /// the field is reset to zero.
  /// </summary>
  protected internal void SecurityCriticalDispose()
  {
    try
    {
      if (!(FSecCriticalDisposed))
      {
        if ((FHashContext != null) && ((FHashContext).CryptoProvider != null))
          (FHashContext).CryptoProvider.ReleaseCryptoContext(ref FHashContext);
        if (FHashHandle != new IntPtr(0))
          SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
        FHashHandle = new IntPtr(0);
        if (FExtraHashHandle != new IntPtr(0))
          SBWinCrypt.__Global.CryptDestroyHash(FExtraHashHandle);
        FExtraHashHandle = new IntPtr(0);
        if (FKeyHandle != new IntPtr(0))
          SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
        FKeyHandle = new IntPtr(0);
      }
    }
    finally
    {
      // The flag is set in finally, so if a release call throws, cleanup is not tried a second
      // time.
      FSecCriticalDisposed = true;
    }
  } // TElWin32CryptoContext.SecurityCriticalDispose

  /// <summary>
  /// Does the same as SecurityCriticalDispose, with one difference: it does not release
  /// FHashContext.
  /// </summary>
  protected internal void SecurityCriticalFinalize()
  {
    try
    {
      if (!(FSecCriticalDisposed))
      {
        if (FHashHandle != new IntPtr(0))
          SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
        FHashHandle = new IntPtr(0);
        if (FExtraHashHandle != new IntPtr(0))
          SBWinCrypt.__Global.CryptDestroyHash(FExtraHashHandle);
        FExtraHashHandle = new IntPtr(0);
        if (FKeyHandle != new IntPtr(0))
          SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
        FKeyHandle = new IntPtr(0);
      }
    }
    finally
    {
      FSecCriticalDisposed = true;
    }
  } // TElWin32CryptoContext.SecurityCriticalFinalize

  /// <summary>
  /// Native cleanup runs here only when Disposing is true and neither disposal flag is set yet.
  /// base.Dispose runs even if that cleanup throws.
  /// </summary>
  protected internal override void Dispose(bool Disposing)
  {
    if (Disposing)
      try
      {
        if (!(FDisposed) && !(FSecCriticalDisposed))
          SecurityCriticalDispose();
      }
      finally
      {
        base.Dispose(Disposing);
      }
  } // TElWin32CryptoContext.Dispose

  /// <summary>
  /// All defaults are assigned before Init, because Init and SetContextProp can override them and
  /// PrepareOperation reads them. Mode is not stored anywhere.
  /// </summary>
  public TElWin32CryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params) : base()
  {
    FKey = Key;
    FAlgorithm = Algorithm;
    FOperation = Operation;
    FProvider = Prov;
    FUseOAEP = false;
    FUsePSS = false;
    FProvHandle = new IntPtr(0);
    FHashHandle = new IntPtr(0);
    FExtraHashHandle = new IntPtr(0);
    FKeyHandle = new IntPtr(0);
    FHashAlgorithm = 28929;
    SBUtils.__Global.SetLength(ref FSpool, 0);
    SBUtils.__Global.SetLength(ref FOtherSpool, 0);
    FOperationDone = false;
    FOperationResult = 3;
    FPadding = 1;
    FUseAlgorithmPrefix = true;
    FSecCriticalDisposed = false;
    FPlainECDSA = false;
    FSaltSize = 20;
    FTrailerField = 1;
    FMGFAlgorithm = 513;
    Init(Params);
  } // TElWin32CryptoContext.Create

  /// <summary>
  /// Same as the other constructor, except that the algorithm comes from AlgOID through
  /// GetAlgorithmByOID. AlgParams is not read.
  /// </summary>
  public TElWin32CryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBWin32CryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params) : base()
  {
    int alg = 0;
    alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
    FKey = Key;
    FAlgorithm = alg;
    FOperation = Operation;
    FProvider = Prov;
    FUseOAEP = false;
    FUsePSS = false;
    FProvHandle = new IntPtr(0);
    FHashHandle = new IntPtr(0);
    FExtraHashHandle = new IntPtr(0);
    FKeyHandle = new IntPtr(0);
    FHashAlgorithm = 28929;
    SBUtils.__Global.SetLength(ref FSpool, 0);
    SBUtils.__Global.SetLength(ref FOtherSpool, 0);
    FOperationDone = false;
    FOperationResult = 3;
    FPadding = 1;
    FUseAlgorithmPrefix = true;
    FSecCriticalDisposed = false;
    FPlainECDSA = false;
    FSaltSize = 20;
    FTrailerField = 1;
    FMGFAlgorithm = 513;
    Init(Params);
  } // TElWin32CryptoContext.Create

  /// <summary>
  /// A backstop for contexts that were never disposed. Any exception from native cleanup is
  /// swallowed here, so nothing can escape a finalizer.
  /// </summary>
  ~TElWin32CryptoContext()
  {
    try
    {
      if (!(FDisposed) && !(FSecCriticalDisposed))
        SecurityCriticalFinalize();
    }
    catch
    {
    }
  } // TElWin32CryptoContext.Destroy

  /// <summary>
  /// Ignores InSize and always gives the fixed maximum operation result size plus 256 bytes.
  /// </summary>
  public override long EstimateOutputSize(long InSize)
  {
    long result = 0;
    result = __Global.SB_MAX_OPRESULT_SIZE + 256;
    return result;
  } // TElWin32CryptoContext.EstimateOutputSize

  /// <summary>
  /// Cloning is not supported for any context and always throws error 88093.
  /// </summary>
  public override TElCustomCryptoContext Clone(TElCPParameters Params=null)
  {
    throw new EElWin32CryptoProviderError(88093, "Cannot clone a context");
  } // TElWin32CryptoContext.Clone

  /// <summary>
  /// Compares PropID with each known property ID in turn. An ID that matches none of them returns
  /// Default.
  /// </summary>
  public override byte[] GetContextProp(byte[] PropID, byte[] Default=null)
  {
    byte[] result = null;
    // This property is always reported as true, whatever FUseAlgorithmPrefix holds.
    if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
      result = SBCryptoProvUtils.__Global.GetBufferFromBool(true);
    else
      if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
        result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
      else
        if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
          result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
        else
          if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
            result = (byte[])(SBBufferUtils.__Global.CloneArray(FHashFuncOID));
          else
            if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
            {
              // OAEP is checked before PSS. SetContextProp never leaves both flags set, so PKCS#1
              // is reported when neither is set.
              if (FUseOAEP)
                result = (byte[])__Global.SB_ALGSCHEME_OAEP;
              else
                if (FUsePSS)
                  result = (byte[])__Global.SB_ALGSCHEME_PSS;
                else
                  result = (byte[])__Global.SB_ALGSCHEME_PKCS1;
            }
            else
              if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
              {
                // Salt size, trailer field and MGF algorithm can only be read on public-key
                // contexts. Any other type throws error 88092.
                if (TSBWin32CryptoContextType.cctPKICrypto == FContextType)
                  result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FSaltSize);
                else
                  throw new EElWin32CryptoProviderError(88092, "Not a RSA context");
              }
              else
                if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
                {
                  if (TSBWin32CryptoContextType.cctPKICrypto == FContextType)
                    result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FTrailerField);
                  else
                    throw new EElWin32CryptoProviderError(88092, "Not a RSA context");
                }
                else
                  if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
                  {
                    if (TSBWin32CryptoContextType.cctPKICrypto == FContextType)
                      result = SBConstants.__Global.GetOIDByAlgorithm(FMGFAlgorithm);
                    else
                      throw new EElWin32CryptoProviderError(88092, "Not a RSA context");
                  }
                  else
                    if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
                      result = SBCryptoProvUtils.__Global.GetBufferFromBool(FPlainECDSA);
                    else
                      result = Default;
    return result;
  } // TElWin32CryptoContext.GetContextProp

  /// <summary>
  /// A PropID that matches none of the branches is ignored without an error.
  /// </summary>
  public override void SetContextProp(byte[] PropID, byte[] Value)
  {
    if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
    {
      // A null or empty value leaves the current hash algorithm unchanged.
      if (Value != null && ((Value.Length) > 0))
        FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
    }
    else
      if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
        FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
      else
        if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
          FHashFuncOID = (byte[])(SBBufferUtils.__Global.CloneArray(Value));
        else
          if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
            FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
          else
            if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
            {
              if (TSBWin32CryptoContextType.cctSymCrypto == FContextType)
              {
                // The PKCS5 scheme sets padding to 1, and a null or empty value sets it to 0. Any
                // other value throws error 88083, with the value rendered as a string in the
                // message.
                if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS5))
                  Padding = 1;
                else
                  if (Value == null || ((Value.Length) == 0))
                    Padding = 0;
                  else
                    throw new EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
              }
              else
                throw new EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
            }
            else
              if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA))
                FPlainECDSA = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
              else
                if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
                {
                  // Each scheme choice sets both flags, so at most one of OAEP and PSS is ever
                  // active. An unknown scheme throws and leaves both flags unchanged.
                  if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS1))
                  {
                    FUsePSS = false;
                    FUseOAEP = false;
                  }
                  else
                    if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_OAEP))
                    {
                      FUsePSS = false;
                      FUseOAEP = true;
                    }
                    else
                      if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PSS))
                      {
                        FUsePSS = true;
                        FUseOAEP = false;
                      }
                      else
                        throw new EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
                }
                else
                  if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE))
                  {
                    // These three RSA settings are accepted only after Init has marked the context
                    // as public-key. Any other type throws error 88092.
                    if (TSBWin32CryptoContextType.cctPKICrypto == FContextType)
                      FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                    else
                      throw new EElWin32CryptoProviderError(88092, "Not a RSA context");
                  }
                  else
                    if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD))
                    {
                      if (TSBWin32CryptoContextType.cctPKICrypto == FContextType)
                        FTrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
                      else
                        throw new EElWin32CryptoProviderError(88092, "Not a RSA context");
                    }
                    else
                      if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM))
                      {
                        if (TSBWin32CryptoContextType.cctPKICrypto == FContextType)
                          FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
                        else
                          throw new EElWin32CryptoProviderError(88092, "Not a RSA context");
                      }
  } // TElWin32CryptoContext.SetContextProp
} // TElWin32CryptoContext

} // namespace SBCryptoProvWin32
