namespace TlsHandshake {
	// Absent marker of the asynchronous UDP component that owns a UdpEngine (its events come through
	// IDatagramEvents); nothing is called through it.
	public interface IUdpComponent {
	}
}
