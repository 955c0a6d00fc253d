/*
 * Defines the binary records that sit in front of encrypted Office content: the containers for
 * encryption versions 1 to 4, the header and verifier they hold, a rights-management transform
 * record, and a two-field key record. Each class derives from TElOfficeBinaryObject and uses its
 * ReadUInt32, GetBytes32 and string helpers to read or write its fields strictly in declaration
 * order, so LoadFromStream and SaveToStream must stay mirror images. Container classes create
 * their child records in the constructor, hand the same stream to each child in turn, and free
 * them in Destroy. A null stream always raises a read or write error with the same code before
 * anything is read or written.
 */
using System;
using System.Numerics;

namespace SBOfficeBinaryCore
{
	/// <summary>
	/// Wraps a single 32-bit length word with no validation on either read or write.
	/// </summary>
	public class TElOfficeExtensibilityHeader : TElOfficeBinaryObject
	{
		internal uint FLength;
		/// <summary>
		/// Reads exactly one unsigned 32-bit value, so the stream advances by that word and nothing
		/// else.
		/// </summary>
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			FLength = ReadUInt32(Stream);
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			GetBytes32(Stream, FLength);
		}
		public uint Length
		{
			get
			{
				return FLength;
			}
			set
			{
				FLength = value;
			}
		}
	}
	
	/// <summary>
	/// Reads a transform header, then an extensibility header, then a UTF-8 license string, one
	/// after the other from the same stream with no framing between them.
	/// </summary>
	public class TElOfficeIRMDSTransformInfo : TElOfficeBinaryObject
	{
		internal TElOfficeExtensibilityHeader FExtensibilityHeader;
		internal TElOfficeTransformInfoHeader FTransformInfoHeader;
		internal string FXrMLLicense;
		
		public TElOfficeIRMDSTransformInfo() : base()
		{
			FTransformInfoHeader = new TElOfficeTransformInfoHeader();
			FExtensibilityHeader = new TElOfficeExtensibilityHeader();
			SBUtils.__Global.SetLength(ref FXrMLLicense, 0);
		}

		/// <summary>
		/// FreeAndNil takes its argument by ref as object, and C# requires a ref argument's type to
		/// match exactly, so each child goes through TempObj and is cast back, ending up null.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FTransformInfoHeader;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTransformInfoHeader = (TElOfficeTransformInfoHeader)TempObj;
			TempObj = FExtensibilityHeader;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FExtensibilityHeader = (TElOfficeExtensibilityHeader)TempObj;
			SBUtils.__Global.ReleaseString(ref FXrMLLicense);
			base.Destroy();
		}
		
		/// <summary>
		/// The order (transform header, extensibility header, license) fixes the byte layout;
		/// SaveToStream must write in the same order or the result can't be read back.
		/// </summary>
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			FTransformInfoHeader.LoadFromStream(Stream);
			FExtensibilityHeader.LoadFromStream(Stream);
			FXrMLLicense = ReadUTF8String(Stream);
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			FTransformInfoHeader.SaveToStream(Stream);
			FExtensibilityHeader.SaveToStream(Stream);
			WriteUTF8String(Stream, FXrMLLicense);
		}

		public TElOfficeTransformInfoHeader TransformInfoHeader
		{
			get { return FTransformInfoHeader; }
		}
		public TElOfficeExtensibilityHeader ExtensibilityHeader
		{
			get { return FExtensibilityHeader; }
		}
		public string XrMLLicense
		{
			get { return FXrMLLicense; }
			set { FXrMLLicense = value; }
		}
	}
	
	/// <summary>
	/// Holds one UTF-8 string and nothing else, read and written through the base class string
	/// helpers.
	/// </summary>
	public class TElOfficeEndUserLicenseHeader : TElOfficeBinaryObject
	{
		internal string FID_String;
		
		public TElOfficeEndUserLicenseHeader() : base()
		{
			SBUtils.__Global.SetLength(ref FID_String, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID_String);
			base.Destroy();
		}
		
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			FID_String = ReadUTF8String(Stream);
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			WriteUTF8String(Stream, FID_String);
		}

		public string ID_String
		{
			get { return FID_String; }
			set { FID_String = value; }
		}
	}
	
	/// <summary>
	/// Fixed block of eight 32-bit words followed by a CSP name read through ReadUnicodeStringPtr;
	/// the second word must be zero and the eighth is a reserved zero.
	/// </summary>
	public class TElOfficeEncryptionHeader : TElOfficeBinaryObject
	{
		internal uint FFlags;
		internal int FAlgID;
		internal int FAlgIDHash;
		internal uint FKeySize;
		internal uint FProviderType;
		internal string FCSPName;
		
		public TElOfficeEncryptionHeader() : base()
		{
			FFlags = 0;
			FAlgID = 0;
			FAlgIDHash = 0;
			FKeySize = 0;
			FProviderType = 0;
			SBUtils.__Global.SetLength(ref FCSPName, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FCSPName);
			base.Destroy();
		}
		
		/// <summary>
		/// Reads the CSP name unconditionally, unlike the overload that takes a Length, so the
		/// caller must know the name is present.
		/// </summary>
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			FFlags = ReadUInt32(Stream);
			// A nonzero second word aborts the load with the size-extra error; the flags already
			// read stay stored in FFlags.
			uint i = ReadUInt32(Stream);
			if (i != 0)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733963, "Invalid EncryptionHeader size extra value");
			}
			
			FAlgID = ReadInt32(Stream);
			FAlgIDHash = ReadInt32(Stream);
			FKeySize = ReadUInt32(Stream);
			FProviderType = ReadUInt32(Stream);
			// The first reserved word is read and its value dropped without a check; only the word
			// after it must be zero.
			ReadUInt32(Stream);
			uint j = ReadUInt32(Stream);
			if (j != 0)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733957, "Invalid reserved value");
			}
			
			FCSPName = ReadUnicodeStringPtr(Stream);
		}
		
		/// <summary>
		/// Bounded variant used when a length prefix precedes the header: it checks that the fields
		/// consumed exactly Length bytes.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream, uint Length)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			// Start is in fact the expected end position, the current position plus Length; e.g.
			// Position 8 and Length 40 give 48.
			long Start = Stream.Position + Length;
			FFlags = ReadUInt32(Stream);
			uint i = ReadUInt32(Stream);
			if (i != 0)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733963, "Invalid EncryptionHeader size extra value");
			}
			
			FAlgID = ReadInt32(Stream);
			FAlgIDHash = ReadInt32(Stream);
			FKeySize = ReadUInt32(Stream);
			FProviderType = ReadUInt32(Stream);
			ReadUInt32(Stream);
			uint j = ReadUInt32(Stream);
			if (j != 0)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733957, "Invalid reserved value");
			}
			
			// If the eight fixed words already reach the end, the header has no CSP name and
			// FCSPName is set to empty instead of reading past the header.
			if (Start == Stream.Position)
			{
				FCSPName = "";
			}
			else
			{
				FCSPName = ReadUnicodeStringPtr(Stream);
				// After the name is read the position must land exactly on the end; reading too
				// little or too much both raise the length error.
				if (Start != Stream.Position)
				{
					throw new SBOfficeCommon.EElOfficeReadError(733964, "Invalid EncryptionHeader length");
				}
			}
		}
		
		/// <summary>
		/// Always writes zero for the size-extra word and both reserved words, whatever was read,
		/// then the CSP name through the CSPName property.
		/// </summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FFlags);
			GetBytes32(Stream, 0);
			WriteInt32(Stream, FAlgID);
			WriteInt32(Stream, FAlgIDHash);
			GetBytes32(Stream, FKeySize);
			GetBytes32(Stream, FProviderType);
			GetBytes32(Stream, 0);
			GetBytes32(Stream, 0);
			WriteUnicodeStringPtr(Stream, CSPName);
		}

		public uint Flags
		{
			get { return FFlags; }
			set { FFlags = value; }
		}
		
		public int AlgID
		{
			get { return FAlgID; }
			set { FAlgID = value; }
		}
		
		public int AlgIDHash
		{
			get { return FAlgIDHash; }
			set { FAlgIDHash = value; }
		}
		
		public uint KeySize
		{
			get { return FKeySize; }
			set { FKeySize = value; }
		}
		
		public uint ProviderType
		{
			get { return FProviderType; }
			set { FProviderType = value; }
		}
		
		public string CSPName
		{
			get { return FCSPName; }
			set { FCSPName = value; }
		}
	}
	
	/// <summary>
	/// Salt, encrypted verifier and verifier hash that follow an encryption header. The hash length
	/// isn't stored in the stream itself; it comes from ExpectedEncryptedVerifierHashSize or, when
	/// that is not positive, from the rest of the stream.
	/// </summary>
	public class TElOfficeEncryptionVerifier : TElOfficeBinaryObject
	{
		internal byte[] FSalt;
		internal byte[] FEncryptedVerifier;
		internal byte[] FEncryptedVerifierHash;
		internal uint FVerifierHashSize;
		/// <summary>
		/// Set by the caller before LoadFromStream; zero or negative means take all remaining bytes
		/// as the verifier hash.
		/// </summary>
		internal int FExpectedEncryptedVerifierHashSize;
		
		/// <summary>
		/// Stores a CloneArray result rather than the caller's reference; the getters, by contrast,
		/// return the stored array itself.
		/// </summary>
		internal void SetSalt(byte[] Value)
		{
			FSalt = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal void SetEncryptedVerifier(byte[] Value)
		{
			FEncryptedVerifier = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal void SetEncryptedVerifierHash(byte[] Value)
		{
			FEncryptedVerifierHash = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public TElOfficeEncryptionVerifier() : base()
		{
			SBUtils.__Global.SetLength(ref FSalt, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifier, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 0);
			FVerifierHashSize = 0;
			FExpectedEncryptedVerifierHashSize = 0;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifier);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHash);
			base.Destroy();
		}
		
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			int i;
			// The salt length prefix must be exactly 16, and the salt is then read as 16 bytes.
			uint j = ReadUInt32(Stream);
			if (j != 16)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733965, "Invalid EncryptionVerifier salt size");
			}
			
			SBUtils.__Global.SetLength(ref FSalt, (int)j);
			if (Stream.Read(FSalt, 0, (int)j) != (long)(ulong)j)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
			
			// The encrypted verifier has no length prefix and is always read as a fixed 16 bytes.
			SBUtils.__Global.SetLength(ref FEncryptedVerifier, 16);
			if (Stream.Read(FEncryptedVerifier, 0, 16) != 16)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
			
			// The hash size word is stored as read; it does not decide how many hash bytes are
			// read.
			FVerifierHashSize = ReadUInt32(Stream);
			// E.g. an expected size of 20 reads 20 bytes; an expected size of 0 with 32 bytes left
			// in the stream reads all 32.
			i = FExpectedEncryptedVerifierHashSize;
			if (i <= 0)
			{
				i = (int)SBStreams.__Global.StreamBytesRemaining(Stream);
			}
			
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, i);
			// A short read of the hash raises the read error rather than keeping a partial array.
			if (Stream.Read(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0) != ((FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0))
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
			
		}
		
		/// <summary>
		/// The salt length prefix is taken from the array, so the output only loads again if the
		/// salt is 16 bytes long. VerifierHashSize is written as stored, not derived from the hash
		/// array.
		/// </summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, (uint)((FSalt != null) ? FSalt.Length : 0));
			Stream.Write(FSalt, 0, (FSalt != null) ? FSalt.Length : 0);
			Stream.Write(FEncryptedVerifier, 0, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0);
			GetBytes32(Stream, FVerifierHashSize);
			Stream.Write(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0);
		}

		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			set
			{
				SetSalt(value);
			}
		}
		
		public byte[] EncryptedVerifier
		{
			get
			{
				return FEncryptedVerifier;
			}
			set
			{
				SetEncryptedVerifier(value);
			}
		}
		
		public uint VerifierHashSize
		{
			get
			{
				return FVerifierHashSize;
			}
			set
			{
				FVerifierHashSize = value;
			}
		}
		
		public byte[] EncryptedVerifierHash
		{
			get
			{
				return FEncryptedVerifierHash;
			}
			set
			{
				SetEncryptedVerifierHash(value);
			}
		}
		
		/// <summary>
		/// Used only by LoadFromStream; SaveToStream ignores it.
		/// </summary>
		public int ExpectedEncryptedVerifierHashSize
		{
			get
			{
				return FExpectedEncryptedVerifierHashSize;
			}
			set
			{
				FExpectedEncryptedVerifierHashSize = value;
			}
		}
	}
	
	/// <summary>
	/// Version 1 layout: three back-to-back 16-byte blocks (salt, encrypted verifier, verifier
	/// hash) with no length prefixes or flags.
	/// </summary>
	public class TElOfficeEncryptionInfoV1 : TElOfficeBinaryObject
	{
		internal byte[] FSalt;
		internal byte[] FEncryptedVerifier;
		internal byte[] FEncryptedVerifierHash;
		
		internal void SetSalt(byte[] Value)
		{
			FSalt = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal void SetEncryptedVerifier(byte[] Value)
		{
			FEncryptedVerifier = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal void SetEncryptedVerifierHash(byte[] Value)
		{
			FEncryptedVerifierHash = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public TElOfficeEncryptionInfoV1() : base()
		{
			SBUtils.__Global.SetLength(ref FSalt, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifier, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifier);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHash);
			base.Destroy();
		}
		
		/// <summary>
		/// Each block must be read in full; a stream shorter than 48 bytes fails at the first block
		/// that comes up short.
		/// </summary>
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			SBUtils.__Global.SetLength(ref FSalt, 16);
			if (Stream.Read(FSalt, 0, 16) != 16)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
			
			SBUtils.__Global.SetLength(ref FEncryptedVerifier, 16);
			if (Stream.Read(FEncryptedVerifier, 0, 16) != 16)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
			
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 16);
			if (Stream.Read(FEncryptedVerifierHash, 0, 16) != 16)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
		}
		
		/// <summary>
		/// Arrays are written at whatever length they hold, so only 16-byte arrays give the layout
		/// that LoadFromStream expects.
		/// </summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			Stream.Write(FSalt, 0, (FSalt != null) ? FSalt.Length : 0);
			Stream.Write(FEncryptedVerifier, 0, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0);
			Stream.Write(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0);
		}

		public byte[] Salt
		{
			get
			{
				return FSalt;
			}
			set
			{
				SetSalt(value);
			}
		}
		
		public byte[] EncryptedVerifier
		{
			get
			{
				return FEncryptedVerifier;
			}
			set
			{
				SetEncryptedVerifier(value);
			}
		}
		
		public byte[] EncryptedVerifierHash
		{
			get
			{
				return FEncryptedVerifierHash;
			}
			set
			{
				SetEncryptedVerifierHash(value);
			}
		}
	}
	
	/// <summary>
	/// Version 2 layout: a flags word, the header's byte length, the header itself, then the
	/// verifier. The length word is needed on load to bound the header and is computed on save.
	/// </summary>
	public class TElOfficeEncryptionInfoV2 : TElOfficeBinaryObject
	{
		internal TElOfficeEncryptionHeader FEncryptionHeader;
		internal TElOfficeEncryptionVerifier FEncryptionVerifier;
		internal uint FEncryptionHeaderFlags;
		
		public TElOfficeEncryptionInfoV2() : base()
		{
			FEncryptionHeader = new TElOfficeEncryptionHeader();
			FEncryptionVerifier = new TElOfficeEncryptionVerifier();
			FEncryptionHeaderFlags = 0;
		}

		public override void Destroy()
		{
			object TempObj = FEncryptionHeader;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptionHeader = (TElOfficeEncryptionHeader)TempObj;
			TempObj = FEncryptionVerifier;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptionVerifier = (TElOfficeEncryptionVerifier)TempObj;
			base.Destroy();
		}
		
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			// The second word read is passed straight to the bounded header loader as Length, so a
			// length that doesn't match the header's fields raises a read error.
			FEncryptionHeaderFlags = ReadUInt32(Stream);
			FEncryptionHeader.LoadFromStream(Stream, ReadUInt32(Stream));
			// The verifier reads with its own ExpectedEncryptedVerifierHashSize, so a caller
			// wanting a fixed hash size must set it on EncryptionVerifier before this load.
			FEncryptionVerifier.LoadFromStream(Stream);
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FEncryptionHeaderFlags);
			// Placeholder for the header size, which is only known after the header is written.
			GetBytes32(Stream, 0);
			// The stream must be seekable: after writing the header, this goes back 4 bytes to the
			// placeholder, writes the size, then moves past the header. E.g. Start 8 and a 40-byte
			// header give Size 40; writing it at position 4 returns to 8, and skipping 40 resumes
			// at 48.
			long Start = Stream.Position;
			FEncryptionHeader.SaveToStream(Stream);
			uint Size = (uint)(Stream.Position - Start);
			Stream.Position = Start - 4;
			GetBytes32(Stream, Size);
			Stream.Position = Stream.Position + Size;
			FEncryptionVerifier.SaveToStream(Stream);
		}

		public uint EncryptionHeaderFlags
		{
			get
			{
				return FEncryptionHeaderFlags;
			}
			set
			{
				FEncryptionHeaderFlags = value;
			}
		}
		
		/// <summary>
		/// The setter replaces the reference without freeing the old header; Destroy frees whatever
		/// object is held at that time.
		/// </summary>
		public TElOfficeEncryptionHeader EncryptionHeader
		{
			get
			{
				return FEncryptionHeader;
			}
			set
			{
				FEncryptionHeader = value;
			}
		}
		
		public TElOfficeEncryptionVerifier EncryptionVerifier
		{
			get
			{
				return FEncryptionVerifier;
			}
			set
			{
				FEncryptionVerifier = value;
			}
		}
	}
	
	/// <summary>
	/// Version 3 layout: a flags word, a header with no length prefix (so its CSP name is always
	/// read), then a Unicode string.
	/// </summary>
	public class TElOfficeEncryptionInfoV3 : TElOfficeBinaryObject
	{
		internal TElOfficeEncryptionHeader FEncryptionHeader;
		internal string FEncryptionInfo;
		internal uint FEncryptionHeaderFlags;
		
		public TElOfficeEncryptionInfoV3() : base()
		{
			FEncryptionHeader = new TElOfficeEncryptionHeader();
			SBUtils.__Global.SetLength(ref FEncryptionInfo, 0);
			FEncryptionHeaderFlags = 0;
		}

		public override void Destroy()
		{
			object TempObj = FEncryptionHeader;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FEncryptionHeader = (TElOfficeEncryptionHeader)TempObj;
			SBUtils.__Global.ReleaseString(ref FEncryptionInfo);
			base.Destroy();
		}
		
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			FEncryptionHeaderFlags = ReadUInt32(Stream);
			// Uses the unbounded header loader, so the CSP name is read even when it is empty, and
			// nothing checks where the header ends.
			FEncryptionHeader.LoadFromStream(Stream);
			FEncryptionInfo = ReadUnicodeString(Stream);
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FEncryptionHeaderFlags);
			FEncryptionHeader.SaveToStream(Stream);
			WriteUnicodeString(Stream, FEncryptionInfo);
		}

		public uint EncryptionHeaderFlags
		{
			get
			{
				return FEncryptionHeaderFlags;
			}
			set
			{
				FEncryptionHeaderFlags = value;
			}
		}
		
		public TElOfficeEncryptionHeader EncryptionHeader
		{
			get
			{
				return FEncryptionHeader;
			}
			set
			{
				FEncryptionHeader = value;
			}
		}
		
		public string EncryptionInfo
		{
			get
			{
				return FEncryptionInfo;
			}
			set
			{
				FEncryptionInfo = value;
			}
		}
	}
	
	/// <summary>
	/// Version 4 layout: a reserved word that must equal 64, then the rest of the stream as one raw
	/// descriptor byte array.
	/// </summary>
	public class TElOfficeEncryptionInfoV4 : TElOfficeBinaryObject
	{
		internal byte[] FXmlEncryptionDescriptor;
		
		internal void SetXmlEncryptionDescriptor(byte[] Value)
		{
			FXmlEncryptionDescriptor = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public TElOfficeEncryptionInfoV4() : base()
		{
			SBUtils.__Global.SetLength(ref FXmlEncryptionDescriptor, 0);
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FXmlEncryptionDescriptor);
			base.Destroy();
		}
		
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			long i;
			// Any value other than 64 raises the reserved-value error before the descriptor is
			// read.
			uint j = ReadUInt32(Stream);
			if (j != 64)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733957, "Invalid reserved value");
			}
			
			// Everything left in the stream belongs to the descriptor, so the stream must end
			// where this record ends.
			i = SBStreams.__Global.StreamBytesRemaining(Stream);
			SBUtils.__Global.SetLength(ref FXmlEncryptionDescriptor, (int)i);
			if (Stream.Read(FXmlEncryptionDescriptor, 0, (int)i) != i)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
			
			// The reserved word is always written as 64 so that LoadFromStream accepts it again.
			GetBytes32(Stream, 64);
			Stream.Write(FXmlEncryptionDescriptor, 0, (FXmlEncryptionDescriptor != null) ? FXmlEncryptionDescriptor.Length : 0);
		}

		public byte[] XmlEncryptionDescriptor
		{
			get
			{
				return FXmlEncryptionDescriptor;
			}
			set
			{
				SetXmlEncryptionDescriptor(value);
			}
		}
	}
	
	/// <summary>
	/// Holds a 16-bit key followed by 16-bit verification bytes, read in that order.
	/// </summary>
	public class TElOfficeXORObfuscation : TElOfficeBinaryObject
	{
		internal ushort FKey;
		internal ushort FVerificationBytes;
		
		public override void LoadFromStream(System.IO.Stream Stream)
		{
			if (Stream == null)
				throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
			
			// Reads two unsigned 16-bit values, key first; swapping the order would swap the two
			// properties.
			FKey = ReadUInt16(Stream);
			FVerificationBytes = ReadUInt16(Stream);
		}
		
		public override void SaveToStream(System.IO.Stream Stream)
		{
			throw new SBOfficeCommon.EElOfficeWriteError(733186, "Not implemented");
		}

		public ushort Key
		{
			get
			{
				return FKey;
			}
			set
			{
				FKey = value;
			}
		}
		
		public ushort VerificationBytes
		{
			get
			{
				return FVerificationBytes;
			}
			set
			{
				FVerificationBytes = value;
			}
		}
	}
}
