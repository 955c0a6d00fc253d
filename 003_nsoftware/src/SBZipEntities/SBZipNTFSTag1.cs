/*
 * Represents NTFS tag 1 inside the NTFS extra field: three 64-bit Windows FILETIME values for
 * modification, access and creation, always 24 bytes in total. The DateTime properties convert
 * with FromFileTimeUtc and ToFileTimeUtc, and each setter marks its time as available. When
 * saving, a time that was never set is filled from one that was, so the tag keeps its fixed size.
 */
namespace SBZipEntities {

/// <summary>
/// Typecast this class to <see cref="SBZipEntities.TElZipNTFSTag"/> class.
/// </summary>
public class TElZipNTFSTag1 : TElZipNTFSTag
{
    /// <summary>
    /// Set by the DateTime setters and by LoadFromBuffer; SaveToBuffer uses these flags to pick
    /// substitutes for missing times.
    /// </summary>
    protected internal bool FModifyTimeAvailable;
    protected internal bool FAccessTimeAvailable;
    protected internal bool FCreateTimeAvailable;
    protected internal ulong FModifyTime;
    protected internal ulong FAccessTime;
    protected internal ulong FCreateTime;
    
    protected internal override int GetBodySize()
    {
        int result;
        // Fixed at three 8-byte values, whichever times are available.
        result = 24;
        return result;
    }
    
    protected internal System.DateTime GetModifyTime()
    {
        System.DateTime result;
        // The raw value is cast to long; values above Int64.MaxValue turn negative, and
        // FromFileTimeUtc rejects them with an exception.
        result = System.DateTime.FromFileTimeUtc((long) FModifyTime);
        return result;
    }
    
    protected internal System.DateTime GetAccessTime()
    {
        System.DateTime result;
        result = System.DateTime.FromFileTimeUtc((long) FAccessTime);
        return result;
    }
    
    protected internal System.DateTime GetCreateTime()
    {
        System.DateTime result;
        result = System.DateTime.FromFileTimeUtc((long) FCreateTime);
        return result;
    }
    
    protected internal void SetModifyTime(System.DateTime Value)
    {
        // ToFileTimeUtc yields 100-nanosecond intervals in UTC and throws for values before the
        // FILETIME epoch.
        FModifyTime = (ulong) Value.ToFileTimeUtc();
        FModifyTimeAvailable = true;
    }
    
    protected internal void SetAccessTime(System.DateTime Value)
    {
        FAccessTime = (ulong) Value.ToFileTimeUtc();
        FAccessTimeAvailable = true;
    }
    
    protected internal void SetCreateTime(System.DateTime Value)
    {
        FCreateTime = (ulong) Value.ToFileTimeUtc();
        FCreateTimeAvailable = true;
    }
    
    public TElZipNTFSTag1() : base()
    {
        // Tag type 1; all times start at zero and unavailable.
        FTagType = 0x1;
        FModifyTimeAvailable = false;
        FAccessTimeAvailable = false;
        FCreateTimeAvailable = false;
        FModifyTime = 0;
        FAccessTime = 0;
        FCreateTime = 0;
    }

    public override void Assign(TElZipNTFSTag Source)
    {
        base.Assign(Source);
        if (!(Source is TElZipNTFSTag1))
            throw new SBZipUtils.EElZipError("Invalid type cast");
        FModifyTimeAvailable = (Source as TElZipNTFSTag1).FModifyTimeAvailable;
        FAccessTimeAvailable = (Source as TElZipNTFSTag1).FAccessTimeAvailable;
        FCreateTimeAvailable = (Source as TElZipNTFSTag1).FCreateTimeAvailable;
        FModifyTime = (Source as TElZipNTFSTag1).FModifyTime;
        FAccessTime = (Source as TElZipNTFSTag1).FAccessTime;
        FCreateTime = (Source as TElZipNTFSTag1).FCreateTime;
    }
    
    public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
    {
        // Any size other than 24 raises EElZipError; a loaded tag marks all three times available,
        // even when a stored value is zero.
        if (Size != 24)
            throw new SBZipUtils.EElZipError("Extensions parsing error");
        FModifyTime = SBZipUtils.__Global.BufferToUINT64(Buffer, Index);
        FAccessTime = SBZipUtils.__Global.BufferToUINT64(Buffer, Index + 8);
        FCreateTime = SBZipUtils.__Global.BufferToUINT64(Buffer, Index + 16);
        FModifyTimeAvailable = true;
        FAccessTimeAvailable = true;
        FCreateTimeAvailable = true;
    }
    
    public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
    {
        bool result;
        TElZipNTFSTag1 _this = this;
        if (Size < _this.BodySize)
        {
            result = false;
            Size = _this.BodySize;
            return result;
        }
        // Missing times are filled by priority: modification first, then access, then creation.
        // Example: with only access set, the slots get access, access, access; with modification
        // and creation set, they get modification, modification, creation.
        if (FModifyTimeAvailable)
        {
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FModifyTime);
            if (FAccessTimeAvailable)
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FAccessTime);
            else
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FModifyTime);
            if (FCreateTimeAvailable)
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
            else
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FModifyTime);
        }
        else if (FAccessTimeAvailable)
        {
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FAccessTime);
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FAccessTime);
            if (FCreateTimeAvailable)
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
            else
                SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FAccessTime);
        }
        else if (FCreateTimeAvailable)
        {
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FCreateTime);
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FCreateTime);
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
        }
        else
        {
            // With none available, the stored values are written as they are; these are zero
            // unless they were loaded or copied.
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index, FModifyTime);
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 8, FAccessTime);
            SBZipUtils.__Global.UINT64ToBuffer(ref Buffer, Index + 16, FCreateTime);
        }

        result = true;
        Size = _this.BodySize;
        return result;
    }
    
    public System.DateTime ModifyTime { get { TElZipNTFSTag1 _this = this; return _this.GetModifyTime();} set { TElZipNTFSTag1 _this = this; _this.SetModifyTime(value);} }
    public System.DateTime AccessTime { get { TElZipNTFSTag1 _this = this; return _this.GetAccessTime();} set { TElZipNTFSTag1 _this = this; _this.SetAccessTime(value);} }
    public System.DateTime CreateTime { get { TElZipNTFSTag1 _this = this; return _this.GetCreateTime();} set { TElZipNTFSTag1 _this = this; _this.SetCreateTime(value);} }
}
} // namespace SBZipEntities
