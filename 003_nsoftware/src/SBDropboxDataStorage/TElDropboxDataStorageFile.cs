/*
 * Holds the metadata of one Dropbox file and forwards file operations to the owning
 * TElDropboxDataStorage. LoadFromJSON fills the fields from a server JSON object after the base
 * class reads its own. Reset returns them to empty defaults, and Assign and Clone copy them
 * between instances, cloning dates and the FSecMetadata buffer and assigning into this object's
 * own media and sharing sub-objects. Path-based operations (read, write, delete, copy, rename,
 * revisions, previews, links) pass FPathLower to the storage. Sharing operations pass FID and
 * throw when it is empty. GetMostAppropriatePath picks one identifier, preferring revision, then
 * ID, then path.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;

using SBJSON;
using SBCustomCertStorage;
using SBDataStorage;
using SBMessages;
using SBPGPKeys;
using SBStrUtils;
using SBUtils;
using SBVCard;
using SBX509;
using SBStringList;
using SBBaseClasses;

namespace SBDropboxDataStorage {
public class TElDropboxDataStorageFile : TElDropboxDataStorageFileSystemObject {
    /// <summary>
    /// Filled from the JSON "id" key. When it is empty or null, every sharing method below throws
    /// error 129089 without calling the storage.
    /// </summary>
    protected internal string FID;
    protected internal DateTime FClientModified;
    protected internal DateTime FServerModified;
    protected internal string FRevision;
    /// <summary>
    /// Set to -1 by Reset and otherwise taken from the JSON "size" value.
    /// </summary>
    protected internal long FSize;
    protected internal TElDropboxMediaInfo FMediaInfo;
    protected internal TElDropboxFolderSharingInfo FSharingInfo;
    protected internal ArrayList FPropertyGroups;
    protected internal bool FHasExplicitSharedMembers;
    /// <summary>
    /// Byte buffer set to zero length by Reset and cloned by Assign; LoadFromJSON does not touch
    /// it.
    /// </summary>
    protected internal byte[] FSecMetadata;

    protected internal void ClearPropertyGroups() {
    }

    /// <summary>
    /// Fields inherited from the base are loaded first. An absent or empty date string sets the
    /// empty date instead of being parsed, so only non-empty text reaches ISO8601TimeToDateTime.
    /// </summary>
    protected internal override void LoadFromJSON(TElJsonObject Obj) {
        base.LoadFromJSON(Obj);
        FID = (String)Obj.GetStringValue("id");
        String dateText = Obj.GetStringValue("client_modified", "");
        if (!SBStrUtils.__Global.StringIsEmpty(dateText))
            FClientModified = SBDateUtils.__Global.ISO8601TimeToDateTime(dateText);
        else
            FClientModified = SBDateUtils.__Global.EmptyDateTime();
        dateText = Obj.GetStringValue("server_modified", "");
        if (!SBStrUtils.__Global.StringIsEmpty(dateText))
            FServerModified = SBDateUtils.__Global.ISO8601TimeToDateTime(dateText);
        else
            FServerModified = SBDateUtils.__Global.EmptyDateTime();
        FRevision = (String)Obj.GetStringValue("rev", "");
        FSize = Obj.GetIntegerValue("size");
        // media_info and sharing_info are loaded into the existing sub-objects only when the key
        // is present. This method does not reset those objects when a key is absent.
        TElJsonObject child = Obj.GetObjectIfExists("media_info");
        if (child != null)
            FMediaInfo.LoadFromJSON(child);
        child = Obj.GetObjectIfExists("sharing_info");
        if (child != null)
            FSharingInfo.LoadFromJSON(child);
        FHasExplicitSharedMembers = Obj.GetBooleanValue("has_explicit_shared_members", false);
    }

    /// <summary>
    /// The sub-objects and the list are created before Reset, because Reset calls FMediaInfo.Reset
    /// and FSharingInfo.Reset and would hit null references otherwise.
    /// </summary>
    public TElDropboxDataStorageFile(TElDropboxDataStorage AStorage) : base(AStorage) {
        FMediaInfo = new TElDropboxMediaInfo();
        FSharingInfo = new TElDropboxFolderSharingInfo();
        FPropertyGroups = new ArrayList();
        Reset();
    }

    /// <summary>
    /// Each owned object is moved into an Object local, released with FreeAndNil and written back,
    /// because FreeAndNil takes an Object by ref and the typed field cannot be passed directly.
    /// base.Destroy runs last, after the owned objects are gone.
    /// </summary>
    public override void Destroy() {
        ClearPropertyGroups();
        Object obj = FPropertyGroups;
        SBUtils.__Global.FreeAndNil(ref obj);
        FPropertyGroups = (ArrayList)obj;
        obj = FMediaInfo;
        SBUtils.__Global.FreeAndNil(ref obj);
        FMediaInfo = (TElDropboxMediaInfo)obj;
        obj = FSharingInfo;
        SBUtils.__Global.FreeAndNil(ref obj);
        FSharingInfo = (TElDropboxFolderSharingInfo)obj;
        base.Destroy();
    }

    /// <summary>
    /// Base fields are copied from any source. The file-specific fields are copied only when Source
    /// is a TElDropboxDataStorageFile, so any other source type leaves them as they were. Media and
    /// sharing info are assigned into this object's own instances, so the two objects do not share
    /// them.
    /// </summary>
    public override void Assign(TElCustomDataStorageObject Source) {
        base.Assign(Source);
        if (Source is TElDropboxDataStorageFile) {
            FID = (Source as TElDropboxDataStorageFile).FID;
            FClientModified = SBDateUtils.__Global.DateTimeClone((Source as TElDropboxDataStorageFile).FClientModified);
            FServerModified = SBDateUtils.__Global.DateTimeClone((Source as TElDropboxDataStorageFile).FServerModified);
            FRevision = (Source as TElDropboxDataStorageFile).FRevision;
            FSize = (Source as TElDropboxDataStorageFile).FSize;
            FHasExplicitSharedMembers = (Source as TElDropboxDataStorageFile).FHasExplicitSharedMembers;
            FSecMetadata = SBBufferUtils.__Global.CloneArray((Source as TElDropboxDataStorageFile).FSecMetadata);
            FMediaInfo.Assign((Source as TElDropboxDataStorageFile).FMediaInfo);
            FSharingInfo.Assign((Source as TElDropboxDataStorageFile).FSharingInfo);
        }
    }

    /// <summary>
    /// Creates a file object on the same storage and fills it through Assign, so the clone and the
    /// original do not share the sub-objects or the metadata buffer.
    /// </summary>
    public override TElCustomDataStorageObject Clone() {
        TElCustomDataStorageObject copy = new TElDropboxDataStorageFile(FStorage);
        copy.Assign(this);
        return copy;
    }

    /// <summary>
    /// Sets IDs and revision to empty strings, dates to the empty date, size to -1 and FSecMetadata
    /// to zero length, and resets the owned sub-objects in place rather than replacing them.
    /// </summary>
    public override void Reset() {
        base.Reset();
        FID = "";
        FClientModified = SBDateUtils.__Global.EmptyDateTime();
        FServerModified = SBDateUtils.__Global.EmptyDateTime();
        FRevision = "";
        FSize = -1;
        FMediaInfo.Reset();
        FSharingInfo.Reset();
        ClearPropertyGroups();
        FHasExplicitSharedMembers = false;
        SBUtils.__Global.SetLength(ref FSecMetadata, 0);
    }

    public override bool MatchesTag(String Tag) {
        return SBStrUtils.__Global.StringEquals(Tag, "file");
    }

    /// <summary>
    /// Returns true with one identifier in ID and its kind in IDType, checking revision, then FID,
    /// then FPathLower. The UsePath, UseRev and UseID flags are not read; only which fields are
    /// non-empty decides. Example: FRevision "abc" gives ID "rev:abc" and ditRevision. With
    /// FRevision empty and FID "x1", it gives "x1" and ditID.
    /// </summary>
    public bool GetMostAppropriatePath(bool UsePath, bool UseRev, bool UseID, ref String ID, ref TSBDropboxDataStorageIdentifierType IDType) {
        bool result = true;
        String value = FRevision;
        int revLength;
        if (value != null)
            revLength = value.Length;
        else
            revLength = 0;
        if (revLength > 0) {
            ID = FRevision;
            // The "rev:" prefix is added only when missing, so "rev:abc" stays as it is and "abc"
            // becomes "rev:abc".
            if (!SBStrUtils.__Global.StringStartsWith(ID, "rev:"))
                ID = "rev:" + ID;
            IDType = TSBDropboxDataStorageIdentifierType.ditRevision;
        } else {
            value = FID;
            int idLength;
            if (value != null)
                idLength = value.Length;
            else
                idLength = 0;
            if (idLength > 0) {
                ID = FID;
                IDType = TSBDropboxDataStorageIdentifierType.ditID;
            } else {
                value = FPathLower;
                int pathLength;
                if (value != null)
                    pathLength = value.Length;
                else
                    pathLength = 0;
                if (pathLength > 0) {
                    ID = FPathLower;
                    IDType = TSBDropboxDataStorageIdentifierType.ditPath;
                } else
                    result = false;
            }
        }
        return result;
    }

    public override bool IsMetadataObject() {
        return FStorage.IsMetadataObject(FPathLower);
    }

    /// <summary>
    /// Always false for a file, without asking the storage.
    /// </summary>
    public override bool IsMetadataDirectory() {
        return false;
    }

    public override bool Exists() {
        return FStorage.ObjectExists(FPathLower);
    }

    public override void Refresh() {
        FStorage.RefreshObject(this);
    }

    public override void Delete() {
        FStorage.DeleteObject(FPathLower);
    }

    public override void DeletePermanently() {
        FStorage.DeleteObjectPermanently(FPathLower);
    }

    public override TElDropboxDataStorageFileSystemObject Copy(String DestPath, TElCustomDataStorageSecurityHandler NewHandler) {
        return (TElDropboxDataStorageFileSystemObject)FStorage.CopyObject(FPathLower, DestPath, NewHandler);
    }

    public override TElDropboxDataStorageFileSystemObject Copy(String DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler) {
        return (TElDropboxDataStorageFileSystemObject)FStorage.CopyObject(FPathLower, DestPath, AllowSharedFolder, AutoRename, NewHandler);
    }

    public override String CreateCopyReference() {
        return FStorage.CreateCopyReference(FPathLower);
    }

    public override void Rename(String DestPath) {
        FStorage.RenameObject(FPathLower, DestPath);
    }

    /// <summary>
    /// SourcePath is not used; the object's own FPathLower is always the source of the rename.
    /// </summary>
    public override void Rename(String SourcePath, String DestPath, bool AllowSharedFolder, bool AutoRename) {
        FStorage.RenameObject(FPathLower, DestPath, AllowSharedFolder, AutoRename);
    }

    public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler) {
        FStorage.WriteObject(FPathLower, Data, Handler);
    }

    public void Write(String ContentType, TSBDropboxDataStorageWriteMode WriteMode, String Rev, bool AutoRename, DateTime ClientModified, bool Mute, Stream Data, TElCustomDataStorageSecurityHandler Handler) {
        FStorage.WriteObject(FPathLower, ContentType, WriteMode, Rev, AutoRename, ClientModified, Mute, Data, Handler);
    }

    public void Read(Stream Strm) {
        FStorage.ReadObject(FPathLower, Strm);
    }

    /// <summary>
    /// Read is passed by ref, so the storage call can report a count back to the caller.
    /// </summary>
    public void ReadBlock(Stream Strm, long Offset, long Size, ref long Read) {
        FStorage.ReadBlock(FPathLower, Strm, Offset, Size, ref Read);
    }

    public void GetPreview(Stream Strm) {
        FStorage.GetPreview(FPathLower, Strm);
    }

    public String GetDirectLink() {
        return FStorage.GetDirectLink(FPathLower);
    }

    public void GetThumbnail(String ImageFormat, TSBDropboxImageSize Size, Stream Stream) {
        FStorage.GetThumbnail(FPathLower, ImageFormat, Size, Stream);
    }

    public void Restore(String Rev) {
        FStorage.RestoreObject(FPathLower, Rev);
    }

    public void ListRevisions(TElDataStorageObjectList Objects) {
        FStorage.ListRevisions(FPathLower, Objects);
    }

    public void ListRevisions(int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted) {
        FStorage.ListRevisions(FPathLower, MaxRevisions, Objects, ref IsDeleted);
    }

    /// <summary>
    /// Sharing calls need the file ID. A null or empty FID, as after Reset, raises 129089 before
    /// FStorage is called.
    /// </summary>
    public void InviteUsers(TElStringList Users, String InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel) {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.InviteFileUsers(FID, Users, InvitationMessage, IsComment, Quiet, AccessLevel);
    }

    /// <summary>
    /// Same FID guard as InviteUsers; the user is removed by file ID, not by path.
    /// </summary>
    public void RemoveUser(String User) {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.RemoveFileUser(FID, User);
    }

    /// <summary>
    /// Same FID guard; unsharing is addressed by file ID.
    /// </summary>
    public void Unshare() {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.UnshareFile(FID);
    }

    public void UpdateUser(String User, TSBDropboxObjectAccessLevel AccessLevel) {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.UpdateFileUser(FID, User, AccessLevel);
    }

    /// <summary>
    /// Same FID guard; access is relinquished by file ID.
    /// </summary>
    public void RelinquishAccess() {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.RelinquishFileAccess(FID);
    }

    public void ListUsers(bool IncludeInherited, ArrayList List) {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.ListSharedFileUsers(FID, IncludeInherited, List);
    }

    /// <summary>
    /// Same guard and call as the overload above, with an Actions set passed through to the
    /// storage.
    /// </summary>
    public void ListUsers(TElSet Actions, bool IncludeInherited, ArrayList List) {
        String id = FID;
        int idLength;
        if (id != null)
            idLength = id.Length;
        else
            idLength = 0;
        if (idLength == 0)
            throw new EElDropboxDataStorageError(129089, "File is not shared");
        FStorage.ListSharedFileUsers(FID, Actions, IncludeInherited, List);
    }

    /// <summary>
    /// Read-only views of the loaded state. MediaInfo and SharingInfo return the owned instances,
    /// which Destroy frees.
    /// </summary>
    public String ID { get { return FID; } }

    public DateTime ClientModified { get { return FClientModified; } }

    public DateTime ServerModified { get { return FServerModified; } }

    public String Revision { get { return FRevision; } }

    public long Size { get { return FSize; } }

    public TElDropboxMediaInfo MediaInfo { get { return FMediaInfo; } }

    public TElDropboxFolderSharingInfo SharingInfo { get { return FSharingInfo; } }

    public bool HasExplicitSharedMembers { get { return FHasExplicitSharedMembers; } }

}
}
