/*
 * Parses an XPath primary expression by trying its parsers in a fixed order and returning the
 * first non-null node, or null when none matches.
 */
using SBXMLPath;
using SBUtils;
using System.Security.Cryptography;
using SBConstants;

namespace SBXMLPath
{
	#region TElPrimaryExprNode
	internal class TElPrimaryExprNode : TElXPathNode
	{
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			TElXPathNode Result = null;
			if (SBUtils.Unit.ElLength(sQuery) == 0)
			{
				return Result;
			}
			sQuery = CutSpaceHead(CutSpaceTail(sQuery));
			// A variable reference is tried first, and the remaining forms are considered only
			// when it returns null.
			Result = TElVariableReferenceNode.CreateNode(sQuery, XPath);
			if (Result == null)
			{
				if (SBUtils.Unit.ElLength(sQuery) == 0)
				{
					return Result;
				}
				// Text that starts and ends with parentheses is parsed as a whole or-expression
				// from the inner text, and no other parser is tried for it.
				if (sQuery[0] == '(' && sQuery[SBUtils.Unit.ElLength(sQuery) - 1] == ')')
				{
					Result = TElOrExprNode.CreateNode(CutSpaceHead(CutSpaceTail(
						SBUtils.Unit.XElCopy(sQuery, 1, SBUtils.Unit.ElLength(sQuery) - 2))),
						XPath);
					if (Result == null)
					{
						return Result;
					}
				}
				else
				{
					// Literal, number and function call are tried in that order, so text that
					// parses as an earlier form never reaches a later one.
					Result = TElLiteralNode.CreateNode(sQuery, XPath);
					if (Result == null)
					{
						Result = TElNumberNode.CreateNode(sQuery, XPath);
						if (Result == null)
						{
							Result = TElFunctionCallNode.CreateNode(sQuery, XPath);
						}
					}
				}
			}
			return Result;
		}

		public TElPrimaryExprNode(TElXPath XPath) : base(XPath)
		{
		}
	}
	#endregion
}
