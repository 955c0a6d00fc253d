/*
 * Empty class with only a parameterless constructor, marked with ZF "WeakAlgorithmHandlingMode".
 */
namespace sbx220v
{
    [ZF("WeakAlgorithmHandlingMode")]
    public class WeakAlgorithmHandlingModeTag
	{
        public WeakAlgorithmHandlingModeTag()
        {
        }
	}
}
