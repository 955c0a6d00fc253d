namespace Records {
using System.IO;

// Written from its callers (absent from the repo): a character source for the MIB lexer. tR() reads one character
// (-1 at the end), tJ(n) skips to offset n, tx() closes. FileSource reads a file, ByteStream a byte array.
internal class CharSource {
	private Stream stream;

	protected CharSource(Stream stream) { this.stream = stream; }

	public int tR() { return stream.ReadByte(); }
	public void tJ(long offset) { stream.Seek(offset, SeekOrigin.Begin); }
	public void tx() { stream.Close(); }
}

internal sealed class FileSource : CharSource {
	public FileSource(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read)) {}
}

internal sealed class ByteStream : CharSource {
	public ByteStream(byte[] data) : base(new MemoryStream(data)) {}
}
}
