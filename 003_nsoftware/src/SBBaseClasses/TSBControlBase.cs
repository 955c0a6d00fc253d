// Written from its callers (TElX509Certificate, cert/CRL storages, transports, ...): TSBControlBase is absent from the first
// commit. Only what they use: the two constructors, the second passing the runtime key on as TSBComponentBase does.
namespace SBBaseClasses
{
	public class TSBControlBase : TSBComponentBase
	{
		public TSBControlBase() : base()
		{
		}

		public TSBControlBase(string rtk) : base(rtk)
		{
		}
	}
}
