/*
 * Reads and writes three small binary records through the read and write helpers inherited from
 * TElOfficeBinaryObject: an encrypted stream descriptor, a workbook file-pass record holding one
 * 16-bit encryption type, and a PowerPoint record header. Each LoadFromStream and SaveToStream
 * throws a read or write error on a null stream. Otherwise it reads or writes its fields in a
 * fixed order, so the load and save sequences of a class must stay in step.
 */
using System;
using SBStrUtils;
using SBOfficeCommon;
using System.IO;


namespace SBOfficeBinaryCore
{

    public class TElOfficeEncryptedStreamDescriptor : TElOfficeBinaryObject
    {
        internal string FStreamName;
        internal uint FStreamOffset;
        internal uint FStreamSize;
        internal ushort FBlock;
        internal byte FFlags;

        public TElOfficeEncryptedStreamDescriptor()
        {
            FStreamName = "";
            FStreamOffset = 0;
            FStreamSize = 0;
            FBlock = 0;
            FFlags = 0;
        }

        public override void Destroy()
        {
            FStreamName = null;
            base.Destroy();
        }

        public override void LoadFromStream(System.IO.Stream Stream)
        {
            if (Stream == null)
            {
        throw new EElOfficeReadError(733956, "No Stream Available");
            }

            FStreamOffset = ReadUInt32(Stream);
            FStreamSize = ReadUInt32(Stream);
            FBlock = ReadUInt16(Stream);
            // The name's character count is read here, before the flags, but is only checked after
            // the name itself has been read further on.
            byte nameLengthCharacters = ReadUInt8(Stream);
            FFlags = ReadUInt8(Stream);
            // These four bytes are read and discarded; SaveToStream writes zero in their place.
            ReadUInt32(Stream);

            FStreamName = ReadUnicodeStringPtr(Stream);
            // A null name counts as length 0. A name of 5 characters passes only if the count byte
            // read above was 5. Any mismatch is treated as a corrupt structure rather than
            // silently accepted.
            int len = FStreamName == null ? 0 : FStreamName.Length;
            if (len != nameLengthCharacters)
        throw new EElOfficeStructureError(733966, "Invalid encrypted stream name length");
        }

        public override void SaveToStream(System.IO.Stream Stream)
        {
            if (Stream == null)
            {
    throw new EElOfficeWriteError(733956, "No Stream Available");
            }

            GetBytes32(Stream, FStreamOffset);
            GetBytes32(Stream, FStreamSize);
            GetBytes16(Stream, FBlock);
            // The count byte is the name's character count, with 0 for a null name, so that
            // LoadFromStream's length check holds on a round trip.
            GetBytes8(Stream, (byte)(FStreamName == null ? 0 : FStreamName.Length));
            GetBytes8(Stream, FFlags);
            // Fills the four bytes that LoadFromStream skips.
            GetBytes32(Stream, 0);
            WriteUnicodeStringPtr(Stream, FStreamName);
        }

        public string StreamName
        {
            get { return FStreamName;}
            set { FStreamName = value; }
        }

        public uint StreamOffset
        {
            get { return FStreamOffset;}
            set { FStreamOffset = value; }
        }

        public uint StreamSize
        {
            get { return FStreamSize;}
            set { FStreamSize = value; }
        }

        public ushort Block
        {
            get { return FBlock;}
            set { FBlock = value; }
        }

        public byte Flags
        {
            get { return FFlags;}
            set { FFlags = value; }
        }
  }


    public class TElOfficeWorkbookFilePass : TElOfficeBinaryObject
    {
        /// <summary>
        /// The only field of the file-pass record, stored and written as one 16-bit value.
        /// </summary>
        internal ushort FEncryptionType;

        public override void LoadFromStream(System.IO.Stream Stream)
        {
            if (Stream == null)
            {
        throw new EElOfficeReadError(733956, "No Stream Available");
            }

            FEncryptionType = ReadUInt16(Stream);
        }

        public override void SaveToStream(System.IO.Stream Stream)
        {
            if (Stream == null)
            {
  throw new EElOfficeWriteError(733956, "No Stream Available");
            }

            GetBytes16(Stream, FEncryptionType);
        }

        public ushort EncryptionType
        {
            get { return FEncryptionType;}
            set { FEncryptionType = value; }
        }
  }

    public partial class TElOfficePowerPointRecordHeader : TElOfficeBinaryObject
    {
        internal byte FRecordVersion;
        internal ushort FRecordInstance;
        internal ushort FRecordType;
        internal uint FRecordLength;

        public override void LoadFromStream(System.IO.Stream Stream)
        {
            if (Stream == null)
            {
        throw new EElOfficeReadError(733956, "No Stream Available");
            }

            // The first 16-bit word packs two fields: version in its low 4 bits and instance in
            // the upper 12. It is read into FRecordInstance and then split.
            FRecordInstance = ReadUInt16(Stream);
            // The version is masked out before the shift below discards those bits. For example,
            // 0x0F3A gives version 0xA and, after the shift, instance 0x0F3.
            FRecordVersion = (byte)(FRecordInstance & 0x000f);
            FRecordInstance >>= 4;

            FRecordType = ReadUInt16(Stream);
            // The record length follows the 16-bit type, giving a header of 8 bytes in all.
            FRecordLength = ReadUInt32(Stream);
        }

        public byte RecordVersion
        {
            get { return FRecordVersion;}
            set { FRecordVersion = value; }
        }

        public ushort RecordInstance
        {
            get { return FRecordInstance;}
            set { FRecordInstance = value; }
        }

        public ushort RecordType
        {
            get { return FRecordType;}
            set { FRecordType = value; }
        }

        public uint RecordLength
        {
            get { return FRecordLength;}
            set { FRecordLength = value; }
        }
  }

}
