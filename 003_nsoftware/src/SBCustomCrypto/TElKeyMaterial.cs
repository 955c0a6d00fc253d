namespace SBCustomCrypto
{
	/// <summary>
	/// Base for key material wrappers around a provider key. This class only holds references;
	/// whether the key gets released depends on calling Invalidate, since Destroy and ForgetKey
	/// just drop the reference.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElKeyMaterial : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The underlying crypto key.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoKey FCryptoKey;
		
		protected internal SBCryptoProv.TElCustomCryptoProvider FProvider;
		/// <summary>
		/// User defined variant value to store some information
		/// </summary>
		/// <remarks>
		/// Use this property to store user defined variant value
		/// </remarks>

		protected internal object FTag;
		
		
		/// <summary>
		/// Base stubs report not valid, 0 bits and not exportable; subclasses override them.
		/// </summary>
		protected internal virtual bool GetValid()
		{
			bool Result = false; return Result;
		}

		protected internal virtual int GetBits()
		{
			int Result = 0; return Result;
		}

		protected internal virtual bool GetExportable()
		{
			bool Result = false; return Result;
		}

		protected internal virtual int GetAlgorithm()
		{
			int Result;
			// 32767 is returned when no key is attached.
			if (FCryptoKey != null)
				Result = FCryptoKey.Algorithm;
			else
				Result = 32767;
			return Result;
		}

		protected internal byte[] GetKeyID()
		{
			byte[] Result;
			if (FCryptoKey != null)
			{
				// The ID is looked up in order: generic ID, then PKCS#11 ID, then the container
				// name. The first non-empty value wins.
				Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
				if ((Result == null?0:Result.Length) == 0)
					Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, SBUtils.__Global.EmptyArray());
				if ((Result == null?0:Result.Length) == 0)
					Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME, SBUtils.__Global.EmptyArray());
			}
			else
				Result = SBUtils.__Global.EmptyArray();
			return Result;
		}

		protected internal void SetKeyID(byte[] Value)
		{
			if (FCryptoKey != null)
			{
				// The same value is written to all three properties, so the getter returns it
				// whichever property it checks first.
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, Value);
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_CONTAINERNAME, Value);
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, Value);
			}
		}

		protected internal byte[] GetKeySubject()
		{
			byte[] Result;
			if (FCryptoKey != null)
				Result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT, SBUtils.__Global.EmptyArray());
			else
				Result = SBUtils.__Global.EmptyArray();
			return Result;
		}

		protected internal void SetKeySubject(byte[] Value)
		{
			if (FCryptoKey != null)
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT, Value);
		}

		protected internal string GetProviderName()
		{
			string Result;
			if (FCryptoKey != null)
				Result = SBStrUtils.__Global.UTF8ToStr(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME, SBUtils.__Global.EmptyArray()));
			else
				Result = "";
			return Result;
		}

		protected internal void SetProviderName(string Value)
		{
			if (FCryptoKey != null)
				FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_WIN32_PROVIDERNAME, SBStrUtils.__Global.StrToUTF8(Value));
		}


		/// <summary>
		/// Initializes a key material object.
		/// </summary>
		/// <remarks>
		/// Create a new instance of TElKeyMaterial. No key material, only
		/// a brand new form.
		/// </remarks>
		
		// -----------------------------------------------------
		public TElKeyMaterial() : base()
		{
			// FProvider is left at its default null here.
			FCryptoKey = null;
			FTag = null;
		}

		
		
		// -----------------------------------------------------
		/// <summary>
		/// Initializes a key material object.
		/// </summary>
		/// <param name="Key">
		/// An existing crypto key object the new key material object will operate on.
		/// </param>
		/// <param name="Prov">
		/// The crypto provider of the key. If null, the key's own provider is used.
		/// </param>
		/// <remarks>
		/// Create a new instance of TElKeyMaterial that uses the given key
		/// and crypto provider.
		/// </remarks>
		public TElKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov) : base()
		{
			// When Prov is null, Key must be non-null, because its own provider is taken.
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
			FTag = null;
		}

		
		
		/// <summary>
		/// Destructor
		/// </summary>
		public override void Destroy()
		{
			// Only the reference is cleared; the key is not released through its provider.
			FCryptoKey = null;
			base.Destroy();
		}


		// -----------------------------------------------------
		/// <summary>
		/// Generates a new key material object.
		/// </summary>
		/// <param name="Bits">
		/// Length of generated key in bits.
		/// </param>
		public virtual void Generate(int Bits)
		{
		}

		
		// -----------------------------------------------------
		/// <summary>
		/// Saves the key object to the stream.
		/// </summary>
		/// <param name="Stream">
		/// Stream to save key to.
		/// </param>
		public virtual void Save(System.IO.Stream Stream)
		{
		}

		
		// -----------------------------------------------------
		/// <summary>
		/// Loads the key from the stream.
		/// </summary>
		/// <param name="Stream">
		/// Stream to load the key from.
		/// </param>
		public virtual void Load(System.IO.Stream Stream, int Count = 0)
		{
		}

		/// <summary>
		/// Copies key material properties from another object.
		/// </summary>
		/// <param name="Source">
		/// Source key material object.
		/// </param>
		public virtual void Assign(TElKeyMaterial Source)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Not implemented");
		}

		/// <summary>
		/// Compares the key material with another key material instance.
		/// </summary>
		/// <param name="Source">
		/// Source key material object.
		/// </param>
		/// <param name="PublicOnly">
		/// The flag determing whether to compare public or secret (private or symmetric) portion of the key.
		/// </param>
		public virtual bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Not implemented");
		}

		/// <summary>
		/// Clones the key material.
		/// </summary>
		public virtual TElKeyMaterial Clone()
		{
			throw new SBBaseClasses.ESecureBlackboxError("Not implemented");
		}

		/// <summary>
		/// Copies the key material.
		/// </summary>
		/// <param name="CryptoProv">
		/// Crypto provider to be used for the copy.
		/// </param>
		public virtual TElKeyMaterial Copy(SBCryptoProv.TElCustomCryptoProvider CryptoProv)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Not implemented");
		}

		/// <summary>
		/// Associates a given key object with the keymaterial instance. Used for cloning like operations.
		/// </summary>
		/// <param name="Key">
		/// The key to be associated with the current instance.
		/// </param>
		public virtual void AssignCryptoKey(SBCryptoProv.TElCustomCryptoKey Key)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Not implemented");
		}

		/// <summary>
		/// Stores the key in persistent storage of the provider.
		/// </summary>
		public virtual void Persistentiate()
		{
			if (FCryptoKey != null)
				FCryptoKey.Persistentiate(null);
		}

		/// <summary>
		/// Dereferences the key from the provider.
		/// </summary>
		/// <remarks>
		/// This method releases the key through its crypto provider
		/// if both the key and the provider are alive.
		/// </remarks>
		public virtual void Invalidate()
		{
			// Release goes through the key's own provider, not FProvider, and only when both the
			// key and that provider are alive.
			if (SBUtils.__Global.IsAlive(FCryptoKey) && SBUtils.__Global.IsAlive(FCryptoKey.CryptoProvider))
				FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
		}

		/// <summary>
		/// Removes the managed crypto key object from management.
		/// </summary>
		/// <remarks>
		/// The key is neither released nor destroyed; the caller remains
		/// responsible for it.
		/// </remarks>
		public virtual void ForgetKey()
		{
			// Once cleared, the accessors that check for a null key return their empty or default
			// values.
			FCryptoKey = null;
		}


		/// <summary>
		/// Specifies if the underlying key object is exportable.
		/// </summary>
		public bool Exportable { get { return GetExportable(); } }

		/// <summary>
		/// Specifies whether the key material holds a valid key.
		/// </summary>
		public bool Valid { get { return GetValid(); } }

		/// <summary>
		/// Specifies the size of a key in bits.
		/// </summary>
		public int Bits { get { return GetBits(); } }

		/// <summary>
		/// Provides access to the internal crypto key.
		/// </summary>
		/// <remarks>
		/// Use this property with care. Never destroy the key object
		/// returned by this property's get accessor.
		/// </remarks>
		public SBCryptoProv.TElCustomCryptoKey CryptoKey { get { return FCryptoKey; } }

		/// <summary>
		/// Specifies the algorithm this key can be used with.
		/// </summary>
		/// <remarks>
		/// This property is returned from the key object directly.
		/// </remarks>
		public int Algorithm { get { return GetAlgorithm(); } }

		/// <summary>
		/// Specifies the ID of the key.
		/// </summary>
		/// <remarks>
		/// The value is read from the key's ID, PKCS#11 ID or container name property,
		/// whichever is set first. Setting it updates all three properties.
		/// </remarks>
		public byte[] KeyID
		{ 
			get
			{
				var This = this;
				return This.GetKeyID();
			}
			set
			{
				var This = this;
				This.SetKeyID(value);
			}
		}

		/// <summary>
		/// Specifies the subject name of the PKCS#11 key.
		/// </summary>
		/// <remarks>
		/// This property is stored in the key object's properties and, hence,
		/// is only useful with PKCS#11 keys.
		/// </remarks>
		public byte[] KeySubject
		{
			get
			{
				var This = this;
				return This.GetKeySubject();
			}
			set
			{
				var This = this;
				This.SetKeySubject(value);
			}
		}

		/// <summary>
		/// Specifies the name of the provider the key should be obtained from.
		/// </summary>
		public string ProviderName
		{
			get
			{
				var This = this;
				return This.GetProviderName();
			}
			set
			{
				var This = this;
				This.SetProviderName(value);
			}
		}

		/// <summary>
		/// Represents user defined variant value.
		/// </summary>
		/// <remarks>
		/// Use this property to store user defined variant value
		/// </remarks>
		public object Tag
		{
			get { return FTag; }
			set { FTag = value; }
		}
	}
}
