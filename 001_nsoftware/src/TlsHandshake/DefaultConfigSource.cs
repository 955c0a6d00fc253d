namespace TlsHandshake {
	// Absent buffer class, written from its callers: the buffer a new ConfigState starts with (RalnoLor.cs).
	internal class DefaultConfigSource : ByteBuffer2 {
	}
}
