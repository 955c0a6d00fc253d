/*
 * An empty class tagged with the OfficeDocumentFormat name; it has no members.
 */
namespace velsaNo
{
    [ai("OfficeDocumentFormat")]
    public class JkM
    {
        public JkM()
        {
        }
    }
}
