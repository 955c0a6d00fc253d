/*
 * Component type whose constructors only forward to TSBComponentBase, optionally passing rtk.
 */
using SBBaseClasses;
using SBUtils;

namespace SBDomainKeys
{
	public class TElDomainKeysClass : TSBComponentBase
	{
        public TElDomainKeysClass() : base()
        {
        }
        public TElDomainKeysClass(string rtk) : base(rtk)
        {
        }
	}
}
