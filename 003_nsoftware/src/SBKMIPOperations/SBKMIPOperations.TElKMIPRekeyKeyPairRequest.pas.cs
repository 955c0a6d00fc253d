/*
 * Builds and parses a rekey-key-pair request batch item, which carries a private key unique
 * identifier, an offset, and common, private-key and public-key template attributes. The class
 * extends TElKMIPRequestBatchItem and passes 29 and the batch UniqueID to the base constructor.
 * IsSet adds no rule of its own, so every payload field is optional. SaveToNode leaves out an
 * empty identifier, an offset that is not positive, and any template attribute that does not
 * report IsSet. LoadFromNode calls Clear, finds the payload through BaseLoadFromNode, routes each
 * child by its tag, and reports duplicates and unknown fields through ParsingError. The three
 * template objects are created in the constructor, reset in place by Clear and freed in Destroy.
 */
using System;
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using SBUtils;
using SBKMIPAttributes;

namespace SBKMIPOperations
{
	
	public class TElKMIPRekeyKeyPairRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// An empty string means no identifier, and SaveToNode then leaves the field out.
		/// </summary>
		protected internal string FPrivateKeyUniqueIdentifier;
		
		/// <summary>
		/// Only a value greater than 0 is written, so 0 and negative values both mean the offset is
		/// absent.
		/// </summary>
		protected internal int FOffSet;
		
		protected internal TElKMIPTemplateAttribute FCommonTemplateAttribute;
		
		protected internal TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute;
		
		protected internal TElKMIPTemplateAttribute FPublicKeyTemplateAttribute;
		
		/// <summary>
		/// Resets the template objects in place instead of freeing them, since the constructor
		/// creates each of them only once.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FPrivateKeyUniqueIdentifier = "";
			FOffSet = 0;
			FCommonTemplateAttribute.Clear();
			FPrivateKeyTemplateAttribute.Clear();
			FPublicKeyTemplateAttribute.Clear();
		}
		
		/// <summary>
		/// The identifier is stored as given without validation, and the offset starts at 0, which
		/// means not written.
		/// </summary>
		public TElKMIPRekeyKeyPairRequest(string PrivateKeyUniqueIdentifier = "", byte[] UniqueID = null) : base(29, UniqueID)
		{
			FPrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier;
			FOffSet = 0;
			FCommonTemplateAttribute = new TElKMIPTemplateAttribute();
			FPrivateKeyTemplateAttribute = new TElKMIPTemplateAttribute();
			FPublicKeyTemplateAttribute = new TElKMIPTemplateAttribute();
		}
		
		public override void Destroy()
		{
			object tempVar = FCommonTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FCommonTemplateAttribute = (TElKMIPTemplateAttribute) tempVar;
			object tempVar2 = FPrivateKeyTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref tempVar2);
			FPrivateKeyTemplateAttribute = (TElKMIPTemplateAttribute) tempVar2;
			object tempVar3 = FPublicKeyTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref tempVar3);
			FPublicKeyTemplateAttribute = (TElKMIPTemplateAttribute) tempVar3;
			base.Destroy();
		}
		
		/// <summary>
		/// Only the base item is checked, so a request with an empty payload still passes and can
		/// be saved.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet();
			return Result;
		}
		
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (! IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			// PayloadNode holds the index of the payload child, not the node, so every write below
			// goes through ANode[PayloadNode].
			var PayloadNode =  ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FPrivateKeyUniqueIdentifier != "")
			{
				ANode[PayloadNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER, 7, FPrivateKeyUniqueIdentifier));
			}
			if (FOffSet > 0)
			{
				ANode[PayloadNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET, 10, FOffSet));
			}
			// The same TElKMIPTemplateAttribute class serves all three slots; SaveToNode is passed
			// tatCommon, tatPrivate or tatPublic to tell them apart, and LoadFromNode matches them
			// by their three separate tags.
			if (FCommonTemplateAttribute.IsSet())
				FCommonTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatCommon);
			if (FPrivateKeyTemplateAttribute.IsSet())
				FPrivateKeyTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPrivate);
			if (FPublicKeyTemplateAttribute.IsSet())
				FPublicKeyTemplateAttribute.SaveToNode(ANode[PayloadNode][ANode[PayloadNode].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPublic);
		}
		
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRekeyKeyPairRequest _this = this;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				bool PrivateKeyUniqueIdentifierPresent = false;
				bool OffsetPresent = false;
				bool CommonTemplateAttributePresent = false;
				bool PrivateTemplateAttributePresent = false;
				bool PublicTemplateAttributePresent = false;
				// Clear runs before BaseLoadFromNode, so fields missing from the node end up empty
				// instead of keeping values from earlier use.
				Clear();
				int PayloadNodeIndex = _this.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > - 1)
				{
					TElKMIPNode PayloadNode =  ANode[PayloadNodeIndex];
					for (int i = 0; i <= PayloadNode.ChildNodesCount - 1; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
						{
							if (PrivateKeyUniqueIdentifierPresent)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								PrivateKeyUniqueIdentifierPresent = true;
							}
							// On a repeated tag the later value overwrites the earlier one after
							// the duplicate is reported.
							FPrivateKeyUniqueIdentifier = PayloadNode[i].ValueAsString;
						}
						else
						{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET))
							{
								if (OffsetPresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									OffsetPresent = true;
								}
								// Read as an integer of any sign; a zero or negative offset loads,
								// but SaveToNode would not write it back.
								FOffSet = PayloadNode[i].ValueAsInteger;
							}
							else
							{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE))
							{
								if (CommonTemplateAttributePresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									CommonTemplateAttributePresent = true;
								}
								try
								{
									FCommonTemplateAttribute.LoadFromNode(PayloadNode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
							{
								if (PrivateTemplateAttributePresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									PrivateTemplateAttributePresent = true;
								}
								try
								{
									FPrivateKeyTemplateAttribute.LoadFromNode(PayloadNode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
							{
								if (PublicTemplateAttributePresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									PublicTemplateAttributePresent = true;
								}
								try
								{
									FPublicKeyTemplateAttribute.LoadFromNode(PayloadNode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
								SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}}
							}
							}
						}
					}
				}
				else
				{
					SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
    			// With IsSet deferring to the base item, this check fails only for problems in the
    			// base part, or when the payload is missing, which then produces two reports.
    			if (! IsSet())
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
		/// Throws unless Source is a rekey-key-pair request; the string and the offset are copied
		/// by value, and the three templates are filled in place through their own Assign methods.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (! (Source is TElKMIPRekeyKeyPairRequest))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FPrivateKeyUniqueIdentifier = (Source as TElKMIPRekeyKeyPairRequest).PrivateKeyUniqueIdentifier;
			FOffSet = (Source as TElKMIPRekeyKeyPairRequest).OffSet;
			FCommonTemplateAttribute.Assign((Source as TElKMIPRekeyKeyPairRequest).CommonTemplateAttribute);
			FPrivateKeyTemplateAttribute.Assign((Source as TElKMIPRekeyKeyPairRequest).PrivateKeyTemplateAttribute);
			FPublicKeyTemplateAttribute.Assign((Source as TElKMIPRekeyKeyPairRequest).PublicKeyTemplateAttribute);
		}
		
		/// <summary>
		/// Neither setter validates; any string or int is stored, and SaveToNode's emptiness and
		/// positivity tests decide what gets written.
		/// </summary>
		public string PrivateKeyUniqueIdentifier { get { return FPrivateKeyUniqueIdentifier; } set { FPrivateKeyUniqueIdentifier = value; } }
		
		public int OffSet { get { return FOffSet; } set { FOffSet = value; } }
		
		/// <summary>
		/// These three properties have no setters; callers edit the owned template objects
		/// directly.
		/// </summary>
		public TElKMIPTemplateAttribute CommonTemplateAttribute { get { return FCommonTemplateAttribute; } }
		
		public TElKMIPTemplateAttribute PrivateKeyTemplateAttribute { get { return FPrivateKeyTemplateAttribute; } }
		
		public TElKMIPTemplateAttribute PublicKeyTemplateAttribute { get { return FPublicKeyTemplateAttribute; } }
	}
}
