using System;
using SBJSON;

namespace SBJAdESCore
{
	/// <summary>
	/// The "srCms" header array of signer commitments (written from its callers, on the pattern of the
	/// first-commit TElJAdESCertifiedAttrsArray).
	/// </summary>
	public class TElJAdESSignerCommitments : TElJAdESBaseArray
	{
		internal SBLists.ArrayList FItems;

		public TElJAdESSignerCommitments() : base()
		{
			FItems = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object o_ = FItems; SBUtils.__Global.FreeAndNil(ref o_); FItems = (SBLists.ArrayList)(o_);
			base.Destroy();
		}

		public TElJAdESSignerCommitment GetItem(int Index)
		{
			if ((Index < 0) || (Index >= FItems.Count))
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INDEX_OUT_OF_BOUNDS, Convert.ToString(SBJAdESCore.__Global.SFIndexOutOfBounds), Index);
			return FItems[Index] as TElJAdESSignerCommitment;
		}

		public int Add(TElJAdESSignerCommitment AItem)
		{
			return (AItem != null) ? FItems.Add(AItem) : -1;
		}

		public override void Clear()
		{
			for (int i = 0; i <= FItems.Count - 1; i++)
			{
				object o_ = FItems[i];
				FItems[i] = null;
				SBUtils.__Global.FreeAndNil(ref o_);
			}
			FItems.Clear();
		}

		public override bool IsEmpty()
		{
			return FItems.Count == 0;
		}

		public override void LoadFromJSON(TElJsonArray JSON, short Version)
		{
			Clear();
			if (JSON == null)
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_ARRAY, Convert.ToString(SBJAdESCore.__Global.SNoJsonArrayAvailable));
			for (int i = 0; i <= JSON.Length - 1; i++)
			{
				TElJAdESSignerCommitment item = new TElJAdESSignerCommitment();
				try
				{
					item.LoadFromJSON(JSON.GetObject(i), Version);
					FItems.Add(item);
				}
				catch (Exception)
				{
					object o_ = item;
					SBUtils.__Global.FreeAndNil(ref o_);
					throw;
				}
			}
		}

		public override TElJsonArray SaveToJSON(short Version)
		{
			TElJsonArray Result = new TElJsonArray();
			for (int i = 0; i <= FItems.Count - 1; i++)
				Result.Append((TElJsonEntity)(FItems[i] as TElJAdESSignerCommitment).SaveToJSON(Version));
			return Result;
		}

		public int Count
		{
			get { return FItems.Count; }
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElJAdESSignerCommitment this[int Index]
		{
			get { return GetItem(Index); }
		}
	}

	/// <summary>
	/// The "srAts" header object (written from its callers): its "certified" attribute certificates.
	/// </summary>
	public class TElJAdESSignerAttrs : TElJAdESBaseObject
	{
		internal TElJAdESCertifiedAttrsArray FCertified;

		public TElJAdESSignerAttrs() : base()
		{
			FCertified = new TElJAdESCertifiedAttrsArray();
		}

		public override void Destroy()
		{
			object o_ = FCertified; SBUtils.__Global.FreeAndNil(ref o_); FCertified = (TElJAdESCertifiedAttrsArray)(o_);
			base.Destroy();
		}

		public override void Clear()
		{
			FCertified.Clear();
		}

		public override bool IsEmpty()
		{
			return FCertified.IsEmpty();
		}

		public override void LoadFromJSON(TElJsonObject JSON, short Version)
		{
			Clear();
			if (JSON == null)
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			TElJsonArray arr = JSON.GetArrayIfExists("certified");
			if (arr != null)
				FCertified.LoadFromJSON(arr, Version);
		}

		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result = new TElJsonObject();
			if (!FCertified.IsEmpty())
				Result.SetArray("certified", FCertified.SaveToJSON(Version));
			return Result;
		}

		public TElJAdESCertifiedAttrsArray Certified
		{
			get { return FCertified; }
		}
	}

	/// <summary>
	/// The "sigD" header object of a detached signature (written from its callers; ETSI TS 119 182-1
	/// members mId, pars, hashM, hashV, ctys).
	/// </summary>
	public class TElJAdESSigData : TElJAdESBaseObject
	{
		internal string FMechId;
		internal SBStringList.TElStringList FParams;
		internal SBStringList.TElStringList FContentTypes;
		internal SBLists.TElByteArrayList FHashValues;
		internal int FHashAlgorithm;

		public TElJAdESSigData() : base()
		{
			FMechId = String.Empty;
			FParams = new SBStringList.TElStringList();
			FContentTypes = new SBStringList.TElStringList();
			FHashValues = new SBLists.TElByteArrayList();
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		}

		public override void Destroy()
		{
			object o_ = FParams; SBUtils.__Global.FreeAndNil(ref o_); FParams = null;
			o_ = FContentTypes; SBUtils.__Global.FreeAndNil(ref o_); FContentTypes = null;
			o_ = FHashValues; SBUtils.__Global.FreeAndNil(ref o_); FHashValues = null;
			base.Destroy();
		}

		public override void Clear()
		{
			FMechId = String.Empty;
			FParams.Clear();
			FContentTypes.Clear();
			FHashValues.Clear();
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
		}

		public override bool IsEmpty()
		{
			return FMechId.Length == 0 && FParams.Count == 0;
		}

		public override void LoadFromJSON(TElJsonObject JSON, short Version)
		{
			Clear();
			if (JSON == null)
				throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_NO_JSON_OBJECT, Convert.ToString(SBJAdESCore.__Global.SNoJsonObjectAvailable));
			FMechId = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "mId", String.Empty);
			LoadStrings(JSON.GetArrayIfExists("pars"), FParams);
			LoadStrings(JSON.GetArrayIfExists("ctys"), FContentTypes);
			string hashM = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "hashM", String.Empty);
			if (hashM.Length > 0)
				FHashAlgorithm = SBJAdESCore.__Global.JAdESStringToHashAlgorithm(hashM);
			SBStringList.TElStringList hashes = new SBStringList.TElStringList();
			try
			{
				LoadStrings(JSON.GetArrayIfExists("hashV"), hashes);
				for (int i = 0; i < hashes.Count; i++)
					FHashValues.Add(SBJWCrypto.__Global.Base64UrlDecodeBytes(hashes[i]));
			}
			finally
			{
				hashes.Dispose();
			}
		}

		internal static void LoadStrings(TElJsonArray Arr, SBStringList.TElStringList List)
		{
			if (Arr == null)
				return;
			for (int i = 0; i < Arr.Length; i++)
			{
				TElJsonValue v = Arr[i] as TElJsonValue;
				if (v == null)
					throw new EElJAdESError(SBJAdESCore.__Global.SB_JADES_ERROR_INVALID_JSON_VALUE_TYPE, "Invalid type of the JSON value");
				List.Add(v.AsString);
			}
		}

		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject Result = new TElJsonObject();
			Result.SetStringValue("mId", FMechId);
			TElJsonArray pars = new TElJsonArray();
			for (int i = 0; i < FParams.Count; i++)
				pars.Append(FParams[i]);
			Result.SetValue("pars", pars);
			if (FHashValues.Count > 0)
			{
				Result.SetStringValue("hashM", SBJAdESCore.__Global.JAdESHashAlgorithmToString(FHashAlgorithm));
				TElJsonArray hashV = new TElJsonArray();
				for (int i = 0; i < FHashValues.Count; i++)
					hashV.Append(SBJWCrypto.__Global.Base64UrlEncodeBytes(FHashValues[i]));
				Result.SetValue("hashV", hashV);
			}
			if (FContentTypes.Count > 0)
			{
				TElJsonArray ctys = new TElJsonArray();
				for (int i = 0; i < FContentTypes.Count; i++)
					ctys.Append(FContentTypes[i]);
				Result.SetValue("ctys", ctys);
			}
			return Result;
		}

		public string MechId
		{
			get { return FMechId; }
			set { FMechId = value; }
		}

		public SBStringList.TElStringList Params
		{
			get { return FParams; }
		}

		public SBStringList.TElStringList ContentTypes
		{
			get { return FContentTypes; }
		}

		public SBLists.TElByteArrayList HashValues
		{
			get { return FHashValues; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}
	}
}
