using System;
using System.Threading;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	/// Fired for each MailServer accepting email for the domain.
	/// </summary>
	/// <remarks>
	/// This event is fired for each MailServer accepting email for the domain.
	/// </remarks>
	public class MXResponseEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Copied from the client before any handler runs.
		/// </summary>
		internal String Charset;

		/// <summary>
		/// Carries the RequestId that was current when the query was made, so overlapping queries
		/// can be told apart.
		/// </summary>
		internal Int32 _RequestId;
		internal String _Domain;
		internal String _MailServer;
		/// <summary>
		/// Lower values mark preferred servers, and 0 is the most preferred.
		/// </summary>
		internal Int32 _Precedence;
		/// <summary>
		/// Seconds the record stays valid. For example, 28737 is just under eight hours (28737 /
		/// 3600 ≈ 7.98).
		/// </summary>
		internal Int32 _TimeToLive;
		/// <summary>
		/// 0 pairs with the description "OK". Any other value carries the cause in Description.
		/// </summary>
		internal Int32 _StatusCode;
		internal String _Description;
		internal Boolean _Authoritative;

		/// <param name="cancellationToken">The cancellation token for the operation.</param>
		public MXResponseEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
		{
		}

		/// <summary>
		/// This property identifies each request.
		/// </summary>
		public int RequestId { get { return _RequestId; } }

		/// <summary>
		/// This is the address of the domain.
		/// </summary>
		public string Domain { get { return _Domain; } }

		/// <summary>
		/// The address of the mail server.
		/// </summary>
		public string MailServer { get { return _MailServer; } }

		/// <summary>
		/// The preference of the mail server.
		/// </summary>
		public int Precedence { get { return _Precedence; } }

		/// <summary>
		/// This property specifies the time in seconds that the information is valid.
		/// </summary>
		public int TimeToLive { get { return _TimeToLive; } }

		/// <summary>
		/// The status code returned by the DNS server.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }

		/// <summary>
		/// The description returned by the DNS server.
		/// </summary>
		public string Description { get { return _Description; } }

		/// <summary>
		/// This property identifies the record as an authoritative response.
		/// </summary>
		public bool Authoritative { get { return _Authoritative; } }
	}
}
