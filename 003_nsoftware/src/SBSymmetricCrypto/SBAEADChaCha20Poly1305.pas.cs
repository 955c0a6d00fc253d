using System;

using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBCrypto;
using SBSymmetricCrypto;
using SBX509;
using SBSSHKeyStorage;

using SBPoly1305;

using static SBUtils.__Global;
using static SBCryptoProv.__Global;

namespace SBSymmetricCrypto
{
	/// <summary>
	///   Represents a class that implements ChaCha20-Poly1305 symmetric cipher.
	/// </summary>
	public class TElAEADChaCha20Poly1305SymmetricCrypto : TElSymmetricCrypto
	{
		internal byte[] FAAD;
		internal byte[] FTag;

		internal TSBPoly1305Mode FPoly1305Mode;

	    internal byte[] GetAAD()
	    {
		    byte[] result;

		    // With an active context, the context's value is returned and FAAD is ignored. Both
		    // stay in step only because SetAAD writes to both.
		    if (FContext != null)
			    result = FContext.GetContextProp(SB_CTXPROP_AEADCHACHA20POLY1305_AAD, null);
		    else
			    result = FAAD;
		    return result;
	    }

	    internal void SetAAD(byte[] Value)
	    {
		    // Keeps its own copy so later changes to the caller's array do not alter the stored
		    // AAD. The context receives Value itself, not this copy.
		    FAAD = SBBufferUtils.__Global.CloneArray(Value);
		    if (FContext != null)
			    FContext.SetContextProp(SB_CTXPROP_AEADCHACHA20POLY1305_AAD, Value);
	    }

	    internal byte[] GetTag()
	    {
		    byte[] tmptag;
		    byte[] result = null;

		    // Always returns a new 16-byte array, so callers never get FTag or the context buffer
		    // itself.
		    SetLength(ref result, 16);
		    if (FContext != null)
		    {
			    #region InnerFunction CopyArrayContent

			    void CopyArrayContent(byte[] src, byte[] ret, int destOffSet)
			    {
				    int i;
				    int stop_;

				    i = 0;
				    stop_ = 15;
				    // stop_ becomes 16, so the loop copies exactly bytes 0..15. A source shorter
				    // than 16 bytes throws IndexOutOfRangeException.
				    if (i <= stop_)
				    {
					    stop_ += 1;
					    do
					    {
						    ret[i + destOffSet] = src[i];
						    i++;
					    } while (i != stop_);
				    }
			    }

			    #endregion
			    tmptag = FContext.GetContextProp(SB_CTXPROP_AEADCHACHA20POLY1305_TAG, null);
			    CopyArrayContent(tmptag, result, 0);
			    // The context buffer is released only after its 16 bytes have been copied into
			    // result.
			    ReleaseArray(ref tmptag);
		    }
		    else
		    {
			    #region InnerFunction CopyArrayContent

			    void CopyArrayContent(byte[] src, byte[] ret, int destOffSet)
			    {
				    int i;
				    int stop_;

				    i = 0;
				    stop_ = 15;
				    if (i <= stop_)
				    {
					    stop_ += 1;
					    do
					    {
						    ret[i + destOffSet] = src[i];
						    i++;
					    } while (i != stop_);
				    }
			    }

			    #endregion
			    CopyArrayContent(FTag, result, 0);
		    }
		    return result;
	    }

	    internal void SetTag(byte[] Value)
	    {
		    #region InnerFunction CopyArrayContent

		    void CopyArrayContent(byte[] src, byte[] ret, int destOffSet)
		    {
			    int i;
			    int stop_;

			    i = 0;
			    stop_ = 15;
			    if (i <= stop_)
			    {
				    stop_ += 1;
				    do
				    {
					    ret[i + destOffSet] = src[i];
					    i++;
				    } while (i != stop_);
			    }
		    }

		    #endregion

		    byte[] tmpTag = null;

		    // Copies into the existing 16-byte FTag rather than replacing it. Every constructor
		    // must allocate FTag first, or this throws. Only the first 16 bytes of Value are used;
		    // a shorter or null Value throws before anything is stored.
		    CopyArrayContent(Value, FTag, 0);
		    if (FContext != null)
		    {
			    // The context gets its own 16-byte copy, which is released once SetContextProp
			    // returns.
			    SetLength(ref tmpTag, 16);
			    CopyArrayContent(Value, tmpTag, 0);
			    FContext.SetContextProp(SB_CTXPROP_AEADCHACHA20POLY1305_TAG, tmpTag);
			    ReleaseArray(ref tmpTag);
		    }
	    }

	    internal TSBPoly1305Mode GetPoly1305Mode()
	    {
		    #region InnerFunction GetIntegerPropFromBuffer

		    int GetIntegerPropFromBuffer(byte[] buff, int offset)
		    {
			    return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(buff, offset);
		    }

		    #endregion

		    TSBPoly1305Mode result;

		    if (FContext != null)
		    {
			    int tmpmode;
			    // The mode is stored in the context as an integer encoded in a byte buffer and
			    // read from offset 0.
			    tmpmode = GetIntegerPropFromBuffer(FContext.GetContextProp(SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, null), 0);
			    // Integer codes must match those written by SetPoly1305Mode: 2 is SSL and 1 is
			    // OpenSSH. Any other stored value, including 0, reads back as pmDefault.
			    switch (tmpmode)
			    {
				    case 2:
					    result = TSBPoly1305Mode.pmSSL;
					    break;
				    case 1:
					    result = TSBPoly1305Mode.pmOpenSSH;
					    break;
				    default:
					    result = TSBPoly1305Mode.pmDefault;
					    break;
			    }
		    }
		    else
			    result = FPoly1305Mode;
		    return result;
	    }

	    internal void SetPoly1305Mode(TSBPoly1305Mode Value)
	    {
		    #region InnerFunction GetBufferFromInteger

		    byte[] GetBufferFromInteger(int value)
		    {
			    return SBCryptoProvUtils.__Global.GetBufferFromInteger(value);
		    }

		    #endregion

		    // FPoly1305Mode is updated even when a context exists, so the setting still holds once
		    // no context is present.
		    FPoly1305Mode = Value;
		    if (FContext != null)
		    {
			    int tmpmode;
			    // Encodes the enum as the integer codes GetPoly1305Mode decodes. Changing one
			    // mapping without the other makes the mode read back as a different value.
			    switch (Value)
			    {
				    case TSBPoly1305Mode.pmSSL:
					    tmpmode = 2;
					    break;
				    case TSBPoly1305Mode.pmOpenSSH:
					    tmpmode = 1;
					    break;
				    default:
					    tmpmode = 0;
					    break;
			    }
			    FContext.SetContextProp(SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE, GetBufferFromInteger(tmpmode));
		    }
	    }

		///  <summary>
		///    The associated additional authentication data.
		///  </summary>
		///  <remarks>
		///    The associated additional authentication data is used along with encrypted data
		///    to compute the authentication tag. Only the encrypted data will be encrypted,
		///    but the AAD will remain intact and authenticated with the encrypted data.
		///  </remarks>
	    public byte[] AAD
	    {
		    get
		    {
			    return GetAAD();
		    }

		    set
		    {
			    SetAAD(value);
		    }
	    }

		///  <summary>
		///    The authentication tag.
		///  </summary>
		///  <remarks>
		///    The tag is 16 bytes long. Its initial value is 16 bytes of zeros.
		///  </remarks>
	    public byte[] Tag
	    {
		    get
		    {
			    return GetTag();
		    }

		    set
		    {
			    SetTag(value);
		    }
	    }

		///  <summary>
		///    Poly1305 mode.
		///  </summary>
		///  <remarks>
		///    This parameter defines whether the algorithm operates as described in the relevant
		///    RFC, or uses one of the legacy modes.
		///  </remarks>
	    public TSBPoly1305Mode Poly1305Mode
	    {
		    get
		    {
			    return GetPoly1305Mode();
		    }

		    set
		    {
			    SetPoly1305Mode(value);
		    }
	    }

	    protected internal override void Init()
		{
			base.Init();
			// Starts AAD as an empty array, so reading AAD without a context gives an empty array
			// rather than null.
			FAAD = EmptyArray();
		}

		///  <summary>
		///    Creates a new instance of TElAEADChaCha20Poly1305SymmetricCrypto.
		///  </summary>
		public TElAEADChaCha20Poly1305SymmetricCrypto() :
			base(28708, 29462, 
			TSBSymmetricCryptoMode.cmDefault, null)
		{
			// FTag must be 16 bytes before SetTag or GetTag runs, because both copy exactly 16
			// bytes. Its initial content is the zeros described for Tag.
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		///  <summary>
		///    Creates a new instance of TElAEADChaCha20Poly1305SymmetricCrypto 
		///    with the specified settings. The algorithm is always ChaCha20-Poly1305.
		///  </summary>
		///  <param name="AlgID">Algorithm ID.</param>
		///  <param name="Mode">Operation mode.</param>
		///  <param name="CryptoProvider">Cryptographic provider. The default crypto providers are used.</param>
		public TElAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, 
			TElCustomCryptoProvider CryptoProvider = null) :
			base(28708, 29462, Mode, null)
		{
			// Records the requested operation mode on this instance as well as passing it to the
			// base constructor.
			FMode = Mode;
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		///  <summary>
		///    Creates a new instance of TElAEADChaCha20Poly1305SymmetricCrypto 
		///    with the specified settings. The algorithm is always ChaCha20-Poly1305.
		///  </summary>
		///  <param name="AlgOID">Algorithm OID.</param>
		///  <param name="Mode">Operation mode.</param>
		///  <param name="CryptoProvider">Cryptographic provider. The default crypto providers are used.</param>
		public TElAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault,
			TElCustomCryptoProvider CryptoProvider = null) :
			base(28708, 29462, Mode, null)
		{
			FMode = Mode;
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		///  <summary>
		///    Creates a new instance of TElAEADChaCha20Poly1305SymmetricCrypto 
		///    with the default algorithm and settings.
		///  </summary>
		///  <param name="Mode">Operation mode.</param>
		///  <param name="CryptoProvider">Cryptographic provider. The default crypto providers are used.</param>
		public TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault,
			TElCustomCryptoProvider CryptoProvider = null) :
			base(28708, 29462, Mode, null)
		{
			FMode = Mode;
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		/// <summary>
		/// <p>Creates a new instance of the <c>TElAEADChaCha20Poly1305SymmetricCrypto</c> class and 
		/// assigns a <c>TElCryptoProviderManager</c> to it. The algorithm assigned will be ChaCha20-Poly1305.</p>
		/// </summary>
		/// <param name="AlgID">The algorithm ID.</param>
		/// <param name="Mode">The operation mode.</param>
		/// <param name="Manager">The crypto provider manager.</param>
		/// <param name="CryptoProvider">The preferred Crypto provider. Can be nil.</param>
		public TElAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager,
			TElCustomCryptoProvider CryptoProvider) :
			base(28708, 29462, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		/// <summary>
		/// <p>Creates a new instance of the <c>TElAEADChaCha20Poly1305SymmetricCrypto</c> class and 
		/// assigns a <c>TElCryptoProviderManager</c> to it. The algorithm assigned will be ChaCha20-Poly1305.</p>
		/// </summary>
		/// <param name="AlgOID">The algorithm OID.</param>
		/// <param name="Mode">The operation mode.</param>
		/// <param name="Manager">The crypto provider manager.</param>
		/// <param name="CryptoProvider">The preferred Crypto provider. Can be nil.</param>
		public TElAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, 
			TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(28708, 29462, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		/// <summary>
		/// <p>Creates a new instance of the <c>TElAEADChaCha20Poly1305SymmetricCrypto</c> class and 
		/// assigns a <c>TElCryptoProviderManager</c> to it. The algorithm assigned will be ChaCha20-Poly1305.</p>
		/// </summary>
		/// <param name="Mode">The operation mode.</param>
		/// <param name="Manager">The crypto provider manager.</param>
		/// <param name="CryptoProvider">The preferred Crypto provider. Can be nil.</param>
		public TElAEADChaCha20Poly1305SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager,
			TElCustomCryptoProvider CryptoProvider) :
			base(28708, 29462, Mode, Manager, CryptoProvider)
		{
			FMode = Mode;
			SetLength(ref FTag, 16);
			FPoly1305Mode = TSBPoly1305Mode.pmDefault;
		}

		public override void Destroy()
		{
			// AAD is released before base.Destroy.
			ReleaseArray(ref FAAD);
			base.Destroy();
		}

		public override TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			// Returns the shared MetaClass instance, so every object of this type reports the same
			// metaclass.
			return TElAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance;
		}

		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElAEADChaCha20Poly1305SymmetricCrypto);
			}

			public override object @new()
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto();
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(Mode, CryptoProvider);
			}

			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager,
				TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager,
				TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager,
				TElCustomCryptoProvider CryptoProvider)
			{
				return new TElAEADChaCha20Poly1305SymmetricCrypto(Mode, Manager, CryptoProvider);
			}
		}
	}
}
