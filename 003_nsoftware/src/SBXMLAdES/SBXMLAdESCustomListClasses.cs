/*
 * Keeps owned, ordered collections of XML AdES building blocks: encapsulated PKI data, hash data
 * infos, includes and two kinds of timestamps. Each collection wraps an ArrayList behind typed
 * accessors. Callers fill a list with Add or Insert and read it through Count and a read-only
 * indexer, which range-checks and throws EElXMLAdESError. The first three lists take ownership of
 * their items: Delete, Clear and Destroy call Free on the items they hold, so an item stored in
 * one of them should not also be freed by the caller. The two timestamp lists keep their items in
 * FTimestamps and get Count from TElXMLCustomTimestampList, adding only typed access on top.
 */
namespace SBXMLAdES
{

using System;

using SBXMLDefs;
using SBUtils;
using SBBaseClasses;
using SBLists;

/// <summary>
/// Holds TElXMLEncapsulatedPKIData objects. Assign is the only member here that creates items
/// itself, copying them under a given version.
/// </summary>
public class TElXMLEncapsulatedPKIDataList : TSBDisposableBase
{
    /// <summary>
    /// Backing store, created in the constructor. Every entry that Delete or Clear reaches is freed
    /// by this list.
    /// </summary>
    protected internal ArrayList FPKIDatas;

    protected internal int GetCount()
    {
        int ret = FPKIDatas.Count;

        return ret;
    }
    
    protected internal TElXMLEncapsulatedPKIData GetPKIData(int Index)
    {
        TElXMLEncapsulatedPKIData ret;

        // The valid range is 0..Count-1. With three items, index 3 or -1 throws here instead of
        // reaching the ArrayList.
        if ((Index >= 0) && (Index < Count))
        {
            // The as cast yields null rather than throwing if an entry is not a
            // TElXMLEncapsulatedPKIData.
            ret = FPKIDatas[Index] as TElXMLEncapsulatedPKIData;
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }

        return ret;
    }

    public TElXMLEncapsulatedPKIDataList() : base()
    {
        FPKIDatas = new ArrayList();
    }
    
    public override void Destroy()
    {
        // Items are freed before the backing list itself is released.
        Clear();

		// FreeAndNil takes an object by ref, and a ref argument must match its parameter type
		// exactly. So the ArrayList goes through an object temporary, and the result is cast back
		// into the field.
		object tmp0 = FPKIDatas;
        __Global.FreeAndNil(ref tmp0);
		FPKIDatas = (ArrayList)tmp0;

        base.Destroy();
    }

    /// <summary>
    /// Replaces this list's content with copies. Each source item is assigned into a fresh
    /// TElXMLEncapsulatedPKIData built for AVersion, so the two lists hold distinct item objects.
    /// </summary>
    public void Assign(TElXMLEncapsulatedPKIDataList Source, short AVersion)
    {
        Clear();
        TElXMLEncapsulatedPKIData LCD;
        for (int i = 0, loopTo = Source.FPKIDatas.Count - 1; i <= loopTo; i++)
        {
            LCD = new TElXMLEncapsulatedPKIData(AVersion);
            LCD.Assign(Source.FPKIDatas[i] as TElXMLEncapsulatedPKIData);
            FPKIDatas.Add(LCD);
        }
    }

    /// <summary>
    /// Returns the position ArrayList.Add reports, such as 0 for the first item. A null argument is
    /// not stored and yields -1.
    /// </summary>
    public int Add(TElXMLEncapsulatedPKIData APKIData)
    {
        int ret;
        if (APKIData != null)
        {
            ret = FPKIDatas.Add(APKIData);
        }
        else
        {
            ret = -1;
        }

        return ret;
    }

    /// <summary>
    /// Unlike Add, Insert does not filter null or check Index itself. ArrayList.Insert accepts
    /// 0..Count and throws ArgumentOutOfRangeException otherwise.
    /// </summary>
    public void Insert(int Index, TElXMLEncapsulatedPKIData APKIData)
    {
        FPKIDatas.Insert(Index, APKIData);
    }

    public void Delete(int Index)
    {
        // The item is freed before RemoveAt, while it can still be read at Index. Later items then
        // shift down by one.
        if ((Index >= 0) && (Index < Count))
        {
            (FPKIDatas[Index] as TElXMLEncapsulatedPKIData).Free();
            FPKIDatas.RemoveAt(Index);
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }
    }

    /// <summary>
    /// Virtual, so subclasses can extend clearing. It returns early when the backing list is null.
    /// </summary>
    public virtual void Clear()
    {
        int i;

        if (FPKIDatas == null)
        {
            return;
        }

        for (i = 0; i <= (FPKIDatas.Count - 1); i++)
        {
            (FPKIDatas[i] as TElXMLEncapsulatedPKIData).Free();
            // Each slot is set to null after Free, so no entry refers to a freed object before the
            // final Clear empties the list.
            FPKIDatas[i] = null;
        }

        FPKIDatas.Clear();
    }

    public int Count
    {
        get
        {
            return GetCount();
        }
    }
    
    /// <summary>
    /// IndexerName publishes the indexer as a property named PKIData in metadata. There is no
    /// setter, so items change only through Add, Insert, Delete, Clear or Assign.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("PKIData")]
    public TElXMLEncapsulatedPKIData this[int Index]
    {
        get
        {
            return GetPKIData(Index);
        }
    }
}

/// <summary>
/// Follows the same ownership and index rules as the PKI data list, for TElXMLHashDataInfo items,
/// but has no Assign.
/// </summary>
public class TElXMLHashDataInfoList : TSBDisposableBase
{
    protected internal ArrayList FHashes;

    protected internal int GetCount()
    {
        int ret = FHashes.Count;
        return ret;
    }

    protected internal TElXMLHashDataInfo GetHashDataInfo(int Index)
    {
        TElXMLHashDataInfo ret;

        if ((Index >= 0) && (Index < Count))
        {
            ret = FHashes[Index] as TElXMLHashDataInfo;
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }

        return ret;
    }

    public TElXMLHashDataInfoList()
    {
        FHashes = new ArrayList();
    }

    public override void Destroy()
    {
        Clear();

		object tmp0 = FHashes;
        __Global.FreeAndNil(ref tmp0);
		FHashes = (ArrayList)tmp0;
        
        base.Destroy();
    }

    public int Add(TElXMLHashDataInfo AHashDataInfo)
    {
        int ret;
        if (AHashDataInfo != null)
        {
            ret = FHashes.Add(AHashDataInfo);
        }
        else
        {
            ret = -1;
        }

        return ret;
    }

    public void Insert(int Index, TElXMLHashDataInfo AHashDataInfo)
    {
        FHashes.Insert(Index, AHashDataInfo);
    }

    public void Delete(int Index)
    {
        if ((Index >= 0) && (Index < Count))
        {
            (FHashes[Index] as TElXMLHashDataInfo).Free();
            FHashes.RemoveAt(Index);
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }
    }

    /// <summary>
    /// Not virtual here, and it reads FHashes without a null check before looping.
    /// </summary>
    public void Clear()
    {
        int i;

        for (i = 0; i <= (FHashes.Count - 1); i++)
        {
            (FHashes[i] as TElXMLHashDataInfo).Free();
            FHashes[i] = null;
        }

        FHashes.Clear();
    }

    public int Count
    {
        get
        {
            return GetCount();
        }
    }
    
    [System.Runtime.CompilerServices.IndexerName("HashDataInfo")]
    public TElXMLHashDataInfo this[int Index]
    {
        get
        {
            return GetHashDataInfo(Index);
        }
    }

}

/// <summary>
/// Typed view over the inherited FTimestamps for TElXMLTimestamp items; the Count used in the range
/// check comes from the base class.
/// </summary>
public class TElXMLTimestampList : TElXMLCustomTimestampList
{
    protected internal TElXMLTimestamp GetTimestamp(int Index)
    {
        TElXMLTimestamp ret;
        if ((Index >= 0) && (Index < Count))
        {
            // An entry of another timestamp type reads back as null through this cast.
            ret = FTimestamps[Index] as TElXMLTimestamp;
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }

        return ret;
    }

    /// <summary>
    /// Returns the new index, or -1 for null, which is not stored.
    /// </summary>
    public int Add(TElXMLTimestamp ATimestamp)
    {
        int ret;
        if (ATimestamp != null)
        {
            ret = FTimestamps.Add(ATimestamp);
        }
        else
        {
            ret = -1;
        }

        return ret;
    }

    public void Insert(int Index, TElXMLTimestamp ATimestamp)
    {
        FTimestamps.Insert(Index, ATimestamp);
    }

    [System.Runtime.CompilerServices.IndexerName("Timestamp")]
    public TElXMLTimestamp this[int Index]
    {
        get
        {
            return GetTimestamp(Index);
        }
    }
}

/// <summary>
/// Holds TElXMLInclude items under the same rules: Add skips null, Delete and Clear free items, and
/// the indexer range-checks.
/// </summary>
public class TElXMLIncludeList : TSBDisposableBase
{
    protected internal ArrayList FIncludes;

    protected internal int GetCount()
    {
        int ret = FIncludes.Count;
        return ret;
    }

    protected internal TElXMLInclude GetInclude(int Index)
    {
        TElXMLInclude ret;
        if ((Index >= 0) && (Index < Count))
        {
            ret = FIncludes[Index] as TElXMLInclude;
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }

        return ret;
    }

    public TElXMLIncludeList()
    {
        FIncludes = new ArrayList();
    }

    public override void Destroy()
    {
        Clear();

		object tmp0 = FIncludes;
        __Global.FreeAndNil(ref tmp0);
		FIncludes = (ArrayList)tmp0;

        base.Destroy();
    }

    public int Add(TElXMLInclude AInclude)
    {
        int ret;
        if (AInclude != null)
        {
            ret = FIncludes.Add(AInclude);
        }
        else
        {
            ret = -1;
        }

        return ret;
    }

    public void Insert(int Index, TElXMLInclude AInclude)
    {
        FIncludes.Insert(Index, AInclude);
    }

    public void Delete(int Index)
    {
        // Index must lie in 0..Count-1; the item is freed before its slot is removed.
        if ((Index >= 0) && (Index < Count))
        {
            (FIncludes[Index] as TElXMLInclude).Free();
            FIncludes.RemoveAt(Index);
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }
    }

    public void Clear()
    {
        int i;

        for (i = 0; i <= (FIncludes.Count - 1); i++)
        {
            (FIncludes[i] as TElXMLInclude).Free();
            FIncludes[i] = null;
        }

        FIncludes.Clear();
    }

    public int Count
    {
        get
        {
            return GetCount();
        }
    }
    
    /// <summary>
    /// Published as a property named Includes, the plural form, unlike the other lists' indexer
    /// names.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Includes")]
    public TElXMLInclude this[int Index]
    {
        get
        {
            return GetInclude(Index);
        }
    }
}

/// <summary>
/// Works like TElXMLTimestampList, but is typed for TElXMLTimestamp_v1_2_2 items stored in the
/// inherited FTimestamps.
/// </summary>
public class TElXMLTimestampList_v1_2_2 : TElXMLCustomTimestampList
{
    protected internal TElXMLTimestamp_v1_2_2 GetTimestamp(int Index)
    {
        TElXMLTimestamp_v1_2_2 ret;
        if ((Index >= 0) && (Index < Count))
        {
            // An entry that is not a TElXMLTimestamp_v1_2_2 comes back as null.
            ret = FTimestamps[Index] as TElXMLTimestamp_v1_2_2;
        }
        else
        {
            throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
        }

        return ret;
    }

	/// <summary>
	/// Returns the new index, or -1 when ATimestamp is null, in which case nothing is stored.
	/// </summary>
	public int Add(TElXMLTimestamp_v1_2_2 ATimestamp)
    {
        int ret;
        if (ATimestamp != null)
        {
            ret = FTimestamps.Add(ATimestamp);
        }
        else
        {
            ret = -1;
        }

        return ret;
    }

    public void Insert(int Index, TElXMLTimestamp_v1_2_2 ATimestamp)
    {
        FTimestamps.Insert(Index, ATimestamp);
    }

    [System.Runtime.CompilerServices.IndexerName("Timestamp")]
    public TElXMLTimestamp_v1_2_2 this[int Index]
    {
        get
        {
            return GetTimestamp(Index);
        }
    }
}
}
