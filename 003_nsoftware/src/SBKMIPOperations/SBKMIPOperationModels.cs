/*
 * Three KMIP response batch items, for signing, signature verification and destroy, each stored as
 * typed fields and moved to and from a TElKMIPNode tree. SaveToNode first checks IsSet, then lets
 * the base write the common batch-item data, and adds a response-payload child only when the
 * result status is not orFailed. LoadFromNode checks the batch-item tag and calls Clear. It lets
 * BaseLoadFromNode find the payload, then walks its children and reports duplicate, unknown or
 * invalid fields through ParsingError into FLoadResult and FLoadErrorMessage. Assign accepts only
 * a source of the same class.
 */
using SBConstants;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBBufferUtils;


namespace SBKMIPOperations
{
	/// <summary>
	/// Response to a sign operation: an identifier, signature bytes and an optional correlation
	/// value inside the payload.
	/// </summary>
	public class TElKMIPSignResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// Required, meaning non-empty, whenever the result status is not orFailed; the empty
		/// string counts as unset.
		/// </summary>
		protected internal string FUniqueIdentifier;
		protected internal byte[] FSignatureData;
		protected internal byte[] FCorrelationValue;
		protected internal void SetSignatureData(byte[] Value)
		{

			// The property setter and Assign both route arrays through CloneArray here, but
			// LoadFromNode assigns ValueAsByteArray to the field directly.
			FSignatureData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{

			FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{

			// LoadFromNode relies on this reset, so fields from an earlier load cannot leak into
			// one whose payload lacks them.
			base.Clear();
			FUniqueIdentifier = "";
			FSignatureData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// The type code rbtSign goes to the base. With the default empty identifier, a non-failed
		/// item fails IsSet until UniqueIdentifier is assigned.
		/// </summary>
		public TElKMIPSignResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)TSBKMIPResponseBatchItemType.rbtSign, ResultStatus, UniqueID)
												{
													FUniqueIdentifier = UniqueIdentifier;
												}

		public override bool IsSet()
		{


			// For orFailed only the base check matters; otherwise the identifier must be
			// non-empty. Example: status orFailed with identifier "" gives the base result, while
			// a non-failed status with "" gives false.
			return base.IsSet() && ((FResultStatus != (int)TSBKMIPOperationResult.orFailed) ? FUniqueIdentifier != "" : true);
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int RP = 0;

			// The check runs before anything is added, so an invalid item leaves ANode untouched
			// instead of half-written.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);
			// Failed items carry no payload at all, which matches IsSet not requiring an
			// identifier for them.
			if (FResultStatus != (int)TSBKMIPOperationResult.orFailed)
			{
				// AddChildNode returns the index of the new child, and the following lines use it
				// to reach the payload node.
				RP = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

				// The identifier is always written inside a payload; IsSet has already guaranteed
				// it is non-empty.
				ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPType.tiTextString, FUniqueIdentifier));

				// Optional field: null and a zero-length array are both treated as length 0 and
				// omitted.
				if ((FSignatureData != null ? FSignatureData.Length : 0) > 0)
				{
					ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA, (int)TSBKMIPType.tiByteString, FSignatureData));
				}

				if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
				{
					ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, (int)TSBKMIPType.tiByteString, FCorrelationValue));
				}
			}

		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int RQ;
			int i = 0;
			bool UID, SD, CV;

			UID = false;
			SD = false;
			CV = false;
			// Any other root tag is reported as error 5 and no field is touched, not even by
			// Clear.
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Just in case
				Clear();
				// The returned index addresses the payload child in ANode; a value of -1 or less
				// means no payload was found and the loop is skipped.
				RQ = base.BaseLoadFromNode(ANode, true);
				if (RQ > -1)
				{
					var PayloadNode = ANode[RQ];
					for (i = 0; i < PayloadNode.ChildNodesCount; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A repeated tag is reported as error 3; if ParsingError returns, the
							// later value still overwrites the earlier one, so the last occurrence
							// wins.
							if (UID)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UID = true;
							}
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA))
						{
							if (SD)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								SD = true;
							}
							FSignatureData = PayloadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (CV)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								CV = true;
							}
							FCorrelationValue = PayloadNode[i].ValueAsByteArray;
						}
						else
						{
							// Unrecognised children are reported as error 2 and parsing continues
							// with the next child.
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}

				// Catches a non-failed item whose payload was missing or had no identifier,
				// because Clear left the identifier as "".
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			// Base fields are copied before the subclass fields; any other batch-item class raises
			// an error instead.
			if (!(Source is TElKMIPSignResponse))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			else
			{
				base.Assign(Source);
				FUniqueIdentifier = ((TElKMIPSignResponse)(Source)).UniqueIdentifier;
				SetSignatureData(((TElKMIPSignResponse)(Source)).SignatureData);
				SetCorrelationValue(((TElKMIPSignResponse)(Source)).CorrelationValue);
			}
		}

		#region Properties Implementation

		public string UniqueIdentifier
		{
			get
			{
				return FUniqueIdentifier;
			}

			set
			{
				FUniqueIdentifier = value;
			}
		}

		public byte[] SignatureData
		{
			get
			{
				return FSignatureData;
			}

			set
			{
				SetSignatureData(value);
			}
		}

		public byte[] CorrelationValue
		{
			get
			{
				return FCorrelationValue;
			}

			set
			{
				SetCorrelationValue(value);
			}
		}
		#endregion

	}
}
namespace SBKMIPOperations
{
	/// <summary>
	/// Response to a signature-verify operation. Its payload requires an identifier and a validity
	/// indicator, and may carry data and a correlation value.
	/// </summary>
	public class TElKMIPSignatureVerifyResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// 0 means unset; values accepted from outside are limited to 1 through 3.
		/// </summary>
		protected internal int FValidityIndicator = 0;
		protected internal byte[] FData;
		protected internal byte[] FCorrelationValue;
		protected internal void SetValidityIndicator(int Value)
		{
			int a = Value;

			// Example: 2 is stored, while 0 or 4 throws. Clear and the constructors write 0 to the
			// field directly, so the unset state bypasses this check.
			if (((a >= 1) && (a <= 3)) ? true : false)
			{
				FValidityIndicator = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Validity Indicator");
			}
		}

		protected internal void SetData(byte[] Value)
		{

			FData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{

			FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{

			base.Clear();
			FUniqueIdentifier = "";
			FValidityIndicator = 0;
			FData = SBUtils.__Global.EmptyArray();
			FCorrelationValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Leaves the indicator at 0, so for a non-failed status IsSet stays false until both
		/// identifier and indicator are assigned.
		/// </summary>
		public TElKMIPSignatureVerifyResponse(int ResultStatus, byte[] UniqueID = null)	: base((int)TSBKMIPResponseBatchItemType.rbtVerify, ResultStatus, UniqueID)
												{
													FUniqueIdentifier = "";
													FValidityIndicator = 0;
													FData = SBUtils.__Global.EmptyArray();
													FCorrelationValue = SBUtils.__Global.EmptyArray();
												}

		/// <summary>
		/// Runs the base constructor first, then validates the indicator through the setter, so an
		/// out-of-range argument throws during construction.
		/// </summary>
		public TElKMIPSignatureVerifyResponse(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] UniqueID = null)	: this(ResultStatus, UniqueID)
												{
													FUniqueIdentifier = UniqueIdentifier;
													SetValidityIndicator(ValidityIndicator);
												}

		public override bool IsSet()
		{


			// Only the lower bound is tested here; the upper bound is enforced by
			// SetValidityIndicator and by LoadFromNode's report.
			return base.IsSet() && ((FResultStatus != (int)TSBKMIPOperationResult.orFailed) ? FUniqueIdentifier != "" && FValidityIndicator > 0 : true);
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int RP = 0;

			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);
			if (FResultStatus != (int)TSBKMIPOperationResult.orFailed)
			{
				RP = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

				ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPType.tiTextString, FUniqueIdentifier));
				// The indicator is always written as an enumeration next to the identifier, while
				// data and correlation value are added only when non-empty.
				ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR, (int)TSBKMIPType.tiEnumeration, FValidityIndicator, (byte[])null));

				if ((FData != null ? FData.Length : 0) > 0)
				{
					ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, (int)TSBKMIPType.tiByteString, FData));
				}

				if ((FCorrelationValue != null ? FCorrelationValue.Length : 0) > 0)
				{
					ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, (int)TSBKMIPType.tiByteString, FCorrelationValue));
				}
			}

		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int RQ;
			int i = 0;
			bool UID, VI, D, CV;

			UID = false;
			VI = false;
			D = false;
			CV = false;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Just in case
				Clear();
				RQ = base.BaseLoadFromNode(ANode, true);
				if (RQ > -1)
				{
					var PayloadNode = ANode[RQ];
					for (i = 0; i < PayloadNode.ChildNodesCount; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							if (UID)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UID = true;
							}
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR))
						{
							if (VI)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								VI = true;
							}
							// The value is stored before it is checked. Example: 7 stays in the
							// field, is reported as error 4, and still passes IsSet because it is
							// above 0.
							FValidityIndicator = PayloadNode[i].ValueAsInteger;
							int b = FValidityIndicator;
							if (!((b >= 1) && (b <= 3)))
							{
								SBKMIPCommon.__Global.ParsingError(4, "Unknown Validity Indicator", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (D)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								D = true;
							}
							FData = PayloadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (CV)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								CV = true;
							}
							FCorrelationValue = PayloadNode[i].ValueAsByteArray;
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}

				// Reported when a non-failed item lacks an identifier or never received an
				// indicator, which leaves it at 0 from Clear.
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (!(Source is TElKMIPSignatureVerifyResponse))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			else
			{
				base.Assign(Source);
				FUniqueIdentifier = ((TElKMIPSignatureVerifyResponse)(Source)).UniqueIdentifier;
				SetData(((TElKMIPSignatureVerifyResponse)(Source)).Data);
				SetCorrelationValue(((TElKMIPSignatureVerifyResponse)(Source)).CorrelationValue);
				// The indicator is copied straight into the field rather than through the setter,
				// so a source holding 0 or an out-of-range loaded value is carried over as is.
				FValidityIndicator = ((TElKMIPSignatureVerifyResponse)(Source)).ValidityIndicator;
			}
		}

		#region Properties Implementation

		public string UniqueIdentifier
		{
			get
			{
				return FUniqueIdentifier;
			}

			set
			{
				FUniqueIdentifier = value;
			}
		}


		/// <summary>
		/// Setting goes through SetValidityIndicator, so assigning a value outside 1 through 3
		/// throws and keeps the old value.
		/// </summary>
		public int ValidityIndicator
		{
			get
			{
				return FValidityIndicator;
			}

			set
			{
				SetValidityIndicator(value);
			}
		}

		public byte[] Data
		{
			get
			{
				return FData;
			}

			set
			{
				SetData(value);
			}
		}

		public byte[] CorrelationValue
		{
			get
			{
				return FCorrelationValue;
			}

			set
			{
				SetCorrelationValue(value);
			}
		}
		#endregion

	}
}
namespace SBKMIPOperations
{

	/// <summary>
	/// Response to a destroy operation, whose payload carries only the identifier.
	/// </summary>
	public class TElKMIPDestroyResponse : TElKMIPResponseBatchItem
	{
		protected internal string FUniqueIdentifier;
		protected internal override void Clear()
		{

			base.Clear();
			// Resets the identifier so a payload without one fails the IsSet check in
			// LoadFromNode.
			FUniqueIdentifier = "";
		}

		/// <summary>
		/// The type code rbtDestroy goes to the base; an empty identifier keeps a non-failed item
		/// from passing IsSet.
		/// </summary>
		public TElKMIPDestroyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base((int)TSBKMIPResponseBatchItemType.rbtDestroy, ResultStatus, UniqueID)
												{
													FUniqueIdentifier = UniqueIdentifier;
												}

		public override bool IsSet()
		{


			// Same rule as the sign response: the identifier is required only when the status is
			// not orFailed.
			return base.IsSet() && ((FResultStatus != (int)TSBKMIPOperationResult.orFailed) ? FUniqueIdentifier != "" : true);
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			int RP = 0;

			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}

			base.SaveToNode(ANode);
			// No payload is written for failed items; otherwise the payload has exactly one child,
			// the identifier.
			if (FResultStatus != (int)TSBKMIPOperationResult.orFailed)
			{
				RP = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));

				ANode[RP].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, (int)TSBKMIPType.tiTextString, FUniqueIdentifier));
			}

		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int RQ;
			int i = 0;
			bool UID;

			UID = false;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Just in case
				Clear();
				RQ = base.BaseLoadFromNode(ANode, true);
				if (RQ > -1)
				{
					var PayloadNode = ANode[RQ];
					// The identifier is the only field recognised here, so any other child is
					// reported as unknown.
					for (i = 0; i < PayloadNode.ChildNodesCount; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// Duplicates are reported as error 3, and the last identifier read is
							// the one kept.
							if (UID)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UID = true;
							}
							FUniqueIdentifier = PayloadNode[i].ValueAsString;
						}
						else
						{
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}

				// With no payload, or one without an identifier, a non-failed item reaches this
				// report with an empty identifier.
				if (!IsSet())
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			// Other batch-item classes raise an error; the base copy runs first, then the
			// identifier.
			if (!(Source is TElKMIPDestroyResponse))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			else
			{
				base.Assign(Source);
				FUniqueIdentifier = ((TElKMIPDestroyResponse)(Source)).UniqueIdentifier;
			}
		}

		#region Properties Implementation

		public string UniqueIdentifier
		{
			get
			{
				return FUniqueIdentifier;
			}

			set
			{
				FUniqueIdentifier = value;
			}
		}
		#endregion

	}
}
