/*
 * Plain mutable record of one operation's completion, retries, status, error, payload, native
 * handle and timestamp.
 */
using System;

namespace TlsHandshake
{
	internal class OperationState
	{
		public bool IsComplete;
		public int RetryCount;
		public NativeMethods.IpOptionInformation Status;
		public int ErrorCode;
		public System.Exception LastException;

		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		public byte[] Payload = new byte[0];

		public nint Handle = System.IntPtr.Zero;

		public long Timestamp;

	}
}
