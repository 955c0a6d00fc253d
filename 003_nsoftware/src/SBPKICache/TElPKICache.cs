/*
 * Mirrors four PKI caches (certificates, CRLs, OCSP responses and trusted lists) into a directory
 * through a file-system adapter, so their items can be read back later. Init hooks the same three
 * handlers into every cache. When an item is added, its object bytes are written to a file and its
 * info line is appended to the sbbpki.lst index. When an item is removed, its file is deleted and
 * the index is optionally rebuilt, and when an item is requested, it is loaded back from its file.
 * Setting CachePath purges items whose objects are not in memory, reads the index back into the
 * caches and then writes out every loaded item, while an empty path turns all disk work off.
 */
using System;

using SBBaseClasses;

using SBCRLStorage;

using SBCustomCertStorage;

using SBCustomFSAdapter;

using SBDiskFSAdapter;

using SBDynArrays;

using SBDumper;

using SBOCSPStorage;

using SBPKICommon;

using SBSharedResource;

using SBStringList;

using SBTrustedList;

using SBStrUtils;

using SBTypes;

using SBUtils;

using static SBBaseClasses.__Global;

using static SBCRLStorage.__Global;

using static SBCustomCertStorage.__Global;

using static SBCustomFSAdapter.__Global;

using static SBDumper.__Global;

using static SBOCSPStorage.__Global;

using static SBSharedResource.__Global;

using static SBStrUtils.__Global;

using static SBTrustedList.__Global;

using static SBUtils.__Global;

namespace SBPKICache
{
  /// <summary>
  /// Owns the default disk adapter and a pooled shared resource that serializes reading and
  /// rewriting the index; Destroy releases both.
  /// </summary>
  public class TElPKICache : TSBDisposableBase
  {
    /// <summary>
    /// Starts with an empty path, so persistence is off until CachePath is set, and with a
    /// case-insensitive disk adapter that is used whenever no custom adapter is given.
    /// </summary>
    public TElPKICache() : base()
    {
      FFileSystemAdapter = null;
      FDefaultFSAdapter = new TElDiskFileSystemAdapter();
      FDefaultFSAdapter.CaseSensitive = false;
      FSharedResource = SharedResourcePool().Acquire();
      FPath = "";
    }
    
    /// <summary>
    /// Unsubscribes from the caches before the shared resource and default adapter are released, so
    /// no handler runs against released state. The custom adapter is only dropped, not freed. The
    /// temporary object is needed because FreeAndNil takes an object by ref.
    /// </summary>
    public override void Destroy()
    {
      NFinalize();
      FFileSystemAdapter = null;
      SharedResourcePool().ReleaseAndNil(ref FSharedResource);
      object Temp = FDefaultFSAdapter;
      FreeAndNil(ref Temp);
      FDefaultFSAdapter = (TElCustomFileSystemAdapter)Temp;
      base.Destroy();
    }
    
    /// <summary>
    /// Each call adds another subscription of the three handlers to each cache, so calling it twice
    /// makes every event run the handlers twice; NFinalize removes one set.
    /// </summary>
    public void Init()
    {
      CertificateCache().OnAfterAddItem += new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      CertificateCache().OnAfterRemoveItem += new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      CertificateCache().OnObjectNeeded += new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
      TElCRLCacheStorage crlCache = CRLManagerAddRef().CRLCache;
      crlCache.OnAfterAddItem += new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      crlCache.OnAfterRemoveItem += new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      crlCache.OnObjectNeeded += new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
      OCSPResponseCache().OnAfterAddItem += new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      OCSPResponseCache().OnAfterRemoveItem += new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      OCSPResponseCache().OnObjectNeeded += new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
      TSLManager().OnAfterAddItem += new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      TSLManager().OnAfterRemoveItem += new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      TSLManager().OnObjectNeeded += new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
    }
    
    /// <summary>
    /// Removes the handlers added by Init; new delegates over the same instance methods match the
    /// subscribed ones, because C# delegate removal compares target and method.
    /// </summary>
    public void NFinalize()
    {
      CertificateCache().OnAfterAddItem -= new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      CertificateCache().OnAfterRemoveItem -= new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      CertificateCache().OnObjectNeeded -= new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
      TElCRLCacheStorage crlCache = CRLManagerAddRef().CRLCache;
      crlCache.OnAfterAddItem -= new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      crlCache.OnAfterRemoveItem -= new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      crlCache.OnObjectNeeded -= new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
      OCSPResponseCache().OnAfterAddItem -= new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      OCSPResponseCache().OnAfterRemoveItem -= new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      OCSPResponseCache().OnObjectNeeded -= new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
      TSLManager().OnAfterAddItem -= new TSBPKICacheAfterAddItemEvent(HandleAfterAddItem);
      TSLManager().OnAfterRemoveItem -= new TSBPKICacheAfterRemoveItemEvent(HandleAfterRemoveItem);
      TSLManager().OnObjectNeeded -= new TSBPKICacheObjectNeededEvent(HandleObjectNeeded);
    }
    
    /// <summary>
    /// Rebuilds the caches from the sbbpki.lst index under the write lock. For lines the caches
    /// reject, the object files are deleted, and the index is then rewritten from what the caches
    /// accepted, which drops those lines.
    /// </summary>
    internal void LoadList()
    {
      CacheListState state = default(CacheListState);
      object handle = null;
      byte[] buffer = null;
      int error = 0;
      if (StringIsEmpty(FPath)) 
        return;
      FSharedResource.WaitToWrite();
      try
      {
        state.BadFiles = null;
        try
        {
          TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
          string fileName = FPath + new string((char)( adapter.PathSeparator ), 1) + "sbbpki.lst";
          if (adapter.FileExists(fileName))
          {
            CheckFileSystemAdapterError(adapter.FileOpen(fileName, 1, TSBFileShareMode.ssmDenyWrite, ref handle), adapter, "sbbpki.lst");
            try
            {
              string pending = "";
              long remaining = adapter.FileGetSize(handle);
              adapter.FileSeek(handle, 0, TSBFileSeekOrigin.sfsoBegin);
              // Reads in 64 KiB chunks and splits on the LF byte; a line cut by a chunk end is
              // kept in pending and joined to the start of the next chunk. Example: a chunk ending
              // in "cer;ab" followed by one starting "cd" plus LF gives the line "cer;abcd".
              SetLength(ref buffer, 65536);
              while (remaining > 0)
              {
                int bufferSize = (buffer != null) ? buffer.Length : 0;
                // Min keeps toRead within both the buffer and what is left of the file, so the
                // value always fits the int cast.
                int toRead = (int)( Min(bufferSize, remaining) );
                int read = adapter.FileRead(handle, buffer, 0, toRead, ref error);
                CheckFileSystemAdapterError(error, adapter, "sbbpki.lst");
                remaining -= read;
                int start = 0;
                while (start < read)
                {
                  int end = start;
                  while ((end < read) && (buffer[end] != 10))
                    end++;
                  if (end < read)
                  {
                    // The completed line is trimmed before parsing, and start moves past the LF to
                    // the next line.
                    pending = StringTrim(pending + StringOfBytes(buffer, start, end - start));
                    start = end + 1;
                    ProcessListLine(ref state, pending);
                    pending = "";
                  }
                  else
                  {
                    pending = StringOfBytes(buffer, start, read - start);
                    break;
                  }
                }
              }

              // A last line with no trailing LF is still processed here.
              if (!StringIsEmpty(pending))
                ProcessListLine(ref state, StringTrim(pending));
            }
            finally
            {
              adapter.FileClose(handle);
            }
          }

          if (IsAlive(state.BadFiles) && (state.BadFiles.Count > 0))
          {
            int badCount = state.BadFiles.Count;
            for (int index = 0; index < badCount; index++)
            {
              fileName = GetObjectFullname(state.BadFiles[index]);
              // Each deletion failure goes through DefaultExceptionHandler, so one file that
              // cannot be deleted does not stop the others unless the handler asks for a rethrow.
              try
              {
                CheckFileSystemAdapterError(adapter.FileDelete(fileName), adapter, state.BadFiles[index]);
              }
              catch(Exception _exception)
              {
                if (DefaultExceptionHandler(_exception, InternalObjectID))
                  throw;
              }
            }

            // Rewrites the index so the rejected lines are not read again on the next load.
            SaveList();
          }
        }
        finally
        {
          // Frees the bad-file list even when reading or deleting threw.
          object badFiles = state.BadFiles;
          FreeAndNil(ref badFiles);
          state.BadFiles = (TElStringList)( badFiles );
        }
      }
      finally
      {
        FSharedResource.Done();
      }
    }
    
    /// <summary>
    /// Rebuilds the whole index from the info lines of every item in the four caches, reading each
    /// cache under its own lock. The text goes first to sbbpki.bak and is then moved over
    /// sbbpki.lst, so the index is replaced rather than rewritten in place.
    /// </summary>
    internal void SaveList()
    {
      if (StringIsEmpty(FPath))
        return;
      FSharedResource.WaitToWrite();
      try
      {
        TElCustomFileSystemAdapter adapter;
        TElCRLCacheStorage crlCache;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        int index, count;
        CertificateCache().BeginRead();
        try
        {
          count = CertificateCache().Count;
          for (index = 0; index < count; index++)
            AppendItemInfo(builder, CertificateCache().GetCacheItem(index));
        }
        finally
        {
          CertificateCache().EndRead();
        }

        crlCache = CRLManagerAddRef().CRLCache;
        crlCache.BeginRead();
        try
        {
          count = crlCache.Count;
          for (index = 0; index < count; index++)
            AppendItemInfo(builder, crlCache.GetCacheItem(index));
        }
        finally
        {
          crlCache.EndRead();
        }

        OCSPResponseCache().BeginRead();
        try
        {
          count = OCSPResponseCache().Count;
          for (index = 0; index < count; index++)
            AppendItemInfo(builder, OCSPResponseCache().GetCacheItem(index));
        }
        finally
        {
          OCSPResponseCache().EndRead();
        }

        TSLManager().Lock();
        try
        {
          count = TSLManager().Count;
          for (index = 0; index < count; index++)
            AppendItemInfo(builder, TSLManager()[index].CacheItem);

          // Pivot items of the trusted-list manager are saved after its ordinary items.
          count = TSLManager().PivotCount;
          for (index = 0; index < count; index++)
            AppendItemInfo(builder, TSLManager().get_PivotItems(index).CacheItem);
        }
        finally
        {
          TSLManager().Unlock();
        }

        // IsObject is false, so the backup file lands directly under FPath rather than in an
        // object subdirectory.
        WriteBufferToFile("sbbpki.bak", BytesOfString(builder.ToString()), false);
        adapter = CurrentFSAdapter();
        // The delete result is not checked because sbbpki.lst may not exist yet. The move must
        // still succeed. An empty index leaves no sbbpki.bak, so no sbbpki.lst remains.
        adapter.FileDelete(FPath + new string((char)( adapter.PathSeparator ), 1) + "sbbpki.lst");
        if (builder.Length > 0)
          CheckFileSystemAdapterError(adapter.FileMove(FPath + new string((char)( adapter.PathSeparator ), 1) + "sbbpki.bak", FPath + new string((char)( adapter.PathSeparator ), 1) + "sbbpki.lst"), adapter, "sbbpki.bak");
      }
      finally
      {
        FSharedResource.Done();
      }
    }
    
    /// <summary>
    /// Treats zero as success; any other code is logged at debug level when a dumper is active and
    /// then raised as an adapter error naming Filename.
    /// </summary>
    internal void CheckFileSystemAdapterError(int ErrorCode, TElCustomFileSystemAdapter Adapter, string Filename)
    {
      if (ErrorCode == 0)
        return;
      if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
        Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "CheckFileSystemAdapterError", "ErrCode: " + IntToStr(ErrorCode));
      RaiseVFSAdapterErrorEx(Adapter, ErrorCode, Filename);
    }
    
    /// <summary>
    /// Returns the custom adapter when one is set and otherwise the default disk adapter; every
    /// path built in this class uses the separator of this adapter.
    /// </summary>
    internal TElCustomFileSystemAdapter CurrentFSAdapter()
    {
      TElCustomFileSystemAdapter adapter;
      if (FFileSystemAdapter == null)
        adapter = FDefaultFSAdapter;
      else
        adapter = FFileSystemAdapter;
      return adapter;
    }
    
    /// <summary>
    /// Appends one line plus LF to the end of sbbpki.lst, creating the cache directory and the file
    /// when missing. Its caller in this class holds the write lock around it.
    /// </summary>
    internal void AppendLineToList(string Line)
    {
      TElCustomFileSystemAdapter adapter;
      object handle = null;
      string fileName;
      byte[] data;
      uint openMode;
      int error = 0;
      if (StringIsEmpty(FPath))
        return;
      adapter = CurrentFSAdapter();
      adapter.DirectoryMake(FPath);
      fileName = FPath + new string((char)( adapter.PathSeparator ), 1) + "sbbpki.lst";
      // The open mode differs for an existing file and a new one; in both cases the seek to the
      // end turns the write into an append.
      if (adapter.FileExists(fileName))
        openMode = 10;
      else
        openMode = 4;
      CheckFileSystemAdapterError(adapter.FileOpen(fileName, openMode, TSBFileShareMode.ssmDenyWrite, ref handle), adapter, "sbbpki.lst");
      try
      {
        adapter.FileSeek(handle, 0, TSBFileSeekOrigin.sfsoEnd);
        data = BytesOfString(Line + "\n");
        int length = (data != null) ? data.Length : 0;
        adapter.FileWrite(handle, data, 0, length, ref error);
        CheckFileSystemAdapterError(error, adapter, "sbbpki.lst");
      }
      finally
      {
        adapter.FileClose(handle);
      }
    }
    
    /// <summary>
    /// Returns null when no path is set, an empty array when the object file does not exist, and
    /// otherwise the file's contents. The result is cut to the bytes actually read, so a short read
    /// with no error gives a shorter array.
    /// </summary>
    internal byte[] ReadBufferFromFile(string Filename)
    {
      TElCustomFileSystemAdapter adapter;
      object handle = null;
      string fullName;
      int size, read;
      int error = 0;
      byte[] result = default;
      if (StringIsEmpty(FPath))
        return result;
      result = EmptyArray();
      adapter = CurrentFSAdapter();
      fullName = GetObjectFullname(Filename);
      if (!adapter.FileExists(fullName))
        return result;
      CheckFileSystemAdapterError(adapter.FileOpen(fullName, 1, TSBFileShareMode.ssmDenyWrite, ref handle), adapter, Filename);
      try
      {
        size = (int)( adapter.FileGetSize(handle) );
        SetLength(ref result, size);
        int length = (result != null) ? result.Length : 0;
        read = adapter.FileRead(handle, result, 0, length, ref error);
        SetLength(ref result, read);
        if (error != 0)
          RaiseVFSAdapterErrorEx(adapter, error, Filename);
      }
      finally
      {
        adapter.FileClose(handle);
      }

      return result;
    }
    
    /// <summary>
    /// IsObject selects the two-level object layout from GetObjectFullname and creates its
    /// subdirectory; otherwise Filename is placed directly under FPath. A null or empty buffer
    /// deletes the target file instead of writing it.
    /// </summary>
    internal void WriteBufferToFile(string Filename, byte[] Buffer, bool IsObject)
    {
      TElCustomFileSystemAdapter adapter;
      object handle = null;
      string fullName;
      int error = 0;
      if (StringIsEmpty(FPath))
        return;
      adapter = CurrentFSAdapter();
      adapter.DirectoryMake(FPath);
      if (IsObject)
      {
        adapter.DirectoryMake(GetObjectPath(Filename));
        fullName = GetObjectFullname(Filename);
      }
      else
      {
        fullName = FPath + new string((char)( adapter.PathSeparator ), 1) + Filename;
      }

      int length = (Buffer != null) ? Buffer.Length : 0;
      if (length == 0)
      {
        adapter.FileDelete(fullName);
        return;
      }

      CheckFileSystemAdapterError(adapter.FileOpen(fullName, 4, TSBFileShareMode.ssmDenyWrite, ref handle), adapter, Filename);
      try
      {
        adapter.FileWrite(handle, Buffer, 0, length, ref error);
        CheckFileSystemAdapterError(error, adapter, Filename);
      }
      finally
      {
        adapter.FileClose(handle);
      }
    }
    
    /// <summary>
    /// Object files are spread over subdirectories named by the first two characters of their name.
    /// Example: FPath "C:\pki", separator '\' and name "ab12.cer" give "C:\pki\ab".
    /// </summary>
    internal string GetObjectPath(string Filename)
    {
      TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
      string path = FPath + new string((char)( adapter.PathSeparator ), 1) + StringSubstring(Filename, 0, 2);
      return path;
    }
    
    /// <summary>
    /// Uses the same split as GetObjectPath, with the rest of the name as the file name: in that
    /// example "ab12.cer" becomes "C:\pki\ab\12.cer".
    /// </summary>
    internal string GetObjectFullname(string Filename)
    {
      TElCustomFileSystemAdapter adapter = CurrentFSAdapter();
      string fullName = FPath + new string((char)( adapter.PathSeparator ), 1) + StringSubstring(Filename, 0, 2) + new string((char)( adapter.PathSeparator ), 1) + StringSubstring(Filename, 2);
      return fullName;
    }
    
    /// <summary>
    /// Setting the same path again does nothing. Any other change first purges items whose objects
    /// are not in memory, since HandleObjectNeeded would look for their bytes under the new path.
    /// With a non-empty path, it then loads the new index and writes every loaded item into the new
    /// directory through HandleAfterAddItem, which also appends its index line.
    /// </summary>
    internal void SetCachePath(string Value)
    {
      if (StringEquals(FPath, Value))
        return;
      if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
        Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "SetCachePath", "New cache path: " + Value);
      FPath = Value;
      if (!StringIsEmpty(FPath))
      {
        CertificateCache().PurgeNotLoadedObjects();
        CRLManagerAddRef().CRLCache.PurgeNotLoadedObjects();
        OCSPResponseCache().PurgeNotLoadedObjects();
        TSLManager().PurgeNotLoadedObjects();
        TElCRLCacheStorage crlCache;
        TElPKICacheItem item;
        int index, count;
        // A failure while loading the index is passed to DefaultExceptionHandler, which decides
        // whether to rethrow it; if the failure is not rethrown, the loaded items are still
        // written out.
        try
        {
          LoadList();
        }
        catch(Exception _exception)
        {
          if (DefaultExceptionHandler(_exception, InternalObjectID))
            throw;
        }

        CertificateCache().BeginRead();
        try
        {
          count = CertificateCache().Count;
          for (index = 0; index < count; index++)
          {
            item = CertificateCache().GetCacheItem(index);
            // Items without a loaded object are skipped, so no index line is appended for them
            // here.
            if (item.IsObjectLoaded())
              HandleAfterAddItem(CertificateCache(), item);
          }
        }
        finally
        {
          CertificateCache().EndRead();
        }

        crlCache = CRLManagerAddRef().CRLCache;
        crlCache.BeginRead();
        try
        {
          count = crlCache.Count;
          for (index = 0; index < count; index++)
          {
            item = crlCache.GetCacheItem(index);
            if (item.IsObjectLoaded())
              HandleAfterAddItem(crlCache, item);
          }
        }
        finally
        {
          crlCache.EndRead();
        }

        OCSPResponseCache().BeginRead();
        try
        {
          count = OCSPResponseCache().Count;
          for (index = 0; index < count; index++)
          {
            item = OCSPResponseCache().GetCacheItem(index);
            if (item.IsObjectLoaded())
              HandleAfterAddItem(OCSPResponseCache(), item);
          }
        }
        finally
        {
          OCSPResponseCache().EndRead();
        }

        TSLManager().Lock();
        try
        {
          count = TSLManager().Count;
          for (index = 0; index < count; index++)
          {
            item = TSLManager()[index].CacheItem;
            if (item.IsObjectLoaded())
              HandleAfterAddItem(TSLManager(), item);
          }

          count = TSLManager().PivotCount;
          for (index = 0; index < count; index++)
          {
            item = TSLManager().get_PivotItems(index).CacheItem;
            if (item.IsObjectLoaded())
              HandleAfterAddItem(TSLManager(), item);
          }
        }
        finally
        {
          TSLManager().Unlock();
        }
      }
      else
      {
        // With an empty path, only the purge runs and nothing is read or written.
        CertificateCache().PurgeNotLoadedObjects();
        CRLManagerAddRef().CRLCache.PurgeNotLoadedObjects();
        OCSPResponseCache().PurgeNotLoadedObjects();
        TSLManager().PurgeNotLoadedObjects();
      }
    }
    
    /// <summary>
    /// Only stores the adapter; files already written through the previous adapter are neither
    /// moved nor reloaded.
    /// </summary>
    internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
    {
      FFileSystemAdapter = Value;
    }
    
    /// <summary>
    /// Writes the item's object to its two-level file when it is loaded, and appends the item's
    /// info line to the index under the write lock. Items that are dead or unnamed, and items added
    /// while no path is set, are ignored; errors are filtered through DefaultExceptionHandler.
    /// </summary>
    internal void HandleAfterAddItem(object Sender, TElPKICacheItem Item)
    {
      if (!IsAlive(Item) || StringIsEmpty(FPath))
        return;
      string info;
      string fileName = Item.Filename;
      if (StringIsEmpty(fileName))
        return;
      try
      {
        if (Item.IsObjectLoaded())
          WriteBufferToFile(fileName, Item.SaveObject(), true);
        info = Item.SaveInfo();
        if (!StringIsEmpty(info))
        {
          FSharedResource.WaitToWrite();
          try
          {
            AppendLineToList(info);
          }
          finally
          {
            FSharedResource.Done();
          }
        }
      }
      catch(Exception _exception)
      {
        if (DefaultExceptionHandler(_exception, InternalObjectID))
          throw;
      }
    }
    
    /// <summary>
    /// Deletes the item's object file and tries to remove its two-character subdirectory, without
    /// checking that result. When UpdateIndex is set, the index is rewritten from the caches in a
    /// finally block, so this also happens when the deletion throws and for items without a file
    /// name.
    /// </summary>
    internal void HandleAfterRemoveItem(object Sender, TElPKICacheItem Item, bool UpdateIndex)
    {
      if (StringIsEmpty(FPath))
        return;
      try
      {
        TElCustomFileSystemAdapter adapter;
        string fullName;
        string fileName = "";
        if (IsAlive(Item))
          fileName = Item.Filename;
        if (!StringIsEmpty(fileName))
        {
          adapter = CurrentFSAdapter();
          fullName = GetObjectFullname(fileName);
          try
          {
            CheckFileSystemAdapterError(adapter.FileDelete(fullName), adapter, fileName);
            adapter.DirectoryRemove(GetObjectPath(fileName));
          }
          finally
          {
            if (UpdateIndex)
              SaveList();
          }
        }
        else
        {
          if (UpdateIndex)
            SaveList();
        }
      }
      catch(Exception _exception)
      {
        if (DefaultExceptionHandler(_exception, InternalObjectID))
          throw;
      }
    }
    
    /// <summary>
    /// Loads an object on demand from its file. Items that are already loaded, marked invalid,
    /// unnamed or dead are skipped, and a missing file hands LoadObject the empty array from
    /// ReadBufferFromFile.
    /// </summary>
    internal void HandleObjectNeeded(object Sender, TElPKICacheItem Item)
    {
      if ((!IsAlive(Item) || Item.IsObjectLoaded()) || Item.IsInvalidObject() || StringIsEmpty(FPath))
        return;
      string fileName = Item.Filename;
      if (StringIsEmpty(fileName))
        return;
      try
      {
        Item.LoadObject(ReadBufferFromFile(fileName));
      }
      catch(Exception _exception)
      {
        if (DefaultExceptionHandler(_exception, InternalObjectID))
          throw;
      }
    }
    
    /// <summary>
    /// Setting the path reloads from the new directory as SetCachePath does; an empty string
    /// disables all disk access.
    /// </summary>
    public string CachePath
    {
      get
      {
        return FPath;
      }
      set
      {
        SetCachePath(value);
      }
    }
    
    /// <summary>
    /// The getter returns only a custom adapter, so it is null while the default disk adapter is in
    /// use.
    /// </summary>
    public TElCustomFileSystemAdapter FileSystemAdapter
    {
      get
      {
        return FFileSystemAdapter;
      }
      set
      {
        SetFileSystemAdapter(value);
      }
    }
    
    /// <summary>
    /// Created in the constructor and freed in Destroy.
    /// </summary>
    internal TElCustomFileSystemAdapter FDefaultFSAdapter;
    /// <summary>
    /// Supplied from outside and never freed here; while it is null, the default adapter is used.
    /// </summary>
    internal TElCustomFileSystemAdapter FFileSystemAdapter;
    /// <summary>
    /// Taken from the shared resource pool in the constructor and returned to the pool in Destroy.
    /// </summary>
    internal TElSharedResource FSharedResource;
    /// <summary>
    /// Cache directory; while it is empty, every read and write returns early.
    /// </summary>
    internal string FPath;

    /// <summary>
    /// Turns a rejected index line into the name of the object file it refers to. The kind is the
    /// text before the first ';' and the hash is the next field, which must be exactly 64
    /// characters long. The name is the first 32 hash characters in lower case, then "." and the
    /// kind. Example: "crl;" plus a 64-character field starting "0F3A" gives a name starting "0f3a"
    /// and ending ".crl". The list is created even when the line is then ignored.
    /// </summary>
    static internal void RecordBadFile(ref TElPKICache.CacheListState State, string Line)
    {
      if (!IsAlive(State.BadFiles))
        State.BadFiles = new TElStringList();
      string hash, kind;
      int separator = StringIndexOf(Line, ';');
      if (separator < 0)
        return;
      kind = StringSubstring(Line, 0, separator);
      hash = StringSubstring(Line, separator + 1);
      separator = StringIndexOf(hash, ';');
      if (separator >= 0)
        hash = StringSubstring(hash, 0, separator);
      int hashLength = (hash != null) ? hash.Length : 0;
      if (hashLength != 64)
        return;
      hash = StringToLower(StringSubstring(hash, 0, 32)) + "." + kind;
      State.BadFiles.Add(hash);
    }
    
    /// <summary>
    /// Skips empty lines and lines starting with '#', then hands each line to the cache named by
    /// its prefix. A line that cache rejects is logged when a dumper is active and recorded so its
    /// file gets deleted; a line with an unknown prefix is only logged, and its file is kept.
    /// </summary>
    static internal void ProcessListLine(ref TElPKICache.CacheListState State, string Line)
    {
      if (StringIsEmpty(Line) || (Line[0] == '#'))
        return;
      if (StringStartsWith(Line, "cer;"))
      {
        if (!CertificateCache().AddCacheItem(Line))
        {
          if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
          {
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", "Invalid Certificate line");
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", Line);
          }

          RecordBadFile(ref State, Line);
        }
      }
      else if (StringStartsWith(Line, "crl;"))
      {
        if (!CRLManagerAddRef().CRLCache.AddCacheItem(Line))
        {
          if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
          {
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", "Invalid CRL line");
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", Line);
          }

          RecordBadFile(ref State, Line);
        }
      }
      else if (StringStartsWith(Line, "ocsp;"))
      {
        if (!OCSPResponseCache().AddCacheItem(Line))
        {
          if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
          {
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", "Invalid OCSP line");
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", Line);
          }

          RecordBadFile(ref State, Line);
        }
      }
      else if (StringStartsWith(Line, "tsl;"))
      {
        if (!TSLManager().AddCacheItem(Line))
        {
          if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
          {
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", "Invalid TrustedList line");
            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", Line);
          }

          RecordBadFile(ref State, Line);
        }
      }
      else if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
      {
        Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", "Unknown line");
        Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Base", "SBPKICache", "TElPKICache", "LoadList", Line);
      }
    }
    
    /// <summary>
    /// Adds the item's info line with an LF terminator, in the form that LoadList splits and
    /// ProcessListLine parses; items with empty info are left out.
    /// </summary>
    static internal void AppendItemInfo(System.Text.StringBuilder SB, TElPKICacheItem Item)
    {
      string info = Item.SaveInfo();
      if (!StringIsEmpty(info))
      {
        SB.Append(info);
        SB.Append('\n');
      }
    }

    /// <summary>
    /// Carries the bad-file list across the lines of one LoadList call; RecordBadFile creates it on
    /// first use and LoadList frees it.
    /// </summary>
    internal struct CacheListState
    {
      public TElStringList BadFiles;
    }
  }
}
