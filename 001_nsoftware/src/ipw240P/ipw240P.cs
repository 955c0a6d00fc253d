/*
 * Holds internal helper types for DNS records, MIME messages, form-data parts and firewall
 * settings. MBH exposes the fields of one DNS record, which may be built from a wire-format
 * buffer, from a space-separated text value or from a list of ready values. It formats the
 * selected field on demand into a shared output buffer. MBB and MBo are attachment and form-data
 * parts built on MyQ, and MBy is a name/value form field. MBN gathers MBB attachments into a MyV
 * message for its MxM base and forwards transfer events to an Mca owner. MBr holds firewall
 * settings, most of which are locked while connected.
 */
using System;
using System.Collections;
using ipw240P;
namespace ipw240P {
  internal sealed class MBH : euQ {
    /// <summary>
    /// Lookup table indexed by the numeric DNS record type code. Each entry pairs a type mnemonic
    /// with its ordered field names. Codes with no entry stay null, and IsKnownType uses that to
    /// treat them as unknown.
    /// </summary>
    private static MBQ[] recordTypes;
    static MBH() {
      recordTypes = new MBQ[256];
      // Every slot is set to null first, so only the codes assigned below resolve to a definition;
      // gaps such as 22 to 27 stay unknown.
      for (int index = 0; index < 256; index++) {
        recordTypes[index] = null;
      }
      recordTypes[1] = new MBQ ("A", new string[] { "ADDRESS" });
      recordTypes[2] = new MBQ ("NS", new string[] { "DNAME" });
      recordTypes[3] = new MBQ ("MD", new string[] { "MADNAME" });
      recordTypes[4] = new MBQ ("MF", new string[] { "MADNAME" });
      recordTypes[5] = new MBQ ("CNAME", new string[] { "CNAME" });
      recordTypes[6] = new MBQ ("SOA", new string[] { "MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM" });
      recordTypes[7] = new MBQ ("MB", new string[] { "MADNAME" });
      recordTypes[8] = new MBQ ("MG", new string[] { "MGMNAME" });
      recordTypes[9] = new MBQ ("MR", new string[] { "NEWNAME" });
      recordTypes[10] = new MBQ ("NULL", new string[0]);
      recordTypes[11] = new MBQ ("WKS", new string[] { "ADDRESS", "PROTOCOL", "SERVICEMAP" });
      recordTypes[12] = new MBQ ("PTR", new string[] { "PTRDNAME" });
      recordTypes[13] = new MBQ ("HINFO", new string[] { "CPU", "OS" });
      recordTypes[14] = new MBQ ("MINFO", new string[] { "RMAILBX", "EMAILBX" });
      recordTypes[15] = new MBQ ("MX", new string[] { "PREFERENCE", "EXCHANGE" });
      recordTypes[16] = new MBQ ("TXT", new string[] { "TXT" });
      recordTypes[17] = new MBQ ("RP", new string[] { "MBOXDNAME", "TXTDNAME" });
      recordTypes[18] = new MBQ ("AFSDB", new string[] { "SUBTYPE", "HOSTNAME" });
      recordTypes[19] = new MBQ ("X25", new string[] { "PSDNADDRESS" });
      recordTypes[20] = new MBQ ("ISDN", new string[] { "ISDNADDRESS" });
      recordTypes[21] = new MBQ ("RT", new string[] { "PREFERENCE", "INTERMEDIATE" });
      recordTypes[28] = new MBQ ("AAAA", new string[] { "ADDRESS" });
      recordTypes[33] = new MBQ ("SRV", new string[] { "PRIORITY", "WEIGHT", "PORT", "TARGET" });
      recordTypes[35] = new MBQ ("NAPTR", new string[] { "ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT" });
      recordTypes[37] = new MBQ ("CERT", new string[] { "TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE" });
      recordTypes[38] = new MBQ ("A6", new string[] { "PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME" });
      recordTypes[39] = new MBQ ("DNAME", new string[] { "DNAME" });
    }
    /// <summary>
    /// Index of the currently selected field. It starts at -1, meaning none has been chosen through
    /// g or h yet.
    /// </summary>
    private int fieldIndex = -1;
    private byte[] recordData = null;
    private int dataOffset = 0;
    private string domain = "";
    private int dataClass = 0;
    private int dataType = 0;
    private int dataLength = 0;
    private ArrayList values = new ArrayList();
    private string textDomain = null;
    private int textType = 0;
    private int textClass = 0;
    private string textValue = null;
    /// <summary>
    /// Cache for the formatted value of the selected field. P and i rebuild it only while
    /// output.m() is 0, and g calls output.g() whenever the selection changes.
    /// </summary>
    private euL output = new euL();
    public MBH() {}
    /// <summary>
    /// Wire-format mode: the record's data sits at offset within data. The whole buffer is kept so
    /// that compressed name pointers, which are absolute offsets, can be resolved.
    /// </summary>
    public MBH(byte[] data, int offset, int length, string recordDomain, int recordClass, int recordType) {
      recordData = data;
      dataOffset = offset;
      domain = recordDomain;
      dataClass = recordClass;
      dataType = recordType;
      dataLength = length;
    }

    /// <summary>
    /// Text mode: recordData stays null, so accessors read the text* fields and P splits value on
    /// spaces.
    /// </summary>
    public MBH(string recordDomain, int recordType, int recordClass, string value) {
      textDomain = recordDomain;
      textType = recordType;
      textClass = recordClass;
      textValue = value;
    }

    /// <summary>
    /// Pre-parsed mode: a non-empty values list makes P delegate to i. Domain, class and type are
    /// stored in both the text and data fields, so the accessors agree either way.
    /// </summary>
    public MBH(ArrayList fieldValues, int length, string recordDomain, int recordClass, int recordType) {
      values = fieldValues;
      domain = recordDomain;
      textDomain = recordDomain;
      textType = recordType;
      textClass = recordClass;
      dataClass = recordClass;
      dataType = recordType;
      dataLength = length;
    }

    /// <summary>
    /// Returns the raw record bytes in wire mode, or the text value converted through euT.JL when
    /// no buffer was given.
    /// </summary>
    public byte[] WM() {
      return (recordData == null) ? euT.JL(textValue) : euT.V(recordData, dataOffset, dataLength);
    }
    public string WN() {
      return (recordData == null) ? textDomain : domain;
    }
    /// <summary>
    /// True only for type codes 1 to 255 that have a table entry. For example, type 33 is known and
    /// type 22 is not.
    /// </summary>
    private bool IsKnownType() {
      return ((WD() > 0) && (WD() < 256) && (recordTypes[WD()] != null));
    }
    public int WB() {
      return (this.IsKnownType()) ? recordTypes[WD()].Q : 0;
    }
    public int Wp() {
      return fieldIndex;
    }
    /// <summary>
    /// Valid indexes run from 0 to WB() minus 1. For unknown types WB() is 0, so every index throws
    /// 221. Re-selecting the current index keeps the cached output.
    /// </summary>
    public void g(int index) {
      if ((index < 0 || !(index < this.WB()))) {
        throw new euS(221, "Field index out of range.");
      }
      if (!(fieldIndex == index)) {
        fieldIndex = index;
        output.g();
      }
    }
    public string WE() {
      return (this.IsKnownType()) ? recordTypes[WD()].U[fieldIndex] : "";
    }
    public int WQ() {
      return (recordData == null) ? textClass : dataClass;
    }
    public int WD() {
      return (recordData == null) ? textType : dataType;
    }
    public string WC() {
      return (this.IsKnownType()) ? recordTypes[WD()].V : "";
    }
    public byte[] WT() {
      return this.P(fieldIndex);
    }
    /// <summary>
    /// Matches fieldName against the type's field names with euT.JJ. On a match it selects that
    /// field and formats it, so h("EXCHANGE") on an MX record selects index 1. If nothing matches
    /// it throws 221.
    /// </summary>
    public byte[] h(string fieldName) {
      String[] names = recordTypes[WD()].U;
      for (int index = 0; index < names.Length; index++) {
        if (euT.JJ(fieldName, names[index])) {
          this.g(index);
          return this.P(index);
        }
      }
      throw new euS(221, "No such field exists for this record type.");
    }
    /// <summary>
    /// Only types 11 (WKS) and 33 (SRV) get typed encoding. Index 0 is written as a string; other
    /// indexes are unboxed as byte for WKS and as int for SRV, so the list must hold those exact
    /// boxed types. These results go into a fresh buffer and are not cached, while all other types
    /// cache ToString() of the value in output.
    /// </summary>
    public byte[] i(int index) {
      if (output.m() == 0) {
        euL buffer = new euL();
        switch (dataType) {
          case 11: if (index == 0) buffer.i((string)values[ index]); else buffer.F((byte)values[ index]); return buffer.Y();
          case 33: if (index == 0) buffer.i((string)values[ index]); else buffer.w((int)values[ index]); return buffer.Y();
          default: output.i(values[ index].ToString()); break;
        }
      }
      return output.Y();
    }
    /// <summary>
    /// Writes one 16-bit group from two bytes as hex digits with leading zero nibbles dropped,
    /// using the 16-entry digit table indexed by nibble. For bytes 0x0D,0xB8 the first nibble is
    /// skipped, so three digits are written; for 0x00,0x00 only the last nibble is written, as a
    /// single digit.
    /// </summary>
    private void AppendHexWord(euL target, byte[] data, int pos) {
      byte[] hexDigits = new byte[] {48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 97, 98, 99, 100, 101, 102};
      if ((data[pos] & 240) != 0) target.w (hexDigits[(data[pos] >> 4) & 15]);
      if ((data[pos] & 240) != 0 || (data[pos] & 15) != 0) target.w (hexDigits[data[pos] & 15]);
      if ((data[pos] & 255) != 0 || (data[pos + 1] & 240) != 0) target.w (hexDigits[(data[pos + 1] >> 4) & 15]);
      target.w (hexDigits[data[pos + 1] & 15]);
    }
    /// <summary>
    /// Chooses a source in order: the values list, then the text value, then the wire buffer. In
    /// the last two cases the output cache is filled only when empty, so repeated calls for the
    /// same field return the stored bytes.
    /// </summary>
    public byte[] P (int index) {
      if (values.Count > 0) {
        return i (index);
      }
      else if (recordData == null) {
        if (output.m() == 0) {
          string [] parts = euT.Cm (textValue, " ");
          // A negative index, such as the initial fieldIndex of -1, takes the last space-separated
          // part instead of throwing.
          string part = (index >= 0) ? parts[index] : parts[parts.Length - 1];
          output.l (euT.CV (part, new char [] { '.' }));
        }
        return output.Y();
      }
      else {
        if (output.m() == 0) {
          // Fields are read in order from the record start. Every field before the requested index
          // is parsed only to move pos past it.
          int pos = dataOffset;
          switch (dataType) {
            // A record: the four address bytes are written as unsigned decimals with a separator
            // byte between them.
            case 1: output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())); break;
            case 2:
            case 3:
            case 4:
            case 5:
            case 7:
            case 8:
            case 9:
            case 12:
            case 19:
            case 20:
            // All of these types hold a single domain name, which ReadName decodes with pointer
            // following.
            case 39: pos = ReadName(recordData, pos, output); break;
            // AAAA: finds the longest run of all-zero 16-bit groups among the 8 groups so that it
            // can be collapsed.
            case 28: byte[] colon = euT.JL (":");
              byte[] doubleColon = euT.JL ("::");
              int start = pos;
              int bestStart = -1;
              int bestLength = 0;
              int runStart = -1;
              int runLength = 0;
              int group = 0;
              for (; group < 8; group++) {
                if (recordData[start + group * 2] == 0 && recordData[start + group * 2 + 1] == 0) {
                  if (runStart == -1) {
                    runStart = group;
                    runLength = 1;
                  } else runLength++;
                } else {
                  if (!(runStart == -1)) {
                    // The comparison is strict, so when two runs tie, the first one is kept.
                    if (bestStart == -1 || runLength > bestLength) {
                      bestStart = runStart;
                      bestLength = runLength;
                    }
                    runStart = -1;
                  }
                }
              }
              // Closes a run that reaches group 7, because the loop only records a run when a
              // non-zero group follows it.
              if (!(runStart == -1)) {
                if (bestStart == -1 || runLength > bestLength) {
                  bestStart = runStart;
                  bestLength = runLength;
                }
              }
              // A single zero group is not collapsed and prints as a lone digit.
              if (bestStart != -1 && bestLength < 2) bestStart = -1;
              // Runs of 6 zero groups from the start, or 5 followed by an all-ones group, select
              // the form that prints the last four bytes as dotted decimal.
              if (bestStart == 0 && (bestLength == 6 || (bestLength == 5 && recordData[start + 10] == 255 && recordData[start + 10 + 1] == 255))) {
                output.V (doubleColon);
                if (bestLength == 5) output.V (euT.JL(""));
                output.u (euT.JL(((int)(recordData[start + 12] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[start + 12 + 1] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[start + 12 + 2] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[start + 12 + 3] & 255)).ToString()));
              }
              else {
                // Trace for groups 2001,0db8,0,0,0,0,0,1: bestStart=2 and bestLength=5. Groups 0
                // and 1 print with one separator between them. At group 2 a colon is written and
                // group jumps to 7, which adds its own separator, giving a double colon before the
                // final 1. A run that ends at group 8 writes the trailing second colon and stops.
                group = 0;
                for (; group < 8; group++) {
                  if (group == bestStart) {
                    output.u (colon);
                    group += bestLength;
                    if (group == 8) {
                      output.u (colon);
                      break;
                    }
                  }
                  if (group != 0) output.u (colon);
                  this.AppendHexWord (output, recordData, start + group * 2);
                }
              }
              break;
            // SOA: two domain names, then five 4-byte numbers. Parsing stops once the requested
            // index has been formatted; output.g() before each later field leaves only that
            // field's text in output.
            case 6:
              pos = ReadName(recordData, pos, output);
              if (index == 0) {
                break;
              }
              pos = ReadName(recordData, pos, output);
              if (index == 1) {
                break;
              }
              // Each numeric SOA field is read as 4 bytes through euT.i, and pos moves by 4 so the
              // next read lines up.
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 4).ToString())); pos += 4;
              if (index == 2) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 4).ToString())); pos += 4;
              if (index == 3) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 4).ToString())); pos += 4;
              if (index == 4) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 4).ToString())); pos += 4;
              if (index == 5) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 4).ToString())); pos += 4;
              break;
            // TXT: only the first length-prefixed string is formatted, with its length taken from
            // the byte at pos.
            case 16:
              output.g(); output.u (euT.V (recordData, pos + 1, recordData[pos] & 255)); pos += recordData[ pos] + 1;
              break;
            // HINFO: CPU and OS are two consecutive strings, each prefixed by its length byte
            // masked to 0..255.
            case 13:
              output.g(); output.u (euT.V (recordData, pos + 1, recordData[pos] & 255)); pos += (recordData[ pos] & 255) + 1;
              if (index == 0) {
                break;
              }
              output.g(); output.u (euT.V (recordData, pos + 1, recordData[pos] & 255)); pos += (recordData[ pos] & 255) + 1;
              break;
            case 14:
            case 17:
              pos = ReadName(recordData, pos, output);
              if (index == 0) {
                break;
              }
              pos = ReadName(recordData, pos, output);
              break;
            case 15:
            case 18:
            case 21:
              // MX, AFSDB and RT share one layout: a 2-byte number followed by a domain name.
              output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 0) {
                break;
              }
              pos = ReadName(recordData, pos, output);
              break;
            // WKS: a 4-byte address, then a 1-byte protocol, then a port bitmap.
            case 11: output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString())).F((byte)46); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString()));
              if (index == 0) {
                break;
              }
              output.g(); output.u (euT.JL(((int)(recordData[pos++] & 255)).ToString()));
              if (index == 1) {
                break;
              }
              output.g();
              // Each set bit adds its running bit number as a port. The high bit of the first
              // bitmap byte is port 0 and the low bit is port 7, and numbers keep counting across
              // bytes. Ports are separated by a byte 32 once output already holds text.
              byte mask = 128;
              int port = 0;
              for (; pos < recordData.Length; pos++) {
                for (int bit = 0; bit < 8; port++, bit++) {
                  if ((recordData[pos] & (mask >> bit)) != 0) {
                    if (output.m() > 0) output.F((byte)32);
                    output.u (euT.JL(port.ToString()));
                  }
                }
              }
              break;
            case 33:
              // SRV: priority, weight and port are 2-byte numbers, followed by the target name.
              output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 0) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 1) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 2) {
                break;
              }
              pos = ReadName(recordData, pos, output);
              break;
            case 35:
              output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 0) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 1) {
                break;
              }
              // NAPTR: flags, services, regexp and replacement are each read by ReadLabels without
              // following further labels, so each takes only one length-prefixed item.
              pos = ReadLabels(recordData, pos, output, false);
              if (index == 2) {
                break;
              }
              pos = ReadLabels(recordData, pos, output, false);
              if (index == 3) {
                break;
              }
              pos = ReadLabels(recordData, pos, output, false);
              if (index == 4) {
                break;
              }
              pos = ReadLabels(recordData, pos, output, false);
              break;
            case 37:
              output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 0) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 2).ToString())); pos += 2;
              if (index == 1) {
                break;
              }
              output.g(); output.u (euT.JL(euT.i (recordData, pos, 1).ToString())); pos++;
              if (index == 2) {
                break;
              }
              // The certificate runs from pos to the record end. Its end is pos plus dataLength
              // minus the 5 bytes used by type (2), key tag (2) and algorithm (1).
              output.g(); output.V (recordData, pos, pos + dataLength - 5);
              break;
            case 38:
              int prefixLength = euT.i (recordData, pos, 1);
              output.g(); output.u (euT.JL(prefixLength.ToString()));
              if (index == 0) {
                break;
              }
              pos++;
              // The suffix length is the prefix length's complement in whole bytes, rounded up: a
              // prefix of 64 gives (64+7)/8 = 8 bytes, and a prefix of 0 gives 135/8 = 16 bytes.
              int suffixLength = (128 - prefixLength + 7) / 8;
              output.g(); output.u (euT.JL(euT.Sk (recordData, pos, suffixLength)));
              if (index == 1) {
                break;
              }
              // The prefix name comes right after the suffix bytes.
              ReadName(recordData, pos + suffixLength, output);
              break;
            // A record held as wire data whose type has no parser here cannot be formatted, so the
            // read throws 223.
            default: string message = "Unknown record type (can't parse fields).";
              throw new euS(223, message);
          }
        }
        return output.Y();
      }
    }
    /// <summary>
    /// Formats the currently selected field as a string. The CERT certificate field (type 37, index
    /// 3) goes through euT.P(8, ...) before the conversion.
    /// </summary>
    public string WW() {
      byte[] value = this.P (fieldIndex);
      if (dataType == 37 && fieldIndex == 3) {
        return euT.Jk (euT.P (8, value));
      }
      else return euT.Jk (value);
    }
    /// <summary>
    /// Calls target.g() on the buffer, then decodes one full name, following labels and pointers.
    /// It returns the offset just after the name in the record, which is where the next field
    /// starts.
    /// </summary>
    private static int ReadName(byte[] data, int offset, euL target) {
      target.g();
      return AppendName(data, offset, target, true);
    }
    private static int ReadLabels(byte[] data, int offset, euL target, Boolean followLabels) {
      target.g();
      return AppendName(data, offset, target, followLabels);
    }
    private static int AppendName(byte[] data, int offset, euL target, Boolean followLabels) {
      return AppendName(data, offset, target, followLabels, offset);
    }
    /// <summary>
    /// Decodes a name at offset. The return value is the position after its inline part: past the
    /// zero byte, past a 2-byte pointer, or data.Length when offset is out of range.
    /// </summary>
    private static int AppendName(byte[] data, int offset, euL target, Boolean followLabels, int pointerLimit) {
      if ((offset >= data.Length || offset < 0)) {
        return data.Length;
      }
      else if (data[offset] == 0) {
        return offset + 1;
      }
      else if ((data[offset] & 192) != 0) {
        // The low 6 bits of the first byte and the whole next byte form an absolute offset: bytes
        // 0xC0,0x0C give 12.
        int pointer = 256 * ((int)data[offset] & 63) + data[offset + 1];
        // A pointer is followed only if it points before the current limit, and the limit then
        // becomes that pointer. Every jump therefore moves strictly backward, which bounds the
        // recursion even for looping pointers.
        if (pointer < pointerLimit) {
          AppendName(data, pointer, target, followLabels, pointer);
        }
        return offset + 2;
      }
      else if (data[offset] == 0) {
        return offset + 1;
      }
      else {
        // Labels are joined with a separator byte 46, written only when target already holds text.
        // A name started after a cleared buffer therefore gets no leading separator.
        if (target.m() > 0) {
          target.F((byte)46);
        }
        target.V (data, offset + 1, offset + 1 + data[offset]);
        // With followLabels false only one length-prefixed label is copied, which is how NAPTR
        // reads its single strings.
        if (!followLabels) {
          return offset + 1 + data[offset];
        }
        else return AppendName(data, offset + 1 + data[offset], target, followLabels, pointerLimit);
      }
    }

    /// <summary>
    /// The copy shares the record buffer but gets its own output cache and a shallow copy of the
    /// values list, so formatting a field on one object does not change the other's cached text.
    /// </summary>
    public override System.Object Clone() {
      MBH copy = (MBH)this.MemberwiseClone();
      copy.output = new euL();
      copy.values = (ArrayList)values.Clone();
      return copy;
    }
  }
  /// <summary>
  /// Mail attachment part based on MyQ. It can be given a file name, a display name, a stream or an
  /// option, and is always marked with the "attachment" disposition.
  /// </summary>
  internal sealed class MBB : MyQ {
    public MBB() : this ("", "", null, "") {}
    public MBB(string fileName) : this (fileName, "", null, "") {}
    public MBB(string name, string fileName) : this (fileName, name, null, "") {}
    public MBB(string name, eax stream) : this ("", name, stream, "") {}
    public MBB(string name, eax stream, string option) : this ("", name, stream, option) {}
    
    /// <summary>
    /// Setters run in a fixed order: option, then file name, then name, then stream. Wf checks
    /// whether a stream is already set, and WK overwrites the file value with Y(). The two-string
    /// constructor swaps its arguments into this order.
    /// </summary>
    public MBB(string fileName, string name, eax stream, string option) {
      if (option.Length > 0) {
        R(option);
      }
      if (fileName.Length > 0) {
        this.WI (fileName);
      }
      if (name.Length > 0) {
        Wf (name);
      }
      if (stream != null) {
        WK (stream);
      }
      i("attachment");
    }
    public override string WM() {
      return H;
    }
    public byte[] WN() {
      return CV();
    }
    public eax Wy() {
      return Cu();
    }
    /// <summary>
    /// When a stream is already attached, the name is also stored through the base WI, because a
    /// stream part has no file name of its own.
    /// </summary>
    public override void Wf(string name) {
      base.Wf(name);
      if (Wy() != null) {
        base.WI(name);
      }
    }
    public override void WI(string fileName) {
      k (fileName);
    }
    /// <summary>
    /// A non-null stream first stores Y() through the base WI, then eT attaches the stream.
    /// </summary>
    public void WK(eax stream) {
      if (stream != null) {
        base.WI (this.Y());
      }
      this.eT (stream);
    }
    public void WL(byte[] data) {
      en(data);
    }
    public void V(byte[] data, int offset, int length) {
      this.e (data, offset, length);
    }
    
    public override System.Object Clone() {
      return this.MemberwiseClone();
    }
  }
  /// <summary>
  /// Mail sender built on MxM that attaches MBB parts to a MyV message. BuildMessage must run once
  /// before a send; the prepared flag locks the message body and attachments until DoAction's
  /// finally clears it.
  /// </summary>
  internal sealed class MBN : MxM {
    private Mca owner;
    private MyV mime;
    private int action = 0;
    private string extraHeaders = "";
    private bool prepared = false;
    private eaV tempFile = null;
    private eaa attachments = new eaa();
    private int textEncoding = 1;
    private bool overrideFilenames = false;
    
    public MBN(object component, object syncRoot) : base (component, syncRoot) {
      if (component is Mca) {
        owner = (Mca) component;
      }
      Reset();
    }
    /// <summary>
    /// Restores defaults and creates a new MyV whose first part is a plain MyQ. WK and WQ later
    /// address that part as index 0 for the message text. Errors from adding it are ignored.
    /// </summary>
    private void Reset() {
      Wp (60);
      action = 0;
      extraHeaders = "";
      this.prepared = false;
      tempFile = null;
      attachments = new eaa();
      textEncoding = 1;
      overrideFilenames = false;
      mime = new MyV (null, xtx);
      mime.i (1000);
      try {
        mime.Fr().Add (new MyQ ());
      }
      catch (euS) {
      }
    }
    public override void TC() {
      Reset();
    }
    public override void WE (bool disposing) {
      if (mime != null) {
        mime.Dispose();
      }
      base.WE (disposing);
    }
    /// <summary>
    /// Handles four named settings. When setting.h() is true the current value is returned as text;
    /// otherwise the value is stored and "" is returned. The two attachment settings take a list
    /// index from setting.b(), so that index must exist in attachments. Any other name goes to the
    /// base class.
    /// </summary>
    protected internal override string WB (euk setting) {
      if (setting.P ("MessageTextEncoding")) {
        if (setting.h()) {
          return textEncoding.ToString() ?? "";
        }
        textEncoding = setting.P();
      }
      else if (setting.P ("OverrideFilename")) {
        if (setting.h()) {
          return this.g().ToString() ?? "";
        }
        this.g (setting.J());
      }
      else if (setting.P ("AttachmentType")) {
        int typeIndex = setting.b();
        if (setting.h()) {
          return ((MBB) attachments[ typeIndex]).m();
        }
        ((MyQ) (MBB) attachments[ typeIndex]).WL (setting.R());
      }
      else if (setting.P ("AttachmentEncoding")) {
        int encodingIndex = setting.b();
        if (setting.h()) {
          return ((MBB) attachments[ encodingIndex]).P().ToString() ?? "";
        }
        ((MBB) attachments[ encodingIndex]).o (setting.P());
      }
      else {
        return base.WB (setting);
      }
      return "";
    }
    public void h(string fileName) {
      if (this.prepared) {
        throw new euS(166, "Busy performing current action.");
      }
      i (new MBB (fileName, "", null, ""));
    }
    public override void WN() {
      DoAction(1);
    }
    public override void TB() {
      DoAction(0);
    }
    public override bool Wy() {
      return action == 0;
    }
    public override int WB() {
      return action;
    }
    protected internal override void Wp() {
      if (attachments != null) attachments.Clear();
      base.Wp();
    }
    protected internal bool X() {
      return true;
    }
    protected internal void h() {
      if (!this.prepared) BuildMessage (this.X());
    }
    
    /// <summary>
    /// Appends every queued attachment after the text part. A message with attachments becomes a
    /// MIME body with extra headers; without attachments the plain text from WQ is used and
    /// extraHeaders is cleared.
    /// </summary>
    private void BuildMessage(bool useTempFile) {
      if (this.prepared) {
        throw new euS(166, "Busy performing current action.");
      }
      mime.Ls (1);
      eaa parts = mime.Fr();
      for (int index = 0; index < R(); index++) {
        MBB attachment = (MBB) attachments[index];
        // With OverrideFilename on, each attachment's Y() value is passed to its w setter before
        // it is added.
        if (overrideFilenames) {
          attachment.w (attachment.Y());
        }
        parts.Add (attachment);
      }
      if (R() > 0) {
        // X() always returns true, so sends through h take this branch: the MIME body goes to a
        // temporary file that is passed to X, and only the preamble text is set as the body.
        if (useTempFile) {
          tempFile = eaV.OL ("ipw", "tmp");
          mime.LW (euT.JL (tempFile.CJ()));
          mime.Lj (3);
          extraHeaders = mime.FM();
          base.WK ("\r\nThis is a message encoded in MIME format.\r\n\r\n");
          X (tempFile.CJ());
        }
        else {
          mime.e();
          extraHeaders = mime.FM();
          base.WK ("\r\nThis is a message encoded in MIME format.\r\n\r\n" + euT.JX (mime.FO(), xts.i()));
        }
      }
      else {
        extraHeaders = "";
        base.WK (this.WQ());
        X ("");
      }
      this.prepared = true;
    }
    /// <summary>
    /// Request 0 calls Tp. Request 1 runs a send: the check-and-set of action under the xtx lock
    /// lets only one send run at a time, and a second caller gets error 166.
    /// </summary>
    private void DoAction(int requested) {
      if (requested == 0) {
        Tp();
      }
      else if (requested == 1) {
        lock (xtx) {
          if (action != 0) {
            throw new euS(166, "Busy performing current action.");
          }
          this.Ty();
          action = requested;
        }
        try {
          h();
          Lf (3);
        }
        finally {
          // Cleanup runs even when the send fails: prepared is cleared so the message can be
          // edited again, the temp file is deleted, and action returns to 0 so the next send can
          // start.
          this.prepared = false;
          if (tempFile != null) {
            try {
              tempFile.m();
            }
            catch (Exception) {
              // A failed delete is reported through ra with code 304 and the file name, instead of
              // being thrown, so the send's own result is kept.
              this.ra (new euS(304, "Could not delete temporary file \"" + tempFile.w() + "\"."));
            }
            tempFile = null;
          }
          lock (xtx) {
            action = 0;
          }
        }
      }
    }
    /// <summary>
    /// Base headers plus the MIME headers saved by BuildMessage. The extra headers are empty when
    /// there are no attachments.
    /// </summary>
    public override string WE() {
      return base.WE() + extraHeaders;
    }

    public eaa m() {
      return attachments;
    }
    public int R() {
      return attachments.Count;
    }
    public bool g() {
      return overrideFilenames;
    }
    public void g(bool value) {
      overrideFilenames = value;
    }
    public void i(MBB attachment) {
      attachments.Add (attachment);
    }
    public override string WQ() {
      try {
        return euT.JX (mime.LK(0).Cm(), xts.i());
      }
      catch (euS) {
        return "";
      }
    }
    /// <summary>
    /// Sets part 0 as the text/plain body. It is rejected while a prepared send is in progress.
    /// </summary>
    public override void WK(string text) {
      if (this.prepared) {
        throw new euS(166, "Busy performing current action.");
      }
      string jisCharset = "ISO-2022-JP";
      // For the ISO-2022-JP charset part 0 gets encoding 0 instead of the MessageTextEncoding
      // value. Other non-empty charsets are only written into the charset parameter.
      if (euT.JJ (jisCharset, xts.i())) {
        mime.F (0, 0);
        mime.V (0, "charset=\"" + xts.i() + "\"");
      }
      else {
        if (xts.i().Length > 0) {
          mime.V (0, "charset=\"" + xts.i() + "\"");
        }
        mime.F (0, textEncoding);
      }
      mime.e (0, "text/plain");
      mime.k (0, text == null ? euP.xtg : xts.i (text));
    }
    /// <summary>
    /// These overrides forward events only when the component passed in was an Mca; otherwise they
    /// do nothing.
    /// </summary>
    public override void NN(string connectionEvent, int statusCode, string description, string detail) {
      if (owner != null) owner.FireConnectionStatus (connectionEvent, statusCode, description);
    }
    public override void QT(int direction, string message) {
      if (owner != null) owner.FirePITrail (direction, message);
    }
    public override void WT(int direction) {
      if (owner != null) owner.FireStartTransfer (direction);
    }
    public override void BT(int direction, long bytesTransferred, byte[] text) {
      l = text;
      if (owner != null) owner.FireTransfer (direction, bytesTransferred, vnm[direction].X(bytesTransferred), text);
    }
    public override void WW(int direction) {
      if (owner != null) owner.FireEndTransfer (direction);
    }
    public override void FireError (int code, string description) {
      if (owner != null) owner.FireError (code, description);
    }
  }
  /// <summary>
  /// Multipart form-data part based on MyQ. Its content can come from a file, a caller's stream or
  /// an in-memory byte array.
  /// </summary>
  internal sealed class MBo : MyQ {
    internal static int[] G;
    public MBo() : this ("", "", null, null) {}
    public MBo(string name, string fileName) : this (name, fileName, null, null) {}
    public MBo(string name, eax stream) : this (name, "", stream, null) {}
    public MBo(string name, byte[] data) : this (name, "", null, data) {}
    
    private eaI dataStream = null;
    private string customValue = "";
    
    public MBo(string name, string fileName, eax stream, byte[] data) {
      if (fileName.Length > 0) {
        this.WI (fileName);
      }
      if (name.Length > 0) {
        Wf (name);
      }
      // A non-empty byte array takes precedence, so a stream passed with data is ignored.
      if (data != null && data.Length != 0) {
        this.e (data);
      }
      else if (stream != null) {
        k (stream);
      }
      i("form-data");
    }
    
    protected internal override string WD() {
      return "";
    }
    public override string WM() {
      return H;
    }
    public eax s() {
      // Returns null while in-memory data is attached, so only a stream supplied by the caller is
      // exposed.
      return (dataStream != null) ? null : Cu();
    }
    public override void WI(string fileName) {
      k (fileName);
      eaV file = new eaV (fileName);
      base.WI (file.w());
      i ("form-data");
    }
    public void k(eax stream) {
      this.eT (stream);
    }
    public void e(byte[] data) {
      this.g (data, 0, (data != null) ? data.Length : 0);
    }
    /// <summary>
    /// Releases any earlier in-memory stream before attaching new data. A null array or a length of
    /// 0 leaves the part with no data stream.
    /// </summary>
    public void g(byte[] data, int offset, int length) {
      ReleaseData();
      if (data != null && length > 0) {
        dataStream = new eaI (data, offset, length);
        this.eT (dataStream);
      }
    }
    private void ReleaseData() {
      if (dataStream != null) {
        try {
          dataStream.WL();
        }
        catch (Exception) {
        }
        dataStream = null;
      }
    }
    public string l() {
      return customValue;
    }
    public void V(string value) {
      if (value == null) {
        customValue = "";
      }
      else customValue = value;
    }

    public override System.Object Clone() {
      return this.MemberwiseClone();
    }
  }
  /// <summary>
  /// Firewall connection settings. The setters for authorization, host, password, port, type, user
  /// and autodetect throw 211 while c(true) has marked the connection active.
  /// </summary>
  internal sealed class MBr : euQ {
    private bool connected = false;
    private string authorization = "";
    private string host = "";
    private string password = "";
    private int port = 0;
    private int firewallType = 0;
    private string user = "";
    private bool autoDetect = false;
    private string extraSettingA = "";
    private string extraSettingB = "";
    private bool enabled = true;
    private bool optionFlag = false;
    public MBr() {}
    public string g() {
      return authorization;
    }
    public string X() {
      return host;
    }
    public string Y() {
      return password;
    }
    public int m() {
      return port;
    }
    public int V() {
      return firewallType;
    }
    public string s() {
      return this.user;
    }
    public bool t() {
      return connected;
    }
    public bool o() {
      return autoDetect;
    }
    public bool A() {
      return optionFlag;
    }
    public string z() {
      return extraSettingA;
    }
    public string gf() {
      return extraSettingB;
    }

    public void k(string value) {
      // Each guarded setter stores null as "" so the string fields stay non-null, which Equals and
      // GetHashCode depend on.
      if (connected) {
        throw new euS(211, "Cannot change Firewall Authorization while connected.");
      }
      authorization = (value != null) ? value : "";
    }
    public void e(string value) {
      if (connected) {
        throw new euS(211, "Cannot change Firewall Host while connected.");
      }
      host = (value != null) ? value : "";
    }
    public void V(string value) {
      if (connected) {
        throw new euS(211, "Cannot change Firewall Password while connected.");
      }
      password = (value != null) ? value : "";
      UpdateAuthorization();
    }
    public void q(int value) {
      if (connected) {
        throw new euS(211, "Cannot change Firewall Port while connected.");
      }
      port = value;
    }
    public void w(int value) {
      if (connected) {
        throw new euS(211, "Cannot change Firewall Type while connected.");
      }
      firewallType = value;
      // Picks a default port only if none has been set: type 1 gets 80, and any other non-zero
      // type gets 1080. An explicit port set earlier is kept.
      if (this.port == 0 && value != 0) {
        this.port = ((value == 1) ? 80 : 1080);
      }
    }
    public void i(string value) {
      if (connected) {
        throw new euS(211, "Cannot change Firewall User while connected.");
      }
      this.user = (value != null) ? value : "";
      UpdateAuthorization();
    }
    public void X(bool value) {
      if (connected) {
        throw new euS(211, "Cannot change Firewall AutoDetect while connected.");
      }
      autoDetect = value;
    }
    public void A(bool value) {
      optionFlag = value;
    }
    public void g(string value) {
      extraSettingA = value;
    }
    public void u(string value) {
      extraSettingB = value;
    }
    /// <summary>
    /// Builds the authorization value from "user:password" through MyN. Setting the user or
    /// password replaces any value stored directly with k. When both are empty the authorization is
    /// cleared.
    /// </summary>
    private void UpdateAuthorization() {
      if (this.user.Length == 0 && password.Length == 0) {
        authorization = "";
      }
      else {
        MyN encoder = new MyN (null, new object());
        encoder.i (1);
        encoder.A (65535);
        encoder.R (euT.JL (this.user + ":" + password));
        try {
          // Errors raised by nm(2) are ignored, and whatever J() returns is still used.
          encoder.nm (2);
        }
        catch (euS) {
        }
        authorization = euT.JG (encoder.J());
      }
    }
    public bool gI() {
      return enabled;
    }
    public void t(bool value) {
      enabled = value;
    }
    public void c(bool value) {
      connected = value;
    }
    /// <summary>
    /// Compares ten settings fields but not connected or optionFlag. GetHashCode XORs the same ten
    /// fields, so objects that are equal have equal hashes.
    /// </summary>
    public override bool Equals(System.Object other) {
      if (this == other) return true;
      else if (!(other is MBr)) return false;
      else {
        MBr settings = (MBr) other;
        return (authorization.Equals (settings.authorization) && host.Equals (settings.host) && password.Equals (settings.password) && this.user.Equals (settings.user) && extraSettingA.Equals (settings.extraSettingA) && extraSettingB.Equals (settings.extraSettingB) && autoDetect == settings.autoDetect && port == settings.port && firewallType == settings.firewallType && enabled == settings.enabled);
      }
    }
    public override int GetHashCode() {
      return authorization.GetHashCode() ^ host.GetHashCode() ^ password.GetHashCode() ^ this.user.GetHashCode() ^ extraSettingA.GetHashCode() ^ extraSettingB.GetHashCode() ^ autoDetect.GetHashCode() ^ port.GetHashCode() ^ firewallType.GetHashCode() ^ enabled.GetHashCode();
    }
  }
  /// <summary>
  /// Name/value form-data field based on MyQ. It holds the value as a string rather than as
  /// attached content.
  /// </summary>
  internal sealed class MBy : MyQ {
    
    private string value;
    public MBy() : this ("", "") {}
    private bool typeFlag = false;
    
    public MBy(string name, string fieldValue) {
      Wf (name);
      F (fieldValue);
      i("form-data");
    }
    protected internal override string WD() {
      return "";
    }
    public string WC() {
      return value;
    }
    public void F(string fieldValue) {
      value = fieldValue;
    }
    
    /// <summary>
    /// Stores euT.JD of the new content type in typeFlag, then clears the U collection after the
    /// base setter runs.
    /// </summary>
    public override void WL (string contentType) {
      typeFlag = euT.JD(contentType);
      base.WL (contentType);
      U.Clear();
    }
    /// <summary>
    /// Sets the content type through the base setter only, leaving typeFlag and the U collection
    /// unchanged.
    /// </summary>
    public void u(string contentType) {
      base.WL (contentType);
    }
    
    public bool WT() {
      return typeFlag;
    }
    
    public override System.Object Clone() {
      return this.MemberwiseClone();
    }
  }
}
