/*
 * Provides a Windows CryptoAPI-backed context plus two built-in stream ciphers. Win32CryptoContext
 * holds per-operation state. Its constructors set defaults and then call Init, which classifies
 * the algorithm, applies caller parameters through SetContextProp, and calls InitHandles to create
 * a helper hash context and a duplicated key handle where needed. ReleaseHandles and
 * ReleaseWin32Handles share the handlesReleased flag, so cleanup runs at most once, and Dispose
 * triggers it. IdentityCipher copies data through unchanged. RC4Cipher drives an SBRC4 state built
 * from the key material and can throw away a configurable number of leading keystream bytes. Each
 * cipher is created through a singleton metaclass that decides which algorithm numbers and OIDs it
 * accepts.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace talvilin
{
  /// <summary>
  /// Context used by the Win32 crypto provider.
  /// </summary>
  internal sealed class Win32CryptoContext : SBCryptoProv.TElCustomCryptoContext
  {
    /// <summary>
    /// Algorithm.
    /// </summary>
    protected internal int algorithm;

    /// <summary>
    /// Key.
    /// </summary>
    protected internal SBCryptoProv.TElCustomCryptoKey key;

    /// <summary>
    /// Initialization vector.
    /// </summary>
    protected internal byte[] initVector;

    /// <summary>
    /// Seed vector.
    /// </summary>
    protected internal byte[] seedVector;

    /// <summary>
    /// Initialization vector for stream ciphers.
    /// </summary>
    protected internal byte[] streamInitVector;

    /// <summary>
    /// Type of the algorithm.
    /// </summary>
    protected internal IRx contextType;

    /// <summary>
    /// Hash algorithm.
    /// </summary>
    protected internal int hashAlgorithm;

    /// <summary>
    /// Input is hash flag.
    /// </summary>
    protected internal bool inputIsHash;

    /// <summary>
    /// Hash function OID.
    /// </summary>
    protected internal byte[] hashFuncOID;

    /// <summary>
    /// Crypto context for hashing.
    /// </summary>
    protected internal SBCryptoProv.TElCustomCryptoContext hashContext;

    /// <summary>
    /// Context mode.
    /// </summary>
    protected internal IRk contextMode;

    /// <summary>
    /// Using OAEP scheme.
    /// </summary>
    protected internal bool useOaep;

    /// <summary>
    /// Using P1363 scheme.
    /// </summary>
    protected internal bool useP1363;

    /// <summary>
    /// Salt size.
    /// </summary>
    protected internal int saltSize;

    /// <summary>
    /// Trailer field.
    /// </summary>
    protected internal int trailerField;

    /// <summary>
    /// MGF algorithm.
    /// </summary>
    protected internal int mgfAlgorithm;

    /// <summary>
    /// Windows handle to the hash object used for hashing.
    /// </summary>
    protected internal nint hashHandle;

    /// <summary>
    /// Windows handle to the hash object used for MAC computing.
    /// </summary>
    protected internal nint macHashHandle;

    /// <summary>
    /// Windows handle to the hash object used for HMAC computing.
    /// </summary>
    protected internal nint hmacHashHandle;

    /// <summary>
    /// Duplicated Windows key handle.
    /// </summary>
    protected internal nint keyHandle;

    protected internal bool ecContextFlag;

    /// <summary>
    /// Direction of context.
    /// </summary>
    protected internal int direction;

    /// <summary>
    /// Buffer for accumulating data in symetric ciphers.
    /// </summary>
    protected internal byte[] buffer;

    /// <summary>
    /// Padding mode.
    /// </summary>
    protected internal int paddingMode;

    /// <summary>
    /// Using algorithm prefix.
    /// </summary>
    protected internal bool useAlgorithmPrefix;

    /// <summary>
    /// Plain ECDSA flag.
    /// </summary>
    protected internal bool plainEcdsa;

    /// <summary>
    /// Handles released flag.
    /// </summary>
    protected internal bool handlesReleased;
    
    /// <summary>
    /// Returns the numeric algorithm fixed at construction; for the OID constructor this is the
    /// value GetAlgorithmByOID resolved.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override int GetAlgorithm()
    {
      return algorithm;
    }
    
    /// <summary>
    /// Classification is delegated to FProvider, which both constructors assign, so this needs the
    /// provider passed at construction.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override int GetAlgorithmClass()
    {
      return FProvider.GetAlgorithmClass(algorithm);
    }
    
    /// <summary>
    /// Bits come from the key object; a context created without a key reports 0 instead of
    /// throwing.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override int GetKeySize()
    {
      if (key != null)
        return key.Bits;
      else
        return 0;
    }
    
    /// <summary>
    /// Key size follows the key object, so this setter always throws 88091.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override void SetKeySize(int value)
    {
      throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
    }
    
    /// <summary>
    /// Block size is read-only here as well; every call throws 88091.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override void SetBlockSize(int value)
    {
      throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
    }
    
    /// <summary>
    /// Digest size is not exposed by this context; both getter and setter throw 88066, so callers
    /// must not query it.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override int GetDigestSize()
    {
      throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal override void SetDigestSize(int value)
    {
      throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88066, "Feature not available");
    }
    
    /// <summary>
    /// Always reports 0, and SetMode refuses any change.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override int GetMode()
    {
      return 0;
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal override void SetMode(int value)
    {
      throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88091, "Cannot modify read-only property");
    }
    
    /// <summary>
    /// Starts at 1 from the constructors; SetContextProp's padding branch assigns 1 or 0.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override int GetPadding()
    {
      return paddingMode;
    }
    
    /// <summary>
    /// Only symmetric contexts accept a padding change. contextType is assigned at the start of
    /// Init, so this check already works while Init applies the caller's parameters.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal override void SetPadding(int value)
    {
      if (contextType == IRx.PceSymmetricCipher)
        paddingMode = value;
      else
        throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88074, "Not a symmetric cipher context");
    }
    
    /// <summary>
    /// The order matters. contextType is set first so that the type-gated properties in
    /// SetContextProp (padding, salt size, trailer field, MGF) check the right type. Parameters are
    /// applied next, so InitHandles sees any hashAlgorithm or inputIsHash they supply. For example,
    /// a SB_CTXPROP_HASH_ALGORITHM parameter replaces the default 28929 before InitHandles picks a
    /// hash provider.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal void Init(SBCryptoProv.TElCPParameters parameters)
    {
      // Checks run in this order: public-key, then symmetric, then hash or MAC. Anything else
      // becomes PceUnknown, which makes every type-gated property throw.
      if (SBConstants.__Global.IsPublicKeyAlgorithm(algorithm)) contextType = IRx.PceAsymmetricCipher; else
      if (SBConstants.__Global.IsSymmetricKeyAlgorithm(algorithm)) contextType = IRx.PceSymmetricCipher; else
      if (SBConstants.__Global.IsHashAlgorithm(algorithm) || SBConstants.__Global.IsMACAlgorithm(algorithm)) contextType = IRx.PceHashAlgorithm; else contextType = IRx.PceUnknown;
      if (parameters != null)
      {
        // With Count 0, last is -1 and the guard skips the do-while entirely. With Count 3,
        // indices 0, 1 and 2 are applied and the loop stops when index reaches 3. A later
        // parameter with the same OID overwrites an earlier one.
        int last = (parameters.Count - 1);
        int index = 0;
        if (index <= last)
        do
        {
          SetContextProp(parameters.get_OIDs(index), parameters[index]);
          ++index;
        }
        while(index != (last + 1));
      };
      // Cleared just before InitHandles, which creates a new hash context only for sign or verify
      // over raw data.
      hashContext = null;
      InitHandles();
    }
    
    [System.Security.SecuritySafeCritical]
    protected internal void InitHandles()
    {
      // Stays 0 unless CryptDuplicateKey succeeds and writes the new handle into it.
      nint duplicatedKey = 0;
      // Signing or verifying unhashed input needs an internal hash. When inputIsHash is true, the
      // caller supplies the digest and no hash context is made.
      if ((contextMode == IRk.Sign || contextMode == IRk.Verify) && !inputIsHash)
      {
        // FProvider must be a TElWin32CryptoProvider here. The hash context comes from whichever
        // provider the manager finds suitable for hashAlgorithm, which may be a different
        // provider; ReleaseHandles later frees it through that provider.
        SBCryptoProv.TElCustomCryptoProvider hashProvider = (FProvider as SBCryptoProvWin32.TElWin32CryptoProvider).ReturnCryptoProviderManager().GetSuitableProvider(7, hashAlgorithm, 0, null, null);
        hashContext = hashProvider.HashInit(hashAlgorithm, (SBCryptoProv.TElCustomCryptoKey)null, (SBCryptoProv.TElCPParameters)null, (SBTypes.TSBProgressFunc)null, null);
      };
      // A key is duplicated only for symmetric or hash/MAC contexts whose key is an IRR with a
      // non-zero gvg. The copy gives this context its own handle, which ReleaseHandles destroys
      // without affecting the key's handle.
      if ((contextType == IRx.PceSymmetricCipher || contextType == IRx.PceHashAlgorithm) && key != null && key is IRR && ((IRR) key).gvg != IntPtr.Zero)
      {
        // CryptDuplicateKey returns 0 on failure. The Win32 error is read right after the failed
        // call, before any other call can overwrite it.
        if (SBWinCrypt.__Global.CryptDuplicateKey(((IRR) key).gvg, 0, 0, ref duplicatedKey) == 0)
        {
          int error = Marshal.GetLastWin32Error();
          // The Win32 code is passed both as a separate argument and into the formatted message.
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88265, error, "Win32 error: {0}", error);
        };
        keyHandle = duplicatedKey;
      };
    }
    
    /// <summary>
    /// The body runs once. handlesReleased is set in finally, so even if a destroy call throws,
    /// later calls (including Dispose) will not retry. The helper hash context is freed first, then
    /// the MAC and HMAC hash handles and the duplicated key, and each field is zeroed.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal void ReleaseHandles()
    {
      if (!handlesReleased)
      try
      {
        // Freed through the provider that created it; the ref argument lets that provider update
        // the field.
        if (hashContext != null && hashContext.CryptoProvider != null)
          hashContext.CryptoProvider.ReleaseCryptoContext(ref hashContext);
        if (macHashHandle != 0)
          SBWinCrypt.__Global.CryptDestroyHash(macHashHandle);
        macHashHandle = 0;
        if (hmacHashHandle != 0)
          SBWinCrypt.__Global.CryptDestroyHash(hmacHashHandle);
        hmacHashHandle = 0;
        if (keyHandle != 0)
          SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
        keyHandle = 0;
      }
      finally
      {
        handlesReleased = true;
      }
    }
    
    /// <summary>
    /// Does the same as ReleaseHandles but leaves hashContext in place. Because both methods share
    /// handlesReleased, whichever runs first stops the other from doing anything, including a later
    /// ReleaseHandles from Dispose.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    protected internal void ReleaseWin32Handles()
    {
      if (!handlesReleased)
      try
      {
        if (macHashHandle != 0)
          SBWinCrypt.__Global.CryptDestroyHash(macHashHandle);
        macHashHandle = 0;
        if (hmacHashHandle != 0)
          SBWinCrypt.__Global.CryptDestroyHash(hmacHashHandle);
        hmacHashHandle = 0;
        if (keyHandle != 0)
          SBWinCrypt.__Global.CryptDestroyKey(keyHandle);
        keyHandle = 0;
      }
      finally
      {
        handlesReleased = true;
      }
    }
    
    /// <summary>
    /// Releases handles only on explicit disposal, and only if neither the object nor its handles
    /// have been released. base.Dispose sits in finally, so it runs even when a release call
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      try
      {
        if (!FDisposed && !handlesReleased)
          ReleaseHandles();
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
    
    /// <summary>
    /// Creates a context for the given algorithm.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    public Win32CryptoContext(int algorithm, int mode, SBCryptoProv.TElCustomCryptoKey key, IRk contextMode, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
    {
      // Fields are filled before Init because Init and InitHandles read key, algorithm,
      // contextMode, FProvider and the default hashAlgorithm.
      this.key = key;
      this.algorithm = algorithm;
      this.contextMode = contextMode;
      FProvider = provider;
      useOaep = false;
      useP1363 = false;
      hashHandle = 0;
      macHashHandle = 0;
      hmacHashHandle = 0;
      keyHandle = 0;
      // Used for the internal hash context unless a SB_CTXPROP_HASH_ALGORITHM parameter replaces
      // it during Init.
      hashAlgorithm = 28929;
      SBUtils.__Global.SetLength(ref initVector, 0);
      SBUtils.__Global.SetLength(ref seedVector, 0);
      ecContextFlag = false;
      // paddingMode 1 is the same value SetContextProp stores when the padding type equals gue; an
      // empty padding value stores 0.
      direction = 3;
      paddingMode = 1;
      useAlgorithmPrefix = true;
      handlesReleased = false;
      plainEcdsa = false;
      // saltSize, trailerField and mgfAlgorithm can be read or changed through context properties
      // only on asymmetric contexts.
      saltSize = 20;
      trailerField = 1;
      mgfAlgorithm = 513;
      Init(parameters);
    }
    
    /// <summary>
    /// Creates a context for the algorithm given by its OID.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    public Win32CryptoContext(byte[] algorithmOID, byte[] algorithmParams, int mode, SBCryptoProv.TElCustomCryptoKey key, IRk contextMode, SBCryptoProv.TElCustomCryptoProvider provider, SBCryptoProv.TElCPParameters parameters)
    {
      // The OID is resolved to a numeric algorithm first. The rest copies the other constructor's
      // defaults, so any change to a default must be made in both.
      int alg = SBConstants.__Global.GetAlgorithmByOID(algorithmOID, true);
      this.key = key;
      algorithm = alg;
      this.contextMode = contextMode;
      FProvider = provider;
      useOaep = false;
      useP1363 = false;
      hashHandle = 0;
      macHashHandle = 0;
      hmacHashHandle = 0;
      keyHandle = 0;
      hashAlgorithm = 28929;
      SBUtils.__Global.SetLength(ref initVector, 0);
      SBUtils.__Global.SetLength(ref seedVector, 0);
      ecContextFlag = false;
      direction = 3;
      paddingMode = 1;
      useAlgorithmPrefix = true;
      handlesReleased = false;
      plainEcdsa = false;
      saltSize = 20;
      trailerField = 1;
      mgfAlgorithm = 513;
      Init(parameters);
    }
    
    [System.Security.SecuritySafeCritical]
    public override long EstimateOutputSize(long inputSize)
    {
      // Returns guh + 256 whatever inputSize is.
      return SBCryptoProvWin32.__Global.guh + 256;
    }
    
    [System.Security.SecuritySafeCritical]
    public override SBCryptoProv.TElCustomCryptoContext Clone(SBCryptoProv.TElCPParameters parameters = null)
    {
      // Contexts cannot be cloned; every call throws 88093.
      throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88093, "Cannot clone a context");
    }
    
    /// <summary>
    /// Each property name is compared in turn, and the first match returns. Unknown names return
    /// defaultValue, so callers can tell an unsupported property from a stored one.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    public override byte[] GetContextProp(byte[] propName, byte[] defaultValue = null)
    {
      // The algorithm-prefix property always reads as true. For the scheme property, useOaep is
      // tested before useP1363, and J, D or i is returned. Salt size, trailer field and MGF
      // algorithm throw 88092 unless the context is asymmetric. The hash algorithm and MGF are
      // returned as OIDs converted back from their stored numbers.
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) return SBCryptoProvUtils.__Global.GetBufferFromBool(true); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) return SBConstants.__Global.GetOIDByAlgorithm(hashAlgorithm); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) return SBCryptoProvUtils.__Global.GetBufferFromBool(inputIsHash); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) return SBBufferUtils.__Global.CloneArray(hashFuncOID); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) if (useOaep) return (byte[])SBCryptoProvWin32.__Global.J; else
          if (useP1363) return (byte[])SBCryptoProvWin32.__Global.D; else return (byte[])SBCryptoProvWin32.__Global.i; else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) if (contextType == IRx.PceAsymmetricCipher) return SBCryptoProvUtils.__Global.GetBufferFromInteger(saltSize); else
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context"); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) if (contextType == IRx.PceAsymmetricCipher) return SBCryptoProvUtils.__Global.GetBufferFromInteger(trailerField); else
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context"); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) if (contextType == IRx.PceAsymmetricCipher) return SBConstants.__Global.GetOIDByAlgorithm(mgfAlgorithm); else
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context"); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) return SBCryptoProvUtils.__Global.GetBufferFromBool(plainEcdsa); else return defaultValue;
    }
    
    /// <summary>
    /// Init calls this for every caller parameter. Any value or context-type error here therefore
    /// makes the constructor throw. Property names that match no branch are ignored without error.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    public override void SetContextProp(byte[] propName, byte[] value)
    {
      // A null or empty hash OID leaves hashAlgorithm unchanged. Padding type is allowed only on
      // symmetric contexts: gue stores 1, null or empty stores 0, and anything else throws 88083.
      // The scheme value i clears both flags, J sets OAEP and D sets P1363, so the two are never
      // both true after a successful call, and any other value throws 88083. Salt size, trailer
      // field and MGF are accepted only on asymmetric contexts.
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) { if (value != null && ((System.Array)value).Length > 0) hashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false); } else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) inputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) hashFuncOID = SBBufferUtils.__Global.CloneArray(value); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) useAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE)) if (contextType == IRx.PceSymmetricCipher) if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.gue)) Padding = 1; else
              if (value == null || ((System.Array)value).Length == 0) Padding = 0; else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value)); else throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88074, "Not a symmetric cipher context"); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA)) plainEcdsa = SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.i)) { useP1363 = false; useOaep = false; } else
          if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.J)) { useP1363 = false; useOaep = true; } else
            if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProvWin32.__Global.D)) { useP1363 = true; useOaep = false; } else
              throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(value)); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE)) if (contextType == IRx.PceAsymmetricCipher) saltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context"); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD)) if (contextType == IRx.PceAsymmetricCipher) trailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0); else
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context"); else
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM)) if (contextType == IRx.PceAsymmetricCipher) mgfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false); else
          throw new SBCryptoProvWin32.EElWin32CryptoProviderError(88092, "Not a RSA context");
    }
  }

  /// <summary>
  /// Built-in implementation of identity cipher.
  /// </summary>
  internal sealed class IdentityCipher : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
  {
    /// <summary>
    /// Stores the key unchecked, since the cipher uses no key material.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey value)
    {
      FKeyMaterial = value;
    }
    
    /// <summary>
    /// The output is the input: size bytes are copied from inOffset to outOffset.
    /// </summary>
    protected internal override void EncryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int size)
    {
      SBBufferUtils.__Global.SBMove(input, inOffset, output, outOffset, size);
    }
    
    /// <summary>
    /// Decryption is the same plain copy as encryption.
    /// </summary>
    protected internal override void DecryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int size)
    {
      SBBufferUtils.__Global.SBMove(input, inOffset, output, outOffset, size);
    }
    
    /// <summary>
    /// There is no key schedule to build for either direction.
    /// </summary>
    protected internal override void ExpandKeyForEncryption()
    {
    }
    
    protected internal override void ExpandKeyForDecryption()
    {
    }
    
    /// <summary>
    /// Reported as a stream cipher, so data goes through the stream-block methods with block size
    /// 1.
    /// </summary>
    protected internal override bool GetIsStreamCipher()
    {
      return true;
    }
    
    /// <summary>
    /// All three constructors set key size 0 and block size 1. The algorithm or OID is matched by
    /// the metaclass's IsAlgorithmSupported, not here.
    /// </summary>
    public IdentityCipher(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      FKeySize = 0;
      FBlockSize = 1;
    }
    
    public IdentityCipher(byte[] algorithmOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      FKeySize = 0;
      FBlockSize = 1;
    }
    
    public IdentityCipher(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      FKeySize = 0;
      FBlockSize = 1;
    }
    /// <summary>
    /// Returns the singleton the built-in framework uses to build and query this cipher type.
    /// </summary>
    public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() { return IdentityMetaClass.Instance; }
    #region Metaclass methods
    public sealed class IdentityMetaClass : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
    {
      /// <summary>
      /// Built in the static constructor, so GetInstance and GetMetaClass always return the same
      /// object.
      /// </summary>
      internal static readonly IdentityMetaClass Instance;
      
      public IdentityMetaClass()
      {
      }
      
      public static IdentityMetaClass GetInstance()
      {
        return Instance;
      }
      
      public override Type get_ActualType()
      {
        return typeof(IdentityCipher);
      }
      
      static IdentityMetaClass()
      {
        Instance = new IdentityMetaClass();
      }
      protected internal override bool StreamCipher() { return true; }
      /// <summary>
      /// Only algorithm 28682 is accepted; the mode argument does not affect the answer.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int algorithm) { return algorithm == 28682; }
      protected internal override bool IsAlgorithmSupported(int algorithm, int mode) { return algorithm == 28682; }
      protected internal override bool IsAlgorithmSupported(byte[] algorithmOID) { return SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_IDENTITY); }
      /// <summary>
      /// Both overloads report 0 for key and block length, whatever the algorithm.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen) { keyLen = 0; blockLen = 0; }
      protected internal override void GetDefaultKeyAndBlockLengths(byte[] algorithmOID, ref int keyLen, ref int blockLen) { keyLen = 0; blockLen = 0; }
      /// <summary>
      /// Each factory overload forwards to the constructor with the same arguments.
      /// </summary>
      public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) { return new IdentityCipher(algorithm, mode); }
      public override object @new(byte[] algorithmOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) { return new IdentityCipher(algorithmOID, mode); }
      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) { return new IdentityCipher(mode); }
    }
    #endregion
  }

  /// <summary>
  /// Built-in implementation of RC4.
  /// </summary>
  internal sealed class RC4Cipher : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
  {
    /// <summary>
    /// Number of keystream bytes drop.
    /// </summary>
    protected internal int skipBytes;

    /// <summary>
    /// RC4 context.
    /// </summary>
    protected internal SBRC4.TRC4Context rc4Context;

    /// <summary>
    /// Accepts keys of 1 to 32 bytes. A null value or, for example, a 40-byte key throws 88070
    /// before the base class stores it.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey value)
    {
      if (value.Value == null || ((System.Array)value.Value).Length < 1 || ((System.Array)value.Value).Length > 32) throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      base.SetKeyMaterial(value);
    }
    
    /// <summary>
    /// SBRC4.Encrypt works on whole arrays from index 0. The slice is copied into a temporary
    /// buffer, processed, and copied to output at outOffset. For example, inOffset 5 and size 3
    /// process input[5..7] into output[outOffset..outOffset+2]. The temporaries are released even
    /// if encryption throws.
    /// </summary>
    protected internal override void EncryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int size)
    {
      byte[] inBuf = null;
      byte[] outBuf = null;
      
      try
      {
        SBUtils.__Global.SetLength(ref inBuf, size);
        SBUtils.__Global.SetLength(ref outBuf, size);
        SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, size);
        SBRC4.__Global.Encrypt(ref rc4Context, inBuf, ref outBuf, (uint) size);
        SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, size);
      }
      finally
      {
        SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
      };
    }
    
    /// <summary>
    /// Mirrors EncryptStreamBlock but calls SBRC4 Decrypt; the RC4 state carries over between
    /// calls, so blocks must be passed in stream order.
    /// </summary>
    protected internal override void DecryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int size)
    {
      byte[] inBuf = null;
      byte[] outBuf = null;
      
      try
      {
        SBUtils.__Global.SetLength(ref inBuf, size);
        SBUtils.__Global.SetLength(ref outBuf, size);
        SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, size);
        SBRC4.__Global.Decrypt(ref rc4Context, inBuf, ref outBuf, (uint) size);
        SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, size);
      }
      finally
      {
        SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
      };
    }
    
    /// <summary>
    /// Both directions build the same RC4 state from FKeyMaterial. That state must exist before the
    /// stream-block methods or the keystream drop use rc4Context.
    /// </summary>
    protected internal override void ExpandKeyForEncryption()
    {
      SBRC4.__Global.Initialize(ref rc4Context, FKeyMaterial.Value);
    }
    
    protected internal override void ExpandKeyForDecryption()
    {
      SBRC4.__Global.Initialize(ref rc4Context, FKeyMaterial.Value);
    }
    
    protected internal override bool GetIsStreamCipher()
    {
      return true;
    }
    
    public RC4Cipher(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      // Only algorithm 28673 is accepted. The mode must be cmDefault, or 88076 is thrown.
      // Keystream dropping starts disabled.
      if (algorithm == 28673)
      {
        // The ternary yields 0 when mode is not cmDefault, and that case throws.
        if ((mode==SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault ? 1 : 0) == 0) throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        FBlockSize = 1;
        skipBytes = 0;
      }
      else
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
    }
    
    /// <summary>
    /// The OID must equal SB_OID_RC4 and the mode must be cmDefault; the accepted OID is kept in
    /// FOID.
    /// </summary>
    public RC4Cipher(byte[] algorithmOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithmOID, mode)
    {
      if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_RC4))
      {
        if ((mode==SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault ? 1 : 0) == 0) throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        FOID = algorithmOID;
      }
      else
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algorithmOID));
    }
    
    /// <summary>
    /// Delegates to the numeric constructor with 28673, so it gets the same mode check and
    /// defaults.
    /// </summary>
    public RC4Cipher(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28673, mode)
    {
    }
    
    /// <summary>
    /// After the base initialization, when skipBytes is positive, RC4 runs over skipBytes bytes and
    /// the result is discarded. This advances the keystream. With skipBytes 768, for example, the
    /// first 768 keystream bytes never touch the data.
    /// </summary>
    public override void InitializeEncryption()
    {
      byte[] zeros = null;
      byte[] dropped = null;
      
      base.InitializeEncryption();
      if (skipBytes > 0)
      {
        SBUtils.__Global.SetLength(ref zeros, skipBytes);
        SBUtils.__Global.SetLength(ref dropped, skipBytes);
        
        try
        {
          SBRC4.__Global.Encrypt(ref rc4Context, zeros, ref dropped, (uint) skipBytes);
        }
        finally
        {
          SBUtils.__Global.ReleaseArrays(ref zeros, ref dropped);
        };
      }
    }
    
    /// <summary>
    /// Drops the same number of keystream bytes as encryption, so both sides stay aligned only if
    /// they use the same skipBytes.
    /// </summary>
    public override void InitializeDecryption()
    {
      byte[] zeros = null;
      byte[] dropped = null;
      
      base.InitializeDecryption();
      if (skipBytes > 0)
      {
        SBUtils.__Global.SetLength(ref zeros, skipBytes);
        SBUtils.__Global.SetLength(ref dropped, skipBytes);
        
        try
        {
          SBRC4.__Global.Decrypt(ref rc4Context, zeros, ref dropped, (uint) skipBytes);
        }
        finally
        {
          SBUtils.__Global.ReleaseArrays(ref zeros, ref dropped);
        };
      }
    }
    
    /// <summary>
    /// Reports support for the skip-keystream property only.
    /// </summary>
    public override bool SupportsContextProp(byte[] propName)
    {
      return SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES);
    }

    public override byte[] GetContextProp(byte[] propName, byte[] defaultValue)
    {
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)) return SBCryptoProvUtils.__Global.GetBufferFromInteger(skipBytes); else return defaultValue;
    }
    
    public override void SetContextProp(byte[] propName, byte[] value)
    {
      // The drop happens in InitializeEncryption and InitializeDecryption, so a new value must be
      // set before they run to take effect. Other property names are ignored.
      if (SBBufferUtils.__Global.CompareContent(propName, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES)) skipBytes = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
    }
    
    public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() { return RC4MetaClass.Instance; }
    #region Metaclass methods
    public sealed class RC4MetaClass : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
    {
      internal static readonly RC4MetaClass Instance;
      
      public RC4MetaClass()
      {
      }
      
      public static RC4MetaClass GetInstance()
      {
        return Instance;
      }
      
      public override Type get_ActualType()
      {
        return typeof(RC4Cipher);
      }
      
      static RC4MetaClass()
      {
        Instance = new RC4MetaClass();
      }
      /// <summary>
      /// Tells the framework this algorithm is a stream cipher, matching GetIsStreamCipher on the
      /// instance.
      /// </summary>
      protected internal override bool StreamCipher() { return true; }
      /// <summary>
      /// Accepts algorithm 28673 only, whatever the mode.
      /// </summary>
      protected internal override bool IsAlgorithmSupported(int algorithm) { if (algorithm == 28673) return true; else return false; }
      protected internal override bool IsAlgorithmSupported(int algorithm, int mode) { if (algorithm == 28673) return true; else return false; }
      protected internal override bool IsAlgorithmSupported(byte[] algorithmOID) { if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_RC4)) return true; else return false; }
      /// <summary>
      /// Default key length is 16 bytes and block length 0 for either overload.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen) { keyLen = 16; blockLen = 0; }
      protected internal override void GetDefaultKeyAndBlockLengths(byte[] algorithmOID, ref int keyLen, ref int blockLen) { keyLen = 16; blockLen = 0; }
      /// <summary>
      /// Each factory overload forwards to the RC4Cipher constructor with the same arguments, so
      /// unsupported algorithms or modes throw there.
      /// </summary>
      public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) { return new RC4Cipher(algorithm, mode); }
      public override object @new(byte[] algorithmOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) { return new RC4Cipher(algorithmOID, mode); }
      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) { return new RC4Cipher(mode); }
    }
    #endregion
  }
}
