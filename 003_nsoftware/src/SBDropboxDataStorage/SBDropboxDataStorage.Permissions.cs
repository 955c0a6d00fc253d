/*
 * Three read-only holders that load a Dropbox permission record from a JSON object: the action it
 * concerns, whether that action is allowed, and a denial reason. Each class calls Reset on
 * construction and again at the start of LoadFromJSON, so an instance that is loaded more than
 * once keeps nothing from the earlier load. The classes differ only in the action enum and the
 * __Global converter used for the "action" key. All three read "allow" and "reason" the same way.
 */
using System;


namespace SBDropboxDataStorage
{
	/// <summary>
	/// Holds a permission for a shared-file action, with the action typed as
	/// TSBDropboxSharedFileAction.
	/// </summary>
	public class TElDropboxSharedFilePermission : SBBaseClasses.TSBDisposableBase
	{
		#region Fields
		protected internal TSBDropboxSharedFileAction FAction;
		protected internal bool FAllow;
		protected internal TSBDropboxPermissionDeniedReason FReason;
		#endregion // Fields

		#region Constructors and destructors
		public TElDropboxSharedFilePermission() : base()
		{
			// Starts from the unknown/false defaults, so a permission that is never loaded reports
			// a denied, unknown action.
			this.Reset();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Reset()
		{
			FAction = TSBDropboxSharedFileAction.sfaUnknown;
			FAllow = false;
			FReason = TSBDropboxPermissionDeniedReason.pdrUnknown;
		}

		#endregion // Constructors and destructors

		#region Public methods
		public void LoadFromJSON(SBJSON.TElJsonObject Obj)
		{
			// Clears the earlier values first, so any key absent from Obj leaves its default
			// rather than a stale value.
			this.Reset();
			string s = Obj.GetStringValue("action", "");
			// A missing or empty "action" string skips the converter and keeps sfaUnknown; only a
			// non-empty string is passed on.
			if ((s != null ? s.Length : 0) > 0) FAction = __Global.TSBDropboxSharedFileActionFromString(s);
			// A missing "allow" key yields false, so the permission reads as denied unless the
			// JSON says otherwise.
			FAllow = Obj.GetBooleanValue("allow", false);
			s = Obj.GetStringValue("reason", "");
			// Same rule as for "action": an empty or missing "reason" keeps pdrUnknown.
			if ((s != null ? s.Length : 0) > 0) FReason = __Global.TSBDropboxPermissionDeniedReasonFromString(s);
		}
		#endregion // Public methods

		#region Public properties
		public TSBDropboxSharedFileAction Action
		{
			get
			{
				return FAction;
			}
		}

		public bool Allow
		{
			get
			{
				return FAllow;
			}
		}

		public TSBDropboxPermissionDeniedReason Reason
		{
			get
			{
				return FReason;
			}
		}


		#endregion // Public properties
	} // TElDropboxSharedFilePermission

	/// <summary>
	/// Same layout and loading as the file permission, but the action is a
	/// TSBDropboxSharedFolderAction.
	/// </summary>
	public class TElDropboxSharedFolderPermission : SBBaseClasses.TSBDisposableBase
	{
		#region Fields
		protected internal TSBDropboxSharedFolderAction FAction;
		protected internal bool FAllow;
		protected internal TSBDropboxPermissionDeniedReason FReason;
		#endregion // Fields

		#region Constructors and destructors
		public TElDropboxSharedFolderPermission() : base()
		{
			this.Reset();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Reset()
		{
			FAction = TSBDropboxSharedFolderAction.sdaUnknown;
			FAllow = false;
			FReason = TSBDropboxPermissionDeniedReason.pdrUnknown;
		}

		#endregion // Constructors and destructors

		#region Public methods
		public void LoadFromJSON(SBJSON.TElJsonObject Obj)
		{
			this.Reset();
			string s = Obj.GetStringValue("action", "");
			// An empty or missing "action" keeps sdaUnknown.
			if ((s != null ? s.Length : 0) > 0) FAction = __Global.TSBDropboxSharedFolderActionFromString(s);
			FAllow = Obj.GetBooleanValue("allow", false);
			s = Obj.GetStringValue("reason", "");
			if ((s != null ? s.Length : 0) > 0) FReason = __Global.TSBDropboxPermissionDeniedReasonFromString(s);
		}
		#endregion // Public methods

		#region Public properties
		public TSBDropboxSharedFolderAction Action
		{
			get
			{
				return FAction;
			}
		}

		public bool Allow
		{
			get
			{
				return FAllow;
			}
		}

		public TSBDropboxPermissionDeniedReason Reason
		{
			get
			{
				return FReason;
			}
		}


		#endregion // Public properties
	} // TElDropboxSharedFolderPermission

	/// <summary>
	/// Same layout and loading as the other two, but the action is a TSBDropboxUserAction.
	/// </summary>
	public class TElDropboxUserPermission : SBBaseClasses.TSBDisposableBase
	{
		#region Fields
		protected internal TSBDropboxUserAction FAction;
		protected internal bool FAllow;
		protected internal TSBDropboxPermissionDeniedReason FReason;
		#endregion // Fields

		#region Constructors and destructors
		public TElDropboxUserPermission() : base()
		{
			this.Reset();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Reset()
		{
			FAction = TSBDropboxUserAction.uaUnknown;
			FAllow = false;
			FReason = TSBDropboxPermissionDeniedReason.pdrUnknown;
		}

		#endregion // Constructors and destructors

		#region Public methods
		public void LoadFromJSON(SBJSON.TElJsonObject Obj)
		{
			this.Reset();
			string s = Obj.GetStringValue("action", "");
			// An empty or missing "action" keeps uaUnknown.
			if ((s != null ? s.Length : 0) > 0) FAction = __Global.TSBDropboxUserActionFromString(s);
			FAllow = Obj.GetBooleanValue("allow", false);
			s = Obj.GetStringValue("reason", "");
			// As in the other classes, the denial reason shares the
			// TSBDropboxPermissionDeniedReason enum and its converter.
			if ((s != null ? s.Length : 0) > 0) FReason = __Global.TSBDropboxPermissionDeniedReasonFromString(s);
		}
		#endregion // Public methods

		#region Public properties
		public TSBDropboxUserAction Action
		{
			get
			{
				return FAction;
			}
		}

		public bool Allow
		{
			get
			{
				return FAllow;
			}
		}

		public TSBDropboxPermissionDeniedReason Reason
		{
			get
			{
				return FReason;
			}
		}


		#endregion // Public properties
	} // TElDropboxUserPermission
}
