namespace Records {
using System.IO;

// Written from its callers (absent from the repo): a character source for the MIB lexer. ReadChar() reads one character
// (-1 at the end), SeekTo(n) skips to offset n, Close() closes. FileSource reads a file, ByteStream a byte array.
internal class CharSource {
	private Stream stream;

	protected CharSource(Stream stream) { this.stream = stream; }

	public int ReadChar() { return stream.ReadByte(); }
	public void SeekTo(long offset) { stream.Seek(offset, SeekOrigin.Begin); }
	public void Close() { stream.Close(); }
}

internal sealed class FileSource : CharSource {
	public FileSource(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read)) {}
}

internal sealed class ByteStream : CharSource {
	public ByteStream(byte[] data) : base(new MemoryStream(data)) {}
}
}
