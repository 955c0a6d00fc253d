// Written from its subclasses (the built-in provider's object) and callers: the base crypto object (a data object held in a key
// container) of the provider framework is absent from the first commit. Only the members overridden or used; a member a provider
// does not override raises ERROR_CP_METHOD_NOT_IMPLEMENTED.
using System;
using System.IO;

namespace SBCryptoProv
{
	public class TElCustomCryptoObject : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>The key container holding the object (null when it is in none).</summary>
		protected internal TElCustomCryptoKeyContainer FKeyContainer;

		public TElCustomCryptoObject(TElCustomCryptoProvider CryptoProvider) : base()
		{
			FCryptoProvider = CryptoProvider;
		}

		protected internal virtual bool GetIsExportable() { TElCustomCryptoKey.NotImplemented(); return false; }
		protected internal virtual bool GetIsPersistent() { TElCustomCryptoKey.NotImplemented(); return false; }
		protected internal virtual string GetObjectHandle() { TElCustomCryptoKey.NotImplemented(); return null; }
		protected internal virtual long GetSize() { TElCustomCryptoKey.NotImplemented(); return 0; }

		public virtual TElCustomCryptoObject Clone(TElCPParameters AParams = null) { TElCustomCryptoKey.NotImplemented(); return null; }
		public virtual void Clear() { TElCustomCryptoKey.NotImplemented(); }
		public virtual void Reset() { TElCustomCryptoKey.NotImplemented(); }
		public virtual void Persistentiate(TElCPParameters AParams = null) { TElCustomCryptoKey.NotImplemented(); }
		public virtual void Update(TElCPParameters AParams = null) { TElCustomCryptoKey.NotImplemented(); }
		public virtual void Commit(TElCPParameters AParams = null) { TElCustomCryptoKey.NotImplemented(); }
		public virtual byte[] GetObjectProp(byte[] PropID, byte[] Default = null) { TElCustomCryptoKey.NotImplemented(); return null; }
		public virtual void SetObjectProp(byte[] PropID, byte[] Value) { TElCustomCryptoKey.NotImplemented(); }
		public virtual byte[] GetObjectAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null) { TElCustomCryptoKey.NotImplemented(); return null; }
		public virtual void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected) { TElCustomCryptoKey.NotImplemented(); }
		public virtual byte[] GetData() { TElCustomCryptoKey.NotImplemented(); return null; }
		public virtual void GetData(Stream Stream) { TElCustomCryptoKey.NotImplemented(); }
		public virtual void PutData(Stream Data) { TElCustomCryptoKey.NotImplemented(); }
		public virtual void PutData(byte[] Data, int StartIndex, int Count) { TElCustomCryptoKey.NotImplemented(); }

		public bool IsExportable { get { return GetIsExportable(); } }
		public bool IsPersistent { get { return GetIsPersistent(); } }
		public string ObjectHandle { get { return GetObjectHandle(); } }
		public long Size { get { return GetSize(); } }
		public TElCustomCryptoProvider CryptoProvider { get { return FCryptoProvider; } }

		public virtual TElCustomCryptoObject.MetaClass GetMetaClass() { return TElCustomCryptoObject.MetaClass.Instance; }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected internal MetaClass() { }
			public virtual Type ActualType() { return typeof(TElCustomCryptoObject); }
			public static implicit operator Type(MetaClass aInst) { return aInst.ActualType(); }
			public virtual object @new(TElCustomCryptoProvider CryptoProvider) { return new TElCustomCryptoObject(CryptoProvider); }
		}
	}
}
