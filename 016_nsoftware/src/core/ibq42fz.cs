/*
 * Sends request XML to a local request processor or over HTTP, running each action on a dedicated
 * STA worker thread. Each public entry point copies its arguments into fields, starts the worker
 * where needed, sets the pending action ac and blocks in WaitForWorker. The worker loop e, holding
 * the monitor on the shared lock ag, sends ac to g, h, j, k or f, stores the reply in q and resets
 * ac to none. Clearing ah ends the worker loop, while an open session ticket keeps the worker
 * alive so later requests reuse that session. Status messages and logging reach the owner only
 * when it is an ibq42ci.
 */
using System;

namespace nsoftware.core {
internal class ibq42fz : ibq42ao
{
  public const int ILTCP_INTERACTION_TYPE_SENDREQUESTXML = 0;
  public const int ILTCP_INTERACTION_TYPE_GETCURRENTCOMPANYFILENAME = 1;
  public const int ILTCP_INTERACTION_TYPE_OPENSESSION = 101;
  public const int ILTCP_INTERACTION_TYPE_CLOSESESSION = 102;
  public const int ILTCP_INTERACTION_TYPE_GETHIGHESTSUPPORTEDQBXMLVERSION = 103;
  public const int ILTCP_ERR_MIC_VALIDATION = 12345;

  private const int ILTCP_ACTION_NONE = 0;
  private const int ILTCP_ACTION_SENDTOREQUESTPROCESSOR = 1;
  private const int ILTCP_ACTION_SENDTOREMOTECONNECTOR = 2;
  private const int ILTCP_ACTION_OPENSESSION = 3;
  private const int ILTCP_ACTION_CLOSESESSION = 4;
  private const int ILTCP_ACTION_POSTTOURL = 5;

  /// <summary>
  /// r holds the requested version text, which is compared with 3.0 to pick the processor and sent
  /// in the X-QBXMLVersion header; s receives the error detail when an HTTP post fails; t is the
  /// target URL of f.
  /// </summary>
  internal nsoftware.core.j2cs.ibq42d r = nsoftware.core.j2cs.ibq42d.a("");
  internal nsoftware.core.j2cs.ibq42d s = nsoftware.core.j2cs.ibq42d.a("");
  internal nsoftware.core.j2cs.ibq42d t = nsoftware.core.j2cs.ibq42d.a("");

  /// <summary>
  /// ac is the pending worker action (ILTCP_ACTION_NONE when idle), ad holds the auth flags, and ah
  /// keeps the worker loop in e running.
  /// </summary>
  internal int ac = ILTCP_ACTION_NONE;
  internal int ad = 0;
  internal bool ah = false;

  internal nsoftware.core.j2cs.ibq42d awk;// requestxml;
  internal nsoftware.core.j2cs.ibq42d n;// applicationid;
  internal nsoftware.core.j2cs.ibq42d o;// applicationname;
  internal nsoftware.core.j2cs.ibq42d p;// companyfile;
  internal nsoftware.core.j2cs.ibq42d q;// response;
  internal nsoftware.core.j2cs.ibq42d u;// url;
  /// <summary>
  /// v and w are the user and password handed to the remote-connector HTTP object in h.
  /// </summary>
  internal nsoftware.core.j2cs.ibq42d v;
  internal nsoftware.core.j2cs.ibq42d w;
  internal bool x;// interrupted;
  internal int y = 0;// timeout;
  internal int z = ILTCP_INTERACTION_TYPE_SENDREQUESTXML;// interactiontype;
  internal int aa;// connectionmode;
  internal int ab;// closedelay;
  internal ibq42d5 ae;
  internal byte[] af;// responsexmlvalidationstring;
  internal object ag;// m_lockobject;
  /// <summary>
  /// Created on demand by EnsureProcessor and set back to null when opening a connection or session
  /// fails.
  /// </summary>
  private nsoftware.core.qbrputil.ibq42j processor = null;
  internal System.Threading.Thread ai = null;
  /// <summary>
  /// Session ticket from the processor; empty means no session is open. That decides whether
  /// workers are started and stopped and whether g closes its session after one request.
  /// </summary>
  private string ticket = "";
  private string lastError = "";

  /// <summary>
  /// Leaves ag null. WaitForWorker and e lock on ag and Monitor.Enter throws on null, so any
  /// request needs the lock-object constructor.
  /// </summary>
  public ibq42fz() {
  }
  /// <summary>
  /// The auth flags go to the processor in j and, when nonzero, into the X-AcctSyncAuthFlags header
  /// in h.
  /// </summary>
  public void a(int authFlags) {
    ad = authFlags;
  }

  public int m () {
    int result = ad;
    return result;
  }

  public ibq42fz(object lockObject)
  {
	  ag = lockObject;
  }
  
  public nsoftware.core.j2cs.ibq42d l ()
  {
	  nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(ticket);
	  return result;
  }
  
  /// <summary>
  /// ac is reset before the thread starts and ah is set true, so the new loop in e begins idle;
  /// callers set ac only afterwards. The apartment is set to STA before Start because it cannot
  /// change once the thread runs.
  /// </summary>
  private void StartWorker ()
  {
	  ac = ILTCP_ACTION_NONE;
	  ah = true;
	  ai = new System.Threading.Thread(new System.Threading.ThreadStart(e));
	  ai.ApartmentState = System.Threading.ApartmentState.STA;
	  ai.Start();          
  }
  
  private nsoftware.core.j2cs.ibq42d WaitForWorker ()
	  {
		nsoftware.core.j2cs.ibq42d result;
	System.Object lockObject;
	// Takes the monitor on ag, calls ibq42j.a(ag) and then polls ae.t(100) until the worker has
	// reset ac.
	System.Threading.Monitor.Enter(lockObject = ag);
	try
	{
		nsoftware.core.j2cs.ibq42j.a(ag);
		while (ac != ILTCP_ACTION_NONE)
		{
			ae.t(100);
		}
	}
	finally
	{
		System.Threading.Monitor.Exit(lockObject);
	}
	// x is set by i(). When it is set, the result is Error: followed by ILTCP_ERR_MIC_VALIDATION;
	// otherwise it is the worker's reply in q.
	if (x)
	{
		result = nsoftware.core.j2cs.ibq42d.a("Error: " + ILTCP_ERR_MIC_VALIDATION);
		return result;
	}
	else
	{
		result = q;
		return result;
	}
	  }
  
  /// <summary>
  /// An owner of any other type leaves ae null, which also switches off FireStatus and IsLogging.
  /// </summary>
  private void SetOwner (object owner)
  {
	  if (owner is ibq42d5)
	  {
		  ae = (ibq42d5) owner;
	  }
	  else
	  {
		  ae = null;
	  }
  }
  
  private void FireStatus (nsoftware.core.j2cs.ibq42d message)
  {
    if (ae != null && ae is ibq42ci) {
      ((ibq42ci)ae).@as(message);
    }
  }

  private bool IsLogging() {
    bool result;
    if (ae != null && ae is ibq42ci) {
      result = ((ibq42ci)ae).bu();
    }
    else {
      result = false;
    }
    return result;
  }

  /// <summary>
  /// Posts requestXml to url through f on a new worker, then stops that worker by clearing ah.
  /// </summary>
  public nsoftware.core.j2cs.ibq42d a(nsoftware.core.j2cs.ibq42d requestXml, nsoftware.core.j2cs.ibq42d url, object owner)
  {
	  x = false;
	  awk = requestXml;
	  t = url;
	  SetOwner(owner);
	  StartWorker();
	  ac = ILTCP_ACTION_POSTTOURL;
	  WaitForWorker();
	  ah = false;
	  nsoftware.core.j2cs.ibq42d result = q;
	  return result;
  }
  
  /// <summary>
  /// Sends the request through the remote connector in h. Every setting is stored in a field first
  /// because h reads the fields on the worker thread.
  /// </summary>
  public nsoftware.core.j2cs.ibq42d a(nsoftware.core.j2cs.ibq42d requestXml, int interactionType, nsoftware.core.j2cs.ibq42d url, nsoftware.core.j2cs.ibq42d user, nsoftware.core.j2cs.ibq42d password, int timeout, nsoftware.core.j2cs.ibq42d applicationId, nsoftware.core.j2cs.ibq42d applicationName, nsoftware.core.j2cs.ibq42d companyFile, int connectionMode, int closeDelay, nsoftware.core.j2cs.ibq42d qbxmlVersion, byte[] validation, object owner)
	  {
		  x = false;
		  awk = requestXml;
		  z = interactionType;
		  u = url;
		  v = user;
		  w = password;
		  y = timeout;
		  n = applicationId;
		  o = applicationName;
		  p = companyFile;
		  aa = connectionMode;
		  ab = closeDelay;
		  r = qbxmlVersion;
		  af = validation;
		  SetOwner(owner);
		  StartWorker();
		  ac = ILTCP_ACTION_SENDTOREMOTECONNECTOR;
		  WaitForWorker();
		  ah = false;
		  nsoftware.core.j2cs.ibq42d result = q;
		  return result;
	  }
  
  /// <summary>
  /// Opens a session on a new worker and leaves ah true, so the worker and the processor it created
  /// stay alive for later calls.
  /// </summary>
  public nsoftware.core.j2cs.ibq42d a(nsoftware.core.j2cs.ibq42d applicationId, nsoftware.core.j2cs.ibq42d applicationName, nsoftware.core.j2cs.ibq42d companyFile, int connectionMode, object owner)
  {
	  n = applicationId;
	  o = applicationName;
	  p = companyFile;
	  aa = connectionMode;
	  SetOwner(owner);
	  StartWorker();
	  ac = ILTCP_ACTION_OPENSESSION;
	  WaitForWorker();
	  nsoftware.core.j2cs.ibq42d result = q;
	  return result;
  }
  
  /// <summary>
  /// Starts no worker and relies on the one left running by an earlier open; clearing ah after k
  /// has run lets that worker end.
  /// </summary>
  public void a(int closeDelay, object owner)
  {
	  ab = closeDelay;
	  SetOwner(owner);
	  ac = ILTCP_ACTION_CLOSESESSION;
	  WaitForWorker();
	  ah = false;
	  return;
  }
  
  public nsoftware.core.j2cs.ibq42d a(nsoftware.core.j2cs.ibq42d requestXml, int interactionType, nsoftware.core.j2cs.ibq42d applicationId, nsoftware.core.j2cs.ibq42d applicationName, nsoftware.core.j2cs.ibq42d companyFile, int connectionMode, int closeDelay, nsoftware.core.j2cs.ibq42d qbxmlVersion, object owner)
  {
	  x = false;
	  awk = requestXml;
	  z = interactionType;
	  n = applicationId;
	  o = applicationName;
	  p = companyFile;
	  aa = connectionMode;
	  ab = closeDelay;
	  r = qbxmlVersion;
	  SetOwner(owner);
	  // A worker is started only when no session is open; with a ticket, the running worker is
	  // reused.
	  if (ticket.Equals(""))
	  {
		  StartWorker();
	  }
	  // The interaction type picks the action: 101 opens a session, 102 closes it, and anything
	  // else is sent through g.
	  if (interactionType == ILTCP_INTERACTION_TYPE_OPENSESSION)
	  {
		  ac = ILTCP_ACTION_OPENSESSION;
	  }
	  else if (interactionType == ILTCP_INTERACTION_TYPE_CLOSESESSION)
	  {
		  ac = ILTCP_ACTION_CLOSESESSION;
	  }
	  else
	  {
		  ac = ILTCP_ACTION_SENDTOREQUESTPROCESSOR;
	  }
	  WaitForWorker();
	  // If no session is open after the call (a one-off request, a failed open or a close), the
	  // worker is told to stop; a successful open keeps it running.
	  if (ticket.Equals(""))
	  {
		  ah = false;
	  }
	  nsoftware.core.j2cs.ibq42d result = q;
	  return result;
  }
  
  /// <summary>
  /// Marks the call as interrupted, so WaitForWorker returns the ILTCP_ERR_MIC_VALIDATION error
  /// text, and interrupts the worker; ai is only set once StartWorker has run.
  /// </summary>
  public void i ()
  {
	  x = true;
	  ai.Interrupt();
	  return;
  }
  
   /// <summary>
   /// The worker loop runs while ah is true. Under the monitor on ag it runs the pending action,
   /// stores the reply in q and resets ac, then calls ibq42j.a on ag twice, the second time with
   /// 100.
   /// </summary>
   public void e ()
	  {
	System.Object lockObject;
	System.Threading.Monitor.Enter(lockObject = ag);
	try
	{
		while (ah)
		{
		  if (ac != ILTCP_ACTION_NONE)
		  {
			switch (ac)
			{
			  case ILTCP_ACTION_SENDTOREQUESTPROCESSOR:
				q = g();
				break;
			  case ILTCP_ACTION_SENDTOREMOTECONNECTOR:
				q = h();
				break;
			  case ILTCP_ACTION_OPENSESSION:
				q = j();
				break;
			  case ILTCP_ACTION_CLOSESESSION:
				k();
				break;
			  case ILTCP_ACTION_POSTTOURL:
				q = f();
				break;
			}
			ac = ILTCP_ACTION_NONE;
		  }
		  nsoftware.core.j2cs.ibq42j.a(ag);
		  nsoftware.core.j2cs.ibq42j.a(ag, 100);
		}
	}
	finally
	{
		System.Threading.Monitor.Exit(lockObject);
	}
  }

  /// <summary>
  /// Ranks processors by kind: 0 is none, 1 is ibq42b and 2 is ibq42a. Kind 2 is required when
  /// ibq42ci.d returns true for r against 3.0, otherwise kind 1. A current processor of equal or
  /// higher kind is kept, so an ibq42a also serves kind 1. A lower kind first has its session
  /// closed by k and is then replaced, so ibq42b with kind 2 required becomes a new ibq42a.
  /// </summary>
  private void EnsureProcessor() {
    int currentKind = 0;
    if (processor == null) {
      currentKind = 0;
    }
    else if (processor is nsoftware.core.qbrputil.ibq42b) {
      currentKind = 1;
    }
    else if (processor is nsoftware.core.qbrputil.ibq42a) {
      currentKind = 2;
    }
    int requiredKind = 1;
    if (ibq42ci.d(r, nsoftware.core.j2cs.ibq42d.a("3.0"))) {
      requiredKind = 2;
    }
    if (currentKind >= requiredKind) {
      return;
    }
    if (processor != null) {
      k();
    }
    if (requiredKind == 1) {
      processor = new nsoftware.core.qbrputil.ibq42b();
    }
    else if (requiredKind == 2) {
      processor = new nsoftware.core.qbrputil.ibq42a();
    }
  }

  /// <summary>
  /// Opens the connection with ad and the application id and name, then opens a session on company
  /// file p with mode aa and stores its ticket. Returns empty text on success. On a nonzero s() it
  /// returns Error: plus that code and drops the processor, closing the connection with l() first
  /// if the connection was already open.
  /// </summary>
  public nsoftware.core.j2cs.ibq42d j()
  {
    EnsureProcessor();
    lastError = "";
    processor.p(ad);
    processor.h(n, o);
    nsoftware.core.j2cs.ibq42d result;
    if (processor.s() != 0) {
      lastError = "Error: " + processor.s();
      processor = null;
      result = nsoftware.core.j2cs.ibq42d.a(lastError);
      return result;
    }
    FireStatus(nsoftware.core.j2cs.ibq42d.a("Connection to QuickBooks opened."));
    ticket = nsoftware.core.j2cs.ibq42d.a(processor.i(p, aa));
    if (processor.s() != 0) {
      lastError = "Error: " + processor.s();
      processor.l();
      processor = null;
      result =nsoftware.core.j2cs.ibq42d.a(lastError);
      return result;
    }
    FireStatus(nsoftware.core.j2cs.ibq42d.a("Session with company file opened."));
    result =nsoftware.core.j2cs.ibq42d.a("");
    return result;
  }

  /// <summary>
  /// Does nothing without a ticket. Ends the session and then the connection, clears the ticket,
  /// sleeps ab milliseconds when ab is positive and finally calls processor.g(); processor itself
  /// stays assigned.
  /// </summary>
  public void k()
  {
    if (ticket.Equals("")) {
      return;
    }
    lastError = "";
    processor.k(nsoftware.core.j2cs.ibq42d.a(ticket));
    FireStatus(nsoftware.core.j2cs.ibq42d.a("Session with company file closed."));
    processor.l();
    FireStatus(nsoftware.core.j2cs.ibq42d.a("Connection to QuickBooks closed."));
    ticket = "";
    if (ab > 0)
    {
      System.Threading.Thread.Sleep(ab);
    }
    processor.g();
  }

  public nsoftware.core.j2cs.ibq42d g()
  {
    string response = "";
    // With no open session, this request opens its own through j and closes it again at the end
    // because closeAfter is true.
    bool closeAfter = ticket.Equals("");
    // For the company-file-name query, p is blanked before the open, so the session is opened
    // without naming a file.
    if (z == ILTCP_INTERACTION_TYPE_GETCURRENTCOMPANYFILENAME) {
      p = nsoftware.core.j2cs.ibq42d.a("");
    }
    EnsureProcessor();
    nsoftware.core.j2cs.ibq42d result;
    // j returns empty text on success, so any other text means failure and lastError is returned
    // without posting.
    if (ticket.Equals("") && !j().c("")) {
      result = nsoftware.core.j2cs.ibq42d.a(lastError);
      return result;
    }
    FireStatus(nsoftware.core.j2cs.ibq42d.a("Posting data to QuickBooks request processor."));
    switch (z) {
      case ILTCP_INTERACTION_TYPE_SENDREQUESTXML: {
          if (IsLogging())
          {
            FireStatus(awk);
          }
          response = nsoftware.core.j2cs.ibq42d.a(processor.j(nsoftware.core.j2cs.ibq42d.a(ticket), awk));
          break;
      }
      case ILTCP_INTERACTION_TYPE_GETCURRENTCOMPANYFILENAME:
      {
        response = nsoftware.core.j2cs.ibq42d.a(processor.m(nsoftware.core.j2cs.ibq42d.a(ticket)));
        break;
      }
      // Formats the version as major.minor, so 13 and 0 give 13.0; -1 from either call gives the
      // fixed message instead.
      case ILTCP_INTERACTION_TYPE_GETHIGHESTSUPPORTEDQBXMLVERSION: {
          int major = processor.n();
          int minor = processor.o();
          if (minor == -1 || major == -1) {
            response = "Unable to determine highest supported QBXMLVersion.";
          }
          else {
			object[] parts = new object[4];
			parts[0] = "";
			parts[1] = major;
			parts[2] = ".";
			parts[3] = minor;
            response = System.String.Concat(parts);
          }
          break;
      }
      // Any other interaction type gives an empty response.
      default: {
          response = "";
          break;
      }
    }
    FireStatus(nsoftware.core.j2cs.ibq42d.a("Response received from QuickBooks request processor."));
    // A nonzero processor status replaces the response with Error: plus the code; this happens
    // before a temporary session is closed.
    if (processor.s() != 0) {
      response = "Error: " + processor.s();
    }
    if (closeAfter) {
      k();
    }
    if (IsLogging()) {
      FireStatus(nsoftware.core.j2cs.ibq42d.a(response));
    }
    result = nsoftware.core.j2cs.ibq42d.a(response);
    return result;
  }

  /// <summary>
  /// Posts awk to u through ibq42dy with custom headers and returns the reply as text. Each header
  /// line ends in CRLF except X-AcctSyncMIC, which comes last. When ad is nonzero, the auth-flags
  /// line is joined with a leading CRLF instead, giving, for example, X-AcctSyncMIC: value CRLF
  /// X-AcctSyncAuthFlags: 2.
  /// </summary>
  internal nsoftware.core.j2cs.ibq42d h()
  {
    ibq42dy http = null;
    nsoftware.core.j2cs.ibq42d headers;
    try {
      http = new ibq42dy(this, new object());
      try {
          http.w(nsoftware.core.j2cs.ibq42d.a("*"));
      }
      catch (ibq42ez) {
      }
      http.a6(v);
      http.a9(w);
      // A timeout of 0 falls back to 30.
      http.a6(y != 0 ? y : 30);
      headers = nsoftware.core.j2cs.ibq42d.a("");
      headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("X-AcctSyncVersion: "), ibq42br.af), nsoftware.core.j2cs.ibq42d.a("\r\n")));
      headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(System.String.Concat("X-AcctSyncInteractionType: ", z, "\r\n")));
      // The application id and company file headers are sent only when set and non-empty, while
      // the application name header is always sent.
      if (n != null && !n.c(""))
      {
        headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("X-AcctSyncApplicationId: "), n), nsoftware.core.j2cs.ibq42d.a("\r\n")));
      }
      headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("X-AcctSyncApplicationName: "), o), nsoftware.core.j2cs.ibq42d.a("\r\n")));
      if (p != null && !p.c(""))
      {
        headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("X-AcctSyncCompanyFile: "), p), nsoftware.core.j2cs.ibq42d.a("\r\n")));
      }
      headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(System.String.Concat("X-AcctSyncConnectionMode: ", aa, "\r\n")));
      headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("X-QBXMLVersion: "), r), nsoftware.core.j2cs.ibq42d.a("\r\n")));
      headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(System.String.Concat("X-AcctSyncMIC: ", ibq42p.a(awk))));
      if (ad != 0)
      {
        headers = nsoftware.core.j2cs.ibq42d.a(headers, nsoftware.core.j2cs.ibq42d.a(System.String.Concat("\r\nX-AcctSyncAuthFlags: ", ad)));
      }
      http.a8(headers);
      // Copies the owner's connection settings onto the HTTP object when the owner is an ibq42ci;
      // otherwise the values set above stay.
      if (ae != null && ae is ibq42ci) {
        http.bs(((ibq42ci)ae).cn);
        http.bp(((ibq42ci)ae).co);
        http.w(((ibq42ci)ae).cp);
        http.u(((ibq42ci)ae).cq);
        http.bq(((ibq42ci)ae).cr);
        http.a2(((ibq42ci)ae).cs);
        http.au(((ibq42ci)ae).ct);
        http.n(((ibq42ci)ae).zz);
        http.f(((ibq42ci)ae).cv);
        http.a0(((ibq42ci)ae).cw);
        http.a1(((ibq42ci)ae).cx);
      }
      http.b(ibq42bt.c(awk));
      http.k(0);
      FireStatus(nsoftware.core.j2cs.ibq42d.a("Posting data to Remote Connector."));
      if(IsLogging())
        FireStatus(awk);
      http.bj(u);
      {
          FireStatus(nsoftware.core.j2cs.ibq42d.a("Response received from Remote Connector."));
          var responseBytes = http.cq();
          if(IsLogging()) {
            FireStatus(ibq42bt.c(responseBytes));
          }
          // A reply that ends in CR LF (bytes 13 and 10) loses those two bytes, so OK CR LF comes
          // back as OK; any other reply is returned whole.
          if (responseBytes.Length > 1 && responseBytes[responseBytes.Length - 1] == 10 && responseBytes[responseBytes.Length - 2] == 13) {
            return ibq42bt.c(responseBytes, 0, responseBytes.Length - 2);
          }
          return ibq42bt.c(responseBytes);
      }
      
    }
    catch(ibq42ez ex) {
      // Failures are reported as Error: -4, with the detail stored in s. The first 517 Server
      // Error: text is cut out of the message, so 517 Server Error: Timeout becomes Timeout.
      var message = ex.dx();
      var prefix = nsoftware.core.j2cs.ibq42d.a("517 Server Error: ");
      int index = message.f(nsoftware.core.j2cs.ibq42d.a(prefix));
      if (index != -1) {
        message = nsoftware.core.j2cs.ibq42d.a(
          message.a(0, index) + message.a(index + prefix.b()));
      }
      s = message;
      return nsoftware.core.j2cs.ibq42d.a("Error: -4");
    }
  }

  /// <summary>
  /// Posts awk to t through ibq42bk, using the owner's ky as the timeout (30 when ky is 0), and
  /// returns the whole response body as text.
  /// </summary>
  internal nsoftware.core.j2cs.ibq42d f() {
    ibq42bk http = null;
    try
    {
      if (IsLogging()) {
        FireStatus(nsoftware.core.j2cs.ibq42d.a("Posting Data."));
        FireStatus(awk);
      }
      http = new ibq42bk(this, new object());
      http.b(ibq42bt.c(awk));
      http.k(0);
      int timeout = ((ibq42ci)ae).ky;
      http.a6(timeout != 0 ? timeout : 30);
      http.az(nsoftware.core.j2cs.ibq42d.a(""));
      if (ae != null && ae is ibq42ci) {
        http.bs(((ibq42ci)ae).cn);
        http.bp(((ibq42ci)ae).co);
        http.w(((ibq42ci)ae).cp);
        http.u(((ibq42ci)ae).cq);
        http.bq(((ibq42ci)ae).cr);
        http.a2(((ibq42ci)ae).cs);
        http.au(((ibq42ci)ae).ct);
        http.n(((ibq42ci)ae).zz);
        http.f(((ibq42ci)ae).cv);
        http.a0(((ibq42ci)ae).cw);
        http.a1(((ibq42ci)ae).cx);
      }
      http.bj(t);
      if (IsLogging()) {
        FireStatus(nsoftware.core.j2cs.ibq42d.a("Received Response."));
        FireStatus(ibq42bt.c(http.cq()));
      }
      return ibq42bt.c(http.cq());
    }
    catch(ibq42ez ex) {
      // On failure, s receives the error text, a colon and at most the first 500 characters of the
      // response body, and Error: -4 is returned.
      var body = ibq42bt.c(http.cq());
      if (body.b() > 500) {
        body = nsoftware.core.j2cs.ibq42d.a(body.a(0, 500));
      }
      s = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(ex.dx(), nsoftware.core.j2cs.ibq42d.a(": ")), body);
      return nsoftware.core.j2cs.ibq42d.a("Error: -4");
    }
  }


  /// <summary>
  /// Does nothing with the text.
  /// </summary>
  public void da(nsoftware.core.j2cs.ibq42d text)
  {
    return;
  }

  /// <summary>
  /// Sets result[0] to true only when af is set and ibq42bt.b matches data against it; otherwise
  /// result[0] keeps whatever the caller passed in.
  /// </summary>
  public void db(byte[] data, nsoftware.core.j2cs.ibq42d arg1, nsoftware.core.j2cs.ibq42d arg2, nsoftware.core.j2cs.ibq42d arg3, bool[] result)
  {
    if (af != null && ibq42bt.b(data,af) == true) {
      result[0] = true;
    }
    return;
  }
}
}
