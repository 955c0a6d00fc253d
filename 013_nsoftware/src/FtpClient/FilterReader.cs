/*
 * Turns parenthesised filter text into encoder trees, holds attribute values that can switch
 * between raw bytes and a session-encoded text form for names ending in GUID or Sid, runs a TCP
 * listener over an optional port range, and carries several small value records.
 * FilterReader.GetFilter parses once: a leading '&', '|' or '!' makes it split the same byte array
 * into child readers through NextSubFilter and encode each child, while any other start goes
 * through ParseItem, which tracks a tag state across the value bytes. AttributeValue routes reads
 * through ToDisplayValue and writes through FromDisplayValue, both depending on an optional
 * session. SocketServer.SetActive creates, configures and binds the socket, then starts ListenLoop
 * on its own thread and waits for it to set listening; StopAndWait closes the socket and waits for
 * that thread to clear ListenerThread, with most shared state changed under the mpn lock.
 */
using HexDecoder = FtpClient.AuthSession;
using ArrayCopier = FtpClient.ByteArrayHelper;
using StringUtil = FtpClient.ByteArrayHelper;
using FilterEncoder = FtpClient.BerCodec;
using ConfigContext = FtpClient.SettingAccessor;
using System;
namespace FtpClient{
/// <summary>
/// Reads one parenthesised filter starting at an offset in a byte array; child readers made for
/// '&amp;', '|' and '!' reuse the same array with their own start offsets, and the result is built
/// once and cached in encoded.
/// </summary>
internal sealed class FilterReader {
  /// <summary>
  /// pos is the read cursor; NextSubFilter advances it past each child so the parent's next call
  /// finds the following sibling or its own closing ')'.
  /// </summary>
  private byte[] data; private int pos;
  private FilterEncoder encoded = null;
  internal FilterReader(byte[] data, int start) {
    this.data = data;
    pos = start;
  }
  /// <summary>
  /// Skips ASCII whitespace (space and bytes 9 through 13), then returns a reader for the balanced
  /// group starting at '(' and leaves pos just after its matching ')'; any other byte, such as the
  /// parent's closing ')', yields null and ends the caller's loop.
  /// </summary>
  private FilterReader NextSubFilter() {
    while (data[pos] == ' ' || ((data[pos] >= '\u0009' && data[pos] <= '\u000d'))) {
      pos++;
    }
    int depth = 0;
    int start = pos;
    if (!(data[pos] == '(')) {
      return null;
    }
    while (pos < data.Length) {
      byte b = data[pos++];
      // A backslash skips the next byte so an escaped parenthesis inside a value doesn't change
      // depth. Example: from '(a=1)(b=2))' depth reaches 1 at index 0 and drops to 0 at index 4,
      // so a reader at 0 is returned with pos left at 5.
      switch (b) {
        case (byte) '\\':
          pos++;
          break;
        case (byte) '(':
          depth++;
          break;
        case (byte) ')':
          depth--;
          break;
      }
      if (depth == 0) {
        return new FilterReader(data, start);
      }
    }
    // Running out of data while depth is still above zero means the group never closed.
    throw new ProtocolException(335, "Error in filter.");
  }

  /// <summary>
  /// Splits the text before ':=' into a type and an optional rule, then writes rule, type, value
  /// and the dn flag with tags 129, 130, 131 and 132 and passes 169 last. With ':dn' present the
  /// type call covers 0 up to its index and the rule call starts at index+4, stepping over ':dn'
  /// and one more character; for 'cn:dn:r' the index is 2, so the rule starts at 6, and 'cn:dn'
  /// (length 5) fails the length test and keeps an empty rule.
  /// </summary>
  private void EncodeExtensibleMatch(FilterEncoder encoder, string attribute, string value) {
    int index = attribute.IndexOf(":dn", StringComparison.Ordinal);
    string rule = "";
    string type = "";
    bool dnAttributes = index >= 0;
    if (dnAttributes) {
      type = StringUtil.Dx(attribute, 0, index);
      rule = attribute.Length > index+4 ? StringUtil.SJ(attribute, index+4) : "";
    } else {
      // Without ':dn', the first ':' divides the type from the rule; with no ':' at all the whole
      // text is the type and the rule stays empty.
      index = attribute.IndexOf(":", StringComparison.Ordinal);
      if (index > -1) {
        type = StringUtil.Dx(attribute, 0, index);
        rule = StringUtil.SJ(attribute, index+1);
      } else {
        type = attribute;
      }
    }
    // Rule and type are written only when non-empty, whereas the value and the dn flag are always
    // written.
    if (rule.Length > 0) {
      encoder.d(StringUtil.PN(rule), 129);
    }
    if (type.Length > 0) {
      encoder.d(StringUtil.PN(type), 130);
    }
    encoder.d(StringUtil.PN(value), 131);
    encoder.o(dnAttributes, 132);
    encoder.d(169);
  }

  /// <summary>
  /// Leaves pos on the first '=' at or after pos; there is no end check, so a missing '=' ends in
  /// an index exception that the callers' catch blocks turn into error 335.
  /// </summary>
  private void SkipToEquals() {
    while (!(data[pos] == '=')) {
      pos++;
    }
  }

  /// <summary>
  /// Parses a single comparison such as 'cn=abc', 'cn&gt;=5', 'cn=*' or 'cn=a*b*c'; the byte before
  /// '=' picks the tag: '~' gives 168, '&gt;' 165, '&lt;' 166, ':' an extensible item, and anything
  /// else starts at tag 0 to be refined by the value.
  /// </summary>
  private FilterEncoder ParseItem()
    {
    // Opening paren has already been consumed, and will not be added to the
    // guts of the filter created here.
    int start = pos;
    int tag = 0;
    FilterEncoder item = new FilterEncoder();
    FilterEncoder nested = null;
    try {
      SkipToEquals();
      // data[pos-1] is the byte just before '='; the goto default cases enter value parsing with
      // their tag already set.
      switch (data[pos-1]) {
        case (byte) '~':
          tag = 168;
          goto default;
        case (byte) '>':
          tag = 165;
          goto default;
        case (byte) '<':
          tag = 166;
          goto default;
        case (byte) ':':
          // The attribute excludes the ':' before '='; the value runs from after '=' to the end of
          // the whole array and is cut at its first ')' only when that ')' isn't its first
          // character.
          string attribute = StringUtil.Du(data, start, pos-1-start), value = StringUtil.Du(data, pos+1, data.Length-(pos+1));
          if (value.IndexOf(")", StringComparison.Ordinal) > 0) {
            value = StringUtil.Dx(value, 0, value.IndexOf(")", StringComparison.Ordinal));
          }
          this.EncodeExtensibleMatch(item, attribute, value);
          nested = new FilterEncoder();
          // The extensible encoding is wrapped in a fresh encoder before returning, and pos stays
          // on '='; sibling scanning uses the parent reader's own pos.
          nested.Hd(item);
          return nested;
        default:
          // For two-character operators the operator byte is left out of the attribute: for
          // 'cn>=5' starting at 0, pos is 3, end is 2 and attr holds 'cn'.
          int end = (tag == 0 ? pos : pos - 1 );
          byte[] attr = new byte[end - start];
          ArrayCopier.P(data, start, attr, 0, end - start);
          item.HT(attr);
          // Steps past '=' so the loop starts on the value.
          pos++;
          MemoryBuffer buffer = new MemoryBuffer();
          // Reads value bytes until ')', with buffer holding the text since the last '*'. Tag
          // states: 0 nothing read yet, 163 plain text, 135 a leading '*' only, 164 text and stars
          // mixed with nested collecting the pieces.
          while (true) {
            byte c = data[pos++];
            if (c == '*') {
              // A leading '*' gives 135 and a second star in a row gives 164; a star after text
              // opens nested with that text under 128, later stars add non-empty pieces under 129,
              // and a star after a '~', '>' or '<' operator is rejected.
              switch (tag) {
                case 0:
                  tag = 135;
                  break;
                case 135:
                  tag = 164;
                  break;
                case 163:
                  tag = 164;
                  nested = new FilterEncoder();
                  nested.d(buffer.EE(), 128);
                  break;
                case 164:
                  byte[] part = buffer.EE();
                  if (part.Length != 0) {
                    nested.d(part, 129);
                  }
                  break;
                default:
                  throw new ProtocolException(335, "Error in filter.");
              }
              // Each star starts a new buffer so pieces between stars never run together.
              buffer = new MemoryBuffer();
              continue;
            } else if (c == ')') {
              // At ')' the state decides the result. Example 'cn=ab*cd*ef': 'ab' went under 128,
              // 'cd' under 129, and 'ef' goes under 130 here before nested is added to item;
              // 'cn=*' is still 135 and returns a fresh encoder holding only the attribute bytes
              // under that tag.
              switch (tag) {
                case 135:
                  item = new FilterEncoder();
                  item.d(attr, tag);
                  return item;
                case 164:
                  byte[] tail = buffer.EE();
                  if (tail.Length != 0) {
                    nested.d(tail, 130);
                  }
                  nested.PM();
                  item.Hd(nested);
                  break;
                case 163: case 165: case 166: case 168:
                  item.HT(buffer.EE());
                  break;
                case 167: // ok to be nothing
                  break;
              }
              // Every path reaching this line ends item with the tag after its attribute and any
              // value or nested part.
              item.d(tag);
              return item;
            } else {
              switch (tag) {
                case 0:
                  tag = 163;
                  break;
                // Text after a leading star moves 135 to 164 with an empty nested, so 'cn=*ab' has
                // no 128 piece and ends with 'ab' under 130.
                case 135:
                  tag = 164;
                  nested = new FilterEncoder();
                  break;
              }
              // After a backslash, a hex digit as the next byte sends the bytes at pos to
              // HexDecoder.q and skips two characters; any other byte is taken literally, so a
              // backslash before ')' puts ')' into the value instead of ending it. Only the first
              // of the two characters is checked.
              if (c == '\\') {
                if ( ((data[pos] >= '0' && data[pos] <= '9')
                      || (data[pos] >= 'A' && data[pos] <= 'F')
                      || (data[pos] >= 'a' && data[pos] <= 'f')) ) {
                  c = HexDecoder.q(data, pos);
                  pos += 2;
                } else {
                  c = data[pos++];
                }
              }
              buffer.IQ(c);
              continue;
            }
          }
      }
    } catch (Exception ex) {
      // Any failure, including the 335 thrown above or an index past the end of data, is rethrown
      // as error 335 with ProtocolException.S(ex) appended.
      string message = "Error in filter: " + ProtocolException.S(ex);
      throw new ProtocolException(335, message);
    }
    }
    /// <summary>
    /// Requires '(' at pos; for '&amp;', '|' and '!' it gathers each following balanced child
    /// through NextSubFilter, appends each child's encoding and then passes the operator tag 160,
    /// 161 or 162, while any other first character is a single item. Example: '(&amp;(a=1)(b=2))'
    /// yields two children followed by 160.
    /// </summary>
    private void Parse() {
    try {
      if (!(data[pos++] == '(')) {
        throw new ProtocolException(335, "Error in filter.");
      }
      encoded = new FilterEncoder();
      int op;
      switch (data[pos]) {
        case (byte) '&':
          op = 160;
          break;
        case (byte) '|':
          op = 161;
          break;
        case (byte) '!':
          op = 162;
          break;
        default:
          encoded.Hd(ParseItem());
          return;
      }
     pos++;
      FilterReader sub;
      // Each child reader parses itself through GetFilter; the loop ends when NextSubFilter meets
      // a byte other than '(', such as the closing ')'. '!' runs through this same loop.
      while ((sub = NextSubFilter()) != null) {
        encoded.Hd(sub.GetFilter());
      }
      encoded.d(op);
    } catch (Exception ex) {
      string message = "Error in filter: " + ProtocolException.S(ex);
      throw new ProtocolException(335, message);
    }
    }
    /// <summary>
    /// Parses only on the first call and returns the same encoder afterwards.
    /// </summary>
    internal FilterEncoder GetFilter() {
    if (encoded == null) {
      Parse();
    }
    return encoded;
    }
  }
  /// <summary>
  /// Holds an attribute name, raw bytes, a modification operation in 0..2 and an optional session
  /// that controls GUID and SID display conversion.
  /// </summary>
  internal sealed class AttributeValue : AttributeBase {
    private int modOp;
    private string name;
    private byte[] value;
    private LdapSession session;
    public AttributeValue() : this("", "", 0) {}
    public AttributeValue(string name) : this(name, Constants2.g, 0) {}
    public AttributeValue(string name, string value) : this(name, value, 0) {}
    /// <summary>
    /// Only this constructor and those chaining to it keep the original text in stringValue; the
    /// byte-array constructors leave it null.
    /// </summary>
    public AttributeValue(string name, string value, int modOp) : this(name, StringUtil.PO(value), modOp) {
      stringValue = value;
    }
    public AttributeValue(string name, byte[] value, int modOp) : this(null, name, value, modOp) {}
    private string stringValue = null;
    public AttributeValue(LdapSession session, string name, byte[] value, int modOp) {
      this.session = session;
      this.modOp = modOp;
      this.name = name;
      this.value = value;
    }
    public int GetModOp() {
      return modOp;
    }
    public string GetName() {
      return name;
    }
    public byte[] GetRawValue() {
      return value;
    }
    public byte[] GetDecodedValue() {
      return ToDisplayValue(GetRawValue());
    }
    public string GetStringValue() {
      return stringValue;
    }
    /// <summary>
    /// Values outside 0..2 are rejected with error 202 and leave modOp unchanged.
    /// </summary>
    public void SetModOp(int op) {
      if (op < 0 || op > 2) {
        throw new ProtocolException(202, "Invalid ModOp value.");
      } else {
        modOp = op;
      }
    }
    public void SetName(string newName) {
      name = newName;
    }
    /// <summary>
    /// Clears stringValue, so GetStringValue returns null after any byte-level change.
    /// </summary>
    public void SetRawValue(byte[] newValue) {
      value = newValue;
      stringValue = null;
    }
    /// <summary>
    /// Converts display text back to raw form first, so a GUID or SID string given here is stored
    /// in binary form when the session enables it.
    /// </summary>
    public void SetEncodedValue(byte[] newValue) {
      SetRawValue(FromDisplayValue(newValue));
    }

    public void SetValueSlice(byte[] buffer, int offset, int length) {
      SetEncodedValue(StringUtil.u(buffer, offset, length));
    }
    public void SetSchema(LdapSession newSession) {
      session = newSession;
    }
    /// <summary>
    /// Converts only when a session is set, StringUtil.cP(name) is false and the value is
    /// non-empty: when session.GetFriendlyGuid() is true, names ending in 'GUID' (case-sensitive)
    /// go through StringUtil.cc and the session's EncodeString, and when session.GetFriendlySid()
    /// is true, names ending in 'Sid' become a dashed 'S-' string. Any exception keeps the raw
    /// bytes.
    /// </summary>
    private byte[] ToDisplayValue(byte[] raw) {
      byte[] result = raw;
      try {
        if (session != null && !StringUtil.cP(name) && raw != null && raw.Length != 0) {
          if (session.GetFriendlyGuid() && name.EndsWith("GUID",StringComparison.Ordinal)) {
            result = session.EncodeString(StringUtil.cc(raw));
          } else if (session.GetFriendlySid() && name.EndsWith("Sid",StringComparison.Ordinal)) {
            // The 28-byte layout read here is byte 0 and byte 1 as numbers, bytes 2 to 7 skipped,
            // then five 4-byte groups at offsets 8, 12, 16, 20 and 24 each passed to
            // StringUtil.Dy; 2 + 6 + 5 × 4 = 28, and bytes past 28 are ignored. Example: bytes
            // starting 1, 5 give 'S-1-5-' followed by the five group values.
            if (raw.Length >= 28) {
              int offset = 0;
              string sid = "S";
              sid += "-" + raw[offset++].ToString();
              sid += "-" + raw[offset++].ToString();
              offset += 6;
              sid += "-" + StringUtil.Dy(raw,offset,4).ToString();
              offset += 4;
              sid += "-" + StringUtil.Dy(raw,offset,4).ToString();
              offset += 4;
              sid += "-" + StringUtil.Dy(raw,offset,4).ToString();
              offset += 4;
              sid += "-" + StringUtil.Dy(raw,offset,4).ToString();
              offset += 4;
              sid += "-" + StringUtil.Dy(raw,offset,4).ToString();
              result = session.EncodeString(sid);
            }
          }
        }
      } catch (Exception ) {
        // Don't care.
      }
      return result;
    }
    /// <summary>
    /// Reverses ToDisplayValue under the same session and name checks. A SID string needs at least
    /// eight '-' parts with 'S' first; extra parts are ignored.
    /// </summary>
    private byte[] FromDisplayValue(byte[] text) {
      byte[] result = text;
      try {
        if (session != null && !StringUtil.cP(name) && text != null && text.Length != 0) {
          if (session.GetFriendlyGuid() && name.EndsWith("GUID",StringComparison.Ordinal)) {
            result = StringUtil.cX(session.DecodeString(text)); // convert back to binary
          } else if (session.GetFriendlySid() && name.EndsWith("Sid",StringComparison.Ordinal)) {
            string[] parts = StringUtil.e(session.DecodeString(text), "-", true, true);
            if (parts != null && parts.Length >= 8 && parts[0].Equals("S")) {
              int offset = 0;
              // Parts 1 and 2 fill bytes 0 and 1 masked to 8 bits, part 2 is written again at byte
              // 7 with bytes 2 to 6 left zero, and parts 3 to 7 fill four bytes each at offsets 8
              // to 24 through StringUtil.B; 'S-1-5-a-b-c-d-e' gives bytes 1, 5, 0, 0, 0, 0, 0, 5
              // and then the five groups. Once this array exists, a later parse failure is
              // swallowed and the partly filled array is returned instead of the input text.
              result = new byte[28];
              for (int i=1; i < 8; i++) {
                if (i == 1 /* revision */)
                  result[offset++] = (byte) (int.Parse(parts[i]) & 0xff);
                else if (i == 2 /* count */) {
                  result[offset++] = (byte) (int.Parse(parts[i]) & 0xff);
                  offset += 5;  // leave 5 empty bytes after 2
                  result[offset++] = (byte) (int.Parse(parts[i]) & 0xff);
                }
                else {
                  StringUtil.B(long.Parse(parts[i]), result, offset, 4);
                  offset += 4; // 4 = sizeof(DWORD)
                }
              }
            }
          }
        }
      } catch (Exception ) {
        // Don't care.
      }
      return result;
    }
    /// <summary>
    /// MemberwiseClone copies references, so the clone shares the byte array and the session with
    /// the original.
    /// </summary>
    public override object Clone() { return MemberwiseClone();}
    /// <summary>
    /// UTF-8 is reported when the session's protocol version is 3 or higher; otherwise the base
    /// class decides.
    /// </summary>
    public override string GetEncodingName() {
      if (session != null && session.GetProtocolVersion() >= 3)
        return "UTF-8";
      return base.GetEncodingName();
    }
  }
  /// <summary>
  /// Holds one string fixed at construction; the parameterless form starts empty.
  /// </summary>
  internal sealed class TextValue : AttributeBase {
    private string text;
    public TextValue(string text) {
      this.text = text;
    }
    public TextValue() {
      text = "";
    }
    public string GetText() {
      return text;
    }
    public override object Clone() { return MemberwiseClone();}
  }
  /// <summary>
  /// Owns one listening TCP socket and a thread running ListenLoop; subclasses decide through
  /// HasFreeSlot and HandleAccepted whether each accepted socket is kept. listening, serverSocket
  /// and ListenerThread are shared between the caller's thread and the listener thread.
  /// </summary>
  internal abstract class SocketServer : ConnectionBase {
    public System.Threading.Thread ListenerThread = null;
    private System.Net.Sockets.Socket serverSocket = null;
    /// <summary>
    /// True by default: ExclusiveAddressUse is requested and ReuseAddress kept off; false turns
    /// ReuseAddress on.
    /// </summary>
    protected internal bool bindExclusively = true;
    /// <summary>
    /// 0 makes Listen use 50; SetBacklog stores any negative value as 0.
    /// </summary>
    protected internal int backlog = 0;
    protected internal bool listening = false, useDefaultHost = false, fallbackToAny = false;
    private string portRange = "";
    /// <summary>
    /// -1 until a port is picked from portRange or a bind succeeds; FindNextPort continues from
    /// this value.
    /// </summary>
    private int boundPort = -1;
    private bool useBackgroundThread = false;
    internal SocketServer(object host, object component) : base(host, component) {

    }

    internal SocketServer(object component) : this(null, component) {

    }

    protected internal abstract bool HasFreeSlot();
    protected internal abstract bool HandleAccepted(System.Net.Sockets.Socket socket);
    /// <summary>
    /// For each option name matched by option.i, the branch where option.T() holds returns the
    /// current value as text and the other stores option.j(). ShareLocalPort is the inverse view of
    /// the same bindExclusively flag, ServerSocketHandle is read-only and returns empty text
    /// without an open socket, unknown names go to the base class, and stores return empty text.
    /// </summary>
    protected internal override string ReadOption(ConfigContext option) {
      if (option.i("BindExclusively")) {
        if (option.T()) {
          return IsBindExclusive().ToString();
        }
        SetBindExclusively(option.j());
      }
      else if (option.i("ShareLocalPort")) {
        if (option.T()) {
          return IsBindExclusive() ? "false" : "true";
        }
        SetBindExclusively(!option.j());
      }
      else if (option.i("ServerSocketHandle") && option.T()) {
        return (serverSocket != null && serverSocket.Handle != System.IntPtr.Zero) ? serverSocket.Handle.ToString() : "";
      }
      else if (option.i("UseBackgroundThread")) {
        if (option.T()) {
          return useBackgroundThread.ToString();
        }
        useBackgroundThread = option.j();
      }
      else {
        return base.ReadOption(option);
      }
      return "";
    }
    public override void SetLocalPort(int port) {
      // The local port and host can't change while listening because the socket is already bound;
      // the check and the change share the mpn lock with Stop and the listener.
      lock (mpn) {
        if (listening) {
          throw new ProtocolException(106,"Cannot change LocalPort when Listening is true.");
        }
        base.SetLocalPort(port);
      }
    }
    public override void SetLocalHost(string host) {
      lock (mpn) {
        if (listening) {
          throw new ProtocolException(107,"Cannot change LocalHost when Listening is true.");
        }
        lbs = host;
        lbv.El(StringUtil.X(host));
      }
    }
    public override int GetLocalPort() {
      lock (mpn) {
        // While listening the answer comes from the socket through EncodingReaders.K instead of
        // the configured value.
        return listening ? EncodingReaders.K(serverSocket) : base.GetLocalPort();
      }
    }
    public override string GetLocalHost() {
      lock (mpn) {
        // Priority: the socket while listening, then an explicitly set host, then GetDefaultHost
        // only when useDefaultHost is on, otherwise empty text, which SetActive treats as the
        // wildcard address.
        if (listening) {
          return EncodingReaders.d(serverSocket);
        }
        if (lbs != null && lbs.Length > 0) {
          return lbs;
        }
        if (useDefaultHost) {
          return GetDefaultHost();
        }
        return "";
      }
    }
    protected internal virtual string GetDefaultHost()
    {
      return EncodingReaders.e();
    }
    public void SetBacklog(int value)
    {
      backlog = value > 0 ? value : 0;
    }
    public int GetBacklog()
    {
      return backlog;
    }
    public void SetBindExclusively(bool value)
    {
      bindExclusively = value;
    }
    public bool IsBindExclusive()
    {
      return bindExclusively;
    }
    public string GetPortRange() {
      return portRange;
    }
    public void SetPortRange(string range) {
      // Resetting boundPort to -1 makes the next activation start at the first port of the new
      // range; null is stored as empty text, which turns range handling off.
      boundPort = -1;
      portRange = (range == null ? "" : range);
    }
    public int GetBoundPort() {
      return boundPort;
    }
    public void SetBoundPort(int port) {
      boundPort = port;
    }
    public bool IsListening()
    {
      return listening;
    }
    /// <summary>
    /// True restarts the server: a running listener is stopped, the socket is created for the
    /// resolved address, configured, bound (walking portRange on failure) and ListenLoop is
    /// started, returning only after it has set listening; false only stops a running listener.
    /// </summary>
    public virtual void SetActive(bool active)
    {
      if (active) {
        if (listening) {
          Stop();
        }
        nQ();

        // Start creating the server socket.
        if (ci() == 1 || ci() == 0) {
          // When ci() returns 0 or 1, qN() must be non-null or activation fails with error 282
          // before any socket exists.
          if (qN() == null) {
            string message="A valid certificate is required before the server can be activated.";
            throw new ProtocolException(282,message);
          }
          ConnectionBase.N(((ClientBase)this).Y(), qh());
        }
        System.Net.IPAddress address=null;
        string host = GetLocalHost();
        int port = GetLocalPort();
        System.Exception error=null;

        try {
          // Without a host the wildcard address is used, the IPv6 one when cV() holds.
          // IPAddress.TryParse overwrites address and sets it to null when the text isn't a
          // literal address, so the DNS entry must then supply one.
          address = (cV() ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any);
          if (host.Length>0) {
            // convert the host to an IP address
            System.Net.IPHostEntry entry = !System.Net.IPAddress.TryParse(host.Trim(),out address)
              ? System.Net.Dns.GetHostEntry(host) : null;
            // The first DNS address is used unless a later one matches the preferred family; an
            // empty list leaves address null, so socket creation fails and is recorded in error.
            if (entry != null && entry.AddressList.Length != 0) {
              address = entry.AddressList[0];
              for (int i=0; i<entry.AddressList.Length; i++) {
                if (entry.AddressList[i].AddressFamily == (cV() ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
                  address = entry.AddressList[i];
                  break;
                }
              }
            }
          }
          serverSocket = new System.Net.Sockets.Socket(address.AddressFamily,System.Net.Sockets.SocketType.Stream,System.Net.Sockets.ProtocolType.Tcp);
        } catch (Exception ex) {
          serverSocket = null;
          error = ex;
        }
        try {
          // The fallback socket is tried only when the first attempt failed, no host was
          // configured and fallbackToAny is set; LoopbackResolver.T() supplies its address.
          if (serverSocket == null && (host == null || host.Length == 0) && fallbackToAny) {
            address = LoopbackResolver.T();
            serverSocket = new System.Net.Sockets.Socket(address.AddressFamily,System.Net.Sockets.SocketType.Stream,System.Net.Sockets.ProtocolType.Tcp);
          }
        } catch (System.Exception ex) {
          serverSocket = null;
          error = ex;
        }
        if (serverSocket == null) {
          string message = "Could not create server socket";
          if (error != null) {
            message = message + ": " + ProtocolException.S(error);
          } else {
            message = message + ".";
          }
          // Socket errors keep their numeric code from ProtocolException.e; other failures use
          // code 0.
          throw new ProtocolException((error is System.Net.Sockets.SocketException) ? ProtocolException.e(error) : 0, message);
        }

        try {
          try {
            // IPv6Only is cleared only for an IPv6 socket when cT() returns 2, and a failure here
            // is ignored.
            if (((address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)  && (cT() == 2))) {
              serverSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IPv6,System.Net.Sockets.SocketOptionName.IPv6Only,false);
            }
          } catch (Exception )
          { }

          // Type.GetType with throwOnError false returns null when Mono.Runtime isn't found, and
          // ExclusiveAddressUse is set only in that case.
          try {
            // check if we are running Mono
            if (System.Type.GetType("Mono.Runtime", false) == null) {
              serverSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                System.Net.Sockets.SocketOptionName.ExclusiveAddressUse,
                bindExclusively?1:0);
            }
          } catch (System.TypeLoadException)
          { }

          // ReuseAddress is written only when its current state disagrees with bindExclusively:
          // exclusive wants 0, shared wants 1. Example: bindExclusively false with the option
          // reading 0 gives reuseOff true, which differs, so 1 is written.
          bool reuseOff = ((int) serverSocket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,System.Net.Sockets.SocketOptionName.ReuseAddress) != 1);
          if (reuseOff != bindExclusively) {
            serverSocket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,System.Net.Sockets.SocketOptionName.ReuseAddress,bindExclusively ? 0 : 1);
          }
        } catch (Exception ex) {
          serverSocket = null; // just in case
          string message = "Could not configure server socket: " + ProtocolException.S(ex);
          throw new ProtocolException((ex is System.Net.Sockets.SocketException) ? ProtocolException.e(ex) : 0, message);
        }

        // With a range, FindNextPort gets the previous boundPort, so a fresh range (boundPort -1)
        // starts at its first low bound and a later activation continues after the last port used.
        if (portRange != null && portRange.Length>0) {
          boundPort = FindNextPort(portRange,boundPort); // pick the first port of the range
          port = boundPort;
        }

        // firstPort records where the walk began so a full cycle through the range can be
        // detected.
        int firstPort = boundPort;
        while (true) {
          try {
            serverSocket.Bind(new System.Net.IPEndPoint(address,port));
            // A backlog of 0 is replaced by 50.
            serverSocket.Listen((backlog==0 ? 50 : backlog));
            //success!
            boundPort=port;
            break;
          } catch (System.Exception ex) {
            // With a range, the next port is tried after reporting the error through Jv; running
            // out (-1) or coming back to firstPort throws the last bind error, and without a range
            // the first failure throws.
            int code = ProtocolException.e(ex);
            string message = "Could not bind server socket: " + ProtocolException.S(ex);
            // bind or listen failed, try the next port of the range if there is one
            if (portRange != null && portRange.Length != 0) {
              boundPort = FindNextPort(portRange,boundPort); // use next one
              if (boundPort != -1) {
                // if boundPort==firstPort we're back where we started
                if (boundPort == firstPort) {
                  serverSocket = null;
                  throw new ProtocolException(code,message);
                } else {
                  port = boundPort;
                  Jv(code,message);
                  continue;
                }
              } else {
                serverSocket = null;
                throw new ProtocolException(code,message);
              }
            } else {
              // no range
              serverSocket = null;
              throw new ProtocolException(code,message);
            }
          }
        }

        // Start listening thread and return.
        try {
          // IsBackground follows useBackgroundThread; the loop polls through nZ(1) until
          // ListenLoop sets listening.
          ListenerThread = new System.Threading.Thread(new System.Threading.ThreadStart(ListenLoop));
          ListenerThread.IsBackground = useBackgroundThread;
          ListenerThread.Start();
          while (!listening)
            nZ(1);

        } catch (ProtocolException ex) {
          // A ProtocolException during startup stops whatever was started before it is rethrown.
          Stop();
          throw ex;
        }
      } else if (listening) {
        Stop();
      }
    }

    /// <summary>
    /// Returns the port after current within a comma-separated range list, or the low bound of the
    /// first entry that parses when current is past every entry, so walking the list wraps around;
    /// an empty list gives -1. An entry ending in '-' is open up to 65535, and an entry that fails
    /// to parse is skipped.
    /// </summary>
    public static int FindNextPort(string range, int current) {
      string[] entries = StringUtil.T(range,",",true);
      int first=-1;
      // Example with entries '1000-1002' and '2000': current -1 returns 1000; 1000 returns 1001;
      // 1002 returns 2000 because that low bound is above current; 2000 matches the single entry,
      // falls through and returns first, 1000.
      for (int i=0; i<entries.Length; i++) {
        if (entries[i].Length==0) continue;
        if (entries[i].Trim().EndsWith("-",StringComparison.Ordinal))
          entries[i]+="65535";
        string[] bounds=StringUtil.T(entries[i],"-",true);
        int low=0,high=0;
        try
        {
          if (bounds.Length!=0) {
            low=int.Parse(bounds[0]);
            if (first<0) first=low;
            if (low>current) return low;
          }
          if (bounds.Length>1) {
            high=int.Parse(bounds[1]);
            if (current < high)
              return current+1;
          } else {
            if (low==current) continue;
          }
        }
        catch(Exception) {} // bad formats, parse errors, etc
      }
      return first;
    }
    protected internal void Stop() {
      StopAndWait(true);
    }

    /// <summary>
    /// Clears listening, then closes the socket so a blocked Accept in ListenLoop throws and the
    /// loop sees the flag; with wait set it keeps calling EncodingReaders.by on mpn with 20 until
    /// ListenLoop clears ListenerThread. Returns at once when nothing was started.
    /// </summary>
    protected internal virtual void StopAndWait(bool wait) {
      lock (mpn) {
        if (!listening&&ListenerThread==null)
          return;
        listening=false; // stops the server

        // Close the listening socket.
        if (serverSocket != null) {
          try {
            serverSocket.Close();
          } catch (System.IO.IOException)
          {}
        }

        EncodingReaders.j(mpn);

        // Wait for listen thread to complete if requested.
        if (wait) {
          while (ListenerThread != null) {
            EncodingReaders.by(mpn,20);
          }
        }
      }
    }
    /// <summary>
    /// Runs on ListenerThread: it sets listening, which ends SetActive's wait, then accepts sockets
    /// until listening is cleared. Each accepted socket is handled under the mpn lock and is shut
    /// down and closed when no slot is free (after Jv reports it) or when HandleAccepted returns
    /// false.
    /// </summary>
    protected internal virtual void ListenLoop() {
    listening=true;
    while (listening) {
      lock (mpn) {
        if (!listening) break;
      }
      // Accept any connections sent to us.
      try {
        // Accept blocks until a client connects; a close from StopAndWait makes it throw,
        // SocketException and IOException are then ignored so the loop ends on its next check of
        // listening, and other exceptions are reported through Jv.
        System.Net.Sockets.Socket client = serverSocket.Accept();

        lock (mpn) {
          if (!HasFreeSlot()) {
            Jv(0,"Out of connection slots.");
            try {
              client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            } catch (Exception ) {}
            try {
              client.Close();
            } catch (Exception ) {}
          } else {
            try {
              if (!HandleAccepted(client)) {
                try {
                  client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                } catch (Exception ) {}
                try {
                  client.Close();
                } catch (Exception ) {}
              }
              // If handling cleared listening, the loop clears its own state and returns right
              // away instead of calling Accept again.
              if (!listening) {
                serverSocket = null;
                ListenerThread = null;
                EncodingReaders.j(mpn);
                return; // close down gracefully
              }
            } catch (Exception error) {
              // A failure while handling closes the client, reports through Jv and
              // StoreEventError, and keeps the loop running.
              try {
                client.Shutdown(System.Net.Sockets.SocketShutdown.Both);
              } catch (Exception ) {}
              try {
                client.Close();
              } catch (Exception ) {}
              // so that application can close down
              string message = "Listening error: " + ProtocolException.S(error);
              Jv(0,message);
              StoreEventError(error);
            }
          }
        }
      } catch (System.Net.Sockets.SocketException ) {
        // Do nothing, probably due to close.
      } catch (System.IO.IOException ) {
      } catch (Exception ex) {
        Jv(0,ProtocolException.S(ex));
      }
    }

    // On exit serverSocket is cleared under the lock and ListenerThread is set to null last, which
    // is what ends the wait in StopAndWait.
    lock (mpn) {
      serverSocket=null;
      EncodingReaders.j(mpn);
    }
      ListenerThread=null;
    }
  }
  /// <summary>
  /// Holds three strings fixed at construction; the parameterless form starts all three empty.
  /// </summary>
  internal sealed class KeyValueTriple : AttributeBase {
    private string third;
    private string first;
    private string second;
    public KeyValueTriple()
    {
      first = "";
      second = "";
      third = "";
    }
    public KeyValueTriple(string first, string second, string third)
    {
      this.first = first;
      this.second = second;
      this.third = third;
    }
    public string GetFirst()
    {
      return first;
    }
    public string GetSecond()
    {
      return second;
    }
    public string GetThird()
    {
      return third;
    }
    public override object Clone() { return MemberwiseClone();}
  }
  internal sealed class ConnectionInfo : AttributeBase {
    private string serialNumber;
    private string algorithm;
    private string thumbprint;
    private string subject;
    private long validDays;
    private string issuer;
    private string usage;
    private string version;
    private string alias;
    /// <summary>
    /// Nine values set once by this constructor and only read afterwards; the parameterless form
    /// uses empty strings and 0 for validDays.
    /// </summary>
    public ConnectionInfo(string subject, string issuer, string serialNumber, string thumbprint, string algorithm, long validDays, string usage, string version, string alias) {
      this.subject = subject;
      this.issuer = issuer;
      this.serialNumber = serialNumber;
      this.thumbprint = thumbprint;
      this.algorithm = algorithm;
      this.validDays = validDays;
      this.usage = usage;
      this.version = version;
      this.alias = alias;
    }
    public ConnectionInfo() {
      subject = "";
      issuer = "";
      serialNumber = "";
      thumbprint = "";
      algorithm = "";
      validDays = 0;
      usage = "";
      version = "";
      alias = "";
    }
    public string GetSubject() {
      return subject;
    }
    public string GetIssuer() {
      return issuer;
    }
    public string GetSerialNumber() {
      return serialNumber;
    }
    public string GetThumbprint() {
      return thumbprint;
    }
    public string GetAlgorithm() {
      return algorithm;
    }
    public long GetValidDays() {
      return validDays;
    }
    public string GetUsage() {
      return usage;
    }
    public string GetVersion() {
      return version;
    }
    public string GetAlias() {
      return alias;
    }
    public override object Clone() { return MemberwiseClone();}
  }
  internal sealed class ClientInfo : AttributeBase {
    private string name;
    private string email;
    private string phone;
    private string company;
    private string address;
    private string city;
    private long timestamp;
    private string notes;
    private string tag;
    /// <summary>
    /// The parameters come in a different order from the fields, company and timestamp first and
    /// name fifth; since most are strings, a call with them swapped still compiles.
    /// </summary>
    public ClientInfo(string company, long timestamp, string email, string phone, string name, string city, string address, string notes, string tag) {
      this.name = name;
      this.email = email;
      this.phone = phone;
      this.company = company;
      this.address = address;
      this.city = city;
      this.timestamp = timestamp;
      this.notes = notes;
      this.tag = tag;
    }
    public ClientInfo() {
      name = "";
      email = "";
      phone = "";
      company = "";
      address = "";
      city = "";
      timestamp = 0;
      notes = "";
      tag = "";
    }
    public string GetName() {
      return name;
    }
    public string GetEmail()
    {
      return email;
    }
    public string GetPhone() {
      return phone;
    }
    public string GetCompany() {
      return company;
    }
    public string GetAddress() {
      return address;
    }
    public string GetCity() {
      return city;
    }
    public long GetTimestamp() {
      return timestamp;
    }
    public string GetNotes() {
      return notes;
    }
    public string GetTag() {
      return tag;
    }
    public override object Clone() { return MemberwiseClone();}
  }
  /// <summary>
  /// The one- and two-argument constructors leave label and suffix empty and maxCount 0 unless
  /// given.
  /// </summary>
  internal sealed class NamedEndpoint : AttributeBase {
    public NamedEndpoint() : this("", "", "", 0) {}
    public NamedEndpoint(string address) : this("", address, "", 0) {}
    public NamedEndpoint(string address, int maxCount) : this("", address, "", maxCount) {}
    private string label = "";
    private string address = "";
    private string suffix = "";
    private int maxCount = 0;
    public NamedEndpoint(string label, string address, string suffix, int maxCount) {
      this.label = label;
      this.address = address;
      this.suffix = suffix;
      this.maxCount = maxCount;
    }
    public string GetLabel() {
      return label;
    }
    public string GetAddress()
    {
      return address;
    }
    public string GetSuffix()
    {
      return suffix;
    }
    public int GetMaxCount()
    {
      return maxCount;
    }
    public void SetLabel(string value)
    {
      label = value;
    }
    public void SetAddress(string value)
    {
      address = value;
    }
    public void SetSuffix(string value)
    {
      suffix = value;
    }
    public void SetMaxCount(int value)
    {
      maxCount = value;
    }
    /// <summary>
    /// With a label the result is the label in double quotes followed by the address in angle
    /// brackets, so label L and address A give "L" &lt;A&gt;; without one it is the bare address.
    /// </summary>
    public string Format()
    {
      if (label.Length > 0) {
        return '\"'+label+"\" <"+address+'>';
      } else {
        return address;
      }
    }
    /// <summary>
    /// Equality uses only address, compared as ordinal string equality, and maxCount; label and
    /// suffix are ignored.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is NamedEndpoint) {
        NamedEndpoint other = (NamedEndpoint)obj;
        return address.Equals(other.GetAddress()) && maxCount == other.GetMaxCount();
      }
      return false;
    }
    public override int GetHashCode() {
      return base.GetHashCode();
    }
    public override object Clone() { return MemberwiseClone();}
  }
}
