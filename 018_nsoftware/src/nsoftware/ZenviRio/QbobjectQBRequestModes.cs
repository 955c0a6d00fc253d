namespace nsoftware.ZenviRio {
	/// <summary>Whether a request is made online or stored offline.</summary>
	public enum QbobjectQBRequestModes {
		/// <summary>
		/// Matches SetRequestMode(0) in the Qbobject constructor and the QBRequestMode default.
		/// </summary>
		rmOnline = 0, // Online.
		rmOffline = 1 // Offline.
	}
}
