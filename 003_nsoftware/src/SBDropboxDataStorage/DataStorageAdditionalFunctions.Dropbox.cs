using SBBaseClasses;
using SBDataStorage;
using SBDropboxDataStorage;
using SBStringList;
using SBUtils;
using System;
using System.IO;

namespace SBDropboxDataStorage
{
  public partial class TElDropboxDataStorage : TElCustomDataStorage
  {
    //WriteObject
    public void WriteObject(String Path, Stream Data, TElCustomDataStorageSecurityHandler Handler)
    {
      //Overwrites object on write. Defaults to false
      //This option corresponds to WriteMode=wmOverwrite|wmAdd when used with WriteObject method
      this.WriteObject(Path, "", (Overwrite ? TSBDropboxDataStorageWriteMode.wmOverwrite : TSBDropboxDataStorageWriteMode.wmAdd), "", false,
        SBDateUtils.__Global.UTCNow(), false, Data, Handler);
    }

    public void WriteObject(TElDropboxDataStorageFileSystemObject Obj, Stream Data, TElCustomDataStorageSecurityHandler Handler)
    {
      TSBDropboxDataStorageWriteMode VMode;
      string VRevision;

      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
      // A non-empty revision turns the write into an update of that exact revision. Without a
      // revision, the storage-wide Overwrite setting decides between overwrite and add.
      if (((TElDropboxDataStorageFile)Obj).Revision != null && ((TElDropboxDataStorageFile)Obj).Revision.Length > 0)
      {
        VMode = TSBDropboxDataStorageWriteMode.wmUpdate;
        VRevision = ((TElDropboxDataStorageFile)Obj).Revision;
      }
      else
      {
        VMode = (Overwrite ? TSBDropboxDataStorageWriteMode.wmOverwrite : TSBDropboxDataStorageWriteMode.wmAdd);
        VRevision = "";
      }

      // PathLower is used as the target, so the object must carry its lower-cased path. The upload
      // is stamped with the current UTC time as its client-modified time.
      WriteObject(((TElDropboxDataStorageFile)Obj).PathLower, "", VMode, VRevision, false,
        SBDateUtils.__Global.UTCNow(), false, Data, Handler);
    }

    public void WriteObject(String Path, String ContentType, TSBDropboxDataStorageWriteMode WriteMode, String Rev, bool AutoRename, DateTime ClientModified, bool Mute, Stream Data, TElCustomDataStorageSecurityHandler Handler)
    {
      TElDropboxUploadParameters VParameters;
      String VPath;

      // Paths are normalized to start with '/'. Example: "docs/a.txt" becomes "/docs/a.txt". An
      // empty string throws on Path[0], and a null Path throws before any request.
      if (Path[0] != '/')
        VPath = "/" + Path;
      else
        VPath = Path;

      VParameters = new TElDropboxUploadParameters(VPath, TSBDropboxDataStorageIdentifierType.ditPath,
            ContentType, WriteMode, Rev, AutoRename, ClientModified, Mute, null);
      try
      {
        DSWriteObject(Data, 0, null, VParameters, Handler);

      }
      finally
      {
        // FreeAndNil takes a ref object, so the typed variable goes through a temporary and is
        // written back afterwards as null. The same pattern is used for every release below.
        object tmp = VParameters;
        SBUtils.__Global.FreeAndNil(ref tmp);
        VParameters = (TElDropboxUploadParameters)tmp;
      }
    }

    public void ReadObject(String Path, Stream Strm)
    {
      ReadObject(Path, TSBDropboxDataStorageIdentifierType.ditPath, Strm);
    }

    public void ReadObject(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Stream Strm)
    {
      TElDropboxDownloadParameters VParameters;
      TElCustomDataStorageSecurityHandler VOutputHandler = null;

      VParameters = new TElDropboxDownloadParameters(Identifier, IdentifierType, null, true);
      try
      {
        DSReadObject(Strm, null, VParameters, ref VOutputHandler);
        // The output handler created by the read is not returned to the caller, so it is released
        // here. Only the stream content survives the call.
        if (VOutputHandler != null)
        {
          object tmp1 = VOutputHandler;
          SBUtils.__Global.FreeAndNil(ref tmp1);
          VOutputHandler = (TElCustomDataStorageSecurityHandler)tmp1;
        }
      }
      finally
      {
        object tmp = VParameters;
        SBUtils.__Global.FreeAndNil(ref tmp);
        VParameters = (TElDropboxDownloadParameters)tmp;
      }
    }

    public void ReadObject(TElDropboxDataStorageFileSystemObject Obj, Stream Strm)
    {
      ReadObject(Obj, SBStrUtils.__Global.EmptyString, Strm);
    }

    public void ReadObject(TElDropboxDataStorageFileSystemObject Obj, String Rev, Stream Strm)
    {
      String VIdentifier = null;
      TSBDropboxDataStorageIdentifierType VIdType = default(TSBDropboxDataStorageIdentifierType);
      TElDropboxDownloadParameters VParameters;
      TElCustomDataStorageSecurityHandler VOutputHandler = null;

      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
      // The object's existing handler goes in as the starting value, so DSReadObject can reuse it
      // instead of creating a new one.
      VOutputHandler = (Obj.FHandler != null ? Obj.FHandler : null);
      // Passing true for all three flags lets the file choose among its identifiers. If none is
      // usable, the call fails before any request is sent.
      if (Rev != null && Rev.Length > 0)
      {
        VIdentifier = Rev;
        if (!SBStrUtils.__Global.StringStartsWith(VIdentifier, "rev:"))
          VIdentifier = "rev:" + VIdentifier;
        VIdType = TSBDropboxDataStorageIdentifierType.ditRevision;
      }
      else
        if (!((TElDropboxDataStorageFile)Obj).GetMostAppropriatePath(true, true, true, ref VIdentifier, ref VIdType))
          throw new EElDropboxDataStorageError(129030, "Bad parameters");

      VParameters = new TElDropboxDownloadParameters(VIdentifier, VIdType, null, true);
      try
      {
        DSReadObject(Strm, Obj, VParameters, ref VOutputHandler);
        // The handler is swapped only when DSReadObject produced a different instance. The old
        // handler is freed first so the object owns exactly one. If the same instance came back,
        // nothing is freed, which keeps the handler still in use alive.
        if (VOutputHandler != null && VOutputHandler != Obj.FHandler)
        {
          if (Obj.FHandler != null)
          {
            object tmp1 = Obj.FHandler;
            SBUtils.__Global.FreeAndNil(ref tmp1);
            Obj.FHandler = (TElCustomDataStorageSecurityHandler)tmp1;
          }
          Obj.FHandler = VOutputHandler;
        }
      }
      finally
      {
        object tmp = VParameters;
        SBUtils.__Global.FreeAndNil(ref tmp);
        VParameters = (TElDropboxDownloadParameters)tmp;
      }
    }

    public void ReadBlock(String Path, Stream Strm, long Offset, long Size, ref long Read)
    {
      ReadBlock(Path, TSBDropboxDataStorageIdentifierType.ditPath, Strm, Offset, Size, ref Read);
    }

    //ReadBlock
    public void ReadBlock(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Stream Strm, long Offset, long Size, ref long Read)
    {
      TElDropboxDownloadParameters VParameters;
      TElCustomDataStorageSecurityHandler VOutputHandler = null;

      VParameters = new TElDropboxDownloadParameters(Identifier, IdentifierType, null, true);
      try
      {
        DSReadBlock(Offset, Size, Strm, ref Read, null, VParameters, ref VOutputHandler);

        // As in ReadObject, the handler produced for the block read is owned and freed here.
        if (VOutputHandler != null)
        {
          object tmp1 = VOutputHandler;
          SBUtils.__Global.FreeAndNil(ref tmp1);
          VOutputHandler = (TElCustomDataStorageSecurityHandler)tmp1;
        }
      }
      finally
      {
        object tmp = VParameters;
        SBUtils.__Global.FreeAndNil(ref tmp);
        VParameters = (TElDropboxDownloadParameters)tmp;
      }
    }

    public void Search(String Path, String Query, bool IncludeDeleted, TElDataStorageObjectList Objects)
    {

      Search(Path, Query, TSBDropboxSearchMode.dsmFilename, Objects);

      // The deleted-file search runs as a second full pass and appends to the same list after the
      // live matches.
      if (IncludeDeleted)
        Search(Path, Query, TSBDropboxSearchMode.dsmDeletedFilename, Objects);
    }

    public void Search(String Path, String Query, TElDataStorageObjectList Objects)
    {
      // This overload never includes deleted files.
      Search(Path, Query, false, Objects);
    }

    public void Search(String Path, String Query, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects)
    {
      bool VMoreResultsAvailable;
      int VNextStart;

      VNextStart = 0;
      do
      {
        VMoreResultsAvailable = false;
        // The flag is reset before each page, so a page that does not set it ends the loop.
        // NextStart is advanced by the callee. Each request asks for at most 100 results.
        Search(Path, Query, VNextStart, 100, SearchMode, Objects, ref VMoreResultsAvailable, ref VNextStart);
      }
      while (VMoreResultsAvailable);
    }

    //Executes a file search
    public void Search(String Path, String Query, int Start, int MaxResults, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects, ref bool MoreResultsAvailable, ref int NextStart)
    {
      FilesSearch(Path, Query, Start, MaxResults, SearchMode, Objects, ref MoreResultsAvailable, ref NextStart);
    }

    public TElCustomDataStorageObject CopyObject(String SourcePath, String DestPath, TElCustomDataStorageSecurityHandler NewHandler)
    {
      return CopyObject(SourcePath, DestPath, false, false, NewHandler);
    }


    public TElCustomDataStorageObject CopyObject(TElDropboxDataStorageFileSystemObject Obj, String DestPath, TElCustomDataStorageSecurityHandler NewHandler)
    {
      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");

      // Only files are accepted here, even though the path-based overload can copy any path.
      return CopyObject(((TElDropboxDataStorageFile)Obj).PathLower, DestPath, false, false, NewHandler);
    }

    public TElCustomDataStorageObject CopyObject(String SourcePath, String DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler)
    {
      TElDropboxCopyParameters VParameters;
      TElCustomDataStorageSecurityHandler VOutputHandler = null;
      TElCustomDataStorageObject Result;

      // An empty copy reference selects a path-to-path copy. CopyObjectFromRef instead leaves the
      // source empty and fills the reference.
      VParameters = new TElDropboxCopyParameters(SourcePath, DestPath, "", AllowSharedFolder, AutoRename, null);
      try
      {
        Result = DSCopyObject(null, VParameters, ref VOutputHandler, NewHandler);
        // The handler produced for the copy is released here. The caller receives only the
        // returned object, which is set up with NewHandler.
        if (VOutputHandler != null)
        {
          object tmp = VOutputHandler;
          SBUtils.__Global.FreeAndNil(ref tmp);
          VOutputHandler = (TElCustomDataStorageSecurityHandler)tmp;
        }
      }
      finally
      {
        object tmp1 = VParameters;
        SBUtils.__Global.FreeAndNil(ref tmp1);
        VParameters = (TElDropboxCopyParameters)tmp1;
      }
      return Result;
    }

    //Copies multiple files or directories at once.
    public void CopyObjects(TElStringList SourcePaths, TElStringList DestPaths, ref String AsyncJobID)
    {
      CopyObjects(SourcePaths, DestPaths, false, false, ref AsyncJobID);
    }

    //Copies multiple files or directories at once.
    public void CopyObjects(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename, ref String AsyncJobID)
    {
      AsyncJobID = FilesCopyBatch(SourcePaths, DestPaths, AllowSharedFolder, AutoRename);
    }

    //Checks the status of async operation initiated by CopyObjects
    public bool CopyObjectsCompleted(String AsyncJobID)
    {
      return FilesCopyBatchCheck(AsyncJobID);
    }

    //CopyObjectFromRef
    public TElCustomDataStorageObject CopyObjectFromRef(String CopyRef, String DestPath, TElCustomDataStorageSecurityHandler NewHandler)
    {
      TElDropboxCopyParameters VParameters;
      TElCustomDataStorageSecurityHandler VOutputHandler = null;
      TElCustomDataStorageObject Result;

      // The empty source path means the copy is driven by CopyRef alone.
      VParameters = new TElDropboxCopyParameters("", DestPath, CopyRef, false, false, null);
      try
      {
        Result = DSCopyObject(null, VParameters, ref VOutputHandler, NewHandler);
        // As in CopyObject, the output handler produced for the copy is released here.
        if (VOutputHandler != null)
        {
          object tmp = VOutputHandler;
          SBUtils.__Global.FreeAndNil(ref tmp);
          VOutputHandler = (TElCustomDataStorageSecurityHandler)tmp;
        }
      }
      finally
      {
        object tmp1 = VParameters;
        SBUtils.__Global.FreeAndNil(ref tmp1);
        VParameters = (TElDropboxCopyParameters)tmp1;
      }
      return Result;
    }

    //Returns an opaque reference associated with the object ("copy reference") that can be used to
    //reference that object for some amount of time. Examples uses: 1) obtaining copy reference
    //allows copying an object between accounts 2) copy refs are valid after the object was deleted,
    //allowing e.g. to recover deleted files
    public String CreateCopyReference(String Path)
    {
      String VReference = null;
      TElDropboxDataStorageFileSystemObject Result;
      DateTime VCopyRefExpires;

      // The expiry returned by the server is read but dropped. Only the reference string is
      // returned.
      VCopyRefExpires = new DateTime();
      Result = FilesCopyReferenceGet(Path, ref VReference, ref VCopyRefExpires);
      // The metadata object returned with the reference is not needed, so it is freed right away.
      object tmp = Result;
      SBUtils.__Global.FreeAndNil(ref tmp);
      Result = (TElDropboxDataStorageFileSystemObject)tmp;
      return VReference;
    }

    //Returns an opaque reference associated with the object ("copy reference") that can be used to
    //reference that object for some amount of time. Examples uses: 1) obtaining copy reference
    //allows copying an object between accounts 2) copy refs are valid after the object was deleted,
    //allowing e.g. to recover deleted files
    public String CreateCopyReference(TElDropboxDataStorageFileSystemObject Obj)
    {
      // Unlike most object-based overloads here, both files and folders are accepted.
      if (Obj is TElDropboxDataStorageFile)
        return CreateCopyReference(((TElDropboxDataStorageFile)Obj).PathLower);
      else
        if (Obj is TElDropboxDataStorageFolder)
        return CreateCopyReference(((TElDropboxDataStorageFolder)Obj).PathLower);
      else
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
    }

    public void GetPreview(String Path, Stream Strm)
    {
      GetPreview(Path, TSBDropboxDataStorageIdentifierType.ditPath, Strm);
    }

    //Gets a preview for a file.
    public void GetPreview(TElDropboxDataStorageFileSystemObject Obj, Stream Strm)
    {
      String VIdentifier;
      TSBDropboxDataStorageIdentifierType VIdType;

      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
      // Identifier preference is revision, then ID, then lower-cased path. A file with a revision
      // therefore gets the preview of that revision, not of the latest content.
      if (((TElDropboxDataStorageFile)Obj).Revision != null && ((TElDropboxDataStorageFile)Obj).Revision.Length > 0)
      {
        VIdentifier = ((TElDropboxDataStorageFile)Obj).Revision;
        VIdType = TSBDropboxDataStorageIdentifierType.ditRevision;
      }
      else
        if (((TElDropboxDataStorageFile)Obj).ID != null && ((TElDropboxDataStorageFile)Obj).ID.Length > 0)
        {
          VIdentifier = ((TElDropboxDataStorageFile)Obj).ID;
          VIdType = TSBDropboxDataStorageIdentifierType.ditID;
        }
      else
      {
        VIdentifier = ((TElDropboxDataStorageFile)Obj).PathLower;
        VIdType = TSBDropboxDataStorageIdentifierType.ditPath;
      }
      // The object is passed in, and the returned metadata is not freed here because it belongs to
      // the caller.
      FilesGetPreview(VIdentifier, VIdType, Strm, Obj);
    }

    //Gets a preview for a file.
    public void GetPreview(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Stream Strm)
    {
      TElDropboxDataStorageFileSystemObject VDataStorageObject;

      // With no object passed in, the call returns a new metadata object. That object is freed
      // here, since only the stream output matters.
      VDataStorageObject = FilesGetPreview(Identifier, IdentifierType, Strm, null);
      object tmp = VDataStorageObject;
      SBUtils.__Global.FreeAndNil(ref tmp);
      VDataStorageObject = (TElDropboxDataStorageFileSystemObject)tmp;
    }

    //GetDirectLink
    public String GetDirectLink(String Path)
    {
      String VLink = "";
      TElDropboxDataStorageFileSystemObject Result;

      // With a null object, a new metadata object is returned, and it is released here.
      Result = FilesGetTemporaryLink(Path, null, ref VLink);
      object tmp = Result;
      SBUtils.__Global.FreeAndNil(ref tmp);
      Result = (TElDropboxDataStorageFileSystemObject)tmp;
      return VLink;
    }

    //GetDirectLink
    public String GetDirectLink(TElDropboxDataStorageFileSystemObject Obj)
    {
      String VLink = "";

      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
      // The result is not freed because the caller's object is passed in. Only the link string is
      // returned.
      FilesGetTemporaryLink(((TElDropboxDataStorageFile)Obj).PathLower, Obj, ref VLink);
      return VLink;
    }

    //Downloads a thumbnail for an image file.
    public void GetThumbnail(String Path, String ImageFormat, TSBDropboxImageSize Size, Stream Stream)
    {
      GetThumbnail(Path, TSBDropboxDataStorageIdentifierType.ditPath, ImageFormat, Size, Stream);
    }

    //GetThumbnail
    public void GetThumbnail(TElDropboxDataStorageFileSystemObject Obj, String ImageFormat, TSBDropboxImageSize Size, Stream Stream)
    {
      String VIdentifier;
      TSBDropboxDataStorageIdentifierType VIdType;

      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
      // The same identifier preference as GetPreview applies: revision, then ID, then path.
      if (((TElDropboxDataStorageFile)Obj).Revision != null && ((TElDropboxDataStorageFile)Obj).Revision.Length > 0)
      {
        VIdentifier = ((TElDropboxDataStorageFile)Obj).Revision;
        VIdType = TSBDropboxDataStorageIdentifierType.ditRevision;
      }
      else
        if (((TElDropboxDataStorageFile)Obj).ID != null && ((TElDropboxDataStorageFile)Obj).ID.Length > 0)
      {
        VIdentifier = ((TElDropboxDataStorageFile)Obj).ID;
        VIdType = TSBDropboxDataStorageIdentifierType.ditID;
      }
      else
      {
        VIdentifier = ((TElDropboxDataStorageFile)Obj).PathLower;
        VIdType = TSBDropboxDataStorageIdentifierType.ditPath;
      }
      FilesGetThumbnail(VIdentifier, VIdType, ImageFormat, Size, Stream, Obj);
    }

    //Downloads a thumbnail for an image file.
    public void GetThumbnail(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, String ImageFormat, TSBDropboxImageSize Size, Stream Stream)
    {
      TElDropboxDataStorageFileSystemObject VDataStorageObject;

      // The metadata returned alongside the thumbnail is discarded, and only the stream is filled.
      VDataStorageObject = FilesGetThumbnail(Identifier, IdentifierType, ImageFormat, Size, Stream, null);
      object tmp = VDataStorageObject;
      SBUtils.__Global.FreeAndNil(ref tmp);
      VDataStorageObject = (TElDropboxDataStorageFileSystemObject)tmp;
    }

    //Method(s) corresponding to 2017 version of the /Files API
    //RenameObject
    public void RenameObject(String SourcePath, String DestPath)
    {
      RenameObject(SourcePath, DestPath, false, false);
    }

    //RenameObject
    public void RenameObject(TElDropboxDataStorageFileSystemObject Obj, String DestPath)
    {
      String SrcPath;

      if (Obj is TElDropboxDataStorageFile)
        SrcPath = ((TElDropboxDataStorageFile)Obj).PathLower;
      else
        if (Obj is TElDropboxDataStorageFolder)
        SrcPath = ((TElDropboxDataStorageFolder)Obj).PathLower;
      else
        throw new EElDropboxDataStorageError(129067, "Invalid object kind");
      // The caller's object is passed so the move result is applied to it. The return value is not
      // freed for that reason.
      FilesMove(SrcPath, DestPath, false, false, Obj);
    }

    //RenameObject
    public void RenameObject(String SourcePath, String DestPath, bool AllowSharedFolder, bool AutoRename)
    {
      TElDropboxDataStorageFileSystemObject VObject;

      // With a null object, the move returns new metadata that nobody else holds, so it is freed.
      VObject = FilesMove(SourcePath, DestPath, AllowSharedFolder, AutoRename, null);
      object tmp = VObject;
      SBUtils.__Global.FreeAndNil(ref tmp);
      VObject = (TElDropboxDataStorageFileSystemObject)tmp;
    }

    //Moves multiple files or directories at once.
    public void RenameObjects(TElStringList SourcePaths, TElStringList DestPaths, ref String AsyncJobID)
    {
      RenameObjects(SourcePaths, DestPaths, false, false, ref AsyncJobID);
    }

    //Moves multiple files or directories at once.
    public void RenameObjects(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename, ref String AsyncJobID)
    {
      AsyncJobID = FilesMoveBatch(SourcePaths, DestPaths, AllowSharedFolder, AutoRename);
    }

    //Checks the status of async operation initiated by RenameObjects
    public bool RenameObjectsCompleted(String AsyncJobID)
    {
      return FilesMoveBatchCheck(AsyncJobID);
    }

    //Restores a file to a specific revision.
    public void RestoreObject(String Path, String Rev)
    {
      RestoreObject(Path, Rev, false);
    }

    //Restores a file to a specific revision.
    public TElDropboxDataStorageFileSystemObject RestoreObject(String Path, String Rev, bool AcquireObject)
    {
      TElDropboxDataStorageFileSystemObject Result;

      Result = FilesRestore(Path, Rev);
      // When AcquireObject is true, the caller owns the returned object and must free it.
      // Otherwise null is returned.
      if (!AcquireObject)
      {
        object tmp = Result;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Result = (TElDropboxDataStorageFileSystemObject)tmp;
      }
      return Result;
    }

    //Returns revisions for a file. Revisions are returned in the descending chronological order (newest first)
    public void ListRevisions(String Path, TElDataStorageObjectList Objects)
    {
      bool IsDeleted = false;

      // A MaxRevisions of -1 is passed when no limit is given. The deleted flag is discarded.
      ListRevisions(Path, -1, Objects, ref IsDeleted);
    }

    //Returns revisions for a file. Revisions are returned in the descending chronological order (newest first)
    public void ListRevisions(TElDropboxDataStorageFileSystemObject Obj, TElDataStorageObjectList Objects)
    {
      ListRevisions(Obj, -1, Objects);
    }

    //Returns revisions for a file. Revisions are returned in the descending chronological order (newest first)
    public void ListRevisions(String Path, int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted)
    {
      FilesListRevisions(Path, MaxRevisions, Objects, ref IsDeleted);
    }

    //Returns revisions for a file. Revisions are returned in the descending chronological order (newest first)
    public void ListRevisions(TElDropboxDataStorageFileSystemObject Obj, int MaxRevisions, TElDataStorageObjectList Objects)
    {
      bool IsDeleted = false;

      // This uses a different error code from the other object checks in this class for the same
      // non-file case.
      if (!(Obj is TElDropboxDataStorageFile))
        throw new EElDropboxDataStorageError(129074, "Wrong object type");
      ListRevisions(((TElDropboxDataStorageFile)Obj).PathLower, MaxRevisions, Objects, ref IsDeleted);
    }

    //Saves url to a file in Dropbox
    public void SaveURL(String Path, String URL, ref String AsyncJobID)
    {
      AsyncJobID = FilesSaveURL(Path, URL);
    }

    //Checks the status of async operation initiated by SaveURL
    public bool SaveURLCompleted(String AsyncJobID)
    {
      return FilesSaveURLCheckJobStatus(AsyncJobID);
    }

    //Method(s) corresponding to /Paper Docs API methods
    //ListDocuments
    public void ListDocuments(TSBDropboxDocumentFilter FilterBy, TSBDropboxDocumentSortMode SortBy, TSBDropboxDocumentSortOrder SortOrder, TElStringList ObjectIDs)
    {
      bool HasMore = false;
      String VCursor = null;

      // Each page requests up to 100 IDs. VCursor is both read and overwritten by each
      // continuation call, so the loop follows the server cursor until HasMore is false.
      PaperDocsList(FilterBy, SortBy, SortOrder, ObjectIDs, 100, ref VCursor, ref HasMore);
      while (HasMore)
      {
        PaperDocsListContinue(VCursor, ObjectIDs, ref VCursor, ref HasMore);
      }
    }

    //Methods(s) corresponding to /sharing/AddFileMember API method
    //Adds specified members to a file
    public void InviteFileUsers(String Identifier, TElStringList Users, String InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
    {
      SharingAddFileMember(Identifier, Users, InvitationMessage, IsComment, Quiet, AccessLevel);
    }

    //Methods(s) corresponding to /sharing/RemoveFileMember API method
    //Removes the user from a file (identified either by path or ID).
    //WARNING: Copied links to the file will no longer work.
    public void RemoveFileUser(String Identifier, String User)
    {
      SharingRemoveFileMember2(Identifier, User);
    }

    //Methods(s) corresponding to /sharing/UnshareFile API method
    //Unshares a shared file (only the file's owner can invoke this method).
    public void UnshareFile(String Identifier)
    {
      SharingUnshareFile(Identifier);
    }

    //Methods(s) corresponding to /sharing/UpdateFileMember API method
    //Updates the access level for a file's user.
    public void UpdateFileUser(String Identifier, String User, TSBDropboxObjectAccessLevel AccessLevel)
    {
      SharingUpdateFileMember(Identifier, User, AccessLevel);
    }

    //Methods(s) corresponding to /sharing/AddFolderMember API method
    //Allows an owner or editor to add users to a shared folder.
    public void InviteFolderUsers(String SharedFolderID, TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, String InvitationMessage, bool Quiet)
    {
      SharingAddFolderMember(SharedFolderID, Users, AccessLevel, InvitationMessage, Quiet);
    }

    //Methods(s) corresponding to /sharing/RemoveFolderMember API method (plus checking for operation results)
    //Removes a specified account from the member list of a shared folder.
    //otherwise a new folder will be created for the removed account to contain the shared folder's contents.
    public void RemoveFolderUser(String SharedFolderID, String User, bool LeaveACopy)
    {
      String VAsyncJobID = null;

      SharingRemoveFolderMember(SharedFolderID, User, LeaveACopy, ref VAsyncJobID);
      // An empty or null job ID means the call finished without a server-side job, so polling is
      // skipped.
      if (!String.IsNullOrEmpty(VAsyncJobID))
      {
        UInt32 VStartTick = SBDateUtils.__Global.GetTickCount();
        while (true)
        {
          if (SharingCheckRemoveMemberJobStatus(VAsyncJobID))
            break;
          //Wait for an interval recommended in Dropbox API help before checking again
          SBThreading.__Global.Sleep(5000);
          // The timeout is checked only after a 5000 ms sleep, so every pending job waits at least
          // one full interval. An AsyncOperationTimeout of zero or less disables the check, and
          // the loop then runs until the job reports completion. Both tick values come from
          // GetTickCount, so the timeout is compared in the same tick units. Example: with a
          // timeout of 12000, the loop throws after the third sleep, at about 15000 elapsed.
          if (((AsyncOperationTimeout > 0) && (SBDateUtils.__Global.TickDiff(VStartTick, SBDateUtils.__Global.GetTickCount()) > (UInt32)(AsyncOperationTimeout))))
            throw new EElDropboxDataStorageError(129087, "Operation timeout");
        }
      }

    }

    //Methods(s) corresponding to /sharing/UpdateFolderMember API method
    //Updates the access level for a shared folder's user.
    public void UpdateFolderUser(String SharedFolderID, String User, TSBDropboxObjectAccessLevel AccessLevel)
    {
      SharingUpdateFolderMember(SharedFolderID, User, AccessLevel);
    }

    //Methods(s) corresponding to /sharing/UpdateFolderPolicy API method
    //Allows a shared folder owner to change the state policies
    //applied to its shared folder via sharing/share_folder or to transfer folder ownership to another member
    public void UpdateFolderPolicy(String SharedFolderID, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy,
      TSBDropboxSharedLinkPolicy SharedLinkPolicy)
    {
      SharingUpdateFolderPolicy(SharedFolderID, UserPolicy, AclUpdatePolicy, SharedLinkPolicy);
    }

    //Methods(s) corresponding to /sharing/ShareFolder API method (plus checking for operation results)
    public void ShareFolder(String Path, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy,
      TSBDropboxSharedLinkPolicy SharedLinkPolicy, ref String SharedFolderID)
    {
      String VAsyncJobID = null;

      SharingShareFolder(Path, UserPolicy, AclUpdatePolicy, SharedLinkPolicy, true, ref VAsyncJobID, ref SharedFolderID);
      // An empty or null job ID means the folder was shared at once, and SharedFolderID was
      // already filled by SharingShareFolder.
      if (!String.IsNullOrEmpty(VAsyncJobID))
      {
        UInt32 VStartTick = SBDateUtils.__Global.GetTickCount();
        while (true)
        {
          if (SharingCheckShareJobStatus(VAsyncJobID, ref SharedFolderID))
            break;
          //Wait for an interval recommended in Dropbox API help before checking again
          SBThreading.__Global.Sleep(5000);
          // Same polling rule as in RemoveFolderUser. SharedFolderID is passed by ref to the
          // status check, so the caller receives the folder ID set once the job finishes, not only
          // the one returned by the initial call.
          if (((AsyncOperationTimeout > 0) && (SBDateUtils.__Global.TickDiff(VStartTick, SBDateUtils.__Global.GetTickCount()) > (UInt32)(AsyncOperationTimeout))))
            throw new EElDropboxDataStorageError(129087, "Operation timeout");
        }
      }
    }


    //Methods(s) corresponding to /sharing/UnshareFolder API method (plus checking for operation results)
    //Allows an owner or editor (if the ACL update policy allows) of a shared folder to unshare it.
    public void UnshareFolder(String SharedFolderID, bool LeaveACopy)
    {
      String VAsyncJobID = null;
      // This is a throwaway ID holder, because the status check writes through a ref parameter and
      // SharedFolderID is not passed by ref here.
      String VCurrentSharedFolderID = null;

      SharingUnshareFolder(SharedFolderID, LeaveACopy, ref VAsyncJobID);
      if (!String.IsNullOrEmpty(VAsyncJobID))
      {
        UInt32 VStartTick = SBDateUtils.__Global.GetTickCount();
        while (true)
        {
          if (SharingCheckShareJobStatus(VAsyncJobID, ref VCurrentSharedFolderID))
            break;
          //Wait for an interval recommended in Dropbox API help before checking again
          SBThreading.__Global.Sleep(5000);
          // Same polling rule as in RemoveFolderUser: at least one 5000 ms sleep, and no limit
          // when AsyncOperationTimeout is zero or less.
          if (((AsyncOperationTimeout > 0) && (SBDateUtils.__Global.TickDiff(VStartTick, SBDateUtils.__Global.GetTickCount()) > (UInt32)(AsyncOperationTimeout))))
            throw new EElDropboxDataStorageError(129087, "Operation timeout");
        }
      }
    }

    //Methods(s) corresponding to sharing/MountFolder API method
    //Adds a folder to a user's account
    public void MountFolder(String SharedFolderID)
    {
      SharingMountFolder(SharedFolderID);

    }

    //Methods(s) corresponding to /sharing/UnmountFolder API method
    //Removes a folder from a user's account.
    public void UnmountFolder(String SharedFolderID)
    {
      SharingUnmountFolder(SharedFolderID);
    }

    //Methods(s) corresponding to /sharing/RelinquishFileMembership API method
    //The current user relinquishes their membership in the designated file. Once relinquished, the user will no longer have access to the file.
    public void RelinquishFileAccess(String Identifier)
    {
      SharingRelinquishFileMembership(Identifier);
    }

    //Methods(s) corresponding to /sharing/RelinquishFolderMembership API method (plus checking for operation results)
    //The current user relinquishes their membership in the designated shared folder and will no longer have access to the folder.
    //A folder owner cannot relinquish membership in their own folder. This will run synchronously if leave_a_copy is false,
    //and asynchronously if leave_a_copy is true.
    public void RelinquishFolderAccess(String SharedFolderID, bool LeaveACopy)
    {
      String VAsyncJobID = null;
      // This is a throwaway ID holder, because the status check writes through a ref parameter.
      String VCurrentSharedFolderID = null;

      SharingRelinquishFolderMembership(SharedFolderID, LeaveACopy, ref VAsyncJobID);
      // A job ID is returned only when the relinquish runs asynchronously. Otherwise the call has
      // already completed.
      if (!String.IsNullOrEmpty(VAsyncJobID))
      {
        UInt32 VStartTick = SBDateUtils.__Global.GetTickCount();
        while (true)
        {
          if (SharingCheckShareJobStatus(VAsyncJobID, ref VCurrentSharedFolderID))
            break;
          //Wait for an interval recommended in Dropbox API help before checking again
          SBThreading.__Global.Sleep(5000);
          // Same polling rule as in RemoveFolderUser: at least one 5000 ms sleep, and no limit
          // when AsyncOperationTimeout is zero or less.
          if (((AsyncOperationTimeout > 0) && (SBDateUtils.__Global.TickDiff(VStartTick, SBDateUtils.__Global.GetTickCount()) > (UInt32)(AsyncOperationTimeout))))
            throw new EElDropboxDataStorageError(129087, "Operation timeout");
        }
      }
    }

    //Gets the shared link's metadata
    public TElDropboxDataStorageSharedLink AcquireSharedLink(String Link, String SubPath, String Password)
    {
      return SharingGetSharedLinkMetadata(Link, SubPath, Password, null);
    }

    public TElDropboxDataStorageSharedLink AcquireSharedLink(String Link)
    {
      return SharingGetSharedLinkMetadata(Link, "", "", null);
    }

    //Creates a shared link with custom settings. If no settings are given then the default visibility is RequestedVisibility.Public.
    public String CreateSharedLink(String Path, TSBDropboxSharedObjectVisibility Visibility, String Password, DateTime Expires)
    {
      TElDropboxDataStorageSharedLink Result;

      Result = SharingCreateSharedLinkWithSettings(Path, Visibility, Password, Expires);
      try
      {
        // The link is read before the finally block frees the metadata. A null result yields an
        // empty string rather than an exception.
        if (Result != null)
          return Result.Link;
        else
          return "";
      }
      finally
      {
        object tmp = Result;
        SBUtils.__Global.FreeAndNil(ref tmp);
        Result = (TElDropboxDataStorageSharedLink)tmp;
      }
    }


    public String CreateSharedLink(String Path)
    {
      // The defaults are public visibility, no password, and an empty date, which stands for no
      // expiry.
      return CreateSharedLink(Path, TSBDropboxSharedObjectVisibility.sovPublic, "", SBDateUtils.__Global.EmptyDateTime());
    }

    //Download the shared link's file from a user's Dropbox
    public void ReadSharedLink(String Link, Stream Stream)
    {
      ReadSharedLink(Link, "", "", Stream);
    }

    //Download the shared link's file from a user's Dropbox
    public void ReadSharedLink(String Link, String SubPath, String Password, Stream Stream)
    {
      TElDropboxDataStorageSharedLink VSharedLink;

      // The shared-link metadata returned with the download is freed, and only the stream is
      // filled.
      VSharedLink = SharingGetSharedLinkFile(Link, SubPath, Password, Stream, null);
      object tmp = VSharedLink;
      SBUtils.__Global.FreeAndNil(ref tmp);
      VSharedLink = (TElDropboxDataStorageSharedLink)tmp;
    }

    //Returns a list of all shared links of a current account (which can be filtered to account for a given file or its direct links).
    public void ListSharedLinks(TElDataStorageObjectList List)
    {
      ListSharedLinks("", TSBDropboxDataStorageIdentifierType.ditPath, false, List);
    }

    //Returns a list of all shared links of a current account (which can be filtered to account for a given file or its direct links).
    public void ListSharedLinks(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool DirectOnly, TElDataStorageObjectList List)
    {
      String VCursor = null;
      String VCursor1;
      bool VHasMore = false;

      VCursor1 = null;
      // The first page is requested with a null cursor, and VCursor1 is never assigned anything
      // else.
      SharingListSharedLinks(Identifier, IdentifierType, DirectOnly, VCursor1, List, ref VCursor, ref VHasMore);
      while (VHasMore)
      {
        // Continuation pages pass an empty identifier and false for DirectOnly. The cursor alone
        // carries the original filter.
        SharingListSharedLinks("", TSBDropboxDataStorageIdentifierType.ditPath, false, VCursor, List, ref VCursor, ref VHasMore);
      }
    }

    //Returns a list of all shared links of a current account.
    public String[] ListSharedLinks()
    {
      TElDataStorageObjectList List = new TElDataStorageObjectList();
      String[] Result = default(String[]);
      try
      {

        ListSharedLinks(List);
        // The array is sized from the list after all pages are loaded, so its length equals the
        // number of links. An account with no links yields an empty array.
        SBUtils.__Global.SetLength(ref Result, List.Count);
        {
          int stop = List.Count - 1;
          for (int i = 0; i <= stop; i++)
          {
            // Every list entry is assumed to be a shared link, and any other kind would throw on
            // the cast.
            Result[i] = ((TElDropboxDataStorageSharedLink)List[i]).Link;
          }
        }
      }
      finally
      {
        // The list is freed even if listing throws. The link strings are copied out before that
        // happens.
        object tmp = List;
        SBUtils.__Global.FreeAndNil(ref tmp);
        List = (TElDataStorageObjectList)tmp;
      }
      return Result;
    }


    //Modifies the shared link's settings.
    public void ModifySharedLink(String Link, TSBDropboxSharedObjectVisibility Visibility, String Password, DateTime Expires, bool RemoveExpiration)
    {
      TElDropboxDataStorageSharedLink Result;

      // The updated link metadata is not returned to the caller and is freed at once.
      Result = SharingModifySharedLinkSettings(Link, Visibility, Password, Expires, RemoveExpiration);
      object tmp = Result;
      SBUtils.__Global.FreeAndNil(ref tmp);
      Result = (TElDropboxDataStorageSharedLink)tmp;
    }

    //Revokes a shared link.
    //Note that even after revoking a shared link to a file, the file may be accessible if there are shared links leading to any of the file parent folders.
    //To list all shared links that enable access to a specific file, you can use the list_shared_links method with the file as the Identifier argument.
    public void RevokeSharedLink(String Link)
    {
      SharingRevokeSharedLink(Link);
    }

    //Gets shared file metadata.
    public TElDropboxDataStorageSharedFile AcquireSharedFile(String Identifier)
    {
      // An empty set is passed, so no extra actions are requested for the file.
      return SharingGetFileMetadata(Identifier, new TElSet(), null);
    }

  }
}
