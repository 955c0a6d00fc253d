/*
 * Empty class with only a parameterless constructor, marked with ZF "ValidationEventAction".
 */
namespace sbx220v
{
    [ZF("ValidationEventAction")]
    public class ValidationEventActionTag
	{
        public ValidationEventActionTag()
        {
        }
	}
}
