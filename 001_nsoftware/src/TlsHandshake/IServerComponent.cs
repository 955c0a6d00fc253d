namespace TlsHandshake {
	// Absent marker interface, written from its only use: the TCPServer component declares it; nothing calls through it.
	public interface IServerComponent {
	}
}
