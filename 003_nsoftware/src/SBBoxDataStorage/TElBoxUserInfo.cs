/*
 * Holds a Box user's id, login and name, read from a JSON object whose type must be "user". Load
 * either resets the fields first or, in update mode, keeps them and overwrites them with what the
 * data supplies. Assign and Clone copy the three strings from another instance, and the values are
 * exposed only through read-only properties.
 */
using SBBaseClasses;
using SBDumper;
using SBJSON;
using SBStrUtils;
using SBUtils;

namespace SBBoxDataStorage {
	public class TElBoxUserInfo : TSBDisposableBase {



		protected internal string FID;
		protected internal string FLogin;
		protected internal string FName;


		protected internal virtual void Clear() {
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.ReleaseString(ref FLogin);
			FLogin = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.ReleaseString(ref FName);
			FName = SBStrUtils.__Global.EmptyString;
		}


		protected internal virtual void Load(TElJsonObject Data, bool Update) {
			if(SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone) {
				if(Data != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUserInfo", "Load", ("Data: " + Data.Text));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxUserInfo", "Load", ("Update: " + SBUtils.__Global.SBBoolToStr(Update)));
			}
			// Without Update, the fields are reset before the type check. A null Data then leaves
			// the object empty, and a wrong type throws after the fields are already cleared. With
			// Update and null Data, nothing changes.
			if(!Update)
				Clear();
			if(Data == null)
				return;
			string ObjType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if(!SBStrUtils.__Global.StringEquals(ObjType, "user")) {
				throw new EElBoxDataStorageError(0x1F82B, (string)("Unexpected object type: \"{0}\"; expected: \"{1}\""), ObjType, "user");
			}
			SBUtils.__Global.ReleaseString(ref ObjType);
			FID = Data.GetStringValue("id");
			FLogin = Data.GetStringValue("login");
			// Name falls back to its current value, so a missing name keeps the previous value in
			// update mode and stays empty otherwise.
			FName = Data.GetStringValue("name", FName);
		}


		public TElBoxUserInfo() : base() {
			FID = SBStrUtils.__Global.EmptyString;
			FLogin = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
		}


		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FLogin);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}


		/// <summary>
		/// When Source is null, this object is left cleared rather than unchanged.
		/// </summary>
		public virtual void Assign(TElBoxUserInfo Source) {
			Clear();
			if(Source == null)
				return;
			FID = Source.FID;
			FLogin = Source.FLogin;
			FName = Source.FName;
		}


		public virtual TElBoxUserInfo Clone() {
			TElBoxUserInfo Result = new TElBoxUserInfo();
			Result.Assign(this);
			return Result;
		}


		public string ID {
			get {
				return FID;
			}
		}


		public string Login {
			get {
				return FLogin;
			}
		}


		public string Name {
			get {
				return FName;
			}
		}
	}

}
