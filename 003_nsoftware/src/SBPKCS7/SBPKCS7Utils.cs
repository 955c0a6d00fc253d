/*
 * Holds the parts of a timestamped-data structure: metadata flags and strings, a list of
 * timestamp-and-CRL entries, and a list of ASN.1 data sources that together make up the content.
 * Content can be set as one buffer, appended piece by piece, or read back as the concatenation of
 * all parts. WriteMetadata and WriteTimestampAndCRL build ASN.1 SEQUENCE encodings from that
 * state, each through a temporary tag tree that is freed afterwards. The container frees the
 * timestamps and content parts it holds on removal, on clearing and in Destroy.
 */
using System;

using SBASN1Tree;
using SBASN1;
using SBUtils;


using SBBaseClasses;
using SBHashFunction;
using static SBUtils.__Global;
using static SBASN1.__Global;

namespace SBPKCS7
{

public class TElPKCS7TimestampedData : TSBDisposableBase 
{
    internal byte[] FContentType;
    internal byte[] FDataURI;
    internal bool FHashProtected;
    internal byte[] FFileName;
    internal byte[] FMediaType;
    internal bool FMetaDataAvailable;
    /// <summary>
    /// Holds TElPKCS7TimestampAndCRL entries; RemoveTimestamp, ClearTimestamps and Destroy free
    /// them.
    /// </summary>
    internal SBLists.ArrayList FTimestamps;
    /// <summary>
    /// Holds ASN1DataSource entries whose buffers, taken in order, form the content; see
    /// GetContent.
    /// </summary>
    internal SBLists.ArrayList FContentParts;
    protected internal void SetDataURI(byte[] V)
    {
        FDataURI = SBBufferUtils.__Global.CloneArray(V);
    }

    protected internal void SetFileName(byte[] V)
    {
        FFileName = SBBufferUtils.__Global.CloneArray(V);
    }

    protected internal void SetMediaType(byte[] V)
    {
        FMediaType = SBBufferUtils.__Global.CloneArray(V);
    }

    protected internal int GetTimestampCount()
    {
        int Result;
        Result = FTimestamps.Count;
        return Result;
    }

    /// <summary>
    /// Returns the new part's index; the given source is cloned into a fresh ASN1DataSource, so the
    /// list holds its own object and the caller keeps DataSource.
    /// </summary>
    protected internal int AddContentPart(ASN1DataSource DataSource)
    {
        int Result;
        ASN1DataSource Source;
        Source = new ASN1DataSource();
        DataSource.Clone(Source);
        Result = FContentParts.Add(Source);
        return Result;
    }

    protected internal int AddContentPart(byte[] Value)
    {
        int Result;
        ASN1DataSource Source;
        Source = new ASN1DataSource();
        Source.Init(Value);
        Result = FContentParts.Add(Source);
        return Result;
    }

    protected internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
    {
        int Result;
        ASN1DataSource Source;
        Source = new ASN1DataSource();
        Source.Init(Buffer, StartIndex, Size);
        Result = FContentParts.Add(Source);
        return Result;
    }

    /// <summary>
    /// Frees every part before emptying the list, so parts obtained earlier through GetContentPart
    /// or DataSource must not be used afterwards.
    /// </summary>
    protected internal void ClearContentParts()
    {
        ASN1DataSource Source;
        int i;
        int stop;
        for (i = 0, stop = FContentParts.Count - 1; i <= stop; i++)
        {
            Source = FContentParts[i] as ASN1DataSource;
            object Temp = Source;
            FreeAndNil(ref Temp);
            Source = (ASN1DataSource)Temp;
        }

        FContentParts.Clear();
    }

    protected internal int GetContentPartCount()
    {
        int Result;
        Result = FContentParts.Count;
        return Result;
    }

    /// <summary>
    /// Concatenates each part's ToBuffer output in list order; with no parts the result is an empty
    /// array. Example: parts of 3 and 5 bytes give an 8-byte array. Each intermediate array is
    /// released once the next concatenation has replaced it.
    /// </summary>
    protected internal byte[] GetContent()
    {
        byte[] Result;
        byte[] T;
        int i;
        int stop;
        Result = EmptyArray();
        for (i = 0, stop = this.ContentPartCount - 1; i <= stop; i++)
        {
            T = Result;
            Result = SBBufferUtils.__Global.SBConcatArrays(Result, this.get_ContentParts(i).ToBuffer());
            ReleaseArray(ref T);
        }

        return Result;
    }

    /// <summary>
    /// Frees all existing parts and replaces them with a single part initialised from Value.
    /// </summary>
    protected internal void SetContent(byte[] Value)
    {
        this.ClearContentParts();
        this.AddContentPart(Value);
    }

    /// <summary>
    /// Guarantees at least one part: when the list is empty an empty ASN1DataSource is added, and
    /// the first part is returned so callers can fill it in place.
    /// </summary>
    protected internal ASN1DataSource GetDataSource()
    {
        ASN1DataSource Result;
        if (this.GetContentPartCount() == 0)
        {
            FContentParts.Add(new ASN1DataSource());
        }

        Result = this.GetContentPart(0);
        return Result;
    }

    /// <summary>
    /// Out-of-range indexes give null rather than an error; the Timestamps indexer relies on this.
    /// </summary>
    protected internal TElPKCS7TimestampAndCRL GetTimestamps(int Index)
    {
        TElPKCS7TimestampAndCRL Result;
        if (Index >= 0 && Index < FTimestamps.Count)
        {
            Result = FTimestamps[Index] as TElPKCS7TimestampAndCRL;
        }
        else
        {
            Result = null;
        }

        return Result;
    }

    /// <summary>
    /// Unlike GetTimestamps, this has no range check, so Index must lie within
    /// 0..ContentPartCount-1.
    /// </summary>
    public ASN1DataSource GetContentPart(int Index)
    {
        ASN1DataSource Result;
        Result = FContentParts[Index] as ASN1DataSource;
        return Result;
    }

    /// <summary>
    /// The arrays start empty rather than null, so the length checks in WriteMetadata see zero for
    /// unset values.
    /// </summary>
    public TElPKCS7TimestampedData()
    {
        FTimestamps = new SBLists.ArrayList();
        FContentParts = new SBLists.ArrayList();
        FContentType = EmptyArray();
        FDataURI = EmptyArray();
        FHashProtected = false;
        FFileName = EmptyArray();
        FMediaType = EmptyArray();
        FMetaDataAvailable = false;
    }

    /// <summary>
    /// Timestamps are removed from index 0 until none remain, each freed by RemoveTimestamp.
    /// Content parts are freed before their list is freed, and then the metadata arrays are
    /// released.
    /// </summary>
    public override void Destroy()
    {
        while (this.TimestampCount > 0)
        {
            this.RemoveTimestamp(0);
        }

        this.ClearContentParts();
        object Temp = FContentParts;
        FreeAndNil(ref Temp);
        FContentParts = (SBLists.ArrayList)Temp;
        Temp = FTimestamps;
        FreeAndNil(ref Temp);
        FTimestamps = (SBLists.ArrayList)Temp;
        ReleaseArrays(ref FContentType, ref FDataURI, ref FFileName, ref FMediaType, ref FContentType);
        base.Destroy();
    }

    public int AddTimestamp()
    {
        int Result;
        Result = FTimestamps.Add(new TElPKCS7TimestampAndCRL());
        return Result;
    }

    /// <summary>
    /// For an out-of-range index this returns false and changes nothing; otherwise the entry is
    /// taken out of the list before it is freed, so the list never holds a freed object.
    /// </summary>
    public bool RemoveTimestamp(int Index)
    {
        bool Result;
        TElPKCS7TimestampAndCRL Ts;
        if (Index < FTimestamps.Count && Index >= 0)
        {
            Ts = FTimestamps[Index] as TElPKCS7TimestampAndCRL;
            FTimestamps.RemoveAt(Index);
            object Temp = Ts;
            FreeAndNil(ref Temp);
            Ts = (TElPKCS7TimestampAndCRL)Temp;
            Result = true;
        }
        else
        {
            Result = false;
        }

        return Result;
    }

    /// <summary>
    /// Frees each entry, then empties the list in one step; entries returned earlier by the indexer
    /// become invalid.
    /// </summary>
    public void ClearTimestamps()
    {
        int i;
        int stop;
        TElPKCS7TimestampAndCRL Ts;
        for (i = 0, stop = FTimestamps.Count - 1; i <= stop; i++)
        {
            Ts = FTimestamps[i] as TElPKCS7TimestampAndCRL;
            object Temp = Ts;
            FreeAndNil(ref Temp);
            Ts = (TElPKCS7TimestampAndCRL)Temp;
        }

        FTimestamps.Clear();
    }

    /// <summary>
    /// Encodes a SEQUENCE whose first element is always the HashProtected BOOLEAN, followed by
    /// FileName as UTF8String and MediaType as IA5String, each only when non-empty. Example:
    /// HashProtected true, FileName set and MediaType empty give a two-element sequence.
    /// </summary>
    public byte[] WriteMetadata()
    {
        byte[] Result = null;
        TElASN1ConstrainedTag Tag;
        TElASN1SimpleTag ST;
        int ActualSize;

        Tag = TElASN1ConstrainedTag.CreateInstance();
        try
        {
            Tag.TagId = SB_ASN1_SEQUENCE;
            ST = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            SBASN1Tree.__Global.ASN1WriteBoolean(ST, this.HashProtected);
            if ((this.FileName != null ? this.FileName.Length : 0) > 0)
            {
                ST = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                ST.TagId = SB_ASN1_UTF8STRING;
                ST.Content = this.FileName;
            }

            if ((this.MediaType != null ? this.MediaType.Length : 0) > 0)
            {
                ST = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
                ST.TagId = SB_ASN1_IA5STRING;
                ST.Content = this.MediaType;
            }

            // SaveToBuffer runs twice: the first call, with an empty buffer and zero size, reports
            // the needed size in ActualSize, which sizes Result before the second call writes into
            // it; the final SetLength trims Result to the size that call reports.
            ActualSize = 0;
            Tag.SaveToBuffer(ref Result, 0, ref ActualSize);
            SetLength(ref Result, ActualSize);
            Tag.SaveToBuffer(ref Result, 0, ref ActualSize);
            SetLength(ref Result, ActualSize);
            return Result;
        }
        finally
        {
            object Temp = Tag;
            FreeAndNil(ref Temp);
            Tag = (TElASN1ConstrainedTag)Temp;
        }
    }

    /// <summary>
    /// Encodes a SEQUENCE holding Ts.EncodedTimestamp parsed as one nested element, then, only when
    /// EncodedCRL is non-empty, a second element loaded from the CRL bytes; the outer tag is freed
    /// whether or not encoding succeeds.
    /// </summary>
    public byte[] WriteTimestampAndCRL(TElPKCS7TimestampAndCRL Ts)
    {
        byte[] Result = null;
        TElASN1ConstrainedTag Tag;
        TElASN1ConstrainedTag CT;

        Tag = TElASN1ConstrainedTag.CreateInstance();
        Tag.TagId = SB_ASN1_SEQUENCE;
        try
        {
            CT = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
            CT.TagId = SB_ASN1_SEQUENCE;
            // Result is reused here to hold the input bytes; the serialized output below replaces
            // it.
            Result = Ts.EncodedTimestamp;
            CT.LoadFromBufferSingle(Result, 0, Result != null ? Result.Length : 0);
            if ((Ts.EncodedCRL != null ? Ts.EncodedCRL.Length : 0) > 0)
            {
                Result = Ts.EncodedCRL;
                CT = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
                CT.LoadFromBuffer(Result, 0, Result != null ? Result.Length : 0);
            }

            // Uses the same two-pass SaveToBuffer sizing as WriteMetadata.
            int actualSize = 0;
            Tag.SaveToBuffer(ref Result, 0, ref actualSize);
            SetLength(ref Result, actualSize);
            Tag.SaveToBuffer(ref Result, 0, ref actualSize);
            SetLength(ref Result, actualSize);
            return Result;
        }
        finally
        {
            object Temp = Tag;
            FreeAndNil(ref Temp);
            Tag = (TElASN1ConstrainedTag)Temp;
        }
    }

    public byte[] DataURI
    {
        get
        {
            return FDataURI;
        }

        set
        {
            this.SetDataURI(value);
        }
    }

    public bool HashProtected
    {
        get
        {
            return FHashProtected;
        }

        set
        {
            FHashProtected = value;
        }
    }

    public byte[] FileName
    {
        get
        {
            return FFileName;
        }

        set
        {
            this.SetFileName(value);
        }
    }

    public byte[] MediaType
    {
        get
        {
            return FMediaType;
        }

        set
        {
            this.SetMediaType(value);
        }
    }

    public bool MetaDataAvailable
    {
        get
        {
            return FMetaDataAvailable;
        }

        set
        {
            FMetaDataAvailable = value;
        }
    }

    /// <summary>
    /// IndexerName exposes this indexer to other .NET languages as a property named Timestamps.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Timestamps")]
    public TElPKCS7TimestampAndCRL this[int Index] { get { return this.GetTimestamps(Index); } }

    public int TimestampCount
    {
        get
        {
            return this.GetTimestampCount();
        }
    }

    public byte[] Content
    {
        get
        {
            return this.GetContent();
        }

        set
        {
            this.SetContent(value);
        }
    }

    public ASN1DataSource get_ContentParts(int Index) { return this.GetContentPart(Index); }

    public int ContentPartCount
    {
        get
        {
            return this.GetContentPartCount();
        }
    }

    public ASN1DataSource DataSource
    {
        get
        {
            return this.GetDataSource();
        }
    }
};

/// <summary>
/// Holds the encoded timestamp, its optional CRL and an encoded value as byte arrays, all starting
/// empty; WriteTimestampAndCRL reads the first two.
/// </summary>
public class TElPKCS7TimestampAndCRL : TSBDisposableBase 
{
    public byte[] FEncodedTimestamp;
    public byte[] FEncodedCRL;
    public byte[] FEncodedValue;
    public void SetEncodedTimestamp(byte[] V)
    {
        FEncodedTimestamp = SBBufferUtils.__Global.CloneArray(V);
    }

    public void SetEncodedCRL(byte[] V)
    {
        FEncodedCRL = SBBufferUtils.__Global.CloneArray(V);
    }

    public void SetEncodedValue(byte[] V)
    {
        FEncodedValue = SBBufferUtils.__Global.CloneArray(V);
    }

    public TElPKCS7TimestampAndCRL()
    {
        FEncodedCRL = EmptyArray();
        FEncodedTimestamp = EmptyArray();
        FEncodedValue = EmptyArray();
    }

    public override void Destroy()
    {
        ReleaseArrays(ref FEncodedCRL, ref FEncodedTimestamp, ref FEncodedValue);
        base.Destroy();
    }

    public byte[] EncodedTimestamp
    {
        get
        {
            return FEncodedTimestamp;
        }

        set
        {
            this.SetEncodedTimestamp(value);
        }
    }

    public byte[] EncodedCRL
    {
        get
        {
            return FEncodedCRL;
        }

        set
        {
            this.SetEncodedCRL(value);
        }
    }

    public byte[] EncodedValue
    {
        get
        {
            return FEncodedValue;
        }

        set
        {
            this.SetEncodedValue(value);
        }
    }
}

} // namespace SBPKCS7
