// Absent from the first commit: the members of the simple SSL client base (and of FClient, which stands
// where the absent TLS engine object stood) that the first-commit mail client units call, written from their calls.
namespace SBSimpleSSL
{
	public partial class TElCustomSimpleSSLClient
	{
		/// <summary>Reads up to Count bytes into Buffer at StartIndex; returns the number read.</summary>
		public int ReceiveData(byte[] Buffer, int StartIndex, int Count, bool ReadAll)
		{
			byte[] Chunk = new byte[Count];
			int Size = Count;
			ReceiveData(ref Chunk, ref Size, ReadAll);
			System.Array.Copy(Chunk, 0, Buffer, StartIndex, Size);
			return Size;
		}
	}

	public partial class TElSimpleSSLDataChannel
	{
		/// <summary>TLS on Open (true) or only on a later StartTLS (false).</summary>
		public bool Enabled
		{
			get { return FOwner.Enabled; }
			set { FOwner.Enabled = value; }
		}

		/// <summary>A TLS session is running over the connection.</summary>
		public bool Active
		{
			get { return FOwner.FProtocol != null; }
		}

		public SBSSLCommon.TElSSLConnectionInfo ConnectionInfo
		{
			get
			{
				FOwner.ConnectionInfo.SecureConnection = FOwner.FProtocol != null;
				return FOwner.ConnectionInfo;
			}
		}
	}
}
