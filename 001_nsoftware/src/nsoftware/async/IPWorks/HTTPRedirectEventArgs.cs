using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPRedirect event.</summary>
	///
	/// <remarks>
	/// This event is fired when the server sends a redirect message.
	/// </remarks>
  public  class HTTPRedirectEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Location is the target the redirect asks for; null until the component fills it in.
		/// </summary>
		internal String _Location = null;
		/// <summary>
		/// Has no initializer, so it starts false unless the component sets it first. Per the
		/// remarks, false means the redirect is ignored and the received content is treated as the
		/// response.
		/// </summary>
		internal bool _Accept;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPRedirectEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The URL to redirect to.</summary>
		///
		/// <remarks>
		/// This will contain a valid URL of the proper document to retrieve.  This newer address should still be returned when Accept is True.
		/// </remarks>
		public String Location { get { return _Location; } }

		/// <summary>Whether the redirection should be allowed.</summary>
		///
		/// <remarks>
		/// If zero-length content is not received with this redirect, this event is fired so the user may decide whether or not to allow the redirection to continue.
		/// 
		/// If the user sets <i>Accept</i> to True, the library will begin a new request, but will store the original URL sent so the user may refer back to it. These redirections will continue until the user sets <i>Accept</i> to False, or until no redirect messages are received.  To limit the maximum number of allowable redirects, use the RedirectionLimit property.  If no limit is set, redirections to a same location (infinite loops) are disallowed by default.
		/// 
		/// When <i>Accept</i> is False, the component will act as if the redirect message was never received, firing Transfer event and treating any received content as the response to the requested operation (which is likely still underway).
		/// </remarks>
		public bool Accept {
			get { return _Accept; }
			// This setter is the only writable member in the class, so it is how the handler's
			// decision is carried back.
			set { _Accept = value; }
		}
	}
}
