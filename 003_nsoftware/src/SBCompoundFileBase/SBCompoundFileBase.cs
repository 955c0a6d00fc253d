/*
 * Describes the compound file binary layout in memory and converts it to and from raw bytes. Two
 * structs mirror the 512-byte file header and the 128-byte directory entry; each has Initialize,
 * which allocates the fixed-size arrays the layout needs, and Release. The static __Global class
 * holds error codes, sector and stream-ID markers, object-type and colour values, and four
 * serializers. Each serializer walks a byte buffer field by field from a start position and writes
 * integers little-endian. The readers call Initialize on the target struct themselves, while the
 * writers rely on the caller having arrays of standard length.
 */
using System;
using SBBaseClasses;
using SBBufferUtils;
using SBUtils;

namespace SBCompoundFileBase {
    /// <summary>
    /// In-memory copy of the file header. Because it is a struct holding array references, copies
    /// of it share the same Signature and DIFAT arrays.
    /// </summary>
    public struct TSBCompoundFileHeader {
        public byte[] Signature;
        public System.Guid CLSID;
        public ushort MinorVersion;
        public ushort MajorVersion;
        public ushort ByteOrder;
        /// <summary>
        /// SectorShift and MiniSectorShift are base-2 exponents in the compound file format: 9
        /// gives 512-byte sectors, 12 gives 4096-byte sectors, and 6 gives 64-byte mini sectors.
        /// </summary>
        public ushort SectorShift;
        public ushort MiniSectorShift;
        public ushort Reserved1;
        public uint Reserved2;
        public uint DirectorySectorsCount;
        public uint FATSectorsCount;
        public uint FirstDirectorySector;
        public uint TransactionSignatureNumber;
        public uint MiniStreamCutoffSize;
        public uint FirstMiniFATSector;
        public uint MiniFATSectorsCount;
        public uint FirstDIFATSector;
        public uint DIFATSectorsCount;
        /// <summary>
        /// Holds the first 109 FAT sector numbers, which are stored in the header itself; further
        /// entries live in DIFAT sectors chained from FirstDIFATSector.
        /// </summary>
        public uint[] DIFAT;

        /// <summary>
        /// The sizes match the on-disk layout: 8 signature bytes and 109 DIFAT entries, which with
        /// the 76 bytes of fixed fields fill exactly CFB_HEADER_SIZE (76 + 109 * 4 = 512). Calling
        /// it again replaces any existing arrays with new zeroed ones.
        /// </summary>
        public void Initialize() {
            Signature = new byte[8];
            DIFAT = new uint[109];
        }

        public void Release() {
            SBUtils.__Global.ReleaseArray(ref Signature);
            SBUtils.__Global.ReleaseArray(ref DIFAT); 
        }
    }

    /// <summary>
    /// The layout attribute only governs interop marshaling. The byte layout in files comes from
    /// the field-by-field serializers below, not from this struct's memory layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct TSBCompoundFileDirectoryEntry {
        /// <summary>
        /// A fixed 32 chars, always serialized as 64 bytes whatever NameLength says.
        /// </summary>
        public char[] Name;
        public ushort NameLength;
        /// <summary>
        /// The STGTY_ and DE_ constants in __Global list the values these two bytes take in the
        /// format.
        /// </summary>
        public byte ObjectType;
        public byte ColorFlag;
        /// <summary>
        /// The sibling and child fields are directory-entry indexes that link the entries of a
        /// storage into a red-black tree; NOSTREAM marks an absent link.
        /// </summary>
        public uint LeftSiblingID;
        public uint RightSiblingID;
        public uint ChildID;
        public System.Guid CLSID;
        public uint StateBits;
        public long CreationTime;
        public long ModifiedTime;
        /// <summary>
        /// First sector of the entry's data chain. StreamSize is stored and written as a full
        /// 64-bit value.
        /// </summary>
        public uint StartingSector;
        public long StreamSize;

        /// <summary>
        /// Thirty-two chars give the 64-byte name area; together with the 64 bytes of other fields,
        /// the entry fills CFB_DIR_ENTRY_SIZE.
        /// </summary>
        public void Initialize() {
            Name = new char[32];
        }

        public void Release() {
            SBUtils.__Global.ReleaseArray(ref Name);
        }
    }

    public class __Global {
        /// <summary>
        /// Each error code is an offset from this base, so all codes from this unit share one
        /// numeric range; the buffer-size codes are thrown by the serializers below.
        /// </summary>
        public const int SB_CFB_ERROR_BASE = 0x000B3500;
        public const int SB_CFB_ERROR_WRITE_FAILED_READONLY = SB_CFB_ERROR_BASE+1;
        public const int SB_CFB_ERROR_OUTPUT_BUFFER_TOO_SMALL = SB_CFB_ERROR_BASE+2;
        public const int SB_CFB_ERROR_INPUT_BUFFER_TOO_SMALL = SB_CFB_ERROR_BASE+3;
        public const int SB_CFB_ERROR_DIFAT_READ_FAILED = SB_CFB_ERROR_BASE+4;
        public const int SB_CFB_ERROR_DIFAT_WRITE_FAILED = SB_CFB_ERROR_BASE+5;
        public const int SB_CFB_ERROR_FAT_SECTOR_READ_FAILED = SB_CFB_ERROR_BASE+6;
        public const int SB_CFB_ERROR_FAT_SECTOR_WRITE_FAILED = SB_CFB_ERROR_BASE+7;
        public const int SB_CFB_ERROR_FAT_READ_FAILED = SB_CFB_ERROR_BASE+8;
        public const int SB_CFB_ERROR_FAT_WRITE_FAILED = SB_CFB_ERROR_BASE+9;
        public const int SB_CFB_ERROR_MINI_FAT_SECTOR_READ_FAILED = SB_CFB_ERROR_BASE+10;
        public const int SB_CFB_ERROR_MINI_FAT_SECTOR_WRITE_FAILED = SB_CFB_ERROR_BASE+11;
        public const int SB_CFB_ERROR_MINI_FAT_READ_FAILED = SB_CFB_ERROR_BASE+12;
        public const int SB_CFB_ERROR_MINI_FAT_WRITE_FAILED = SB_CFB_ERROR_BASE+13;
        public const int SB_CFB_ERROR_SECTOR_WRITE_FAILED = SB_CFB_ERROR_BASE+14;
        public const int SB_CFB_ERROR_FIRST_SECTOR_WRITE_FAILED = SB_CFB_ERROR_BASE+15;
        public const int SB_CFB_ERROR_DIRECTORY_ENTRY_READ_FAILED = SB_CFB_ERROR_BASE+16;
        public const int SB_CFB_ERROR_DIRECTORY_ENTRY_WRITE_FAILED = SB_CFB_ERROR_BASE+17;
        public const int SB_CFB_ERROR_ROOT_ENTRY_READ_FAILED = SB_CFB_ERROR_BASE+18;
        public const int SB_CFB_ERROR_ROOT_ENTRY_WRITE_FAILED = SB_CFB_ERROR_BASE+19;
        public const int SB_CFB_ERROR_HEADER_READ_FAILED = SB_CFB_ERROR_BASE+20;
        public const int SB_CFB_ERROR_HEADER_WRITE_FAILED = SB_CFB_ERROR_BASE+21;
        public const int SB_CFB_ERROR_MINI_STREAM_READ_FAILED = SB_CFB_ERROR_BASE+22;
        public const int SB_CFB_ERROR_MINI_STREAM_WRITE_FAILED = SB_CFB_ERROR_BASE+23;
        public const int SB_CFB_ERROR_STREAM_READ_FAILED = SB_CFB_ERROR_BASE+24;
        public const int SB_CFB_ERROR_STREAM_WRITE_FAILED = SB_CFB_ERROR_BASE+25;
        public const int SB_CFB_ERROR_FAT_STREAM_RESIZE_FAILED = SB_CFB_ERROR_BASE+26;
        public const int SB_CFB_ERROR_NO_STREAM_PARAMETER = SB_CFB_ERROR_BASE+30;
        public const int SB_CFB_ERROR_FILE_TOO_SMALL = SB_CFB_ERROR_BASE+31;
        public const int SB_CFB_ERROR_INVALID_FILE_SIGNATURE = SB_CFB_ERROR_BASE+32;
        public const int SB_CFB_ERROR_UNSUPPORTED_FILE_VERSION = SB_CFB_ERROR_BASE+33;
        public const int SB_CFB_ERROR_UNSUPPORTED_BYTE_ORDER = SB_CFB_ERROR_BASE+34;
        public const int SB_CFB_ERROR_INVALID_SECTOR_SIZE = SB_CFB_ERROR_BASE+35;
        public const int SB_CFB_ERROR_INVALID_MINI_SECTOR_SIZE = SB_CFB_ERROR_BASE+36;
        public const int SB_CFB_ERROR_INVALID_NUMBER_OF_DIFAT_SECTORS = SB_CFB_ERROR_BASE+37;
        public const int SB_CFB_ERROR_INVALID_NUMBER_OF_FAT_SECTORS = SB_CFB_ERROR_BASE+38;
        public const int SB_CFB_ERROR_INVALID_NUMBER_OF_MINI_FAT_SECTORS = SB_CFB_ERROR_BASE+39;
        public const int SB_CFB_ERROR_INVALID_NUMBER_OF_DIRECTORY_ENTRY_SECTORS = SB_CFB_ERROR_BASE+40;
        public const int SB_CFB_ERROR_INVALID_OBJECT_TYPE_FOR_ROOT_ENTRY = SB_CFB_ERROR_BASE+41;
        public const int SB_CFB_ERROR_INVALID_OBJECT_TYPE_FOR_DIRECTORY_ENTRY = SB_CFB_ERROR_BASE+42;
        public const int SB_CFB_ERROR_SID_EXCEEDS_MAX = SB_CFB_ERROR_BASE+43;
        public const int SB_CFB_ERROR_SID_ALREADY_IN_USE = SB_CFB_ERROR_BASE+44;
        public const int SB_CFB_ERROR_SECTOR_EXCEEDS_MAX = SB_CFB_ERROR_BASE+45;
        public const int SB_CFB_ERROR_CYCLIC_SECTOR = SB_CFB_ERROR_BASE+46;
        public const int SB_CFB_ERROR_STREAM_NOT_FOUND = SB_CFB_ERROR_BASE+47;
        public const int SB_CFB_ERROR_INVALID_STREAM_SIZE = SB_CFB_ERROR_BASE+48;
        public const int SB_CFB_ERROR_STREAM_SIZE_MISMATCH = SB_CFB_ERROR_BASE+49;
        public const int SB_CFB_ERROR_INVALID_DIRECTORY_ENTRY_NAME = SB_CFB_ERROR_BASE+50;
        public const int SB_CFB_ERROR_DIRECTORY_ENTRY_NAME_EXISTS = SB_CFB_ERROR_BASE+51;
        public const int SB_CFB_ERROR_SUB_STORAGE_NOT_FOUND = SB_CFB_ERROR_BASE+52;
        public const int SB_CFB_ERROR_SUB_STORAGE_NON_EMPTY = SB_CFB_ERROR_BASE+53;
        public const int SB_CFB_ERROR_ROOT_ENTRY_HAS_SIBLINGS = SB_CFB_ERROR_BASE+54;
        public const int SB_CFB_ERROR_ROOT_ENTRY_NAME_CHANGE_FAILED = SB_CFB_ERROR_BASE+55;
        public const int SB_CFB_ERROR_ROOT_ENTRY_CREATION_TIME_CHANGE_FAILED = SB_CFB_ERROR_BASE+56;
        public const int SB_CFB_ERROR_ROOT_ENTRY_MODIFIED_TIME_CHANGE_FAILED = SB_CFB_ERROR_BASE+57;

        /// <summary>
        /// Sector numbers up to MAXREGSECT address real sectors. The larger values are markers
        /// stored in FAT and DIFAT entries: DIFSECT and FATSECT tag sectors used by those tables,
        /// ENDOFCHAIN ends a chain, and FREESECT marks an unused sector.
        /// </summary>
        public const uint MAXREGSECT = 0xfffffffa;
        public const uint DIFSECT = 0xfffffffc;
        public const uint FATSECT = 0xfffffffd;
        public const uint ENDOFCHAIN = 0xfffffffe;
        public const uint FREESECT = 0xffffffff;
        /// <summary>
        /// Limits for directory-entry indexes. NOSTREAM has the same bit pattern as FREESECT but
        /// belongs to the directory-index space, not to sector numbers.
        /// </summary>
        public const uint MAXREGSID = 0xfffffffa;
        public const uint NOSTREAM = 0xffffffff;

        /// <summary>
        /// Byte values for TSBCompoundFileDirectoryEntry.ObjectType; STGTY_ROOT marks the root
        /// entry.
        /// </summary>
        public const int STGTY_INVALID = 0x00;
        public const int STGTY_STORAGE = 0x01;
        public const int STGTY_STREAM = 0x02;
        public const int STGTY_LOCKBYTES = 0x03;
        public const int STGTY_PROPERTY = 0x04;
        public const int STGTY_ROOT = 0x05;
 
        /// <summary>
        /// Node colours for the red-black sibling tree, kept in ColorFlag.
        /// </summary>
        public const int DE_RED = 0x00;
        public const int DE_BLACK = 0x01;

        /// <summary>
        /// These byte sizes are checked by the serializers before any copy; the name length equals
        /// the char count Initialize allocates for Name.
        /// </summary>
        public const int CFB_HEADER_SIZE = 512;
        public const int CFB_DIR_ENTRY_SIZE = 128;
        public const int CFB_DIR_ENTRY_MAX_NAME_LENGTH = 32;

        /// <summary>
        /// Writes the header into Dest starting at Position, in the fixed field order that makes up
        /// the file's 512-byte header. Dest is neither allocated nor grown here, even though it is
        /// passed by ref.
        /// </summary>
        public static void GetByteArrayFromCompoundFileHeader(TSBCompoundFileHeader Header, ref byte[] Dest, int Position) {
            int DestLen;
	    if (Dest != null) {
		DestLen = (Dest).Length;
	    } else {
		DestLen = 0;
	    }
            // All 512 bytes must fit before anything is written, so a failed call leaves Dest
            // untouched. A 512-byte buffer works only at Position 0, since Position 1 would need
            // 513 bytes. A null Dest counts as length zero.
            if (DestLen < Position + CFB_HEADER_SIZE) {
                throw new ESecureBlackboxError(SB_CFB_ERROR_OUTPUT_BUFFER_TOO_SMALL, "Output buffer too small");
            }

            byte[] ClsidBytes = null;
            try {
                int SignatureLen;
		if (Header.Signature != null) {
		    SignatureLen = (Header.Signature).Length;
		} else {
		    SignatureLen = 0;
		}
                // Position advances by each array's real length. The field offsets therefore line
                // up with the format only when Signature has 8 bytes and DIFAT has 109 entries, as
                // Initialize creates them.
                SBBufferUtils.__Global.SBMove(Header.Signature, 0, Dest, Position, SignatureLen);
                int SignatureShift;
		if (Header.Signature != null) {
		    SignatureShift = (Header.Signature).Length;
		} else {
		    SignatureShift = 0;
		}
                Position += SignatureShift;

                // Guid.ToByteArray gives 16 bytes with the first three GUID fields little-endian,
                // the same order new Guid(byte[]) expects when the reader rebuilds the value.
                ClsidBytes = Header.CLSID.ToByteArray();
                int ClsidLen;
		if (ClsidBytes != null) {
		    ClsidLen = (ClsidBytes).Length;
		} else {
		    ClsidLen = 0;
		}
                SBBufferUtils.__Global.SBMove(ClsidBytes, 0, Dest, Position, ClsidLen);
                int ClsidShift;
		if (ClsidBytes != null) {
		    ClsidShift = (ClsidBytes).Length;
		} else {
		    ClsidShift = 0;
		}
                Position += ClsidShift;

                // The fixed fields start at offset 24: six 16-bit words, then ten 32-bit values,
                // ending at offset 76 where the DIFAT array begins.
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Header.MinorVersion, Dest, Position);
                Position += 2;
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Header.MajorVersion, Dest, Position);
                Position += 2;
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Header.ByteOrder, Dest, Position);
                Position += 2;
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Header.SectorShift, Dest, Position);
                Position += 2;
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Header.MiniSectorShift, Dest, Position);
                Position += 2;
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Header.Reserved1, Dest, Position);
                Position += 2;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.Reserved2, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.DirectorySectorsCount, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.FATSectorsCount, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.FirstDirectorySector, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.TransactionSignatureNumber, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.MiniStreamCutoffSize, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.FirstMiniFATSector, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.MiniFATSectorsCount, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.FirstDIFATSector, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Header.DIFATSectorsCount, Dest, Position);
                Position += 4;
                int DifatCount;
		if (Header.DIFAT != null) {
		    DifatCount = (Header.DIFAT).Length;
		} else {
		    DifatCount = 0;
		}
                // The DIFAT entries are copied as one raw block of Length * 4 bytes through
                // SBMove, not through the little-endian writers used for the fixed fields.
                SBBufferUtils.__Global.SBMove(Header.DIFAT, 0, Dest, Position, DifatCount * 4);
            } finally {
                // Runs in finally so the temporary CLSID array is released even if a copy throws.
                SBUtils.__Global.ReleaseArray(ref ClsidBytes);
            } 
        }

        /// <summary>
        /// Fills Header from 512 bytes of Source starting at Position, mirroring
        /// GetByteArrayFromCompoundFileHeader field for field. Header is passed by ref, so the
        /// caller's struct receives the decoded values and the new arrays. No field value is
        /// checked here.
        /// </summary>
        public static void GetCompoundFileHeaderFromByteArray(byte[] Source, int Position, ref TSBCompoundFileHeader Header) {
            byte[] ClsidBytes = null;

            int SourceLen;
	    if (Source != null) {
		SourceLen = (Source).Length;
	    } else {
		SourceLen = 0;
	    }
            // Same bounds rule as the writer: Source must hold Position + 512 bytes, or the call
            // throws before touching Header.
            if (SourceLen < Position + CFB_HEADER_SIZE) {
                throw new ESecureBlackboxError(SB_CFB_ERROR_INPUT_BUFFER_TOO_SMALL, "Input buffer too small");
            }

            try {
                // Allocating fresh arrays first gives the copies below targets of fixed length, 8
                // and 109 elements, whatever Header held before.
                Header.Initialize();

                int SignatureLen;
		if (Header.Signature != null) {
		    SignatureLen = (Header.Signature).Length;
		} else {
		    SignatureLen = 0;
		}
                SBBufferUtils.__Global.SBMove(Source, Position, Header.Signature, 0, SignatureLen);
                int SignatureShift;
		if (Header.Signature != null) {
		    SignatureShift = (Header.Signature).Length;
		} else {
		    SignatureShift = 0;
		}
                Position += SignatureShift;

                // new Guid(byte[]) requires exactly 16 bytes, which this allocation guarantees.
                SBUtils.__Global.SetLength(ref ClsidBytes, 16);
                int ClsidLen;
		if (ClsidBytes != null) {
		    ClsidLen = (ClsidBytes).Length;
		} else {
		    ClsidLen = 0;
		}
                SBBufferUtils.__Global.SBMove(Source, Position, ClsidBytes, 0, ClsidLen);
                Header.CLSID = new System.Guid(ClsidBytes);
                int ClsidShift;
		if (ClsidBytes != null) {
		    ClsidShift = (ClsidBytes).Length;
		} else {
		    ClsidShift = 0;
		}
                Position += ClsidShift;

                Header.MinorVersion = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Header.MajorVersion = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Header.ByteOrder = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Header.SectorShift = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Header.MiniSectorShift = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Header.Reserved1 = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Header.Reserved2 = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.DirectorySectorsCount = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.FATSectorsCount = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.FirstDirectorySector = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.TransactionSignatureNumber = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.MiniStreamCutoffSize = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.FirstMiniFATSector = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.MiniFATSectorsCount = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.FirstDIFATSector = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Header.DIFATSectorsCount = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;

                int DifatCount;
		if (Header.DIFAT != null) {
		    DifatCount = (Header.DIFAT).Length;
		} else {
		    DifatCount = 0;
		}
                // Copied raw, matching the block copy the writer uses.
                SBBufferUtils.__Global.SBMove(Source, Position, Header.DIFAT, 0, DifatCount * 4);
            } finally {
                SBUtils.__Global.ReleaseArray(ref ClsidBytes);
            } 
        }

        /// <summary>
        /// Writes one directory entry into Dest at Position in the 128-byte entry order: 64 name
        /// bytes, NameLength at 64, the two type bytes at 66 and 67, three link IDs from 68, the
        /// CLSID at 80, StateBits at 96, the two times at 100 and 108, StartingSector at 116 and
        /// StreamSize at 120.
        /// </summary>
        public static void GetByteArrayFromCompoundFileDirectoryEntry(TSBCompoundFileDirectoryEntry Entry, ref byte[] Dest, int Position) {
            int DestLen;
	    if (Dest != null) {
		DestLen = (Dest).Length;
	    } else {
		DestLen = 0;
	    }
            // Dest must already hold Position + 128 bytes; a buffer that is too small, or null,
            // throws before any byte is written.
            if (DestLen < Position + CFB_DIR_ENTRY_SIZE) {
                throw new ESecureBlackboxError(SB_CFB_ERROR_OUTPUT_BUFFER_TOO_SMALL, "Output buffer too small");
            }

            byte[] ClsidBytes = null;
            try {
                int NameLen;
		if (Entry.Name != null) {
		    NameLen = (Entry.Name).Length;
		} else {
		    NameLen = 0;
		}
                // The name is copied as a raw block of Length * 2 bytes covering all 32 chars, so
                // unused chars are written as they stand in the array.
                SBBufferUtils.__Global.SBMove(Entry.Name, 0, Dest, Position, NameLen * 2);
                int NameShift;
		if (Entry.Name != null) {
		    NameShift = (Entry.Name).Length;
		} else {
		    NameShift = 0;
		}
                Position += NameShift * 2;
                SBBufferUtils.__Global.WriteWordToByteArrayLE(Entry.NameLength, Dest, Position);
                Position += 2;
                // ObjectType and ColorFlag are single bytes stored directly, without a helper.
                Dest[Position] = Entry.ObjectType;
                Position += 1;
                Dest[Position] = Entry.ColorFlag;
                Position += 1;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Entry.LeftSiblingID, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Entry.RightSiblingID, Dest, Position);
                Position += 4;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Entry.ChildID, Dest, Position);
                Position += 4;

                ClsidBytes = Entry.CLSID.ToByteArray();
                int ClsidLen;
		if (ClsidBytes != null) {
		    ClsidLen = (ClsidBytes).Length;
		} else {
		    ClsidLen = 0;
		}
                SBBufferUtils.__Global.SBMove(ClsidBytes, 0, Dest, Position, ClsidLen);
                int ClsidShift;
		if (ClsidBytes != null) {
		    ClsidShift = (ClsidBytes).Length;
		} else {
		    ClsidShift = 0;
		}
                Position += ClsidShift;

                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Entry.StateBits, Dest, Position);
                Position += 4;
                // The 64-bit time fields go out as plain little-endian Int64 values, and no date
                // conversion happens here.
                SBBufferUtils.__Global.WriteInt64ToByteArrayLE(Entry.CreationTime, Dest, Position);
                Position += 8;
                SBBufferUtils.__Global.WriteInt64ToByteArrayLE(Entry.ModifiedTime, Dest, Position);
                Position += 8;
                SBBufferUtils.__Global.WriteDWordToByteArrayLE(Entry.StartingSector, Dest, Position);
                Position += 4;
                // StreamSize fills the last 8 bytes, ending exactly at Position + 128.
                SBBufferUtils.__Global.WriteInt64ToByteArrayLE(Entry.StreamSize, Dest, Position);
            } finally {
                SBUtils.__Global.ReleaseArray(ref ClsidBytes);
            }
        }

        /// <summary>
        /// Decodes a 128-byte entry from Source at Position into Entry, the reverse of
        /// GetByteArrayFromCompoundFileDirectoryEntry. Like that method, it checks no field values.
        /// </summary>
        public static void GetCompoundFileDirectoryEntryFromByteArray(byte[] Source, int Position, ref TSBCompoundFileDirectoryEntry Entry) {
            byte[] ClsidBytes = null;

            int SourceLen;
	    if (Source != null) {
		SourceLen = (Source).Length;
	    } else {
		SourceLen = 0;
	    }
            if (SourceLen < Position + CFB_DIR_ENTRY_SIZE) {
                throw new ESecureBlackboxError(SB_CFB_ERROR_INPUT_BUFFER_TOO_SMALL, "Input buffer too small");
            }

            try {
                // Resets Name to a fresh 32-char array so the 64-byte copy has a target of the
                // right size.
                Entry.Initialize();

                int NameLen;
		if (Entry.Name != null) {
		    NameLen = (Entry.Name).Length;
		} else {
		    NameLen = 0;
		}
                SBBufferUtils.__Global.SBMove(Source, Position, Entry.Name, 0, NameLen * 2);
                int NameShift;
		if (Entry.Name != null) {
		    NameShift = (Entry.Name).Length;
		} else {
		    NameShift = 0;
		}
                Position += NameShift * 2;
                // NameLength is taken as stored and is not compared with the chars in Name.
                Entry.NameLength = SBBufferUtils.__Global.GetWordFromByteArrayLE(Source, Position);
                Position += 2;
                Entry.ObjectType = Source[Position];
                Position += 1;
                Entry.ColorFlag = Source[Position];
                Position += 1;
                Entry.LeftSiblingID = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Entry.RightSiblingID = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Entry.ChildID = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;

                // Sized to 16 so the Guid constructor accepts it.
                SBUtils.__Global.SetLength(ref ClsidBytes, 16);
                int ClsidLen;
		if (ClsidBytes != null) {
		    ClsidLen = (ClsidBytes).Length;
		} else {
		    ClsidLen = 0;
		}
                SBBufferUtils.__Global.SBMove(Source, Position, ClsidBytes, 0, ClsidLen);
                Entry.CLSID = new System.Guid(ClsidBytes);
                int ClsidShift;
		if (ClsidBytes != null) {
		    ClsidShift = (ClsidBytes).Length;
		} else {
		    ClsidShift = 0;
		}
                Position += ClsidShift;

                Entry.StateBits = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                Entry.CreationTime = SBBufferUtils.__Global.GetInt64FromByteArrayLE(Source, Position);
                Position += 8;
                Entry.ModifiedTime = SBBufferUtils.__Global.GetInt64FromByteArrayLE(Source, Position);
                Position += 8;
                Entry.StartingSector = SBBufferUtils.__Global.GetDWordFromByteArrayLE(Source, Position);
                Position += 4;
                // The last field ends at Position + 128, so no bytes after the entry are read.
                Entry.StreamSize = SBBufferUtils.__Global.GetInt64FromByteArrayLE(Source, Position);
            } finally {
                SBUtils.__Global.ReleaseArray(ref ClsidBytes);
            }
        }
    }
}
