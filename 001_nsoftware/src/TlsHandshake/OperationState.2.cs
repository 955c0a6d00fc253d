/*
 * Holds mutable state in public fields only, with no methods or checks.
 */
using System;

#pragma warning disable 1591

namespace TlsHandshake
{
	internal class OperationState
	{
		public bool IsComplete;
		public int ItemCount;
		public Descriptor Info;
		public int RetryCount;
		public Exception LastException;
		public long TotalBytes;
		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		public byte[] Payload = new byte[0];
		public IntPtr Handle = IntPtr.Zero;
	}
}
