/*
 * Models two KMIP request batch items, Notify and Put, each extending TElKMIPRequestBatchItem with
 * its own payload fields. SaveToNode rejects incomplete items through IsSet, lets the base class
 * write its part, then appends one Request Payload child holding the fields in a fixed order.
 * LoadFromNode checks the batch item tag, clears the item, asks BaseLoadFromNode for the payload
 * child, and dispatches each payload child by tag, with a flag per single-valued field to catch
 * duplicates. It then re-runs IsSet. Each item owns its attribute list, and Put also owns its
 * object, and Destroy releases them.
 */
using System;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;

namespace SBKMIPOperations
{
	public class __Global
	{
	}
	public class Unit : __Global
	{
	}
	/// <summary>
	/// The Notify operation is used by the client to notify the server of pertinent
	/// information associated with a Managed Cryptographic Object.
	/// </summary>
	public class TElKMIPNotifyRequest : TElKMIPRequestBatchItem
	{

		/// <summary>
		/// Empty string counts as unset, so IsSet stays false until an identifier is supplied.
		/// </summary>
		protected internal string FUniqueIdentifier;

		/// <summary>
		/// Owned list: created in the constructor, emptied by Clear, freed only in Destroy.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPAttributesList FAttributes;
		/// <summary>
		/// LoadFromNode calls this before parsing so values from an earlier load cannot survive;
		/// the list instance is kept and only emptied.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FAttributes.Clear();
		}

		/// <summary>
		/// The base constructor receives 27 and UniqueID; with the default empty identifier the
		/// item is incomplete until one is assigned.
		/// </summary>
		public TElKMIPNotifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(27, UniqueID)
		{
			this.FUniqueIdentifier = UniqueIdentifier;
			this.FAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
		}

		public override void Destroy()
		{
			// FreeAndNil takes a ref object parameter, so the typed field goes through a local
			// object variable and is cast back afterwards.
			object obj = this.FAttributes;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FAttributes = (SBKMIPAttributes.TElKMIPAttributesList)obj;
			base.Destroy();
		}

		/// <summary>
		/// Checks whether the object is in a complete state (i.e. has no undefined required fields).
		/// </summary>
		public override bool IsSet()
		{
			// All three must hold: complete base fields, a non-empty identifier and an attribute
			// list that reports itself set.
			bool result = base.IsSet() && (this.FUniqueIdentifier != "") && this.FAttributes.IsSet();
			return result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			// Checked before base.SaveToNode, so an incomplete item throws without adding anything
			// to ANode.
			if (!this.IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			// The returned index addresses the payload node for every child written below.
			int requestPayloadIndex = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, this.FUniqueIdentifier));
			if (FAttributes.IsSet())
				this.FAttributes.SaveToParentNode(ANode[requestPayloadIndex]);
		}

		/// <summary>
		/// Every problem goes to ParsingError with LiberalMode and references to FLoadResult and
		/// FLoadErrorMessage, so the outcome can be recorded on the item.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPNotifyRequest self = this;
			int attrCount = 0;
			int i = 0;
			SBKMIPAttributes.TElKMIPAttributeFactory tempAttributeFactory = null;
			bool uniqueIDC = false;
			if (!SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			this.Clear();
			// Returns the index of the payload child in ANode; a negative value leads to the
			// Invalid Batch Item report in the else branch.
			int requestPayloadIndex = self.BaseLoadFromNode(ANode, true);
			if (requestPayloadIndex > -1)
			{
				{
					TElKMIPNode tempNode = ANode[requestPayloadIndex];
					// The last index is computed first; below zero skips the loop, otherwise it is
					// raised to the child count for the do-while test. Three children: 2, then 3,
					// visiting i = 0, 1, 2; no children: -1, no iteration.
					int tempNodeChildNodesCount = tempNode.ChildNodesCount - 1;
					i = 0;
					if (i <= tempNodeChildNodesCount)
					{
						tempNodeChildNodesCount++;
						do
						{
							// Check whether the next node contains Unique Identifier
							if (SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								// A repeated identifier is reported with code 3, but the
								// assignment still runs, so the last occurrence wins.
								if (uniqueIDC)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									uniqueIDC = true;
								// Load Unique Identifier
								this.FUniqueIdentifier = tempNode[i].ValueAsString;
							}
							else
							{
								// Attribute nodes may repeat; any tag that is neither the
								// identifier nor Attribute is reported as unknown with code 2.
								if (SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
								{
									// Check whether the next node contains Attribute
									// Create corresponding TElKMIPAttribute instance
									tempAttributeFactory = new SBKMIPAttributes.TElKMIPAttributeFactory();
									try
									{
										try
										{
											// Add returns the position of the new entry, which is
											// then used to load it from the same node.
											attrCount = this.FAttributes.Add(tempAttributeFactory.CreateInstance(tempNode[i]));
											this.FAttributes[attrCount].LoadFromNode(tempNode[i]);
										}
										catch (Exception)
										{
											// Any exception from creating or loading the attribute
											// becomes an Invalid Attribute report instead of
											// leaving the method.
											SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										}
									}
									finally
									{
										// Runs in finally, so the per-attribute factory is freed
										// whether or not loading succeeded.
										object tempObj = tempAttributeFactory;
										SBUtils.__Global.FreeAndNil(ref tempObj);
										tempAttributeFactory = (SBKMIPAttributes.TElKMIPAttributeFactory)tempObj;
									}
								}
								else
									SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							i++;
						} while (i != tempNodeChildNodesCount);
					}
				}
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			// Catches payloads that parsed without errors but still lack the identifier or set
			// attributes.
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			// Checked before base.Assign, so a wrong source throws without changing this item.
			if (!(Source is TElKMIPNotifyRequest))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = (Source as TElKMIPNotifyRequest).UniqueIdentifier;
			// The source list is handed to this item's own list's Assign, so the owned instance
			// stays in place.
			FAttributes.Assign((Source as TElKMIPNotifyRequest).Attributes);
		}

		/// <summary>
		/// Determines the Managed Object stored by the server to be modified.
		/// </summary>
		public string UniqueIdentifier
		{
			get
			{
				return FUniqueIdentifier;
			}
			set
			{
				// No validation; an empty value only shows up as IsSet returning false.
				FUniqueIdentifier = value;
			}
		}

		/// <summary>
		/// Specifies a list of attributes associated with the Managed Object that
		/// are to be assigned/updated by the server.
		/// </summary>
		public SBKMIPAttributes.TElKMIPAttributesList Attributes
		{
			get
			{
				// Returns the owned list itself; with no setter, callers fill this instance, which
				// Destroy frees.
				return FAttributes;
			}
		}

	}
	/// <summary>
	/// This operation is used to put a Managed Cryptographic Object on a server.
	/// </summary>
	public class TElKMIPPutRequest : TElKMIPRequestBatchItem
	{

		protected internal string FUniqueIdentifier;

		/// <summary>
		/// SetPutFunction accepts only 1 or 2; 0 means unset. With 2, IsSet also requires
		/// FReplacedUniqueIdentifier.
		/// </summary>
		protected internal int FPutFunction;

		/// <summary>
		/// Written whenever non-empty, but required only when FPutFunction is 2.
		/// </summary>
		protected internal string FReplacedUniqueIdentifier;

		/// <summary>
		/// Owned object; null until set, released by SetPutObject, Clear and Destroy.
		/// </summary>
		protected internal SBKMIPCommon.TElKMIPObject FPutObject;

		protected internal SBKMIPAttributes.TElKMIPAttributesList FAttributes;
		/// <summary>
		/// Both bounds are checked: 1 and 2 pass, while 0 or 3 throws Unknown Put Function and
		/// leaves the field unchanged.
		/// </summary>
		protected internal void SetPutFunction(int Value)
		{
			int tempValue = Value;

			if ((tempValue >= 1) & (tempValue <= 2))
				FPutFunction = Value;
			else
				throw new SBKMIPConstants.EElKMIPError("Unknown Put Function");
		}

		/// <summary>
		/// The previous object is freed before the new one is built. FPutObject then comes from the
		/// factory's CreateInstance(Value) and is filled from Value with Assign. A null Value stops
		/// after the release step.
		/// </summary>
		protected internal void SetPutObject(SBKMIPCommon.TElKMIPObject Value)
		{
			// Free old
			object tmpObj;
			if (FPutObject != null)
			{
				tmpObj = FPutObject;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FPutObject = (SBKMIPCommon.TElKMIPObject)tmpObj;
			}
			if (Value != null)
			{
				// Copy new
				SBKMIPCommon.TElKMIPObjectFactory tempObjectFactory = new SBKMIPCommon.TElKMIPObjectFactory();
				try
				{
					try
					{
						this.FPutObject = tempObjectFactory.CreateInstance(Value);
						this.FPutObject.Assign(Value);
					}
					catch (Exception)
					{
						// The catch only rethrows; the finally block frees the factory on success
						// and failure alike.
						throw;
					}
				}
				finally
				{
					tmpObj = tempObjectFactory;
					SBUtils.__Global.FreeAndNil(ref tmpObj);
					tempObjectFactory = (SBKMIPCommon.TElKMIPObjectFactory)tmpObj;
				}
			}
		}

		/// <summary>
		/// Releases the held object and empties the attribute list while keeping the list instance.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			FPutFunction = 0;
			FReplacedUniqueIdentifier = "";
			if (FPutObject != null)
			{
				object tmpObj = FPutObject;
				SBUtils.__Global.FreeAndNil(ref tmpObj);
				FPutObject = (SBKMIPCommon.TElKMIPObject)tmpObj;
			}
			FAttributes.Clear();
		}

		/// <summary>
		/// The base constructor receives 28 and UniqueID; every payload field starts unset.
		/// </summary>
		public TElKMIPPutRequest(byte[] UniqueID = null) : base(28, UniqueID)
		{
			this.FPutObject = null;
			this.FAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
			this.FUniqueIdentifier = "";
			this.FPutFunction = 0;
			this.FReplacedUniqueIdentifier = "";
			
		}

		/// <summary>
		/// A PutFunction outside 1..2 makes this constructor throw. FPutObject still holds its
		/// default null, so SetPutObject skips the release and only copies a non-null PutObject.
		/// </summary>
		public TElKMIPPutRequest(string UniqueIdentifier, int PutFunction, SBKMIPCommon.TElKMIPObject PutObject, byte[] UniqueID = null) : base(28, UniqueID)
		{
			TElKMIPPutRequest self = this;
			this.FAttributes = new SBKMIPAttributes.TElKMIPAttributesList();
			this.FReplacedUniqueIdentifier = "";
			this.FUniqueIdentifier = UniqueIdentifier;
			self.SetPutFunction(PutFunction);
			self.SetPutObject(PutObject);
			
		}

		public override void Destroy()
		{
			object tempObj = this.FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			this.FAttributes = (SBKMIPAttributes.TElKMIPAttributesList)tempObj;
			if (this.FPutObject != null)
			{
				tempObj = this.FPutObject;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				this.FPutObject = (SBKMIPCommon.TElKMIPObject)tempObj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Checks whether the object is in a complete state (i.e. has no undefined required fields).
		/// </summary>
		public override bool IsSet()
		{
			// Requires a non-empty identifier, a function above 0 and a complete object. Example:
			// function 2 with an empty ReplacedUniqueIdentifier yields false, so SaveToNode
			// throws.
			bool result = base.IsSet() && (this.FUniqueIdentifier != "") && (this.FPutFunction > 0) && (this.FPutObject != null) && this.FPutObject.IsSet();
			if (result && (this.FPutFunction == 2))
				result = this.FReplacedUniqueIdentifier != "";
			return result;
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!this.IsSet())
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			// Payload children follow this order: identifier, function, optional replaced
			// identifier, object, attributes.
			int requestPayloadIndex = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, this.FUniqueIdentifier));
			ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUT_FUNCTION, 5, FPutFunction, null));
			if (FReplacedUniqueIdentifier != "")
				ANode[requestPayloadIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER, 7, FReplacedUniqueIdentifier));
			if (FPutObject != null)
				this.FPutObject.SaveToNode(ANode[requestPayloadIndex][ANode[requestPayloadIndex].AddChildNode(null)]);
			if (FAttributes.IsSet())
				this.FAttributes.SaveToParentNode(ANode[requestPayloadIndex]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPPutRequest self = this;
			int attrCount = 0;
			int i = 0;
			SBKMIPAttributes.TElKMIPAttributeFactory tempAttributeFactory = null;
			SBKMIPCommon.TElKMIPObjectFactory tmpObjectFactory = null;
			// One flag per single-valued field: the first occurrence sets it, and any later one is
			// reported with code 3.
			bool uniqueIDC = false;
			bool futureIDC = false;
			bool replaceUniqueIDC = false;
			bool objectC = false;
			if (!SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
				SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			this.Clear();
			int requestPayloadIndex = self.BaseLoadFromNode(ANode, true);
			if (requestPayloadIndex > -1)
			{
				{
					TElKMIPNode tempNode = ANode[requestPayloadIndex];
					// The same bound handling as in Notify: an empty payload skips the loop, and
					// otherwise indexes 0 to count - 1 are visited.
					int tempNodeChildNodesCount = tempNode.ChildNodesCount - 1;
					i = 0;
					if (i <= tempNodeChildNodesCount)
					{
						tempNodeChildNodesCount++;
						do
						{
							// Check whether the next node contains Unique Identifier
							if (SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
							{
								if (uniqueIDC)
									SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								else
									uniqueIDC = true;
								// Load Unique Identifier
								this.FUniqueIdentifier = tempNode[i].ValueAsString;
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUT_FUNCTION))
								{
									// Check whether the next node contains Put Function
									if (futureIDC)
										SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									else
										futureIDC = true;
									// Load Put Function
									this.FPutFunction = tempNode[i].ValueAsInteger;
									// The value is read straight into the field, bypassing
									// SetPutFunction. An out-of-range number such as 3 is reported
									// with code 4 instead of throwing.
									int tempInt = this.FPutFunction;
									if (!((tempInt >= 1) & (tempInt <= 2)))
										SBKMIPCommon.__Global.ParsingError(4, "Unknown Put Function", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER))
									{
										// Check whether the next node contains Replaced Unique Identifier
										if (replaceUniqueIDC)
											SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										else
											replaceUniqueIDC = true;
										// Load Replaced Unique Identifier
										this.FReplacedUniqueIdentifier = tempNode[i].ValueAsString;
									}
									else
									{
										object tempObj;
										// Eight object tags are accepted: Certificate, Symmetric
										// Key, Public Key, Private Key, Split Key, Secret Data,
										// Opaque Object and PGP Key.
										if ((SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_OBJECT) || SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY)))
										{
											// Check whether the next node contains Managed Object
											if (objectC)
												SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
											else
												objectC = true;
											// Create corresponding TElKMIPObject instance
											tmpObjectFactory = new SBKMIPCommon.TElKMIPObjectFactory();
											try
											{
												try
												{
													// The factory chooses the object class from the tag
													// name, and the object then loads itself from the
													// same node.
													this.FPutObject = tmpObjectFactory.CreateInstance(tempNode[i].TagName);
													// Load Managed Object
													this.FPutObject.LoadFromNode(tempNode[i]);
												}
												catch (Exception)
												{
													// If creation failed, FPutObject stays null, so the
													// final IsSet check also reports the item.
													SBKMIPCommon.__Global.ParsingError(5, "Invalid Object", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
												}
											}
											finally
											{
												tempObj = tmpObjectFactory;
												SBUtils.__Global.FreeAndNil(ref tempObj);
												tmpObjectFactory = (SBKMIPCommon.TElKMIPObjectFactory)tempObj;
											}
										}
										else
										{
											// Attributes are handled as in Notify; an unmatched
											// tag is reported as unknown with code 2.
											if (SBBufferUtils.__Global.CompareContent(tempNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
											{
												// Check whether the next node contains Attribute
												// Create corresponding TElKMIPAttribute instance
												tempAttributeFactory = new SBKMIPAttributes.TElKMIPAttributeFactory();
												try
												{
													try
													{
														attrCount = this.FAttributes.Add(tempAttributeFactory.CreateInstance(tempNode[i]));
														this.FAttributes[attrCount].LoadFromNode(tempNode[i]);
													}
													catch (Exception)
													{
														SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
													}
												}
												finally
												{
													tempObj = tempAttributeFactory;
													SBUtils.__Global.FreeAndNil(ref tempObj);
													tempAttributeFactory = (SBKMIPAttributes.TElKMIPAttributeFactory)tempObj;
												}
											}
											else
												SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
										}
									}
								}
							}
							i++;
						} while (i != tempNodeChildNodesCount);
					}
				}
			}
			else
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			// Rules spanning fields, such as function 2 needing a replaced identifier, are
			// enforced here after all children.
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			TElKMIPPutRequest self = this;
			// The source is checked first, so a mismatched source throws before any field changes.
			if (!(Source is TElKMIPPutRequest))
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FUniqueIdentifier = (Source as TElKMIPPutRequest).UniqueIdentifier;
			FPutFunction = (Source as TElKMIPPutRequest).PutFunction;
			FReplacedUniqueIdentifier = (Source as TElKMIPPutRequest).ReplacedUniqueIdentifier;
			FAttributes.Assign((Source as TElKMIPPutRequest).Attributes);
			// The scalars are copied directly, and PutFunction skips validation. The object goes
			// through SetPutObject, which releases the current one and fills a factory-built one
			// from the source's object.
			self.SetPutObject((Source as TElKMIPPutRequest).PutObject);
		}

		/// <summary>
		/// Identifies the managed object to be put.
		/// </summary>
		public string UniqueIdentifier
		{
			get
			{
				return FUniqueIdentifier;
			}
			set
			{
				// No validation; IsSet reports an empty value.
				FUniqueIdentifier = value;
			}
		}

		/// <summary>
		/// Indicates the function to be performed by the server.
		/// </summary>
		public int PutFunction
		{
			get
			{
				return FPutFunction;
			}
			set
			{
				TElKMIPPutRequest self = this;
				// Setting anything but 1 or 2 throws.
				self.SetPutFunction(value);
			}
		}

		/// <summary>
		/// Specifies the unique identifier of an object that is to be replaced.
		/// </summary>
		public string ReplacedUniqueIdentifier
		{
			get
			{
				return FReplacedUniqueIdentifier;
			}
			set
			{
				// IsSet checks this only when PutFunction is 2.
				FReplacedUniqueIdentifier = value;
			}
		}

		/// <summary>
		/// Specifies the managed object to be stored by the server.
		/// </summary>
		public SBKMIPCommon.TElKMIPObject PutObject
		{
			get
			{
				// Returns the owned instance, which is freed on replacement, Clear or Destroy.
				return FPutObject;
			}
			set
			{
				TElKMIPPutRequest self = this;
				// Releases the current object; a non-null value is then copied into a
				// factory-built object.
				self.SetPutObject(value);
			}
		}

		/// <summary>
		/// Specifies the set of attributes to be applied to the managed object.
		/// </summary>
		public SBKMIPAttributes.TElKMIPAttributesList Attributes
		{
			get
			{
				// Owned list without a setter; fill this instance instead of replacing it.
				return FAttributes;
			}
		}

	}
}
