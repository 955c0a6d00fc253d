/*
 * Models one reply to a Google Drive comment: its fields are filled from a JSON object, and edits
 * and deletion go to the storage reached through the owning comment. Load reads a "drive#reply"
 * object into the fields, either resetting them first or merging over the current values. Assign
 * and Clone copy state between replies. SetContent and Delete call the storage with the ID of the
 * comment's owner, the comment's ID and this reply's ID. GetStorage, SetContent and Delete all
 * need the owning comment reference, which Delete clears. The reply frees its author object in
 * Destroy and in a non-merging Load.
 */
namespace SBGoogleDriveDataStorage {
    using System;
    using SBTypes;
    using SBBaseClasses;
    using SBJSON;
    [PopulateAsyncMethods(true)]
    public class TElGoogleDriveReply : TSBDisposableBase {
        protected internal TSBGoogleDriveReplyAction FAction;
        protected internal TElGoogleDriveUser FAuthor;
        protected internal string FContent;
        protected internal DateTime FCreatedDate;
        protected internal bool FDeleted;
        protected internal string FHtmlContent;
        protected internal string FID;
        protected internal DateTime FModifiedDate;
        protected internal TElGoogleDriveComment FOwner;
        /// <summary>
        /// Raises error 129043 when the reply has no owning comment, for example after Delete or
        /// Destroy; otherwise it asks the comment for the storage.
        /// </summary>
        protected internal TElGoogleDriveDataStorage GetStorage() {
            if (FOwner == null) throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
            return FOwner.GetStorage();
        }
        /// <summary>
        /// With Update false, the author, the three strings and both dates are cleared first, so
        /// keys missing from Data leave them at their empty values. With Update true, each missing
        /// key keeps the current value. FDeleted and FAction are never reset here, so a missing key
        /// keeps them in both modes.
        /// </summary>
        protected internal void Load(TElJsonObject Data, bool Update) {
            TElGoogleDriveReply __self = this;
            if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperLevel.dlNo)) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveReply", "Load", "Data: " + Data.Text);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveReply", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
            }
            if (!Update) {
                object AuthorT;
                AuthorT = FAuthor;
                SBUtils.__Global.FreeAndNil(ref AuthorT);
                FAuthor = (TElGoogleDriveUser)AuthorT;
                SBUtils.__Global.ReleaseString(ref FContent);
                SBUtils.__Global.ReleaseString(ref FHtmlContent);
                SBUtils.__Global.ReleaseString(ref FID);
                __self.FCreatedDate = SBDateUtils.__Global.EmptyDateTime();
                __self.FModifiedDate = SBDateUtils.__Global.EmptyDateTime();
            }
            string Kind = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
            // A missing or empty kind is accepted. Any other value than "drive#reply" raises error
            // 129067 before any field is read.
            if (!SBStrUtils.__Global.StringIsEmpty(Kind) && !SBStrUtils.__Global.StringEquals(Kind, "drive#reply")) throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", Kind, "drive#reply");
            FID = Data.GetStringValue("id", FID);
            FContent = Data.GetStringValue("content", FContent);
            FHtmlContent = Data.GetStringValue("htmlContent", FHtmlContent);
            FDeleted = Data.GetBooleanValue("deleted", FDeleted);
            // Kind is reused as a scratch string for the timestamps; an empty or missing value
            // leaves the date as it was.
            Kind = Data.GetStringValue("createdTime", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(Kind)) __self.FCreatedDate = __Global.ParseDateTime(Kind);
            Kind = Data.GetStringValue("modifiedTime", SBStrUtils.__Global.EmptyString);
            if (!SBStrUtils.__Global.StringIsEmpty(Kind)) __self.FModifiedDate = __Global.ParseDateTime(Kind);
            Kind = Data.GetStringValue("action", SBStrUtils.__Global.EmptyString);
            // Only "resolve" and "reopen" change FAction; any other or missing value keeps the
            // current action.
            if (SBStrUtils.__Global.StringEquals(Kind, "resolve", true)) FAction = TSBGoogleDriveReplyAction.gdraResolve; else if (SBStrUtils.__Global.StringEquals(Kind, "reopen", true)) FAction = TSBGoogleDriveReplyAction.gdraReopen;
            TElJsonObject Child = Data.GetObjectIfExists("author");
            if (Child != null) {
                // The author object is created on first need and loaded without merging, so its
                // own fields are reset before reading.
                if (FAuthor == null) FAuthor = new TElGoogleDriveUser();
                FAuthor.Load(Child, false);
            }
        }
        /// <summary>
        /// FContent is not assigned here; the new text is sent to the storage as an update, with an
        /// empty string as the second content argument and this reply passed along. Nothing is sent
        /// when the text is unchanged.
        /// </summary>
        protected internal void SetContent(string Value) {
            TElGoogleDriveReply __self = this;
            if (!SBStrUtils.__Global.StringEquals(FContent, Value)) {
                __self.GetStorage().ReplyUpdate(FOwner.Owner.ID, FOwner.ID, FID, Value, SBStrUtils.__Global.EmptyString, this);
            }

        }

        /// <summary>
        /// The owner may be null, but then GetStorage, SetContent and Delete raise errors.
        /// </summary>
        public TElGoogleDriveReply(TElGoogleDriveComment AOwner)
            : base() {
            FOwner = AOwner;
            FAction = TSBGoogleDriveReplyAction.gdraNoAction;
            FAuthor = null;
            FContent = SBStrUtils.__Global.EmptyString;
            FCreatedDate = SBDateUtils.__Global.EmptyDateTime();
            FDeleted = false;
            FHtmlContent = SBStrUtils.__Global.EmptyString;
            FID = SBStrUtils.__Global.EmptyString;
            FModifiedDate = SBDateUtils.__Global.EmptyDateTime();
        }
        /// <summary>
        /// The owner reference is dropped without removing this reply from the comment's reply
        /// list.
        /// </summary>
        public override void Destroy() {
            SBUtils.__Global.ReleaseString(ref FContent);
            SBUtils.__Global.ReleaseString(ref FHtmlContent);
            SBUtils.__Global.ReleaseString(ref FID);
            object AuthorT;
            AuthorT = FAuthor;
            SBUtils.__Global.FreeAndNil(ref AuthorT);
            FAuthor = (TElGoogleDriveUser)AuthorT;
            FOwner = null;
            base.Destroy();
        }
        /// <summary>
        /// A null source is ignored. The author is copied into this reply's own instance, or freed
        /// when the source has none, so two replies never share one author object. FOwner is not
        /// copied.
        /// </summary>
        public void Assign(TElGoogleDriveReply Source) {
            TElGoogleDriveReply __self = this;
            if (Source == null) return;
            if (Source.FAuthor == null) {
                object AuthorT;
                AuthorT = FAuthor;
                SBUtils.__Global.FreeAndNil(ref AuthorT);
                FAuthor = (TElGoogleDriveUser)AuthorT;
            }
            else {
                if (FAuthor == null) FAuthor = new TElGoogleDriveUser();
                FAuthor.Assign(Source.FAuthor);
            }

            FAction = Source.FAction;
            FContent = Source.FContent;
            __self.FCreatedDate = SBDateUtils.__Global.DateTimeClone(Source.FCreatedDate);
            FDeleted = Source.FDeleted;
            FHtmlContent = Source.FHtmlContent;
            FID = Source.FID;
            __self.FModifiedDate = SBDateUtils.__Global.DateTimeClone(Source.FModifiedDate);
        }
        /// <summary>
        /// The copy gets the same owner, but it is not added to the owner's reply list.
        /// </summary>
        public TElGoogleDriveReply Clone() {
            TElGoogleDriveReply Result = new TElGoogleDriveReply(FOwner);
            Result.Assign(this);
            return Result;
        }
        /// <summary>
        /// The storage call runs first, so if it throws, the reply stays in the comment's list and
        /// keeps its owner. After a successful call the owner is null, and later calls that need
        /// the storage raise error 129043.
        /// </summary>
        public void Delete() {
            TElGoogleDriveReply __self = this;
            __self.GetStorage().ReplyDelete(FOwner.Owner.ID, FOwner.ID, FID);
            FOwner.FReplies.FList.Remove(this);
            FOwner = null;
        }
        public TElGoogleDriveUser Author {
            get {
                return FAuthor;
            } 
        }
        public string Content {
            get {
                return FContent;
            } 
            
            // Setting the value sends an update through SetContent rather than storing the text
            // directly.
            set {
                TElGoogleDriveReply __self = this;
                __self.SetContent(value);
            }
        }
        public DateTime CreatedDate {
            get {
                return FCreatedDate;
            } 
        }
        public bool Deleted {
            get {
                return FDeleted;
            } 
        }
        public string HtmlContent {
            get {
                return FHtmlContent;
            } 
        }
        public string ID {
            get {
                return FID;
            } 
        }
        public DateTime ModifiedDate {
            get {
                return FModifiedDate;
            } 
        }
        public TElGoogleDriveComment Owner {
            get {
                return FOwner;
            } 
        }
    }
}
