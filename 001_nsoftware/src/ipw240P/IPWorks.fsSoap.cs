/*
 * Builds SOAP request envelopes from a method name, method URI, optional header and an ordered
 * list of named parameters, and parses responses back into that same list through an owned XML
 * parser. Each public operation maps to a number that SL hands to DoMethod. DoMethod rejects a
 * second operation while one is running, then builds (gt), sends through the base class, parses
 * (gp), or combines these. Fault accessors and parameter reads query the parser's current
 * document, so they reflect the last parse. Mxu holds one parameter. Transport callbacks are
 * forwarded to the owner when it is an MgN.
 */
namespace ipw240P {
  using System;
  using System.Security;
  using System.Runtime.CompilerServices;
  using nsoftware.IPWorks;
  using nsoftware.Async;
  using ipw240P;
  internal sealed class MxV : MNJ {
    
    // Private instance variables
    private int currentMethod = 0; // current method
    /// <summary>
    /// Chooses how gt writes parameter values and how gm returns the current element: 0 XML-escapes
    /// text, 1 writes it raw, and 2 wraps it in the element's own tags (gm only; gt treats 2 like
    /// 1).
    /// </summary>
    private int valueFormat = 1;
    /// <summary>
    /// When true, operation 1 parses the response right after sending; read and written through the
    /// "ParseResponse" setting.
    /// </summary>
    protected internal bool wqs = true;
    private string encodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
    private string soapHeader = "";
    private string methodName = "";
    private string methodUri = "";
    private string actionUri = "";
    /// <summary>
    /// A value of 1 selects the SOAP 1.2 namespace, content type and fault paths; any other value
    /// selects SOAP 1.1.
    /// </summary>
    private int soapVersion = 0;
    /// <summary>
    /// Ordered Mxu list: gt writes it in this order, and gp clears it and refills it from the
    /// response.
    /// </summary>
    private eaa parameters = new eaa();
    private string methodNamespacePrefix = "m";
    private string encodingStyleNamespacePrefix = "encodingStyle";
    private string methodAttributes = "";
    /// <summary>
    /// Owned by this object and disposed in WE; its namespace list feeds the envelope being built,
    /// and its document answers every response query.
    /// </summary>
    private MIy xmlParser = null;
    // Events
    private MgN events = null;

    // Constructors
    public MxV(object owner, object context) : base(owner, context) {
      // Stays null unless the owner is an MgN, in which case every Fire call below is skipped.
      if (owner is MgN)         events = (MgN) owner;

      IQ(0);
      xmlParser = new MIy(null, context);
      // Errors of type euS from this parser setup and parameter reset are swallowed, so
      // construction still completes.
      try {
        xmlParser.Gp(true);
        xmlParser.GB(true);
        SetParamCount(0);

      } catch(euS) {}
      Y(true);
    }

    public override void WE(bool disposing) {
      if (xmlParser != null) xmlParser.Dispose();
      base.WE(disposing);
    }

    public String g() {
      return euT.JH(JC());
    }

    
    /// <summary>
    /// Four parser-related names are passed straight to xmlParser. For the names handled here,
    /// config.h() being true returns the current value; otherwise the value is taken from
    /// config.g() and "" is returned. XSubTree and RequestPacket are only answered when config.h()
    /// is true; otherwise they fall through to base.WB, as do unknown names.
    /// </summary>
    protected internal override string WB(euk config) {
      if (config.P("IgnoreBadAttributePrefixes") || config.P("IgnoreBadElementPrefixes") || config.P("CacheContent") || config.P("PreserveWhitespace"))
        return xmlParser.WB(config);

      

      
      if (config.P("MethodNamespacePrefix")) {
        if (config.h())
          return methodNamespacePrefix;
        methodNamespacePrefix = config.g();
      } else if (config.P("EncodingStyleNamespacePrefix")) {
        if (config.h())
          return encodingStyleNamespacePrefix;
        encodingStyleNamespacePrefix = config.g();
      } else if (config.P("XSubTree") && config.h())
        return z();
      else if (config.P("RequestPacket") && config.h())
        return g();
      else if (config.P("MethodAttributes")) {
        if (config.h())
          return methodAttributes;
        methodAttributes = config.g();
      } else if (config.P("ParseResponse")) {
        if (config.h())
          return wqs.ToString();
        wqs = config.J();
      } else
        return base.WB(config);

      

      return "";

    }

    public void X() {
      SL(3);
    }

    public void Y() {
      SL(5);
    }

    public override void TB() {
      SL(0);
    }

    public override void TC() {
      SL(2);
    }

    public void m() {
      SL(4);
    }

    public void V() {
      SL(1);
    }

    /// <summary>
    /// Linear search with case-sensitive ordinal String.Equals, so with duplicate names the first
    /// match wins. Throws euS 174 when no parameter matches.
    /// </summary>
    public String V(String paramName) {
      for (int index = 0; index < parameters.Count; index++) {
        Mxu param = (Mxu) parameters[index];
        if (param.g().Equals(paramName))
          return param.X();
      }
      throw new euS(174, "The requested parameter was not found.");
    }

    /// <summary>
    /// gt declares each namespace added here on the Envelope element, and GetEnvelopePrefix can
    /// reuse one of them as the envelope prefix.
    /// </summary>
    public void g(String prefix, String uri) {
      xmlParser.Ln().Add(new MIr(uri, prefix));
    }

    public void h(String paramName, String paramValue) {
      parameters.Add(new Mxu(paramName, paramValue));
    }

    public override int WH() {
      return currentMethod;
    }

    public String s() {
      return actionUri;
    }

    public void X(String value) {
      actionUri = (value != null ? value : "");
    }

    public String t() {
      return methodName;
    }

    /// <summary>
    /// Rebuilds actionUri as methodUri + "#" + methodName whenever either is non-empty, replacing
    /// any value set through X. For example, URI "urn:calc" and name "Add" give "urn:calc#Add";
    /// setting only the name first gives "#Add". q applies the same rule.
    /// </summary>
    public void k(String value) {
      methodName = (value != null ? value : "");
      if (methodUri.Length > 0 || methodName.Length > 0)
        actionUri = methodUri + "#" + methodName;
    }

    public String o() {
      return methodUri;
    }

    public void q(String value) {
      methodUri = (value != null ? value : "");
      if (methodUri.Length > 0 || methodName.Length > 0)
        actionUri = methodUri + "#" + methodName;
    }

    public int A() {
      return soapVersion;
    }

    public String z() {
      return xmlParser.LH();
    }

    public eaa gf() {
      return xmlParser.Ln();
    }

    public eaa gg() {
      return parameters;
    }

    private void SetParamCount(int count) {
      if (count < 0)
        throw new euS(202, "SOAPParamCount must be greater than or equal to 0.");
      parameters.aj(count);
    }

    public string n(string xpath) {
      return xmlParser.Hv(xpath);
    }

    public bool d(String xpath) {
      return xmlParser.Hf(xpath);
    }

    public bool c(String xpath) {
      return xmlParser.HI(xpath);
    }

    /// <summary>
    /// After a parse, this is the text of the first child of the response's method element, or ""
    /// when there are no parameters.
    /// </summary>
    public String gI() {
      if (parameters.Count == 0)
        return "";
      Mxu first = (Mxu) parameters[0];
      return (first != null ? first.X() : "");
    }

    public String gU() {
      return encodingStyle;
    }

    public void i(String value) {
      encodingStyle = (value != null ? value : "");
    }

    public String gj() {
      return soapHeader;
    }

    public void b(String value) {
      soapHeader = (value != null ? value : "");
    }

    /// <summary>
    /// Prefers the bytes from JZ() and falls back to JC() when JZ() is empty; gW parses this text.
    /// </summary>
    public String gL() {
      byte[] data = JZ();
      return euT.JH(data.Length != 0 ? data : JC());
    }

    public void z(String value) {
      gp(value != null ? euT.JN(value) : euP.xtg);
    }

    public int gC() {
      return valueFormat;
    }

    public void SV(int value) {
      valueFormat = value;
    }

    public eaa gN() {
      return xmlParser.Li();
    }

    public eaa gB() {
      return xmlParser.Lj();
    }

    public String gE() {
      return xmlParser.WR();
    }

    public String gH() {
      return xmlParser.WV();
    }

    public String gX() {
      return xmlParser.Ws();
    }

    public String gY() {
      return xmlParser.Wo();
    }

    public void SX(String xpath) {
      xmlParser.GC(xpath);
    }

    public String gD() {
      return xmlParser.Wn();
    }

    /// <summary>
    /// A valueFormat outside 0 to 2 yields "".
    /// </summary>
    public String gm() {
      String result = "";
      switch (valueFormat) {
        case 0:
          result = EscapeXml(xmlParser.Wc(), false);
          break;

        case 1:
          result = xmlParser.Wc();
          break;

        case 2:
          result = gQ();
          break;
      }
      return result;
    }

    /// <summary>
    /// For an element named "x" with text "5" this gives "&lt;x&gt;5&lt;/x&gt;"; with empty text it
    /// gives "&lt;x/&gt;".
    /// </summary>
    public String gQ() {
      if (xmlParser.Wc().Length > 0) {
        return "<" + xmlParser.WR() + ">" + xmlParser.Wc() + "</" + xmlParser.WR() + ">";
      }
      return "<" + xmlParser.WR() + "/>";
    }

    public String gr() {
      switch (A()) {

        case 1:
          return "http://www.w3.org/2003/05/soap-envelope";

        default:
          return "http://schemas.xmlsoap.org/soap/envelope/";

      }
    }

    /// <summary>
    /// SOAP 1.2 carries the action inside the content type, while SOAP 1.1 sends it as a separate
    /// SOAPAction header in SI.
    /// </summary>
    public String gV() {
      switch (A()) {

        case 1:
          return "application/soap+xml; action=\"" + actionUri + "\";charset=UTF-8";

        default:
          return "text/xml;charset=UTF-8";

      }
    }

    /// <summary>
    /// Operation numbers: 0 from TB, 1 from V(), 2 from TC, 3 from X(), 4 from m(), 5 from Y().
    /// </summary>
    public override void SL(int method) {
      DoMethod(method);
    }

    /// <summary>
    /// Escapes only &lt;, &gt; and &amp;, plus the double quote when escapeQuotes is set;
    /// apostrophes pass through. For example, a&lt;b &amp; "c" becomes a&amp;lt;b &amp;amp; "c"
    /// when escapeQuotes is false.
    /// </summary>
    private static String EscapeXml(String text, bool escapeQuotes) {
      eaT buffer = new eaT();
      for (int index = 0; index < text.Length; index++) {
        char ch = text[index];
        switch (ch) {
          case '\t':
          case '\n':
          case '\r':
          case ' ':
            buffer.aj(ch);
            break;

          case '>':
            buffer.aj("&gt;");
            break;

          case '<':
            buffer.aj("&lt;");
            break;

          case '&':
            buffer.aj("&amp;");
            break;

          case '"':
            if (escapeQuotes) {
              buffer.aj("&quot;");
            } else {
              buffer.aj(ch);
            }
            break;

          default:
            buffer.aj(ch);
            break;

        }
      }
      return buffer.Y();
    }

    /// <summary>
    /// Operation 0 runs Tp without the lock or busy check. Any other operation claims currentMethod
    /// under xtx and fails with euS 168 if one is already set. The finally block clears it, so a
    /// failed operation does not leave the object busy.
    /// </summary>
    private void DoMethod(int method) {
      if (method == 0) {
        Tp();
        return;
      }
      lock (xtx) {
        if (currentMethod != 0) {
          throw new euS(168, "Busy performing current operation.");
        }
        Ty();
        currentMethod = method;
      }
      try {
        switch (method) {
          // Operation 1 builds, sends with base.SL(2), and parses when wqs is set. If the send
          // fails with euS 151 or 163 while Jw() contains "xml", the body is still parsed. If that
          // body holds a Fault, gp's code-173 error replaces the original error.
          case 1:
            gt();
            try {
              base.SL(2);
            } catch (euS sendError) {
              if ((sendError.b() == 151) || (sendError.b() == 163)) {
                if (Jw().IndexOf("xml", StringComparison.Ordinal) >= 0) {
                  gp(JZ());
                  gp();
                }
              }
              throw sendError;
            }
            if (wqs) {
              gp();
            }
            break;

          // Operation 2 passes euP.xtg to gp, calls OL on the parser, empties the parameter list,
          // then calls base.SL(4) and base.Wp(60).
          case 2:
            gp(euP.xtg);
            xmlParser.OL();
            SetParamCount(0);
            base.SL(4);
            base.Wp(60);
            break;

          // Operation 3 only builds the request packet, and operation 5 only parses, so these can
          // be used to inspect or reprocess data without network traffic.
          case 3:
            gt();
            break;

          // Operation 4 sends without rebuilding, so it relies on a packet prepared earlier. It
          // handles the same send errors as operation 1 and passes euP.xtg to gp afterward.
          case 4:
            try {
              base.SL(2);
            } catch (euS sendError) {
              if ((sendError.b() == 151) || (sendError.b() == 163)) {
                if (Jw().IndexOf("xml", StringComparison.Ordinal) >= 0) {
                  gp(JZ());
                  gp();
                }
              }
              throw sendError;
            }
            gp(euP.xtg);
            break;

          case 5:
            gp();
            break;

        }
      } catch (euS error) {
        gp(euP.xtg);
        Sp(error);
      } finally {
        lock (xtx) {
          currentMethod = 0;
          // After the operation ends, if xtt is set, vv runs first when xtt.b() equals 201, and
          // base.gf() always runs.
          if (xtt != null) {
            if (xtt.b() == 201) {
              vv();
            }
            base.gf();
          }
        }
      }
    }

    /// <summary>
    /// Adds a header line only for SOAP 1.1, with the action unquoted, for example "SOAPAction:
    /// urn:calc#Add\r\n".
    /// </summary>
    protected internal override void SI(eaT stringbuffer) {
      if (A() == 0) {
        stringbuffer.aj("SOAPAction: " + actionUri + "\r\n");
        return;
      }
      return;
    }

    /// <summary>
    /// Reuses the prefix of the first registered namespace whose URI matches the envelope namespace
    /// according to euT.JJ; otherwise it uses "SOAP-ENV".
    /// </summary>
    private String GetEnvelopePrefix() {
      string envelopeUri = gr();
      for (int index = 0; index < gf().Count; index++) {
        MIr ns = (MIr) gf()[index];
        if (euT.JJ(envelopeUri, ns.V()))
          return ns.X();
      }
      return "SOAP-ENV";
    }

    protected internal void gt() {
      if (methodName.Length == 0)
        throw new euS(171, "No method name. Please specify a valid MethodName.");

      if (methodUri.Length == 0)
        throw new euS(172, "No method URI. Please specify a valid MethodURI.");

      if (euT.JD(JJ()))
        go(gV());

      string prefix = GetEnvelopePrefix();
      string envelopeUri = gr();
      euL packet = new euL();
      packet.o("UTF-8");
      packet.i("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      packet.i("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeUri + "\"");

      if (encodingStyle.Length > 0) {
        // The encoding style is written as an envelope-prefixed attribute whose local name is
        // encodingStyleNamespacePrefix, for example SOAP-ENV:encodingStyle="...".
        packet.i(" " + prefix + ":" + encodingStyleNamespacePrefix + "=\"" + encodingStyle + "\"");
      }

      MIr ns;
      for (int index = 0; index < xmlParser.LE(); index++) {
        ns = xmlParser.HZ(index);

        if (!ns.V(envelopeUri))
          packet.i(" xmlns:" + ns.X() + "=\"" + ns.V() + "\"");
      }

      packet.i(">");

      if (soapHeader.Length > 0) {
        packet.i("<" + prefix + ":Header>" + soapHeader + "</" + prefix + ":Header>");
      }

      packet.i("<" + prefix + ":Body><");

      if (methodNamespacePrefix.Length > 0) {
        packet.i(methodNamespacePrefix + ":");
      }

      packet.i(methodName);

      if (methodUri.Length > 0) {
        packet.i(" xmlns");

        if (methodNamespacePrefix.Length > 0) {
          packet.i(":" + methodNamespacePrefix);
        }
        packet.i("=\"" + methodUri + "\"");
      }

      // A missing leading space is added, so "a=\"1\"" and " a=\"1\"" produce the same tag.
      if (methodAttributes != null && methodAttributes.Length > 0) {
        if (!methodAttributes.StartsWith(" ", StringComparison.Ordinal))
          packet.i(" ");
        packet.i(methodAttributes);
      }

      packet.i(">");
      int paramIndex = 0;

      while (paramIndex < parameters.Count) {
        Mxu param = (Mxu) parameters[paramIndex];

        if (param == null) {
          paramIndex += 1;
          continue;
        }

        string paramName = param.g();
        if (paramName == null) {
          paramName = "";
        }

        // Attribute text gets a leading separator space, and is escaped, quotes included, only
        // when valueFormat is 1.
        string paramAttrs = param.m();
        if (paramAttrs == null) {
          paramAttrs = "";
        } else if (paramAttrs.Length > 0) {

          if (valueFormat == 1)
            paramAttrs = EscapeXml(paramAttrs, true);

          paramAttrs = " " + paramAttrs;
        }
        packet.i("<" + paramName + paramAttrs + ">");
        int valueLength = param.Y();

        // A zero-length value gives an empty element pair. Format 0 writes escaped text. Any other
        // format copies the raw bytes in chunks of at most 65536. For example, 150000 bytes go out
        // as 65536, 65536 and 18928.
        if (valueLength == 0) {
          packet.i("");
          packet.i("</" + paramName + ">");
          paramIndex += 1;
        } else if (valueFormat == 0) {
          string escaped = param.X();
          escaped = EscapeXml(escaped, false);
          packet.i(escaped);
          packet.i("</" + paramName + ">");
          paramIndex += 1;
        } else {
          int offset = 0;
          int remaining = valueLength;

          while (remaining > 0) {
            int chunk = (remaining > 65536 ? 65536 : remaining);
            packet.u(param.DW(offset, chunk));
            remaining -= chunk;
            offset += chunk;
          }
          packet.i("</" + paramName + ">");
          paramIndex += 1;
        }
      }
      // The closing tag must repeat the same prefix choice as the opening tag so the method
      // element stays balanced.
      if (methodNamespacePrefix.Length > 0) {
        packet.i("</" + methodNamespacePrefix + ":");
      } else {
        packet.i("</");
      }
      packet.i(methodName + "></" + prefix + ":Body>");
      packet.i("</" + prefix + ":Envelope>");
      gp(packet.Y());
    }

    protected internal void gW() {
      xmlParser.X(gL(), false);
    }

    /// <summary>
    /// Parses the response and throws euS 173 when /Envelope/Body/Fault exists, leaving the parser
    /// on the Fault element. Otherwise it clears the parameters and, if Body has a first child,
    /// adds one Mxu per child of that element. The loop count is read from Lj() after positioning
    /// on that element. Attributes are joined with spaces as name="value", without escaping.
    /// </summary>
    protected internal void gp() {
      gW();

      if (xmlParser.GQ("/Envelope/Body/Fault")) {
        xmlParser.GC("/Envelope/Body/Fault");
        throw new euS(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
      }

      SetParamCount(0);

      if (!xmlParser.HI("/Envelope/Body/[1]"))
        return;

      int childCount = xmlParser.Lj().Count;
      for (int childIndex = 1; childIndex <= childCount; childIndex++) {
        if (!xmlParser.HI("/Envelope/Body/[1]/[" + childIndex + "]"))
          break;

        eaT attrs = new eaT();
        bool first = true;

        for (int attrIndex = 0, attrCount = xmlParser.xbw.Count; attrIndex < attrCount; attrIndex++) {
          MIu attr = (MIu) xmlParser.xbw[attrIndex];
          if (!first)
            attrs.aj(' ');
          attrs.aj(attr.V()).aj("=\"").aj(attr.q()).aj("\"");
          first = false;
        }
        parameters.Add(new Mxu(xmlParser.WR(), xmlParser.Wc(), attrs.Y()));
      }
    }

    /// <summary>
    /// SOAP 1.2 joins Code/Value and Subcode/Value with a space, for example "env:Sender
    /// m:BadInput"; SOAP 1.1 reads faultcode. Returns "" when there is no fault.
    /// </summary>
    public String go() {
      String faultCode = "";
      switch (A()) {

        case 1:
          if (xmlParser.GQ("/Envelope/Body/Fault/Code/Value")) {
            xmlParser.GC("/Envelope/Body/Fault/Code/Value");
            faultCode = xmlParser.Wc();
            if (xmlParser.GQ("../Subcode/Value")) {
              xmlParser.GC("../Subcode/Value");
              faultCode = faultCode + " " + xmlParser.Wc();
            }
          }
          break;

        default:
          if (xmlParser.GQ("/Envelope/Body/Fault/faultcode")) {
            xmlParser.GC("/Envelope/Body/Fault/faultcode");
            faultCode = xmlParser.Wc();
          }
          break;

      }
      return faultCode;
    }

    public String gK() {
      switch (A()) {

        case 1:
          if (xmlParser.GQ("/Envelope/Body/Fault/Reason/Text")) {
            xmlParser.GC("/Envelope/Body/Fault/Reason/Text");
            return xmlParser.Wc();
          }
          break;

        default:
          if (xmlParser.GQ("faultstring")) {
            xmlParser.GC("faultstring");
            return xmlParser.Wc();
          }
          break;

      }
      return "";
    }

    public String gA() {
      switch (A()) {

        case 1:
          if (xmlParser.GQ("/Envelope/Body/Fault/Role")) {
            xmlParser.GC("/Envelope/Body/Fault/Role");
            return xmlParser.Wc();
          }
          break;

        default:
          if (xmlParser.GQ("/Envelope/Body/Fault/faultactor")) {
            xmlParser.GC("/Envelope/Body/Fault/faultactor");
            return xmlParser.Wc();
          }
          break;

      }
      return "";
    }

    public override void QB(int statusCode, string description) {
      if (events != null)
        events.FireConnected(statusCode, description);
    }

    public override void NN(string connectionEvent, int statusCode, string description, string extra) {
      if (events != null)
        events.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    public override void QE(string location, bool[] accept) {
      if (events != null)
        events.FireRedirect(location, accept);
    }

    /// <summary>
    /// The base class handles the disconnect before the owner is told.
    /// </summary>
    public override void QQ(int statusCode, string description) {

      base.QQ(statusCode, description);
      if (events != null) {
        events.FireDisconnected(statusCode, description);
      }
    }

    public override void Qp(string field, string value) {
      if (events != null)
        events.FireHeader(field, value);
    }

    public override void jM(string name, string value, string expires, string domain, string path, bool secure) {
      if (events != null)
        events.FireSetCookie(name, value, expires, domain, path, secure);
    }

    /// <summary>
    /// Only direction 1 is reported to the owner, here and in BT and WW.
    /// </summary>
    public override void WT(int direction) {
      if (direction == 1)
        if (events != null)
          events.FireStartTransfer(direction);
    }

    /// <summary>
    /// Passes vnm[direction].X(bytesTransferred) to the owner in place of the text argument.
    /// </summary>
    public override void BT(int direction, long bytesTransferred, byte[] text) {
      if (direction == 1)
        if (events != null)
          events.FireTransfer(direction, bytesTransferred, vnm[direction].X(bytesTransferred));
    }

    public override void WW(int direction) {
      if (direction == 1)
        if (events != null)
          events.FireEndTransfer(direction);
    }

    public override void FireError(int errorCode, String description) {
      if (events != null)
        events.FireError(errorCode, description);
    }

    public override void BS(int logLevel, string message, string logType) {
      if (events != null) {
        events.FireLog(logLevel, message, logType);
      }
    }

  }

  /// <summary>
  /// One parameter: a name, raw attribute text and a value kept in a UTF-8 euL buffer, so gt can
  /// copy the value as byte ranges of length Y().
  /// </summary>
  internal sealed class Mxu : euQ {
    private String name;
    private String attributes;
    private euL value = new euL();

    public Mxu() : this("", "", "") {
    }

    public Mxu(String paramName, String paramValue) : this(paramName, paramValue, "") {
    }

    public Mxu(String paramName, String paramValue, String paramAttrs) {
      name = paramName;
      value.o("UTF-8");
      value.l(paramValue);
      attributes = paramAttrs;
    }

    public String g() {
      return name;
    }

    public String X() {
      return value.t();
    }

    /// <summary>
    /// The second argument to value.P is an end position, so offset 65536 with length 100 requests
    /// the range 65536 to 65636.
    /// </summary>
    public byte[] DW(int offset, int length) {
      return value.P(offset, offset + length);
    }

    public int Y() {
      return value.m();
    }

    public String m() {
      return attributes;
    }

    public void g(String paramName) {
      name = paramName;
    }

    public void X(String paramValue) {
      value.l(paramValue);
    }

    public void Y(String paramAttrs) {
      attributes = paramAttrs;
    }

    /// <summary>
    /// MemberwiseClone is shallow, so a clone shares the same euL value buffer with the original;
    /// X(string) on either one changes the value both see.
    /// </summary>
    public override object Clone() {
      return MemberwiseClone();
    }
  }
}
