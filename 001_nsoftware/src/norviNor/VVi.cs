/*
 * Writes bytes to a file and, given a positive maximum size and a name with a run of '?' after its
 * first character, moves on to a new numbered file each time that many bytes have gone out.
 * OpenFile closes the current inner stream, resets written, builds the next name from fileIndex
 * and creates it. It refuses an existing file unless overwrite is set. ML splits each buffer so no
 * file receives more than maxFileSize bytes, and pC(int) checks the limit before each single
 * write.
 */
using System;
using System.Text;
using System.IO;

namespace norviNor
{
  internal sealed class VVi : Vhl
  {
    internal Vhl m = null;
    private bool overwrite = false;
    private String fileName = "";
    private long maxFileSize = 0;
    private long written = 0;
    private int fileIndex = 0;

    public VVi(String name, long maxSize, bool overwriteFiles)
    {
      // Splitting stays off, with maxFileSize 0, unless the size is positive and the name can also
      // be numbered.
      maxFileSize = maxSize > 0 && name.IndexOf("?", StringComparison.Ordinal) > 0 ? maxSize : 0;
      fileName = name;
      overwrite = overwriteFiles;
      this.OpenFile(name);
    }

    private void OpenFile(String name) {
      bool exists;
      try {
        if (this.m != null) {
          this.m.TT();
        }
      }
      catch (IOException) {
        throw new VOw(304, "Error closing file \"" + name + "\".");
      }

      written = 0;

      if (maxFileSize > 0 && name.IndexOf("?", StringComparison.Ordinal) > 0) {
        int start = name.IndexOf("?", StringComparison.Ordinal);
        int count = 0;
        for (int j = start; j < name.Length; j++) {
          if (name[j] == '?') count++;
          else break;
        }

        String number = "" + fileIndex;
        for (; count > number.Length; number = "0" + number) {}
        name = VOf.i(name, 0, start) + number + VOf.Uy(name, start + count);
        fileIndex++;
      }

      exists = new VOO(name).E();
      if (!overwrite & exists) {
        throw new VOw(8, "File \"" + name + "\" exists and Overwrite is set to false.");
      }
      try {
        this.m = new Vhm(new Vhk(name));
      }
      catch (IOException) {
        throw new VOw(3, "Cannot create file \"" + name + "\".");
      }
    }

    public override void pC(String value)
    {
      this.pC(VOf.A().GetBytes(value));
    }

    public override void pC(long value)
    {
      // The long is cast to int, dropping its high 32 bits, before pC(int) handles it.
      this.pC((int) value);
    }

    public override void pC(char value)
    {
      this.pC((int) value);
    }

    public override void pC(byte[] buffer)
    {
      this.ML(buffer, 0, buffer.Length);
    }

    public override void ML(byte[] buffer, int offset, int count)
    {
      if (buffer == null) {
        throw new System.NullReferenceException();
      } else if (offset < 0 || offset > buffer.Length || count < 0 ||  offset + count > buffer.Length || offset + count < 0) {
        throw new Exception();
      } else if (count == 0) {
        return;
      }
      while (count > 0) {
        int chunk = count;
        // Each chunk fills at most the room left: with maxFileSize 100, written 90 and count 25,
        // 10 bytes go here and 15 into the next file.
        if (maxFileSize > 0) chunk = (int) System.Math.Min(count, maxFileSize - this.written);
        this.m.ML(buffer, offset, chunk);
        offset = offset + chunk;
        count = count - chunk;
        this.written = this.written + chunk;
        // A write ending exactly at the limit opens the next file at once, so that file is created
        // before any data reaches it.
        if (maxFileSize > 0 && written >= maxFileSize) this.OpenFile(fileName);
      }
    }

    public override void ua()
    {
      this.m.ua();
    }

    public override void TT()
    {
      this.m.TT();
    }

    public override void pC(int value)
    {
      if (maxFileSize > 0 && written >= maxFileSize) this.OpenFile(fileName);
      try {
        this.m.pC(value);
      }
      catch (IOException) {
        throw new VOw(3, "Cannot create file \"" + fileName + "\".");
      }
      written++;
    }

    public int R()
    {
      return fileIndex;
    }
  }
}
