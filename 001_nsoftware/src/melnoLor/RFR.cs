/*
 * Reads bytes from one file or, when the path has a run of '?' after its first character, from a
 * numbered sequence of files in turn. OpenNextFile builds each name from fileIndex as the writer
 * does and opens it. AZ and cN advance when the current stream's cN() is 0, and the sequence ends
 * when a later file cannot be opened.
 */
using melnoLor;

namespace melnoLor {
internal sealed class RFR : RiR
{
	private RiR stream;
	private string fileName = "";
	private bool multiFile = false;
	private int fileIndex = 0;
	public RFR(string path)
	{
		this.fileName = path;
		this.OpenNextFile(path);
	}

	private void OpenNextFile(string path)
	{
		try {
			if (this.stream != null)
				this.stream.cB();
		} catch (System.IO.IOException ) {
			throw new RMF(304, "Error closing file \"" + path + "\".");
		}
		if (path.IndexOf("?", System.StringComparison.Ordinal) > 0) {
			this.multiFile = true;
			int markIndex = path.IndexOf("?", System.StringComparison.Ordinal);
			int markCount = 0;
			string counter;
			for (int pos = markIndex; pos < path.Length; pos++) {
				if (path[pos] == '?') {
					markCount++;
				} else {
					break;
				}
			}
			counter = this.fileIndex.ToString() ?? "";
			for (; markCount > counter.Length; counter = "0" + counter) {
			}
			path = Roz.i(path, 0, markIndex) + counter + Roz.DC(path, markIndex + markCount);
			this.fileIndex++;
		}
		bool exists = new RMd(path).T();
		// For a numbered path fileIndex is already 1 here, so this check covers only plain paths;
		// a missing first numbered file fails at the open below.
		if (this.fileIndex == 0 && !exists) {
			throw new RMF(4, "File \"" + path + "\" does not exist.");
		}
		try {
			this.stream = (RiR)(System.IO.Stream)new RMq((System.IO.Stream)(RiR)new Rit(path));
		} catch (System.IO.IOException ) {
			// Example "part??.bin": part00 and part01 open, then part02 fails with fileIndex 3.
			// The stream is cleared, multi-file mode ends and fileIndex returns to 2, the number
			// of files opened. A failure on the first file throws.
			if (this.fileIndex > 1) {
				this.stream = null;
				this.multiFile = false;
				this.fileIndex--;
			} else
				throw new RMF(4, "Cannot open file \"" + path + "\" for reading.");
		}
	}

	public override int AZ()
	{
		if (this.multiFile && this.cN() == 0)
			this.OpenNextFile(this.fileName);
		if (this.stream == null) {
			return -1;
		} else {
			return this.stream.AZ();
		}
	}

	public override int hI(byte[] buffer)
	{
		return this.El(buffer, 0, buffer.Length);
	}
	
	public override int El(byte[] buffer, int offset, int count)
	{
		if (buffer == null) {
			throw new System.NullReferenceException();
		}
		if (!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset+count <= buffer.Length) || offset+count < 0) {
			throw new System.Exception();
		}
		if (count == 0) {
			return 0;
		} else {
			int value = this.AZ();
			if (value == -1) {
				return -1;
			} else {
				buffer[offset] = (byte)value;
				int read = 1;
				// An IOException after the first byte ends the loop and the bytes already stored
				// are returned. With count 4 and 2 bytes left, the call returns 2 and the next
				// call returns -1.
				try {
					for (; read < count; read++) {
						value = this.AZ();
						if (value == -1) {
							break;
						}
						if (buffer != null) {
							buffer[offset+read] = (byte)value;
						}
					}
				} catch (System.IO.IOException ) {
				}
				return read;
			}
		}
	}

	public override long Wx(long count)
	{
		return this.stream.Wx(count);
	}
	
	public override int cN()
	{
		if (this.multiFile && this.stream.cN() == 0)
			this.OpenNextFile(this.fileName);
		return this.stream == null ? 0 : this.stream.cN();
	}
	
	public override void cB()
	{
		if (this.stream != null)
			this.stream.cB();
	}
	
	public override bool cj()
	{
		return this.stream.cj();
	}

	public int F()
	{
		return this.fileIndex;
	}
}
}
