/*
 * Specializes the drive item object for folders. Load also records whether the item is the root or
 * a special folder and how many children it reports. The folder serves as the parent when items
 * are created, acquired or listed through the owning storage. CreateFolder builds its result
 * itself; the other operations pass the work to the storage.
 */
using System;

using SBTypes;
using SBDataStorage;
using SBJSON;
using SBStrUtils;
using SBUtils;

namespace SBOneDriveDataStorage
{
    [PopulateAsyncMethods(true)]
    public class TElOneDriveFolder : TElOneDriveDataStorageObject
    {
        /// <summary>
        /// Child count from the last folder facet seen; a Load whose data has no folder facet
        /// leaves it unchanged.
        /// </summary>
        protected internal int FChildCount;
        protected internal bool FRoot;
        protected internal bool FSpecial;

        /// <summary>
        /// The base load runs first, so the id check and, when Update is false, Clear happen before
        /// the folder facets are read. Root and Special are reset from facet presence on every
        /// load, updates included.
        /// </summary>
        protected internal override void Load(TElJsonObject Data, bool Update)
        {
            base.Load(Data, Update);

            TElJsonObject I = Data.GetObjectIfExists("root");
            FRoot = (I != null);

            I = Data.GetObjectIfExists("specialFolder");
            FSpecial = (I != null);

            I = Data.GetObjectIfExists("folder");
            if (I != null)
            {
                // The count is read as a string and passed to TryStrToInt, whose out argument
                // writes straight into FChildCount.
                string S = I.GetStringValue("childCount", SBStrUtils.__Global.EmptyString);
                SBStrUtils.__Global.TryStrToInt(S, out FChildCount);
            }
        }

        public TElOneDriveFolder(TElOneDriveDataStorage Storage, string DriveID):
            base(Storage, DriveID)
        {
            FChildCount = 0;
            FRoot = false;
            FSpecial = false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public TElOneDriveDataStorageObject AcquireObject(string Name)
        {
            return GetStorage().AcquireObject(this, Name);
        }

        /// <summary>
        /// Accepts only folder sources, lets the base copy the common fields, then copies the three
        /// folder fields.
        /// </summary>
        public override void Assign(TElCustomDataStorageObject Source)
        {
            if (!(Source is TElOneDriveFolder))
                AssignError(Source, this);

            base.Assign(Source);

            FChildCount = ((TElOneDriveFolder)Source).FChildCount;
            FRoot = ((TElOneDriveFolder)Source).FRoot;
            FSpecial = ((TElOneDriveFolder)Source).FSpecial;
        }

        /// <summary>
        /// Constructs a TElOneDriveFolder so the copy keeps the folder type and its three extra
        /// fields.
        /// </summary>
        public override TElCustomDataStorageObject Clone()
        {
            TElCustomDataStorageObject Result = new TElOneDriveFolder(FStorage, FDriveId);
            Result.Assign(this);
            return Result;
        }

        public TElOneDriveFolder CreateFolder(string Name)
        {
            return CreateFolder(Name, SBStrUtils.__Global.EmptyString);
        }

        /// <summary>
        /// Creates the child on the server under this folder, then wraps the response in a new
        /// folder loaded from scratch. If that Load throws, the new folder is freed and the
        /// exception rethrown. The response is freed either way, and the caller owns the returned
        /// folder.
        /// </summary>
        public TElOneDriveFolder CreateFolder(string Name, string Description)
        {
            TElJsonObject Response = GetStorage().DriveItemCreate(FDriveId, FId, Name, Description);
            TElOneDriveFolder Result;
            object Obj;
            try
            {
                Result = new TElOneDriveFolder(FStorage, FDriveId);
                try
                {
                    Result.Load(Response, false);
                }
                catch
                {
                    Obj = Result;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    throw;
                }
            }
            finally
            {
                Obj = Response;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
            return Result;
        }

        public TElOneDriveFile CreateObject(string Name)
        {
            return CreateObject(Name, null);
        }

        public TElOneDriveFile CreateObject(string Name, TElCustomDataStorageSecurityHandler Handler)
        {
            return GetStorage().CreateObject(this, Name, Handler);
        }

        /// <summary>
        /// List and ListFolders forward to the storage's ListAll and ListFolders with this folder
        /// as parent, filling the caller's list.
        /// </summary>
        public void List(TElDataStorageObjectList Objects)
        {
            GetStorage().ListAll(this, Objects);
        }

        public void ListFolders(TElDataStorageObjectList Objects)
        {
            GetStorage().ListFolders(this, Objects);
        }

        public int ChildCount
        {
            get
            {
                return FChildCount;
            }
        }

        public bool Root
        {
            get
            {
                return FRoot;
            }
        }

        public bool Special
        {
            get
            {
                return FSpecial;
            }
        }

        public override TElOneDriveDataStorageObject.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElOneDriveDataStorageObject.MetaClass
        {
            internal static new readonly MetaClass instance;

            public static new MetaClass Instance
            {
                get
                {
                    return instance;
                }
            }

            public override System.Type ActualType
            {
                get
                {
                    return typeof(TElOneDriveFolder);
                }
            }

            static MetaClass() { instance = new MetaClass(); }


            public override object @new(TElOneDriveDataStorage Storage, string DriveID)
            {
                return new TElOneDriveFolder(Storage, DriveID);
            }
        }
    }
}
