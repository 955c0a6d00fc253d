/*
 * An empty class tagged with the OfficeSignatureType name; it has no members.
 */
namespace velsaNo
{
    [ai("OfficeSignatureType")]
    public class Jkk
    {
        public Jkk()
        {
        }
    }
}
