/*
 * Camellia and Serpent are plugged in as 16-byte block ciphers by subclassing
 * TElBuiltInSymmetricCrypto and supplying key checks, key expansion and single-block transforms.
 * The base class drives them: SetKeyMaterial stores the key, ExpandKeyForEncryption or
 * ExpandKeyForDecryption fills FKey, and the EncryptBlock16 and DecryptBlock16 overrides then read
 * that FKey, so expansion has to happen before any block is processed. Each cipher can be picked
 * by a numeric algorithm ID or by a CBC OID, and the constructor sets FKeySize and FBlockSize from
 * that choice. A nested MetaClass singleton per cipher answers support and default-length queries
 * and creates instances, sending every query to the cipher's static IsSupportedAlgorithm and
 * FillKeyAndBlockLengths helpers.
 */
using System;
using System.Linq;
using SBUtils;
using SBConstants;
using SBSymmetricCrypto;
using SBCustomCrypt;
using SBCrypto;
using SBTypes;
using SBCryptoProv;
using SBCryptoProvTypes;
namespace SBCryptoProvBuiltInSym
{
	using TByteArray = System.Byte[];

	/// <summary>
	/// Camellia cipher object; ID 28690 leaves FKeySize at 0, while the other IDs and the OIDs fix
	/// it at 16, 24 or 32 bytes.
	/// </summary>
	internal class TElBuiltInCamelliaSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		// protected:
		protected internal SBCamellia.TSBCamelliaExpandedKey FKey;

		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material) 
		{
			// The IV may be null, empty, or exactly 16 bytes (one block); an 8-byte IV, for
			// example, fails here.
			if (!((Material.IV != null && Material.IV.Length == 16) || (Material.IV == null || Material.IV.Length == 0))) 
				throw new EElSymmetricCryptoError(88070, "Invalid key material"); // Invalid IV

			// The key must be non-null and 16, 24 or 32 bytes long; a 20-byte key is rejected here
			// with the same error code as a bad IV.
			if (!(Material.Value != null && new int[]{16,24,32}.Contains(Material.Value.Length))) 
				throw new EElSymmetricCryptoError(88070, "Invalid key material"); // Invalid key

			// Only material that passed both checks reaches the base class, which keeps it in
			// FKeyMaterial for the later key expansion.
			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// The block is passed as four 32-bit words, changed in place; the last argument is true
		/// when FKeySize is 24 or 32 and false when it is 16 or 0.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)  
		{
			SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
		}        

		protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)  

		{
			// Runs the same block routine as encryption, so the direction comes from FKey having
			// been built by ExpandKeyForDecryption rather than ExpandKeyForEncryption.
			SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
		}        

		protected internal override void ExpandKeyForEncryption()  
		{
			// Replaces FKey with a schedule built from the stored key bytes; SetKeyMaterial has
			// already limited these to 16, 24 or 32 bytes.
			SBCamellia.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, out FKey);
		}        
		
		protected internal override void ExpandKeyForDecryption( ) 
		{
			SBCamellia.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, out FKey);
		}        

		/// <summary>
		/// The static support and length helpers pass the MetaClass singleton to the
		/// IsSupportedAlgorithm and FillKeyAndBlockLengths overloads, which ignore it.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return IsSupportedAlgorithm((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance, AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return IsSupportedAlgorithm((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return IsSupportedAlgorithm((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance, AlgOID);
		}
		
		/// <summary>
		/// Fills the caller's KeyLen and BlockLen with the defaults for the ID; see
		/// FillKeyAndBlockLengths for the values.
		/// </summary>
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			FillKeyAndBlockLengths((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			FillKeyAndBlockLengths((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
		}
		
		// public:
		public TElBuiltInCamelliaSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			// ID 28690 keeps the key size open (0), while 28697, 28698 and 28699 fix it at 16, 24
			// and 32 bytes; any other ID throws. The block size is 16 in every accepted case.
			if (AlgID == 28690)		  
			{
				FKeySize = 0;
				FBlockSize = 16;
			}
			else if (AlgID == 28697)
			{
				// SB_ALGORITHM_CNT_CAMELLIA128
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (AlgID == 28698)
			{
				// SB_ALGORITHM_CNT_CAMELLIA192
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (AlgID == 28699)
			{
				// SB_ALGORITHM_CNT_CAMELLIA256
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
		
		public TElBuiltInCamelliaSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			// Each OID branch accepts only the default or CBC mode, so an OID paired with any
			// other mode throws 88076 before any field is set.
			if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC))
			{
				if (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault || Mode == TSBBuiltInSymmetricCryptoMode.cmCBC))
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				// The recognised OID is stored in FOID alongside the key size it implies.
				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))
			{
				if (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault || Mode == TSBBuiltInSymmetricCryptoMode.cmCBC))
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC))
			{
				if (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault || Mode == TSBBuiltInSymmetricCryptoMode.cmCBC))
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 32;
			}
			else 
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
		
		/// <summary>
		/// The parameterless form delegates to the ID constructor with 28690, so the key size stays
		/// 0.
		/// </summary>
		public TElBuiltInCamelliaSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
			this(28690, Mode) { }


		/// <summary>
		/// Returns the per-class singleton, so every Camellia instance shares the same MetaClass
		/// object.
		/// </summary>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() // virtual
		{
			return TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance;
		}

		protected internal static bool IsSupportedAlgorithm(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
		{
			// Only the four IDs that the ID constructor accepts return true, so a true result here
			// means that constructor will not throw for the ID.
			return AlgID == 28690 || AlgID == 28697 || AlgID == 28698 || AlgID == 28699;
		}

		protected internal static bool IsSupportedAlgorithm(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
		{
			// MacAlgID is not consulted; the result matches the single-ID check.
			return AlgID == 28690 || AlgID == 28697 || AlgID == 28698 || AlgID == 28699;
		}

		protected internal static bool IsSupportedAlgorithm(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
		{
			// Matches the same three CBC OIDs that the OID constructor accepts.
			return SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC) ||
				SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC) ||
				SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC);
		}

		protected internal static void FillKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
		{
			// Maps 28697/28698/28699 to 16/24/32 bytes; 28690 and any unknown ID get KeyLen 0.
			if (AlgID == 28697)
				KeyLen = 16;
			else if (AlgID == 28698)
				KeyLen = 24;
			else if (AlgID == 28699)
				KeyLen = 32;
			else
				KeyLen = 0;

			// BlockLen is set to 16 for every input, even an unsupported ID.
			BlockLen = 16;
		}

		protected internal static void FillKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			// The same mapping by OID; an unknown OID gives KeyLen 0 and BlockLen 16.
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC))
				KeyLen = 16;
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))
				KeyLen = 24;
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC))
				KeyLen = 32;
			else
				KeyLen = 0;

			BlockLen = 16;
		}

		
		// class TElBuiltInCamelliaSymmetricCrypto
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Created once by the static constructor and returned by GetMetaClass and the static
			/// helpers.
			/// </summary>
			public static readonly MetaClass Instance;
			static MetaClass() { Instance = new MetaClass(); }

			protected internal MetaClass() : base() { }

			/// <summary>
			/// Reports the concrete cipher class that this metaclass describes and creates.
			/// </summary>
			public override Type ActualType() { return typeof(TElBuiltInCamelliaSymmetricCrypto); }

			/// <summary>
			/// Each instance override forwards to the class's static helper, passing itself as
			/// Meta.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int AlgID)
            {
				return TElBuiltInCamelliaSymmetricCrypto.IsSupportedAlgorithm(this, AlgID);
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
            {
				return TElBuiltInCamelliaSymmetricCrypto.IsSupportedAlgorithm(this, AlgID, MacAlgID);
		    }
		
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
            {
				return TElBuiltInCamelliaSymmetricCrypto.IsSupportedAlgorithm(this, AlgOID);
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
            {
				TElBuiltInCamelliaSymmetricCrypto.FillKeyAndBlockLengths(this, AlgID, ref KeyLen, ref BlockLen);
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInCamelliaSymmetricCrypto.FillKeyAndBlockLengths(this, OID, ref KeyLen, ref BlockLen);
			}

			// virtual
			public override object Create(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) 
			{
				// Goes through the ID constructor, so an unsupported ID throws 88081 instead of
				// returning null.
				return new TElBuiltInCamelliaSymmetricCrypto(AlgID, Mode);
			}

			// virtual
			public override object Create(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				// An unknown OID, or a non-CBC mode with a known OID, throws from the constructor.
				return new TElBuiltInCamelliaSymmetricCrypto(AlgOID, Mode);
			}

			// virtual
			public override object Create(TSBBuiltInSymmetricCryptoMode Mode) 
			{
				return new TElBuiltInCamelliaSymmetricCrypto(Mode);
			}
		}; // class MetaClass
	};
	
	/// <summary>
	/// Serpent cipher object set up like the Camellia class, but its parameterless constructor
	/// picks the 16-byte-key ID and its decryption uses a separate block routine.
	/// </summary>
	internal class TElBuiltInSerpentSymmetricCrypto : TElBuiltInSymmetricCrypto
	{ 
	  /// <summary>
	  /// Two-dimensional subkey table, passed by ref so ExpandKey fills it; both block directions
	  /// read it.
	  /// </summary>
	  protected internal uint[,] FKey;
	  
	  protected internal override void SetKeyMaterial(TElCustomCryptoKey Material) 
      // override
	  {
		  // Same rule as Camellia: the IV is null, empty or exactly 16 bytes.
		  if (!((Material.IV != null && Material.IV.Length == 16) || (Material.IV == null || Material.IV.Length == 0))) 
			  throw new EElSymmetricCryptoError(88070, "Invalid key material"); // Invalid IV

		  // The key must be non-null and 16, 24 or 32 bytes long.
		  if (!(Material.Value != null && new int[]{16,24,32}.Contains(Material.Value.Length))) 
			  throw new EElSymmetricCryptoError(88070, "Invalid key material"); // Invalid key

		  base.SetKeyMaterial(Material);
	  }

	  protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)  
      // override
	  {
		  // The four words are encrypted in place with FKey; no key-size flag is passed, unlike
		  // the Camellia call.
		  SBSerpent.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey);
	  }        
	  
	  protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)  
      // override
	  {
		  // Decryption has its own block routine, so it reads the same FKey without a reversed
		  // schedule.
		  SBSerpent.__Global.DecryptBlock(ref B0, ref B1, ref B2, ref B3, FKey);
	  }        
	  
	  protected internal override void ExpandKeyForEncryption()  
      // override
	  {
		  // Both expansion directions build FKey with the same call, because the block routines,
		  // not the schedule, decide direction.
		  SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
	  }        

	  protected internal override void ExpandKeyForDecryption() 
	  // override  
	  {
		  SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
	  }        
	  
	  /// <summary>
	  /// The static wrappers send every query through the Serpent MetaClass singleton into the
	  /// IsSupportedAlgorithm and FillKeyAndBlockLengths overloads.
	  /// </summary>
	  protected internal static bool IsAlgorithmSupported(int AlgID)
	  {
		  return IsSupportedAlgorithm((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance, AlgID);
	  }
	  
	  protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	  {
		  return IsSupportedAlgorithm((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
	  }
	  
	  protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
	  {
		  return IsSupportedAlgorithm((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance, AlgOID);
	  }

	  protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	  {
		  FillKeyAndBlockLengths((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance, 
			  AlgID, ref KeyLen, ref BlockLen);
	  }
	  
	  protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	  {
		  FillKeyAndBlockLengths((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance, 
			  OID, ref KeyLen, ref BlockLen);
	  }

	  // public:
	  public TElBuiltInSerpentSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	  {
		  // ID 28693 leaves the key size at 0; 28700, 28701 and 28702 fix it at 16, 24 and 32
		  // bytes; any other ID throws.
		  if (AlgID == 28693) 
		  {
			  FKeySize = 0;
			  FBlockSize = 16;
		  }
		  else if (AlgID == 28700)
		  //SB_ALGORITHM_CNT_SERPENT128
		  {
			  FKeySize = 16;
			  FBlockSize = 16;
		  }
		  else if (AlgID == 28701)
		  //SB_ALGORITHM_CNT_SERPENT192
		  {
			  FKeySize = 24;
			  FBlockSize = 16;
		  }
		  else if (AlgID == 28702)
		  //SB_ALGORITHM_CNT_SERPENT256
		  {
			  FKeySize = 32;
			  FBlockSize = 16;
		  }
		  else
			  throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
	  }
	  
	  public TElBuiltInSerpentSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base (AlgOID, Mode)
	  {
		  // Each OID is accepted only with the default or CBC mode; the key size follows from the
		  // matched OID.
		  if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT128_CBC))
		  {
			  if (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault || Mode == TSBBuiltInSymmetricCryptoMode.cmCBC))
				  throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

			  FKeySize = 16;
			  FBlockSize = 16;
		  }
		  else if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT192_CBC))
		  {
			  if (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault || Mode == TSBBuiltInSymmetricCryptoMode.cmCBC))
				  throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

			  FKeySize = 24;
			  FBlockSize = 16;
		  }
		  else if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT256_CBC))
		  {
			  if (!(Mode == TSBBuiltInSymmetricCryptoMode.cmDefault || Mode == TSBBuiltInSymmetricCryptoMode.cmCBC))
				  throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

			  FKeySize = 32;
			  FBlockSize = 16;
		  }
		  else 
			  throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
	  }

	  /// <summary>
	  /// The parameterless form uses 28700, so FKeySize starts at 16 rather than 0 as in the
	  /// Camellia class.
	  /// </summary>
	  public TElBuiltInSerpentSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
		  this(28700/* SB_ALGORITHM_CNT_SERPENT128 */, Mode) {}

	  public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() // virtual
	  {
		  return TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance;
	  }

	  /// <summary>
	  /// True only for the four IDs that the ID constructor accepts.
	  /// </summary>
	  protected internal static bool IsSupportedAlgorithm(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID)
	  {
		  return AlgID == 28693 || AlgID == 28700 || AlgID == 28701 || AlgID == 28702;
	  }

	  protected internal static bool IsSupportedAlgorithm(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, int MacAlgID)
	  {
		  // MacAlgID is not looked at; the answer depends only on AlgID.
		  return AlgID == 28693 || AlgID == 28700 || AlgID == 28701 || AlgID == 28702;
	  }

	  protected internal static bool IsSupportedAlgorithm(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] AlgOID)
	  {
		  // Recognises the three Serpent CBC OIDs.
		  return SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT128_CBC) ||
			  SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT192_CBC) ||
			  SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT256_CBC);
	  }

	  protected internal static void FillKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, int AlgID, ref int KeyLen, ref int BlockLen)
	  {
		  // Known sized IDs give their key length with a 16-byte block, for example 28701 gives
		  // KeyLen 24 and BlockLen 16.
		  switch (AlgID)
		  {
			  case 28700:
				  KeyLen = 16;
				  BlockLen = 16;
				  break;
			  case 28701:
				  KeyLen = 24;
				  BlockLen = 16;
				  break;
			  case 28702:
				  KeyLen = 32;
				  BlockLen = 16;
				  break;
			  default:
				  KeyLen = 0;
				  // ID 28693 gets KeyLen 0 and BlockLen 16, while an unknown ID gets 0 for both.
				  BlockLen = (AlgID == 28693) ? 16 : 0;
				  break;
		  }
	  }

	  /// <summary>
	  /// By OID, 128/192/256 map to 16/24/32-byte keys, each with a 16-byte block.
	  /// </summary>
	  protected internal static void FillKeyAndBlockLengths(TElBuiltInSymmetricCrypto.MetaClass Meta, byte[] OID, ref int KeyLen, ref int BlockLen)
	  {
		  if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT128_CBC))
		  {
			  KeyLen = 16;
			  BlockLen = 16;
		  }
		  else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT192_CBC))
		  {
			  KeyLen = 24;
			  BlockLen = 16;
		  }
		  else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT256_CBC))
		  {
			  KeyLen = 32;
			  BlockLen = 16;
		  }
		  else
		  {
			  // Unlike the Camellia version, an unknown OID sets BlockLen to 0 as well as KeyLen.
			  KeyLen = 0;
			  BlockLen = 0;
		  }
	  }

	  
	  // class TElBuiltInSerpentSymmetricCrypto
	  public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	  {
		  /// <summary>
		  /// Single shared metaclass built by the static constructor; GetMetaClass and the static
		  /// wrappers return or use it.
		  /// </summary>
		  public static readonly MetaClass Instance;
		  static MetaClass() { Instance = new MetaClass(); }

		  protected internal MetaClass() { }

		  public override Type ActualType() { return typeof(TElBuiltInSerpentSymmetricCrypto); }

		  /// <summary>
		  /// Instance overrides forward to the static helpers with this metaclass as Meta.
		  /// </summary>
		  protected internal override bool IsAlgorithmSupported(int AlgID)
	      {
		      return TElBuiltInSerpentSymmetricCrypto.IsSupportedAlgorithm(this, AlgID);
	      }

		  protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		  {
			  return TElBuiltInSerpentSymmetricCrypto.IsSupportedAlgorithm(this, AlgID, MacAlgID);
	      }
	  
		  protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		  {
			  return TElBuiltInSerpentSymmetricCrypto.IsSupportedAlgorithm(this, AlgOID);
		  }

		  protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		  {
			  TElBuiltInSerpentSymmetricCrypto.FillKeyAndBlockLengths(this, AlgID, ref KeyLen, ref BlockLen);
		  }
		  
		  protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		  {
			  TElBuiltInSerpentSymmetricCrypto.FillKeyAndBlockLengths(this, OID, ref KeyLen, ref BlockLen);
		  }

	      // virtual
		  public override object Create(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) 
		  {
			  // The ID constructor decides support, so unknown IDs surface as
			  // EElSymmetricCryptoError.
			  return new TElBuiltInSerpentSymmetricCrypto(AlgID, Mode);
		  }
		  
	      // virtual
		  public override object Create(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		  {
			  return new TElBuiltInSerpentSymmetricCrypto(AlgOID, Mode);
		  }
		  
		  // virtual
		  public override object Create(TSBBuiltInSymmetricCryptoMode Mode) 
		  {
			  // Goes through the parameterless constructor, so the new object is set up for ID
			  // 28700.
			  return new TElBuiltInSerpentSymmetricCrypto(Mode);
		  }
	  }; // class MetaClass
	};
}
