/*
 * Empty class with only a parameterless constructor, marked with ZF "ChainValidity".
 */
namespace sbx220v
{
    [ZF("ChainValidity")]
    public class ChainValidityTag
	{
        public ChainValidityTag()
        {
        }
	}
}
