/*
 * Builds BER/DER-encoded ASN.1 into one growing buffer. Primitive values are written whole as tag,
 * length and content. Constructed values are opened with BeginElement or BeginIndefinite, which
 * push an AsnElement onto a stack linked through parent. Every later write adds its byte count to
 * each open element. EndElement pops the innermost element and inserts its length at the offset
 * recorded when it began. Begin and End calls must nest before GetEncoded is read.
 */
using System;
using Asn1Support;

#pragma warning disable 1591

using CertificateTools;

namespace CertificateTools
{
  using Asn1Support;

  internal class AsnBuilder : CloneableBase {
    #region Constructor



    public AsnBuilder() {
    }
    #endregion

    #region Private properties

    private ByteBuffer2 _buffer = new ByteBuffer2();


    /// <summary>
    /// Innermost open element, or null when none is open; outer elements are reached through
    /// parent.
    /// </summary>
    private AsnElement _current;
    #endregion

    #region Private methods

    private AsnElement PushElement(){
      AsnElement element = new AsnElement();
      if (_current == null) {
        _current = element;
      }
      else {
        _current.child = element;
        element.parent = _current;
        _current = element;
      }

      return element;
    }


    private AsnElement PopElement(){
      if (_current == null) {
        throw new NativeException(446, "CAsnBuilder: no more element to pop.");
      }

      AsnElement returnValue = _current;
      _current = _current.parent;
      if (_current != null) {
        _current.child = null;
      }

      return returnValue;
    }


    private void WriteByte(int value){
      _buffer._dmE((byte)(value & 0xFF));
      AddConsumed(1);
    }


    private void WriteBytes(byte[] value){
      _buffer._j6j(value);
      AddConsumed(value.Length);
    }


    private void InsertBytes(byte[] value, int index){
      _buffer._xub(value, index);
      AddConsumed(value.Length);
    }


    /// <summary>
    /// Adds len to every open element from innermost outward, so each one's consumed covers all
    /// bytes written inside it, nested headers included.
    /// </summary>
    private void AddConsumed(int len){
      AsnElement temp = _current;
      while (temp != null) {
        temp.consumed += len;
        temp = temp.parent;
      }

    }


    /// <summary>
    /// Values below 0x80 use the one-byte short form. Larger values are written big-endian from the
    /// end of a 9-byte scratch array and prefixed with 0x80 plus the byte count, so 300 gives 82 01
    /// 2C.
    /// </summary>
    private byte[] EncodeLength(long value){
      if (value < 0x80) {
        return new byte[]{(byte)(value & 0xFF)};
      }


      byte[] data = new byte[9];
      int i = 8;
      while (value > 0) {
        data[i] = (byte)(value & 0xFF);
        value = value >> 8;
        i--;
      }

      data[i] = (byte)(0x80 | (8 - i));
      return StringUtil._cQj(data, i, 9 - i);
    }
    #endregion

    #region Public methods
    public void Reset() {
      _buffer._3vf();
      _current = null;
    }

    /// <summary>
    /// The tag is written before the push, so it counts toward the enclosing element; the length is
    /// unknown until EndElement inserts it at valueOffset.
    /// </summary>
    public void BeginElement(int tag){
      WriteByte(tag);
      AsnElement element = PushElement();
      element.tag = tag;
      element.valueOffset = _buffer._a7F();
    }

    /// <summary>
    /// Writes the tag and 0x80 up front; length -1 tells EndElement to close with a 00 00 marker
    /// instead of inserting a length.
    /// </summary>
    public void BeginIndefinite(int tag){
      WriteBytes(new byte[]{(byte)(tag & 0xFF), 0x80});
      AsnElement element = PushElement();
      element.tag = tag;
      element.length = -1;
    }

    public void EndElement(){
      // Popping first makes the inserted length bytes or end marker count toward the parent, while
      // this element's consumed stays its content size.
      AsnElement element = PopElement();
      if (element.length == -1) {
        WriteBytes(new byte[2]);
        return;
      }


      InsertBytes(EncodeLength(element.consumed), element.valueOffset);
    }

    public void BeginSequence(){
      BeginElement(0x30);
    }


    public void EndSequence(){
      // With nothing open, this check is skipped and PopElement throws 446.
      if ((_current != null) && (_current.tag != 0x30)) {
        throw new NativeException(445, "CAsnBuilder: expect Sequence tag to end");
      }

      EndElement();
    }

    public void BeginSet(){
      BeginElement(0x31);
    }


    public void EndSet(){
      if ((_current != null) && (_current.tag != 0x31)) {
        throw new NativeException(445, "CAsnBuilder: expect Set tag to end");
      }

      EndElement();
    }


    /// <summary>
    /// Only the tag's low 8 bits are kept, so tags must fit in one byte.
    /// </summary>
    public void WriteElement(int tag, byte[] value){
      WriteByte(tag);
      WriteBytes(EncodeLength(value.Length));
      WriteBytes(value);
    }


    public void WriteRaw(byte[] value){
      WriteBytes(value);
    }

    public void WriteEnumerated(int value){
      WriteElement(0x0A, new byte[]{(byte)(value & 0xFF)});
    }


    public void WriteIntegerBytes(byte[] value){
      WriteElement(2, value);
    }


    public void WriteInteger(int value){
      WriteElement(2, EncodeInteger(value));
    }


    public void WriteTaggedInteger(int tag, int value){
      WriteElement(tag, EncodeInteger(value));
    }

    public void WriteInt64(long value)
    {
        WriteElement(2, EncodeInteger(value));
    }

    /// <summary>
    /// TRUE is written as 0xFF, the form DER requires.
    /// </summary>
    public void WriteBoolean(bool value){
      if (value) {
        WriteBytes(new byte[]{0x01, 0x01, 0xFF});
        return;
      }


      WriteBytes(new byte[]{0x01, 0x01, 0x00});
    }


    public void WriteNull(){
      WriteBytes(new byte[]{0x05, 0x00});
    }


    public void WriteBitString(byte[] value){
      WriteTaggedBitString(3, value);
    }


    /// <summary>
    /// Prepends a zero unused-bits byte, so the value is always stored as whole octets.
    /// </summary>
    public void WriteTaggedBitString(int tag, byte[] value){
      byte[] newdata = new byte[value.Length + 1];
      newdata[0] = 0;
      ArrayUtil._V1e(value, 0, newdata, 1, value.Length);

      WriteElement(tag, newdata);
    }


    public void WriteOctetString(byte[] value){
      WriteElement(4, value);
    }


    public void WriteOctetStringText(string value){
      WriteElement(4, StringUtil._eXH(value));
    }


    public void WriteUtf8String(string value){
      WriteElement(0x0C, StringUtil._sWE(value));
    }


    public void WriteIA5String(string value){
      WriteElement(0x16, StringUtil._eXH(value));
    }


    public void WriteT61String(string value){
      WriteElement(0x14, StringUtil._eXH(value));
    }


    public void WriteVisibleString(string value){
      WriteElement(0x1A, StringUtil._eXH(value));
    }


    /// <summary>
    /// Each UTF-16 code unit becomes two big-endian bytes, so "A" becomes 00 41.
    /// </summary>
    public void WriteBmpString(string value){
      byte[] data = new byte[value.Length * 2];
      for (int i = 0; i < value.Length; i++) {
        int charValue = value[i] & 0xFFFF;
        data[i * 2] = (byte)((charValue >> 8) & 0xFF);
        data[i * 2 + 1] = (byte)(charValue & 0xFF);
      }

      WriteElement(0x1E, data);
    }


    /// <summary>
    /// Validation runs before any byte is written, so a rejected string leaves the buffer and the
    /// open elements unchanged.
    /// </summary>
    public void WritePrintableString(string value){
      if (!IsPrintableString(value)) {
        throw new NativeException(445, "CAsnBuilder: invalid printable string '" + value + "'");
      }


      WriteElement(0x13, StringUtil._eXH(value));
    }


    /// <summary>
    /// Only the length decides the type: 13 characters (YYMMDDHHMMSSZ) means UTCTime, and anything
    /// else is written as GeneralizedTime.
    /// </summary>
    public void WriteTime(string value){
      if (value.Length == 13) {
        WriteUtcTime(value);
        return;
      }


      WriteGeneralizedTime(value);
    }


    public void WriteUtcTime(string value){
      WriteElement(0x17, StringUtil._eXH(value));
    }


    public void WriteGeneralizedTime(string value){
      WriteElement(0x18, StringUtil._eXH(value));
    }


    public void WriteDateTime(Asn1DateTime value){
      string timeString = value.ToAsn1String(false);
      WriteGeneralizedTime(timeString);
    }

    public void WriteOid(string value) {
      WriteTaggedOid(6, value);
    }

    /// <summary>
    /// The first two arcs share one byte, 40*first+second. Each later arc is written in base 128,
    /// high group first, with the high bit set on all but its last byte. For 1.2.840 this gives 2A
    /// 86 48: 840/128 = 6 yields 0x86, and the remainder 72 yields 0x48.
    /// </summary>
    public void WriteTaggedOid(int tag, string value) {
      String[] parts = StringUtil._uvI(value, ".", true);
      long[] values = new long[parts.Length];
      for (int i = 0; i < parts.Length; i++) {
        try {
          values[i] = StringUtil._aSf(parts[i]);
        }
        catch (System.Exception) {
          throw new NativeException(445, "CAsnBuilder: invalid OID string \"" + value + "\"");
        }
      }

      ByteBuffer2 sb = new ByteBuffer2();
      sb._dmE((byte)(((values[0] * 40) + values[1]) & 0xFF));
      for (int i = 2; i < values.Length; i++) {
        long aValue = values[i];
        long mask = 1L;
        // Raises mask to the largest power of 128 not above aValue; for 840 it stops at 128.
        for (; mask <= (aValue / 128); mask *= 128) {
        }

        while (mask > 1) {
          long b = aValue / mask;
          sb._dmE((byte)(b | 128));
          aValue -= (b * mask);
          mask /= 128;
        }

        sb._dmE((byte)(aValue & 0xFF));
      }

      byte[] data = sb._abG();
      WriteElement(tag, data);
    }

    public byte[] GetEncoded(){
      return _buffer._abG();
    }
    #endregion

    #region Private static methods

    /// <summary>
    /// Accepts what IsPrintableChar allows plus '*', '&amp;', '@' and '_'; an empty string passes.
    /// </summary>
    public static bool IsPrintableString(string s) {
      for (int i = 0; i < s.Length; i++) {
        char c = s[i];
        if (!IsPrintableChar(c) && (c != '*') && (c != '&') && (c != '@') && (c != '_')) {
          return false;
        }
      }

      return true;
    }


    static bool IsPrintableChar(char c) {
      if ((('a' <= c) && (c <= 'z')) || (('A' <= c) && (c <= 'Z')) || (('0' <= c) && (c <= '9')) || (c == ' ') ||
        (c == '\'') || (c == '(') || (c == ')') || (c == '+') || (c == ',') || (c == '.') || (c == '/') || (c == '?') ||
        (c == '-') || (c == ':') || (c == '=')) {
        return true;
      }


      return false;
    }


    static byte[] EncodeInteger(long v)
    {
        byte[] data = new byte[16];
        int i, retStart, bitStart;
        if (v < 0)
        {
            // For negatives, all 8 bytes are laid out big-endian. Leading FF bytes are then
            // dropped while the next byte keeps its top bit set, which preserves the sign: -1
            // gives FF and -129 gives FF 7F.
            for (bitStart = 0; bitStart < 8; bitStart++)
            {
                data[bitStart] = (byte)((v >> ((8 - bitStart - 1) * 8)) & 0xFF);
            }

            retStart = 0;
            for (i = 0; i < 7; i++)
            {
                if ((data[i] != 0xFF) || ((data[i + 1] & 0x80) != 0x80))
                {
                    break;
                }

                retStart++;
            }

            return StringUtil._cQj(data, retStart, 8 - retStart);
        }
        if (v < 0x80)
        {
            return new byte[] { (byte)(v & 0xFF) };
        }


        // For positives of 0x80 and up, a 00 is prepended when the top byte's high bit is set, so
        // 128 becomes 00 80.
        i = 8;
        while (v > 0)
        {
            data[i] = (byte)(v & 0xFF);
            v = v >> 8;
            i--;
        }

        if ((data[i + 1] & 0x80) != 0x00)
        {
            data[i] = 0x00;
            i--;
        }

        return StringUtil._cQj(data, i + 1, 8 - i);
    }
    #endregion
  }
}
