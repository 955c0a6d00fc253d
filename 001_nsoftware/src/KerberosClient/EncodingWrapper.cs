/*
 * Wraps another Encoding and passes every byte and character conversion straight to it, changing
 * only GetPreamble. The preamble is the inner encoding's own only when addPreamble is set;
 * otherwise it is EnvironmentInfo.EmptyBytes.
 */
using System.Text;

namespace KerberosClient
{
  internal class EncodingWrapper : Encoding
  {
    private Encoding inner;
    private bool addPreamble;

    public EncodingWrapper(Encoding enc, bool addPreamble)
    {
      inner = enc;
      this.addPreamble = addPreamble;
    }

    /// <summary>
    /// Defaults to no preamble.
    /// </summary>
    internal EncodingWrapper(Encoding enc) : this(enc, false) { }

    public override byte[] GetPreamble()
    {
      // With addPreamble false, a writer that asks the encoding for its preamble, as StreamWriter
      // does, writes no byte-order mark before the text.
      if(addPreamble)
        return inner.GetPreamble();
      return EnvironmentInfo.EmptyBytes;
    }

    public override int GetByteCount(char[] chars, int index, int count)
    {
      return inner.GetByteCount(chars, index, count);
    }

    public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
    {
      return inner.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
    }

    public override int GetCharCount(byte[] bytes, int index, int count)
    {
      return inner.GetCharCount(bytes, index, count);
    }

    public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
    {
      return inner.GetChars(bytes, byteIndex, byteCount, chars, charIndex);
    }

    public override int GetMaxByteCount(int charCount)
    {
      return inner.GetMaxByteCount(charCount);
    }

    public override int GetMaxCharCount(int byteCount)
    {
      return inner.GetMaxCharCount(byteCount);
    }
  }
}
