// Written from its subclasses (the built-in provider's key container) and callers: the base key container of the provider framework
// is absent from the first commit. Only the members the subclasses override; a member a provider does not override raises
// ERROR_CP_METHOD_NOT_IMPLEMENTED. ListKeys/ListObjects wait on the absent SBStringList.TElStringList they take.
using System;

namespace SBCryptoProv
{
	public class TElCustomCryptoKeyContainer : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FCryptoProvider;

		public TElCustomCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base()
		{
			FCryptoProvider = CryptoProvider;
		}

		static void NotImplemented() { TElCustomCryptoKey.NotImplemented(); }

		protected internal virtual bool GetIsPersistent() { NotImplemented(); return false; }
		protected internal virtual bool GetIsReadOnly() { NotImplemented(); return false; }
		protected internal virtual TSBKeyContainerAccessMode GetAccessMode() { NotImplemented(); return TSBKeyContainerAccessMode.kcamDefault; }
		protected internal virtual string GetID() { NotImplemented(); return null; }
		protected internal virtual void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters AParams = null) { NotImplemented(); }
		protected internal virtual void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters AParams = null) { NotImplemented(); }
		protected internal virtual void Close(TElCPParameters AParams = null) { NotImplemented(); }
		protected internal virtual void Delete(TElCPParameters AParams = null) { NotImplemented(); }

		public virtual bool SupportsAccessMode(TSBKeyContainerAccessMode Mode) { NotImplemented(); return false; }
		public virtual TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual void ReleaseKey(ref TElCustomCryptoKey Key) { NotImplemented(); }
		public virtual string AddKey(TElCustomCryptoKey Key, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters AParams = null) { NotImplemented(); }
		public virtual string GenerateKey(int Algorithm, int Bits, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void RemoveKey(TElCustomCryptoKey Key, TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void RemoveKey(string Handle, TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void ClearKeys() { NotImplemented(); }
		public virtual TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual void ReleaseObject(ref TElCustomCryptoObject Obj) { NotImplemented(); }
		public virtual string AddObject(TElCustomCryptoObject Obj, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual string AddObject(byte[] ObjectType, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual void RemoveObject(string Handle, TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void ClearObjects() { NotImplemented(); }
		public virtual TElCustomCryptoKeyContainer Clone(TElCPParameters AParams = null) { NotImplemented(); return null; }
		public virtual void Lock() { NotImplemented(); }
		public virtual void Unlock() { NotImplemented(); }
		public virtual void Update(TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void Commit(TElCPParameters AParams = null) { NotImplemented(); }
		public virtual void Persistentiate(TElCPParameters AParams = null) { NotImplemented(); }
		public virtual byte[] GetContainerProp(byte[] PropID, byte[] Default = null) { NotImplemented(); return null; }
		public virtual void SetContainerProp(byte[] PropID, byte[] Value) { NotImplemented(); }
		public virtual byte[] GetContainerAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null) { NotImplemented(); return null; }
		public virtual void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected) { NotImplemented(); }

		public bool IsPersistent { get { return GetIsPersistent(); } }
		public bool IsReadOnly { get { return GetIsReadOnly(); } }
		public TSBKeyContainerAccessMode AccessMode { get { return GetAccessMode(); } }
		public string ID { get { return GetID(); } }
		public TElCustomCryptoProvider CryptoProvider { get { return FCryptoProvider; } }

		public virtual TElCustomCryptoKeyContainer.MetaClass GetMetaClass() { return TElCustomCryptoKeyContainer.MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass() { }
			public virtual Type ActualType() { return typeof(TElCustomCryptoKeyContainer); }
			public static implicit operator Type(MetaClass aInst) { return aInst.ActualType(); }
			public virtual object @new(TElCustomCryptoProvider CryptoProvider) { return new TElCustomCryptoKeyContainer(CryptoProvider); }
		}
	}
}
