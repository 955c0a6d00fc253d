/*
 * Defines the shared state and property handling for smart card crypto contexts. A constructor
 * records the algorithm, key, operation and provider, then calls Init. Init sorts the algorithm
 * into a context type, applies each supplied parameter through SetContextProp, and finally calls
 * the abstract PrepareOperation that subclasses implement. Options are read and written by
 * comparing byte-array property IDs. A mechanism parameter buffer stays pinned until it is
 * replaced or Destroy runs. The file also defines the provider's exception type and an options
 * class that carries an operation PIN.
 */
namespace SBCryptoProvCard {
	using System;
	using System.Runtime.InteropServices;
	using System.Security;
	
	using SBCryptoProv;
	using SBUtils;
	using SBConstants;
	using SBBufferUtils;
	
	/// <summary>
	/// Subclasses supply PrepareOperation. The fields are protected internal so that subclasses and
	/// provider code in the same assembly can share the key handle, the buffers and the operation
	/// state.
	/// </summary>
	public abstract class TElSmartCardCryptoContext : TElCustomCryptoContext {
		protected internal int FAlgorithm;
		protected internal TElCustomCryptoKey FKey;
		/// <summary>
		/// Starts as IntPtr.Zero in both constructors.
		/// </summary>
		protected internal IntPtr FActualKeyHandle;
		protected internal bool FReleaseKeyHandle;
		/// <summary>
		/// Destroy releases FKey through its provider only when this flag is true.
		/// </summary>
		protected internal bool FReleaseKeyObject;
		protected internal byte[] FSpool;
		protected internal byte[] FSignSource;
		protected internal TSBSmartCardCryptoContextType FContextType;
		protected internal int FHashAlgorithm;
		protected internal bool FInputIsHash;
		protected internal byte[] FHashFuncOID;
		protected internal TElCustomCryptoContext FHashContext;
		protected internal TSBSmartCardCryptoContextOperation FOperation;
		/// <summary>
		/// Both constructors set this to true. It can be changed through the use-algorithm-prefix
		/// property.
		/// </summary>
		protected internal bool FUseAlgorithmPrefix;
		/// <summary>
		/// FUseOAEP and FUsePSS are never both true after SetContextProp. When both are false, the
		/// scheme reads back as PKCS1.
		/// </summary>
		protected internal bool FUseOAEP;
		protected internal bool FUsePSS;
		protected internal int FMode;
		protected internal byte[] FMechanismParameter;
		protected internal int FSpecSignMechanism;
		protected internal byte[] FSignature;
		protected internal bool FOperationDone;
		/// <summary>
		/// Starts at -1, and FOperationDone starts false.
		/// </summary>
		protected internal int FOperationResult;
		protected internal IntPtr FCardHandle;
		protected internal string FReaderName;
		protected internal bool FReleaseCardHandle;
		/// <summary>
		/// Allocated only by SetMechanismParameter. Callers check IsAllocated before calling Free,
		/// so freeing is skipped when nothing is pinned.
		/// </summary>
		protected internal GCHandle FMechanismParameterPin;
		
		
		[SecuritySafeCritical]
		protected internal abstract void PrepareOperation();
		
		/// <summary>
		/// Stores a private copy of Data and pins it, so the copy keeps a fixed address until the
		/// next call or Destroy. The previous pin is freed first. Otherwise each call would leave
		/// the old buffer pinned and never released.
		/// </summary>
		[SecurityCritical]
		protected internal void SetMechanismParameter(byte[] Data) {
			if (FMechanismParameterPin.IsAllocated) {
				FMechanismParameterPin.Free();
			}
			FMechanismParameter = SBBufferUtils.__Global.CloneArray(Data);
			FMechanismParameterPin = GCHandle.Alloc(FMechanismParameter, GCHandleType.Pinned);
		}
		
		
		[SecuritySafeCritical]
		protected internal override int GetAlgorithm() {
			return FAlgorithm;
		}
		
		[SecuritySafeCritical]
		protected internal override int GetAlgorithmClass() {
			// Asks the provider to classify the algorithm. FProvider must already be set, so both
			// constructors assign it before Init.
			return FProvider.GetAlgorithmClass(FAlgorithm);
		}
		
		[SecuritySafeCritical]
		protected internal override int  GetKeySize() {
			// With no key attached, the reported size is 0.
			if (FKey != null) {
				return FKey.Bits;
			} else {
				return 0;
			}
		}
		
		[SecuritySafeCritical]
		protected internal override void  SetKeySize(int Value) {
			// error: read-only prop
			throw new EElSmartCardCryptoProviderError(88091, "Cannot modify read-only property");
		}
		
		/// <summary>
		/// Block and digest sizes are rejected for every context type, including hash contexts,
		/// with error 88066.
		/// </summary>
		[SecuritySafeCritical]
		protected internal override int  GetBlockSize() {
			throw new EElSmartCardCryptoProviderError(88066, "Unsupported feature");
		}
		
		[SecuritySafeCritical]
		protected internal override void SetBlockSize(int Value) {
			throw new EElSmartCardCryptoProviderError(88066, "Unsupported feature");
		}
		
		[SecuritySafeCritical]
		protected internal override int  GetDigestSize() {
			throw new EElSmartCardCryptoProviderError(88066, "Unsupported feature");
		}
		
		[SecuritySafeCritical]
		protected internal override void  SetDigestSize(int Value) {
			throw new EElSmartCardCryptoProviderError(88066, "Unsupported feature");
		}
		
		[SecuritySafeCritical]
		protected internal override int  GetMode() {
			// Always 0, whatever value the second constructor stored in FMode.
			return 0;
		}
		
		[SecuritySafeCritical]
		protected internal override void  SetMode(int Value) {
			// Unlike the other setters, this throws without an error code.
			throw new EElSmartCardCryptoProviderError("Cannot modify read-only property");
		}
		
		/// <summary>
		/// The category checks run in order and the first match wins, so an algorithm that counts
		/// as public key is never classed as symmetric. Parameters are applied after classification
		/// and before PrepareOperation, so the subclass sees the final options. A parameter whose
		/// ID SetContextProp does not recognise is silently ignored. FHashContext is cleared before
		/// PrepareOperation, so a subclass starts without a hash context.
		/// </summary>
		[SecuritySafeCritical]
		protected internal void Init(TElCPParameters Params) {
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm)) {
				FContextType = TSBSmartCardCryptoContextType.scctPKICrypto;
			} else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm)) {
				FContextType = TSBSmartCardCryptoContextType.scctSymCrypto;
			} else if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm)) {
				FContextType = TSBSmartCardCryptoContextType.scctHash;
			} else if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm)) {
				FContextType = TSBSmartCardCryptoContextType.scctHMAC;
			} else {
				FContextType = TSBSmartCardCryptoContextType.scctUndefined;
			}
			
			if (Params != null) {
				for (int i = 0; i <= Params.Count - 1; i++) {
					SetContextProp(Params.get_OIDs(i), Params[i]);
				}
			}
			FHashContext = null;
			PrepareOperation();
		}
		
		[SecuritySafeCritical]
		protected internal int GetUsedHashFunction() {
			return FHashAlgorithm;
		}
		
		[SecuritySafeCritical]
		protected internal byte[] GetUsedHashFunctionOID()  {
			// A null or zero-length explicit OID falls back to the OID derived from
			// FHashAlgorithm. A set OID is returned as a copy, so callers cannot change the stored
			// value.
			if (FHashFuncOID != null && (FHashFuncOID.Length > 0)) {
				// well if hash func OID is sets explicitly, let's
				// return it as is
				return SBBufferUtils.__Global.CloneArray(FHashFuncOID);
			} else {
				return SBConstants.__Global.GetOIDByHashAlgorithm(this.GetUsedHashFunction());
			}
		}
		
		/// <summary>
		/// This constructor does not store Mode, so FMode stays 0. FSpecSignMechanism also keeps
		/// its default of 0, while the OID-based constructor sets it to -1.
		/// </summary>
		[SecuritySafeCritical]
		public TElSmartCardCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, 
			TSBSmartCardCryptoContextOperation Operation,  TElCustomCryptoProvider Prov,  TElCPParameters Params) { 
			
			FKey = Key;
			FAlgorithm = Algorithm;
			FOperation = Operation;
			FProvider = Prov;
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = IntPtr.Zero;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			FOperationResult = -1;
			// Init runs last because PrepareOperation reads the fields assigned above.
			this.Init(Params);
		}
		
		
		[SecuritySafeCritical]
		public TElSmartCardCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, 
			TSBSmartCardCryptoContextOperation Operation,  TElCustomCryptoProvider Prov,  TElCPParameters Params)		{
			// The algorithm ID comes from the OID lookup. FAlgorithm then drives the
			// classification in Init exactly as in the integer constructor.
			int alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			FKey = Key;
			FAlgorithm = alg;
			FOperation = Operation;
			FProvider = Prov;
			FMode = Mode;
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = IntPtr.Zero;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			FReleaseCardHandle = false;
			FOperationResult = -1;
			FSpecSignMechanism = -1;
			this.Init(Params);
		}
		
		/// <summary>
		/// The key is released only when this context owns it (FReleaseKeyObject) and both the key
		/// and its provider are alive. The hash context is released whenever it and its provider
		/// are alive, with no ownership flag. The pin is freed before base.Destroy runs.
		/// </summary>
		public override void Destroy() {
			if (FReleaseKeyObject && SBUtils.__Global.IsAlive(FKey) && SBUtils.__Global.IsAlive(FKey.CryptoProvider)) {
				FKey.CryptoProvider.ReleaseKey(ref FKey);
			}
			if (SBUtils.__Global.IsAlive(FHashContext) && SBUtils.__Global.IsAlive(FHashContext.CryptoProvider)) {
				FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);
			}
			if (FMechanismParameterPin.IsAllocated) {
				FMechanismParameterPin.Free();
			}
			base.Destroy();
		}
		
		[SecuritySafeCritical]
		public override TElCustomCryptoContext Clone(TElCPParameters Params = null) {
			// Cloning always fails with error 88093, whatever parameters are passed.
			throw new EElSmartCardCryptoProviderError(88093, "Cannot clone a context");
		}
		
		[SecuritySafeCritical]
		public override byte[]  GetContextProp(byte[] PropID, byte[] Default = null) {
			// Unknown property IDs return Default, which is null when omitted. The hash algorithm
			// is returned as an OID derived from FHashAlgorithm, not as the raw integer.
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) {
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
				return SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) {
				return SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) {
				return SBBufferUtils.__Global.CloneArray(FHashFuncOID);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) {
				// OAEP is checked before PSS. SetContextProp never sets both, so this order only
				// matters if the fields are changed directly.
				if (FUseOAEP) {
					return (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_OAEP;
				} else if (FUsePSS) {
					return (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PSS;
				} else {
					return (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1;
				}
			} else {
				return Default;
			}
		}
		
		/// <summary>
		/// Property IDs not matched below are ignored without error. Init relies on this, since it
		/// passes every parameter here.
		/// </summary>
		[SecuritySafeCritical]
		public override void SetContextProp(byte[] PropID, byte[] Value) {
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM)) {
				// The value is an OID that is converted to an algorithm ID. GetContextProp
				// converts it back to an OID.
				FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH)) {
				FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID)) {
				FHashFuncOID = SBBufferUtils.__Global.CloneArray(Value);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX)) {
				FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			} else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME)) {
				// Each accepted scheme sets both flags, so switching from OAEP to PSS clears OAEP.
				// Any other value throws error 88083 with the value formatted into the message.
				if (SBBufferUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1)) {
					FUseOAEP = false;
					FUsePSS = false;
				} else if (SBBufferUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP)) {
					FUseOAEP = true;
					FUsePSS = false;
				} else if (SBBufferUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS)) {
					FUseOAEP = false;
					FUsePSS = true;
				} else {
					throw new EElSmartCardCryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
				}
			}
		}
	}
	/// <summary>
	/// Every constructor forwards its arguments unchanged to the base provider error. The code and
	/// format overloads let the callers above attach numeric error codes.
	/// </summary>
	public class EElSmartCardCryptoProviderError : SBCryptoProv.EElCryptoProviderError {
		public EElSmartCardCryptoProviderError(string AMessage) : base(AMessage) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSmartCardCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
	}
	/// <summary>
	/// Adds an operation PIN to the generic provider options.
	/// </summary>
	public class TElSmartCardCryptoProviderOptions : TElCustomCryptoProviderOptions {
		
		protected internal string FOperationPIN;
		
		protected internal override void  Init() {
			base.Init();
			// The PIN starts as an empty string after Init.
			FOperationPIN = "";
		}
		
		public override void  Assign(TElCustomCryptoProviderOptions Options) {
			base.Assign(Options);
			// The PIN is copied only when the source is also smart card options. Otherwise only
			// the base fields are assigned and this instance keeps its current PIN.
			if (Options is TElSmartCardCryptoProviderOptions) {
				FOperationPIN = (Options as TElSmartCardCryptoProviderOptions).FOperationPIN;
			}
		}
		
		public string OperationPIN {
			get {
				return FOperationPIN;
			}
			set {
				FOperationPIN = value;
			}
		}
	}
}
