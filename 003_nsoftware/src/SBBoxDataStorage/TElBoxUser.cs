/*
 * Represents a cloud user account with its enterprise and email aliases, filled from JSON objects
 * and writing property changes back through the owning data storage. Load checks the object's
 * "type" field and then either resets the user and reads it fresh or merges the new values into
 * the current ones. Each property setter builds a small JSON patch and sends it at once with
 * UserUpdate, unless BeginUpdate has opened a batch, in which case the change is recorded in
 * FUpdate until EndUpdate sends it as one request. Email aliases have no storage of their own and
 * reach it through their owning user, so after the user's Delete, every storage-backed call on
 * that user or its aliases raises an error.
 */
using System;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBDataStorageCommon;
using SBJSON;
using SBStreams;

namespace SBBoxDataStorage
{
	/// <summary>
	/// A user whose setters do not change local fields directly: they only send or record a JSON
	/// patch keyed by the server-side field name.
	/// </summary>
	public class TElBoxUser : TElBoxUserInfo
	{
		protected internal string FAddress;

		protected internal string FAvatarURL;

		protected internal bool FCanSeeManagedUsers;

		protected internal DateTime FCreatedAt;

		/// <summary>
		/// Created once in the constructor and kept for the user's lifetime; Clear empties it but
		/// does not replace it.
		/// </summary>
		protected internal TElBoxUserEmailAliases FEmailAliases;

		/// <summary>
		/// Null until a Load finds an "enterprise" object; Clear and a non-update Load without that
		/// key free it again.
		/// </summary>
		protected internal TElBoxEnterprise FEnterprise;

		protected internal bool FIsExemptFromDeviceLimits;

		protected internal bool FIsExemptFromLoginVerification;

		protected internal bool FIsSyncEnabled;

		protected internal string FJobTitle;

		protected internal string FLanguage;

		protected internal long FMaxUploadSize;

		/// <summary>
		/// Created once in the constructor, like FEmailAliases, and emptied rather than replaced by
		/// Clear.
		/// </summary>
		protected internal TElBoxGroupMemberships FMemberships;

		protected internal DateTime FModifiedAt;

		protected internal string FPhone;

		protected internal TSBBoxUserRole FRole;

		protected internal long FSpaceAmount;

		protected internal long FSpaceUsed;

		protected internal TSBBoxUserStatus FStatus;

		/// <summary>
		/// Set by the constructor and set to null by Delete and Destroy; GetStorage turns a null
		/// here into an error.
		/// </summary>
		protected internal TElBoxDataStorage FStorage;

		/// <summary>
		/// Pending batch of field changes; non-null only between BeginUpdate and EndUpdate, and
		/// freed by Clear, so Refresh or a non-update Load drops unsent changes.
		/// </summary>
		protected internal TElJsonObject FUpdate;

		/// <summary>
		/// While a batch is open, the getter keeps returning the last loaded value, because
		/// SetAddress writes only into FUpdate and never assigns FAddress.
		/// </summary>
		public string Address
		{
			get
			{
				return this.FAddress;
			}
			set
			{
				this.SetAddress(value);
			}
		}

		public bool CanSeeManagedUsers
		{
			get
			{
				return this.FCanSeeManagedUsers;
			}
			set
			{
				this.SetCanSeeManagedUsers(value);
			}
		}

		public TElBoxUserEmailAliases EmailAliases
		{
			get
			{
				 return this.FEmailAliases;
			}
		}

		public TElBoxEnterprise Enterprise
		{
			get
			{
				 return this.FEnterprise;
			}
		}

		/// <summary>
		/// FID comes from the base class and is set only by Load, so a new user has whatever ID the
		/// base class gives it until it is loaded.
		/// </summary>
		public string ID
		{
			get
			{
				 return this.FID;
			}
		}

		public bool IsExemptFromDeviceLimits
		{
			get
			{
				return this.FIsExemptFromDeviceLimits;
			}
			set
			{
				this.SetIsExemptFromDeviceLimits(value);
			}
		}

		public bool IsExemptFromLoginVerification
		{
			get
			{
				return this.FIsExemptFromLoginVerification;
			}
			set
			{
				this.SetIsExemptFromLoginVerification(value);
			}
		}

		public bool IsSyncEnabled
		{
			get
			{
				return this.FIsSyncEnabled;
			}
			set
			{
				this.SetIsSyncEnabled(value);
			}
		}

		public string Login
		{
			get
			{
				 return this.FLogin;
			}
		}

		public TElBoxGroupMemberships Memberships
		{
			get
			{
				 return this.FMemberships;
			}
		}

		public string Name
		{
			get
			{
				return this.FName;
			}
			set
			{
				this.SetName(value);
			}
		}

		public string JobTitle
		{
			get
			{
				return this.FJobTitle;
			}
			set
			{
				this.SetJobTitle(value);
			}
		}

		public string Language
		{
			get
			{
				return this.FLanguage;
			}
			set
			{
				this.SetLanguage(value);
			}
		}

		public string Phone
		{
			get
			{
				return this.FPhone;
			}
			set
			{
				this.SetPhone(value);
			}
		}

		public TSBBoxUserRole Role
		{
			get
			{
				return this.FRole;
			}
			set
			{
				this.SetRole(value);
			}
		}

		public long SpaceAmount
		{
			get
			{
				return this.FSpaceAmount;
			}
			set
			{
				this.SetSpaceAmount(value);
			}
		}

		/// <summary>
		/// No setter: the server reports this value, and only Load changes it.
		/// </summary>
		public long SpaceUsed
		{
			get
			{
				 return this.FSpaceUsed;
			}
		}

		public TSBBoxUserStatus Status
		{
			get
			{
				return this.FStatus;
			}
			set
			{
				this.SetStatus(value);
			}
		}

		/// <summary>
		/// Resets every field to its empty value, but empties the alias and membership collections
		/// in place instead of freeing them, since other code holds them for the user's lifetime.
		/// The enterprise and any open batch are freed, and the base fields are reset last.
		/// </summary>
		protected internal override void Clear()
		{
			this.FAddress = @"";
			this.FAvatarURL = @"";
			this.FCanSeeManagedUsers = false;
			this.FCreatedAt = SBDateUtils.EmptyDateTime();
			this.FIsExemptFromDeviceLimits = false;
			this.FIsExemptFromLoginVerification = false;
			this.FIsSyncEnabled = false;
			this.FJobTitle = @"";
			this.FLanguage = @"";
			this.FMaxUploadSize = 0;
			this.FModifiedAt = SBDateUtils.EmptyDateTime();
			this.FPhone = @"";
			this.FRole = TSBBoxUserRole.burUnknown;
			this.FSpaceAmount = 0;
			this.FSpaceUsed = 0;
			this.FStatus = TSBBoxUserStatus.busUnknown;
			this.FEmailAliases.Clear();
			this.FMemberships.Clear();
			SBUtils.FreeAndNil(ref this.FEnterprise);
			SBUtils.FreeAndNil(ref this.FUpdate);
			base.Clear();
		}

		/// <summary>
		/// Every server call in this class goes through here, so a user detached by Delete raises
		/// error 129043 instead of a null reference.
		/// </summary>
		protected internal TElBoxDataStorage GetStorage()
		{
			 if (this.FStorage == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			return this.FStorage;
		}

		/// <summary>
		/// With Update false, the user is cleared first, so keys missing from Data leave empty
		/// values; with Update true, most reads pass the current value as default, so missing keys
		/// keep it. A null Data only clears (or does nothing when Update is true), and a wrong
		/// "type" throws after the clear has already happened.
		/// </summary>
		protected internal override void Load(TElJsonObject Data, bool Update)
		{
			if (SBDumper.Dumper != null && SBDumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Data != null)
				{
					SBDumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUser", "Load", "Data: " + Data.Text);
				}
				SBDumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUser", "Load", "Update: " + SBUtils.SBBoolToStr(Update));
			}
			if (!Update)
			{
				this.Clear();
			}
			if (Data == null)
			{
				return;
			}
			string vType = Data.GetStringValue("type", "");
			if (!(SBStrUtils.StringEquals(vType, "user")))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", vType, "user");
			}
			SBUtils.ReleaseString(ref vType);
			// The id is read on every load with no fallback to the current FID.
			this.FID = Data.GetStringValue("id");
			this.FName = Data.GetStringValue("name", this.FName);
			this.FLogin = Data.GetStringValue("login", this.FLogin);
			// vType is reused as a scratch string; a missing or empty timestamp leaves the date as
			// it was, which after a clear is the empty date.
			vType = Data.GetStringValue("created_at", "");
			if (!(SBStrUtils.StringIsEmpty(vType)))
			{
				this.FCreatedAt = SBDataProc.DataProc.ParseBoxTime(vType);
				SBUtils.ReleaseString(ref vType);
			}
			vType = Data.GetStringValue("modified_at", "");
			if (!(SBStrUtils.StringIsEmpty(vType)))
			{
				this.FModifiedAt = SBDataProc.DataProc.ParseBoxTime(vType);
				SBUtils.ReleaseString(ref vType);
			}
			this.FLanguage = Data.GetStringValue("language", this.FLanguage);
			this.FSpaceAmount = Data.GetIntegerValue("space_amount", this.FSpaceAmount);
			this.FSpaceUsed = Data.GetIntegerValue("space_used", this.FSpaceUsed);
			this.FMaxUploadSize = Data.GetIntegerValue("max_upload_size", this.FMaxUploadSize);
			// Status and role are converted from an empty-string default, not from the current
			// value, so unlike the neighbouring fields they do not fall back to the existing
			// FStatus or FRole when the key is absent.
			this.FStatus = SBDataProc.DataProc.BoxUserStatusStrToUserStatus(Data.GetStringValue("status", ""), TSBBoxUserStatus.busUnknown);
			this.FJobTitle = Data.GetStringValue("job_title", this.FJobTitle);
			this.FPhone = Data.GetStringValue("phone", this.FPhone);
			this.FAddress = Data.GetStringValue("address", this.FAddress);
			this.FAvatarURL = Data.GetStringValue("avatar_url", this.FAvatarURL);
			this.FRole = SBDataProc.DataProc.BoxUserRoleStrToUserRole(Data.GetStringValue("role", ""), TSBBoxUserRole.burUnknown);
			this.FCanSeeManagedUsers = Data.GetBooleanValue("can_see_managed_users", this.FCanSeeManagedUsers);
			this.FIsSyncEnabled = Data.GetBooleanValue("is_sync_enabled", this.FIsSyncEnabled);
			this.FIsExemptFromDeviceLimits = Data.GetBooleanValue("is_exempt_from_device_limits", this.FIsExemptFromDeviceLimits);
			this.FIsExemptFromLoginVerification = Data.GetBooleanValue("is_exempt_from_login_verification", this.FIsExemptFromLoginVerification);
			// An absent "enterprise" frees the current one only in non-update mode. A present one
			// is loaded into the existing object when there is one, so its reference stays stable
			// across refreshes.
			TElJsonObject o = Data.GetObjectIfExists("enterprise");
			if (o == null)
			{
				if (!Update)
				{
					SBUtils.FreeAndNil(ref this.FEnterprise);
				}
			}
			else
			{
				if (this.FEnterprise == null)
				{
					this.FEnterprise = new TElBoxEnterprise();
				}
				this.FEnterprise.Load(o);
			}
		}

		/// <summary>
		/// Same pattern for every setter below: with a batch open, the value is written into
		/// FUpdate under the server field name; otherwise a one-key JSON object such as {"address":
		/// Value} is sent immediately with UserUpdate for FID and freed whether or not the call
		/// throws.
		/// </summary>
		protected internal void SetAddress(string Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("address", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("address", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetCanSeeManagedUsers(bool Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetBooleanValue("can_see_managed_users", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetBooleanValue("can_see_managed_users", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetIsExemptFromDeviceLimits(bool Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetBooleanValue("is_exempt_from_device_limits", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetBooleanValue("is_exempt_from_device_limits", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetIsExemptFromLoginVerification(bool Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetBooleanValue("is_exempt_from_login_verification", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetBooleanValue("is_exempt_from_login_verification", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetIsSyncEnabled(bool Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetBooleanValue("is_sync_enabled", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetBooleanValue("is_sync_enabled", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetJobTitle(string Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("job_title", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("job_title", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetLanguage(string Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("language", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("language", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetName(string Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("name", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("name", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		protected internal void SetPhone(string Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("phone", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("phone", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		/// <summary>
		/// The enum is turned into its server string before the batch check, so both paths send the
		/// same text.
		/// </summary>
		protected internal void SetRole(TSBBoxUserRole Value)
		{
			 string vTemp = SBDataProc.DataProc.BoxUserRoleToUserRoleStr(Value);
			if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("role", vTemp);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("role", vTemp);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		/// <summary>
		/// Sent as a JSON integer; the value is passed as given, without a range check.
		/// </summary>
		protected internal void SetSpaceAmount(long Value)
		{
			 if (this.FUpdate != null)
			{
				this.FUpdate.SetIntegerValue("space_amount", Value);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetIntegerValue("space_amount", Value);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		/// <summary>
		/// Converted to the server's status string first, like SetRole, then batched or sent.
		/// </summary>
		protected internal void SetStatus(TSBBoxUserStatus Value)
		{
			 string vTemp = SBDataProc.DataProc.UserStatusToBoxUserStatusStr(Value);
			if (this.FUpdate != null)
			{
				this.FUpdate.SetStringValue("status", vTemp);
			}
			else
			{
				TElJsonObject vJSON = new TElJsonObject();
				try
				{
					vJSON.SetStringValue("status", vTemp);
					this.GetStorage().UserUpdate(this.FID, vJSON, this);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSON);
				}
			}
		}

		/// <summary>
		/// The collections must exist before Clear runs, because Clear calls their Clear; creating
		/// them afterwards would raise a NullReferenceException. FEnterprise and FUpdate start null
		/// so that Clear's FreeAndNil calls have nothing to free.
		/// </summary>
		public TElBoxUser(TElBoxDataStorage AStorage)
		{
			this.FStorage = AStorage;
			this.FEmailAliases = new TElBoxUserEmailAliases(this);
			this.FEnterprise = null;
			this.FMemberships = new TElBoxGroupMemberships(this);
			this.FUpdate = null;
			this.Clear();
		}

		/// <summary>
		/// Frees the owned collections, enterprise and any unsent batch, and drops the storage
		/// reference without notifying the storage.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.ReleaseString(ref this.FAddress);
			SBUtils.ReleaseString(ref this.FAvatarURL);
			SBUtils.ReleaseString(ref this.FJobTitle);
			SBUtils.ReleaseString(ref this.FLanguage);
			SBUtils.ReleaseString(ref this.FPhone);
			SBUtils.FreeAndNil(ref this.FEmailAliases);
			SBUtils.FreeAndNil(ref this.FEnterprise);
			SBUtils.FreeAndNil(ref this.FMemberships);
			SBUtils.FreeAndNil(ref this.FUpdate);
			this.FStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Copies the base-class fields from Source; no further fields are copied here for a
		/// TElBoxUser source.
		/// </summary>
		public override void Assign(TElBoxUserInfo Source)
		{
			base.Assign(Source);
			if (!(Source is TElBoxUser))
			{
				return;
			}
		}

		/// <summary>
		/// Opens a batch, or empties the existing one, so calling it twice discards the changes
		/// recorded since the first call.
		/// </summary>
		public void BeginUpdate()
		{
			 if (this.FUpdate == null)
			{
				this.FUpdate = new TElJsonObject();
			}
			else
			{
				this.FUpdate.Clear();
			}
		}

		/// <summary>
		/// The copy shares the same storage reference, so its setters and Delete act on the same
		/// server-side user.
		/// </summary>
		public override TElBoxUserInfo Clone()
		{
			 TElBoxUserInfo vTemp = new TElBoxUser(this.FStorage);
			vTemp.Assign(this);
			return vTemp;
		}

		/// <summary>
		/// The server delete comes first; if it throws, the user stays in the storage's user list
		/// and keeps its storage reference.
		/// </summary>
		public void Delete()
		{
			 this.GetStorage().UserDelete(this.FID);
			this.FStorage.FUsers.Remove(this);
			this.FStorage = null;
		}

		/// <summary>
		/// Sends all recorded changes as one UserUpdate. If that call throws, FreeAndNil is not
		/// reached, so FUpdate stays set and later setters keep batching. Without an open batch it
		/// does nothing.
		/// </summary>
		public void EndUpdate()
		{
			 if (this.FUpdate != null)
			{
				this.GetStorage().UserUpdate(this.FID, this.FUpdate, this);
				SBUtils.FreeAndNil(ref this.FUpdate);
			}
		}

		/// <summary>
		/// Clear runs first, so any open batch is discarded and local values are empty until
		/// UserGet has filled them back in.
		/// </summary>
		public void Refresh(bool RequestSpecialFields = false)
		{
			 this.Clear();
			if (RequestSpecialFields)
			{
				// Asks explicitly for the full field list, including ones a default request may
				// leave out, such as tracking_codes and the enterprise.
				this.GetStorage().UserGet(this.FID, "name,login,created_at,modified_at,language,space_amount,space_used,max_upload_size,status,job_title,phone,address,avatar_url,role,tracking_codes,can_see_managed_users,is_sync_enabled,is_exempt_from_device_limits,is_exempt_from_login_verification,enterprise", this);
			}
			else
			{
				// An empty field list is passed, leaving the choice of fields to UserGet.
				this.GetStorage().UserGet(this.FID, "", this);
			}
		}

		/// <summary>
		/// Sends a PUT whose body is {"enterprise": null} to the user's URL with a notify flag
		/// appended. The user is then dropped from the storage's user list, and the reply is merged
		/// in with Load in update mode, so fields the reply lacks keep their values.
		/// </summary>
		public void RemoveFromEnterprise(bool Notify)
		{
			TElJsonObject vAnswer;
			using (Stream vContent = new MemoryStream())
			{
				TElJsonObject vJSONRequest = new TElJsonObject();
				try
				{
					// A JSON value with IsNull set serialises as a literal null rather than being
					// left out.
					TElJsonValue vValue = new TElJsonValue();
					vValue.IsNull = true;
					vJSONRequest["enterprise"] = vValue;
					vJSONRequest.Write(vContent);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vJSONRequest);
				}
				// The query text "notify=true" or "notify=false" is appended directly to the
				// composed URL.
				string vUrl = this.GetStorage().UserComposeUrl(this.FID, "", "");
				StringBuilder vSB = new StringBuilder(vUrl);
				try
				{
					vSB.Append("notify");
					vSB.Append('=');
					if (Notify)
					{
						vSB.Append("true");
					}
					else
					{
						vSB.Append("false");
					}
					vUrl = vSB.ToString();
				}
				finally
				{
					SBUtils.FreeAndNil(ref vSB);
				}
				// Writing the JSON left the stream positioned at its end, so it is rewound or the
				// PUT would send an empty body.
				SBStreams.SetStreamPosition(vContent, 0);
				this.FStorage.PerformPut(vUrl, "", vContent, "application/json", false, out vAnswer);
			}
			// Only the storage's list entry is removed; FStorage stays set, so later calls on this
			// user still reach the server.
			this.FStorage.FUsers.Remove(this);
			if (vAnswer != null)
			{
				try
				{
					this.Load(vAnswer, true);
				}
				finally
				{
					SBUtils.FreeAndNil(ref vAnswer);
				}
			}
		}

		/// <summary>
		/// Always sends immediately with its own JSON object, even while a batch is open, and
		/// leaves local fields unchanged.
		/// </summary>
		public void RequestPasswordReset()
		{
			TElJsonObject vJSONRequest = new TElJsonObject();
			try
			{
				vJSONRequest.SetBooleanValue("is_password_reset_required", true);
				this.GetStorage().UserUpdate(this.FID, vJSONRequest, this);
			}
			finally
			{
				SBUtils.FreeAndNil(ref vJSONRequest);
			}
		}
	}

	/// <summary>
	/// Holds the id and name of the enterprise a user belongs to; the owning TElBoxUser creates it
	/// and reloads it in place.
	/// </summary>
	public class TElBoxEnterprise : TSBDisposableBase
	{
		protected internal string FID;

		protected internal string FName;

		public string ID
		{
			get
			{
				return this.FID;
			}
		}

		public string Name
		{
			get
			{
				 return this.FName;
			}
		}

		/// <summary>
		/// A null Data is ignored. A "type" other than "enterprise" throws, and unlike
		/// TElBoxUser.Load, name falls back to an empty string, not the current value.
		/// </summary>
		protected internal void Load(TElJsonObject Data)
		{
			 if (SBDumper.Dumper != null && SBDumper.Dumper.Level != TSBDumperDetailLevel.ddlNone && Data != null)
			{
				SBDumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxEnterprise", "Load", "Data: " + Data.Text);
			}
			if (Data == null)
			{
				return;
			}
			string vType = Data.GetStringValue("type", "");
			if (!(SBStrUtils.StringEquals(vType, "enterprise")))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", vType, "enterprise");
			}
			SBUtils.ReleaseString(ref vType);
			this.FID = Data.GetStringValue("id");
			this.FName = Data.GetStringValue("name", "");
		}

		public TElBoxEnterprise()
		{
			this.FID = @"";
			this.FName = @"";
		}

		public override void Destroy()
		{
			SBUtils.ReleaseString(ref this.FID);
			SBUtils.ReleaseString(ref this.FName);
			base.Destroy();
		}
	}

	/// <summary>
	/// One email address attached to a user; it reaches the storage through FOwner and becomes
	/// detached after Delete.
	/// </summary>
	public class TElBoxUserEmailAlias : TSBDisposableBase
	{
		protected internal string FEmail;

		protected internal string FID;

		protected internal bool FIsConfirmed;

		protected internal TElBoxUser FOwner;

		public string Email
		{
			get
			{
				 return this.FEmail;
			}
		}

		public string ID
		{
			get
			{
				 return this.FID;
			}
		}

		public bool IsConfirmed
		{
			get
			{
				 return this.FIsConfirmed;
			}
		}

		public bool IsPrimary
		{
			get
			{
				 return this.GetIsPrimary();
			}
		}

		public TElBoxUser Owner
		{
			get
			{
				 return this.FOwner;
			}
		}

		/// <summary>
		/// An alias counts as primary when its email matches the owner's Login; an alias whose
		/// owner is null is never primary.
		/// </summary>
		protected internal bool GetIsPrimary()
		{
			if (this.FOwner == null)
			{
				return false;
			}
			return SBStrUtils.StringEquals(this.FEmail, this.FOwner.Login, true);
		}

		/// <summary>
		/// Fails with the same error as TElBoxUser.GetStorage, whether the alias itself or its
		/// owner has been detached.
		/// </summary>
		protected internal TElBoxDataStorage GetStorage()
		{
			 if (this.FOwner == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}
			return this.FOwner.GetStorage();
		}

		/// <summary>
		/// Data must not be null here: unlike the user's Load, there is no null check before
		/// reading "type". With Update false, the id, email and confirmed flag are reset first, so
		/// missing keys leave empty values.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			if (SBDumper.Dumper != null && SBDumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Data != null)
				{
					SBDumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUserEmailAlias", "Load", "Data: " + Data.Text);
				}
				SBDumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUserEmailAlias", "Load", "Update: " + SBUtils.SBBoolToStr(Update));
			}
			if (!Update)
			{
				SBUtils.ReleaseString(ref this.FID);
				SBUtils.ReleaseString(ref this.FEmail);
				this.FIsConfirmed = false;
			}
			string vType = Data.GetStringValue("type", "");
			if (!(SBStrUtils.StringEquals(vType, "email_alias")))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", vType, "email_alias");
			}
			SBUtils.ReleaseString(ref vType);
			this.FID = Data.GetStringValue("id");
			this.FEmail = Data.GetStringValue("email", this.FEmail);
			this.FIsConfirmed = Data.GetBooleanValue("is_confirmed", this.FIsConfirmed);
		}

		public TElBoxUserEmailAlias(TElBoxUser AOwner)
		{
			this.FEmail = @"";
			this.FID = @"";
			this.FIsConfirmed = false;
			this.FOwner = AOwner;
		}

		public override void Destroy()
		{
			SBUtils.ReleaseString(ref this.FEmail);
			SBUtils.ReleaseString(ref this.FID);
			base.Destroy();
		}

		/// <summary>
		/// Deletes on the server, then removes the alias from the owner's alias list directly and
		/// detaches it, so later calls on it raise the storage error.
		/// </summary>
		public void Delete()
		{
			 this.GetStorage().UserEmailAliasDelete(this.FOwner.ID, this.FID);
			this.FOwner.FEmailAliases.FList.Remove(this);
			this.FOwner = null;
		}

		/// <summary>
		/// Sets the owner's login to this alias's email with an immediate UserUpdate for the owner,
		/// bypassing any batch open on the owner. Afterwards IsPrimary is true once the owner's
		/// Login has been reloaded to that email.
		/// </summary>
		public void MakePrimary()
		{
			 TElJsonObject vJSONRequest = new TElJsonObject();
			try
			{
				vJSONRequest.SetStringValue("login", this.FEmail);
				this.GetStorage().UserUpdate(this.FOwner.ID, vJSONRequest, this.FOwner);
			}
			finally
			{
				SBUtils.FreeAndNil(ref vJSONRequest);
			}
		}
	}
}
