/*
 * Three cipher classes for the built-in symmetric crypto framework, all working on 16-byte blocks:
 * Serpent and SEED call library block functions, and Rabbit runs each block through a keyed Rabbit
 * context. Each class can be built from a numeric algorithm ID, from an OID, or from a mode alone,
 * and its constructor sets FKeySize and FBlockSize or throws for input it does not handle.
 * SetKeyMaterial checks key and IV lengths, does any cipher-specific setup, then passes the key to
 * the base class. The base class then calls EncryptBlock16 and DecryptBlock16 with four 32-bit
 * words. Each cipher has a nested singleton meta class that answers support and default-length
 * queries and builds instances through its @new overloads.
 */
using System;


using SBCryptoProv;
using SBCryptoProvBuiltInSym;

using SBSerpent;
using SBSeed;
using SBRabbit;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBBufferUtils;

 
namespace velsaNo  
{
	#region Serpent

	/// <summary>
	/// Serpent adapter. Its expanded key schedule lives in FSerpentKey, and both block methods read
	/// that field.
	/// </summary>
	internal sealed class SerpentSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		#region Protected members 

		/// <summary>
		/// Holds the expanded Serpent key. It stays at its default until one of the ExpandKey
		/// methods fills it, so block calls need expansion to have run first.
		/// </summary>
		protected internal uint[,] FSerpentKey = default(uint[,]);
		/// <summary>
		/// Validates lengths before the base class sees the key, so bad material throws without
		/// being stored.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			// check IV length
            {
                // A null IV counts as length 0. The IV must be either absent or exactly one
                // 16-byte block; for example, an 8-byte IV throws.
                byte[] iv = key.IV;
                if ((iv != null ? ((Array)iv).Length : 0) != 0 && (iv != null ? ((Array)iv).Length : 0) != 16)
                    throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			// check key length
			{
                // A null key counts as length 0 and fails this test. Only 16, 24 or 32 bytes pass,
                // whichever ID or OID set FKeySize.
                byte[] value = key.Value;
                if (((value != null ? ((Array)value).Length : 0) == 16) || 
                    ((value != null ? ((Array)value).Length : 0) == 24) || 
                    ((value != null ? ((Array)value).Length : 0) == 32))
                {
                    // OK
                }
                else
                {
                    // Key and IV errors share the same error code and message.
                    throw new EElSymmetricCryptoError(88070, "Invalid key material");
                }
            }
			// setup key material
			base.SetKeyMaterial(key);
		}

		/// <summary>
		/// The block is handled as four 32-bit words that are changed in place through ref.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3)
		{
			// Uses FSerpentKey, so one of the ExpandKey methods must have filled it first.
			SBSerpent.__Global.EncryptBlock(ref block0, ref block1, ref block2, ref block3, FSerpentKey);
		}

		protected internal override void DecryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3)
		{
			SBSerpent.__Global.DecryptBlock(ref block0, ref block1, ref block2, ref block3, FSerpentKey);
		}

		/// <summary>
		/// Both directions build the same schedule from FKeyMaterial.Value and write it into
		/// FSerpentKey by ref. The two expansion methods are therefore the same.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FSerpentKey);
		}

		protected internal override void ExpandKeyForDecryption()
		{
			SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FSerpentKey);
		}

		#endregion 

		#region Public members 

		/// <summary>
		/// ID constructor. Each of the four accepted IDs sets a 16-byte block and a key size; any
		/// other ID throws. The mode is passed to the base class and is not checked here.
		/// </summary>
		public SerpentSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(mode)
		{
			// check algorithm support
			if (algorithm == 28693)
			{
                // A key size of 0 leaves the length open, and SetKeyMaterial still limits the key
                // to 16, 24 or 32 bytes.
                FKeySize = 0; // must be specified
				FBlockSize = 16;
			}
			else if (algorithm == 28700)
			{
				FKeySize = 16;
				FBlockSize = 16;
			}
			else if (algorithm == 28701)
			{
				FKeySize = 24;
				FBlockSize = 16;
			}
			else if (algorithm == 28702)
			{
				FKeySize = 32;
				FBlockSize = 16;
			}
			else throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}

		/// <summary>
		/// OID constructor. Three OIDs are accepted, and each allows only the default or CBC mode.
		/// The key size follows the OID: 16, 24 or 32 bytes.
		/// </summary>
		public SerpentSymmetricCrypto(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(oid, mode)
		{
			// check algorithm support
			if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT128_CBC) == true)
			{
				// Any mode other than cmDefault or cmCBC throws here, before the key size is set.
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
								FKeySize = 16;
				FBlockSize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT192_CBC) == true)
			{
                if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FKeySize = 24;
				FBlockSize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT256_CBC) == true)
			{
                if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FKeySize = 32;
				FBlockSize = 16;
			}
			else throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
		}

		/// <summary>
		/// Chains to ID 28700, so a Serpent object built from a mode alone expects a 16-byte key.
		/// </summary>
		public SerpentSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : this(28700, mode)
		{
		}
        /// <summary>
        /// Returns the shared singleton, not a new meta class object.
        /// </summary>
        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return SerpentMetaClass.Instance;
        }

        /// <summary>
        /// Lets the framework query Serpent support and create Serpent instances without calling a
        /// constructor directly.
        /// </summary>
        public sealed class SerpentMetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            /// <summary>
            /// Set once in the static constructor. GetInstance and GetMetaClass both return this
            /// object.
            /// </summary>
            internal static readonly SerpentSymmetricCrypto.SerpentMetaClass Instance;
            public SerpentMetaClass() : base()
            {
            }
            public static SerpentSymmetricCrypto.SerpentMetaClass GetInstance()
			{
				return SerpentMetaClass.Instance;
			}
            public override Type get_ActualType()
            {
                return typeof(SerpentSymmetricCrypto);
            }
			static SerpentMetaClass()
			{
				SerpentMetaClass.Instance = new SerpentSymmetricCrypto.SerpentMetaClass();
			}

			#region Protected members 

			protected internal override Boolean IsAlgorithmSupported(int algorithm)
			{
				// Accepts the same four IDs as the ID constructor.
				if (algorithm == 28693 ||
					algorithm == 28700 ||
					algorithm == 28701 ||
					algorithm == 28702) return true;
				else return false;
			}

			/// <summary>
			/// Gives the same answer as the one-argument overload; the mode argument is ignored.
			/// </summary>
			protected internal override Boolean IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28693 ||
					algorithm == 28700 ||
					algorithm == 28701 ||
					algorithm == 28702) return true;
				else return false;
			}

			protected internal override Boolean IsAlgorithmSupported(byte[] oid)
			{
                // Matches the same three OIDs as the OID constructor. Mode is not checked here,
                // even though the constructor rejects modes other than default and CBC.
                if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT128_CBC) || SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT192_CBC) || SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT256_CBC)) return true;
				else return false;
			}

			/// <summary>
			/// Mirrors the ID constructor's sizes. An unknown ID returns 0 for both lengths, where
			/// the constructor would throw.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				if (algorithm == 28700) 
				{
					keyLength = 16;
					blockLength = 16;
				}
				else if (algorithm == 28701) 
				{
					keyLength = 24;
					blockLength = 16;
				}
				else if (algorithm == 28702) 
				{
					keyLength = 32;
					blockLength = 16;
				}
				else if (algorithm == 28693) 
				{
					keyLength = 0; // 0 means 'not defined here'
					blockLength = 16;
				}
				else 
				{
					keyLength = 0;
					blockLength = 0;
				}
			}

			/// <summary>
			/// Mirrors the OID constructor's sizes. An unknown OID returns 0 and 0 instead of
			/// throwing.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
                if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT128_CBC))
				{
					keyLength = 16;
					blockLength = 16;
				}
                else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT192_CBC))
				{
					keyLength = 24;
					blockLength = 16;
				}
                else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SERPENT256_CBC))
				{
					keyLength = 32;
					blockLength = 16;
				}
				else
				{
					keyLength = 0;
					blockLength = 0;
				}
			}

			#endregion 


			#region Public members
			public override Object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SerpentSymmetricCrypto(algorithm, mode);
			}

			public override Object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SerpentSymmetricCrypto(oid, mode);
			}

			public override Object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SerpentSymmetricCrypto(mode);
			}
			#endregion
        }
        #endregion
        
    }

	#endregion

	#region SEED 

	/// <summary>
	/// SEED adapter. SeedCoding takes the raw 16-byte key directly, so no separate key schedule is
	/// kept.
	/// </summary>
	internal sealed class SeedSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		#region Protected members
		/// <summary>
		/// Raw 16-byte key copy that SeedCoding reads for both directions. SetKeyMaterial
		/// overwrites it.
		/// </summary>
		protected internal byte[] FSeedKey = new byte[16];

		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			// check key material
            {
                byte[] value = key.Value;
                // Exactly 16 bytes are required, and a null key counts as length 0. Unlike
                // Serpent, no IV length is checked here.
                if ((value != null ? ((Array)value).Length : 0) != 16)
                    throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			// Copies the key before the base call, so the block methods always see the current
			// key.
			SBBufferUtils.__Global.SBMove(key.Value, 0, FSeedKey, 0, 16);
			// setup key material
			base.SetKeyMaterial(key);
		}

		protected internal override void EncryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3)
		{
			// The last argument selects the direction: 0 here for encryption and 1 in
			// DecryptBlock16.
			SBSeed.__Global.SeedCoding(ref block0, ref block1, ref block2, ref block3, FSeedKey, 0);
		}

		protected internal override void DecryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3)
		{
			SBSeed.__Global.SeedCoding(ref block0, ref block1, ref block2, ref block3, FSeedKey, 1);
		}

		/// <summary>
		/// Left empty because SeedCoding works from FSeedKey directly.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{

		}

		protected internal override void ExpandKeyForDecryption()
		{

		}

		#endregion

		#region Public members
		/// <summary>
		/// Only ID 28704 is accepted. It fixes a 16-byte block and a 16-byte key; any other ID
		/// throws.
		/// </summary>
		public SeedSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(mode)
		{
			// check algorithm support
			if (algorithm == 28704)
			{
				FBlockSize = 16;
				FKeySize = 16;
			}
			else throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}

		/// <summary>
		/// Only the SEED OID is accepted, and only with default or CBC mode. Unlike the Serpent OID
		/// constructor, this one also stores the OID in FOID.
		/// </summary>
		public SeedSymmetricCrypto(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(oid, mode)
		{
			// check algorithm support
            if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SEED) == true)
			{
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FOID = oid;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
		}

		/// <summary>
		/// Chains to ID 28704, then replaces FSeedKey with a new zero-filled 16-byte buffer.
		/// </summary>
		public SeedSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : this(28704, mode)
		{
			FSeedKey = new byte[16];
		}

        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return SeedMetaClass.Instance;
        }

        /// <summary>
        /// SEED meta class. Its support checks cover one ID and one OID.
        /// </summary>
        public sealed class SeedMetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            internal static readonly SeedSymmetricCrypto.SeedMetaClass Instance;
            public SeedMetaClass() : base()
            {
            }
            public static SeedSymmetricCrypto.SeedMetaClass GetInstance()
			{
				return SeedMetaClass.Instance;
			}
            public override Type get_ActualType()
            {
                return typeof(SeedSymmetricCrypto);
            }
			static SeedMetaClass()
			{
				SeedMetaClass.Instance = new SeedSymmetricCrypto.SeedMetaClass();
			}

			#region Protected members
			/// <summary>
			/// Only 28704 is supported; the two-argument overload ignores mode.
			/// </summary>
			protected internal override Boolean IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28704) return true;
				else return false;
			}
			protected internal override Boolean IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28704) return true;
				else return false;
			}
			protected internal override Boolean IsAlgorithmSupported(byte[] oid)
			{
                return SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_SEED);
			}
			/// <summary>
			/// Both overloads return 16 and 16 for any argument. Unlike Serpent, even an
			/// unsupported ID or OID gets nonzero lengths.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}

			#endregion

			#region Public members
			/// <summary>
			/// Forwards to the matching constructor, so an unsupported ID or OID throws there.
			/// </summary>
			public override Object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SeedSymmetricCrypto(algorithm, mode);
			}

			public override Object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SeedSymmetricCrypto(oid, mode);
			}

			public override Object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SeedSymmetricCrypto(mode);
			}
			#endregion
		}
		#endregion
	}

	#endregion

	#region Rabbit

	/// <summary>
	/// Rabbit adapter. All cipher state is kept in FRabbitContext, which the block methods change
	/// in place through ref.
	/// </summary>
	internal sealed class RabbitSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		#region Protected members

		/// <summary>
		/// Holds a working instance and a master instance. Each has X, C and K arrays of eight
		/// words, which every constructor allocates.
		/// </summary>
		protected internal SBRabbit.Rabbit_Context FRabbitContext = default(SBRabbit.Rabbit_Context);
		/// <summary>
		/// Checks both the key and the IV before touching the context, so invalid input throws
		/// before Rabbit_Init changes any state.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			// check key length
            {
                byte[] value = key.Value;
                // The key must be exactly 16 bytes; a null key counts as length 0 and throws.
                if ((value != null ? ((Array)value).Length : 0) != 16)
                    throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
            {
                // An IV is optional: it must be 0, 8 or 16 bytes, and a null IV counts as length 0.
                byte[] iv = key.IV;
                if ((iv != null ? ((Array)iv).Length : 0) != 0 && (iv != null ? ((Array)iv).Length : 0) != 8 && (iv != null ? ((Array)iv).Length : 0) != 16)
                    throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			// setup key material
			SBRabbit.__Global.Rabbit_Init(ref FRabbitContext, key.Value);

            {
                byte[] iv = key.IV;
                // IV setup runs only when an IV is present, and always after Rabbit_Init. With no
                // IV, the context stays as Rabbit_Init left it.
                if ((iv != null ? ((Array)iv).Length : 0) != 0)
                    SBRabbit.__Global.Rabbit_IVInit(ref FRabbitContext, key.IV);
            }

			// Called last, after the Rabbit context is ready.
			base.SetKeyMaterial(key);
		}

		/// <summary>
		/// Encryption and decryption make the same Rabbit_Cipher call; only the base method that
		/// calls each one differs.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3)
		{
			// Local alias so that the context field can be passed by ref to Rabbit_Cipher.
			RabbitSymmetricCrypto self = this;
			byte[] input = default(byte[]);
			byte[] output = default(byte[]);
			SBUtils.__Global.SetLength(ref input, 16);
			SBUtils.__Global.SetLength(ref output, 16);
			// Packs the four words into a 16-byte input buffer, runs the cipher into a second
			// 16-byte buffer, then unpacks the result into the same ref words.
			UIntsToBlock16(block0, block1, block2, block3, input);
			// Updates FRabbitContext through ref, so what this call produces can depend on earlier
			// calls on the same object.
			SBRabbit.__Global.Rabbit_Cipher(ref self.FRabbitContext, input, ref output);
			BlockToUints16(output, ref block0, ref block1, ref block2, ref block3);
			// Both scratch buffers are allocated and released on every block call.
			SBUtils.__Global.ReleaseArray(ref input); SBUtils.__Global.ReleaseArray(ref output);
		}

		/// <summary>
		/// Has the same body as EncryptBlock16: pack, Rabbit_Cipher, unpack.
		/// </summary>
		protected internal override void DecryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3)
		{
			RabbitSymmetricCrypto self = this;
			byte[] input = default(byte[]);
			byte[] output = default(byte[]);
			SBUtils.__Global.SetLength(ref input, 16);
			SBUtils.__Global.SetLength(ref output, 16);
			UIntsToBlock16(block0, block1, block2, block3, input);
			SBRabbit.__Global.Rabbit_Cipher(ref self.FRabbitContext, input, ref output);
			BlockToUints16(output, ref block0, ref block1, ref block2, ref block3);
			SBUtils.__Global.ReleaseArray(ref input); SBUtils.__Global.ReleaseArray(ref output);
		}

		/// <summary>
		/// Left empty because Rabbit_Init in SetKeyMaterial already sets up the context.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			
		}

		protected internal override void ExpandKeyForDecryption()
		{
			
		}
		#endregion

		#region Public members

		/// <summary>
		/// Only ID 28705 is accepted. Besides the 16-byte key and block sizes, it allocates all six
		/// eight-word arrays so that Rabbit_Init has storage to fill.
		/// </summary>
		public RabbitSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(mode)
		{
			// check algorithm support
			if (algorithm == 28705)
			{
				FBlockSize = 16;
				FKeySize = 16;
				FRabbitContext.Rabbit.X = new uint[8];
				FRabbitContext.Rabbit.C = new uint[8];
				FRabbitContext.Rabbit.K = new uint[8];
				FRabbitContext.Rabbit_Master.X = new uint[8];
				FRabbitContext.Rabbit_Master.C = new uint[8];
				FRabbitContext.Rabbit_Master.K = new uint[8];
			}
			else throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}

		/// <summary>
		/// Only the Rabbit OID is accepted, and only with default or CBC mode. It stores FOID and
		/// allocates the same six arrays as the ID constructor.
		/// </summary>
		public RabbitSymmetricCrypto(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(oid, mode)
		{
			// check algorithm support
            if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_RABBIT) == true)
			{
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FOID = oid;
				FBlockSize = 16;
				FKeySize = 16;
				FRabbitContext.Rabbit.X = new uint[8];
				FRabbitContext.Rabbit.C = new uint[8];
				FRabbitContext.Rabbit.K = new uint[8];
				FRabbitContext.Rabbit_Master.X = new uint[8];
				FRabbitContext.Rabbit_Master.C = new uint[8];
				FRabbitContext.Rabbit_Master.K = new uint[8];
			}
			else throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
		}

		/// <summary>
		/// Chains to ID 28705, which has already allocated the arrays. The body then resets the
		/// context and allocates them again.
		/// </summary>
		public RabbitSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : this(28705, mode)
		{
            // Resetting the context below drops the arrays set up by the chained constructor,
            // which is why both instances get new arrays afterwards.
            RabbitSymmetricCrypto self = this;
			// clear the context

			self.FRabbitContext = default(SBRabbit.Rabbit_Context);
            // Both Rabbit_Instance structs start with fresh eight-word X, C and K arrays, so the
            // first Rabbit_Init call has arrays to fill. The ID and OID constructors allocate them
            // as well.
            ref SBRabbit.Rabbit_Instance rabbit = ref self.FRabbitContext.Rabbit;
            // Assigning through a ref local writes straight into FRabbitContext.Rabbit, not into a
            // copy of the struct.
            rabbit = default(SBRabbit.Rabbit_Instance);
            rabbit.X = new uint[8];
            rabbit.C = new uint[8];
            rabbit.K = new uint[8];
            ref  SBRabbit.Rabbit_Instance master = ref self.FRabbitContext.Rabbit_Master;
			// Same pattern as above for the master instance, also written in place through a ref
			// local.
			master = default(SBRabbit.Rabbit_Instance);
            master.X = new uint[8];
            master.C = new uint[8];
            master.K = new uint[8];
		}

        public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
        {
            return RabbitMetaClass.Instance;
        }

        /// <summary>
        /// Rabbit meta class. Like SEED, it supports one ID and one OID.
        /// </summary>
        public sealed class RabbitMetaClass : TElBuiltInSymmetricCrypto.MetaClass
        {
            internal static readonly RabbitSymmetricCrypto.RabbitMetaClass Instance;
            public RabbitMetaClass() : base()
            {
            }
            public static RabbitSymmetricCrypto.RabbitMetaClass GetInstance()
			{
				return RabbitMetaClass.Instance;
			}
            public override Type get_ActualType()
            {
                return typeof(RabbitSymmetricCrypto);
            }
			static RabbitMetaClass()
			{
				RabbitMetaClass.Instance = new RabbitSymmetricCrypto.RabbitMetaClass();
			}

			#region Protected members
			protected internal override Boolean IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28705) return true;
				else return false;
			}

			/// <summary>
			/// The mode is ignored, so this returns true for ID 28705 with any mode.
			/// </summary>
			protected internal override Boolean IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28705) return true;
				else return false;
			}

			protected internal override Boolean IsAlgorithmSupported(byte[] oid)
			{
                return SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_RABBIT);
			}

			/// <summary>
			/// Both overloads return 16 and 16 whatever they are passed.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}

			#endregion

			#region Public members
			/// <summary>
			/// Forwards to the matching constructor, so that constructor's checks and exceptions
			/// still apply.
			/// </summary>
			public override Object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RabbitSymmetricCrypto(algorithm, mode);
			}

			public override Object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RabbitSymmetricCrypto(oid, mode);
			}

			public override Object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RabbitSymmetricCrypto(mode);
			}
			#endregion
            
        }     
		#endregion
	}

	#endregion
}
