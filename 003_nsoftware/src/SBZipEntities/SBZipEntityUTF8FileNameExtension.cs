/*
 * Reads and writes the extra field of type 0x7075, which carries an entry's file name as raw
 * bytes. The field holds a version byte, a 32-bit CRC and then the name bytes up to the field's
 * end. Setting FileName copies the bytes and recomputes the CRC over them. LoadFromBuffer keeps
 * the stored CRC and records in CRC32Valid whether it matches the bytes read.
 */
namespace SBZipEntities {

/// <summary>
/// Typecast this class to <see cref="SBZipEntities.TElZipEntityExtension"/> class.
/// </summary>
public class TElZipEntityUTF8FileNameExtension : TElZipEntityExtension
{
    protected internal uint FVersion;
    protected internal uint FCRC32;
    protected internal byte[] FFileName;
    /// <summary>
    /// False only after loading a field whose stored CRC differs from the CRC of its name bytes;
    /// parsing does not fail in that case.
    /// </summary>
    protected internal bool FCRC32Valid;
    
    protected internal override int GetBodySize()
    {
        int ln;
        byte[] FFileNameCP = FFileName;
        if (FFileNameCP != null)
            ln = FFileNameCP.Length;
        else
            ln = 0;
        // One version byte and four CRC bytes come before the name; example: a 10-byte name gives
        // 15.
        int result = 5 + ln;
        return result;
    }
    
    protected internal void SetFileName(byte[] Value)
    {
        uint defCRC;
        FFileName = SBBufferUtils.__Global.CloneArray(Value);
        defCRC = 0xFFFFFFFF;
        int ln;
        byte[] ValueCP = Value;
        if (ValueCP != null)
            ln = ValueCP.Length;
        else
            ln = 0;
        // CRC-32 seeded with 0xFFFFFFFF and inverted at the end, the usual zip checksum; a null
        // value is treated as length 0.
        FCRC32 = SBCRC.__Global.CRC32(Value, ln, (int) defCRC) ^ defCRC;
    }
    
    public TElZipEntityUTF8FileNameExtension() : base()
    {
        FExtensionType = 0x7075;
        FVersion = 1;
        FCRC32 = 0;
        // Starts with an empty name and a CRC of zero, marked valid.
        FFileName = SBUtils.__Global.EmptyArray();
        FCRC32Valid = true;
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseArray(ref FFileName);
        base.Destroy();
    }
    
    public override void Assign(TElZipEntityExtension Source)
    {
        base.Assign(Source);
        if (!(Source is TElZipEntityUTF8FileNameExtension))
            throw new SBZipUtils.EElZipError("Invalid type cast");
        FVersion = (Source as TElZipEntityUTF8FileNameExtension).Version;
        FCRC32 = (Source as TElZipEntityUTF8FileNameExtension).CRC32;
        FFileName = SBBufferUtils.__Global.CloneArray((Source as TElZipEntityUTF8FileNameExtension).FileName);
    }
    
    public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
    {
        uint defCRC;
        uint calcCRC;
        // Five bytes are the least a field can hold; everything after them, possibly nothing,
        // becomes the name.
        if (Size < 5)
            throw new SBZipUtils.EElZipError("Extensions parsing error");

        FVersion = Buffer[Index];
        Index++;
        Size--;
        FCRC32 = SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
        Index += 4;
        Size -= 4;

        SBUtils.__Global.SetLength(ref FFileName, Size);
        SBBufferUtils.__Global.SBMove(Buffer, Index, FFileName, 0, Size);
        int ln;
        defCRC = 0xFFFFFFFF;
        byte[] FFileNameCP1 = FFileName;
        if (FFileNameCP1 != null)
            ln = FFileNameCP1.Length;
        else
            ln = 0;
        calcCRC = SBCRC.__Global.CRC32(FFileName, ln, (int) defCRC) ^ defCRC;
        // The checksum is computed the same way as in SetFileName, so a field saved from a name
        // set there reads back as valid.
        FCRC32Valid = (FCRC32 == calcCRC);    
    }
    
    public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
    {
        bool result;
        TElZipEntityUTF8FileNameExtension _this = this;
        if (Size < _this.BodySize)
        {
            result = false;
            Size = _this.BodySize;
            return result;
        }
        // The version is written as one byte, so only its low eight bits are kept.
        Buffer[Index] = (byte) FVersion;
        SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 1, FCRC32);
        int ln;
        int FFileNameCP1 = 0;
        byte[] BufferCP = Buffer;
        int BufferCP1 = Index + 5;
        byte[] FFileNameCP2 = FFileName;
        if (FFileNameCP2 != null)
            ln = FFileNameCP2.Length;
        else
            ln = 0;
        SBBufferUtils.__Global.SBMove(FFileName, FFileNameCP1, BufferCP, BufferCP1, ln);
        result = true;
        // Size reports the five header bytes plus the name length.
        Size = _this.BodySize;
        return result;
    }
    
    public uint Version { get { return FVersion;} }
    public uint CRC32 { get { return FCRC32;} set { FCRC32 = value;} }
    public bool CRC32Valid { get { return FCRC32Valid;} set { FCRC32Valid = value;} }
    /// <summary>
    /// Contains entry's file name.
    /// </summary>
    public byte[] FileName { get { return FFileName;} set { TElZipEntityUTF8FileNameExtension _this = this; _this.SetFileName(value);} }
}
} // namespace SBZipEntities
