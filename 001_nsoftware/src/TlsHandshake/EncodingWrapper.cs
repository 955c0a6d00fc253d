/*
 * Wraps another Encoding and forwards every conversion to it unchanged. The only difference is
 * GetPreamble: it returns the inner encoding's byte-order mark only when asked to at construction,
 * and returns EnvironmentInfo.EmptyBytes otherwise.
 */
using System.Text;

namespace TlsHandshake {
  internal class EncodingWrapper : Encoding
  {
    private Encoding inner;
    private bool emitPreamble;
    public EncodingWrapper(Encoding encoding, bool withPreamble)
    {
      inner = encoding;
      emitPreamble = withPreamble;
    }

    /// <summary>
    /// Defaults to no preamble.
    /// </summary>
    internal EncodingWrapper(Encoding encoding) : this(encoding, false)
    {
    }

    public override byte[] GetPreamble()
    {
      if (emitPreamble)
        return inner.GetPreamble();
      else
        return EnvironmentInfo.EmptyBytes;
    }
    public override int GetByteCount(char[] chars, int index, int count)
    {
      return inner.GetByteCount(chars, index, count);
    }
    public override int GetBytes(char[] chars, int charIndex, int charCount,
      byte[] bytes, int byteIndex)
    {
      return inner.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
    }
    public override int GetCharCount(byte[] bytes, int index, int count)
    {
      return inner.GetCharCount(bytes, index, count);
    }
    public override int GetChars(byte[] bytes, int byteIndex, int byteCount,
      char[] chars, int charIndex)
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
