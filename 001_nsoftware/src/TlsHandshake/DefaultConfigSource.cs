namespace TlsHandshake {
	// Absent buffer class, written from its callers: the buffer a new ConfigState starts with (RalnoLor.cs).
	internal partial class DefaultConfigSource : ByteBuffer2 {
	}
}
