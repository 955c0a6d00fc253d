// Absent from the first commit: the transport calls the first-commit WebSocket client makes on the control
// TElHTTPSClient.StartWS hands it (HTTPClient.Client), written from them: sending and closing go through the owner's
// connection (TLS when on); DataAvailable (TElCustomSimpleSSLClient.HTTP.cs) passes what a detached channel reads to OnData.
namespace SBSimpleSSL
{
	public partial class TElSimpleSSLDataChannel
	{
		public override void SendData(byte[] Buffer)
		{
			FOwner.SendData(Buffer, Buffer.Length);
		}

		public override void Close(bool Silent)
		{
			FOwner.Close(Silent);
		}
	}
}
