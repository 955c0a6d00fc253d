// Minimal declaration: the XPath expression tree TElXPath (SBXMLCore/XMLCore.cs) builds and evaluates. The
// first-commit SBXMLPath node classes (TElStepNode, TElLocationPathNode, TElPrimaryExprNode) rest on the absent
// expression nodes (union, path, filter, function, compound text ...) and stay out. The query node TElXPath builds is the
// written TElUnionExprNode (TElUnionExprNode.cs: location paths without predicates).
using SBXMLCore;

namespace SBXMLPath
{
	public class TElXPathNode : SBBaseClasses.TSBDisposableBase
	{
		public static void DestroyNode(TElXPathNode Node)
		{
			if (Node != null)
				Node.Destroy();
		}

		public virtual SBLists.ArrayList GetResultList(SBLists.ArrayList ContextList)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}
	}

	public class TElXPathCompoundTextNode : TElXMLDOMNode
	{
		protected internal TElXPathCompoundTextNode(TElXMLDOMDocument aOwner) : base(aOwner) { }

		public void AppendTo(TElXMLNodeSet List)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}
	}
}

namespace SBXMLPath
{
	// XPath values a variable map (TElXMLVarMap) holds: only their values.
	public class TElBoolean : SBBaseClasses.TSBDisposableBase
	{
		public bool m_bValue;
		public bool m_bIsNaN = true;
	}

	public class TElNumber : SBBaseClasses.TSBDisposableBase
	{
		public double m_dValue;
		public bool m_bIsNaN = true;

		public void SetReal(double Value)
		{
			m_dValue = Value;
		}
	}

	public class TElString : SBBaseClasses.TSBDisposableBase
	{
		public string m_sValue = "";
		public bool m_bIsNaN = true;
	}
}
