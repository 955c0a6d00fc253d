/*
 * Maps the fixed-size records at the head of a Windows PE image (signature, COFF file header,
 * 32-bit optional header with its 16 data directories, and 40-byte section headers) to structs
 * that decode from and encode to little-endian bytes at fixed offsets, using BitConverter's host
 * byte order. Stream-level records (TImageNtHeaders, TImageSectionHeader) read or write their
 * whole layout and hand byte-array slices to the nested records' Load and Save. Each struct's Size
 * constant is the byte length its Load reads, and the outer sizes are sums of the inner ones.
 * Loading mutates the struct in place, so callers must call Load on the variable they keep, not on
 * a copy.
 */
using System;
using SBUtils;

namespace SBPGPSFX
{
    /// <summary>
    /// The 20-byte COFF file header; fields sit back to back with no padding, so each offset is the
    /// running sum of the preceding field widths.
    /// </summary>
    internal struct TImageFileHeader
    {
        public ushort Machine;
        public ushort NumberOfSections;
        public uint TimeDateStamp;
        public uint PointerToSymbolTable;
        public uint NumberOfSymbols;
        public ushort SizeOfOptionalHeader;
        public ushort Characteristics;

        public TImageFileHeader()
        {
            Machine = default;
            NumberOfSections = default;
            TimeDateStamp = default;
            PointerToSymbolTable = default;
            NumberOfSymbols = default;
            SizeOfOptionalHeader = default;
            Characteristics = default;
        }

        /// <summary>
        /// Reads bytes StartIndex through StartIndex+19; BitConverter throws if Buffer holds fewer
        /// than 20 bytes from StartIndex, leaving the fields read so far already assigned.
        /// </summary>
        public void Load(byte[] Buffer, int StartIndex)
        {
            Machine = BitConverter.ToUInt16(Buffer, StartIndex);
            NumberOfSections = BitConverter.ToUInt16(Buffer, StartIndex + 2);
            TimeDateStamp = BitConverter.ToUInt32(Buffer, StartIndex + 4);
            PointerToSymbolTable = BitConverter.ToUInt32(Buffer, StartIndex + 8);
            NumberOfSymbols = BitConverter.ToUInt32(Buffer, StartIndex + 12);
            SizeOfOptionalHeader = BitConverter.ToUInt16(Buffer, StartIndex + 16);
            Characteristics = BitConverter.ToUInt16(Buffer, StartIndex + 18);
        }

        /// <summary>
        /// Mirrors Load offset for offset; each copy length matches the width of the field's
        /// GetBytes result (2 for ushort, 4 for uint), so a Load after a Save returns the same
        /// values.
        /// </summary>
        public void Save(byte[] Buffer, int StartIndex)
        {
            byte[] TempBuf = null;
            try
            {
                TempBuf = (BitConverter.GetBytes(Machine));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex, 2);
                TempBuf = (BitConverter.GetBytes(NumberOfSections));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 2, 2);
                TempBuf = (BitConverter.GetBytes(TimeDateStamp));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 4, 4);
                TempBuf = (BitConverter.GetBytes(PointerToSymbolTable));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 8, 4);
                TempBuf = (BitConverter.GetBytes(NumberOfSymbols));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 12, 4);
                TempBuf = (BitConverter.GetBytes(SizeOfOptionalHeader));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 16, 2);
                TempBuf = (BitConverter.GetBytes(Characteristics));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 18, 2);
            }
            finally
            {
                TempBuf = null;
            }
        }

        public const int Size = 20;
    }

    /// <summary>
    /// One address/size pair of the optional header's directory table, 8 bytes long.
    /// </summary>
    internal struct TImageDataDirectory
    {
        public uint VirtualAddress;
        public uint TableSize;

        public TImageDataDirectory()
        {
            VirtualAddress = default;
            TableSize = default;
        }

        public void Load(byte[] Buffer, int StartIndex)
        {
            VirtualAddress = BitConverter.ToUInt32(Buffer, StartIndex);
            TableSize = BitConverter.ToUInt32(Buffer, StartIndex + 4);
        }

        public void Save(byte[] Buffer, int StartIndex)
        {
            byte[] TempBuf = null;
            try
            {
                TempBuf = (BitConverter.GetBytes(VirtualAddress));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex, 4);
                TempBuf = (BitConverter.GetBytes(TableSize));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex + 4, 4);
            }
            finally
            {
                TempBuf = null;
            }
        }

        public const int Size = 8;
    }

    internal partial struct TImageOptionalHeader
    {
        public ushort Magic;
        public byte MajorLinkerVersion;
        public byte MinorLinkerVersion;
        public uint SizeOfCode;
        public uint SizeOfInitializedData;
        public uint SizeOfUninitializedData;
        public uint AddressOfEntryPoint;
        public uint BaseOfCode;
        public uint BaseOfData;
        public uint ImageBase;
        public uint SectionAlignment;
        public uint FileAlignment;
        public ushort MajorOperatingSystemVersion;
        public ushort MinorOperatingSystemVersion;
        public ushort MajorImageVersion;
        public ushort MinorImageVersion;
        public ushort MajorSubsystemVersion;
        public ushort MinorSubsystemVersion;
        public uint Win32VersionValue;
        public uint SizeOfImage;
        public uint SizeOfHeaders;
        public uint CheckSum;
        public ushort Subsystem;
        public ushort DllCharacteristics;
        public uint SizeOfStackReserve;
        public uint SizeOfStackCommit;
        public uint SizeOfHeapReserve;
        public uint SizeOfHeapCommit;
        public uint LoaderFlags;
        public uint NumberOfRvaAndSizes;
        /// <summary>
        /// Reference-type field, so copying the struct shares this array and a Load through either
        /// copy changes both.
        /// </summary>
        public TImageDataDirectory[] DataDirectory;

        /// <summary>
        /// Only this constructor allocates DataDirectory; a default(TImageOptionalHeader) value
        /// leaves it null, and Load then throws NullReferenceException at the first directory.
        /// </summary>
        public TImageOptionalHeader()
        {
            DataDirectory = new TImageDataDirectory[16];
            Magic = default;
            MajorLinkerVersion = default;
            MinorLinkerVersion = default;
            SizeOfCode = default;
            SizeOfInitializedData = default;
            SizeOfUninitializedData = default;
            AddressOfEntryPoint = default;
            BaseOfCode = default;
            BaseOfData = default;
            ImageBase = default;
            SectionAlignment = default;
            FileAlignment = default;
            MajorOperatingSystemVersion = default;
            MinorOperatingSystemVersion = default;
            MajorImageVersion = default;
            MinorImageVersion = default;
            MajorSubsystemVersion = default;
            MinorSubsystemVersion = default;
            Win32VersionValue = default;
            SizeOfImage = default;
            SizeOfHeaders = default;
            CheckSum = default;
            Subsystem = default;
            DllCharacteristics = default;
            SizeOfStackReserve = default;
            SizeOfStackCommit = default;
            SizeOfHeapReserve = default;
            SizeOfHeapCommit = default;
            LoaderFlags = default;
            NumberOfRvaAndSizes = default;
            DataDirectory = new TImageDataDirectory[16];
            int i;
            // Inclusive bound 15 is turned into an exclusive stop value 16, so the loop fills
            // indexes 0 through 15, each of the 16 slots.
            int Bound = 15;
            i = 0;
            if (i <= Bound)
            {
                Bound = Bound + 1;
                do
                {
                    DataDirectory[i] = new TImageDataDirectory();
                    i++;
                } while (i != Bound);
            }
        }

        /// <summary>
        /// Decodes the 96 fixed bytes and then all 16 directories, whatever NumberOfRvaAndSizes
        /// says; Buffer must hold 224 bytes from StartIndex.
        /// </summary>
        public void Load(byte[] Buffer, int StartIndex)
        {
            int i;
            Magic = BitConverter.ToUInt16(Buffer, StartIndex);
            // The two linker version fields are single bytes, which is why SizeOfCode starts at
            // offset 4 rather than 6.
            MajorLinkerVersion = (byte)(Buffer[StartIndex + 2]);
            MinorLinkerVersion = (byte)(Buffer[StartIndex + 3]);
            SizeOfCode = BitConverter.ToUInt32(Buffer, StartIndex + 4);
            SizeOfInitializedData = BitConverter.ToUInt32(Buffer, StartIndex + 8);
            SizeOfUninitializedData = BitConverter.ToUInt32(Buffer, StartIndex + 12);
            AddressOfEntryPoint = BitConverter.ToUInt32(Buffer, StartIndex + 16);
            BaseOfCode = BitConverter.ToUInt32(Buffer, StartIndex + 20);
            BaseOfData = BitConverter.ToUInt32(Buffer, StartIndex + 24);
            ImageBase = BitConverter.ToUInt32(Buffer, StartIndex + 28);
            SectionAlignment = BitConverter.ToUInt32(Buffer, StartIndex + 32);
            FileAlignment = BitConverter.ToUInt32(Buffer, StartIndex + 36);
            MajorOperatingSystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 40);
            MinorOperatingSystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 42);
            MajorImageVersion = BitConverter.ToUInt16(Buffer, StartIndex + 44);
            MinorImageVersion = BitConverter.ToUInt16(Buffer, StartIndex + 46);
            MajorSubsystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 48);
            MinorSubsystemVersion = BitConverter.ToUInt16(Buffer, StartIndex + 50);
            Win32VersionValue = BitConverter.ToUInt32(Buffer, StartIndex + 52);
            SizeOfImage = BitConverter.ToUInt32(Buffer, StartIndex + 56);
            SizeOfHeaders = BitConverter.ToUInt32(Buffer, StartIndex + 60);
            CheckSum = BitConverter.ToUInt32(Buffer, StartIndex + 64);
            Subsystem = BitConverter.ToUInt16(Buffer, StartIndex + 68);
            DllCharacteristics = BitConverter.ToUInt16(Buffer, StartIndex + 70);
            SizeOfStackReserve = BitConverter.ToUInt32(Buffer, StartIndex + 72);
            SizeOfStackCommit = BitConverter.ToUInt32(Buffer, StartIndex + 76);
            SizeOfHeapReserve = BitConverter.ToUInt32(Buffer, StartIndex + 80);
            SizeOfHeapCommit = BitConverter.ToUInt32(Buffer, StartIndex + 84);
            LoaderFlags = BitConverter.ToUInt32(Buffer, StartIndex + 88);
            NumberOfRvaAndSizes = BitConverter.ToUInt32(Buffer, StartIndex + 92);
            int Bound = 15;
            i = 0;
            if (i <= Bound)
            {
                Bound = Bound + 1;
                do
                {
                    // Loads each array element in place; for i = 2 the directory starts at
                    // StartIndex + 96 + 16 = StartIndex + 112, and the last one (i = 15) ends at
                    // StartIndex + 223.
                    DataDirectory[i].Load(Buffer, StartIndex + 96 + (i * TImageDataDirectory.Size));
                    i++;
                } while (i != Bound);
            }
        }

        /// <summary>
        /// 224 = 96 bytes of scalar fields + 16 directories × 8 bytes.
        /// </summary>
        public const int Size = 224;
    }

    /// <summary>
    /// Signature followed by the file header and optional header, laid out contiguously as 4 + 20 +
    /// 224 bytes.
    /// </summary>
    internal struct TImageNtHeaders
    {
        public uint Signature;
        public TImageFileHeader FileHeader;
        public TImageOptionalHeader OptionalHeader;

        public TImageNtHeaders()
        {
            FileHeader = new TImageFileHeader();
            OptionalHeader = new TImageOptionalHeader();
            Signature = default;
            FileHeader = new TImageFileHeader();
            OptionalHeader = new TImageOptionalHeader();
        }

        /// <summary>
        /// Reads the whole 248-byte record from the stream's current position in one Read call and
        /// decodes it from that buffer, leaving the position just past the record when all bytes
        /// arrive.
        /// </summary>
        public void Load(System.IO.Stream Stream)
        {
            byte[] TempBuf = null;
            try
            {
                SBUtils.__Global.SetLength(ref TempBuf, Size);
                int BytesRead = Stream.Read(TempBuf, 0, Size);
                Signature = BitConverter.ToUInt32(TempBuf, 0);
                // FileHeader is a field of this struct, so Load mutates the stored header rather
                // than a temporary copy.
                FileHeader.Load(TempBuf, 4);
                // The optional header starts after the 4-byte signature and the 20-byte file
                // header, at offset 24.
                OptionalHeader.Load(TempBuf, 4 + SBPGPSFX.TImageFileHeader.Size);
            }
            finally
            {
                TempBuf = null;
            }
        }

        /// <summary>
        /// Writes the 4-byte signature first and then one 244-byte buffer holding both headers, so
        /// the output order matches the order Load expects.
        /// </summary>
        public void Save(System.IO.Stream Stream)
        {
            byte[] TempBuf = null;
            try
            {
                TempBuf = (BitConverter.GetBytes(Signature));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                // 20 + 224 = 244 bytes; the file header goes at offset 0 of this buffer and the
                // optional header at offset 20.
                SBUtils.__Global.SetLength(ref TempBuf, TImageFileHeader.Size + TImageOptionalHeader.Size);
                FileHeader.Save(TempBuf, 0);
                OptionalHeader.Save(TempBuf, TImageFileHeader.Size);
                Stream.Write(TempBuf, 0, TempBuf.Length);
            }
            finally
            {
                TempBuf = null;
            }
        }

        /// <summary>
        /// 248 = 4 (signature) + 20 + 224, the byte count Load reads in one call.
        /// </summary>
        public const int Size = 248;
    }

    /// <summary>
    /// The 4-byte field at offset 8 of a section header, held in its own struct with its own Load
    /// and Save.
    /// </summary>
    internal struct TImageSectionHeaderMisc
    {
        public uint VirtualSize;

        public TImageSectionHeaderMisc()
        {
            VirtualSize = default;
        }

        public void Load(byte[] Buffer, int StartIndex)
        {
            VirtualSize = BitConverter.ToUInt32(Buffer, StartIndex);
        }

        public void Save(byte[] Buffer, int StartIndex)
        {
            byte[] TempBuf = null;
            try
            {
                TempBuf = (BitConverter.GetBytes(VirtualSize));
                System.Buffer.BlockCopy(TempBuf, 0, Buffer, StartIndex, 4);
            }
            finally
            {
                TempBuf = null;
            }
        }

        public const int Size = 4;
    }

    /// <summary>
    /// The 40-byte section table entry; Load and Save both work on the stream's current position,
    /// so entries are read or written one after another in table order.
    /// </summary>
    internal struct TImageSectionHeader
    {
        /// <summary>
        /// Fixed 8-byte name stored as raw bytes; copies of the struct share this array.
        /// </summary>
        public byte[] Name;
        public TImageSectionHeaderMisc Misc;
        public uint VirtualAddress;
        public uint SizeOfRawData;
        public uint PointerToRawData;
        public uint PointerToRelocations;
        public uint PointerToLinenumbers;
        public ushort NumberOfRelocations;
        public ushort NumberOfLineNumbers;
        public uint Characteristics;

        public TImageSectionHeader()
        {
            // Name must exist with at least 8 bytes before Load, because Load copies into it
            // rather than allocating; a default(TImageSectionHeader) has a null Name.
            Name = new byte[8];
            Misc = new TImageSectionHeaderMisc();
            Name = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            Misc = new TImageSectionHeaderMisc();
            VirtualAddress = default;
            SizeOfRawData = default;
            PointerToRawData = default;
            PointerToRelocations = default;
            PointerToLinenumbers = default;
            NumberOfRelocations = default;
            NumberOfLineNumbers = default;
            Characteristics = default;
        }

        /// <summary>
        /// Pulls all 40 bytes in one Read and decodes fields from fixed offsets 0 to 36.
        /// </summary>
        public void Load(System.IO.Stream Stream)
        {
            byte[] TempBuf = null;
            try
            {
                SBUtils.__Global.SetLength(ref TempBuf, Size);
                int BytesRead = Stream.Read(TempBuf, 0, Size);
                // Copies into the existing Name array, so any other struct copy sharing that array
                // sees the new name too.
                System.Buffer.BlockCopy(TempBuf, 0, Name, 0, 8);
                Misc.Load(TempBuf, 8);
                VirtualAddress = BitConverter.ToUInt32(TempBuf, 12);
                SizeOfRawData = BitConverter.ToUInt32(TempBuf, 16);
                PointerToRawData = BitConverter.ToUInt32(TempBuf, 20);
                PointerToRelocations = BitConverter.ToUInt32(TempBuf, 24);
                PointerToLinenumbers = BitConverter.ToUInt32(TempBuf, 28);
                NumberOfRelocations = BitConverter.ToUInt16(TempBuf, 32);
                NumberOfLineNumbers = BitConverter.ToUInt16(TempBuf, 34);
                Characteristics = BitConverter.ToUInt32(TempBuf, 36);
            }
            finally
            {
                TempBuf = null;
            }
        }

        /// <summary>
        /// Writes the name and Misc together as a 12-byte block, then each remaining field directly
        /// to the stream.
        /// </summary>
        public void Save(System.IO.Stream Stream)
        {
            byte[] TempBuf = null;
            try
            {
                // 8 name bytes + 4 Misc bytes; Name.CopyTo throws if Name is longer than 8 bytes,
                // since the buffer has no room past offset 8.
                SBUtils.__Global.SetLength(ref TempBuf, 8 + TImageSectionHeaderMisc.Size);
                Name.CopyTo(TempBuf, 0);
                Misc.Save(TempBuf, 8);
                Stream.Write(TempBuf, 0, TempBuf.Length);
                // Field order here must stay the same as the offsets in Load: five 4-byte values,
                // two 2-byte counts and a 4-byte Characteristics add 28 bytes, for 12 + 28 = 40 in
                // all.
                TempBuf = (BitConverter.GetBytes(VirtualAddress));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(SizeOfRawData));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(PointerToRawData));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(PointerToRelocations));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(PointerToLinenumbers));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(NumberOfRelocations));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(NumberOfLineNumbers));
                Stream.Write(TempBuf, 0, TempBuf.Length);
                TempBuf = (BitConverter.GetBytes(Characteristics));
                Stream.Write(TempBuf, 0, TempBuf.Length);
            }
            finally
            {
                TempBuf = null;
            }
        }

        /// <summary>
        /// Equals the byte count Save writes and Load reads, so a caller can step through
        /// consecutive entries by this stride.
        /// </summary>
        public const int Size = 40;
    }
}
