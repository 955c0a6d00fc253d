/*
 * Reads bytes from one file or, when the name holds a run of '?' after its first character, from a
 * numbered series of files in turn. OpenFile closes the inner stream and opens the next name. TI
 * and TJ call OpenFile again whenever multiFile is set and TJ of the current stream gives 0. When
 * a later file in the series cannot be opened, stream becomes null, so TI returns -1 and TJ
 * returns 0.
 */
using System;
using System.IO;

namespace norviNor
{
  internal sealed class VVf : Vhl
  {
    private Vhl stream;
    private String fileName = "";
    private Boolean multiFile = false;
    /// <summary>
    /// After each numbered open this equals the count of numbered files opened so far, because a
    /// failed open takes back its increment.
    /// </summary>
    private int fileIndex = 0;

    public VVf(String name)
    {
      fileName = name;
      this.OpenFile(name);
    }

    private void OpenFile(String name) {
      bool exists;
      try {
        if (this.stream != null) this.stream.TT();
      }
      catch (IOException) {
        throw new VOw(304, "Error closing file \"" + name + "\".");
      }

      if (name.IndexOf("?", StringComparison.Ordinal) > 0) {
        multiFile = true;
        int start = name.IndexOf("?", StringComparison.Ordinal);
        int count = 0;
        for (int pos = start; pos < name.Length; pos++) {
          if (name[pos] == '?') count++;
          else break;
        }

        // The index is zero-padded to the length of the '?' run: "part???.dat" with fileIndex 7
        // gives "007".
        String number = "" + fileIndex;
        for (; count > number.Length; number = "0" + number) {}
        name = VOf.i(name, 0, start) + number + VOf.Uy(name, start + count);
        fileIndex++;
      }

      exists = new VOO(name).E();
      // Only a name without numbering leaves fileIndex at 0 here, so only such a name is checked
      // for existence.
      if (fileIndex == 0 && !exists) {
        throw new VOw(4, "File \"" + name + "\" does not exist.");
      }

      try {
        this.stream = new VhV(new VhT(name));
      }
      catch (IOException) {
        // Failing on the second or later numbered file ends the series, while failing on the first
        // raises error 4.
        if (fileIndex > 1) {
          this.stream = null;
          multiFile = false;
          fileIndex--;
        }
        else throw new VOw(4, "Cannot open file \"" + name + "\" for reading.");
      }
    }

    public override int TI()
    {
      if (multiFile && this.TJ() == 0) {
        this.OpenFile(fileName);
      }
      return stream == null ? -1 : stream.TI();
    }

    public override int pa(byte[] buffer)
    {
      return this.Mu(buffer, 0, buffer.Length);
    }

    public override int Mu(byte[] buffer, int offset, int count)
    {
      if (buffer == null) {
        throw new System.NullReferenceException();
      } else if (offset < 0 || offset > buffer.Length || count < 0 ||  offset + count > buffer.Length || offset + count < 0) {
        throw new Exception();
      } else if (count == 0) {
      	return 0;
      }

      // Bytes come one at a time through TI, so one call can cross file boundaries; -1 means not
      // even the first byte was read.
      int value = this.TI();
      if (value == -1) {
        return -1;
      }

      buffer[offset] = (byte) value;
      int read = 1;

      try {
        for (; read < count; read++) {
          value = this.TI();
          if (value == -1) {
            break;
          }
          if (buffer != null) {
            buffer[offset + read] = (byte) value;
          }
        }
      }
      catch (IOException) {
      }
      return read;
    }

    public override long pL(long count)
    {
      return this.stream.pL(count);
    }

    public override int TJ()
    {
      if (multiFile && this.stream.TJ() == 0) {
        this.OpenFile(fileName);
      }
      return stream == null ? 0 : stream.TJ();
    }

    public override void TT()
    {
      if (this.stream != null) this.stream.TT();
    }

    public override bool uf()
    {
      return this.stream.uf();
    }

    public int uM()
    {
      return this.fileIndex;
    }
  }
}
