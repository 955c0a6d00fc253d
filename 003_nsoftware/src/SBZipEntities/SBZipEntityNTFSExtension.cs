/*
 * Holds the NTFS extra field (type 0x000A) of a zip entry as a list of owned tag objects. The body
 * is four reserved bytes followed by records, each made of a 16-bit tag type, a 16-bit size and
 * that many bytes of tag data. Each tag parses and writes its own data through LoadFromBuffer and
 * SaveToBuffer. AddTag keeps one tag per type by returning an existing index, and loading and
 * copying both go through it. Tags are freed by ClearTags, RemoveTag and Destroy.
 */
namespace SBZipEntities {

/// <summary>
/// Typecast this class to <see cref="SBZipEntities.TElZipEntityExtension"/> class.
/// </summary>
public class TElZipEntityNTFSExtension : TElZipEntityExtension
{
    /// <summary>
    /// Owned TElZipNTFSTag objects in field order; each is freed when it is removed or cleared.
    /// </summary>
    protected internal SBLists.ArrayList FTags;
    
    protected internal override int GetBodySize()
    {
        int result;
        int I;
        int stop;
        TElZipEntityNTFSExtension _this = this;
        // Four reserved bytes plus, for each tag, a four-byte header and its body. Example: a
        // single Tag1 gives 4 + 4 + 24 = 32.
        result = 4;
        stop = _this.TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                result += _this[I].BodySize + 4;
                I++;
            } while (I != stop);
        }

        return result;
    }
    
    protected internal int GetTagCount()
    {
        int result;
        result = FTags.Count;
        return result;
    }
    
    protected internal TElZipNTFSTag GetTags(int Index)
    {
        TElZipNTFSTag result;
        // Out-of-range indexes yield null instead of raising, and the indexer passes that null on.
        if (Index >= 0 && Index < FTags.Count)
            result = FTags[Index] as TElZipNTFSTag;
        else
            result = null;
        return result;
    }
    
    protected internal TElZipNTFSTag1 GetTag1()
    {
        TElZipNTFSTag1 result;
        TElZipEntityNTFSExtension _this = this;
        // First tag of type 1; null when none exists or when it is not a TElZipNTFSTag1.
        result = _this.TagByType(1, 0) as TElZipNTFSTag1;
        return result;
    }
    
    public TElZipEntityNTFSExtension() : base()
    {
        FExtensionType = 0x000A;
        FTags = new SBLists.ArrayList();
    }

    public override void Destroy()
    {
        object FTagsCP;
        TElZipEntityNTFSExtension _this = this;
        // Tags are freed before the list itself, and the owner link is dropped before the base
        // destructor runs.
        _this.ClearTags();
        FTagsCP = FTags;
        SBUtils.__Global.FreeAndNil(ref FTagsCP);
        FTags = (SBLists.ArrayList) FTagsCP;
        FOwner = null;
        base.Destroy();
    }
    
    public override void Assign(TElZipEntityExtension Source)
    {
        int stop;
        int I;
        int J;
        TElZipEntityNTFSExtension _this = this;
        if (!(Source is TElZipEntityNTFSExtension))
            throw new SBZipUtils.EElZipError("Invalid type cast");
        // Existing tags are freed first; each source tag is then recreated by type and copies its
        // own data, so the copies share no tag objects with the source.
        _this.ClearTags();
        stop = (Source as TElZipEntityNTFSExtension).TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                J = _this.AddTag((Source as TElZipEntityNTFSExtension)[I].TagType);
                _this[J].Assign((Source as TElZipEntityNTFSExtension)[I]);
                I++;
            } while (I != stop);
        }
    }
    
    public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
    {
        uint TagType;
        int TagSize;
        int TagIndex;
        TElZipEntityNTFSExtension _this = this;
        _this.ClearTags();
        // Skips the four reserved bytes without reading them; an input shorter than eight bytes
        // leaves Size below 4 and yields no tags.
        Index += 4;
        Size -= 4;
        while (Size >= 4)
        {
            TagType = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
            TagSize = (int) SBZipUtils.__Global.BufferToUINT16(Buffer, Index + 2);
            // A tag whose declared size runs past the remaining bytes ends parsing silently; tags
            // already read are kept.
            if (TagSize > Size - 4)
                break;
            // AddTag returns the existing index for a repeated type, so a later record of the same
            // type is loaded into the earlier tag.
            TagIndex = _this.AddTag(TagType);
            _this[TagIndex].LoadFromBuffer(Buffer, Index + 4, TagSize);
            Index = Index + 4 + TagSize;
            Size = Size - 4 - TagSize;
        }

    }
    
    public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
    {
        bool result;
        int stop;
        int I;
        int ActualDataSize = 0;
        TElZipEntityNTFSExtension _this = this;
        int FullDataSize = _this.BodySize;
        if (Size < FullDataSize)
        {
            result = false;
            Size = FullDataSize;
            return result;
        }
        // The four reserved bytes are skipped, not written; they keep whatever the buffer already
        // held.
        Index += 4;
        stop = _this.TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                ActualDataSize = _this[I].BodySize;
                SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, _this[I].TagType);
                // The size header is taken from BodySize before saving; a tag that then refuses to
                // save into that space raises EElZipError.
                SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, (uint) ActualDataSize);
                if (!_this[I].SaveToBuffer(ref Buffer, Index + 4, ref ActualDataSize))
                    throw new SBZipUtils.EElZipError("Internal error");
                Index = Index + 4 + ActualDataSize;
                I++;
            } while (I != stop);
        }

        // Reports the full body size, including the reserved bytes.
        Size = FullDataSize;
        result = true;
        return result;
    }
    
    /// <summary>
    /// Adds NTFS tag and returns its index.
    /// </summary>
    public int AddTag(uint TagType)
    {
        int result;
        int I;
        int stop;
        TElZipNTFSTag tmp;
        TElZipEntityNTFSExtension _this = this;
        // Linear search for a tag of the same type; when one is found its index is returned and no
        // new tag is made.
        stop = _this.TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                if (_this[I].TagType == TagType)
                {
                    result = I;
                    return result;
                }

                I++;
            } while (I != stop);
        }

        // CreateByType picks the tag object for the type, and the new tag gets this extension as
        // its owner before it is appended.
        tmp = TElZipNTFSTag.CreateByType(TagType);
        tmp.Owner = this;
        result = FTags.Add(tmp);
        return result;
    }
    
    /// <summary>
    /// Searches for tag of certain type and it's number Index.
    /// </summary>
    public TElZipNTFSTag TagByType(uint TagType, int Index)
    {
        TElZipNTFSTag result;
        int I;
        int stop;
        TElZipEntityNTFSExtension _this = this;
        stop = _this.TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                if (_this[I].TagType == TagType)
                {
                    // Index counts only tags of this type: 0 returns the first match and 1 the
                    // second; if fewer match, the result is null.
                    if (Index == 0)
                    {
                        result = _this[I];
                        return result;
                    }
                    else
                        Index--;
                }

                I++;
            } while (I != stop);
        }

        result = null;
        return result;
    }
    
    public void RemoveTag(int Index)
    {
        object TmpTag;
        TmpTag = FTags[Index];
        SBUtils.__Global.FreeAndNil(ref TmpTag);
        FTags.RemoveAt(Index);
    }
    
    public void RemoveTagByType(uint TagType, int Index)
    {
        int I;
        int stop;
        TElZipEntityNTFSExtension _this = this;
        stop = _this.TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                if (_this[I].TagType == TagType)
                {
                    if (Index == 0 || Index == -1)
                    {
                        _this.RemoveTag(I);
                        if (Index == 0)
                            return;
                        I--;
                        stop--;
                    }
                    else
                        Index--;
                }

                I++;
            } while (I != stop);
        }

    }
    
    public void ClearTags()
    {
        int stop;
        int I;
        TElZipEntityNTFSExtension _this = this;
        stop = _this.TagCount - 1;
        I = 0;
        if (I <= stop)
        {
            stop++;
            do
            {
                // Frees each tag before the list is emptied.
                _this[I].Free();
                I++;
            } while (I != stop);
        }

        FTags.Clear();
    }
    
    public int TagCount { get { TElZipEntityNTFSExtension _this = this; return _this.GetTagCount();} }
    [System.Runtime.CompilerServices.IndexerName("Tags")]
    public TElZipNTFSTag this[int Index] { get { TElZipEntityNTFSExtension _this = this; return _this.GetTags(Index);} }
    public int BodySize { get { return GetBodySize();} }
    public TElZipNTFSTag1 Tag1 { get { TElZipEntityNTFSExtension _this = this; return _this.GetTag1();} }
}
} // namespace SBZipEntities
