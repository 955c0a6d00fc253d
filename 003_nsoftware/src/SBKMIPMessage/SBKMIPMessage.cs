/*
 * Models KMIP request messages: a message container with protocol version, timestamp, attestation
 * types and a list of batch items, plus request batch items that write themselves into and read
 * themselves from TElKMIPNode trees. TElKMIPRequestBatchItem handles the header every batch item
 * shares: operation, unique batch item ID and message extension. Its BaseLoadFromNode returns the
 * index of the request payload child, so TElKMIPCreateRequest can parse its object type and
 * template attribute from there. Every parsing problem is passed to ParsingError together with
 * LiberalMode and the FLoadResult and FLoadErrorMessage fields by reference. Load methods call
 * Clear before reading, so one object can be reused for several loads.
 */
using System;

using SBUtils;
using SBBufferUtils;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;

namespace SBKMIPMessage
{
	/// <summary>
	/// Message container; its own SaveToNode and LoadFromNode throw when called on this class, so
	/// only the list, version and status bookkeeping work here.
	/// </summary>
	public class TElKMIPMessage: SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Set to 1 by the constructor and by Clear; it can also be written through the LoadResult
		/// property.
		/// </summary>
		protected internal int FLoadResult;

		protected internal string FLoadErrorMessage;

		/// <summary>
		/// Owned by the message: created as 0.0 in the constructor, cleared in place by Clear,
		/// freed in Destroy, and handed out by the ProtocolVersion getter for callers to edit.
		/// </summary>
		protected internal SBKMIPCommon.TElKMIPProtocolVersion FProtocolVersion;

		/// <summary>
		/// Only meaningful together with FIsSetTimeStamp; Clear resets both, the timestamp to
		/// EmptyDateTime.
		/// </summary>
		protected internal System.DateTime FTimeStamp;

		/// <summary>
		/// Holds attestation types as boxed ints; GetAttestationTypes unboxes with an int cast, so
		/// entries must go in through AddAttestationType, which adds them as int.
		/// </summary>
		protected internal SBLists.ArrayList FAttestationTypes;

		/// <summary>
		/// Batch items; BatchCount and IsSet read the count, and ClearBatchItems and Clear empty
		/// it.
		/// </summary>
		protected internal SBLists.ArrayList FBatchItems;

		protected internal bool FIsSetTimeStamp;


		/// <summary>
		/// Backs the AttestationTypes indexer by unboxing the entry at Index.
		/// </summary>
		protected internal int GetAttestationTypes(int Index)
		{
			int Result;

			Result = ((int)FAttestationTypes[Index]);

			return Result;
		}
		protected internal int GetAttestationTypeCount()
		{
			int Result;

			Result = FAttestationTypes.Count;

			return Result;
		}

		protected internal int GetBatchCount()
		{
			int Result;

			Result = FBatchItems.Count;

			return Result;
		}

		/// <summary>
		/// Starts with version 0.0, two empty lists, load result 1 and an empty error message;
		/// FTimeStamp keeps the default DateTime until Clear sets EmptyDateTime.
		/// </summary>
		public TElKMIPMessage() : base()
		{
			FProtocolVersion = new SBKMIPCommon.TElKMIPProtocolVersion(0, 0);
			FAttestationTypes = new SBLists.ArrayList();
			FBatchItems = new SBLists.ArrayList();
			FLoadResult = FLoadResult = 1;
			FLoadErrorMessage = FLoadErrorMessage = "";
		}

		/// <summary>
		/// Chains to the parameterless constructor so the version object exists before Major and
		/// Minor are written into it.
		/// </summary>
		public TElKMIPMessage(int ProtocolVersionMajor, int ProtocolVersionMinor) : this()
		{
			FProtocolVersion.Major = ProtocolVersionMajor;
			FProtocolVersion.Minor = ProtocolVersionMinor;
		}

		/// <summary>
		/// Empties the batch list before freeing it, then frees both lists and the version object.
		/// Each field goes through an object temporary because FreeAndNil takes a ref object
		/// parameter, and the result is cast back into the field.
		/// </summary>
		public override void Destroy()
		{

			if (FBatchItems.Count > 0)
			{
				this.ClearBatchItems();
			}
			object tmpRef = FBatchItems;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			FBatchItems = (SBLists.ArrayList)tmpRef;
			object tmpRef1 = FAttestationTypes;
			SBUtils.__Global.FreeAndNil(ref tmpRef1);
			FAttestationTypes = (SBLists.ArrayList)tmpRef1;
			object tmpRef2 = FProtocolVersion;
			SBUtils.__Global.FreeAndNil(ref tmpRef2);
			FProtocolVersion = (SBKMIPCommon.TElKMIPProtocolVersion)tmpRef2;
			base.Destroy();
		}

		/// <summary>
		/// Needs both a set protocol version and at least one batch item; with no batch items the
		/// result is false whatever the version, and attestation types and timestamp are not
		/// checked.
		/// </summary>
		public virtual bool IsSet()
		{
			bool Result;
			Result = FProtocolVersion.IsSet() && FBatchItems.Count > 0;
			return Result;
		}

		/// <summary>
		/// Returns every field to its starting values, but the version object is cleared in place
		/// rather than replaced, so a reference taken earlier from ProtocolVersion still points at
		/// this message's version.
		/// </summary>
		public virtual void Clear()
		{
			FAttestationTypes.Clear();
			if (FBatchItems.Count > 0)
			{
				this.ClearBatchItems();
			}
			FProtocolVersion.Clear();
			FTimeStamp = SBDateUtils.__Global.EmptyDateTime();
			FIsSetTimeStamp = false;
			FLoadResult = FLoadResult = 1;
			FLoadErrorMessage = FLoadErrorMessage = "";
		}

		public virtual void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			throw new SBKMIPConstants.EElKMIPError("Operation is not supported");
		}

		public virtual void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			throw new SBKMIPConstants.EElKMIPError("Operation is not supported");
		}

		public void RemoveAttestationType(int Index)
		{
			FAttestationTypes.RemoveAt(Index);
		}

		/// <summary>
		/// Returns the new entry's index as reported by the list's Add.
		/// </summary>
		public int AddAttestationType(int AttestationType)
		{
			int Result;
			Result = FAttestationTypes.Add((int)AttestationType);
			return Result;
		}

		public void ClearAttestationTypes()
		{
			FAttestationTypes.Clear();
		}

		public void ClearBatchItems()
		{
			FBatchItems.Clear();
		}

		public SBKMIPCommon.TElKMIPProtocolVersion ProtocolVersion
		{
			get { return FProtocolVersion; }
		}

		/// <summary>
		/// IndexerName gives the read-only indexer the name AttestationTypes in metadata; the list
		/// is changed only through AddAttestationType, RemoveAttestationType and
		/// ClearAttestationTypes.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AttestationTypes")]
		public int this[int Index]
		{
			get { return this.GetAttestationTypes(Index); }
		}

		public int AttestationTypeCount
		{
			get { return this.GetAttestationTypeCount(); }
		}

		public int BatchCount
		{
			get { return this.GetBatchCount(); }
		}

		/// <summary>
		/// Writable here, unlike LoadResult on the batch item class.
		/// </summary>
		public int LoadResult
		{
			get { return FLoadResult; }
			set { FLoadResult = value; }
		}

		public string LoadErrorMessage
		{
			get { return FLoadErrorMessage; }
		}

		public bool IsSetTimeStamp
		{
			get { return FIsSetTimeStamp; }
		}
	}
}

namespace SBKMIPOperations
{
	/// <summary>
	/// Create request batch item: passes operation code 1 to the base and adds an object type plus
	/// a template attribute that must hold a cryptographic algorithm and a usage mask before it can
	/// be saved.
	/// </summary>
	public class TElKMIPCreateRequest: TElKMIPRequestBatchItem
	{
		/// <summary>
		/// 0 means unset; SetObjectType accepts only 1 through 9.
		/// </summary>
		protected internal int FObjectType;

		/// <summary>
		/// Owned: created in the constructor, emptied in place by Clear, filled by Assign and
		/// LoadFromNode, freed in Destroy.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;


		/// <summary>
		/// Values outside 1..9, for example 0 or 10, throw and leave FObjectType unchanged.
		/// </summary>
		protected internal void SetObjectType(int Value)
		{
			{
				int stateSwitch = (int)(Value);
				if ((stateSwitch >= 1) && (stateSwitch <= 9))
				{
					FObjectType = Value;
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Unknown Object Type");
				}
			}
		}


		/// <summary>
		/// The base Clear resets ID, extension and load status; this override also returns the type
		/// to 0 and empties the template without replacing it.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FTemplateAttribute.Clear();
		}

		/// <summary>
		/// Operation code 1 goes to the base constructor, which runs UniqueID through CloneArray.
		/// </summary>
		public TElKMIPCreateRequest(byte[] UniqueID = null) : base(1, UniqueID)
		{
			FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			FObjectType = 0;
		}

		/// <summary>
		/// The type is set first so that an invalid type throws before any attribute is added;
		/// afterwards the template holds one algorithm and one usage-mask attribute, enough for
		/// IsSet.
		/// </summary>
		public TElKMIPCreateRequest(int ObjectType, int CryptographicAlgorithm, int CryptographicUsageMask, byte[] UniqueID = null) : this(UniqueID)
		{
			this.SetObjectType(ObjectType);
			FTemplateAttribute.AddCryptographicAlgorithm(CryptographicAlgorithm);
			FTemplateAttribute.AddCryptographicUsageMask(CryptographicUsageMask);
		}

		public override void Destroy()
		{
			object tmpRef = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref tmpRef);
			FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)tmpRef;
			base.Destroy();
		}

		/// <summary>
		/// True only when the type is non-zero and a type test on every template entry finds at
		/// least one algorithm attribute and at least one usage-mask attribute. Example: a template
		/// holding only an algorithm attribute gives false, and an empty template gives false
		/// because the loop body never runs.
		/// </summary>
		public override bool IsSet()
		{
			bool Result;
			bool FoundCryptographicAlgorithm;
			bool FoundCryptographicUsageMask;
			int I;
			Result = base.IsSet() && (FObjectType > 0);
			if (Result)
			{
				FoundCryptographicAlgorithm = false;
				FoundCryptographicUsageMask = false;
				// The do-while guarded by I <= _to_1 visits indexes 0..Count-1 and is skipped when
				// Count is 0.
				var _to_1 = FTemplateAttribute.Count - 1;
				I = 0;
				if (I <= _to_1)
				{
					do
					{
						if (FTemplateAttribute[I] is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
						{
							FoundCryptographicAlgorithm = true;
						}
						if (FTemplateAttribute[I] is SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute)
						{
							FoundCryptographicUsageMask = true;
						}
						I++;
					} while (I <= _to_1);
				}
				Result = FoundCryptographicAlgorithm && FoundCryptographicUsageMask;
			}
			return Result;
		}

		/// <summary>
		/// Refuses an incomplete item, then lets the base retag ANode and write operation, ID and
		/// extension before the payload structure is appended after them.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int RequestPayloadNode;
			if (!this.IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			// AddChildNode returns the new child's index, which is kept to reach the payload node.
			RequestPayloadNode = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[RequestPayloadNode].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_ENUMERATION, FObjectType, null));
			if (FTemplateAttribute.IsSet())
			{
				// The index returned by AddChildNode(null) selects the new payload child that the
				// template attribute writes itself into.
				FTemplateAttribute.SaveToNode(ANode[RequestPayloadNode][ANode[RequestPayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
			}
		}

		/// <summary>
		/// Clears, parses the shared header with BaseLoadFromNode, then walks the payload children.
		/// Problems go to ParsingError with code 2 for unknown fields, 3 for duplicates, 4 for an
		/// unknown object type and 5 for invalid parts; when a field appears twice, the later value
		/// overwrites the earlier one.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int I;
			int RequestPayloadNode;
			bool ObjectTypeFound;
			bool TemplateAttributeFound;

			ObjectTypeFound = false;
			TemplateAttributeFound = false;
			// Checked here as well as in BaseLoadFromNode so that Clear runs only for a batch item
			// node.
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				RequestPayloadNode = this.BaseLoadFromNode(ANode, LiberalMode);
				// -1 means BaseLoadFromNode found no request payload child.
				if (RequestPayloadNode > -1)
				{
					SBKMIPEncodingCommon.TElKMIPNode RequestPayload = ANode[RequestPayloadNode];
					var _to_2 = RequestPayload.ChildNodesCount - 1;
					I = 0;
					if (I <= _to_2)
					{
						do
						{
							if (SBBufferUtils.__Global.CompareContent(RequestPayload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
							{
								if (ObjectTypeFound)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									ObjectTypeFound = true;
								}
								// Stored before the range check, so an out-of-range value, once
								// reported, still stays in FObjectType.
								FObjectType = RequestPayload[I].ValueAsInteger;
								{
									int stateSwitch = (int)(FObjectType);
									if ((stateSwitch >= 1) && (stateSwitch <= 9))
									{
									}
									else
									{
										SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									}
								}
							}
							else if (SBBufferUtils.__Global.CompareContent(RequestPayload[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
							{
								if (TemplateAttributeFound)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									TemplateAttributeFound = true;
								}
								// An exception from the template loader becomes a ParsingError
								// call with code 5 instead of leaving this method.
								try
								{
									FTemplateAttribute.LoadFromNode(RequestPayload[I]);
								}
								catch (System.Exception)
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							I++;
						} while (I <= _to_2);
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Same completeness test SaveToNode uses, so a missing type, algorithm or usage
				// mask is reported even when every field parsed.
				if (!this.IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Base Assign calls the virtual Clear, which here also empties the template, before
		/// operation, ID and extension are copied; the type and template attribute are then copied
		/// from Source.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPCreateRequest))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FObjectType = ((TElKMIPCreateRequest)Source).ObjectType;
			FTemplateAttribute.Assign(((TElKMIPCreateRequest)Source).TemplateAttribute);
		}

		public int ObjectType
		{
			get { return FObjectType; }
			set { this.SetObjectType(value); }
		}

		public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
		{
			get { return FTemplateAttribute; }
		}
	}
}

namespace SBKMIPOperations
{
	/// <summary>
	/// Shared part of a request batch item: a fixed operation code, an optional unique batch item
	/// ID, an optional owned message extension and the load status fields.
	/// </summary>
	public class TElKMIPRequestBatchItem: SBBaseClasses.TSBDisposableBase
	{
		protected internal int FLoadResult;

		protected internal string FLoadErrorMessage;

		/// <summary>
		/// Set by the constructor and Assign; BaseLoadFromNode only compares the parsed operation
		/// against it and never stores it.
		/// </summary>
		protected internal int FOperation;

		/// <summary>
		/// SaveToNode writes the ID only when this is non-null and non-empty; Clear sets it to an
		/// empty array.
		/// </summary>
		protected internal byte[] FUniqueID;

		/// <summary>
		/// Null when there is no extension; SetMessageExtension always stores a new object, never
		/// the caller's.
		/// </summary>
		protected internal TElKMIPMessageExtension FMessageExtension;


		/// <summary>
		/// Scans the batch item's children for operation, unique ID, extension and request payload,
		/// and returns the payload's child index or -1. The payload itself is not parsed; callers
		/// read it at the returned index.
		/// </summary>
		protected internal int BaseLoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int Result;
			int I;
			int OperationValue;
			bool OperationFound;
			bool UniqueBatchItemIDFound;
			bool MessageExtensionFound;
			bool RequestPayloadFound;

			int RequestPayloadNode = -1;
			OperationFound = false;
			UniqueBatchItemIDFound = false;
			MessageExtensionFound = false;
			RequestPayloadFound = false;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// -1 marks "no operation seen": a missing operation is reported as an invalid item
				// and, unless FOperation is also -1, as a wrong operation too.
				OperationValue = -1;
				var _to_3 = ANode.ChildNodesCount - 1;
				I = 0;
				if (I <= _to_3)
				{
					do
					{
						if (SBBufferUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION))
						{
							if (OperationFound)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								OperationFound = true;
							}
							OperationValue = ANode[I].ValueAsInteger;
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID))
						{
							if (UniqueBatchItemIDFound)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UniqueBatchItemIDFound = true;
							}
							FUniqueID = ANode[I].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION))
						{
							if (MessageExtensionFound)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								MessageExtensionFound = true;
							}
							// Each extension node gets a new object loaded from it; a load
							// exception is turned into a ParsingError call with code 5.
							FMessageExtension = new TElKMIPMessageExtension("");
							try
							{
								FMessageExtension.LoadFromNode(ANode[I]);
							}
							catch (System.Exception)
							{
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Message Extension", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD))
						{
							if (RequestPayloadFound)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								RequestPayloadFound = true;
							}
							// Only the index is kept, so if the payload appears twice the later
							// index is returned.
							RequestPayloadNode = I;
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						I++;
					} while (I <= _to_3);
				}
				if (OperationValue == -1)
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Example: a create request has FOperation 1, so a batch item node carrying
				// operation 3 is reported here as the wrong operation.
				if (OperationValue != FOperation)
				{
					SBKMIPCommon.__Global.ParsingError(5, "Wrong Operation", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			Result = RequestPayloadNode;
			return Result;
		}

		protected internal void SetUniqueID(byte[] Value)
		{
			FUniqueID = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Frees the current extension, then for a non-null Value builds a new object and copies
		/// Value into it with Assign; passing null simply removes the extension.
		/// </summary>
		protected internal void SetMessageExtension(TElKMIPMessageExtension Value)
		{

			if (FMessageExtension != null)
			{
				object tmpRef = FMessageExtension;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				FMessageExtension = (TElKMIPMessageExtension)tmpRef;
			}
			if (Value != null)
			{
				FMessageExtension = new TElKMIPMessageExtension("");
				FMessageExtension.Assign(Value);
			}
		}

		/// <summary>
		/// Resets ID, extension and load status but leaves FOperation as constructed; it is virtual
		/// so that load methods and Assign also clear subclass fields.
		/// </summary>
		protected internal virtual void Clear()
		{

			FUniqueID = SBUtils.__Global.EmptyArray();
			if (FMessageExtension != null)
			{
				object tmpRef = FMessageExtension;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				FMessageExtension = (TElKMIPMessageExtension)tmpRef;
			}
			FLoadResult = FLoadResult = 1;
			FLoadErrorMessage = FLoadErrorMessage = "";
		}

		/// <summary>
		/// No extension until one is set or loaded; load result starts at 1 and the error message
		/// empty.
		/// </summary>
		public TElKMIPRequestBatchItem(int Operation, byte[] UniqueID = null)
		{
			FOperation = Operation;
			FUniqueID = SBBufferUtils.__Global.CloneArray(UniqueID);
			FMessageExtension = null;
			FLoadResult = FLoadResult = 1;
			FLoadErrorMessage = FLoadErrorMessage = "";
		}

		public override void Destroy()
		{
			if (FMessageExtension != null)
			{
				object tmpRef = FMessageExtension;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				FMessageExtension = (TElKMIPMessageExtension)tmpRef;
			}
			base.Destroy();
		}

		/// <summary>
		/// Base items always count as set; overrides add their own requirements.
		/// </summary>
		public virtual bool IsSet()
		{
			bool Result;
			Result = true;
			return Result;
		}

		/// <summary>
		/// Retags ANode as a batch item structure and appends operation (always), the ID (only when
		/// non-empty) and the extension (only when present); subclasses call this before appending
		/// their payload.
		/// </summary>
		public virtual void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!this.IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM;
			ANode.TagType = SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_ENUMERATION, FOperation, null));
			if ((FUniqueID != null ? ((System.Array)FUniqueID).Length : 0) > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING, FUniqueID));
			}
			if (FMessageExtension != null)
			{
				// AddChildNode(null) returns the index of the new child that the extension writes
				// itself into.
				FMessageExtension.SaveToNode(ANode[ANode.AddChildNode(null)]);
			}
		}

		/// <summary>
		/// Reads only the header; the payload index returned by BaseLoadFromNode is discarded here.
		/// </summary>
		public virtual void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				this.Clear();
				this.BaseLoadFromNode(ANode, LiberalMode);
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Clears through the virtual Clear first, then copies the operation, ID and extension;
		/// SetMessageExtension copies the extension into a new object.
		/// </summary>
		public virtual void Assign(TElKMIPRequestBatchItem Source)
		{
			this.Clear();
			FOperation = Source.Operation;
			this.SetUniqueID(Source.UniqueID);
			this.SetMessageExtension(Source.MessageExtension);
		}

		/// <summary>
		/// Read-only; changed only by the constructor and Assign.
		/// </summary>
		public int Operation
		{
			get { return FOperation; }
		}

		public byte[] UniqueID
		{
			get { return FUniqueID; }
			set { this.SetUniqueID(value); }
		}

		public TElKMIPMessageExtension MessageExtension
		{
			get { return FMessageExtension; }
			set { this.SetMessageExtension(value); }
		}

		public int LoadResult
		{
			get { return FLoadResult; }
		}

		public string LoadErrorMessage
		{
			get { return FLoadErrorMessage; }
		}
	}
}
