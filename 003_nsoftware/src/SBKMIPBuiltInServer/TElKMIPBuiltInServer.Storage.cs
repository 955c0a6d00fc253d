using System;
using System.Collections.Generic;
using SBCustomCrypto;
using SBKMIPAttributes;
using SBKMIPEncodingCommon;
using SBKMIPOperations;
using SBPublicKeyCrypto;
using SBStringList;
using SBSymmetricCrypto;
using SBX509;

// Written from their callers: the storage side of TElKMIPBuiltInServer that no file of the tree has. The
// objects live in FStorage (TElUniversalCertStorage over the built-in crypto provider), read from StoreFileName when a
// request message starts and written back when it finishes (a server is built per request). Each object's attributes are
// kept by name as lists of values (an empty value is an absent one): integers, dates and flags in the forms
// MatchesSearchParam reads (Fields.cs), strings as their bytes, other attributes as the TTLV encoding of their Attribute
// structure. Object kinds are those of FindObject: 0 certificate, 1 key, 2 other. Also the Create operation (absent) and the
// Before/After hooks, each raising its event.
namespace SBKMIPBuiltInServer
{
	/// <summary>The attribute names the operations read by name.</summary>
	public static class KMIPAttributeNames
	{
		public const string ObjectType = "Object Type", ProcessStartDate = "Process Start Date", ProtectStopDate = "Protect Stop Date",
			LeaseTime = "Lease Time", LastChangeDate = "Last Change Date";
	}

	public partial class TElKMIPBuiltInServer
	{
		protected internal override void DoStartProcess()
		{
			FStorage.Open(FStoreFileName);
		}

		protected internal override void DoFinishProcess(int OperationStatus)
		{
			FStorage.Commit();
		}

		Dictionary<string, List<byte[]>> Attributes(int Kind, int Index)
		{
			return FStorage.get_Objects(Index).Attributes;
		}

		protected internal byte[] GetAttributeValue(int Kind, int Index, string Name, int AttributeIndex)
		{
			List<byte[]> values;
			if (!Attributes(Kind, Index).TryGetValue(Name, out values) || AttributeIndex < 0 || AttributeIndex >= values.Count)
				return SBUtils.__Global.EmptyArray();
			return values[AttributeIndex];
		}

		protected internal void SetAttributeValue(int Kind, int Index, string Name, int AttributeIndex, byte[] Value)
		{
			List<byte[]> values;
			if (!Attributes(Kind, Index).TryGetValue(Name, out values))
				Attributes(Kind, Index)[Name] = values = new List<byte[]>();
			while (values.Count <= AttributeIndex)
				values.Add(SBUtils.__Global.EmptyArray());
			values[AttributeIndex] = Value ?? SBUtils.__Global.EmptyArray();
		}

		/// <summary>The highest index holding a value of Name, or -1.</summary>
		protected internal int GetAttributeMaxIndex(int Kind, int Index, string Name)
		{
			List<byte[]> values;
			int Result = -1;
			if (Attributes(Kind, Index).TryGetValue(Name, out values))
				for (int i = 0; i < values.Count; i++)
					if (values[i].Length > 0)
						Result = i;
			return Result;
		}

		/// <summary>Adds a value of Name at the next index; -1 when a single-instance attribute already has one.</summary>
		protected internal int AddObjectAttribute(int Kind, int Index, string Name, byte[] Value)
		{
			int Result = GetAttributeMaxIndex(Kind, Index, Name) + 1;
			if (Result > 0)
			{
				TElKMIPAttribute Attr = CreateAttribute(Name);
				bool Multiple = Attr == null || Attr.Multiple;
				if (Attr != null)
					Attr.Free();
				if (!Multiple)
					return -1;
			}
			SetAttributeValue(Kind, Index, Name, Result, Value);
			return Result;
		}

		protected internal int GetIntegerAttributeValue(int Kind, int Index, string Name, int AttributeIndex)
		{
			return GetIntegerValue(GetAttributeValue(Kind, Index, Name, AttributeIndex));
		}

		protected internal DateTime GetDateTimeAttributeValue(int Kind, int Index, string Name, int AttributeIndex)
		{
			return GetDateTimeValue(GetAttributeValue(Kind, Index, Name, AttributeIndex));
		}

		protected internal string GetStringAttributeValue(int Kind, int Index, string Name, int AttributeIndex)
		{
			return SBUtils.__Global.StringOfBytes(GetAttributeValue(Kind, Index, Name, AttributeIndex));
		}

		protected internal int GetObjectState(int Kind, int Index)
		{
			return GetIntegerAttributeValue(Kind, Index, "State", 0);
		}

		/// <summary>The index of the object with UniqueIdentifier (its kind and whether it is archived), or -1.</summary>
		protected internal int FindObject(string UniqueIdentifier, ref short Kind, ref bool Archived)
		{
			for (int i = 0; i < FStorage.Count; i++)
				if (FStorage[i] != null && GetStringAttributeValue(FStorage.get_Objects(i).Kind, i, "Unique Identifier", 0) == UniqueIdentifier)
				{
					Kind = (short)FStorage.get_Objects(i).Kind;
					Archived = GetAttributeValue(Kind, i, "Archive Date", 0).Length > 0;
					return i;
				}
			return -1;
		}

		/// <summary>The objects of Kind in the storage status (0 all, 1 on-line, 2 archived), fresh ones only when OnlyFresh,
		/// each attribute of SearchParams matching one of its values.</summary>
		protected internal void GetObjectList(int Kind, short StorageStatus, bool OnlyFresh, SBLists.ArrayList SearchParams, ref int[] List)
		{
			List<int> Result = new List<int>();
			for (int i = 0; i < FStorage.Count; i++)
			{
				if (FStorage[i] == null || FStorage.get_Objects(i).Kind != Kind)
					continue;
				bool Archived = GetAttributeValue(Kind, i, "Archive Date", 0).Length > 0;
				if ((StorageStatus == 1 && Archived) || (StorageStatus == 2 && !Archived))
					continue;
				if (OnlyFresh && !GetBooleanValue(GetAttributeValue(Kind, i, "Fresh", 0)))
					continue;
				bool Match = true;
				for (int p = 0; p < SearchParams.Count; p++)
				{
					TElKMIPSearchParam Param = (TElKMIPSearchParam)SearchParams[p];
					List<byte[]> values;
					bool Found = false;
					if (Attributes(Kind, i).TryGetValue(Param.Name, out values))
						foreach (byte[] Value in values)
							Found |= Value.Length > 0 && MatchesSearchParam(Param, Value);
					Match &= Found;
				}
				if (Match)
					Result.Add(i);
			}
			List = Result.ToArray();
		}

		static TElKMIPAttribute CreateAttribute(string Name)
		{
			TElKMIPAttributeFactory Factory = new TElKMIPAttributeFactory();
			try
			{
				return Factory.CreateInstance(Name);
			}
			catch (SBKMIPConstants.EElKMIPError)
			{
				return null;
			}
			finally
			{
				Factory.Free();
			}
		}

		protected internal byte[] AttributeToByteArray(TElKMIPAttribute Attribute)
		{
			if (Attribute is TElKMIPIntegerAttribute)
				return SetIntegerValue(((TElKMIPIntegerAttribute)Attribute).Value);
			if (Attribute is TElKMIPDateTimeAttribute)
				return SetDateTimeValue(((TElKMIPDateTimeAttribute)Attribute).Value);
			if (Attribute is TElKMIPBooleanAttribute)
				return SetBooleanValue(((TElKMIPBooleanAttribute)Attribute).Value);
			if (Attribute is TElKMIPStringAttribute)
				return SBUtils.__Global.BytesOfString(((TElKMIPStringAttribute)Attribute).Value);
			TElKMIPNode Node = new TElKMIPNode();
			SBKMIPMessageEncoding.TElKMIPTTLVEncoder Encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
			try
			{
				Attribute.SaveToNode(Node, false);
				return Encoder.Encode(Node);
			}
			finally
			{
				Encoder.Free();
				Node.Free();
			}
		}

		/// <summary>The stored value of Name at AttributeIndex as an attribute (the caller frees it), or null.</summary>
		protected internal TElKMIPAttribute GetKMIPAttribute(int Kind, int Index, string Name, int AttributeIndex)
		{
			byte[] Value = GetAttributeValue(Kind, Index, Name, AttributeIndex);
			if (Value.Length == 0)
				return null;
			TElKMIPAttribute Result = CreateAttribute(Name);
			if (Result == null)
				Result = new TElKMIPCustomAttribute(Name);
			if (Result is TElKMIPIntegerAttribute)
				((TElKMIPIntegerAttribute)Result).Value = GetIntegerValue(Value);
			else if (Result is TElKMIPDateTimeAttribute)
				((TElKMIPDateTimeAttribute)Result).Value = GetDateTimeValue(Value);
			else if (Result is TElKMIPBooleanAttribute)
				((TElKMIPBooleanAttribute)Result).Value = GetBooleanValue(Value);
			else if (Result is TElKMIPStringAttribute)
				((TElKMIPStringAttribute)Result).Value = SBUtils.__Global.StringOfBytes(Value);
			else
			{
				TElKMIPNode Node = new TElKMIPNode();
				SBKMIPMessageEncoding.TElKMIPTTLVEncoder Encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
				try
				{
					Encoder.Decode(Value, Node);
					Result.LoadFromNode(Node.ChildNodesCount == 1 && Node.TagType == 0 ? Node[0] : Node);
				}
				finally
				{
					Encoder.Free();
					Node.Free();
				}
			}
			Result.Index = AttributeIndex;
			return Result;
		}

		/// <summary>The names with a value (the custom attribute name list itself excluded); the caller frees the list.</summary>
		protected internal TElStringList GetAllObjectAttributeNames(int Kind, int Index)
		{
			TElStringList Result = new TElStringList();
			foreach (string Name in Attributes(Kind, Index).Keys)
				if (Name != __Global.SB_KMIP_CUSTOM_ATTRIBUTE_LIST_NAME && GetAttributeMaxIndex(Kind, Index, Name) >= 0)
					Result.Add(Name);
			return Result;
		}

		/// <summary>Every value of the attributes in Names (all when Names is null or empty); the caller frees the list.</summary>
		protected internal TElKMIPTemplateAttribute GetAllObjectAttributes(int Kind, int Index, TElStringList Names)
		{
			TElKMIPTemplateAttribute Result = new TElKMIPTemplateAttribute();
			TElStringList All = GetAllObjectAttributeNames(Kind, Index);
			try
			{
				for (int i = 0; i < All.Count; i++)
				{
					if (Names != null && Names.Count > 0 && Names.IndexOf(All[i]) < 0)
						continue;
					for (int j = 0; j <= GetAttributeMaxIndex(Kind, Index, All[i]); j++)
					{
						TElKMIPAttribute Attr = GetKMIPAttribute(Kind, Index, All[i], j);
						if (Attr != null)
							Result.Add(Attr);
					}
				}
			}
			finally
			{
				object Obj = All;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Result;
		}

		protected internal void AddCustomAttributeName(int Kind, int Index, string Name)
		{
			AddObjectAttribute(Kind, Index, __Global.SB_KMIP_CUSTOM_ATTRIBUTE_LIST_NAME, SBUtils.__Global.BytesOfString(Name));
		}

		protected internal void RemoveCustomAttributeName(int Kind, int Index, string Name)
		{
			List<byte[]> values;
			if (Attributes(Kind, Index).TryGetValue(__Global.SB_KMIP_CUSTOM_ATTRIBUTE_LIST_NAME, out values))
				values.RemoveAll(v => SBUtils.__Global.StringOfBytes(v) == Name);
		}

		protected internal void AddObjectLink(int Kind, int Index, int LinkType, string LinkedObjectIdentifier)
		{
			TElKMIPLinkAttribute Link = new TElKMIPLinkAttribute(LinkType, LinkedObjectIdentifier);
			try
			{
				AddObjectAttribute(Kind, Index, Link.Name, AttributeToByteArray(Link));
			}
			finally
			{
				Link.Free();
			}
		}

		/// <summary>The object the first link of LinkType names, or "".</summary>
		protected internal string GetLinkIdentifier(int Kind, int Index, int LinkType)
		{
			for (int i = 0; i <= GetAttributeMaxIndex(Kind, Index, "Link"); i++)
			{
				TElKMIPLinkAttribute Link = GetKMIPAttribute(Kind, Index, "Link", i) as TElKMIPLinkAttribute;
				if (Link == null)
					continue;
				try
				{
					if (Link.LinkType == LinkType)
						return Link.ObjectIdentifier;
				}
				finally
				{
					Link.Free();
				}
			}
			return "";
		}

		/// <summary>Stores the request's attributes, each after the values of its name already stored.</summary>
		protected internal void SaveRequestAtributes(int Kind, int Index, TElKMIPTemplateAttribute Attributes)
		{
			if (Attributes == null)
				return;
			for (int i = 0; i < Attributes.Count; i++)
			{
				SetAttributeValue(Kind, Index, Attributes[i].Name, GetAttributeMaxIndex(Kind, Index, Attributes[i].Name) + 1, AttributeToByteArray(Attributes[i]));
				if (Attributes[i] is TElKMIPCustomAttribute)
					AddCustomAttributeName(Kind, Index, Attributes[i].Name);
			}
		}

		/// <summary>The attributes the server keeps for every object: identifier, type, algorithm and length (unless the
		/// request named them), group, usage mask, dates and state (Active once the activation date has come).</summary>
		protected internal void SaveBaseObjectAttributes(int Kind, int Index, string UniqueIdentifier, string ObjectGroup, int UsageMask, DateTime InitialDate, DateTime ActivationDate, DateTime DeactivationDate)
		{
			object Obj = FStorage[Index];
			int ObjectType = Obj is TElX509Certificate ? 1 : Obj is TElSymmetricKeyMaterial ? 2 : (Obj is TElPublicKeyMaterial && ((TElPublicKeyMaterial)Obj).SecretKey) ? 4 : 3;
			SetAttributeValue(Kind, Index, "Unique Identifier", 0, SBUtils.__Global.BytesOfString(UniqueIdentifier));
			SetAttributeValue(Kind, Index, "Object Type", 0, SetIntegerValue(ObjectType));
			if (Obj is TElSymmetricKeyMaterial && GetAttributeMaxIndex(Kind, Index, "Cryptographic Algorithm") < 0)
				SetAttributeValue(Kind, Index, "Cryptographic Algorithm", 0, SetIntegerValue(SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(((TElSymmetricKeyMaterial)Obj).Algorithm)));
			if (Obj is TElKeyMaterial && GetAttributeMaxIndex(Kind, Index, "Cryptographic Length") < 0)
				SetAttributeValue(Kind, Index, "Cryptographic Length", 0, SetIntegerValue(((TElKeyMaterial)Obj).Bits));
			if (!SBStrUtils.__Global.StringIsEmpty(ObjectGroup))
				SetAttributeValue(Kind, Index, "Object Group", 0, SBUtils.__Global.BytesOfString(ObjectGroup));
			SetAttributeValue(Kind, Index, "Cryptographic Usage Mask", 0, SetIntegerValue(UsageMask));
			SetAttributeValue(Kind, Index, "Initial Date", 0, SetDateTimeValue(InitialDate));
			SetAttributeValue(Kind, Index, "Last Change Date", 0, SetDateTimeValue(InitialDate));
			SetAttributeValue(Kind, Index, "Fresh", 0, SetBooleanValue(true));
			bool Active = !SBDateUtils.__Global.IsEmptyDateTime(ActivationDate) && !SBDateUtils.__Global.DateTimeAfter(ActivationDate, SBDateUtils.__Global.DateTimeNow());
			if (!SBDateUtils.__Global.IsEmptyDateTime(ActivationDate))
				SetAttributeValue(Kind, Index, "Activation Date", 0, SetDateTimeValue(ActivationDate));
			if (!SBDateUtils.__Global.IsEmptyDateTime(DeactivationDate))
				SetAttributeValue(Kind, Index, "Deactivation Date", 0, SetDateTimeValue(DeactivationDate));
			SetAttributeValue(Kind, Index, "State", 0, SetIntegerValue(Active ? osActive : osPreActive));
		}

		static string RandomHex(int Length)
		{
			byte[] Buffer = new byte[Length];
			SBRandom.__Global.SBRndGenerate(Buffer, 0, Length);
			return BitConverter.ToString(Buffer).Replace("-", "");
		}

		/// <summary>A new identifier no stored object has (Base, when given, is not reused).</summary>
		protected internal string GenerateUniqueIdentifier(string Base)
		{
			string Result;
			short Kind = 0;
			bool Archived = false;
			do
				Result = RandomHex(__Global.SB_KMIP_DEFAULT_ID_LENGTH);
			while (Result == Base || FindObject(Result, ref Kind, ref Archived) != -1);
			return Result;
		}

		protected internal string GenerateObjectGroup()
		{
			return RandomHex(__Global.SB_KMIP_DEFAULT_GROUP_LENGTH);
		}

		protected internal byte[] GenerateCorrelationValue()
		{
			byte[] Result = new byte[__Global.SB_KMIP_DEFAULT_CORRELATION_LENGTH];
			SBRandom.__Global.SBRndGenerate(Result, 0, Result.Length);
			return Result;
		}

		/// <summary>A keyed (HMAC) hash of Buffer, as the MAC and derivation operations take it.</summary>
		static byte[] HashMAC(int Algorithm, SBHashFunction.TElHMACKeyMaterial Key, byte[] Buffer, int StartIndex, int Count)
		{
			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(Algorithm, Key);
			try
			{
				Hash.Update(Buffer ?? SBUtils.__Global.EmptyArray(), StartIndex, Count);
				return Hash.Finish();
			}
			finally
			{
				Hash.Free();
			}
		}

		/// <summary>Object types with a state (all but templates and opaque objects).</summary>
		protected internal static bool CanBeActivated(int ObjectType)
		{
			return ObjectType >= 1 && ObjectType <= 9 && ObjectType != 6 && ObjectType != 8;
		}

		protected internal static bool CanBeRevoked(int ObjectType)
		{
			return CanBeActivated(ObjectType);
		}

		/// <summary>Create: a symmetric key of the template's algorithm and length, stored and answered as Register does;
		/// Pre-Active unless the template gives an activation date that has come.</summary>
		protected internal override void DoCreateObject(TElKMIPCreateRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPTemplateAttribute Template = RequestOperation.TemplateAttribute;
			TElKMIPAttribute Attr;
			string UniqueID, ObjectGroup, Message = "";
			int Algorithm = 0, Length = 0, Usage = 0, Index = -1, Status;
			bool Rejected = false;
			DateTime CurTime = SBDateUtils.__Global.DateTimeNow(), ActivationDate = SBDateUtils.__Global.EmptyDateTime(), DeactivationDate = SBDateUtils.__Global.EmptyDateTime();
			OperationStatus = 0;
			if (RequestOperation.ObjectType != 2)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal object type", RequestOperation.UniqueID, null);
				return;
			}
			Attr = Template.GetItemByName("Cryptographic Algorithm", 0);
			if (Attr != null)
				Algorithm = ((TElKMIPIntegerAttribute)Attr).Value;
			Attr = Template.GetItemByName("Cryptographic Length", 0);
			if (Attr != null)
				Length = ((TElKMIPIntegerAttribute)Attr).Value;
			Attr = Template.GetItemByName("Cryptographic Usage Mask", 0);
			if (Attr != null)
				Usage = ((TElKMIPIntegerAttribute)Attr).Value;
			Attr = Template.GetItemByName("Activation Date", 0);
			if (Attr != null)
				ActivationDate = ((TElKMIPDateTimeAttribute)Attr).Value;
			Attr = Template.GetItemByName("Deactivation Date", 0);
			if (Attr != null)
				DeactivationDate = ((TElKMIPDateTimeAttribute)Attr).Value;
			Attr = Template.GetItemByName("Object Group", 0);
			ObjectGroup = Attr != null ? ((TElKMIPObjectGroupAttribute)Attr).Value : GenerateObjectGroup();
			try
			{
				Algorithm = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(Algorithm, ref Length);
			}
			catch (Exception E)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 7, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			DoBeforeGenerateKey(ref Algorithm, ref Length, ref Rejected);
			if (Rejected)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
				return;
			}
			UniqueID = GenerateUniqueIdentifier("");
			try
			{
				Index = FStorage.CreateKey(Algorithm, Length, SBUtils.__Global.BytesOfString(ObjectGroup));
				ObjectGroup = SBUtils.__Global.StringOfBytes(FStorage[Index].KeyID);
			}
			catch (Exception E)
			{
				OperationStatus = 10;
				Message = E.Message;
			}
			Status = OperationStatus;
			DoAfterGenerateKey(ref UniqueID, ref Status);
			if (OperationStatus != 0 || Status != 0)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, Status != 0 ? Status : OperationStatus, Message, RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				SaveRequestAtributes(1, Index, Template);
				SaveBaseObjectAttributes(1, Index, UniqueID, ObjectGroup, Usage, CurTime, ActivationDate, DeactivationDate);
				TElKMIPTemplateAttribute ObjectDataAttributes = GetAllObjectAttributes(1, Index, null);
				try
				{
					CreateObject(0, 2, UniqueID, ObjectDataAttributes, RequestOperation.UniqueID, null, null);
				}
				finally
				{
					ObjectDataAttributes.Free();
				}
			}
			catch (Exception)
			{
				FStorage.RemoveKey(Index);
				OperationStatus = FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
			}
		}

		protected internal void DoAfterAddAttribute(string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (FOnAfterAddAttribute != null)
				FOnAfterAddAttribute(this, FConnectionId, UniqueIdentifier, Attribute, ref OperationStatus);
		}

		protected internal void DoAfterAddCertificate(ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterAddCertificate != null)
				FOnAfterAddCertificate(this, FConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterAddKey(ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterAddKey != null)
				FOnAfterAddKey(this, FConnectionId, ref ObjectGroup, ref UniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterDecrypt(string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] DecryptedData, ref int OperationStatus)
		{
			if (FOnAfterDecrypt != null)
				FOnAfterDecrypt(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref DecryptedData, ref OperationStatus);
		}

		protected internal void DoAfterDeriveKey(ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterDeriveKey != null)
				FOnAfterDeriveKey(this, FConnectionId, ref NewUniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterEncrypt(string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus)
		{
			if (FOnAfterEncrypt != null)
				FOnAfterEncrypt(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref EncryptedData, ref OperationStatus);
		}

		protected internal void DoAfterGenerateCertificate(ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterGenerateCertificate != null)
				FOnAfterGenerateCertificate(this, FConnectionId, ref UniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterGenerateKey(ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterGenerateKey != null)
				FOnAfterGenerateKey(this, FConnectionId, ref UniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterGenerateKeyPair(ref string PrivateUniqueIdentifier, ref string PublicUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterGenerateKeyPair != null)
				FOnAfterGenerateKeyPair(this, FConnectionId, ref PrivateUniqueIdentifier, ref PublicUniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterGetAttributes(string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttributesList Attributes, ref int OperationStatus)
		{
			if (FOnAfterGetAttributes != null)
				FOnAfterGetAttributes(this, FConnectionId, UniqueIdentifier, Attributes, ref OperationStatus);
		}

		protected internal void DoAfterGetObject(string UniqueIdentifier, short ObjectType, SBCustomCrypto.TElKeyMaterial Key, SBX509.TElX509Certificate Cert, ref int OperationStatus)
		{
			if (FOnAfterGetObject != null)
				FOnAfterGetObject(this, FConnectionId, UniqueIdentifier, ObjectType, Key, Cert, ref OperationStatus);
		}

		protected internal void DoAfterHash(ref byte[] CorrelationValue, ref byte[] HashData, ref int OperationStatus)
		{
			if (FOnAfterHash != null)
				FOnAfterHash(this, FConnectionId, ref CorrelationValue, ref HashData, ref OperationStatus);
		}

		protected internal void DoAfterList(short ObjectType, short ObjectStatus, bool OnlyFreshObject, SBStringList.TElStringList UniqueIdentifiers, ref int OperationStatus)
		{
			if (FOnAfterList != null)
				FOnAfterList(this, FConnectionId, ObjectType, ObjectStatus, OnlyFreshObject, UniqueIdentifiers, ref OperationStatus);
		}

		protected internal void DoAfterMAC(string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] MACData, ref int OperationStatus)
		{
			if (FOnAfterMAC != null)
				FOnAfterMAC(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref MACData, ref OperationStatus);
		}

		protected internal void DoAfterModifyAttribute(string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (FOnAfterModifyAttribute != null)
				FOnAfterModifyAttribute(this, FConnectionId, UniqueIdentifier, Attribute, ref OperationStatus);
		}

		protected internal void DoAfterObtainLease(string UniqueIdentifier, ref int LeaseTime, ref System.DateTime LastChangeDate, ref int OperationStatus)
		{
			if (FOnAfterObtainLease != null)
				FOnAfterObtainLease(this, FConnectionId, UniqueIdentifier, ref LeaseTime, ref LastChangeDate, ref OperationStatus);
		}

		protected internal void DoAfterReCertify(ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterReCertify != null)
				FOnAfterReCertify(this, FConnectionId, ref NewUniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterRekey(ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterRekey != null)
				FOnAfterRekey(this, FConnectionId, ref NewUniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterRekeyKeyPair(ref string NewPrivateUniqueIdentifier, ref string NewPublicUniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterRekeyKeyPair != null)
				FOnAfterRekeyKeyPair(this, FConnectionId, ref NewPrivateUniqueIdentifier, ref NewPublicUniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterRemoveObject(string UniqueIdentifier, ref int OperationStatus)
		{
			if (FOnAfterRemoveObject != null)
				FOnAfterRemoveObject(this, FConnectionId, UniqueIdentifier, ref OperationStatus);
		}

		protected internal void DoAfterSign(string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] SignatureData, ref int OperationStatus)
		{
			if (FOnAfterSign != null)
				FOnAfterSign(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref SignatureData, ref OperationStatus);
		}

		protected internal void DoAfterVerify(string UniqueIdentifier, ref byte[] CorrelationValue, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus)
		{
			if (FOnAfterVerify != null)
				FOnAfterVerify(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref ValidationResult, ref OperationStatus);
		}

		protected internal void DoAfterVerifyMAC(string UniqueIdentifier, ref byte[] CorrelationValue, ref bool IsValid, ref int OperationStatus)
		{
			if (FOnAfterVerifyMAC != null)
				FOnAfterVerifyMAC(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref IsValid, ref OperationStatus);
		}

		protected internal void DoBeforeAddAttribute(string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref bool Reject)
		{
			if (FOnBeforeAddAttribute != null)
				FOnBeforeAddAttribute(this, FConnectionId, UniqueIdentifier, Attribute, ref Reject);
		}

		protected internal void DoBeforeAddCertificate(SBX509.TElX509Certificate Cert, ref string ObjectGroup, ref bool Reject)
		{
			if (FOnBeforeAddCertificate != null)
				FOnBeforeAddCertificate(this, FConnectionId, Cert, ref ObjectGroup, ref Reject);
		}

		protected internal void DoBeforeAddKey(SBCustomCrypto.TElKeyMaterial Key, ref string ObjectGroup, ref bool Reject)
		{
			if (FOnBeforeAddKey != null)
				FOnBeforeAddKey(this, FConnectionId, Key, ref ObjectGroup, ref Reject);
		}

		protected internal void DoBeforeDecrypt(string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeDecrypt != null)
				FOnBeforeDecrypt(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref Reject);
		}

		protected internal void DoBeforeDeriveKey(short ObjectType, SBStringList.TElStringList UniqueIdentifiers, int DerivationMethod, ref bool Reject)
		{
			if (FOnBeforeDeriveKey != null)
				FOnBeforeDeriveKey(this, FConnectionId, ObjectType, UniqueIdentifiers, DerivationMethod, ref Reject);
		}

		protected internal void DoBeforeEncrypt(string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeEncrypt != null)
				FOnBeforeEncrypt(this, FConnectionId, UniqueIdentifier, ref CorrelationValue, ref Reject);
		}

		protected internal void DoBeforeGenerateCertificate(string PublicKeyUniqueIdentifier, SBX509.TElX509Certificate CertTemplate, SBPKCS10.TElCertificateRequest CertRequest, ref bool Reject)
		{
			if (FOnBeforeGenerateCertificate != null)
				FOnBeforeGenerateCertificate(this, FConnectionId, PublicKeyUniqueIdentifier, CertTemplate, CertRequest, ref Reject);
		}

		protected internal void DoBeforeGenerateKey(ref int KeyAlgorithm, ref int KeyLength, ref bool Reject)
		{
			if (FOnBeforeGenerateKey != null)
				FOnBeforeGenerateKey(this, FConnectionId, ref KeyAlgorithm, ref KeyLength, ref Reject);
		}

		protected internal void DoBeforeGenerateKeyPair(ref int KeyAlgorithm, ref int KeyLength, ref int DefaultECCurve, ref bool Reject)
		{
			if (FOnBeforeGenerateKeyPair != null)
				FOnBeforeGenerateKeyPair(this, FConnectionId, ref KeyAlgorithm, ref KeyLength, ref DefaultECCurve, ref Reject);
		}

		protected internal void DoBeforeGetAttributes(string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeGetAttributes != null)
				FOnBeforeGetAttributes(this, FConnectionId, UniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeGetObject(string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeGetObject != null)
				FOnBeforeGetObject(this, FConnectionId, UniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeHash(int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeHash != null)
				FOnBeforeHash(this, FConnectionId, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		protected internal void DoBeforeList(short ObjectType, short ObjectStatus, bool OnlyFreshObject, ref bool Reject)
		{
			if (FOnBeforeList != null)
				FOnBeforeList(this, FConnectionId, ObjectType, ObjectStatus, OnlyFreshObject, ref Reject);
		}

		protected internal void DoBeforeMAC(string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeMAC != null)
				FOnBeforeMAC(this, FConnectionId, UniqueIdentifier, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		protected internal void DoBeforeModifyAttribute(string UniqueIdentifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref bool Reject)
		{
			if (FOnBeforeModifyAttribute != null)
				FOnBeforeModifyAttribute(this, FConnectionId, UniqueIdentifier, Attribute, ref Reject);
		}

		protected internal void DoBeforeObtainLease(string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeObtainLease != null)
				FOnBeforeObtainLease(this, FConnectionId, UniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeReCertify(string OldUniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeReCertify != null)
				FOnBeforeReCertify(this, FConnectionId, OldUniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeRekey(string OldUniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeRekey != null)
				FOnBeforeRekey(this, FConnectionId, OldUniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeRekeyKeyPair(string OldPrivateUniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeRekeyKeyPair != null)
				FOnBeforeRekeyKeyPair(this, FConnectionId, OldPrivateUniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeRemoveObject(string UniqueIdentifier, ref bool Reject)
		{
			if (FOnBeforeRemoveObject != null)
				FOnBeforeRemoveObject(this, FConnectionId, UniqueIdentifier, ref Reject);
		}

		protected internal void DoBeforeSign(string UniqueIdentifier, int KeyAlgorithm, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeSign != null)
				FOnBeforeSign(this, FConnectionId, UniqueIdentifier, KeyAlgorithm, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		protected internal void DoBeforeVerify(string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeVerify != null)
				FOnBeforeVerify(this, FConnectionId, UniqueIdentifier, HashAlgorithm, ref CorrelationValue, ref Reject);
		}

		protected internal void DoBeforeVerifyMAC(string UniqueIdentifier, int HashAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (FOnBeforeVerifyMAC != null)
				FOnBeforeVerifyMAC(this, FConnectionId, UniqueIdentifier, HashAlgorithm, ref CorrelationValue, ref Reject);
		}
	}
}
