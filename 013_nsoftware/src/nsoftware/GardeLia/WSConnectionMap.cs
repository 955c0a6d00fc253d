using System.Collections;

namespace nsoftware.GardeLia {
	/// <summary>The Wsserver's connected clients, as the engine lists them when the property is read.</summary>
	public class WSConnectionMap {
		private readonly IDictionary map;
		internal WSConnectionMap(IDictionary map) { this.map = map; }
	}
}
