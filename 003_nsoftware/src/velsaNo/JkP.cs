/*
 * An empty class tagged with the OfficeEncryptionType name; it has no members.
 */
namespace velsaNo
{
    [ai("OfficeEncryptionType")]
    public class JkP
    {
        public JkP()
        {
        }
    }
}
