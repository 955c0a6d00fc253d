using System;
using SBStrUtils;
using SBBaseClasses;
#region Class TElDKSignature
namespace SBDomainKeys
{
	/* TElDKSignature */
	/// <summary>Represents a DomainKey signature record.
	/// </summary>
	public class TElDKSignature : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FAvailable;
		protected internal short FHCanonicalization;
		protected internal short FBCanonicalization;
		protected internal SBHashFunction.TElHashFunction FHashSHA1;
		protected internal SBHashFunction.TElHashFunction FHashSHA256;
		protected internal SBHashFunction.TElHashFunction FHashSHA1_L;
		protected internal SBHashFunction.TElHashFunction FHashSHA256_L;
		protected internal byte[] FData;
		protected internal short FDigestAlgorithm;
		protected internal string FDomain;
		protected internal string FAddress;
		protected internal string FHeaderFields;
		protected internal int FIndex;
		protected internal bool FHashed;
		protected internal short FQueryType;
		protected internal string FSelector;
		protected internal short FSignatureAlgorithm;
		protected internal string FSourceBodyHashLimitString;
		protected internal string FBodyHashLimitString;
		protected internal SBMath.TLInt FBodyHashLimit;
		protected internal SBMath.TLInt FBodyHashDone;
		protected internal DateTime FSignatureTime;
		protected internal DateTime FSignatureExpired;
		protected internal SBMIME.TElMessageHeaderField FSignatureField;
		protected internal string GetBodyHashLimit()
		{
			string Result = FBodyHashLimitString;
			return Result;
		}

		protected internal void SetBodyHashLimit(string Data)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(Data))
			{
				SBMath.__Global.LInit(ref FBodyHashDone, new string('0', 1));
				SBMath.__Global.LInit(ref FBodyHashLimit, new string('0', 1));
				FBodyHashLimitString = new string('0', 1);
				int i = 0;
				// Any character outside '0'..'9' stops the scan early. The method then returns
				// with the limit and its string already reset, so a bad value reads back as "0",
				// not as the input. An empty value skips all of this and keeps the previous limit.
				while ((i <= ((Data != null) ? Data.Length : 0) - 1) && (Data[i] >= 48u) && (Data[i] <= 57u))
					i++;
				if (i <= ((Data != null) ? Data.Length : 0) - 1)
					return;
				string s = Data;
				SBMath.TLInt i1;
				SBMath.__Global.LCreate(out i1);
				SBMath.TLInt i2;
				SBMath.__Global.LCreate(out i2);
				// Folds the digits left to right. Each round multiplies the running limit by the
				// value in i1 and adds the next digit, so the whole string becomes one large
				// integer.
				while (s != "")
				{
					SBMath.__Global.LInit(ref i1, new string('A', 1));
					SBMath.__Global.LMult(FBodyHashLimit, i1, ref i2);
					SBMath.__Global.LInit(ref i1, SBStrUtils.__Global.StringSubstring(s, 0, 1));
					SBMath.__Global.LAdd(i2, i1, ref FBodyHashLimit);
					s = SBStrUtils.__Global.StringSubstring(s, 1, (s != null) ? s.Length : 0);
				}

				SBMath.__Global.LDestroy(ref i1);
				SBMath.__Global.LDestroy(ref i2);
				FBodyHashLimitString = Data;
			}
		}

		public TElDKSignature() : base()
		{
			TElDKSignature obj = this;
			SBMath.__Global.LCreate(out FBodyHashDone);
			SBMath.__Global.LCreate(out FBodyHashLimit);
			FSignatureField = null;
			FHashSHA1 = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
			FHashSHA1_L = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
			FHashSHA256 = new SBHashFunction.TElHashFunction(28932, (SBCryptoProv.TElCustomCryptoProvider)null);
			FHashSHA256_L = new SBHashFunction.TElHashFunction(28932, (SBCryptoProv.TElCustomCryptoProvider)null);
			// The four hash objects and both big integers must exist before Clear runs, because
			// Clear calls HashClear, which resets the hashes and reinitialises FBodyHashDone.
			obj.Clear();
		}

		public override void Destroy()
		{
			TElDKSignature obj = this;
			// Clear comes first because it still uses the hash objects through HashClear and frees
			// the signature field. The hashes are freed only after it.
			obj.Clear();
			SBMath.__Global.LDestroy(ref FBodyHashDone);
			SBMath.__Global.LDestroy(ref FBodyHashLimit);
			object o = FHashSHA1;
			SBUtils.__Global.FreeAndNil(ref o);
			FHashSHA1 = (SBHashFunction.TElHashFunction)o;
			o = FHashSHA256;
			SBUtils.__Global.FreeAndNil(ref o);
			FHashSHA256 = (SBHashFunction.TElHashFunction)o;
			o = FHashSHA1_L;
			SBUtils.__Global.FreeAndNil(ref o);
			FHashSHA1_L = (SBHashFunction.TElHashFunction)o;
			o = FHashSHA256_L;
			SBUtils.__Global.FreeAndNil(ref o);
			FHashSHA256_L = (SBHashFunction.TElHashFunction)o;
			base.Destroy();
		}

		/// <summary>Use this method to clear the state of the object.
		/// The method can be used at any moment. Clearing the object's state means that all the internal variables
		/// will be iniitalized with their default values.</summary>
		public void Clear()
		{
			TElDKSignature obj = this;
			FAvailable = false;
			FHCanonicalization = 0;
			FBCanonicalization = 0;
			obj.HashClear();
			object o = FSignatureField;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignatureField = (SBMIME.TElMessageHeaderField)o;
			// The signature bytes are emptied here, and Available is false, so Verify returns 5
			// until a signature is loaded again.
			SBUtils.__Global.SetLength(ref FData, 0);
			FDigestAlgorithm = 0;
			FDomain = SBStrUtils.__Global.EmptyString;
			FHeaderFields = SBStrUtils.__Global.EmptyString;
			FIndex = -1;
			FQueryType = 0;
			FSelector = SBStrUtils.__Global.EmptyString;
			FSignatureAlgorithm = 0;
			FHashed = false;
			SBMath.__Global.LInit(ref FBodyHashLimit, new string('0', 1));
			FBodyHashLimitString = new string('0', 1);
			FSourceBodyHashLimitString = SBStrUtils.__Global.EmptyString;
			// The signature time starts at the moment of clearing, not empty. The expiry starts
			// empty, which disables the expiry check in Verify.
			FSignatureTime = SBDateUtils.__Global.DateTimeNow();
			FSignatureExpired = SBDateUtils.__Global.EmptyDateTime();
		}

		/// <summary>Use this method to clear the signature's cryptographic state.
		/// This method should be called to be able to reuse the signature object's
		/// Verify method as many times are required.
		/// This method can be called at any time.</summary>
		public void HashClear()
		{
			// Resets both the full hashes and the _L ones used for the body-hash comparison, and
			// sets FBodyHashDone back to zero.
			FHashSHA1.Reset();
			FHashSHA256.Reset();
			FHashSHA1_L.Reset();
			FHashSHA256_L.Reset();
			SBMath.__Global.LInit(ref FBodyHashDone, new string('0', 1));
		}

		/// <summary>Verifies the signature with the key from the given DNS record.</summary>
		/// <param name="DNS">DNS record.</param>
		/// <returns>1 if the signature verifies successfully, 2 if the verification failed, 3 if no key is available,
		/// 4 if the public key is revoked, 5 if the signature is not available, 6 if there is an unknown or mismatching
		/// algorithm in the signature or key, and 8 if the signature has expired.</returns>
		/// <remarks>Any value other than 1 is an indication of the signature verification failure.</remarks>
		public short Verify(TElDKDNSRecord DNS)
		{
			SBUtils.__Global.CheckLicenseKey();
			short Result;
			byte[] hash;
			int decodedLen;
			byte[] decoded;
			if (!FAvailable)
			{
				Result = (short)5;
				return Result;
			}
			// Revoke and loading an empty key both set Available as well as Revoked, so the
			// revocation test has to come before the availability test. Swapped, a revoked key
			// would pass on to the algorithm checks instead of returning 4.
			if (DNS.PublicKey.Revoked)
			{
				Result = (short)4;
				return Result;
			}
			if (!DNS.PublicKey.Available)
			{
				Result = (short)3;
				return Result;
			}
			if (FSignatureAlgorithm != DNS.PublicKey.KeyType)
			{
				Result = (short)6;
				return Result;
			}
			// Digest 0 finishes the SHA-1 hash and 1 the SHA-256 one. Any other value returns 6
			// before the key is used. After Finish, HashClear is needed before Verify can be
			// repeated.
			switch (FDigestAlgorithm)
			{
				case (short)0:
					hash = FHashSHA1.Finish();
					break;
				case (short)1:
					hash = FHashSHA256.Finish();
					break;
				default:
					Result = (short)6;
					return Result;
			}

			switch (FSignatureAlgorithm)
			{
				case (short)0:
				{
					// Validates FData, the stored signature bytes, against the hash with the key's
					// modulus and exponent. Type 0 is the only signature algorithm handled here.
					if (SBRSA.__Global.ValidateSignature(hash, (DNS.PublicKey as TElDKRSAPublicKey).Modulus, (DNS.PublicKey as TElDKRSAPublicKey).Exponent, FData))
						Result = (short)1;
					else
						Result = (short)2;
				}
					break;
				default:
					Result = (short)6;
					return Result;
			}

			SBUtils.__Global.ReleaseArray(ref hash);
			// The body-hash check runs only after the RSA check has passed, and only when a
			// verifier value was supplied. It finishes the _L hash of the matching digest and
			// compares its Base64 text with VerifierBodyHashLimit. A mismatch downgrades the
			// result to 2.
			if ((Result == 1) && !SBStrUtils.__Global.StringIsEmpty(FSourceBodyHashLimitString))
			{
				switch (FDigestAlgorithm)
				{
					case (short)0:
						hash = FHashSHA1_L.Finish();
						break;
					case (short)1:
						hash = FHashSHA256_L.Finish();
						break;
				}

				decodedLen = 0;
				decoded = SBUtils.__Global.EmptyArray();
				// The first call only reports the needed size in decodedLen. The buffer is then
				// sized, and the second call does the encoding. The same two-pass pattern is used
				// for Base64, ASN.1 saving and key generation below.
				SBEncoding.__Global.Base64Encode(hash, ref decoded, ref decodedLen, false);
				SBUtils.__Global.SetLength(ref decoded, decodedLen);
				if (!SBEncoding.__Global.Base64Encode(hash, ref decoded, ref decodedLen, false))
				{
					Result = (short)2;
					return Result;
				}
				SBUtils.__Global.SetLength(ref decoded, decodedLen);
				SBUtils.__Global.ReleaseArray(ref hash);
				if (!SBStrUtils.__Global.StringEquals(FSourceBodyHashLimitString, SBUtils.__Global.StringOfBytes(decoded)))
					Result = (short)2;
				SBUtils.__Global.ReleaseArray(ref decoded);
			}
			// Expiry is checked last, and only on an otherwise good result. It gives 8 when a set
			// signature time is after the expiry, or when the current time is. An empty expiry
			// turns this check off.
			if ((Result == 1) && !SBDateUtils.__Global.IsEmptyDateTime(FSignatureExpired))
			{
				if (!SBDateUtils.__Global.IsEmptyDateTime(FSignatureTime) && SBDateUtils.__Global.DateTimeAfter(FSignatureTime, FSignatureExpired))
					Result = (short)8;
				else if (SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeNow(), FSignatureExpired))
					Result = (short)8;
			}
			return Result;
		}

		public bool Available
		{
			get
			{
				return FAvailable;
			}
		}

		public short HeaderCanonicalization
		{
			get
			{
				return FHCanonicalization;
			}
		}

		public short BodyCanonicalization
		{
			get
			{
				return FBCanonicalization;
			}
		}

		public short DigestAlgorithm
		{
			get
			{
				return FDigestAlgorithm;
			}
		}

		/// <summary>Contains the signatory's domain.</summary>
		/// <seealso cref="TElDKDNSRecord.Domain"/>
		public string Domain
		{
			get
			{
				return FDomain;
			}

			set
			{
				FDomain = value;
			}
		}

		public string Address
		{
			get
			{
				return FAddress;
			}
		}

		public short QueryType
		{
			get
			{
				return FQueryType;
			}
		}

		/// <summary>Contains the selector (i.e. the query method used to retrieve the signing key).</summary>
		/// <seealso cref="TElDKDNSRecord.Selectors"/>
		public string Selector
		{
			get
			{
				return FSelector;
			}
		}

		/// <summary>Contains DomainKey signature's cryptographic algorithm.</summary>
		public short SignatureAlgorithm
		{
			get
			{
				return FSignatureAlgorithm;
			}
		}

		/// <summary>Body hash limit (l= field).</summary>
		public string BodyHashLimit
		{
			get
			{
				TElDKSignature obj = this;
				return obj.GetBodyHashLimit();
			}

			// A value containing any non-digit sets the limit to "0". An empty value is ignored.
			set
			{
				TElDKSignature obj = this;
				obj.SetBodyHashLimit(value);
			}
		}

		/// <summary>
		/// Base64 text of the expected limited-body hash. When set, Verify compares the finished _L
		/// hash against it; empty skips that check.
		/// </summary>
		public string VerifierBodyHashLimit
		{
			get
			{
				return FSourceBodyHashLimitString;
			}

			set
			{
				FSourceBodyHashLimitString = value;
			}
		}

		public DateTime SignatureTime
		{
			get
			{
				return FSignatureTime;
			}

			set
			{
				FSignatureTime = value;
			}
		}

		public DateTime SignatureExpired
		{
			get
			{
				return FSignatureExpired;
			}

			set
			{
				FSignatureExpired = value;
			}
		}

		/// <summary>This property is used to determine if the signature has been already hashed and can now be verified directly.</summary>
		public bool Hashed
		{
			get
			{
				return FHashed;
			}

			set
			{
				FHashed = value;
			}
		}

		/// <summary>Returns the MetaClass instance of the class.</summary>
		public virtual TElDKSignature.MetaClass GetMetaClass()
		{
			return TElDKSignature.MetaClass.Instance;
		}

		/// <summary>Represents a MetaClass class instance.</summary>
		new public class MetaClass
		{
			/// <summary>Represents a MetaClass instance.</summary>
			public static readonly TElDKSignature.MetaClass Instance;
			/// <summary>Represents a MetaClass constructor.</summary>
			protected internal MetaClass() : base() {}


			static MetaClass()
			{
				Instance = new TElDKSignature.MetaClass();
			}

			/// <summary>Use this method to return the class type.</summary>
			/// <returns>element type</returns>
			public virtual Type ActualType()
			{
				return typeof(TElDKSignature);
			}

			public static implicit operator Type(TElDKSignature.MetaClass aInst)
			{
				return aInst.ActualType();
			}

			/// <summary>Creates an instance of the class.</summary>
			public virtual Object CreateObject()
			{
				return new TElDKSignature();
			}
		}
	}
}
#endregion

#region Class TElDKPublicKey
namespace SBDomainKeys
{
	/* TElDKPublicKey */
	/// <summary>Represents parameters of the public key used in DomainKeys verification
	/// and contains all the necessary data and methods for basic manipulations.
	/// </summary>
	/// <seealso cref="TElDKSigner"/>
	public abstract class TElDKPublicKey : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FAvailable;
		protected internal short FKeyType;
		protected internal bool FRevoked;
		/// <summary>This constructor should not be called explicitly.
		/// There is no need to create instances of TElDKPublicKey directly. Use TElDKRSAPublicKey instead.</summary>
		/// <remarks>the constructor is defined as public to allow instantiating inherited classes outside the toolkit.</remarks>
		/// <seealso cref="TElDKRSAPublicKey"/>
		public TElDKPublicKey() : base()
		{
			FAvailable = false;
			FRevoked = false;
		}

		public override void Destroy()
		{
			// Clear is virtual, so a subclass releases its key arrays here as well.
			Clear();
			base.Destroy();
		}

		/// <summary>Use this method to assign one DomainKeys public key object to another one.</summary>
		/// <param name="Source">public key object to be assigned from.</param>
		/// <remarks>TElDKRSAPublicKey class shall be used to instantiate the Source public key object.</remarks>
		public virtual void Assign(TElDKPublicKey Source)
		{
			// Copies only the flags and key type; subclasses copy their key material.
			FAvailable = Source.FAvailable;
			FKeyType = Source.FKeyType;
			FRevoked = Source.FRevoked;
		}

		/// <summary>Use this method to clear the object's state.
		/// The method can be used at any moment. Clearing the object state means that the Available and Revoked flags
		/// will be returned to their initial values.</summary>
		public virtual void Clear()
		{
			FAvailable = false;
			FRevoked = false;
		}

		/// <summary>Use this method to return a copy of the public key object.</summary>
		/// <returns>a copy of the source public key.</returns>
		/// <remarks>When the source public key is assigned to a newly created object, it returns the new object.</remarks>
		public abstract TElDKPublicKey Clone();
		/// <summary>This method is used to initialize the DomainKeys public key object with the data passed.</summary>
		/// <param name="Data">signer public key as a string.</param>
		/// <returns>True if the key is correct and is loaded successfully, False otherwise.</returns>
		/// <remarks><p><b>Data</b> shall contain a valid public key in a base64-encoded DER format.</p><p>Please
		/// refer to the <see cref="TElDKPublicKey.Available">TElDKPublicKey.Available</see> property to determine if the key is available, please refer to the <see cref="TElDKPublicKey.Revoked">TElDKPublicKey.Revoked</see>
		/// property to determine if the key is revoked.</p><p>The method returns <b>False</b> if the buffer contains corrupt data. An empty buffer
		/// marks the key as revoked.</p></remarks>
		/// <seealso cref="TElDKPublicKey.Available"/>
		/// <seealso cref="TElDKPublicKey.Revoked"/>
		public abstract bool Load(string Data);
		/// <summary>This method is used to return the DomainKeys public key as a string.</summary>
		/// <param name="Data">string to retrieve public key into.</param>
		/// <returns>True on success.</returns>
		public abstract bool Save(out string Data);
		/// <summary>This method is used to indicate that the record is present but revoked (i.e. public key returned is empty).
		/// This method should be called in 2 cases: when a DNS record has been queried and no public key was where one was expected and
		/// when a DNS record is being constructed for exchange purposes (e.g. offline signing without queris in advance).</summary>
		/// <remarks>The information is not actually transferred or published, it is the job of the code working with this component
		/// to implement the appropriate mechanism for key exchange, e.g. to manually prepare a DNS record on the signer's DNS zone.</remarks>
		public void Revoke()
		{
			// A revoked key also counts as available: the record was found, but its key is empty.
			FAvailable = true;
			FRevoked = true;
		}

		/// <summary>Indicates that the public key is available.</summary>
		/// <seealso cref="TElDKPublicKey.Revoked"/>
		public bool Available
		{
			get
			{
				return FAvailable;
			}
		}

		/// <summary>Contains the public key's cryptographic algorithm.</summary>
		public short KeyType
		{
			get
			{
				return FKeyType;
			}
		}

		/// <summary>Indicates that the public key has been explicitly revoked.</summary>
		public bool Revoked
		{
			get
			{
				return FRevoked;
			}
		}

		/// <summary>Returns the MetaClass instance of the class.</summary>
		public virtual TElDKPublicKey.MetaClass GetMetaClass()
		{
			return TElDKPublicKey.MetaClass.Instance;
		}

		/// <summary>Represents a MetaClass class instance.</summary>
		new public class MetaClass
		{
			/// <summary>Represents a MetaClass instance.</summary>
			public static readonly TElDKPublicKey.MetaClass Instance;
			/// <summary>Represents a MetaClass constructor.</summary>
			protected internal MetaClass() : base() {}


			static MetaClass()
			{
				Instance = new TElDKPublicKey.MetaClass();
			}

			/// <summary>Use this method to return the class type.</summary>
			/// <returns>element type</returns>
			public virtual Type ActualType()
			{
				return typeof(TElDKPublicKey);
			}

			public static implicit operator Type(TElDKPublicKey.MetaClass aInst)
			{
				return aInst.ActualType();
			}

			/// <summary>Creates an instance of the class.</summary>
			public virtual Object CreateObject()
			{
				// The base key type is abstract, so creating it through its metaclass always
				// throws.
				throw new Exception("abstract method");
			}
		}
	}
}
#endregion

#region Class TElDKRSAPublicKey
namespace SBDomainKeys
{
	/* TElDKRSAPublicKey */
	/// <summary>Represents parameters of the RSA key used in DomainKeys verification
	/// and contains all the necessary data and methods for basic manipulations.
	/// </summary>
	/// <seealso cref="TElDKSigner"/>
	public class TElDKRSAPublicKey : TElDKPublicKey
	{
		protected internal byte[] FExponent;
		protected internal byte[] FModulus;
		/// <summary>This constructor allows to create an instance of RSA public key object.
		/// Usually this object is used to store and transport an RSA public key for DomainKeys verification process.</summary>
		public TElDKRSAPublicKey() : base()
		{
			// Key type 0 matches signature algorithm 0, the only one Verify can check.
			FKeyType = 0;
			FExponent = SBUtils.__Global.EmptyArray();
			FModulus = SBUtils.__Global.EmptyArray();
		}

		/// <summary>Use this method to assign one DomainKeys public key object to another one.</summary>
		/// <param name="Source">other key to be assigned from.</param>
		/// <remarks>TElDKRSAPublicKey class shall be used to instantiate the Source RSA public key object.</remarks>
		public override void Assign(TElDKPublicKey Source)
		{
			// For an RSA source the key bytes are copied first and the flags last, because Clear
			// resets Available and Revoked. For any other source only the flags and key type are
			// copied, and the current modulus and exponent stay.
			if (Source is TElDKRSAPublicKey)
			{
				Clear();
				FModulus = SBStrUtils.__Global.SBCopy((Source as TElDKRSAPublicKey).FModulus);
				FExponent = SBStrUtils.__Global.SBCopy((Source as TElDKRSAPublicKey).FExponent);
				base.Assign(Source);
			}
			else
			{
				base.Assign(Source);
			}

		}

		/// <summary>Use this method to clear the object's state.
		/// The method can be used at any moment. Clearing the object state means that all the data previously
		/// stored in it will be removed, the Exponent, Modulus, Available and Revoked parameters
		/// will be returned to their initial values.</summary>
		public override void Clear()
		{
			SBUtils.__Global.ReleaseArray(ref FModulus);
			SBUtils.__Global.ReleaseArray(ref FExponent);
			base.Clear();
		}

		/// <summary>Use this method to return a copy of the RSA public key parameters object.</summary>
		/// <returns>a copy of the source RSA public key.</returns>
		/// <remarks>When the source public key is assigned to a newly created object, it returns the new object.</remarks>
		public override TElDKPublicKey Clone()
		{
			TElDKPublicKey Result;
			Result = new TElDKRSAPublicKey();
			Result.Assign(this);
			return Result;
		}

		/// <summary>This method is used to generate the keypair and load the public part into the object.</summary>
		/// <param name="Bits">key size in bits.</param>
		/// <returns>the private key produced by the generation.</returns>
		/// <remarks>An EElDomainKeysError exception is thrown if the key cannot be generated.</remarks>
		public byte[] Generate(int Bits)
		{
			byte[] Result;
			int ModulusLen;
			int ExponentLen;
			int PrivateExponentLen;
			int PrivateKeyLen;
			byte[] PrivateExponent = null;
			byte[] PrivateKey = default(byte[]);
			Clear();
			ExponentLen = 0;
			ModulusLen = 0;
			PrivateExponentLen = 0;
			PrivateKeyLen = 0;
			// The first call with empty buffers only reports the lengths needed. The buffers are
			// sized from them, and the second call generates the key.
			SBRSA.__Global.Generate(Bits, ref FModulus, ref ModulusLen, ref FExponent, ref ExponentLen, ref PrivateExponent, ref PrivateExponentLen, ref PrivateKey, ref PrivateKeyLen, (SBMath.TSBMathProgressFunc)null, null);
			SBUtils.__Global.SetLength(ref FModulus, ModulusLen);
			SBUtils.__Global.SetLength(ref FExponent, ExponentLen);
			SBUtils.__Global.SetLength(ref PrivateExponent, PrivateExponentLen);
			SBUtils.__Global.SetLength(ref PrivateKey, PrivateKeyLen);
			if (!SBRSA.__Global.Generate(Bits, ref FModulus, ref ModulusLen, ref FExponent, ref ExponentLen, ref PrivateExponent, ref PrivateExponentLen, ref PrivateKey, ref PrivateKeyLen, (SBMath.TSBMathProgressFunc)null, null))
			{
				SBUtils.__Global.ReleaseArray(ref FModulus);
				SBUtils.__Global.ReleaseArray(ref FExponent);
				SBUtils.__Global.ReleaseArray(ref PrivateExponent);
				SBUtils.__Global.ReleaseArray(ref PrivateKey);
				// Clear has already run, so after this exception the object holds no key and stays
				// unavailable.
				throw new EElDomainKeysError("Cannot generate DNS key");
			}
			SBUtils.__Global.SetLength(ref FModulus, ModulusLen);
			SBUtils.__Global.SetLength(ref FExponent, ExponentLen);
			SBUtils.__Global.SetLength(ref PrivateKey, PrivateKeyLen);
			// Only the modulus and exponent are kept in this object. The private exponent is
			// released, and the encoded private key is returned to the caller.
			SBUtils.__Global.ReleaseArray(ref PrivateExponent);
			FAvailable = true;
			FRevoked = false;
			Result = PrivateKey;
			return Result;
		}


		/// <summary>This method is used to initialize the RSA DomainKeys public key object with the data passed.</summary>
		/// <param name="Data">public key to load.</param>
		/// <returns>True if the key is correct and is loaded successfully, False otherwise.</returns>
		/// <remarks><p><b>Data</b> shall contain a valid RSA public key as a Base64-encoded DER SubjectPublicKeyInfo structure.</p><p>Please
		/// refer to the <see cref="TElDKPublicKey.Available">TElDKPublicKey.Available</see> property to determine if the key is available, please refer to the <see cref="TElDKPublicKey.Revoked">TElDKPublicKey.Revoked</see>
		/// property to determine if the key is revoked.</p><p>The method returns <b>False</b> if the buffer contains corrupt data. An empty buffer
		/// marks the key as revoked.</p></remarks>
		/// <seealso cref="TElDKPublicKey.Available"/>
		/// <seealso cref="TElDKPublicKey.Revoked"/>
		public override bool Load(string Data)
		{
			bool Result;
			int BinarySubjectPublicKeyInfoLen;
			SBASN1Tree.TElASN1ConstrainedTag PublicKeyInfo;
			SBASN1Tree.TElASN1ConstrainedTag Next2;
			SBASN1Tree.TElASN1CustomTag Next;
			SBASN1Tree.TElASN1CustomTag Next1;
			byte[] PublicKeyStr;
			byte[] Content;
			byte[] decoded = null;
			int i;
			int j;
			// Clearing first means every false return below leaves the key unavailable, with no
			// modulus or exponent.
			Clear();
			PublicKeyStr = SBUtils.__Global.EmptyArray();
			// An empty string is the published form of a revoked key: the key becomes available
			// and revoked, and the call succeeds. Save writes the same empty string back.
			if (((Data != null) ? Data.Length : 0) == 0)
			{
				FAvailable = true;
				FRevoked = true;
				Result = true;
				return Result;
			}
			else
			{
				Result = false;
				byte[] tempBytes = SBUtils.__Global.BytesOfString(Data);
				BinarySubjectPublicKeyInfoLen = (tempBytes != null) ? tempBytes.Length : 0;
				// Base64 output is never longer than its input, so the input length is a large
				// enough buffer. Base64Decode then narrows the length to the bytes actually
				// written.
				SBUtils.__Global.SetLength(ref decoded, BinarySubjectPublicKeyInfoLen);

				if (SBEncoding.__Global.Base64Decode(tempBytes, ref decoded, ref BinarySubjectPublicKeyInfoLen) != 0)
					return Result;
				SBUtils.__Global.ReleaseArray(ref tempBytes);
				SBUtils.__Global.SetLength(ref decoded, BinarySubjectPublicKeyInfoLen);
				if (BinarySubjectPublicKeyInfoLen == 0)
					return Result;
				PublicKeyInfo = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (!PublicKeyInfo.LoadFromBuffer(decoded))
					{
						SBUtils.__Global.ReleaseArray(ref decoded);
						return Result;
					}
					SBUtils.__Global.ReleaseArray(ref decoded);
					// The expected DER layout is SubjectPublicKeyInfo: a SEQUENCE (tag 48) holding
					// an AlgorithmIdentifier SEQUENCE and a BIT STRING (tag 3). The identifier's
					// first item must be the rsaEncryption OID (tag 6). Its second item is counted
					// but not inspected.
					if (PublicKeyInfo.Count != 1)
						return Result;
					Next = PublicKeyInfo.GetField(0);
					if ((Next.TagId != 48) || !Next.IsConstrained)
						return Result;
					Next2 = (SBASN1Tree.TElASN1ConstrainedTag)Next;
					if (Next2.Count != 2)
						return Result;
					Next = Next2.GetField(0);
					if ((Next.TagId != 48) || !Next.IsConstrained)
						return Result;
					if (((SBASN1Tree.TElASN1ConstrainedTag)Next).Count != 2)
						return Result;
					Next = ((SBASN1Tree.TElASN1ConstrainedTag)Next).GetField(0);
					if (Next.TagId != 6)
						return Result;
					if (!SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)Next).Content, SBConstants.__Global.SB_OID_RSAENCRYPTION))
						return Result;
					Next = Next2.GetField(1);
					if (Next.TagId != 3)
						return Result;
					PublicKeyStr = ((SBASN1Tree.TElASN1SimpleTag)Next).Content;
					// At least the unused-bits byte and one content byte are needed.
					if (((PublicKeyStr != null) ? PublicKeyStr.Length : 0) < 2)
						return Result;
					PublicKeyInfo.Clear();
					// The first byte of a BIT STRING counts its unused bits. It must be zero, and
					// the rest is parsed as the RSAPublicKey SEQUENCE.
					if (PublicKeyStr[0] != 0)
						return Result;
					if (!PublicKeyInfo.LoadFromBuffer(PublicKeyStr, 1, ((PublicKeyStr != null) ? PublicKeyStr.Length : 0) - 1))
						return Result;
					if (!PublicKeyInfo.IsConstrained || (PublicKeyInfo.Count != 1))
						return Result;
					Next = PublicKeyInfo.GetField(0);
					if (!Next.IsConstrained || (Next.TagId != 48))
						return Result;
					Next2 = (SBASN1Tree.TElASN1ConstrainedTag)Next;
					if (Next2.Count != 2)
						return Result;
					Next = Next2.GetField(0);
					Next1 = Next2.GetField(1);
					// Both INTEGERs (tag 2) must be present, modulus first, then exponent. Their
					// contents are copied as stored in DER, so a leading zero sign byte stays part
					// of the value. An empty content leaves the field as Clear left it.
					if ((Next.TagId != 2) || (Next1.TagId != 2))
						return Result;
					Content = ((SBASN1Tree.TElASN1SimpleTag)Next).Content;
					i = ((Content != null) ? Content.Length : 0);
					if (i > 0)
					{
						SBUtils.__Global.SetLength(ref FModulus, i);
						SBBufferUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)Next).Content, 0, FModulus, 0, i);
					}
					Content = ((SBASN1Tree.TElASN1SimpleTag)Next1).Content;
					j = ((Content != null) ? Content.Length : 0);
					if (j > 0)
					{
						SBUtils.__Global.SetLength(ref FExponent, j);
						SBBufferUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)Next1).Content, 0, FExponent, 0, j);
					}
					// Only a full parse reaches here. PublicKeyInfo is freed in the finally block
					// on every path.
					FAvailable = true;
					FRevoked = false;
					Result = true;
				}
				finally
				{
					object tempObject0 = PublicKeyInfo;
					SBUtils.__Global.FreeAndNil(ref tempObject0);
					PublicKeyInfo = (SBASN1Tree.TElASN1ConstrainedTag)tempObject0;
				}
			}
			return Result;
		}

		/// <summary>This method is used to return the DomainKeys public key as a string.</summary>
		/// <param name="Data">string to retrieve public key into.</param>
		/// <returns>True on success.</returns>
		public override bool Save(out string Data)
		{
			SBASN1Tree.TElASN1ConstrainedTag SequenceTag;
			SBASN1Tree.TElASN1ConstrainedTag Wrapper;
			SBASN1Tree.TElASN1SimpleTag Tag;
			int outputLen;
			byte[] output = null;

			byte[] encoded;
			bool Result = false;
			Data = SBStrUtils.__Global.EmptyString;
			// An unavailable key saves nothing and fails. A revoked key succeeds with an empty
			// string, matching what Load accepts as revocation.
			if (!FAvailable)
				return Result;
			if (FRevoked)
			{
				Result = true;
				return Result;
			}
			SequenceTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The first pass encodes the inner RSAPublicKey, a SEQUENCE of INTEGER modulus and
				// INTEGER exponent, into output.
				SequenceTag.UndefSize = false;
				SequenceTag.TagId = 48;
				Tag = (SBASN1Tree.TElASN1SimpleTag)SequenceTag.GetField(SequenceTag.AddField(false));
				Tag.TagId = 2;
				Tag.Content = SBBufferUtils.__Global.CloneArray(FModulus);
				Tag = (SBASN1Tree.TElASN1SimpleTag)SequenceTag.GetField(SequenceTag.AddField(false));
				Tag.TagId = 2;
				Tag.Content = SBBufferUtils.__Global.CloneArray(FExponent);
				outputLen = 0;
				output = SBUtils.__Global.EmptyArray();
				SequenceTag.SaveToBuffer(ref output, ref outputLen);
				if (outputLen == 0)
					return Result;
				SBUtils.__Global.SetLength(ref output, outputLen);
				if (!SequenceTag.SaveToBuffer(ref output, ref outputLen))
					return Result;
				SBUtils.__Global.SetLength(ref output, outputLen);
				if (outputLen == 0)
					return Result;
				// The same tag object is then rebuilt as the outer SubjectPublicKeyInfo. It holds
				// an AlgorithmIdentifier with the rsaEncryption OID and a NULL parameter (tag 5),
				// then a BIT STRING holding the inner encoding.
				SequenceTag.Clear();
				SequenceTag.UndefSize = false;
				SequenceTag.TagId = 48;
				Wrapper = (SBASN1Tree.TElASN1ConstrainedTag)SequenceTag.GetField(SequenceTag.AddField(true));
				Wrapper.TagId = 48;
				Tag = (SBASN1Tree.TElASN1SimpleTag)Wrapper.GetField(Wrapper.AddField(false));
				Tag.TagId = 6;
				Tag.Content = (byte[])SBConstants.__Global.SB_OID_RSAENCRYPTION;
				Tag = (SBASN1Tree.TElASN1SimpleTag)Wrapper.GetField(Wrapper.AddField(false));
				Tag.TagId = 5;
				Tag = (SBASN1Tree.TElASN1SimpleTag)SequenceTag.GetField(SequenceTag.AddField(false));
				Tag.TagId = 3;
				// The leading 0 byte is the BIT STRING's unused-bits count, which Load requires to
				// be zero.
				Tag.Content = SBBufferUtils.__Global.SBConcatArrays((byte)0, output);
				outputLen = 0;
				output = SBUtils.__Global.EmptyArray();
				SequenceTag.SaveToBuffer(ref output, ref outputLen);
				if (outputLen == 0)
					return Result;
				SBUtils.__Global.SetLength(ref output, outputLen);
				if (!SequenceTag.SaveToBuffer(ref output, ref outputLen))
					return Result;
				SBUtils.__Global.SetLength(ref output, outputLen);
				if (outputLen == 0)
					return Result;
				outputLen = 0;
				encoded = SBUtils.__Global.EmptyArray();
				SBEncoding.__Global.Base64Encode(output, ref encoded, ref outputLen, false);
				if (outputLen == 0)
					return Result;
				SBUtils.__Global.SetLength(ref encoded, outputLen);
				if (!SBEncoding.__Global.Base64Encode(output, ref encoded, ref outputLen, false))
					return Result;
				SBUtils.__Global.SetLength(ref encoded, outputLen);
				Data = SBUtils.__Global.StringOfBytes(encoded);
				SBUtils.__Global.ReleaseArray(ref encoded);
				Result = true;
			}
			catch (Exception ee)
			{
				{
					// Exceptions are rethrown only when the default handler asks for it; otherwise
					// Save returns false.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ee, ""))
						throw;
				}
			}
			finally
			{
				object tempObject1 = SequenceTag;
				SBUtils.__Global.FreeAndNil(ref tempObject1);
				SequenceTag = (SBASN1Tree.TElASN1ConstrainedTag)tempObject1;
				SBUtils.__Global.ReleaseArray(ref output);
			}

			return Result;
		}

		/// <summary>Holds the public key exponent.</summary>
		public byte[] Exponent
		{
			get
			{
				return FExponent;
			}
		}

		/// <summary>Holds the public key modulus.</summary>
		public byte[] Modulus
		{
			get
			{
				return FModulus;
			}
		}

		/// <summary>Returns the MetaClass instance of the class.</summary>
		public override TElDKPublicKey.MetaClass GetMetaClass()
		{
			return TElDKRSAPublicKey.MetaClass.Instance;
		}

		/// <summary>Represents a MetaClass class instance.</summary>
		new public class MetaClass : TElDKPublicKey.MetaClass
		{
			/// <summary>Represents a MetaClass instance.</summary>
			public static readonly TElDKRSAPublicKey.MetaClass Instance;
			/// <summary>Represents a MetaClass constructor.</summary>
			protected internal MetaClass() : base() {}


			static MetaClass()
			{
				Instance = new TElDKRSAPublicKey.MetaClass();
			}

			/// <summary>Use this method to return the class type.</summary>
			/// <returns>element type</returns>
			public override Type ActualType()
			{
				return typeof(TElDKRSAPublicKey);
			}

			/// <summary>Creates an instance of the class.</summary>
			public override Object CreateObject()
			{
				return new TElDKRSAPublicKey();
			}
		}
	}
}
#endregion
