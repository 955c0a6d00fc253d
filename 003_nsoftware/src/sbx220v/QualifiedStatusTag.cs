/*
 * Empty class with only a parameterless constructor, marked with ZF "QualifiedStatus".
 */
namespace sbx220v
{
    [ZF("QualifiedStatus")]
    public class QualifiedStatusTag
	{
        public QualifiedStatusTag()
        {
        }
	}
}
