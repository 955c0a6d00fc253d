/*
 * Feeds XML text to the parser from strings, char buffers, streams or files. The stream and file
 * paths first call DetectEncodingAsync. It reads a byte-order mark or the opening bytes of the XML
 * declaration, stores the encoding name in lwm, and appends the decoded declaration. They then
 * read the rest through a reader built from this.H() after jM(lwm) and append it in chunks. Every
 * append path stores text in Q, calling Wz first when lvh is false, then calls vD with lvz plus
 * the number of characters added.
 */
using System;
using System.IO;

namespace ipw240P
{
  internal partial class dFV : Md
  {
    internal async System.Threading.Tasks.Task FlushAsync()
    {
      await this.Xh(true);
    }

    internal async System.Threading.Tasks.Task InputAsync(string text)
    {
      await this.AppendTextAsync(text);
    }

    internal async System.Threading.Tasks.Task InputAsync(char[] buffer, int offset, int count)
    {
      await this.AppendCharsAsync(buffer, offset, count);
    }

    internal async System.Threading.Tasks.Task DetectEncodingAsync(dSy stream)
    {
      this.lwm = "";
      bool twoByteMark = false;
      dxo header = new dxo();
      // The first three bytes are checked against the UTF-8 byte-order mark, which returns at once
      // and appends none of the mark.
      int first = stream.yQ() & 255;
      int second = stream.yQ() & 255;
      int third = stream.yQ() & 255;
      if (first == 239 && second == 187 && third == 191)
      {
        this.lwm = "UTF-8";
        return;
      }
      // The fourth byte is read only when there is no UTF-8 mark, so the UTF-32 marks can be told
      // apart from the UTF-16 ones.
      int fourth = stream.yQ() & 255;
      if (first == 0 && second == 0 && third == 254 && fourth == 255)
      {
        this.lwm = "UTF-32BE";
      }
      else if (first == 255 && second == 254 && third == 0 && fourth == 0)
      {
        this.lwm = "UTF-32LE";
      }
      else if (first == 254 && second == 255)
      {
        this.lwm = "UTF-16BE";
        twoByteMark = true;
      }
      else if (first == 255 && second == 254)
      {
        this.lwm = "UTF-16LE";
        twoByteMark = true;
      }
      if (!dxa.RR(this.lwm))
      {
        // A UTF-32 mark keeps no bytes. A UTF-16 mark is only two bytes long, so the third and
        // fourth bytes are content and are kept.
        if (!twoByteMark)
        {
          return;
        }
        header.e(new byte[]{(byte) third, (byte) fourth});
      }
      else
      {
        // With no mark, the encoding is guessed from the bytes of "<?", with UTF-8 as the
        // fallback, and all four bytes are kept.
        if (first == 0 && second == 60 && third == 0 && fourth == 63)
        {
          this.lwm = "UTF-16BE";
        }
        else if (first == 60 && second == 0 && third == 63 && fourth == 0)
        {
          this.lwm = "UTF-16LE";
        }
        else
        {
          this.lwm = "UTF-8";
        }
        header.e(new byte[]{(byte) first, (byte) second, (byte) third, (byte) fourth});
      }
      byte current;
      bool more;
      // Bytes are collected up to and including byte 62 ('>'), or until yE() reports nothing left.
      do
      {
        current = (byte) (stream.yQ() & 255);
        header.l(current);
        more = current != 62 && stream.yE() > 0;
      }
      while (more);
      string declaration = dxa.sm(header.Dj(), this.lwm);
      // In a two-byte encoding, '>' is only half read at byte 62. For example, in UTF-16LE its 0
      // byte still follows, so bytes are added until the decoded text really ends with '>'.
      while (!declaration.EndsWith(">", StringComparison.Ordinal) && stream.yE() > 0)
      {
        header.l((byte) (stream.yQ() & 255));
        declaration = dxa.sm(header.Dj(), this.lwm);
      }
      await this.AppendTextAsync(declaration);
    }

    internal async System.Threading.Tasks.Task ParseStreamAsync(dSy stream)
    {
      try
      {
        await this.DetectEncodingAsync(stream);
        // The detected encoding must be passed to jM before H() is used to build the reader.
        this.jM(this.lwm);
        StreamReader reader = dxS.EL(stream, this.H());
        char[] buffer = new char[4096];
        int count;
        while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
        {
          await this.AppendCharsAsync(buffer, 0, count);
        }
      }
      catch (IOException ex)
      {
        // I/O failures are rethrown as dxQ with code 305.
        throw new dxQ(ex, 305, dxQ.g(ex));
      }
    }

    internal async System.Threading.Tasks.Task ParseFileAsync(string fileName)
    {
      dSy source = null;
      TextReader reader = null;
      this.lvv = "";
      try
      {
        try
        {
          source = new dST(fileName);
          await this.DetectEncodingAsync(source);
          this.jM(this.lwm);
          reader = MM.D(new dSF(source), this.H());
          char[] buffer = new char[10000];
          int count;
          while ((count = await reader.ReadAsync(buffer, 0, buffer.Length)) > 0)
          {
            // As in AppendTextAsync, Wz runs before appending when lvh is false.
            if (this.lvh)
            {
              this.Q.Append(buffer, 0, count);
            }
            else
            {
              this.Wz();
              this.Q.Append(buffer, 0, count);
            }
            await this.vD(this.lvz + count);
            // When E is set after a chunk, l() is called before the next read.
            if (this.E)
            {
              this.l();
            }
          }
          if (this.m() != null)
          {
            this.XW("/");
          }
        }
        catch (IOException ex)
        {
          throw new dxQ(ex, 303, "Could not parse XML file: " + dxQ.g(ex));
        }
      }
      finally
      {
        if (reader != null)
        {
          try
          {
            reader.Close();
          }
          catch (IOException)
          {
          }
        }
        // The source is released directly only when no reader was built over it.
        if (reader == null && source != null)
        {
          try
          {
            source.yD();
          }
          catch (Exception)
          {
          }
        }
      }
    }

    internal async System.Threading.Tasks.Task ResetAsync()
    {
      await this.pZ();
    }

    internal async System.Threading.Tasks.Task ProcessFileAsync(string fileName)
    {
      dag handler = new dag();
      await handler.g(this, fileName);
    }

    internal async System.Threading.Tasks.Task ProcessStreamAsync(dSy stream)
    {
      dag handler = new dag();
      await handler.s(this, stream, false);
    }

    internal async System.Threading.Tasks.Task SaveAsync(string fileName)
    {
      // Saving needs C enabled and a tree from m(). Otherwise it throws code 210.
      if (!this.C || this.m() == null)
      {
        throw new dxQ(210, "BuildDOM must have been enabled when parsing the file");
      }
      dac writer = new dac();
      await writer.g(this, fileName);
    }

    internal async System.Threading.Tasks.Task ParseAsync(string text, bool isFinal)
    {
      // This overload always resets before parsing.
      await this.ParseAsync(text, isFinal, true);
    }

    internal async System.Threading.Tasks.Task ParseAsync(string text, bool isFinal, bool reset)
    {
      if (reset)
      {
        await this.pZ();
      }
      // After an optional reset through pZ, the text is appended, Xh gets the final flag, and
      // XW("/") runs last.
      this.XX(true);
      await this.AppendTextAsync(text);
      await this.Xh(isFinal);
      this.XW("/");
    }

    internal async System.Threading.Tasks.Task AppendTextAsync(string text)
    {
      this.lvv = "";
      if (this.lvh)
      {
        this.Q.Append(text);
      }
      else
      {
        this.Wz();
        this.Q.Append(text);
      }
      int length = text.Length;
      await this.vD(this.lvz + length);
    }

    internal async System.Threading.Tasks.Task AppendCharsAsync(char[] buffer, int offset, int count)
    {
      await this.lwr.WaitAsync();
      try
      {
        // A null buffer or negative offset returns without appending, and the finally block still
        // releases lwr.
        if (buffer == null || offset < 0)
        {
          return;
        }
        this.lvv = "";
        // The count is clamped to the buffer's end. For example, length 10, offset 8 and count 5
        // gives count 2.
        if (offset + count > buffer.Length)
        {
          count = buffer.Length - offset;
        }
        if (this.lvh)
        {
          this.Q.Append(buffer, offset, count);
        }
        else
        {
          this.Wz();
          this.Q.Append(buffer, offset, count);
        }
        this.lvv = "";
        await this.vD(this.lvz + count);
      }
      finally
      {
        this.lwr.Release();
      }
    }
  }
}
