/*
 * Models a KMIP response message and converts it to and from a tree of TElKMIPNode objects.
 * SaveToNode writes a response header node (protocol version, time stamp, an optional nonce,
 * attestation types and a batch count), followed by one sibling node per batch item that is set.
 * LoadFromNode walks that same layout and refills the inherited protocol version, attestation
 * types and batch item list, plus this class's nonce and time stamp. Parse problems go through
 * ParsingError with LiberalMode and the FLoadResult/FLoadErrorMessage fields. Batch items are
 * created through AddBatchItem, so each item's concrete type comes from its operation and result
 * status.
 */
using System;
using System.Runtime.CompilerServices;

using SBKMIPConstants;
using SBUtils;
using SBDumper;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPOperations;
using SBBufferUtils;
using SBDateUtils;

namespace SBKMIPMessage
{
	public class TElKMIPResponseMessage : TElKMIPMessage
	{
		/// <summary>
		/// Owned by this message: created in the constructor, emptied by Clear, copied by Assign
		/// and freed in Destroy.
		/// </summary>
		protected internal SBKMIPCommon.TElKMIPNonce FNonce;

		/// <summary>
		/// The only place in this class that marks the time stamp as set, which IsSet requires; the
		/// TimeStamp setter and LoadFromNode both route through it.
		/// </summary>
		protected internal void SetTimeStamp(DateTime Value)
		{
			FIsSetTimeStamp = true;
			FTimeStamp = Value;
		}

		/// <summary>
		/// An index at or past the end of the list yields null instead of an exception, and so does
		/// an item that is not a TElKMIPResponseBatchItem.
		/// </summary>
		protected internal SBKMIPOperations.TElKMIPResponseBatchItem GetBatchItems(int Index)
		{
			SBKMIPOperations.TElKMIPResponseBatchItem ret;
			if (Index < FBatchItems.Count)
				ret = FBatchItems[Index] as TElKMIPResponseBatchItem;
			else
				ret = null;
			return ret;
		}

		/// <summary>
		/// The time stamp defaults to the current time but FIsSetTimeStamp is not touched here, so
		/// IsSet stays false until a time stamp is set through SetTimeStamp.
		/// </summary>
		public TElKMIPResponseMessage() : base()
		{
			FNonce = new SBKMIPCommon.TElKMIPNonce(null, null);
			FTimeStamp = SBDateUtils.__Global.DateTimeNow();
		}

		/// <summary>
		/// FTimeStamp is assigned directly rather than through SetTimeStamp, so this constructor
		/// does not mark the time stamp as set either.
		/// </summary>
		public TElKMIPResponseMessage(int ProtocolVersionMajor, int ProtocolVersionMinor, DateTime TimeStamp) : this()
		{
			FProtocolVersion.Major = ProtocolVersionMajor;
			FProtocolVersion.Minor = ProtocolVersionMinor;
			FTimeStamp = TimeStamp;
		}

		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so the nonce is routed through an object
			// variable and the resulting null is cast back into the field.
			object tmpfield = FNonce;
			SBUtils.__Global.FreeAndNil(ref tmpfield);
			FNonce = (SBKMIPCommon.TElKMIPNonce) tmpfield;
			base.Destroy();
		}

		/// <summary>
		/// Only the nonce's contents are cleared; the nonce object itself stays allocated for later
		/// use.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FNonce.Clear();
		}

		/// <summary>
		/// Extends the base check with the time stamp flag, so a message whose time stamp was never
		/// set cannot be saved.
		/// </summary>
		public override bool IsSet()
		{
			bool ret = base.IsSet() && FIsSetTimeStamp;
			return ret;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// Saving is refused outright, whatever the mode, when IsSet is false.
			if (!(IsSet()))
				throw new SBKMIPConstants.EElKMIPError("Invalid Message");

			ANode.TagName = (byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_MESSAGE;
			ANode.TagType = 1;

			int tempset = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_HEADER));
			// AddChildNode(null) appends an empty child and returns its index, which the protocol
			// version then fills in place.
			FProtocolVersion.SaveToNode(ANode[tempset][ANode[tempset].AddChildNode(null)]);
			ANode[tempset].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TIME_STAMP, FTimeStamp));
			// The nonce is written only when it holds a value, so it is an optional header field.
			if (FNonce.IsSet())
				FNonce.SaveToNode(ANode[tempset][ANode[tempset].AddChildNode(null)]);
			int tempset1 = FAttestationTypes.Count - 1;
			for (int i = 0; i <= tempset1; i++)
				ANode[tempset].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE, 5, GetAttestationTypes(i), (byte[])null));
			// Batch items that are not set are skipped, and only those written are counted. For
			// example, three items with one unset give two item nodes and a header batch count of
			// 2.
			int BatchCount = 0;
			int tempset2 = FBatchItems.Count - 1;
			for (int i = 0; i <= tempset2; i++)
			{
				if (GetBatchItems(i).IsSet())
				{
					BatchCount++;
					// Batch items become children of the message node itself, not of the header.
					GetBatchItems(i).SaveToNode(ANode[ANode.AddChildNode(null)]);
				}
			}
			// The batch count is added to the header last, once the loop knows how many items were
			// actually written.
			ANode[tempset].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_COUNT, 2, BatchCount, (byte[])null));
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			bool bHeader = false;
			bool bProtocolVesrion = false;
			bool bTimeStamp = false;
			bool bNonce = false;
			bool bAttestion = false;
			bool bBatchCont = false;

			// ExpectedBatchCount comes from the header's batch count field and RealBatchCount from
			// the number of batch item nodes; the two are compared after the loop.
			int ExpectedBatchCount = 0;
			int RealBatchCount = 0;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_MESSAGE))
			{
				int tempset = ANode.ChildNodesCount - 1;
				for (int i = 0; i <= tempset; i++)
				{
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_HEADER))
					{
						// A second header is reported as a duplicate, but its fields are still
						// parsed and overwrite the earlier values.
						if (bHeader)
						{
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						else
						{
							bHeader = true;
						}
						SBKMIPEncodingCommon.TElKMIPNode NodeMessageHeader = ANode[i];
						int tempset1 = NodeMessageHeader.ChildNodesCount - 1;
						for (int j = 0; j <= tempset1; j++)
						{
							if (SBBufferUtils.__Global.CompareContent(NodeMessageHeader[j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION))
							{
								if (bProtocolVesrion)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									bProtocolVesrion = true;
								}
								// A failure to load the protocol version is caught, dumped when a
								// dumper is active, and passed to ParsingError, so header parsing
								// goes on to the following fields.
								try
								{
									FProtocolVersion.LoadFromNode(NodeMessageHeader[j]);
								}
								catch (Exception e)
								{
									if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, NodeMessageHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Error on load ProtocolVersion: " + e.Message);
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, NodeMessageHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Node with an error:");
										SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, NodeMessageHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode",  NodeMessageHeader[j]);
									}
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Protocol Version", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else if (SBBufferUtils.__Global.CompareContent(NodeMessageHeader[j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TIME_STAMP))
							{
								if (bTimeStamp)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									bTimeStamp = true;
								}
								SetTimeStamp(NodeMessageHeader[j].ValueAsDateTime);
							}
							else if (SBBufferUtils.__Global.CompareContent(NodeMessageHeader[j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE))
							{
								if (bNonce)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									bNonce = true;
								}
								try
								{
									FNonce.LoadFromNode(NodeMessageHeader[j]);
								}
								catch (Exception e)
								{
									if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, NodeMessageHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Error on load Nonce: " + e.Message);
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, NodeMessageHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode", "Node with an error:");
										SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, NodeMessageHeader.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPResponseMessage", "LoadFromNode",  NodeMessageHeader[j]);
									}
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Nonce", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else if (SBBufferUtils.__Global.CompareContent(NodeMessageHeader[j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE))
							{
								if (bAttestion)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									bAttestion = true;
								}
								// The attestation type is stored before its range is checked, so a
								// value outside 1 to 3 is kept as well as reported.
								int AttestationType = NodeMessageHeader[j].ValueAsInteger;
								AddAttestationType(AttestationType);
								if (!(AttestationType >= 1 && AttestationType <= 3))
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Attestation Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else if (SBBufferUtils.__Global.CompareContent(NodeMessageHeader[j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_COUNT))
							{
								if (bBatchCont)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									bBatchCont = true;
								}
								ExpectedBatchCount = NodeMessageHeader[j].ValueAsInteger;
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
					{
						RealBatchCount++;
						// Only the operation and result status are read here, to choose the batch
						// item's type; the item reads its other fields from the same node further
						// down.
						bool isOpration = false;
						bool isResultStatus = false;
						int Operation = -1;
						int ResultStatus = -1;
						int tempset2 = ANode[i].ChildNodesCount - 1;
						for (int j = 0; j <= tempset2; j++)
						{
							if (SBBufferUtils.__Global.CompareContent(ANode[i][j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION))
							{
								Operation = ANode[i][j].ValueAsInteger;
								isOpration = true;
							}
							if (SBBufferUtils.__Global.CompareContent(ANode[i][j].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESULT_STATUS))
							{
								ResultStatus = ANode[i][j].ValueAsInteger;
								// In strict mode an out-of-range result status throws at once; in
								// liberal mode it is kept and the item is added without being
								// loaded.
								if (!(ResultStatus >= 0 && ResultStatus <= 3) && !LiberalMode)
									throw new SBKMIPConstants.EElKMIPError("Unknown Result Status");
								isResultStatus = true;
							}
							if (isOpration && isResultStatus)
								break;
						}
						// Strict mode needs a result status, plus an operation unless the status
						// is 1. For example, a node with status 1 and no operation passes, and
						// Operation stays -1 when the item is created.
						if (!((isResultStatus && (isOpration || ResultStatus == 1)) || LiberalMode))
							throw new SBKMIPConstants.EElKMIPError("Invalid Message");
						int ResultBatchItem = AddBatchItem(Operation, ResultStatus);
						// Items whose result status is outside 0 to 3 stay in the list, created
						// from just the operation and status, without loading the rest of their
						// node.
						if (ResultStatus >= 0 && ResultStatus <= 3)
							GetBatchItems(ResultBatchItem).LoadFromNode(ANode[i], LiberalMode);
					}
					else
					{
						SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				// Runs after every child has been read. For example, a header batch count of 2
				// with three batch item nodes, or a header with no batch count (expected stays 0),
				// is reported as an invalid message.
				if (!IsSet() || RealBatchCount != ExpectedBatchCount || ExpectedBatchCount == 0)
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Message", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		/// <summary>
		/// Clears this message first, so nothing survives from its previous contents.
		/// </summary>
		public void Assign(TElKMIPResponseMessage Source)
		{
			Clear();
			FProtocolVersion.Assign(Source.ProtocolVersion);
			FTimeStamp = Source.TimeStamp;
			FIsSetTimeStamp = Source.IsSetTimeStamp;
			int tempset = Source.AttestationTypeCount - 1;
			for (int i = 0; i <= tempset; i++)
				AddAttestationType(Source.GetAttestationTypes(i));
			SBKMIPOperations.TElKMIPBatchItemFactory batchItem = new TElKMIPBatchItemFactory();
			try
			{
				int tempset1 = Source.BatchCount - 1;
				for (int i = 0; i <= tempset1; i++)
				{
					// Each copied item is recreated through AddBatchItem from the source's
					// operation and result status, so its type matches the source item before its
					// fields are copied.
					int batchItemIndex = AddBatchItem(Source[i].Operation, Source[i].ResultStatus);
					GetBatchItems(batchItemIndex).Assign(Source[i]);
				}
			}
			finally
			{
				object tempobj = batchItem;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				batchItem = (SBKMIPOperations.TElKMIPBatchItemFactory) tempobj;
			}
			FNonce.Assign(Source.Nonce);
		}

		/// <summary>
		/// Returns the new item's index in FBatchItems. The factory is freed in the finally block
		/// whether or not creating the item throws.
		/// </summary>
		public int AddBatchItem(int Operation, int ResultStatus)
		{
			SBKMIPOperations.TElKMIPBatchItemFactory factory = new TElKMIPBatchItemFactory();
			try
			{
				return FBatchItems.Add(factory.CreateResponseInstance(Operation, ResultStatus, true));
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				object tempobj = factory;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				factory = (SBKMIPOperations.TElKMIPBatchItemFactory) tempobj;
			}
		}

		public void RemoveBatchItem(int Index)
		{
			(FBatchItems[Index] as TElKMIPResponseBatchItem).Free();
			FBatchItems.RemoveAt(Index);
		}

		public SBKMIPCommon.TElKMIPNonce Nonce
		{
			get
			{
				return FNonce;
			}
		}

		public DateTime TimeStamp
		{
			get
			{
				return FTimeStamp;
			}
			set
			{
				SetTimeStamp(value);
			}
		}

		/// <summary>
		/// IndexerName exposes this indexer as BatchItems to other .NET languages. Reading past the
		/// end returns null rather than throwing.
		/// </summary>
		[IndexerName("BatchItems")]
		public SBKMIPOperations.TElKMIPResponseBatchItem this[int Index]
		{
			get
			{
				return GetBatchItems(Index);
			}
		}
	}
}
