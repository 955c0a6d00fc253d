/*
 * Declares a parameter type that adds nothing to its base relative distinguished name.
 */
using SBRDN;

namespace SBCryptoProv
{
    public class TElCPParameters : TElRelativeDistinguishedName
    {
        public TElCPParameters()
        {
        }
    }
}
