/*
 * Holds a Google Drive user's display name, "me" flag, permission id, photo link and email address
 * as read from a JSON object of kind drive#user. Load either refreshes the fields in place (Update
 * true, so missing keys keep old values) or clears them first. Assign and Clone copy the fields
 * directly. All properties except EmailAddress are read-only, and setting EmailAddress only
 * changes the local field.
 */
using System;
using SBBaseClasses;
using SBJSON;
using SBDumper;
using static SBStrUtils.__Global;
using static SBUtils.__Global;

namespace SBGoogleDriveDataStorage {
    #region TElGoogleDriveUser

    public class TElGoogleDriveUser : TSBDisposableBase {
        protected internal String FDisplayName;
        protected internal bool FIsMe;
        protected internal String FPermissionID;
        protected internal String FPhotoLink;
        protected internal String FEmailAddress;

        #region Internal functions

        /// <summary>
        /// Copies the source's fields directly rather than through its properties. A null source
        /// clears every field.
        /// </summary>
        protected internal void Assign(TElGoogleDriveUser Source)
        {
            if (Source == null)
                Clear();
            else
            {
                FDisplayName = Source.FDisplayName;
                FIsMe = Source.FIsMe;
                FPermissionID = Source.FPermissionID;
                FPhotoLink = Source.FPhotoLink;
                FEmailAddress = Source.FEmailAddress;
            }
        }

        protected internal void Clear()
        {
            FDisplayName = EmptyString;
            FIsMe = false;
            FPermissionID = EmptyString;
            FPhotoLink = EmptyString;
            FEmailAddress = EmptyString;
        }

        /// <summary>
        /// Same loading rules as the team drive class: a non-update load clears first, an empty
        /// kind is accepted, any other kind than drive#user throws error 129067, and each missing
        /// key falls back to the current value.
        /// </summary>
        protected internal void Load(TElJsonObject Data, bool Update)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlOff))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveUser", "Load", "Data: " + Data.Text);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveUser", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
            }
            if (!Update)
                Clear();
            String kind = Data.GetStringValue("kind", EmptyString);
            if ((!StringIsEmpty(kind)) && (!StringEquals(kind, "drive#user")))
                throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", kind, "drive#user");
            FDisplayName = Data.GetStringValue("displayName", FDisplayName);
            // The JSON key "me" fills IsMe.
            FIsMe = Data.GetBooleanValue("me", FIsMe);
            FPermissionID = Data.GetStringValue("permissionId", FPermissionID);
            FPhotoLink = Data.GetStringValue("photoLink", FPhotoLink);
            FEmailAddress = Data.GetStringValue("emailAddress", FEmailAddress);
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Sets the same defaults that Clear sets.
        /// </summary>
        public TElGoogleDriveUser()
        {
            FDisplayName = EmptyString;
            FIsMe = false;
            FPermissionID = EmptyString;
            FPhotoLink = EmptyString;
            FEmailAddress = EmptyString;
        }

        /// <summary>
        /// Each string field is handed to ReleaseString before the base destructor runs.
        /// </summary>
        public override void Destroy()
        {
            ReleaseString(ref FDisplayName);
            ReleaseString(ref FPermissionID);
            ReleaseString(ref FPhotoLink);
            ReleaseString(ref FEmailAddress);
            base.Destroy();
        }

        public TElGoogleDriveUser Clone()
        {
            TElGoogleDriveUser res = new TElGoogleDriveUser();
            res.Assign(this);
            return res;
        }
        #endregion

        #region Properties

        public String DisplayName
        {
            get { return FDisplayName; }
        }

        public bool IsMe
        {
            get { return FIsMe; }
        }

        public String PermissionID
        {
            get { return FPermissionID; }
        }

        public String PhotoLink
        {
            get { return FPhotoLink; }
        }

        public String EmailAddress
        {
            get { return FEmailAddress; }
            // Assigns only the local field. Unlike the team drive setters, no request is sent.
            set { FEmailAddress = value; }
        }
        #endregion

    }
    #endregion
}
