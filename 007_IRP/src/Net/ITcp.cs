using System.Threading;
using System.Threading.Tasks;

namespace IRP.Net
{
	/// <summary>
	/// Defines base behavior to use a TCP connection
	/// with or without TLS support.
	/// </summary>
	public interface ITcp
	{
		/// <summary>
		/// Connect to remote endpoint.
		/// </summary>
		/// <param name="implicitTls">
		/// Flag to wrap protocol within a TLS session (see RFC 8314).
		/// </param>
		void Connect(bool implicitTls = false);

		/// <summary>
		/// Connect to remote endpoint.
		/// </summary>
		/// <param name="implicitTls">
		/// Flag to wrap protocol within a TLS session using implicit TLS (see RFC 8314).
		/// </param>
		Task ConnectAsync(bool implicitTls = false);

		/// <summary>
		/// Send data to remote endpoint.
		/// </summary>
		/// <param name="data">Buffer to send.</param>
		/// <param name="index">Index.</param>
		/// <param name="size">Size of data to send.</param>
		void Send(byte[] data, int index, int size);

		/// <summary>
		/// Send data to remote endpoint.
		/// </summary>
		/// <param name="data">Buffer to send.</param>
		/// <param name="index">Index.</param>
		/// <param name="size">Size of data to send.</param>
		/// <param name="cancellationToken">
		/// Token to cancel asynchronous operation.
		/// </param>
		Task SendAsync(byte[] data, int index, int size, CancellationToken cancellationToken);

		/// <summary>
		/// Receive data from remote endpoint.
		/// </summary>
		/// <param name="timeout">
		/// Timeout in seconds between bytes to read.
		/// </param>
		/// <param name="flushStream">
		/// Flag to read any remaining data.
		/// </param>
		/// <returns>Bytes read from remote endpoint.</returns>
		byte[] Receive(int timeout, bool flushStream = false);

		/// <summary>
		/// Receive data from remote endpoint.
		/// </summary>
		/// <param name="timeout">
		/// Timeout in seconds between bytes to read.
		/// </param>
		/// <param name="flushStream">
		/// Flag to read any remaining data.
		/// </param>
		/// <returns>Bytes read from remote endpoint.</returns>
		Task<byte[]> ReceiveAsync(int timeout, CancellationToken cancellationToken, bool flushStream = false);

		/// <summary>
		/// Start using TLS when connected using plain TCP to the remote endpoint
		/// </summary>
		void StartTLS();

		/// <summary>
		/// Start using TLS when connected using plain TCP to the remote endpoint
		/// </summary>
		Task StartTLSAsync();
	}
}
