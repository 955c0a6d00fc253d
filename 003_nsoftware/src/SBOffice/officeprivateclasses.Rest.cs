using System;
using System.IO;
using SBOfficeBinaryCore;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>The halves of the first-commit binary records (officeprivateclasses.cs, OfficeRec.Binary.cs) and the
	/// records TElOfficeBinaryDocument names that are absent from the first commit, written from their callers.</summary>
	internal partial class TElOfficePowerPointPersistDirectoryEntry
	{
		/// <summary>The packed word (offset count in the top 12 bits, first persist id in the low 20), then the offsets.</summary>
		public override void SaveToStream(Stream Stream)
		{
			int Count = FPersistOffsets == null ? 0 : FPersistOffsets.Length;
			GetBytes32(Stream, ((uint)Count << 20) | (FPersistId & 0xFFFFF));
			for (int i = 0; i < Count; i++)
				GetBytes32(Stream, FPersistOffsets[i]);
		}
	}

	internal partial class TElOfficeWordFIB
	{
		/// <summary>The order SaveToStream writes: base, then each section after its 16-bit count of units.</summary>
		public override void LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");
			FFIBBase.LoadFromStream(Stream);
			FFIBRgW = ReadBytes(Stream, ReadUInt16(Stream) * 2);
			FFIBRgLw = ReadBytes(Stream, ReadUInt16(Stream) * 4);
			FFIBRgFcLcb.LoadFromStream(Stream);
			FFIBRgCswNew = ReadBytes(Stream, ReadUInt16(Stream) * 2);
		}

		internal static byte[] ReadBytes(Stream Stream, int Count)
		{
			byte[] Buf = new byte[Count];
			if (Stream.Read(Buf, 0, Count) != Count)
				throw new EElOfficeReadError((int)TSBOfficeError.FailedToReadValue, "Failed to read value");
			return Buf;
		}
	}

	internal partial class TElOfficeWordFIBRgFcLcb
	{
		public override void LoadFromStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeReadError((int)TSBOfficeError.NoStream, "No Stream Available");
			FBlob = TElOfficeWordFIB.ReadBytes(Stream, ReadUInt16(Stream) * 8);
		}
	}

	/// <summary>A BIFF8 record header of the Workbook stream: 16-bit type and size.</summary>
	internal class TElOfficeWorkbookRecordInfo : TElOfficeBinaryObject
	{
		public ushort RecordType;
		public ushort RecordSize;

		public override void LoadFromStream(Stream Stream)
		{
			RecordType = ReadUInt16(Stream);
			RecordSize = ReadUInt16(Stream);
		}

		public override void SaveToStream(Stream Stream)
		{
			GetBytes16(Stream, RecordType);
			GetBytes16(Stream, RecordSize);
		}
	}

	/// <summary>The body of a PowerPoint UserEditAtom ([MS-PPT]): 28 bytes, 32 with the encryption session reference.</summary>
	internal class TElOfficePowerPointUserEditAtom : TElOfficeBinaryObject
	{
		public uint LastSlideIdRef;
		public ushort Version;
		public byte MinorVersion;
		public byte MajorVersion;
		public uint OffsetLastEdit;
		public uint OffsetPersistDirectory;
		public uint DocPersistIdRef;
		public uint PersistIdSeed;
		public ushort LastView;
		public uint EncryptSessionPersistIdRef;

		public override void LoadFromStream(Stream Stream) { LoadFromStream(Stream, 28); }

		public void LoadFromStream(Stream Stream, uint RecordLength)
		{
			long End = Stream.Position + RecordLength;
			LastSlideIdRef = ReadUInt32(Stream);
			Version = ReadUInt16(Stream);
			MinorVersion = ReadUInt8(Stream);
			MajorVersion = ReadUInt8(Stream);
			OffsetLastEdit = ReadUInt32(Stream);
			OffsetPersistDirectory = ReadUInt32(Stream);
			DocPersistIdRef = ReadUInt32(Stream);
			PersistIdSeed = ReadUInt32(Stream);
			LastView = ReadUInt16(Stream);
			ReadUInt16(Stream);
			EncryptSessionPersistIdRef = RecordLength >= 32 ? ReadUInt32(Stream) : 0;
			Stream.Position = End;
		}

		public override void SaveToStream(Stream Stream) { SaveToStream(Stream, false); }

		public void SaveToStream(Stream Stream, bool WithEncryptSession)
		{
			GetBytes32(Stream, LastSlideIdRef);
			GetBytes16(Stream, Version);
			GetBytes8(Stream, MinorVersion);
			GetBytes8(Stream, MajorVersion);
			GetBytes32(Stream, OffsetLastEdit);
			GetBytes32(Stream, OffsetPersistDirectory);
			GetBytes32(Stream, DocPersistIdRef);
			GetBytes32(Stream, PersistIdSeed);
			GetBytes16(Stream, LastView);
			GetBytes16(Stream, 0);
			if (WithEncryptSession)
				GetBytes32(Stream, EncryptSessionPersistIdRef);
		}
	}
}

namespace SBOfficeBinaryCore
{
	public partial class TElOfficePowerPointRecordHeader
	{
		/// <summary>The packed version/instance word, the type and the length, as LoadFromStream reads them.</summary>
		public override void SaveToStream(System.IO.Stream Stream)
		{
			GetBytes16(Stream, (ushort)((FRecordInstance << 4) | (FRecordVersion & 0x0F)));
			GetBytes16(Stream, FRecordType);
			GetBytes32(Stream, FRecordLength);
		}
	}
}
