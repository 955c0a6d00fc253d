/*
 * Holds the ID and name of one Box group, read from a JSON object. Load checks that the object's
 * "type" is "group" and then copies "id" and "name" into the fields, which the read-only ID and
 * Name properties return. Clear and Destroy reset or release both strings.
 */
using SBBaseClasses;
using SBUtils;
using SBConstants;
using SBArrayList;
using SBStrUtils;
using SBDumper;
using SBRDN;
using SBJSON;
using SBJSONBase;
using SBJSONConst;
using SBJSONUtils;
using SBBoxConstants;
using SBBoxUtils;
using SBBoxTypes;
using i3Strings;
#pragma warning disable 1591

namespace SBBoxDataStorage
{
	public class TElBoxGroupInfo : TSBDisposableBase
	{
		protected internal string FID;
		protected internal string FName;
		
		/// <summary>
		/// Resets both fields to the empty string; Load calls this first when Update is false, so a
		/// full load starts from empty values.
		/// </summary>
		protected internal virtual void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.ReleaseString(ref FName);
			FName = SBStrUtils.__Global.EmptyString;
		}
		
		protected internal virtual void Load(TElJsonObject Data, bool Update)
		{
			TElBoxGroupInfo tempWith9 = this;
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Data != null)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, tempWith9.InternalObjectID, "Cloud", 
						"SBBoxDataStorage", "TElBoxGroupInfo", "Load", "Data: " + Data.Text);
						
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, tempWith9.InternalObjectID, "Cloud", 
					"SBBoxDataStorage", "TElBoxGroupInfo", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(
					Update));
			}

			// With Update false the fields are reset before the null check and the type check, so
			// a null Data gives an empty ID and Name, and so does a type mismatch.
			if (!Update)
				this.Clear();
				
			if (Data == null)
				return;
				
			string name;
			name = Data.GetStringValue("type",SBStrUtils.__Global.EmptyString);
			// Any other type raises error 129067, and so does a missing "type", which defaults to
			// empty.
			if (!SBStrUtils.__Global.StringEquals(name, "group"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", name, 
					"group");
			}
			SBUtils.__Global.ReleaseString(ref name);
			FID = Data.GetStringValue("id");
			// The current name is the fallback: on an update, a response without "name" keeps the
			// old value, while on a full load it stays empty.
			FName = Data.GetStringValue("name",FName);
		}
		
		public TElBoxGroupInfo() 
		{
			FID = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}
		
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
		}
	}


}
