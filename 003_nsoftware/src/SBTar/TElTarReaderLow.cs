/*
 * Reads a tar archive from a seekable stream. The constructor walks all headers once through
 * LoadLibrary and keeps each entry's raw header fields, data offset and size in FTarContent.
 * Entries can then be looked up by index and copied out. ReadNextItem parses one 512-byte header
 * and can skip the padded data that follows; LoadLibrary calls it until it reports an all-zero
 * block or a short read. GetItemInfo decodes an entry's name, size, time and link fields from
 * their text form, and ExtractToStream seeks back to the saved offset to copy the data.
 */
using System;
using System.IO;

using SBTypes;
using SBBaseClasses;
using SBUtils;

using SBDateUtils;

using SBStrUtils;

using SBBufferUtils;
using SBTarUtils;



namespace SBTar
{    
    [PopulateAsyncMethods(true)]
    public class TElTarReaderLow : TSBDisposableBase
    {
        /// <summary>
        /// A borrowed stream: it must support Seek and stay open while the reader is in use.
        /// Destroy drops the reference without closing it.
        /// </summary>
        protected Stream FTarStream;
        /// <summary>
        /// One entry per archive member, in stream order, each holding its raw header fields, the
        /// absolute offset of its data (FilePos) and its decoded size.
        /// </summary>
        protected TElTarEntryLow[] FTarContent;

        [System.Runtime.CompilerServices.IndexerName("Files")]
        public TElFileTarHeaderLow this[int Index]
        {
            get { return GetItemInfo(Index); }
        }

        public int FilesCount
        {
            get { return GetFilesCount(); }
        }

        protected int GetFilesCount()
        {
            return (FTarContent == null) ? 0 : FTarContent.Length;           
        }

        /// <summary>
        /// Returns the absolute position just past the 512-byte header, which is where the entry's
        /// data starts. It returns 0 when the first 257 bytes are all zero and -1 on a short read.
        /// On success with MoveToNext true, the stream is left after the data and its padding.
        /// </summary>
        protected long ReadNextItem(ref TElTarEntryLow Item, bool MoveToNext)
        {
            int ReadBytes;
            byte[] TempBuffer = null;
            byte[] TempBuffer2 = null;
            string TempString;
            
            long Result;
            long SeekCount;

            Result = -1;

            SBUtils.__Global.SetLength(ref TempBuffer2, 257);
            ReadBytes = FTarStream.Read(TempBuffer2, 0, 257);
            if (ReadBytes != 257)            
                return Result;

            __Global.ByteToBaseHeader(TempBuffer2, ref Item.Base);

            SBUtils.__Global.SetLength(ref TempBuffer, 257);
            SBBufferUtils.__Global.FillChar(TempBuffer, 257, 0, 0);
            if (SBBufferUtils.__Global.CompareMem(TempBuffer2, TempBuffer))
            {
                Result = 0;
                return Result;
            }

            SBUtils.__Global.SetLength(ref TempBuffer, 5);
            ReadBytes = FTarStream.Read(TempBuffer, 0, 5);
            if (ReadBytes != 5)            
                return Result;
            

            // The five bytes are only peeked: stepping back leaves the stream at offset 257, where
            // the UStar fields start if the magic matches.
            FTarStream.Seek(-5, SeekOrigin.Current);
            Item.HasUStar = false;
            // Upper-casing first makes the magic comparison case-insensitive.
            if (SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBUppercase(TempBuffer)) == "USTAR")
            {
                Item.HasUStar = true;
                SBUtils.__Global.SetLength(ref TempBuffer2, 88);
                ReadBytes = FTarStream.Read(TempBuffer2, 0, 88);
                if (ReadBytes != 88)
                    return Result;              
                
                __Global.ByteToUStarHeader(TempBuffer2, ref Item.UStar);
            }

            // The header totals 512 bytes either way: 257 + 255 without UStar, or 257 + 88 + 167
            // with it.
            SeekCount = 255;
            if (Item.HasUStar)
            {
                SeekCount -= 88;
            }
            // Seek returns the new absolute position, which the caller stores as this entry's
            // FilePos.
            Result = FTarStream.Seek(SeekCount, SeekOrigin.Current);

            SBUtils.__Global.SetLength(ref TempBuffer2, (Item.Base.Size == null) ? 0 : Item.Base.Size.Length);
            SBBufferUtils.__Global.SBMove(Item.Base.Size, 0, TempBuffer2, 0, (Item.Base.Size == null) ? 0 : Item.Base.Size.Length);
            TempString = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(TempBuffer2));
            // The size field is octal text, decoded here so the data can be skipped and later
            // extracted.
            Item.FileSize = SBTarUtils.__Global.Oct2Dec(TempString);
            
            
            SeekCount = 0;
            if (MoveToNext)
            {
                // Data is padded to whole 512-byte blocks. Example: 1000 bytes skips 1024, 512
                // skips 512, and 0 skips nothing.
                SeekCount = (Item.FileSize + 511) / 512 * 512;
            }
            FTarStream.Seek(SeekCount, SeekOrigin.Current);

            return Result;
        }

        public TElFileTarHeaderLow GetItemInfo(int FileIndex)
        {
            TElFileTarHeaderLow Result = new TElFileTarHeaderLow();
            // Only the upper bound is checked; a negative index fails on the array access instead.
            if (FileIndex >= ((FTarContent == null) ? 0 : FTarContent.Length))
            { 
                throw new EElTarErrorLow(string.Format("Out of TAR library index", FileIndex.ToString()));
            }

            TElBaseTarHeaderLow VBaseHeader;
            VBaseHeader = FTarContent[FileIndex].Base;

            Result.Name = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(VBaseHeader.Name)));
            Result.Size = SBTarUtils.__Global.Oct2Dec(
                SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(VBaseHeader.Size)))
                );
            // MTime holds Unix seconds as octal text.
            Result.MTime = (SBDateUtils.__Global.UnixTimeToDateTime(
                SBTarUtils.__Global.Oct2Dec(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(VBaseHeader.MTime))))));
            // Link is the raw first byte of the type field and is not decoded.
            Result.Link = VBaseHeader.Link[0];
            Result.LinkName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBBufferUtils.__Global.TrimTrailingZeros(VBaseHeader.LinkName)));
            return Result;
        }

        public TElTarReaderLow(Stream TarStream)
            : base()
        {
            FTarStream = TarStream;
            FTarContent = new TElTarEntryLow[0];
            LoadLibrary();
        }

        public override void Destroy()
        {
            // The stream is not closed here; its owner must dispose it.
            FTarStream = null;
            for (int I = 0; I <= ((FTarContent == null) ? 0 : FTarContent.Length) - 1; I++)
            {
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Name);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Mode);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.UID);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.GID);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Size);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.MTime);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.CheckSum);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.Link);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].Base.LinkName);
                

                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.Magic);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.UName);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.GName);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.DevMajor);
                SBUtils.__Global.ReleaseArray(ref FTarContent[I].UStar.DevMinor);
            }
            object Content = FTarContent;
            SBUtils.__Global.SetLength(ref Content, 0);
            FTarContent = (TElTarEntryLow[])Content;
            base.Destroy();
        }
        
        public bool ExtractToStream(int Index, Stream Stream)
        {
            bool Result;
            long VSeek;
            long VFileSize;
            int VLen2;
            int VLen;            
            byte[] VData = null;

            if (Index >= ((FTarContent == null) ? 0 : FTarContent.Length))
            {
                throw new EElTarErrorLow(string.Format("Out of TAR library index", Index.ToString()));
            }
            
            // FilePos is absolute, so seeking from the beginning lands on the entry's data. A
            // different result means the stream could not reach that offset.
            VSeek = FTarStream.Seek(FTarContent[Index].FilePos, SeekOrigin.Begin);
            if (VSeek != FTarContent[Index].FilePos)
            {
                throw new EElTarErrorLow(string.Format("Out of TAR", FTarContent[Index].FilePos.ToString()));
            }
            SBUtils.__Global.SetLength(ref VData, 10240);
            VFileSize = FTarContent[Index].FileSize;
            // Copies in 10240-byte chunks. Example: 25000 bytes go out as 10240, 10240 and 4520.
            while (VFileSize != 0)
            {
                if (VFileSize > 10240)                                    
                    VLen = 10240;                
                else
                    VLen = (int)VFileSize;

                VLen2 = FTarStream.Read(VData, 0, VLen);
                if (VLen != VLen2)
                {
                    throw new EElTarErrorLow(string.Format("Error while reading file", "TAR"));
                }

                // Comparing Position before and after the write needs a destination stream that
                // reports Position; a short write throws.
                VSeek = Stream.Position;
                Stream.Write(VData, 0, VLen);
                VSeek = Stream.Position - VSeek;

                if (VLen != VSeek)
                {                    
                    throw new EElTarErrorLow(string.Format("Error while writing file", ""));
                }                

                VFileSize -= VLen;
            }
            // The method either returns true or throws; it never returns false.
            Result = true;
            return Result;
        }

        /// <summary>
        /// Grows FTarContent by one slot per header and reads into it until ReadNextItem yields 0
        /// or -1. Reading starts at the stream's current position, so the constructor needs the
        /// stream at the archive's start, and a later call appends entries read from wherever the
        /// stream then stands.
        /// </summary>
        public void LoadLibrary()
        {
            object Content = FTarContent;
            SBUtils.__Global.SetLength(ref Content, ((FTarContent == null) ? 0 : FTarContent.Length) + 1);
            FTarContent = (TElTarEntryLow[])Content;
            __Global.FillItem(ref FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1]);
            FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1].FilePos = ReadNextItem(ref FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1], true);

            while (FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1].FilePos > 0)
            {
                Content = FTarContent;
                SBUtils.__Global.SetLength(ref Content, ((FTarContent == null) ? 0 : FTarContent.Length) + 1);
                FTarContent = (TElTarEntryLow[])Content;
                __Global.FillItem(ref FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1]);
                FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1].FilePos = ReadNextItem(ref FTarContent[(FTarContent == null ? 0 : FTarContent.Length) - 1], true);
            }

            // The slot whose read ended the loop holds no entry and is removed. An archive with no
            // members ends with an empty array.
            Content = FTarContent;
            SBUtils.__Global.SetLength(ref Content, ((FTarContent == null) ? 0 : FTarContent.Length) - 1);
            FTarContent = (TElTarEntryLow[])Content;

            if ((FTarContent == null ? 0 : FTarContent.Length) > 0 && FTarContent[FTarContent.Length - 1].FilePos == -1)
            {
                throw new EElTarErrorLow(string.Format("Corrupted data", ""));
            }
        }
    }
}
