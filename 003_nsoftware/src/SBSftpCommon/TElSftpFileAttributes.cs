/*
 * Holds the attributes of one file system entry as exchanged over SFTP, and converts them to and
 * from the wire encoding for protocol version 3 and for later versions. A bitmask of included
 * attributes records which fields are meaningful. SaveToBuffer writes only those fields,
 * translating each internal bit into the wire flag for the version. LoadFromBuffer inverts that
 * mapping and reads the fields back in the same order. Timestamps are kept as a seconds value plus
 * a sub-second value, and the DateTime, 32-bit and rounded-seconds properties are all views over
 * that pair; permission and directory properties are bit views over a POSIX-style mode word. The
 * object owns its ACE and extended-attribute lists and frees their items on remove, clear and
 * Destroy.
 */
using System;
using SBConstants;

using SBUtils;

namespace SBSftpCommon
{
	/// <summary>
	/// This class describes a file system entry (attributes, size, and so on). 
	/// </summary>
	public class TElSftpFileAttributes : SBBaseClasses.TSBDisposableBase
    {
		/// <summary>
		/// Written and read as 8 big-endian bytes in every protocol version, but only when internal
		/// bit 1 is set in FIncludedAttributes.
		/// </summary>
		internal long FSize;
		internal long FAllocationSize;
		/// <summary>
		/// Owner and group names as raw bytes; only the encoding above version 3 carries them, each
		/// as a length-prefixed SSH string, while version 3 carries the numeric FUID and FGID
		/// instead.
		/// </summary>
		internal byte[] FOwner;
		internal byte[] FGroup;
		/// <summary>
		/// Numeric ids carried only by the version 3 encoding, as 4 bytes each, under internal bits
		/// 8 and 16.
		/// </summary>
		internal int FUID;
		internal int FGID;
		/// <summary>
		/// Whole-second part of the access time, paired with FATimeMS; FMTime, FCTime and FCATime
		/// pair with their own sub-second fields the same way. The Cardinal views truncate these to
		/// their low 32 bits, and the version 3 encoding writes the rounded seconds as 4 bytes.
		/// </summary>
		internal long FATime;
		internal long FMTime;
		internal long FCTime;
		internal long FCATime;
		/// <summary>
		/// Bitmask of internal attribute bits saying which fields are meaningful; it decides every
		/// branch of SaveToBuffer and is rebuilt from the wire flags by LoadFromBuffer. Internal
		/// bits differ from wire flag values: internal 0x40 (access time) goes out as wire 8 above
		/// version 3, and internal 8 or 16 (ids) as wire 2 in version 3.
		/// </summary>
		internal int FIncludedAttributes;
		/// <summary>
		/// Owned list of TSBSftpExtendedAttribute objects; RemoveExtendedAttribute,
		/// ClearExtendedAttributes and Destroy free the items, so references to entries must not be
		/// kept past those calls.
		/// </summary>
		internal SBLists.ArrayList FExtendedAttributes;
		/// <summary>
		/// Owned list of TSBSftpACE objects, freed the same way by RemoveACE, ClearACEs and
		/// Destroy.
		/// </summary>
		internal SBLists.ArrayList FACEs;
		internal uint FACLFlags;
		/// <summary>
		/// Attribute bit word and its validity mask; they are serialized only when internal bit
		/// 0x400 is set, the word from version 5 on and the mask only above version 5.
		/// </summary>
		internal uint FAttribBits;
		internal uint FAttribBitsValid;

		/// <summary>
		/// Sub-second parts of the timestamps; the Get*TimeSeconds methods round up at 500000000,
		/// so a full second spans 1000000000 units here.
		/// </summary>
		internal uint FATimeMS;
		internal uint FCTimeMS;
		internal uint FCATimeMS;

		/// <summary>
		/// Type byte used by the encoding above version 3, where it is always the first byte after
		/// the flag word; 0 means no type is stored, and GetFileType then falls back to the mode
		/// bits in FPermissions.
		/// </summary>
		internal byte FFileType;
		internal uint FMTimeMS;

		/// <summary>
		/// POSIX-style mode word: permission bits in the low 12 bits and the file type in the
		/// 0xF000 bits, as decoded by GetFileType and GetDirectory.
		/// </summary>
		internal uint FPermissions;

		/// <summary>
		/// Text hint, MIME type, link count and untranslated name are only written and read above
		/// version 5, under internal bits 0x8000, 0x10000, 0x20000 and 0x40000.
		/// </summary>
		internal TSBSftpTextHint FTextHint;
		internal string FMimeType;
		internal uint FLinkCount;
		internal string FUntranslatedName;


		/// <summary>
		/// The last accessed time, encoded into .NET DateTime structure. 
		/// </summary>
		public DateTime ATime
        {
            // Goes through GetATime, which uses the sub-second field only when internal bit 512 is
            // included. The setter splits the DateTime back into FATime and FATimeMS and does not
            // touch IncludedAttributes, so the value is not serialized unless bit 0x40 is also
            // set.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetATime();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetATime(value);
            }
        }


		/// <summary>
		/// The CTime value, encoded into .NET DateTime structure. 
		/// </summary>
		public DateTime CTime
        {
            // Same scheme as ATime, over FCTime and FCTimeMS; serialized above version 3 only when
            // internal bit 0x100 is set.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetCTime();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetCTime(value);
            }
        }


		/// <summary>
		/// The CATime value, encoded into .NET DateTime structure. 
		/// </summary>
		public DateTime CATime
        {
            // Same scheme as ATime, over FCATime and FCATimeMS; serialized only above version 5
            // under internal bit 0x2000.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetCATime();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetCATime(value);
            }
        }


		/// <summary>
		/// The file size. 
		/// </summary>
		public long Size
        {
            // Setting the size does not mark it as included; internal bit 1 must also be set for
            // SaveToBuffer to write it.
            get
            {
				return FSize;
            }
            set
            {
				FSize = value;
            }
        }


		/// <summary>
		/// The allocation size of the file. 
		/// </summary>
		public long AllocationSize
        {
            get
            {
				return FAllocationSize;
            }
            set
            {
				FAllocationSize = value;
            }
        }


		/// <summary>
		/// The file type. 
		/// </summary>
		public TSBSftpFileType FileType
        {
            // The getter decodes FFileType, or the mode bits when FFileType is 0; the setter
            // rewrites only FFileType and leaves the type bits in FPermissions as they were.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetFileType();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetFileType(value);
            }
        }


		/// <summary>
		/// The file owner's USER ID. 
		/// </summary>
		public int UID
        {
            get
            {
				return FUID;
            }
            set
            {
				FUID = value;
            }
        }


		/// <summary>
		/// The file owner's GROUP ID. 
		/// </summary>
		public int GID
        {
            get
            {
				return FGID;
            }
            set
            {
				FGID = value;
            }
        }


		/// <summary>
		/// The file owner name. 
		/// </summary>
		public byte[] Owner
        {
            // The array is stored by reference, not copied, and CopyTo passes the same reference
            // on to the destination.
            get
            {
				return FOwner;
            }
            set
            {
				FOwner = value;
            }
        }


		/// <summary>
		/// The file group name. 
		/// </summary>
		public byte[] Group
        {
            get
            {
				return FGroup;
            }
            set
            {
				FGroup = value;
            }
        }


		/// <summary>
		/// The last modify time of the file as .NET DateTime structure.
		/// </summary>
		public DateTime MTime
        {
            // Same scheme as ATime, over FMTime and FMTimeMS; serialized under internal bit 128.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetMTime();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetMTime(value);
            }
        }


		/// <summary>
		/// Returns the number of extended attributes associated with this entry. 
		/// </summary>
		public int ExtendedAttributeCount
        {
            // Reads the count of the list created in the constructor.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetExtendedAttributeCount();
            }
        }

		/// <summary>
		/// Exposed to other .NET languages under the name ExtendedAttributes; like
		/// GetExtendedAttribute it yields null instead of throwing for an index outside 0..count-1.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ExtendedAttributes")]
		public TSBSftpExtendedAttribute this[int Index]
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetExtendedAttribute(Index);
            }
        }


		/// <summary>
		/// The set of attributes included in the packet. 
		/// </summary>
		public int IncludedAttributes
        {
            // Assigning replaces the whole mask; to add one attribute, OR its bit in, e.g.
            // IncludedAttributes |= 32 to have the permissions written.
            get
            {
				return FIncludedAttributes;
            }
            set
            {
				FIncludedAttributes = value;
            }
        }


		/// <summary>
		/// The owner user read permission. 
		/// </summary>
		public bool UserRead
        {
            get
            {
				// Bit 0x100 of FPermissions; the setter changes only that bit and does not mark
				// permissions as included (internal bit 32).
				TElSftpFileAttributes Self = this;
				return Self.GetUserRead();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetUserRead(value);
            }
        }


		/// <summary>
		/// The owner user write permission. 
		/// </summary>
		public bool UserWrite
        {
            // Bit 0x80 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetUserWrite();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetUserWrite(value);
            }
        }


		/// <summary>
		/// The owner user execute permission. 
		/// </summary>
		public bool UserExecute
        {
            // Bit 0x40 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetUserExecute();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetUserExecute(value);
            }
        }


		/// <summary>
		/// The group read permission. 
		/// </summary>
		public bool GroupRead
        {
            // Bit 0x20 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetGroupRead();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetGroupRead(value);
            }
        }


		/// <summary>
		/// The group write permission. 
		/// </summary>
		public bool GroupWrite
        {
            // Bit 0x10 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetGroupWrite();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetGroupWrite(value);
            }
        }


		/// <summary>
		/// The group execute permission. 
		/// </summary>
		public bool GroupExecute
        {
            // Bit 0x8 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetGroupExecute();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetGroupExecute(value);
            }
        }


		/// <summary>
		/// The others read permission. 
		/// </summary>
		public bool OtherRead
        {
            // Bit 0x4 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetOtherRead();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetOtherRead(value);
            }
        }


		/// <summary>
		/// The others write permission. 
		/// </summary>
		public bool OtherWrite
        {
            // Bit 0x2 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetOtherWrite();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetOtherWrite(value);
            }
        }


		/// <summary>
		/// The others execute permission. 
		/// </summary>
		public bool OtherExecute
        {
            // Bit 0x1 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetOtherExecute();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetOtherExecute(value);
            }
        }


		/// <summary>
		/// The set uid bit. 
		/// </summary>
		public bool UIDBit
        {
            // Bit 0x800 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetUIDBit();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetUIDBit(value);
            }
        }


		/// <summary>
		/// The set gid bit. 
		/// </summary>
		public bool GIDBit
        {
            // Bit 0x400 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetGIDBit();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetGIDBit(value);
            }
        }


		/// <summary>
		/// The sticky bit. 
		/// </summary>
		public bool StickyBit
        {
            // Bit 0x200 of FPermissions.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetStickyBit();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetStickyBit(value);
            }
        }


		/// <summary>
		/// This property shows whether the file system entry refers to directory. 
		/// </summary>
		public bool Directory
        {
            // True when either the mode type bits equal 0x4000 or FFileType is 2; the setter
            // rewrites both the type byte and the mode bits, see SetDirectory.
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetDirectory();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetDirectory(value);
            }
        }


		/// <summary>
		/// Specify the flags of the ACL. 
		/// </summary>
		public uint ACLFlags
        {
            // Stored only; none of the shown encode or decode paths read or write it.
            get
            {
				return FACLFlags;
            }
            set
            {
				FACLFlags = value;
            }
        }

		[System.Runtime.CompilerServices.SpecialName]
		public TSBSftpACE get_ACEs(int Index)
        {
			// Yields null for an index outside 0..ACECount-1, via GetACE.
			TElSftpFileAttributes Self = this;
			return Self.GetACE(Index);
        }


		/// <summary>
		/// Returns the number of access control entries in the file attributes list. 
		/// </summary>
		public int ACECount
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetACECount();
            }
        }


		/// <summary>
		/// A property to access FATime. 
		/// </summary>
		public long ATimeInt64
        {
            get
            {
				// Raw seconds field with no rounding and no effect on ATimeMS; LoadFromBuffer
				// above version 3 fills it from an 8-byte value.
				return FATime;
            }
            set
            {
				FATime = value;
            }
        }


		/// <summary>
		/// A property to access FMTime. 
		/// </summary>
		public long MTimeInt64
        {
            get
            {
				return FMTime;
            }
            set
            {
				FMTime = value;
            }
        }


		/// <summary>
		/// A property to access FCTime. 
		/// </summary>
		public long CTimeInt64
        {
            get
            {
				return FCTime;
            }
            set
            {
				FCTime = value;
            }
        }


		/// <summary>
		/// A property to access FCATime. 
		/// </summary>
		public long CATimeInt64
        {
            get
            {
				return FCATime;
            }
            set
            {
				FCATime = value;
            }
        }


		/// <summary>
		/// The last access time as Cardinal value.
		/// </summary>
		public uint ATimeCardinal
        {
            get
            {
				// The getter keeps only the low 32 bits of FATime (0x100000005 reads back as 5);
				// the setter replaces the whole seconds value with the unsigned 32-bit input and
				// leaves ATimeMS untouched.
				TElSftpFileAttributes Self = this;
				return Self.GetATimeCardinal();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetATimeCardinal(value);
            }
        }


		/// <summary>
		/// The last modify time as Cardinal value.
		/// </summary>
		public uint MTimeCardinal
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetMTimeCardinal();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetMTimeCardinal(value);
            }
        }


		/// <summary>
		/// The CTime value as Cardinal value.
		/// </summary>
		public uint CTimeCardinal
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetCTimeCardinal();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetCTimeCardinal(value);
            }
        }


		/// <summary>
		/// The CATime value as Cardinal value.
		/// </summary>
		public uint CATimeCardinal
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetCATimeCardinal();
            }
            set
            {
				TElSftpFileAttributes Self = this;
				Self.SetCATimeCardinal(value);
            }
        }


		/// <summary>
		/// A property to access coerced seconds-resolution of ATime. 
		/// </summary>
		public long ATimeSeconds
        {
            get
            {
				// Seconds rounded to the nearest whole second using the sub-second field; this is
				// what the version 3 encoding writes, and what later versions write when internal
				// bit 512 is absent.
				TElSftpFileAttributes Self = this;
				return Self.GetATimeSeconds();
            }
        }


		/// <summary>
		/// A property to access coerced seconds-resolution of MTime. 
		/// </summary>
		public long MTimeSeconds
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetMTimeSeconds();
            }
        }


		/// <summary>
		/// A property to access coerced seconds-resolution of CTime. 
		/// </summary>
		public long CTimeSeconds
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetCTimeSeconds();
            }
        }


		/// <summary>
		/// A property to access coerced seconds-resolution of CATime. 
		/// </summary>
		public long CATimeSeconds
        {
            get
            {
				TElSftpFileAttributes Self = this;
				return Self.GetCATimeSeconds();
            }
        }


		/// <summary>
		/// A property to access FATimeMS. 
		/// </summary>
		public uint ATimeMS
        {
            get
            {
				// Raw sub-second value with no range check; any value at or above 500000000 makes
				// ATimeSeconds round up by one.
				return FATimeMS;
            }
            set
            {
				FATimeMS = value;
            }
        }


		/// <summary>
		/// A property to access FCTimeMS. 
		/// </summary>
		public uint CTimeMS
        {
            get
            {
				return FCTimeMS;
            }
            set
            {
				FCTimeMS = value;
            }
        }


		/// <summary>
		/// A property to access FCATimeMS. 
		/// </summary>
		public uint CATimeMS
        {
            get
            {
				return FCATimeMS;
            }
            set
            {
				FCATimeMS = value;
            }
        }


		/// <summary>
		/// A property to access FMTimeMS. 
		/// </summary>
		public uint MTimeMS
        {
            get
            {
				return FMTimeMS;
            }
            set
            {
				FMTimeMS = value;
            }
        }


		/// <summary>
		/// A property to manipulate attribute bits. 
		/// </summary>
		public uint AttribBits
        {
            get
            {
				// Written only when internal bit 0x400 is set and the version is at least 5.
				return FAttribBits;
            }
            set
            {
				FAttribBits = value;
            }
        }


		/// <summary>
		/// A property to manipulate attribute bits validity. 
		/// </summary>
		public uint AttribBitsValid
        {
            get
            {
				return FAttribBitsValid;
            }
            set
            {
				FAttribBitsValid = value;
            }
        }


		/// <summary>
		/// A property to access FFileType. 
		/// </summary>
		public byte FileTypeByte
        {
            get
            {
				// Raw type byte; values outside 1..9, apart from 0, read back through FileType as
				// ftUnknown.
				return FFileType;
            }
            set
            {
				FFileType = value;
            }
        }


		/// <summary>
		/// A property to access FPermissions. 
		/// </summary>
		public uint Permissions
        {
            get
            {
				// The whole mode word including type bits; above version 3 SaveToBuffer masks out
				// bit 0x4000 before writing, while version 3 writes it unchanged.
				return FPermissions;
            }
            set
            {
				FPermissions = value;
            }
        }


		/// <summary>
		/// A property to access FTextHint. 
		/// </summary>
		public TSBSftpTextHint TextHint
        {
            get
            {
				// Written as a single byte through TextHintToByte and read back with
				// ByteToTextHint.
				return FTextHint;
            }
            set
            {
				FTextHint = value;
            }
        }


		/// <summary>
		/// A property to access FMimeType. 
		/// </summary>
		public string MimeType
        {
            get
            {
				// Written as an SSH string from BytesOfString, and read back through
				// StringOfBytes.
				return FMimeType;
            }
            set
            {
				FMimeType = value;
            }
        }


		/// <summary>
		/// A property to access FLinkCount. 
		/// </summary>
		public uint LinkCount
        {
            get
            {
				return FLinkCount;
            }
            set
            {
				FLinkCount = value;
            }
        }


		/// <summary>
		/// A property to access FUntranslatedName. 
		/// </summary>
		public string UntranslatedName
        {
            get
            {
				return FUntranslatedName;
            }
            set
            {
				FUntranslatedName = value;
            }
        }

		/// <summary>
		/// With internal bit 512 included, the stored seconds and sub-second part go to
		/// EncodeSFTPTime unchanged; without it, the rounded seconds go in with a zero sub-second
		/// part. E.g. FATime 100 and FATimeMS 700000000 give seconds 100 plus the fraction when 512
		/// is set, but 101 seconds flat when it is not.
		/// </summary>
		internal DateTime GetATime()
        {
			TElSftpFileAttributes Self = this;
			
			DateTime Result;
			if (Self.IsAttributeIncluded(512))
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(FATime, FATimeMS);
            }
			else
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(Self.ATimeSeconds, 0);
            }
			return Result;
        }

		/// <summary>
		/// Same rule as GetATime, over the modification time pair.
		/// </summary>
		internal DateTime GetMTime()
        {
			TElSftpFileAttributes Self = this;
			
			DateTime Result;
			if (Self.IsAttributeIncluded(512))
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(FMTime, FMTimeMS);
            }
			else
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(Self.MTimeSeconds, 0);
            }
			return Result;
        }

		/// <summary>
		/// Same rule as GetATime, over the FCTime pair.
		/// </summary>
		internal DateTime GetCTime()
        {
			TElSftpFileAttributes Self = this;
			
			DateTime Result;
			if (Self.IsAttributeIncluded(512))
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(FCTime, FCTimeMS);
            }
			else
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(Self.CTimeSeconds, 0);
            }
			return Result;
        }

		/// <summary>
		/// Same rule as GetATime, over the FCATime pair.
		/// </summary>
		internal DateTime GetCATime()
        {
			TElSftpFileAttributes Self = this;
			
			DateTime Result;
			if (Self.IsAttributeIncluded(512))
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(FCATime, FCATimeMS);
            }
			else
            {
				Result = SBSftpCommon.__Global.EncodeSFTPTime(Self.CATimeSeconds, 0);
            }
			return Result;
        }

		/// <summary>
		/// The cast keeps only the low 32 bits, so any seconds value above uint.MaxValue wraps; the
		/// other three Cardinal getters behave the same.
		/// </summary>
		internal uint GetATimeCardinal()
        {
			uint Result;
			Result = (uint)(FATime);
			return Result;
        }

		internal uint GetMTimeCardinal()
        {
			uint Result;
			Result = (uint)(FMTime);
			return Result;
        }

		internal uint GetCTimeCardinal()
        {
			uint Result;
			Result = (uint)(FCTime);
			return Result;
        }

		internal uint GetCATimeCardinal()
        {
			uint Result;
			Result = (uint)(FCATime);
			return Result;
        }

		/// <summary>
		/// Rounds half up on the sub-second field: FATime 100 with FATimeMS 600000000 gives 101,
		/// with 499999999 gives 100. The other three Seconds getters use the same threshold.
		/// </summary>
		internal long GetATimeSeconds()
        {
			long Result;
			Result = FATime;
			if (FATimeMS >= 500000000)
				Result++;
			return Result;
        }

		internal long GetMTimeSeconds()
        {
			long Result;
			Result = FMTime;
			if (FMTimeMS >= 500000000)
				Result++;
			return Result;
        }

		internal long GetCTimeSeconds()
        {
			long Result;
			Result = FCTime;
			if (FCTimeMS >= 500000000)
				Result++;
			return Result;
        }

		internal long GetCATimeSeconds()
        {
			long Result;
			Result = FCATime;
			if (FCATimeMS >= 500000000)
				Result++;
			return Result;
        }

		/// <summary>
		/// The type byte takes priority; only when it is 0 does the type come from the mode bits,
		/// so a stored byte of 1 reports ftFile even if FPermissions carries 0x4000.
		/// </summary>
		internal TSBSftpFileType GetFileType()
        {
			TSBSftpFileType Result;
			
			switch (FFileType)
            {
				case 0:
					// Only the four type bits count: permissions 0x81A4 give 0x8000 and ftFile,
					// 0x41ED give 0x4000 and ftDirectory, and 0x01A4 with no type bits falls to
					// the default ftUnknown.
					switch (FPermissions & 0xF000)
                    {
						case 0xA000:
							{/* S_IFLNK */
								Result = TSBSftpFileType.ftSymblink;
								break;
							}
						case 0xC000:
							{/* S_IFSOCK */
								Result = TSBSftpFileType.ftSocket;
								break;
							}
						case 0x8000:
							{/* S_IFREG */
								Result = TSBSftpFileType.ftFile;
								break;
							}
						case 0x4000:
							{/* S_IFDIR */
								Result = TSBSftpFileType.ftDirectory;
								break;
							}
						case 0x2000:
							{/* S_IFCHR */
								Result = TSBSftpFileType.ftCharDevice;
								break;
							}
						case 0x6000:
							{/* S_IFBLK */
								Result = TSBSftpFileType.ftBlockDevice;
								break;
							}
						case 0x1000:
							{/* S_IFIFO */
								Result = TSBSftpFileType.ftFIFO;
								break;
							}
						default:
							Result = TSBSftpFileType.ftUnknown;
							break;
					}
					break;
				// Bytes 1 to 9 map straight to enum members; byte 5 and any value above 9 both
				// give ftUnknown.
				case 1:
					Result = TSBSftpFileType.ftFile;
					break;
				case 2:
					Result = TSBSftpFileType.ftDirectory;
					break;
				case 3:
					Result = TSBSftpFileType.ftSymblink;
					break;
				case 4:
					Result = TSBSftpFileType.ftSpecial;
					break;
				case 5:
					Result = TSBSftpFileType.ftUnknown;
					break;
				case 6:
					Result = TSBSftpFileType.ftSocket;
					break;
				case 7:
					Result = TSBSftpFileType.ftCharDevice;
					break;
				case 8:
					Result = TSBSftpFileType.ftBlockDevice;
					break;
				case 9:
					Result = TSBSftpFileType.ftFIFO;
					break;
				default:
					Result = TSBSftpFileType.ftUnknown;
					break;
			}
			return Result;
        }

		/// <summary>
		/// Each permission getter tests one POSIX mode bit; any non-zero result of the mask means
		/// set, e.g. permissions 0x1A4 give UserRead true, UserWrite true, UserExecute false.
		/// </summary>
		internal Boolean GetUserRead()
        {
			Boolean Result;
			Result = (FPermissions & 0x100) > 0;
			return Result;
        }

		internal Boolean GetUserWrite()
        {
			Boolean Result;
			Result = (FPermissions & 0x80) > 0;
			return Result;
        }

		internal Boolean GetUserExecute()
        {
			Boolean Result;
			Result = (FPermissions & 0x40) > 0;
			return Result;
        }

		internal Boolean GetGroupRead()
        {
			Boolean Result;
			Result = (FPermissions & 0x20) > 0;
			return Result;
        }

		internal Boolean GetGroupWrite()
        {
			Boolean Result;
			Result = (FPermissions & 0x10) > 0;
			return Result;
        }

		internal Boolean GetGroupExecute()
        {
			Boolean Result;
			Result = (FPermissions & 0x8) > 0;
			return Result;
        }

		internal Boolean GetOtherRead()
        {
			Boolean Result;
			Result = (FPermissions & 0x4) > 0;
			return Result;
        }

		internal Boolean GetOtherWrite()
        {
			Boolean Result;
			Result = (FPermissions & 0x2) > 0;
			return Result;
        }

		internal Boolean GetOtherExecute()
        {
			Boolean Result;
			Result = (FPermissions & 0x1) > 0;
			return Result;
        }

		internal Boolean GetUIDBit()
        {
			Boolean Result;
			Result = (FPermissions & 0x800) > 0;
			return Result;
        }

		internal Boolean GetGIDBit()
        {
			Boolean Result;
			Result = (FPermissions & 0x400) > 0;
			return Result;
        }

		internal Boolean GetStickyBit()
        {
			Boolean Result;
			Result = (FPermissions & 0x200) > 0;
			return Result;
        }

		/// <summary>
		/// Counts the items in FACEs, the list created in the constructor.
		/// </summary>
		internal int GetACECount()
        {
			int Result;
			Result = FACEs.Count;
			return Result;
        }

		internal int GetExtendedAttributeCount()
        {
			int Result;
			Result = FExtendedAttributes.Count;
			return Result;
        }

		/// <summary>
		/// The mode test comes first; only if it fails is the type byte checked. Permissions 0x41ED
		/// give true at once, while permissions 0 with FFileType 2 also give true.
		/// </summary>
		internal Boolean GetDirectory()
        {
			Boolean Result;
			Result = (FPermissions & 0xF000) == 0x4000;
			if (!Result)
				Result = FFileType == 2;
			return Result;
        }

		/// <summary>
		/// DecodeSFTPTime writes both the seconds and sub-second fields through the ref parameters;
		/// IncludedAttributes is left unchanged, as in the other three time setters.
		/// </summary>
		internal void SetATime(DateTime Value)
        {
			SBSftpCommon.__Global.DecodeSFTPTime(Value, ref FATime, ref FATimeMS);
        }

		internal void SetMTime(DateTime Value)
        {
			SBSftpCommon.__Global.DecodeSFTPTime(Value, ref FMTime, ref FMTimeMS);
        }

		internal void SetCTime(DateTime Value)
        {
			SBSftpCommon.__Global.DecodeSFTPTime(Value, ref FCTime, ref FCTimeMS);
        }

		internal void SetCATime(DateTime Value)
        {
			SBSftpCommon.__Global.DecodeSFTPTime(Value, ref FCATime, ref FCATimeMS);
        }

		/// <summary>
		/// The unsigned 32-bit value widens into the 64-bit field, so it is never negative; the
		/// sub-second field keeps its previous value.
		/// </summary>
		internal void SetATimeCardinal(uint Value)
        {
			FATime = Value;
        }

		internal void SetMTimeCardinal(uint Value)
        {
			FMTime = Value;
        }

		internal void SetCTimeCardinal(uint Value)
        {
			FCTime = Value;
        }

		internal void SetCATimeCardinal(uint Value)
        {
			FCATime = Value;
        }

		/// <summary>
		/// Enum ordinals 0 to 8 are stored as bytes 1 to 9, one higher; any other ordinal is stored
		/// as 5, which GetFileType reads back as ftUnknown. The mode bits in FPermissions are not
		/// updated.
		/// </summary>
		internal void SetFileType(TSBSftpFileType Value)
        {
			TSBSftpFileType V = Value;
			
			switch ((int)(V))
            {
				case 0:
					FFileType = 1;
					break;
				case 1:
					FFileType = 2;
					break;
				case 2:
					FFileType = 3;
					break;
				case 3:
					FFileType = 4;
					break;
				case 4:
					FFileType = 5;
					break;
				case 5:
					FFileType = 6;
					break;
				case 6:
					FFileType = 7;
					break;
				case 7:
					FFileType = 8;
					break;
				case 8:
					FFileType = 9;
					break;
				default:
					FFileType = 5;
					break;
			}
        }

		/// <summary>
		/// Each permission setter ORs its bit in for true or clears it with an inverted mask for
		/// false, leaving every other bit of FPermissions, including the type bits, as it was.
		/// </summary>
		internal void SetUserRead(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x100;
			else
				FPermissions &= ~((uint)(0x100));
        }

		internal void SetUserWrite(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x80;
			else
				FPermissions &= ~((uint)(0x80));
        }

		internal void SetUserExecute(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x40;
			else
				FPermissions &= ~((uint)(0x40));
        }

		internal void SetGroupRead(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x20;
			else
				FPermissions &= ~((uint)(0x20));
        }

		internal void SetGroupWrite(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x10;
			else
				FPermissions &= ~((uint)(0x10));
        }

		internal void SetGroupExecute(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x8;
			else
				FPermissions &= ~((uint)(0x8));
        }

		internal void SetOtherRead(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x4;
			else
				FPermissions &= ~((uint)(0x4));
        }

		internal void SetOtherWrite(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x2;
			else
				FPermissions &= ~((uint)(0x2));
        }

		internal void SetOtherExecute(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x1;
			else
				FPermissions &= ~((uint)(0x1));
        }

		internal void SetUIDBit(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x800;
			else
				FPermissions &= ~((uint)(0x800));
        }

		internal void SetGIDBit(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x400;
			else
				FPermissions &= ~((uint)(0x400));
        }

		internal void SetStickyBit(Boolean Value)
        {
			if (Value)
				FPermissions |= 0x200;
			else
				FPermissions &= ~((uint)(0x200));
        }

		/// <summary>
		/// Both the type byte and the mode bits are rewritten so GetDirectory and GetFileType
		/// agree. Setting true ORs 0x4000 onto whatever type bits are already present; since
		/// FFileType becomes 2, both getters still report a directory. Setting false clears 0x4000
		/// and ORs in 0x8000, and the type byte becomes 1.
		/// </summary>
		internal void SetDirectory(Boolean Value)
        {
			if (Value)
            {
				FFileType = 2; /* sftDIRECTORY */
				FPermissions |= 0x4000;
            }
			else
            {
				FFileType = 1; /* sftFILE */
				FPermissions &= ~((uint)(0x4000));
				FPermissions |= 0x8000;
            }
        }

		/// <summary>
		/// Returns the ACL entry with the specified index. 
		/// </summary>
		/// <returns>The method returns a ACL entry with the specified index.
		/// Parameters:
		/// Index
		/// The index of the ACL entry to be returned.</returns>
		public TSBSftpACE GetACE(int Index)
        {
			TSBSftpACE Result;
			// Out-of-range indexes, including negative ones, give null rather than an exception;
			// the as cast would also give null for an item that is not a TSBSftpACE.
			if ((Index >= 0) && (Index < FACEs.Count))
				Result = FACEs[Index] as TSBSftpACE;
			else
				Result = null;
			return Result;
        }

		/// <summary>
		/// Returns the extended attribute with the specified index.   
		/// </summary>
		/// <returns>The method returns the extended attribute with the specified index.
		/// Parameters:
		/// Index
		/// The index of the attribute to return.</returns>
		public TSBSftpExtendedAttribute GetExtendedAttribute(int Index)
        {
			TSBSftpExtendedAttribute Result;
			// Same bounds rule as GetACE: null for any index outside 0..count-1.
			if ((Index >= 0) && (Index < FExtendedAttributes.Count))
				Result = FExtendedAttributes[Index] as TSBSftpExtendedAttribute;
			else
				Result = null;
			return Result;
        }

		/// <summary>
		/// Both lists are created here and must exist before any count, add or clear call. With
		/// IncludedAttributes 0 a fresh object saves as just the 4-byte zero flag word in version
		/// 3, plus the type byte 0 above version 3.
		/// </summary>
		public TElSftpFileAttributes()
        {
			FIncludedAttributes = 0;
			FACEs = new SBLists.ArrayList();
			FExtendedAttributes = new SBLists.ArrayList();
			FAttribBitsValid = 0;
			FACLFlags = 0;
		}

		/// <summary>
		/// The items are freed first, while the lists still exist, and only then are the lists
		/// themselves freed; the byte arrays and strings are released after that, and the base
		/// class is destroyed last.
		/// </summary>
		public override void Destroy()
        {
			TElSftpFileAttributes Self = this;
			Self.ClearACEs();
			object TempObj = FACEs;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FACEs = (SBLists.ArrayList)(TempObj);
			Self.ClearExtendedAttributes();
			TempObj = FExtendedAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FExtendedAttributes = (SBLists.ArrayList)(TempObj);
			SBUtils.__Global.ReleaseArray(ref FOwner);
			SBUtils.__Global.ReleaseArray(ref FGroup);
			SBUtils.__Global.ReleaseString(ref FMimeType);
			SBUtils.__Global.ReleaseString(ref FUntranslatedName);
			base.Destroy();
        }

		/// <summary>
		/// Copies the file attribute list content to the one specified by the argument list. 
		/// </summary>
		/// <remarks>
		/// After the method completes, the file attibute list specified by the argument has
		/// the same content as the current one.
		/// </remarks>
		/// <param name="dst">The structure that will receive the content.</param>
		public void CopyTo(SBSftpCommon.TElSftpFileAttributes dst)
        {
			// A null destination is ignored without error. Scalar fields are copied by value,
			// while FOwner, FGroup, FMimeType and FUntranslatedName are assigned by reference, so
			// both objects share those arrays.
			TElSftpFileAttributes Self = this;
			if (dst == null)
				return;
			dst.FFileType = FFileType;
			dst.FSize = FSize;
			dst.FAllocationSize = FAllocationSize;
			dst.FUID = FUID;
			dst.FGID = FGID;
			dst.FPermissions = FPermissions;
			dst.FIncludedAttributes = FIncludedAttributes;
			dst.FOwner = FOwner;
			dst.FGroup = FGroup;
			dst.FATime = FATime;
			dst.FMTime = FMTime;
			dst.FCTime = FCTime;
			dst.FCATime = FCATime;
			dst.FATimeMS = FATimeMS;
			dst.FMTimeMS = FMTimeMS;
			dst.FCTimeMS = FCTimeMS;
			dst.FCATimeMS = FCATimeMS;
			dst.FAttribBits = FAttribBits;
			dst.FAttribBitsValid = FAttribBitsValid;
			dst.FTextHint = FTextHint;
			dst.FMimeType = FMimeType;
			dst.FLinkCount = FLinkCount;
			dst.FUntranslatedName = FUntranslatedName;
			// The destination's own entries are freed before copying, so the copy replaces rather
			// than appends.
			dst.ClearExtendedAttributes();
			dst.ClearACEs();
			// Each ACE is rebuilt in a fresh entry: the indexes J returned by AddACE are always in
			// range, so get_ACEs(J) is never null here, and the who-buffer is cloned so the two
			// objects do not share it.
			for (int I = 0, stop_2 = Self.ACECount - 1; I <= stop_2; I++)
            {
				int J = dst.AddACE();
				dst.get_ACEs(J).FACEType = Self.get_ACEs(I).FACEType;
				dst.get_ACEs(J).FACEFlags = Self.get_ACEs(I).FACEFlags;
				dst.get_ACEs(J).FACEMask = Self.get_ACEs(I).FACEMask;
				dst.get_ACEs(J).Who = SBBufferUtils.__Global.CloneArray(Self.get_ACEs(I).FWho);
			}

			// Extended attributes are rebuilt the same way, with ExtType and ExtData cloned for
			// each entry.
			for (int I = 0, stop_3 = Self.ExtendedAttributeCount - 1; I <= stop_3; I++)
            {
				int J = dst.AddExtendedAttribute();
				dst[J].ExtType = SBBufferUtils.__Global.CloneArray(Self[I].FExtType);
				dst[J].ExtData = SBBufferUtils.__Global.CloneArray(Self[I].FExtData);
			}

		}

		/// <summary>
		/// Encodes the file attributes list into a byte array. 
		/// </summary>
		/// <returns>The method returns a byte array containing the file attributes list.
		/// Parameters:
		/// Ver
		/// The SFTP protocol version. The encoding may depend on the protocol variant.</returns>
		public Byte[] SaveToBuffer(int Ver)
        {
			// Builds the body field by field, each time concatenating onto the previous buffer and
			// releasing the old one, then prepends the 4-byte big-endian flag word built up in
			// Attrs. Field order must match LoadFromBuffer exactly. E.g. version 3 with internal
			// bits 1 and 32, size 10 and permissions 0x81A4: flags 5, an 8-byte size, then
			// 0x000081A4, 16 bytes in all.
			TElSftpFileAttributes Self = this;
			
			uint Attrs;
			Byte[] ResultBuf;
			int I;

			Byte[] TempArray;Byte[] TempArray1;

			int stop;

			// Versions above 3 use the extended layout with a type byte and string owner and
			// group; version 3 and below use numeric ids and 4-byte times.
			if (Ver > 3)
            {
				Attrs = 0;
				// The type byte is always written first, even when FFileType is 0, and it does not
				// have its own flag bit.
				ResultBuf = SBBufferUtils.__Global.GetByteArrayFromByte(Self.FileTypeByte);
				if (Self.IsAttributeIncluded(1))
                {
					Attrs |= 1;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.Size);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
				}
				// Allocation size goes out only above version 5, as wire flag 0x400, directly
				// after the size.
				if (((Ver > 5)) && (Self.IsAttributeIncluded(0x4000)))
                {
					Attrs |= 0x400;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.AllocationSize);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
				}
				// Either internal bit 2 or 4 causes both strings to be written under the single
				// wire flag 0x80, owner before group.
				if (Self.IsAttributeIncluded(4) || Self.IsAttributeIncluded(2))
                {
					Attrs |= 0x80;
					Byte[] DestArray = ResultBuf;
					TempArray = SBSSHUtils.__Global.WriteString(Self.Owner, false);
					TempArray1 = SBSSHUtils.__Global.WriteString(Self.Group, false);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					SBUtils.__Global.ReleaseArray(ref TempArray1);
				}
				if (Self.IsAttributeIncluded(32))
                {
					Attrs |= 0x4;
					Byte[] DestArray = ResultBuf;
					// Bit 0x4000 of the mode word is cleared on the wire, so permissions 0x41ED go
					// out as 0x01ED; the directory type still travels in the type byte.
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.Permissions & 0xFFFFBFFF);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
				}
				// Internal bit 512 only sets the wire sub-second flag 0x100; it adds no bytes of
				// its own, but makes every following time field carry an extra 4-byte sub-second
				// value.
				if (Self.IsAttributeIncluded(0x200))
                {
					Attrs |= 0x100;
				}
				// Each time field is 8 bytes of seconds, plus 4 bytes of sub-second when bit 512
				// is set; with the flag the low 32 bits of the seconds go out unrounded, without
				// it the rounded seconds go out in full.
				if (Self.IsAttributeIncluded(0x40))
                {
					Attrs |= 0x8;
					Byte[] DestArray = ResultBuf;
					if (Self.IsAttributeIncluded(512))
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.ATimeCardinal);
						TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.ATimeMS);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
                    }
					else
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.ATimeSeconds);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray);
                    }
					SBUtils.__Global.ReleaseArray(ref DestArray);
				}
				// Wire order is access, then FCTime, then modification, then FCATime, which is not
				// the order of the internal bits; LoadFromBuffer reads in this same order.
				if (Self.IsAttributeIncluded(256))
                {
					Attrs |= 0x10;
					Byte[] DestArray = ResultBuf;
					if (Self.IsAttributeIncluded(512))
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.CTimeCardinal);
						TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.CTimeMS);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
                    }
					else
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.CTimeSeconds);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray);
                    }
					SBUtils.__Global.ReleaseArray(ref DestArray);
				}
				if (Self.IsAttributeIncluded(128))
                {
					Attrs |= 0x20;
					Byte[] DestArray = ResultBuf;
					if (Self.IsAttributeIncluded(512))
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.MTimeCardinal);
						TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.MTimeMS);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
                    }
					else
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.MTimeSeconds);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray);
                    }
					SBUtils.__Global.ReleaseArray(ref DestArray);
				}
				// FCATime goes out only above version 5, as wire flag 0x8000.
				if (((Ver > 5)) && (Self.IsAttributeIncluded(0x2000)))
                {
					Attrs |= 0x8000;
					Byte[] DestArray = ResultBuf;
					if (Self.IsAttributeIncluded(512))
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.CATimeCardinal);
						TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.CATimeMS);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
                    }
					else
                    {
						TempArray = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.CATimeSeconds);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray);
                    }
					SBUtils.__Global.ReleaseArray(ref DestArray);
				}
				// The ACL is built by WriteACL and wrapped as one SSH string, so the reader can
				// skip it by its length.
				if (Self.IsAttributeIncluded(0x800))
                {
					Attrs |= 0x40;
					Byte[] ACLArray = SBSSHUtils.__Global.WriteString(SBSftpCommon.__Global.WriteACL(Self), false);
					Byte[] DestArray = ResultBuf;
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, ACLArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref ACLArray);
				}
				// From version 5 the bit word is written; the validity mask follows only above
				// version 5, matching LoadFromBuffer.
				if (((Ver > 4)) && (Self.IsAttributeIncluded(0x400)))
                {
					Attrs |= 0x200;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.AttribBits);
					if (Ver > 5)
                    {
						TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.AttribBitsValid);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
                    }
					else
                    {
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
                    }
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
				}
				// The text hint is one raw byte from TextHintToByte, without a length prefix.
				if (((Ver > 5)) && (Self.IsAttributeIncluded(0x8000)))
                {
					Attrs |= 0x800;
					Byte[] DestArray = ResultBuf;
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, SBSftpCommon.__Global.TextHintToByte(Self.TextHint));
					SBUtils.__Global.ReleaseArray(ref DestArray);
				}
				// MIME type and untranslated name are converted to bytes and wrapped as SSH
				// strings; link count is a plain 4-byte value.
				if (((Ver > 5)) && (Self.IsAttributeIncluded(0x10000)))
                {
					Attrs |= 0x1000;
					Byte[] DestArray = ResultBuf;
					TempArray = SBUtils.__Global.BytesOfString(Self.MimeType);
					TempArray1 = SBSSHUtils.__Global.WriteString(TempArray, false);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray1);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					SBUtils.__Global.ReleaseArray(ref TempArray1);
				}
				if (((Ver > 5)) && (Self.IsAttributeIncluded(0x20000)))
                {
					Attrs |= 0x2000;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.LinkCount);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
				}
				if (((Ver > 5)) && (Self.IsAttributeIncluded(0x40000)))
                {
					Attrs |= 0x4000;
					Byte[] DestArray = ResultBuf;
					TempArray = SBUtils.__Global.BytesOfString(Self.UntranslatedName);
					TempArray1 = SBSSHUtils.__Global.WriteString(TempArray, false);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray1);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					SBUtils.__Global.ReleaseArray(ref TempArray1);
				}
				// Extended attributes go last in both layouts: a 4-byte count, then ExtType and
				// ExtData as an SSH string pair per entry, under the high wire flag 0x80000000.
				if (Self.IsAttributeIncluded(0x1000))
                {
					Attrs |= 0x80000000;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Self.ExtendedAttributeCount));
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					for (I = 0, stop = Self.ExtendedAttributeCount - 1; I <= stop; I++)
                    {
						DestArray = ResultBuf;
						TempArray = SBSSHUtils.__Global.WriteString(Self[I].ExtType, false);
						TempArray1 = SBSSHUtils.__Global.WriteString(Self[I].ExtData, false);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref DestArray);
						SBUtils.__Global.ReleaseArray(ref TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
					}
				}
			}
			else
            {
				// Version 3 layout: flags, then size, ids, permissions, times and extended
				// attributes, with no type byte.
				Attrs = 0;
				ResultBuf = SBUtils.__Global.EmptyArray();
				if (Self.IsAttributeIncluded(1))
                {
					Attrs |= 1;
					// The buffer is still empty here, so the size becomes the whole buffer instead
					// of being concatenated.
					ResultBuf = SBBufferUtils.__Global.GetByteArrayFromInt64BE(Self.Size);
				}
				// The condition holds whenever internal bit 8 or bit 16 is set; both ids are then
				// written, UID then GID, under wire flag 2.
				if (((!Self.IsAttributeIncluded(8) && Self.IsAttributeIncluded(16)) || (Self.IsAttributeIncluded(8) && !Self.IsAttributeIncluded(16))) || (Self.IsAttributeIncluded(8) && Self.IsAttributeIncluded(16)))
                {
					Attrs |= 2;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Self.UID));
					TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Self.GID));
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					SBUtils.__Global.ReleaseArray(ref TempArray1);
				}
				if (Self.IsAttributeIncluded(32))
                {
					Attrs |= 4;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Self.Permissions);
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
				}
				// Holds whenever internal bit 64 or 128 is set; both times are then written as
				// rounded seconds truncated to 4 bytes, access first, under wire flag 8.
				if ((!Self.IsAttributeIncluded(64) && Self.IsAttributeIncluded(128)) || (Self.IsAttributeIncluded(64) && !Self.IsAttributeIncluded(128)) || (Self.IsAttributeIncluded(64) && Self.IsAttributeIncluded(128)))
                {
					Attrs |= 8;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Self.ATimeSeconds));
					TempArray1 = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Self.MTimeSeconds));
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					SBUtils.__Global.ReleaseArray(ref TempArray1);
				}
				if (Self.IsAttributeIncluded(0x1000))
                {
					Attrs |= 0x80000000;
					Byte[] DestArray = ResultBuf;
					TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)(Self.ExtendedAttributeCount));
					ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray);
					SBUtils.__Global.ReleaseArray(ref DestArray);
					SBUtils.__Global.ReleaseArray(ref TempArray);
					for (I = 0, stop = Self.ExtendedAttributeCount - 1; I <= stop; I++)
                    {
						DestArray = ResultBuf;
						TempArray = SBSSHUtils.__Global.WriteString(Self[I].ExtType, false);
						TempArray1 = SBSSHUtils.__Global.WriteString(Self[I].ExtData, false);
						ResultBuf = SBBufferUtils.__Global.SBConcatArrays(DestArray, TempArray, TempArray1);
						SBUtils.__Global.ReleaseArray(ref DestArray);
						SBUtils.__Global.ReleaseArray(ref TempArray);
						SBUtils.__Global.ReleaseArray(ref TempArray1);
					}
				}
			}
			// The flag word is prepended last because it is only complete after every field has
			// been considered.
			TempArray = SBBufferUtils.__Global.GetByteArrayFromDWordBE(Attrs);
			TempArray1 = ResultBuf;
			ResultBuf = SBBufferUtils.__Global.SBConcatArrays(TempArray, TempArray1);
			SBUtils.__Global.ReleaseArray(ref TempArray);
			SBUtils.__Global.ReleaseArray(ref TempArray1);
			return ResultBuf;
        }

		/// <summary>
		/// Reads the attribute from the specified buffer. 
		/// </summary>
		/// <returns>The method returns the number of bytes actually read.
		/// Parameters:
		/// Buffer
		/// The byte array containing the structure encoded.
		/// Size
		/// The buffer size.
		/// Ver
		/// The the protocol version number.</returns>
		public int LoadFromBuffer(Byte[] Buffer, int Size, int Ver)
        {
			// Decodes a buffer laid out as SaveToBuffer writes it and returns Ptr, the number of
			// bytes consumed from the start of Buffer, so a caller can locate what follows. E.g.
			// above version 3, bytes 00 00 00 01, 01, then an 8-byte size 10 give
			// IncludedAttributes 1, type byte 1, Size 10 and a return of 13.
			TElSftpFileAttributes Self = this;
			
			uint Attrs;
			int Ptr, I;

			int TempArray;int stop;

			// The same version split as SaveToBuffer; Ver must match the version used for
			// encoding, or the fields will be misread.
			if (Ver > 3)
            {
				Ptr = 0;
				try
                {
					// The flag word is read before anything is reset; the lists and
					// IncludedAttributes are then cleared, but fields not covered by the new flags
					// keep their previous values.
					Attrs = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
					Ptr += 4;
					Self.ClearExtendedAttributes();
					Self.ClearACEs();
					Self.IncludedAttributes = 0;
					if ((Attrs & 1) > 0)
						Self.IncludedAttributes |= 1;
					// Wire flag 0x80 marks both owner and group as included, since both strings
					// are always present together.
					if ((Attrs & 0x80) > 0)
						Self.IncludedAttributes |= 2 | 4;
					if ((Attrs & 4) > 0)
						Self.IncludedAttributes |= 32;
					if ((Attrs & 0x100) > 0)
						Self.IncludedAttributes |= 0x200;
					if ((Attrs & 8) > 0)
						Self.IncludedAttributes |= 64;
					if ((Attrs & 0x10) > 0)
						Self.IncludedAttributes |= 0x100;
					if ((Attrs & 0x20) > 0)
						Self.IncludedAttributes |= 128;
					if ((Attrs & 0x40) > 0)
						Self.IncludedAttributes |= 0x800;
					// For versions below 5 the wire 0x200 flag is dropped before it is examined,
					// so such a packet is accepted and no bit words are read; from version 5 on it
					// maps to internal bit 0x400.
					if (((Ver < 5)) && ((Attrs & 0x200) > 0))
						Attrs &= ~((uint)(0x200));
					if ((Attrs & 0x200) > 0)
					{
						if (Ver < 5)
							throw (new SBSftpCommon.EElSFTPError("Invalid Packet"));
						else
							Self.IncludedAttributes |= 0x400;
					}
					// The flags for FCATime, text hint, MIME type, link count and untranslated
					// name are only valid above version 5; below that an EElSFTPError is thrown
					// before any field is read, with the lists already cleared and
					// IncludedAttributes partly rebuilt.
					if ((Attrs & 0x8000) > 0)
					{
						if (Ver < 6)
							throw (new SBSftpCommon.EElSFTPError("Invalid Packet"));
						else
							Self.IncludedAttributes |= 0x2000;
					}
					if ((Attrs & 0x800) > 0)
					{
						if (Ver < 6)
							throw (new SBSftpCommon.EElSFTPError("Invalid Packet"));
						else
							Self.IncludedAttributes |= 0x8000;
					}
					if ((Attrs & 0x1000) > 0)
					{
						if (Ver < 6)
							throw (new SBSftpCommon.EElSFTPError("Invalid Packet"));
						else
							Self.IncludedAttributes |= 0x10000;
					}
					if ((Attrs & 0x2000) > 0)
					{
						if (Ver < 6)
							throw (new SBSftpCommon.EElSFTPError("Invalid Packet"));
						else
							Self.IncludedAttributes |= 0x20000;
					}
					if ((Attrs & 0x4000) > 0)
					{
						if (Ver < 6)
							throw (new SBSftpCommon.EElSFTPError("Invalid Packet"));
						else
							Self.IncludedAttributes |= 0x40000;
					}
					// The extended-attribute and allocation-size flags are accepted at any version
					// above 3 without a version check.
					if ((Attrs & 0x80000000) > 0)
						Self.IncludedAttributes |= 0x1000;
					if ((Attrs & 0x400) > 0)
						Self.IncludedAttributes |= 0x4000;
					// The type byte sits right after the flag word regardless of the flags.
					Self.FileTypeByte = Buffer[Ptr];
					Ptr += 1;
					if (Self.IsAttributeIncluded(1))
                    {
						Self.Size = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
					}
					if (Self.IsAttributeIncluded(0x4000))
                    {
						Self.AllocationSize = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
					}
					// Each string is a 4-byte length followed by the data, so Ptr advances by 4
					// plus the bytes returned, or by 4 alone if nothing is returned.
					if (Self.IsAttributeIncluded(2))
                    {
						Self.Owner = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
						Ptr += 4 + ((Self.Owner != null)?((Self.Owner).Length):(0));
					}
					if (Self.IsAttributeIncluded(4))
                    {
						Self.Group = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
						Ptr += 4 + ((Self.Group != null)?((Self.Group).Length):(0));
					}
					if (Self.IsAttributeIncluded(32))
                    {
						Self.Permissions = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
						Ptr += 4;
					}
					// Each time is 8 bytes of seconds, followed by 4 bytes of sub-second only when
					// the wire sub-second flag was set; otherwise the sub-second part is zeroed so
					// an earlier value does not linger.
					if (Self.IsAttributeIncluded(0x40))
                    {
						Self.ATimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
						if (Self.IsAttributeIncluded(0x200))
                        {
							Self.ATimeMS = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
							Ptr += 4;
                        }
						else
							Self.ATimeMS = 0;
					}
					if (Self.IsAttributeIncluded(0x100))
                    {
						Self.CTimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
						if (Self.IsAttributeIncluded(0x200))
                        {
							Self.CTimeMS = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
							Ptr += 4;
                        }
						else
							Self.CTimeMS = 0;
					}
					if (Self.IsAttributeIncluded(128))
                    {
						Self.MTimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
						if (Self.IsAttributeIncluded(0x200))
                        {
							Self.MTimeMS = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
							Ptr += 4;
                        }
						else
							Self.MTimeMS = 0;
					}
					if (Self.IsAttributeIncluded(0x2000))
                    {
						Self.CATimeInt64 = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
						if (Self.IsAttributeIncluded(0x200))
                        {
							Self.CATimeMS = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
							Ptr += 4;
                        }
						else
							Self.CATimeMS = 0;
					}
					// The ACL string is always skipped by its length, so a later field stays
					// aligned even if parsing fails.
					if (Self.IsAttributeIncluded(0x800))
                    {
						Byte[] ACLBytes = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
						Ptr += 4 + ((ACLBytes != null)?((ACLBytes).Length):(0));
						// An empty ACL string is not parsed. Parse errors are caught and only
						// logged, so LoadFromBuffer continues; the buffer is released in the
						// finally block either way.
						if (((ACLBytes != null)?((ACLBytes).Length):(0)) > 0)
                        {
							try
                            {
								try
                                {
									__Global.ReadACL(this, ACLBytes);
								}
								finally
                                {
									SBUtils.__Global.ReleaseArray(ref ACLBytes);
								}
							}
							catch (Exception E)
                            {
								// Logged only when a dumper exists and its level is not ddlNone;
								// otherwise the exception is dropped silently.
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "SFTPCommon", "SBSftpCommon", "TElSFTPFileAttributes", "LoadFromBuffer", E);
							}
						}
					}
					// The validity mask is present only above version 5, mirroring SaveToBuffer.
					if (Self.IsAttributeIncluded(0x400))
                    {
						Self.AttribBits = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
						Ptr += 4;
						if (Ver > 5)
                        {
							Self.AttribBitsValid = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
							Ptr += 4;
                        }
					}
					if (Self.IsAttributeIncluded(0x8000))
                    {
						// One raw byte, with no length prefix.
						Self.TextHint = SBSftpCommon.__Global.ByteToTextHint(Buffer[Ptr]);
						Ptr += 1;
					}
					if (Self.IsAttributeIncluded(0x10000))
                    {
						// The string is read once for its content, then its length is read again
						// to move Ptr past the 4-byte prefix and the data.
						Self.MimeType = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size));
						TempArray = (int)(4 + SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size));
						Ptr += TempArray;
					}
					if (Self.IsAttributeIncluded(0x20000))
                    {
						Self.LinkCount = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
						Ptr += 4;
					}
					if (Self.IsAttributeIncluded(0x40000))
                    {
						Self.UntranslatedName = SBUtils.__Global.StringOfBytes(SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size));
						TempArray = (int)(4 + SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size));
						Ptr += TempArray;
					}
					// The count comes first, then one SSH string pair per entry appended with
					// AddExtendedAttribute; a count of 0 adds nothing.
					if (Self.IsAttributeIncluded(0x1000))
                    {
						int EACount = (int)(SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size));
						Ptr += 4;
						for (I = 0, stop = EACount - 1; I <= stop; I++)
                        {
							int J = Self.AddExtendedAttribute();
							Self[J].ExtType = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
							Ptr += 4 + ((Self[J].ExtType != null)?((Self[J].ExtType).Length):(0));
							Self[J].ExtData = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
							Ptr += 4 + ((Self[J].ExtData != null)?((Self[J].ExtData).Length):(0));
						}
					}
				}
				catch
				{
					throw;
				}
				return Ptr;
			}
			else
            {
				// Version 3 decoding: only extended attributes are cleared in this branch, and the
				// ACE list is left as it was.
				Ptr = 0;
				try
                {
					Attrs = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
					Ptr += 4;
					Self.IncludedAttributes = 0;
					Self.ClearExtendedAttributes();
					if ((Attrs & 1) > 0)
						Self.IncludedAttributes |= 1;
					// One wire flag carries both ids, so both internal bits 8 and 16 are set and
					// both 4-byte values are read, UID first.
					if ((Attrs & 2) > 0)
						Self.IncludedAttributes |= 8 | 16;
					if ((Attrs & 4) > 0)
						Self.IncludedAttributes |= 32;
					// Wire flag 8 likewise covers both times, which are read access first.
					if ((Attrs & 8) > 0)
						Self.IncludedAttributes |= 64 | 128;
					if ((Attrs & 0x80000000) > 0)
						Self.IncludedAttributes |= 0x1000;
					if (Self.IsAttributeIncluded(1))
                    {
						Self.Size = SBSSHUtils.__Global.ReadUINT64(Buffer, Ptr, Size);
						Ptr += 8;
					}
					if (Self.IsAttributeIncluded(8))
                    {
						Self.UID = (int)(SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size));
						Ptr += 4;
					}
					if (Self.IsAttributeIncluded(16))
                    {
						Self.GID = (int)(SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size));
						Ptr += 4;
					}
					if (Self.IsAttributeIncluded(32))
                    {
						Self.Permissions = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
						Ptr += 4;
					}
					// Version 3 times are 4-byte whole seconds; zeroing the sub-second part first
					// means GetATime and ATimeSeconds reproduce exactly the value read.
					if (Self.IsAttributeIncluded(0x40))
                    {
						Self.ATimeMS = 0;
						Self.ATimeCardinal = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
						Ptr += 4;
					}
					if (Self.IsAttributeIncluded(128))
                    {
						Self.MTimeMS = 0;
						Self.MTimeCardinal = SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size);
						Ptr += 4;
					}
					if (Self.IsAttributeIncluded(0x1000))
                    {
						// Same layout as above version 3: a 4-byte count, then ExtType and ExtData
						// pairs.
						int EACount = (int)(SBSSHUtils.__Global.ReadLength(Buffer, Ptr, Size));
						Ptr += 4;
						for (I = 0, stop = EACount - 1; I <= stop; I++)
                        {
							int J = Self.AddExtendedAttribute();
							Self[J].ExtType = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
							Ptr += 4 + ((Self[J].ExtType != null)?((Self[J].ExtType).Length):(0));
							Self[J].ExtData = SBSSHUtils.__Global.ReadBuffer(Buffer, Ptr, Size);
							Ptr += 4 + ((Self[J].ExtData != null)?((Self[J].ExtData).Length):(0));
						}
					}
				}
				catch
				{
					throw;
				}
				// E.g. flag word 0x00000001 followed by an 8-byte size returns 12.
				return Ptr;
			}
        }

		/// <summary>
		/// Add a new ACE to the file attribute list. 
		/// </summary>
		/// <returns>The method returns the newly added ACE index.</returns>
		public int AddACE()
        {
			int Result;
			// The new empty ACE is owned by the list; the returned index is its position, counted
			// from 0.
			Result = FACEs.Add(new SBSftpCommon.TSBSftpACE());
			return Result;
        }

		/// <summary>
		/// Removes the ACE with the specified index from the list. 
		/// </summary>
		/// <param name="Index">The index of the ACE to be removed.</param>
		public void RemoveACE(int Index)
        {
			// Indexes outside 0..count-1 are ignored; a valid entry is freed before it is taken
			// out of the list, and later entries shift down by one.
			if ((Index >= 0) && (Index < FACEs.Count))
            {
				(FACEs[Index] as TSBSftpACE).Free();
				FACEs.RemoveAt(Index);
            }
        }

		/// <summary>
		/// Removes all ACE's from the list. 
		/// </summary>
		public void ClearACEs()
        {
			// Frees every item before emptying the list, so none of the ACE objects remain usable
			// afterwards.
			for (int I = 0, stop_1 = FACEs.Count - 1; I <= stop_1; I++)
            {
				(FACEs[I] as TSBSftpACE).Free();
			}

			FACEs.Clear();
        }

		/// <summary>
		/// Adds an empty file attribute to the list. 
		/// </summary>
		/// <returns>Returns the index of the newly added file attribute.</returns>
		public int AddExtendedAttribute()
        {
			int Result;
			// The new empty entry is owned by the list; callers fill ExtType and ExtData through
			// the indexer at the returned index.
			Result = FExtendedAttributes.Add(new TSBSftpExtendedAttribute());
			return Result;
        }

		/// <summary>
		/// Removes the file attribute with the specified index from the list.   
		/// </summary>
		/// <param name="Index">Specifies the index of the file attribute to remove.</param>
		public void RemoveExtendedAttribute(int Index)
        {
			// Same bounds rule and freeing order as RemoveACE.
			if ((Index >= 0) && (Index < FExtendedAttributes.Count))
            {
				(FExtendedAttributes[Index] as TSBSftpExtendedAttribute).Free();
				FExtendedAttributes.RemoveAt(Index);
            }
        }

		/// <summary>
		/// Removes all file attributes from the list. 
		/// </summary>
		public void ClearExtendedAttributes()
        {
			// Frees every entry, then empties the list; LoadFromBuffer and CopyTo depend on this
			// to replace rather than append.
			for (int I = 0, stop_1 = FExtendedAttributes.Count - 1; I <= stop_1; I++)
            {
				(FExtendedAttributes[I] as TSBSftpExtendedAttribute).Free();
			}

			FExtendedAttributes.Clear();
        }

		/// <summary>
		/// Checks whether the specified attribute is included in the attribute list. 
		/// </summary>
		/// <returns>True if the attribute is included, False otherwise.
		/// Parameters:
		/// Attribute
		/// The attribute to be checked.</returns>
		public Boolean IsAttributeIncluded(int Attribute)
        {
			TElSftpFileAttributes Self = this;
			
			Boolean Result;
			// Every bit of the argument must be set, not just one: with IncludedAttributes 0x41,
			// the argument 0x40 gives true but 0xC0 gives false. An argument of 0 always gives
			// true.
			Result = (Attribute & Self.IncludedAttributes) == Attribute;
			return Result;
		}
    }
}
