/*
 * Wraps the GOST 28147-89 block cipher in the provider-based symmetric crypto framework, adding
 * three settings: a parameter set, S-boxes and a key-meshing flag. Getters and setters copy the
 * arrays, so callers never share them with the object. Values set before a context exists are
 * passed as TElCPParameters when InitializeEncryption or InitializeDecryption asks the provider
 * for a new context; values changed afterwards are pushed into the live context with
 * SetContextProp. Both initializers release any earlier context first and need key material. The
 * nested MetaClass builds instances through the same constructor overloads.
 */
using System;
using SBCryptoProv;
using SBConstants;
using SBTypes;
using SBUtils;
using SBCryptoProvUtils;
using SBBufferUtils;

namespace SBSymmetricCrypto
{
	public class TElGOST28147SymmetricCrypto : TElSymmetricCrypto
	{
		/// <summary>
		/// Empty after Init; only a non-empty value is handed to the provider, at context creation
		/// or by the setter.
		/// </summary>
		internal byte[] FParamSet;
		/// <summary>
		/// Same rule as FParamSet: stored as a copy, passed on only when non-empty.
		/// </summary>
		internal byte[] FSBoxes;
		/// <summary>
		/// Unlike the arrays, this flag is always passed to the provider, encoded with
		/// GetBufferFromBool.
		/// </summary>
		internal bool FUseKeyMeshing;


		/// <summary>
		/// Returns a copy, so changing the result does not alter the stored parameter set.
		/// </summary>
		internal byte[] GetParamSet()
		{
			byte[] Result = default(byte[]);
			try
			{
				Result = SBBufferUtils.__Global.CloneArray(FParamSet);
				return Result;
			}
			finally
			{
			}
		}


		/// <summary>
		/// Stores a copy of Value and pushes it to the live context only when a context exists and
		/// the copy is non-empty; clearing the value to null or empty leaves the context with
		/// whatever it last received.
		/// </summary>
		internal void SetParamSet(byte[] Value)
		{
			FParamSet = SBBufferUtils.__Global.CloneArray(Value);
			{
				bool applyParamSet = false;
				if (FContext != null)
				{
					byte[] paramSet = FParamSet;
					int paramSetLength;
					if (paramSet != null)
					{
						paramSetLength = paramSet.Length;
					}
					else
					{
						paramSetLength = 0;
					}
					applyParamSet = paramSetLength > 0;
				}
				else
				{
					applyParamSet = false;
				}
				if (applyParamSet)
				{
					FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet);
				}
			}
		}


		public byte[] ParamSet { get { return GetParamSet(); } set { SetParamSet(value); } }


		internal byte[] GetSBoxes()
		{
			byte[] Result = default(byte[]);
			try
			{
				Result = SBBufferUtils.__Global.CloneArray(FSBoxes);
				return Result;
			}
			finally
			{
			}
		}


		/// <summary>
		/// Works like SetParamSet, but the S-boxes go under the GOST28147_1989_PARAMETERS context
		/// property.
		/// </summary>
		internal void SetSBoxes(byte[] Value)
		{
			FSBoxes = SBBufferUtils.__Global.CloneArray(Value);
			{
				bool applySBoxes = false;
				if (FContext != null)
				{
					byte[] sBoxes = FSBoxes;
					int sBoxesLength;
					if (sBoxes != null)
					{
						sBoxesLength = sBoxes.Length;
					}
					else
					{
						sBoxesLength = 0;
					}
					applySBoxes = sBoxesLength > 0;
				}
				else
				{
					applySBoxes = false;
				}
				if (applySBoxes)
				{
					FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes);
				}
			}
		}


		public byte[] SBoxes { get { return GetSBoxes(); } set { SetSBoxes(value); } }


		internal bool GetUseKeyMeshing()
		{
			bool Result = default(bool);
			try
			{
				Result = FUseKeyMeshing;
				return Result;
			}
			finally
			{
			}
		}


		/// <summary>
		/// Pushed to a live context on every call, including false, so the flag can also be turned
		/// off on an existing context.
		/// </summary>
		internal void SetUseKeyMeshing(bool Value)
		{
			FUseKeyMeshing = Value;
			if (FContext != null)
			{
				FContext.SetContextProp((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing));
			}
		}


		public bool UseKeyMeshing { get { return GetUseKeyMeshing(); } set { SetUseKeyMeshing(value); } }


		/// <summary>
		/// Resets the GOST settings after the base initialization: empty parameter set and S-boxes,
		/// key meshing off.
		/// </summary>
		protected internal override void Init()
		{
			base.Init();
			FParamSet = SBUtils.__Global.EmptyArray();
			FSBoxes = SBUtils.__Global.EmptyArray();
			FUseKeyMeshing = false;
		}

		/// <summary>
		/// Runs only once; the arrays are dropped only on explicit disposal, and the finally block
		/// always passes on to base disposal.
		/// </summary>
		protected internal override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						FParamSet = null;
						FSBoxes = null;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}


		/// <summary>
		/// Uses the fixed algorithm ID 28707 in default mode with no explicit provider.
		/// </summary>
		public TElGOST28147SymmetricCrypto() : base(28707, TSBSymmetricCryptoMode.cmDefault, (TElCustomCryptoProvider)null)
		{
		}

		public TElGOST28147SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : base(AlgID, Mode, CryptoProvider)
		{
		}

		public TElGOST28147SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// The base constructor takes no algorithm ID here, so the same 28707 the default
		/// constructor passes is assigned afterwards.
		/// </summary>
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) : base(Mode, CryptoProvider)
		{
			FAlgID = 28707;
		}

		public TElGOST28147SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		public TElGOST28147SymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(AlgOID, Mode, Manager, CryptoProvider)
		{
		}

		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Mode, Manager, CryptoProvider)
		{
			FAlgID = 28707;
		}



		/// <summary>
		/// Any previous context is released first, so calling this again starts a new context with
		/// the current settings; missing key material then throws before any parameters are built.
		/// </summary>
		public override void InitializeEncryption()
		{
			TElCPParameters coreParams = null;
			if (FContext != null && FContext.CryptoProvider != null)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			if (FKeyMaterial == null)
			{
				throw new EElSymmetricCryptoError("Key material is not set");
			}
			coreParams = new TElCPParameters();
			try
			{
				{
					// Only non-empty arrays are added, so an empty parameter set or S-box table is
					// not sent at all.
					byte[] paramSet = FParamSet;
					int paramSetLength;
					if (paramSet != null)
					{
						paramSetLength = paramSet.Length;
					}
					else
					{
						paramSetLength = 0;
					}
					if (paramSetLength > 0)
					{
						coreParams.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet, 0);
					}
				}
				{
					byte[] sBoxes = FSBoxes;
					int sBoxesLength;
					if (sBoxes != null)
					{
						sBoxesLength = sBoxes.Length;
					}
					else
					{
						sBoxesLength = 0;
					}
					if (sBoxesLength > 0)
					{
						coreParams.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes, 0);
					}
				}
				coreParams.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing), 0);
				// A non-empty algorithm OID selects the OID-based overload; otherwise the numeric
				// FAlgID is used.
				if (FAlgOID == null || FAlgOID.Length == 0)
				{
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, coreParams, (TSBProgressFunc)null, (object)null);
				}
				else
				{
					FContext = GetSuitableCryptoProvider().EncryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, coreParams, (TSBProgressFunc)null, (object)null);
				}
				// Padding is applied to the new context once it exists rather than passed in the
				// parameters.
				FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
			}
			finally
			{
				// The parameter list is freed whether or not context creation throws.
				object paramsObj = coreParams;
				SBUtils.__Global.FreeAndNil(ref paramsObj);
				coreParams = (TElCPParameters)paramsObj;
			}
		}


		/// <summary>
		/// Mirrors InitializeEncryption but asks for a decryption context; padding is set after the
		/// parameter list is freed, so it is skipped when DecryptInit throws.
		/// </summary>
		public override void InitializeDecryption()
		{
			TElCPParameters coreParams = null;
			if (FContext != null && FContext.CryptoProvider != null)
			{
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			}
			if (FKeyMaterial == null)
			{
				throw new EElSymmetricCryptoError("Key material is not set");
			}
			coreParams = new TElCPParameters();
			try
			{
				{
					byte[] paramSet = FParamSet;
					int paramSetLength;
					if (paramSet != null)
					{
						paramSetLength = paramSet.Length;
					}
					else
					{
						paramSetLength = 0;
					}
					if (paramSetLength > 0)
					{
						coreParams.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, FParamSet, 0);
					}
				}
				{
					byte[] sBoxes = FSBoxes;
					int sBoxesLength;
					if (sBoxes != null)
					{
						sBoxesLength = sBoxes.Length;
					}
					else
					{
						sBoxesLength = 0;
					}
					if (sBoxesLength > 0)
					{
						coreParams.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS, FSBoxes, 0);
					}
				}
				coreParams.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseKeyMeshing), 0);
				if (FAlgOID == null || FAlgOID.Length == 0)
				{
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgID, __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, coreParams, (TSBProgressFunc)null, (object)null);
				}
				else
				{
					FContext = GetSuitableCryptoProvider().DecryptInit(FAlgOID, SBUtils.__Global.EmptyArray(), __Global.ConvertSymmetricCryptoMode(FMode), FKeyMaterial.FCryptoKey, coreParams, (TSBProgressFunc)null, (object)null);
				}
			}
			finally
			{
				object paramsObj = coreParams;
				SBUtils.__Global.FreeAndNil(ref paramsObj);
				coreParams = (TElCPParameters)paramsObj;
			}
			FContext.Padding = __Global.ConvertSymmetricCipherPadding(FPadding);
		}


		public class MetaClass : TElSymmetricCrypto.MetaClass
		{
			public static readonly MetaClass Instance;


			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}


			public override Type ActualType()
			{
				return typeof(TElGOST28147SymmetricCrypto);
			}


			public override object @new()
			{
				return new TElGOST28147SymmetricCrypto();
			}


			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgID, Mode, CryptoProvider);
			}


			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgOID, Mode, CryptoProvider);
			}


			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(Mode, CryptoProvider);
			}


			public override object @new(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgID, Mode, Manager, CryptoProvider);
			}


			public override object @new(byte[] AlgOID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(AlgOID, Mode, Manager, CryptoProvider);
			}


			public override object @new(TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST28147SymmetricCrypto(Mode, Manager, CryptoProvider);
			}

		}

		/// <summary>
		/// Lets code holding a TElSymmetricCrypto reach this class's factory.
		/// </summary>
		public override TElSymmetricCrypto.MetaClass GetMetaClass() {
			return TElGOST28147SymmetricCrypto.MetaClass.Instance;
		}

	}
}
