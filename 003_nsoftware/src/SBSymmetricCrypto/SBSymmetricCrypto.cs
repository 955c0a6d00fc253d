/*
 * Wraps a provider-backed symmetric cipher in one object that encrypts and decrypts byte buffers
 * and streams, and can read or write Base64 instead of raw binary. Settings such as mode, padding,
 * nonce, tag size and the CCM sizes are held in fields until InitializeEncryption or
 * InitializeDecryption asks the chosen crypto provider for a context. After that, most getters and
 * setters read and write the live context instead. Every operation runs in the order initialize,
 * any number of update calls, then one finalize call; the buffer, stream and AEAD helpers drive
 * that sequence in chunks and raise progress events that can cancel the work. Buffer methods use a
 * two-call protocol: an output size of zero returns the needed size without running the cipher. A
 * nested MetaClass singleton supplies factories, support checks and one-shot helpers that build a
 * key material and a cipher instance through the factory.
 */
using System;
using System.Runtime.InteropServices;
using SBTypes;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// Symmetric cipher front end over a crypto provider context. Fields keep the configuration
	/// until a context exists. The property accessors then forward to that context so that
	/// provider-side state, such as the padding or nonce actually in use, is what callers see.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSymmetricCrypto : SBCustomCrypto.TElCustomCrypto
	{
		/// <summary>
		/// Source of the key (FCryptoKey) handed to EncryptInit/DecryptInit; both Initialize
		/// methods throw when it is null. Its own FProvider may also be picked by
		/// GetSuitableCryptoProvider.
		/// </summary>
		internal TElSymmetricKeyMaterial FKeyMaterial;

		/// <summary>
		/// Multicast progress handler, built up by the OnProgress event accessors and invoked only
		/// through DoProgress.
		/// </summary>
		internal TSBProgressEvent FOnProgress;

		/// <summary>
		/// Explicitly chosen provider; when non-null it is returned by GetSuitableCryptoProvider
		/// before the manager or the key material are consulted.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

		/// <summary>
		/// Optional manager. When set, it decides whether the key material's provider may be used
		/// (IsProviderAllowed) and otherwise supplies its DefaultCryptoProvider.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		/// <summary>
		/// Numeric algorithm id. Constructors that take an OID store 32767 here, and the Initialize
		/// methods use this id only when FAlgOID is empty.
		/// </summary>
		internal int FAlgID;

		/// <summary>
		/// Algorithm OID. An empty array means the numeric FAlgID selects the algorithm instead;
		/// Destroy releases this array.
		/// </summary>
		internal byte[] FAlgOID;

		/// <summary>
		/// MAC algorithm id. 32767 is the value the Initialize methods test for to skip adding
		/// SB_CTXPROP_MACALGORITHM to the context parameters.
		/// </summary>
		internal int FMACAlgorithm;

		/// <summary>
		/// Mode requested at construction; GetMode prefers the live context's mode once one exists.
		/// </summary>
		internal TSBSymmetricCryptoMode FMode;

		/// <summary>
		/// Live provider context. It is null until an Initialize method runs, and each later
		/// Initialize call releases the previous one before creating a new one. Nearly every getter
		/// and setter branches on whether it is null.
		/// </summary>
		internal SBCryptoProv.TElCustomCryptoContext FContext;

		/// <summary>
		/// Padding copied into each new context after EncryptInit/DecryptInit; Init sets it to
		/// PKCS5.
		/// </summary>
		internal TSBSymmetricCipherPadding FPadding;

		/// <summary>
		/// CTR counter byte order, written as a context property after every Initialize call.
		/// </summary>
		internal bool FCTRLittleEndian;

		/// <summary>
		/// AEAD nonce passed as SB_CTXPROP_AEAD_NONCE when an AEAD mode is initialized; SetNonce
		/// stores a clone here.
		/// </summary>
		internal byte[] FNonce;

		/// <summary>
		/// AEAD tag length in bytes (16 after construction), passed to the provider and also used
		/// by EncryptAEAD/DecryptAEAD to size the output.
		/// </summary>
		internal int FTagSize;

		/// <summary>
		/// Associated data length, sent to the provider only in CCM mode, where
		/// EncryptAEAD/DecryptAEAD set it from ADataSize before initializing.
		/// </summary>
		internal int FAssociatedDataSize;

		/// <summary>
		/// Payload length, sent to the provider only in CCM mode. EncryptAEAD sets it to the
		/// plaintext size, and DecryptAEAD sets it to the input minus the tag.
		/// </summary>
		internal int FPayloadSize;

		/// <summary>
		/// When Base64, update and finalize calls decode input text before the cipher sees it.
		/// </summary>
		internal TSBSymmetricCryptoEncoding FInputEncoding;

		/// <summary>
		/// When Base64, update and finalize calls encode cipher output to text before returning it.
		/// </summary>
		internal TSBSymmetricCryptoEncoding FOutputEncoding;

		/// <summary>
		/// Base64 decoder state, reset by the Initialize methods and carried across update calls
		/// until finalize flushes it.
		/// </summary>
		internal SBEncoding.TSBBase64Context FInB64Ctx;

		/// <summary>
		/// Base64 encoder state, reset by the Initialize methods.
		/// FinalizeEncryption/FinalizeDecryption read its TailBytes and TrailingEol to size the
		/// last write.
		/// </summary>
		internal SBEncoding.TSBBase64Context FOutB64Ctx;

		/// <summary>
		/// Returns the context's mode, converted back to this enum, once a context exists; before
		/// that it returns the constructor's FMode.
		/// </summary>
		internal TSBSymmetricCryptoMode GetMode()
		{
			TSBSymmetricCryptoMode Result;
			if (FContext != null)
			{
				Result = __Global.ConvertSymmetricCryptoMode(FContext.Mode);
			}
			else
			{
				Result = FMode;
			}
			return Result;
		}

		/// <summary>
		/// Block size in bytes, read from the context if one exists. Otherwise the provider's
		/// SB_ALGPROP_BLOCK_SIZE property is requested, keyed by OID when one is set or by numeric
		/// id, together with the current mode. That property buffer is then decoded as an integer.
		/// </summary>
		internal int GetBlockSize()
		{
			byte[] V = SBUtils.__Global.EmptyArray();
			int Result;
			if (FContext != null)
			{
				Result = FContext.BlockSize;
			}
			else
			{
				if (FAlgOID == null ? false : FAlgOID.Length > 0)
				{
					V = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE);
				}
				else
				{
					V = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE);
				}
				Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(V, 0);
			}
			return Result;
		}

		/// <summary>
		/// Key size from the live context, or else the provider's default key size property for
		/// this algorithm and mode. The branching is the same as in GetBlockSize.
		/// </summary>
		internal int GetKeySize()
		{
			byte[] V = SBUtils.__Global.EmptyArray();
			int Result;
			if (FContext != null)
			{
				Result = FContext.KeySize;
			}
			else
			{
				if (FAlgOID == null ? false : FAlgOID.Length > 0)
				{
					V = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE);
				}
				else
				{
					V = GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE);
				}
				Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(V, 0);
			}
			return Result;
		}

		/// <summary>
		/// Padding from the context when present (converted to this enum), otherwise the cached
		/// field.
		/// </summary>
		internal TSBSymmetricCipherPadding GetPadding()
		{
			TSBSymmetricCipherPadding Result;
			if (FContext != null)
			{
				Result = __Global.ConvertSymmetricCipherPadding(FContext.Padding);
			}
			else
			{
				Result = FPadding;
			}
			return Result;
		}

		/// <summary>
		/// Writes to the live context if there is one; otherwise it updates the field that the next
		/// Initialize call copies into the new context.
		/// </summary>
		internal void SetPadding(TSBSymmetricCipherPadding Value)
		{
			if (FContext != null)
			{
				FContext.Padding = __Global.ConvertSymmetricCipherPadding(Value);
			}
			else
			{
				FPadding = Value;
			}
		}

		/// <summary>
		/// Reads the CTR byte-order flag from the context property buffer (decoded with false as
		/// the second argument), or from the field before initialization.
		/// </summary>
		internal bool GetCTRLittleEndian()
		{
			bool Result;
			if (FContext != null)
			{
				Result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, null), false);
			}
			else
			{
				Result = FCTRLittleEndian;
			}
			return Result;
		}

		/// <summary>
		/// Same context-or-field split as SetPadding, with the bool serialized to a property
		/// buffer.
		/// </summary>
		internal void SetCTRLittleEndian(bool Value)
		{
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
			}
			else
			{
				FCTRLittleEndian = Value;
			}
		}

		/// <summary>
		/// Returns the context's nonce property once initialized, otherwise the cached clone in
		/// FNonce.
		/// </summary>
		internal byte[] GetNonce()
		{
			byte[] Result;
			if (FContext != null)
			{
				Result = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, null);
			}
			else
			{
				Result = FNonce;
			}
			return Result;
		}

		/// <summary>
		/// Always refreshes the cached clone, so a later re-initialization reuses this nonce. The
		/// caller's array, not the clone, is pushed to a live context.
		/// </summary>
		internal void SetNonce(byte[] Value)
		{
			FNonce = SBBufferUtils.__Global.CloneArray(Value);
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, Value);
			}
		}

		/// <summary>
		/// Context tag size property decoded as an integer, or FTagSize before initialization.
		/// </summary>
		internal int GetTagSize()
		{
			int Result;
			if (FContext != null)
			{
				Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, null), 0);
			}
			else
			{
				Result = FTagSize;
			}
			return Result;
		}

		/// <summary>
		/// Updates the cache unconditionally, and the context too when it exists, so both stay in
		/// step.
		/// </summary>
		internal void SetTagSize(int Value)
		{
			FTagSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		/// <summary>
		/// CCM associated data size, from the context property or the cached field.
		/// </summary>
		internal int GetAssociatedDataSize()
		{
			int Result;
			if (FContext != null)
			{
				Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, null), 0);
			}
			else
			{
				Result = FAssociatedDataSize;
			}
			return Result;
		}

		/// <summary>
		/// Caches the value and forwards it to a live context; the value reaches a new context only
		/// through InitializeEncryption/InitializeDecryption in CCM mode.
		/// </summary>
		internal void SetAssociatedDataSize(int Value)
		{
			FAssociatedDataSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		/// <summary>
		/// CCM payload size, from the context property or the cached field.
		/// </summary>
		internal int GetPayloadSize()
		{
			int Result;
			if (FContext != null)
			{
				Result = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, null), 0);
			}
			else
			{
				Result = FPayloadSize;
			}
			return Result;
		}

		/// <summary>
		/// Caches the value and mirrors it into any live context, like SetAssociatedDataSize.
		/// </summary>
		internal void SetPayloadSize(int Value)
		{
			FPayloadSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
			}
		}

		/// <summary>
		/// The associated data flag exists only as a context property, so this reports false before
		/// initialization.
		/// </summary>
		internal bool GetAssociatedData()
		{
			bool Result;
			if (FContext != null)
			{
				Result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA, null), false);
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Has no effect without a live context; there is no backing field.
		/// </summary>
		internal void SetAssociatedData(bool Value)
		{
			if (FContext != null)
			{
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
			}
		}

		/// <summary>
		/// Returns true to continue. Cancel starts false, so with no handler attached the operation
		/// always continues; a handler that sets Cancel makes callers throw "Operation interrupted
		/// by user".
		/// </summary>
		protected internal bool DoProgress(long Total, long Current)
		{
			bool Result = false;
			bool Cancel = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Cancel);
			}
			Result = !Cancel;
			return Result;
		}

		/// <summary>
		/// Only stores the reference. An existing context keeps the key it was created with until
		/// the next Initialize call.
		/// </summary>
		protected internal virtual void SetKeyMaterial(TElSymmetricKeyMaterial Material)
		{
			FKeyMaterial = Material;
		}

		/// <summary>
		/// True when the algorithm class equals 2. The class comes from the live context, or else
		/// from the provider lookup by OID (if non-empty) or numeric id.
		/// </summary>
		protected internal virtual bool GetNetIsStreamCipher()
		{
			bool Result;
			if (FContext != null)
			{
				Result = FContext.AlgorithmClass == 2;
			}
			else
			{
				if (FAlgOID != null ? FAlgOID.Length > 0 : false)
				{
					Result = (GetSuitableCryptoProvider().GetAlgorithmClass(FAlgOID, SBUtils.__Global.EmptyArray()) == 2);
				}
				else
				{
					Result = (GetSuitableCryptoProvider().GetAlgorithmClass(FAlgID) == 2);
				}
			}
			return Result;
		}

		/// <summary>
		/// Static convenience overloads; each forwards to CheckAlgorithmSupported or
		/// ReadDefaultKeyAndBlockLengths with the base MetaClass singleton.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			return CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass.Instance, AlgID, CryptoProvider);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			return CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass.Instance, AlgOID, CryptoProvider);
		}

		protected internal static bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass.Instance, AlgID, Manager, CryptoProvider);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			return CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass.Instance, AlgOID, Manager, CryptoProvider);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen, CryptoProvider);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen, CryptoProvider);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen, Manager, CryptoProvider);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen, Manager, CryptoProvider);
		}

		/// <summary>
		/// Predicts the output length for InputSize bytes, with the input size first converted from
		/// Base64 text if needed. Stream ciphers, CFB8 and CTR keep the length. Block modes add a
		/// full pad block on encryption with PKCS5 or ANSI X9.23, and keep it on decryption. Output
		/// Base64 expands the result by 4/3.
		/// </summary>
		protected internal int EstimatedOutputSize(int InputSize, bool Encrypt)
		{
			TElSymmetricCrypto psc = this;
			int tmp;
			int Result = 0;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBinary)
			{
				tmp = InputSize;
			}
			else
			{
				// Upper bound for decoded Base64 length, e.g. 100 input characters give
				// (100+3)*3/4 = 77 bytes.
				tmp = (InputSize + 3) * 3 / 4;
			}
			try
			{
				// Reads IsStreamCipher, which may query the provider when no context exists yet.
				if (psc.IsStreamCipher)
				{
					Result = tmp;
				}
				else if (FMode == TSBSymmetricCryptoMode.cmCFB8 || FMode == TSBSymmetricCryptoMode.cmCTR)
				{
					Result = tmp;
				}
				else
				{
					// Block size is taken from the context, or from the provider with mode 0
					// rather than FMode.
					int V;
					if (FContext != null)
					{
						V = FContext.BlockSize;
					}
					else
					{
						if (FAlgOID != null ? FAlgOID.Length > 0 : false)
						{
							V = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgOID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
						}
						else
						{
							V = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(GetSuitableCryptoProvider().GetAlgorithmProperty(FAlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
						}
					}
					if (Encrypt)
					{
						if (psc.Padding == TSBSymmetricCipherPadding.cpPKCS5)
						{
							// Pads up to the next block boundary and adds a whole block when
							// already aligned: with V = 16, 20 bytes give 20+16-4 = 32 and 32
							// bytes give 32+16-0 = 48.
							Result = tmp + V - tmp % V;
						}
						else if (psc.Padding == TSBSymmetricCipherPadding.cpANSIX923)
						{
							Result = tmp + V - tmp % V;
						}
						else if (psc.Padding == TSBSymmetricCipherPadding.cpNone)
						{
							Result = tmp;
						}
						else
						{
							// Any padding not listed above, such as cpZeroes, is rejected here.
							throw new EElSymmetricCryptoError("Internal exception");
						}
					}
					else if (psc.Padding == TSBSymmetricCipherPadding.cpPKCS5)
					{
						Result = tmp;
					}
					else if (psc.Padding == TSBSymmetricCipherPadding.cpANSIX923)
					{
						Result = tmp;
					}
					else if (psc.Padding == TSBSymmetricCipherPadding.cpNone)
					{
						Result = tmp;
					}
					else
					{
						throw new EElSymmetricCryptoError("Internal exception");
					}
				}
			}
			finally
			{
				// Converts the binary estimate to Base64 length, rounding up to whole 4-character
				// groups: 32 bytes give (32+2)/3*4 = 44 characters.
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					Result = (Result + 2) / 3 * 4;
				}
			}

			return Result;
		}

		/// <summary>
		/// Shared defaults applied at the end of every non-throwing constructor: PKCS5 padding,
		/// big-endian CTR counter and binary input and output.
		/// </summary>
		protected internal virtual void Init()
		{
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FCTRLittleEndian = false;
			FInputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
			FOutputEncoding = TSBSymmetricCryptoEncoding.skeBinary;
		}

		/// <summary>
		/// Chooses the provider in this order. An explicit FCryptoProvider comes first. With a
		/// manager, the key material's provider is used if the manager allows it, otherwise the
		/// manager's default. Without a manager, the key material's provider is used, otherwise the
		/// global default manager's default provider.
		/// </summary>
		protected internal virtual SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider Result;
			if (FCryptoProvider != null)
			{
				Result = FCryptoProvider;
			}
			else
			{
				if (FCryptoProviderManager != null)
				{
					if (FKeyMaterial != null && FKeyMaterial.FProvider != null && FCryptoProviderManager.IsProviderAllowed(FKeyMaterial.FProvider))
					{
						Result = FKeyMaterial.FProvider;
					}
					else
					{
						Result = FCryptoProviderManager.DefaultCryptoProvider;
					}
				}
				else if (FKeyMaterial != null ? FKeyMaterial.FProvider != null : false)
				{
					Result = FKeyMaterial.FProvider;
				}
				else
				{
					Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
				}
			}
			return Result;
		}

		/// <summary>
		/// The parameterless constructor always throws; MetaClass.@new() reaches this as well.
		/// </summary>
		public TElSymmetricCrypto()
		{
			throw new EElSymmetricCryptoError("This constructor is pure virtual, please use another one");
		}

		/// <summary>
		/// The provider is resolved before the other fields are set. FKeyMaterial is still null, so
		/// only FCryptoProvider or the global default can answer the support check, and an
		/// unsupported id throws before any state is stored.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProvider = CryptoProvider;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", (object)AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = 32767;

			FMode = Mode;
			// Empty OID marks this instance as selected by numeric id for the Initialize methods.
			FAlgOID = SBUtils.__Global.EmptyArray();
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// Same as the numeric-id constructor, but the OID drives support checks and
		/// initialization, and FAlgID is set to the 32767 marker.
		/// </summary>
		public TElSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProvider = CryptoProvider;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", (object)SBStrUtils.__Global.OIDToStr(AlgOID)));
			}
			FContext = null;
			FAlgID = 32767;
			FMACAlgorithm = 32767;
			FMode = Mode;
			FAlgOID = AlgOID;
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// No algorithm is given here. If IsStreamCipher reports a stream cipher, the mode is
		/// forced to cmDefault; otherwise cmDefault is turned into CBC and other modes are kept.
		/// </summary>
		public TElSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			TElSymmetricCrypto psc = this;
			FCryptoProvider = CryptoProvider;
			if (psc.IsStreamCipher)
			{
				FMode = TSBSymmetricCryptoMode.cmDefault;
			}
			else
			{
				if (Mode == TSBSymmetricCryptoMode.cmDefault)
				{
					Mode = TSBSymmetricCryptoMode.cmCBC;
				}
				FMode = Mode;
			}
			FContext = null;
			FKeyMaterial = null;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FMACAlgorithm = 32767;
			FAlgID = 32767;
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// Like the numeric-id constructor, but the manager is stored before the support check, so
		/// the check runs against the manager's provider when no explicit provider is given.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", (object)AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = 32767;
			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// OID variant of the manager-aware constructor; the support check and error message use
		/// the OID.
		/// </summary>
		public TElSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", (object)SBStrUtils.__Global.OIDToStr(AlgOID)));
			}
			FContext = null;
			FAlgID = 32767;
			FMACAlgorithm = 32767;
			FMode = Mode;
			FAlgOID = AlgOID;
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// Manager-aware form of the algorithm-less constructor, with the same stream-cipher and
		/// cmDefault-to-CBC rule.
		/// </summary>
		public TElSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			TElSymmetricCrypto psc = this;
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (psc.IsStreamCipher)
			{
				FMode = TSBSymmetricCryptoMode.cmDefault;
			}
			else
			{
				if (Mode == TSBSymmetricCryptoMode.cmDefault)
				{
					Mode = TSBSymmetricCryptoMode.cmCBC;
				}
				FMode = Mode;
			}
			FContext = null;
			FKeyMaterial = null;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FMACAlgorithm = 32767;
			FAlgID = 32767;
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// Also records a MAC algorithm id, which InitializeEncryption/InitializeDecryption pass to
		/// the provider as SB_CTXPROP_MACALGORITHM.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProvider = CryptoProvider;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", (object)AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = MacAlgID;

			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// Manager-aware variant of the MAC constructor.
		/// </summary>
		public TElSymmetricCrypto(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			if (!GetSuitableCryptoProvider().IsAlgorithmSupported(AlgID, __Global.ConvertSymmetricCryptoMode(Mode)))
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm {0}", (object)AlgID));
			}
			FContext = null;
			FAlgID = AlgID;
			FMACAlgorithm = MacAlgID;
			FMode = Mode;
			FAlgOID = SBUtils.__Global.EmptyArray();
			FNonce = SBUtils.__Global.EmptyArray();
			FTagSize = 16;
			FPayloadSize = 0;
			FAssociatedDataSize = 0;

			Init();
		}

		/// <summary>
		/// Returns the context to its provider only when both the context and its provider are
		/// still alive, then releases the OID and nonce arrays before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			if (SBUtils.__Global.IsAlive(FContext) ? SBUtils.__Global.IsAlive(FContext.CryptoProvider) : false)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			SBUtils.__Global.ReleaseArrays(ref FAlgOID, ref FNonce);
			base.Destroy();
		}

		/// <summary>
		/// Starts a fresh encryption. Any previous context is released first, so re-calling
		/// restarts the cipher state. Key material must be set. The provider parameters are built
		/// from cached fields, with the OID taking precedence over the numeric id. Padding and CTR
		/// byte order are then applied to the new context, and the Base64 states are reset.
		/// </summary>
		public virtual void InitializeEncryption()
		{
			if (FContext != null ? FContext.CryptoProvider != null : false)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			if (FKeyMaterial == null)
			{
				throw new EElSymmetricCryptoError("Key material is not set");
			}
			SBCryptoProv.TElCPParameters Parameters = new SBCryptoProv.TElCPParameters();
			try
			{
				// The four AEAD modes need the nonce and tag size at init time; CCM also needs
				// both lengths before any data is processed.
				if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmOCB || FMode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, FNonce, 0);
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize), 0);
					if (FMode == TSBSymmetricCryptoMode.cmCCM)
					{
						Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedDataSize), 0);
						Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize), 0);
					}
				}
				// Only the RC4 subclass contributes a keystream skip count, and only when it is
				// positive.
				if (((object)this is TElRC4SymmetricCrypto) ? (((object)this as TElRC4SymmetricCrypto).SkipKeystreamBytes > 0) : false)
				{
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBCryptoProvUtils.__Global.GetBufferFromInteger(((object)this as TElRC4SymmetricCrypto).SkipKeystreamBytes), 0);
				}
				if (FMACAlgorithm != 32767)
				{
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM, SBCryptoProvUtils.__Global.GetBufferFromInteger(FMACAlgorithm), 0);
				}
				// A null or empty OID selects the numeric algorithm id path.
				if ((FAlgOID == null ? 0 : FAlgOID.Length) == 0)
				{
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Parameters, null, null);
				}
				else
				{
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Parameters, null, null);
				}
			}
			finally
			{
				// The parameter list is freed whether or not EncryptInit throws.
				object tmpObject0 = Parameters;
				SBUtils.__Global.FreeAndNil(ref tmpObject0);
				Parameters = (SBCryptoProv.TElCPParameters)tmpObject0;
			}
			// These are set after creation because they are context properties rather than init
			// parameters.
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(FCTRLittleEndian));
			// The Base64 contexts are reset on every initialization, so leftover characters from
			// an earlier run are not carried over.
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
		}

		/// <summary>
		/// Decryption counterpart of InitializeEncryption: same release, parameter, padding, CTR
		/// and Base64 steps, but the context is created with DecryptInit.
		/// </summary>
		public virtual void InitializeDecryption()
		{
			if (FContext != null ? FContext.CryptoProvider != null : false)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			if (FKeyMaterial == null)
			{
				throw new EElSymmetricCryptoError("Key material is not set");
			}
			SBCryptoProv.TElCPParameters Parameters = new SBCryptoProv.TElCPParameters();
			try
			{
				if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmOCB || FMode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, FNonce, 0);
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize), 0);
					if (FMode == TSBSymmetricCryptoMode.cmCCM)
					{
						Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedDataSize), 0);
						Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize), 0);
					}
				}
				if (((object)this is TElRC4SymmetricCrypto) ? (((object)this as TElRC4SymmetricCrypto).SkipKeystreamBytes > 0) : false)
				{
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES, SBCryptoProvUtils.__Global.GetBufferFromInteger(((object)this as TElRC4SymmetricCrypto).SkipKeystreamBytes), 0);
				}
				if (FMACAlgorithm != 32767)
				{
					Parameters.Add(SBCryptoProv.__Global.SB_CTXPROP_MACALGORITHM, SBCryptoProvUtils.__Global.GetBufferFromInteger(FMACAlgorithm), 0);
				}
				if ((FAlgOID == null ? 0 : FAlgOID.Length) == 0)
				{
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Parameters, null, null);
				}
				else
				{
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, Parameters, null, null);
				}
			}
			finally
			{
				object tmpObject0 = Parameters;
				SBUtils.__Global.FreeAndNil(ref tmpObject0);
				Parameters = (SBCryptoProv.TElCPParameters)tmpObject0;
			}
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_CTR_LITTLE_ENDIAN, SBCryptoProvUtils.__Global.GetBufferFromBool(FCTRLittleEndian));
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeDecoding(ref FInB64Ctx);
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
		}

		/// <summary>
		/// Encrypts the rest of InStream into OutStream in 16 KiB reads. Each chunk goes through
		/// EncryptUpdate and is written straight out, then FinalizeEncryption writes any tail.
		/// Progress is reported before the loop, after each chunk and at the end; a cancel throws.
		/// </summary>
		public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream)
		{
			TElSymmetricCrypto psc = this;
			int OutBufSize;
			int NumBytesRead;
			long BytesRemainingInStream;
			long Processed;
			byte[] InBuffer = null;
			byte[] OutBuffer = null;
			try
			{
				BytesRemainingInStream = SBStreams.__Global.StreamBytesRemaining(InStream);
				Processed = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// With Base64 on either side the output buffer is sized by EstimatedOutputSize
					// for a full 16384-byte chunk, which covers padding and 4/3 expansion.
					OutBufSize = psc.EstimatedOutputSize(16384, true);
				}
				else
				{
					OutBufSize = 16384;
				}
				SBUtils.__Global.SetLength(ref InBuffer, 16384);
				SBUtils.__Global.SetLength(ref OutBuffer, OutBufSize);
				InitializeEncryption();
				if (!psc.DoProgress(BytesRemainingInStream + Processed, Processed))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				while (BytesRemainingInStream > 0)
				{
					// Reads never exceed the remaining count, so a stream with extra data past
					// that count is not overread.
					NumBytesRead = SBStreams.__Global.StreamReadAvailable(InStream, InBuffer, 0, (int)SBUtils.__Global.Min(16384, BytesRemainingInStream));
					BytesRemainingInStream -= NumBytesRead;
					int OutSize = OutBufSize;
					EncryptUpdate(InBuffer, 0, NumBytesRead, ref OutBuffer, 0, ref OutSize);
					SBStreams.__Global.StreamWrite(OutStream, OutBuffer, 0, OutSize);
					Processed += NumBytesRead;
					if (!psc.DoProgress(BytesRemainingInStream + Processed, Processed))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
				// The finalize call gets the whole output buffer, since earlier chunks were
				// already written out.
				int OutSize_1 = OutBufSize;
				FinalizeEncryption(ref OutBuffer, 0, ref OutSize_1);
				if (OutSize_1 > 0)
				{
					SBStreams.__Global.StreamWrite(OutStream, OutBuffer, 0, OutSize_1);
				}
				// The final report passes Processed as both total and current.
				if (!psc.DoProgress(Processed, Processed))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			finally
			{
				InBuffer = null;
				OutBuffer = null;
			}
		}

		/// <summary>
		/// One-shot encryption of a buffer region. An OutSize of 0 returns the estimated size
		/// without encrypting; a smaller non-zero OutSize throws. Otherwise the data is encrypted
		/// in 64 KiB steps, finalized after the last written byte, and OutSize becomes the total
		/// bytes written from OutIndex.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TElSymmetricCrypto psc = this;
			int EstOutSize = psc.EstimatedOutputSize(InSize, true);
			if (OutSize == 0)
			{
				OutSize = EstOutSize;
				return;
			}
			if (OutSize < EstOutSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			InitializeEncryption();
			int NumBytesToProcess;
			int NumBytesProcessed;
			int CurrInBufferOffset = InIndex;
			int CurrOutBufferOffset = OutIndex;
			int NumFullSize = InSize;
			while (InSize > 0)
			{
				// Each step is given the remaining output space and advances both offsets by what
				// it actually produced.
				NumBytesToProcess = (int)SBUtils.__Global.Min(65536, InSize);
				NumBytesProcessed = OutSize;
				EncryptUpdate(InBuffer, CurrInBufferOffset, NumBytesToProcess, ref OutBuffer, CurrOutBufferOffset, ref NumBytesProcessed);
				CurrInBufferOffset += NumBytesToProcess;
				CurrOutBufferOffset += NumBytesProcessed;
				InSize -= NumBytesToProcess;
				OutSize -= NumBytesProcessed;
				if (!psc.DoProgress(NumFullSize, NumFullSize - InSize))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// On return OutSize holds only the finalize output, which is then folded into the
			// running offset and turned into the overall length.
			FinalizeEncryption(ref OutBuffer, CurrOutBufferOffset, ref OutSize);
			CurrOutBufferOffset += OutSize;
			OutSize = CurrOutBufferOffset - OutIndex;
		}

		/// <summary>
		/// Static one-shot helpers that go through EncryptBuffer with the base MetaClass.
		/// </summary>
		public static byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
		{
			byte[] Result = EncryptBuffer(TElSymmetricCrypto.MetaClass.Instance, AlgID, Key, IV, Mode, Buffer);
			return Result;
		}

		public static byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
		{
			byte[] Result = EncryptBuffer(TElSymmetricCrypto.MetaClass.Instance, AlgID, Key, IV, Mode, Buffer, Offset, Count);
			return Result;
		}

		/// <summary>
		/// Streaming decryption. InCount = 0 decrypts everything left in InStream; a positive
		/// InCount limits the input to that many bytes, or less if the stream is shorter. Chunking,
		/// progress and finalization follow the stream Encrypt method.
		/// </summary>
		public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int InCount = 0)
		{
			TElSymmetricCrypto psc = this;
			int OutBufSize;
			int NumBytesRead;
			long BytesRemainingInStream;
			long Processed;
			byte[] InBuffer = null;
			byte[] OutBuffer = null;
			try
			{
				if (InCount == 0)
				{
					BytesRemainingInStream = SBStreams.__Global.StreamBytesRemaining(InStream);
				}
				else
				{
					BytesRemainingInStream = SBUtils.__Global.Min(InCount, SBStreams.__Global.StreamBytesRemaining(InStream));
				}
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					OutBufSize = psc.EstimatedOutputSize(16384, false);
				}
				else
				{
					OutBufSize = 16384;
				}
				SBUtils.__Global.SetLength(ref InBuffer, 16384);
				SBUtils.__Global.SetLength(ref OutBuffer, OutBufSize);
				Processed = 0;
				InitializeDecryption();
				if (!psc.DoProgress(BytesRemainingInStream + Processed, Processed))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
				while (BytesRemainingInStream > 0)
				{
					NumBytesRead = SBStreams.__Global.StreamReadAvailable(InStream, InBuffer, 0, (int)SBUtils.__Global.Min(16384, BytesRemainingInStream));
					BytesRemainingInStream -= NumBytesRead;
					int OutSize = OutBufSize;
					DecryptUpdate(InBuffer, 0, NumBytesRead, ref OutBuffer, 0, ref OutSize);
					SBStreams.__Global.StreamWrite(OutStream, OutBuffer, 0, OutSize);
					Processed += NumBytesRead;
					if (!psc.DoProgress(BytesRemainingInStream + Processed, Processed))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
				int OutSize_1 = OutBufSize;
				FinalizeDecryption(ref OutBuffer, 0, ref OutSize_1);
				if (OutSize_1 > 0)
				{
					SBStreams.__Global.StreamWrite(OutStream, OutBuffer, 0, OutSize_1);
				}
				if (!psc.DoProgress(Processed, Processed))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			finally
			{
				InBuffer = null;
				OutBuffer = null;
			}
		}

		/// <summary>
		/// One-shot decryption of a buffer region with the same size-query rule as Encrypt. The
		/// whole input goes through a single DecryptUpdate. FinalizeDecryption is then given the
		/// remaining space after the produced bytes, and OutSize becomes the sum of both parts.
		/// </summary>
		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TElSymmetricCrypto psc = this;
			int EstOutSize = psc.EstimatedOutputSize(InSize, false);
			if (OutSize == 0)
			{
				OutSize = EstOutSize;
				return;
			}
			if (OutSize < EstOutSize)
				throw new EElSymmetricCryptoError("Output buffer too small");
			InitializeDecryption();
			int ActualOutSize = OutSize;
			DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref ActualOutSize);
			OutSize -= ActualOutSize;
			FinalizeDecryption(ref OutBuffer, OutIndex + ActualOutSize, ref OutSize);
			OutSize += ActualOutSize;
		}

		/// <summary>
		/// Static one-shot decryption helpers routed through DecryptBuffer with the base MetaClass.
		/// </summary>
		public static byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
		{
			byte[] Result = DecryptBuffer(TElSymmetricCrypto.MetaClass.Instance, AlgID, Key, IV, Mode, Buffer);
			return Result;
		}

		public static byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
		{
			byte[] Result = DecryptBuffer(TElSymmetricCrypto.MetaClass.Instance, AlgID, Key, IV, Mode, Buffer, Offset, Count);
			return Result;
		}

		/// <summary>
		/// Feeds one chunk to the cipher. With binary on both sides it passes straight to the
		/// provider. With Base64 on either side it decodes input into B1 if needed, encrypts into
		/// the staging buffer B2, then encodes into OutBuffer or copies the bytes there. OutSize
		/// returns the bytes written.
		/// </summary>
		public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TElSymmetricCrypto psc = this;
			byte[] B1 = null;
			byte[] B2 = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				// While the context flags associated data in CCM or GCM, the bytes go to the
				// provider unencoded and undecoded, so AAD fed by EncryptAEAD is never treated as
				// Base64.
				if ((FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM) && psc.AssociatedData)
				{
					GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
					return;
				}
				int RequiredSize = psc.EstimatedOutputSize(InSize, true);
				// A null buffer or zero OutSize asks only for the required size.
				if (OutBuffer == null || OutSize == 0)
				{
					OutSize = RequiredSize;
					return;
				}
				if (OutSize < RequiredSize)
				{
					throw new EElSymmetricCryptoError("Output buffer too small");
				}
				int iOutSize = OutSize;
				SBUtils.__Global.SetLength(ref B2, iOutSize);
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// The first B64Decode call starts with an output size of 0 to learn the
					// decoded length. B1 is then sized and the call is repeated to decode for
					// real; a failed second decode throws.
					OutSize = 0;
					SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref B1, 0, ref OutSize);
					SBUtils.__Global.SetLength(ref B1, OutSize);
					if (OutSize > 0 && !SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref B1, 0, ref OutSize))
						throw new EElSymmetricCryptoError("Invalid Base64 encoding");
					GetSuitableCryptoProvider().EncryptUpdate(FContext, B1, 0, OutSize, ref B2, 0, ref iOutSize, null, null, null);
				}
				else
				{
					GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref B2, 0, ref iOutSize, null, null, null);
				}
				// B2 holds iOutSize cipher bytes. They are either Base64-encoded into the caller's
				// buffer, which updates OutSize, or copied verbatim.
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, B2, 0, iOutSize, ref OutBuffer, OutIndex, ref OutSize);
				}
				else
				{
					OutSize = iOutSize;
					SBBufferUtils.__Global.SBMove(B2, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
				GetSuitableCryptoProvider().EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
		}

		/// <summary>
		/// Flushes the cipher. With binary on both sides the provider's EncryptFinal writes
		/// directly. Otherwise leftover Base64 input is decoded and encrypted first, EncryptFinal
		/// appends its bytes after that in B2, and the combined bytes are encoded, with the encoder
		/// finalized, or copied into OutBuffer.
		/// </summary>
		public virtual void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] B1 = null;
			byte[] B2 = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				int RequiredSize;
				int AppendedBytes = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// With B1 null and a count of 0, this call only reports how many decoded bytes
					// are still pending.
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref B1, 0, ref AppendedBytes);
				}
				// Size query: pending decoded bytes and EncryptFinal are asked for their sizes
				// using zero-length buffers. Base64 output then adds 4/3 growth, one extra group
				// of 4 if the encoder holds tail bytes, and the EOL size if a trailing EOL is
				// configured.
				if (OutBuffer == null || OutSize == 0)
				{
					int tSize = 0;
					if (AppendedBytes > 0)
					{
						GetSuitableCryptoProvider().EncryptUpdate(FContext, B1, 0, AppendedBytes, ref B2, 0, ref tSize, null, null, null);
					}
					RequiredSize = 0;
					GetSuitableCryptoProvider().EncryptFinal(FContext, ref B2, 0, ref RequiredSize, null, null, null);
					RequiredSize += tSize;
					if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
					{
						RequiredSize = (RequiredSize + 2) / 3 * 4;
						if (FOutB64Ctx.TailBytes > 0)
						{
							RequiredSize += 4;
						}
						if (FOutB64Ctx.TrailingEol)
						{
							RequiredSize += FOutB64Ctx.EOLSize;
						}
					}
					OutSize = RequiredSize;
					return;
				}
				int B2Size = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// Second finalize call, now with B1 sized to receive the pending bytes; a
					// false result means malformed Base64.
					SBUtils.__Global.SetLength(ref B1, AppendedBytes);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref B1, 0, ref AppendedBytes))
					{
						throw new EElSymmetricCryptoError("Invalid Base64 encoding");
					}
					if (AppendedBytes > 0)
					{
						B2Size = OutSize;
						SBUtils.__Global.SetLength(ref B2, B2Size);
						GetSuitableCryptoProvider().EncryptUpdate(FContext, B1, 0, AppendedBytes, ref B2, 0, ref B2Size, null, null, null);
					}
				}
				RequiredSize = OutSize;
				SBUtils.__Global.SetLength(ref B2, RequiredSize);
				// EncryptFinal writes after the B2Size bytes already produced, so B2 holds B2Size
				// + RequiredSize bytes in order.
				GetSuitableCryptoProvider().EncryptFinal(FContext, ref B2, B2Size, ref RequiredSize, null, null, null);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					AppendedBytes = OutSize;
					// First encodes the collected bytes, then gives the remaining space to
					// B64FinalizeEncoding for the encoder's tail, and adds both counts into
					// OutSize.
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, B2, 0, B2Size + RequiredSize, ref OutBuffer, OutIndex, ref AppendedBytes);
					OutSize -= AppendedBytes;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref OutBuffer, OutIndex + AppendedBytes, ref OutSize);
					OutSize += AppendedBytes;
				}
				else
				{
					OutSize = B2Size + RequiredSize;
					SBBufferUtils.__Global.SBMove(B2, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
				GetSuitableCryptoProvider().EncryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
		}

		/// <summary>
		/// One-shot AEAD encryption for CCM, GCM, OCB and ChaCha20-Poly1305; other modes throw.
		/// Output is ciphertext plus tag. An OutSize of 0 returns the size. For CCM the lengths are
		/// stored before the context is created. Associated data is then fed in 64 KiB steps, the
		/// flag is cleared, and the payload follows in 64 KiB steps before finalization.
		/// </summary>
		public virtual void EncryptAEAD(byte[] AssociatedData, int ADataIndex, int ADataSize, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TElSymmetricCrypto psc = this;
			int NumBytesToProcess;
			int NumBytesProcessed;
			int CurrInBufferOffset;
			int CurrOutBufferOffset;
			int RequiredSize;
			int NumFullSize;
			byte[] Buf = null;
			if (!(FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmOCB || FMode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305))
			{
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBinary)
				{
					// Binary input, e.g. 100 plaintext bytes with a 16-byte tag, needs 116 bytes;
					// with Base64 output that becomes (116+2)/3*4 = 156 characters.
					RequiredSize = InSize + FTagSize;
				}
				else
				{
					RequiredSize = (InSize + 3) * 3 / 4 + FTagSize;
				}
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					RequiredSize = (RequiredSize + 2) / 3 * 4;
				}
			}
			else
			{
				RequiredSize = InSize + FTagSize;
			}
			if (OutSize == 0)
			{
				OutSize = RequiredSize;
				return;
			}
			if (OutSize < RequiredSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			// CCM needs both lengths in the context parameters, so they are set through the
			// properties before InitializeEncryption reads the cached fields.
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				psc.AssociatedDataSize = ADataSize;
				psc.PayloadSize = InSize;
			}
			InitializeEncryption();
			NumFullSize = ADataSize + InSize;
			if (ADataSize > 0)
			{
				// Associated data produces no ciphertext, so a one-byte scratch buffer absorbs the
				// update output and is discarded.
				SBUtils.__Global.SetLength(ref Buf, 1);
				NumBytesProcessed = 1;
				CurrInBufferOffset = ADataIndex;
				CurrOutBufferOffset = 0;
				while (ADataSize > 0)
				{
					NumBytesToProcess = (int)SBUtils.__Global.Min(65536, ADataSize);
					psc.EncryptUpdate(AssociatedData, CurrInBufferOffset, NumBytesToProcess, ref Buf, CurrOutBufferOffset, ref NumBytesProcessed);
					CurrInBufferOffset += NumBytesToProcess;
					ADataSize -= NumBytesToProcess;
					if (!psc.DoProgress(NumFullSize, NumFullSize - ADataSize))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
			}
			// Later updates are treated as payload rather than associated data.
			psc.AssociatedData = false;
			CurrInBufferOffset = InIndex;
			CurrOutBufferOffset = OutIndex;
			while (InSize > 0)
			{
				NumBytesToProcess = (int)SBUtils.__Global.Min(65536, InSize);
				NumBytesProcessed = OutSize;
				psc.EncryptUpdate(InBuffer, CurrInBufferOffset, NumBytesToProcess, ref OutBuffer, CurrOutBufferOffset, ref NumBytesProcessed);
				CurrInBufferOffset += NumBytesToProcess;
				CurrOutBufferOffset += NumBytesProcessed;
				InSize -= NumBytesToProcess;
				OutSize -= NumBytesProcessed;
				if (!psc.DoProgress(NumFullSize, NumFullSize - InSize))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			FinalizeEncryption(ref OutBuffer, CurrOutBufferOffset, ref OutSize);
			CurrOutBufferOffset += OutSize;
			OutSize = CurrOutBufferOffset - OutIndex;
		}

		/// <summary>
		/// AEAD decryption counterpart of EncryptAEAD. Input is ciphertext followed by the tag, and
		/// the expected output size is the input minus FTagSize, clamped to zero. Associated data
		/// and payload are fed in 64 KiB chunks. A finalize that reports -1 means the tag did not
		/// verify and raises an error.
		/// </summary>
		public virtual void DecryptAEAD(byte[] AssociatedData, int ADataIndex, int ADataSize, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TElSymmetricCrypto psc = this;
			int NumBytesToProcess;
			int NumBytesProcessed;
			int CurrInBufferOffset;
			int CurrOutBufferOffset;
			int RequiredSize;
			int NumFullSize;
			byte[] Buf = null;
			if (!(FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmOCB || FMode == TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305))
			{
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
			}
			if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBinary)
				{
					// E.g. 116 input bytes with a 16-byte tag leave 100 plaintext bytes; inputs
					// shorter than the tag are clamped to 0 below.
					RequiredSize = InSize - FTagSize;
				}
				else
				{
					RequiredSize = InSize * 3 / 4 - FTagSize;
				}
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					RequiredSize = (RequiredSize + 2) / 3 * 4;
				}
			}
			else
			{
				RequiredSize = InSize - FTagSize;
			}
			if (RequiredSize < 0)
			{
				RequiredSize = 0;
			}
			if (OutSize == 0)
			{
				OutSize = RequiredSize;
				return;
			}
			if (OutSize < RequiredSize)
			{
				throw new EElSymmetricCryptoError("Output buffer too small");
			}
			// CCM needs the associated data length and the plaintext length before initialization.
			// On the binary path the plaintext length is derived as input minus tag.
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				psc.AssociatedDataSize = ADataSize;
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					if (psc.PayloadSize < 0)
					{
						psc.PayloadSize = RequiredSize;
					}
				}
				else
				{
					psc.PayloadSize = InSize - psc.TagSize;
				}
			}
			InitializeDecryption();
			NumFullSize = ADataSize + InSize;
			if (ADataSize > 0)
			{
				// As in EncryptAEAD, decrypted output for associated data goes into a discarded
				// one-byte buffer.
				SBUtils.__Global.SetLength(ref Buf, 1);
				NumBytesProcessed = 1;
				CurrInBufferOffset = ADataIndex;
				CurrOutBufferOffset = 0;
				while (ADataSize > 0)
				{
					NumBytesToProcess = (int)SBUtils.__Global.Min(65536, ADataSize);
					psc.DecryptUpdate(AssociatedData, CurrInBufferOffset, NumBytesToProcess, ref Buf, CurrOutBufferOffset, ref NumBytesProcessed);
					CurrInBufferOffset += NumBytesToProcess;
					ADataSize -= NumBytesToProcess;
					if (!psc.DoProgress(NumFullSize, NumFullSize - ADataSize))
					{
						throw new EElSymmetricCryptoError("Operation interrupted by user");
					}
				}
			}
			psc.AssociatedData = false;
			CurrInBufferOffset = InIndex;
			CurrOutBufferOffset = OutIndex;
			while (InSize > 0)
			{
				NumBytesToProcess = (int)SBUtils.__Global.Min(65536, InSize);
				NumBytesProcessed = OutSize;
				psc.DecryptUpdate(InBuffer, CurrInBufferOffset, NumBytesToProcess, ref OutBuffer, CurrOutBufferOffset, ref NumBytesProcessed);
				CurrInBufferOffset += NumBytesToProcess;
				CurrOutBufferOffset += NumBytesProcessed;
				InSize -= NumBytesToProcess;
				OutSize -= NumBytesProcessed;
				if (!psc.DoProgress(NumFullSize, NumFullSize - InSize))
				{
					throw new EElSymmetricCryptoError("Operation interrupted by user");
				}
			}
			// A zero remaining size would make the Base64 path of FinalizeDecryption treat the
			// call as a size query, so at least 1 is passed.
			if (OutSize == 0)
			{
				OutSize = 1;
			}
			FinalizeDecryption(ref OutBuffer, CurrOutBufferOffset, ref OutSize);
			// A -1 from FinalizeDecryption is taken as failed authentication; no output length is
			// computed in that case.
			if (OutSize == -1)
			{
				throw new EElSymmetricCryptoError("Data authentication failed. Encrypted data may have been corrupted or altered.");
			}
			CurrOutBufferOffset += OutSize;
			OutSize = CurrOutBufferOffset - OutIndex;
		}

		/// <summary>
		/// Decryption counterpart of EncryptUpdate. CCM/GCM associated data bypasses encoding.
		/// Otherwise the needed output size is estimated through a zero-size provider call, with
		/// Base64 growth applied when the output is encoded. Input is then decoded into B1 if
		/// needed, decrypted into B2, and encoded or copied into OutBuffer.
		/// </summary>
		public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			TElSymmetricCrypto psc = this;
			byte[] B1 = null;
			byte[] B2 = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				int RequiredSize;
				if ((FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM) && psc.AssociatedData)
				{
					GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
					return;
				}
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					// Same decoded-length bound as EstimatedOutputSize, e.g. 100 characters give
					// 77 bytes.
					RequiredSize = (InSize + 3) * 3 / 4;
				}
				else
				{
					RequiredSize = InSize;
				}
				int ASize = 0;
				GetSuitableCryptoProvider().DecryptUpdate(FContext, B1, 0, RequiredSize, ref B2, 0, ref ASize, null, null, null);
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					ASize = (ASize + 2) / 3 * 4;
				}
				// A null buffer or zero OutSize returns the estimate without decrypting.
				if (OutBuffer == null || OutSize == 0)
				{
					OutSize = ASize;
					return;
				}
				if (OutSize < ASize)
					throw new EElSymmetricCryptoError("Output buffer too small");

				// The staging buffer takes the full caller-supplied space, not only the estimate.
				ASize = OutSize;
				SBUtils.__Global.SetLength(ref B2, ASize);
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					OutSize = 0;
					SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref B1, 0, ref OutSize);
					SBUtils.__Global.SetLength(ref B1, OutSize);
					if (OutSize > 0 && !SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref B1, 0, ref OutSize))
						throw new EElSymmetricCryptoError("Invalid Base64 encoding");
					GetSuitableCryptoProvider().DecryptUpdate(FContext, B1, 0, OutSize, ref B2, 0, ref ASize, null, null, null);
				}
				else
				{
					GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref B2, 0, ref ASize, null, null, null);
				}
				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, B2, 0, ASize, ref OutBuffer, OutIndex, ref OutSize);
				}
				else
				{
					OutSize = ASize;
					SBBufferUtils.__Global.SBMove(B2, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
				GetSuitableCryptoProvider().DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
		}

		/// <summary>
		/// Decrypts through the Win32 CryptDecrypt call on the key material's native handle. That
		/// call works in place, so InBuffer is pinned while it runs and its decrypted bytes are
		/// copied to OutBuffer. OutSize is set to the length CryptDecrypt reports. A zero return
		/// throws with the last Win32 error code.
		/// </summary>
		public void DecryptUpdateWin32(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			uint dwSwapSize = (uint)InSize;
			GCHandle GC_InBuffer = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
			uint Tmp;
			try
			{
				Tmp = SBWinCrypt.__Global.CryptDecrypt(FKeyMaterial.FWin32Handle, 0, 0, 0, Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InIndex), ref dwSwapSize);
			}
			finally
			{
				GC_InBuffer.Free();
			}
			if (Tmp != 0)
			{
				SBBufferUtils.__Global.SBMove(InBuffer, InIndex, OutBuffer, OutIndex, (int)(dwSwapSize));
				OutSize = (int)(dwSwapSize);
			}
			else
				throw new EElSymmetricCryptoError(string.Format("Crypto provider error {0}", (object)Marshal.GetLastWin32Error()));
		}

		/// <summary>
		/// Flushes decryption with the same structure as FinalizeEncryption, using DecryptUpdate
		/// for pending Base64 input and DecryptFinal for the cipher tail. The binary path hands
		/// OutBuffer straight to the provider.
		/// </summary>
		public virtual void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] B1 = null;
			byte[] B2 = null;
			if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64 || FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
			{
				int RequiredSize;
				int AppendedBytes = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref B1, 0, ref AppendedBytes);
				}
				if (OutBuffer == null || OutSize == 0)
				{
					int ASize = 0;
					if (AppendedBytes > 0)
						if (FMode == TSBSymmetricCryptoMode.cmCCM || FMode == TSBSymmetricCryptoMode.cmGCM)
							ASize = 3; // data will be buffered for authentication, no need to decrypt it here
						else
							GetSuitableCryptoProvider().DecryptUpdate(FContext, B1, 0, AppendedBytes, ref B2, 0, ref ASize, null, null, null);

					RequiredSize = 0;
					// In the size query, CTR and CFB8 are not asked for a final block size, so
					// only pending decoded input counts.
					if (FMode != TSBSymmetricCryptoMode.cmCTR && FMode != TSBSymmetricCryptoMode.cmCFB8)
					{
						GetSuitableCryptoProvider().DecryptFinal(FContext, ref B2, 0, ref RequiredSize, null, null, null);
					}

					RequiredSize += ASize;
					if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
					{
						RequiredSize = (RequiredSize + 2) / 3 * 4;
						if (FOutB64Ctx.TailBytes > 0)
						{
							RequiredSize += 4;
						}
						if (FOutB64Ctx.TrailingEol)
						{
							RequiredSize += FOutB64Ctx.EOLSize;
						}
					}
					OutSize = RequiredSize;
					return;
				}
				int B2Size = 0;
				if (FInputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBUtils.__Global.SetLength(ref B1, AppendedBytes);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref B1, 0, ref AppendedBytes))
					{
						throw new EElSymmetricCryptoError("Invalid Base64 encoding");
					}
					if (AppendedBytes > 0)
					{
						B2Size = OutSize;
						SBUtils.__Global.SetLength(ref B2, B2Size);
						GetSuitableCryptoProvider().DecryptUpdate(FContext, B1, 0, AppendedBytes, ref B2, 0, ref B2Size, null, null, null);
					}
				}
				RequiredSize = OutSize;
				SBUtils.__Global.SetLength(ref B2, RequiredSize);

				// The provider appends the final bytes after the B2Size bytes produced from
				// pending input.
				GetSuitableCryptoProvider().DecryptFinal(FContext, ref B2, B2Size, ref RequiredSize, null, null, null);

				if (FOutputEncoding == TSBSymmetricCryptoEncoding.skeBase64)
				{
					AppendedBytes = OutSize;
					// Encodes the collected plaintext, then lets the encoder flush its tail into
					// the remaining space, and adds both lengths into OutSize.
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, B2, 0, B2Size + RequiredSize, ref OutBuffer, OutIndex, ref AppendedBytes);
					OutSize -= AppendedBytes;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref OutBuffer, OutIndex + AppendedBytes, ref OutSize);
					OutSize += AppendedBytes;
				}
				else
				{
					OutSize = B2Size + RequiredSize;
					SBBufferUtils.__Global.SBMove(B2, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
				GetSuitableCryptoProvider().DecryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize, null, null, null);
		}

		/// <summary>
		/// Numeric algorithm id, which is 32767 for instances built from an OID or without an
		/// algorithm.
		/// </summary>
		public int AlgID
		{
			get
			{
				return FAlgID;
			}
		}

		public int MACAlgorithm
		{
			get
			{
				return FMACAlgorithm;
			}
		}

		/// <summary>
		/// Setting this goes through the virtual SetKeyMaterial, so subclasses can react to a new
		/// key.
		/// </summary>
		public TElSymmetricKeyMaterial KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
			set
			{
				SetKeyMaterial(value);
			}
		}

		/// <summary>
		/// The remaining configuration properties forward to the Get/Set helpers above, so their
		/// values come from the live context after initialization and from cached fields before it.
		/// </summary>
		public TSBSymmetricCryptoMode Mode
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetMode();
			}
		}

		public int BlockSize
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetBlockSize();
			}
		}

		public int KeySize
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetKeySize();
			}
		}

		public TSBSymmetricCipherPadding Padding
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetPadding();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetPadding(value);
			}
		}

		public bool CTRLittleEndian
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetCTRLittleEndian();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetCTRLittleEndian(value);
			}
		}

		public byte[] Nonce
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetNonce();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetNonce(value);
			}
		}

		public int TagSize
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetTagSize();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetTagSize(value);
			}
		}

		public int AssociatedDataSize
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetAssociatedDataSize();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetAssociatedDataSize(value);
			}
		}

		public int PayloadSize
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetPayloadSize();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetPayloadSize(value);
			}
		}

		public bool AssociatedData
		{
			get
			{
				TElSymmetricCrypto psc = this;
				return psc.GetAssociatedData();
			}
			set
			{
				TElSymmetricCrypto psc = this;
				psc.SetAssociatedData(value);
			}
		}

		/// <summary>
		/// May query the provider when no context exists yet.
		/// </summary>
		public bool IsStreamCipher
		{
			get
			{
				return GetNetIsStreamCipher();
			}
		}

		/// <summary>
		/// Changing the provider affects only contexts created by later Initialize calls.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				FCryptoProvider = value;
			}
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		/// <summary>
		/// Encodings are read by the update and finalize methods and by the Initialize methods.
		/// Changing them between Initialize and finalize mixes paths, so set them before
		/// initializing.
		/// </summary>
		public TSBSymmetricCryptoEncoding InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				FInputEncoding = value;
			}
		}

		public TSBSymmetricCryptoEncoding OutputEncoding
		{
			get
			{
				return FOutputEncoding;
			}
			set
			{
				FOutputEncoding = value;
			}
		}

		/// <summary>
		/// Handlers are combined into one multicast delegate; DoProgress calls them all with a
		/// shared Cancel flag.
		/// </summary>
		public event SBTypes.TSBProgressEvent OnProgress
		{
			add
			{
				this.FOnProgress = (System.Delegate.Combine(this.FOnProgress, value) as TSBProgressEvent);
			}
			remove
			{
				this.FOnProgress = (System.Delegate.Remove(this.FOnProgress, value) as TSBProgressEvent);
			}
		}

		/// <summary>
		/// Returns the base MetaClass singleton; subclasses can override to expose their own.
		/// </summary>
		public virtual TElSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElSymmetricCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Checks support for mode 0. An explicit provider answers if given; otherwise the global
		/// default manager answers.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass Meta, int AlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			bool Result;
			if (CryptoProvider == null)
			{
				Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID, 0);
			}
			else
			{
				Result = CryptoProvider.IsAlgorithmSupported(AlgID, 0);
			}
			return Result;
		}

		protected internal static bool CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass Meta, byte[] AlgOID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			bool Result;
			if (CryptoProvider == null)
			{
				Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
			}
			else
			{
				Result = CryptoProvider.IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
			}
			return Result;
		}

		/// <summary>
		/// Precedence is explicit provider, then the given manager, then the global default
		/// manager.
		/// </summary>
		protected internal static bool CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass Meta, int AlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			bool Result;
			if (CryptoProvider == null)
			{
				if (Manager != null)
				{
					Result = Manager.IsAlgorithmSupported(AlgID, 0);
				}
				else
				{
					Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgID, 0);
				}
			}
			else
			{
				Result = CryptoProvider.IsAlgorithmSupported(AlgID, 0);
			}
			return Result;
		}

		protected internal static bool CheckAlgorithmSupported(TElSymmetricCrypto.MetaClass Meta, byte[] AlgOID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			bool Result;
			if (CryptoProvider == null)
			{
				if (Manager != null)
				{
					Result = Manager.IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
				}
				else
				{
					Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
				}
			}
			else
			{
				Result = CryptoProvider.IsAlgorithmSupported(AlgOID, SBUtils.__Global.EmptyArray(), 0);
			}
			return Result;
		}

		/// <summary>
		/// Picks a provider for the algorithm through the default manager when none is given. Both
		/// lengths are then read from that provider's properties for mode 0: the default key size
		/// and the block size.
		/// </summary>
		protected internal static void ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
			{
				CryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(AlgID, 0);
			}
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
		}

		protected internal static void ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider == null)
			{
				CryptoProvider = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider4(OID, SBUtils.__Global.EmptyArray(), 0);
			}
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
		}

		/// <summary>
		/// Like the overload above, but the given manager, or the default manager when null,
		/// selects the provider.
		/// </summary>
		protected internal static void ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
				{
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				}
				CryptoProvider = Manager.GetSuitableProvider3(AlgID, 0);
			}
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(AlgID, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
		}

		protected internal static void ReadDefaultKeyAndBlockLengths(TElSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			if (CryptoProvider == null)
			{
				if (Manager == null)
				{
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				}
				CryptoProvider = Manager.GetSuitableProvider4(OID, SBUtils.__Global.EmptyArray(), 0);
			}
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE), 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(CryptoProvider.GetAlgorithmProperty(OID, SBUtils.__Global.EmptyArray(), 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE), 0);
		}

		/// <summary>
		/// Encrypts the whole buffer, treating a null buffer as zero bytes, via the offset/count
		/// overload on the base MetaClass.
		/// </summary>
		public static byte[] EncryptBuffer(TElSymmetricCrypto.MetaClass Meta, int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
		{
			int Count = Buffer != null ? Buffer.Length : 0;
			byte[] Result = TElSymmetricCrypto.MetaClass.Instance.Encrypt(AlgID, Key, IV, Mode, Buffer, 0, Count);
			return Result;
		}

		/// <summary>
		/// Builds a cipher from the factory by id and mode, attaches a fresh key material with the
		/// given key and IV, and runs the buffer Encrypt twice. The first call, with Sz = 0, only
		/// sizes the result; the second encrypts, and the array is trimmed to the bytes actually
		/// written. The cipher, material and factory are freed in nested finally blocks.
		/// </summary>
		public static byte[] EncryptBuffer(TElSymmetricCrypto.MetaClass Meta, int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
		{
			byte[] Result = SBUtils.__Global.EmptyArray();
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			try
			{
				TElSymmetricKeyMaterial Material = new TElSymmetricKeyMaterial(null);
				try
				{
					TElSymmetricCrypto Crypto = Factory.CreateInstance(AlgID, Mode);
					try
					{
						Material.Key = Key;
						Material.IV = IV;
						Crypto.KeyMaterial = Material;
						int Sz = 0;
						// With Sz = 0 this call returns the estimate and exits before initializing
						// the cipher.
						Crypto.Encrypt(Buffer, Offset, Count, ref Result, 0, ref Sz);
						SBUtils.__Global.SetLength(ref Result, Sz);
						Crypto.Encrypt(Buffer, Offset, Count, ref Result, 0, ref Sz);
						// Trims the estimate down to the real output length, which can be shorter.
						SBUtils.__Global.SetLength(ref Result, Sz);
					}
					finally
					{
						object tmpObject3 = Crypto;
						SBUtils.__Global.FreeAndNil(ref tmpObject3);
						Crypto = (TElSymmetricCrypto)tmpObject3;
					}
				}
				finally
				{
					object tmpObject4 = Material;
					SBUtils.__Global.FreeAndNil(ref tmpObject4);
					Material = (TElSymmetricKeyMaterial)tmpObject4;
				}
			}
			finally
			{
				object tmpObject5 = Factory;
				SBUtils.__Global.FreeAndNil(ref tmpObject5);
				Factory = (TElSymmetricCryptoFactory)tmpObject5;
			}
			return Result;
		}

		public static byte[] DecryptBuffer(TElSymmetricCrypto.MetaClass Meta, int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
		{
			int Count = Buffer != null ? Buffer.Length : 0;
			byte[] Result = TElSymmetricCrypto.MetaClass.Instance.Decrypt(AlgID, Key, IV, Mode, Buffer, 0, Count);
			return Result;
		}

		/// <summary>
		/// Decryption twin of EncryptBuffer. The final trim matters more here, because padding
		/// removal usually makes the plaintext shorter than the estimate.
		/// </summary>
		public static byte[] DecryptBuffer(TElSymmetricCrypto.MetaClass Meta, int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
		{
			byte[] Result = SBUtils.__Global.EmptyArray();
			TElSymmetricCryptoFactory Factory = new TElSymmetricCryptoFactory();
			try
			{
				TElSymmetricKeyMaterial Material = new TElSymmetricKeyMaterial(null);
				try
				{
					TElSymmetricCrypto Crypto = Factory.CreateInstance(AlgID, Mode);
					try
					{
						Material.Key = Key;
						Material.IV = IV;
						Crypto.KeyMaterial = Material;
						int Sz = 0;
						Crypto.Decrypt(Buffer, Offset, Count, ref Result, 0, ref Sz);
						SBUtils.__Global.SetLength(ref Result, Sz);
						Crypto.Decrypt(Buffer, Offset, Count, ref Result, 0, ref Sz);
						SBUtils.__Global.SetLength(ref Result, Sz);
					}
					finally
					{
						object tmpObject3 = Crypto;
						SBUtils.__Global.FreeAndNil(ref tmpObject3);
						Crypto = (TElSymmetricCrypto)tmpObject3;
					}
				}
				finally
				{
					object tmpObject4 = Material;
					SBUtils.__Global.FreeAndNil(ref tmpObject4);
					Material = (TElSymmetricKeyMaterial)tmpObject4;
				}
			}
			finally
			{
				object tmpObject5 = Factory;
				SBUtils.__Global.FreeAndNil(ref tmpObject5);
				Factory = (TElSymmetricCryptoFactory)tmpObject5;
			}
			return Result;
		}

		/// <summary>
		/// Class-level companion. Instance is created once by the static constructor. Its virtual
		/// members give overridable forms of the static support checks, length lookups,
		/// constructors and one-shot helpers, and it converts implicitly to the System.Type it
		/// describes.
		/// </summary>
		public class MetaClass
		{
			public static readonly TElSymmetricCrypto.MetaClass Instance;

			protected internal MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElSymmetricCrypto.MetaClass();
			}

			public virtual System.Type ActualType()
			{
				return typeof(TElSymmetricCrypto);
			}

			/// <summary>
			/// Lets a MetaClass be used wherever a System.Type is expected, by returning
			/// ActualType.
			/// </summary>
			public static implicit operator System.Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}

			protected internal virtual bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			{
				return CheckAlgorithmSupported(this, AlgID, CryptoProvider);
			}

			protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			{
				return CheckAlgorithmSupported(this, AlgOID, CryptoProvider);
			}

			protected internal virtual bool IsAlgorithmSupported(int AlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return CheckAlgorithmSupported(this, AlgID, Manager, CryptoProvider);
			}

			protected internal virtual bool IsAlgorithmSupported(byte[] AlgOID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return CheckAlgorithmSupported(this, AlgOID, Manager, CryptoProvider);
			}

			protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			{
				ReadDefaultKeyAndBlockLengths(this, AlgID, ref KeyLen, ref BlockLen, CryptoProvider);
			}

			protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			{
				ReadDefaultKeyAndBlockLengths(this, OID, ref KeyLen, ref BlockLen, CryptoProvider);
			}

			protected internal virtual void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				ReadDefaultKeyAndBlockLengths(this, AlgID, ref KeyLen, ref BlockLen, Manager, CryptoProvider);
			}

			protected internal virtual void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				ReadDefaultKeyAndBlockLengths(this, OID, ref KeyLen, ref BlockLen, Manager, CryptoProvider);
			}

			/// <summary>
			/// Goes through the parameterless constructor and therefore always throws.
			/// </summary>
			public virtual object @new()
			{
				return new TElSymmetricCrypto();
			}

			public virtual object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, Mode, CryptoProvider);
			}

			public virtual object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}

			public virtual object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(Mode, CryptoProvider);
			}

			public virtual object @new(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}

			public virtual object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}

			public virtual object @new(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(Mode, Manager, CryptoProvider);
			}

			public virtual object @new(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, MacAlgID, Mode, CryptoProvider);
			}

			public virtual object @new(int AlgID, int MacAlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElSymmetricCrypto(AlgID, MacAlgID, Mode, Manager, CryptoProvider);
			}

			/// <summary>
			/// Instance forms of the one-shot helpers, passing this MetaClass on to
			/// EncryptBuffer/DecryptBuffer.
			/// </summary>
			public virtual byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
			{
				byte[] Result = EncryptBuffer(this, AlgID, Key, IV, Mode, Buffer);
				return Result;
			}

			public virtual byte[] Encrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
			{
				byte[] Result = EncryptBuffer(this, AlgID, Key, IV, Mode, Buffer, Offset, Count);
				return Result;
			}

			public virtual byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer)
			{
				byte[] Result = DecryptBuffer(this, AlgID, Key, IV, Mode, Buffer);
				return Result;
			}

			public virtual byte[] Decrypt(int AlgID, byte[] Key, byte[] IV, TSBSymmetricCryptoMode Mode, byte[] Buffer, int Offset, int Count)
			{
				byte[] Result = DecryptBuffer(this, AlgID, Key, IV, Mode, Buffer, Offset, Count);
				return Result;
			}
		}
	}

	/// <summary>
	/// Cipher modes. cmDefault becomes CBC in the algorithm-less constructors for block ciphers.
	/// CCM, GCM, OCB and AEADChaCha20Poly1305 are the modes that get nonce and tag parameters and
	/// are accepted by EncryptAEAD/DecryptAEAD.
	/// </summary>
	public enum TSBSymmetricCryptoMode
	{
		cmDefault,
		cmECB,
		cmCBC,
		cmCFB8,
		cmOFB,
		cmDetect,
		cmCTR,
		cmXTS,
		cmGCM,
		cmCCM,
		cmOCB,
		cmEAX,
		cmCWC,
		cmAEADChaCha20Poly1305
	}

	/// <summary>
	/// Padding schemes. EstimatedOutputSize supports PKCS5, ANSIX923 and None, and throws for
	/// cpZeroes.
	/// </summary>
	public enum TSBSymmetricCipherPadding
	{
		cpZeroes,
		cpPKCS5,
		cpANSIX923,
		cpNone
	}

	/// <summary>
	/// Encoding applied to input or output by the update and finalize methods; skeBase64 routes
	/// data through the staging and Base64 path.
	/// </summary>
	public enum TSBSymmetricCryptoEncoding
	{
		skeBinary,
		skeBase64
	}
}
