namespace SBBoxDataStorage {
    public class TElBoxGroup : TElBoxGroupInfo {
        protected internal System.DateTime FCreatedAt;
        protected internal TElBoxGroupMembers FMembers;
        protected internal System.DateTime FModifiedAt;
        protected internal TElBoxDataStorage FStorage;
        /// <summary>
        /// Members are emptied first, then the inherited state is cleared.
        /// </summary>
        protected internal override void Clear() {
            FMembers.Clear();
            base.Clear();
        }
        protected internal TElBoxDataStorage GetStorage() {
            // Throws error 129043 whenever FStorage is null, which Delete causes, so SetName and
            // Refresh on a deleted group fail here.
            if (FStorage == null) throw new EElBoxDataStorageError(129043, "Box data storage not found");
            return FStorage;
        }
        protected internal override void Load(SBJSON.TElJsonObject Data, bool Update) {
            // Inherited fields load first; each timestamp then comes from its JSON string,
            // defaulting to an empty string, with the current field value passed alongside.
            base.Load(Data, Update);
            FCreatedAt = __Global.y(Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString), FCreatedAt);
            FModifiedAt = __Global.y(Data.GetStringValue("modified_at", SBStrUtils.__Global.EmptyString), FModifiedAt);
        }
        /// <summary>
        /// Builds a request holding only "name" and passes it, with this group, to GroupUpdate;
        /// FName is not assigned here.
        /// </summary>
        protected internal void SetName(string Value) {
            TElBoxGroup group = this;
            SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
            try {
                request.SetStringValue("name", Value);
                group.GetStorage().GroupUpdate(FID, request, this);
            } finally {
                object requestObj = request;
                SBUtils.__Global.FreeAndNil(ref requestObj);
                request = (SBJSON.TElJsonObject)requestObj;
            }
        }
        public TElBoxGroup(TElBoxDataStorage AStorage) {
            FStorage = AStorage;
            FCreatedAt = SBDateUtils.__Global.EmptyDateTime();
            FModifiedAt = SBDateUtils.__Global.EmptyDateTime();
            FMembers = new TElBoxGroupMembers(this);
        }
        public override void Destroy() {
            // FreeAndNil works on an object reference, so the result is cast back, leaving
            // FMembers null.
            object members = FMembers;
            SBUtils.__Global.FreeAndNil(ref members);
            FMembers = (TElBoxGroupMembers)members;
            base.Destroy();
        }
        public void Delete() {
            TElBoxGroup group = this;
            // The remote delete runs first, so if it throws, the group stays in FGroups and keeps
            // its storage.
            group.GetStorage().GroupDelete(FID);
            FStorage.FGroups.Remove(this);
            FStorage = null;
        }
        public void Refresh() {
            TElBoxGroup group = this;
            group.GetStorage().GroupGet(FID, SBStrUtils.__Global.EmptyString, this);
        }
        public System.DateTime CreatedAt {
            get => FCreatedAt;
        }
        public TElBoxGroupMembers Members {
            get => FMembers;
        }
        public System.DateTime ModifiedAt {
            get => FModifiedAt;
        }
        public string Name {
            get => FName;
            // Setting Name sends an update request through SetName.
            set {
                TElBoxGroup group = this;
                group.SetName(value);
            }
        }
    }
}
