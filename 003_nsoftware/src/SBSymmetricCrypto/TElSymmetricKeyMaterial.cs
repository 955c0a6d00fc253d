/*
 * Wraps a symmetric key held by a crypto provider as key material. It exposes the key bytes, IV,
 * algorithm and length-check flag as properties that read and write the underlying FCryptoKey
 * rather than local fields. Every constructor follows the same order: zero the Win32 handles,
 * choose a provider, obtain or create the key, then force NoLengthChecks off. Keys can be
 * generated, loaded and saved as raw secrets, or derived from a password. Derivation uses PKCS#5
 * v2, BCrypt, scrypt or Argon2, routed through the nested MetaClass singleton into
 * DeriveKeyWithAlgorithm. Destroy and the finalizer both call Reset to free Windows CryptoAPI
 * handles.
 */
using System;
using System.IO;

namespace SBSymmetricCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSymmetricKeyMaterial : SBCustomCrypto.TElKeyMaterial
	{
		/// <summary>
		/// Windows CryptoAPI key handle; zero means none is held, and Reset frees it and returns it
		/// to zero.
		/// </summary>
		internal IntPtr FWin32Handle;
		/// <summary>
		/// Windows CryptoAPI provider context paired with FWin32Handle; Reset releases it after the
		/// key handle.
		/// </summary>
		internal IntPtr FWin32Prov;
		/// <summary>
		/// The flag is stored as a key property inside FCryptoKey, not in this object, so it stays
		/// with the key when the key is shared or cloned.
		/// </summary>
		internal bool GetNoLengthChecks()
		{
			bool Result = false;
			Result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBUtils.__Global.EmptyArray()), false);
			return Result;
		}

		internal void SetNoLengthChecks(bool Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		internal void SetKey(byte[] Value)
		{
			FCryptoKey.Value = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal void SetIV(byte[] Value)
		{
			FCryptoKey.IV = SBBufferUtils.__Global.CloneArray(Value);
		}

		public byte[] Key
		{
			get
			{
				return GetKey();
			}

			set
			{
				SetKey(value);
			}
		}


		public byte[] IV
		{
			get
			{
				return GetIV();
			}

			set
			{
				SetIV(value);
			}
		}


		/// <summary>
		/// Returns the key's own Value array directly, with no wrapping step in this method.
		/// </summary>
		internal byte[] GetKey()
		{
			byte[] Result = null;
			Result = FCryptoKey.Value;
			return Result;
		}

		internal byte[] GetIV()
		{
			byte[] Result = null;
			Result = FCryptoKey.IV;
			return Result;
		}

		/// <summary>
		/// Destroys the key handle before releasing the provider context it came from, and zeroes
		/// each handle so that a second call does nothing.
		/// </summary>
		protected internal void Reset()
		{
			if (FWin32Handle != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptDestroyKey(FWin32Handle);
				FWin32Handle = IntPtr.Zero;
			}
			if (FWin32Prov != IntPtr.Zero)
			{
				SBWinCrypt.__Global.CryptReleaseContext(FWin32Prov, 0);
				FWin32Prov = IntPtr.Zero;
			}
		}

		protected internal override int GetBits()
		{
			int Result = 0;
			Result = FCryptoKey.Bits;
			return Result;
		}

		protected internal override int GetAlgorithm()
		{
			int Result = 0;
			Result = FCryptoKey.Algorithm;
			return Result;
		}

		public int Algorithm
		{
			get
			{
				return GetAlgorithm();
			}

			set
			{
				SetAlgorithm(value);
			}
		}


		/// <summary>
		/// Reports the material as valid unconditionally, without consulting FCryptoKey.
		/// </summary>
		protected internal override bool GetValid()
		{
			bool Result = false;
			Result = true;
			return Result;
		}

		protected internal void SetAlgorithm(int Value)
		{
			FCryptoKey.ChangeAlgorithm(Value);

		}

		protected internal override bool GetExportable()
		{
			bool Result = false;
			Result = FCryptoKey.IsExportable;
			return Result;
		}

		public bool NoLengthChecks
		{
			get
			{
				return GetNoLengthChecks();
			}

			set
			{
				SetNoLengthChecks(value);
			}
		}

		
		/// <summary>
		/// When no provider is given, asks the default provider manager for one suitable for the
		/// fixed identifier 28706, and creates the key with that same identifier.
		/// </summary>
		public TElSymmetricKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov = null) : base()
		{
			FWin32Handle = new IntPtr(0);
			FWin32Prov = new IntPtr(0);
			if (Prov == null)
			{
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(28706, 0);
			}
			FCryptoKey = Prov.CreateKey(28706, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Wraps an existing key instead of creating one; a null Prov falls back to the key's own
		/// provider, and a null Key throws at the first member access.
		/// </summary>
		public TElSymmetricKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov = null) : base()
		{
			FWin32Handle = new IntPtr(0);
			FWin32Prov = new IntPtr(0);
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FCryptoKey = Key;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Resolves the provider in two steps: a null Prov is looked up through Manager, and a null
		/// Manager is replaced by the default manager first.
		/// </summary>
		public TElSymmetricKeyMaterial(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base()
		{
			FWin32Handle = new IntPtr(0);
			FWin32Prov = new IntPtr(0);
			if (Prov == null)
			{
				if (Manager == null)
				{
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				}
				Prov = Manager.GetSuitableProvider3(28706, 0);
			}
			FCryptoKey = Prov.CreateKey(28706, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Behaves like the key-and-provider constructor: Manager is accepted but not read, because
		/// the fallback provider always comes from the key.
		/// </summary>
		public TElSymmetricKeyMaterial(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base()
		{
			FWin32Handle = new IntPtr(0);
			FWin32Prov = new IntPtr(0);
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FCryptoKey = Key;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// The provider is still chosen with the fixed identifier 28706; Algorithm is used only
		/// when creating the key itself.
		/// </summary>
		public TElSymmetricKeyMaterial(int Algorithm, SBCryptoProv.TElCustomCryptoProvider Prov = null) : base()
		{
			FWin32Handle = new IntPtr(0);
			FWin32Prov = new IntPtr(0);
			if (Prov == null)
			{
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider3(28706, 0);
			}
			FCryptoKey = Prov.CreateKey(Algorithm, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		public TElSymmetricKeyMaterial(int Algorithm, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base()
		{
			FWin32Handle = new IntPtr(0);
			FWin32Prov = new IntPtr(0);
			if (Prov == null)
			{
				if (Manager == null)
				{
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				}
				Prov = Manager.GetSuitableProvider3(28706, 0);
			}
			FCryptoKey = Prov.CreateKey(Algorithm, 0, null);
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			FProvider = Prov;
		}

		/// <summary>
		/// Frees the Win32 handles, then returns the key to its own provider only if both the key
		/// and that provider are still alive, before clearing FProvider and running base cleanup.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			if (SBUtils.__Global.IsAlive(FCryptoKey) && SBUtils.__Global.IsAlive(FCryptoKey.CryptoProvider))
				FCryptoKey.CryptoProvider.ReleaseKey(ref FCryptoKey);
			FProvider = null;
			base.Destroy();
		}

		/// <summary>
		/// Only Reset runs here, and any exception is swallowed, because an exception escaping a
		/// finalizer would terminate the process.
		/// </summary>
		~TElSymmetricKeyMaterial()
		{
			try
			{
				Reset();
			}
			catch (Exception)
			{

			}
		}

        /// <summary>
        /// A Source that is null or not a TElSymmetricKeyMaterial fails the type test and throws.
        /// Otherwise the current key is released through FProvider, and a clone of the source key
        /// is made by the source key's own provider.
        /// </summary>
        public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			if (!(Source as TElSymmetricKeyMaterial is TElSymmetricKeyMaterial))
			{
				throw new EElSymmetricCryptoError("Invalid key material type");
			}
			FWin32Handle = (Source as TElSymmetricKeyMaterial).FWin32Handle;
			FWin32Prov = (Source as TElSymmetricKeyMaterial).FWin32Prov;
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElSymmetricKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElSymmetricKeyMaterial).FCryptoKey);
			FProvider = (Source as TElSymmetricKeyMaterial).FProvider;
		}

		public override void Generate(int Bits)
		{
			FCryptoKey.Generate(Bits, null, null, null);
		}

		/// <summary>
		/// Bits must be a multiple of 8, otherwise an error is thrown; for example, 128 bits gives
		/// 128 &gt;&gt; 3 = 16 random bytes, which are stored through the IV property.
		/// </summary>
		public virtual void GenerateIV(int Bits)
		{
			byte[] RandBytes = null;
			if ((Bits % 8) != 0)
			{
				throw new EElSymmetricCryptoError("Invalid input block size");
			}
			SBUtils.__Global.SetLength(ref RandBytes, Bits >> 3);
			SBRandom.__Global.SBRndGenerate(RandBytes, 0, Bits >> 3);
			IV = RandBytes;
		}

		/// <summary>
		/// Delegates with an empty salt string, which the next overload converts to UTF-8.
		/// </summary>
		public void DeriveKey(int Bits, string Password)
		{
			DeriveKey(Bits, Password, "");
		}

		/// <summary>
		/// The salt string is encoded as UTF-8, and the temporary array is released once derivation
		/// has finished.
		/// </summary>
		public void DeriveKey(int Bits, string Password, string Salt)
		{
			byte[] saltBytes = SBStrUtils.__Global.StrToUTF8(Salt);
			DeriveKey(Bits, Password, saltBytes);
			SBUtils.__Global.ReleaseArray(ref saltBytes);
		}

		/// <summary>
		/// Uses the library-wide default iteration count from G_DefDeriveKeyIterations.
		/// </summary>
		public void DeriveKey(int Bits, string Password, byte[] Salt)
		{
			DeriveKey(Bits, Password, Salt, __Global.G_DefDeriveKeyIterations);
		}

		/// <summary>
		/// Always derives with PKCS#5 v2 through the MetaClass singleton, stores the result as the
		/// key, then releases the temporary buffer.
		/// </summary>
		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations)
		{
			byte[] KeyMat = TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, TSBKeyDerivationAlgorithm.kdaPKCS5v2);
			SetKey(KeyMat);
			SBUtils.__Global.ReleaseArray(ref KeyMat);
		}

		/// <summary>
		/// Like the previous overload but lets the caller choose the HMAC used as the pseudo-random
		/// function.
		/// </summary>
		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations, int HMACAlgorithm)
		{
            TSBKeyDerivationAlgorithm TmpAlgorithm = TSBKeyDerivationAlgorithm.kdaPKCS5v2;
            byte[] KeyMat = TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, TmpAlgorithm, HMACAlgorithm);
            SetKey(KeyMat);
			SBUtils.__Global.ReleaseArray(ref KeyMat);
		}

		public static byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
		{
			return DeriveKeyWithAlgorithm(TElSymmetricKeyMaterial.MetaClass.Instance, Bits, Password, Salt, Iterations, Algorithm);
		}

		public static byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
		{
            return DeriveKeyWithAlgorithm(TElSymmetricKeyMaterial.MetaClass.Instance, Bits, Password, Salt, Iterations, Algorithm, HMACAlgorithm);
		}

		/// <summary>
		/// Hands the raw secret bytes from Buffer[Index..Index+Size) to the key's ImportSecret.
		/// </summary>
		public virtual void Load(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}

		public virtual void Save(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		/// <summary>
		/// The first Save call runs with a null buffer to learn the needed size in tempSize. The
		/// buffer is then sized to it, filled by a second call and written to the stream.
		/// </summary>
		public override void Save(Stream Stream)
		{
			byte[] tempBuf = null;
			int tempSize = 0;
			Save(ref tempBuf, 0, ref tempSize);
			SBUtils.__Global.SetLength(ref tempBuf, tempSize);
			Save(ref tempBuf, 0, ref tempSize);
			SBStreams.__Global.StreamWrite(Stream, tempBuf, 0, tempSize);
			SBUtils.__Global.ReleaseArray(ref tempBuf);
		}

		public bool ImportEncryptedSymmetricKeyWin32(byte[] EncryptedKey, int SymAlgorithm, int PKAlgorithm, byte[] SymAlgParams, IntPtr hProv, IntPtr hUserKey)
		{
			bool Result = false;
			return Result;
		}

		public override void Persistentiate()
		{
			FCryptoKey.Persistentiate(null);
		}

		/// <summary>
		/// Builds a fresh instance on the same provider, then copies state through Assign, which
		/// replaces the freshly created key with a clone of this one.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Clone()
		{
			SBCustomCrypto.TElKeyMaterial Result = null;
			Result = new TElSymmetricKeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Moves the key to another provider by serializing it. The secret is saved to a memory
		/// stream and rewound, a new material with the same Algorithm is created on the target
		/// provider, and the bytes are loaded into it. The stream is freed even if a step throws.
		/// </summary>
		public override SBCustomCrypto.TElKeyMaterial Copy(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			SBCustomCrypto.TElKeyMaterial Result = null;
			MemoryStream MS = new MemoryStream();
			try
			{
				Save(MS);
				MS.Position = 0;
				SBCustomCrypto.TElKeyMaterial tempObject;
				tempObject = new TElSymmetricKeyMaterial(Algorithm, CryptoProvider);
				((TElSymmetricKeyMaterial)tempObject).Load(MS.ToArray(), 0, (int)MS.Length);
				Result = tempObject;
			}
			finally
			{
				object TempObj = MS;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				MS = (MemoryStream)TempObj;
			}
			return Result;
		}


		public virtual MetaClass GetMetaClass()
		{
			return TElSymmetricKeyMaterial.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton class reference for TElSymmetricKeyMaterial: its CreateInstance overloads
		/// mirror the constructors, and it converts implicitly to the Type that ActualType reports.
		/// </summary>
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			public virtual Type ActualType()
			{
				return typeof(TElSymmetricKeyMaterial);
			}
			
			public static implicit operator Type(MetaClass aInst)
			{
				return aInst.ActualType();
			}
			
			/// <summary>
			/// Not public, so outside code reaches the class reference only through Instance.
			/// </summary>
			protected internal MetaClass()
			{
				
			}
			
			public virtual object CreateInstance(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Prov);
			}
			
			public virtual object CreateInstance(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Prov);
			}
			
			public virtual object CreateInstance(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Manager, Prov);
			}
			
			public virtual object CreateInstance(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Manager, Prov);
			}
			
			public virtual object CreateInstance(int Algorithm, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Algorithm, Prov);
			}
			
			public virtual object CreateInstance(int Algorithm, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Algorithm, Manager, Prov);
			}
			
			/// <summary>
			/// Forwards to the static DeriveKeyWithAlgorithm, passing this object as the
			/// class-reference argument.
			/// </summary>
			public virtual byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
			{
				return TElSymmetricKeyMaterial.DeriveKeyWithAlgorithm(this, Bits, Password, Salt, Iterations, Algorithm);
			}

			public virtual byte[] DeriveKeyMaterial(int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
			{
				return TElSymmetricKeyMaterial.DeriveKeyWithAlgorithm(this, Bits, Password, Salt, Iterations, Algorithm, HMACAlgorithm);
			}
		}
		
		/// <summary>
		/// Ignores the class-reference argument and re-enters through MetaClass.Instance with the
		/// fixed HMAC identifier 29441, so every path ends in the seven-argument overload.
		/// </summary>
		public static byte[] DeriveKeyWithAlgorithm(TElSymmetricKeyMaterial.MetaClass _, int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm)
		{
			byte[] Result = TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(Bits, Password, Salt, Iterations, Algorithm, 29441);
			return Result;
		}
		
		/// <summary>
		/// Dispatches on Algorithm; an enum value matching no case leaves Result null.
		/// </summary>
		public static byte[] DeriveKeyWithAlgorithm(TElSymmetricKeyMaterial.MetaClass _, int Bits, string Password, byte[] Salt, int Iterations, TSBKeyDerivationAlgorithm Algorithm, int HMACAlgorithm)
		{
			byte[] Result = null;
			byte[] TmpPassword = null;
			SBPKCS5.TElPKCS5PBE KeyDerivator;
			switch (Algorithm)
			{
				case TSBKeyDerivationAlgorithm.kdaPKCS5v2:
					// The PKCS#5 deriver is created with the requested HMAC, then given the salt,
					// iteration count and pseudo-random function before deriving Bits of output.
					// It is freed in the finally block even if derivation throws.
					KeyDerivator = new SBPKCS5.TElPKCS5PBE(28677, HMACAlgorithm, true);
					try
					{
						KeyDerivator.Salt = Salt;
						KeyDerivator.IterationCount = Iterations;
						KeyDerivator.PseudoRandomFunction = HMACAlgorithm;
						Result = KeyDerivator.DeriveKey(Password, Bits);
					}
					finally
					{
						object TempObj;
						TempObj = KeyDerivator;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyDerivator = (SBPKCS5.TElPKCS5PBE)TempObj;
					}
					break;
				case TSBKeyDerivationAlgorithm.kdaBCrypt:
				case TSBKeyDerivationAlgorithm.kdaBCrypt2a:
					{
						// Requests above 192 bits throw before any work is done.
						if (Bits > 192)
						{
							throw new SBBCrypt.EElBCryptException("BCrypt key derivation function output length is limited to 192 bits");
						}
                        TmpPassword = SBStrUtils.__Global.StrToUTF8(Password); 
						// For the 2a variant, a terminating zero byte is appended to the UTF-8
						// password when it is empty or does not already end in zero; for example,
						// the three bytes of "abc" become four.
						if (((Algorithm == TSBKeyDerivationAlgorithm.kdaBCrypt2a) && ((TmpPassword == null) || (TmpPassword.Length == 0) || (TmpPassword[TmpPassword.Length - 1] != 0))))
						{
							TmpPassword = SBBufferUtils.__Global.SBConcatArrays(TmpPassword, (byte)0);
						}
						// Iterations is passed as the BCrypt cost argument, and the password bytes
						// are released right after use.
						Result = SBBCrypt.TElBCrypt.EncryptRaw(Iterations, TmpPassword, Salt);
						SBUtils.__Global.ReleaseArray(ref TmpPassword);
						// Output longer than Bits / 8 bytes is cut down to that length, so Bits =
						// 128 keeps the first 16 bytes. Because of integer division, 130 would
						// also give 16.
						int OutputSize = Bits / 8;
						if (OutputSize < (Result != null ? Result.Length : 0))
						{
							Result = SBStrUtils.__Global.SBCopy(Result, 0, OutputSize);
						}
						break;
					}
				case TSBKeyDerivationAlgorithm.kdaSCrypt:
					// Iterations is passed as the first cost argument, followed by the fixed
					// values 8 and 1, and the output length is Bits / 8 bytes.
					Result = SBScrypt.__Global.scrypt(Password, Salt, (ulong)(long)Iterations, 8ul, 1ul, (uint)(Bits / 8));
					break;
				case TSBKeyDerivationAlgorithm.kdaArgon2i:
					TmpPassword = SBStrUtils.__Global.StrToUTF8(Password); 
					// The three Argon2 cases differ only in the mode argument: 0 for Argon2i, 1
					// for Argon2d and 2 for Argon2id. Memory cost and parallelism come from
					// library-wide globals, and the UTF-8 password buffer is released after
					// hashing.
					Result = SBArgon2.__Global.Argon2Hash((uint)Iterations, (uint)(__Global.G_Argon2MemoryCost), (uint)(__Global.G_Argon2Parallelism), TmpPassword, Salt, (uint)(Bits / 8), 0, 19);
					SBUtils.__Global.ReleaseArray(ref TmpPassword);
					break;
				case TSBKeyDerivationAlgorithm.kdaArgon2d:
					TmpPassword = SBStrUtils.__Global.StrToUTF8(Password); 
					Result = SBArgon2.__Global.Argon2Hash((uint)Iterations, (uint)(__Global.G_Argon2MemoryCost), (uint)(__Global.G_Argon2Parallelism), TmpPassword, Salt, (uint)(Bits / 8), 1, 19);
					SBUtils.__Global.ReleaseArray(ref TmpPassword);
					break;
				case TSBKeyDerivationAlgorithm.kdaArgon2id:
					TmpPassword = SBStrUtils.__Global.StrToUTF8(Password); 
					Result = SBArgon2.__Global.Argon2Hash((uint)Iterations, (uint)(__Global.G_Argon2MemoryCost), (uint)(__Global.G_Argon2Parallelism), TmpPassword, Salt, (uint)(Bits / 8), 2, 19);
					SBUtils.__Global.ReleaseArray(ref TmpPassword);
					break;
			}
			return Result;
		}
	}
}
