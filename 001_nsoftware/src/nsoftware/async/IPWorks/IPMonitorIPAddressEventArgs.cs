using System;

namespace nsoftware.@async.IPWorks {

	/// <summary>
  ///		The event arguments for IPAddress.
	/// </summary>
	public class IPMonitorIPAddressEventArgs : AsyncEventArgs {
		internal String Charset;

		/// <summary>
		/// Filled through an object initializer, one instance per address. The public getter is
		/// read-only.
		/// </summary>
		internal String _IpAddress;

		/// <summary>
		///		Initializes a new instance of the IPMonitorIPAddressEventArgs class.
		/// </summary>
		/// <param name = "cancellationToken" >A cancellation token that can be used to cancel events and callbacks.</param>
		public IPMonitorIPAddressEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    /// A valid IP address defined on this host.
    /// </summary>
    public String IpAddress { get { return _IpAddress; } }
  }
}
