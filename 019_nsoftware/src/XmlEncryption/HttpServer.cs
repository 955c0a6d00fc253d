using System.Net.Sockets;

namespace XmlEncryption
{
	sealed class HttpServer : ConnectionServer {

		public void SetActive(bool t) { 
			proxyAll = t; 
		}
		public bool GetMaxLineLength() { return proxyAll; }

		public void Start2(string j, int o) {
			IsListening();
			sP();
			if (!ByteArrayHelper.kk(j)) SetLocalHost(j);
			SetClientCertRequired(true);
			Activate(true);
			YV(true);
		}

		public void IsListening() {
			proxyAll = false;
			YV(false);
			v(false, false);
			while (!Mh()) {
				khl.OK();
				CheckIdle(20);
			}
			Activate(false);
		}

		public void SendMessage(string j, string o, string p) {
			khl.k(j, o, p);
		}
		
		protected internal override ChannelBase CreateConnection(Socket j, string o)
		{
			HttpConnection p = new HttpConnection(this, j, g, o) ;
			return p;
		}
		
		protected internal override void RunConnection(object j)
		{
			HttpConnection o = (HttpConnection) j;
			object p = ((CharsetProvider)o).p();
			lock(p) {
				o.v(true, false);
			}
		}

		protected internal override void NotifyData(string j, byte[] o, bool p) {
			if (proxyAll) {
				GetHttpConnection(j).ProcessInput(o, p);
			}
		}

		protected internal override bool HasFreeSlots() { return true; }

		protected internal override void NotifyAccept(string j, int o, bool[] p) { p[0] = true; }

		private HttpConnection GetHttpConnection(object j) {
			return (HttpConnection) GetConnection(j);
		}

		private bool proxyAll;
	}
	
}
