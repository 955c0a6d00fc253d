/*
 * Represents a Dropbox entry tagged "deleted" and binds it to its owning TElDropboxDataStorage
 * through FStorage. The existence, refresh and metadata checks pass the FPathLower path to that
 * storage. Every delete, copy, copy-reference and rename override throws
 * EElDropboxDataStorageError instead of calling the storage. Restore and the two ListRevisions
 * overloads also go to the storage with the same path, plus a revision string or a revision limit.
 */
using System;

using SBDataStorage;
using SBMessages;
using SBPGPKeys;
using SBStrUtils;
using SBUtils;
using SBVCard;
using SBX509;

namespace SBDropboxDataStorage {
public class TElDropboxDataStorageDeletedObject : TElDropboxDataStorageFileSystemObject {
    public override TElCustomDataStorageObject Clone() {
        // Builds a new instance bound to the same storage and copies state through Assign, so the
        // copy stays a deleted object rather than another subtype.
        TElCustomDataStorageObject copy = new TElDropboxDataStorageDeletedObject(FStorage);
        copy.Assign(this);
        return copy;
    }

    public override bool MatchesTag(String Tag) {
        return SBStrUtils.__Global.StringEquals(Tag, "deleted");
    }

    public override bool Exists() {
        return FStorage.ObjectExists(FPathLower);
    }

    public override void Refresh() {
        FStorage.RefreshObject(this);
    }

    public override bool IsMetadataObject() {
        return FStorage.IsMetadataObject(FPathLower);
    }

    public override bool IsMetadataDirectory() {
        return FStorage.IsMetadataDirectory(FPathLower);
    }

    /// <summary>
    /// Both delete variants fail with code 129090; nothing is sent to the storage.
    /// </summary>
    public override void Delete() {
        throw new EElDropboxDataStorageError(129090, "Cannot delete a deleted object");
    }

    public override void DeletePermanently() {
        throw new EElDropboxDataStorageError(129090, "Cannot delete a deleted object");
    }

    public override TElDropboxDataStorageFileSystemObject Copy(String DestPath, TElCustomDataStorageSecurityHandler NewHandler) {
        throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
    }

    public override TElDropboxDataStorageFileSystemObject Copy(String DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler) {
        throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
    }

    public override String CreateCopyReference() {
        throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
    }

    /// <summary>
    /// Rename reuses the copy error code 129091 and its copy message.
    /// </summary>
    public override void Rename(String DestPath) {
        throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
    }

    public override void Rename(String SourcePath, String DestPath, bool AllowSharedFolder, bool AutoRename) {
        throw new EElDropboxDataStorageError(129091, "Cannot copy a deleted object");
    }

    public void Restore(String Rev) {
        FStorage.RestoreObject(FPathLower, Rev);
    }

    public void ListRevisions(TElDataStorageObjectList Objects) {
        FStorage.ListRevisions(FPathLower, Objects);
    }

    /// <summary>
    /// IsDeleted is passed by ref, so the storage call can write a value back to the caller.
    /// </summary>
    public void ListRevisions(int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted) {
        FStorage.ListRevisions(FPathLower, MaxRevisions, Objects, ref IsDeleted);
    }

    public TElDropboxDataStorageDeletedObject(TElDropboxDataStorage AStorage) : base(AStorage) {
    }

}
}
