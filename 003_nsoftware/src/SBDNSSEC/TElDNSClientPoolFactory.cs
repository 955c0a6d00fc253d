/*
 * An abstract factory whose subclasses create a TElCustomDNSClient for a given server address
 * string.
 */
namespace SBDNSSEC
{
	#region TElDNSClientPoolFactory

	public abstract class TElDNSClientPoolFactory
	{
		public abstract SBDNSSEC.TElCustomDNSClient CreateClient(string ServerAddress);

		protected internal TElDNSClientPoolFactory()
		{
		}
	}
	#endregion

}
