/*
 * Holds a signature policy document as bytes, a local URI string and a nested TElJAdESObjectId. It
 * converts these to and from a JSON object under the keys sigPolDoc, sigPolLocalURI and spDSpec.
 * LoadFromJSON clears the object first, so any key missing from the input keeps its cleared
 * default.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBStrUtils;
using SBJAdESCore;
using SBJWCrypto;
using SBJSON;

namespace SBJAdESCore
{
	public class TElJAdESSigPolicyStore : TElJAdESBaseObject
	{
		internal byte[] FPolicyDocument;
		internal string FPolicyLocalURI;
		internal TElJAdESObjectId FSPDocumentSpec;

		public TElJAdESSigPolicyStore() :
			base()
		{
			FPolicyDocument = SBUtils.__Global.EmptyArray();
			FPolicyLocalURI = SBStrUtils.__Global.EmptyString;
			// The store creates the spec object once and owns it; Destroy frees it, while Clear
			// only empties it.
			FSPDocumentSpec = new TElJAdESObjectId();
		}

		public override void Destroy()
		{
			object o1 = FSPDocumentSpec;
			SBUtils.__Global.FreeAndNil(ref o1);
			FSPDocumentSpec = (TElJAdESObjectId)o1;
			SBUtils.__Global.ReleaseArray(ref FPolicyDocument);
			SBUtils.__Global.ReleaseString(ref FPolicyLocalURI);
			base.Destroy();
		}

		public override void Clear()
		{
			FPolicyDocument = SBUtils.__Global.EmptyArray();
			FPolicyLocalURI = SBStrUtils.__Global.EmptyString;
			// The existing spec instance is reused, so a reference obtained earlier through
			// SPDocumentSpec stays valid after Clear.
			FSPDocumentSpec.Clear();
		}

		public override bool IsEmpty()
		{
			byte[] document = FPolicyDocument;
			int size;
			if (document != null)
			{
				size = document.Length;
			}
			else
			{
				size = 0;
			}
			// A null document counts as zero length. The spec is not checked, so a store holding
			// only spDSpec data still reports itself as empty.
			bool result = size == 0 && SBStrUtils.__Global.StringIsEmpty(FPolicyLocalURI);
			return result;
		}

		public override void LoadFromJSON(TElJsonObject JSON, short Version)
		{
			// Clear runs before the null check, so a null argument leaves the store cleared and
			// then throws.
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			FPolicyDocument = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "sigPolDoc", false);
			FPolicyLocalURI = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "sigPolLocalURI", SBStrUtils.__Global.EmptyString);
			TElJsonObject locObj;
			// spDSpec is optional; when it is absent the spec stays in the state Clear left it in.
			locObj = JSON.GetObjectIfExists("spDSpec");
			if (locObj != null)
			{
				FSPDocumentSpec.LoadFromJSON(locObj, Version);
			}
		}

		public override TElJsonObject SaveToJSON(short Version)
		{
			TElJsonObject result = new TElJsonObject();
			SBJWCrypto.__Global.SaveByteArrayToJSON(result, "sigPolDoc", FPolicyDocument);
			SBJWCrypto.__Global.SaveStringToJSON(result, "sigPolLocalURI", FPolicyLocalURI);
			// spDSpec is written only when the spec has content, which mirrors its optional
			// handling on load.
			if (!FSPDocumentSpec.IsEmpty())
			{
				result.SetValue("spDSpec", FSPDocumentSpec.SaveToJSON(Version));
			}
			return result;
		}

		public byte[] PolicyDocument
		{
			get
			{
				return FPolicyDocument;
			}
			set
			{
				FPolicyDocument = value;
			}
		}

		public string PolicyLocalURI
		{
			get
			{
				return FPolicyLocalURI;
			}
			set
			{
				FPolicyLocalURI = value;
			}
		}

		public TElJAdESObjectId SPDocumentSpec
		{
			get
			{
				return FSPDocumentSpec;
			}
		}
	}
}
