namespace SBGoogleDriveDataStorage
{
    #region Import
    using System;
    using System.IO;
    using SBStrUtils;
    using SBUtils;
    using SBX509;
    using SBSharedResource;
    using SBAlgorithmicUtils;
    using SBHashFunction;
    using SBCRLCommon;
    using SBHTTPSClient;
    using SBHTTPCommon;
    using SBJSON;
    using SBDataStorage;
    #endregion
    
    #region SBGoogleDriveDataStorage.TElGoogleDriveDataStorage
    /// <summary>
    /// Data storage component for Google Drive.
    /// </summary>
    public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
    {
        #region Public Methods
        /// <summary>
        /// Copies an object to the destination folder.
        /// </summary>
        /// <param name="Obj">The object to copy. Could be any item object.</param>
        /// <param name="NewName">New object name.</param>
        /// <param name="NewDescription">New object description.</param>
        /// <param name="Destination">Destination folder. Specify <b>null</b> (<b>Nil</b> in Pascal) to copy  the object to the storage root folder.</param>
        /// <returns>New object, if successful</returns>
        public TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, string NewName, string NewDescription, TElGoogleDriveFolder Destination)
        {
            TElGoogleDriveDataStorage e = this;
            TElCustomDataStorageSecurityHandler t = null;
            // The copy keeps the source object's starred flag; only the name and description can
            // change. The context is released in the finally block whether the copy succeeds or
            // throws.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCopyContext f = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCopyContext(NewName, NewDescription, Obj.Starred, e.ConvertParent(Destination), false, SBStrUtils.__Global.EmptyString);
            try {
                // The security handler starts as null and is passed by reference, but this method
                // ignores whatever DSCopyObject leaves in it. The result is cast with "as", so a
                // copied object of another type comes back as null.
                return (e.DSCopyObject(Obj, f, ref t, null) as TElGoogleDriveDataStorageObject);
            } finally {
                object __tempObject1 = f;
                SBUtils.__Global.FreeAndNil(ref __tempObject1);
                f = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCopyContext)__tempObject1;
            }
        }
        
        /// <summary>
        /// Copies an object to the Team Drive.
        /// </summary>
        /// <param name="Obj">The object to copy. Could be any item object.</param>
        /// <param name="Destination">The destination Team Drive. Specify Null (Nil in Pascal) to copy it to the account storage root folder.</param>
        /// <returns>New object, if successful</returns>
        public TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveTeamDrive Destination)
        {
            TElGoogleDriveDataStorage a = this;
            // The source's current name and description are reused, so the copy matches the
            // original apart from where it lives.
            return a.CopyObject(Obj, Obj.Name, Obj.Description, Destination);
        }
        
        /// <summary>
        /// Copies an object to the destination folder.
        /// </summary>
        /// <param name="Obj">The object to copy. Could be any item object.</param>
        /// <param name="NewName">New object name.</param>
        /// <param name="NewDescription">New object description.</param>
        /// <param name="Destination">The destination Team Drive. Specify Null (Nil in Pascal) to copy it to the account storage root folder.</param>
        /// <returns>New object, if successful</returns>
        public TElGoogleDriveDataStorageObject CopyObject(TElGoogleDriveDataStorageObject Obj, string NewName, string NewDescription, TElGoogleDriveTeamDrive Destination)
        {
            TElGoogleDriveDataStorage e = this;
            TElCustomDataStorageSecurityHandler t = null;
            // This is the same copy as the folder overload, except the parent list is built from a
            // Team Drive.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCopyContext f = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCopyContext(NewName, NewDescription, Obj.Starred, e.ConvertParent(Destination), false, SBStrUtils.__Global.EmptyString);
            try {
                return (e.DSCopyObject(Obj, f, ref t, null) as TElGoogleDriveDataStorageObject);
            } finally {
                object __tempObject1 = f;
                SBUtils.__Global.FreeAndNil(ref __tempObject1);
                f = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCopyContext)__tempObject1;
            }
        }
        
        /// <summary>
        /// Creates a new folder.
        /// </summary>
        /// <param name="AName">Folder name.</param>
        /// <param name="ADescription">Folder description.</param>
        /// <returns>The new folder</returns>
        public TElGoogleDriveFolder CreateFolder(string AName, string ADescription)
        {
            TElGoogleDriveDataStorage f = this;
            string[] a = null;
            SBUtils.__Global.SetLength(ref a, 1);
            // The literal "root" is the parent ID used when no folder is given. Here the new
            // folder is always created at the top level of the account storage.
            a[0] = "root";
            // FileInsert runs before the try block. If it throws, no folder or JSON object exists
            // yet, so there is nothing to release.
            TElJsonObject b = f.FileInsert(AName, ADescription, "application/vnd.google-apps.folder", false, a, false, SBStrUtils.__Global.EmptyString);
            TElGoogleDriveFolder c;
            object d;
            try {
                // The parent array is only needed for the insert request. It is released as soon
                // as the request returns.
                SBUtils.__Global.ReleaseArray(ref a);
                c = new TElGoogleDriveFolder(this);
                try {
                    // If loading the folder from the JSON response fails, the half-built folder is
                    // freed and the exception is rethrown, so the caller never gets a partly
                    // loaded object. The JSON response is freed in the finally block either way.
                    c.Load(b, false);
                } catch (System.Exception) {
                    d = c;
                    SBUtils.__Global.FreeAndNil(ref d);
                    c = (TElGoogleDriveFolder)d;
                    throw;
                }
            } finally {
                d = b;
                SBUtils.__Global.FreeAndNil(ref d);
                b = (TElJsonObject)d;
            }
            return c;
        }
        
        /// <summary>
        /// Creates a new folder.
        /// </summary>
        /// <param name="AParent">Parent folder. Use null (Nil in Pascal) for storage root folder.</param>
        /// <param name="AName">Folder name.</param>
        /// <param name="ADescription">Folder description.</param>
        /// <returns>The new folder</returns>
        public TElGoogleDriveFolder CreateFolder(TElGoogleDriveFolder AParent, string AName, string ADescription)
        {
            TElGoogleDriveDataStorage f = this;
            // Unlike the parameterless overload, the parent list comes from ConvertParent, so this
            // method follows that helper's handling of a null folder.
            string[] a = f.ConvertParent(AParent);
            TElJsonObject b = f.FileInsert(AName, ADescription, "application/vnd.google-apps.folder", false, a, false, SBStrUtils.__Global.EmptyString);
            TElGoogleDriveFolder c;
            object d;
            try {
                SBUtils.__Global.ReleaseArray(ref a);
                c = new TElGoogleDriveFolder(this);
                try {
                    c.Load(b, false);
                } catch (System.Exception) {
                    d = c;
                    SBUtils.__Global.FreeAndNil(ref d);
                    c = (TElGoogleDriveFolder)d;
                    throw;
                }
            } finally {
                d = b;
                SBUtils.__Global.FreeAndNil(ref d);
                b = (TElJsonObject)d;
            }
            return c;
        }
        
        /// <summary>
        /// Creates a new folder in the specified Google drive.
        /// </summary>
        /// <param name="AParent">Parent drive. Use null (Nil in Pascal) for storage root folder.</param>
        /// <param name="AName">Folder name.</param>
        /// <param name="ADescription">Folder description.</param>
        /// <returns>The new folder</returns>
        public TElGoogleDriveFolder CreateFolder(TElGoogleDriveTeamDrive AParent, string AName, string ADescription)
        {
            TElGoogleDriveDataStorage f = this;
            // The Team Drive overload differs only in how the parent list is produced. The insert,
            // load and cleanup order is the same as for folders.
            string[] a = f.ConvertParent(AParent);
            TElJsonObject b = f.FileInsert(AName, ADescription, "application/vnd.google-apps.folder", false, a, false, SBStrUtils.__Global.EmptyString);
            TElGoogleDriveFolder c;
            object d;
            try {
                SBUtils.__Global.ReleaseArray(ref a);
                c = new TElGoogleDriveFolder(this);
                try {
                    c.Load(b, false);
                } catch (System.Exception) {
                    d = c;
                    SBUtils.__Global.FreeAndNil(ref d);
                    c = (TElGoogleDriveFolder)d;
                    throw;
                }
            } finally {
                d = b;
                SBUtils.__Global.FreeAndNil(ref d);
                b = (TElJsonObject)d;
            }
            return c;
        }
        
        /// <summary>
        /// Creates a new data storage object.
        /// </summary>
        /// <param name="AName">Object name.</param>
        /// <param name="ADescription">Object description.</param>
        /// <param name="AMimeType">Object MIME type.</param>
        /// <param name="AStarred">Whether the object is starred.</param>
        /// <param name="Handler">Object security handler.</param>
        public TElGoogleDriveDataStorageObject CreateObject(string AName, string ADescription, string AMimeType, bool AStarred, TElCustomDataStorageSecurityHandler Handler)
        {
            TElGoogleDriveDataStorage f = this;
            string[] a = null;
            SBUtils.__Global.SetLength(ref a, 1);
            a[0] = "root";
            // The creation context carries the metadata and parent IDs. DSWriteObject receives it
            // in place of an existing object to write to.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext(AName, ADescription, AMimeType, AStarred, a, false, SBStrUtils.__Global.EmptyString);
            // An empty memory stream is written with length 0. The object is created on the server
            // with metadata only and no content.
            MemoryStream c = new System.IO.MemoryStream();
            TElGoogleDriveDataStorageObject d;
            try {
                f.DSWriteObject(c, 0L, null, b, Handler);
                // The created object is taken from the context. The context's reference is then
                // cleared, so freeing the context in the finally block no longer refers to the
                // object being returned.
                d = b.CreatedObject;
                b.CreatedObject = null;
            } finally {
                object e = c;
                SBUtils.__Global.FreeAndNil(ref e);
                c = (MemoryStream)e;
                e = b;
                SBUtils.__Global.FreeAndNil(ref e);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext)e;
                // The parent array is released last, after the context that was built from it.
                SBUtils.__Global.ReleaseArray(ref a);
            }
            return d;
        }
        
        /// <summary>
        /// Creates a new data storage object.
        /// </summary>
        /// <param name="AParent">Parent folder. Use null (Nil in Pascal) for storage root folder.</param>
        /// <param name="AName">Object name.</param>
        /// <param name="ADescription">Object description.</param>
        /// <param name="AMimeType">Object MIME type.</param>
        /// <param name="AStarred">Whether the object is starred.</param>
        /// <param name="Handler">Object security handler.</param>
        public TElGoogleDriveDataStorageObject CreateObject(TElGoogleDriveFolder AParent, string AName, string ADescription, string AMimeType, bool AStarred, TElCustomDataStorageSecurityHandler Handler)
        {
            TElGoogleDriveDataStorage f = this;
            string[] a = f.ConvertParent(AParent);
            // This works like the root overload, but the parent IDs come from ConvertParent for
            // the given folder.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext(AName, ADescription, AMimeType, AStarred, a, false, SBStrUtils.__Global.EmptyString);
            MemoryStream c = new System.IO.MemoryStream();
            TElGoogleDriveDataStorageObject d;
            try {
                f.DSWriteObject(c, 0L, null, b, Handler);
                d = b.CreatedObject;
                b.CreatedObject = null;
            } finally {
                object e = c;
                SBUtils.__Global.FreeAndNil(ref e);
                c = (MemoryStream)e;
                e = b;
                SBUtils.__Global.FreeAndNil(ref e);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext)e;
                SBUtils.__Global.ReleaseArray(ref a);
            }
            return d;
        }
        
        /// <summary>
        /// Creates a new data storage object in the specified Google drive.
        /// </summary>
        /// <param name="AParent">Parent drive. Use null (Nil in Pascal) for storage  root folder.</param>
        /// <param name="AName">Object name.</param>
        /// <param name="ADescription">Object description.</param>
        /// <param name="AMimeType">Object MIME type.</param>
        /// <param name="AStarred">Whether the object is starred.</param>
        /// <param name="Handler">Object security handler.</param>
        public TElGoogleDriveDataStorageObject CreateObject(TElGoogleDriveTeamDrive AParent, string AName, string ADescription, string AMimeType, bool AStarred, TElCustomDataStorageSecurityHandler Handler)
        {
            TElGoogleDriveDataStorage f = this;
            string[] a = f.ConvertParent(AParent);
            // This is the Team Drive variant of object creation; everything after building the
            // parent list is identical.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext(AName, ADescription, AMimeType, AStarred, a, false, SBStrUtils.__Global.EmptyString);
            MemoryStream c = new System.IO.MemoryStream();
            TElGoogleDriveDataStorageObject d;
            try {
                f.DSWriteObject(c, 0L, null, b, Handler);
                d = b.CreatedObject;
                b.CreatedObject = null;
            } finally {
                object e = c;
                SBUtils.__Global.FreeAndNil(ref e);
                c = (MemoryStream)e;
                e = b;
                SBUtils.__Global.FreeAndNil(ref e);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveDataStorageObjectCreationContext)e;
                SBUtils.__Global.ReleaseArray(ref a);
            }
            return d;
        }
        
        /// <summary>
        /// Returns account information.
        /// </summary>
        /// <returns>The account information.</returns>
        public TElGoogleDriveAccountInfo GetAccountInfo()
        {
            TElGoogleDriveDataStorage e = this;
            // If AboutGet throws, nothing has been allocated yet, so no cleanup is needed.
            TElJsonObject a = e.AboutGet(SBStrUtils.__Global.EmptyString, null);
            TElGoogleDriveAccountInfo b = new TElGoogleDriveAccountInfo(this);
            object c;
            try {
                // On success, only the raw JSON is freed and the loaded account info is returned.
                // On failure, both the account info and the JSON are freed before the exception is
                // rethrown.
                b.Load(a, false);
                c = a;
                SBUtils.__Global.FreeAndNil(ref c);
                a = (TElJsonObject)c;
            } catch (System.Exception) {
                c = b;
                SBUtils.__Global.FreeAndNil(ref c);
                b = (TElGoogleDriveAccountInfo)c;
                c = a;
                SBUtils.__Global.FreeAndNil(ref c);
                a = (TElJsonObject)c;
                throw;
            }
            return b;
        }
        
        /// <summary>
        /// Obtains the object thumbnail.
        /// </summary>
        /// <param name="Obj">Object to whose thumbnail to obtain.</param>
        /// <param name="Stream">Stream to save the thumbnail to.</param>
        /// <returns>
        /// True if the thumbnail has been obtained, false otherwise.
        /// </returns>
        public bool GetObjectThumbnail(TElGoogleDriveDataStorageObject Obj, Stream Stream)
        {
            bool a = false;
            // An object with no thumbnail link returns false without sending any request.
            if (SBStrUtils.__Global.StringIsEmpty(Obj.FThumbnailLink))
                return a;
            // The shared HTTP client's output is pointed at the caller's stream for this one
            // request. The finally block restores FHttpOutput so later REST calls write their
            // responses back to the component's own buffer.
            FHttpClient.OutputStream = Stream;
            try {
                // Only status 200 counts as success. Any other status returns false, even if the
                // server wrote data into the stream.
                a = (FHttpClient.Get(Obj.FThumbnailLink) == 200);
            } finally {
                FHttpClient.OutputStream = FHttpOutput;
            }
            return a;
        }
        
        /// <summary>
        /// Lists the folder (a null parent for root).
        /// </summary>
        /// <param name="Parent">Folder to list. Use <b>null</b> for storage root folder.</param>
        /// <param name="Objects">List of objects in the folder.</param>
        public void List(TElGoogleDriveFolder Parent, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null parent delegates to the base List overload that takes only the list, not to a
            // query built here.
            if (Parent == null)
                d.List(Objects);
            else {
                // The folder ID is placed inside the query quotes as is. Only names go through
                // EscapeQueryValue.
                string a = string.Format("(\"{0}\" in parents) and (trashed=false)", new object[]{Parent.ID});
                // The two empty strings and the 0 are the remaining list options. This overload
                // does not request Team Drive items.
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    // The query string is released after the list options that reference it.
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Lists the folder (a null parent for root).
        /// </summary>
        /// <param name="Parent">Folder to list. Use <b>null</b> for storage root folder.</param>
        /// <param name="ObjectName">List objects with this name.</param>
        /// <param name="Objects">List of objects in the folder.</param>
        public void List(TElGoogleDriveFolder Parent, string ObjectName, TElDataStorageObjectList Objects)
        {
            // With a null parent the query has no "in parents" clause. It matches non-trashed
            // items with this name anywhere in the storage, not only in the root folder.
            string a;
            if (Parent == null)
                a = string.Format("trashed=false and name=\"{0}\"", new object[]{EscapeQueryValue(ObjectName)});
            else
                a = string.Format("trashed=false and name=\"{0}\" and \"{1}\" in parents", new object[]{EscapeQueryValue(ObjectName), Parent.ID});
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
            try {
                DSList((object)b, Objects);
            } finally {
                object c = b;
                SBUtils.__Global.FreeAndNil(ref c);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                SBUtils.__Global.ReleaseString(ref a);
            }
        }
        
        /// <summary>
        /// Lists the folder (a null parent for root).
        /// </summary>
        /// <param name="Parent">Folder to list. Use <b>null</b> for storage root folder.</param>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <param name="Objects">List of objects in the folder.</param>
        public void List(TElGoogleDriveFolder Parent, bool IncludeTeamDriveItems, string TeamDriveId, TElDataStorageObjectList Objects)
        {
            // With a null parent the filter is just "trashed=false". That lists every non-trashed
            // item visible under the chosen Team Drive options, not only the root folder's
            // children.
            string a;
            if (Parent == null)
                a = "trashed=false";
            else
                a = string.Format("(\"{0}\" in parents) and (trashed=false)", new object[]{Parent.ID});
            // The two extra arguments pass the Team Drive inclusion flag and drive ID through to
            // the list options. An empty drive ID means all available drives, according to the
            // parameter docs.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
            try {
                DSList((object)b, Objects);
            } finally {
                object c = b;
                SBUtils.__Global.FreeAndNil(ref c);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                SBUtils.__Global.ReleaseString(ref a);
            }
        }
        
        /// <summary>
        /// Lists the folder (a null parent for root).
        /// </summary>
        /// <param name="Parent">Folder to list. Use <b>null</b> for storage root folder.</param>
        /// <param name="ObjectName">List objects with this name.</param>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <param name="Objects">List of objects in the folder.</param>
        public void List(TElGoogleDriveFolder Parent, string ObjectName, bool IncludeTeamDriveItems, string TeamDriveId, TElDataStorageObjectList Objects)
        {
            string a;
            if (Parent == null)
                a = string.Format("trashed=false and name=\"{0}\"", new object[]{EscapeQueryValue(ObjectName)});
            else
                a = string.Format("trashed=false and name=\"{0}\" and \"{1}\" in parents", new object[]{EscapeQueryValue(ObjectName), Parent.ID});
            // This has the same name filtering as the non-Team-Drive overload, with the caller's
            // Team Drive options added.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
            try {
                DSList((object)b, Objects);
            } finally {
                object c = b;
                SBUtils.__Global.FreeAndNil(ref c);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                SBUtils.__Global.ReleaseString(ref a);
            }
        }
        
        /// <summary>
        /// Lists the folder (a null parent for the Team Drive root).
        /// </summary>
        /// <param name="Parent">Folder to list. Use <b>null</b> for Team Drive root.</param>
        /// <param name="Objects">List of objects in the folder.</param>
        public void List(TElGoogleDriveTeamDrive Parent, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null Team Drive falls back to the plain account listing, not to a Team Drive root.
            if (Parent == null)
                d.List(Objects);
            else {
                string a = string.Format("(\"{0}\" in parents) and (trashed=false)", new object[]{Parent.ID});
                // For a Team Drive parent, Team Drive items are always included, and the search is
                // limited to that drive's ID.
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent.ID);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Lists the folder (a null parent for the Team Drive root).
        /// </summary>
        /// <param name="Parent">Folder to list. Use <b>null</b> for Team Drive root.</param>
        /// <param name="ObjectName">List objects with this name.</param>
        /// <param name="Objects">List of objects in the folder.</param>
        public void List(TElGoogleDriveTeamDrive Parent, string ObjectName, TElDataStorageObjectList Objects)
        {
            string a;
            if (Parent == null)
                a = string.Format("trashed=false and name=\"{0}\"", new object[]{EscapeQueryValue(ObjectName)});
            else
                a = string.Format("trashed=false and name=\"{0}\" and \"{1}\" in parents", new object[]{EscapeQueryValue(ObjectName), Parent.ID});
            // With a null Team Drive, Team Drive items are still included, but the drive ID is
            // empty. The name search therefore spans all available drives.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent == null ? SBStrUtils.__Global.EmptyString : Parent.ID);
            try {
                DSList((object)b, Objects);
            } finally {
                object c = b;
                SBUtils.__Global.FreeAndNil(ref c);
                b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                SBUtils.__Global.ReleaseString(ref a);
            }
        }
        
        /// <summary>
        /// Returns the list of all folders.
        /// </summary>
        /// <param name="Objects">List of all folders matching the query.</param>
        public void ListFolders(TElDataStorageObjectList Objects)
        {
            // This matches every non-trashed folder regardless of its parent, so nested folders
            // are listed next to top-level ones.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions a = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions("(mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
            try {
                DSList((object)a, Objects);
            } finally {
                object b = a;
                SBUtils.__Global.FreeAndNil(ref b);
                a = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)b;
            }
        }
        
        /// <summary>
        /// Returns the list of folders.
        /// </summary>
        /// <param name="Parent">Root folder to search in.</param>
        /// <param name="Objects">List of all folders matching criteria.</param>
        public void ListFolders(TElGoogleDriveFolder Parent, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null parent widens the listing to all folders rather than to the root folder's
            // children.
            if (Parent == null)
                d.ListFolders(Objects);
            else {
                // The folder filter adds a parent clause. Only direct child folders of Parent are
                // returned.
                string a = string.Format("(\"{0}\" in parents) and (mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", new object[]{Parent.ID});
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Returns the list of all folders.
        /// </summary>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <param name="Objects">List of all folders matching the query.</param>
        public void ListFolders(bool IncludeTeamDriveItems, string TeamDriveId, TElDataStorageObjectList Objects)
        {
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions a = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions("(mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
            try {
                DSList((object)a, Objects);
            } finally {
                object b = a;
                SBUtils.__Global.FreeAndNil(ref b);
                a = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)b;
            }
        }
        
        /// <summary>
        /// Returns the list of folders.
        /// </summary>
        /// <param name="Parent">Root folder to search in.</param>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <param name="Objects">List of all folders matching criteria.</param>
        public void ListFolders(TElGoogleDriveFolder Parent, bool IncludeTeamDriveItems, string TeamDriveId, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null parent forwards the Team Drive options to the all-folders overload, so they
            // still apply.
            if (Parent == null)
                d.ListFolders(IncludeTeamDriveItems, TeamDriveId, Objects);
            else {
                string a = string.Format("(\"{0}\" in parents) and (mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", new object[]{Parent.ID});
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Returns the list of folders.
        /// </summary>
        /// <param name="Parent">Root folder to search in (specify null for Team Drive root).</param>
        /// <param name="Objects">List of all folders matching criteria.</param>
        public void ListFolders(TElGoogleDriveTeamDrive Parent, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null Team Drive falls back to all folders in the account storage, without Team
            // Drive options.
            if (Parent == null)
                d.ListFolders(Objects);
            else {
                string a = string.Format("(\"{0}\" in parents) and (mimeType=\"application/vnd.google-apps.folder\") and (trashed=false)", new object[]{Parent.ID});
                // Listing is limited to that drive by its ID, with Team Drive items always
                // included.
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent.ID);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Returns the list of all trashed files and folders.
        /// </summary>
        /// <param name="Objects">List of all objects matching the query.</param>
        public void ListTrashed(TElDataStorageObjectList Objects)
        {
            // This returns every trashed item, whatever its parent.
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions a = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions("trashed=true", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
            try {
                DSList((object)a, Objects);
            } finally {
                object b = a;
                SBUtils.__Global.FreeAndNil(ref b);
                a = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)b;
            }
        }
        
        /// <summary>
        /// Returns the list of trashed items (files and directories).
        /// </summary>
        /// <param name="Parent">The folder to search in (specify nil for the root uder the Google Drive storage).</param>
        /// <param name="Objects">List of objects trashed in the folder.</param>
        public void ListTrashed(TElGoogleDriveFolder Parent, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null parent widens the listing to every trashed item.
            if (Parent == null)
                d.ListTrashed(Objects);
            else {
                // The filter finds trashed items whose parent list contains this folder.
                string a = string.Format("(\"{0}\" in parents) and (trashed=true)", new object[]{Parent.ID});
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Returns the list of all trashed files and folders.
        /// </summary>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <param name="Objects">List of all objects matching the query.</param>
        public void ListTrashed(bool IncludeTeamDriveItems, string TeamDriveId, TElDataStorageObjectList Objects)
        {
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions a = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions("trashed=true", SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
            try {
                DSList((object)a, Objects);
            } finally {
                object b = a;
                SBUtils.__Global.FreeAndNil(ref b);
                a = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)b;
            }
        }
        
        /// <summary>
        /// Returns the list of trashed items (files and directories).
        /// </summary>
        /// <param name="Parent">The folder to search in (specify nil for the root uder the Google Drive storage).</param>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <param name="Objects">List of objects trashed in the folder.</param>
        public void ListTrashed(TElGoogleDriveFolder Parent, bool IncludeTeamDriveItems, string TeamDriveId, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            // A null parent keeps the caller's Team Drive options when widening to all trashed
            // items.
            if (Parent == null)
                d.ListTrashed(IncludeTeamDriveItems, TeamDriveId, Objects);
            else {
                string a = string.Format("(\"{0}\" in parents) and (trashed=true)", new object[]{Parent.ID});
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, IncludeTeamDriveItems, TeamDriveId);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Returns the list of trashed items (files and directories).
        /// </summary>
        /// <param name="Parent">The folder to search in (specify nil for the root uder the Google Drive storage).</param>
        /// <param name="Objects">List of objects trashed in the folder.</param>
        public void ListTrashed(TElGoogleDriveTeamDrive Parent, TElDataStorageObjectList Objects)
        {
            TElGoogleDriveDataStorage d = this;
            if (Parent == null)
                d.ListTrashed(Objects);
            else {
                string a = string.Format("(\"{0}\" in parents) and (trashed=true)", new object[]{Parent.ID});
                // Trashed items are listed only within this Team Drive, with Team Drive items
                // included.
                SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions b = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(a, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0, true, Parent.ID);
                try {
                    DSList((object)b, Objects);
                } finally {
                    object c = b;
                    SBUtils.__Global.FreeAndNil(ref c);
                    b = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)c;
                    SBUtils.__Global.ReleaseString(ref a);
                }
            }
        }
        
        /// <summary>
        /// Moves an object to the destination folder.
        /// </summary>
        /// <param name="Obj">The object to move (file or folder).</param>
        /// <param name="Destination">The destination folder to copy the object to. Specify null (Nil in Pascal) to make it a root-level object.</param>
        public void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveFolder Destination)
        {
            TElGoogleDriveDataStorage b = this;
            // The single destination is wrapped in a one-element array and passed to the
            // multi-destination overload. A null Destination therefore becomes the "root" parent.
            TElGoogleDriveFolder[] a = new SBGoogleDriveDataStorage.TElGoogleDriveFolder[1];
            a[0] = Destination;
            b.MoveObject(Obj, a);
            // The array slot and the local are cleared after the call. The destination object
            // itself is not released here.
            a[0] = null;
            a = null;
        }
        
        /// <summary>
        /// Moves an object by replacing its parents. The destination IDs are joined with commas
        /// into b, and a null entry becomes "root". The object's current parent IDs are joined the
        /// same way into a. Both lists are sent with the object ID to FilePatch together with an
        /// empty JSON body. For example, destinations [folder "x1", null] give "x1,root", and
        /// current parents ["p1","p2"] give "p1,p2". A null or empty Destinations array leaves b
        /// null, and an object without parents leaves a null.
        /// </summary>
        public void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveFolder[] Destinations)
        {
            TElGoogleDriveDataStorage z = this;
            string a = null;
            string b = null;
            SBGoogleDriveDataStorage.TElGoogleDriveFolder[] g = Destinations;
            int h;
            if (Destinations != null)
                h = ((Array)g).Length;
            else
                h = 0;
            int c, d;
            // When there are no destinations, b stays null. Nothing below indexes into
            // Destinations in that case.
            if (h > 0) {
                SBGoogleDriveDataStorage.TElGoogleDriveFolder[] i = Destinations;
                int j;
                if (Destinations != null)
                    j = ((Array)i).Length;
                else
                    j = 0;
                // The loop joins every entry except the last, each followed by a comma. The last
                // entry is appended below without a trailing comma. With one destination, c is -1
                // and the loop is skipped. With three, it runs for indexes 0 and 1.
                c = j - 2;
                d = 0;
                if (d <= c) {
                    // The bound is raised by one because the do-while stops when d equals c, not
                    // when it passes it.
                    c++;
                    do {
                        if (Destinations[d] == null)
                            b = string.Concat(b, "root", ",");
                        else
                            b = b + Destinations[d].ID + ",";
                        d++;
                    } while (d != c);
                }
                SBGoogleDriveDataStorage.TElGoogleDriveFolder[] k = Destinations;
                SBGoogleDriveDataStorage.TElGoogleDriveFolder[] l = Destinations;
                int m;
                if (Destinations != null)
                    m = ((Array)l).Length;
                else
                    m = 0;
                // m is at least 1 here because h > 0, so m - 1 is a valid index.
                if (k[m - 1] == null)
                    b = b + "root";
                else {
                    string n = b;
                    SBGoogleDriveDataStorage.TElGoogleDriveFolder[] o = Destinations;
                    SBGoogleDriveDataStorage.TElGoogleDriveFolder[] p = Destinations;
                    int q;
                    if (Destinations != null)
                        q = ((Array)p).Length;
                    else
                        q = 0;
                    b = n + o[q - 1].ID;
                }
            }
            string[] r = Obj.Parents;
            int s;
            if (r != null)
                s = ((Array)r).Length;
            else
                s = 0;
            // Current parents are collected only if the object has any. Otherwise a stays null.
            if (s > 0) {
                string[] t = Obj.Parents;
                int u;
                if (t != null)
                    u = ((Array)t).Length;
                else
                    u = 0;
                // Current parent IDs are joined by the same all-but-last scheme. For example,
                // ["p1","p2","p3"] becomes "p1,p2,p3".
                c = u - 2;
                d = 0;
                if (d <= c) {
                    c++;
                    do {
                        a = a + Obj.Parents[d] + ",";
                        d++;
                    } while (d != c);
                }
                string v = a;
                string[] w = Obj.Parents;
                // u - 1 is valid because s > 0 was checked on the same Parents array.
                a = v + w[u - 1];
            }
            // The JSON body is left empty. Only the parent lists passed as separate arguments
            // change the object.
            TElJsonObject e = new SBJSON.TElJsonObject();
            try {
                // The previous parent list comes from the object's cached Parents. If that cache
                // is stale, the request is built from what the object last loaded.
                z.FilePatch(Obj.ID, a, b, false, e, SBStrUtils.__Global.EmptyString, Obj);
            } finally {
                object f = e;
                SBUtils.__Global.FreeAndNil(ref f);
                e = (TElJsonObject)f;
            }
        }
        
        /// <summary>
        /// Moves an object to the destination folder.
        /// </summary>
        /// <param name="Obj">The object to move (file or folder).</param>
        /// <param name="Destination">The destination folder to copy the object to.</param>
        public void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveTeamDrive Destination)
        {
            TElGoogleDriveDataStorage b = this;
            // This is the Team Drive counterpart of the single-folder move. A null Destination
            // also becomes "root" here.
            TElGoogleDriveTeamDrive[] a = new SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[1];
            a[0] = Destination;
            b.MoveObject(Obj, a);
            a[0] = null;
            a = null;
        }
        
        /// <summary>
        /// Moves an object to the destination folder.
        /// </summary>
        /// <param name="Obj">The object to move (file or folder).</param>
        /// <param name="Destinations">The list of destination folders to copy the object to.</param>
        public void MoveObject(TElGoogleDriveDataStorageObject Obj, TElGoogleDriveTeamDrive[] Destinations)
        {
            // Builds the same comma-joined parent lists as the folder overload, using Team Drive
            // IDs as destinations. For example, [drive "d1"] with current parents ["p1"] gives b =
            // "d1" and a = "p1".
            TElGoogleDriveDataStorage z = this;
            string a = null;
            string b = null;
            SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[] g = Destinations;
            int h;
            if (Destinations != null)
                h = ((Array)g).Length;
            else
                h = 0;
            int c, d;
            if (h > 0) {
                SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[] i = Destinations;
                int j;
                if (Destinations != null)
                    j = ((Array)i).Length;
                else
                    j = 0;
                // All entries but the last get a trailing comma. The last one is added separately
                // below.
                c = j - 2;
                d = 0;
                if (d <= c) {
                    c++;
                    do {
                        if (Destinations[d] == null)
                            b = string.Concat(b, "root", ",");
                        else
                            b = b + Destinations[d].ID + ",";
                        d++;
                    } while (d != c);
                }
                SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[] k = Destinations;
                SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[] l = Destinations;
                int m;
                if (Destinations != null)
                    m = ((Array)l).Length;
                else
                    m = 0;
                // This index is safe because the enclosing branch requires at least one
                // destination.
                if (k[m - 1] == null)
                    b = b + "root";
                else {
                    string n = b;
                    SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[] o = Destinations;
                    SBGoogleDriveDataStorage.TElGoogleDriveTeamDrive[] p = Destinations;
                    int q;
                    if (Destinations != null)
                        q = ((Array)p).Length;
                    else
                        q = 0;
                    b = n + o[q - 1].ID;
                }
            }
            string[] r = Obj.Parents;
            int s;
            if (r != null)
                s = ((Array)r).Length;
            else
                s = 0;
            if (s > 0) {
                string[] t = Obj.Parents;
                int u;
                if (t != null)
                    u = ((Array)t).Length;
                else
                    u = 0;
                // This repeats the parent-joining step: no trailing comma, and skipped entirely
                // when the object has no parents.
                c = u - 2;
                d = 0;
                if (d <= c) {
                    c++;
                    do {
                        a = a + Obj.Parents[d] + ",";
                        d++;
                    } while (d != c);
                }
                string v = a;
                string[] w = Obj.Parents;
                a = v + w[u - 1];
            }
            TElJsonObject e = new SBJSON.TElJsonObject();
            try {
                // The object ID, the old parents and the new parents go to FilePatch with an empty
                // JSON body.
                z.FilePatch(Obj.ID, a, b, false, e, SBStrUtils.__Global.EmptyString, Obj);
            } finally {
                object f = e;
                SBUtils.__Global.FreeAndNil(ref f);
                e = (TElJsonObject)f;
            }
        }
        
        /// <summary>
        /// Renames an object by sending a patch whose JSON body holds only the new name. If the
        /// name is already equal under StringEquals, no request is sent.
        /// </summary>
        public void RenameObject(TElGoogleDriveDataStorageObject Obj, string NewName)
        {
            TElGoogleDriveDataStorage c = this;
            if (!SBStrUtils.__Global.StringEquals(Obj.Name, NewName)) {
                TElJsonObject a = new SBJSON.TElJsonObject();
                try {
                    a.SetStringValue("name", NewName);
                    // This call uses the FID field, while the move methods use the ID property.
                    // The parent arguments are empty, so the parents are left unchanged.
                    c.FilePatch(Obj.FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, a, SBStrUtils.__Global.EmptyString, Obj);
                } finally {
                    object b = a;
                    SBUtils.__Global.FreeAndNil(ref b);
                    a = (TElJsonObject)b;
                }
            }
        }
        
        /// <summary>
        /// The query is passed to the list call exactly as given, with no escaping. Callers must
        /// quote and escape values themselves, for example through the same rules EscapeQueryValue
        /// applies.
        /// </summary>
        public void Search(string Query, TElDataStorageObjectList Objects)
        {
            SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions a = new SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions(Query, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, 0);
            try {
                DSList((object)a, Objects);
            } finally {
                object b = a;
                SBUtils.__Global.FreeAndNil(ref b);
                a = (SBGoogleDriveDataStorage.TElGoogleDriveDataStorage.GoogleDriveListOptions)b;
            }
        }
        
        /// <summary>
        /// Checks whether the specified object exists in the folder.
        /// </summary>
        /// <param name="Parent">Parent folder. Use null (Nil in Pascal) for storage root folder.</param>
        /// <param name="ObjectName">Object name to search for.</param>
        /// <returns>
        /// True if an object with the specified name exists, false otherwise.
        /// </returns>
        public bool ObjectExists(TElGoogleDriveFolder Parent, string ObjectName)
        {
            // Lists the whole folder and compares names locally instead of sending a name query.
            // The cost grows with the folder size.
            TElGoogleDriveDataStorage f = this;
            bool a = false;
            TElDataStorageObjectList b = new SBDataStorage.TElDataStorageObjectList();
            try {
                f.List(Parent, b);
                // With an empty list, c is -1 and the loop body never runs, so the result stays
                // false.
                int c = b.Count - 1;
                int d = 0;
                if (d <= c) {
                    c++;
                    do {
                        // Names are compared case-insensitively. "Report.txt" matches
                        // "report.TXT". The loop stops at the first match.
                        if (SBStrUtils.__Global.StringEquals(b[d].Name, ObjectName, true)) {
                            a = true;
                            break;
                        }
                        d++;
                    } while (d != c);
                }
            } finally {
                object e = b;
                SBUtils.__Global.FreeAndNil(ref e);
                b = (TElDataStorageObjectList)e;
            }
            return a;
        }
        
        /// <summary>
        /// Checks whether the specified object exists in the folder.
        /// </summary>
        /// <param name="Parent">Parent folder. Use null (Nil in Pascal) for  storage root folder.</param>
        /// <param name="ObjectName">Object name to search for.</param>
        /// <param name="IncludeTeamDriveItems">Whether to include items in Team Drives.</param>
        /// <param name="TeamDriveId">ID of the team drive to look in. Could be empty string to search in all available drives.</param>
        /// <returns>
        /// True if an object with the specified name exists, false otherwise.
        /// </returns>
        public bool ObjectExists(TElGoogleDriveFolder Parent, string ObjectName, bool IncludeTeamDriveItems, string TeamDriveId)
        {
            TElGoogleDriveDataStorage f = this;
            bool a = false;
            TElDataStorageObjectList b = new SBDataStorage.TElDataStorageObjectList();
            try {
                // With a null parent this uses the "trashed=false" listing, so a name match
                // anywhere within the chosen Team Drive scope counts.
                f.List(Parent, IncludeTeamDriveItems, TeamDriveId, b);
                int c = b.Count - 1;
                int d = 0;
                if (d <= c) {
                    c++;
                    do {
                        if (SBStrUtils.__Global.StringEquals(b[d].Name, ObjectName, true)) {
                            a = true;
                            break;
                        }
                        d++;
                    } while (d != c);
                }
            } finally {
                object e = b;
                SBUtils.__Global.FreeAndNil(ref e);
                b = (TElDataStorageObjectList)e;
            }
            return a;
        }
        
        /// <summary>
        /// Checks if the object exists in the Team Drive.
        /// </summary>
        /// <param name="Parent">Parent Team Drive. Specify null (Nil in Pascal)  the search should include the Team Drive root folder.</param>
        /// <param name="ObjectName">Object name.</param>
        /// <returns>
        /// True if the object exists, False otherwise.
        /// </returns>
        public bool ObjectExists(TElGoogleDriveTeamDrive Parent, string ObjectName)
        {
            TElGoogleDriveDataStorage f = this;
            bool a = false;
            TElDataStorageObjectList b = new SBDataStorage.TElDataStorageObjectList();
            try {
                // A null Team Drive routes through the plain account listing, so the check then
                // covers the account storage rather than a Team Drive.
                f.List(Parent, b);
                int c = b.Count - 1;
                int d = 0;
                if (d <= c) {
                    c++;
                    do {
                        if (SBStrUtils.__Global.StringEquals(b[d].Name, ObjectName, true)) {
                            a = true;
                            break;
                        }
                        d++;
                    } while (d != c);
                }
            } finally {
                object e = b;
                SBUtils.__Global.FreeAndNil(ref e);
                b = (TElDataStorageObjectList)e;
            }
            return a;
        }
        
        /// <summary>
        /// Refreshes the list of the available Team Drives.
        /// </summary>
        public void RefreshDrives()
        {
            // The cached drive list is always cleared. It is refilled only when Team Drives are
            // enabled, so with them off the list stays empty.
            FTeamDrives.Clear();
            if (FUseTeamDrives)
                FTeamDrives.Refresh();
        }
        
        /// <summary>
        /// Creates a new Team Drive.
        /// </summary>
        /// <param name="Name">Name of the new Team Drive.</param>
        public void CreateTeamDrive(string Name)
        {
            // When Team Drives are disabled, this does nothing and reports nothing.
            if (FUseTeamDrives)
                FTeamDrives.Add(Name);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Escapes a value for use inside a double-quoted query string. Backslashes are doubled
        /// first, so the backslashes added before quotes are not doubled again. For example, a"b\c
        /// becomes a\"b\\c. A null value is returned as null.
        /// </summary>
        private static string EscapeQueryValue(string Value)
        {
            if (Value == null)
                return Value;
            return Value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The current access token.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string AccessToken
        {
            // This is read-only and hidden from the designer through Browsable(false). The value
            // is whatever the component last obtained.
            get {
                return FAccessToken;
            }
        }
        
        /// <summary>
        /// Access token expiration time.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public DateTime AccessTokenExpiration
        {
            // Hidden from the designer like AccessToken. It pairs with that token's lifetime.
            get {
                return FAccessTokenExpiresAt;
            }
        }
        
        /// <summary>
        /// Number of defined Team Drives
        /// </summary>
        public int TeamDriveCount
        {
            get {
                TElGoogleDriveDataStorage a = this;
                // The count is computed by GetTeamDriveCount each time it is read, not stored in a
                // field here.
                return a.GetTeamDriveCount();
            }
        }
        
        /// <summary>
        /// File chunk size in uploading a big file.
        /// </summary>
        [System.ComponentModel.DefaultValue(4194304)]
        public long ChunkedUploadChunkSize
        {
            // The default of 4194304 bytes is 4 MiB (4 × 1024 × 1024). It is the size of each
            // piece sent during a chunked upload.
            get {
                return FChunkedUploadChunkSize;
            }
        
            set {
                TElGoogleDriveDataStorage a = this;
                // Writes go through SetChunkedUploadChunkSize, not straight to the field, so any
                // rules on the value live there.
                a.SetChunkedUploadChunkSize(value);
            }
        }
        
        /// <summary>
        /// The minimal threshold for chunked upload
        /// </summary>
        [System.ComponentModel.DefaultValue(157286400)]
        public long ChunkedUploadThreshold
        {
            // The default of 157286400 bytes is 150 MiB (150 × 1024 × 1024). According to the
            // property summary, files at or above this size use chunked upload.
            get {
                return FChunkedUploadThreshold;
            }
        
            set {
                TElGoogleDriveDataStorage a = this;
                // Assignment goes through SetChunkedUploadThreshold rather than writing the field
                // directly.
                a.SetChunkedUploadThreshold(value);
            }
        }
        
        /// <summary>
        /// Google application's client id.
        /// </summary>
        public string ClientID
        {
            get {
                return FClientID;
            }
        
            set {
                // This is stored as given, with no checks. It is read when the component
                // authorizes.
                FClientID = value;
            }
        }
        
        /// <summary>
        /// The Google application's client secret.
        /// </summary>
        public string ClientSecret
        {
            get {
                return FClientSecret;
            }
        
            set {
                // This is stored as given, with no checks, like ClientID.
                FClientSecret = value;
            }
        }
        
        /// <summary>
        /// HTTP Client to send REST queries.
        /// </summary>
        public TElHTTPSClient HTTPClient
        {
            get {
                // This is the client used for all REST requests and for thumbnail downloads.
                // GetObjectThumbnail temporarily replaces its output stream.
                return FHttpClient;
            }
        
            set {
                TElGoogleDriveDataStorage a = this;
                // Replacement goes through SetHttpClient, which is responsible for wiring the new
                // client to the component.
                a.SetHttpClient(value);
            }
        }
        #endregion
    }
    #endregion
}
