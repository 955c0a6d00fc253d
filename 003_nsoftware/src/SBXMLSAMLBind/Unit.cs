/*
 * An empty class that only inherits the members of its shared base class.
 */
using SBUtils;


namespace SBXMLSAMLBind
{
	#region Unit
	public class Unit : SBUtils.__Global
	{
	}
	#endregion
}
