namespace CertificateTools {
// The read chunk size ExpectSession's subclasses use for their buffers (CryptoTransferBase's input
// buffer, CompressionFilterStream's pieces).
internal partial class ExpectSession {
protected internal const int _xaC = 65536;
}
}
