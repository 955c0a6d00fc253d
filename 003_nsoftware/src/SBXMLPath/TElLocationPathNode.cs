/*
 * Picks the location-path parser from the query's first character: after trimming both ends, a
 * leading slash goes to the absolute-path factory and anything else to the relative one, while an
 * empty query yields null.
 */
using SBXMLPath;
using SBUtils;
using System.Security.Cryptography;
using SBConstants;

namespace SBXMLPath
{
	#region TElLocationPathNode
	internal class TElLocationPathNode : TElXPathNode
	{
		public static TElXPathNode CreateNode(string sQuery, TElXPath XPath)
		{
			sQuery = CutSpaceTail(CutSpaceHead(sQuery));
			TElXPathNode Result = null;
			if (SBUtils.Unit.ElLength(sQuery) == 0)
			{
				return Result;
			}
			if (sQuery[0] == '/')
			{
				Result = TElAbsoluteLocationPathNode.CreateNode(sQuery, XPath);
			}
			else
			{
				Result = TElRelativeLocationPathNode.CreateNode(sQuery, XPath);
			}
			return Result;
		}

		public TElLocationPathNode(TElXPath XPath) : base(XPath)
		{
		}
	}
	#endregion
}
