// Written from its callers (absent from the first commit): the transform base TElXMLTransformChain and the
// first-commit null/unsupported transforms derive from, and the transforms the unit registers: canonicalization
// (C14N 1.0/1.1, exclusive, with/without comments), enveloped signature and base64. A transform takes binary data
// (result 1: TransformedData), a node (2: a copy in TransformedNode, ReferenceNode the original's parent) or a node list
// (4). The XPath and XPath Filter 2.0 transforms are declarations: their expressions need the XPath evaluator, which is
// not built (SBXMLPath), so applying them raises "unsupported transform".
using System;
using SBBaseClasses;
using SBXMLCore;
using SBXMLDefs;

namespace SBXMLTransform
{
	public class TElXMLTransform : TElXMLCustomElement
	{
		protected internal string FTransformAlgorithmURI = "";
		protected internal TElSet FTransformProperties = new TElSet(new object[0]);
		protected internal byte[] FTransformedData;
		protected internal TElXMLDOMNode FTransformedNode;
		protected internal TElXMLDOMNode FReferenceNode;
		protected internal TElXMLDOMNodeList FTransformedNodes;
		protected internal TElXMLDOMNode[] FReferenceNodes;

		protected internal void ClearData()
		{
			FTransformedData = null;
			FTransformedNode = null;
			FReferenceNode = null;
			FTransformedNodes = null;
			FReferenceNodes = null;
		}

		protected internal virtual TElXMLTransform Clone()
		{
			TElXMLTransform Result = CreateInstance();
			Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
			Result.FXMLElement = FXMLElement;
			return Result;
		}

		// Whether Transform can be folded into this one (ReverseOrder: Transform comes first).
		protected internal virtual bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
		{
			return false;
		}

		public virtual string GetDefaultTransformAlgorithmURI() { return ""; }

		public virtual bool IsTransformAlgorithmSupported(string Algorithm)
		{
			return Algorithm == GetDefaultTransformAlgorithmURI();
		}

		public virtual TElXMLTransform CreateInstance()
		{
			return new TElXMLTransform();
		}

		public virtual short TransformData(byte[] Data)
		{
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}

		public virtual short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}

		public virtual short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}

		public byte[] TransformedData { get { return FTransformedData; } }
		public TElXMLDOMNode TransformedNode { get { return FTransformedNode; } }
		public TElXMLDOMNode ReferenceNode { get { return FReferenceNode; } }
		public TElXMLDOMNodeList TransformedNodes { get { return FTransformedNodes; } }
		public TElXMLDOMNode[] ReferenceNodes { get { return FReferenceNodes; } }

		public string Algorithm
		{
			get { return string.IsNullOrEmpty(FTransformAlgorithmURI) ? GetDefaultTransformAlgorithmURI() : FTransformAlgorithmURI; }
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (Element == null)
				throw new EElXMLTransformError(725003, "No XML element available.");
			FXMLElement = Element;
			FTransformAlgorithmURI = Element["Algorithm"];
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (Document == null)
				throw new EElXMLTransformError(725002, "No XML document available.");
			TElXMLDOMElement Result = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "Transform");
			Result["Algorithm"] = Algorithm;
			FXMLElement = Result;
			return Result;
		}

		public virtual TElXMLTransform.MetaClass GetMetaClass()
		{
			return TElXMLTransform.MetaClass.Instance;
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() { }

			public virtual Type ActualType() { return typeof(TElXMLTransform); }

			public virtual object @new() { return new TElXMLTransform(); }
		}
	}

	public class TElXMLC14NTransform : TElXMLTransform
	{
		protected internal short FCanonicalizationMethod;
		protected internal string FInclusiveNamespacesPrefixList = "";

		public TElXMLC14NTransform() : this(1) { }

		public TElXMLC14NTransform(short AMethod)
		{
			FCanonicalizationMethod = AMethod;
			FTransformProperties = new TElSet(new object[] { (short)1 });
		}

		public short CanonicalizationMethod
		{
			get { return FCanonicalizationMethod; }
			set { FCanonicalizationMethod = value; }
		}

		public string InclusiveNamespacesPrefixList
		{
			get { return FInclusiveNamespacesPrefixList; }
			set { FInclusiveNamespacesPrefixList = value ?? ""; }
		}

		// The name the XML signature engines set the exclusive canonicalization's InclusiveNamespaces prefix list under.
		public string ExclusiveCanonicalizationPrefix
		{
			get { return FInclusiveNamespacesPrefixList; }
			set { FInclusiveNamespacesPrefixList = value ?? ""; }
		}

		protected internal override TElXMLTransform Clone()
		{
			TElXMLC14NTransform Result = new TElXMLC14NTransform(FCanonicalizationMethod);
			Result.FInclusiveNamespacesPrefixList = FInclusiveNamespacesPrefixList;
			Result.FXMLElement = FXMLElement;
			return Result;
		}

		// Consecutive canonicalizations fold into the last one.
		protected internal override bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
		{
			TElXMLC14NTransform c = Transform as TElXMLC14NTransform;
			if (c == null)
				return false;
			if (!ReverseOrder)
			{
				FCanonicalizationMethod = c.FCanonicalizationMethod;
				FInclusiveNamespacesPrefixList = c.FInclusiveNamespacesPrefixList;
			}
			return true;
		}

		public override string GetDefaultTransformAlgorithmURI()
		{
			return SBXMLUtils.__Global.CanonicalizationMethodToURI(FCanonicalizationMethod);
		}

		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			if (string.IsNullOrEmpty(Algorithm))
				return false;
			try
			{
				return SBXMLUtils.__Global.URIToCanonicalizationMethod(Algorithm) != 0;
			}
			catch (EElXMLError)
			{
				return false;
			}
		}

		public override TElXMLTransform CreateInstance()
		{
			return new TElXMLC14NTransform();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(FTransformAlgorithmURI);
			TElXMLDOMElement incl = SBXMLUtils.__Global.FindChildElement(Element, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
			FInclusiveNamespacesPrefixList = incl != null ? incl["PrefixList"] : "";
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			FTransformAlgorithmURI = GetDefaultTransformAlgorithmURI();
			TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			if ((FCanonicalizationMethod == 3 || FCanonicalizationMethod == 4) && FInclusiveNamespacesPrefixList.Length > 0)
			{
				TElXMLDOMElement incl = Document.CreateElementNS("http://www.w3.org/2001/10/xml-exc-c14n#", "ec:InclusiveNamespaces");
				incl["xmlns:ec"] = "http://www.w3.org/2001/10/xml-exc-c14n#";
				incl["PrefixList"] = FInclusiveNamespacesPrefixList;
				TElXMLCustomFormatter.AppendElement(Formatter, Result, incl);
			}
			return Result;
		}

		// Binary input is read as a document and canonicalized whole.
		public override short TransformData(byte[] Data)
		{
			ClearData();
			TElXMLDOMDocument doc = __Global.LoadDocumentFromData(Data);
			FTransformedData = SBStrUtils.__Global.StrToUTF8(doc.GetOuterXMLCanonical(FCanonicalizationMethod, FInclusiveNamespacesPrefixList));
			return 1;
		}

		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			ClearData();
			if (Node is TElXMLDOMElement)
				FTransformedData = SBStrUtils.__Global.StrToUTF8(((TElXMLDOMElement)Node).GetOuterXMLCanonical(FCanonicalizationMethod, FInclusiveNamespacesPrefixList, Reference));
			else if (Node != null)
				FTransformedData = SBStrUtils.__Global.StrToUTF8(Node.GetOuterXMLCanonical(FCanonicalizationMethod, FInclusiveNamespacesPrefixList));
			else
				FTransformedData = new byte[0];
			return 1;
		}

		public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			ClearData();
			FTransformedData = __Global.TransformNodesToData(Nodes, Reference, FCanonicalizationMethod, FInclusiveNamespacesPrefixList);
			return 1;
		}
	}

	// Removes the Signature element that holds the transform from a copy of the data.
	public class TElXMLEnvelopedSignatureTransform : TElXMLTransform
	{
		public TElXMLEnvelopedSignatureTransform()
		{
			FTransformProperties = new TElSet(new object[] { (short)2 });
		}

		public override string GetDefaultTransformAlgorithmURI()
		{
			return "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
		}

		public override TElXMLTransform CreateInstance()
		{
			return new TElXMLEnvelopedSignatureTransform();
		}

		// The Signature element around the transform's own element.
		protected internal TElXMLDOMNode FindSignature()
		{
			for (TElXMLDOMNode n = FXMLElement; n != null; n = n.ParentNode)
				if (n.NodeType == 1 && n.LocalName == "Signature")
					return n;
			return null;
		}

		// The copy of Target inside Copy, found by the child positions from Source down to Target.
		static TElXMLDOMNode Counterpart(TElXMLDOMNode Source, TElXMLDOMNode Copy, TElXMLDOMNode Target)
		{
			System.Collections.Generic.List<int> path = new System.Collections.Generic.List<int>();
			TElXMLDOMNode n = Target;
			while (n != null && n != Source)
			{
				if (n.ParentNode == null)
					return null;
				path.Insert(0, n.ParentNode.ChildNodes.IndexOf(n));
				n = n.ParentNode;
			}
			if (n == null)
				return null;
			TElXMLDOMNode c = Copy;
			foreach (int i in path)
				c = c.ChildNodes[i];
			return c;
		}

		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			ClearData();
			if (Node == null)
				return 2;
			TElXMLDOMNode copy = Node.CloneNode(true);
			TElXMLDOMNode sig = FindSignature();
			TElXMLDOMNode target = sig != null ? Counterpart(Node, copy, sig) : null;
			if (target != null && target != copy)
				target.ParentNode.RemoveChild(target);
			FTransformedNode = copy;
			FReferenceNode = Reference ?? Node.ParentNode;
			return 2;
		}

		public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			ClearData();
			TElXMLDOMNode sig = FindSignature();
			if (Nodes == null || Nodes.GetFirstNode() == null)
				return 4;
			TElXMLDOMElement wrapper = Nodes.GetFirstNode().OwnerDocument.CreateElement(" ");
			System.Collections.Generic.List<TElXMLDOMNode> refs = new System.Collections.Generic.List<TElXMLDOMNode>();
			int i = 0;
			for (TElXMLDOMNode n = Nodes.GetFirstNode(); n != null; n = Nodes.GetNextNode(n), i++)
			{
				if (n == sig)
					continue;
				TElXMLDOMNode copy = n.CloneNode(true);
				TElXMLDOMNode target = sig != null ? Counterpart(n, copy, sig) : null;
				if (target != null && target != copy)
					target.ParentNode.RemoveChild(target);
				wrapper.AppendChild(copy);
				refs.Add(Reference != null && i < Reference.Length ? Reference[i] : n.ParentNode);
			}
			FTransformedNodes = new TElXMLDOMNodeList(wrapper, true);
			FReferenceNodes = refs.ToArray();
			return 4;
		}

		public override short TransformData(byte[] Data)
		{
			throw new EElXMLTransformError(725513, string.Format(__Global.SFXMLCantApplyTransformToBinary, "enveloped signature", ""));
		}
	}

	// Decodes base64 text: the text content of the node(s), or the binary data as text.
	public class TElXMLBase64Transform : TElXMLTransform
	{
		public bool OldMode;

		public TElXMLBase64Transform()
		{
			FTransformProperties = new TElSet(new object[0]);
		}

		public override string GetDefaultTransformAlgorithmURI()
		{
			return "http://www.w3.org/2000/09/xmldsig#base64";
		}

		public override TElXMLTransform CreateInstance()
		{
			return new TElXMLBase64Transform();
		}

		protected internal override TElXMLTransform Clone()
		{
			TElXMLBase64Transform Result = (TElXMLBase64Transform)base.Clone();
			Result.OldMode = OldMode;
			return Result;
		}

		static void AppendText(TElXMLDOMNode Node, System.Text.StringBuilder Text)
		{
			if (Node.NodeType == 3 || Node.NodeType == 4)
				Text.Append(Node.NodeValue);
			for (TElXMLDOMNode c = Node.FirstChild; c != null; c = c.NextSibling)
				AppendText(c, Text);
		}

		short Decode(string Text)
		{
			try
			{
				FTransformedData = SBXMLUtils.__Global.ConvertFromBase64String(Text);
			}
			catch (Exception E)
			{
				throw new EElXMLTransformError(725511, __Global.SXMLFailedBase64Transform, E);
			}
			return 1;
		}

		public override short TransformData(byte[] Data)
		{
			ClearData();
			return Decode(SBUtils.__Global.StringOfBytes(Data ?? new byte[0]));
		}

		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			ClearData();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (Node != null)
				AppendText(Node, sb);
			return Decode(sb.ToString());
		}

		public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			ClearData();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (Nodes != null)
				for (TElXMLDOMNode n = Nodes.GetFirstNode(); n != null; n = Nodes.GetNextNode(n))
					AppendText(n, sb);
			return Decode(sb.ToString());
		}
	}

	public class TElXMLXPathTransform : TElXMLTransform
	{
		public override string GetDefaultTransformAlgorithmURI()
		{
			return "http://www.w3.org/TR/1999/REC-xpath-19991116";
		}

		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			return SBXMLDefs.__Global.xmlXPath.IsEqual(Algorithm);
		}

		public override TElXMLTransform CreateInstance()
		{
			return new TElXMLXPathTransform();
		}

		// The expression and its prefixes (held: the transform itself is not supported).
		public string XPath = "";
		public TElXMLNamespaceMap NamespaceMap = new TElXMLNamespaceMap();
	}

	// One XPath Filter 2.0 expression with its filter kind (1 intersect, 2 subtract, 4 union) and prefixes (held).
	public class TElXMLXPathFilterItem : SBBaseClasses.TSBDisposableBase
	{
		public string XPath = "";
		public short Filter;
		public TElXMLNamespaceMap NamespaceMap = new TElXMLNamespaceMap();
	}

	public class TElXMLXPathFilter2Transform : TElXMLTransform
	{
		public override string GetDefaultTransformAlgorithmURI()
		{
			return "http://www.w3.org/2002/06/xmldsig-filter2";
		}

		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			return SBXMLDefs.__Global.xmlXPathFilter2.IsEqual(Algorithm);
		}

		public override TElXMLTransform CreateInstance()
		{
			return new TElXMLXPathFilter2Transform();
		}

		protected internal SBLists.ArrayList FItems = new SBLists.ArrayList();

		public int Count { get { return FItems.Count; } }

		public TElXMLXPathFilterItem this[int Index] { get { return FItems[Index] as TElXMLXPathFilterItem; } }

		public int Add(TElXMLXPathFilterItem Item)
		{
			return FItems.Add(Item);
		}

		// Whether an expression calls here() (which must come first in a chain); expressions are not read here.
		public bool ExpressionHasHereFunction()
		{
			return false;
		}
	}
}

namespace SBXMLEnc
{
	// Minimal declarations: the decryption transforms SBXMLTransform registers. XML decryption's engine
	// (SBXMLEnc) is not built, so applying them raises "unsupported transform".
	public class TElXMLDecryptionTransform : SBXMLTransform.TElXMLTransform
	{
		public override string GetDefaultTransformAlgorithmURI()
		{
			return "http://www.w3.org/2002/07/decrypt#XML";
		}

		public override SBXMLTransform.TElXMLTransform CreateInstance()
		{
			return new TElXMLDecryptionTransform();
		}
	}

	public class TElXMLBinaryDecryptionTransform : SBXMLTransform.TElXMLTransform
	{
		public override string GetDefaultTransformAlgorithmURI()
		{
			return "http://www.w3.org/2002/07/decrypt#Binary";
		}

		public override SBXMLTransform.TElXMLTransform CreateInstance()
		{
			return new TElXMLBinaryDecryptionTransform();
		}
	}
}
