// Written from its callers and subclasses (the built-in provider's keys, SBCustomCrypto, SBPublicKeyCrypto): the base crypto key of
// the provider framework is absent from the first commit. Only the members the subclasses override and the callers use; a member
// a provider does not override raises ERROR_CP_METHOD_NOT_IMPLEMENTED.
using System;

namespace SBCryptoProv
{
	public class TElCustomCryptoKey : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FCryptoProvider;

		public TElCustomCryptoKey(TElCustomCryptoProvider CryptoProvider) : base()
		{
			FCryptoProvider = CryptoProvider;
		}

		protected internal static void NotImplemented()
		{
			throw new EElCryptoProviderError(__Global.ERROR_CP_METHOD_NOT_IMPLEMENTED, "Method not implemented");
		}

		protected internal virtual bool GetIsPublic() { NotImplemented(); return false; }
		protected internal virtual bool GetIsSecret() { NotImplemented(); return false; }
		protected internal virtual bool GetIsExportable() { NotImplemented(); return false; }
		protected internal virtual bool GetIsPersistent() { NotImplemented(); return false; }
		protected internal virtual bool GetIsValid() { NotImplemented(); return false; }
		protected internal virtual int GetBits() { NotImplemented(); return 0; }
		protected internal virtual int GetAlgorithm() { NotImplemented(); return 0; }
		protected internal virtual TElCustomCryptoKeyContainer GetKeyContainer() { NotImplemented(); return null; }
		protected internal virtual int GetMode() { NotImplemented(); return 0; }
		protected internal virtual void SetMode(int Value) { NotImplemented(); }
		protected internal virtual byte[] GetIV() { NotImplemented(); return null; }
		protected internal virtual void SetIV(byte[] Value) { NotImplemented(); }
		protected internal virtual byte[] GetValue() { NotImplemented(); return null; }
		protected internal virtual void SetValue(byte[] Value) { NotImplemented(); }
		protected internal virtual string GetKeyHandle() { NotImplemented(); return null; }

		public virtual void Reset() { NotImplemented(); }
		public virtual void ChangeAlgorithm(int Algorithm) { NotImplemented(); }
		public virtual void Generate(int Bits, TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null) { NotImplemented(); }
		public virtual void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null) { NotImplemented(); }
		public virtual void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null) { NotImplemented(); }
		public virtual void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null) { NotImplemented(); }
		public virtual void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null) { NotImplemented(); }
		public virtual TElCustomCryptoKey Clone(TElCPParameters Params = null) { NotImplemented(); return null; }
		public virtual TElCustomCryptoKey ClonePublic(TElCPParameters Params = null) { NotImplemented(); return null; }
		public virtual void ClearPublic() { NotImplemented(); }
		public virtual void ClearSecret() { NotImplemented(); }
		public virtual bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null) { NotImplemented(); return false; }
		public virtual bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null) { NotImplemented(); return false; }
		public virtual byte[] GetKeyProp(byte[] PropID, byte[] Default = null) { NotImplemented(); return null; }
		public virtual void SetKeyProp(byte[] PropID, byte[] Value) { NotImplemented(); }
		public virtual byte[] GetKeyAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null) { NotImplemented(); return null; }
		public virtual void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected) { NotImplemented(); }
		public virtual void PrepareForEncryption(bool MultiUse = false) { NotImplemented(); }
		public virtual void PrepareForSigning(bool MultiUse = false) { NotImplemented(); }
		public virtual void CancelPreparation() { NotImplemented(); }
		public virtual bool AsyncOperationFinished() { NotImplemented(); return false; }
		public virtual void Persistentiate(TElCPParameters Params = null) { NotImplemented(); }
		public virtual void Update(TElCPParameters Params = null) { NotImplemented(); }
		public virtual void Commit(TElCPParameters Params = null) { NotImplemented(); }

		public bool IsPublic { get { return GetIsPublic(); } }
		public bool IsSecret { get { return GetIsSecret(); } }
		public bool IsExportable { get { return GetIsExportable(); } }
		public bool IsPersistent { get { return GetIsPersistent(); } }
		public bool IsValid { get { return GetIsValid(); } }
		public int Bits { get { return GetBits(); } }
		public int Algorithm { get { return GetAlgorithm(); } }
		public TElCustomCryptoKeyContainer KeyContainer { get { return GetKeyContainer(); } }
		public int Mode { get { return GetMode(); } set { SetMode(value); } }
		public byte[] IV { get { return GetIV(); } set { SetIV(value); } }
		public byte[] Value { get { return GetValue(); } set { SetValue(value); } }
		public string KeyHandle { get { return GetKeyHandle(); } }
		public TElCustomCryptoProvider CryptoProvider { get { return FCryptoProvider; } }

		public virtual TElCustomCryptoKey.MetaClass GetMetaClass() { return TElCustomCryptoKey.MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass() { }
			public virtual Type ActualType() { return typeof(TElCustomCryptoKey); }
			public static implicit operator Type(MetaClass aInst) { return aInst.ActualType(); }
			public virtual object @new(TElCustomCryptoProvider CryptoProvider) { return new TElCustomCryptoKey(CryptoProvider); }
		}
	}
}
