/*
 * Defines a ProbeBase subclass that adds nothing beyond its constructor.
 */
namespace FtpClient
{
	internal class PairedRecord : ProbeBase
	{
		/// <summary>
		/// Passes both arguments unchanged to the ProbeBase constructor.
		/// </summary>
		public PairedRecord(object callback, object queue) : base(callback, queue)
		{
		}
	}
}
