/*
 * Reads a TrueType-outline OpenType font from a stream. It keeps the font's header, metrics,
 * character map, name strings and glyph locations, and turns the font into PDF font objects.
 * LoadFromStream must run first, because it fills the fields that GetGlyphId, GetAdvanceWidth,
 * GetLeftSideBearing and GetRawGlyphData read. Glyph outlines stay in the source stream and are
 * read on demand through a stream the caller supplies. CreateTrueTypeFont expands composite glyphs
 * into the glyph list, then embeds either the whole font or a subset built by WriteFontSubset,
 * whose static helpers share a SubsetContext passed by reference.
 */
using System;
using SBBufferUtils;
using SBConstants;
using SBLists;
using Pdf;
using SBStreams;
using SBStrUtils;
using SBUtils;
using System.IO;
using SBBaseClasses;

namespace SBOpenTypeFont
{
	internal partial class TElOTFFileInfoInternal : TSBDisposableBase
	{
		private string FFilename;

		private TElOTFTableDirectory FTableDirectory;

		private TElOTFTableRecord[] FTableEntries;

		private TElOTFHeadTable FHeadTable;

		private TElOTFHheaTable FHheaTable;

		private TElOTFMaxpTable FMaxpTable;

		private TElOTFPostTable FPostTable;

		private TElOTFOS2Table FOS2Table;

		/// <summary>
		/// Format 4 subtable of the platform 3, encoding 1 cmap. A SegCountX2 of zero means none
		/// was found, and LoadFromStream then rejects the font.
		/// </summary>
		private TElOTFCmapSubtableFormat4 FSubtableFmt4;

		/// <summary>
		/// One entry per hhea NumOfLongHorMetrics; glyph IDs past the end share the last entry's
		/// advance.
		/// </summary>
		private TElOTFLongHorMetric[] FLongHorMetrics;

		/// <summary>
		/// Left side bearings for glyphs beyond the long metrics, indexed from zero at the first
		/// such glyph.
		/// </summary>
		private short[] FLeftSideBearings;

		private string FPostscriptName;

		private string FFamilyName;

		private string FFullFontName;

		/// <summary>
		/// Glyph start offsets relative to the start of the glyf table. Glyph n spans FLocations[n]
		/// to FLocations[n+1], so the array has one more entry than there are glyphs.
		/// </summary>
		private int[] FLocations;

		/// <summary>
		/// Position of the glyf table in the source stream; glyph bytes are read from there on
		/// demand instead of being held in memory.
		/// </summary>
		private int FGlyfTableOffset;

		private int FGlyfTableLength;

		/// <summary>
		/// Advance width in font units used for the PDF MissingWidth, chosen by LoadFromStream.
		/// </summary>
		private int FMissingWidth;

		/// <summary>
		/// Linear scan of the table records in directory order. Returns the first record with the
		/// given tag, or -1 when there is none or no directory has been loaded.
		/// </summary>
		internal int GetTableEntryIndex(uint Tag)
		{
			int result = -1;
			int num = 0;
			int num2 = (FTableEntries != null ? FTableEntries.Length : 0) - 1;
			num = 0;
			if (num <= num2)
			{
				num2++;
				do
				{
					if (FTableEntries[num].Tag == Tag)
					{
						result = num;
						return result;
					}
					num++;
				}
				while (num != num2);
			}
			return result;
		}

		/// <summary>
		/// Finds the platform 3, encoding 1 encoding record and parses its subtable into
		/// FSubtableFmt4; if several such records exist, the last one wins. When none exists the
		/// method returns quietly with SegCountX2 still zero, which LoadFromStream later treats as
		/// an unsupported font.
		/// </summary>
		internal void ParseCmapTable(byte[] Source)
		{
			TElOTFCmapHeader CmapHeader = default(TElOTFCmapHeader);
			TElOTFCmapEncodingRecord[] CmapEncodingTable = null;
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			ushort wordFromByteArrayBE = 0;
			// Cleared first so a subtable left from an earlier load cannot satisfy the final check
			// in LoadFromStream.
			FSubtableFmt4.SegCountX2 = 0;
			num3 = __Global.GetCmapHeaderFromByteArray(Source, 0, ref CmapHeader);
			if (CmapHeader.Version != 0)
			{
				throw new EElOTFError("Unsupported OpenType font file format version");
			}
			CmapEncodingTable = new TElOTFCmapEncodingRecord[(int)CmapHeader.NumTables];
			if (CmapHeader.NumTables != 0)
			{
				num2 = -1;
				if (CmapEncodingTable != null)
				{
					for (num = 0; num < ((Array)CmapEncodingTable).Length; num++)
					{
						num3 = __Global.GetCmapEncodingRecordFromByteArray(Source, num3, ref CmapEncodingTable[num]);
						if (CmapEncodingTable[num].PlatformID == 3 && CmapEncodingTable[num].EncodingID == 1)
						{
							num2 = num;
						}
					}
				}
				if (num2 >= 0)
				{
					// Only the two-byte format word is checked to be in range here; the subtable
					// body is read by the helper below.
					if ((long)CmapEncodingTable[num2].SubtableOffset + 2 > (long)(Source != null ? Source.Length : 0))
					{
						throw new EElOTFError("Unsupported OpenType font file format version");
					}
					num3 = (int)CmapEncodingTable[num2].SubtableOffset;
					wordFromByteArrayBE = SBBufferUtils.__Global.GetWordFromByteArrayBE(Source, num3);
					num3 += 2;
					if (wordFromByteArrayBE != 4)
					{
						throw new EElOTFError("Unsupported OpenType font file format version");
					}
					// num3 already points past the format word, so the helper starts at the field
					// after it.
					__Global.GetCmapSubtableFormat4FromByteArray(Source, num3, ref FSubtableFmt4);
				}
			}
		}

		/// <summary>
		/// Depends on FHheaTable, so hhea must be parsed before this table. The table starts with
		/// NumOfLongHorMetrics long metrics; every remaining pair of bytes is a signed left side
		/// bearing, so their count is the remaining length halved, with an odd trailing byte
		/// ignored.
		/// </summary>
		internal void ParseHmtxTable(byte[] Source)
		{
			int num = 0;
			int num3 = 0;
			FLongHorMetrics = new TElOTFLongHorMetric[(int)FHheaTable.NumOfLongHorMetrics];
			int num4 = (FLongHorMetrics != null ? FLongHorMetrics.Length : 0) - 1;
			num = 0;
			if (num <= num4)
			{
				num4++;
				do
				{
					num3 = __Global.GetLongHorMetricFromByteArray(Source, num3, ref FLongHorMetrics[num]);
					num++;
				}
				while (num != num4);
			}
			SBUtils.__Global.SetLength(ref FLeftSideBearings, ((Source != null ? Source.Length : 0) - num3) / 2);
			num4 = (FLeftSideBearings != null ? FLeftSideBearings.Length : 0) - 1;
			num = 0;
			if (num <= num4)
			{
				num4++;
				do
				{
					// Read as an unsigned big-endian word and cast, so stored values above 32767
					// become negative bearings.
					FLeftSideBearings[num] = (short)SBBufferUtils.__Global.GetWordFromByteArrayBE(Source, num3);
					num3 += 2;
					num++;
				}
				while (num != num4);
			}
		}

		/// <summary>
		/// Reads the name table header (format, record count, string storage offset) and scans
		/// every record for platform 3, encoding 1 strings. Name ID 6 fills FPostscriptName, 1
		/// fills FFamilyName and 4 fills FFullFontName, the last only for language 1033. A later
		/// matching record overwrites an earlier one; names not found stay empty.
		/// </summary>
		internal void ParseNameTable(byte[] Source)
		{
			TElOTFNameRecord NameRecord = default(TElOTFNameRecord);
			int num = 0;
			int num2 = 0;
			ushort num3 = 0;
			ushort num4 = 0;
			FPostscriptName = "";
			FFamilyName = "";
			FFullFontName = "";
			num = 0;
			// The format word is read and discarded only to advance past it.
			SBBufferUtils.__Global.GetWordFromByteArrayBE(Source, num);
			num += 2;
			num3 = SBBufferUtils.__Global.GetWordFromByteArrayBE(Source, num);
			num += 2;
			num4 = SBBufferUtils.__Global.GetWordFromByteArrayBE(Source, num);
			num += 2;
			int num5 = (int)num3 - 1;
			num2 = 0;
			if (num2 <= num5)
			{
				num5++;
				do
				{
					num = __Global.GetNameRecordFromByteArray(Source, num, ref NameRecord);
					if (NameRecord.NameID == 6 && NameRecord.PlatformID == 3 && NameRecord.EncodingID == 1)
					{
						// Record offsets are relative to the storage area, whose start num4 gives
						// relative to the table start.
						FPostscriptName = __Global.GetUTF16BEStringFromByteArray(Source, (int)num4 + NameRecord.Offset, (int)NameRecord.NameLength);
					}
					if (NameRecord.NameID == 1 && NameRecord.PlatformID == 3 && NameRecord.EncodingID == 1)
					{
						FFamilyName = __Global.GetUTF16BEStringFromByteArray(Source, (int)num4 + NameRecord.Offset, (int)NameRecord.NameLength);
					}
					if (NameRecord.NameID == 4 && NameRecord.PlatformID == 3 && NameRecord.EncodingID == 1 && NameRecord.LanguageID == 1033)
					{
						FFullFontName = __Global.GetUTF16BEStringFromByteArray(Source, (int)num4 + NameRecord.Offset, (int)NameRecord.NameLength);
					}
					num2++;
				}
				while (num2 != num5);
			}
		}

		/// <summary>
		/// Writes a new font holding only the glyphs in GlyphList, in list order, so a glyph's new
		/// ID is its list index. Tables are emitted in a fixed order after space reserved for the
		/// table directory, and each record is appended to HeaderBuf as its table is written. The
		/// directory goes in last at offset 0, and the whole-file checksum is patched into the head
		/// table at the very end.
		/// </summary>
		internal void WriteFontSubset(Stream FontStream, Stream DestStream, ArrayList GlyphList, bool IncludeCmap)
		{
			SubsetContext context = default(SubsetContext);
			context.GlyphList = GlyphList;
			context.Owner = this;
			context.DestStream = DestStream;
			context.FontStream = FontStream;
			int[] array = null;
			TElOTFTableDirectory tElOTFTableDirectory = default(TElOTFTableDirectory);
			TElOTFHeadTable tElOTFHeadTable = default(TElOTFHeadTable);
			TElOTFHheaTable tElOTFHheaTable = default(TElOTFHheaTable);
			TElOTFMaxpTable tElOTFMaxpTable = default(TElOTFMaxpTable);
			// New loca offsets, one per glyph plus the end offset, filled by WriteGlyfTable.
			SBUtils.__Global.SetLength(ref array, context.GlyphList.Count + 1);
			// The total glyf size is known before writing, so the loca format can be chosen and
			// the scratch buffer sized.
			int num2 = ComputeGlyphDataLength(ref context);
			int num = num2;
			// Always written: glyf, head, hhea, hmtx, loca and maxp; optional tables add to this
			// count.
			int num3 = 6;
			if (IncludeCmap)
			{
				num3++;
			}
			// Three optional source tables are copied verbatim if present. Each counts toward the
			// directory and may need the scratch buffer to be as large as its length.
			int tableEntryIndex = GetTableEntryIndex(1668707360u);
			if (tableEntryIndex >= 0)
			{
				num3++;
				num2 = (int)SBUtils.__Global.Max(num2, (long)((ulong)FTableEntries[tableEntryIndex].TableLength));
			}
			tableEntryIndex = GetTableEntryIndex(1718642541u);
			if (tableEntryIndex >= 0)
			{
				num3++;
				num2 = (int)SBUtils.__Global.Max(num2, (long)((ulong)FTableEntries[tableEntryIndex].TableLength));
			}
			tableEntryIndex = GetTableEntryIndex(1886545264u);
			if (tableEntryIndex >= 0)
			{
				num3++;
				num2 = (int)SBUtils.__Global.Max(num2, (long)((ulong)FTableEntries[tableEntryIndex].TableLength));
			}
			// Buf must hold the largest single table, because it is reused for every table in
			// turn.
			SBUtils.__Global.SetLength(ref context.Buf, (int)SBUtils.__Global.Max(1024L, (long)num2));
			// Working copies keep the loaded tables unchanged. ChecksumAdjustment is zeroed
			// because the whole-file checksum must be computed with that field at zero.
			tElOTFHeadTable = FHeadTable;
			tElOTFHeadTable.ChecksumAdjustment = 0u;
			// Short loca entries store half the offset in 16 bits, so they can only address glyf
			// data below 131072 bytes; longer data needs the 32-bit format.
			if (num < 131072)
			{
				tElOTFHeadTable.IndexToLocFormat = 0;
			}
			else
			{
				tElOTFHeadTable.IndexToLocFormat = 1;
			}
			tElOTFHheaTable = FHheaTable;
			// Every kept glyph gets its own long metric, matching BuildHmtxTable, which writes one
			// per list entry.
			tElOTFHheaTable.NumOfLongHorMetrics = (ushort)context.GlyphList.Count;
			tElOTFMaxpTable = FMaxpTable;
			tElOTFMaxpTable.NumGlyphs = (ushort)context.GlyphList.Count;
			tElOTFTableDirectory.Version = 65536u;
			tElOTFTableDirectory.NumTables = (ushort)num3;
			// Binary search fields of the directory: with 9 tables the highest power of two is 8,
			// so SearchRange is 128, EntrySelector 3 and RangeShift 9*16-128 = 16.
			tableEntryIndex = (int)__Global.HighestPowerOf2(num3);
			tElOTFTableDirectory.SearchRange = (ushort)(16 * tableEntryIndex);
			tElOTFTableDirectory.EntrySelector = (ushort)__Global.IntLog2(tableEntryIndex);
			tElOTFTableDirectory.RangeShift = (ushort)(num3 * 16 - (int)tElOTFTableDirectory.SearchRange);
			// Records start after the 12-byte directory header.
			context.HeaderPos = 12;
			SBUtils.__Global.SetLength(ref context.HeaderBuf, 12 + num3 * 16);
			uint num4 = 0u;
			// Reserves room for the directory, so every table offset taken from
			// DestStream.Position already accounts for it.
			SBStreams.__Global.StreamSetSize(context.DestStream, (context.HeaderBuf != null ? context.HeaderBuf.Length : 0));
			SBStreams.__Global.StreamSetPosition(context.DestStream, (context.HeaderBuf != null ? context.HeaderBuf.Length : 0));
			// This block, like the ones below, builds the table in Buf, zero-pads it to the
			// aligned size, checksums the padded bytes, writes them and records the unpadded
			// length. Directory records follow the order in which these blocks run.
			if (IncludeCmap)
			{
				num2 = BuildCmapTable(ref context, context.Buf);
				tableEntryIndex = GetAlignedTableSize(ref context, num2);
				PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
				context.NewTableEntry.Tag = 1668112752u;
				context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
				context.NewTableEntry.Offset = (uint)context.DestStream.Position;
				context.NewTableEntry.TableLength = (uint)num2;
				num4 += context.NewTableEntry.Checksum;
				SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
				context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			}
			// num4 accumulates every table checksum for the whole-file checksum.
			num4 += CopySourceTable(ref context, 1668707360u);
			num4 += CopySourceTable(ref context, 1718642541u);
			num2 = WriteGlyfTable(ref context, context.Buf, array);
			tableEntryIndex = GetAlignedTableSize(ref context, num2);
			PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
			context.NewTableEntry.Tag = 1735162214u;
			context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = (uint)num2;
			num4 += context.NewTableEntry.Checksum;
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			num2 = __Global.WriteHeadTableToByteArray(tElOTFHeadTable, context.Buf, 0);
			tableEntryIndex = GetAlignedTableSize(ref context, num2);
			PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
			context.NewTableEntry.Tag = 1751474532u;
			context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = (uint)num2;
			num4 += context.NewTableEntry.Checksum;
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			// Remembered so the checksum adjustment can be patched at offset 8 inside the head
			// table after everything else is written.
			int num5 = (int)context.NewTableEntry.Offset;
			num2 = __Global.WriteHheaTableToByteArray(tElOTFHheaTable, context.Buf, 0);
			tableEntryIndex = GetAlignedTableSize(ref context, num2);
			PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
			context.NewTableEntry.Tag = 1751672161u;
			context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = (uint)num2;
			num4 += context.NewTableEntry.Checksum;
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			num2 = BuildHmtxTable(ref context, context.Buf);
			tableEntryIndex = GetAlignedTableSize(ref context, num2);
			PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
			context.NewTableEntry.Tag = 1752003704u;
			context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = (uint)num2;
			num4 += context.NewTableEntry.Checksum;
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			// Uses the loca format stored in the head copy already written above, so the offsets
			// agree with what readers expect.
			num2 = __Global.WriteLocaTableToByteArray(array, tElOTFHeadTable.IndexToLocFormat, context.Buf, 0);
			tableEntryIndex = GetAlignedTableSize(ref context, num2);
			PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
			context.NewTableEntry.Tag = 1819239265u;
			context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = (uint)num2;
			num4 += context.NewTableEntry.Checksum;
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			num2 = __Global.WriteMaxpTableToByteArray(tElOTFMaxpTable, context.Buf, 0);
			tableEntryIndex = GetAlignedTableSize(ref context, num2);
			PadBuffer(ref context, context.Buf, num2, tableEntryIndex);
			context.NewTableEntry.Tag = 1835104368u;
			context.NewTableEntry.Checksum = CalculateChecksum(ref context, context.Buf, tableEntryIndex);
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = (uint)num2;
			num4 += context.NewTableEntry.Checksum;
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, tableEntryIndex);
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			num4 += CopySourceTable(ref context, 1886545264u);
			// The directory header is serialized only now, in front of the records collected in
			// HeaderBuf.
			__Global.WriteTableDirectoryToByteArray(tElOTFTableDirectory, context.HeaderBuf, 0);
			SBStreams.__Global.StreamSetPosition(context.DestStream, 0L);
			SBStreams.__Global.StreamWrite(context.DestStream, context.HeaderBuf, 0, (context.HeaderBuf != null ? context.HeaderBuf.Length : 0));
			// The directory itself is part of the file checksum.
			num4 += CalculateChecksum(ref context, context.HeaderBuf, (context.HeaderBuf != null ? context.HeaderBuf.Length : 0));
			// The adjustment is the constant minus the sum of all checksums, modulo 2^32, so the
			// whole file with it in place sums to that constant.
			num4 = 2981146554u - num4;
			SBBufferUtils.__Global.WriteDWordToByteArrayBE(num4, context.Buf, 0);
			SBStreams.__Global.StreamSetPosition(context.DestStream, num5 + 8);
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, 4);
		}

		public TElOTFFileInfoInternal()
		{
			FFilename = "";
			FTableEntries = null;
			FLongHorMetrics = null;
			FLeftSideBearings = null;
			FPostscriptName = "";
			FFamilyName = "";
			FFullFontName = "";
			FLocations = null;
			FGlyfTableOffset = 0;
			FGlyfTableLength = 0;
			FMissingWidth = 0;
		}

		/// <summary>
		/// Drops the parsed arrays and releases the strings before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			FTableEntries = null;
			FLongHorMetrics = null;
			FLeftSideBearings = null;
			FLocations = null;
			SBUtils.__Global.ReleaseString(ref FFilename);
			SBUtils.__Global.ReleaseString(ref FPostscriptName);
			SBUtils.__Global.ReleaseString(ref FFamilyName);
			SBUtils.__Global.ReleaseString(ref FFullFontName);
			base.Destroy();
		}

		/// <summary>
		/// The file stream is freed once loading finishes, so later calls that read glyph data need
		/// a stream supplied by the caller.
		/// </summary>
		public void LoadFromFile(string AFilename)
		{
			FileStream FontStream = new FileStream(AFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				LoadFromStream(FontStream, AFilename);
			}
			finally
			{
			    object TempObj = FontStream;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FontStream = (FileStream)TempObj;
			}
		}

		/// <summary>
		/// Reads the directory and table records, checks that each table lies inside the stream,
		/// parses nine required tables and records where glyf is. Tables are parsed in directory
		/// order. Loca reads IndexToLocFormat from head and hmtx reads the hhea metric count, so if
		/// head follows loca or hhea follows hmtx in the directory, values not yet parsed are used.
		/// </summary>
		public void LoadFromStream(Stream Stream, string AFilename)
		{
			byte[] Source = null;
			FFilename = AFilename;
			FGlyfTableOffset = 0;
			FGlyfTableLength = 0;
			SBUtils.__Global.SetLength(ref Source, 12);
			SBStreams.__Global.StreamRead(Stream, Source, 0, (Source != null ? Source.Length : 0));
			__Global.GetTableDirectoryFromByteArray(Source, 0, ref FTableDirectory);
			// Only a version equal to 65536 is accepted; any other value is rejected.
			if (FTableDirectory.Version != 65536)
			{
				throw new EElOTFError("Unsupported OpenType font file format version");
			}
			// Each table record is 16 bytes, read right after the 12-byte header.
			SBUtils.__Global.SetLength(ref Source, 16 * FTableDirectory.NumTables);
			SBStreams.__Global.StreamRead(Stream, Source, 0, (Source != null ? Source.Length : 0));
			FTableEntries = new TElOTFTableRecord[(int)FTableDirectory.NumTables];
			int num3 = 0;
			int num = 0;
			int num2 = (FTableEntries != null ? FTableEntries.Length : 0) - 1;
			num = 0;
			if (num <= num2)
			{
				num2++;
				do
				{
					num3 = __Global.GetTableRecordFromByteArray(Source, num3, ref FTableEntries[num]);
					num++;
				}
				while (num != num2);
			}
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			bool flag4 = false;
			bool flag5 = false;
			bool flag6 = false;
			bool flag7 = false;
			bool flag8 = false;
			bool flag9 = false;
			num2 = (FTableEntries != null ? FTableEntries.Length : 0) - 1;
			num = 0;
			if (num <= num2)
			{
				num2++;
				do
				{
					uint tag = FTableEntries[num].Tag;
					// Compared in 64-bit arithmetic so offset plus length cannot overflow.
					if ((ulong)FTableEntries[num].Offset + (ulong)FTableEntries[num].TableLength > (ulong)Stream.Length)
					{
						throw new EElOTFError("Unsupported OpenType font file format version");
					}
					// Only tables parsed here are read into memory; glyf is not, and its bytes are
					// fetched later by GetRawGlyphData.
					if (tag == 1668112752u || tag == 1751474532u || tag == 1751672161u || tag == 1752003704u || tag == 1819239265u || tag == 1835104368u || tag == 1851878757u || tag == 1330851634u || tag == 1886352244u)
					{
						SBUtils.__Global.SetLength(ref Source, (int)FTableEntries[num].TableLength);
						SBStreams.__Global.StreamSetPosition(Stream, (long)((ulong)FTableEntries[num].Offset));
						SBStreams.__Global.StreamRead(Stream, Source, 0, (Source != null ? Source.Length : 0));
					}
					switch (FTableEntries[num].Tag)
					{
					case 1668112752u:
						ParseCmapTable(Source);
						flag = true;
						break;
					case 1735162214u:
						FGlyfTableOffset = (int)FTableEntries[num].Offset;
						FGlyfTableLength = (int)FTableEntries[num].TableLength;
						break;
					case 1751474532u:
						__Global.GetHeadTableFromByteArray(Source, 0, ref FHeadTable);
						flag2 = true;
						break;
					case 1751672161u:
						__Global.GetHheaTableFromByteArray(Source, 0, ref FHheaTable);
						flag3 = true;
						break;
					case 1752003704u:
						ParseHmtxTable(Source);
						flag4 = true;
						break;
					case 1819239265u:
						// Offsets are used relative to the start of glyf, as GetRawGlyphData adds
						// FGlyfTableOffset to them.
						FLocations = __Global.GetLocaTableFromByteArray(Source, 0, (int)FTableEntries[num].TableLength, FHeadTable.IndexToLocFormat);
						flag5 = true;
						break;
					case 1835104368u:
						__Global.GetMaxpTableFromByteArray(Source, 0, ref FMaxpTable);
						flag6 = true;
						break;
					case 1851878757u:
						ParseNameTable(Source);
						flag7 = true;
						break;
					default:
						switch (FTableEntries[num].Tag)
						{
						case 1330851634u:
							__Global.GetOS2TableFromByteArray(Source, 0, ref FOS2Table);
							flag8 = true;
							break;
						case 1886352244u:
							__Global.GetPostTableFromByteArray(Source, 0, ref FPostTable);
							flag9 = true;
							break;
						}
						break;
					}
					num++;
				}
				while (num != num2);
			}
			// All nine tables must be present, glyf must be non-empty and ParseCmapTable must have
			// found a format 4 subtable; otherwise EElOTFError is thrown.
			if (!flag || !flag2 || !flag3 || !flag4 || !flag5 || !flag6 || !flag7 || !flag8 || !flag9 || FGlyfTableLength == 0 || FSubtableFmt4.SegCountX2 == 0)
			{
				throw new EElOTFError("Unsupported OpenType font file format version");
			}
			// Missing width fallback chain: the glyph of the OS/2 default character (version 2 and
			// later only), then glyph 0, then the glyph for the space character, stopping at the
			// first non-zero advance.
			if (FOS2Table.Version >= 2)
			{
				FMissingWidth = GetAdvanceWidth(GetGlyphId((int)FOS2Table.usDefaultChar));
			}
			if (FMissingWidth == 0)
			{
				FMissingWidth = GetAdvanceWidth(0);
			}
			if (FMissingWidth == 0)
			{
				FMissingWidth = GetAdvanceWidth(GetGlyphId(32));
			}
			// OS/2 fsType with a low nibble of 2, or with bit 512 set, makes loading throw. This
			// check runs after parsing, so the fields are already filled when it throws.
			if ((FOS2Table.fsType & 15) == 2 || (FOS2Table.fsType & 512) != 0)
			{
				throw new EElOTFError("Font license does not allow embedding");
			}
		}

		/// <summary>
		/// GIDs at or past the last long metric share its advance. With 10 metrics, GID 15 reads
		/// entry 9 and GID 4 reads entry 4.
		/// </summary>
		public int GetAdvanceWidth(int GID)
		{
			int num = (FLongHorMetrics != null ? FLongHorMetrics.Length : 0) - 1;
			if (GID < num)
			{
				num = GID;
			}
			int result = (int)FLongHorMetrics[num].AdvanceWidth;
			return result;
		}

		/// <summary>
		/// Below the long metric count the bearing comes from the long metric; above it, from
		/// FLeftSideBearings at GID minus that count. With 10 metrics, GID 12 reads
		/// FLeftSideBearings[2].
		/// </summary>
		public int GetLeftSideBearing(int GID)
		{
			int result;
			if (GID < (FLongHorMetrics != null ? FLongHorMetrics.Length : 0))
			{
				result = (int)FLongHorMetrics[GID].LSB;
			}
			else
			{
				result = (int)FLeftSideBearings[GID - (FLongHorMetrics != null ? FLongHorMetrics.Length : 0)];
			}
			return result;
		}

		/// <summary>
		/// Maps a code point to a glyph ID through the format 4 subtable by a linear scan of
		/// segments; a code point outside every segment maps to 0. Within a segment, a zero range
		/// offset means glyph = code + delta: segment start 32, delta -29 and code 65 give 36.
		/// </summary>
		public int GetGlyphId(int UCS)
		{
			int result = 0;
			int num = 0;
			int num2 = FSubtableFmt4.SegCountX2 / 2;
			int num3 = num2 - 1;
			num = 0;
			if (num <= num3)
			{
				num3++;
				do
				{
					if (FSubtableFmt4.StartCodes[num] <= UCS && UCS <= FSubtableFmt4.EndCodes[num])
					{
						if (FSubtableFmt4.IdRangeOffsets[num] == 0)
						{
							result = UCS + FSubtableFmt4.IdDeltas[num];
						}
						else
						{
							// The range offset counts bytes from the segment's own IdRangeOffsets
							// slot. Halving it and subtracting the slots still ahead (num2 - num)
							// turns it into an index into GlyphIndexArray. Out-of-range indexes
							// return 0.
							int num4 = (int)(FSubtableFmt4.IdRangeOffsets[num] / 2 + num - num2 + UCS - FSubtableFmt4.StartCodes[num]);
							if (num4 < 0 || num4 >= (FSubtableFmt4.GlyphIndexArray != null ? FSubtableFmt4.GlyphIndexArray.Length : 0))
							{
								return 0;
							}
							result = (int)FSubtableFmt4.GlyphIndexArray[num4];
							// A zero entry stays 0, the missing glyph; only found glyphs receive
							// the delta.
							if (result > 0)
							{
								result += FSubtableFmt4.IdDeltas[num];
							}
						}
						// Delta arithmetic wraps at 65536, so a sum of 65541 becomes 5. Results
						// that are still negative are forced to 0.
						if (result >= 65536)
						{
							result -= 65536;
						}
						if (result < 0)
						{
							result = 0;
						}
						return result;
					}
					num++;
				}
				while (num != num3);
			}
			return result;
		}

		/// <summary>
		/// Returns a glyph's outline bytes, read from FontStream at the glyf offset plus the
		/// glyph's loca offset, and moves the stream position. The length is the difference of
		/// consecutive loca entries and may be zero, which gives an empty array. GID must leave
		/// room for a following loca entry, and the span must lie inside glyf, or EElOTFError is
		/// thrown.
		/// </summary>
		public byte[] GetRawGlyphData(Stream FontStream, int GID)
		{
			bool obj;
			if (GID >= 0)
			{
				int num = GID + 1;
				obj = (num >= (FLocations != null ? FLocations.Length : 0));
			}
			else
			{
				obj = true;
			}
			if (obj)
			{
				throw new EElOTFError("Invalid Glyph Id");
			}
			int num2 = FLocations[GID + 1] - FLocations[GID];
			if (FLocations[GID] < 0 || num2 < 0 || (long)FLocations[GID] + num2 > FGlyfTableLength)
			{
				throw new EElOTFError("Invalid Glyph data");
			}
			byte[] array = null;
			SBUtils.__Global.SetLength(ref array, num2);
			SBStreams.__Global.StreamSetPosition(FontStream, FGlyfTableOffset + FLocations[GID]);
			SBStreams.__Global.StreamRead(FontStream, array, 0, num2);
			return array;
		}

		/// <summary>
		/// Scales font units to 1000 per em, rounding to nearest with ties to even. With UnitsPerEm
		/// 2048, 1229 units gives 1229000/2048 = 600.1, so 600. A non-positive UnitsPerEm yields 0
		/// rather than dividing.
		/// </summary>
		public int ToNaturalUnits(short AUnit)
		{
			int result;
			if (FHeadTable.UnitsPerEm <= 0)
			{
				result = 0;
			}
			else if (FHeadTable.UnitsPerEm == 1000)
			{
				result = (int)AUnit;
			}
			else
			{
				result = (int)Math.Round((double)AUnit * 1000.0 / (double)((ushort)FHeadTable.UnitsPerEm));
			}
			return result;
		}

		/// <summary>
		/// Fills missing data in place. A GID of 0 with a positive UCS is looked up in the cmap,
		/// and a zero advance triggers reading both the advance and the left side bearing. Entries
		/// that already have an advance keep their LSB as it is.
		/// </summary>
		public void LoadGlyphMetrics(ArrayList GlyphList)
		{
			TElOTFFileInfoInternal ElOTFFileInfoInternal = this;
			TElOTFGlyphInfo TempGlyphInfo;
			int num;
			int num2 = GlyphList.Count - 1;
			num = 0;
			if (num <= num2)
			{
				num2++;
				do
				{
					TempGlyphInfo = (GlyphList[num] as TElOTFGlyphInfo);
					if (TempGlyphInfo.UCS > 0 && TempGlyphInfo.GID == 0)
					{
						TempGlyphInfo.GID = ElOTFFileInfoInternal.GetGlyphId(TempGlyphInfo.UCS);
					}
					if (TempGlyphInfo.AdvanceWidth == 0)
					{
						TempGlyphInfo.AdvanceWidth = ElOTFFileInfoInternal.GetAdvanceWidth(TempGlyphInfo.GID);
						TempGlyphInfo.LSB = ElOTFFileInfoInternal.GetLeftSideBearing(TempGlyphInfo.GID);
					}
					num++;
				}
				while (num != num2);
			}
		}

        /// <summary>
        /// Fills metrics as LoadGlyphMetrics does, then loads each glyph's bytes. For composite
        /// glyphs it makes every component a list entry and rewrites the component reference to
        /// that entry's list index, since the subset font numbers glyphs by list position. The loop
        /// bound is re-read each pass, so components appended here are processed too, including
        /// nested composites.
        /// </summary>
        public void LoadAndExpandGlyphs(Stream FontStream, ArrayList GlyphList)
        {
            TElOTFFileInfoInternal local_ttf_file = this;
            TElOTFGlyphHeader ElOTFGlyphHeader = default(TElOTFGlyphHeader);
            TElOTFGlyphInfo TempGlyphInfo;
            TElOTFGlyphInfo TempGlyphInfo2;
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            ushort wordFromByteArrayBE = 0;
            ushort wordFromByteArrayBE2 = 0;

            for (var i = 0; i < GlyphList.Count; i++)
            {
                TempGlyphInfo = GlyphList[i] as TElOTFGlyphInfo;
                if (TempGlyphInfo.UCS > 0 && TempGlyphInfo.GID == 0)
                {
                    TempGlyphInfo.GID = local_ttf_file.GetGlyphId(TempGlyphInfo.UCS);
                }
                if (TempGlyphInfo.AdvanceWidth == 0)
                {
                    TempGlyphInfo.AdvanceWidth = local_ttf_file.GetAdvanceWidth(TempGlyphInfo.GID);
                    TempGlyphInfo.LSB = local_ttf_file.GetLeftSideBearing(TempGlyphInfo.GID);
                }
                TempGlyphInfo.Data = local_ttf_file.GetRawGlyphData(FontStream, TempGlyphInfo.GID);
                if ((TempGlyphInfo.Data != null ? TempGlyphInfo.Data.Length : 0) > 0)
                {
                    num4 = __Global.GetGlyphHeaderFromByteArray(TempGlyphInfo.Data, 0, ref ElOTFGlyphHeader);
                    // A negative contour count marks a composite glyph, whose body is a chain of
                    // component records after the header.
                    if (ElOTFGlyphHeader.NumberOfContours < 0)
                    {
                        TempGlyphInfo.CompoundGlyph = true;
                        // Repeats while flag 32 says another component follows.
                        do
                        {
                            // Each component record begins with a flags word and a glyph index
                            // word.
                            wordFromByteArrayBE = SBBufferUtils.__Global.GetWordFromByteArrayBE(TempGlyphInfo.Data, num4);
                            num4 += 2;
                            wordFromByteArrayBE2 = SBBufferUtils.__Global.GetWordFromByteArrayBE(TempGlyphInfo.Data, num4);
                            num3 = -1;
                            num2 = GlyphList.Count - 1;
                            num = 0;
                            if (num <= num2)
                            {
                                num2++;
                                do
                                {
                                    // The first list entry with that GID is reused, so a component
                                    // shared by several glyphs is stored once.
                                    if ((GlyphList[num] as TElOTFGlyphInfo).GID == wordFromByteArrayBE2)
                                    {
                                        num3 = num;
                                        break;
                                    }
                                    num++;
                                }
                                while (num != num2);
                            }
                            if (num3 < 0)
                            {
                                // New component entries carry only a GID; their metrics and data
                                // are filled when the outer loop reaches them.
                                TempGlyphInfo2 = new TElOTFGlyphInfo(0);
                                TempGlyphInfo2.GID = wordFromByteArrayBE2;
                                num3 = GlyphList.Add(TempGlyphInfo2);
                            }
                            // The rewrite changes only this copy of the bytes, which
                            // WriteGlyfTable later emits; the source stream is untouched.
                            SBBufferUtils.__Global.WriteWordToByteArrayBE((ushort)num3, TempGlyphInfo.Data, num4);
                            num4 += 2;
                            // Skips the arguments: flag 1 means two words, otherwise two bytes.
                            // Then any transform is skipped: a single scale (flag 8) is 2 bytes,
                            // separate x and y scales (flag 64) 4, and a 2x2 matrix (flag 128) 8.
                            if ((wordFromByteArrayBE & 1) > 0)
                            {
                                num4 += 4;
                            }
                            else
                            {
                                num4 += 2;
                            }
                            if ((wordFromByteArrayBE & 8) > 0)
                            {
                                num4 += 2;
                            }
                            else if ((wordFromByteArrayBE & 64) > 0)
                            {
                                num4 += 4;
                            }
                            else if ((wordFromByteArrayBE & 128) > 0)
                            {
                                num4 += 8;
                            }
                        }
                        while ((wordFromByteArrayBE & 32) != 0);
                    }
                }
            }
        }

		/// <summary>
		/// Builds a PDF Type0 font with Identity-H encoding and a CIDFontType2 descendant,
		/// embedding either the whole font or a subset. In subset mode CIDs are each glyph's NewCID
		/// and map to list indexes; otherwise CIDs are code points 1 to 65535 mapped through the
		/// cmap to original glyph IDs. On success the composite and CID fonts go to FontList and
		/// the system info and descriptor to FontObjectList.
		/// </summary>
		public void CreateTrueTypeFont(Stream FontStream, ArrayList FontList, ArrayList FontObjectList, string ResourceName, int UniqueId, ArrayList GlyphList, bool SubsetFont)
		{
			SubsetTagSource tagSource = default(SubsetTagSource);
			TElOTFFileInfoInternal ElOTFFileInfoInternal = this;
			tagSource.UniqueId = UniqueId;
			byte[] Source = null;
			// Must run before subsetting: it fills GIDs, metrics and glyph data and adds composite
			// components, all of which WriteFontSubset relies on.
			ElOTFFileInfoInternal.LoadAndExpandGlyphs(FontStream, GlyphList);
			byte[] array;
			if (!SubsetFont)
			{
				array = SBStreams.__Global.StreamReadAll(FontStream);
			}
			else
			{
				MemoryStream memoryStream = new MemoryStream();
				try
				{
					// Passing false writes no cmap table; glyph lookup in the PDF goes through the
					// CIDToGIDMap built below.
					ElOTFFileInfoInternal.WriteFontSubset(FontStream, memoryStream, GlyphList, false);
					array = SBStreams.__Global.StreamReadAll(memoryStream);
				}
				finally
				{
				    object TempObj = memoryStream;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					memoryStream = (MemoryStream)TempObj;
				}
			}
			TElPDFCompositeFont ElPDFCompositeFont = new TElPDFCompositeFont();
			TElPDFCIDFont ElPDFCIDFont = new TElPDFCIDFont();
			TElPDFCIDSystemInfo ElPDFCIDSystemInfo = new TElPDFCIDSystemInfo();
			TElPDFCIDFontDescriptor ElPDFCIDFontDescriptor = new TElPDFCIDFontDescriptor();
			try
			{
				// PDF descriptor flag 32 marks the font nonsymbolic; 64 (italic) and 1 (fixed
				// pitch) are added below.
				ElPDFCIDFontDescriptor.Flags = 32;
				ElPDFCIDFontDescriptor.MissingWidth = ElOTFFileInfoInternal.ToNaturalUnits((short)FMissingWidth);
				if (ElPDFCIDFontDescriptor.MissingWidth == 0)
				{
					// A zero width falls back to 600.
					ElPDFCIDFontDescriptor.MissingWidth = 600;
				}
				if (SubsetFont)
				{
					// Subset fonts are named with the tag from CreateSubsetTagPrefix in front of
					// the PostScript name.
					ElPDFCIDFontDescriptor.FontName = CreateSubsetTagPrefix(ref tagSource) + FPostscriptName;
				}
				else
				{
					ElPDFCIDFontDescriptor.FontName = FPostscriptName;
				}
				ElPDFCIDFontDescriptor.FontFamily = FFamilyName;
				// fsSelection bit 32 chooses the larger of two fixed StemV values; neither is
				// measured from the glyphs.
				if ((FOS2Table.fsSelection & 32) != 0)
				{
					ElPDFCIDFontDescriptor.StemV = 120;
				}
				else
				{
					ElPDFCIDFontDescriptor.StemV = 70;
				}
				// fsSelection bit 128 selects the typographic ascender and descender. Otherwise
				// the Windows metrics are used, whose descent is stored positive and is negated
				// here.
				if ((FOS2Table.fsSelection & 128) > 0)
				{
					ElPDFCIDFontDescriptor.Ascent = ElOTFFileInfoInternal.ToNaturalUnits(FOS2Table.sTypoAscender);
					ElPDFCIDFontDescriptor.Descent = ElOTFFileInfoInternal.ToNaturalUnits(FOS2Table.sTypoDescender);
				}
				else
				{
					ElPDFCIDFontDescriptor.Ascent = ElOTFFileInfoInternal.ToNaturalUnits((short)FOS2Table.usWinAscent);
					ElPDFCIDFontDescriptor.Descent = -ElOTFFileInfoInternal.ToNaturalUnits((short)FOS2Table.usWinDescent);
				}
				ElPDFCIDFontDescriptor.Leading = ElOTFFileInfoInternal.ToNaturalUnits(FOS2Table.sTypoLineGap);
				if (FOS2Table.Version >= 2)
				{
					ElPDFCIDFontDescriptor.CapHeight = ElOTFFileInfoInternal.ToNaturalUnits(FOS2Table.sCapHeight);
				}
				else
				{
					ElPDFCIDFontDescriptor.CapHeight = ElPDFCIDFontDescriptor.Ascent;
				}
				// ItalicAngle is 16.16 fixed point, so -786432 becomes -12.0 degrees.
				ElPDFCIDFontDescriptor.ItalicAngle = (double)FPostTable.ItalicAngle / 65536.0;
				if (FPostTable.ItalicAngle != 0)
				{
					ElPDFCIDFontDescriptor.Flags |= 64;
				}
				if (FPostTable.IsFixedPitch != 0u)
				{
					ElPDFCIDFontDescriptor.Flags |= 1;
				}
				ElPDFCIDFontDescriptor.FontBBoxX1 = ElOTFFileInfoInternal.ToNaturalUnits(FHeadTable.XMin);
				ElPDFCIDFontDescriptor.FontBBoxY1 = ElOTFFileInfoInternal.ToNaturalUnits(FHeadTable.YMin);
				ElPDFCIDFontDescriptor.FontBBoxX2 = ElOTFFileInfoInternal.ToNaturalUnits(FHeadTable.XMax);
				ElPDFCIDFontDescriptor.FontBBoxY2 = ElOTFFileInfoInternal.ToNaturalUnits(FHeadTable.YMax);
				ElPDFCIDFontDescriptor.FontFile2 = array;
				// CIDToGIDMap holds two bytes per CID for all 65536 CIDs, with a big-endian glyph
				// ID at offset CID*2. Entries left zero map to glyph 0.
				SBUtils.__Global.SetLength(ref Source, 131072);
				int num2;
				if (SubsetFont)
				{
					num2 = GlyphList.Count - 1;
					int num = 0;
					if (num <= num2)
					{
						num2++;
						do
						{
							TElOTFGlyphInfo ElOTFGlyphInfo = GlyphList[num] as TElOTFGlyphInfo;
							// The glyph's new ID is its list index num, which WriteFontSubset also
							// uses. For example, NewCID 65 at index 3 stores bytes 0 and 3 at
							// offsets 130 and 131.
							if (ElOTFGlyphInfo.NewCID > 0 && ElOTFGlyphInfo.NewCID <= 65535)
							{
								ElPDFCIDFont.Widths.Add(ElOTFGlyphInfo.NewCID, ElOTFFileInfoInternal.ToNaturalUnits((short)ElOTFGlyphInfo.AdvanceWidth));
								Source[ElOTFGlyphInfo.NewCID * 2] = (byte)(num >> 8);
								Source[ElOTFGlyphInfo.NewCID * 2 + 1] = (byte)(num & 255);
							}
							num++;
						}
						while (num != num2);
					}
				}
				else
				{
					// Without subsetting, every code point up to 65535 that has a glyph gets a
					// width and a map entry, so the CID equals the code point.
					num2 = 65535;
					int num = 1;
					if (num <= num2)
					{
						num2++;
						do
						{
							int num3 = ElOTFFileInfoInternal.GetGlyphId(num);
							if (num3 > 0)
							{
								ElPDFCIDFont.Widths.Add(num, ElOTFFileInfoInternal.ToNaturalUnits((short)ElOTFFileInfoInternal.GetAdvanceWidth(num3)));
								Source[num * 2] = (byte)(num3 >> 8);
								Source[num * 2 + 1] = (byte)(num3 & 255);
							}
							num++;
						}
						while (num != num2);
					}
				}
				ElPDFCIDFont.CIDToGIDMapData = Source;
				ElPDFCIDFont.DefaultWidth = ElPDFCIDFontDescriptor.MissingWidth;
				ElPDFCompositeFont.BaseFont = ElPDFCIDFontDescriptor.FontName;
				ElPDFCompositeFont.Encoding = "Identity-H";
				ElPDFCompositeFont.ResourceName = ResourceName;
				string text;
				if (SubsetFont)
				{
					text = "Adobe-Identity-UCS";
				}
				else
				{
					text = ElPDFCIDFontDescriptor.FontName + "-Map-Name";
				}
				// The ToUnicode CMap maps every two-byte code from 0000 to FFFF to the same
				// Unicode value, so text extraction reads CIDs as code points.
				ElPDFCompositeFont.ToUnicode = SBUtils.__Global.BytesOfString("/CIDInit /ProcSet findresource begin\r\n12 dict begin\r\nbegincmap\r\n/CIDSystemInfo 3 dict dup begin\r\n/Registry (Adobe) def\r\n/Ordering (UCS) def\r\n/Supplement 0 def\r\nend def\r\n/CMapName /" + text + " def\r\n/CMapVersion 1 def\r\n/CMapType 0 def\r\n/WMode 0 def\r\n1 begincodespacerange\r\n<0000> <FFFF>\r\nendcodespacerange\r\n1 beginbfrange\r\n<0000> <FFFF> <0000>\r\nendbfrange\r\nendcmap\r\nCMapName currentdict /CMap defineresource pop\r\nend\r\nend\r\n%%EndResource\r\n%%EOF");
				ElPDFCompositeFont.DescendantFonts = ElPDFCIDFont;
				ElPDFCIDSystemInfo.Registry = "Adobe";
				ElPDFCIDSystemInfo.Ordering = "Identity";
				ElPDFCIDFont.Subtype = "CIDFontType2";
				ElPDFCIDFont.BaseFont = ElPDFCIDFontDescriptor.FontName;
				ElPDFCIDFont.CIDSystemInfo = ElPDFCIDSystemInfo;
				ElPDFCIDFont.FontDescriptor = ElPDFCIDFontDescriptor;
			}
			catch (Exception)
			{
			    object TempObj2 = ElPDFCompositeFont;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				ElPDFCompositeFont = (TElPDFCompositeFont)TempObj2;
				TempObj2 = ElPDFCIDFont;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				ElPDFCIDFont = (TElPDFCIDFont)TempObj2;
				TempObj2 = ElPDFCIDSystemInfo;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				ElPDFCIDSystemInfo = (TElPDFCIDSystemInfo)TempObj2;
				TempObj2 = ElPDFCIDFontDescriptor;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				ElPDFCIDFontDescriptor = (TElPDFCIDFontDescriptor)TempObj2;
				throw;
			}
			FontList.Add(ElPDFCompositeFont);
			FontList.Add(ElPDFCIDFont);
			FontObjectList.Add(ElPDFCIDSystemInfo);
			FontObjectList.Add(ElPDFCIDFontDescriptor);
		}

		public string Filename
		{
			get { return FFilename; }
		}

		public int MissingWidth
		{
			get { return FMissingWidth; }
		}

		public string PostscriptName
		{
			get { return FPostscriptName; }
		}

		public string FamilyName
		{
			get { return FFamilyName; }
		}

		public string FullFontName
		{
			get { return FFullFontName; }
		}

		/// <summary>
		/// Sums the buffer as big-endian 32-bit words: byte i is shifted by (3 - i mod 4) * 8, so
		/// bytes 00 01 00 02 add 65538. Overflow wraps. A size that is not a multiple of four acts
		/// as if zero-padded, so padded and unpadded lengths give the same sum when the padding is
		/// zero. The context is not read.
		/// </summary>
		internal static uint CalculateChecksum(ref SubsetContext context, byte[] Buf, int Size)
		{
			uint result = 0u;
			int num = 0;
			int num2 = Size - 1;
			num = 0;
			if (num <= num2)
			{
				num2++;
				do
				{
					result = result + ((uint)Buf[num] << (3 - (num & 3)) * 8);
					num++;
				}
				while (num != num2);
			}
			return result;
		}

		/// <summary>
		/// Zeroes Buf from Size up to AlignedSize - 1, so the written padding and the checksums see
		/// zeros; nothing happens when Size is not below AlignedSize. Throws EElOutOfBoundsError
		/// when Size is negative or AlignedSize exceeds the buffer.
		/// </summary>
		internal static void PadBuffer(ref SubsetContext context, byte[] Buf, int Size, int AlignedSize)
		{
			if (Size < 0 || AlignedSize > (Buf != null ? Buf.Length : 0))
			{
				throw new EElOutOfBoundsError(0, "Array index %d is out of bounds [0, %d]", AlignedSize - 1, (Buf != null ? Buf.Length : 0) - 1);
			}
			int num = AlignedSize - 1;
			int num2 = Size;
			if (num2 <= num)
			{
				num++;
				do
				{
					Buf[num2] = 0;
					num2++;
				}
				while (num2 != num);
			}
		}

		/// <summary>
		/// Writes one long metric per glyph in list order, from the widths and bearings filled by
		/// the metric loaders, and returns the byte count. No trailing bearing array is written,
		/// matching NumOfLongHorMetrics set to the glyph count.
		/// </summary>
		internal static int BuildHmtxTable(ref SubsetContext context, byte[] Buf)
		{
			TElOTFGlyphInfo TempGlyphInfo;
			int i;
			int num = 0;
			int num2 = context.GlyphList.Count - 1;
			i = 0;
			if (i <= num2)
			{
				num2++;
				do
				{
					TempGlyphInfo = (context.GlyphList[i] as TElOTFGlyphInfo);
					TElOTFLongHorMetric TempHmtxEntry = default(TElOTFLongHorMetric);
					TempHmtxEntry.AdvanceWidth = (ushort)TempGlyphInfo.AdvanceWidth;
					TempHmtxEntry.LSB = (short)TempGlyphInfo.LSB;
					num = __Global.WriteLongHorMetricToByteArray(TempHmtxEntry, Buf, num);
					i++;
				}
				while (i != num2);
			}
			return num;
		}

		/// <summary>
		/// Writes a cmap with one platform 3, encoding 1 record pointing at a format 4 subtable,
		/// and returns the total length. Each glyph with a positive NewCID gets a one-code segment,
		/// in list order, whose delta maps it to its list index: NewCID 65 at index 3 gets delta 3
		/// - 65 = -62.
		/// </summary>
		internal static int BuildCmapTable(ref SubsetContext context, byte[] Buf)
		{
			TElOTFCmapHeader CmapHeader = default(TElOTFCmapHeader);
			TElOTFCmapEncodingRecord CmapEncodingRecord = default(TElOTFCmapEncodingRecord);
			TElOTFCmapSubtableFormat4 Format4 = default(TElOTFCmapSubtableFormat4);
			TElOTFGlyphInfo TempGlyphInfo;
			int num = 0;
			int num3 = 0;
			CmapHeader.Version = 0;
			CmapHeader.NumTables = 1;
			int num4 = __Global.WriteCmapHeaderToByteArray(CmapHeader, Buf, 0);
			CmapEncodingRecord.PlatformID = 3;
			CmapEncodingRecord.EncodingID = 1;
			// The subtable follows the header and this one 8-byte encoding record.
			CmapEncodingRecord.SubtableOffset = (uint)(num4 + 8);
			num4 = __Global.WriteCmapEncodingRecordToByteArray(CmapEncodingRecord, Buf, num4);
			SBBufferUtils.__Global.WriteWordToByteArrayBE(4, Buf, num4);
			num4 += 2;
			// One extra slot for the closing segment.
			SBUtils.__Global.SetLength(ref Format4.StartCodes, context.GlyphList.Count + 1);
			SBUtils.__Global.SetLength(ref Format4.EndCodes, context.GlyphList.Count + 1);
			SBUtils.__Global.SetLength(ref Format4.IdDeltas, context.GlyphList.Count + 1);
			SBUtils.__Global.SetLength(ref Format4.IdRangeOffsets, context.GlyphList.Count + 1);
			num3 = 0;
			int num5 = context.GlyphList.Count - 1;
			num = 0;
			if (num <= num5)
			{
				num5++;
				do
				{
					TempGlyphInfo = (context.GlyphList[num] as TElOTFGlyphInfo);
					// Format 4 codes are 16-bit, so larger CIDs cannot be stored.
					if (TempGlyphInfo.NewCID > 65535)
					{
						throw new EElOTFError("non-BMP Unicode character");
					}
					if (TempGlyphInfo.NewCID > 0)
					{
						Format4.StartCodes[num3] = (ushort)TempGlyphInfo.NewCID;
						Format4.EndCodes[num3] = (ushort)TempGlyphInfo.NewCID;
						Format4.IdDeltas[num3] = (short)(num - TempGlyphInfo.NewCID);
						num3++;
					}
					num++;
				}
				while (num != num5);
			}
			// Closing segment for code 65535 with delta 1, which maps that code to glyph 0 modulo
			// 65536.
			Format4.StartCodes[num3] = 65535;
			Format4.EndCodes[num3] = 65535;
			Format4.IdDeltas[num3] = 1;
			num3++;
			Format4.SubtableLength = (ushort)(4 + 8 * num3);
			Format4.Language = 0;
			Format4.SegCountX2 = (ushort)(num3 * 2);
			// With 5 segments the highest power of two is 4, giving SearchRange 8, EntrySelector 2
			// and RangeShift 10 - 8 = 2.
			num = (int)__Global.HighestPowerOf2(num3);
			Format4.SearchRange = (ushort)(2 * num);
			Format4.EntrySelector = (ushort)__Global.IntLog2(num);
			Format4.RangeShift = (ushort)(num3 * 2 - (int)Format4.SearchRange);
			// IdRangeOffsets stay zero, so every segment maps by delta alone.
			num4 = __Global.WriteCmapSubtableFormat4ToByteArray(Format4, Buf, num4);
			return num4;
		}

		/// <summary>
		/// Sums each glyph's aligned size and aligns the total. WriteGlyfTable uses the same
		/// per-glyph sizes, so this predicts the glyf length used to pick the loca format and size
		/// the buffer before any bytes are written.
		/// </summary>
		internal static int ComputeGlyphDataLength(ref SubsetContext context)
		{
			TElOTFGlyphInfo TempGlyphInfo;
			int i;
			int num = 0;
			int num2 = context.GlyphList.Count - 1;
			i = 0;
			if (i <= num2)
			{
				num2++;
				do
				{
					TempGlyphInfo = (context.GlyphList[i] as TElOTFGlyphInfo);
					num += GetAlignedGlyphSize(ref context, (TempGlyphInfo.Data != null ? TempGlyphInfo.Data.Length : 0));
					i++;
				}
				while (i != num2);
			}
			num = GetAlignedTableSize(ref context, num);
			return num;
		}

		/// <summary>
		/// Copies each glyph's bytes into Buf at successive aligned offsets, zero-fills each gap
		/// and records each start offset in NewLocations, with the final slot holding the end
		/// offset. A glyph with no data gets equal consecutive offsets. Returns the total length.
		/// </summary>
		internal static int WriteGlyfTable(ref SubsetContext context, byte[] Buf, int[] NewLocations)
		{
			TElOTFGlyphInfo TempGlyphInfo;
			int i;
			int num = 0;
			int num3 = 0;
			int num4 = 0;
			int num5 = context.GlyphList.Count - 1;
			i = 0;
			if (i <= num5)
			{
				num5++;
				do
				{
					NewLocations[i] = num;
					TempGlyphInfo = (context.GlyphList[i] as TElOTFGlyphInfo);
					num3 = (TempGlyphInfo.Data != null ? TempGlyphInfo.Data.Length : 0);
					num4 = GetAlignedGlyphSize(ref context, num3);
					SBBufferUtils.__Global.SBMove(TempGlyphInfo.Data, 0, Buf, num, num3);
					PadBuffer(ref context, Buf, num + num3, num + num4);
					num += num4;
					i++;
				}
				while (i != num5);
			}
			NewLocations[context.GlyphList.Count] = num;
			return num;
		}

		/// <summary>
		/// Copies one source table unchanged into DestStream, appends its directory record and
		/// returns its checksum; returns 0 and writes nothing when the tag is absent. Buf may be
		/// replaced by a larger array, and the caller sees that because the context is passed by
		/// reference.
		/// </summary>
		internal static uint CopySourceTable(ref SubsetContext context, uint Tag)
		{
			uint result;
			int TableEntryIndex = context.Owner.GetTableEntryIndex(Tag);
			if (TableEntryIndex < 0)
			{
				result = 0u;
				return result;
			}
			context.NewTableEntry.Tag = Tag;
			context.NewTableEntry.Offset = (uint)context.DestStream.Position;
			context.NewTableEntry.TableLength = context.Owner.FTableEntries[TableEntryIndex].TableLength;
			int num = GetAlignedTableSize(ref context, (int)context.NewTableEntry.TableLength);
			if ((context.Buf != null ? context.Buf.Length : 0) < num)
			{
				SBUtils.__Global.SetLength(ref context.Buf, num);
			}
			// Moves the source stream position; the table's own offset and length come from the
			// loaded records reached through Owner.
			SBStreams.__Global.StreamSetPosition(context.FontStream, (long)((ulong)context.Owner.FTableEntries[TableEntryIndex].Offset));
			SBStreams.__Global.StreamRead(context.FontStream, context.Buf, 0, (int)context.NewTableEntry.TableLength);
			PadBuffer(ref context, context.Buf, (int)context.NewTableEntry.TableLength, num);
			SBStreams.__Global.StreamWrite(context.DestStream, context.Buf, 0, num);
			result = CalculateChecksum(ref context, context.Buf, (int)context.NewTableEntry.TableLength);
			context.NewTableEntry.Checksum = result;
			context.HeaderPos = __Global.WriteTableRecordToByteArray(context.NewTableEntry, context.HeaderBuf, context.HeaderPos);
			return result;
		}

		/// <summary>
		/// Writes UniqueId as three base-26 letters, most significant first, between SBX and a plus
		/// sign: 28 gives digits 0, 1, 2, so SBXABC+. Only the low three digits are used, so ids
		/// 17576 apart share a prefix.
		/// </summary>
		internal static string CreateSubsetTagPrefix(ref SubsetTagSource tagSource)
		{
			char c = (char)(tagSource.UniqueId / 676 % 26 + 65);
			char c2 = (char)(tagSource.UniqueId / 26 % 26 + 65);
			char c3 = (char)(tagSource.UniqueId % 26 + 65);
			string result = string.Concat(new object[]
			{
				"SBX",
				new string(c, 1),
				new string(c2, 1),
				new string(c3, 1),
				"+"
			});
			return result;
		}

		/// <summary>
		/// State shared by WriteFontSubset and its static helpers. Being a struct passed by
		/// reference, it lets changes a helper makes to HeaderPos, Buf and NewTableEntry reach the
		/// caller; a copy would lose them.
		/// </summary>
		internal struct SubsetContext
		{
			public ArrayList GlyphList;

			/// <summary>
			/// Lets the static helpers read the loaded table records.
			/// </summary>
			public TElOTFFileInfoInternal Owner;

			/// <summary>
			/// Scratch record reused for each emitted table.
			/// </summary>
			public TElOTFTableRecord NewTableEntry;

			public Stream DestStream;

			/// <summary>
			/// Scratch buffer holding one table at a time.
			/// </summary>
			public byte[] Buf;

			public Stream FontStream;

			/// <summary>
			/// Next write offset in HeaderBuf.
			/// </summary>
			public int HeaderPos;

			public byte[] HeaderBuf;
		}

		/// <summary>
		/// Carries the id from which the subset name prefix is derived.
		/// </summary>
		internal struct SubsetTagSource
		{
			public int UniqueId;
		}
	}
}
