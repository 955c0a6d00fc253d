/*
 * Builds and parses a derive-key request batch item, which carries an object type, a list of
 * unique identifiers, a derivation method, derivation parameters and a template attribute. The
 * class extends TElKMIPRequestBatchItem and passes 5 and the batch UniqueID to the base
 * constructor. SaveToNode refuses to write unless IsSet holds; it then lets the base write its
 * part and adds a request payload whose children come in a fixed order. LoadFromNode calls Clear,
 * lets BaseLoadFromNode find the payload, routes each payload child by its tag, and sends
 * duplicates, unknown values and unknown fields to ParsingError before a final IsSet check. The
 * derivation parameters and template attribute objects are created once in the constructor, reused
 * by Clear, exposed without setters and freed in Destroy.
 */
using System;
using SBKMIPConstants;
using SBBufferUtils;
using SBKMIPEncodingCommon;
using SBStringList;
using SBKMIPCommon;
using SBUtils;
using SBKMIPAttributes;

namespace SBKMIPOperations
{
	
	public class TElKMIPDeriveKeyRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Zero means not set; the property setter accepts only 1 to 9.
		/// </summary>
		protected internal int FObjectType;
		
		protected internal TElStringList FUniqueIdentifiers;
		
		/// <summary>
		/// Zero means not set; the property setter accepts only 1 to 7.
		/// </summary>
		protected internal int FDerivationMethod;
		
		protected internal TElKMIPDerivationParameters FDerivationParameters;
		
		protected internal TElKMIPTemplateAttribute FTemplateAttribute;
		
		/// <summary>
		/// Any value outside 1 to 9 throws and leaves the previous value in place, so 0 cannot be
		/// assigned here and only Clear resets the field.
		/// </summary>
		protected internal void SetObjectType(int Value)
		{
			switch (Value)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
				case 9:
					FObjectType = Value;
					break;
				default:
					throw new EElKMIPError("Unknown Object Type");
			}
		}
		
		protected internal void SetDerivationMethod(int Value)
		{
			switch (Value)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
					FDerivationMethod = Value;
					break;
				default:
					throw new EElKMIPError("Unknown Derivation Method");
			}
		}
		
		/// <summary>
		/// Only an index at or past Count raises EElKMIPError here; a negative index is handed to
		/// the list indexer as is.
		/// </summary>
		protected internal string GetUniqueIdentifiers(int Index)
		{
			string Result;
			if (Index < FUniqueIdentifiers.Count)
				Result = FUniqueIdentifiers[Index];
			else
				throw new EElKMIPError("List index out of bounds");
			return Result;
		}
		
		protected internal int GetUniqueIdentifiersCount()
		{
			int Result = FUniqueIdentifiers.Count;
			return Result;
		}
		
		/// <summary>
		/// Resets the owned objects in place instead of freeing them, because the constructor
		/// creates them once and the other methods expect them to exist.
		/// </summary>
		protected internal override void Clear()
		{
			TElKMIPDeriveKeyRequest _this = this;
			base.Clear();
			FObjectType = 0;
			FDerivationMethod = 0;
			_this.ClearUniqueIdentifiers();
			FDerivationParameters.Clear();
			FTemplateAttribute.Clear();
		}
		
		public TElKMIPDeriveKeyRequest(byte[] UniqueID = null) : base(5, UniqueID)
		{
			FObjectType = 0;
			FDerivationMethod = 0;
			FUniqueIdentifiers = new TElStringList();
			FDerivationParameters = new TElKMIPDerivationParameters();
			FTemplateAttribute = new TElKMIPTemplateAttribute();
		}
		
		/// <summary>
		/// Both values go through the validating setters, so an out-of-range type or method throws
		/// during construction.
		/// </summary>
		public TElKMIPDeriveKeyRequest(int ObjectType, int DerivationMethod, byte[] UniqueID = null) : this(UniqueID)
		{
			TElKMIPDeriveKeyRequest _this = this;
			_this.SetObjectType(ObjectType);
			_this.SetDerivationMethod(DerivationMethod);
		}
		
		/// <summary>
		/// Frees the three owned objects before the base class tears down its own state.
		/// </summary>
		public override void Destroy()
		{
			object tempVar = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FTemplateAttribute = (TElKMIPTemplateAttribute) tempVar;
			object tempVar2 = FDerivationParameters;
			SBUtils.__Global.FreeAndNil(ref tempVar2);
			FDerivationParameters = (TElKMIPDerivationParameters) tempVar2;
			object tempVar3 = FUniqueIdentifiers;
			SBUtils.__Global.FreeAndNil(ref tempVar3);
			FUniqueIdentifiers = (TElStringList) tempVar3;
			base.Destroy();
		}
		
		/// <summary>
		/// Requires the base item to be set, a nonzero type and method, at least one identifier,
		/// and nested parameters and a template that report IsSet. Method 1 also needs a flagged
		/// iteration count and a non-empty salt; for example, method 1 with an 8-byte salt but no
		/// count set gives false.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = base.IsSet() && ((FObjectType > 0 && FUniqueIdentifiers.Count > 0 && FDerivationMethod > 0) && FDerivationParameters.IsSet() && FTemplateAttribute.IsSet());
			if (Result && FDerivationMethod == 1)
			{
				byte[] SaltBytes = FDerivationParameters.Salt;
				int SaltLength;
				if (SaltBytes != null)
					SaltLength = ((Array) SaltBytes).Length;
				else
					SaltLength = 0;
				Result = FDerivationParameters.IsSetIterationCount && SaltLength > 0;
			}
			return Result;
		}
		
		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (! IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			int i = 0;
			// RequestPayload holds the index of the payload child; the object type, each
			// identifier in list order, the method, the derivation parameters and the template
			// attribute are then appended under it in that order.
			int RequestPayload =  ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[RequestPayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, 5, FObjectType));
			for (i = 0; i <= FUniqueIdentifiers.Count - 1; i++)
			{
				ANode[RequestPayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifiers[i]));
			}
			ANode[RequestPayload].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_METHOD, 5, FDerivationMethod));
			// Written without a presence check, because IsSet has already required the derivation
			// parameters to be set.
			FDerivationParameters.SaveToNode(ANode[RequestPayload][ANode[RequestPayload].AddChildNode(null)]);
			FTemplateAttribute.SaveToNode(ANode[RequestPayload][ANode[RequestPayload].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
		}
		
		/// <summary>
		/// Every problem goes to ParsingError along with LiberalMode and the FLoadResult and
		/// FLoadErrorMessage fields by ref; what happens next is left to ParsingError, and when it
		/// returns, parsing goes on with the next child.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPDeriveKeyRequest _this = this;
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				bool ObjectTypePresent = false;
				bool DerivationMethodPresent = false;
				bool DerivationParametersPresent = false;
				bool TemplateAttributePresent = false;
				int i = 0;
				Clear();
				// A result of -1 means BaseLoadFromNode found no payload, which is reported as an
				// invalid batch item.
				int PayloadNodeIndex = _this.BaseLoadFromNode(ANode, true);
				if (PayloadNodeIndex > - 1)
				{
					TElKMIPNode PayloadNode =  ANode[PayloadNodeIndex];
					for (i = 0; i <= PayloadNode.ChildNodesCount - 1; i++)
					{
						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
						{
							if (ObjectTypePresent)
							{
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								ObjectTypePresent = true;
							}
							// The value is stored before it is range-checked and even when it
							// repeats, so the last object type read is the one kept.
							FObjectType = PayloadNode[i].ValueAsInteger;
							switch (FObjectType)
							{
								case 1:
								case 2:
								case 3:
								case 4:
								case 5:
								case 6:
								case 7:
								case 8:
								case 9:
									break;
								default:
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									break;
							}
						}
						else
						{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								// Identifiers may legitimately repeat, so each one is appended
								// with no duplicate check.
								_this.AddUniqueIdentifier(PayloadNode[i].ValueAsString);
							}
							else
							{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_METHOD))
							{
								if (DerivationMethodPresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									DerivationMethodPresent = true;
								}
								FDerivationMethod = PayloadNode[i].ValueAsInteger;
								switch (FDerivationMethod)
								{
									case 1:
									case 2:
									case 3:
									case 4:
									case 5:
									case 6:
									case 7:
										break;
									default:
										SBKMIPCommon.__Global.ParsingError(4, "Unknown Derivation Method", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										break;
								}
							}
							else
							{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_PARAMETERS))
							{
								if (DerivationParametersPresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									DerivationParametersPresent = true;
								}
								try
								{
									// The nested loader throws on a wrong tag; that exception is
									// turned into a ParsingError with code 5.
									FDerivationParameters.LoadFromNode(PayloadNode[i]);
								}
								catch (Exception)
								{
									SBKMIPCommon.__Global.ParsingError(5, "Invalid Derivation Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
							}
							else
							{
    						if (SBBufferUtils.__Global.CompareContent(PayloadNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
							{
								if (TemplateAttributePresent)
								{
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									TemplateAttributePresent = true;
								}
								try
								{
									FTemplateAttribute.LoadFromNode(PayloadNode[i]);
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
    			// This check runs even after a missing payload, so a missing payload can produce
    			// two reports.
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
		/// Throws unless Source is a derive-key request; the nested objects and the identifier list
		/// are filled in place by their own Assign methods rather than replaced.
		/// </summary>
		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (! (Source is TElKMIPDeriveKeyRequest))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FObjectType = (Source as TElKMIPDeriveKeyRequest).ObjectType;
			FUniqueIdentifiers.Assign((Source as TElKMIPDeriveKeyRequest).FUniqueIdentifiers);
			FDerivationMethod = (Source as TElKMIPDeriveKeyRequest).DerivationMethod;
			FDerivationParameters.Assign((Source as TElKMIPDeriveKeyRequest).DerivationParameters);
			FTemplateAttribute.Assign((Source as TElKMIPDeriveKeyRequest).TemplateAttribute);
		}
		
		public void RemoveUniqueIdentifier(int Index)
		{
			FUniqueIdentifiers.RemoveAt(Index);
		}
		
		public int AddUniqueIdentifier(string UniqueIdentifier)
		{
			int Result = FUniqueIdentifiers.Add(UniqueIdentifier);
			return Result;
		}
		
		public void ClearUniqueIdentifiers()
		{
			FUniqueIdentifiers.Clear();
		}
		
		public int ObjectType { get { return FObjectType; } set { TElKMIPDeriveKeyRequest _this = this; _this.SetObjectType(value); } }
		
		/// <summary>
		/// Read-only; identifiers are added and removed through AddUniqueIdentifier,
		/// RemoveUniqueIdentifier and ClearUniqueIdentifiers.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
		public string this[int Index] { get { TElKMIPDeriveKeyRequest _this = this; return _this.GetUniqueIdentifiers(Index); } }
		
		public int  UniqueIdentifiersCount { get { TElKMIPDeriveKeyRequest _this = this; return _this.GetUniqueIdentifiersCount(); } }
		
		public int DerivationMethod { get { return FDerivationMethod; } set { TElKMIPDeriveKeyRequest _this = this; _this.SetDerivationMethod(value); } }
		
		/// <summary>
		/// Has no setter; callers edit the owned instance directly, and it stays valid until
		/// Destroy.
		/// </summary>
		public TElKMIPDerivationParameters DerivationParameters { get { return FDerivationParameters; } }
		
		public TElKMIPTemplateAttribute TemplateAttribute { get { return FTemplateAttribute; } }
	}
}
