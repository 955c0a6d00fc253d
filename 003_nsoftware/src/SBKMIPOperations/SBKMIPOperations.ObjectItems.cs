using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

// Written from their callers (the batch item factory, the servers' Do*/completion methods, the client engine): the
// Register, Get, Get Attributes, Add/Modify/Delete Attribute, Activate, Locate and Destroy request/response items of the KMIP specification, absent from the first commit,
// in the style of the first-commit Create request and Register response (fields checked by IsSet, parse problems
// reported through ParsingError, failed replies without payload).
namespace SBKMIPOperations
{
	/// <summary>Register: Object Type, Template-Attribute and the managed object itself.</summary>
	public class TElKMIPRegisterRequest : TElKMIPRequestBatchItem
	{
		protected internal int FObjectType;
		protected internal TElKMIPTemplateAttribute FTemplateAttribute;
		protected internal TElKMIPObject FRegisteredObject;

		public TElKMIPRegisterRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koRegister, UniqueID)
		{
			FTemplateAttribute = new TElKMIPTemplateAttribute();
		}

		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FTemplateAttribute.Clear();
			FRegisteredObject = null;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FObjectType >= 1 && FObjectType <= 9 && FRegisteredObject != null && FRegisteredObject.IsSet();
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			int P = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OBJECT_TYPE, SB_KMIP_TYPE_ENUMERATION, FObjectType, null));
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(ANode[P][ANode[P].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
			FRegisteredObject.SaveToNode(ANode[P][ANode[P].AddChildNode(null)]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P > -1)
			{
				TElKMIPNode Payload = ANode[P];
				TElKMIPObjectFactory Factory = new TElKMIPObjectFactory();
				for (int i = 0; i < Payload.ChildNodesCount; i++)
				{
					if (CompareContent(Payload[i].TagName, SB_KMIP_TAG_OBJECT_TYPE))
						FObjectType = Payload[i].ValueAsInteger;
					else if (CompareContent(Payload[i].TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
					{
						try { FTemplateAttribute.LoadFromNode(Payload[i]); }
						catch (Exception) { SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage); }
					}
					else
					{
						try
						{
							FRegisteredObject = Factory.CreateInstance(Payload[i].TagName);
							FRegisteredObject.LoadFromNode(Payload[i]);
						}
						catch (Exception)
						{
							SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
			}
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPRegisterRequest))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPRegisterRequest S = (TElKMIPRegisterRequest)Source;
			FObjectType = S.FObjectType;
			FTemplateAttribute.Assign(S.FTemplateAttribute);
			FRegisteredObject = CopyObject(S.FRegisteredObject);
		}

		/// <summary>A copy of a managed object (the way the server copies the object it returns).</summary>
		internal static TElKMIPObject CopyObject(TElKMIPObject Source)
		{
			if (Source == null)
				return null;
			TElKMIPObject Result = new TElKMIPObjectFactory().CreateInstance(Source);
			Result.Assign(Source);
			return Result;
		}

		public int ObjectType
		{
			get { return FObjectType; }
			set { FObjectType = value; }
		}

		public TElKMIPTemplateAttribute TemplateAttribute
		{
			get { return FTemplateAttribute; }
		}

		public TElKMIPObject RegisteredObject
		{
			get { return FRegisteredObject; }
			set { FRegisteredObject = value; }
		}
	}

	/// <summary>Requests that carry one Unique Identifier in their payload (Get, Destroy).</summary>
	public class TElKMIPUniqueIdentifierRequest : TElKMIPRequestBatchItem
	{
		protected internal string FUniqueIdentifier;

		public TElKMIPUniqueIdentifierRequest(int Operation, string UniqueIdentifier, byte[] UniqueID) : base(Operation, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
		}

		protected internal virtual void SavePayload(TElKMIPNode APayload)
		{
			if (FUniqueIdentifier != "")
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
		}

		protected internal virtual bool LoadPayloadField(TElKMIPNode AField)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
				return false;
			FUniqueIdentifier = AField.ValueAsString;
			return true;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			SavePayload(ANode[ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD))]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P > -1)
				for (int i = 0; i < ANode[P].ChildNodesCount; i++)
					if (!LoadPayloadField(ANode[P][i]))
						SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPUniqueIdentifierRequest) || Source.Operation != FOperation)
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPUniqueIdentifierRequest)Source).FUniqueIdentifier;
		}

		/// <summary>Empty: the server uses the ID Placeholder.</summary>
		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}
	}

	/// <summary>Get: Unique Identifier and an optional Key Format Type.</summary>
	public class TElKMIPGetRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal int FKeyFormatType;

		public TElKMIPGetRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koGet, UniqueIdentifier, UniqueID)
		{
		}

		protected internal override void Clear()
		{
			base.Clear();
			FKeyFormatType = 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FKeyFormatType > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_FORMAT_TYPE, SB_KMIP_TYPE_ENUMERATION, FKeyFormatType, null));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_KEY_FORMAT_TYPE))
				return base.LoadPayloadField(AField);
			FKeyFormatType = AField.ValueAsInteger;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FKeyFormatType = ((TElKMIPGetRequest)Source).FKeyFormatType;
		}

		public int KeyFormatType
		{
			get { return FKeyFormatType; }
			set { FKeyFormatType = value; }
		}

		/// <summary>Read by the built-in server's dump only; not carried in the payload here (0).</summary>
		public int KeyCompressionType { get; set; }
	}

	public class TElKMIPDestroyRequest : TElKMIPUniqueIdentifierRequest
	{
		public TElKMIPDestroyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koDestroy, UniqueIdentifier, UniqueID)
		{
		}
	}

	/// <summary>Locate: Maximum Items, Offset Items, Storage Status Mask, Object Group Member and the attributes the objects must match.</summary>
	public class TElKMIPLocateRequest : TElKMIPRequestBatchItem
	{
		protected internal int FMaximumItems;
		protected internal int FOffsetItems;
		protected internal int FStorageStatusMask;
		protected internal int FObjectGroupMember;
		protected internal TElKMIPAttributesList FAttributes;

		public TElKMIPLocateRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koLocate, UniqueID)
		{
			FAttributes = new TElKMIPAttributesList();
		}

		protected internal override void Clear()
		{
			base.Clear();
			FMaximumItems = 0;
			FOffsetItems = 0;
			FStorageStatusMask = 0;
			FObjectGroupMember = 0;
			FAttributes.Clear();
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			base.SaveToNode(ANode);
			int P = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FMaximumItems > 0)
				ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MAXIMUM_ITEMS, SB_KMIP_TYPE_INTEGER, FMaximumItems, null));
			if (FOffsetItems > 0)
				ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OFFSET_ITEMS, SB_KMIP_TYPE_INTEGER, FOffsetItems, null));
			if (FStorageStatusMask > 0)
				ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_STORAGE_STATUS_MASK, SB_KMIP_TYPE_INTEGER, FStorageStatusMask, null));
			if (FObjectGroupMember > 0)
				ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OBJECT_GROUP_MEMBER, SB_KMIP_TYPE_ENUMERATION, FObjectGroupMember, null));
			FAttributes.SaveToParentNode(ANode[P]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P < 0)
				return;
			TElKMIPAttributeFactory Factory = new TElKMIPAttributeFactory();
			for (int i = 0; i < ANode[P].ChildNodesCount; i++)
			{
				TElKMIPNode Field = ANode[P][i];
				if (CompareContent(Field.TagName, SB_KMIP_TAG_MAXIMUM_ITEMS))
					FMaximumItems = Field.ValueAsInteger;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_OFFSET_ITEMS))
					FOffsetItems = Field.ValueAsInteger;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_STORAGE_STATUS_MASK))
					FStorageStatusMask = Field.ValueAsInteger;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_OBJECT_GROUP_MEMBER))
					FObjectGroupMember = Field.ValueAsInteger;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_ATTRIBUTE))
				{
					try
					{
						TElKMIPAttribute Attribute = Factory.CreateInstance(Field);
						Attribute.LoadFromNode(Field);
						FAttributes.Add(Attribute);
					}
					catch (Exception)
					{
						SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPLocateRequest))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FMaximumItems = ((TElKMIPLocateRequest)Source).FMaximumItems;
			FOffsetItems = ((TElKMIPLocateRequest)Source).FOffsetItems;
			FStorageStatusMask = ((TElKMIPLocateRequest)Source).FStorageStatusMask;
			FObjectGroupMember = ((TElKMIPLocateRequest)Source).FObjectGroupMember;
			FAttributes.Assign(((TElKMIPLocateRequest)Source).FAttributes);
		}

		public int MaximumItems
		{
			get { return FMaximumItems; }
			set { FMaximumItems = value; }
		}

		public int OffsetItems
		{
			get { return FOffsetItems; }
			set { FOffsetItems = value; }
		}

		public int StorageStatusMask
		{
			get { return FStorageStatusMask; }
			set { FStorageStatusMask = value; }
		}

		public int ObjectGroupMember
		{
			get { return FObjectGroupMember; }
			set { FObjectGroupMember = value; }
		}

		public TElKMIPAttributesList Attributes
		{
			get { return FAttributes; }
		}
	}

	/// <summary>Locate response: Located Items (KMIP 1.3+) and the Unique Identifiers found.</summary>
	public class TElKMIPLocateResponse : TElKMIPResponseBatchItem
	{
		protected internal int FLocatedItems;
		protected internal System.Collections.Generic.List<string> FUniqueIdentifiers = new System.Collections.Generic.List<string>();

		public TElKMIPLocateResponse(int ResultStatus, byte[] UniqueID = null) : base(TSBKMIPOperation.koLocate, ResultStatus, UniqueID)
		{
		}

		protected internal override void Clear()
		{
			base.Clear();
			FLocatedItems = 0;
			FUniqueIdentifiers.Clear();
		}

		public int AddUniqueIdentifier(string UniqueIdentifier)
		{
			FUniqueIdentifiers.Add(UniqueIdentifier);
			return FUniqueIdentifiers.Count - 1;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			base.SaveToNode(ANode);
			if (FResultStatus == TSBKMIPResultStatus.rsOperationFailed)
				return;
			int P = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
			if (FLocatedItems > 0)
				ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LOCATED_ITEMS, SB_KMIP_TYPE_INTEGER, FLocatedItems, null));
			foreach (string Id in FUniqueIdentifiers)
				ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, Id));
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P < 0)
				return;
			for (int i = 0; i < ANode[P].ChildNodesCount; i++)
			{
				TElKMIPNode Field = ANode[P][i];
				if (CompareContent(Field.TagName, SB_KMIP_TAG_LOCATED_ITEMS))
					FLocatedItems = Field.ValueAsInteger;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					FUniqueIdentifiers.Add(Field.ValueAsString);
				else
					SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPLocateResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FLocatedItems = ((TElKMIPLocateResponse)Source).FLocatedItems;
			FUniqueIdentifiers.Clear();
			FUniqueIdentifiers.AddRange(((TElKMIPLocateResponse)Source).FUniqueIdentifiers);
		}

		public int LocatedItems
		{
			get { return FLocatedItems; }
			set { FLocatedItems = value; }
		}

		public int UniqueIdentifiersCount
		{
			get { return FUniqueIdentifiers.Count; }
		}

		[System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
		public string this[int Index]
		{
			get { return FUniqueIdentifiers[Index]; }
		}
	}

	/// <summary>Get response: Object Type, Unique Identifier and the returned managed object.</summary>
	public class TElKMIPGetResponse : TElKMIPResponseBatchItem
	{
		protected internal int FObjectType;
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPObject FReturnedObject;

		public TElKMIPGetResponse(int ResultStatus, byte[] UniqueID = null) : base(TSBKMIPOperation.koGet, ResultStatus, UniqueID)
		{
			FUniqueIdentifier = "";
		}

		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FUniqueIdentifier = "";
			FReturnedObject = null;
		}

		public override bool IsSet()
		{
			return base.IsSet() && ((FResultStatus == TSBKMIPResultStatus.rsOperationFailed) ||
				(FObjectType > 0 && FUniqueIdentifier != "" && FReturnedObject != null && FReturnedObject.IsSet()));
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus == TSBKMIPResultStatus.rsOperationFailed)
				return;
			int P = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OBJECT_TYPE, SB_KMIP_TYPE_ENUMERATION, FObjectType, null));
			ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			FReturnedObject.SaveToNode(ANode[P][ANode[P].AddChildNode(null)]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P > -1)
			{
				TElKMIPObjectFactory Factory = new TElKMIPObjectFactory();
				for (int i = 0; i < ANode[P].ChildNodesCount; i++)
				{
					TElKMIPNode Field = ANode[P][i];
					if (CompareContent(Field.TagName, SB_KMIP_TAG_OBJECT_TYPE))
						FObjectType = Field.ValueAsInteger;
					else if (CompareContent(Field.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						FUniqueIdentifier = Field.ValueAsString;
					else
					{
						try
						{
							FReturnedObject = Factory.CreateInstance(Field.TagName);
							FReturnedObject.LoadFromNode(Field);
						}
						catch (Exception)
						{
							SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
			}
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPGetResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPGetResponse S = (TElKMIPGetResponse)Source;
			FObjectType = S.FObjectType;
			FUniqueIdentifier = S.FUniqueIdentifier;
			FReturnedObject = TElKMIPRegisterRequest.CopyObject(S.FReturnedObject);
		}

		public int ObjectType
		{
			get { return FObjectType; }
			set { FObjectType = value; }
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		public TElKMIPObject ReturnedObject
		{
			get { return FReturnedObject; }
			set { FReturnedObject = value; }
		}
	}

	/// <summary>Get Attributes: Unique Identifier and the names of the attributes asked for (none: all).</summary>
	public class TElKMIPGetAttributesRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal System.Collections.Generic.List<string> FAttributeNames = new System.Collections.Generic.List<string>();

		public TElKMIPGetAttributesRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koGetAttributes, UniqueIdentifier, UniqueID)
		{
		}

		protected internal override void Clear()
		{
			base.Clear();
			FAttributeNames.Clear();
		}

		public int AddAttributeName(string Name)
		{
			FAttributeNames.Add(Name);
			return FAttributeNames.Count - 1;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			foreach (string Name in FAttributeNames)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_NAME, SB_KMIP_TYPE_TEXT_STRING, Name));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
				return base.LoadPayloadField(AField);
			FAttributeNames.Add(AField.ValueAsString);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FAttributeNames.Clear();
			FAttributeNames.AddRange(((TElKMIPGetAttributesRequest)Source).FAttributeNames);
		}

		public int AttributeNamesCount
		{
			get { return FAttributeNames.Count; }
		}

		[System.Runtime.CompilerServices.IndexerName("AttributeNames")]
		public string this[int Index]
		{
			get { return FAttributeNames[Index]; }
		}
	}

	/// <summary>Get Attributes response: Unique Identifier and the attributes found.</summary>
	public class TElKMIPGetAttributesResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPAttributesList FAttributes = new TElKMIPAttributesList();

		public TElKMIPGetAttributesResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koGetAttributes, ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FAttributes.Clear();
		}

		public override bool IsSet()
		{
			return base.IsSet() && (FResultStatus == TSBKMIPResultStatus.rsOperationFailed || FUniqueIdentifier != "");
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus == TSBKMIPResultStatus.rsOperationFailed)
				return;
			int P = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			FAttributes.SaveToParentNode(ANode[P]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P < 0)
				return;
			TElKMIPAttributeFactory Factory = new TElKMIPAttributeFactory();
			for (int i = 0; i < ANode[P].ChildNodesCount; i++)
			{
				TElKMIPNode Field = ANode[P][i];
				if (CompareContent(Field.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					FUniqueIdentifier = Field.ValueAsString;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_ATTRIBUTE))
				{
					try
					{
						TElKMIPAttribute Attribute = Factory.CreateInstance(Field);
						Attribute.LoadFromNode(Field);
						FAttributes.Add(Attribute);
					}
					catch (Exception)
					{
						SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				else
					SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPGetAttributesResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPGetAttributesResponse)Source).FUniqueIdentifier;
			FAttributes.Assign(((TElKMIPGetAttributesResponse)Source).FAttributes);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		public TElKMIPAttributesList Attributes
		{
			get { return FAttributes; }
		}
	}

	/// <summary>Activate: the Unique Identifier only.</summary>
	public class TElKMIPActivateRequest : TElKMIPUniqueIdentifierRequest
	{
		public TElKMIPActivateRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koActivate, UniqueIdentifier, UniqueID)
		{
		}
	}

	/// <summary>Requests carrying a Unique Identifier and one Attribute (Add Attribute, Modify Attribute).</summary>
	public class TElKMIPAttributeRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal TElKMIPAttribute FAttribute;

		public TElKMIPAttributeRequest(int Operation, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID) : base(Operation, UniqueIdentifier, UniqueID)
		{
			FAttribute = TElKMIPAttributeResponse.CopyAttribute(Attribute);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FAttribute = null;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FAttribute != null;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			FAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], true);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_ATTRIBUTE))
				return base.LoadPayloadField(AField);
			FAttribute = TElKMIPAttributeResponse.LoadAttribute(AField);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FAttribute = TElKMIPAttributeResponse.CopyAttribute(((TElKMIPAttributeRequest)Source).FAttribute);
		}

		public TElKMIPAttribute Attribute
		{
			get { return FAttribute; }
			set { FAttribute = TElKMIPAttributeResponse.CopyAttribute(value); }
		}
	}

	public class TElKMIPAddAttributeRequest : TElKMIPAttributeRequest
	{
		public TElKMIPAddAttributeRequest(string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : base(TSBKMIPOperation.koAddAttribute, UniqueIdentifier, Attribute, UniqueID)
		{
		}
	}

	public class TElKMIPModifyAttributeRequest : TElKMIPAttributeRequest
	{
		public TElKMIPModifyAttributeRequest(string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : base(TSBKMIPOperation.koModifyAttribute, UniqueIdentifier, Attribute, UniqueID)
		{
		}
	}

	/// <summary>Delete Attribute: Unique Identifier, Attribute Name and an optional Attribute Index.</summary>
	public class TElKMIPDeleteAttributeRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal string FAttributeName;
		protected internal int FAttributeIndex;

		public TElKMIPDeleteAttributeRequest(string UniqueIdentifier = "", string AttributeName = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koDeleteAttribute, UniqueIdentifier, UniqueID)
		{
			FAttributeName = AttributeName;
		}

		protected internal override void Clear()
		{
			base.Clear();
			FAttributeName = "";
			FAttributeIndex = 0;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FAttributeName != "";
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_NAME, SB_KMIP_TYPE_TEXT_STRING, FAttributeName));
			if (FAttributeIndex > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_INDEX, SB_KMIP_TYPE_INTEGER, FAttributeIndex, null));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
				FAttributeName = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_ATTRIBUTE_INDEX))
				FAttributeIndex = AField.ValueAsInteger;
			else
				return base.LoadPayloadField(AField);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FAttributeName = ((TElKMIPDeleteAttributeRequest)Source).FAttributeName;
			FAttributeIndex = ((TElKMIPDeleteAttributeRequest)Source).FAttributeIndex;
		}

		public string AttributeName
		{
			get { return FAttributeName; }
			set { FAttributeName = value; }
		}

		public int AttributeIndex
		{
			get { return FAttributeIndex; }
			set { FAttributeIndex = value; }
		}

		/// <summary>Whether an Attribute Index is given (an index of 0 is not written, as SavePayload does).</summary>
		public bool IsSetAttributeIndex { get { return FAttributeIndex > 0; } }
	}

	/// <summary>Responses carrying a Unique Identifier and, except Activate's, the Attribute concerned.</summary>
	public class TElKMIPAttributeResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPAttribute FAttribute;

		public TElKMIPAttributeResponse(int Operation, int ResultStatus, string UniqueIdentifier, TElKMIPAttribute Attribute, byte[] UniqueID) : base(Operation, ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FAttribute = CopyAttribute(Attribute);
		}

		internal static TElKMIPAttribute CopyAttribute(TElKMIPAttribute Source)
		{
			if (Source == null)
				return null;
			TElKMIPAttribute Result = new TElKMIPAttributeFactory().CreateInstance(Source);
			Result.Assign(Source);
			return Result;
		}

		internal static TElKMIPAttribute LoadAttribute(TElKMIPNode ANode)
		{
			TElKMIPAttribute Result = new TElKMIPAttributeFactory().CreateInstance(ANode);
			Result.LoadFromNode(ANode);
			return Result;
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FAttribute = null;
		}

		public override bool IsSet()
		{
			return base.IsSet() && (FResultStatus == TSBKMIPResultStatus.rsOperationFailed || FUniqueIdentifier != "");
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus == TSBKMIPResultStatus.rsOperationFailed)
				return;
			int P = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD));
			ANode[P].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			if (FAttribute != null)
				FAttribute.SaveToNode(ANode[P][ANode[P].AddChildNode(null)], true);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P < 0)
				return;
			for (int i = 0; i < ANode[P].ChildNodesCount; i++)
			{
				TElKMIPNode Field = ANode[P][i];
				if (CompareContent(Field.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
					FUniqueIdentifier = Field.ValueAsString;
				else if (CompareContent(Field.TagName, SB_KMIP_TAG_ATTRIBUTE))
				{
					try { FAttribute = LoadAttribute(Field); }
					catch (Exception) { SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage); }
				}
				else
					SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPAttributeResponse))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPAttributeResponse)Source).FUniqueIdentifier;
			FAttribute = CopyAttribute(((TElKMIPAttributeResponse)Source).FAttribute);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		public TElKMIPAttribute Attribute
		{
			get { return FAttribute; }
			set { FAttribute = CopyAttribute(value); }
		}
	}

	public class TElKMIPActivateResponse : TElKMIPAttributeResponse
	{
		public TElKMIPActivateResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koActivate, ResultStatus, UniqueIdentifier, null, UniqueID)
		{
		}
	}

	public class TElKMIPAddAttributeResponse : TElKMIPAttributeResponse
	{
		public TElKMIPAddAttributeResponse(int ResultStatus, string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : base(TSBKMIPOperation.koAddAttribute, ResultStatus, UniqueIdentifier, Attribute, UniqueID)
		{
		}
	}

	public class TElKMIPModifyAttributeResponse : TElKMIPAttributeResponse
	{
		public TElKMIPModifyAttributeResponse(int ResultStatus, string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : base(TSBKMIPOperation.koModifyAttribute, ResultStatus, UniqueIdentifier, Attribute, UniqueID)
		{
		}
	}

	public class TElKMIPDeleteAttributeResponse : TElKMIPAttributeResponse
	{
		public TElKMIPDeleteAttributeResponse(int ResultStatus, string UniqueIdentifier = "", TElKMIPAttribute Attribute = null, byte[] UniqueID = null) : base(TSBKMIPOperation.koDeleteAttribute, ResultStatus, UniqueIdentifier, Attribute, UniqueID)
		{
		}
	}
}
