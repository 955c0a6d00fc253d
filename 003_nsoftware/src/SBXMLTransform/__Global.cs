/*
 * Keeps a process-wide list of transform objects, and turns DOM nodes into canonical UTF-8 bytes.
 * Initialize fills the list once with the built-in transforms. RegisterTransform,
 * UnregisterTransform and FindTransform wrap each access to G_KnownTransform in a write or read
 * wait on G_KnownTransformSynchronizer, each paired with Done. FindTransform returns the first
 * registered object that supports an algorithm URI, and RegisterTransform uses it to reject
 * duplicates. The node helpers run XPath queries into node sets, rebuild node sets as filtered
 * clones under a holder element, and canonicalize single nodes or whole lists into bytes.
 */
using System;
using System.Collections;
using System.IO;
using SBStrUtils;
using SBSharedResource;
using SBUtils;
using SBXMLCore;

namespace SBXMLTransform
{
	/// <summary>
	/// Declares the transform constants, performs transform registration and lookup, and loads XML documents from raw data.
	/// </summary>
	public class __Global
	{
		public const short tdtBinary = 1;
		public const short tdtNode = 2;
		public const short tdtNodes = 4;
		public const short xfIntersect = 1;
		public const short xfSubtract = 2;
		public const short xfUnion = 4;
		public const short tpConcatenate = 1;
		public const short tpC14NCommutative = 2;
		public const string SFXMLCantApplyTransformToBinary = "Cann't apply {0} transform to binary data. ({1})";
		public const string SXMLFailedBase64Transform = "Transform from Base64 failed.";
		public const string SXMLUnsupportedTransform = "Unsupported transform.";
		public const string SXMLBadTransformAlgorithm = "Bad transform algorithm.";
		public const string SXMLBadCanonicalizationMethod = "Bad canonicalization method.";
		public const string SXMLTransformAlreadyRegistered = "Transform already registered.";
		public const char SXMLPrefixListSeparator = ' ';
		/// <summary>
		/// The same single-space name is passed as a string to CreateElement for the holder parents
		/// built in ConvertNodesToList and NodeToNodeList.
		/// </summary>
		public const char DefaultNodeListRootName = ' ';

		internal static bool Initialized = false;

		internal static bool DefaultEnvelopedSignatureTransformStrictMode = true;

		internal static SBLists.ArrayList G_KnownTransform = new SBLists.ArrayList();

		internal static TElSharedResource G_KnownTransformSynchronizer = new TElSharedResource();

		#region __Global

		/// <summary>
		/// Registers the built-in transforms, once.
		/// </summary>
		public static void Initialize()
		{
			if (!(Initialized))
			{
				// The flag is set before registering because RegisterTransform may call Initialize
				// again; the flag stops that call from re-entering.
				Initialized = true;
				InternalInitialize();
			}
		}


		internal static void InternalInitialize()
		{
			// Registration order is the search order of FindTransform. RegisterTransform throws if
			// any of these URIs is already supported by a transform a caller registered before
			// Initialize ran.
			RegisterTransform(new TElXMLNullTransform());
			RegisterTransform(new TElXMLBase64Transform());
			RegisterTransform(new TElXMLC14NTransform());
			RegisterTransform(new TElXMLEnvelopedSignatureTransform());
			RegisterTransform(new TElXMLXPathTransform());
			RegisterTransform(new TElXMLXPathFilter2Transform());
			RegisterTransform(new SBXMLEnc.TElXMLDecryptionTransform());
			RegisterTransform(new SBXMLEnc.TElXMLBinaryDecryptionTransform());
		}


		internal static void InternalFinalize()
		{
		}


		/// <summary>
		/// Loads the XML document from the array of bytes containing raw data.
		/// </summary>
		public static TElXMLDOMDocument LoadDocumentFromData(byte[] Data)
		{
			MemoryStream Stream;
			TElXMLDOMDocument Result;
			object Temp;
			Result = new TElXMLDOMDocument();
			// A null or empty array returns a new, empty document without parsing anything.
			if (((byte[]) Data == null ? 0 : ((byte[]) Data).Length) == 0)
			{
				return Result;
			}
			
			try
			{
				Stream = new MemoryStream();
				try
				{
					Stream.Write(Data, 0, (byte[]) Data == null ? 0 : ((byte[]) Data).Length);
					// The stream is rewound after writing; otherwise LoadFromStream would start
					// reading at its end.
					Stream.Position = 0;
					Result.LoadFromStream(Stream);
				}
				finally
				{
					Temp = Stream;
					SBUtils.__Global.FreeAndNil(ref Temp);
				}
			}
			catch (Exception)
			{
				// On any failure the half-built document is freed and the exception rethrown, so
				// the caller gets either a loaded document or an exception.
				Temp = Result;
				SBUtils.__Global.FreeAndNil(ref Temp);
				throw;
			}
			return Result;
		}

		#endregion

		internal static byte[] TransformNodeToData(TElXMLDOMNode Node, TElXMLDOMNode ReferenceNode, short CanonicalizationMethod)
		{
			string S = default(string);
			byte[] Result = default(byte[]);
			if (Node != null)
			{
				try
				{
					// Methods 3 and 4 go through the overload that takes a string, here an empty
					// one. For other methods only an element gets the reference node.
					if (!(CanonicalizationMethod == 3) && !(CanonicalizationMethod == 4))
					{
						if (Node is TElXMLDOMElement)
							S = (Node as TElXMLDOMElement).GetOuterXMLCanonical(CanonicalizationMethod, ReferenceNode);
						else
							S = Node.GetOuterXMLCanonical(CanonicalizationMethod);
					}
					else
					{
						S = Node.GetOuterXMLCanonical(CanonicalizationMethod, "");
					}
					Result = SBStrUtils.__Global.StrToUTF8(S);
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref S);
				}
			}
			else
			{
				// A null Node yields an empty array rather than null.
				SBUtils.__Global.SetLength(ref Result, 0);
			}
			return Result;
		}


		internal static TElXMLNodeSet SelectNodes(TElXMLDOMNode Node, string XPath, TElXMLNamespaceMap NSMap, SBXMLPath.TSBXPathCustomFunctionEvent CustomFunction)
		{
			SBXMLPath.TElXPath Query = new SBXMLPath.TElXPath();
			TElXMLNodeSet Result;
			try
			{
				Result = new TElXMLNodeSet(false);
				// A non-empty default namespace leads to AddNamespace("", "") on the caller's own
				// map, so the change is still there after this call returns.
				string DefaultNamespace = NSMap.FindNamespace("");
				if (DefaultNamespace != null && DefaultNamespace.Length > 0)
				{
					NSMap.AddNamespace("", "");
				}
				Query.OnCustomFunction += CustomFunction;
				Query.ProcessQuery(XPath, Result, Node, NSMap, null);
			}
			finally
			{
				// The query object is freed even when ProcessQuery throws.
				object Temp = Query;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Query = (SBXMLPath.TElXPath) Temp;
			}
			return Result;
		}


		internal struct NodeSetHolder
		{
			public SBDictionary.TElHashSet HashSet;
		}

		/// <summary>
		/// Appends the top-level nodes of a set to NodeList as filtered clones, and records one
		/// reference node per appended clone at the end of ReferenceNodeList. Example: Nodes = [A,
		/// B, C], where B is a child of A and C is unrelated. A keeps B in its clone, B is skipped
		/// because its parent A is in the set, and C is added. So two entries are added.
		/// </summary>
		internal static void ConvertNodesToList(TElXMLNodeSet Nodes, TElXMLDOMNode[] ReferenceNodes, ref TElXMLDOMNodeList NodeList, ref TElXMLDOMNode[] ReferenceNodeList)
		{
			NodeSetHolder Holder;
			TElXMLDOMNode Parent, Node;
			int I, Len;
			object Temp;
			Holder = new NodeSetHolder();
			if (Nodes != null && Nodes.Count > 0)
			{
				// Len starts at the existing length, so new reference entries go after any earlier
				// ones.
				Len = (TElXMLDOMNode[]) ReferenceNodeList == null ? 0 : ((TElXMLDOMNode[]) ReferenceNodeList).Length;
				if (Len == 0)
				{
					// The array is sized for the case where every node is top-level, and is
					// trimmed to the real count at the end.
					ReferenceNodeList = new TElXMLDOMNode[Nodes.Count];
				}
				else
				{
					Temp = ReferenceNodeList;
					SBUtils.__Global.SetLength(ref Temp, Len + Nodes.Count);
					ReferenceNodeList = (TElXMLDOMNode[]) Temp;
				}
				if (NodeList != null)
				{
					// An existing list is assumed to hold at least one node, whose parent becomes
					// the parent for new clones.
					Parent = NodeList.GetFirstNode().ParentNode;
				}
				else
				{
					Parent = Nodes[0].OwnerDocument.CreateElement(" ");
					NodeList = new TElXMLDOMNodeList(Parent, true);
				}
				Holder.HashSet = new SBDictionary.TElHashSet(Nodes.Count);
				try
				{
					// The whole set is filled before the second pass, because the parent test and
					// CloneFilteredNode check membership of nodes that come later in Nodes.
					for (I = 0; I <= Nodes.Count - 1; I++)
					{
						Holder.HashSet.Add(Nodes[I]);
					}
					for (I = 0; I <= Nodes.Count - 1; I++)
					{
						Node = Nodes[I];
						// Attributes are never appended as top-level nodes.
						if (!(Node is TElXMLDOMAttr) && !Holder.HashSet.Contains(Node.ParentNode))
						{
							if (ReferenceNodes != null)
							{
								// ReferenceNodes is indexed by position in Nodes, not by Len, so
								// it must be at least as long as Nodes.
								ReferenceNodeList[Len] = ReferenceNodes[I];
							}
							else
							{
								ReferenceNodeList[Len] = Node.ParentNode;
							}
							Len++;
							Parent.AppendChild(CloneFilteredNode(ref Holder, Node));
						}
					}
				}
				finally
				{
					Temp = Holder.HashSet;
					SBUtils.__Global.FreeAndNil(ref Temp);
					Holder.HashSet = (SBDictionary.TElHashSet) Temp;
				}
				Temp = ReferenceNodeList;
				SBUtils.__Global.SetLength(ref Temp, Len);
				ReferenceNodeList = (TElXMLDOMNode[]) Temp;
			}
		}

		/// <summary>
		/// Makes a shallow clone, then recurses only into children that are in the set. A child
		/// outside the set is dropped with its whole subtree, even if deeper descendants are in the
		/// set.
		/// </summary>
		internal static TElXMLDOMNode CloneFilteredNode(ref NodeSetHolder Holder, TElXMLDOMNode Node)
		{
			TElXMLDOMNode Result, Child, CloneChild;
			Result = Node.CloneNode(false);
			for (Child = Node.FirstChild; Child != null; Child = Child.NextSibling)
			{
				if (Holder.HashSet.Contains(Child))
				{
					CloneChild = CloneFilteredNode(ref Holder, Child);
					Result.AppendChild(CloneChild, true);
				}
			}
			return Result;
		}


		/// <summary>
		/// Walks the list in order, canonicalizes each node and joins the strings into one UTF-8
		/// array. NodeNumber keeps ReferenceNodes in step with the list position, and skipped nodes
		/// advance it too.
		/// </summary>
		internal static byte[] TransformNodesToData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] ReferenceNodes, short aMethod, string InclNSPrefixList)
		{
			TElXMLDOMNode Node;
			string S = "";
			System.Text.StringBuilder ResultString;
			ResultString = new System.Text.StringBuilder();
			try
			{
				if (Nodes != null)
				{
					int NodeNumber, NodeCount;
					bool Added = false;
					NodeNumber = 0;
					NodeCount = Nodes.Length;
					Node = Nodes.GetFirstNode();
					while (Node != null)
					{
						if (Node is TElXMLDOMElement)
						{
							if (!(aMethod == 3) && !(aMethod == 4))
							{
								if (ReferenceNodes != null)
								{
									// If a node's reference is the document itself and the list
									// holds more than one node, no reference node is passed.
									if ((ReferenceNodes[NodeNumber] is TElXMLDOMDocument) && NodeCount > 1)
									{
										S = (Node as TElXMLDOMElement).GetOuterXMLCanonical(aMethod, (TElXMLDOMNode) null);
									}
									else
									{
										S = (Node as TElXMLDOMElement).GetOuterXMLCanonical(aMethod, ReferenceNodes[NodeNumber]);
									}
								}
								else
								{
									S = Node.GetOuterXMLCanonical(aMethod);
								}
							}
							else if (ReferenceNodes != null)
							{
								if ((ReferenceNodes[NodeNumber] is TElXMLDOMDocument) && NodeCount > 1)
								{
									S = (Node as TElXMLDOMElement).GetOuterXMLCanonical(aMethod, InclNSPrefixList, (TElXMLDOMNode) null);
								}
								else
								{
									S = (Node as TElXMLDOMElement).GetOuterXMLCanonical(aMethod, InclNSPrefixList, ReferenceNodes[NodeNumber]);
								}
							}
							else
							{
								S = Node.GetOuterXMLCanonical(aMethod, InclNSPrefixList);
							}
							ResultString.Append(S);
							Added = true;
						}
						else
						{
							// If the method is not 0 and the reference is the document, text nodes
							// (DOM type 3) are left out entirely.
							if (aMethod != 0 && ReferenceNodes != null && ReferenceNodes[NodeNumber] is TElXMLDOMDocument && Node.NodeType == 3)
							{
								Node = Nodes.GetNextNode(Node);
								NodeNumber++;
								continue;
							}
							S = Node.GetOuterXMLCanonical(aMethod);
							// Comments (8) and processing instructions (7) at document level get a
							// newline: after them before any element has been added, before them
							// once one has. For example, a PI, then an element, then a comment
							// gives "PI\n<e/>\ncomment".
							if (S != null && S.Length > 0 && aMethod != 0 && ReferenceNodes != null && ReferenceNodes[NodeNumber] is TElXMLDOMDocument && (Node.NodeType == 8 || Node.NodeType == 7))
							{
								if (Added)
								{
									ResultString.Append('\n');
									ResultString.Append(S);
								}
								else
								{
									ResultString.Append(S);
									ResultString.Append('\n');
								}
							}
							else
							{
								ResultString.Append(S);
							}
						}
						Node = Nodes.GetNextNode(Node);
						NodeNumber++;
					}
				}
				// Returning inside try still runs the finally block below.
				return SBStrUtils.__Global.StrToUTF8(ResultString.ToString());
			}
			finally
			{
				ResultString = null;
				SBUtils.__Global.ReleaseString(ref S);
			}
		}


		public static void RegisterTransform(TElXMLTransform TransformObj)
		{
			if (G_KnownTransform == null || G_KnownTransformSynchronizer == null)
			{
				Initialize();
			}
			// The duplicate test matches any registered transform that supports the new object's
			// default URI, not only one with the same default URI.
			if (FindTransform(TransformObj.GetDefaultTransformAlgorithmURI()) != null)
			{
				throw new SBXMLDefs.EElXMLTransformError(725509, SBXMLTransform.__Global.SXMLTransformAlreadyRegistered);
			}
			G_KnownTransformSynchronizer.WaitToWrite();
			try
			{
				G_KnownTransform.Add(TransformObj);
			}
			finally
			{
				G_KnownTransformSynchronizer.Done();
			}
		}


		public static void UnregisterTransform(TElXMLTransform TransformObj)
		{
			string S = default(string);
			int I;

			if (G_KnownTransform == null || G_KnownTransformSynchronizer == null)
			{
				return ;
			}
			G_KnownTransformSynchronizer.WaitToWrite();
			try
			{
				// The entry to remove is matched by default URI, so it may be a different object
				// from TransformObj. Only the first match is removed, and nothing happens if there
				// is none.
				S = TransformObj.GetDefaultTransformAlgorithmURI();
				for (I = 0; I <= G_KnownTransform.Count - 1; I++)
				{
					if (((TElXMLTransform)G_KnownTransform[I]).GetDefaultTransformAlgorithmURI() == S)
					{
						G_KnownTransform.RemoveAt(I);
						break;
					}
				}
			}
			finally
			{
				G_KnownTransformSynchronizer.Done();
				SBUtils.__Global.ReleaseString(ref S);
			}
		}


		public static TElXMLDOMNodeList NodeToNodeList(TElXMLDOMNode Node)
		{
			TElXMLDOMNode Parent;
			TElXMLDOMNodeList Result;
			// Node must have an OwnerDocument; the holder element is created there.
			Parent = Node.OwnerDocument.CreateElement(" ");
			Result = new TElXMLDOMNodeList(Parent, true);
			Parent.AppendChild(Node);
			return Result;
		}


		/// <summary>
		/// Searches for the transformation with specified algorithm URI.
		/// </summary>
		/// <remarks>
		/// Searches for the transformation with specified algorithm URI. If the transformation was not found, null is returned.
		/// </remarks>
		public static TElXMLTransform FindTransform(string Algorithm)
		{
			int I;
			TElXMLTransform Result;
			Result = null;
			G_KnownTransformSynchronizer.WaitToRead();
			try
			{
				// The first match in registration order wins; no match leaves Result null.
				for (I = 0; I <= G_KnownTransform.Count - 1; I++)
				{
					if (((TElXMLTransform) G_KnownTransform[I]).IsTransformAlgorithmSupported(Algorithm))
					{
						Result = (TElXMLTransform) G_KnownTransform[I];
						break;
					}
				}
			}
			finally
			{
				G_KnownTransformSynchronizer.Done();
			}
			return Result;
		}
	}
}
