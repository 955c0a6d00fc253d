// Written from its callers (SBPublicKeyCrypto, SBSymmetricCrypto, SBCustomCrypto, the built-in provider's keys and contexts, the
// provider manager): the base crypto provider is absent from the first commit, and so is every class deriving from it. Only the
// members called. The operations take the forms the callers use (algorithm code or OID, the key, then the parameters, progress
// callback and its data); a provider that does not override one raises ERROR_CP_METHOD_NOT_IMPLEMENTED. The options object comes
// from CreateOptions, which a provider overrides to hand out its own options class.
using System;
using SBTypes;

namespace SBCryptoProv
{
	public class TElCustomCryptoProvider : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomCryptoProviderOptions FOptions;
		protected internal bool FEnabled = true;

		public TElCustomCryptoProvider() : base()
		{
			FOptions = CreateOptions();
		}

		public override void Destroy()
		{
			object o = FOptions;
			SBUtils.__Global.FreeAndNil(ref o);
			FOptions = null;
			base.Destroy();
		}

		static void NotImplemented() { TElCustomCryptoKey.NotImplemented(); }

		protected internal virtual TElCustomCryptoProviderOptions CreateOptions()
		{
			return new TElCustomCryptoProviderOptions();
		}

		public TElCustomCryptoProviderOptions Options { get { return FOptions; } }
		public bool Enabled { get { return FEnabled; } set { FEnabled = value; } }

		public virtual bool IsAlgorithmSupported(int Algorithm, int Mode) { NotImplemented(); return false; }
		public virtual bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode) { NotImplemented(); return false; }
		public virtual bool IsOperationSupported(int Operation, int Algorithm, uint Mode, TElCustomCryptoKey Key, TElCPParameters Params) { NotImplemented(); return false; }
		public virtual int GetAlgorithmClass(int Algorithm) { NotImplemented(); return 0; }
		public virtual int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams) { NotImplemented(); return 0; }
		public virtual byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID) { NotImplemented(); return null; }
		public virtual byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID) { NotImplemented(); return null; }

		public virtual TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null) { NotImplemented(); return null; }
		public virtual void ReleaseKey(ref TElCustomCryptoKey Key) { NotImplemented(); }
		public virtual TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key) { NotImplemented(); return null; }
		public virtual TElCustomCryptoObject CreateObject(TElCPParameters Params = null) { NotImplemented(); return null; }
		public virtual void ReleaseObject(ref TElCustomCryptoObject Obj) { NotImplemented(); }
		public virtual void ReleaseCryptoContext(ref TElCustomCryptoContext Context) { NotImplemented(); }

		public virtual TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) { NotImplemented(); return null; }
		public virtual void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) { NotImplemented(); }
		public virtual byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) { NotImplemented(); return null; }

		public virtual TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual void SignUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }
		public virtual void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }

		public virtual TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual void VerifyUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }
		/// <summary>Returns one of the SB_VR_* results.</summary>
		public virtual int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return __Global.SB_VR_FAILURE; }

		public virtual TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual void EncryptUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }
		public virtual void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }
		public virtual TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); return null; }
		public virtual void DecryptUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }
		public virtual void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData) { NotImplemented(); }

		public virtual void SetProviderProp(byte[] PropID, byte[] Value) { NotImplemented(); }

		public virtual TElCustomCryptoProvider.MetaClass GetMetaClass() { return TElCustomCryptoProvider.MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass() { }
			public virtual Type ActualType() { return typeof(TElCustomCryptoProvider); }
			public static implicit operator Type(MetaClass aInst) { return aInst.ActualType(); }
			public virtual object @new() { return new TElCustomCryptoProvider(); }
		}
	}
}
