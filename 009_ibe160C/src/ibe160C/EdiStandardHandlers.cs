/*
 * Serves the HTTP and stream side of an EDI engine and defines the EDIFACT delimiters and envelope
 * segments. MultipartBodyStream builds a multipart body one byte at a time from a small state
 * machine. LoggingWriteStream copies every written block to an engine stream and, under a name, to
 * a second object. HttpContextRequest captures headers and the whole body from the current ASP.NET
 * request, or takes both from the caller. EdiDelimiters holds seven delimiter characters and
 * escapes values; EdiStandardHandler adds a tag table and padded field output, and
 * EdifactStandardHandler supplies EDIFACT defaults, parses UNA and UNB, and builds syntax 3 and 4
 * envelope definitions.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;

namespace ibe160C
{
/// <summary>
/// Read-only, forward-only stream whose bytes all come from U(). Length and Position report 0
/// however much has been read, so callers must keep reading until Read returns 0.
/// </summary>
sealed class MultipartBodyStream : Stream
{
  /// <summary>
  /// Part being written. It starts as sendReceiveObj.VV(), moves to the next entry of pX() after
  /// each part, and becomes null when those run out.
  /// </summary>
  private IEm elementObj = null;
  /// <summary>
  /// Position in pX() of the current part; -1 while the first part, taken from VV(), is being
  /// written.
  /// </summary>
  private int elementIndex = -1;
  /// <summary>
  /// State of U(): 0 is boundary text, 1-2 are CR LF after it or the closing two hyphens, 3 is part
  /// bytes, 4-5 are CR LF after a part, 6-7 are the final CR LF, and 8 is the end.
  /// </summary>
  private int writeMode = 0;
  private IEK sendReceiveObj = null;
  /// <summary>
  /// Boundary line: the value of pR() with two hyphens in front. It is emitted before every part
  /// and once more before the closing hyphens.
  /// </summary>
  private string elementBottom = null;
  /// <summary>
  /// Index of the next character of elementBottom to emit in state 0.
  /// </summary>
  private int pos = 0;

  public MultipartBodyStream(IEK sendReceiveObj)
  {
    this.sendReceiveObj = sendReceiveObj;
    this.elementObj = this.sendReceiveObj.VV();

    elementIndex = -1;
    pos = 0;
    elementBottom = "--" + this.sendReceiveObj.pR();
  }

  /// <summary>
  /// Returns the next body byte, or -1 once everything has been emitted. For one part P and
  /// boundary B the output is --B CR LF, P's bytes, CR LF, --B-- CR LF. States 0 and 3 call U()
  /// again on their transition, so no call comes back without a byte.
  /// </summary>
  public int U() {
    int bi = -1;

    switch (writeMode)
    {
      case 0:
        if ((pos >= 0) && (pos < elementBottom.Length))
        {
          bi = elementBottom[pos];
          pos++;
        }
        else
        {
          pos = 0;
          writeMode++;
          bi = U();
        }
        break;

      case 1:
        // A null part means the list is exhausted, so the boundary is closed with two hyphens
        // instead of CR LF.
        if (elementObj != null)
        {
          bi = 13;
        }
        else
        {
          bi = 45;
        }

        writeMode++;
        break;

      case 2:
        if (elementObj != null)
        {
          bi = 10;
            writeMode++;
        }
        else
        {
          bi = 45;
          writeMode = 6;
        }
        break;

      case 3:
        // This state is reached only with a non-null part; a negative result from i() ends that
        // part's content.
        bi = elementObj.i();
        if (bi < 0)
        {
          writeMode = 4;
          bi = U();
        }
        break;

      case 4:
        bi = 13;
        writeMode++;
        break;

      case 5:
        bi = 10;
        writeMode = 0;

        // The next part is chosen before the boundary is written again, so states 1 and 2 can tell
        // whether another part follows.
        elementIndex++;
        if ((elementIndex >= 0) && (elementIndex < sendReceiveObj.pX().j()))
        {
          elementObj = (IEm)sendReceiveObj.pX().T(elementIndex);
        }
        else
        {
          elementObj = null;
        }
        break;

      case 6:
        bi = 13;
        writeMode++;
        break;

      case 7:
        bi = 10;
        writeMode = 8;
        break;

      default:
          // State 8 and beyond mean the body is complete, and every later call keeps returning -1.
          bi = -1;
        break;
    }

    return bi;
  }

  /// <summary>
  /// Copies bytes from U() into ba starting at offset. It stops after count bytes or at the end of
  /// the body and returns how many were copied, which is 0 once the body is done.
  /// </summary>
  public override int Read(byte[] ba, int offset, int count) {
    int bc = 0;
    for (int z = offset; ((z < (offset + count)) && (true)); z++)
    {
      int i = U();
      if (i < 0)
      {
        break;
      }
      ba[z] = (byte)i;
      bc++;
    }

    return bc;
  }

  public override bool CanRead
  {
    get { return true; }
  }

  public override bool CanSeek
  {
    get { return false; }
  }

  public override bool CanWrite
  {
    get { return false; }
  }

  public override void Flush()
  {
  }

  public override long Length
  {
    get { return 0; }
  }

  public override long Position
  {
    get
    {
      return 0;
    }
    set
    {
      throw new NotSupportedException();
    }
  }

  public override long Seek(long offset, SeekOrigin origin)
  {
    throw new NotSupportedException();
  }

  public override void SetLength(long value)
  {
    throw new NotSupportedException();
  }

  public override void Write(byte[] buffer, int offset, int count)
  {
    throw new NotSupportedException();
  }
}

/// <summary>
/// Write-only stream that sends each block to txStream and then to fileSC under _Name; reading and
/// seeking are not supported.
/// </summary>
sealed class LoggingWriteStream : Stream
{

  private tz fileSC;
  private EngineStream txStream;
  private string _Name = "";

  /// <summary>
  /// Comment writes c to fileSC before any data passes through.
  /// </summary>
  public LoggingWriteStream(EngineStream s, tz fsc, string n, string c)
  {
    txStream = s;
    fileSC = fsc;
    _Name = n;
    Comment(c);
  }

  public override void Write(byte[] buffer, int offset, int count)
  {
    // The engine stream receives the bytes first, then the same range goes to fileSC.J tagged with
    // _Name.
    txStream.Q(buffer, offset, count);
    fileSC.J(_Name, buffer, offset, count);
  }

  public override bool CanRead
  {
    get { return false; }
  }

  public override bool CanSeek
  {
    get { return false; }
  }

  public override bool CanWrite
  {
    get { return true; }
  }

  public override void Flush()
  {
  }

  public override long Length
  {
    get { throw new NotSupportedException(); }
  }

  public override long Position
  {
    get
    {
      throw new NotSupportedException();
    }
    set
    {
      throw new NotSupportedException();
    }
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    throw new NotSupportedException();
  }

  public override long Seek(long offset, SeekOrigin origin)
  {
    throw new NotSupportedException();
  }

  public override void SetLength(long value)
  {
    throw new NotSupportedException();
  }

  /// <summary>
  /// Writes c to fileSC under _Name, padded so it ends with a blank line. "abc" becomes abc CR LF
  /// CR LF, abc CR LF gains one more CR LF, and text already ending in two pairs is left as is.
  /// </summary>
  private void Comment(string c)
  {
    // Nothing is written when fileSC is null, when its hV() check returns false, or when c is null
    // or empty.
    if (fileSC == null || !fileSC.hV()) {
      return;
    }

    if (c == null || c.Length == 0)
    {
      return;
    }

    byte[] temp_bytes;

    if (!c.EndsWith("\r\n\r\n"))
    {
      if (c.EndsWith("\r\n"))
      {
        c = c + "\r\n";
      }
      else
      {
        c = c + "\r\n\r\n";
      }
    }

    temp_bytes = Pb.Dy(c);
    fileSC.J(_Name, temp_bytes, 0, temp_bytes.Length);
  }
}


  /// <summary>
  /// Holds one request's headers, raw body and physical application path. j(bool) captures them
  /// from the current ASP.NET request; C and n set them directly.
  /// </summary>
  sealed internal class HttpContextRequest
  {
    /// <summary>
    /// Read from HttpContext.Current when the object is constructed, not when j(bool) runs, so an
    /// instance created outside a request makes GetRequest throw 4002.
    /// </summary>
    private HttpContext http = HttpContext.Current;
    private HttpRequest req = null;
    private HeaderStore headers = new HeaderStore();
    private byte[] rawpostdata = null;
    private string path = "";
    /// <summary>
    /// Set once j(bool) completes. After C or n it is true only while a non-empty body and at least
    /// one header are both present.
    /// </summary>
    private bool headersSent = false;
    /// <summary>
    /// Decides whether j() wraps the input in CrLfNormalizingStream or in a plain EngineStream.
    /// </summary>
    private bool useSendReceiveStream = false;

    /// <summary>
    /// Order matters: the mode flag must be set before ReadRawPostData opens the input through j(),
    /// and req must be set before headers and body are read.
    /// </summary>
    public void j(bool useSendReceiveStream)
    {
      Reset();

      this.useSendReceiveStream = useSendReceiveStream;

      req = GetRequest();
      
      path = req.PhysicalApplicationPath;

      ReadHeaders();
      ReadRawPostData();

      headersSent = true;
    }

    private HttpRequest GetRequest()
    {
      HttpContext t = http;
      if (t == null)
      {
        throw new EdiEngineException(4002, "Cannot obtain HTTP request context;");
      }
      
      return t.Request;
    }

    /// <summary>
    /// Clears the captured request, body, headers and path; useSendReceiveStream is kept.
    /// </summary>
    private void Reset()
    {
      req = null;
      rawpostdata = null;
      headers.b();
      headersSent = false;
      path = "";
    }

  public bool P()
  {
    return headersSent;
  }

  /// <summary>
  /// Opens a new wrapper over req.InputStream on each call; an IOException becomes
  /// EdiEngineException 4001.
  /// </summary>
  public EngineStream j()
  {
    try
    {
      if (useSendReceiveStream)
      {
        // The cast to EngineStream must succeed for the send-receive wrapper to be used.
        return new CrLfNormalizingStream((EngineStream)req.InputStream);
      }
      else
      {
        return new EngineStream(req.InputStream);
      }

    }
    catch(IOException)
    {
      throw new EdiEngineException(4001, "Cannot obtain HTTP request input stream;");
    }
  }

  private void ReadHeaders()
  {
    headers.b();

    // A header name with several values adds one entry per value, in the order GetValues returns
    // them.
    NameValueCollection hKeys = req.Headers;

    string[] keys = hKeys.AllKeys;

    foreach (string key in keys)
    {
      string[] values = hKeys.GetValues(key);

      foreach (string v in values)
      {
         headers.v(key, v);
      }
    }
  }


  /// <summary>
  /// Drains the input in 4096-byte chunks until k returns 0 or less, then keeps the collected
  /// bytes; an IOException becomes EdiEngineException 305.
  /// </summary>
  private void ReadRawPostData()
  {
    try
    {
      ByteBuffer os = new ByteBuffer();

      EngineStream i = this.j();
      byte[] buf = new byte[4096];

      int read = 0;
      while ((read = (i.k(buf, 0, buf.Length))) > 0)
      {
        os.o(buf, 0, read);
      }

      rawpostdata = os.S();

    }
    catch(IOException)
    {
      throw new EdiEngineException(305, "Cannot read data from HTTP request.");
    }

  }

  public string d()
  {
    return path;
  }

  /// <summary>
  /// Returns the body, reading it from the request on first use if it is not held yet; with neither
  /// a body nor a request, um.X is returned.
  /// </summary>
  public byte[] i()
  {
    if (rawpostdata == null)
    {
      if (req == null)
      {
        return um.X;
      }

      ReadRawPostData();
    }
    return rawpostdata;
  }


  public HeaderStore m()
  {
    return headers;
  }




  /// <summary>
  /// Replaces the body with p; null and empty are both stored as null. Only the first of C and n
  /// after a capture resets, so the two can be called in either order and the later call keeps what
  /// the earlier one stored.
  /// </summary>
  public void C(byte[] p)
  {
    if (req != null) Reset();

    if ((p == null) || (p.Length == 0))
    {
      rawpostdata = null;
    }
    else
    {
      rawpostdata = p;
    }

    // For example, a 10-byte body with no headers gives false; the same body after n added one
    // header gives true.
    headersSent = ((rawpostdata != null) && (rawpostdata.Length > 0) && (headers.U().j() > 0));
  }


  /// <summary>
  /// Replaces all headers with the v() and C() pair of each HeaderField in h; a null h leaves the
  /// store empty.
  /// </summary>
  public void n(EngineArrayList h)
  {
    if (req != null) Reset();

    headers.b();

    if (h != null)
    {
      for (int z = 0; ((z < h.j()) && (true)); z++)
      {
        HeaderField a = (HeaderField)h.T(z);
        headers.v(a.v(), a.C());
      }
    }

    headersSent = ((rawpostdata != null) && (rawpostdata.Length > 0) && (headers.U().j() > 0));
  }

  /// <summary>
  /// Builds a new list with one HeaderField per key from headers.U(), each holding headers.G for
  /// that key.
  /// </summary>
  public EngineArrayList U()
  {
    EngineArrayList h = new EngineArrayList();
    EngineArrayList m = headers.U();

    for (int z = 0; z < m.j(); z++)
    {
      string a = (string)m.T(z);

      h.Add(new HeaderField(a, headers.G(a)));
    }
    return h;
  }

}

  /// <summary>
  /// Seven delimiter characters for one interchange, where '\0' means not set; the predicates below
  /// classify a character against them.
  /// </summary>
  sealed internal class EdiDelimiters : uK {
    private char segmentTerminator;
    private char elementSeparator;
    private char componentSeparator;
    private char subComponentSeparator;
    private char repetitionSeparator;
    private char releaseChar;
    private char secondaryElementSeparator;
    
    public EdiDelimiters() {
      segmentTerminator = '\0';
      elementSeparator = '\0';
      componentSeparator = '\0';
      subComponentSeparator = '\0';
      repetitionSeparator = '\0';
      releaseChar = '\0';
      secondaryElementSeparator = '\0';
    }

    public char y() {
      return releaseChar;
    }

    public void T(char cr) {
      releaseChar = cr;
    }

    public char S() {
      return repetitionSeparator;
    }

    public void b(char s) {
      repetitionSeparator = s;
    }

    public char b() {
      return componentSeparator;
    }

    public void C(char cs) {
      componentSeparator = cs;
    }

    public char l() {
      return subComponentSeparator;
    }

    public void m(char cs) {
      subComponentSeparator = cs;
    }

    public char i() {
      return elementSeparator;
    }

    public void P(char e) {
      elementSeparator = e;
    }

    public char m() {
      return segmentTerminator;
    }

    public void S(char g) {
      segmentTerminator = g;
    }
    
    /// <summary>
    /// Falls back to the element separator when no secondary separator is set, so this returns '\0'
    /// only when both are unset.
    /// </summary>
    public char H() {
      return (secondaryElementSeparator == '\0') ? (i()) : (secondaryElementSeparator);
    }

    public void F(char k) {
      secondaryElementSeparator = k;
    }

    /// <summary>
    /// True for the segment terminator (as tested by v) and for the element, repetition or
    /// secondary separator.
    /// </summary>
    public bool H(char c) {
      return ((v(c)) || (c == i()) || (c == S()) || (c == H()));
    }

    /// <summary>
    /// True only while all seven delimiters are still '\0', as right after construction.
    /// </summary>
    public bool j() {
    return ((segmentTerminator == '\0') && (elementSeparator == '\0') && (componentSeparator == '\0') && (subComponentSeparator == '\0') && (repetitionSeparator == '\0') && (releaseChar == '\0') && (secondaryElementSeparator == '\0'));
    }

    /// <summary>
    /// Widens H(char) by the component separator; n below also adds the sub-component separator.
    /// </summary>
    public bool r(char c) {
      return ((XT(c)) || (H(c)));
    }

    public bool n(char c) {
      return ((XX(c)) || (r(c)));
    }

    /// <summary>
    /// With no segment terminator set, CR and LF count as terminators; once one is set, only that
    /// character matches.
    /// </summary>
    public bool v(char c) {
      return (c == m()) || ((m() == '\0') && ((c == '\r') || (c == '\n')));
    }

    public bool o(char c) {
      return ((c == y()));
    }

    public bool XT(char c) {
      return (c == b());
    }

    public bool XX(char c) {
      return (c == l());
    }

    /// <summary>
    /// Matches any of the seven delimiters, the release character included; an unset delimiter is
    /// '\0', so only a '\0' in the input could match it.
    /// </summary>
    public bool Xb(char c) {
      return ((c == m()) || (c == i()) || (c == S()) || (c == H()) || (c == y()) || (c == b()) || (c == l()));
    }

    /// <summary>
    /// Writes s to outputFile with the release character before each delimiter: with '+' and
    /// release '?', A+B? becomes A?+B??. A null s writes nothing, and a delimiter with no release
    /// character set throws 0x44b.
    /// </summary>
    public void x(string s, TextBuilder outputFile) {
      
      if (s == null)
        return;
      
      int len = s.Length;
      
      for (int z = 0; ((z < len) && (true)); z++)
      {
        char c = s[z];
        if (Xb(c))
        {
          if (y() == '\0')
          {
            throw new EdiEngineException(0x44b, "A delimiter is present in the document (" + c + "), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (" + c + ") from the values to translate this document.");
          }
          outputFile.hg(y());
        }
        outputFile.hg(c);
      }
    }


    /// <summary>
    /// Copies the base uK state first, then all seven delimiters; other is only read.
    /// </summary>
    public void cc(EdiDelimiters other) {
      base.cc(other);
      segmentTerminator = other.segmentTerminator;
      elementSeparator = other.elementSeparator;
      componentSeparator = other.componentSeparator;
      subComponentSeparator = other.subComponentSeparator;
      repetitionSeparator = other.repetitionSeparator;
      releaseChar = other.releaseChar;
      secondaryElementSeparator = other.secondaryElementSeparator;
    }

  }

  /// <summary>
  /// Base for a standard's envelope handling. It owns the delimiter set, a six-entry tag table p
  /// and the flag cr, and leaves segment reading, control numbers and definitions to subclasses.
  /// </summary>
  abstract internal class EdiStandardHandler : uK {
    /// <summary>
    /// Filled by QN at construction and on each reset. j() hands out this same instance, so changes
    /// made through it are seen by the handler.
    /// </summary>
    private EdiDelimiters dat = new EdiDelimiters();
    /// <summary>
    /// Tag table read at indexes 0 to 5 by G, y, q, S, o and e; a subclass must fill it before any
    /// of those are called.
    /// </summary>
    protected internal string[] p;
    private string cn = "";
    private string co = "http://www.nsoftware.com";
    private bool cr = false;

    public abstract int pg();

    public abstract void QN(EdiDelimiters o);

    public abstract string QB(EdiSegment t);

    public abstract string Qf(EdiSegment t);

    public abstract string QJ(EdiSegment t);

    public abstract string Qu(EdiSegment t);

    public abstract void QD(EdiSegment t);

    public abstract EdiSegment QM(string t);

    public abstract EdifactSegment QW(string t);

    public abstract string ph();

    public abstract void Qa(EdiSegment t);

    public abstract void Qz(EdiSegment t);

    public abstract void cB(EdifactMessageDescriptor bf, string t, EdiSegment o);

    public abstract void ps(EdiSegment t);

    /// <summary>
    /// QN is virtual and runs here, before the subclass constructor body, so an override must not
    /// depend on the subclass's own fields.
    /// </summary>
    public EdiStandardHandler() {
      QN(dat);
      co = "http://www.nsoftware.com";
      cr = false;
    }

    public virtual void pE() {
      // QN sets only the delimiters it assigns; any other delimiter keeps its previous value
      // across this reset.
      QN(dat);
      cn = "";
      co = "http://www.nsoftware.com";
      QY(false);
    }

    public virtual string pO() {
      return cn;
    }

    protected internal virtual void QL(string o) {
      cn = o;
    }


    public EdiDelimiters j() {
      return dat;
    }

    protected internal virtual void QI(EdiDelimiters c) {
      dat.cc(c);
    }

    public string r() {
      return co;
    }

    public void w(string n) {
      co = n;
    }

    public bool m() {
      return cr;
    }

    public virtual void QY(bool s) {
      cr = s;
    }

    /// <summary>
    /// S, i, l, q, d and b compare a tag with p[0] to p[5] through Iul.T, in the same order as G to
    /// e.
    /// </summary>
    public bool S(string s) {
      return Iul.T(G(),s);
    }

    public bool i(string s) {
      return Iul.T(y(),s);
    }

    public bool l(string s) {
      return Iul.T(q(),s);
    }

    public bool q(string s) {
      return Iul.T(S(),s);
    }

    public bool d(string s) {
      return Iul.T(o(),s);
    }

    public bool b(string s) {
      return Iul.T(e(),s);
    }

    public string G() {
      return p[0];
    }

    public string y() {
      return p[1];
    }

    public string q() {
      return p[2];
    }

    public string S() {
      return p[3];
    }

    public string o() {
      return p[4];
    }

    public string e() {
      return p[5];
    }

    public virtual void pk() {
      QN(dat);
      cn = "";
      co = "http://www.nsoftware.com";
      QY(false);
    }

    /// <summary>
    /// By default the value is read from the segment through QM(1).
    /// </summary>
    public virtual string pc(EdiSegment s) {
      return s.QM(1);
    }

    public virtual bool pQ() {
      return true;
    }

    public virtual bool pp() {
    return true;
    }

    public virtual bool pV() {
      return true;
    }

    public virtual bool pX() {
      return true;
    }

    public virtual bool pR() {
    return true;
    }

    public virtual bool pE(EdiSegment s) {
    return false;
    }

    public virtual bool pt() {
    return true;
    }

    public virtual int pL() {
      return -1;
    }

    public virtual EdiStandardHandler pI() {
      return null;
    }

    /// <summary>
    /// Gives a the definition for tag p[5] (UNZ for EDIFACT), passes nc to H at index 0, and, when
    /// pt() is true, passes the value Qf takes from o to y at index 1.
    /// </summary>
    public virtual void cf(EdiSegment o, EdiSegment a, int nc) {
      a.QL(QW(p[5]));
      string fc = Qf(o);
      a.H(0, nc);
      if (pt()) {
        a.y(1, fc);
      }
    }

    /// <summary>
    /// Same steps as cf, using tag p[4] (UNE for EDIFACT) and the value from QJ.
    /// </summary>
    public virtual void cJ(EdiSegment o, EdiSegment a, int nc) {
      a.QL(QW(p[4]));
      string fc = QJ(o);
      a.H(0, nc);
      if (pt()) {
        a.y(1, fc);
      }
    }

    /// <summary>
    /// Prefers the definition bf gives for p[3] (UNT for EDIFACT), falling back to QN(p[3]) when bf
    /// is null or has none. Then nc goes to index 0, and Qu(a) goes to index 1 if pt() allows.
    /// </summary>
    public virtual void cg(EdifactMessageDescriptor bf, EdiSegment a, EdiSegment moci, int nc) {
      bool g = false;

      if (bf != null)
      {
        EdifactSegment ob = bf.F(p[0x3]);
        if (ob != null)
        {
          moci.QL(ob);
          g = true;
        }
      }

      if (!g)
      {
        moci.QN(p[0x3]);
      }

      string y = Qu(a);
      moci.H(0, nc);

      if (pt())
      {
        moci.y(1, y);
      }
    }

    /// <summary>
    /// Padding still needed: the width from i.b() minus the text length. A negative result makes A
    /// write nothing.
    /// </summary>
    public static int T(IJO i, string t)
    {
      return i.b() - t.Length;
    }

    /// <summary>
    /// Writes fld according to cw.U(). With no cw, or type 3, the text is escaped through iub.x.
    /// Types 1 and 3 are padded with trailing spaces, type 4 with leading zeros, and any other type
    /// is written as is.
    /// </summary>
    public static void v(IJO cw, string fld, EdiDelimiters iub, TextBuilder kio)
    {
      string t;

      if (cw == null)
      {
        iub.x(fld, kio);
      }
      else
      {
        t = fld;

        switch (cw.U())
        {
          case 3:
            iub.x(t, kio);
            // Padding uses the unescaped length of fld, so release characters added by x do not
            // count toward the width.
            A(T(cw, fld), ' ', kio);
            break;

          case 1:
            kio.hg(t);
            A(T(cw, fld), ' ', kio);
            break;

          // Zeros go between a leading minus and the rest. Their count is width minus length plus
          // one: width 5 and -12 give 3 zeros.
          case 4:
            if (t.StartsWith("-"))
            {
              kio.hg('-');
              t = Pb.fE(t, 1);
              A(T(cw, fld) + 1, '0', kio);
              kio.hg(t);
            }
            else
            {
              A(T(cw, fld), '0', kio);
              kio.hg(t);
            }
            break;

          default:
            kio.hg(t);
            break;
        }
      }
    }

    /// <summary>
    /// Writes c length times; a zero or negative length writes nothing.
    /// </summary>
    public static void A(int length, char c, TextBuilder outputFile) {
      while (length-- > 0) {
        outputFile.hg(c);
      }
    }
  }

  /// <summary>
  /// EDIFACT handler: default delimiters, UNA and UNB parsing, a message name taken from UNH, and
  /// two sets of envelope definitions chosen by syntax version.
  /// </summary>
  sealed internal class EdifactStandardHandler : EdiStandardHandler {
    /// <summary>
    /// Syntax version read from UNB; values below 4 make QW return the syntax 3 definitions.
    /// </summary>
    private int versionNumber;
    private string releaseNumber;
    private IuE headerParser = new IuE();
    /// <summary>
    /// Syntax 3 and syntax 4 definitions of the four envelope segments, rebuilt together by
    /// BuildSegments.
    /// </summary>
    private EdifactSegment unbSyntax3 = new EdifactSegment();
    private EdifactSegment ungSyntax3 = new EdifactSegment();
    private EdifactSegment uneSyntax3 = new EdifactSegment();
    private EdifactSegment unzSyntax3 = new EdifactSegment();
    private EdifactSegment unbSyntax4 = new EdifactSegment();
    private EdifactSegment ungSyntax4 = new EdifactSegment();
    private EdifactSegment uneSyntax4 = new EdifactSegment();
    private EdifactSegment unzSyntax4 = new EdifactSegment();
    
    /// <summary>
    /// InitSegmentTags fills the table the base tag accessors read; BuildSegments fills the
    /// definitions QW returns.
    /// </summary>
    public EdifactStandardHandler() {
      versionNumber = 1;
      releaseNumber = "UN";
      headerParser.e(null);
      InitSegmentTags();
      BuildSegments();
    }

    public override void pE() {
      versionNumber = 1;
      base.pE();
      headerParser.e(null);
    }

    public override int pg() {
      return 1;
    }

    public int U() {
      return versionNumber;
    }

    public void w(int vn) {
      versionNumber = vn;
    }

    public string m() {
      return releaseNumber;
    }

    public void S(string rn) {
      releaseNumber = rn;
    }

    /// <summary>
    /// A repetition separator given as a space is stored as unset before the delimiters are copied.
    /// </summary>
    protected internal override void QI(EdiDelimiters c) {
      SetRepetitionSeparator(c, c.S());
      base.QI(c);
    }

    /// <summary>
    /// The definitions depend on this flag through AddElement, so they are rebuilt only when its
    /// value actually changes.
    /// </summary>
    public override void QY(bool s) {
      if (s != base.m()) {
        base.QY(s);
        BuildSegments();
      }
    }

    /// <summary>
    /// Defaults: ' ends segments, + separates elements, : separates components, * marks repetition
    /// and ? is the release character. The sub-component and secondary separators are not touched.
    /// </summary>
    public override void QN(EdiDelimiters o) {
      o.P('+');
      o.S('\'');
      o.C(':');
      o.b('*');
      o.T('?');
    }

    public override string Qf(EdiSegment t) {
      return t.QM(4);
    }

    public override string QJ(EdiSegment t) {
      return t.QM(4);
    }

    public override string Qu(EdiSegment t) {
      return t.QM(0);
    }

    /// <summary>
    /// Returns the first component of value 1 when it has components, otherwise its whole text.
    /// </summary>
    public override string QB(EdiSegment t) {
      Ivm seg = t.Qu(1);

      if (seg.Qr() > 0) {
        return seg.m(0).l();
      }
      else {
        return seg.i();
      }
    }

    public override void pk() {
      versionNumber = 1;
      releaseNumber = "UN";
      base.pk();
      headerParser.F();
    }

    /// <summary>
    /// For UNH, joins components 1 and 2 of value 1 into the name kept by QL, so D and 96A give
    /// D96A. Without component 2 only component 1 is used, and fewer than two components leave the
    /// name unchanged.
    /// </summary>
    public override void QD(EdiSegment t) {
      Ivm seg;
      int len;
      Ivg rc;
      string cn;
      
      if ("UNH".Equals(t.T())) {
        seg = t.Qu(1);
        len = seg.Qr();
        
        if (len >= 2) {
          rc = seg.m(1);
          cn = rc.l();
          if (len >= 3) {
            rc = seg.m(2);
            cn += rc.l();
          }
          QL(cn);
        }
      }
    }

    /// <summary>
    /// Picks the syntax 3 or 4 definition by versionNumber; any tag other than UNB, UNG, UNE or UNZ
    /// gives null.
    /// </summary>
    public override EdifactSegment QW(string t) {
      if ("UNB".Equals(t)) {
        return (versionNumber < 4) ? unbSyntax3 : unbSyntax4;
      }
      else if ("UNG".Equals(t)) {
        return (versionNumber < 4) ? ungSyntax3 : ungSyntax4;
      }
      else if ("UNE".Equals(t)) {
        return (versionNumber < 4) ? uneSyntax3 : uneSyntax4;
      }
      else if ("UNZ".Equals(t)) {
        return (versionNumber < 4) ? unzSyntax3 : unzSyntax4;
      }
      else
      return null;
    }

    /// <summary>
    /// A UNA string only updates the delimiters and yields null; anything else must be a UNB
    /// header.
    /// </summary>
    public override EdiSegment QM(string t) {
      if (t.StartsWith("UNA")) {
        return ReadServiceStringAdvice(t);
      }
      else {
        return ReadInterchangeHeader(t);
      }
    }

    /// <summary>
    /// Builds the service string advice from the current delimiters, with '.' fixed as the sixth
    /// character. The defaults give UNA:+.?*' and an unset terminator is left off.
    /// </summary>
    public override string ph() {
      EdiDelimiters o = j();
      string cn = "UNA" + o.b() + o.i() + '.' + o.y() + RepetitionOrSpace(o);
      char c = o.m();
      if (c != 0) {
        cn = cn + c;
      }
      return cn;
    }

    public override void Qa(EdiSegment t) {
      t.QL(QW("UNB"));
    }

    public override void Qz(EdiSegment t) {
      t.QL(QW("UNG"));
    }

    /// <summary>
    /// Fills value 1 of the message header. Component 0 is t, components 1 and 2 are pO() cut at
    /// [0,1) and [1,4), and component 3 is the release number; pO() D96A with release UN gives
    /// t:D:96A:UN.
    /// </summary>
    public override void cB(EdifactMessageDescriptor bf, string t, EdiSegment o) {
      string rn;
      if (bf != null) {
        o.QL(bf.QW(0));
      }
      else {
        o.QN("UNH");
      }
      o.e(1, 0, t);
      rn = pO();
      if (rn != null && rn.Length >= 1) {
        o.e(1, 1, Pb.W(rn, 0, 1));
      }
      if (rn != null && rn.Length >= 4) {
        o.e(1, 2, Pb.W(rn, 1, 4));
      }
      o.e(1, 3, this.m());
    }

    /// <summary>
    /// Tags matching p[0] or p[1] (UNB, UNG) need t.QD(4) to be true, and p[2] (UNH) needs t.QD(0).
    /// Otherwise the exception built by Iul.TT, naming Control Number, is thrown. Other tags are
    /// not checked.
    /// </summary>
    public override void ps(EdiSegment t) {
      if (base.S(t.T())) {
        if (!t.QD(4)) {
          throw Iul.TT(t.x(), "Control Number");
        }
      }
      else if (base.i(t.T())) {
        if (!t.QD(4)) {
          throw Iul.TT(t.x(), "Control Number");
        }
      }
      else if (base.l(t.T())) {
        if (!t.QD(0)) {
          throw Iul.TT(t.x(), "Control Number");
        }
      }
    }

    /// <summary>
    /// m writes the parsed delimiters straight into the handler's own set, which is then passed
    /// through QI.
    /// </summary>
    private EdiSegment ReadServiceStringAdvice(string t) {
      EdiDelimiters o = j();
      m(t, o);
      QI(o);
      return null;
    }

    private EdiSegment ReadInterchangeHeader(string t) {
      if (!t.StartsWith("UNB")) {
        throw new EdiEngineException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
      }
      // The syntax version is the single character after the first component separator, e.g.
      // "UNB+UNOA:3+..." gives 3. With no separator IndexOf returns -1 and index 0 is read instead.
      int colon = t.IndexOf(j().b());
      // versionNumber must be set before QW("UNB") below, so the parser gets the definition for
      // this syntax version.
      versionNumber = Iul.v(Pb.W(t, colon + 1, colon + 2));
      headerParser.m();
      headerParser.r(j());
      headerParser.pO(QW("UNB"));
      headerParser.C(t);
      headerParser.pY();
      return headerParser.K();
    }

    /// <summary>
    /// Starts from the common definition and extends it. UNB gains a code list version and an
    /// encoding in part 0 and internal sender and recipient ids in parts 1 and 2. For both UNB and
    /// UNG, the first element of part 3, set up with 6 and 6 by DefineSegment, gets 8 through A and
    /// w. UNE and UNZ stay as defined.
    /// </summary>
    private void AddSyntax4Elements(string ep, EdifactSegment p) {
      DefineSegment(ep, p);

      if ("UNB".Equals(ep)) {
        Ivf segPart = p.P(0);
        AddElement(segPart, 1, 1, 6, true, "Service code list directory version number");
        AddElement(segPart, 3, 1, 3, true, "Character encoding, coded");
        segPart = p.P(1);
        AddElement(segPart, 3, 1, 35, true, "Interchange sender internal identification");
        AddElement(segPart, 3, 1, 35, true, "Interchange sender internal sub-identification");
        segPart = p.P(2);
        AddElement(segPart, 3, 1, 35, true, "Interchange recipient internal identification");
        AddElement(segPart, 3, 1, 35, true, "Interchange recipient internal sub-identification");
      
        segPart = p.P(3);
        IJO c = (IJO)segPart.w(0);
        c.A(8);
        c.w(8);
      }
      else if ("UNG".Equals(ep)) {
        Ivf segPart = p.P(3);
        IJO c = (IJO)segPart.w(0);
        c.A(8);
        c.w(8);
      }
    }

    /// <summary>
    /// Starts from the common definition; UNB adds a routing address to parts 1 and 2, and the
    /// other tags stay unchanged.
    /// </summary>
    private void AddSyntax3Elements(string s, EdifactSegment dp) {
      DefineSegment(s, dp);

      if ("UNB".Equals(s)) {
        Ivf segPart = dp.P(1);
        AddElement(segPart, 3, 1, 14, true, "Address for reverse routing");
        segPart = dp.P(2);
        AddElement(segPart, 3, 1, 14, true, "Routing address");
      }
    }

    /// <summary>
    /// Names the tag via QI and F, then adds values in order. Entries opened by p.x are filled
    /// through P(k), where k is the entry's position: UNB5 is a plain value at position 4, so UNB6
    /// is P(5).
    /// </summary>
    private void DefineSegment(string ep, EdifactSegment p) {
      p.QI(ep);
      p.F(ep);

      if ("UNB".Equals(ep)) {
        p.x("UNB1", false, "SYNTAX IDENTIFIER");
        Ivf segPart = p.P(0);
        AddElement(segPart, 1, 4, 4, false, "Syntax identifier");
        AddElement(segPart, 3, 1, 1, false, "Syntax version number");
        p.x("UNB2", false, "INTERCHANGE SENDER");
        segPart = p.P(1);
        AddElement(segPart, 3, 1, 35, false, "Interchange sender identification");
        AddElement(segPart, 3, 1, 4, true, "Identification code qualifier");
        p.x("UNB3", false, "INTERCHANGE RECIPIENT");
        segPart = p.P(2);
        AddElement(segPart, 3, 1, 35, false, "Interchange recipient identification");
        AddElement(segPart, 3, 1, 4, true, "Identification code qualifier");
        p.x("UNB4", false, "DATE AND TIME OF PREPARATION");
        segPart = p.P(3);
        AddElement(segPart, 5, 6, 6, false, "Date");
        AddElement(segPart, 6, 4, 4, false, "Time");
        AddElement(p, "UNB5", 3, 1, 35, false, "Interchange control reference");
        p.x("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
        segPart = p.P(5);
        AddElement(segPart, 3, 1, 14, true, "Recipient reference/password");
        AddElement(segPart, 3, 2, 2, true, "Recipient reference/password qualifier");
        AddElement(p, "UNB7", 3, 1, 14, true, "Application reference");
        AddElement(p, "UNB8", 3, 0, 1, true, "Processing priority code");
        AddElement(p, "UNB9", 4, 0, 1, true, "Acknowledgement request");
        AddElement(p, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
        AddElement(p, "UNB11", 4, 0, 1, true, "Test indicator");
      }
      else if ("UNG".Equals(ep)) {
        AddElement(p, "UNG1", 3, 1, 6, false, "Message group identification");
        p.x("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
        Ivf segPart = p.P(1);
        AddElement(segPart, 3, 1, 35, false, "Application sender identification");
        AddElement(segPart, 3, 1, 4, true, "Identification code qualifier");
        p.x("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
        segPart = p.P(2);
        AddElement(segPart, 3, 1, 35, false, "Application recipient identification");
        AddElement(segPart, 3, 1, 4, true, "Identification code qualifier");
        p.x("UNG4", false, "DATE AND TIME OF PREPARATION");
        segPart = p.P(3);
        AddElement(segPart, 5, 6, 6, false, "Date");
        AddElement(segPart, 6, 4, 4, false, "Time");
        AddElement(p, "UNG5", 3, 1, 14, false, "Group reference number");
        AddElement(p, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
        p.x("UNG7", true, "MESSAGE VERSION");
        segPart = p.P(6);
        AddElement(segPart, 3, 1, 3, false, "Message version number");
        AddElement(segPart, 3, 1, 3, false, "Message release number");
        AddElement(segPart, 3, 1, 6, true, "Association assigned code");
        AddElement(p, "UNG8", 3, 1, 14, true, "Application password");
      }
      else if ("UNE".Equals(ep)) {
        AddElement(p, "UNE1", 4, 1, 6, false, "Group control count");
        AddElement(p, "UNE2", 3, 1, 14, false, "Group reference number");
      }
      else if ("UNZ".Equals(ep)) {
        AddElement(p, "UNZ1", 4, 1, 6, false, "Interchange control count");
        AddElement(p, "UNZ2", 3, 1, 14, false, "Interchange control reference");
      }
    }

    /// <summary>
    /// Both overloads add one element. When the base flag is set, they also pass the element just
    /// added (the last index) and its description to Iuf.P.
    /// </summary>
    private void AddElement(EdifactSegment p, string n, int a, int b, int c, bool qm, string nv) {
      p.X(n, a, b, c, qm, nv);
      if (base.m()) {
        Iuf.P(1, (IJO)p.G(p.j() - 1), nv);
      }
    }

    private void AddElement(Ivf e, int a, int b, int c, bool qm, string eq) {
      e.T(a, b, c, qm, eq);
      if (base.m()) {
        Iuf.P(1, (IJO)e.w(e.b() - 1), eq);
      }
    }

    /// <summary>
    /// Fixes the order UNB, UNG, UNH, UNT, UNE, UNZ that the base accessors for p[0] to p[5] rely
    /// on.
    /// </summary>
    private void InitSegmentTags() {
      EdifactStandardHandler a = this;
      string[] ap = {"UNB","UNG","UNH","UNT","UNE","UNZ"};
      a.p = ap;
    }

    /// <summary>
    /// Each of the eight definitions is passed to o() and then rebuilt for both syntax versions.
    /// </summary>
    private void BuildSegments() {
      unbSyntax3.o();
      ungSyntax3.o();
      uneSyntax3.o();
      unzSyntax3.o();
      unbSyntax4.o();
      ungSyntax4.o();
      uneSyntax4.o();
      unzSyntax4.o();

      AddSyntax3Elements("UNB", unbSyntax3);
      AddSyntax3Elements("UNG", ungSyntax3);
      AddSyntax3Elements("UNE", uneSyntax3);
      AddSyntax3Elements("UNZ", unzSyntax3);
      AddSyntax4Elements("UNB", unbSyntax4);
      AddSyntax4Elements("UNG", ungSyntax4);
      AddSyntax4Elements("UNE", uneSyntax4);
      AddSyntax4Elements("UNZ", unzSyntax4);
    }

    /// <summary>
    /// An unset repetition separator is written as a space in UNA; SetRepetitionSeparator below
    /// maps the space back to unset.
    /// </summary>
    private static char RepetitionOrSpace(EdiDelimiters iub) {
      return iub.S() == 0 ? ' ' : iub.S();
    }


    private static void SetRepetitionSeparator(EdiDelimiters o, char v) {
      if (v != ' ') {
        o.b(v);
      }
      else {
        o.b('\0');
      }
    }

    /// <summary>
    /// Reads UNA by position: 3 component, 4 element, 5 skipped, 6 release, 7 repetition, 8
    /// optional terminator. UNA:+.? ' gives ':', '+', '?', no repetition and ' as terminator. Fewer
    /// than eight characters make the indexer throw.
    /// </summary>
    public static void m(string s, EdiDelimiters o) {
      int i = 3;
      o.C(s[i++]);
      o.P(s[i++]);
      i++;
      o.T(s[i++]);
      SetRepetitionSeparator(o, s[i++]);
      char terminator = '\0';
      if (s.Length > i)
      {
        terminator = s[i];
        // A line break right after UNA is not taken as the terminator; the terminator stays unset,
        // so v() then treats CR and LF as segment ends.
        if (terminator == '\r' || terminator == '\n')
        {
          terminator = '\0';
        }
      }
      o.S(terminator);
    }
  }



}
