/*
 * Holds the 32-bit external attribute word of a zip entry in Unix form and exposes its parts as
 * properties. The file type sits in the top four bits, the set-ID, sticky and nine rwx permission
 * bits sit below it, and a DOS attribute byte fills the low eight bits. Each permission flag has a
 * getter that tests one mask and a setter that sets or clears only that bit, while Permissions and
 * DOSAttributes read whole fields. Owner and group IDs and modify, create and access times are
 * kept beside the word, each with an availability flag that its setter raises.
 */
using System;
using SBDateUtils;

using SBUtils;
using SBConstants;
using SBBaseClasses;


using SBArcBase;
namespace SBArcZip
{
	// Legacy PKWARE infozip UNIX attributes support
	
	public partial class TElZipUnixFileAttributes : TSBDisposableBase
	{
		/// <summary>
		/// Layout read by the getters: bits 28-31 file type, bit 27 SUID, 26 SGID, 25 sticky, 24-22
		/// owner rwx, 21-19 group rwx, 18-16 other rwx, bits 0-7 DOS attributes.
		/// </summary>
		protected internal uint FRawAttributes;
		/// <summary>
		/// Shared by UID and GID: setting either one marks both as available.
		/// </summary>
		protected internal bool FUIDAndGIDAvailable;
		protected internal uint FUID;
		protected internal uint FGID;
		protected internal bool FModifyTimeAvailable;
		protected internal bool FAccessTimeAvailable;
		protected internal bool FCreateTimeAvailable;
		protected internal DateTime FModifyTime;
		protected internal DateTime FAccessTime;
		protected internal DateTime FCreateTime;
		
		
		
		
		protected internal TSBZipUnixFileType GetFileType()
		{
			TSBZipUnixFileType Result;
			// Example: raw value 0x41ED0000 shifts to 4, a directory. The values 0, 3, 5, 7, 9, 11
			// and 13-15 have no case and are reported as regular files.
			switch (FRawAttributes >> 28)
			{
				case 1:
					Result = TSBZipUnixFileType.uftNamedPipe;
					break;
				case 2:
					Result = TSBZipUnixFileType.uftCharacterSpecial;
					break;
				case 4:
					Result = TSBZipUnixFileType.uftDirectory;
					break;
				case 6:
					Result = TSBZipUnixFileType.uftBlockSpecial;
					break;
				case 8:
					Result = TSBZipUnixFileType.uftRegularFile;
					break;
				case 10:
					Result = TSBZipUnixFileType.uftSymbolicLink;
					break;
				case 12:
					Result = TSBZipUnixFileType.uftSocket;
					break;
				default:
					Result = TSBZipUnixFileType.uftRegularFile;
					break;
			}
			return Result;
		}
		
		protected internal bool GetSUID()
		{
			bool Result;
			// Bit 27; its setter clears with 0xF7FFFFFF, the complement of this mask, so no other
			// bit changes, and each of the following flag pairs works the same way one bit lower.
			Result = (FRawAttributes & 0x8000000) != 0;
			return Result;
		}
		
		protected internal void SetSUID(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x8000000;
			else
				FRawAttributes &= 0xf7ffffff;
		}
		
		protected internal bool GetSGID()
		{
			bool Result;
			Result = (FRawAttributes & 0x4000000) != 0;
			return Result;
		}
		
		protected internal void SetSGID(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x4000000;
			else
				FRawAttributes &= 0xfbffffff;
		}
		
		protected internal bool GetStickyBit()
		{
			bool Result;
			Result = (FRawAttributes & 0x2000000) != 0;
			return Result;
		}
		
		protected internal void SetStickyBit(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x2000000;
			else
				FRawAttributes &= 0xfdffffff;
		}
		
		protected internal bool GetOwnerRead()
		{
			bool Result;
			// Owner read is bit 24, the top of the nine rwx bits that end at other execute, bit
			// 16.
			Result = (FRawAttributes & 0x1000000) != 0;
			return Result;
		}
		
		protected internal void SetOwnerRead(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x1000000;
			else
				FRawAttributes &= 0xfeffffff;
		}
		
		protected internal bool GetOwnerWrite()
		{
			bool Result;
			Result = (FRawAttributes & 0x800000) != 0;
			return Result;
		}
		
		protected internal void SetOwnerWrite(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x800000;
			else
				FRawAttributes &= 0xff7fffff;
		}
		
		protected internal bool GetOwnerExecute()
		{
			bool Result;
			Result = (FRawAttributes & 0x400000) != 0;
			return Result;
		}
		
		protected internal void SetOwnerExecute(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x400000;
			else
				FRawAttributes &= 0xffbfffff;
		}
		
		protected internal bool GetGroupRead()
		{
			bool Result;
			Result = (FRawAttributes & 0x200000) != 0;
			return Result;
		}
		
		protected internal void SetGroupRead(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x200000;
			else
				FRawAttributes &= 0xffdfffff;
		}
		
		protected internal bool GetGroupWrite()
		{
			bool Result;
			Result = (FRawAttributes & 0x100000) != 0;
			return Result;
		}
		
		protected internal void SetGroupWrite(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x100000;
			else
				FRawAttributes &= 0xffefffff;
		}
		
		protected internal bool GetGroupExecute()
		{
			bool Result;
			Result = (FRawAttributes & 0x80000) != 0;
			return Result;
		}
		
		protected internal void SetGroupExecute(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x80000;
			else
				FRawAttributes &= 0xfff7ffff;
		}
		
		protected internal bool GetOtherRead()
		{
			bool Result;
			Result = (FRawAttributes & 0x40000) != 0;
			return Result;
		}
		
		protected internal void SetOtherRead(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x40000;
			else
				FRawAttributes &= 0xfffbffff;
		}
		
		protected internal bool GetOtherWrite()
		{
			bool Result;
			Result = (FRawAttributes & 0x20000) != 0;
			return Result;
		}
		
		protected internal void SetOtherWrite(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x20000;
			else
				FRawAttributes &= 0xfffdffff;
		}
		
		protected internal bool GetOtherExecute()
		{
			bool Result;
			Result = (FRawAttributes & 0x10000) != 0;
			return Result;
		}
		
		protected internal void SetOtherExecute(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x10000;
			else
				FRawAttributes &= 0xfffeffff;
		}
		
		
		
		
		protected internal uint GetPermissions()
		{
			uint Result;
			// Shifts the mode into the low bits and keeps 12 of them, covering SUID, SGID, sticky
			// and all nine rwx bits but not the file type: 0x41ED0000 gives 0x1ED, octal 755.
			Result = (FRawAttributes >> 16) & 4095;
			return Result;
		}
		
		protected internal byte GetDOSAttributes()
		{
			byte Result;
			// Only the low byte is returned; the cast drops the Unix half entirely.
			Result = (byte) (FRawAttributes & 0xff);
			return Result;
		}
		
		protected internal void SetDOSAttributes(byte Value)
		{
			// 4294967040 is 0xFFFFFF00, so the upper 24 bits are kept and the byte replaces the
			// low 8: 0x81A40021 with Value 0x01 becomes 0x81A40001. The int casts do not alter any
			// bit.
			FRawAttributes = (uint) ((int) (FRawAttributes & 4294967040) | Value & 0xff);
		}
		
		protected internal void SetUID(uint Value)
		{
			FUID = Value;
			// Either ID setter raises the shared flag, so after setting only UID the GID is also
			// reported available with whatever value it held, which is zero after construction.
			FUIDAndGIDAvailable = true;
		}
		
		protected internal void SetGID(uint Value)
		{
			FGID = Value;
			FUIDAndGIDAvailable = true;
		}
		
		protected internal void SetModifyTime(DateTime Value)
		{
			FModifyTime = Value;
			// Storing a time marks it available; the public Available setters can lower the flag
			// again without touching the stored time.
			FModifyTimeAvailable = true;
		}
		
		protected internal void SetCreateTime(DateTime Value)
		{
			FCreateTime = Value;
			FCreateTimeAvailable = true;
		}
		
		protected internal void SetAccessTime(DateTime Value)
		{
			FAccessTime = Value;
			FAccessTimeAvailable = true;
		}
		
		public TElZipUnixFileAttributes()
		{
			FRawAttributes = 0;
			// Done after FRawAttributes is zeroed, so whatever the FileType setter writes starts
			// from a zero word.
			FileType = TSBZipUnixFileType.uftRegularFile;
			FUIDAndGIDAvailable = false;
			FUID = 0;
			FGID = 0;
			FModifyTimeAvailable = false;
			FCreateTimeAvailable = false;
			FAccessTimeAvailable = false;
			// The three times are filled from the current clock, local or UTC according to the
			// global setting for new entries. Their availability flags stay false, so they count
			// as unset until assigned. Each call reads the clock separately, so the three values
			// can differ slightly.
			if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
			{
				FModifyTime = SBDateUtils.__Global.DateTimeNow();
				FCreateTime = SBDateUtils.__Global.DateTimeNow();
				FAccessTime = SBDateUtils.__Global.DateTimeNow();
			}
			else
			{
				FModifyTime = SBDateUtils.__Global.DateTimeUtcNow();
				FCreateTime = SBDateUtils.__Global.DateTimeUtcNow();
				FAccessTime = SBDateUtils.__Global.DateTimeUtcNow();
			}
		}
		
		
		
		public uint RawAttributes
		{
			get { return FRawAttributes; }
			set { FRawAttributes = value; }
		}
		
		public TSBZipUnixFileType FileType
		{
			get { return GetFileType(); }
			set { SetFileType(value); }
		}
		
		public bool SUID
		{
			get { return GetSUID(); }
			set { SetSUID(value); }
		}
		
		public bool SGID
		{
			get { return GetSGID(); }
			set { SetSGID(value); }
		}
		
		public bool StickyBit
		{
			get { return GetStickyBit(); }
			set { SetStickyBit(value); }
		}
		
		public bool OwnerRead
		{
			get { return GetOwnerRead(); }
			set { SetOwnerRead(value); }
		}
		
		public bool OwnerWrite
		{
			get { return GetOwnerWrite(); }
			set { SetOwnerWrite(value); }
		}
		
		public bool OwnerExecute
		{
			get { return GetOwnerExecute(); }
			set { SetOwnerExecute(value); }
		}
		
		public bool GroupRead
		{
			get { return GetGroupRead(); }
			set { SetGroupRead(value); }
		}
		
		public bool GroupWrite
		{
			get { return GetGroupWrite(); }
			set { SetGroupWrite(value); }
		}
		
		public bool GroupExecute
		{
			get { return GetGroupExecute(); }
			set { SetGroupExecute(value); }
		}
		
		public bool OtherRead
		{
			get { return GetOtherRead(); }
			set { SetOtherRead(value); }
		}
		
		public bool OtherWrite
		{
			get { return GetOtherWrite(); }
			set { SetOtherWrite(value); }
		}
		
		public bool OtherExecute
		{
			get { return GetOtherExecute(); }
			set { SetOtherExecute(value); }
		}
		
		public uint Permissions
		{
			get { return GetPermissions(); }
			set { SetPermissions(value); }
		}
		
		public byte DOSAttributes
		{
			get { return GetDOSAttributes(); }
			set { SetDOSAttributes(value); }
		}
		public bool UIDAndGIDAvailable
		{
			// Writable directly, which changes only the flag and leaves FUID and FGID as they are.
			get { return FUIDAndGIDAvailable; }
			set { FUIDAndGIDAvailable = value; }
		}
		
		public uint UID
		{
			get { return FUID; }
			set { SetUID(value); }
		}
		
		public uint GID
		{
			get { return FGID; }
			set { SetGID(value); }
		}
		
		public bool ModifyTimeAvailable
		{
			get { return FModifyTimeAvailable; }
			set { FModifyTimeAvailable = value; }
		}
		
		public bool CreateTimeAvailable
		{
			get { return FCreateTimeAvailable; }
			set { FCreateTimeAvailable = value; }
		}
		
		public bool AccessTimeAvailable
		{
			get { return FAccessTimeAvailable; }
			set { FAccessTimeAvailable = value; }
		}
		
		public DateTime ModifyTime
		{
			// Returns the stored time whether or not ModifyTimeAvailable is set, so callers check
			// the flag first; CreateTime and AccessTime behave the same.
			get { return FModifyTime; }
			set { SetModifyTime(value); }
		}
		
		public DateTime CreateTime
		{
			get { return FCreateTime; }
			set { SetCreateTime(value); }
		}
		
		public DateTime AccessTime
		{
			get { return FAccessTime; }
			set { SetAccessTime(value); }
		}
	}
}
