/*
 * Provides the shared behaviour of smart card key containers, leaving storage, listing and key
 * creation to subclasses through abstract members. A container starts closed, and Open must
 * succeed before most key and object operations, because they first call CheckOpened. Public add,
 * generate and list requests check the algorithm class or object type, then dispatch to the
 * abstract members; both listings go through ConditionallyListObjects with one of two filter
 * callbacks. Keys and objects are released or deleted through the owning crypto provider, and a
 * pooled shared resource taken in the constructor serves Lock and Unlock.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security;

namespace SBCryptoProvCard
{
	using SBSharedResource;
	using SBUtils;
	using SBStreams;
	using SBBitConverter;
	using SBLDAPUtils;
	using SBASN1Tree;
	using SBASN1;
	using SBASN1Tags;
	using SBStringUtils;
	using SBCryptoProv;
	using SBStringList;
	using SBConstants;
	using SBBigInteger;
	
	public abstract class TElSmartCardCryptoKeyContainer : TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Set by Open, cleared by Close and tested by CheckOpened.
		/// </summary>
		protected internal bool FOpened;

		/// <summary>
		/// Taken from Open's ReadOnly argument and reported by GetIsReadOnly.
		/// </summary>
		protected internal bool FReadOnly;

		/// <summary>
		/// Acquired from the global shared resource pool in the constructor and returned to it in
		/// Destroy; Lock takes its writer side and Unlock calls Done on it.
		/// </summary>
		protected internal TElSharedResource FLock;

		/// <summary>
		/// Single listing routine behind ListKeys and ListObjects: keys pass an empty object type
		/// with KeyObjectConditionFunc, objects pass the caller's type with
		/// NonKeyObjectConditionFunc.
		/// </summary>
		protected internal abstract int ConditionallyListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TSBSmartCardConditionalListFunc ConditionFunc, TElCPParameters Params = null);

		protected internal abstract bool KeyObjectConditionFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, TElCPParameters Pars);

		protected internal abstract bool NonKeyObjectConditionFunc(object Sender, object Obj, byte[] ObjType, object AssociatedWithObj, object Data, TElCPParameters Pars);

		/// <summary>
		/// Reached only from AddKey, once it has classified the key's algorithm as symmetric;
		/// AddPublicKey likewise once it is a public-key algorithm.
		/// </summary>
		protected internal abstract string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params);

		protected internal abstract void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params);

		protected internal abstract string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params);

		/// <summary>
		/// GenerateSymmetricKey is reached only from GenerateKey, and GeneratePublicKeyPair only
		/// from GenerateKeyPair, each after the algorithm class check.
		/// </summary>
		protected internal abstract string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params);

		protected internal abstract void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params);

		protected internal override bool GetIsPersistent()
		{
			return true;
		}

		protected internal override bool GetIsReadOnly()
		{
			return FReadOnly;
		}

		protected internal override TSBKeyContainerAccessMode GetAccessMode()
		{
			// Only instant access is reported, though Open and SupportsAccessMode also accept the
			// default mode.
			return TSBKeyContainerAccessMode.kcamInstant;
		}

		protected internal override void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			// Containers of this class are opened, never created or deleted through it; Delete
			// throws the same error.
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
		{
			// The container has no ID of its own: a null or empty ID opens it, and any non-empty
			// ID is reported as not found.
			if (!(string.ReferenceEquals(ID, null)) && ID.Length > 0)
				throw new EElSmartCardCryptoProviderError(88114, "Key container not found");
			switch (AccessMode)
			{
				case TSBKeyContainerAccessMode.kcamDefault:
				case TSBKeyContainerAccessMode.kcamInstant:
					break;
				default:
					throw new EElSmartCardCryptoProviderError(88115, "Unsupported key container access mode");
			}
			// Open does not test FOpened, so opening an open container only replaces the read-only
			// flag.
			FOpened = true;
			FReadOnly = ReadOnly;
		}

		protected internal override void Close(TElCPParameters Params = null)
		{
			// A second Close in a row throws, since the first has already cleared FOpened.
			CheckOpened();
			FOpened = false;
		}

		protected internal override void Delete(TElCPParameters Params = null)
		{
			throw new EElSmartCardCryptoProviderError(88066, "Feature not available");
		}

		protected internal void CheckOpened()
		{
			if (!(FOpened))
				throw new EElSmartCardCryptoProviderError(88116, "Container not opened");
		}

		/// <summary>
		/// Default that always throws; AddObject dispatches X.509 certificate content here, so a
		/// subclass must override it to store certificates. CreateDataObject plays the same role
		/// for data objects.
		/// </summary>
		protected internal virtual string CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		}

		protected internal virtual string CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			throw new EElSmartCardCryptoProviderError(88067, "Unsupported operation");
		}

		public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
		{
			switch (Mode)
			{
				case TSBKeyContainerAccessMode.kcamDefault:
				case TSBKeyContainerAccessMode.kcamInstant:
					return true;
				default:
					return false;
			}
		}

		public TElSmartCardCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			// The lock is taken here, not in Open, so it exists for the object's whole life
			// regardless of open state.
			FLock = SBSharedResource.__Global.SharedResourcePool().Acquire();
		}

		public override void Destroy()
		{
			// ReleaseAndNil hands the lock back to the pool and nulls the field before the base
			// teardown runs.
			SBSharedResource.__Global.SharedResourcePool().ReleaseAndNil(ref FLock);
			base.Destroy();
		}

		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			CheckOpened();
			// Only keys whose back-reference names this container are accepted; the reference is
			// cleared before the provider releases the key, so the key no longer claims this
			// container.
			if ((Key is TElSmartCardCryptoKey) && (Key as TElSmartCardCryptoKey).FKeyContainer == this)
			{
				(Key as TElSmartCardCryptoKey).FKeyContainer = null;
				FCryptoProvider.ReleaseKey(ref Key);
			}
			else
				throw new EElSmartCardCryptoProviderError(88118, "Key does not originate from this key container object");
		}

		public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			CheckOpened();
			// The symmetric test runs first; a key in neither algorithm class raises "Wrong key
			// type".
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
				return AddSymmetricKey(Key, Params);
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
				return AddPublicKey(Key, Params);
			else
				throw new EElSmartCardCryptoProviderError(88103, "Wrong key type");
		}

		public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
		{
			CheckOpened();
			AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
		}

		public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null)
		{
			CheckOpened();
			// Only symmetric algorithms are generated here; public-key algorithms must go through
			// GenerateKeyPair, which needs two handles.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				return GenerateSymmetricKey(Algorithm, Bits, Params);
			else
				throw new EElSmartCardCryptoProviderError(88103, "Wrong key type");
		}

		public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
		{
			CheckOpened();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
			else
				throw new EElSmartCardCryptoProviderError(88103, "Wrong key type");
		}

		public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			CheckOpened();
			FCryptoProvider.DeleteKey(ref Key);
		}

		public override void RemoveKey(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			// The handle is turned into a key object first, because the provider deletes keys by
			// object.
			TElCustomCryptoKey Key = this.AcquireKey(Handle, null);
			FCryptoProvider.DeleteKey(ref Key);
		}

		public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			// Shorter overloads pass StartIndex 0 and MaxCount -1 to the full overload.
			return ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
		}

		public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			// ListKeys itself does not call CheckOpened.
			return ConditionallyListObjects(HandleList, SBUtils.__Global.EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, this.KeyObjectConditionFunc, Params);
		}

		public override void ClearKeys()
		{
			CheckOpened();
			TElStringList Handles = new TElStringList();
			try
			{
				// An empty associated handle is passed, then every listed handle is acquired and
				// removed.
				ListKeys(Handles, "", null);
				for (int Index = 0; Index < Handles.Count; Index++)
				{
					// Errors are swallowed per key, so one handle that cannot be acquired or
					// removed does not stop the rest from being cleared.
					try
					{
						TElCustomCryptoKey Key = AcquireKey(Handles[Index], null);
						if (Key != null)
							RemoveKey(Key, null);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				// FreeAndNil works on an object reference, so the list is boxed into a local and
				// the nulled result copied back.
				object HandlesObj = Handles;
				SBUtils.__Global.FreeAndNil(ref HandlesObj);
				Handles = (TElStringList)HandlesObj;
			}
		}

		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			CheckOpened();
			// Same ownership test as ReleaseKey: objects acquired from another container are
			// refused, and the back-reference is cleared before the provider release.
			if ((Obj is TElSmartCardCryptoObject) && (Obj as TElSmartCardCryptoObject).KeyContainer == this)
			{
				(Obj as TElSmartCardCryptoObject).SetKeyContainer(null);
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
				throw new EElSmartCardCryptoProviderError(88121, "Object was not acquired from this container");
		}

		public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			CheckOpened();
			System.IO.MemoryStream DataStream = new System.IO.MemoryStream();
			try
			{
				Obj.GetData(DataStream);
				// The stream is rewound after GetData wrote to it; left at its end, the stream
				// overload would see zero remaining bytes and store empty content.
				DataStream.Position = 0L;
				return AddObject(Obj.ObjectType, DataStream, SBStreams.__Global.StreamSize(DataStream), Params);
			}
			finally
			{
				object StreamObj = DataStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				DataStream = (System.IO.MemoryStream)StreamObj;
			}
		}

		public override string AddObject(byte[] ObjectType, TElCPParameters Params = null)
		{
			CheckOpened();
			// Creates an object of the given type with no content: an empty array and size 0.
			return AddObject(ObjectType, SBUtils.__Global.EmptyArray(), 0, 0, Params);
		}

		public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null)
		{
			CheckOpened();
			// The type is matched by byte content, not by reference, so any array equal to the
			// constant qualifies.
			if (SBBufferUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				return CreateCertificateObject(Data, StartIndex, Size, Params);
			else if (SBBufferUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				return CreateDataObject(Data, StartIndex, Size, Params);
			else
				throw new EElSmartCardCryptoProviderError(88123, "Unsupported object type");
		}

		/// <summary>
		/// No CheckOpened here; the byte-array overload it calls performs that check. Count is
		/// clipped to the bytes left: with 100 remaining, -1 gives 100, 40 gives 40 and 500 gives
		/// 100.
		/// </summary>
		public override string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, TElCPParameters Params = null)
		{
			byte[] Buffer = null;
			if (Count < 0L)
				Count = SBStreams.__Global.StreamBytesRemaining(Stream);
			else
				Count = SBUtils.__Global.Min(SBStreams.__Global.StreamBytesRemaining(Stream), Count);
			SBUtils.__Global.SetLength(ref Buffer, (int)Count);
			try
			{
				Stream.Read(Buffer, 0, (Buffer != null)?(Buffer.Length):(0));
				return AddObject(ObjectType, Buffer, 0, (Buffer != null)?(Buffer.Length):(0), Params);
			}
			finally
			{
				// The buffer is released in finally, whether the add succeeds or throws.
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
		}

		public override void RemoveObject(string Handle, TElCPParameters Params = null)
		{
			CheckOpened();
			// Acquires the object from its handle, then deletes it through the provider, as
			// RemoveKey does for keys.
			TElCustomCryptoObject Obj = this.AcquireObject(Handle, null);
			FCryptoProvider.DeleteObject(ref Obj);
		}

		public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			CheckOpened();
			FCryptoProvider.DeleteObject(ref Obj);
		}

		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			return ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
		}

		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			return ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, this.NonKeyObjectConditionFunc, Params);
		}

		public override void ClearObjects()
		{
			CheckOpened();
			TElStringList Handles = new TElStringList();
			try
			{
				// An empty object type and empty associated handle are passed; each listed handle
				// is then acquired and removed, ignoring per-object errors as ClearKeys does.
				ListObjects(Handles, SBUtils.__Global.EmptyArray(), "", null);
				for (int Index = 0; Index < Handles.Count; Index++)
				{
					try
					{
						TElCustomCryptoObject Obj = AcquireObject(Handles[Index], null);
						if (Obj != null)
							this.RemoveObject(Obj, null);
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				object HandlesObj = Handles;
				SBUtils.__Global.FreeAndNil(ref HandlesObj);
				Handles = (TElStringList)HandlesObj;
			}
		}

		public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
		{
			// Always throws; callers cannot duplicate a smart card container.
			throw new EElSmartCardCryptoProviderError(88122, "Cannot clone this container");
		}

		public override void Lock()
		{
			CheckOpened();
			// Lock and Unlock both require the container to be open, so an Unlock issued after
			// Close throws, though the writer lock is still released.
			FLock.WaitToWrite();
		}

		public override void Unlock()
		{
			try
			{
				CheckOpened();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Update, Commit and Persistentiate are empty: this class keeps nothing pending to write.
		/// </summary>
		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		public override void Persistentiate(TElCPParameters Params = null)
		{
		}

		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
		{
			// Properties are not stored: SetContainerProp discards the value, so a later get still
			// returns the caller's Default.
			return Default;
		}

		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
		}

		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			// Attributes are not stored either; AProtected is always reported false and Default
			// returned.
			AProtected = false;
			return Default;
		}

		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
		}
		
		public new class MetaClass : TElCustomCryptoKeyContainer.MetaClass
		{
			/// <summary>
			/// Single shared instance, returned both by Instance and by GetMetaClass.
			/// </summary>
			internal static readonly TElSmartCardCryptoKeyContainer.MetaClass J = new MetaClass();

			public MetaClass()
			{
			}

			public new static TElSmartCardCryptoKeyContainer.MetaClass Instance
			{
				get
				{
					return J;
				}
			}

			public override Type ActualType
			{
				get
				{
					// Reports this abstract type itself.
					return typeof(TElSmartCardCryptoKeyContainer);
				}
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				// Always throws, because this abstract class cannot be constructed through its
				// metaclass.
				throw new Exception("abstract method");
			}
		}

		public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return TElSmartCardCryptoKeyContainer.MetaClass.J;
		}
	}
}
