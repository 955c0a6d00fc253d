/*
 * Holds an ordered list of XML transforms, reads and writes it as a Transforms element, and runs
 * it over input given as bytes, a single DOM node or a node list. Before running,
 * MergeC14NTransforms builds a temporary chain of clones. In it, canonicalization transforms
 * inside a run are folded into one canonicalizer, and neighbouring transforms are concatenated
 * through AddMergedTransform. The internal TransformData passes each transform's output to the
 * next, switching between byte, node and node-list form by the flag each step returns. The chain
 * owns its transforms: Delete, Clear and Destroy free them, and copies are always clones.
 */
using SBLists;
using SBMath;
using SBUtils;
using SBX509;
using SBBaseClasses;
using System;
using System.Xml.Serialization;

using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSec;

using SBSHA;

namespace SBXMLTransform
{
#pragma warning disable 1591

	public class TElXMLTransformChain : TElXMLCustomElement
	{
		/// <summary>
		/// DOM node type codes (1 element, 3 text, 8 comment) that LoadFromXML uses to sort the
		/// children of a Transforms element.
		/// </summary>
		private const int XML_ELEMENT_NODE = 1;
		private const int XML_TEXT_NODE = 3;
		private const int XML_COMMENT_NODE = 8;
		/// <summary>
		/// Namespace that SaveToXML uses for the Transforms element when FNamespaceURI is empty.
		/// </summary>
		private const string XMLNS_DSIG = "http://www.w3.org/2000/09/xmldsig#";

		protected internal string FNamespaceURI;
		/// <summary>
		/// Owned transforms, in the order they are applied.
		/// </summary>
		protected internal ArrayList FTransforms;

		static TElXMLTransformChain()
		{
			// Runs once before the type is first used, so the unit's global setup is done before
			// any chain exists.
			__Global.Initialize();
		}

		public TElXMLTransformChain(string ANamespaceURI = "") : base()
		{
			FNamespaceURI = ANamespaceURI;
			FTransforms = new ArrayList();
		}

		/// <summary>
		/// Input precedence for the first step is Nodes, then Node, then Data. Each later step
		/// reads what the previous one produced, and the final output is serialized to bytes with
		/// CanonicalizationMethod if it is still in node form.
		/// </summary>
		protected internal byte[] TransformData(byte[] Data, TElXMLDOMNode Node, TElXMLDOMNodeList Nodes, TElXMLDOMNode ReferenceNode, TElXMLDOMNode[] ReferenceNodes, short CanonicalizationMethod)
		{
			byte[] Result;
			int DataLen;
			TElXMLTransformChain Canonicalizers;
			TElXMLTransform Transform;
			short ResultFlags;
			int I;
			Result = null;
			// Null and empty Data are treated alike, so the byte branch below is only taken for
			// real input.
			DataLen = ((Data) != null ? ((System.Array)(Data)).Length : (int)(0));
			if (DataLen > 0)
			{
				Result = Data;
			}
			else
			{
				SBUtils.__Global.SetLength(ref Result, 0);
			}
			// Flag codes as read below: 1 means TransformedData holds bytes, 2 means a single node
			// plus reference node, and 4 means a node list plus reference nodes.
			ResultFlags = 1;
			// The merged chain of clones is what runs; the transforms in FTransforms themselves
			// are never executed here.
			Canonicalizers = MergeC14NTransforms();
			try
			{
				{
					// A bound of Count-1 with a do-while acts as a for loop over 0..Count-1; the
					// if skips the loop entirely for an empty chain.
					var stmp1 = Canonicalizers.Count - 1;
					I = 0;
					if (I <= stmp1)
					{
						stmp1++;
						do
						{
							Transform = Canonicalizers[I];
							// A here() expression is only accepted at index 0 of the merged chain;
							// anywhere else it raises error 725510 before that step runs.
							if ((Transform is TElXMLXPathFilter2Transform) && (I > 0) && ((Transform as TElXMLXPathFilter2Transform).ExpressionHasHereFunction()))
							{
								throw new EElXMLTransformError(725510, "XPath Filter 2.0 transform that contains expression with here() function should be a first transform in the transform chain (not supported)");
							}

							// Caller-supplied nodes go to the first step only and are then
							// cleared, so the branch does not fire again until a step produces
							// nodes.
							if (Nodes != null)
							{
								ResultFlags = Transform.TransformData(Nodes, ReferenceNodes);
								Nodes = null;
							}
							else if (Node != null)
							{
								ResultFlags = Transform.TransformData(Node, ReferenceNode);
								Node = null;
							}
							else
							{
								// With no pending node input, choose by the previous step's
								// output: bytes are handed over and Result is emptied, so the
								// step's output replaces them.
								if (((Result) != null ? ((System.Array)(Result)).Length : (int)(0)) > 0)
								{
									ResultFlags = Transform.TransformData(Result);
									SBUtils.__Global.SetLength(ref Result, 0);
								}
								else if (ResultFlags == 4)
								{
									ResultFlags = Transform.TransformData(Nodes, ReferenceNodes);
								}
								else if (ResultFlags == 2)
								{
									ResultFlags = Transform.TransformData(Node, ReferenceNode);
								}
								else
								{
									ResultFlags = Transform.TransformData(Result);
								}
							}

							// Store the output where the next iteration's branch looks for it; a
							// flag other than 1, 2 or 4 leaves every output untouched.
							if (ResultFlags == 1)
							{
								Result = Transform.TransformedData;
							}
							else if (ResultFlags == 2)
							{
								Node = Transform.TransformedNode;
								ReferenceNode = Transform.ReferenceNode;
							}
							else if (ResultFlags == 4)
							{
								Nodes = Transform.TransformedNodes;
								ReferenceNodes = Transform.ReferenceNodes;
							}

							I++;
						}
						while(!(I == stmp1));
					}
				}

				// Nodes left by the last step, or the caller's own nodes when the chain is empty,
				// are serialized here; otherwise Result already holds bytes.
				if (Nodes != null)
				{
					Result = __Global.TransformNodesToData(Nodes, ReferenceNodes, CanonicalizationMethod, "");
				}
				else if (Node != null)
				{
					Result = __Global.TransformNodeToData(Node, ReferenceNode, CanonicalizationMethod);
				}
			}
			finally
			{
				// The merged chain is freed even when a transform throws.
				object __tmpCanonicalizers = (object)Canonicalizers;
				SBUtils.__Global.FreeAndNil(ref __tmpCanonicalizers);
				Canonicalizers = (TElXMLTransformChain)__tmpCanonicalizers;
			}

			return Result;
		}

		/// <summary>
		/// Byte input only; with the node arguments null, the first step receives Data.
		/// </summary>
		public byte[] TransformData(byte[] Data, short CanonicalizationMethod)
		{
			TElXMLTransformChain __with1 = this;
			byte[] Result = __with1.TransformData(Data, null, null, null, null, CanonicalizationMethod);

			return Result;
		}

		public byte[] TransformData(TElXMLDOMNode Node, short CanonicalizationMethod)
		{
			TElXMLTransformChain __with1 = this;
			// An empty byte array together with a non-null Node makes the first step take the
			// single-node branch.
			byte[] Result = __with1.TransformData(SBUtils.__Global.EmptyArray(), Node, null, null, null, CanonicalizationMethod);

			return Result;
		}

		public byte[] TransformData(TElXMLDOMNode Node, TElXMLDOMNode ReferenceNode, short CanonicalizationMethod)
		{
			TElXMLTransformChain __with1 = this;
			byte[] Result = __with1.TransformData(SBUtils.__Global.EmptyArray(), Node, null, ReferenceNode, null, CanonicalizationMethod);

			return Result;
		}

		public byte[] TransformData(TElXMLDOMNodeList Nodes, short CanonicalizationMethod)
		{
			TElXMLTransformChain __with1 = this;
			// No reference nodes are passed for the list.
			byte[] Result = __with1.TransformData(SBUtils.__Global.EmptyArray(), null, Nodes, null, null, CanonicalizationMethod);

			return Result;
		}

		public byte[] TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] ReferenceNodes, short CanonicalizationMethod)
		{
			TElXMLTransformChain __with1 = this;
			byte[] Result = __with1.TransformData(SBUtils.__Global.EmptyArray(), null, Nodes, null, ReferenceNodes, CanonicalizationMethod);

			return Result;
		}

		protected internal int GetCount()
		{
			int Result;
			Result = FTransforms.Count;

			return Result;
		}

		/// <summary>
		/// Out-of-range indexes raise error 724995 rather than an ArrayList exception.
		/// </summary>
		protected internal TElXMLTransform GetTransform(int Index)
		{
			TElXMLTransformChain __with1 = this;
			TElXMLTransform Result;
			if ((Index >= 0) && (Index < __with1.Count))
			{
				Result = FTransforms[Index] as TElXMLTransform;
			}
			else
			{
				throw new EElXMLTransformError(724995, "Index out of bounds ({0}).", Index);
			}

			return Result;
		}

		/// <summary>
		/// Clear must run before the list is freed, because it walks FTransforms to free each
		/// transform.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object __tmpFTransforms = (object)FTransforms;
			SBUtils.__Global.FreeAndNil(ref __tmpFTransforms);
			FTransforms = (ArrayList)__tmpFTransforms;
			SBUtils.__Global.ReleaseString(ref FNamespaceURI);
			base.Destroy();
		}

		/// <summary>
		/// Deep copy: each transform is cloned, and ANamespaceURI is used as given, even when
		/// empty.
		/// </summary>
		public TElXMLTransformChain CloneTransforms(string ANamespaceURI)
		{
			int I;
			TElXMLTransformChain Result = new TElXMLTransformChain("");
			Result.FNamespaceURI = ANamespaceURI;
			{
				var stmp2 = FTransforms.Count - 1;
				I = 0;
				if (I <= stmp2)
				{
					stmp2++;
					do
					{
						Result.Add((FTransforms[I] as TElXMLTransform).Clone());
						I++;
					}
					while(!(I == stmp2));
				}
			}

			return Result;
		}

		/// <summary>
		/// Appends clones to Dest and keeps what Dest already holds; Dest's namespace changes only
		/// when ANamespaceURI is non-empty.
		/// </summary>
		public void CopyTransforms(TElXMLTransformChain Dest, string ANamespaceURI)
		{
			int I;
			{
				var stmp4 = (ANamespaceURI != null) ? ANamespaceURI.Length : (int)(0);
				if ((stmp4 > 0))
				{
					Dest.FNamespaceURI = ANamespaceURI;
				}
			}

			{
				var stmp5 = FTransforms.Count - 1;
				I = 0;
				if (I <= stmp5)
				{
					stmp5++;
					do
					{
						Dest.Add((FTransforms[I] as TElXMLTransform).Clone());
						I++;
					}
					while(!(I == stmp5));
				}
			}
		}

		/// <summary>
		/// Null is not stored and yields -1; otherwise the new index is returned and the chain
		/// takes ownership.
		/// </summary>
		public int Add(TElXMLTransform Transform)
		{
			int Result;
			if (Transform != null)
			{
				Result = FTransforms.Add(Transform);
			}
			else
			{
				Result = -1;
			}

			return Result;
		}

		public int AddCanonicalizationTransform(short AMethod)
		{
			int Result;
			Result = FTransforms.Add(new TElXMLC14NTransform(AMethod));

			return Result;
		}

		public int AddEnvelopedSignatureTransform()
		{
			int Result;
			Result = FTransforms.Add(new TElXMLEnvelopedSignatureTransform());

			return Result;
		}

		/// <summary>
		/// Null is ignored; ArrayList.Insert throws ArgumentOutOfRangeException for an index
		/// outside 0..Count.
		/// </summary>
		public void Insert(int Index, TElXMLTransform Transform)
		{
			if (Transform != null)
			{
				FTransforms.Insert(Index, Transform);
			}
		}

		/// <summary>
		/// The transform is freed before its slot is removed, so references held by a caller become
		/// invalid.
		/// </summary>
		public void Delete(int Index)
		{
			TElXMLTransformChain __with1 = this;
			if ((Index >= 0) && (Index < __with1.Count))
			{
				(FTransforms[Index] as TElXMLTransform).Free();
				FTransforms.RemoveAt(Index);
			}
			else
			{
				throw new EElXMLTransformError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		/// <summary>
		/// Each transform is freed and its slot nulled before the list is emptied.
		/// </summary>
		public override void Clear()
		{
			int I;
			base.Clear();
			{
				var stmp6 = FTransforms.Count - 1;
				I = 0;
				if (I <= stmp6)
				{
					stmp6++;
					do
					{
						(FTransforms[I] as TElXMLTransform).Free();
						FTransforms[I] = null;
						I++;
					}
					while(!(I == stmp6));
				}
			}

			FTransforms.Clear();
		}

		public int IndexOf(TElXMLTransform Transform)
		{
			int Result;
			Result = FTransforms.IndexOf((object)Transform);

			return Result;
		}

		public bool IsEmpty()
		{
			bool Result;
			Result = FTransforms.Count == 0;

			return Result;
		}

		/// <summary>
		/// Appends the transforms found under Element to any already in the chain and remembers
		/// Element as FXMLElement.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLTransformChain __with1 = this;
			TElXMLDOMNode Child;
			TElXMLDOMElement ChildElement;
			TElXMLTransform Transform;
			TElXMLTransform TransformToLoad;
			if (Element == null)
			{
				throw new EElXMLTransformError(725003, "No XML element available.");
			}

			// Only the local name is checked; the element's namespace is not.
			if (Element.LocalName != "Transforms")
			{
				throw new EElXMLTransformError(725009, "Invalid XML element.");
			}

			FXMLElement = Element;
			Child = Element.FirstChild;
			while(Child != null)
			{
				if ((Child.NodeType == XML_ELEMENT_NODE) && (Child.LocalName == "Transform"))
				{
					ChildElement = Child as TElXMLDOMElement;
					Transform = __Global.FindTransform(ChildElement["Algorithm"]);
					if (Transform != null)
					{
						// A registered prototype for the Algorithm value yields a fresh instance;
						// unknown algorithms become TElXMLUnsupportedTransform so loading
						// continues.
						TransformToLoad = Transform.CreateInstance();
					}
					else
					{
						TransformToLoad = new TElXMLUnsupportedTransform();
					}

					// The transform is added before it loads, so if loading throws, the partly
					// loaded transform stays in the chain and is freed with it.
					__with1.Add(TransformToLoad);
					TransformToLoad.LoadFromXML(ChildElement);
				}
				else if (!((Child.NodeType == XML_TEXT_NODE) || (Child.NodeType == XML_COMMENT_NODE)))
				{
					throw new EElXMLTransformError(725009, "Invalid XML element.");
				}

				Child = Child.NextSibling;
			}
		}

		/// <summary>
		/// Builds a Transforms element, records it as FXMLElement and returns it, with one child
		/// per transform in chain order.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLTransformChain __with1 = this;
			TElXMLTransform Transform;
			TElXMLDOMElement TransformsNode;
			int I;
			if (Document == null)
			{
				throw new EElXMLTransformError(725002, "No XML document available.");
			}

			if (((FNamespaceURI != null) ? FNamespaceURI.Length : (int)(0)) > 0)
			{
				TransformsNode = Document.CreateElementNS(FNamespaceURI, "Transforms");
			}
			else
			{
				TransformsNode = Document.CreateElementNS(XMLNS_DSIG, "Transforms");
			}

			FXMLElement = TransformsNode;
			{
				var stmp7 = __with1.Count - 1;
				I = 0;
				if (I <= stmp7)
				{
					stmp7++;
					do
					{
						Transform = FTransforms[I] as TElXMLTransform;
						// Each transform is written through Formatter.
						TElXMLCustomFormatter.AppendElement(Formatter, TransformsNode, Transform, Document);
						I++;
					}
					while(!(I == stmp7));
				}
			}

			return TransformsNode;
		}

		public int Count
		{
			get
			{
				TElXMLTransformChain __with1 = this;
				int Result = __with1.GetCount();

				return Result;
			}
		}
		
		/// <summary>
		/// Gives the indexer the name Transforms for other .NET languages; reads are bounds-checked
		/// by GetTransform.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Transforms")]
		public TElXMLTransform this[int Index]
		{
			get
			{
				TElXMLTransformChain __with1 = this;
				TElXMLTransform Result = __with1.GetTransform(Index);

				return Result;
			}
		}
		/// <summary>
		/// Same lookup as the indexer, exposed as a plain method.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TElXMLTransform get_TransformsDefault(int Index)
		{
				TElXMLTransformChain __with1 = this;
				TElXMLTransform Result = __with1.GetTransform(Index);

				return Result;
		}
		/// <summary>
		/// Appends a clone of Transform to Res, or merges it into Res's last transform when both
		/// allow it; null transforms add nothing.
		/// </summary>
		internal void AddMergedTransform(TElXMLTransformChain Res, TElXMLTransform Transform)
		{
			TElXMLTransform tmp;
			TElXMLTransform tmp1;
			int LastIndex;
			if (Transform is TElXMLNullTransform)
			{
				return;
			}

			LastIndex = Res.Count;
			// Only transforms with property 1 try to merge, and only when Res already holds a
			// transform.
			if (!TElSet.op_In((short)1, Transform.FTransformProperties) || (LastIndex <= 0))
			{
				Res.Add(Transform.Clone());
				return;
			}

			// First attempt: the last transform absorbs Transform, and nothing new is added.
			if ((Res.FTransforms[LastIndex - 1] as TElXMLTransform).ConcatTransforms(Transform, false))
			{
				return;
			}

			// Second attempt: a clone absorbs the last transform and takes its slot, and the old
			// last transform is freed; if that fails too, the clone is appended.
			tmp = Transform.Clone();
			if (tmp.ConcatTransforms(Res.FTransforms[LastIndex - 1] as TElXMLTransform, true))
			{
				tmp1 = Res.FTransforms[LastIndex - 1] as TElXMLTransform;
				Res.FTransforms[LastIndex - 1] = tmp;
				object __tmptmp1 = (object)tmp1;
				SBUtils.__Global.FreeAndNil(ref __tmptmp1);
				tmp1 = (TElXMLTransform)__tmptmp1;
			}
			else
			{
				Res.Add(tmp);
			}
		}

		/// <summary>
		/// Transforms with property 2 gather into a run that ends at a transform without it or at
		/// the list end. In each run, C14N transforms are folded into one new canonicalizer placed
		/// after the run's other transforms. For example, [A(2), C14N(2), B] gives [A, merged C14N,
		/// B].
		/// </summary>
		internal TElXMLTransformChain MergeC14NTransforms()
		{
			TElXMLTransformChain Result;
			TElXMLTransform Transform;
			TElXMLC14NTransform Canonicalizer;
			int I;
			int J;
			int StartIndex;
			int LastIndex;
			bool HasAdded;
			Result = new TElXMLTransformChain("");
			Canonicalizer = null;
			StartIndex = 0;
			{
				var stmp12 = FTransforms.Count - 1;
				I = 0;
				if (I <= stmp12)
				{
					stmp12++;
					do
					{
						// The run closes here; earlier property-2 transforms are held back until a
						// transform without property 2 or the list end is reached.
						if (!TElSet.op_In((short)2, (FTransforms[I] as TElXMLTransform).FTransformProperties) || (I >= FTransforms.Count - 1))
						{
							Canonicalizer = new TElXMLC14NTransform();
							HasAdded = false;
							// A closing transform that has property 2 (only possible at the end)
							// belongs to the run; otherwise the run ends just before it.
							if (TElSet.op_In((short)2, (FTransforms[I] as TElXMLTransform).FTransformProperties))
							{
								LastIndex = I;
							}
							else
							{
								LastIndex = I - 1;
							}

							{
								var stmp13 = LastIndex;
								J = StartIndex;
								if (J <= stmp13)
								{
									stmp13++;
									do
									{
										Transform = FTransforms[J] as TElXMLTransform;
										// A C14N transform the canonicalizer cannot absorb is kept
										// as a separate clone in its original position.
										if (Transform is TElXMLC14NTransform)
										{
											if (Canonicalizer.ConcatTransforms(Transform, false))
											{
												HasAdded = true;
											}
											else
											{
												Result.Add(Transform.Clone());
											}
										}
										else
										{
											AddMergedTransform(Result, Transform);
										}

										J++;
									}
									while(!(J == stmp13));
								}
							}

							// The canonicalizer is added only if it absorbed something, and Result
							// then owns it; otherwise it is freed.
							if (HasAdded)
							{
								Result.Add(Canonicalizer);
							}
							else
							{
								object __tmpCanonicalizer = (object)Canonicalizer;
								SBUtils.__Global.FreeAndNil(ref __tmpCanonicalizer);
								Canonicalizer = (TElXMLC14NTransform)__tmpCanonicalizer;
							}

							// The closing transform without property 2 follows the run's output.
							if (!TElSet.op_In((short)2, (FTransforms[I] as TElXMLTransform).FTransformProperties))
							{
								AddMergedTransform(Result, FTransforms[I] as TElXMLTransform);
							}

							// The next run starts right after the closing transform.
							StartIndex = I + 1;
						}

						I++;
					}
					while(!(I == stmp12));
				}
			}

			return Result;
		}
		#pragma warning restore 1591
	}

}
