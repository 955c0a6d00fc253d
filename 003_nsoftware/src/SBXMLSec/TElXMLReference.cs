/*
 * Represents one XML Signature Reference entry: it reads and writes the Reference element with its
 * Transforms, DigestMethod and DigestValue children, and computes the digest of the content the
 * reference is bound to. The caller binds content through one of several sources: a byte buffer, a
 * DOM node, a node set, a stream slice, or the empty-data flag. ProcessData and GetReferencedData
 * check these sources in a fixed priority order and pass the chosen data through the transform
 * chain. UpdateDigestValue creates a hash function for the digest method, feeds it through
 * ProcessData and stores the result. When no source is bound, the OnProcessData handler gets the
 * chance to feed the hash itself.
 */
namespace SBXMLSec
{
	public class TElXMLReference : SBXMLCore.TElXMLCustomElement
	{
		/// <summary>
		/// Numeric digest method code. It is mapped to and from the Algorithm URI and to a hash
		/// algorithm by the __Global helpers, and it defaults to 1.
		/// </summary>
		protected internal short FDigestMethod;
		
		protected internal byte[] FDigestValue;
		
		/// <summary>
		/// Parameter object owned by this reference. It is freed when the method changes, on Clear
		/// and on Destroy, and it is created only for method value 8, by loading or by cloning.
		/// </summary>
		protected internal TElXMLAlgorithmParameters FDigestMethodParameters;
		
		protected internal string FID;
		
		protected internal string FRefType;
		
		protected internal string FURI;
		
		/// <summary>
		/// When non-empty, this buffer takes priority over every other content source in
		/// ProcessData and GetReferencedData.
		/// </summary>
		protected internal byte[] FURIData;
		
		protected internal SBXMLCore.TElXMLDOMNode FURINode;
		
		protected internal SBXMLCore.TElXMLNodeSet FURINodes;
		
		/// <summary>
		/// The stream source is read from FURIStreamOffset. A count of 0, or one larger than what
		/// remains, means read to the end: for size 100 and offset 10, count 0 gives 90 bytes and
		/// count 30 gives 30.
		/// </summary>
		protected internal System.IO.Stream FURIStream;
		
		protected internal long FURIStreamOffset;
		
		protected internal long FURIStreamCount;
		
		protected internal SBXMLTransform.TElXMLTransformChain FTransformChain;
		
		protected internal TSBXMLReferenceProcessDataEvent FOnProcessData;
		
		/// <summary>
		/// Separates a missing URI attribute from URI="". SaveToXML writes the attribute whenever
		/// this is true, even when the value is empty.
		/// </summary>
		protected internal bool FHasURI;
		
		/// <summary>
		/// Marks the reference as resolved to empty content, so transforms run on an empty input
		/// instead of raising the "requires a context" error.
		/// </summary>
		protected internal bool FEmptyURIData;
		
		protected internal void SetDigestMethod(short Value)
		{
			object temp;
			// An unchanged method keeps its existing parameter object.
			if (FDigestMethod == Value)
				return;
			FDigestMethod = Value;
			// The old parameters belong to the previous method, so they are freed before any new
			// ones are created.
			temp = FDigestMethodParameters;
			SBUtils.__Global.FreeAndNil(ref temp);
			FDigestMethodParameters = (TElXMLAlgorithmParameters) temp;
			if (FDigestMethod == 8)
				FDigestMethodParameters = new TElXMLGOSTR3411Parameters();
		}
		
		protected internal void SetDigestValue(byte[] Value)
		{
			// The array is copied, so later changes to the caller's array do not alter the stored
			// digest.
			FDigestValue = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetURI(string Value)
		{
			FURI = Value;
			// Assigning any URI, even an empty one, marks it present so that it gets serialized.
			FHasURI = true;
		}
		
		protected internal void SetURIData(byte[] Value)
		{
			FURIData = Value;
			// A null or zero-length buffer both set the flag, so assigning new byte[0] makes
			// IsURIResolved return true.
			FEmptyURIData = (((byte[]) FURIData) != null ? ((byte[]) FURIData).Length : 0) == 0;
		}
		
		protected internal void SetHasURI(bool Value)
		{
			FHasURI = Value;
			// Dropping the URI also blanks the value, so no stale text is kept behind a false
			// flag.
			if (!FHasURI)
				FURI = SBXMLDefs.__Global.EmptyXMLString;
		}
		
		protected internal void SetEmptyURIData(bool Value)
		{
			FEmptyURIData = Value;
			// The buffer is emptied to match the flag. A non-empty buffer would otherwise be
			// chosen first by ProcessData.
			if (FEmptyURIData)
				FURIData = SBUtils.__Global.EmptyArray();
		}
		
		internal void UpdateDigestValue(int Mode)
		{
			this.UpdateDigestValue(Mode, null, null);
		}
		
		/// <summary>
		/// Mode 1 rebuilds the bound element without its prefix and digests it directly, but only
		/// when the condition below holds, otherwise it returns with the digest untouched. Mode 2
		/// switches Base64 transforms into OldMode for one recomputation. Any other mode does
		/// nothing.
		/// </summary>
		internal void UpdateDigestValue(int Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			byte[] TransformedData = null;
			SBUtils.__Global.SetLength(ref TransformedData, 0);
			try
			{
				if (Mode == 1)
				{
					// Requires no URIData, a URINode that is an element with a prefix and a
					// non-empty default namespace in scope, and either a non-empty URI or a node
					// that is not the document's root element.
					if ((((byte[]) URIData) != null ? ((byte[]) URIData).Length : 0) == 0 && URINode != null && URINode is SBXMLCore.TElXMLDOMElement && (URINode.Prefix != null ? URINode.Prefix.Length : 0) > 0 && (((SBXMLCore.TElXMLDOMElement) URINode).GetCurrentNSURI("") != null ? ((SBXMLCore.TElXMLDOMElement) URINode).GetCurrentNSURI("").Length : 0) > 0 && ((FURI != null ? FURI.Length : 0) > 0 || !(URINode.ParentNode is SBXMLCore.TElXMLDOMDocument)))
					{
						SBXMLCore.TElXMLDOMElement Element;
						SBXMLCore.TElXMLDOMNode Node;
						// The copy gets the in-scope default namespace and the local name but no
						// prefix. Attributes and children are then deep-cloned into it.
						Element = URINode.OwnerDocument.CreateElementNS(((SBXMLCore.TElXMLDOMElement) URINode).GetCurrentNSURI(""), URINode.LocalName);
						int iv = 0;
						int to = ((SBXMLCore.TElXMLDOMElement) URINode).Attributes.Count - 1;
						if (iv <= to)
						{
							to++;
							do
							{
								Element.Attributes.Add(((SBXMLCore.TElXMLDOMElement) URINode).Attributes[iv].CloneNode(true));
								iv++;
							} while (!(iv == to));
						}
						Node = URINode.FirstChild;
						while (true)
						{
							if (Node == null)
								break;
							Element.AppendChild(Node.CloneNode(true));
							Node = Node.NextSibling;
						}
						try
						{
							// The original parent is passed as context, with method value 1, the
							// same value the default ProcessData overload uses.
							TransformedData = TransformChain.TransformData((SBXMLCore.TElXMLDOMNode) Element, URINode.ParentNode, (short) 1);
						}
						finally
						{
							object temp0 = Node;
							SBUtils.__Global.FreeAndNil(ref temp0);
							Node = (SBXMLCore.TElXMLDOMNode) temp0;
						}
					}
					else
						return;
					// Empty transform output is rejected rather than producing a digest of
					// nothing.
					if ((((byte[]) TransformedData) != null ? ((byte[]) TransformedData).Length : 0) <= 0)
						throw new SBXMLDefs.EElXMLSecurityError(725506, "Transform chain returned no data");
					// The digest is computed directly here, so the OnProcessData handler is not
					// consulted in this mode.
					FDigestValue = __Global.CalculateDigest(TransformedData, FDigestMethod, Manager, Prov);
				}
				else if (Mode == 2)
				{
					bool Update;
					Update = false;
					int iv0 = 0;
					// Update records whether the chain holds any Base64 transform. With none,
					// nothing is recomputed.
					int to0 = FTransformChain.Count - 1;
					if (iv0 <= to0)
					{
						to0++;
						do
						{
							if (FTransformChain[iv0] is SBXMLTransform.TElXMLBase64Transform)
							{
								((SBXMLTransform.TElXMLBase64Transform) FTransformChain[iv0]).OldMode = true;
								Update = true;
							}
							iv0++;
						} while (!(iv0 == to0));
					}
					if (!Update)
						return;
					try
					{
						// The finally block resets OldMode to false on every Base64 transform,
						// even when hashing throws.
						UpdateDigestValue(Manager, Prov);
					}
					finally
					{
						int iv1 = 0;
						int to1 = FTransformChain.Count - 1;
						if (iv1 <= to1)
						{
							to1++;
							do
							{
								if (FTransformChain[iv1] is SBXMLTransform.TElXMLBase64Transform)
									((SBXMLTransform.TElXMLBase64Transform) FTransformChain[iv1]).OldMode = false;
								iv1++;
							} while (!(iv1 == to1));
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TransformedData);
			}
		}
		
		public void UpdateDigestValue()
		{
			this.UpdateDigestValue(null, null);
		}
		
		/// <summary>
		/// ProcessData must run before Finish. The hash function and the provider parameters are
		/// freed in the finally block, even on failure.
		/// </summary>
		public void UpdateDigestValue(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			SBHashFunction.TElHashFunction HashFunc;
			SBCryptoProv.TElCPParameters Parameters = null;
			if (FDigestMethodParameters != null)
				Parameters = FDigestMethodParameters.GetCryptoProviderParameters();
			HashFunc = new SBHashFunction.TElHashFunction(__Global.DigestMethodToHashAlgorithm(FDigestMethod), Parameters, Manager, Prov);
			try
			{
				ProcessData(HashFunc);
				FDigestValue = HashFunc.Finish();
			}
			finally
			{
				object temp1 = HashFunc;
				SBUtils.__Global.FreeAndNil(ref temp1);
				HashFunc = (SBHashFunction.TElHashFunction) temp1;
				object temp2 = Parameters;
				SBUtils.__Global.FreeAndNil(ref temp2);
				Parameters = (SBCryptoProv.TElCPParameters) temp2;
			}
		}
		/// <summary>
		/// A new reference has HasURI true, so an unconfigured one serializes an empty URI
		/// attribute.
		/// </summary>
		public TElXMLReference() : base()
		{
			FTransformChain = new SBXMLTransform.TElXMLTransformChain("");
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			FDigestMethodParameters = null;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			FRefType = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FURIData, 0);
			FURINode = null;
			FURINodes = null;
			FURIStream = null;
			FURIStreamOffset = 0;
			FURIStreamCount = 0;
			FHasURI = true;
			FEmptyURIData = false;
		}
		
		/// <summary>
		/// Only the chain, the parameters and the buffers are released. The node, node set and
		/// stream fields are cleared without being freed here.
		/// </summary>
		public override void Destroy()
		{
			object temp;
			temp = FTransformChain;
			SBUtils.__Global.FreeAndNil(ref temp);
			FTransformChain = (SBXMLTransform.TElXMLTransformChain) temp;
			temp = FDigestMethodParameters;
			SBUtils.__Global.FreeAndNil(ref temp);
			FDigestMethodParameters = (TElXMLAlgorithmParameters) temp;
			SBUtils.__Global.ReleaseArray(ref FDigestValue);
			SBUtils.__Global.ReleaseArray(ref FURIData);
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FURI);
			SBUtils.__Global.ReleaseString(ref FRefType);
			FURINode = null;
			FURINodes = null;
			FURIStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// The new instance's default chain is freed before being replaced by a clone of the
		/// transforms. Byte arrays and parameters are copied, while URINode, URINodes, URIStream
		/// and the handler are shared with the original.
		/// </summary>
		public TElXMLReference Clone()
		{
			TElXMLReference Result;
			object temp;
			Result = new TElXMLReference();
			temp = Result.FTransformChain;
			SBUtils.__Global.FreeAndNil(ref temp);
			Result.FTransformChain = (SBXMLTransform.TElXMLTransformChain) temp;
			Result.FTransformChain = FTransformChain.CloneTransforms("");
			Result.FID = FID;
			Result.FURI = FURI;
			Result.FRefType = FRefType;
			Result.FHasURI = FHasURI;
			Result.FEmptyURIData = FEmptyURIData;
			Result.FDigestMethod = FDigestMethod;
			Result.FDigestValue = SBBufferUtils.__Global.CloneArray(FDigestValue);
			if (FDigestMethodParameters != null)
				Result.FDigestMethodParameters = FDigestMethodParameters.Clone();
			Result.FURIData = SBBufferUtils.__Global.CloneArray(FURIData);
			Result.FURINode = FURINode;
			Result.FURINodes = FURINodes;
			Result.FURIStream = FURIStream;
			Result.FURIStreamOffset = FURIStreamOffset;
			Result.FURIStreamCount = FURIStreamCount;
			Result.FOnProcessData = FOnProcessData;
			return Result;
		}
		
		/// <summary>
		/// Resets to the constructor's state but keeps the same chain object, only emptying it.
		/// </summary>
		public override void Clear()
		{
			object temp;
			base.Clear();
			FTransformChain.Clear();
			FDigestMethod = 1;
			SBUtils.__Global.SetLength(ref FDigestValue, 0);
			temp = FDigestMethodParameters;
			SBUtils.__Global.FreeAndNil(ref temp);
			FDigestMethodParameters = (TElXMLAlgorithmParameters) temp;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FURI = SBXMLDefs.__Global.EmptyXMLString;
			FRefType = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FURIData, 0);
			FURINode = null;
			FURINodes = null;
			FURIStream = null;
			FURIStreamOffset = 0;
			FURIStreamCount = 0;
			FHasURI = true;
			FEmptyURIData = false;
		}
		
		/// <summary>
		/// Clear runs first, so nothing from a previous load survives, even if a later check
		/// throws. Only the local name is checked, not the namespace.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement DigestMethodElement;
			Clear();
			if (Element == null)
				throw new SBXMLDefs.EElXMLError(725003, "No XML element available.");
			if (Element.LocalName != "Reference")
				throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "ds", "Reference");
			FXMLElement = Element;
			ID = Element["Id"];
			FRefType = Element["Type"];
			FURI = Element["URI"];
			// When the URI is empty, HasURI follows the presence of the attribute. A non-empty URI
			// leaves it true from Clear.
			if ((FURI != null ? FURI.Length : 0) == 0)
				FHasURI = Element.GetAttributeNode("URI") != null;
			// This variable is reused in turn for the Transforms, DigestMethod, parameters and
			// DigestValue elements.
			DigestMethodElement = __Global.FindChildElementSig(Element, "Transforms");
			if (DigestMethodElement != null)
				FTransformChain.LoadFromXML(DigestMethodElement);
			DigestMethodElement = __Global.FindChildElementSig(Element, "DigestMethod");
			if (DigestMethodElement == null)
				throw new SBXMLDefs.EElXMLError(725010, "XML element '{0}' not found.", "Reference\\DigestMethod");
			FDigestMethod = __Global.URIToDigestMethod(DigestMethodElement["Algorithm"]);
			// The parameter object exists only for method 8. A ParametersR3411 child found with
			// any other method is rejected just below.
			if (FDigestMethod == 8)
				FDigestMethodParameters = new TElXMLGOSTR3411Parameters();
			DigestMethodElement = SBXMLUtils.__Global.FindChildElement(DigestMethodElement, "ParametersR3411", "urn:ietf:params:xml:ns:cpxmlsec", "cpxmlsec");
			if (DigestMethodElement != null)
			{
				if (!(FDigestMethodParameters is TElXMLGOSTR3411Parameters))
					throw new SBXMLDefs.EElXMLError(725009, "Invalid XML element.");
				FDigestMethodParameters.LoadFromXML(DigestMethodElement);
			}
			DigestMethodElement = __Global.FindChildElementSig(Element, "DigestValue");
			if (DigestMethodElement == null)
				throw new SBXMLDefs.EElXMLError(725010, "XML element '{0}' not found.", "Reference\\DigestValue");
			// The DigestValue text is base64-decoded into the stored digest.
			FDigestValue = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetTextFromXMLElement(DigestMethodElement));
		}
		
		/// <summary>
		/// Children are written in the order Transforms, DigestMethod, DigestValue. FXMLElement is
		/// pointed at the new element.
		/// </summary>
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result;
			SBXMLCore.TElXMLDOMElement DigestMethodElement;
			if (Document == null)
				throw new SBXMLDefs.EElXMLError(725002, "No XML document available.");
			Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Reference");
			FXMLElement = Result;
			if ((FID != null ? FID.Length : 0) > 0)
				Result["Id"] = FID;
			if ((FRefType != null ? FRefType.Length : 0) > 0)
				Result["Type"] = FRefType;
			if (FHasURI)
				Result["URI"] = FURI;
			// The Transforms element is omitted when the chain is empty.
			if (FTransformChain.Count > 0)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTransformChain, Document);
			DigestMethodElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
			DigestMethodElement["Algorithm"] = __Global.DigestMethodToURI(FDigestMethod);
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, DigestMethodElement);
			// Parameters are nested inside DigestMethod, not inside Reference.
			if (FDigestMethodParameters != null)
				SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, DigestMethodElement, FDigestMethodParameters, Document);
			DigestMethodElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestValue");
			SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, DigestMethodElement, SBXMLUtils.__Global.ConvertToBase64String(FDigestValue), 1);
			return Result;
		}
		
		/// <summary>
		/// URIData counts only when non-empty. An empty buffer needs EmptyURIData to count as
		/// resolved.
		/// </summary>
		public bool IsURIResolved()
		{
			return ((((URIData != null ? URIData.Length : 0) > 0 || URINode != null) || (this.FEmptyURIData || URINodes != null)) || URIStream != null);
		}
		
		public void ProcessData(SBHashFunction.TElHashFunction HashFunc)
		{
			this.ProcessData(HashFunc, (short) 1);
		}
		
		/// <summary>
		/// The handler is called only for an unresolved reference. If it sets handled, nothing else
		/// happens. Otherwise the source checks run and, with no source bound, throw.
		/// </summary>
		public void ProcessData(SBHashFunction.TElHashFunction HashFunc, short CanonicalizationMethod)
		{
			byte[] Data = null;
			long I;
			if (FOnProcessData != null && !IsURIResolved())
			{
				bool handled = false;
				FOnProcessData(this, HashFunc, CanonicalizationMethod, ref handled);
				if (handled)
					return;
			}
			try
			{
				// Sources are tried in this order: URIData, URINode, URINodes, URIStream, then
				// EmptyURIData.
				if ((URIData != null ? URIData.Length : 0) > 0)
					Data = TransformChain.TransformData(URIData, CanonicalizationMethod);
				else if (URINode != null)
					Data = TransformChain.TransformData(URINode, CanonicalizationMethod);
				else if (URINodes != null)
				{
					// Each node is transformed separately and hashed in order. The method then
					// returns, so the empty-output check and the dump below never apply to node
					// sets.
					int iv1 = 0;
					int to1 = URINodes.Count - 1;
					if (iv1 <= to1)
					{
						to1++;
						do
						{
							Data = TransformChain.TransformData(URINodes[iv1], CanonicalizationMethod);
							HashFunc.Update(Data, 0, (((byte[]) Data) != null ? ((byte[]) Data).Length : 0));
							iv1++;
						} while (!(iv1 == to1));
					}
					return ;
				}
				else if (URIStream != null)
				{
					// The position is reset on every call, so repeated digests read the same
					// slice.
					FURIStream.Position = FURIStreamOffset;
					// Without transforms, the stream slice goes to the hash function directly,
					// with no array buffered here.
					if (TransformChain.Count == 0)
					{
						I = SBStreams.__Global.StreamSize(FURIStream) - SBStreams.__Global.StreamPosition(FURIStream);
						if (FURIStreamCount > 0 && FURIStreamCount < I)
							I = FURIStreamCount;
						HashFunc.UpdateStream(FURIStream, I);
						return ;
					}
					else
					{
						I = SBStreams.__Global.StreamSize(FURIStream) - SBStreams.__Global.StreamPosition(FURIStream);
						if (FURIStreamCount > 0 && FURIStreamCount < I)
							I = FURIStreamCount;
						SBUtils.__Global.SetLength(ref Data, (int) I);
						SBStreams.__Global.StreamRead(FURIStream, Data);
						Data = TransformChain.TransformData(Data, CanonicalizationMethod);
					}
				}
				else if (FEmptyURIData)
					Data = TransformChain.TransformData(SBUtils.__Global.EmptyArray(), CanonicalizationMethod);
				else
					throw new SBXMLDefs.EElXMLSecurityError(725505, "Reference requires a context");
				// Empty output is an error only on the URIData path. Node, stream and empty-data
				// sources may yield no bytes.
				if (((((byte[]) Data) != null ? ((byte[]) Data).Length : 0) <= 0 && !FEmptyURIData && URINode == null && URINodes == null) && URIStream == null)
					throw new SBXMLDefs.EElXMLSecurityError(725506, "Transform chain returned no data");
				// When dumping is enabled, the size and URI are written at data-dump level and the
				// bytes at sensitive level.
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDataDump, "", "XML", "SBXMLSec", "TElXMLReference", "ProcessData", string.Concat(new string[]{"Transformed Reference's Data (", SBStrUtils.__Global.IntToStr((((byte[]) Data) != null ? ((byte[]) Data).Length : 0)), " bytes, URI=\"", FURI, "\")"}));
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlSensitive, "", "XML", "SBXMLSec", "TElXMLReference", "ProcessData", Data, 0, (((byte[]) Data) != null ? ((byte[]) Data).Length : 0));
				}
				HashFunc.Update(Data, 0, (((byte[]) Data) != null ? ((byte[]) Data).Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Data);
			}
		}
		
		/// <summary>
		/// Uses the same source order as ProcessData but returns the bytes instead of hashing them.
		/// No handler is called and no empty-output check is made. Node-set results are
		/// concatenated in order, and a stream slice is always read into memory.
		/// </summary>
		public byte[] GetReferencedData(short CanonicalizationMethod)
		{
			byte[] Result;
			long I;
			Result = SBUtils.__Global.EmptyArray();
			if ((URIData != null ? URIData.Length : 0) > 0)
				Result = TransformChain.TransformData(URIData, CanonicalizationMethod);
			else if (URINode != null)
				Result = TransformChain.TransformData(URINode, CanonicalizationMethod);
			else if (URINodes != null)
			{
				int iv2 = 0;
				int to2 = URINodes.Count - 1;
				if (iv2 <= to2)
				{
					to2++;
					do
					{
						Result = SBBufferUtils.__Global.SBConcatArrays(Result, TransformChain.TransformData(URINodes[iv2], CanonicalizationMethod));
						iv2++;
					} while (!(iv2 == to2));
				}
			}
			else if (URIStream != null)
			{
				FURIStream.Position = FURIStreamOffset;
				I = SBStreams.__Global.StreamSize(FURIStream) - SBStreams.__Global.StreamPosition(FURIStream);
				if (FURIStreamCount > 0 && FURIStreamCount < I)
					I = FURIStreamCount;
				SBUtils.__Global.SetLength(ref Result, (int) I);
				SBStreams.__Global.StreamRead(FURIStream, Result);
				Result = TransformChain.TransformData(Result, CanonicalizationMethod);
			}
			else if (FEmptyURIData)
				Result = TransformChain.TransformData(SBUtils.__Global.EmptyArray(), CanonicalizationMethod);
			else
				throw new SBXMLDefs.EElXMLSecurityError(725505, "Reference requires a context");
			return Result;
		}
		
		/// <summary>
		/// Read-only: the chain is owned by the reference and is replaced only by Clone.
		/// </summary>
		public SBXMLTransform.TElXMLTransformChain TransformChain
		{
			get { return FTransformChain; }
		}
		public short DigestMethod
		{
			get { return FDigestMethod; }
			set { SetDigestMethod(value); }
		}
		
		public byte[] DigestValue
		{
			get { return FDigestValue; }
			set { SetDigestValue(value); }
		}
		
		/// <summary>
		/// Read-only. It changes through DigestMethod, LoadFromXML, Clear or Clone.
		/// </summary>
		public TElXMLAlgorithmParameters DigestMethodParameters
		{
			get { return FDigestMethodParameters; }
		}
		public string ID
		{
			get { return FID; }
			set { FID = value; }
		}
		
		public string URI
		{
			get { return FURI; }
			set { SetURI(value); }
		}
		
		public string RefType
		{
			get { return FRefType; }
			set { FRefType = value; }
		}
		
		public bool HasURI
		{
			get { return FHasURI; }
			set { SetHasURI(value); }
		}
		
		public bool EmptyURIData
		{
			get { return FEmptyURIData; }
			set { SetEmptyURIData(value); }
		}
		
		/// <summary>
		/// Setting this also recomputes EmptyURIData from the new length.
		/// </summary>
		public byte[] URIData
		{
			get { return FURIData; }
			set { SetURIData(value); }
		}
		
		public SBXMLCore.TElXMLDOMNode URINode
		{
			get { return FURINode; }
			set { FURINode = value; }
		}
		
		public SBXMLCore.TElXMLNodeSet URINodes
		{
			get { return FURINodes; }
			set { FURINodes = value; }
		}
		
		public System.IO.Stream URIStream
		{
			get { return FURIStream; }
			set { FURIStream = value; }
		}
		
		public long URIStreamOffset
		{
			get { return FURIStreamOffset; }
			set { FURIStreamOffset = value; }
		}
		
		public long URIStreamCount
		{
			get { return FURIStreamCount; }
			set { FURIStreamCount = value; }
		}
		
		/// <summary>
		/// Handlers are combined into one multicast delegate. Because handled is passed by ref,
		/// each handler sees the value left by the one before it.
		/// </summary>
		public event TSBXMLReferenceProcessDataEvent OnProcessData
		{
			add
			{
				FOnProcessData = (TSBXMLReferenceProcessDataEvent) System.Delegate.Combine(FOnProcessData, value);
			}
			remove
			{
				FOnProcessData = (TSBXMLReferenceProcessDataEvent) System.Delegate.Remove(FOnProcessData, value);
			}
		}
	}
}
