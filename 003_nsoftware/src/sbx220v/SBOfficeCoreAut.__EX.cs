/*
 * Declares an empty class carrying the ZF attribute with the name OfficeSignatureType.
 */
using SBUtils;
using SBStrUtils;
using ECA33A73E09D20A6BFD9B3F00CE34E5E2BE45EE144C927EE06DFBE5D68019882E;
#pragma warning disable 0219
#pragma warning disable 0414
namespace sbx220v
{
    [ZF("OfficeSignatureType")]
    public class OfficeSignatureTypes
    {
        public OfficeSignatureTypes()
        {
        }
    }
}
