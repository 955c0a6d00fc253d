using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace XmlEncryption
{
	sealed partial class AdapterIcmpSocket : TcpConnection
	{
		protected internal override string GetOrSetOption(ConfigReader optData)
		{
			if (optData.S("MaxRequests")) {
				if (optData.b()) {
					return GetMaxRequests().ToString();
				}
				this.SetMaxRequests(optData.n());
			}
			else if (optData.S("UseOldAPI")) {
				if (optData.b()) {
					return N.ToString();
				}
				N = optData.l();
				LoadAdapters();
			}
			else if (optData.S("ARPAddress")) {
				if (optData.b()) {
					return kwy;
				}
				kwy = optData.k();
			}
			else if (optData.S("AdapterDadState") && optData.b()) {
				return GetCurrentAdapter().V;
			}
			else if (optData.S("AdapterIPv6DadState") && optData.b()) {
				return GetCurrentAdapter().X;
			}
			else if (optData.S("AdapterOtherDadStates") && optData.b()) {
				return GetCurrentAdapter().M;
			} else {
				return base.GetOrSetOption(optData);
			}
			return "";
		}

		public void SelectAdapter(int i) {
			if (i < 0 || i >= B.X()) {
				throw new EngineException(310, "Adapter index out of range.");
			}
			h = i;
			kwz = (AdapterInfo) B.v(i);
		}
		
		private AdapterInfo GetCurrentAdapter() {
			if (kwz == null) {
				LoadAdapters();
			}
			return kwz;
		}
		
		internal void LoadAdapters() {
			B.Clear();
			h = 0;
			if (CharsetProvider.I()) {
				string mono = "This functionality is not available on Mono.";
				throw new EngineException(702, mono);
			} else if (!CharsetProvider.W()) {
				throw new EngineException(702, "Functionality not available on " + EmptyData.U() + ".");
			} else {
				NativeIcmp.l(ref B, N);
				SelectAdapter(0);
			}
		}

		public void SetMaxRequests(int i) {
			lock(g) {
				if (Y.Count > 0) {
					throw new EngineException(132, "Request queue must be empty for this operation.");
				}
				p = i;
			}
		}
		
		public int GetMaxRequests() { return p; }
		
		public override void FireError(int errCode, string description) {
			if (g != null) {
				g.I(errCode, description);
			}
		}
		private sealed class AdapterStateHolder
        {
            public AdapterStateHolder() { }
        }
	}
}
