/*
 * Converts bytes between binary and text forms: Base64 (standard and URL-safe), Base32, URL
 * percent-encoding, uuencode, quoted-printable and hexadecimal, plus ISO-2022-JP transcoding and
 * hashing. The instance operations read from this.input, transform the data in fixed-size groups,
 * and write the results to this.output. Many Async variants run the synchronous method through
 * Task.Run, while the Base64 and hex cores have their own awaiting versions. Settings such as
 * urlSafe, upperCase, exemptChars, lineLength and hexHashOutput are instance fields read during
 * each run. The quoted-printable and uuencode routines share lineOutput, chunkBuffer, readPos and
 * outCount, so one operation should finish before another starts on the same instance. The static
 * hex helpers work on plain arrays or on any pair of stream adapters.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Threading.Tasks;

namespace FtpClient {
internal sealed partial class BinaryTextCodec : ITimeoutProvider {

  public bool IsUrlSafe() {
    return this.urlSafe;
  }
  public void SetUrlSafe(bool value) {
    this.urlSafe = value;
  }

  // Base64URL
  internal void EncodeBase64UrlSafe() {
    // Uses the URL-safe characters with no padding; because urlEncode is true, the lineBreak
    // argument has no effect on this path.
    this.EncodeBase64Core(input, output, this.urlSafe, false, true);
  }
  /// <summary>
  /// Runs the synchronous encoder on the calling thread, so the returned task is already complete
  /// when it returns.
  /// </summary>
  internal async Task EncodeBase64UrlSafeAsync() {
    this.EncodeBase64UrlSafe();
  }
  
  internal void EncodeBase64Padded() {
    // Uses the standard alphabet with '=' padding; the urlSafe field is passed in the lineBreak
    // position, so when it is true a line break is written each time lineLength characters are
    // reached.
    this.EncodeBase64Core(input, output, this.urlSafe, true, false);
  }
  internal async Task EncodeBase64PaddedAsync() {
    this.EncodeBase64Padded();
  }
  /// <summary>
  /// Encodes input in groups of up to three bytes read into bytes3; the count returned by s.bc
  /// picks how many output characters are made, and -1 ends encoding. A short final group yields
  /// two or three characters, padded to four with '=' only when pad is set and urlEncode is not.
  /// Example: the single byte 0xFF gives indexes 63 and 48, which in URL-safe mode become '_' and
  /// the table character for 48, with no padding.
  /// </summary>
  private void EncodeBase64Core(StreamAdapter s, StreamAdapter d, bool lineBreak, bool pad, bool urlEncode) {
    byte[] bytes3;
    int result;
    bytes3 = new byte[3];
    // Counts the characters on the current line; it advances by 4 per group, including a short
    // final group.
    int lineNum = 0;
    
    while(true) {
      result = s.bc(bytes3);
      // sW is called only when this instance's own input is encoded into its own output, not for
      // other adapter pairs.
      if (s == this.input && d == this.output) this.sW();
      switch (result) {
      case -1: return;
      case 1: // 8 bits remaining (we have 1 to write)
        d.by(GetBase64Char((bytes3[0] >> 2) & 0x3f, urlEncode));
        d.by(GetBase64Char((bytes3[0] << 4) & 0x30, urlEncode));
        if (pad && !urlEncode) {
          d.by('=');
          d.by('=');
        }
        break;
      case 2:// 16 bits remaining (we have 2 to write)
        d.by(GetBase64Char((bytes3[0] >> 2) & 0x3f, urlEncode));
        d.by(GetBase64Char(((bytes3[0] << 4) & 0x30) + ((bytes3[1] >> 4) & 0xf), urlEncode));
        d.by(GetBase64Char((bytes3[1] << 2) & 0x3c, urlEncode));
        if (pad && !urlEncode) {
          d.by('=');
        }
        break;
      case 3:// 24 bits remaining (we have 3 to write)
        d.by(GetBase64Char((bytes3[0] >> 2) & 0x3f, urlEncode));
        d.by(GetBase64Char(((bytes3[0] << 4) & 0x30) + ((bytes3[1] >> 4) & 0xf), urlEncode));
        d.by(GetBase64Char(((bytes3[1] << 2) & 0x3c) + ((bytes3[2] >> 6) & 0x3), urlEncode));
        d.by(GetBase64Char(bytes3[2] & 0x3f, urlEncode));
        break;
      }
      // line breaks are only written for standard Base64
      if (lineBreak && !urlEncode) {
        // write a line break each time the line length is reached
        lineNum += 4;
        // The equality test means a break is written only when lineLength is a multiple of 4; with
        // 76, the break follows every 19th group.
        if ((lineNum == this.lineLength)) {
          // The two values ILicenseGate.alf and ILicenseGate.a form the break, after which the
          // counter restarts.
          d.by(ILicenseGate.alf);
          d.by(ILicenseGate.a);
          lineNum = 0;
        }
      }
    }
  }
  /// <summary>
  /// Returns the Base64 character for a 6-bit value, using the URL-safe characters when requested.
  /// </summary>
  private static char GetBase64Char(int code, bool urlEncode) {
    if (urlEncode) {
      // 62 and 63 are the only indexes that differ in URL-safe mode; every other index comes from
      // Base64Alphabet.
      if (code == (0x3e & 0x3f))
        return '-';
      if (code == (0x3f & 0x3f))
        return '_';
    }
    return Base64Alphabet[code];
  }
  /// <summary>
  /// Awaiting mirror of EncodeBase64Core with the same grouping, padding and line-break rules;
  /// reads go through s.bb, and each character write is awaited.
  /// </summary>
  private async Task EncodeBase64CoreAsync(StreamAdapter s, StreamAdapter d, bool lineBreak, bool pad, bool urlEncode) {
    byte[] bytes3 = new byte[3];
    int result;
    int lineNum = 0;
    while (true) {
      result = await s.bb(bytes3);

      if (s == this.input && d == this.output) this.sW();

      switch (result) {
      case -1: return;
      case 1: // 8 bits remaining (we have 1 to write)
          await d.by(GetBase64Char((bytes3[0] >> 2) & 0x3f, urlEncode));
          await d.by(GetBase64Char((bytes3[0] << 4) & 0x30, urlEncode));
          if (pad && !urlEncode) {
              await d.by('=');
              await d.by('=');
          }
          break;
      case 2:// 16 bits remaining (we have 2 to write)
          await d.by(GetBase64Char((bytes3[0] >> 2) & 0x3f, urlEncode));
          await d.by(GetBase64Char(((bytes3[0] << 4) & 0x30) + ((bytes3[1] >> 4) & 0xf), urlEncode));
          await d.by(GetBase64Char((bytes3[1] << 2) & 0x3c, urlEncode));
          if (pad && !urlEncode) {
              await d.by('=');
          }
          break;
      case 3:// 24 bits remaining (we have 3 to write)
          await d.by(GetBase64Char((bytes3[0] >> 2) & 0x3f, urlEncode));
          await d.by(GetBase64Char(((bytes3[0] << 4) & 0x30) + ((bytes3[1] >> 4) & 0xf), urlEncode));
          await d.by(GetBase64Char(((bytes3[1] << 2) & 0x3c) + ((bytes3[2] >> 6) & 0x3), urlEncode));
          await d.by(GetBase64Char(bytes3[2] & 0x3f, urlEncode));
          break;
      }
      // line breaks are only written for standard Base64
      if (lineBreak && !urlEncode) {
          // write a line break each time the line length is reached
          lineNum += 4;
          if ((lineNum == this.lineLength)) {
              await d.by(ILicenseGate.alf);
              await d.by(ILicenseGate.a);
              lineNum = 0;
          }
      }
    }
  }

  internal void DecodeBase64UrlSafe() {
    // Accepts '-' and '_' as 62 and 63, and completes a group that is missing its '=' tail at end
    // of input.
    this.DecodeBase64Core(this.input, this.output, true);
  }
  internal async Task DecodeBase64UrlSafeAsync() {
    await this.DecodeBase64CoreAsync(this.input, this.output, true);
  }
  
  internal void DecodeBase64() {
    // In standard mode, a final group of fewer than four characters at end of input is dropped.
    this.DecodeBase64Core(this.input, this.output, false);
  }
  internal async Task DecodeBase64Async() {
    await this.DecodeBase64CoreAsync(this.input, this.output, false);
  }
  /// <summary>
  /// Reads input in blocks of up to 65536 bytes into charList and walks each block with tracker,
  /// collecting four 6-bit values per group in base64Chars; a block is refilled only when tracker
  /// reaches listLength. Value 99 marks padding and decides how many bytes the group yields.
  /// Example: values 16, 16, 99, 99 pick case 1 and emit (16 &lt;&lt; 2 | 16 &gt;&gt; 4) &amp; 0xff
  /// = 65.
  /// </summary>
  private void DecodeBase64Core(StreamAdapter s, StreamAdapter d, bool urlEncode) {
    sbyte[] base64Chars = new sbyte[4];
    int num;
    byte[] charList = new byte[65536];
    int tracker = 0;
    int listLength = 0;
    while (true) {
      int i = 0;
      while (i < 4) {
        if (!(tracker < listLength)) {
          tracker = 0;
          listLength = s.bc(charList);
        }
        if (s == this.input && d == this.output) this.sW();
        // A non-positive listLength ends the input. In URL-safe mode a partial group is completed
        // with padding markers and flushed; otherwise decoding stops and any partial group is
        // discarded.
        if (listLength <= 0) {
          // if there still are some values (not a full incrememnt of 4), then add '=' to represent them           
          if (urlEncode && i > 0) {
            while (i < 4)
              base64Chars[i++] = 99; // '=' is 99
            break;
          } else {
            return;
          }
        }
        num = charList[tracker++];
        // Characters found in the decode table are accepted, and '-' (45) and '_' (95) are
        // accepted only in URL-safe mode. Any other character is skipped unless sj() is true, in
        // which case anything but CR, LF, space or tab raises error 26.
        if (num < Base64TableSize && !(Base64DecodeTable[num] < 0)) {
          base64Chars[i++] = Base64DecodeTable[num];
        } else if (urlEncode && (num == 45 || num == 95)) {
          if (num == 45) {
            base64Chars[i++] = 62;             
          } else {
            base64Chars[i++] = 63;            
          }
        } else if (this.sj() && num != 13 && num != 10 && num != 32 && num != 9)
          throw new EngineException(26, "Invalid character in base64 data.");
      }
      
      // base64Chars.length is 4 so no need to check for the default case
      switch (base64Chars[3] == 99 ? (base64Chars[2] == 99 ? 1 : 2) : 3) {
      case 1:
          d.by(((base64Chars[0] << 2 | base64Chars[1] >> 4) & 0xff));
          break;
      case 2:
          d.by(((base64Chars[0] << 2 | base64Chars[1] >> 4) & 0xff));
          d.by(((base64Chars[1] << 4 | base64Chars[2] >> 2) & 0xff));
          break;
      case 3:
          d.by(((base64Chars[0] << 2 | base64Chars[1] >> 4) & 0xff));
          d.by(((base64Chars[1] << 4 | base64Chars[2] >> 2) & 0xff));
          d.by(((base64Chars[2] << 6 | base64Chars[3]) & 0xff));         
          break;
      }
      // A negative listLength stops the loop after a flushed URL-safe tail; with listLength 0 the
      // next group triggers another read.
      if(listLength < 0) return;
    }
  }
  /// <summary>
  /// Awaiting mirror of DecodeBase64Core; it reads blocks through s.bb and awaits each written
  /// byte.
  /// </summary>
  private async Task DecodeBase64CoreAsync(StreamAdapter s, StreamAdapter d, bool urlEncode) {
    sbyte[] base64Chars = new sbyte[4];
    int num;
    byte[] charList = new byte[65536];
    int tracker = 0;
    int listLength = 0;
    while (true) {
      int i = 0;
      while (i < 4) {
        if (!(tracker < listLength)) {
          tracker = 0;
          listLength = await s.bb(charList);
        }
        if (s == this.input && d == this.output) this.sW();
        if (listLength <= 0) {
          // if there still are some values (not a full incrememnt of 4), then add '=' to represent them
          if (urlEncode && i > 0) {
            while (i < 4)
              base64Chars[i++] = 99; // '=' is 99
            break;
          } else {
            return;
          }
        }
        num = charList[tracker++];
        if (num < Base64TableSize && !(Base64DecodeTable[num] < 0)) {
          base64Chars[i++] = Base64DecodeTable[num];
        } else if (urlEncode && (num == 45 || num == 95)) {
          if (num == 45) {
            base64Chars[i++] = 62;
          } else {
            base64Chars[i++] = 63;
          }
        } else if (this.sj() && num != 13 && num != 10 && num != 32 && num != 9)
          throw new EngineException(26, "Invalid character in base64 data.");
      }

      // base64Chars.length is 4 so no need to check for the default case
      switch (base64Chars[3] == 99 ? (base64Chars[2] == 99 ? 1 : 2) : 3) {
      case 1:
          await d.by(((base64Chars[0] << 2 | base64Chars[1] >> 4) & 0xff));
          break;
      case 2:
          await d.by(((base64Chars[0] << 2 | base64Chars[1] >> 4) & 0xff));
          await d.by(((base64Chars[1] << 4 | base64Chars[2] >> 2) & 0xff));
          break;
      case 3:
          await d.by(((base64Chars[0] << 2 | base64Chars[1] >> 4) & 0xff));
          await d.by(((base64Chars[1] << 4 | base64Chars[2] >> 2) & 0xff));
          await d.by(((base64Chars[2] << 6 | base64Chars[3]) & 0xff));
          break;
      }
      if (listLength < 0) return;
    }
  }

  #region Base32, Base32Hex, Base32Crockford
  /// <summary>
  /// Encodes five input bytes at a time into eight characters and pads short final groups with '='
  /// to eight characters. caseOffset shifts every index by 32 when ss() is true, so the characters
  /// then come from the second set of 32 entries in Base32Alphabet. Example: the single byte 0xFF
  /// gives indexes 31 and 28, followed by six '='.
  /// </summary>
  internal void EncodeBase32() {
    byte[] bytes5 = new byte[5];

    // inIndex essentially tells if we encountered chars or the end
    // When proccessing finishes inIndex will be -1, which is the EOF flag
    int inIndex = 0;

    int caseOffset = (this.ss() ? 32 : 0);
    while(true) {
      inIndex = this.input.bc(bytes5);
      // sW is called after every read, including the final read that returns -1.
      this.sW();

      switch (inIndex) {
      // EOF
      case -1:
        return;

      // 8 bits remaining
      case 1:
        output.by(Base32Alphabet[((bytes5[0] >> 3) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[0] << 2) & 0x1c) + caseOffset]);
        output.by('=');
        output.by('=');
        output.by('=');
        output.by('=');
        output.by('=');
        output.by('=');
        break;

      // 16 bits remaining (we have 2 to write)
      case 2:
        output.by(Base32Alphabet[((bytes5[0] >> 3) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[0] << 2) & 0x1c) + ((bytes5[1] >> 6) & 0x3) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] >> 1) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] << 4) & 0x10) + caseOffset]);
        output.by('=');
        output.by('=');
        output.by('=');
        output.by('=');
        break;

      // 24 bits remaining (we have 3 to write)
      case 3:
        output.by(Base32Alphabet[((bytes5[0] >> 3) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[0] << 2) & 0x1c) + ((bytes5[1] >> 6) & 0x3) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] >> 1) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] << 4) & 0x10) + ((bytes5[2] >> 4) & 0xf) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[2] << 1) & 0x1e) + caseOffset]);
        output.by('=');
        output.by('=');
        output.by('=');
        break;

      // 32 bits remaining (we have 4 to write)
      case 4:
        output.by(Base32Alphabet[((bytes5[0] >> 3) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[0] << 2) & 0x1c) + ((bytes5[1] >> 6) & 0x3) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] >> 1) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] << 4) & 0x10) + ((bytes5[2] >> 4) & 0xf) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[2] << 1) & 0x1e) + ((bytes5[3] >> 7) & 0x1) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[3] >> 2) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[3] << 3) & 0x18) + caseOffset]);
        output.by('=');
        break;

      // 40 bits remaining (we have 5 to write)
      case 5:
        output.by(Base32Alphabet[((bytes5[0] >> 3) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[0] << 2) & 0x1c) + ((bytes5[1] >> 6) & 0x3) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] >> 1) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[1] << 4) & 0x10) + ((bytes5[2] >> 4)& 0xf) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[2] << 1) & 0x1e) + ((bytes5[3] >> 7) & 0x1) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[3] >> 2) & 0x1f) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[3] << 3) & 0x18) + ((bytes5[4] >> 5) & 0x7) + caseOffset]);
        output.by(Base32Alphabet[((bytes5[4]) & 0x1f) + caseOffset]);
        break;
      }
    }
  }
  internal async Task EncodeBase32Async() {
    // Runs EncodeBase32 on a thread-pool thread; the instance's fields and adapters are used from
    // that thread until the task completes.
    await Task.Run(() => {
      this.EncodeBase32();
    });
  }
  #endregion
  #region Base32 & Base32Hex decode
  /// <summary>
  /// Collects eight 5-bit values per group from input blocks of up to 65536 bytes and skips any
  /// byte the decode table rejects. It then strips the trailing padding markers (99) to decide how
  /// many bytes to emit. End of input returns at once, so a partial group is dropped.
  /// </summary>
  internal void DecodeBase32() {
    sbyte[] b32DecChars = new sbyte[8];

    // When ss() is true, lookups are shifted 128 entries into Base32DecodeTable; the bound check
    // uses half of Base32TableSize.
    int caseOffset = (this.ss() ? 128 : 0);

    int byteIndex, b32DecByte;
    byte[] charList = new byte[65536];
    int tracker = 0;
    int listLength = 0;
    while (true) {
      byteIndex = 0;
      while (byteIndex < 8) {
        if (!(tracker < listLength)) {
          tracker = 0;
          listLength = this.input.bc(charList);
        }
        this.sW();

        // EOF
        if (!(listLength > 0)) {
          return;
        }
        b32DecByte = charList[tracker++];
        if(b32DecByte < Base32TableSize/2 && !(Base32DecodeTable[b32DecByte + caseOffset] < 0)) {
          b32DecChars[byteIndex++] = Base32DecodeTable[caseOffset+b32DecByte];
        } 
      }

      // Counts the significant values. Example: values 31 and 28 followed by six markers leave a
      // count of 2, giving (31 << 3 | 28 >> 2) & 255 = 255.
      b32DecByte = 8;

      while (b32DecChars[b32DecByte-1] == 99)
        b32DecByte--;

      // Only counts 2, 4, 5, 7 and 8 produce output; any other count writes nothing for the group.
      switch (b32DecByte) {

      // 2 characters to decode, 8 stored bits remaining
      case 2:
        output.by(((b32DecChars[0] << 3) | (b32DecChars[1] >> 2)) & 255);
        break;

      // 4 characters to decode, 16 stored bits remaining
      case 4:
        output.by(((b32DecChars[0] << 3) | (b32DecChars[1] >> 2)) & 255);
        output.by(((b32DecChars[1] << 6) | (b32DecChars[2] << 1) | (b32DecChars[3] >> 4)) & 255);
        break;

      // 5 characters to decode, 24 stored bits remaining
      case 5:
          output.by(((b32DecChars[0] << 3) | (b32DecChars[1] >> 2)) & 255);
          output.by(((b32DecChars[1] << 6) | (b32DecChars[2] << 1) | (b32DecChars[3] >> 4)) & 255);
          output.by(((b32DecChars[3] << 4) | (b32DecChars[4] >> 1)) & 255);
        break;

      // 7 characters to decode, 32 stored bits remaining
      case 7:
        output.by(((b32DecChars[0] << 3) | (b32DecChars[1] >> 2)) & 255);
        output.by(((b32DecChars[1] << 6) | (b32DecChars[2] << 1) | (b32DecChars[3] >> 4)) & 255);
        output.by(((b32DecChars[3] << 4) | (b32DecChars[4] >> 1)) & 255);
        output.by(((b32DecChars[4] << 7) | (b32DecChars[5] << 2) | (b32DecChars[6] >> 3)) & 255);
        break;

      // 8 characters to decode, 40 stored bits remaining
      case 8:
        output.by(((b32DecChars[0] << 3) | (b32DecChars[1] >> 2)) & 255);
        output.by(((b32DecChars[1] << 6) | (b32DecChars[2] << 1) | (b32DecChars[3] >> 4)) & 255);
        output.by(((b32DecChars[3] << 4) | (b32DecChars[4] >> 1)) & 255);
        output.by(((b32DecChars[4] << 7) | (b32DecChars[5] << 2) | (b32DecChars[6] >> 3)) & 255);
        output.by(((b32DecChars[6] << 5) | (b32DecChars[7])) & 255);
        break;
      }
    }
  }
  #endregion

  internal async Task DecodeBase32Async() {
    await Task.Run(() => {
      this.DecodeBase32();
    });
  }

  #region Utility
  public string GetExemptChars() {
    return this.exemptChars;
  }
  public void SetExemptChars(string value) {
    this.exemptChars = value;
  }

  // sets a character to the export array (instead of building a new array with added character)
  // c = char to add, b = whether its data should be true or false
  internal void SetAllowedChar(char c, bool b) {
    // Only characters 32 to 127 have a slot, stored at index c-32; all other characters are
    // ignored.
    if (c >= 32 && c < 128) {
      this.allowedChars[c-32] = b;
    }
  }

  // combines the base array and added chars, setting the export array and using it to export.
  internal void EncodeUrlEncoded() {
    // cache base array
    bool[] cachedExportArray = new bool[this.allowedChars.Length];
    // Works on a copy, so exemptChars widens the allowed set for this run only and allowedChars
    // stays unchanged.
    System.Array.Copy(this.allowedChars, 0, cachedExportArray, 0, cachedExportArray.Length);

    // add additional chars to export array
    for (int t = 0; t < this.exemptChars.Length; t++) {
      char ch = this.exemptChars[t];
      if (ch >= 32 && ch < 128) {
        cachedExportArray[ch-32] = true;
      }
    }

    // upperCase picks the case of the hex digits in the escapes.
    char[] formChars = this.upperCase ? UpperHexDigits : LowerHexDigits;
    byte[] inputBytes = new byte[4096];
    byte[] byte_3 = new byte[3];
    // The '%' byte (37) is set once; only the two hex digits change from one escape to the next.
    byte_3[0] = 37;
    int read;
    while ((read = this.input.R(inputBytes, 0, inputBytes.Length)) > 0) {
      for (int i = 0; i < read; i++) {
        byte b = inputBytes[i];
        // A byte is written unchanged only if it lies in 32 to 127 and is allowed; any other byte
        // becomes three bytes. For example, a space (0x20) that is not allowed becomes '%', '2',
        // '0'.
        if (b < 32 || b >= 128 || !cachedExportArray[b - 32]) {
          byte_3[1] = (byte)formChars[(b >> 4) & 0x0F];
          byte_3[2] = (byte)formChars[b & 0x0F];
          output.y(byte_3, 0, 3);
        }
        else {
          output.by(b);
        }
      }
      
    // sW runs once per block of up to 4096 bytes, after that block has been written.
    this.sW();
    }
  }
  #endregion

  internal async Task EncodeUrlEncodedAsync() {
    await Task.Run(() => {
      this.EncodeUrlEncoded();
    });
  }

  #region Decoding

  internal void DecodeUrlEncoded() {
    // Gathers the whole input into a ByteBuffer before decoding, so memory use grows with input
    // size. The bytes are then turned into a string by ByteSlicer.cL and decoded one character at
    // a time.
    ByteBuffer os = new ByteBuffer();
    byte[] data = new byte[1000];
    int n;
    while (!((n = this.input.bc(data)) == -1)) {
      this.sW();
      os.i(data, 0 , n);
    }
    string str = ByteSlicer.cL(os.T());

    int n1;
    for (int i = 0; i < str.Length; i++) {
      char c = str[i];
      n1 = c;
      // A '%' followed by two hex digits writes their value and skips them; for example, "%41"
      // writes 65. If fewer than two characters follow or they do not parse as hex, the exception
      // is swallowed, the '%' itself is written, and the next characters are copied as plain text.
      if (c == '%') {
        try {
          n1 = Int32.Parse(str.Substring(i+1, 2), System.Globalization.NumberStyles.HexNumber);
          i += 2;
        } catch (Exception e) {}
      }
      else if (c == '+') {
        n1 = ' ';
      }
      this.output.by(n1);
    }
  }
  internal async Task DecodeUrlEncodedAsync() {
    await Task.Run(() => {
            this.DecodeUrlEncoded();
    });
  }

  /// <summary>
  /// Buffers the full input, passes it through ByteSlicer.cj and then ByteSlicer.cB with the
  /// ISO-2022-JP name, and writes the resulting string in one call.
  /// </summary>
  internal void TranscodeFromIso2022Jp() {
    ByteBuffer os = new ByteBuffer();
    byte[] data = new byte[1000];
    int n;
    while (!((n = this.input.bc(data)) == -1)) {
      this.sW();
      os.i(data, 0, n);
    }
    string retStr = ByteSlicer.cB(ByteSlicer.cj(os.T()), "ISO-2022-JP");
    this.output.by(retStr);
  }
  internal async Task TranscodeFromIso2022JpAsync() {
    await Task.Run(() => {
      this.TranscodeFromIso2022Jp();
    });
  }

  /// <summary>
  /// Buffers the full input and writes it in one call after ByteSlicer.cU with the ISO-2022-JP name
  /// and ByteSlicer.cs; nothing is written until the input is exhausted.
  /// </summary>
  internal void TranscodeToIso2022Jp() {
    ByteBuffer os = new ByteBuffer();
    byte[] data = new byte[1000];
    int n;
    while (!((n = this.input.bc(data)) == -1)) {
      this.sW();
      os.i(data, 0, n);
    }

    this.output.by(ByteSlicer.cs(ByteSlicer.cU(os.T(), "ISO-2022-JP")));
  }
  internal async Task TranscodeToIso2022JpAsync() {
    await Task.Run(() => {
      this.TranscodeToIso2022Jp();
    });
  }

  /// <summary>
  /// Writes a begin header built from fileMode and fileName, then one line for each read of up to
  /// 45 bytes, then the closing backquote line and end. Each line starts with a length character
  /// (count + 32), and every 6-bit value v becomes v + 32, with 0 written as '`'. Example: "Cat"
  /// gives the length character '#' and the characters "0V%T".
  /// </summary>
  internal void EncodeUuencode() {
    this.output.by(ByteSlicer.cs("begin " + this.fileMode + " " + this.fileName + "\r\n"));

    int num;
    while (!((num = this.input.R(this.chunkBuffer, 0, 45)) == -1)) {
      this.sW();
      // null pad
      this.chunkBuffer[num] = this.chunkBuffer[num+1] = 0;

      this.lineOutput[0] = (byte) (num + 32);
      this.readPos = 0;
      this.outCount = 1;
      
      // Emits four characters for each three-byte step, even for a short tail, so a 45-byte line
      // becomes 60 characters plus the length byte and CRLF, 63 bytes in all.
      for (; this.readPos < num; this.readPos += 3) {
        int c = ((this.chunkBuffer[this.readPos] >> 2) & 0xff);
        this.lineOutput[this.outCount++] = (byte)(c == 0 ? '`' : (c + 32));
        
        c = (((this.chunkBuffer[this.readPos] << 4) & 0x30) | ((this.chunkBuffer[this.readPos+1] >> 4) & 0xf));
        this.lineOutput[this.outCount++] = (byte)(c == 0 ? '`' : (c + 32));
       
        c = (((this.chunkBuffer[this.readPos+1] << 2) & 0x3c) | ((this.chunkBuffer[this.readPos+2] >> 6) & 0x3));
        this.lineOutput[this.outCount++] = (byte)(c == 0 ? '`' : (c + 32));
        
        c = this.chunkBuffer[this.readPos+2] & 0x3f;
        this.lineOutput[this.outCount++] = (byte)(c == 0 ? '`' : (c + 32));
      }
      
      this.lineOutput[this.outCount++] = 13;
      this.lineOutput[this.outCount++] = 10;
      this.output.y(this.lineOutput, 0, this.outCount);
    }
    this.output.by(ByteSlicer.cs("`\r\nend\r\n"));
  }
  internal async Task EncodeUuencodeAsync() {
    await Task.Run(() => {
      this.EncodeUuencode();
    });
  }

  /// <summary>
  /// Decodes lines from the 63-byte window at the start of chunkBuffer. It begins with whatever
  /// chunkBuffer already holds, refills the window after each line, and stops at a line whose first
  /// byte is '`'. Any exception, including an index error from malformed data, is reported as
  /// protocol error 1.
  /// </summary>
  internal void DecodeUuencode() {
    int len, c, c2, c3, c4;
    int maxlen = 32767;
    bool eof = false;
    try
    {
      while (this.chunkBuffer[0] != '`')
      {
        // The first line's length becomes maxlen; a later, shorter line sets eof, so the next
        // empty read ends the loop instead of allowing one more pass.
        len = this.chunkBuffer[0] - 32;
        if (len < maxlen)
        {
          if (maxlen == 32767)
          {
            maxlen = len;
          }
          else
          {
            eof = true;
          }
        }
        this.readPos = 1;
        this.outCount = 0;
        // Decodes four characters into three bytes per step and may run past len, but only len
        // bytes are written. Example: "0V%T" gives the values 16, 54, 5 and 52, which become the
        // bytes 0x43, 0x61 and 0x74.
        for (; this.outCount < len; )
        {
          c = (this.chunkBuffer[this.readPos++]) == '`' ? 0 : (this.chunkBuffer[this.readPos-1] - 32);
          c2 = (this.chunkBuffer[this.readPos++]) == '`' ? 0 : (this.chunkBuffer[this.readPos-1] - 32);
          this.lineOutput[this.outCount++] = (byte)((c << 2) + (c2 >> 4));

          c3 = (this.chunkBuffer[this.readPos++]) == '`' ? 0 : (this.chunkBuffer[this.readPos-1] - 32);
          this.lineOutput[this.outCount++] = (byte)((c2 << 4) + (c3 >> 2));

          c4 = (this.chunkBuffer[this.readPos++]) == '`' ? 0 : (this.chunkBuffer[this.readPos-1] - 32);
          this.lineOutput[this.outCount++] = (byte)((c3 << 6) + c4);
        }
        this.output.y(this.lineOutput, 0, len);
        // A trailing LF or CRLF is consumed so that the next line starts at readPos.
        if (this.chunkBuffer[this.readPos] == '\n')
        {
          this.readPos++;
        }
        else if (this.chunkBuffer[this.readPos] == '\r' && this.chunkBuffer[this.readPos+1] == '\n')
        {
          this.readPos += 2;
        }
        if (this.readPos < (63))
        {
          // Slides the unread tail to the front, then fills the freed readPos bytes at the end
          // from input, keeping the window at 63 bytes.
          System.Array.Copy(this.chunkBuffer, this.readPos, this.chunkBuffer, 0, (63) - this.readPos);
        }
        int n = this.input.R(this.chunkBuffer, (63) - this.readPos, this.readPos);
        this.sW();
        if (!(n > 0))
        {
          if (eof)
          {
            break;
          }
          else
          {
            eof = true;
          }
        }
      }
    }
    catch(Exception)
    {
      throw new EngineException(1, "Protocol error.");
    }
  }

  internal async Task DecodeUuencodeAsync() {
    await Task.Run(() => {
      this.DecodeUuencode();
    });
  }

  /// <summary>
  /// Streams quoted-printable output through lineOutput. An input CRLF pair becomes a line break
  /// via WriteSoftLineBreak, bytes outside the safe set become =XX with uppercase digits, and lines
  /// longer than 76 bytes are split. c2 holds a one-byte lookahead, where 10 means no byte is
  /// pending. Example: '=' (61) is written as "=3D".
  /// </summary>
  internal void EncodeQuotedPrintable() {
    int c, c2;
    // read & write
    c = this.input.bb();
    c2 = 10;
    this.outCount = 0;
    while (!(c == -1)) {
      // A CR that is not followed by LF is encoded as =0D, and the peeked byte is handled next
      // through c2.
      if (c == '\r') {
        c2 = this.input.bb();
        if (c2 == '\n') {
          this.sW();
          this.WriteSoftLineBreak();
          c = this.input.bb();
          this.sW();
          continue;
        }
      }
      if (IsQuotedPrintableSafe(c)) {
        this.lineOutput[this.outCount++] = (byte) c;
      } else {
        this.lineOutput[this.outCount++] = (byte) '=';
        this.lineOutput[this.outCount++] = (byte) UpperHexDigits[(c >> 4) & 15];
        this.lineOutput[this.outCount++] = (byte) UpperHexDigits[c & 15];
      }

      // A line is split only after it exceeds 76 bytes, so WriteSoftLineBreak may have to carry a
      // partial escape over to the next line.
      if (this.outCount > (76)) {
        this.WriteSoftLineBreak();
      }

      if (c2 == '\n') {
        c = this.input.bb();
      } else {
        c = c2;
      }
      this.sW();
      c2 = 10;
    }
    
    // The last line is written with no break and no trailing-space encoding.
    if (this.outCount > 0) {
      this.output.y(this.lineOutput, 0, this.outCount);
    }
  }

  private static bool IsQuotedPrintableSafe(int c) {
    // Covers printable ASCII except '=' (61), plus tab; a space counts as safe here and is handled
    // at line ends by WriteSoftLineBreak.
    return (32 <= c && c <= 60) || (62 <= c && c <= 126) || c == 9;
  }
  
  /// <summary>
  /// Writes the current line with CRLF and switches lineOutput to the other of the two lineBuffers,
  /// so leftover bytes can be copied into a separate buffer. A line over 76 bytes breaks at 75, or
  /// at the first '=' from index 73 so that an escape is not split; '=' is added as a soft break
  /// and the rest is carried over. Example: outCount 78 with "=3D" at 75 keeps 75 bytes, adds '='
  /// and the break, and moves 3 bytes. A line of 76 bytes or fewer is written whole.
  /// </summary>
  private void WriteSoftLineBreak() {
    int eolIdx = 75;
    this.bufferIndex = 1 - this.bufferIndex;
    byte[] savebf = this.lineBuffers[this.bufferIndex];

    if (this.outCount > 76) {
      for (int i = 73; i < (this.outCount - 2); i++) {
        if (this.lineOutput[i] == '=') {
          eolIdx = i;
          break;
        }
      }
      this.outCount -= eolIdx;
      System.Array.Copy(this.lineOutput, eolIdx, savebf, 0, this.outCount);
      this.lineOutput[eolIdx++] = (byte)'=';
    } else if (this.outCount > 0) {
        // Last line of file, determine length.
      eolIdx = this.outCount;
      this.outCount = 0;

        byte c;
        c = this.lineOutput[eolIdx - 1];

      // A trailing space or tab becomes =20 or =09; for example, "abc " is written as "abc=20"
      // followed by the break.
      if ((c == ' ') || (c == '\t'))
      {
        this.lineOutput[eolIdx - 1] = (byte)'=';
          this.lineOutput[eolIdx++] = (byte) UpperHexDigits[(c >> 4) & 15];
          this.lineOutput[eolIdx++] = (byte) UpperHexDigits[c & 15];
      }
    }
    else {
      // Do nothing (line length was originally a multiple of 76).
      eolIdx = 0;
    }
    // When nothing is buffered, only the break is written, so an empty input line still produces a
    // line break.
    this.lineOutput[eolIdx++] = (byte)'\r';
    this.lineOutput[eolIdx++] = (byte)'\n';
    this.output.y(this.lineOutput, 0, eolIdx);
    this.lineOutput = savebf;
  }
  private async Task WriteSoftLineBreakAsync() {
    await Task.Run(() => {
      this.WriteSoftLineBreak();
    });
  }
  internal async Task EncodeQuotedPrintableAsync() {
    await Task.Run(() => {
      this.EncodeQuotedPrintable();
    });
  }
  
  internal void DecodeQuotedPrintable() {
    DecodeQuotedPrintableCore(false);
  }
  internal async Task DecodeQuotedPrintableAsync() {
    await Task.Run(() => {
      this.DecodeQuotedPrintableCore(false);
    });
  }
  /// <summary>
  /// Decodes =XX escapes to bytes, drops =CRLF soft breaks, and copies every other byte unchanged.
  /// When lenient is true, malformed escapes are copied through as text instead of raising protocol
  /// error 1. Example: "=3D" gives ('3' - 48) &lt;&lt; 4 | ('D' - 55) = 61.
  /// </summary>
  internal void DecodeQuotedPrintableCore(bool lenient) {
    int c;
    byte[] hex = new byte[2];
    while (!((c = this.input.bb()) == -1)) {
      this.sW();
      if (c == '=') {
        int c2 = 0;
        // A '=' at the very end of the input is dropped, and decoding stops.
        if ((c2 = this.input.bb()) == -1) {
          return;
        }
        this.sW();
        // For a doubled '=', the next two bytes must be CRLF; the byte after them is then read
        // into c2 and treated as the first hex digit of an escape.
        if (c2 == '=') {
          int l = this.input.bc(hex);
          this.sW();
          try
          {
            if (l != 2)
            {
              throw new EngineException(1, "Protocol error.");
            }
            if (hex[0] == '\r' && hex[1] == '\n')
            {
              if ((c2 = this.input.bb()) == -1)
              {
                throw new EngineException(1, "Protocol error.");
              }
              this.sW();
            }
            else
            {
              throw new EngineException(1, "Protocol error.");
            }
          }
          catch(EngineException E) {
            // Recovery happens only in lenient mode and only when E.P() is 1: c, c2 and the l
            // bytes already read are copied out, and decoding resumes.
            if (lenient && E.P() == 1) {
              this.output.by(c);
              this.output.by(c2);
              this.output.y(hex, 0, l);
              continue;
            }
            else {
              throw E;
            }
          }
        }
        hex[0] = (byte)c2;
        if ((c2 = this.input.bb()) == -1) {
          if (lenient) {
            this.output.by(ByteSlicer.ci("="));
            this.output.y(hex, 0, 1);
            return;
          }
          else throw new EngineException(1, "Protocol error.");
        }

        hex[1] = (byte)c2;
        this.sW();

        // An escaped CRLF is a soft line break, so nothing is written.
        if (hex[0] == '\r' && hex[1] == '\n') {
         continue;
        }
        
        if ((((hex[0] >= 48 && hex[0] <= 57) || (hex[0] >= 65 && hex[0] <= 70) || (hex[0] >= 97 && hex[0] <= 102))
          && ((hex[1] >= 48 && hex[1] <= 57) || (hex[1] >= 65 && hex[1] <= 70) || (hex[1] >= 97 && hex[1] <= 102)))) {
          // Subtracts 87 for 'a' to 'f', 55 for 'A' to 'F' and 48 for digits to get each nibble
          // value.
          int hval = (byte)(((hex[0] - ((hex[0] > 96) ? 87 : ((hex[0] > 64) ? 55 : 48))) << 4) & 240);
          hval |= (byte)((hex[1] - ((hex[1] > 96) ? 87 : ((hex[1] > 64) ? 55 : 48))) & 15);
          this.output.by(hval);
        }
        else {
          if (lenient) {
            this.output.by(ByteSlicer.ci("="));
            this.output.by(hex);
          }
          else throw new EngineException(1, "Protocol error.");
        }
      }
      else {
        this.output.by(c);
      }
    }
  }
  
  internal async Task DecodeQuotedPrintableCoreAsync(bool lenient) {
    await Task.Run(() => {
      this.DecodeQuotedPrintableCore(lenient);
    });
  }
  #endregion

  #region Encoding

  /// <summary>
  /// Hashes the whole input in one ComputeHash call with the algorithm returned by HashFactory.Jt.
  /// The digest is written raw or, when hexHashOutput is set, as two hex characters per byte in the
  /// case set by upperCase. Any failure is rethrown wrapped in EngineException, and sW is not
  /// called here.
  /// </summary>
  internal void ComputeHash(string algorithm) {
    try {
      HashAlgorithm hashAlgorithm = HashFactory.Jt(algorithm);
      byte[] bytes = hashAlgorithm.ComputeHash(this.input.D);
      if (this.hexHashOutput) {
        byte[] oBytes = EncodeHex(bytes, this.upperCase);
        this.output.y(oBytes, 0, oBytes.Length);
      }
      else {
        this.output.y(bytes, 0, bytes.Length);
      }
    }
    catch (Exception e)
    {
      throw new EngineException(e);
    }
  }

  internal async Task ComputeHashAsync(string algorithm) {
    await Task.Run(() => {
      this.ComputeHash(algorithm);
    });
  }
  public void SetUpperCase(bool value) {
    this.upperCase = value;
  }

  /// <summary>
  /// Reads up to 4096 bytes per step and writes twice as many hex characters from an 8192-byte
  /// buffer, so the output buffer always fits a full block.
  /// </summary>
  private void EncodeHexStream() {
    try {
      byte[] inputBytes = new byte[4096];
      byte[] hexBytes = new byte[inputBytes.Length * 2];

      int read = 0;
      while ((read = this.input.R(inputBytes, 0, inputBytes.Length)) > 0) {
        this.sW();
        read = EncodeHexInto(inputBytes, 0, hexBytes, 0, read, this.upperCase);
        this.output.y(hexBytes, 0, read);
      }
    } catch (Exception e) {
      throw new EngineException(e);
    }
  }
  private async Task EncodeHexStreamAsync() {
    await Task.Run(() => {
      this.EncodeHexStream();
    });
  }

  public static byte[] EncodeHex(byte[] data, bool inUpperCase) {
    return  EncodeHexRange(data, 0, data.Length, inUpperCase);

  }

  public static byte[] EncodeHexRange(byte[] data, int offset, int count, bool inUpperCase) {
    // Clamps count to the bytes available after offset, then allocates two output bytes for each
    // input byte.
    if (offset + count > data.Length) {
      count = data.Length - offset;
    }
    byte[] result = new byte[count * 2];
    EncodeHexInto(data, offset, result, 0, count, inUpperCase);
    return result;
    
  }

  /// <summary>
  /// Clamps inCount first to the input remaining after inIndex, then to what fits in outBuff, and
  /// returns the number of characters written. Example: with a 5-byte outBuff, outIndex 0 and
  /// inCount 3, inCount drops to 2 and 4 is returned.
  /// </summary>
  public static int EncodeHexInto(byte[] inBuff, int inIndex, byte[] outBuff, int outIndex, int inCount, bool inUpperCase) {
    if (inIndex + inCount > inBuff.Length)
      inCount = inBuff.Length - inIndex;

    if (outIndex + inCount * 2 > outBuff.Length)
      inCount = (outBuff.Length - outIndex) / 2;

    char[] formChars = inUpperCase ? UpperHexDigits : LowerHexDigits;
    int max = inIndex + inCount;
    for (; inIndex < max; inIndex++) {
      byte content = inBuff[inIndex];
      outBuff[outIndex++] = (byte)formChars[(content >> 4) & 15];
      outBuff[outIndex++] = (byte)formChars[content & 15];
    }
    return inCount * 2;
  }
  #endregion

  #region Decoding

  private void DecodeHexToOutput() {
    // Passes itself as encoder so that sW runs once per decoded block.
    DecodeHexStream(this.input, this.output, this);
  }
  private async Task DecodeHexToOutputAsync() {
    await Task.Run(() => {
      this.DecodeHexToOutput();
    });
  }

  /// <summary>
  /// Decodes hex characters from a slice of data into a new array; passing null as encoder skips
  /// sW. An IOException from msOut.bt() in the finally block is ignored, so it cannot replace the
  /// result or a decoding error.
  /// </summary>
  public static byte[] DecodeHexBytes(byte[] data, int offset, int count) {
    ByteWriter msOut = new ByteWriter();
    ByteArraySource msIn = new ByteArraySource(data, offset, count);
    try {
      DecodeHexStream(msIn, msOut, null);
      return msOut.Hf();
    }
    finally {
      try {
        msOut.bt();
      }
      catch(IOException ex){ }
    }
  }

  /// <summary>
  /// Decodes blocks of up to 4096 characters into half as many bytes. The even-length check applies
  /// to each read, so input is rejected whenever a single read returns an odd count. Any exception,
  /// including that one, is rethrown wrapped in a new EngineException.
  /// </summary>
  public static void DecodeHexStream(StreamAdapter s, StreamAdapter d, BinaryTextCodec encoder) {
    try {
      int read = 0;
      byte[] hexChars = new byte[4096];
      byte[] hexBytes = new byte[hexChars.Length / 2];
      while ((read = s.bc(hexChars)) > 0) {
        if (read % 2 != 0)
          throw new EngineException(1, "Invalid HEX-encoded data.");
        if (encoder != null) encoder.sW();
        int bytes = DecodeHexPairs(hexChars, 0, hexBytes, 0, read);
        d.y(hexBytes, 0, bytes);
      }
    }
    catch (Exception e) {
      throw new EngineException(e);
    }
  }

  /// <summary>
  /// Awaiting mirror of DecodeHexStream using s.bb and d.y, with the same per-read check and
  /// exception wrapping.
  /// </summary>
  public static async Task DecodeHexStreamAsync(StreamAdapter s, StreamAdapter d, BinaryTextCodec encoder) {
    try {
      int read = 0;
      byte[] hexChars = new byte[4096];
      byte[] hexBytes = new byte[hexChars.Length / 2];
      while ((read = await s.bb(hexChars)) > 0) {
        if (read % 2 != 0)
          throw new EngineException(1, "Invalid HEX-encoded data.");
        if (encoder != null) encoder.sW();
        int bytes =  DecodeHexPairs(hexChars, 0, hexBytes, 0, read);
        await d.y(hexBytes, 0, bytes);
      }
    }
    catch (Exception e) {
      throw new EngineException(e);
    }
  }

  /// <summary>
  /// Combines each pair of characters into one byte: the first character gives the high nibble and
  /// the second the low nibble, using offsets of 87, 55 or 48 depending on the range. Returns the
  /// number of bytes written. Example: "4f" gives 4 &lt;&lt; 4 | (102 - 87) = 0x4F.
  /// </summary>
  private static int DecodeHexPairs(byte[] inBuff, int inIndex, byte[] outBuff, int outIndex, int inCount) {
    int j = 0;
    int value = 0;
    for (int i = 0; i < inCount; i += 2, j++) {
      value = inBuff[inIndex + i];
      outBuff[outIndex + j] = (byte) (((value - ((value > 96) ? 87 : ((value > 64) ? 55 : 48))) << 4) & 240);

      value = inBuff[inIndex + i + 1];
      outBuff[outIndex + j] |= (byte) ((value - ((value > 96) ? 87 : ((value > 64) ? 55 : 48))) & 15);
    }
    return j;
  }




  // convert a hexstr to the ascii byte value
  public static byte DecodeHexByte(byte[] data, int offset) {
    // Reads the two characters at offset and offset+1; for example, "0A" yields 10.
    byte[] convertedByte = new byte[1];
    DecodeHexPairs(data, offset, convertedByte, 0, 2);
    return convertedByte[0];
  }
  #endregion

}
}
