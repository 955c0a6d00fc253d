using System.Collections.Generic;

// Written from their callers (the TLS and HTTP server transports, which wait for the owner's reply to each request
// and keep each connection's partly received bytes; the simple server, which submits the encoded reply): the
// transports' reply holder and per-connection byte buffers, absent from this unit in the first commit.
namespace SBKMIPServerTransports
{
	public class TKMIPResponseData : SBBaseClasses.TSBDisposableBase
	{
		protected internal System.IO.MemoryStream FResponseStream = new System.IO.MemoryStream();
		protected internal volatile bool FCompleted;
		protected internal string FContentType = "";

		/// <summary>Stores the reply and marks it complete (the transport waits for this).</summary>
		public void Submit(string AContentType, byte[] ResponseData)
		{
			FContentType = AContentType;
			SBStreams.__Global.StreamWrite(FResponseStream, ResponseData);
			FResponseStream.Position = 0;
			FCompleted = true;
		}

		public bool Completed
		{
			get { return FCompleted; }
		}

		public string ContentType
		{
			get { return FContentType; }
		}

		public System.IO.MemoryStream ResponseStream
		{
			get { return FResponseStream; }
		}
	}

	/// <summary>The bytes received so far on each connection, until they make a whole message.</summary>
	public class TKMIPByteArrayManager : SBBaseClasses.TSBDisposableBase
	{
		protected internal Dictionary<long, byte[]> FArrays = new Dictionary<long, byte[]>();

		public byte[] GetArray(long ConnectionId)
		{
			lock (FArrays)
				return FArrays.TryGetValue(ConnectionId, out byte[] Result) ? Result : SBUtils.__Global.EmptyArray();
		}

		public void SetArray(long ConnectionId, byte[] Data)
		{
			lock (FArrays)
				FArrays[ConnectionId] = Data;
		}

		public void ReleaseArray(long ConnectionId)
		{
			lock (FArrays)
				FArrays.Remove(ConnectionId);
		}

		public void ReleaseAll()
		{
			lock (FArrays)
				FArrays.Clear();
		}
	}
}
