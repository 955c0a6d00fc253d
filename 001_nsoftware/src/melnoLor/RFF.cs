/*
 * Writes bytes to a file and, given a positive size limit and a path with a run of '?' after its
 * first character, moves on to a new numbered file each time the current one fills. The
 * constructor opens the first file. Ef and WA(int) count bytes in bytesWritten and call
 * OpenNextFile at the limit. OpenNextFile closes the inner stream, puts the zero-padded fileIndex
 * in place of the marks, and refuses an existing file unless overwrite is set.
 */
using System;
using melnoLor;

namespace melnoLor {
internal sealed class RFF : RiR
{
	internal RiR e = null;
	private bool overwrite = false;
	private string fileName = "";
	private long maxFileSize = 0L;
	private long bytesWritten = 0L;
	private int fileIndex = 0;
	
	public RFF(string path, long maxSize, bool overwriteExisting)
	{
		// Rollover is on only when both conditions hold; otherwise maxFileSize stays 0 and all
		// writes go to one file. A '?' at index 0 does not count, because IndexOf must be greater
		// than 0.
		this.maxFileSize = maxSize > 0L && path.IndexOf("?", System.StringComparison.Ordinal) > 0 ? maxSize : 0L;
		this.fileName = path;
		this.overwrite = overwriteExisting;
		this.OpenNextFile(path);
	}

	private void OpenNextFile(string path)
	{
		try {
			if (this.e != null) {
				this.e.cB();
			}

		} catch (System.IO.IOException ) {
			throw new RMF(304, "Error closing file \"" + path + "\".");
		}
		this.bytesWritten = 0L;
		if (this.maxFileSize > 0L && path.IndexOf("?", System.StringComparison.Ordinal) > 0) {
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
			// Example: "log???.txt" with fileIndex 7 gives markIndex 3 and markCount 3, so "7" is
			// padded to "007" and placed between Roz.i and Roz.DC of the path. fileIndex then
			// becomes 8. A counter longer than the run is not cut.
			counter = this.fileIndex.ToString() ?? "";
			for (; markCount > counter.Length; counter = "0" + counter) {
			}
			path = Roz.i(path, 0, markIndex) + counter + Roz.DC(path, markIndex + markCount);
			this.fileIndex++;
		}
		bool exists = new RMd(path).T();
		if (!this.overwrite & exists) {
			throw new RMF(8, "File \"" + path + "\" exists and Overwrite is set to false.");
		}
		try {
			this.e = (RiR)(System.IO.Stream)new RMV((System.IO.Stream)(RiR)new RiS(path));
		} catch (System.IO.IOException ) {
			throw new RMF(3, "Cannot create file \"" + path + "\".");
		}
	}

	public override void WA(string text)
	{
		WA(Roz.Ix().GetBytes(text));
	}

	public override void WA(long value)
	{
		WA((int)value);
	}

	public override void WA(char value)
	{
		WA((int)value);
	}

	public override void WA(byte[] data)
	{
		this.Ef(data, 0, data.Length);
	}
	
	public override void Ef(byte[] buffer, int offset, int count)
	{
		if (buffer == null) {
			throw new System.NullReferenceException();
		}
		if (!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset+count <= buffer.Length) || offset+count < 0) {
			throw new System.Exception();
		}
		if (count == 0) {
		} else while (count > 0) {
			int chunk = count;
			if (this.maxFileSize > 0L) {
				// A chunk never goes past the room left in the current file. Example: limit 100
				// with 90 written and 25 requested writes 10 bytes, rolls over, then writes 15 to
				// the new file.
				chunk = (int)System.Math.Min((long)count, this.maxFileSize - this.bytesWritten);
			}
			this.e.Ef(buffer, offset, chunk);
			offset += chunk;
			count -= chunk;
			this.bytesWritten += chunk;
			if (this.maxFileSize > 0L && !(this.bytesWritten < this.maxFileSize)) {
				this.OpenNextFile(this.fileName);
			}
		}
	}

	public override void cI()
	{
		this.e.cI();
	}
	
	public override void cB()
	{
		this.e.cB();
	}
	
	public override void WA(int value)
	{
		// The check comes before the write, so a byte never goes into a file that is already full.
		if (this.maxFileSize > 0L && !(this.bytesWritten < this.maxFileSize)) {
			this.OpenNextFile(this.fileName);
		}
		try {
			this.e.WA(value);
		} catch (System.IO.IOException ) {
			throw new RMF(3, "Cannot create file \"" + this.fileName + "\".");
		}
		this.bytesWritten++;
	}
	
	public int X()
	{
		return this.fileIndex;
	}
}
}
