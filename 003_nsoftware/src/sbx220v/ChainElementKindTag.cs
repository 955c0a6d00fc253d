/*
 * Empty class with only a parameterless constructor, marked with ZF "ChainElementKind".
 */
namespace sbx220v
{
    [ZF("ChainElementKind")]
    public class ChainElementKindTag
	{
        public ChainElementKindTag()
        {
        }
	}
}
