/*
 * Holds four 64-bit storage quota figures (limit, total usage, usage in drive, usage in trash)
 * read from a JSON object. Load either resets them first or keeps the current values as defaults
 * for missing keys. Assign and Clone copy all four figures between instances, and Clear zeroes
 * them.
 */
using SBJSON;
using SBBaseClasses;
using SBUtils;
using SBSocket;
using SBHTTPConnection;
using System.Security;
using SBCloudCore;
using SBCustomCertStorage;
using SBX509;
using SBSocketCommon;

namespace SBGoogleDriveDataStorage {
	public class TElGoogleDriveStorageQuota : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal long FLimit;
		protected internal long FUsage;
		protected internal long FUsageInDrive;
		protected internal long FUsageInDriveTrash;
		public long Limit { get { return FLimit; } }
		public long Usage { get { return FUsage; } }
		public long UsageInDrive { get { return FUsageInDrive; } }
		public long UsageInDriveTrash { get { return FUsageInDriveTrash; } }
		protected internal void Assign(TElGoogleDriveStorageQuota Source)
		{
			// A null source resets the figures to zero instead of raising an error.
			if (Source == null) {
				Clear();
			}
			else {
				FLimit = Source.Limit;
				FUsage = Source.Usage;
				FUsageInDrive = Source.UsageInDrive;
				FUsageInDriveTrash = Source.UsageInDriveTrash;
			}
		}
		protected internal void Clear()
		{
			FLimit = 0;
			FUsage = 0;
			FUsageInDrive = 0;
			FUsageInDriveTrash = 0;
		}
		/// <summary>
		/// With Update true, keys absent from Data keep their previous values; with Update false,
		/// Clear runs first, so absent keys become 0. For example, if FLimit is 100 and Data has no
		/// "limit" key, Update true keeps 100 and Update false gives 0.
		/// </summary>
		protected internal void Load(TElJsonObject Data, bool Update)
		{
			// Debug output is written only when a dumper exists and its level is not ddlNone.
			if ((SBDumper.__Global.Dumper != null) && ((int) SBDumper.__Global.Dumper.Level != (int) SBDumper.TSBDumperDetailLevel.ddlNone)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveStorageQuota", "Load", "Data: " + Data.Text);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveStorageQuota", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			
			if (!Update) {
				Clear();
			}
			FLimit = Data.GetIntegerValue("limit", FLimit);
			FUsage = Data.GetIntegerValue("usage", FUsage);
			FUsageInDrive = Data.GetIntegerValue("usageInDrive", FUsageInDrive);
			FUsageInDriveTrash = Data.GetIntegerValue("usageInDriveTrash", FUsageInDriveTrash);
		}
		public TElGoogleDriveStorageQuota() : base()
		{
			FLimit = 0;
			FUsage = 0;
			FUsageInDrive = 0;
			FUsageInDriveTrash = 0;
		}
		public override void Destroy()
		{
			base.Destroy();
		}
		public TElGoogleDriveStorageQuota Clone()
		{
			TElGoogleDriveStorageQuota result;
			// The new instance starts at zero, and Assign then overwrites all four fields with
			// this object's values.
			result = new TElGoogleDriveStorageQuota();
			result.Assign(this);
			return result;
		}
	}
}
