/*
 * Reads ASN.1 sequentially from a byte array, between a position and the array end. Callers walk
 * constructed values with BeginElement, HasMoreChildren and EndElement. These keep a stack of
 * AsnElement entries, and each Read adds its byte count to every open entry so a definite element
 * knows when its children run out. Primitive values go through ReadContent and typed readers.
 * Between BeginRawData and EndRawData, which may nest, every consumed byte is also copied into a
 * raw buffer.
 */
using System;
using System.Text;
using Asn1Support;

#pragma warning disable 1591

using CertificateTools;

namespace CertificateTools
{
  using Asn1Support;

    internal class AsnParser : CloneableBase{
    #region Constructors

    /// <summary>
    /// A null array is replaced by a shared default array.
    /// </summary>
    public AsnParser(byte[] asn_encoded) {
      if (asn_encoded == null) {
        asn_encoded = ByteConstants._yQc;
      }
      Reset(asn_encoded, 0);
    }

    public AsnParser(byte[] asn_encoded, int offset) {
      Reset(asn_encoded, offset);
    }
    #endregion

    #region Private properties

    private int _position;

    private int _limit;

    private AsnElement _current;

    /// <summary>
    /// One start mark per active raw capture, innermost last; null when no capture is active.
    /// </summary>
    private int[] _rawMarks;

    private ByteBuffer2 _rawBuffer;

    private byte[] _data = ByteConstants._yQc;
    #endregion

    #region Private methods

    /// <summary>
    /// Throws 447 when fewer than length bytes lie between the position and _limit.
    /// </summary>
    private void EnsureAvailable(int length){
      if (Remaining() < length) {
        throw new NativeException(447, "CAsnParser: no more ASN.1 data to read.");
      }

    }


    private int Remaining(){
      return _limit - _position;
    }


    private int PeekByte(){
      return Peek(1)[0] & 0xFF;
    }


    private byte[] Peek(int length){
      return PeekAt(0, length);
    }


    private byte[] PeekAt(int offset, int length){
      EnsureAvailable(offset + length);
      return StringUtil._cQj(_data, _position + offset, length);
    }


    /// <summary>
    /// Shortens the request to what remains instead of throwing; an offset at or past the end
    /// yields the shared default array.
    /// </summary>
    private byte[] PeekAtMost(int offset, int length){
      if (offset >= Remaining()) {
        return ByteConstants._yQc;
      }

      if (offset + length > Remaining()) {
        length = Remaining() - offset;
      }

      return PeekAt(offset, length);
    }


    /// <summary>
    /// Sizes, without consuming anything, the element offset bytes ahead. The one-element arrays
    /// act as out parameters: header bytes, content bytes, and end-marker bytes (2 if indefinite,
    /// else 0). A one-byte tag is assumed. For example, 30 82 01 00 gives 4, 256 and 0.
    /// </summary>
    private void MeasureElement(int offset, int[] tag_len, int[] data_len, int[] content_len){
      byte[] header = PeekAt(offset, 2);
      int len_1st_oct = header[1] & 0xFF;
      if (len_1st_oct < 0x80) {
        tag_len[0] = 2;
        content_len[0] = 0;
        data_len[0] = len_1st_oct;
      }
      else {
        int len_bytes = len_1st_oct & 0x7F;
        if (len_bytes == 0) {
          tag_len[0] = 2;
          content_len[0] = 2;
          int new_offset;
          byte[] _element_tag;
          int[] _tag_len;
          int[] _data_len;
          int[] _content_len;
          int element_len;
          // For constructed indefinite content, the child sizes are summed recursively until a 00
          // 00 pair stands where the next header would be.
          if ((header[0] & 0x20) == 0x20) {
            new_offset = offset + 2;
            _element_tag = PeekAt(new_offset, 2);
            _tag_len = new int[1];
            _data_len = new int[1];
            _content_len = new int[1];
            while (!((_element_tag[0] == 0) && (_element_tag[1] == 0))) {
              _tag_len[0] = 0;
              _data_len[0] = 0;
              _content_len[0] = 0;
              MeasureElement(new_offset, _tag_len, _data_len, _content_len);
              element_len = _tag_len[0] + _data_len[0] + _content_len[0];
              data_len[0] += element_len;
              new_offset += element_len;
              _element_tag = PeekAt(new_offset, 2);
            }
          }
          else {
            // For primitive indefinite content, bytes are scanned in windows of up to 128 for the
            // first 00 00. A window with no match advances by Length-1, so the windows overlap by
            // one byte and a split pair is still found.
            int value_offset = offset + 2;
            byte[] _data = PeekAtMost(value_offset, 128);
            bool done = false;
            while (!done) {
              if (_data.Length < 2) {
                throw new NativeException(446, "CAsnParser: Can not find the 0x00, 0x00.");
              }

              for (int i = 0; i < _data.Length - 1; i++) {
                if ((_data[i] == 0) && (_data[i + 1] == 0)) {
                  data_len[0] += i;
                  done = true;
                  break;
                }
              }


              if (!done) {
                data_len[0] += _data.Length - 1;
                value_offset += _data.Length - 1;
                _data = PeekAtMost(value_offset, 128);
              }
            }
          }
        }
        else if (len_bytes > 4) {
          throw new NativeException(446, "CAsnParser: Element is too long.");
        }
        else {
          header = PeekAt(offset, 2 + len_bytes);
          len_1st_oct = StringUtil._sHb(header, 2, len_bytes);
          tag_len[0] = 2 + len_bytes;
          content_len[0] = 0;
          data_len[0] = len_1st_oct;
        }
      }
    }


    private int GetElementSize(){
      int[] tag_len = new int[1];
      int[] data_len = new int[1];
      int[] content_len = new int[1];
      MeasureElement(0, tag_len, data_len, content_len);
      return tag_len[0] + data_len[0] + content_len[0];
    }


    /// <summary>
    /// Routed through Read, so skipped bytes are still counted and captured.
    /// </summary>
    private void Skip(int len){
      Read(len);
    }


    private int ReadByte(){
      return Read(1)[0] & 0xFF;
    }


    /// <summary>
    /// Every consuming path ends here, which keeps the consumed counts and the raw capture in step
    /// with the position.
    /// </summary>
    private byte[] Read(int length){
      EnsureAvailable(length);
      byte[] returnValue = StringUtil._cQj(_data, _position, length);
      _position += length;
      AddConsumed(length);
      if (_rawBuffer != null) {
        _rawBuffer._j6j(returnValue);
      }

      return returnValue;
    }


    /// <summary>
    /// Returns the bytes before the first 00 00 pair and then consumes the pair; the scan stops at
    /// _limit-1 so i+1 stays in range.
    /// </summary>
    private byte[] ReadUntilEndOfContents(){
      for (int i = _position; i < _limit - 1; i++) {
        if (((_data[i] == 0) && (_data[i + 1] == 0))) {
          byte[] data = Read(i - _position);
          Skip(2);
          return data;
        }

      }

      throw new NativeException(446, "CAsnParser: Can not find the 0x00, 0x00.");
    }


    private void AddConsumed(int length){
      AsnElement temp = _current;
      while (temp != null) {
        temp.consumed += length;
        temp = temp.parent;
      }

    }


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
        throw new NativeException(446, "CAsnParser: no more element to pop.");
      }

      AsnElement returnValue = _current;
      _current = _current.parent;
      if (_current != null) {
        _current.child = null;
      }

      return returnValue;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Only the data and position change; the element stack and any raw capture are kept.
    /// </summary>
    public void Reset(byte[] asn_encoded, int offset){
      _data = asn_encoded;
      _position = offset;
      _limit = asn_encoded.Length;
    }


    /// <summary>
    /// Checks, without consuming, whether the next element can be processed. A constructed tag
    /// needs only its long-form length bytes to fall within the first 6 bytes. A primitive must be
    /// fully present. Failing that, the result is still true when the open definite element has no
    /// children left. Any exception yields false.
    /// </summary>
    public bool IsElementComplete(){
      try {
        if (Remaining() >= 2) {
          if ((PeekTag() & 0x20) == 0x20) {
            byte[] first_orbytes = PeekAtMost(0, 6);
            int oct_len = first_orbytes[1] & 0xFF;
            if ((((oct_len & 0x80) > 0) && ((oct_len & 0x7F) > (first_orbytes.Length - 2))))
              return false;
            else
              return true;
          }
          else if ((Remaining() >= GetElementSize())) {
            return true;
          }
        }
        if (((_current != null) && !_current.IsIndefinite() && !HasMoreChildren())) {
          return true;
        }
      }
      catch (System.Exception) {
      }
      return false;
    }

    public int GetOffset(){
      return _position;
    }


    /// <summary>
    /// The first call creates the buffer with a mark of 0; a nested call pushes a new mark taken
    /// from the buffer.
    /// </summary>
    public void BeginRawData(){
      if (_rawBuffer == null) {
        _rawBuffer = new ByteBuffer2();
        _rawMarks = new int[1];
        return;
      }

      int[] temp_arr = new int[_rawMarks.Length + 1];
      for (int i = 0; i < _rawMarks.Length; i++) {
        temp_arr[i] = _rawMarks[i];
      }

      temp_arr[_rawMarks.Length] = _rawBuffer._a7F();
      _rawMarks = temp_arr;
    }


    /// <summary>
    /// Pops the innermost mark and returns the buffer's result for it. After the last mark, the
    /// buffer is dropped so Read stops copying.
    /// </summary>
    public byte[] EndRawData(){
      if (_rawBuffer == null) {
        throw new NativeException(446, "CAsnParser: beginRawData() is missing.");
      }

      int marks = _rawMarks[_rawMarks.Length - 1];
      byte[] returnValue = _rawBuffer._KcA(marks);
      int[] new_marks = new int[_rawMarks.Length - 1];
      for (int i = 0; i < _rawMarks.Length - 1; i++) {
        new_marks[i] = _rawMarks[i];
      }

      _rawMarks = new_marks;
      if (_rawMarks.Length == 0) {
        _rawMarks = null;
        _rawBuffer = null;
      }

      return returnValue;
    }


    /// <summary>
    /// Returns -1 for a universal or application tag, and returns low tag numbers directly.
    /// Otherwise it reads up to 4 base-128 bytes, stopping after one whose high bit is clear, so BF
    /// 81 02 gives 130. Nothing is consumed.
    /// </summary>
    public int ReadExtendedTag(){
      if ((PeekByte() & 0x80) == 0) {
        return -1;
      }

      int tag = PeekByte() & 0x1F;
      if (tag < 0x1F) {
        return tag;
      }

      tag = 0;
      for (int i = 0; i < 4; i++) {
        byte[] tag_oct = Peek(i + 2);
        int last_oct = tag_oct[tag_oct.Length - 1] & 0xFF;
        tag = (tag * 0x80) + (last_oct & 0x7F);
        if (last_oct < 0x80) {
          break;
        }
      }

      return tag;
    }


    public int PeekTag(){
      return PeekByte();
    }


    public int ReadTag(){
      return ReadByte();
    }


    /// <summary>
    /// A lone 0x80 means indefinite and returns -1. Long form reads up to 8 big-endian bytes, so 82
    /// 01 00 gives 256; a value that comes out negative is rejected.
    /// </summary>
    public long ReadLength(){
      long length = (long)0;
      long value = ReadByte();
      if ((value & 0x80) > 0) {
        value = value & 0x7F;
        if (value == 0) {
          return -1;
        }
        if (value > 8) {
          throw new NativeException(446, "CAsnParser: Invalid encoding for the element length.");
        }
        length = (long)0;
        byte[] data = Read((int)value);
        for (int i = 0; i < value; i++) {
          length = (length << 8) | (data[i] & 0xFF);
        }
      }
      else {
        length = (long)value;
      }
      if (length < (long)0) {
        throw new NativeException(446, "CAsnParser: Invalid encoding for the element length.");
      }
      return length;
    }


    /// <summary>
    /// Returns false when fewer than two bytes remain, and consumes nothing.
    /// </summary>
    public bool IsEndOfContents(){
      return ((_position < _limit - 1) && (_data[_position] == (byte)0) && (_data[_position + 1] == (byte)0));
    }


    /// <summary>
    /// The header is read before the push, so its bytes count toward the parent and the new
    /// element's consumed covers content only.
    /// </summary>
    public void BeginElement(int tag){
      if (tag != PeekByte()) {
        throw new NativeException(446, "CAsnParser: expect '" + tag.ToString() + "' but get '" + PeekByte().ToString() + "'");
      }


      ReadByte();
      long length = ReadLength();
      AsnElement element = PushElement();
      element.tag = tag;
      element.length = length;
    }


    /// <summary>
    /// Unread content is not skipped, so a definite element must have been read fully. An
    /// indefinite element's 00 00 is read after the pop and counts toward the parent.
    /// </summary>
    public void EndElement(){
      if (PopElement().IsIndefinite()) {
        Read(2);
      }

    }


    public void BeginSequence(){
      BeginElement(0x30);
    }


    public void EndSequence(){
      if ((_current != null) && (_current.tag != 0x30)) {
        throw new NativeException(446, "CAsnParser: expect Sequence tag to end");
      }

      EndElement();
    }


    public void BeginSet(){
      BeginElement(0x31);
    }


    public void EndSet(){
      if ((_current != null) && (_current.tag != 0x31)) {
        throw new NativeException(446, "CAsnParser: expect Set tag to end");
      }

      EndElement();
    }


    /// <summary>
    /// Numbers below 31 expect the one-byte tag 0xA0+tag, so 3 expects 0xA3. Larger numbers need a
    /// first byte with all bits of 0xBF set.
    /// </summary>
    public void BeginContextElement(int tag){
      if (tag < 0x1F) {
        BeginElement(0xA0 + tag);
        return;
      }

      if ((PeekByte() & 0xBF) != 0xBF) {
        throw new NativeException(446, "CAsnParser: expect '0xBF' but get '" + PeekByte().ToString() + "'");
      }

      if (ReadExtendedTag() != tag) {
        throw new NativeException(446, "CAsnParser: expect '" + tag.ToString() + "' but get '" + ReadExtendedTag().ToString() + "'");
      }

      // Consumes the first byte, then every tag byte with its high bit set, then the final one
      // without it.
      ReadByte();
      while (ReadByte() >= 0x80) {
      }

      long length = ReadLength();
      AsnElement element = PushElement();
      // The tag is stored as 0xBF whatever the number, which satisfies EndContextElement's 0xA0
      // check.
      element.tag = 0xBF;
      element.length = length;
    }



    public void EndContextElement(){
      if ((_current != null) && ((_current.tag & 0xa0) != 0xa0)) {
        throw new NativeException(446, "CAsnParser: expect context tag to end");
      }

      EndElement();
    }

    /// <summary>
    /// For indefinite length, the result is true until the next two bytes are 00 00. For definite
    /// length, it is true while consumed is below length, so length 10 with 10 bytes read gives
    /// false.
    /// </summary>
    public bool HasMoreChildren(){
      if (_current == null) {
        throw new NativeException(446, "CAsnParser: hasMoreChild() must been invoked after beginElement().");
      }

      if (_current.IsIndefinite()) {
        byte[] header = Peek(2);
        return ((header[0] != 0) || (header[1] != 0));
      }

      return (_current.consumed < _current.length);
    }


    /// <summary>
    /// Header and content are read in one Read, so they are counted and captured.
    /// </summary>
    public byte[] ReadRawElement(){
      int len = GetElementSize();
      return Read(len);
    }


    /// <summary>
    /// The tag is consumed unchecked; callers needing a type check PeekTag first. Indefinite length
    /// is allowed only for primitive tags.
    /// </summary>
    public byte[] ReadContent(){
      int v = ReadByte();
      long len = ReadLength();
      if (len == -1) {
        if ((v & 0x20) != 0) {
          throw new NativeException(446, "CAsnParser: Indefinite element contains children.");
        }

        return ReadUntilEndOfContents();
      }

      if (len > 0x7FFFFFFF) {
        throw new NativeException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
      }

      return Read((int)len);
    }


    public int ReadInteger(){
      return ReadInt32();
    }


    /// <summary>
    /// The first byte, the unused-bit count, must be 0 to 7 and is stripped rather than returned.
    /// Content holding only that byte yields the shared default array.
    /// </summary>
    public byte[] ReadBitString(){
      byte[] data = ReadContent();
      if ((data.Length < 1) || (data[0] > 7)) {
        throw new NativeException(446, "CAsnParser: invalid bitString.");
      }

      if (data.Length == 1) {
        return ByteConstants._yQc;
      }


      byte[] returnValue = new byte[data.Length - 1];
      ArrayUtil._V1e(data, 1, returnValue, 0, returnValue.Length);

      return returnValue;
    }


    public int ReadInt32(){
      int returnValue;
      byte[] data = ReadContent();
      if (data.Length > 4) {
        throw new NativeException(446, "CAsnParser: Int32 value is too long (> 4 bytes).");
      }

      // Short negative contents are sign-extended with leading FF bytes, so FF 7F becomes FF FF FF
      // 7F.
      if ((data.Length < 4) && (data[0] >= 0x80)) {
        byte[] newData = new byte[4];
        int i;
        for (i = 0; i < 4 - data.Length; i++) {
          newData[i] = 0xFF;
        }

        int j0 = 4 - data.Length;
        int j1 = 0;
        while (j0 < newData.Length) {
          newData[j0] = data[j1];
          j0++;
          j1++;
        }

        data = newData;
      }


      returnValue = StringUtil._DII(data);

      return returnValue;
    }

    public long ReadInt64(){
      long returnValue;
      byte[] data = ReadContent();
      if (data.Length > 8) {
        throw new NativeException(446, "CAsnParser: Int32 value is too long (> 8 bytes).");
      }

      if ((data.Length < 8) && (data[0] >= 0x80)) {
        byte[] newData = new byte[8];
        int i;
        for (i = 0; i < 8 - data.Length; i++) {
          newData[i] = 0xFF;
        }

        int j0 = 8 - data.Length;
        int j1 = 0;
        while (j0 < newData.Length) {
          newData[j0] = data[j1];
          j0++;
          j1++;
        }

        data = newData;
      }


      returnValue = StringUtil._cuF(data);

      return returnValue;
    }

    /// <summary>
    /// The whole TLV is validated with Peek before Skip, so a failure leaves the position and
    /// counts unchanged; only 00 and FF are accepted.
    /// </summary>
    public bool ReadBoolean(){
      byte[] data = Peek(3);
      if (data[0] != 0x1) {
        throw new NativeException(446, "CAsnParser: Expect bool.");
      }


      if (data[1] != 0x1) {
        throw new NativeException(446, "CAsnParser: Invalid length for bool.");
      }


      if ((data[2] != (byte)0) && ((data[2] & 0xFF) != 0xFF)) {
        throw new NativeException(446, "CAsnParser: Invalid value for bool.");
      }


      Skip(3);
      return (data[2] & 0xFF) == 0xFF;
    }

    public void ReadNull(){
      byte[] data = Peek(2);
      if (data[0] != 0x5) {
        throw new NativeException(446, "CAsnParser: Expect NULL.");
      }


      if (data[1] != 0x0) {
        throw new NativeException(446, "CAsnParser: Invalid length for NULL.");
      }


      Skip(2);
    }
    #endregion

    #region "ASN.1 string parser"

    /// <summary>
    /// Base-128 subidentifiers are stored from parts[1], and the first is then split by 40. Content
    /// 2A 86 48 gives 42 and 840, so the result is "1.2.840". At most 254 subidentifiers are
    /// allowed.
    /// </summary>
    public string ReadOid(){
      byte[] data = ReadContent();
      if (data.Length == 0) {
        throw new NativeException(446, "CAsnParser: Invalid length for OID.");
      }

      StringBuilder sb = new StringBuilder();
      int[] parts = new int[255];
      int i = 1;
      int temp;
      int l;
      int data_length = data.Length;
      for (l = 0; l < data_length; ) {
        temp = 0;
        while (l < data_length) {
          int c = data[l] & 0xFF;
          temp = (temp << 7) + (c & 0x7F);
          l++;
          if ((c & 0x80) == 0) break;
          //检查是否溢出(超过31位)
          if ((temp & 0xfe000000) != 0)
            throw new NativeException(446, "CAsnParser: failed to parse ParseOID");
        }
        parts[i] = temp;
        i++;
        if (i == parts.Length) {
          throw new NativeException(446, "CAsnParser: failed to parse ParseOID (too many OID parts)");
        }
      }
      parts[0] = (parts[1] / 40);
      parts[1] = (parts[1] % 40);
      for (int count = 0; count < i; count++) {
        if (count > 0)
          sb.Append(".");
        sb.Append(parts[count]);
      }
      return sb.ToString();
    }


    public byte[] ReadOctetString() {
      return ReadContent();
    }


    /// <summary>
    /// Numeric, T61, Visible and IA5 strings are all decoded the same way, with no check of tag or
    /// character set.
    /// </summary>
    public string ReadNumericString() {
      return ReadAsciiString();
    }


    public string ReadT61String() {
      return ReadAsciiString();
    }


    public string ReadVisibleString() {
      return ReadAsciiString();
    }


    public string ReadIA5String() {
      return ReadAsciiString();
    }


    public string ReadAsciiString() {
      return StringUtil._TDH(ReadContent());
    }


    public byte[] ReadRawBytes() {
      return ReadContent();
    }


    public string ReadUtf8String() {
      return StringUtil._JMG(ReadContent());
    }


    /// <summary>
    /// Content must have an even length; each big-endian pair becomes one char.
    /// </summary>
    public string ReadBmpString() {
      byte[] data = ReadContent();
      if ((data.Length % 2) != 0) {
        throw new NativeException(446, "CAsnParser: Invalid length for BMPString.");
      }

      StringBuilder str = new StringBuilder();
      for (int i = 0; i < data.Length; i += 2) {
        char c = (char)(((data[i] & 0xFF) << 8) | (data[i + 1] & 0xFF));
        str.Append(c);
      }

      return str.ToString();
    }


    /// <summary>
    /// Any tag other than 0x17 or 0x18 throws before anything is consumed.
    /// </summary>
    public string ReadTime() {
      int theTag = PeekTag();
      if (theTag == 0x17) {
        return ReadUtcTime();
      }


      if (theTag == 0x18) {
        return ReadGeneralizedTime();
      }
      throw new NativeException(446, "CAsnParser: Invalid tag for Time.");
    }


    /// <summary>
    /// The flag passed to ParseAsn1Time is true for UTCTime and false for GeneralizedTime.
    /// </summary>
    public Asn1DateTime ReadDateTime() {
      int theTag = PeekTag();
      if (theTag == 0x17) {
        return Asn1DateTime.ParseAsn1Time(ReadUtcTime(), true);
      }


      if (theTag == 0x18) {
        return Asn1DateTime.ParseAsn1Time(ReadGeneralizedTime(), false);
      }
      throw new NativeException(446, "CAsnParser: Invalid tag for Time.");
    }


    public string ReadUtcTime() {
      return StringUtil._TDH(ReadContent());
    }


    public string ReadGeneralizedTime() {
      return StringUtil._TDH(ReadContent());
    }
    #endregion
  }
}
