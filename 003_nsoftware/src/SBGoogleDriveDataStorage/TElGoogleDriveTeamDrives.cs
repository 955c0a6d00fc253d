/*
 * Holds the set of team drives visible through one storage, loaded lazily and page by page. FList
 * being null means "not loaded yet": Count, the indexer and Add call Refresh first in that case.
 * Refresh clears the list, then calls TeamDriveList repeatedly, following nextPageToken. Each
 * page's JSON goes through Load, which builds one TElGoogleDriveTeamDrive per entry and appends
 * it. The collection frees every drive it holds in Clear and Destroy.
 */
using System;
using System.Collections;
using SBBaseClasses;
using SBTypes;
using SBJSON;
using static SBStrUtils.__Global;

namespace SBGoogleDriveDataStorage {
    #region TElGoogleDriveTeamDrives

    [PopulateAsyncMethods(true)]
    public class TElGoogleDriveTeamDrives : TSBDisposableBase {
        protected internal TElGoogleDriveDataStorage FStorage;
        /// <summary>
        /// List of TElGoogleDriveTeamDrive instances owned by this collection. A null value is the
        /// not-yet-loaded marker that triggers Refresh.
        /// </summary>
        protected internal ArrayList FList;

        #region Internal functions

        /// <summary>
        /// Same boxing wrapper as in the team drive class. It writes the possibly nulled reference
        /// back into the caller's typed variable.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object o = Obj;
            SBUtils.__Global.FreeAndNil(ref o);
            Obj = o as T;
        }

        /// <summary>
        /// Replaces the contents with clones of the source's drives. If the source was never
        /// loaded, FList stays null, so the next access refreshes from the server.
        /// </summary>
        protected internal void Assign(TElGoogleDriveTeamDrives Source)
        {
            Clear();
            if (Source.FList == null)
                return;
            FList = new ArrayList();
            for (int i = 0; i <= Source.FList.Count - 1; i++)
                FList.Add((Source.FList[i] as TElGoogleDriveTeamDrive).Clone());
        }

        /// <summary>
        /// Each slot is set to null before its drive is freed, so the list never holds a freed
        /// object while the loop runs. Afterwards FList itself is freed and nulled, which returns
        /// the collection to the unloaded state.
        /// </summary>
        protected internal void Clear()
        {
            if (FList != null)
            {
                for (int i = 0; i <= FList.Count - 1; i++)
                {
                    TElGoogleDriveTeamDrive o = FList[i] as TElGoogleDriveTeamDrive;
                    FList[i] = null;
                    FreeAndNil(ref o);
                }
                FreeAndNil(ref FList);
            }
        }

        protected internal TElGoogleDriveDataStorage GetStorage()
        {
            if (FStorage == null)
                throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
            return FStorage;
        }

        /// <summary>
        /// Appends rather than replaces, so Refresh can call it once per page and accumulate every
        /// page. Entries that are not JSON objects are skipped. If one drive fails to load, that
        /// drive is freed and the error rethrown, while drives added earlier stay in the list.
        /// </summary>
        protected internal void Load(TElJsonObject Data)
        {
            String kind = Data.GetStringValue("kind", EmptyString);
            if ((!StringIsEmpty(kind)) && (!StringEquals(kind, "drive#teamDriveList", true)))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", kind, "drive#teamDriveList");
            if (FList == null)
                FList = new ArrayList();
            TElJsonArray items = Data.GetArrayIfExists("teamDrives");
            if ((items == null) || (items.Length == 0))
                return;
            for (int i = 0; i <= items.Length - 1; i++)
            {
                TElJsonObject tDrive = items.GetObjectIfExists(i);
                if (tDrive != null)
                {
                    TElGoogleDriveTeamDrive td = new TElGoogleDriveTeamDrive(FStorage);
                    try
                    {
                        td.Load(tDrive, false);
                        FList.Add(td);
                    }
                    catch (Exception)
                    {
                        FreeAndNil(ref td);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Lazy load point. The first Count access triggers a full Refresh.
        /// </summary>
        protected internal int GetCount()
        {
            if (FList == null)
                Refresh();
            return FList.Count;
        }

        protected internal TElGoogleDriveTeamDrive GetItem(int Index)
        {
            if (FList == null)
                Refresh();
            // Index is checked by ArrayList, so an out-of-range index throws
            // ArgumentOutOfRangeException.
            return FList[Index] as TElGoogleDriveTeamDrive;
        }
        #endregion

        #region Public functions

        public TElGoogleDriveTeamDrives(TElGoogleDriveDataStorage AStorage)
        {
            FStorage = AStorage;
        }

        public override void Destroy()
        {
            Clear();
            FStorage = null;
            base.Destroy();
        }

        /// <summary>
        /// Ensures the list is loaded first, so the new drive is appended after the existing ones.
        /// A freshly generated GUID is passed as the first argument to TeamDriveInsert. The
        /// response is loaded into a new drive whose index is returned. The response JSON is freed
        /// in every case.
        /// </summary>
        public int Add(String Name)
        {
            int res = -1;
            if (FList == null)
                Refresh();
            String guid = SBUtils.__Global.GenerateGUID();
            TElJsonObject rJson = GetStorage().TeamDriveInsert(guid, Name, EmptyString);
            try
            {
                TElGoogleDriveTeamDrive td = new TElGoogleDriveTeamDrive(FStorage);
                try
                {
                    td.Load(rJson, false);
                }
                catch (Exception)
                {
                    FreeAndNil(ref td);
                    throw;
                }
                res = FList.Add(td);
            }
            finally
            {
                FreeAndNil(ref rJson);
            }
            return res;
        }

        /// <summary>
        /// Example: the first call returns nextPageToken "p2", so the loop calls again with "p2".
        /// The second response has no token, so the loop stops with both pages appended. The field
        /// list asks only for kind, nextPageToken and teamDrives, which are the keys read here and
        /// in Load.
        /// </summary>
        public void Refresh()
        {
            Clear();
            String pageToken = EmptyString;
            do
            {
                TElJsonObject rJson = GetStorage().TeamDriveList("", 0, pageToken, "kind,nextPageToken,teamDrives");
                try
                {
                    Load(rJson);
                    pageToken = rJson.GetStringValue("nextPageToken", EmptyString);
                }
                finally
                {
                    FreeAndNil(ref rJson);
                }
            } while (!StringIsEmpty(pageToken));
        }

        public int Count
        {
            get { return GetCount(); }
        }

        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TElGoogleDriveTeamDrive this[int Index]
        {
            get { return GetItem(Index); }
        }
        #endregion

    }

    #endregion
}
