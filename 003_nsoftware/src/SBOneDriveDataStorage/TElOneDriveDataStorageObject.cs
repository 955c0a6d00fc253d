/*
 * Keeps a local snapshot of one remote drive item's metadata and turns property writes and actions
 * into calls on its owning TElOneDriveDataStorage. Load fills the fields from a JSON item
 * description, either from scratch or as a partial update. Each remote change (description, client
 * timestamps, rename, move) sends a small JSON request and feeds the response back through Load,
 * so the snapshot follows the server. FId and FDriveId identify the item and survive Clear; the
 * other fields are metadata that Clear resets.
 */
using System;

using SBDataStorage;
using SBJSON;
using SBUtils;
using SBStrUtils;
using SBDateUtils;
using SBTypes;
using SBEncoding;
using SBDumper;

namespace SBOneDriveDataStorage
{
    [PopulateAsyncMethods(true)]
    public class TElOneDriveDataStorageObject : TElCustomDataStorageObject
    {
        protected internal DateTime FCreated;
        protected internal string FCreatedBy;
        protected internal DateTime FCreatedOnClient;
        protected internal string FCTag;
        protected internal bool FDeleted;
        protected internal string FDescription;
        /// <summary>
        /// Drive that owns the item; it is set by the constructor, filled by Load only while still
        /// empty, and kept by Clear.
        /// </summary>
        protected internal string FDriveId;
        protected internal string FETag;
        /// <summary>
        /// Item identifier; Clear leaves it alone, and once it is set Load rejects data whose id
        /// differs.
        /// </summary>
        protected internal string FId;
        protected internal DateTime FLastModified;
        protected internal string FLastModifiedBy;
        protected internal DateTime FLastModifiedOnClient;
        protected internal string FParentId;
        protected internal long FSize;
        /// <summary>
        /// Owning storage that performs every remote call; GetStorage throws while it is null, as
        /// it is after Destroy.
        /// </summary>
        protected internal TElOneDriveDataStorage FStorage;
        protected internal string FWebUrl;

        /// <summary>
        /// Always throws, so the casts in the Assign overrides never run on a source of the wrong
        /// type.
        /// </summary>
        protected internal void AssignError(object Source, object Target)
        {
            throw new EElOneDriveDataStorageError(129030, "Cannot assign a \"%s\" to a \"%s\"", __Global.C(Source), __Global.C(Target));
        }

        /// <summary>
        /// Resets metadata before a full Load; FId, FDriveId, FStorage and FName are not touched,
        /// so the object keeps its identity across a reload.
        /// </summary>
        protected internal virtual void Clear()
        {
            FCreated = SBDateUtils.__Global.EmptyDateTime();
            SBUtils.__Global.ReleaseString(ref FCreatedBy);
            FCreatedOnClient = SBDateUtils.__Global.EmptyDateTime();
            SBUtils.__Global.ReleaseString(ref FCTag);
            FDeleted = false;
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FETag);
            FLastModified = SBDateUtils.__Global.EmptyDateTime();
            SBUtils.__Global.ReleaseString(ref FLastModifiedBy);
            FLastModifiedOnClient = SBDateUtils.__Global.EmptyDateTime();
            SBUtils.__Global.ReleaseString(ref FParentId);
            FSize = 0;
            SBUtils.__Global.ReleaseString(ref FWebUrl);
        }

        /// <summary>
        /// Looks the drive up through the storage on every call instead of caching it; returns null
        /// when no drive id is known.
        /// </summary>
        protected internal TElOneDriveDrive GetDrive()
        {
            if (SBStrUtils.__Global.StringIsEmpty(FDriveId))
                return null;
            else
                return GetStorage().FindDrive(FDriveId);
        }

        /// <summary>
        /// Guard used before each remote call, so a detached object fails with error 129043 rather
        /// than a null reference.
        /// </summary>
        protected internal TElOneDriveDataStorage GetStorage()
        {
            if (FStorage == null)
                throw new EElOneDriveDataStorageError(129043, "OneDrive data storage not found");
            return FStorage;
        }

        /// <summary>
        /// Update=false replaces the snapshot: Clear runs first, so a key missing from Data leaves
        /// its field empty. Update=true merges: Clear is skipped and most reads pass the current
        /// value as the default, so keys absent from a partial response keep their old values. The
        /// exceptions are the id check, FParentId and FDeleted below.
        /// </summary>
        protected internal virtual void Load(TElJsonObject Data, bool Update)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorageObject", "Load", "Data: " + Data.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorageObject", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
            }

            if (!Update)
                Clear();

            string S;
            // The first Load adopts whatever id Data carries, and later loads must match it.
            // Example: an object with id "A" given data with id "B", or with no id at all (read as
            // empty), throws 129078.
            if (SBStrUtils.__Global.StringIsEmpty(FId))
                FId = Data.GetStringValue("id");
            else
            {
                S = Data.GetStringValue("id", SBStrUtils.__Global.EmptyString);
                if (!SBStrUtils.__Global.StringEquals(S, FId))
                    throw new EElOneDriveDataStorageError(129078, "Invalid object identifier");
            }

            // Each read falls back to the field's current value, which is empty after Clear and
            // the previous value in update mode.
            FCTag = Data.GetStringValue("cTag", FCTag);
            FETag = Data.GetStringValue("eTag", FETag);
            FDescription = Data.GetStringValue("description", FDescription);
            FName = Data.GetStringValue("name", FName);
            FSize = Data.GetIntegerValue("size", FSize);
            FWebUrl = SBEncoding.__Global.URLDecode(Data.GetStringValue("webUrl", FWebUrl), false);

            // A date is converted only when its string is non-empty, so a missing date leaves the
            // field as Clear or the previous load left it.
            S = Data.GetStringValue("createdDateTime", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(S))
                __Global.S(S, out FCreated);

            S = Data.GetStringValue("lastModifiedDateTime", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(S))
                __Global.S(S, out FLastModified);

            TElJsonObject V;
            // Author names come from createdBy.user.displayName and
            // lastModifiedBy.user.displayName; if either level is missing, the field keeps its
            // value.
            TElJsonObject P = Data.GetObjectIfExists("createdBy");
            if (P != null)
            {
                V = P.GetObjectIfExists("user");
                if (V != null)
                    FCreatedBy = V.GetStringValue("displayName", FCreatedBy);
            }

            P = Data.GetObjectIfExists("lastModifiedBy");
            if (P != null)
            {
                V = P.GetObjectIfExists("user");
                if (V != null)
                    FLastModifiedBy = V.GetStringValue("displayName", FLastModifiedBy);
            }

            P = Data.GetObjectIfExists("parentReference");
            if (P != null)
            {
                // Unlike the other fields, the parent id defaults to empty, so a parentReference
                // without an id clears it even in update mode. The drive id is taken from here
                // only when the object has none yet.
                FParentId = P.GetStringValue("id", SBStrUtils.__Global.EmptyString);
                if (SBStrUtils.__Global.StringIsEmpty(FDriveId))
                    FDriveId = P.GetStringValue("driveId", SBStrUtils.__Global.EmptyString);
            }

            // fileSystemInfo carries the client-side timestamps, the same ones SetCreatedOnClient
            // and SetLastModifiedOnClient write.
            P = Data.GetObjectIfExists("fileSystemInfo");
            if (P != null)
            {
                S = P.GetStringValue("createdDateTime", SBStrUtils.__Global.EmptyString);
                if (!SBStrUtils.__Global.StringIsEmpty(S))
                    __Global.S(S, out FCreatedOnClient);

                S = P.GetStringValue("lastModifiedDateTime", SBStrUtils.__Global.EmptyString);
                if (!SBStrUtils.__Global.StringIsEmpty(S))
                    __Global.S(S, out FLastModifiedOnClient);
            }

            // Set from the mere presence of a deleted facet on every load, so an update response
            // without that facet resets the flag to false.
            P = Data.GetObjectIfExists("deleted");
            FDeleted = (P != null);
        }

        /// <summary>
        /// Sends a patch holding only fileSystemInfo.createdDateTime in ISO 8601 form, then merges
        /// the returned item with Load(Update=true). Request and response are freed in finally
        /// whether or not the call succeeds.
        /// </summary>
        protected internal void SetCreatedOnClient(DateTime Value)
        {
            TElJsonObject Request = new TElJsonObject();
            TElJsonObject Response = null;
            try
            {
                TElJsonObject FSInfo = new TElJsonObject();
                Request["fileSystemInfo"] = FSInfo;
                FSInfo.SetStringValue("createdDateTime", SBDateUtils.__Global.DateTimeToISO8601Time(Value, false));

                Response = GetStorage().DriveItemUpdate(FDriveId, FId, Request);
                Load(Response, true);
            }
            finally
            {
                object Obj = Response;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Request;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        /// <summary>
        /// Same request, update and merge pattern as SetCreatedOnClient, with a top-level
        /// description field.
        /// </summary>
        protected internal void SetDescription(string Value)
        {
            TElJsonObject Request = new TElJsonObject();
            TElJsonObject Response = null;
            try
            {
                Request.SetStringValue("description", Value);
                Response = GetStorage().DriveItemUpdate(FDriveId, FId, Request);
                Load(Response, true);
            }
            finally
            {
                object Obj = Response;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Request;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        /// <summary>
        /// Like SetCreatedOnClient, but patches fileSystemInfo.lastModifiedDateTime.
        /// </summary>
        protected internal void SetLastModifiedOnClient(DateTime Value)
        {
            TElJsonObject Request = new TElJsonObject();
            TElJsonObject Response = null;
            try
            {
                TElJsonObject FSInfo = new TElJsonObject();
                Request["fileSystemInfo"] = FSInfo;
                FSInfo.SetStringValue("lastModifiedDateTime", SBDateUtils.__Global.DateTimeToISO8601Time(Value, false));

                Response = GetStorage().DriveItemUpdate(FDriveId, FId, Request);
                Load(Response, true);
            }
            finally
            {
                object Obj = Response;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Request;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        /// <summary>
        /// Only records the storage and drive and nothing is fetched here; FId stays unset until
        /// the first Load adopts one.
        /// </summary>
        public TElOneDriveDataStorageObject(TElOneDriveDataStorage Storage, string DriveID) : base()
        {
            FDriveId = DriveID;
            FStorage = Storage;

            FCreated = SBDateUtils.__Global.EmptyDateTime();
            FCreatedBy = SBStrUtils.__Global.EmptyString;
            FCreatedOnClient = SBDateUtils.__Global.EmptyDateTime();
            FCTag = SBStrUtils.__Global.EmptyString;
            FDeleted = false;
            FDescription = SBStrUtils.__Global.EmptyString;
            FETag = SBStrUtils.__Global.EmptyString;
            FLastModified = SBDateUtils.__Global.EmptyDateTime();
            FLastModifiedBy = SBStrUtils.__Global.EmptyString;
            FLastModifiedOnClient = SBDateUtils.__Global.EmptyDateTime();
            FSize = 0;
            FWebUrl = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// After this, every remote operation throws through GetStorage because the storage
        /// reference is dropped.
        /// </summary>
        public override void Destroy()
        {
            Clear();

            SBUtils.__Global.ReleaseString(ref FId);
            SBUtils.__Global.ReleaseString(ref FDriveId);

            FStorage = null;

            base.Destroy();
        }

        /// <summary>
        /// Accepts this class or a subclass and copies every field except FStorage, which the
        /// target keeps from its own constructor. Dates go through DateTimeClone, while strings are
        /// assigned directly.
        /// </summary>
        public override void Assign(TElCustomDataStorageObject Source)
        {
            if (!(Source is TElOneDriveDataStorageObject))
                AssignError(Source, this);

            base.Assign(Source);

            FCreated = SBDateUtils.__Global.DateTimeClone(((TElOneDriveDataStorageObject)Source).FCreated);
            FCreatedBy = ((TElOneDriveDataStorageObject)Source).FCreatedBy;
            FCreatedOnClient = SBDateUtils.__Global.DateTimeClone(((TElOneDriveDataStorageObject)Source).FCreatedOnClient);
            FCTag = ((TElOneDriveDataStorageObject)Source).FCTag;
            FDeleted = ((TElOneDriveDataStorageObject)Source).FDeleted;
            FDescription = ((TElOneDriveDataStorageObject)Source).FDescription;
            FDriveId = ((TElOneDriveDataStorageObject)Source).FDriveId;
            FETag = ((TElOneDriveDataStorageObject)Source).FETag;
            FId = ((TElOneDriveDataStorageObject)Source).FId;
            FLastModified = SBDateUtils.__Global.DateTimeClone(((TElOneDriveDataStorageObject)Source).FLastModified);
            FLastModifiedBy = ((TElOneDriveDataStorageObject)Source).FLastModifiedBy;
            FLastModifiedOnClient = SBDateUtils.__Global.DateTimeClone(((TElOneDriveDataStorageObject)Source).FLastModifiedOnClient);
            FParentId = ((TElOneDriveDataStorageObject)Source).FParentId;
            FSize = ((TElOneDriveDataStorageObject)Source).FSize;
            FWebUrl = ((TElOneDriveDataStorageObject)Source).FWebUrl;
        }

        /// <summary>
        /// Builds a new object with the same storage and drive, then copies the rest through
        /// Assign. Subclasses override this so the clone has their own type and extra fields.
        /// </summary>
        public override TElCustomDataStorageObject Clone()
        {
            TElCustomDataStorageObject Result = new TElOneDriveDataStorageObject(FStorage, FDriveId);
            Result.Assign(this);
            return Result;
        }

        /// <summary>
        /// The shorter overloads pass a null destination or an empty name on to the storage's
        /// CopyObject, which decides what those mean.
        /// </summary>
        public void Copy(string NewName)
        {
            Copy(null, NewName);
        }

        public void Copy(TElOneDriveFolder Destination)
        {
            Copy(Destination, SBStrUtils.__Global.EmptyString);
        }

        public void Copy(TElOneDriveFolder Destination, string NewName)
        {
            GetStorage().CopyObject(this, Destination, NewName);
        }

        /// <summary>
        /// The storage receives a ref to a local copy of the reference, so it can clear that local,
        /// but the caller's own variable still points at this object.
        /// </summary>
        public void Delete()
        {
            TElCustomDataStorageObject o = this;
            GetStorage().DeleteObject(ref o);
        }

        /// <summary>
        /// Rejects a null destination before any remote call, then moves the item into that folder
        /// on the folder's own drive. The response is loaded with Update=false, so fields absent
        /// from it end up empty; FId and FDriveId are kept, and the returned id must still match
        /// FId.
        /// </summary>
        public void Move(TElOneDriveFolder Destination)
        {
            if (Destination == null)
                throw new EElOneDriveDataStorageError(129030, "Bad parameters");

            TElJsonObject Response = GetStorage().DriveItemMove(FDriveId, FId, Destination.DriveID, Destination.ID, SBStrUtils.__Global.EmptyString);
            try
            {
                Load(Response, false);
            }
            finally
            {
                object Obj = Response;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        public void Refresh()
        {
            GetStorage().RefreshObject(this);
        }

        public void Release()
        {
            // Same ref-local pattern as Delete.
            TElCustomDataStorageObject o = this;
            GetStorage().ReleaseObject(ref o);
        }

        /// <summary>
        /// Same request, update and merge pattern as SetDescription, patching only the name; on
        /// success FName is taken from the response.
        /// </summary>
        public void Rename(string NewName)
        {
            TElJsonObject Request = new TElJsonObject();
            TElJsonObject Response = null;
            try
            {
                Request.SetStringValue("name", NewName);
                Response = GetStorage().DriveItemUpdate(FDriveId, FId, Request);
                Load(Response, true);
            }
            finally
            {
                object Obj = Response;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Request;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        /// <summary>
        /// The getters return values from the last Load. Only CreatedOnClient, Description and
        /// LastModifiedOnClient have setters, and each setter makes a remote call before the stored
        /// value changes.
        /// </summary>
        public DateTime Created
        {
            get
            {
                return FCreated;
            }
        }

        public string CreatedBy
        {
            get
            {
                return FCreatedBy;
            }
        }

        public DateTime CreatedOnClient
        {
            get
            {
                return FCreatedOnClient;
            }
            set
            {
                SetCreatedOnClient(value);
            }
        }

        public string CTag
        {
            get
            {
                return FCTag;
            }
        }

        public string Description
        {
            get
            {
                return FDescription;
            }
            set
            {
                SetDescription(value);
            }
        }

        public TElOneDriveDrive Drive
        {
            get
            {
                return GetDrive();
            }
        }

        public string DriveID
        {
            get
            {
                return FDriveId;
            }
        }

        public string ETag
        {
            get
            {
                return FETag;
            }
        }

        public string ID
        {
            get
            {
                return FId;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return FLastModified;
            }
        }

        public string LastModifiedBy
        {
            get
            {
                return FLastModifiedBy;
            }
        }

        public DateTime LastModifiedOnClient
        {
            get
            {
                return FLastModifiedOnClient;
            }
            set
            {
                SetLastModifiedOnClient(value);
            }
        }

        public string ParentID
        {
            get
            {
                return FParentId;
            }
        }

        public long Size
        {
            get
            {
                return FSize;
            }
        }

        public string WebURL
        {
            get
            {
                return FWebUrl;
            }
        }

        /// <summary>
        /// Virtual so that code holding a base reference gets the descriptor of the object's actual
        /// type.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public class MetaClass
        {
            internal static readonly MetaClass instance;

            public static MetaClass Instance
            {
                get
                {
                    return instance;
                }
            }

            public virtual System.Type ActualType
            {
                get
                {
                    return typeof(TElOneDriveDataStorageObject);
                }
            }

            static MetaClass() { instance = new MetaClass(); }


            public virtual object @new(TElOneDriveDataStorage Storage, string DriveID)
            {
                return new TElOneDriveDataStorageObject(Storage, DriveID);
            }
        }
    }
}
