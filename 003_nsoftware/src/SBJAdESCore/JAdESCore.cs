/*
 * Models the signature-policy part of a JAdES header as a tree of objects, each of which can clear
 * itself, report emptiness, load from JSON and save to JSON. A policy id holds an object
 * identifier, a digest algorithm and value, a flag and a list of qualifiers. The qualifier list
 * owns its entries and frees them on delete, clear and destroy. A user notice pairs explicit text
 * with a notice reference made of an organization and integer numbers. Every LoadFromJSON starts
 * with Clear, so a reused object keeps nothing from an earlier load, and SaveToJSON leaves out
 * optional members that are empty.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBBufferUtils;
using SBSharedResource;
using System.Collections;
using SBConstants;
using SBMath;
using SBJSON;
using SBX509;
using SBStringList;
using SBJWCrypto;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBPKCS12;
using SBRSA;
using SBDSA;
using SBTSPClient;
using SBOCSPClient;
using SBOCSPServer;
using SBTSPCommon;
using SBTSPServer;
using SBPGPUtils;
using SBCryptoProv;
using System.Resources;
#pragma warning disable
namespace SBJAdESCore
{
	/// <summary>
	/// Signature policy identifier; it owns FId and FSigPolicyQualifiers for its whole lifetime and
	/// exposes them only through read-only properties.
	/// </summary>
	public class TElJAdESSigPolicyId : TElJAdESBaseObject
	{
		internal TElJAdESObjectId FId;
		internal System.Int32 FDigestAlgorithm;
		internal System.Byte[] FDigestValue;
		internal TElJAdESSigPolicyQualifiers FSigPolicyQualifiers;
		internal System.Boolean FDigestPSp;

		public TElJAdESSigPolicyId() : base()
		{
			FId = new TElJAdESObjectId();
			// Clear restores this same default algorithm value, so a new object and a cleared
			// object serialize identically.
			FDigestAlgorithm = 28932;
			FDigestValue = SBUtils.__Global.EmptyArray();
			FSigPolicyQualifiers = new TElJAdESSigPolicyQualifiers();
			FDigestPSp = false;
		}

		/// <summary>
		/// Each owned child goes through an object temporary because FreeAndNil takes a ref object;
		/// whatever it leaves in the temporary is cast back into the typed field.
		/// </summary>
		public override void Destroy()
		{
			{
				object __temp1 = FId;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FId = (TElJAdESObjectId)__temp1;
			}
			{
				object __temp1 = FSigPolicyQualifiers;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FSigPolicyQualifiers = (TElJAdESSigPolicyQualifiers)__temp1;
			}
			SBUtils.__Global.ReleaseArray(ref FDigestValue);
			base.Destroy();
		}

		/// <summary>
		/// Children are cleared in place rather than recreated, so references already obtained
		/// through Id or SigPolicyQualifiers stay attached to this instance.
		/// </summary>
		public override void Clear()
		{
			FId.Clear();
			FDigestAlgorithm = 28932;
			FDigestValue = SBUtils.__Global.EmptyArray();
			FSigPolicyQualifiers.Clear();
			FDigestPSp = false;
		}

		/// <summary>
		/// Emptiness depends only on the identifier: a policy with a digest but an empty id still
		/// counts as empty.
		/// </summary>
		public override System.Boolean IsEmpty()
		{
			System.Boolean result = FId.IsEmpty();
			return result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, System.Int16 Version)
		{
			// Clear runs before the null check, so a null argument wipes the current state before
			// the error is raised.
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			
			// A missing "id" member leaves FId in the state Clear gave it.
			SBJSON.TElJsonObject V = JSON.GetObjectIfExists("id");
			if (V != null)
			{
				FId.LoadFromJSON(V, Version);
			}

			FDigestAlgorithm = __Global.JAdESStringToHashAlgorithm(
				SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "digAlg", SBStrUtils.__Global.EmptyString));

			FDigestValue = SBJWCrypto.__Global.GetJSONByteArrayUrl(JSON, "digVal", false);

			// An absent "digPSp" member reads as false.
			FDigestPSp = JSON.GetBooleanValue("digPSp", false);

			SBJSON.TElJsonArray V2 = JSON.GetArrayIfExists("sigPQuals");
			if (V2 != null)
			{
				FSigPolicyQualifiers.LoadFromJSON(V2, Version);
			}
		}

		/// <summary>
		/// The "id" member is always written, even when the identifier is empty.
		/// </summary>
		public override SBJSON.TElJsonObject SaveToJSON(System.Int16 Version)
		{
			System.Boolean V;
			SBJSON.TElJsonObject result = new SBJSON.TElJsonObject();

			result.SetValue("id", FId.SaveToJSON(Version));

			SBJWCrypto.__Global.SaveStringToJSON(result, "digAlg",
				__Global.JAdESHashAlgorithmToString(FDigestAlgorithm));
			
			SBJWCrypto.__Global.SaveByteArrayUrlToJSON(result, "digVal", FDigestValue);
			// "digPSp" is written when the flag is set or a digest value exists; for example, flag
			// false with a 32-byte digest writes "digPSp": false, while flag false with an empty
			// digest omits the member.
			if (FDigestPSp)
				V = true;
			else
			if ((FDigestValue != null ? FDigestValue.Length : 0) > 0)
				V = true;
			else
				V = false;
			if (V)
			{
				result.SetBooleanValue("digPSp", FDigestPSp);
			}

			// "sigPQuals" appears only when at least one qualifier is held.
			if (!FSigPolicyQualifiers.IsEmpty())
			{
				result.SetValue("sigPQuals", FSigPolicyQualifiers.SaveToJSON(Version));
			}

			return result;
		}

		public TElJAdESObjectId Id
		{
			get { return FId; }
		}

		public System.Int32 DigestAlgorithm
		{
			get { return FDigestAlgorithm; }
			set { FDigestAlgorithm = value; }
		}

		/// <summary>
		/// The setter stores the caller's array reference directly, so later changes the caller
		/// makes to that array show up here.
		/// </summary>
		public System.Byte[] DigestValue
		{
			get { return FDigestValue; }
			set { FDigestValue = value; }
		}

		public System.Boolean DigestPSp
		{
			get { return FDigestPSp; }
			set { FDigestPSp = value; }
		}

		public TElJAdESSigPolicyQualifiers SigPolicyQualifiers
		{
			get { return FSigPolicyQualifiers; }
		}
	}

	/// <summary>
	/// Object identifier with optional description and document references; only the id string
	/// decides emptiness.
	/// </summary>
	public class TElJAdESObjectId : TElJAdESBaseObject
	{
		internal System.String FId;
		internal System.String FDescription;
		internal SBStringList.TElStringList FDocReferences;

		public TElJAdESObjectId() : base()
		{
			FId = SBStrUtils.__Global.EmptyString;
			FDescription = SBStrUtils.__Global.EmptyString;
			FDocReferences = new SBStringList.TElStringList();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FId);
			SBUtils.__Global.ReleaseString(ref FDescription);
			{
				object __temp1 = FDocReferences;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FDocReferences = (SBStringList.TElStringList)__temp1;
			}
			base.Destroy();
		}

		public override void Clear()
		{
			FId = SBStrUtils.__Global.EmptyString;
			FDescription = SBStrUtils.__Global.EmptyString;
			FDocReferences.Clear();
		}

		public override System.Boolean IsEmpty()
		{
			System.Boolean result = SBStrUtils.__Global.StringIsEmpty(FId);
			return result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, System.Int16 Version)
		{
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			
			// Missing "id" or "desc" members fall back to the empty string.
			FId = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "id", SBStrUtils.__Global.EmptyString);

			FDescription = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "desc", SBStrUtils.__Global.EmptyString);

			SBJWCrypto.__Global.ParseJSONStringList(JSON, "docRefs", FDocReferences, false);
		}

		public override SBJSON.TElJsonObject SaveToJSON(System.Int16 Version)
		{
			SBJSON.TElJsonObject result = new SBJSON.TElJsonObject();

			SBJWCrypto.__Global.SaveStringToJSON(result, "id", FId);

			SBJWCrypto.__Global.SaveStringToJSON(result, "desc", FDescription);

			// "docRefs" is written only when the list has entries, while "id" and "desc" are
			// always passed to SaveStringToJSON.
			if (FDocReferences.Count > 0)
			{
				SBJWCrypto.__Global.SaveStringListToJSON(result, "docRefs", FDocReferences);
			}

			return result;
		}

		public System.String Id
		{
			get { return FId; }
			set { FId = value; }
		}

		public System.String Description
		{
			get { return FDescription; }
			set { FDescription = value; }
		}

		public SBStringList.TElStringList DocReferences
		{
			get { return FDocReferences; }
		}
	}

	/// <summary>
	/// Owning list of policy qualifiers: entries added here are freed by Delete, Clear and Destroy,
	/// so callers must not free them separately.
	/// </summary>
	public class TElJAdESSigPolicyQualifiers : TElJAdESBaseArray
	{
		internal SBLists.ArrayList FQualifiers;

		internal System.Int32 GetCount()
		{
			System.Int32 result = FQualifiers.Count;
			return result;
		}

		/// <summary>
		/// Indices outside 0..Count-1 raise EElJAdESError instead of returning null.
		/// </summary>
		public TElJAdESSigPolicyQualifier GetQualifier(System.Int32 Index)
		{
			TElJAdESSigPolicyQualifier result = null;
			if ((Index >= 0) && (Index < FQualifiers.Count))
				result = FQualifiers[Index] as SBJAdESCore.TElJAdESSigPolicyQualifier;
			else
				throw new SBJAdESCore.EElJAdESError(738563, "Index out of bounds ({0}).", Index);
			return result;
		}

		public TElJAdESSigPolicyQualifiers() : base()
		{
			FQualifiers = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			{
				object __temp1 = FQualifiers;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FQualifiers = (SBLists.ArrayList)__temp1;
			}
			base.Destroy();
		}

		/// <summary>
		/// Returns the new entry's index, or -1 when the argument is null and nothing is added.
		/// </summary>
		public System.Int32 Add(TElJAdESSigPolicyQualifier AQualifier)
		{
			System.Int32 result;
			if (AQualifier != null)
			{
				result = FQualifiers.Add(AQualifier);
			}
			else
				result = -1;
			return result;
		}

		/// <summary>
		/// A null qualifier is ignored without any error.
		/// </summary>
		public void Insert(System.Int32 Index, TElJAdESSigPolicyQualifier AQualifier)
		{
			if (AQualifier != null)
			{
				FQualifiers.Insert(Index, AQualifier);
			}
		}

		/// <summary>
		/// The entry is freed before its slot is removed; an out-of-range index raises
		/// EElJAdESError.
		/// </summary>
		public void Delete(System.Int32 Index)
		{
			if ((Index >= 0) && (Index < FQualifiers.Count))
			{
				{
					object __temp1 = FQualifiers[Index] as SBJAdESCore.TElJAdESSigPolicyQualifier;
					SBUtils.__Global.FreeAndNil(ref __temp1);
				}
				FQualifiers.RemoveAt(Index);
			}
			else
				throw new SBJAdESCore.EElJAdESError(738563, "Index out of bounds ({0}).", Index);
		}

		public override void Clear()
		{
			for (System.Int32 I = 0, stop = FQualifiers.Count - 1; I <= stop; I++)
			{
				// The slot is set to null before the qualifier is freed, so the list never holds a
				// reference to a freed object during the loop.
				TElJAdESSigPolicyQualifier Q = FQualifiers[I] as SBJAdESCore.TElJAdESSigPolicyQualifier;
				FQualifiers[I] = null;
				{
					object __temp1 = Q;
					SBUtils.__Global.FreeAndNil(ref __temp1);
				}
			}
			FQualifiers.Clear();
		}

		public override System.Boolean IsEmpty()
		{
			System.Boolean result = (FQualifiers.Count == 0);
			return result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonArray JSON, System.Int16 Version)
		{
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738566, "No JSON array available.");
			}
			
			// Each array element is loaded into a new qualifier, and the qualifier is added to the
			// list only after it loads successfully.
			for (System.Int32 I = 0, stop = JSON.Length - 1; I <= stop; I++)
			{
				TElJAdESSigPolicyQualifier QL = new SBJAdESCore.TElJAdESSigPolicyQualifier();
				try
				{
					QL.LoadFromJSON(JSON.GetObject(I), Version);
					FQualifiers.Add(QL);
				}
				catch (System.Exception)
				{
					{
						object __temp1 = QL;
						SBUtils.__Global.FreeAndNil(ref __temp1);
					}
					throw;
				}
			}
		}

		public override SBJSON.TElJsonArray SaveToJSON(System.Int16 Version)
		{
			SBJSON.TElJsonArray result = new SBJSON.TElJsonArray();
			for (System.Int32 I = 0, stop = FQualifiers.Count - 1; I <= stop; I++)
			{
				result.Append((FQualifiers[I] as SBJAdESCore.TElJAdESSigPolicyQualifier).SaveToJSON(Version));
			}
			return result;
		}

		public System.Int32 Count
		{
			 get { return this.GetCount();}
		}

		/// <summary>
		/// IndexerName exposes the indexer under the property name "Qualifiers" rather than the
		/// default name.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Qualifiers")]
		public TElJAdESSigPolicyQualifier this[System.Int32 Index]
		{
			 get { return this.GetQualifier(Index);}
		}
	}

	/// <summary>
	/// User notice qualifier; it counts as empty only when both the explicit text and the notice
	/// reference are empty.
	/// </summary>
	public class TElJAdESSPUserNotice : TElJAdESBaseObject
	{
		internal System.String FExplicitText;
		internal TElJAdESNoticeReference FNoticeRef;

		public TElJAdESSPUserNotice() : base()
		{
			FExplicitText = SBStrUtils.__Global.EmptyString;
			FNoticeRef = new SBJAdESCore.TElJAdESNoticeReference();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FExplicitText);
			{
				object __temp1 = FNoticeRef;
				SBUtils.__Global.FreeAndNil(ref __temp1);
				FNoticeRef = (TElJAdESNoticeReference)__temp1;
			}
			base.Destroy();
		}

		public override void Clear()
		{
			FExplicitText = SBStrUtils.__Global.EmptyString;
			FNoticeRef.Clear();
		}

		public override System.Boolean IsEmpty()
		{
			System.Boolean result = FNoticeRef.IsEmpty() && SBStrUtils.__Global.StringIsEmpty(FExplicitText);
			return result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, System.Int16 Version)
		{
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			
			SBJSON.TElJsonObject V = JSON.GetObjectIfExists("noticeRef");
			if (V != null)
			{
				FNoticeRef.LoadFromJSON(V, Version);
			}

			FExplicitText = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "explText", SBStrUtils.__Global.EmptyString);
		}

		public override SBJSON.TElJsonObject SaveToJSON(System.Int16 Version)
		{
			SBJSON.TElJsonObject result = new SBJSON.TElJsonObject();
			// "noticeRef" is written only when the reference holds an organization or numbers;
			// "explText" is always passed to SaveStringToJSON.
			if (!FNoticeRef.IsEmpty())
			{
				result.SetValue("noticeRef", FNoticeRef.SaveToJSON(Version));
			}

			SBJWCrypto.__Global.SaveStringToJSON(result, "explText", FExplicitText);

			return result;
		}

		public System.String ExplicitText
		{
			get { return FExplicitText; }
			set { FExplicitText = value; }
		}

		public TElJAdESNoticeReference NoticeRef
		{
			get { return FNoticeRef; }
		}
	}

	/// <summary>
	/// Notice reference: an organization string plus a list of notice numbers, where a null array
	/// and a zero-length array are treated alike.
	/// </summary>
	public class TElJAdESNoticeReference : TElJAdESBaseObject
	{
		internal System.Int32[] FNoticeNumbers;
		internal System.String FOrganization;

		/// <summary>
		/// The property setter goes through CloneArray rather than storing the caller's array as
		/// given.
		/// </summary>
		internal void SetNoticeNumbers(System.Int32[] Value)
		{
			FNoticeNumbers = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElJAdESNoticeReference() : base()
		{
			FOrganization = SBStrUtils.__Global.EmptyString;
			// The constructor starts with a zero-length array, so a new object needs no null
			// handling.
			SBUtils.__Global.SetLength(ref FNoticeNumbers, 0);
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FNoticeNumbers);
			SBUtils.__Global.ReleaseString(ref FOrganization);
			base.Destroy();
		}

		public override void Clear()
		{
			FOrganization = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FNoticeNumbers, 0);
		}

		public override System.Boolean IsEmpty()
		{
			System.Boolean result = SBStrUtils.__Global.StringIsEmpty(FOrganization) && 
				((FNoticeNumbers != null ? FNoticeNumbers.Length : 0) == 0);
			return result;
		}

		public override void LoadFromJSON(SBJSON.TElJsonObject JSON, System.Int16 Version)
		{
			Clear();
			if (JSON == null)
			{
				throw new EElJAdESError(738565, "No JSON object available.");
			}
			
			FOrganization = SBJWCrypto.__Global.GetJSONValueIfExists(
				JSON, "organization", SBStrUtils.__Global.EmptyString);

			SBJSON.TElJsonArray V = JSON.GetArrayIfExists("noticeNumbers");
			if (V != null)
			{
				// The array is sized to the JSON array's length before filling; for example, [1,
				// 3] yields a two-element array holding 1 and 3.
				SBUtils.__Global.SetLength(ref FNoticeNumbers, V.Length);
				for (System.Int32 I = 0, stop = V.Length - 1; I <= stop; I++)
				{
					FNoticeNumbers[I] = (System.Int32)(V.GetIntegerValue(I));
				}
			}
		}

		public override SBJSON.TElJsonObject SaveToJSON(System.Int16 Version)
		{
			SBJSON.TElJsonArray NumArr;
			SBJSON.TElJsonObject result = new SBJSON.TElJsonObject();
			SBJWCrypto.__Global.SaveStringToJSON(result, "organization", FOrganization);

			// "noticeNumbers" is omitted when there are no numbers; otherwise the JSON array
			// length is set first and each index is then filled in order.
			if ((FNoticeNumbers != null ? FNoticeNumbers.Length : 0) > 0)
			{
				NumArr = new SBJSON.TElJsonArray();
				NumArr.Length = (FNoticeNumbers != null ? FNoticeNumbers.Length : 0);
				for (System.Int32 I = 0, stop = (FNoticeNumbers != null ? FNoticeNumbers.Length : 0) - 1; I <= stop; I++)
				{
					NumArr.SetIntegerValue(I, FNoticeNumbers[I]);
				}
				result.SetValue("noticeNumbers", NumArr);
			}

			return result;
		}

		public System.String Organization
		{
			get { return FOrganization; }
			set { FOrganization = value; }
		}

		public System.Int32[] NoticeNumbers
		{
			get { return FNoticeNumbers; }
			set { this.SetNoticeNumbers(value);}
		}
	}
}
