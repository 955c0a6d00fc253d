/*
 * Mirrors one Google Drive team drive as a local object. Load fills the cached name, theme,
 * capability flags, creation time and restriction flags from a JSON object of kind
 * drive#teamDrive, and the read-only properties simply return those cached values. The writable
 * properties (Name, ThemeId and the four restriction flags) never assign a field directly: each
 * builds a small JSON request and passes it, together with this instance, to the owning storage's
 * TeamDriveUpdate. Folder and object creation, listing and deletion are also forwarded to the
 * storage, with this drive as the context. Every storage call goes through GetStorage, so an
 * instance whose storage reference is null fails with error 129043.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBTypes;
using SBJSON;
using SBDumper;
using SBDataStorage;
using static SBStrUtils.__Global;
using static SBDateUtils.__Global;

namespace SBGoogleDriveDataStorage {
    #region TElGoogleDriveTeamDrive

    /// <summary>
    /// FStorage is set by the constructor and dropped in Destroy. All other fields are a cache of
    /// the last values loaded from JSON or copied by Assign.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElGoogleDriveTeamDrive : TSBDisposableBase {
        protected internal TElGoogleDriveDataStorage FStorage;
        protected internal String FID;
        protected internal String FName;
        protected internal String FThemeId;
        /// <summary>
        /// Capability flags come from the capabilities object in Load. No local code changes them,
        /// so they only report what the last loaded data said.
        /// </summary>
        protected internal bool FCanAddChildren;
        protected internal bool FCanChangeCopyRequiresWriterPermissionRestriction;
        protected internal bool FCanChangeDomainUsersOnlyRestriction;
        protected internal bool FCanChangeTeamDriveBackground;
        protected internal bool FCanChangeTeamMembersOnlyRestriction;
        protected internal bool FCanComment;
        protected internal bool FCanCopy;
        protected internal bool FCanDeleteTeamDrive;
        protected internal bool FCanDownload;
        protected internal bool FCanEdit;
        protected internal bool FCanListChildren;
        protected internal bool FCanManageMembers;
        protected internal bool FCanReadRevisions;
        protected internal bool FCanRemoveChildren;
        protected internal bool FCanRename;
        protected internal bool FCanRenameTeamDrive;
        protected internal bool FCanShare;
        protected internal DateTime FCreatedTime;
        /// <summary>
        /// Restriction flags are read from the restrictions object in Load. Every restriction
        /// setter sends all four together, so the cached values here become the values restated for
        /// the three flags a setter is not changing.
        /// </summary>
        protected internal bool FAdminManagedRestrictions;
        protected internal bool FCopyRequiresWriterPermission;
        protected internal bool FDomainUsersOnly;
        protected internal bool FTeamMembersOnly;

        #region Internal functions

        /// <summary>
        /// Boxes the reference into an object, lets the library routine free it by ref, then writes
        /// the result back with an "as" cast. If the routine sets its argument to null, the
        /// caller's typed variable also ends up null.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object o = Obj;
            SBUtils.__Global.FreeAndNil(ref o);
            Obj = o as T;
        }

        /// <summary>
        /// Name's setter path. All rename logic, including skipping an unchanged name, lives in
        /// Rename.
        /// </summary>
        protected internal void SetName(String Value)
        {
            Rename(Value);
        }

        /// <summary>
        /// Sends a request containing only themeId, and only when the new value differs from the
        /// cached one. The field is not written here, so FThemeId changes only through whatever
        /// TeamDriveUpdate does with the instance passed as its last argument.
        /// </summary>
        protected internal void SetThemeId(String Value)
        {
            if (!StringEquals(FThemeId, Value))
            {
                TElJsonObject req = new TElJsonObject();
                try
                {
                    req.SetStringValue("themeId", Value);
                    GetStorage().TeamDriveUpdate(FID, EmptyString, req, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                }
            }
        }

        /// <summary>
        /// Sends {"restrictions": {...}} with all four flags, replacing only
        /// adminManagedRestrictions with Value. For example, with every cached flag false, setting
        /// true sends adminManagedRestrictions=true and the other three as false. Nothing is sent
        /// when Value already equals the cached flag.
        /// </summary>
        protected internal void SetAdminManagedRestrictions(bool Value)
        {
            if (FAdminManagedRestrictions != Value)
            {
                TElJsonObject req = new TElJsonObject();
                TElJsonObject restr = new TElJsonObject();
                try
                {
                    restr.SetBooleanValue("adminManagedRestrictions", Value);
                    restr.SetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
                    restr.SetBooleanValue("domainUsersOnly", FDomainUsersOnly);
                    restr.SetBooleanValue("teamMembersOnly", FTeamMembersOnly);
                    req["restrictions"] = restr;
                    GetStorage().TeamDriveUpdate(FID, EmptyString, req, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                    FreeAndNil(ref restr);
                }
            }
        }

        /// <summary>
        /// Same request shape as SetAdminManagedRestrictions, but copyRequiresWriterPermission
        /// carries the new Value. The other three flags are restated from the cache.
        /// </summary>
        protected internal void SetCopyRequiresWriterPermission(bool Value)
        {
            if (FCopyRequiresWriterPermission != Value)
            {
                TElJsonObject req = new TElJsonObject();
                TElJsonObject restr = new TElJsonObject();
                try
                {
                    restr.SetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
                    restr.SetBooleanValue("copyRequiresWriterPermission", Value);
                    restr.SetBooleanValue("domainUsersOnly", FDomainUsersOnly);
                    restr.SetBooleanValue("teamMembersOnly", FTeamMembersOnly);
                    req["restrictions"] = restr;
                    GetStorage().TeamDriveUpdate(FID, EmptyString, req, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                    FreeAndNil(ref restr);
                }
            }
        }

        /// <summary>
        /// Same request shape as the other restriction setters, with domainUsersOnly replaced by
        /// Value. It is skipped when the cached flag already matches.
        /// </summary>
        protected internal void SetDomainUsersOnly(bool Value)
        {
            if (FDomainUsersOnly != Value)
            {
                TElJsonObject req = new TElJsonObject();
                TElJsonObject restr = new TElJsonObject();
                try
                {
                    restr.SetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
                    restr.SetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
                    restr.SetBooleanValue("domainUsersOnly", Value);
                    restr.SetBooleanValue("teamMembersOnly", FTeamMembersOnly);
                    req["restrictions"] = restr;
                    GetStorage().TeamDriveUpdate(FID, EmptyString, req, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                    FreeAndNil(ref restr);
                }
            }
        }

        /// <summary>
        /// Same request shape as the other restriction setters, with teamMembersOnly replaced by
        /// Value. It is skipped when the cached flag already matches.
        /// </summary>
        protected internal void SetTeamMembersOnly(bool Value)
        {
            if (FTeamMembersOnly != Value)
            {
                TElJsonObject req = new TElJsonObject();
                TElJsonObject restr = new TElJsonObject();
                try
                {
                    restr.SetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
                    restr.SetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
                    restr.SetBooleanValue("domainUsersOnly", FDomainUsersOnly);
                    restr.SetBooleanValue("teamMembersOnly", Value);
                    req["restrictions"] = restr;
                    GetStorage().TeamDriveUpdate(FID, EmptyString, req, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                    FreeAndNil(ref restr);
                }
            }
        }

        /// <summary>
        /// Single gate for every storage call in this class. A null FStorage, as after Destroy,
        /// throws error 129043 here rather than failing inside a call.
        /// </summary>
        protected internal TElGoogleDriveDataStorage GetStorage()
        {
            if (FStorage == null)
                throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
            return FStorage;
        }

        /// <summary>
        /// Resets every cached value to its empty default: empty strings, false flags and
        /// EmptyDateTime. Load uses it for a non-update load, and Assign uses it for a null source.
        /// </summary>
        protected internal void Clear()
        {
            FID = EmptyString;
            FName = EmptyString;
            FThemeId = EmptyString;
            FCanAddChildren = false;
            FCanChangeCopyRequiresWriterPermissionRestriction = false;
            FCanChangeDomainUsersOnlyRestriction = false;
            FCanChangeTeamDriveBackground = false;
            FCanChangeTeamMembersOnlyRestriction = false;
            FCanComment = false;
            FCanCopy = false;
            FCanDeleteTeamDrive = false;
            FCanDownload = false;
            FCanEdit = false;
            FCanListChildren = false;
            FCanManageMembers = false;
            FCanReadRevisions = false;
            FCanRemoveChildren = false;
            FCanRename = false;
            FCanRenameTeamDrive = false;
            FCanShare = false;
            FCreatedTime = EmptyDateTime();
            FAdminManagedRestrictions = false;
            FCopyRequiresWriterPermission = false;
            FDomainUsersOnly = false;
            FTeamMembersOnly = false;
        }

        /// <summary>
        /// Fills the cache from a team drive JSON object. With Update false it starts from cleared
        /// defaults. With Update true it starts from the current values, so keys missing from Data
        /// keep what was already cached.
        /// </summary>
        protected internal void Load(TElJsonObject Data, bool Update)
        {
            // Debug output is written only when a global dumper exists and is not switched off. It
            // records the raw JSON text and the Update flag.
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveTeamDrive", "Load", "Data: " + Data.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveTeamDrive", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
            }

            if (!Update)
                Clear();
            // An absent or empty kind is accepted. Any other kind than drive#teamDrive throws
            // error 129067 before any field is touched.
            String kind = Data.GetStringValue("kind", EmptyString);
            if ((!StringIsEmpty(kind)) && (!StringEquals(kind, "drive#teamDrive")))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", kind, "drive#teamDrive");
            // Each read passes the current field as the default, so a missing key leaves that
            // field unchanged.
            FID = Data.GetStringValue("id", FID);
            FName = Data.GetStringValue("name", FName);
            FThemeId = Data.GetStringValue("themeId", FThemeId);
            // When the capabilities object is absent, all seventeen capability flags keep their
            // current values.
            TElJsonObject capabilities = Data.GetObjectIfExists("capabilities");
            if (capabilities != null)
            {
                FCanAddChildren = capabilities.GetBooleanValue("canAddChildren", FCanAddChildren);
                FCanChangeCopyRequiresWriterPermissionRestriction = capabilities.GetBooleanValue("canChangeCopyRequiresWriterPermissionRestriction", FCanChangeCopyRequiresWriterPermissionRestriction);
                FCanChangeDomainUsersOnlyRestriction = capabilities.GetBooleanValue("canChangeDomainUsersOnlyRestriction", FCanChangeDomainUsersOnlyRestriction);
                FCanChangeTeamDriveBackground = capabilities.GetBooleanValue("canChangeTeamDriveBackground", FCanChangeTeamDriveBackground);
                FCanChangeTeamMembersOnlyRestriction = capabilities.GetBooleanValue("canChangeTeamMembersOnlyRestriction", FCanChangeTeamMembersOnlyRestriction);
                FCanComment = capabilities.GetBooleanValue("canComment", FCanComment);
                FCanCopy = capabilities.GetBooleanValue("canCopy", FCanCopy);
                FCanDeleteTeamDrive = capabilities.GetBooleanValue("canDeleteTeamDrive", FCanDeleteTeamDrive);
                FCanDownload = capabilities.GetBooleanValue("canDownload", FCanDownload);
                FCanEdit = capabilities.GetBooleanValue("canEdit", FCanEdit);
                FCanListChildren = capabilities.GetBooleanValue("canListChildren", FCanListChildren);
                FCanManageMembers = capabilities.GetBooleanValue("canManageMembers", FCanManageMembers);
                FCanReadRevisions = capabilities.GetBooleanValue("canReadRevisions", FCanReadRevisions);
                FCanRemoveChildren = capabilities.GetBooleanValue("canRemoveChildren", FCanRemoveChildren);
                FCanRename = capabilities.GetBooleanValue("canRename", FCanRename);
                FCanRenameTeamDrive = capabilities.GetBooleanValue("canRenameTeamDrive", FCanRenameTeamDrive);
                FCanShare = capabilities.GetBooleanValue("canShare", FCanShare);
            }
            // Unlike the other fields, createdTime has no fallback to the current value. The field
            // is always replaced by the parse result, and an empty string is parsed when the key
            // is absent, even when Update is true.
            FCreatedTime = __Global.RFC3339DateTimeToDateTime(Data.GetStringValue("createdTime", EmptyString));
            // When the restrictions object is absent, all four restriction flags keep their
            // current values.
            TElJsonObject restrictions = Data.GetObjectIfExists("restrictions");
            if (restrictions != null)
            {
                FAdminManagedRestrictions = restrictions.GetBooleanValue("adminManagedRestrictions", FAdminManagedRestrictions);
                FCopyRequiresWriterPermission = restrictions.GetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
                FDomainUsersOnly = restrictions.GetBooleanValue("domainUsersOnly", FDomainUsersOnly);
                FTeamMembersOnly = restrictions.GetBooleanValue("teamMembersOnly", FTeamMembersOnly);
            }
        }
        #endregion

        #region Public functions

        /// <summary>
        /// The storage reference is kept as given and every cached field starts at its Clear
        /// default. GetStorage is not called here, so a null storage only fails at the first
        /// storage call.
        /// </summary>
        public TElGoogleDriveTeamDrive(TElGoogleDriveDataStorage AStorage)
        {
            FStorage = AStorage;
            Clear();
        }

        /// <summary>
        /// The storage reference is dropped, not freed. After this call, any method that reaches
        /// GetStorage throws error 129043.
        /// </summary>
        public override void Destroy()
        {
            FStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Copies every cached value through the source's public getters, not its fields. FStorage
        /// is not copied, so the target stays bound to its own storage. A null source clears the
        /// target.
        /// </summary>
        public void Assign(TElGoogleDriveTeamDrive Source)
        {
            if (Source == null)
                Clear();
            else
            {
                FID = Source.ID;
                FName = Source.Name;
                FThemeId = Source.ThemeId;
                FCanAddChildren = Source.CanAddChildren;
                FCanChangeCopyRequiresWriterPermissionRestriction = Source.CanChangeCopyRequiresWriterPermissionRestriction;
                FCanChangeDomainUsersOnlyRestriction = Source.CanChangeDomainUsersOnlyRestriction;
                FCanChangeTeamDriveBackground = Source.CanChangeTeamDriveBackground;
                FCanChangeTeamMembersOnlyRestriction = Source.CanChangeTeamMembersOnlyRestriction;
                FCanComment = Source.CanComment;
                FCanCopy = Source.CanCopy;
                FCanDeleteTeamDrive = Source.CanDeleteTeamDrive;
                FCanDownload = Source.CanDownload;
                FCanEdit = Source.CanEdit;
                FCanListChildren = Source.CanListChildren;
                FCanManageMembers = Source.CanManageMembers;
                FCanReadRevisions = Source.CanReadRevisions;
                FCanRemoveChildren = Source.CanRemoveChildren;
                FCanRename = Source.CanRename;
                FCanRenameTeamDrive = Source.CanRenameTeamDrive;
                FCanShare = Source.CanShare;
                FCreatedTime = Source.CreatedTime;
                FAdminManagedRestrictions = Source.AdminManagedRestrictions;
                FCopyRequiresWriterPermission = Source.CopyRequiresWriterPermission;
                FDomainUsersOnly = Source.DomainUsersOnly;
                FTeamMembersOnly = Source.TeamMembersOnly;
            }
        }

        /// <summary>
        /// The copy is bound to this drive's storage through GetStorage, so cloning throws when the
        /// storage reference is null.
        /// </summary>
        public TElGoogleDriveTeamDrive Clone()
        {
            TElGoogleDriveTeamDrive res = new TElGoogleDriveTeamDrive(GetStorage());
            res.Assign(this);
            return res;
        }

        /// <summary>
        /// Overload that passes an empty description to the storage's CreateFolder.
        /// </summary>
        public TElGoogleDriveFolder CreateFolder(String Name)
        {
            return GetStorage().CreateFolder(this, Name, EmptyString);
        }

        public TElGoogleDriveFolder CreateFolder(String Name, String Description)
        {
            return GetStorage().CreateFolder(this, Name, Description);
        }

        /// <summary>
        /// Forwards every argument, including the security handler, unchanged to the storage, with
        /// this drive added as the context.
        /// </summary>
        public TElGoogleDriveDataStorageObject CreateObject(String Name, String Description,
            String MimeType, bool Starred, TElCustomDataStorageSecurityHandler Handler)
        {
            return GetStorage().CreateObject(this, Name, Description, MimeType, Starred, Handler);
        }

        /// <summary>
        /// Both List overloads and ListFolders/ListTrashed fill the caller's Objects list through
        /// the storage, scoped to this drive.
        /// </summary>
        public void List(TElDataStorageObjectList Objects)
        {
            GetStorage().List(this, Objects);
        }

        public void List(String ObjectName, TElDataStorageObjectList Objects)
        {
            GetStorage().List(this, ObjectName, Objects);
        }

        public void ListFolders(TElDataStorageObjectList Objects)
        {
            GetStorage().ListFolders(this, Objects);
        }

        public void ListTrashed(TElDataStorageObjectList Objects)
        {
            GetStorage().ListTrashed(this, Objects);
        }

        /// <summary>
        /// Sends a request containing only the new name, and only when it differs from the cached
        /// FName. As with ThemeId, FName is not assigned here.
        /// </summary>
        public void Rename(String NewName)
        {
            if (!StringEquals(FName, NewName))
            {
                TElJsonObject req = new TElJsonObject();
                try
                {
                    req.SetStringValue("name", NewName);
                    GetStorage().TeamDriveUpdate(FID, EmptyString, req, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                }
            }
        }

        /// <summary>
        /// Passes the cached ID to the storage. This object's cached fields are not cleared
        /// afterward.
        /// </summary>
        public void Delete()
        {
            GetStorage().TeamDriveDelete(ID);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only locally; it is set only by Load, Assign or Clear.
        /// </summary>
        public String ID
        {
            get { return FID; }
        }

        public String Name
        {
            get { return FName; }
            // Assigning Name triggers a server update through SetName. The cached value is not
            // changed by the assignment itself.
            set { SetName(value); }
        }

        public String ThemeId
        {
            get { return FThemeId; }
            set { SetThemeId(value); }
        }

        /// <summary>
        /// The capability properties below are read-only views of the flags Load read from the
        /// capabilities object.
        /// </summary>
        public bool CanAddChildren
        {
            get { return FCanAddChildren; }
        }

        public bool CanChangeCopyRequiresWriterPermissionRestriction
        {
            get { return FCanChangeCopyRequiresWriterPermissionRestriction; }
        }

        public bool CanChangeDomainUsersOnlyRestriction
        {
            get { return FCanChangeDomainUsersOnlyRestriction; }
        }

        public bool CanChangeTeamDriveBackground
        {
            get { return FCanChangeTeamDriveBackground; }
        }

        public bool CanChangeTeamMembersOnlyRestriction
        {
            get { return FCanChangeTeamMembersOnlyRestriction; }
        }

        public bool CanComment
        {
            get { return FCanComment; }
        }

        public bool CanCopy
        {
            get { return FCanCopy; }
        }

        public bool CanDeleteTeamDrive
        {
            get { return FCanDeleteTeamDrive; }
        }

        public bool CanDownload
        {
            get { return FCanDownload; }
        }

        public bool CanEdit
        {
            get { return FCanEdit; }
        }

        public bool CanListChildren
        {
            get { return FCanListChildren; }
        }

        public bool CanManageMembers
        {
            get { return FCanManageMembers; }
        }

        public bool CanReadRevisions
        {
            get { return FCanReadRevisions; }
        }

        public bool CanRemoveChildren
        {
            get { return FCanRemoveChildren; }
        }

        public bool CanRename
        {
            get { return FCanRename; }
        }

        public bool CanRenameTeamDrive
        {
            get { return FCanRenameTeamDrive; }
        }

        public bool CanShare
        {
            get { return FCanShare; }
        }

        /// <summary>
        /// Holds whatever Load parsed from createdTime, or EmptyDateTime after Clear.
        /// </summary>
        public DateTime CreatedTime
        {
            get { return FCreatedTime; }
        }

        public bool AdminManagedRestrictions
        {
            get { return FAdminManagedRestrictions; }
            // The four restriction setters each send a full restrictions object through the
            // storage instead of assigning the field.
            set { SetAdminManagedRestrictions(value); }
        }

        public bool CopyRequiresWriterPermission
        {
            get { return FCopyRequiresWriterPermission; }
            set { SetCopyRequiresWriterPermission(value); }
        }

        public bool DomainUsersOnly
        {
            get { return FDomainUsersOnly; }
            set { SetDomainUsersOnly(value); }
        }

        public bool TeamMembersOnly
        {
            get { return FTeamMembersOnly; }
            set { SetTeamMembersOnly(value); }
        }
        #endregion

    }

    #endregion
}
