/*
 * Parses Dropbox sharing and media metadata from JSON objects into typed, read-only holders: one
 * for file sharing, one for folder sharing and one for photo or video details. Each constructor
 * calls Reset, so a new object starts with false flags, empty strings, zero numbers and an empty
 * date. Each LoadFromJSON calls Reset before reading, so values from an earlier load never leak
 * into a later one. The folder and media holders also have Assign, which copies another instance
 * or resets when given null. Fields are protected internal, so code in the same assembly can set
 * them, while the public properties only read.
 */
using System;

using SBJSON;
using SBDateUtils;

namespace SBDropboxDataStorage
{

    /// <summary>
    /// Sharing details for a single file: its read-only flag, the ID of the shared folder it sits
    /// in, and who last modified it.
    /// </summary>
    public class TElDropboxFileSharingInfo : SBBaseClasses.TSBDisposableBase
    {
        protected internal Boolean FReadOnly;
        protected internal String FParentSharedFolderID;
        protected internal String FModifiedBy;

        public TElDropboxFileSharingInfo() : base()
        {
            Reset();
        }

        /// <summary>
        /// The fields are only strings and a flag, so only base-class cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Each field is read from its matching snake_case key, and the second argument is the
        /// value passed for when the key is missing.
        /// </summary>
        public void LoadFromJSON(TElJsonObject Obj)
        {
            Reset();
            FReadOnly = Obj.GetBooleanValue("read_only", false);
            FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
            FModifiedBy = Obj.GetStringValue("modified_by", "");

        }

        public void Reset()
        {
            FReadOnly = false;
            FParentSharedFolderID = "";
            FModifiedBy = "";
        }

        public Boolean ReadOnly
        {
            get
            {
                return FReadOnly;
            }
        }

        public String ParentSharedFolderID
        {
            get
            {
                return FParentSharedFolderID;
            }
        }

        public String ModifiedBy
        {
            get
            {
                return FModifiedBy;
            }
        }

    }


    /// <summary>
    /// Sharing details for a folder. Beyond the file fields, it has its own shared folder ID and
    /// traverse-only and no-access flags.
    /// </summary>
    public class TElDropboxFolderSharingInfo : SBBaseClasses.TSBDisposableBase
    {

        protected internal Boolean FReadOnly;
        protected internal String FParentSharedFolderID;
        protected internal String FSharedFolderID;
        protected internal Boolean FTraverseOnly;
        protected internal Boolean FNoAccess;

        /// <summary>
        /// A null source resets this object to the same defaults as a new one. Otherwise all five
        /// fields are copied; the strings are immutable, so sharing their references is harmless.
        /// </summary>
        protected internal void Assign(TElDropboxFolderSharingInfo Source)
        {
            if (Source == null)
            {
                Reset();
            }
            else
            {
                FReadOnly = Source.FReadOnly;
                FParentSharedFolderID = Source.FParentSharedFolderID;
                FSharedFolderID = Source.FSharedFolderID;
                FTraverseOnly = Source.FTraverseOnly;
                FNoAccess = Source.FNoAccess;
            }
        }

        /// <summary>
        /// The load starts with Reset, so keys missing from Obj keep the constructor defaults.
        /// </summary>
        protected internal void LoadFromJSON(TElJsonObject Obj)
        {
            Reset();
            FReadOnly = Obj.GetBooleanValue("read_only", false);
            FParentSharedFolderID = Obj.GetStringValue("parent_shared_folder_id", "");
            FSharedFolderID = Obj.GetStringValue("shared_folder_id", "");
            FTraverseOnly = Obj.GetBooleanValue("traverse_only", false);
            FNoAccess = Obj.GetBooleanValue("no_access", false);

        }

        protected internal void Reset()
        {
            FReadOnly = false;
            FParentSharedFolderID = "";
            FSharedFolderID = "";
            FTraverseOnly = false;
            FNoAccess = false;
        }

        public TElDropboxFolderSharingInfo() : base()
        {
            Reset();
        }

        /// <summary>
        /// Fields are strings and flags only, so nothing beyond base cleanup is needed.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        public Boolean ReadOnly
        {
            get
            {
                return FReadOnly;
            }
        }

        public String ParentSharedFolderID
        {
            get
            {
                return FParentSharedFolderID;
            }
        }

        public String SharedFolderID
        {
            get
            {
                return FSharedFolderID;
            }
        }

        public Boolean TraverseOnly
        {
            get
            {
                return FTraverseOnly;
            }
        }

        public Boolean NoAccess
        {
            get
            {
                return FNoAccess;
            }
        }

    }


    /// <summary>
    /// Photo or video metadata. MetadataType shows which kind was loaded, or that none is available
    /// yet.
    /// </summary>
    public class TElDropboxMediaInfo : SBBaseClasses.TSBDisposableBase
    {
        protected internal TSBDropboxMetadataType FMetadataType;
        protected internal Int64 FHeight;
        protected internal Int64 FWidth;
        protected internal Double FLatitude;
        protected internal Double FLongitude;
        protected internal System.DateTime FTimeTaken;
        protected internal Int64 FDuration;

        protected internal void Assign(TElDropboxMediaInfo Source)
        {
            if (Source == null)
            {
                Reset();
            }
            else
            {
                FMetadataType = Source.FMetadataType;
                FHeight = Source.FHeight;
                FWidth = Source.FWidth;
                FLatitude = Source.FLatitude;
                FLongitude = Source.FLongitude;
                // The time is copied through DateTimeClone, the same date helper the rest of the
                // class uses.
                FTimeTaken = SBDateUtils.__Global.DateTimeClone(Source.FTimeTaken);
                FDuration = Source.FDuration;
            }
        }

        protected internal void LoadFromJSON(TElJsonObject Obj)
        {
            Reset();
            TElJsonObject LocObj;

            // A "pending" object ends parsing early. The type stays dmtNotAvailable, and every
            // other field keeps its Reset default, even if dimensions or location are present.
            if (Obj.GetObjectIfExists("pending") != null)
            {
                FMetadataType = TSBDropboxMetadataType.dmtNotAvailable;
            }
            else
            {
                // Dimensions and location are optional nested objects. If either is absent, its
                // pair of values stays at zero, so a zero can mean "not reported".
                LocObj = Obj.GetObjectIfExists("dimensions");
                if (LocObj != null)
                {
                    FHeight = LocObj.GetIntegerValue("height", 0L);
                    FWidth = LocObj.GetIntegerValue("width", 0L);
                }
                LocObj = Obj.GetObjectIfExists("location");
                if (LocObj != null)
                {
                    FLatitude = LocObj.GetDoubleValue("latitude", 0d);
                    FLongitude = LocObj.GetDoubleValue("longitude", 0d);
                }
                String TimeTakenStr = Obj.GetStringValue("time_taken", "");
                // Only a non-empty time_taken is parsed. With "" or a missing key, TimeTaken keeps
                // the empty date set by Reset.
                if ((TimeTakenStr != null ? TimeTakenStr.Length : 0) > 0)
                {
                    FTimeTaken = SBDateUtils.__Global.ISO8601TimeToDateTime(TimeTakenStr);
                }
                FDuration = Obj.GetIntegerValue("duration", 0L);
                // The kind depends only on duration. For example, 12000 gives dmtVideo, while 0, a
                // missing key or a negative number gives dmtPhoto.
                if (FDuration > 0)
                    FMetadataType = TSBDropboxMetadataType.dmtVideo;
                else
                    FMetadataType = TSBDropboxMetadataType.dmtPhoto;
            }

        }

        protected internal void Reset()
        {
            // dmtNotAvailable is the starting type, so an object reports no media until
            // LoadFromJSON reads non-pending data.
            FMetadataType = TSBDropboxMetadataType.dmtNotAvailable;
            FHeight = 0;
            FWidth = 0;
            FLatitude = 0;
            FLongitude = 0;
            FTimeTaken = SBDateUtils.__Global.EmptyDateTime();
            FDuration = 0;
        }

        public TElDropboxMediaInfo() : base()
        {
            Reset();
        }

        /// <summary>
        /// All fields are value types, so only base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// Check this before using the other properties: with dmtNotAvailable they all hold their
        /// Reset defaults.
        /// </summary>
        public TSBDropboxMetadataType MetadataType
        {
            get
            {
                return FMetadataType;
            }
        }

        public Int64 Height
        {
            get
            {
                return FHeight;
            }
        }

        public Int64 Width
        {
            get
            {
                return FWidth;
            }
        }

        public Double Latitude
        {
            get
            {
                return FLatitude;
            }
        }

        public Double Longitude
        {
            get
            {
                return FLongitude;
            }
        }

        /// <summary>
        /// This holds the empty date from Reset unless a non-empty time_taken was parsed.
        /// </summary>
        public System.DateTime TimeTaken
        {
            get
            {
                return FTimeTaken;
            }
        }

        /// <summary>
        /// A positive value here is what caused the media to be classed as video.
        /// </summary>
        public Int64 Duration
        {
            get
            {
                return FDuration;
            }
        }

    }
}
