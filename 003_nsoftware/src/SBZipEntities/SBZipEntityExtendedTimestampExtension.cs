/*
 * Reads and writes the extended-timestamp extra field (type 0x5455) of a zip entry. The field is
 * one flags byte followed by 32-bit Unix times for modification, access and creation, and each
 * time is present only when its flag bit is set. LoadFromBuffer uses the field's length to decide
 * whether it came from a central header, where only the modification time is stored. That mode
 * then hides the access and creation times from the availability properties. GetBodySize and
 * SaveToBuffer both go through those properties, so the computed size and the bytes written agree.
 */
namespace SBZipEntities {

/// <summary>
/// Typecast this class to <see cref="SBZipEntities.TElZipEntityExtension"/> class.
/// </summary>
public class TElZipEntityExtendedTimestampExtension : TElZipEntityExtension
{
    /// <summary>
    /// Bit 1 marks the modification time, bit 2 the access time and bit 4 the creation time; any
    /// higher bit is reported through OtherTimeAvailable.
    /// </summary>
    protected internal byte FFlags;
    protected internal uint FModifyTime;
    protected internal uint FAccessTime;
    protected internal uint FCreateTime;
    protected internal uint FOtherTime;
    /// <summary>
    /// Set when the parsed field held nothing beyond the flags and modification time; it masks
    /// access and creation availability without clearing their flag bits.
    /// </summary>
    protected internal bool FCentralHeader;
    
    protected internal bool GetModifyTimeAvailable()
    {
        bool result;
        // Unlike the access and creation checks, this one ignores FCentralHeader, because the
        // central form still carries the modification time.
        result = (FFlags & 1) == 1;
        return result;
    }
    
    protected internal void SetModifyTimeAvailable(bool Value)
    {
        if (Value)
            FFlags |= 1;
        else
            FFlags = (byte) (FFlags & ~1);
    }
    
    protected internal bool GetAccessTimeAvailable()
    {
        bool result;
        // Reports false in central-header mode even when bit 2 is set, so neither the size nor the
        // output includes the access time there.
        result = (FFlags & 2) == 2 && !FCentralHeader;
        return result;
    }
    
    protected internal void SetAccessTimeavailable(bool Value)
    {
        if (Value)
            FFlags |= 2;
        else
            FFlags = (byte) (FFlags & ~2);
    }
    
    protected internal bool GetCreateTimeAvailable()
    {
        bool result;
        result = (FFlags & 4) == 4 && !FCentralHeader;
        return result;
    }
    
    protected internal void SetCreateTimeavailable(bool Value)
    {
        if (Value)
            FFlags |= 4;
        else
            FFlags = (byte) (FFlags & ~4);
    }
    
    protected internal bool GetOtherTimeAvailable()
    {
        bool result;
        // True when any bit outside the low three is set; for example, flags 0x0F give true and
        // flags 0x07 give false.
        result = (FFlags & unchecked(~0x7)) != 0 && !FCentralHeader;
        return result;
    }
    
    protected internal override int GetBodySize()
    {
        int result;
        TElZipEntityExtendedTimestampExtension _this = this;
        // Starts at 1 for the flags byte and adds 4 for each time the properties report. Example:
        // flags 7 outside central mode give 1 + 4 + 4 + 4 = 13; the same flags in central mode
        // give 5.
        result = 1;
        if (_this.ModifyTimeAvailable)
            result += 4;
        if (_this.AccessTimeAvailable)
            result += 4;
        if (_this.CreateTimeAvailable)
            result += 4;
        return result;
    }
    
    public TElZipEntityExtendedTimestampExtension() : base()
    {
        FExtensionType = 0x5455;
        // All three times are marked present, so a new extension saves 13 bytes.
        FFlags = 7;
        // The global setting chooses whether the current local clock or the UTC clock is converted
        // to Unix seconds.
        if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
        {
            FModifyTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeNow());
            FAccessTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeNow());
            FCreateTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeNow());
        }
        else
        {
            FModifyTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeUtcNow());
            FAccessTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeUtcNow());
            FCreateTime = (uint) SBDateUtils.__Global.DateTimeToUnixTime(SBDateUtils.__Global.DateTimeUtcNow());
        }

        FCentralHeader = false;
    }
    
    public override void Assign(TElZipEntityExtension Source)
    {
        base.Assign(Source);
        // Throws EElZipError for any other extension type; a matching source has its flags, three
        // times and header mode copied.
        if (!(Source is TElZipEntityExtendedTimestampExtension))
            throw new SBZipUtils.EElZipError("Invalid type cast");
        FFlags = (Source as TElZipEntityExtendedTimestampExtension).FFlags;
        FModifyTime = (Source as TElZipEntityExtendedTimestampExtension).FModifyTime;
        FAccessTime = (Source as TElZipEntityExtendedTimestampExtension).FAccessTime;
        FCreateTime = (Source as TElZipEntityExtendedTimestampExtension).FCreateTime;
        FCentralHeader = (Source as TElZipEntityExtendedTimestampExtension).FCentralHeader;
    }
    
    public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
    {
        int SavedIndex;
        // A field must hold at least the flags byte; the modification time needs four more bytes,
        // checked against Size directly because it always starts at offset 1.
        if (Size < 1)
            throw new SBZipUtils.EElZipError("Extensions parsing error");
        FFlags = Buffer[Index];
        SavedIndex = Index + 1;
        if ((FFlags & 1) == 1)
        {
            if (Size < 5)
                throw new SBZipUtils.EElZipError("Extensions parsing error");
            FModifyTime = SBZipUtils.__Global.BufferToUINT32(Buffer, SavedIndex);
            SavedIndex = SavedIndex + 4;
        }

        // If nothing follows the flags and the optional modification time, the field is taken as
        // the central-header form. Example: flags 7 with Size 5 stops here, while Size 13 goes on
        // to read the access and creation times.
        if (SavedIndex - Index == Size)
            // in the central header
            FCentralHeader = true;
        else
        {
            FCentralHeader = false;
            if ((FFlags & 2) == 2)
            {
                // Each later time is bounds-checked against the bytes consumed so far, counted
                // from Index, before it is read.
                if (Size < SavedIndex + 4 - Index)
                    throw new SBZipUtils.EElZipError("Extensions parsing error");
                FAccessTime = SBZipUtils.__Global.BufferToUINT32(Buffer, SavedIndex);
                SavedIndex = SavedIndex + 4;
            }

            if ((FFlags & 4) == 4)
            {
                if (Size < SavedIndex + 4 - Index)
                    throw new SBZipUtils.EElZipError("Extensions parsing error");
                FCreateTime = SBZipUtils.__Global.BufferToUINT32(Buffer, SavedIndex);
                SavedIndex = SavedIndex + 4;
            }

            // Extra flag bits read at most one more 32-bit value; a shorter remainder sets
            // OtherTime to zero instead of raising an error.
            if ((FFlags & unchecked(~0x7)) != 0)
            {
                if (Size >= SavedIndex + 4 - Index)
                    FOtherTime = SBZipUtils.__Global.BufferToUINT32(Buffer, SavedIndex);
                else
                    FOtherTime = 0;
            }
        }
    }
    
    public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
    {
        int LocalIndex;
        bool result;
        TElZipEntityExtendedTimestampExtension _this = this;
        // A too-small Size returns false and reports the needed size in Size, so the caller can
        // grow the buffer and call again.
        if (Size < _this.BodySize)
        {
            result = false;
            Size = _this.BodySize;
            return result;
        }
        // The flags byte is written as stored, so in central mode bits 2 and 4 may stay set while
        // only the modification time follows.
        Buffer[Index] = FFlags;
        LocalIndex = Index + 1;
        if (_this.ModifyTimeAvailable)
        {
            SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, LocalIndex, FModifyTime);
            LocalIndex += 4;
        }

        if (_this.AccessTimeAvailable)
        {
            SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, LocalIndex, FAccessTime);
            LocalIndex += 4;
        }

        if (_this.CreateTimeAvailable)
        {
            SBZipUtils.__Global.UINT32ToBuffer(ref Buffer, LocalIndex, FCreateTime);
            LocalIndex += 4;
        }

        // Size returns the bytes actually written, which equals BodySize.
        Size = LocalIndex - Index;
        result = true;
        return result;
    }
    
    public bool ModifyTimeAvailable { get { TElZipEntityExtendedTimestampExtension _this = this; return _this.GetModifyTimeAvailable();} set { TElZipEntityExtendedTimestampExtension _this = this; _this.SetModifyTimeAvailable(value);} }
    public bool AccessTimeAvailable { get { TElZipEntityExtendedTimestampExtension _this = this; return _this.GetAccessTimeAvailable();} set { TElZipEntityExtendedTimestampExtension _this = this; _this.SetAccessTimeavailable(value);} }
    public bool CreateTimeAvailable { get { TElZipEntityExtendedTimestampExtension _this = this; return _this.GetCreateTimeAvailable();} set { TElZipEntityExtendedTimestampExtension _this = this; _this.SetCreateTimeavailable(value);} }
    public bool OtherTimeAvailable { get { TElZipEntityExtendedTimestampExtension _this = this; return _this.GetOtherTimeAvailable();}}
    public uint ModifyTime { get { return FModifyTime;} set { FModifyTime = value;} }
    public uint AccessTime { get { return FAccessTime;} set { FAccessTime = value;} }
    public uint CreateTime { get { return FCreateTime;} set { FCreateTime = value;} }
    public uint OtherTime { get { return FOtherTime;} set { FOtherTime = value;} }
    public bool CentralHeader { get { return FCentralHeader;}}
}
} // namespace SBZipEntities
