/*
 * Empty class with only a parameterless constructor, marked with ZF "RevocationReason".
 */
namespace sbx220v
{
    [ZF("RevocationReason")]
    public class RevocationReasonTag
	{
        public RevocationReasonTag()
        {
        }
	}
}
