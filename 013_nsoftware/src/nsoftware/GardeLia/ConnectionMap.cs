using System.Collections;

namespace nsoftware.GardeLia {
	/// <summary>The Sslserver's connected clients, as the engine lists them when the property is read.</summary>
	public class ConnectionMap {
		private readonly IDictionary map;
		internal ConnectionMap(IDictionary map) { this.map = map; }
	}
}
