/*
 * Holds the fields of a KMIP Signature Verify request batch item and converts them to and from a
 * TElKMIPNode tree. It carries a key identifier, optional cryptographic parameters, the data, the
 * signature to check, a correlation value and init/final flags. SaveToNode writes the inherited
 * fields and then a request payload node with a child only for each non-empty value or true flag.
 * LoadFromNode clears the item, checks the tag, takes the payload index from BaseLoadFromNode and
 * fills fields by tag, reporting errors through ParsingError. The parameter object is always a
 * fresh copy owned by this item and freed by Clear, Destroy and each replacement.
 */
using System;
using System.Security.Cryptography;
using SBBufferUtils;
using SBConstants;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPCommon;
using SBTypes;
using SBUtils;

namespace SBKMIPOperations
{
	public class TElKMIPSignatureVerifyRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means the Unique Identifier element is left out when saving.
		/// </summary>
		protected internal string FUniqueIdentifier;
		/// <summary>
		/// Null means no Cryptographic Parameters element. Otherwise it is an instance this item
		/// created and must free.
		/// </summary>
		protected internal TElKMIPCryptographicParameters FCryptographicParameters;
		protected internal byte[] FData;
		/// <summary>
		/// Kept apart from FData and written as its own Signature Data element, right after Data.
		/// An empty array omits it.
		/// </summary>
		protected internal byte[] FSignatureData;
		protected internal byte[] FCorrelationValue;
		/// <summary>
		/// The indicators are written only when true, so after a load false cannot be told apart
		/// from absent.
		/// </summary>
		protected internal bool FInitIndicator;
		protected internal bool FFinalIndicator;

		/// <summary>
		/// Frees the existing instance and, for a non-null Value, stores a new instance filled
		/// through Assign, so the caller keeps ownership of Value. A null Value just clears the
		/// field.
		/// </summary>
		protected internal void SetCryptographicParameters(TElKMIPCryptographicParameters Value)
		{
			if (FCryptographicParameters !=  null)
			{
				// FreeAndNil works on a ref object, so the field is routed through a local and
				// read back afterwards.
				object TempObj = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj;
			}
			if (Value !=  null)
			{
				FCryptographicParameters = new TElKMIPCryptographicParameters();
				FCryptographicParameters.Assign(Value);
			}
		}

		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Stores the signature through CloneArray, like SetData and SetCorrelationValue.
		/// </summary>
		protected internal void SetSignatureData(byte[] Value)
		{
			FSignatureData = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCorrelationValue(byte[] Value)
		{
			FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Restores the constructor's defaults, including an empty signature, and frees the
		/// parameters. It must run before parsing so fields missing from the new node do not keep
		/// stale values.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FUniqueIdentifier = "";
			this.FInitIndicator = false;
			this.FFinalIndicator = false;
			this.FData = SBUtils.__Global.EmptyArray<byte>();
			this.FSignatureData = SBUtils.__Global.EmptyArray<byte>();
			this.FCorrelationValue = SBUtils.__Global.EmptyArray<byte>();
			if (FCryptographicParameters !=  null)
			{
				object TempObj2 = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj2);
				FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj2;
			}
		}

		/// <summary>
		/// Passes the Signature Verify operation code and the byte-array UniqueID to the base. The
		/// string UniqueIdentifier is kept here for the payload.
		/// </summary>
		public TElKMIPSignatureVerifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(SBKMIPCommon.__Global.SB_KMIP_OP_SIGNATURE_VERIFY, UniqueID)
		{
			this.FCryptographicParameters = null;
			this.FInitIndicator = false;
			this.FFinalIndicator = false;
			this.FData = SBUtils.__Global.EmptyArray<byte>();
			this.FSignatureData = SBUtils.__Global.EmptyArray<byte>();
			this.FCorrelationValue = SBUtils.__Global.EmptyArray<byte>();
			this.FUniqueIdentifier = UniqueIdentifier;
		}

		/// <summary>
		/// Frees the owned parameters before handing off to the base's Destroy.
		/// </summary>
		public override void Destroy()
		{
			if (FCryptographicParameters !=  null)
			{
				object TempObj3 = FCryptographicParameters;
				SBUtils.__Global.FreeAndNil(ref TempObj3);
				FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj3;
			}
			base.Destroy();
		}

		/// <summary>
		/// Contributes no checks beyond the base, so a request with empty data or an empty
		/// signature still counts as set.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet();
			return result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// An unset item throws here, before any base or payload node is added.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError( "Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			// The payload follows the base fields. Its index is how each child is attached below.
			int ReqPayLoad = ANode.AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (this.FUniqueIdentifier != "")
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			}
			if (FCryptographicParameters !=  null)
			{
				// An empty child is appended with AddChildNode(null), and the parameters serialize
				// themselves into it through its returned index.
				FCryptographicParameters.SaveToNode(ANode[ReqPayLoad][ANode[ReqPayLoad].AddChildNode(null)], false);
			}
			if (FData != null && FData.Length > 0)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING, FData));
			}
			// For example, 20 data bytes and a 64-byte signature with other fields at their
			// defaults give a payload of Data then Signature Data, and nothing else.
			if (FSignatureData != null && FSignatureData.Length > 0)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING, FSignatureData));
			}
			if (FCorrelationValue != null && FCorrelationValue.Length > 0)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE, SBKMIPEncodingCommon.__Global.SB_KMIP_TYPE_BYTE_STRING, FCorrelationValue));
			}
			if (FInitIndicator)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR, FInitIndicator));
			}
			if (FFinalIndicator)
			{
				ANode[ReqPayLoad].AddChildNode(new TElKMIPNode((byte[]) SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR, FFinalIndicator));
			}
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			int ChildCount = 0, i = 0;
			bool UniqueIdentifierEncountered = false;
			bool CryptographicParametersEncountered = false;
			bool DataEncountered = false;
			bool SignatureDataEncountered = false;
			bool CorrelationValueEncountered = false;
			bool InitIndicatorEncountered = false;
			bool FinalIndicatorEncountered = false;
			// A node with any other tag produces "Wrong Tag Name" without calling Clear, so the
			// previous contents remain.
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// A return of -1 means the base found no payload node, which leads to the "Invalid
				// Batch Item" branch below.
				i = BaseLoadFromNode(ANode, true);
				if (i > -1)
				{
					TElKMIPNode PayLoadNode = ANode[i];
					ChildCount = PayLoadNode.ChildNodesCount;
					int tempVar = ChildCount - 1;
					for (i = 0;i <= tempVar;i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
						{
							// A duplicate is reported but not skipped: the value is still
							// assigned, so a later element replaces an earlier one.
							if (UniqueIdentifierEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								UniqueIdentifierEncountered = true;
							}
							FUniqueIdentifier = PayLoadNode[i].ValueAsString;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
						{
							if (CryptographicParametersEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								CryptographicParametersEncountered = true;
							}
							// Each occurrence of the tag gets a new instance, including a repeated
							// one.
							FCryptographicParameters = new TElKMIPCryptographicParameters();
							try
							{
								FCryptographicParameters.LoadFromNode(PayLoadNode[i], false);
							}
							catch (Exception)
							{
								// If the parameters fail to parse, the half-filled object is
								// freed, the field is left null and the failure is reported
								// instead of rethrown.
								object TempObj4 = FCryptographicParameters;
								SBUtils.__Global.FreeAndNil(ref TempObj4);
								FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj4;
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Invalid Cryptographic Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							if (DataEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								DataEncountered = true;
							}
							FData = PayLoadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SIGNATURE_DATA))
						{
							// Signature Data follows the same duplicate rule as the other fields:
							// it is reported and the later value kept.
							if (SignatureDataEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								SignatureDataEncountered = true;
							}
							FSignatureData = PayLoadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE))
						{
							if (CorrelationValueEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								CorrelationValueEncountered = true;
							}
							FCorrelationValue = PayLoadNode[i].ValueAsByteArray;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INIT_INDICATOR))
						{
							if (InitIndicatorEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								InitIndicatorEncountered = true;
							}
							FInitIndicator = PayLoadNode[i].ValueAsBoolean;
						}
						else if (SBBufferUtils.__Global.CompareContent(PayLoadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FINAL_INDICATOR))
						{
							if (FinalIndicatorEncountered)
							{
								SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValueOutOfRange, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								FinalIndicatorEncountered = true;
							}
							FFinalIndicator = PayLoadNode[i].ValueAsBoolean;
						}
						else
						{
							// Unrecognised tags are reported and their values are not stored.
							SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keUnknownTagOrField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Checked after the payload loop whatever happened in it, so a missing payload can
				// produce two "Invalid Batch Item" reports.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError((int) SBSimpleTypes.KMIPValidationErrorCause.keValidityValidation, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			// A source of any other type throws before anything is changed. The base fields are
			// assigned first, then the fields below.
			if (!(Source is TElKMIPSignatureVerifyRequest))
			{
				throw new SBKMIPConstants.EElKMIPError( "Invalid type cast");
			}
			base.Assign(Source);
			this.FUniqueIdentifier = (Source as TElKMIPSignatureVerifyRequest).UniqueIdentifier;
			this.SetData((Source as TElKMIPSignatureVerifyRequest).Data);
			this.SetSignatureData((Source as TElKMIPSignatureVerifyRequest).SignatureData);
			this.SetCorrelationValue((Source as TElKMIPSignatureVerifyRequest).CorrelationValue);
			this.FInitIndicator = (Source as TElKMIPSignatureVerifyRequest).InitIndicator;
			this.FFinalIndicator = (Source as TElKMIPSignatureVerifyRequest).FinalIndicator;
			// SetCryptographicParameters makes this item's own copy, and a null source leaves the
			// field cleared.
			this.SetCryptographicParameters((Source as TElKMIPSignatureVerifyRequest).CryptographicParameters);
		}

		public string UniqueIdentifier
		{
			get { return FUniqueIdentifier; }
			set { FUniqueIdentifier = value; }
		}

		/// <summary>
		/// The getter exposes the owned instance rather than a copy, so editing it changes what
		/// SaveToNode writes.
		/// </summary>
		public TElKMIPCryptographicParameters CryptographicParameters
		{
			get { return FCryptographicParameters;}
			set { SetCryptographicParameters(value); }
		}

		public byte[] Data
		{
			get { return FData;}
			set { SetData(value); }
		}

		/// <summary>
		/// The setter stores the signature through CloneArray; the getter hands back the stored
		/// array.
		/// </summary>
		public byte[] SignatureData
		{
			get { return FSignatureData;}
			set { SetSignatureData(value); }
		}

		public byte[] CorrelationValue
		{
			get { return FCorrelationValue;}
			set { SetCorrelationValue(value); }
		}

		public bool InitIndicator
		{
			get { return FInitIndicator; }
			set { FInitIndicator = value; }
		}

		public bool FinalIndicator
		{
			get { return FFinalIndicator; }
			set { FFinalIndicator = value; }
		}

	}

}
