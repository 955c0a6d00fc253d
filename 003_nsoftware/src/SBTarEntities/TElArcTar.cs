/*
 * Reads and writes the first 257 bytes of a tar header as nine raw byte fields at fixed offsets.
 * It also holds the tar error texts and size constants, a few date/time helpers, an octal string
 * formatter, and a processing unit that passes each data block to output unchanged.
 * TElBaseTarHeader.LoadFromBuffer slices a buffer into the fields, and SaveToBuffer lays them back
 * out at the same offsets. Setters and Assign store copies, so a header never shares arrays with
 * the value it was given. Field contents stay raw bytes, and nothing here parses their octal text.
 */
using System;

namespace SBTarEntities
{
	/// <summary>
	/// Holds one tar header's leading fields as byte arrays in their on-disk text form; getters
	/// return the stored array itself, so changing the returned array changes the header.
	/// </summary>
	public class TElBaseTarHeader : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FName;
		protected internal byte[] FMode;
		protected internal byte[] FUID;
		protected internal byte[] FGID;
		protected internal byte[] FSize;
		protected internal byte[] FMTime;
		protected internal byte[] FCheckSum;
		protected internal byte[] FTypeFlag;
		protected internal byte[] FLinkName;

        /// <summary>
        /// Each setter clones Value, so later changes to the caller's array do not reach the
        /// header.
        /// </summary>
        protected internal void SetName(byte[] Value)
        {
            FName = SBBufferUtils.__Global.CloneArray(Value);
        }


        protected internal void SetMode(byte[] Value)
        {
            FMode = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetUID(byte[] Value)
        {
            FUID = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetGID(byte[] Value)
        {
            FGID = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetSize(byte[] Value)
        {
            FSize = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetMTime(byte[] Value)
        {
            FMTime = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetCheckSum(byte[] Value)
        {
            FCheckSum = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetTypeFlag(byte[] Value)
        {
            FTypeFlag = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetLinkName(byte[] Value)
        {
            FLinkName = SBBufferUtils.__Global.CloneArray(Value);
        }

		/// <summary>
		/// Starts with every field empty except TypeFlag, which is the single byte '0'; saving a
		/// fresh header therefore gives 257 zero bytes apart from byte 156.
		/// </summary>
		public TElBaseTarHeader() :
			base()
		{
            SBUtils.__Global.SetLength(ref FName, 0);
            SBUtils.__Global.SetLength(ref FMode, 0);
            SBUtils.__Global.SetLength(ref FUID, 0);
            SBUtils.__Global.SetLength(ref FGID, 0);
            SBUtils.__Global.SetLength(ref FSize, 0);
            SBUtils.__Global.SetLength(ref FMTime, 0);
            SBUtils.__Global.SetLength(ref FCheckSum, 0);
            SBUtils.__Global.SetLength(ref FTypeFlag, 1);
			FTypeFlag[0] = (byte)'0';
            SBUtils.__Global.SetLength(ref FLinkName, 0);
        }


        /// <summary>
        /// Releases every field array before base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FName);
            SBUtils.__Global.ReleaseArray(ref FMode);
            SBUtils.__Global.ReleaseArray(ref FUID);
            SBUtils.__Global.ReleaseArray(ref FGID);
            SBUtils.__Global.ReleaseArray(ref FSize);
            SBUtils.__Global.ReleaseArray(ref FMTime);
            SBUtils.__Global.ReleaseArray(ref FCheckSum);
            SBUtils.__Global.ReleaseArray(ref FTypeFlag);
            SBUtils.__Global.ReleaseArray(ref FLinkName);
            base.Destroy();
        }


        /// <summary>
        /// The type test fails only when Source is null, so a null Source raises EElTarError
        /// instead of a null reference error; every field is cloned, not shared.
        /// </summary>
        public void Assign(TElBaseTarHeader Source)
        {
			if (!(Source is TElBaseTarHeader))
                throw new SBTarUtils.EElTarError("Invalid type cast");

            FName = SBBufferUtils.__Global.CloneArray(Source.FName);
            FMode = SBBufferUtils.__Global.CloneArray(Source.FMode);
            FUID = SBBufferUtils.__Global.CloneArray(Source.FUID);
            FGID = SBBufferUtils.__Global.CloneArray(Source.FGID);
            FSize = SBBufferUtils.__Global.CloneArray(Source.FSize);
            FMTime = SBBufferUtils.__Global.CloneArray(Source.FMTime);
            FCheckSum = SBBufferUtils.__Global.CloneArray(Source.FCheckSum);
            FTypeFlag = SBBufferUtils.__Global.CloneArray(Source.FTypeFlag);
            FLinkName = SBBufferUtils.__Global.CloneArray(Source.FLinkName);
		}


		/// <summary>
		/// Copies this header into Dest through Dest.Assign; a null Dest raises the same
		/// EElTarError.
		/// </summary>
		public void AssignTo(TElBaseTarHeader Dest)
		{
			if (!(Dest is TElBaseTarHeader))
				throw new SBTarUtils.EElTarError("Invalid type cast");

			Dest.Assign(this);
		}


        /// <summary>
        /// Buf must hold at least 257 bytes, because the last field is read from offsets 157 to
        /// 256. Each field is first resized to its fixed width and then filled from its offset,
        /// whatever length it had before.
        /// </summary>
        public void LoadFromBuffer(byte[] Buf)
        {
            // Field layout is Name 0-99, Mode 100-107, UID 108-115, GID 116-123, Size 124-135,
            // MTime 136-147, CheckSum 148-155, TypeFlag 156 and LinkName 157-256.
            SBUtils.__Global.SetLength(ref FName, 100);
            SBBufferUtils.__Global.SBMove(Buf, 0, FName, 0, (FName != null) ? (FName).Length : 0);
            SBUtils.__Global.SetLength(ref FMode, 8);
            SBBufferUtils.__Global.SBMove(Buf, 100, FMode, 0, (FMode != null) ? (FMode).Length : 0);
            SBUtils.__Global.SetLength(ref FUID, 8);
            SBBufferUtils.__Global.SBMove(Buf, 108, FUID, 0, (FUID != null) ? (FUID).Length : 0);
            SBUtils.__Global.SetLength(ref FGID, 8);
            SBBufferUtils.__Global.SBMove(Buf, 116, FGID, 0, (FGID != null) ? (FGID).Length : 0);
            SBUtils.__Global.SetLength(ref FSize, 12);
            SBBufferUtils.__Global.SBMove(Buf, 124, FSize, 0, (FSize != null) ? (FSize).Length : 0);
            SBUtils.__Global.SetLength(ref FMTime, 12);
            SBBufferUtils.__Global.SBMove(Buf, 136, FMTime, 0, (FMTime != null) ? (FMTime).Length : 0);
            SBUtils.__Global.SetLength(ref FCheckSum, 8);
            SBBufferUtils.__Global.SBMove(Buf, 148, FCheckSum, 0, (FCheckSum != null) ? (FCheckSum).Length : 0);
            SBUtils.__Global.SetLength(ref FTypeFlag, 1);
            SBBufferUtils.__Global.SBMove(Buf, 156, FTypeFlag, 0, (FTypeFlag != null) ? (FTypeFlag).Length : 0);
            SBUtils.__Global.SetLength(ref FLinkName, 100);
            SBBufferUtils.__Global.SBMove(Buf, 157, FLinkName, 0, (FLinkName != null) ? (FLinkName).Length : 0);
        }


        /// <summary>
        /// Writes the fields into a fresh 257-byte array at the offsets LoadFromBuffer reads. Each
        /// field is copied at its own current length, so a shorter field leaves its trailing bytes
        /// zero.
        /// </summary>
        public byte[] SaveToBuffer()
        {
            byte[] Result = default(byte[]);

            // The second resize gives a zero-filled array, so any byte no field covers stays 0.
            SBUtils.__Global.SetLength(ref Result, 0);
            SBUtils.__Global.SetLength(ref Result, 257);
            SBBufferUtils.__Global.SBMove(FName, 0, Result, 0, (FName != null) ? (FName).Length : 0);
            SBBufferUtils.__Global.SBMove(FMode, 0, Result, 100, (FMode != null) ? (FMode).Length : 0);
            SBBufferUtils.__Global.SBMove(FUID, 0, Result, 108, (FUID != null) ? (FUID).Length : 0);
            SBBufferUtils.__Global.SBMove(FGID, 0, Result, 116, (FGID != null) ? (FGID).Length : 0);
            SBBufferUtils.__Global.SBMove(FSize, 0, Result, 124, (FSize != null) ? (FSize).Length : 0);
            SBBufferUtils.__Global.SBMove(FMTime, 0, Result, 136, (FMTime != null) ? (FMTime).Length : 0);
            SBBufferUtils.__Global.SBMove(FCheckSum, 0, Result, 148, (FCheckSum != null) ? (FCheckSum).Length : 0);
            SBBufferUtils.__Global.SBMove(FTypeFlag, 0, Result, 156, (FTypeFlag != null) ? (FTypeFlag).Length : 0);
            SBBufferUtils.__Global.SBMove(FLinkName, 0, Result, 157, (FLinkName != null) ? (FLinkName).Length : 0);
			return Result;
		}
		public byte[] Name
		{
			get
			{
				return FName;
			}
			set
			{
				this.SetName(value);
			}
		}

		public byte[] Mode
		{
			get
			{
				return FMode;
			}
			set
			{
                this.SetMode(value);
            }
        }

		public byte[] UID
		{
			get
			{
				return FUID;
			}
			set
			{
                this.SetUID(value);
            }
        }

		public byte[] GID
		{
			get
			{
				return FGID;
			}
			set
			{
                this.SetGID(value);
            }
        }

		public byte[] Size
		{
			get
			{
				return FSize;
			}
			set
			{
                this.SetSize(value);
            }
        }

		public byte[] MTime
		{
			get
			{
				return FMTime;
			}
			set
			{
                this.SetMTime(value);
            }
        }

		public byte[] CheckSum
		{
			get
			{
				return FCheckSum;
			}
			set
			{
                this.SetCheckSum(value);
            }
        }

		public byte[] TypeFlag
		{
			get
			{
				return FTypeFlag;
			}
			set
			{
                this.SetTypeFlag(value);
            }
        }

		public byte[] LinkName
		{
			get
			{
				return FLinkName;
			}
			set
			{
                this.SetLinkName(value);
            }
        }

	}
}

namespace SBTarUtils
{
	public partial class __Global
	{
public const string SInvalidClassOwner = "Invalid class owner"; 
public const string SInternalError = "Internal error"; 
public const string SInvalidHeaderSize = "Invalid size of tar header"; 
public const string SInvalidHeader = "Invalid tar header"; 
public const string SInvalidCheckSum = "Invalid tar checksum"; 
public const string SInvalidUStarSize = "Invalid size of UStar"; 
 
public const string SInvalidParameter = "Invalid parameter"; 
public const string SInvalidFileData = "Invalid file data"; 
public const string SInvalidFileDataOffset = "Invalid file data position"; 
public const string SInvalidPath = "Invalid path"; 
public const string SInvalidMethodSequence = "Invalid method sequence"; 
public const string SArchiveNotOpened = "Archive is not opened"; 
public const string SArchiveNotAssign = "For the new archive must be specified file or stream"; 
public const string SFileAlreadyExists = "File already exists"; 
public const string SDirectoryAlreadyExists = "Directory already exists"; 
public const string SCannotCreateFile = "Cannot create file"; 
public const string SInvalidActionRequested = "Invalid action requested"; 
public const string SNoOutputStream = "No output stream"; 
public const string SCRCMismatch = "CRC mismatch"; 
public const string SParentIsNotDirectory = "Parent is not a directory"; 
public const string SFileAlreadyInArchive = "File is already in archive"; 
public const string SErrorWriteStream = "Error write to stream"; 
public const string SNoInputForCompression = "No input for compression"; 
public const string SErrorCreateTarFile = "TAR file can't be created"; 
public const string SErrorCreateFile = "File can't be created"; 
public const string SErrorOpenFile = "TAR file can't be open"; 
public const string SErrorIndexFile = "Out of TAR library index";
public const string SErrorRepos = "Out of TAR"; 
public const string SErrorCorrupted = "Corrupted data"; 
public const string SErrorRead = "Error while reading file"; 
public const string SErrorWrite = "Error while writing file"; 
public const string SErrorAttr = "Error while setting file attributes"; 
/// <summary>
/// Eight characters long, including the trailing spaces and the NUL character.
/// </summary>
public const string TarMagic = "ustar  \0";
/// <summary>
/// BaseSize plus UStarSize is 257 + 243 = 500, so these two parts leave 12 bytes of the 512-byte
/// header block uncovered.
/// </summary>
public const int HeaderSize = 512; 
public const int BaseSize = 257; 
public const int UStarSize = 243; 
 
/// <summary>
/// Equals 20 header-sized blocks (20 x 512).
/// </summary>
public const int TAR_BUFFER_SIZE = 10240;

        /// <summary>
        /// Takes only the time of day from TD and drops the date part.
        /// </summary>
        public static void DecodeTime(System.DateTime TD, ref ushort H, ref ushort M, ref ushort S,
            ref ushort MS)
        {
            H = (ushort)TD.Hour;
            M = (ushort)TD.Minute;
            S = (ushort)TD.Second;
            MS = (ushort)TD.Millisecond;
        }

        /// <summary>
        /// The result carries the date 1 January 0001. Out-of-range values, such as H = 24, make
        /// the DateTime constructor throw.
        /// </summary>
        public static System.DateTime EncodeTime(ushort H, ushort M, ushort S, ushort MS)
        {
            DateTime Result = new DateTime(1, 1, 1, H, M, S, MS);
            return Result;
        }

        /// <summary>
        /// Invalid dates, such as M = 13 or a 30 February, make the DateTime constructor throw.
        /// </summary>
        public static System.DateTime EncodeDate(ushort Y, ushort M, ushort D)
        {
            DateTime Result = new DateTime(Y, M, D);
            return Result;
        }

        /// <summary>
        /// Builds the base-8 digits from the lowest one up, then pads the front with '0' up to Len.
        /// For Dec = 8 and Len = 4, the loop yields "0" and then "10", and padding gives "0010".
        /// Dec = 0 gives Len zeros, and a value that needs more than Len digits is returned in
        /// full, not cut.
        /// </summary>
        public static string Dec2Oct(long Dec, int Len)
        {
            string Result = "";
            while ((Dec != 0))
            {
                Result = SBStrUtils.__Global.IntToStr((Int64)(Dec % 8)) + Result;
                // Shifting right by 3 divides by 8 for non-negative values, which moves the loop
                // to the next octal digit.
                Dec >>= 3;
            }
            while (Result.Length < Len)
                Result = '0' + Result;
            return Result;
        }

    }
}

namespace SBArcTar 
{
	/// <summary>
	/// Acts as the archive processing unit for tar data; it stores the entry being processed, but
	/// its block handling does not read that entry.
	/// </summary>
	public class TElTarProcessingUnit : SBArcBase.TElArcProcessingUnit
	{
		/// <summary>
		/// Holds a reference to the entry and does not own it; Destroy only clears this reference.
		/// </summary>
		protected internal TElTarArchiveDirectoryEntry FProcessingEntry;
		public TElTarProcessingUnit() : base()
		{
			FProcessingEntry = null;
		}

        public override void Destroy()
        {
            FProcessingEntry = null;
            base.Destroy();
        }

        public override void InitializeProcessing()
		{
			base.InitializeProcessing();
		}


        /// <summary>
        /// Tar data is stored as is, so each block goes to DoOutputData without any change and Size
        /// is left as it came in.
        /// </summary>
        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            DoOutputData(Buffer, Index, Size);
        }

        public override void FinalizeProcessing()
		{
			base.FinalizeProcessing();
		}
		public TElTarArchiveDirectoryEntry ProcessingEntry
		{
			get
			{
				return FProcessingEntry;
			}
			set
			{
				FProcessingEntry = value;
			}
		}

	}
}
