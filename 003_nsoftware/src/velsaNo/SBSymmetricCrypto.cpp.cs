/*
 * Defines four sealed symmetric-cipher classes, each with a nested metaclass that serves as a
 * singleton factory. JcU derives from Jwa and adds no fields. Each of its Internal* overrides
 * wraps one export of SBHWCrypto.dll in a Jwz delegate and passes it, with the caller's buffers,
 * to the inherited f overload. JcJ, Jcf and Jcd derive from TElBuiltInSymmetricCrypto and drive
 * the SBBlowfish, SBTwofish and SBCAST128 routines. Their order of use is fixed: SetKeyMaterial
 * checks IV and key lengths before the base stores the key, then ExpandKeyFor* builds the schedule
 * from FKeyMaterial that the block routines later read. Each of these three classes can be built
 * from an integer algorithm code, from an OID (CBC or default mode only), or from a mode alone,
 * and its metaclass mirrors those three constructors in its @new overloads.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
namespace velsaNo
{
  /// <summary>
  /// Keeps no state of its own. Every cipher-mode override differs only in which native export it
  /// hands on, so the mode is chosen by which override the base calls, not by any branch in this
  /// class.
  /// </summary>
  internal sealed class JcU : Jwa
  {
    
    
    /// <summary>
    /// All eighteen encrypt and decrypt imports have one signature (IntPtr, Int32, Int32, IntPtr,
    /// Int32, IntPtr, IntPtr, Int32). That shared shape is what lets each of them be turned into
    /// the same Jwz delegate type below. An import added here with a different parameter list would
    /// not convert to Jwz and the wrapper would not compile. Being SecurityCritical, they can be
    /// called only from critical or safe-critical code.
    /// </summary>
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptECB8", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptECB8(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptECB16", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptECB16(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCBC8", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCBC8(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCBC16", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCBC16(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    /// <summary>
    /// The CTR exports exist only on the encrypt side. No InternalDecryptCTR override is declared
    /// in this class.
    /// </summary>
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCTR8", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCTR8(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCTR16", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCTR16(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCFB88", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCFB88(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCFB816", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCFB816(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptGCM", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptGCM(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="EncryptCCM", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeEncryptCCM(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    /// <summary>
    /// The decrypt imports repeat the encrypt naming, so each export pairs by its suffix with the
    /// override of the same name, e.g. DecryptCBC16 backs InternalDecryptCBC16.
    /// </summary>
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptECB8", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptECB8(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptECB16", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptECB16(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptCBC8", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptCBC8(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptCBC16", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptCBC16(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptCFB88", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptCFB88(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptCFB816", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptCFB816(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptGCM", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptGCM(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    [DllImport("SBHWCrypto.dll", EntryPoint="DecryptCCM", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    protected internal static extern void NativeDecryptCCM(System.IntPtr p0, System.Int32 p1, System.Int32 p2, System.IntPtr p3, System.Int32 p4, System.IntPtr p5, System.IntPtr p6, System.Int32 p7);
    
    /// <summary>
    /// This static, parameterless f is separate from the instance f overload that takes a Jwz
    /// delegate and is used by the wrappers below. It calls the native IsAESNISupported export, and
    /// by default P/Invoke marshals its Boolean return from a four-byte Win32 BOOL.
    /// </summary>
    [DllImport("SBHWCrypto.dll", EntryPoint="IsAESNISupported", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Auto)]
    [SecurityCritical]
    public static extern System.Boolean f();
    
    
    /// <summary>
    /// SecuritySafeCritical lets security-transparent callers reach these overrides even though the
    /// imports they wrap are SecurityCritical. Each call builds a new delegate, so no delegate is
    /// cached between calls.
    /// </summary>
    [SecuritySafeCritical]
    protected internal override void InternalEncryptECB8(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      // The local copy of this has no effect of its own; the call behaves the same as this.f.
      JcU self = this;
      // All five arguments go through unchanged. outBuffer is passed by ref, so if f assigns it a
      // new array, the caller's variable sees that array.
      self.f(new Jwz(NativeEncryptECB8), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptECB16(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptECB16), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCBC8(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCBC8), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCBC16(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCBC16), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    /// <summary>
    /// Same pattern as the ECB and CBC wrappers; only the export bound into the delegate changes.
    /// </summary>
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCTR8(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCTR8), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCTR16(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCTR16), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCFB88(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCFB88), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCFB816(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCFB816), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    /// <summary>
    /// GCM and CCM go through the same eight-argument export shape and the same f overload as the
    /// plain block modes.
    /// </summary>
    [SecuritySafeCritical]
    protected internal override void InternalEncryptGCM(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptGCM), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalEncryptCCM(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeEncryptCCM), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    /// <summary>
    /// The decrypt wrappers mirror the encrypt ones one for one, except that no CTR pair is
    /// present.
    /// </summary>
    [SecuritySafeCritical]
    protected internal override void InternalDecryptECB8(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptECB8), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptECB16(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptECB16), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptCBC8(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptCBC8), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptCBC16(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptCBC16), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptCFB88(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptCFB88), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptCFB816(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptCFB816), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptGCM(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptGCM), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    [SecuritySafeCritical]
    protected internal override void InternalDecryptCCM(byte[] inBuffer, System.Int32 inIndex, ref byte[] outBuffer, System.Int32 outIndex, System.Int32 size)
    {
      JcU self = this;
      self.f(new Jwz(NativeDecryptCCM), inBuffer, inIndex, ref outBuffer, outIndex, size);
    }
    
    /// <summary>
    /// Every JcU instance returns the one shared iU object, so comparing metaclasses by reference
    /// identifies this class.
    /// </summary>
    public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
      return velsaNo.JcU.iU.Instance;
    }
    
    /// <summary>
    /// All three constructors pass their arguments straight to Jwa and add no checks, so any check
    /// on the algorithm or mode happens in the base.
    /// </summary>
    public JcU(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithm, mode)
    {
    }
    
    public JcU(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOid, mode)
    {
    }
    
    public JcU(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
    }
    
    public sealed class iU : Jwa.Vz
    {
      
      /// <summary>
      /// Set once by the static constructor, which the runtime runs before the first use of the
      /// class; readonly prevents any later reassignment.
      /// </summary>
      internal static readonly JcU.iU Instance;
      
      public iU() : base()
      {
      }
      
      /// <summary>
      /// Returns the same object as Instance, so every call yields that one reference.
      /// </summary>
      public static JcU.iU I()
      {
        return Instance;
      }
      
      public override System.Type get_ActualType()
      {
        return typeof(JcU);
      }
      
      static iU()
      {
        Instance = new JcU.iU();
      }
      
      /// <summary>
      /// Returns object, so callers have to cast the result back to JcU or to the base type.
      /// </summary>
      public override object @new(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new JcU(algorithm, mode);
      }
      
      public override object @new(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new JcU(algOid, mode);
      }
      
      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new JcU(mode);
      }
    }
  }
  
  /// <summary>
  /// Blowfish cipher, as the SBBlowfish calls show, on the built-in provider base. It accepts only
  /// algorithm code 28688 or SB_OID_BLOWFISH_CBC and always uses an 8-byte block.
  /// </summary>
  internal sealed class JcJ : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
  {
    
    /// <summary>
    /// Holds the Blowfish key schedule. Initialize rewrites it in place through ref each time a key
    /// is expanded.
    /// </summary>
    protected internal SBBlowfish.TSBBlowfishContext blowfishContext;
    
    /// <summary>
    /// Checks the lengths of the IV and the key before the base stores the key. Any failure throws
    /// error 88070, and base.SetKeyMaterial is never reached, so a rejected key never replaces the
    /// current material.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
    {
      byte[] iv = key.IV;
      int ivLength;
      // A null IV counts as length 0 and is therefore accepted.
      if (iv != null) ivLength = iv.Length; else
      {
        ivLength = 0;
      }
      bool ivValid;
      // Only an empty IV or one of exactly 8 bytes, one Blowfish block, passes. For example, a
      // 16-byte IV falls to default and throws.
      switch (ivLength)
      {
        case 0: case 8:
          ivValid = true;
          break;
        default:
          ivValid = false;
          break;
      }
      if (!ivValid)
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      byte[] value = key.Value;
      int valueLength;
      if (value != null) valueLength = value.Length; else
      {
        valueLength = 0;
      }
      bool keyInvalid;
      // The key must be 4 to 56 bytes inclusive: 3 bytes is rejected here, 4 and 56 are accepted,
      // and 57 is rejected by the upper check. A null key counts as 0 and fails the lower bound.
      if (valueLength < 4) keyInvalid = true; else
      {
        // The upper bound is checked only for keys that already met the lower bound, so a short
        // key never reaches this branch.
        byte[] currentValue = key.Value;
        int currentLength;
        if (currentValue != null) currentLength = currentValue.Length; else
        {
          currentLength = 0;
        }
        keyInvalid = currentLength > 56;
      }
      if (keyInvalid)
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      // Runs only after both the IV check and the key check have passed.
      base.SetKeyMaterial(key);
    }
    
    /// <summary>
    /// Encryption and decryption build the same schedule from FKeyMaterial.Value. This reads the
    /// key stored by SetKeyMaterial, so key material has to be set first, or FKeyMaterial.Value
    /// dereferences null.
    /// </summary>
    protected internal override void ExpandKeyForEncryption()
    {
      SBBlowfish.__Global.Initialize(ref blowfishContext, FKeyMaterial.Value);
    }
    
    protected internal override void ExpandKeyForDecryption()
    {
      SBBlowfish.__Global.Initialize(ref blowfishContext, FKeyMaterial.Value);
    }
    
    /// <summary>
    /// The base receives only the mode. Code 28688 sets FBlockSize to 8, but FKeySize is left at
    /// whatever the base constructor gave it. Any other code throws 88081 with the code formatted
    /// into the message.
    /// </summary>
    public JcJ(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      if (algorithm == 28688)
        FBlockSize = 8;
      else
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
    }
    
    /// <summary>
    /// The base receives both the OID and the mode. When the OID matches, the mode must be
    /// cmDefault or cmCBC, otherwise 88076 is thrown; after that FOID, an 8-byte block and a
    /// 16-byte key are fixed. An unmatched OID throws 88081 with the OID rendered as text by
    /// OIDToStr.
    /// </summary>
    public JcJ(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOid, mode)
    {
      if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_BLOWFISH_CBC))
      {
        switch (mode)
        {
          case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault: case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
            break;
          default:
            throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        }
        FOID = algOid;
        FBlockSize = 8;
        FKeySize = 16;
      }
      else
      {
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", 
          SBStrUtils.__Global.OIDToStr(algOid));
      }
    }
    
    /// <summary>
    /// Chains to code 28688, so construction from a mode alone always yields Blowfish with an
    /// 8-byte block.
    /// </summary>
    public JcJ(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28688, mode)
    {
    }
    
    public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
      return velsaNo.JcJ.iJ.Instance;
    }
    
    public sealed class iJ : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
    {
      
      internal static readonly JcJ.iJ Instance;
      
      public iJ() : base()
      {
      }
      
      public static JcJ.iJ e()
      {
        return Instance;
      }
      
      public override System.Type get_ActualType()
      {
        return typeof(JcJ);
      }
      
      static iJ()
      {
        Instance = new JcJ.iJ();
      }
      
      protected internal override System.Boolean IsAlgorithmSupported(System.Int32 algorithm)
      {
        if (algorithm == 28688) return true; else return false;
      }
      
      /// <summary>
      /// keyLength is not consulted, so every length is reported as supported for 28688. Key
      /// lengths are checked only later, in SetKeyMaterial.
      /// </summary>
      protected internal override System.Boolean IsAlgorithmSupported(System.Int32 algorithm, System.Int32 keyLength)
      {
        if (algorithm == 28688) return true; else return false;
      }
      
      /// <summary>
      /// Compares the bytes of the OID rather than the array reference, so any array with the same
      /// content matches.
      /// </summary>
      protected internal override System.Boolean IsAlgorithmSupported(byte[] algOid)
      {
        return SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_BLOWFISH_CBC);
      }
      
      /// <summary>
      /// Ignores the algorithm argument and always reports a 16-byte key and an 8-byte block, even
      /// for codes that IsAlgorithmSupported rejects.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(System.Int32 algorithm, ref System.Int32 keyLength, ref System.Int32 blockLength)
      {
        keyLength = 16;
        blockLength = 8;
      }
      
      protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOid, ref System.Int32 keyLength, ref System.Int32 blockLength)
      {
        keyLength = 16;
        blockLength = 8;
      }
      
      public override object @new(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new JcJ(algorithm, mode);
      }
      
      public override object @new(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new JcJ(algOid, mode);
      }
      
      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new JcJ(mode);
      }
    }
  }
  
  /// <summary>
  /// Twofish cipher, as the SBTwofish calls show, with a 16-byte block. It handles one block at a
  /// time as four 32-bit words and accepts algorithm codes 28689 and 28694 to 28696 or the three
  /// Twofish OIDs.
  /// </summary>
  internal sealed class Jcf : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
  {
    
    /// <summary>
    /// Key schedule filled by SBTwofish ExpandKey and read by both block routines. The block
    /// routines cannot work until ExpandKeyFor* has run.
    /// </summary>
    protected internal SBTwofish.TTwofishExpandedKey expandedKey;
    
    /// <summary>
    /// Accepts an IV that is empty or exactly 16 bytes and a key of 16, 24 or 32 bytes. Either
    /// failure throws 88070 before the base stores the key.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
    {
      byte[] iv = key.IV;
      int ivLength;
      if (iv != null) ivLength = iv.Length; else
      {
        ivLength = 0;
      }
      bool ivValid;
      switch (ivLength)
      {
        case 0: case 16:
          ivValid = true;
          break;
        default:
          ivValid = false;
          break;
      }
      if (!ivValid)
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      byte[] value = key.Value;
      int valueLength;
      if (value != null) valueLength = value.Length; else
      {
        valueLength = 0;
      }
      bool keyValid;
      // Only these three key lengths pass. A 20-byte key, or a null key counted as 0, throws.
      switch (valueLength)
      {
        case 16: case 24: case 32:
          keyValid = true;
          break;
        default:
          keyValid = false;
          break;
      }
      if (!keyValid)
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      base.SetKeyMaterial(key);
    }
    
    /// <summary>
    /// Encrypts the four words in place through ref, using whatever expandedKey holds at the time
    /// of the call.
    /// </summary>
    protected internal override void EncryptBlock16(ref System.UInt32 word0, ref System.UInt32 word1, ref System.UInt32 word2, ref System.UInt32 word3)
    {
      SBTwofish.__Global.EncryptBlock(expandedKey, ref word0, ref word1, ref word2, ref word3);
    }
    
    /// <summary>
    /// Decrypts with the same expandedKey as encryption, because both ExpandKeyFor* methods build
    /// it identically.
    /// </summary>
    protected internal override void DecryptBlock16(ref System.UInt32 word0, ref System.UInt32 word1, ref System.UInt32 word2, ref System.UInt32 word3)
    {
      SBTwofish.__Global.DecryptBlock(expandedKey, ref word0, ref word1, ref word2, ref word3);
    }
    
    /// <summary>
    /// Both directions call the same ExpandKey on FKeyMaterial.Value, which has to be set first
    /// through SetKeyMaterial.
    /// </summary>
    protected internal override void ExpandKeyForEncryption()
    {
      SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref expandedKey);
    }
    
    protected internal override void ExpandKeyForDecryption()
    {
      SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref expandedKey);
    }
    
    /// <summary>
    /// 28689 fixes only the 16-byte block and leaves FKeySize unset here. 28694, 28695 and 28696
    /// also fix the key at 16, 24 and 32 bytes; for example, 28695 gives FKeySize 24. Any other
    /// code throws 88081.
    /// </summary>
    public Jcf(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      if (algorithm == 28689)
        FBlockSize = 16;
      else if (algorithm == 28694)
      {
        FKeySize = 16;
        FBlockSize = 16;
      }
      else if (algorithm == 28695)
      {
        FKeySize = 24;
        FBlockSize = 16;
      }
      else if (algorithm == 28696)
      {
        FKeySize = 32;
        FBlockSize = 16;
      }
      else
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
    }
    
    /// <summary>
    /// Each of the three OID branches requires cmDefault or cmCBC, otherwise 88076 is thrown, and
    /// then fixes FOID, a 16-byte block and a key of 16, 24 or 32 bytes, matching the 128, 192 or
    /// 256 in the OID's name.
    /// </summary>
    public Jcf(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
    {
      if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO))
      {
        switch (mode)
        {
          case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault: case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
            break;
          default:
            throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        }
        FOID = algOid;
        FBlockSize = 16;
        FKeySize = 16;
      }
      else if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
      {
        switch (mode)
        {
          case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault: case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
            break;
          default:
            throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        }
        FOID = algOid;
        FBlockSize = 16;
        FKeySize = 24;
      }
      else if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
      {
        switch (mode)
        {
          case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault: case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
            break;
          default:
            throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        }
        FOID = algOid;
        FBlockSize = 16;
        FKeySize = 32;
      }
      else
      {
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", 
          SBStrUtils.__Global.OIDToStr(algOid));
      }
    }
    
    /// <summary>
    /// Chains to 28689, the code that sets no key size, so the key length is left open until key
    /// material is supplied.
    /// </summary>
    public Jcf(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28689, mode)
    {
    }
    
    public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
      return velsaNo.Jcf.@if.Instance;
    }
    
    /// <summary>
    /// Singleton metaclass for Jcf, with the same layout as the other metaclasses in this file.
    /// </summary>
    public sealed class @if : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
    {
      
      internal static readonly Jcf.@if Instance;
      
      public @if() : base()
      {
      }
      
      public static Jcf.@if ug()
      {
        return Instance;
      }
      
      public override System.Type get_ActualType()
      {
        return typeof(Jcf);
      }
      
      static @if()
      {
        Instance = new Jcf.@if();
      }
      
      /// <summary>
      /// Accepts exactly the four codes the int constructor handles, so any code it accepts
      /// constructs without throwing 88081.
      /// </summary>
      protected internal override System.Boolean IsAlgorithmSupported(System.Int32 algorithm)
      {
        if (algorithm == 28689 || algorithm == 28694 || algorithm == 28695 || algorithm == 28696) return true; else return false;
      }
      
      /// <summary>
      /// The key length is ignored here, as in the Blowfish metaclass.
      /// </summary>
      protected internal override System.Boolean IsAlgorithmSupported(System.Int32 algorithm, System.Int32 keyLength)
      {
        if (algorithm == 28689 || algorithm == 28694 || algorithm == 28695 || algorithm == 28696) return true; else return false;
      }
      
      protected internal override System.Boolean IsAlgorithmSupported(byte[] algOid)
      {
        if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO) || SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO) || SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO)) return true; else return false;
      }
      
      /// <summary>
      /// Reports per-code sizes: 28696 gives 32 and 16, and 28694 gives 16 and 16. For 28689 the
      /// key length is reported as 0 because that code does not fix it, with a block of 16. Any
      /// unsupported code gives 0 and 0.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(System.Int32 algorithm, ref System.Int32 keyLength, ref System.Int32 blockLength)
      {
        if (algorithm == 28694)
        {
          keyLength = 16;
          blockLength = 16;
        }
        else if (algorithm == 28695)
        {
          keyLength = 24;
          blockLength = 16;
        }
        else if (algorithm == 28696)
        {
          keyLength = 32;
          blockLength = 16;
        }
        else
        {
          keyLength = 0;
          if (algorithm == 28689)
            blockLength = 16;
          else
            blockLength = 0;
        }
      }
      
      /// <summary>
      /// Returns a 16-byte block; the 192- and 256-bit Twofish OIDs report their own key length.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOid, ref System.Int32 keyLength, ref System.Int32 blockLength)
      {
        // Starts at 16 and keeps that value for the 128-bit OID and also for any OID that matches
        // neither of the two checks below.
        keyLength = 16;
        if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
          keyLength = 24;
        else if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
          keyLength = 32;
        blockLength = 16;
      }
      
      public override object @new(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new Jcf(algorithm, mode);
      }
      
      public override object @new(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new Jcf(algOid, mode);
      }
      
      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new Jcf(mode);
      }
    }
  }
  
  /// <summary>
  /// CAST-128 cipher, as the SBCAST128 calls and SB_OID_CAST5_CBC show, on the built-in provider
  /// base. It handles 8-byte blocks as two 32-bit halves and accepts only algorithm code 28691 or
  /// the CAST5 CBC OID, with a 16-byte key.
  /// </summary>
  internal sealed class Jcd : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
  {
    
    /// <summary>
    /// Stays null until the first key expansion. Each expansion then assigns a new array through
    /// the out parameter.
    /// </summary>
    protected internal uint[] expandedKey = null;
    
    /// <summary>
    /// Accepts an IV that is empty or exactly 8 bytes. The key must be exactly 16 bytes, so, for
    /// example, 10 or 32 bytes throws 88070 before the base stores anything.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
    {
      byte[] iv = key.IV;
      int ivLength;
      if (iv != null) ivLength = iv.Length; else
      {
        ivLength = 0;
      }
      bool ivValid;
      switch (ivLength)
      {
        case 0: case 8:
          ivValid = true;
          break;
        default:
          ivValid = false;
          break;
      }
      if (!ivValid)
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      byte[] value = key.Value;
      int valueLength;
      if (value != null) valueLength = value.Length; else
      {
        valueLength = 0;
      }
      if (valueLength != 16)
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
      base.SetKeyMaterial(key);
    }
    
    /// <summary>
    /// Transforms both halves in place. The schedule is passed by ref, so it has to have been built
    /// already by ExpandKeyFor*.
    /// </summary>
    protected internal override void EncryptBlock8(ref uint left, ref uint right)
    {
      SBCAST128.__Global.Encrypt16(ref left, ref right, ref expandedKey);
    }
    
    protected internal override void DecryptBlock8(ref uint left, ref uint right)
    {
      SBCAST128.__Global.Decrypt16(ref left, ref right, ref expandedKey);
    }
    
    /// <summary>
    /// Both directions run the same expansion. Because the schedule is an out argument, the
    /// previous array reference is replaced rather than filled in.
    /// </summary>
    protected internal override void ExpandKeyForEncryption()
    {
      SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out expandedKey);
    }
    
    protected internal override void ExpandKeyForDecryption()
    {
      SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out expandedKey);
    }
    
    /// <summary>
    /// Only 28691 is accepted; it sets an 8-byte block and a 16-byte key. Any other code throws
    /// 88081.
    /// </summary>
    public Jcd(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
    {
      if (algorithm == 28691)
      {
        FBlockSize = 8;
        FKeySize = 16;
      }
      else
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
    }
    
    /// <summary>
    /// On an OID match, the mode must be cmDefault or cmCBC, otherwise 88076 is thrown. Any other
    /// OID throws 88081 with the OID shown as text.
    /// </summary>
    public Jcd(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOid, mode)
    {
      if (SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_CAST5_CBC))
      {
        switch (mode)
        {
          case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault: case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
            break;
          default:
            throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
        }
        FOID = algOid;
        FBlockSize = 8;
        FKeySize = 16;
      }
      else
      {
        throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", 
          SBStrUtils.__Global.OIDToStr(algOid));
      }
    }
    
    /// <summary>
    /// Chains to 28691, so construction from a mode alone always yields this cipher with fixed
    /// block and key sizes.
    /// </summary>
    public Jcd(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode=SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28691, mode)
    {
    }
    
    public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
    {
      return velsaNo.Jcd.id.Instance;
    }
    
    /// <summary>
    /// Singleton metaclass for Jcd; the nested type is named id.
    /// </summary>
    public sealed class id : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
    {
      
      internal static readonly Jcd.id Instance;
      
      public id() : base()
      {
      }
      
      public static Jcd.id b()
      {
        return Instance;
      }
      
      public override System.Type get_ActualType()
      {
        return typeof(Jcd);
      }
      
      static id()
      {
        Instance = new Jcd.id();
      }
      
      protected internal override System.Boolean IsAlgorithmSupported(System.Int32 algorithm)
      {
        if (algorithm == 28691) return true; else return false;
      }
      
      /// <summary>
      /// keyLength is not checked here. The exact 16-byte requirement is enforced only in
      /// SetKeyMaterial.
      /// </summary>
      protected internal override System.Boolean IsAlgorithmSupported(System.Int32 algorithm, System.Int32 keyLength)
      {
        if (algorithm == 28691) return true; else return false;
      }
      
      protected internal override System.Boolean IsAlgorithmSupported(byte[] algOid)
      {
        return SBBufferUtils.__Global.CompareContent(algOid, SBConstants.__Global.SB_OID_CAST5_CBC);
      }
      
      /// <summary>
      /// Always reports a 16-byte key and an 8-byte block, whatever algorithm argument is passed.
      /// </summary>
      protected internal override void GetDefaultKeyAndBlockLengths(System.Int32 algorithm, ref System.Int32 keyLength, ref System.Int32 blockLength)
      {
        keyLength = 16;
        blockLength = 8;
      }
      
      protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOid, ref System.Int32 keyLength, ref System.Int32 blockLength)
      {
        keyLength = 16;
        blockLength = 8;
      }
      
      public override object @new(System.Int32 algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new Jcd(algorithm, mode);
      }
      
      public override object @new(byte[] algOid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new Jcd(algOid, mode);
      }
      
      public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
      {
        return new Jcd(mode);
      }
    }
  }
}
