/*
 * Three XAdES element classes that read themselves from XML DOM elements and write themselves
 * back, each with a singleton MetaClass that creates instances by type. TElXMLEncapsulatedPKIData
 * keeps binary data as base64 element text, plus an Id and a numeric encoding code that maps to
 * and from an Encoding URI. TElXMLHashDataInfo keeps a uri attribute and a transform chain, and
 * GetHashData runs that chain over a context the caller attached (raw bytes or a DOM node).
 * TElXMLInclude keeps a URI and a referencedData flag, and ProcessIncludeData feeds bytes from its
 * attached context into a caller-supplied hash function. The contexts of both hashing classes are
 * set only through properties and are never serialized, so they must be set before hashing, or the
 * methods throw.
 */
using System;

using SBUtils;
using SBXMLDefs;
using SBXMLCore;
using SBHashFunction;
using SBXMLTransform;
using SBXMLSec;

namespace SBXMLAdES
{
	
	
	/// <summary>
	/// Element holding binary PKI data with an optional Id attribute and an encoding code from 1 to
	/// 5.
	/// </summary>
	public class TElXMLEncapsulatedPKIData : TElXMLAdESElement
	{
		protected internal byte[] FData;
		
		protected internal string FID;
		
		/// <summary>
		/// Codes 1 to 5 stand for DER, CER, BER, PER and XER, matching the Encoding URIs handled in
		/// LoadFromXML and SaveToXML; 1 (DER) is the default after construction and Clear.
		/// </summary>
		protected internal short FEncoding;
		
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement Result;
			Result = new TElXMLEncapsulatedPKIData(AVersion);
			return Result;
		}
		
		/// <summary>
		/// Stores the result of CloneArray rather than the caller's reference; Assign copies data
		/// the same way.
		/// </summary>
		protected internal void SetData(byte[] Value)
		{
			FData = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		/// <summary>
		/// Refuses any change when FVersion is 1, because that version neither reads nor writes the
		/// Encoding attribute. Other values are stored with no range check, so a value outside 1..5
		/// is only rejected later, when SaveToXML runs.
		/// </summary>
		protected internal void SetEncoding(short Value)
		{
			if (FVersion == 1)
			{
				throw new SBXMLDefs.EElXMLAdESError(726278, "Property not supported in specified XAdES version.");
			}
			FEncoding = Value;
		}
		
		public TElXMLEncapsulatedPKIData(short AVersion) : 
				this(AVersion, "EncapsulatedPKIData", false)
		{
		}
		
		public TElXMLEncapsulatedPKIData(short AVersion, string AName) : 
				this(AVersion, AName, false)
		{
		}
		
		/// <summary>
		/// Starts with an empty Id, zero-length data and encoding 1, the same state Clear restores.
		/// </summary>
		public TElXMLEncapsulatedPKIData(short AVersion, string AName, bool SupportedV141) : 
				base(AVersion, AName, SupportedV141)
		{
			FID = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FData, 0);
			FEncoding = 1;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FData);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}
		
		public override void Assign(TElXMLAdESElement Source)
		{
			// The type check runs before base.Assign, so a wrong source type fails without
			// changing any part of this object.
			if (!((Source) is TElXMLEncapsulatedPKIData))
			{
				throw new SBXMLDefs.EElXMLAdESError(726275, "Invalid type cast");
			}
			base.Assign(Source);
			FID = ((TElXMLEncapsulatedPKIData) Source).FID;
			FData = SBBufferUtils.__Global.CloneArray(((TElXMLEncapsulatedPKIData) Source).FData);
			FEncoding = ((TElXMLEncapsulatedPKIData) Source).FEncoding;
		}
		
		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FData, 0);
			FEncoding = 1;
		}
		
		/// <summary>
		/// Encoding is ignored here. An element with no Id and no data counts as empty whatever its
		/// encoding code is.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result;
			Result = (((FID != null) ? FID.Length : 0) == 0) && (((FData != null) ? FData.Length : 0) == 0);
			return Result;
		}
		
		/// <summary>
		/// Reads Id, then reads the Encoding attribute only when the version is not 1, then decodes
		/// the element's text content from base64 into FData.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			string AEncoding = default;
			base.LoadFromXML(Element);
			try
			{
				FID = Element["Id"];
				if (FVersion == 1)
				{
					FEncoding = 1;
				}
				else
				{
					AEncoding = SBStrUtils.__Global.StringTrim(Element["Encoding"]);
					if ((((AEncoding != null) ? AEncoding.Length : 0) == 0) || (AEncoding == "http://uri.etsi.org/01903/v1.2.2#DER"))
					{
						FEncoding = 1;
					}
					else
					{
						if (AEncoding == "http://uri.etsi.org/01903/v1.2.2#CER")
						{
							FEncoding = 2;
						}
						else
						{
							if (AEncoding == "http://uri.etsi.org/01903/v1.2.2#BER")
							{
								FEncoding = 3;
							}
							else
							{
								if (AEncoding == "http://uri.etsi.org/01903/v1.2.2#PER")
								{
									FEncoding = 4;
								}
								else
								{
									if (AEncoding == "http://uri.etsi.org/01903/v1.2.2#XER")
									{
										FEncoding = 5;
									}
									else
									{
										// An unrecognized URI silently falls back to DER. Loading
										// is lenient here, while SaveToXML throws on an unknown
										// code.
										FEncoding = 1;
									}
								}
							}
						}
					}
				}
				FData = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref AEncoding);
			}
		}
		
		/// <summary>
		/// Writes Id only when it is non-empty. Outside version 1, the Encoding attribute is always
		/// written, even for the default DER.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result = default;
			string AEncoding = default;
			Result = base.SaveToXML(Document, Formatter);
			if (((FID != null) ? FID.Length : 0) > 0)
			{
				Result["Id"] = FID;
			}
			try
			{
				if (FVersion != 1)
				{
					switch (FEncoding)
					{
						case 1:
							AEncoding = "http://uri.etsi.org/01903/v1.2.2#DER";
							break;
						case 2:
							AEncoding = "http://uri.etsi.org/01903/v1.2.2#CER";
							break;
						case 3:
							AEncoding = "http://uri.etsi.org/01903/v1.2.2#BER";
							break;
						case 4:
							AEncoding = "http://uri.etsi.org/01903/v1.2.2#PER";
							break;
						case 5:
							AEncoding = "http://uri.etsi.org/01903/v1.2.2#XER";
							break;
						default:
							// This branch is reached for codes such as 0 or 6 set through the
							// Encoding property. The exception leaves Result already created, with
							// its Id attribute already set.
							throw new SBXMLDefs.EElXMLAdESError(726277, "ASN.1 data encoding method not supported.");
					}
					Result["Encoding"] = AEncoding;
				}
				// AEncoding is reused to hold the base64 text of FData, so the finally block
				// releases whichever string it last held.
				AEncoding = SBXMLUtils.__Global.ConvertToBase64String(FData);
				SBXMLCore.TElXMLCustomFormatter.AppendText(Formatter, Result, AEncoding, 1);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref AEncoding);
			}
			return Result;
		}
		
		public byte[] Data
		{
			get
			{
				return FData;
			}
			set
			{
				this.SetData(value);
			}
		}
		
		public string ID
		{
			get
			{
				return FID;
			}
			set
			{
				FID = value;
			}
		}
		
		public short Encoding
		{
			get
			{
				return FEncoding;
			}
			set
			{
				this.SetEncoding(value);
			}
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLEncapsulatedPKIData.MetaClass.Instance;
		}

		public new class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			
			public static new readonly MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLEncapsulatedPKIData);
			}

			public Object Create(short AVersion)
			{
				return new TElXMLEncapsulatedPKIData(AVersion);
			}

			public Object Create(short AVersion, string AName)
			{
				return new TElXMLEncapsulatedPKIData(AVersion, AName);
			}

			public override Object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLEncapsulatedPKIData(AVersion, AName, SupportedV141);
			}
		}
	}
	
	/// <summary>
	/// Element with a uri attribute and a Transforms chain. URIData and URINode are runtime inputs
	/// for GetHashData and are not part of its XML.
	/// </summary>
	public class TElXMLHashDataInfo : TElXMLAdESElement
	{
		protected internal SBXMLTransform.TElXMLTransformChain FTransformChain;
		
		protected internal string FURI;
		
		protected internal byte[] FURIData;
		
		protected internal SBXMLCore.TElXMLDOMNode FURINode;

		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement Result;
			Result = new TElXMLHashDataInfo(AVersion);
			return Result;
		}
		
		public TElXMLHashDataInfo(short AVersion) : 
				this(AVersion, "HashDataInfo", false)
		{
		}
		
		public TElXMLHashDataInfo(short AVersion, string AName) : 
				this(AVersion, AName, false)
		{
		}
		
		public TElXMLHashDataInfo(short AVersion, string AName, bool SupportedV141) : 
				base(AVersion, AName, SupportedV141)
		{
			// The chain is given this element's namespace URI, the same one LoadFromXML uses to
			// find the Transforms child.
			FTransformChain = new SBXMLTransform.TElXMLTransformChain(FNamespaceURI);
			FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		public override void Destroy()
		{
			// The transform chain is freed here, while FURINode is only set to null.
			object o = this.FTransformChain;
			SBUtils.__Global.FreeAndNil(ref o);
			FTransformChain = (SBXMLTransform.TElXMLTransformChain) o;
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseArray(ref FURIData);
			FURINode = null;
			base.Destroy();
		}
		
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		/// <summary>
		/// Resets the uri and empties the chain but leaves URIData and URINode unchanged. IsAlive
		/// guards against a chain that was freed or replaced with null through the property.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			if (SBUtils.__Global.IsAlive(FTransformChain))
			{
				FTransformChain.Clear();
			}
		}
		
		public override bool IsEmpty()
		{
			bool Result;
			// Empty means no uri and no transforms. Any attached URIData or URINode does not
			// count.
			Result = (((FURI != null) ? FURI.Length : 0) == 0) && (FTransformChain.Count == 0);
			return Result;
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement I;
			base.LoadFromXML(Element);
			FURI = Element["uri"];
			// Transforms is optional. When it is missing, the chain is left exactly as it was
			// before the call.
			I = SBXMLSec.__Global.FindChildElementXAdES(Element, "Transforms", FNamespaceURI);
			if (I != null)
			{
				FTransformChain.LoadFromXML(I);
			}
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			Result = base.SaveToXML(Document, Formatter);
			Result["uri"] = FURI;
			// The transform chain is serialized as a child of the uri-bearing element, even when
			// it holds no transforms.
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTransformChain, Document);
			return Result;
		}
		
		/// <summary>
		/// Uses URIData when it has bytes, otherwise URINode, otherwise throws 725505. A
		/// zero-length URIData counts as absent, so an empty array together with a node still
		/// transforms the node.
		/// </summary>
		public byte[] GetHashData()
		{
			byte[] Result = default;
			if (((FURIData != null) ? FURIData.Length : 0) > 0)
			{
				Result = FTransformChain.TransformData(FURIData, 1);
			}
			else
			{
				if (FURINode != null)
				{
					Result = FTransformChain.TransformData(FURINode, 1);
				}
				else
				{
					throw new SBXMLDefs.EElXMLAdESError(725505, "Reference requires a context");
				}
			}
			return Result;
		}
		
		public SBXMLTransform.TElXMLTransformChain TransformChain
		{
			get
			{
				return FTransformChain;
			}
			set
			{
				FTransformChain = value;
			}
		}
		
		public string URI
		{
			get
			{
				return FURI;
			}
			set
			{
				FURI = value;
			}
		}
		
		public byte[] URIData
		{
			get
			{
				return FURIData;
			}
			set
			{
				FURIData = value;
			}
		}
		
		public SBXMLCore.TElXMLDOMNode URINode
		{
			get
			{
				return FURINode;
			}
			set
			{
				FURINode = value;
			}
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLHashDataInfo.MetaClass.Instance;
		}

		public new class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			
			public static new readonly MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLHashDataInfo);
			}

			public Object Create(short AVersion)
			{
				return new TElXMLHashDataInfo(AVersion);
			}

			public Object Create(short AVersion, string AName)
			{
				return new TElXMLHashDataInfo(AVersion, AName);
			}

			public override Object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLHashDataInfo(AVersion, AName, SupportedV141);
			}
		}
	}
	
	/// <summary>
	/// Element naming included data by URI. ProcessIncludeData hashes the data behind it using one
	/// of three caller-attached contexts, picked in a fixed order.
	/// </summary>
	public class TElXMLInclude : TElXMLAdESElement
	{
		/// <summary>
		/// Decides whether the attached node or reference is treated as a ds:Reference to resolve,
		/// or hashed directly.
		/// </summary>
		protected internal bool FReferencedData;
		
		protected internal string FURI;
		
		protected internal byte[] FURIData;
		
		protected internal SBXMLCore.TElXMLDOMNode FURINode;
		
		protected internal SBXMLSec.TElXMLReference FURIReference;
		
		protected internal override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement Result;
			Result = new TElXMLInclude(AVersion);
			return Result;
		}
		
		public TElXMLInclude(short AVersion) : 
				this(AVersion, "Include", false)
		{
		}
		
		public TElXMLInclude(short AVersion, string AName) : 
				this(AVersion, AName, false)
		{
		}
		
		/// <summary>
		/// Starts with no URI, empty data, no node or reference, and referencedData false, the same
		/// state Clear restores.
		/// </summary>
		public TElXMLInclude(short AVersion, string AName, bool SupportedV141) : 
				base(AVersion, AName, SupportedV141)
		{
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FURIData, 0);
			FURINode = null;
			FURIReference = null;
			FReferencedData = false;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseArray(ref FURIData);
			FURINode = null;
			FURIReference = null;
			base.Destroy();
		}
		
		public override void Assign(TElXMLAdESElement Source)
		{
			throw new SBXMLDefs.EElXMLAdESError("Not implemented");
		}
		
		public override void Clear()
		{
			base.Clear();
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FURIData, 0);
			FURINode = null;
			FURIReference = null;
			FReferencedData = false;
		}
		
		/// <summary>
		/// Only the URI decides emptiness. The flag and the contexts are ignored.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result;
			Result = ((FURI != null) ? FURI.Length : 0) == 0;
			return Result;
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			string AReferencedData = default;
			base.LoadFromXML(Element);
			// Case and whitespace are normalized, so "TRUE" and " 1 " both give true. A missing
			// attribute, or any other text, gives false.
			AReferencedData = SBStrUtils.__Global.StringToLowerInvariant(SBStrUtils.__Global.StringTrim(Element["referencedData"]));
			FReferencedData = (AReferencedData == "true") || (AReferencedData == new string('1', 1));
			// Prefers the "URI" attribute and falls back to lowercase "uri" only when "URI" is
			// empty. SaveToXML always writes "URI".
			FURI = Element["URI"];
			if (((FURI != null) ? FURI.Length : 0) == 0)
			{
				FURI = Element["uri"];
			}
			SBUtils.__Global.ReleaseString(ref AReferencedData);
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement Result;
			Result = base.SaveToXML(Document, Formatter);
			Result["URI"] = FURI;
			// When the flag is false, "false" is written only if the context is a reference object
			// or an element in the xmldsig namespace whose local name is "reference", ignoring
			// case. Otherwise the attribute is left out.
			if (FReferencedData)
			{
				Result["referencedData"] = "true";
			}
			else
			{
				if ((FURIReference != null) || (((FURINode != null) && (FURINode.NodeType == 1)) && (((SBXMLCore.TElXMLDOMElement) FURINode).NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") && (SBStrUtils.__Global.StringToLowerInvariant(((SBXMLCore.TElXMLDOMElement) FURINode).LocalName) == "reference")))
				{
					Result["referencedData"] = "false";
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Context priority is non-empty URIData, then URIReference, then URINode. When none is
		/// set, error 726281 is thrown. Every path that yields bytes ends in a single
		/// HashFunc.Update call, and the reference path returns earlier.
		/// </summary>
		public void ProcessIncludeData(short CanonicalizationMethod, SBHashFunction.TElHashFunction HashFunc)
		{
			TElXMLReference AReference = default;
			TElXMLDOMNode AnElementForTransform = default;
			byte[] ABuffer = default;
			string AId = default;
			ABuffer = SBUtils.__Global.EmptyArray();
			try
			{
				if (((FURIData != null) ? FURIData.Length : 0) > 0)
				{
					// Raw bytes are hashed as given, with no canonicalization and no regard to the
					// referencedData flag.
					ABuffer = FURIData;
				}
				else
				{
					if (FURIReference != null)
					{
						// A reference context is valid only when referencedData is true. Otherwise
						// error 726282 is thrown.
						if (!FReferencedData)
						{
							throw new SBXMLDefs.EElXMLAdESError(726282, "Include has a wrong context.");
						}
						// Hashing is handed to the reference's own ProcessData together with
						// HashFunc, and the early return skips the Update call at the end.
						FURIReference.ProcessData(HashFunc, CanonicalizationMethod);
						return;
					}
					if (FURINode != null)
					{
						if (!FReferencedData)
						{
							// A non-referenced node is hashed as its canonical outer XML, encoded
							// to UTF-8. AId is reused only as a temporary string here.
							AId = FURINode.GetOuterXMLCanonical(CanonicalizationMethod);
							ABuffer = SBStrUtils.__Global.StrToUTF8(AId);
						}
						else
						{
							// A referenced node must be an element, NodeType 1, because it is
							// loaded as a ds:Reference.
							if (FURINode.NodeType != 1)
							{
								throw new SBXMLDefs.EElXMLAdESError(726282, "Include has a wrong context.");
							}
							AReference = new SBXMLSec.TElXMLReference();
							try
							{
								AReference.LoadFromXML((SBXMLCore.TElXMLDOMElement) FURINode);
								AnElementForTransform = null;
								// An empty reference URI selects the whole document element.
								// Otherwise, an id taken from the URI by ExtractIdFromLocalURI is
								// searched for from the document root. A URI yielding no id, or an
								// id with no matching element, ends in error 725505.
								if (((AReference.URI != null) ? AReference.URI.Length : 0) == 0)
								{
									AnElementForTransform = FURINode.OwnerDocument.DocumentElement;
								}
								else
								{
									if (SBXMLUtils.__Global.ExtractIdFromLocalURI(AReference.URI, out AId) && ((((AId != null) ? AId.Length : 0)) > 0))
									{
										AnElementForTransform = SBXMLUtils.__Global.FindElementById(FURINode.OwnerDocument.DocumentElement, AId);
									}
								}
								if (AnElementForTransform == null)
								{
									throw new SBXMLDefs.EElXMLAdESError(725505, "Reference requires a context");
								}
								// The bytes hashed are the output of the reference's own transform
								// chain, not the canonical XML of the Reference element itself.
								ABuffer = AReference.TransformChain.TransformData(AnElementForTransform, CanonicalizationMethod);
							}
							finally
							{
								// The temporary reference is freed in this finally block on every
								// path, including when the lookup throws.
								object o = AReference;
								SBUtils.__Global.FreeAndNil(ref o);
								AReference = (SBXMLSec.TElXMLReference) o;
							}
						}
					}
					else
					{
						throw new SBXMLDefs.EElXMLAdESError(726281, "Include require context.");
					}
				}
				// An empty buffer, for example from a node whose canonical form is empty, leaves
				// the hash untouched.
				if (((ABuffer != null) ? ABuffer.Length : 0) > 0)
				{
					HashFunc.Update(ABuffer, 0, ((ABuffer != null) ? ABuffer.Length : 0));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ABuffer);
				SBUtils.__Global.ReleaseString(ref AId);
			}
		}
		
		public bool ReferencedData
		{
			get
			{
				return FReferencedData;
			}
			set
			{
				FReferencedData = value;
			}
		}
		
		public string URI
		{
			get
			{
				return FURI;
			}
			set
			{
				FURI = value;
			}
		}
		
		public byte[] URIData
		{
			get
			{
				return FURIData;
			}
			set
			{
				FURIData = value;
			}
		}
		
		public SBXMLCore.TElXMLDOMNode URINode
		{
			get
			{
				return FURINode;
			}
			set
			{
				FURINode = value;
			}
		}
		
		public SBXMLSec.TElXMLReference URIReference
		{
			get
			{
				return FURIReference;
			}
			set
			{
				FURIReference = value;
			}
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLInclude.MetaClass.Instance;
		}

		public new class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			
			public static new readonly MetaClass Instance;
			
			protected internal MetaClass()
			{
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElXMLInclude);
			}

			public Object Create(short AVersion)
			{
				return new TElXMLInclude(AVersion);
			}

			public Object Create(short AVersion, string AName)
			{
				return new TElXMLInclude(AVersion, AName);
			}

			public override Object Create(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLInclude(AVersion, AName, SupportedV141);
			}
		}
	}
}
