/*
 * Keeps the comment and tag lists of a OneDrive object in step with the service's v5.0 REST
 * endpoints. Each list's Refresh first loads a count and an enabled flag from the owner's JSON
 * summary, then, if allowed, fetches the item array and rebuilds the items from it. FItems doubles
 * as state: null means the feature is unavailable, while a non-null list may hold fewer items than
 * FCount until GetItem calls Refresh. Each list owns its items and frees them when cleared.
 */
using System;
using System.Collections;
using SBJSON;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBBaseClasses.__Global;

namespace SBOneDriveDataStorageV1
{
  [SBTypes.PopulateAsyncMethods(true)]
  public class TElOneDriveComments : TSBDisposableBase
  {
    /// <summary>
    /// Count reported by the service; it can exceed FItems.Count while only the owner's summary has
    /// been loaded.
    /// </summary>
    protected internal int FCount;
    protected internal bool FEnabled;
    /// <summary>
    /// Null when comments are neither enabled nor present; GetItem refuses access in that state.
    /// </summary>
    protected internal ArrayList FItems;
    protected internal TElOneDriveDataStorageObjectV1 FOwner;
    /// <summary>
    /// Frees each comment and empties the list but keeps the list object, so the
    /// allowed/not-allowed state is unchanged.
    /// </summary>
    protected internal void ClearItems() 
    {
      if (FItems == null) return;
      for (int i = 0; i <= FItems.Count -  1; i++) 
      {
        object obj = FItems[i] as TElOneDriveComment;
        // The slot is nulled before freeing so the list never holds a freed object.
        FItems[i] = null;
        FreeAndNil(ref obj);
      }
      FItems.Clear();
    }
    protected internal void DeleteItem(TElOneDriveComment Item) 
    {
      TElJsonObject Data;

      // The server answers 204 on success; any other status is handed to RaiseServerError before
      // the local list is touched.
      int status = GetStorage().PerformDelete("https://apis.live.net/v5.0/" + Item.FID, out Data);
      if (status != 204)
        GetStorage().RaiseServerError(status, Data);

      FItems.Remove(Item);
      FCount--;

      object obj = Data;
      FreeAndNil(ref obj);
    }
    protected internal TElOneDriveComment GetItem(int Index) 
    {
      if (FItems == null)
        throw new EElOneDriveDataStorageError(129076, "Comments are not allowed for non-shared objects");

      // Lazy load: if the summary said 3 comments but none are loaded yet, Refresh fetches them
      // before indexing. An out-of-range Index is left to the ArrayList indexer to reject.
      if (FItems.Count < FCount)
        Refresh();

      return FItems[Index] as TElOneDriveComment;
    }
    protected internal TElOneDriveDataStorageV1 GetStorage()
    {
      if (FOwner == null || FOwner.Storage == null)
        throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");

      return FOwner.Storage;
    }
    /// <summary>
    /// Accepts two shapes: an object is the owner's summary (count and flag, items cleared), an
    /// array holds the comment entries themselves.
    /// </summary>
    protected internal void Load(TElJsonEntity Data) 
    {
      if (Data is TElJsonObject) 
      {
        FCount = (int)((Data as TElJsonObject).GetIntegerValue("comments_count", 0));
        FEnabled = (Data as TElJsonObject).GetBooleanValue("comments_enabled", false);
        // The list is kept when comments are enabled or some exist, e.g. comments_enabled false
        // with comments_count 2 still keeps it.
        if (FEnabled || FCount != 0) 
        {
          if (FItems == null)
            FItems = new ArrayList();
          else
            ClearItems();
        }
        else 
        {
          ClearItems();
          // FreeAndNil works on an object reference, so the list goes through a local and the cast
          // writes null back into FItems.
          object items = FItems;
          FreeAndNil(ref items);
          FItems = (ArrayList)items;
        }
      } 
      else if (Data is TElJsonArray) 
      {
        if (FItems == null)
          FItems = new ArrayList();
        else
          ClearItems();

        for (int i = 0; i <= (Data as TElJsonArray).Length -  1; i++) 
        {
          TElJsonEntity Entity = (Data as TElJsonArray)[i];
          // Non-object entries are skipped silently.
          if (Entity != null && Entity is TElJsonObject) 
          {
            TElOneDriveComment oneDriveComment = new TElOneDriveComment(this);
            try 
            {
              oneDriveComment.Load(Entity as TElJsonObject);
              FItems.Add(oneDriveComment);
            }
            catch (Exception E) 
            {
              // If the handler asks for it the error propagates; otherwise only that entry is
              // dropped and the loop continues.
              if (DefaultExceptionHandler(E, InternalObjectID)) 
                throw;

              object obj = oneDriveComment;
              FreeAndNil(ref obj);
            }
          }
        }

        // The count is resynced to the comments actually loaded, so skipped entries lower it.
        FCount = FItems.Count;
      }
    }

    public TElOneDriveComments(TElOneDriveDataStorageObjectV1 AOwner) 
    {
      FOwner = AOwner;
      FCount = 0;
      FItems = null;
    }

    public override void Destroy() 
    {
      Clear();
      base.Destroy();
    }

    public TElOneDriveComment Add(string Message) 
    {
      string Url;

      Url = "https://apis.live.net/v5.0/" + FOwner.ID + "/comments";

      TElJsonObject Data = new TElJsonObject();
      TElJsonObject Result;
      try 
      {
        Data.SetStringValue("message", Message);
        
        int status = GetStorage().PerformPost(Url, Data, false, out Result);
        // A new comment is expected to return 201; the request body is freed whatever the outcome.
        if (status != 201) 
          GetStorage().RaiseServerError(status, Result);
      }
      finally 
      {
        object obj = Data;
        FreeAndNil(ref obj);
      }

      // On a load failure both the new comment and the response are freed and the exception is
      // rethrown.
      TElOneDriveComment result = new TElOneDriveComment(this);
      try 
      {
        result.Load(Result);
        object obj = Result;
        FreeAndNil(ref obj);

        FItems.Add(result);
        FCount++;
      }
      catch (Exception) 
      {
        object obj = result;
        FreeAndNil(ref obj);
        obj = Result;
        FreeAndNil(ref obj);
        throw;
      }

      return result;
    }

    /// <summary>
    /// A null source clears this list; otherwise counters are copied and each comment is cloned and
    /// re-pointed at this list as its owner.
    /// </summary>
    public void Assign(TElOneDriveComments Source ) 
    {
      if (Source == null) 
      {
        Clear();
        return;
      }

      ClearItems();

      FCount = Source.FCount;
      FEnabled = Source.FEnabled;
      if (Source.FItems == null) 
      {
        object items = FItems;
        FreeAndNil(ref items);
        FItems = (ArrayList)items;
      }
      else 
      {
        if (FItems == null)
          FItems = new ArrayList();

        for (int i = 0; i <= Source.FItems.Count -  1; i++) 
        {
          FItems.Add((Source.FItems[i] as TElOneDriveComment).Clone());
          (FItems[i] as TElOneDriveComment).FOwner = this;
        }
      }
    }

    /// <summary>
    /// Unlike ClearItems, this also sets FItems to null, so GetItem reports comments as not allowed
    /// until Load or Refresh runs again.
    /// </summary>
    public void Clear() 
    {
      ClearItems();
      object items = FItems;
      FreeAndNil(ref items);
      FItems = (ArrayList)items;
      FCount = 0;
    }

    /// <summary>
    /// Makes two requests: the owner's summary, then the comments array, the second only when
    /// comments are enabled or some exist.
    /// </summary>
    public void Refresh() 
    {
      Clear();

      TElJsonObject Data;

      GetStorage().PerformGet("https://apis.live.net/v5.0/" + FOwner.ID, false, out Data);
      try 
      {
        Load(Data);
      }
      finally 
      {
        object obj = Data;
        FreeAndNil(ref obj);
      }

      if (FEnabled || FCount > 0) 
      {
        GetStorage().PerformGet("https://apis.live.net/v5.0/" + FOwner.ID + "/comments", false, out Data);
        try 
        {
          // The comment entries sit under "data"; any other shape leaves the list empty.
          TElJsonEntity DataComments = Data.GetValueIfExists("data");
          if (DataComments != null && DataComments is TElJsonArray)
            Load(DataComments as TElJsonArray);
        }
        finally 
        {
          object obj = Data;
          FreeAndNil(ref obj);
        }
      }
    }

    public int Count 
    {
      get 
      {
        return FCount;
      }
    }

    public bool Enabled 
    {
      get 
      {
        return FEnabled;
      }
    }

    [System.Runtime.CompilerServices.IndexerName("Items")]
    public TElOneDriveComment this[int Index] 
    {
      get 
      {
        return GetItem(Index);
      }
    }

    public TElOneDriveDataStorageObjectV1 Owner 
    {
      get 
      {
        return FOwner;
      }
    }
  }

  [SBTypes.PopulateAsyncMethods(true)]
  public class TElOneDriveTags : TSBDisposableBase
  {
    protected internal int FCount;
    protected internal ArrayList FItems;
    protected internal TElOneDriveTaggedObject FOwner;
    protected internal void ClearItems() 
    {
      if (FItems == null) 
        return;

      for (int i = 0; i <= FItems.Count -  1; i++) 
      {
        object oneDriveTag = FItems[i] as TElOneDriveTag;
        FItems[i] = null;
        FreeAndNil(ref oneDriveTag);
      }
      FItems.Clear();
    }
    /// <summary>
    /// Enabled only means a list exists, which Load creates solely when tags_enabled is true.
    /// </summary>
    protected internal bool GetEnabled()
    {
      return FItems != null;
    }
    protected internal TElOneDriveTag GetItem(int Index) 
    {
      if (!Enabled)
        throw new EElOneDriveDataStorageError(129077, "Comments are not allowed for this object");

      // Same lazy fetch as for comments: a count above the loaded items triggers Refresh.
      if (FItems.Count < FCount)
        Refresh();

      return FItems[Index] as TElOneDriveTag;
    }
    protected internal void Load(TElJsonEntity Data) 
    {
      if (Data is TElJsonObject) 
      {
        FCount = (int)((Data as TElJsonObject).GetIntegerValue("tags_count", 0));
        // Unlike comments, only tags_enabled decides; a nonzero tags_count alone does not keep the
        // list.
        if ((Data as TElJsonObject).GetBooleanValue("tags_enabled", false))
        {
          if (FItems == null)
            FItems = new ArrayList();
          else
            ClearItems();
        }
        else 
        {
          ClearItems();
          object items = FItems;
          FreeAndNil(ref items);
          FItems = (ArrayList)items;
        }
      } 
      else if (Data is TElJsonArray) 
      {
        if (FItems == null)
          FItems = new ArrayList();
        else
          ClearItems();

        for (int i = 0; i <= (Data as TElJsonArray).Length -  1; i++) 
        {
          TElJsonEntity Entity = (Data as TElJsonArray)[i];
          if (Entity != null && Entity is TElJsonObject) 
          {
            TElOneDriveTag oneDriveTag = new TElOneDriveTag(this);
            try 
            {
              oneDriveTag.Load(Entity as TElJsonObject);
              FItems.Add(oneDriveTag);
            }
            catch (Exception E) 
            {
              if (DefaultExceptionHandler(E, InternalObjectID)) 
                throw;

              object obj = oneDriveTag;
              FreeAndNil(ref obj);
            }
          }
        }

        FCount = FItems.Count;
      }
    }

    public TElOneDriveTags(TElOneDriveTaggedObject AOwner) 
    {
      FOwner = AOwner;
      FCount = 0;
      FItems = null;
    }

    /// <summary>
    /// Clear keeps the list object here, so Destroy frees it explicitly.
    /// </summary>
    public override void Destroy() 
    {
      Clear();
      object items = FItems;
      FreeAndNil(ref items);
      FItems = (ArrayList)items;
      base.Destroy();
    }

    public void Assign(TElOneDriveTags Source) 
    {
      Clear();

      FCount = Source.FCount;
      if (Source.FItems != null) 
      {
        if (FItems == null)
          FItems = new ArrayList();

        for (int i = 0; i <= Source.FItems.Count -  1; i++) 
        {
          // Clones are re-pointed at this collection so they no longer refer to the source.
          FItems.Add((Source.FItems[i] as TElOneDriveTag).Clone());
          (FItems[i] as TElOneDriveTag).FOwner = this;
        }
      }
    }

    /// <summary>
    /// Unlike the comments version, FItems stays allocated, so Enabled keeps its value.
    /// </summary>
    public void Clear() 
    {
      ClearItems();
      FCount = 0;
    }

    public void Refresh() 
    {
      Clear();

      // The storage check comes before any request, after the items are already cleared.
      if (FOwner == null || FOwner.Storage == null)
        throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
      
      TElJsonObject Data;

      FOwner.Storage.PerformGet("https://apis.live.net/v5.0/" + FOwner.ID, false, out Data);
      try 
      {
        Load(Data);
      }
      finally 
      {
        object obj = Data;
        FreeAndNil(ref obj);
      }

      // Stricter than comments: tags are fetched only when enabled and at least one exists.
      if (Enabled && FCount > 0) 
      {
        FOwner.Storage.PerformGet("https://apis.live.net/v5.0/" + FOwner.ID + "/tags", false, out Data);
        try 
        {
          TElJsonEntity DataTags = Data.GetValueIfExists("data");
          if (DataTags != null && DataTags is TElJsonArray)
            Load(DataTags as TElJsonArray);
        }
        finally 
        {
          object obj = Data;
          FreeAndNil(ref obj);
        }
      }
    }

    public int Count 
    {
      get 
      {
        return FCount;
      }
    }

    public bool Enabled 
    {
      get 
      {
        return GetEnabled();
      }
    }

    [System.Runtime.CompilerServices.IndexerName("Items")]
    public TElOneDriveTag this[int Index] 
    {
      get 
      {
        return GetItem(Index);
      }
    }

    public TElOneDriveTaggedObject Owner 
    {
      get 
      {
        return FOwner;
      }
    }  
  }
}
