/*
 * Reads and writes the extra field of type 0x5855, which holds 32-bit Unix modification and access
 * times, optionally followed by 16-bit user and group IDs. UIDAndGIDAvailable drives both the body
 * size (8 or 12 bytes) and whether the IDs are written. LoadFromBuffer sets that flag from the
 * field's length.
 */
namespace SBZipEntities {

/// <summary>
/// Typecast this class to <see cref="SBZipEntities.TElZipEntityExtension"/> class.
/// </summary>
public class TElZipEntityUnix1Extension : TElZipEntityExtension
{
    protected internal uint FModifyTime;
    protected internal uint FAccessTime;
    protected internal uint FUID;
    protected internal uint FGID;
    /// <summary>
    /// Controls the body layout: false gives 8 bytes, and true adds the two 16-bit IDs for a total
    /// of 12.
    /// </summary>
    protected internal bool FUIDAndGIDAvailable;
    
    protected internal override int GetBodySize()
    {
        int result;
        if (FUIDAndGIDAvailable)
            result = 12;
        else
            result = 8;
        return result;
    }
    
    public TElZipEntityUnix1Extension() : base()
    {
        FExtensionType = 0x5855;
        // New entries take the current time in Unix seconds, local or UTC according to the global
        // setting; the IDs start at zero and marked unused.
        if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
        {
            FModifyTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeNow());
            FAccessTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeNow());
        }
        else
        {
            FModifyTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeUtcNow());
            FAccessTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeUtcNow());
        }

        FUID = 0;
        FGID = 0;
        FUIDAndGIDAvailable = false;
    }
    
    public override void Assign(TElZipEntityExtension Source)
    {
        base.Assign(Source);
        if (!(Source is TElZipEntityUnix1Extension))
            throw new SBZipUtils.EElZipError("Invalid type cast");
        FModifyTime = (Source as TElZipEntityUnix1Extension).FModifyTime;
        FAccessTime = (Source as TElZipEntityUnix1Extension).FAccessTime;
        FUID = (Source as TElZipEntityUnix1Extension).FUID;
        FGID = (Source as TElZipEntityUnix1Extension).FGID;
        FUIDAndGIDAvailable = (Source as TElZipEntityUnix1Extension).FUIDAndGIDAvailable;
    }
    
    public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
    {
        // Only the two exact lengths are accepted; any other size raises EElZipError rather than
        // reading a partial field.
        if ((Size != 8) && (Size != 12))
            throw new SBZipUtils.EElZipError("Extensions parsing error");
        FModifyTime = SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
        // The modification time comes before the access time in the field.
        FAccessTime = SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 4);
        FUIDAndGIDAvailable = (Size > 8);
        if (FUIDAndGIDAvailable)
        {
            // The IDs are 16-bit on disk, though they are held in 32-bit fields.
            FUID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 8);
            FGID = SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 10);
        }
    }
    
    public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
    {
        bool result;
        TElZipEntityUnix1Extension _this = this;
        // A too-small Size returns false, with the required 8 or 12 placed in Size.
        if (Size < _this.BodySize)
        {
            result = false;
            Size = _this.BodySize;
            return result;
        }
        SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index, FModifyTime);
        SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, Index + 4, FAccessTime);
        if (FUIDAndGIDAvailable)
        {
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 8, FUID);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 10, FGID);
        }

        result = true;
        Size = _this.BodySize;
        return result;
    }
    
    public uint ModifyTime { get { return FModifyTime;} set { FModifyTime = value;} }
    public uint AccessTime { get { return FAccessTime;} set { FAccessTime = value;} }
    public bool UIDAndGIDAvailable { get { return FUIDAndGIDAvailable;} set { FUIDAndGIDAvailable = value;} }
    public uint UID { get { return FUID;} set { FUID = value;} }
    public uint GID { get { return FGID;} set { FGID = value;} }
}
} // namespace SBZipEntities
