/*
 * Rebuilds a tree of parts from a binary stream that starts with a two-byte signature followed by
 * one recursive part record. Each part record holds a raw name and value, text, a counted list of
 * headers and a count of child parts, each of which is read the same way. Integers are four bytes
 * decoded by CpX.n, and strings are an int length followed by that many bytes. Prefix/value pairs
 * seen while reading are collected in headerDefinitions, which is shared by every part built and
 * grows across calls on the same instance.
 */
using System;
using System.IO;

using nsoftware.IPWorks;

namespace zalveZo {
internal sealed class Cdn 
{

  //******************************************************
  // methods
  //******************************************************
  public async System.Threading.Tasks.Task y(CbK target, String fileName)
  {
    //Creates partialized mbox from a file.

    COS input = null;
    try
    {
      // Errors from opening the file are wrapped in CpJ. closeInput is passed as true below
      // because the stream is opened here.
      input = (COS)Cpp.X(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
    }
    catch (Exception e)
    {
      throw new CpJ(e);
    }

    await this.s(target, input, true);
  }

  public async System.Threading.Tasks.Task s(CbK target, COS input, bool closeInput)
  {
    //Creates partialized mbox from a stream.

    try
    {
      // The signature is checked before vr and Yz run, so a bad file throws before target is
      // changed.
      await CheckSignature(input);
      target.vr();
      target.Yz(true);
      // The root part gets a null parent, and D receives the whole tree once it is built.
      target.D(await ReadPart(input, target, null));
    }
    catch (Exception e)
    {
      // Every failure is wrapped in a new CpJ, including CpJ already thrown by the readers.
      throw new CpJ(e);
    }
    finally
    {
      if (closeInput && input != null)  //close it if we opened it here
      {
        try
        {
          // An IOException on close is swallowed so it cannot replace the result or an earlier
          // exception.
          input.St();
        }
        catch (IOException)
        {
          //nop
        }
      }
    }
  }

  private async System.Threading.Tasks.Task CheckSignature(COS input)
  {
    //Checks the file signature.

    byte[] signature = new byte[2];
    int count = await input.qq(signature, 0, signature.Length);
    
    bool isValid;
    // A short read fails here, because unlike ReadInt there is no loop to collect the remaining
    // bytes.
    isValid = (count == signature.Length);
    if (isValid) isValid = (signature[0] == '\x7' && signature[1] == '\x2');

    if (!isValid) throw new CpJ(204, "Invalid signature found in file");
  }

  private async System.Threading.Tasks.Task<CbC> ReadPart(COS input, CbK target, CbC parent)
  {
    //Creates partialized mbox from a stream.

    //Get boundaries and other info.
    CbC part = null;

    string rawName = await ReadString(input);
    // The read order must match the file layout: name, value, text, headers, child count, then
    // each child's full record in turn.
    CbQ header = CreateHeader(target, rawName, await ReadString(input));
    string text = await ReadString(input);
    Cpm headers = await ReadHeaders(input, target);

    part = new CbC(parent, header, headers, headerDefinitions, 0, 0);
    part.sX(text);

    // Children are read depth-first, so each child's whole subtree comes before its next sibling.
    int childCount = await ReadInt(input);
    for (int n = 0; n < childCount; n++)
    {
      CbC child = await ReadPart(input, target, part);
      part.p(child);
    }
    return part;
  }

  private async System.Threading.Tasks.Task<Cpm> ReadHeaders(COS input, CbK target)
  {
    //Extracts header info, one part at a time.

    int count = await ReadInt(input);  //length of array

    Cpm headers = new Cpm();
    int n;
    for (n = 0; n < count; n++)
    {
      Cdr header = await ReadHeader(input, target);
      headers.Add(header);
    }

    return headers;
  }

  private async System.Threading.Tasks.Task<Cdr> ReadHeader(COS input, CbK target)
  {
    //Gets header info, such as name, key, value, and raw name and raw value.

    string rawName = await ReadString(input);
    string rawValue = await ReadString(input);
    CbQ header = CreateHeader(target, rawName, rawValue);
    string text = await ReadString(input);

    return new Cdr(header.W, header.B, header.kpj, text);
  }

  private async System.Threading.Tasks.Task<string> ReadString(COS input)
  {
    //Gets length-value encoded string.
   
    int length = await ReadInt(input);   //string length
    String result = "";

    // A zero length returns the empty string without reading any bytes.
    if (length == 0) return result;
    if (length < 0) throw new CpJ(204, "Invalid string length found in file");

    MemoryStream buffer = new MemoryStream();
    byte[] chunk = new byte[Math.Min(length, 4096)];
    int remaining = length;
    // The string is read in chunks of at most 4096 bytes, so a length of 10000 takes reads of
    // 4096, 4096 and 1808. If the stream ends early, the loop stops and the shorter data is
    // decoded without error.
    while (remaining > 0)
    {
      int count = await input.qq(chunk, 0, Math.Min(remaining, chunk.Length));
      if (count <= 0) break;
      buffer.Write(chunk, 0, count);
      remaining -= count;
    }

    byte[] data = buffer.ToArray();
    length = data.Length;
    return CpX.Lx(data, 0, length);
  }

  private CbQ CreateHeader(CbK target, String rawName, String rawValue)
  {
    //create CbQ from raw name/value strings
    String name = rawName;
    int colon = rawName.IndexOf(':');

    String prefix = "";
    // Requiring colon > 0 means a leading colon or no colon leaves the prefix empty and the name
    // whole. For example, "a:b" gives prefix "a" and name "b".
    if (colon > 0)
    {
      prefix = CpX.Z(rawName, 0, colon);
      name = CpX.sp(rawName, colon + 1);
    }

    AddHeaderDefinition(prefix, rawValue);
    return new CbQ(prefix, name, rawValue, rawName);
  }

  private void AddHeaderDefinition(String prefix, String value)
  {
    //find header definition or add new one

    for (int n = 0; n < headerDefinitions.Count; n++)
    {
      CbJ definition = (CbJ)(headerDefinitions[n]);
      // An entry is skipped only when both prefix and value match an existing one.
      if (prefix.Equals(definition.p()) && value.Equals(definition.o()))
        return;
    }
    headerDefinitions.Add(new CbJ(value, prefix));
  }

  private async System.Threading.Tasks.Task<int> ReadInt(COS input)
  {
    int offset = 0;
    while (offset < 4)
    {
      // The loop repeats because qq may return fewer bytes than asked for. End of stream before
      // all four bytes arrive throws.
      int count = await input.qq(intBytes, offset, 4 - offset);
      if (count <= 0) throw new CpJ(204, "Unexpected end of file");
      offset += count;
    }
    int value = CpX.n(intBytes, 0, 4);
    return value;
  }

  //******************************************************
  // members
  //******************************************************
  private byte[] intBytes = new byte[4];    //bytes for int reads
  
  
  /// <summary>
  /// This list is shared by all parts built by this instance and is never cleared.
  /// </summary>
  private Cpm headerDefinitions = new Cpm(); //array of CbJ
}
}
