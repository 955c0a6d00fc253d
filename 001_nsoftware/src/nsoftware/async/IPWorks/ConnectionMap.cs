using System.Collections;

namespace nsoftware.@async.IPWorks {
	// Absent collection of the TCPServer component (its Connections property), written from its only call: a view
	// over the server engine's connection dictionary (connection id -> the engine's connection).
	public sealed class ConnectionMap {
		private readonly IDictionary map;

		internal ConnectionMap(IDictionary map) {
			this.map = map;
		}
	}
}
