using System.Net.Sockets;

namespace XmlEncryption
{
	sealed class HttpConnection : ServerConnection {
		
		public void ProcessInput(byte[] chunk, bool last) {
			if (waitingHTTPBody) {
				waitingChunk.c(chunk);
				if ((waitingChunk.l() >= waitingForLength) && (waitingForLength > 0)) server.SendMessage(jou, "/", waitingChunk.c());
				return;
			}
			waitingHTTPChunk.c(chunk);
			if (last) {
				if (waitingHTTPChunk.AN("GET ")) {
					if (waitingHTTPChunk.l() > 5 && waitingHTTPChunk.T(" ", 5) >= 0) {
						waitingHTTPChunk.d(4, waitingHTTPChunk.Ah(" "));
						server.SendMessage(jou, waitingHTTPChunk.c(), "");
					}
					else {waitingHTTPChunk.G(); return;}
				}
				if (waitingHTTPChunk.AN("Content-Length:")) {
					waitingHTTPChunk.Aj(16);
					waitingForLength = waitingHTTPChunk.AA();
				}
				if (waitingHTTPChunk.l() == 0) {
					waitingHTTPBody = true;
					Pf(false);
				}
				waitingHTTPChunk.G();
			}
		}
		
		internal HttpConnection(HttpServer p, Socket s, object g, string v) : base(p, s, g, v) {
			waitingHTTPBody = false;
			waitingChunk = new ByteBuffer();
			waitingForLength = 0;
			waitingHTTPChunk = new ByteBuffer();
			server = p;
		}
		
		private HttpServer server; // reference to parent object
		
		public bool waitingHTTPBody;
		public ByteBuffer waitingChunk;
		public int waitingForLength;
		public ByteBuffer waitingHTTPChunk;
	}
	
}
