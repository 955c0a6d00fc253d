/*
 * Keeps the MS-DOS attribute byte and the packed last-modification word of a zip entry. Each
 * attribute bit is presented as a bool property whose getter tests one mask and whose setter sets
 * or clears only that bit. The modification word holds the time in its low 16 bits and the date in
 * its high 16, and the raw time and date accessors split and merge them. Separate create, access
 * and modify times, each with its own availability flag, sit beside the DOS fields, and setting a
 * create or access time marks it available.
 */
using System;
using System.IO;

using SBUtils;
using SBConstants;
using SBBaseClasses;


using SBArcBase;
using SBDateUtils;
namespace SBArcZip
{
	
	// Legacy PKWARE infozip MSDOS attributes support
	
	public partial class TElZipDosFileAttributes : TSBDisposableBase
	{
		/// <summary>
		/// Bits used here: 0x01 read-only, 0x02 hidden, 0x04 system, 0x08 volume label, 0x10
		/// directory, 0x20 archive; bits 0x40 and 0x80 can only be changed through RawAttributes.
		/// </summary>
		protected internal byte FRawAttributes;
		protected internal uint FRawLastMod;

		// Additional info to be emulated by NTFS informaion
		protected internal bool FNTFSModifyTimeAvailable;
		protected internal bool FNTFSAccessTimeAvailable;
		protected internal bool FNTFSCreateTimeAvailable;
		protected internal DateTime FNTFSModifyTime;
		protected internal DateTime FNTFSAccessTime;
		protected internal DateTime FNTFSCreateTime;

		protected internal uint GetRawLastModTime()
		{
			uint Result;
			// Keeps the low half; for FRawLastMod 0x12345678 the time part is 0x5678 and
			// GetRawLastModDate gives 0x1234.
			Result = FRawLastMod & 65535;
			return Result;
		}
		
		protected internal void SetRawLastModTime(uint Value)
		{
			// The mask 4294901760 is 0xFFFF0000, so the date half is kept and only the low 16 bits
			// of Value are used: 0x12345678 with Value 0xABCDEF becomes 0x1234CDEF.
			FRawLastMod = FRawLastMod & 4294901760 | Value & 65535;
		}
		
		protected internal uint GetRawLastModDate()
		{
			uint Result;
			Result = FRawLastMod >> 16;
			return Result;
		}
		
		protected internal bool GetReadOnly()
		{
			bool Result;
			Result = (FRawAttributes & 1) != 0;
			return Result;
		}
		
		protected internal void SetReadOnly(bool Value)
		{
			// Clearing ANDs with the complement of the bit (254 is 0xFE), which leaves the other
			// attribute bits as they were; the other setters follow the same pattern with their
			// own mask.
			if (Value)
				FRawAttributes |= 1;
			else
				FRawAttributes &= 254;
		}
		
		protected internal bool GetHidden()
		{
			bool Result;
			Result = (FRawAttributes & 2) != 0;
			return Result;
		}
		
		protected internal void SetHidden(bool Value)
		{
			if (Value)
				FRawAttributes |= 2;
			else
				FRawAttributes &= 253;
		}
		
		protected internal bool GetSystem()
		{
			bool Result;
			Result = (FRawAttributes & 4) != 0;
			return Result;
		}
		
		protected internal void SetSystem(bool Value)
		{
			if (Value)
				FRawAttributes |= 4;
			else
				FRawAttributes &= 251;
		}
		
		protected internal bool GetVolumeLabel()
		{
			bool Result;
			Result = (FRawAttributes & 8) != 0;
			return Result;
		}
		
		protected internal void SetVolumeLabel(bool Value)
		{
			if (Value)
				FRawAttributes |= 8;
			else
				FRawAttributes &= 247;
		}
		
		protected internal bool GetDirectory()
		{
			bool Result;
			Result = (FRawAttributes & 0x10) != 0;
			return Result;
		}
		
		protected internal void SetDirectory(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x10;
			else
				FRawAttributes &= 0xef;
		}
		
		protected internal bool GetArchive()
		{
			bool Result;
			Result = (FRawAttributes & 0x20) != 0;
			return Result;
		}
		
		protected internal void SetArchive(bool Value)
		{
			if (Value)
				FRawAttributes |= 0x20;
			else
				FRawAttributes &= 0xdf;
		}
		
		protected internal void SetCreateTime(DateTime Value)
		{
			FNTFSCreateTime = Value;
			// The flag is what tells readers the value is meaningful, since CreateTime and
			// AccessTime return their fields whether or not a time was ever set.
			FNTFSCreateTimeAvailable = true;
		}
		
		protected internal void SetAccessTime(DateTime Value)
		{
			FNTFSAccessTime = Value;
			FNTFSAccessTimeAvailable = true;
		}
		
		public TElZipDosFileAttributes()
		{
			// A new instance has no attribute bits set, a zero modification word and no NTFS times
			// marked available; the DateTime fields keep their default value.
			FRawAttributes = 0;
			FRawLastMod = 0;
			FNTFSModifyTimeAvailable = false;
			FNTFSAccessTimeAvailable = false;
			FNTFSCreateTimeAvailable = false;
		}
		
		public byte RawAttributes
		{
			get { return FRawAttributes; }
			set { FRawAttributes = value; }
		}
		
		public uint RawLastModTime
		{
			get { return GetRawLastModTime(); }
			set { SetRawLastModTime(value); }
		}
		
		public uint RawLastModDate
		{
			get { return GetRawLastModDate(); }
			set { SetRawLastModDate(value); }
		}
		
		public bool ReadOnly
		{
			get { return GetReadOnly(); }
			set { SetReadOnly(value); }
		}
		
		public bool Hidden
		{
			get { return GetHidden(); }
			set { SetHidden(value); }
		}
		
		public bool System
		{
			get { return GetSystem(); }
			set { SetSystem(value); }
		}
		
		public bool VolumeLabel
		{
			get { return GetVolumeLabel(); }
			set { SetVolumeLabel(value); }
		}
		
		public bool Directory
		{
			get { return GetDirectory(); }
			set { SetDirectory(value); }
		}
		
		public bool Archive
		{
			get { return GetArchive(); }
			set { SetArchive(value); }
		}
		
		public DateTime ModTime
		{
			get { return GetModTime(); }
			set { SetModTime(value); }
		}
		
		public bool ModifyTimeAvailable
		{
			get { return FNTFSModifyTimeAvailable; }
		}
		
		public bool CreateTimeAvailable
		{
			get { return FNTFSCreateTimeAvailable; }
		}
		
		public bool AccessTimeAvailable
		{
			get { return FNTFSAccessTimeAvailable; }
		}
		
		public DateTime CreateTime
		{
			get { return FNTFSCreateTime; }
			set { SetCreateTime(value); }
		}
		
		public DateTime AccessTime
		{
			get { return FNTFSAccessTime; }
			set { SetAccessTime(value); }
		}
	}
}
