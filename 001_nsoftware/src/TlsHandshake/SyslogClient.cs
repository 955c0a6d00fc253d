/*
 * Sends and receives syslog messages, either over datagrams or, when UseTCP is set, through a
 * ManagementSession. Outgoing messages use the older form or the newer versioned form chosen by
 * the Version option. Outgoing header values such as AppName, ProcId, MsgId and structured-data
 * elements are stored through ProcessOptionAsync, used by SendMessageAsync, and then cleared after
 * each send. Each incoming datagram goes to OnDatagramReceivedAsync, which detects its format,
 * splits or pattern-matches the text, fills the Received* fields, hands the result to the
 * ISyslogEvents handler through PublishMessageAsync, and clears those fields again. Connection and
 * SSL events are forwarded to the same handler. SetUseTcp must be called while the control is
 * inactive and before any SSL setter, because those setters throw when there is no session.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Annotations;

namespace TlsHandshake {
  /// <summary>
  /// Most members branch on m_enableTCP: with it false they fall through to the AsyncDataChannel
  /// base, and with it true they go to myTCPClient, which is non-null only after SetUseTcp(true).
  /// </summary>
  internal class SyslogClient : AsyncDataChannel {
    /// <summary>
    /// Group 1 is the one-to-three-digit PRI, 2 the optional "Mmm d HH:mm:ss" timestamp, 3 its day,
    /// 4 an optional four-digit year, 5 an optional ':' with two or three fraction digits, 6 the
    /// next space-free token and 7 the rest; for "&lt;13&gt;Mar  5 14:03:09 host1 app: hi" group 3
    /// is " 5" and group 7 is "app: hi".
    /// </summary>
    private const String re = "<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)";

    //protocol versions
    public const int StateIdle = 0;
    /// <summary>
    /// StateIdle (0) and StateConnecting (1) also serve as the Version values for the older and
    /// newer message formats in SendMessageAsync and OnDatagramReceivedAsync.
    /// </summary>
    public const int StateConnecting = 1;

    public const int StateConnected = 2;
    public const int StateFailed = 3;
    public const int StateClosed4 = 4;

    public const int ModeDisabled = 0;
    public const int ModeEnabled = 1;

    private Boolean m_localTime;
    /// <summary>
    /// Passed with every TCP send to SendPacketAsync; the datagram path does not use it.
    /// </summary>
    private int m_tcpMessageDelimiter;
    private ISyslogEvents delegateClient;
    private int m_version;
    /// <summary>
    /// Selects which sdElement entry the SDElementId and SDParam* options act on; the
    /// SDElementIndex setter keeps it below the count, but resizing with SDElementCount does not
    /// adjust it.
    /// </summary>
    private int m_sdElementIndex;
    private String m_appName;
    private String m_procId;
    private String m_msgId;
    private String m_structData;
    /// <summary>
    /// The Received* fields are filled while a datagram is decoded and cleared once it has been
    /// published.
    /// </summary>
    private int m_receivedSDElementIndex;
    private String m_receivedAppName;
    private String m_receivedProcId;
    private String m_receivedMsgId;
    private String m_receivedStructData;

    // TCPClient --------------------------------------------------
    private bool m_enableTCP;
    /// <summary>
    /// Null unless SetUseTcp(true) has run; every TCP branch relies on m_enableTCP and this field
    /// changing together.
    /// </summary>
    private ManagementSession myTCPClient;
    private int m_sslEnabledProtocols;

    private Boolean m_useHostname = true;
    /// <summary>
    /// Outgoing structured-data elements, joined by SDElementTextLine when StructData is empty at
    /// send time.
    /// </summary>
    private List<ElementTag> sdElement = new List<ElementTag>();
    /// <summary>
    /// Filled by decodeReceivedSDElements from each received newer-format datagram.
    /// </summary>
    private List<ElementTag> receivedSDElement = new List<ElementTag>();

    /// <summary>
    /// Events are delivered only if the first argument implements ISyslogEvents; otherwise
    /// delegateClient stays null and every Fire call below is skipped.
    /// </summary>
    public SyslogClient(object e, object o) : base(e, o) {
      if (e is ISyslogEvents) {
        delegateClient = (ISyslogEvents)e;
      }
      Reset();
    }

    /// <summary>
    /// With TCP on, the session gets the flag first, then the base handles it as well.
    /// </summary>
    public override void OnGuiAvailable(bool clearTrans) {
      if (m_enableTCP) {
        myTCPClient.SetSuspended(clearTrans);
      }
      base.OnGuiAvailable(clearTrans);
    }

    public override async Task PrepareAsync() {
      Reset();
    }

    /// <summary>
    /// Restores defaults: hostname on, UTC time, Version 0, cleared outgoing and received fields,
    /// port 514 both ways and the broadcast address as remote host. A MailException from any setter
    /// is swallowed, so the setters after a failing one in the try block are skipped.
    /// </summary>
    void Reset() {
      m_useHostname = true;
      m_localTime = false;
      m_version = StateIdle;
      resetMessageControl();

      resetReceivedMessageControl();
      try {
        SetTimeout8(0);
        SetLocalPort(514);
        SetRemotePort(514);
        SetRemoteHost("255.255.255.255");
      }
      catch (MailException) {}
    }

    /// <summary>
    /// Gets if a connection is open.
    /// </summary>
    public override bool IsActive() {
      if (!m_enableTCP) {
        return base.IsActive();
      }
      return myTCPClient.IsControlActive();
    }

    /// <summary>
    /// Starting or stopping goes to one transport only, chosen by m_enableTCP at call time.
    /// </summary>
    public override async Task SetActiveAsync(bool value) {
      if (m_enableTCP) {
        await myTCPClient.StartSessionAsync(value).ConfigureAwait(false);
      } else {
        await base.SetActiveAsync(value).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// In TCP mode the base wait finishes before the session's wait starts.
    /// </summary>
    async internal override Task DelayAsync(int timeout) {
      if (m_enableTCP) {
        await base.DelayAsync(timeout).ConfigureAwait(false);
        await myTCPClient.DelayAsync(timeout).ConfigureAwait(false);
      } else {
        await base.DelayAsync(timeout).ConfigureAwait(false);
      }
    }
    
    /// <summary>
    /// Gets or sets the configuration value with the specified name.
    /// </summary>
    /// <param name="c">Configuration entry naming the value.</param>
    /// <returns>The value of the configuration item</returns>
    protected internal override async Task<String> ProcessOptionAsync(ConfigEntry c) {
      // Every branch has one shape: IsFlag() means a read that returns the current value as text,
      // and anything else stores the value and returns an empty string.
      if (c.KeyEquals("UseHostname")) {
        if (c.IsFlag()) {
          return m_useHostname.ToString();
        }
        this.m_useHostname = c.GetBool();
        return "";
      } else if (c.KeyEquals("UseLocalTime")) {
        if (c.IsFlag()) {
          return m_localTime.ToString();
        }
        this.m_localTime = c.GetBool();
        return "";
      } else if (c.KeyEquals("Version")) {
        if (c.IsFlag()) {
          return m_version.ToString();
        }
        // Only 1 selects the newer format in SendMessageAsync; any other integer gives the older
        // form.
        this.m_version = (c.GetInt());
        return "";
      } else if (c.KeyEquals("AppName")) {
        if (c.IsFlag()) {
          return m_appName;
        }
        // An empty AppName, ProcId or MsgId is sent as the nil value "-" later.
        this.m_appName = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("ProcId")) {
        if (c.IsFlag()) {
          return m_procId;
        }
        this.m_procId = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("MsgId")) {
        if (c.IsFlag()) {
          return m_msgId;
        }
        this.m_msgId = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("StructData")) {
        if (c.IsFlag()) {
          return m_structData;
        }
        this.m_structData = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("SDElementCount")) {
        if (c.IsFlag()) {
          return sdElement.Count.ToString();
        }
        // Resizes in place: new slots are empty ElementTag objects and existing ones keep their
        // contents.
        resetSdElements(sdElement, c.GetInt());
        return "";
      } else if (c.KeyEquals("SDElementIndex")) {
        if (c.IsFlag()) {
          return m_sdElementIndex.ToString();
        }
        // A value at or above the count is stored first, then reset to 0 before the error with
        // code 202 is thrown.
        this.m_sdElementIndex = (c.GetInt());
        if (m_sdElementIndex >= sdElement.Count) {
          this.m_sdElementIndex = 0;
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        return "";
      } else if (c.KeyEquals("SDElementId")) {
        // The element-level options recheck the index because SDElementCount may have shrunk the
        // list since the index was set; with an empty list every one of them throws.
        if (m_sdElementIndex >= sdElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        if (c.IsFlag()) {
          return sdElement[m_sdElementIndex].GetTagName();
        }
        this.sdElement[m_sdElementIndex].SetTagName(c.GetRawValue());
        return "";
      } else if (c.KeyEquals("SDParamCount")) {
        if (m_sdElementIndex >= sdElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        if (c.IsFlag()) {
          return sdElement[m_sdElementIndex].GetAttributeCount().ToString();
        }
        // A write passes the number to RemoveAttribute on the selected element.
        sdElement[m_sdElementIndex].RemoveAttribute(c.GetInt());
        return "";
      } else if (c.KeyEquals("SDParamName")) {
        if (m_sdElementIndex >= sdElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        ElementTag temp = sdElement[m_sdElementIndex];
        // The parameter position comes from the entry's own index rather than a stored field, and
        // it must be below the element's attribute count.
        int element = c.GetIndex();
        if (element >= temp.GetAttributeCount()) {
          throw new MailException(202, "Invalid Index (SDParamIndex).");
        }
        if (c.IsFlag()) {
          return temp.GetAttributeName(element);
        }
        this.sdElement[m_sdElementIndex].InsertAttributeName(c.GetRawValue(), element);
        return "";
      } else if (c.KeyEquals("SDParamValue")) {
        if (m_sdElementIndex >= sdElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        ElementTag temp = sdElement[m_sdElementIndex];
        int element = c.GetIndex();
        if (element >= temp.GetAttributeCount()) {
          throw new MailException(202, "Invalid Index (SDParamIndex).");
        }
        if (c.IsFlag()) {
          return temp.GetAttributeValue(element);
        }
        this.sdElement[m_sdElementIndex].InsertAttributeValue(c.GetRawValue(), element);
        return "";
      } else if (c.KeyEquals("ReceivedAppName")) {
        if (c.IsFlag()) {
          return m_receivedAppName;
        }
        this.m_receivedAppName = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("ReceivedProcId")) {
        if (c.IsFlag()) {
          return m_receivedProcId;
        }
        this.m_receivedProcId = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("ReceivedMsgId")) {
        if (c.IsFlag()) {
          return m_receivedMsgId;
        }
        this.m_receivedMsgId = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("ReceivedStructData")) {
        if (c.IsFlag()) {
          return m_receivedStructData;
        }
        this.m_receivedStructData = c.GetRawValue();
        return "";
      } else if (c.KeyEquals("ReceivedSDElementCount")) {
        if (c.IsFlag()) {
          return receivedSDElement.Count.ToString();
        }
        resetSdElements(receivedSDElement, c.GetInt());
        return "";
      } else if (c.KeyEquals("ReceivedSDElementIndex")) {
        if (c.IsFlag()) {
          return m_receivedSDElementIndex.ToString();
        }
        this.m_receivedSDElementIndex = (c.GetInt());
        if (m_receivedSDElementIndex >= receivedSDElement.Count) {
          this.m_receivedSDElementIndex = 0;
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        return "";
      } else if (c.KeyEquals("ReceivedSDElementId")) {
        if (m_receivedSDElementIndex >= receivedSDElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        if (c.IsFlag()) {
          return receivedSDElement[m_receivedSDElementIndex].GetTagName();
        }
        this.receivedSDElement[m_receivedSDElementIndex].SetTagName(c.GetRawValue());
        return "";
      } else if (c.KeyEquals("ReceivedSDParamCount")) {
        if (m_receivedSDElementIndex >= receivedSDElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        if (c.IsFlag()) {
          return receivedSDElement[m_receivedSDElementIndex].GetAttributeCount().ToString();
        }
        receivedSDElement[m_receivedSDElementIndex].RemoveAttribute(c.GetInt());
        return "";
      } else if (c.KeyEquals("ReceivedSDParamName")) {
        if (m_receivedSDElementIndex >= receivedSDElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        ElementTag temp = receivedSDElement[m_receivedSDElementIndex];
        int element = c.GetIndex();
        if (element >= temp.GetAttributeCount()) {
          throw new MailException(202, "Invalid Index (SDParamIndex).");
        }
        if (c.IsFlag()) {
          return temp.GetAttributeName(element);
        }
        this.receivedSDElement[m_receivedSDElementIndex].InsertAttributeName(c.GetRawValue(), element);
        return "";
      } else if (c.KeyEquals("ReceivedSDParamValue")) {
        if (m_receivedSDElementIndex >= receivedSDElement.Count) {
          throw new MailException(202, "Invalid Index (SDElementIndex).");
        }
        ElementTag temp = receivedSDElement[m_receivedSDElementIndex];
        int element = c.GetIndex();
        if (element >= temp.GetAttributeCount()) {
          throw new MailException(202, "Invalid Index (SDParamIndex).");
        }
        if (c.IsFlag()) {
          return temp.GetAttributeValue(element);
        }
        this.receivedSDElement[m_receivedSDElementIndex].InsertAttributeValue(c.GetRawValue(), element);
        return "";
      } else if (c.KeyEquals("TCPMessageDelimiter")) {
        if (c.IsFlag()) {
          return m_tcpMessageDelimiter.ToString();
        }
        this.m_tcpMessageDelimiter = (c.GetInt());
        return "";
      // TCPClient ------------------------------------------
      } else if (c.KeyEquals("UseIPv6")) {
        if (c.IsFlag()) {
          return await base.ProcessOptionAsync(c).ConfigureAwait(false);
        }
        if (m_enableTCP) {
          await myTCPClient.ConnectAsync(c).ConfigureAwait(false);
        }
        return await base.ProcessOptionAsync(c).ConfigureAwait(false);
      } else {
        // Unknown keys go only to the TCP session when it is enabled, so base options cannot be
        // reached in that mode.
        if (m_enableTCP) {
          return await myTCPClient.ConnectAsync(c).ConfigureAwait(false);
        }
        return await base.ProcessOptionAsync(c).ConfigureAwait(false);
      }
    }

    public async Task SendMessageAsync(int priority, int severity, string sysMsg) {
      // Precedence groups this as ((priority << 3) & 248) | (severity & 7), keeping five facility
      // bits and three severity bits: priority 4 with severity 2 gives 32 | 2 = 34, and priority
      // 33 wraps to facility 1.
      int pri = priority << 3 & 248 | severity & 7;
      DateTimeValue log = new DateTimeValue();
      //datestr
      String datestr = "";
      // A Version of 1 selects the newer format with an ISO-style timestamp, in UTC or in local time
      // with its zone offset. Any other value uses the older "MMM d HH:mm:ss" form.
      if (m_version == StateConnecting) {
        datestr = m_localTime ? "yyyy-MM-ddTHH:mm:ss.fff-XX:xx" : "yyyy-MM-ddTHH:mm:ss.fffZ";
      } else if ((m_localTime ? log : log.ToUtc()).GetDay() < 10) {
        datestr = "MMM  d HH:mm:ss";
      } else {
        datestr = "MMM dd HH:mm:ss";
      }
      String tmstr = "";
      if (m_localTime) {
        tmstr = log.FormatWithZone(datestr);
      } else {
        tmstr = log.FormatUtc(datestr);
      }
      String newhostname = "";
      // UseHostname true sends the machine name. False sends the bound local address, or a local
      // IPv4 address when that is empty or 0.0.0.0. Any exception leaves the hostname empty, and
      // the message is still sent.
      try {
        if (m_useHostname) {
          newhostname = NetworkHelpers.GetLocalHostName();
        } else {
          newhostname = GetLocalHost();
          if (newhostname.Length == 0 || newhostname.Equals("0.0.0.0")) {
            newhostname = NetworkHelpers.GetLocalIPv4Address();
          }
        }
      } catch (Exception) {
        newhostname = "";
      }

      String strTosend;
      //build message
      if (m_version == StateConnecting) { 
        // Empty header fields become the nil value "-". With no StructData text, the elements are
        // joined instead, or "-" is used when there are none.
        if (m_appName.Length == 0) { m_appName = "-"; }
        if (m_procId.Length == 0) { m_procId = "-"; }
        if (m_msgId.Length == 0) { m_msgId = "-"; }
        if (m_structData.Length == 0) { m_structData = SDElementTextLine(); }

        // With nothing set, this gives "<34>1", the timestamp, the host and then "- - - -". The
        // message text is added after one more space only if it is non-empty.
        strTosend = "<" + pri.ToString() + ">" + "1" + " " + tmstr + " " + newhostname + " " + m_appName + " " + m_procId + " " + m_msgId + " " + m_structData;
        if (sysMsg.Length > 0) {
          strTosend += " " + sysMsg;
        }
      } else {
        // The older form has no version digit and no header fields, only PRI, timestamp, host and
        // message.
        strTosend = "<" + pri.ToString() + ">" + tmstr + " " + newhostname + " " + sysMsg;
      }

      // Sending opens the transport on demand, so calling SetActiveAsync beforehand is optional.
      if (!IsActive()) {
        await SetActiveAsync(true).ConfigureAwait(false);
      }

      if (m_enableTCP) {
        await myTCPClient.SendPacketAsync(StringUtil._3hh(strTosend, _fiE()), m_tcpMessageDelimiter).ConfigureAwait(false);
      } else {
        await SendEncodedAsync(StringUtil._3hh(strTosend, _fiE())).ConfigureAwait(false);
      }
      // Outgoing header options and elements apply to one message only and must be set again
      // before the next one; if sending throws, this line is not reached and they stay set.
      resetMessageControl();
    }

    private bool isValidTimestamp(string timestamp) {
      if ("-".Equals(timestamp)) {
        return true;
      }
      // "-" is the nil timestamp. The other formats take whole seconds or 2, 3, 6 or 9 fractional
      // digits with a trailing Z, or whole seconds or 2, 3 or 6 fractional digits with a numeric
      // zone offset.
      string[] formats = new string[] {"yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:ss.ffZ", "yyyy-MM-ddTHH:mm:ss.fffZ", "yyyy-MM-ddTHH:mm:ss.ffffffZ", "yyyy-MM-ddTHH:mm:ss.fffffffffZ", "yyyy-MM-ddTHH:mm:sszzz", "yyyy-MM-ddTHH:mm:ss.ffzzz", "yyyy-MM-ddTHH:mm:ss.fffzzz", "yyyy-MM-ddTHH:mm:ss.ffffffzzz"};
      try {
        // The timestamp must match one of the listed formats; a MailException from the parser
        // counts as no match.
        DateTimeValue.ParseWithFormats(timestamp, formats, false);
        return true;
      } catch (MailException) {
        return false;
      }
    }

    /// <summary>
    /// Called from Reset and after every send.
    /// </summary>
    private void resetMessageControl() {
      m_appName = "";
      m_procId = "";
      m_msgId = "";
      m_structData = "";
      sdElement.Clear();
      m_sdElementIndex = 0;
    }

    /// <summary>
    /// Called from Reset, after each received datagram, and on the early return for short
    /// newer-format messages.
    /// </summary>
    private void resetReceivedMessageControl() {
      m_receivedAppName = "";
      m_receivedProcId = "";
      m_receivedMsgId = "";
      m_receivedStructData = "";
      receivedSDElement.Clear();
      m_receivedSDElementIndex = 0;
    }

    /// <summary>
    /// Appends to receivedSDElement without clearing it, relying on resetReceivedMessageControl
    /// after each datagram. The text is split at each ']', and pieces of one character or less
    /// produce no element.
    /// </summary>
    private void decodeReceivedSDElements() {
      string[] parts = StringUtil._Ptj(m_receivedStructData, "]");
      for (int i = 0; i < parts.Length; i++) {
        if (parts[i].Length > 1) {
          ElementTag element = new ElementTag();
          element.Parse(StringUtil._05G(parts[i], 1));
          receivedSDElement.Add(element);
        }
      }
    }

    /// <summary>
    /// Concatenates each element's ToString output with no separator, or returns the nil value "-"
    /// for an empty list.
    /// </summary>
    private string SDElementTextLine() {
      if (sdElement.Count == 0) {
        return "-";
      }
      string line = "";
      for (int i = 0; i < sdElement.Count; i++) {
        line += sdElement[i].ToString();
      }
      return line;
    }

    /// <summary>
    /// Grows the list with new empty ElementTag objects or trims it from the end: 2 to 5 adds
    /// three, 5 to 2 drops the last three, and an equal count changes nothing. A negative count
    /// makes RemoveRange throw ArgumentOutOfRangeException.
    /// </summary>
    private void resetSdElements(List<ElementTag> elements, int count) {
      int current = elements.Count;
      if (count >= current) {
        elements.Capacity = count;
        for (int i = current; i < count; i++) {
          elements.Add(new ElementTag());
        }
        return;
      }
      elements.RemoveRange(count, current - count);
    }

    /// <summary>
    /// Decodes one datagram and makes exactly one PublishMessageAsync call, with conforms false and
    /// zeroed fields whenever parsing fails.
    /// </summary>
    public override async Task OnDatagramReceivedAsync(byte[] buf, string recvText, int recvType, System.Threading.CancellationToken cancellationToken) {
      // Determine which syslog protocol (RFC 3164 vs RFC 5424)
      String message = StringUtil._wf(buf, _fiE());

      // must be >=6 because of encoding scheme
      // if message type is not specified it means it's RFC 3164
      // The received message's format; the configured Version for sending stays as set.
      int recvVersion;
      if (buf.Length > 5 && ((buf[2] == '>' && buf[3] == '1') || (buf[3] == '>' && buf[4] == '1') || (buf[4] == '>' && buf[5] == '1'))) {
        // A PRI of one to three digits puts its closing '>' at index 2, 3 or 4, and a '1' right
        // after it marks the newer format; the length check keeps index 5 in range.
        recvVersion = StateConnecting;
      } else {
        recvVersion = StateIdle;
      }

      // RFC 5424
      if (recvVersion == StateConnecting) {
        // Splits into at most seven parts: PRI plus version, timestamp, host, app, proc id, msg
        // id, and the rest with its spaces kept. Fewer than seven parts means a header field is
        // missing, and the message is reported as non-conforming.
        String[] strDataRec = message.Split(new char[] { ' ' }, 7);
        if (strDataRec.Length < 7) {
          await PublishMessageAsync(0, 0, "", "", "", false, buf, recvText, recvType).ConfigureAwait(false);
          resetReceivedMessageControl();
          return;
        }

        int priRec = 0;
        bool bRec = false;
        String leftRec = strDataRec[0];
        // Only a first field shaped like "<34>1" sets bRec; otherwise PRI stays 0 and the message
        // is reported as non-conforming at the end.
        if (leftRec[0] == '<' && leftRec.EndsWith(">1", StringComparison.Ordinal)) {
          priRec = _MzC(StringUtil._05G(leftRec, 1));
          bRec = true;
        }

        // PRI 165 gives facility 165 >> 3 = 20 and severity 165 & 7 = 5.
        int facilityRec = (priRec >> 3) & 31;
        int severityRec = priRec & 7;
        String timestampRec = strDataRec[1];
        // The nil value "-" becomes an empty string for the host and for the three ID fields.
        String newhostnameRec = strDataRec[2].Equals("-") ? "" : strDataRec[2];
        m_receivedAppName = (strDataRec[3].Equals("-") ? "" : strDataRec[3]);
        m_receivedProcId = (strDataRec[4].Equals("-") ? "" : strDataRec[4]);
        m_receivedMsgId = (strDataRec[5].Equals("-") ? "" : strDataRec[5]);;


        String sysMessageRec = "";
        //structdata
        if (strDataRec[6].StartsWith("- ", StringComparison.Ordinal)) {
          m_receivedStructData = "";
          if (strDataRec[6].Length < 3) {
            bRec = false;
          } else {
            sysMessageRec = StringUtil._05G(strDataRec[6], 2);
          }
        } else {
          // The first "] " ends the structured data: offset + 1 is just past that ']', and offset
          // + 2 is just past the space, where the message begins.
          int offset = strDataRec[6].IndexOf("] ", StringComparison.Ordinal);
          if (offset > 0) {
            m_receivedStructData = StringUtil._Cad(strDataRec[6], 0, offset + 1);
            decodeReceivedSDElements();

            if (strDataRec[6].Length > 2) {
              sysMessageRec = StringUtil._05G(strDataRec[6], offset + 2);
            }
          } else {
            // With no "] ", the field counts as structured data only if it ends in ']', which
            // leaves the message empty.
            if (strDataRec[6].EndsWith("]", StringComparison.Ordinal)) {
              m_receivedStructData = strDataRec[6];
              decodeReceivedSDElements();
            } else {
              m_receivedStructData = "";
              bRec = false;
            }
          }
        }

        // Both the header shape and the timestamp format must pass for the parsed values to be
        // published; otherwise the zeroed, non-conforming form is sent.
        if (bRec && isValidTimestamp(strDataRec[1])) {
          // The Received* fields are set before this await and cleared after it, so the handler
          // can read them through ProcessOptionAsync during the callback.
          await PublishMessageAsync(facilityRec, severityRec, timestampRec, newhostnameRec, sysMessageRec, true, buf, recvText, recvType).ConfigureAwait(false);
        } else {
          await PublishMessageAsync(0, 0, "", "", "", false, buf, recvText, recvType).ConfigureAwait(false);
        }
      } else { //RFC 3164 v0
        // <Priority>Timestamp Hostname(or IP Address) application: Message
        // (with local time)
        // <Priority>Timestamp Hostname(or IP Address) atomic[123456]: Message
        // (with local time)
        // <Priority>Timestamp Hostname(or IP Address) PPP[123456] Message

        // The application name MUST be the name of the device/software that originated the syslog message. 
        // Continuation of the TAG MUST NOT include colon character.
        // It MAY include PID surrounded by square brackets immediately following the application name.
        //
        // echo -n "<0>blah blah: " Not valid?
        // logger -pkern.notice -t "blah blah" "foo" Valid
        // logger -pkern.notice -t "blah[0000]" "foo" Valid

        MatchEnumerator r = syslogPattern.Matches(message);
        // This branch never fills the Received* fields, so they read as empty during the callback.
        if (r.HasMatch()) {
          // Group 1 holds one to three digits, so int.Parse cannot overflow; "<13>" gives facility
          // 1 and severity 5.
          int preRec = int.Parse(r.GetGroupValue(1));
          int faciRec = (preRec >> 3) & 31;
          int severRec = preRec & 7;
          String timeRec = r.GetGroupValue(2);
          // Counts as conforming only when the day group matched and neither the year nor the
          // fraction group did, meaning a plain "Mmm d HH:mm:ss" timestamp.
          bool hostnameRec = !r.IsGroupEmpty(3) && r.IsGroupEmpty(4) && r.IsGroupEmpty(5);
          // Group 6, the token after the timestamp, is passed on as the hostname argument.
          String eventRec = r.GetGroupValue(6);
          String messageRec = r.GetGroupValue(7);
          // Unmatched optional groups may come back null and are turned into empty strings here.
          if (timeRec == null) {
            timeRec = "";
          }
          if (eventRec == null) {
            eventRec = "";
          }
          if (messageRec == null) {
            messageRec = "";
          }
          await PublishMessageAsync(faciRec, severRec, timeRec, eventRec, messageRec, hostnameRec, buf, recvText, recvType).ConfigureAwait(false);

        } else {
          await PublishMessageAsync(0, 0, "", "", "", false, buf, recvText, recvType).ConfigureAwait(false);
        }
      }
      resetReceivedMessageControl();
    }

    public async Task PublishMessageAsync(int facilityCode, int severityCode, string timestamp, string hostname, string message, bool conforms, byte[] packet, string sourceAddress, int sourcePort) {
      if (delegateClient != null) {
        String facility = "<unknown facility>";
        // Facility has five bits (0 to 31) but the table has 24 names, so codes 24 to 31 show
        // "<unknown facility>"; severity 0 to 7 always finds a name.
        if (facilityCode > -1 && facilityCode < facilityNames.Length) {
          facility = facilityNames[facilityCode];
        }
        String severity = "<unknown severity>";
        if (severityCode > -1 && severityCode < severityNames.Length) {
          severity = severityNames[severityCode];
        }
        await delegateClient.FirePacketIn(facilityCode, facility, severityCode, severity, timestamp, hostname, message, conforms, packet, sourceAddress, sourcePort, _NRH()).ConfigureAwait(false);
      }
    }

// TCPClient Functions ---------------------------------------------------

    public bool IsTcpEnabled() {
      return m_enableTCP;
    }

    /// <summary>
    /// Only allowed while inactive. True creates a new ManagementSession each time, replacing any
    /// earlier one; false drops it, after which the SSL setters throw.
    /// </summary>
    public void SetUseTcp(bool value) {
      if (IsActive()) {
        throw new MailException(117, "You cannot change the enable TCP when control is Active.");
      }
      m_enableTCP = value;
      if (m_enableTCP) {
        myTCPClient = new ManagementSession(delegateClient, _pMe, this);
      } else {
        myTCPClient = null;
      }
    }

    public bool IsTcpConnected() {
      return myTCPClient != null && myTCPClient.IsActive();
    }

    public void SetSslEnabled(bool value) {
      if (IsActive()) {
        throw new MailException(117, "You cannot change the SSLEnabled when control is Active.");
      }
      // The SSL setters share one rule: the control must be inactive and UseTCP must be set first.
      // The getters instead return null or false when there is no session.
      if (myTCPClient == null) {
        throw new MailException(LicenseChecker.ErrorNotSupported, "Please set UseTCP to true before using the feature.");
      }

      myTCPClient.SetActive(value);
    }

    public Certificate2 GetSslAcceptServerCert() {
      if (myTCPClient != null) {
        return myTCPClient.GetControlMode();
      }
      return null;
    }

    public void SetSslAcceptServerCert(Certificate2 value) {
      if (IsActive()) {
        throw new MailException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
      }
      if (myTCPClient == null) {
        throw new MailException(LicenseChecker.ErrorNotSupported, "Please set UseTCP to true before using the feature.");
      }

      myTCPClient.SetControlMode(value);
    }

    public bool IsAuthenticatingClients() {
      return myTCPClient != null && myTCPClient.HasPendingData();
    }

    public void SetAuthenticateClients(bool value) {
      if (IsActive()) {
        throw new MailException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
      }
      if (myTCPClient == null) {
        throw new MailException(LicenseChecker.ErrorNotSupported, "Please set UseTCP to true before using the feature.");
      }

      myTCPClient.SetAutoReconnect(value);
    }

    public Certificate2 GetSslCert() {
      if (myTCPClient != null) {
        return myTCPClient.GetMode();
      }
      return null;
    }

    public void SetSslCert(Certificate2 value) {
      if (IsActive()) {
        throw new MailException(117, "You cannot change the SSLCert when control is Active.");
      }
      if (myTCPClient == null) {
        throw new MailException(LicenseChecker.ErrorNotSupported, "Please set UseTCP to true before using the feature.");
      }

      myTCPClient.SetMode(value);
    }

    public Certificate2 GetSslServerCert() {
      if (myTCPClient != null) {
        return myTCPClient.GetChannelMode();
      }
      return null;
    }

    public int GetSendTimeout() {
      return m_sslEnabledProtocols;
    }

    public void SetSendTimeout(int value) {
      m_sslEnabledProtocols = value;
    }

    /// <summary>
    /// The Raise* methods forward session events to the handler and do nothing when none was
    /// supplied to the constructor.
    /// </summary>
    public async Task RaiseConnectedAsync(string remoteHost, int remotePort, int statusCode, string description) {
      if (delegateClient != null) {
        await delegateClient.FireConnected(remoteHost, remotePort, statusCode, description, _NRH()).ConfigureAwait(false);
      }
    }

    public async Task RaiseDisconnectedAsync(string remoteHost, int remotePort, int statusCode, string description) {
      if (delegateClient != null) {
        await delegateClient.FireDisconnected(remoteHost, remotePort, statusCode, description, _NRH()).ConfigureAwait(false);
      }
    }

    public async Task RaiseConnectionStatusAsync(string connectionEvent, int statusCode, string description) {
      if (delegateClient != null) {
        await delegateClient.FireConnectionStatus(connectionEvent, statusCode, description, _NRH()).ConfigureAwait(false);
      }
    }

    public async Task RaiseSslClientAuthenticationAsync(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (delegateClient != null) {
        await delegateClient.FireSSLClientAuthentication(remoteAddress, remotePort, certEncoded, certSubject, certIssuer, status, accept, _NRH()).ConfigureAwait(false);
      }
    }

    public async Task RaiseSslServerAuthenticationAsync(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (delegateClient != null) {
        await delegateClient.FireSSLServerAuthentication(remoteAddress, remotePort, certEncoded, certSubject, certIssuer, status, accept, _NRH()).ConfigureAwait(false);
      }
    }

    public async Task RaiseSslStatusAsync(string remoteAddress, int remotePort, string message) {
      if (delegateClient != null) {
        await delegateClient.FireSSLStatus(remoteAddress, remotePort, message, _NRH()).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Built once and shared by all instances.
    /// </summary>
    private static PatternMatcher syslogPattern = new PatternMatcher(re, 5);
    /// <summary>
    /// Indexed by facility code, so index 20 is "Local Use 4".
    /// </summary>
    private static string[] facilityNames = new string[] {"Kernel", "User-level", "Mail System", "System Daemons", "Security/authorization", "Internal",
                                "Line Printer Subsystem", "Network News Subsystem", "UUCP Subsystem", "Clock Daemon", "Security/Authorization", 
                                "FTP", "NTP Subsystem", "Log Audit", "Log Alert", "Clock Daemon", "Local Use 0", "Local Use 1", "Local Use 2", 
                                "Local Use 3", "Local Use 4", "Local Use 5", "Local Use 6", "Local Use 7"};

    /// <summary>
    /// Eight names indexed by severity code 0 to 7.
    /// </summary>
    private static string[] severityNames = new string[] {"Emergency: System Is Unusable", "Alert: Action Must Be Taken Immediately", "Critical Condition", 
                                      "Error Condition", "Warning Condition", "Notice: Normal But Significant Condition", 
                                      "Informational Message", "Debug-level Messages"};
  }
}
