/*
 * Declares an assertion element type whose constructor only calls its base.
 */
namespace SBXMLSAMLCore
{
    public class TElSAMLAssertionType : TElSAMLElement
    {


		public TElSAMLAssertionType() : base()
		{
		}

    } // class TElSAMLAssertionType
}
