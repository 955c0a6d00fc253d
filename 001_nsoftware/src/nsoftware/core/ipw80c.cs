/*
 * Implements an XMPP client session on top of its base type. It opens the XML stream, reads the
 * server's features, authenticates by SASL or by the older IQ method, binds a resource, starts a
 * session, fetches the roster and announces presence, then exchanges message, presence,
 * subscription, roster and registration stanzas. Outgoing text goes through Send, which writes it
 * with outboundStream and passes the bytes to i(); incoming bytes arrive in bo and are fed to
 * inboundStream. k handles each stream start, r each complete stanza and y the stream end.
 * Blocking operations call SendAndWait, which records the expected reply and pumps dd() under the
 * shared lock w until r sees a match and clears awaitingResponse.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Threading;
using System.Web;

using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.core {
/// <summary>
/// All protocol state below is shared by the public operations and the stanza handlers. Methods
/// that drive a request/reply exchange take the base's lock object w, so only one of them waits for
/// a reply at a time.
/// </summary>
internal class ipw80c : ipw80bm, ipw80aa {
   /// <summary>
   /// Closing tag that w() sends to end the outbound stream; y() calls w() when the server ends its
   /// own stream.
   /// </summary>
   readonly static String                 StreamEndTag = "</stream:stream>";
   readonly static byte[]                 StreamEndBytes = ipw80du.e(StreamEndTag);
   readonly static String                 NsTls = "urn:ietf:params:xml:ns:xmpp-tls";
   readonly static String                 NsSasl = "urn:ietf:params:xml:ns:xmpp-sasl";
   readonly static String                 NsBind = "urn:ietf:params:xml:ns:xmpp-bind";
   readonly static String                 NsSession = "urn:ietf:params:xml:ns:xmpp-session";
   readonly static String                 NsStreams = "http://etherx.jabber.org/streams";
   readonly static String                 NsIqAuth = "jabber:iq:auth";
   readonly static String                 NsIqRegister = "jabber:iq:register";
   readonly static String                 NsIqRoster = "jabber:iq:roster";
   readonly static String                 NsXData = "jabber:x:data";
   /// <summary>
   /// Passing empty tag lists to SendAndWait, as SendIq does, makes r decide the end of the wait
   /// with IsExpectedResult instead of by tag matching.
   /// </summary>
   readonly static String[]               EmptyTags = new String[]{};
   /// <summary>
   /// The tag and namespace arrays are matched pairwise by index in r, so each tags array needs a
   /// namespaces array of the same length and order.
   /// </summary>
   readonly static String[]               SaslChallengeTags = new String[]{"success", "challenge", "failure"};
   readonly static String[]               SaslChallengeNamespaces = new String[]{NsSasl, NsSasl, NsSasl};
   readonly static String[]               SaslResultTags = new String[]{"success", "failure"};
   readonly static String[]               SaslResultNamespaces = new String[]{NsSasl, NsSasl};
   readonly static String[]               StreamErrorTags = new String[]{"stream:error"};
   readonly static String[]               StreamErrorNamespaces = new String[]{NsStreams};
   /// <summary>
   /// Both arrays are indexed by the presence code: 0 offline, 1 chat, 2 away, 3 xa, 4 dnd.
   /// SendPresence writes the show value for the stored code, and ProcessPresence maps a received
   /// show back to its index.
   /// </summary>
   readonly static String[]               PresenceShowValues = new String[]{"offline", "chat", "away", "xa", "dnd"};
   readonly static String[]               PresenceDescriptions = new String[]{"Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb."};
   readonly static String                 AuthSaslDigest = "SASL/DIGEST-MD5";
   readonly static String                 AuthSaslPlain = "SASL/PLAIN";
   readonly static String                 AuthIqDigest = "AuthIQ/Digest";
   readonly static String                 AuthIqPlain = "AuthIQ/Plaintext";
   /// <summary>
   /// This order is the preference order. Authenticate walks the client list front to back, so with
   /// '*' SASL/DIGEST-MD5 is tried first and AuthIQ/Plaintext last.
   /// </summary>
   readonly static String[]               AllAuthMethods = new String[]{AuthSaslDigest, AuthIqDigest, AuthSaslPlain, AuthIqPlain};
   /// <summary>
   /// Subscription states indexed by a buddy's axp. ParseRosterItem stores the matching index, and
   /// index 4 ('remove') makes UpdateBuddy drop the entry after notifying.
   /// </summary>
   internal static String[]               axc = new String[]{"none", "to", "from", "both", "remove"};
   /// <summary>
   /// Indexed by messageType. h() writes the name for the current index, and ProcessMessage maps a
   /// received type back, with unknown names treated as 0 and index 4 routed to the error event.
   /// </summary>
   readonly static String[]               MessageTypes = new String[]{"normal", "chat", "groupchat", "headline", "error"};

   /// <summary>
   /// Maps a comma-separated list to known method names. '*' returns the AllAuthMethods array
   /// itself, which ay() recognises by reference to print '*' again. Each requested entry is tested
   /// against every known method with ipw80du.c, and the known spelling is stored, in request
   /// order. A method named twice is stored twice. An entry matching nothing adds nothing, so an
   /// all-unknown list yields an empty array, which z() rejects.
   /// </summary>
   public static String[] g(String list) {
      if(list.Equals("*"))
         return AllAuthMethods;
      String[] requested = ipw80du.a(list, ",", true);
      nsoftware.core.j2cs.ipw80i found = new nsoftware.core.j2cs.ipw80i();
      for(int i = 0; i < requested.Length; i++) {
         String method = requested[i];
         for(int j = 0; j < AllAuthMethods.Length; j++) {
            if(ipw80du.c(method, AllAuthMethods[j]))
               found.Add(AllAuthMethods[j]);
         }
      }
      return (String[])found.ToArray(typeof(String));
   }

   /// <summary>
   /// outboundStream is created without an owner and only writes what Send gives it. inboundStream
   /// is created with this object as owner and receives every byte block from bo.
   /// </summary>
   ipw80z                                 outboundStream = null;
   ipw80z                                 inboundStream = null;
   /// <summary>
   /// Holds the stanza currently being handled. r loads each one into it, and the Process methods
   /// and the waiting callers navigate it afterwards, so it always reflects the most recent stanza.
   /// </summary>
   ipw80e2                                packetDoc = null;
   /// <summary>
   /// Created with this object as owner. x() feeds HTML to it, and the callbacks from cn onward
   /// write into htmlBuilder and textBuilder.
   /// </summary>
   ipw80e2                                htmlParser = null;
   /// <summary>
   /// streamOpen is set once the header is sent and cleared when the closing tag goes out;
   /// headerReceived is set by k when the server's header arrives.
   /// </summary>
   bool                                   streamOpen = false;
   bool                                   headerReceived = false;
   /// <summary>
   /// Set to 1 only when the server's header declares version 1.0; ProcessFeatures reads features
   /// only on version 1 streams.
   /// </summary>
   int                                    streamVersion = 0;
   /// <summary>
   /// Set by ProcessFeatures from the advertised features. a5 binds and starts a session only when
   /// these are true.
   /// </summary>
   bool                                   bindAvailable = false;
   bool                                   sessionAvailable = false;
   bool                                   mechanismsDone = false;
   /// <summary>
   /// Current address. a(user, domain, resource) clears it and then refills all three parts.
   /// </summary>
   ipw80ft                                jid = new ipw80ft(ipw80ew.d, ipw80ew.d, ipw80ew.d);
   /// <summary>
   /// Optional identity passed to both SASL mechanisms along with the user name; it can also be set
   /// through the AuthorizationIdentity setting.
   /// </summary>
   String                                 authorizationIdentity = ipw80ew.d;
   /// <summary>
   /// Three domain sources: defaultDomain feeds ao() and address parsing, xmppDomain feeds a2() and
   /// the stream header, and userDomain is the domain given to the login name. an() chooses among
   /// them.
   /// </summary>
   String                                 defaultDomain = ipw80ew.d;
   String                                 xmppDomain = ipw80ew.d;
   /// <summary>
   /// True while xmppDomain was filled by v() from a recognised server name, so a later switch to
   /// another server can clear it again. An explicit m() call clears the flag, so a domain the user
   /// set survives server changes.
   /// </summary>
   bool                                   domainAutoSet = false;
   String                                 userDomain = ipw80ew.d;
   String                                 password = ipw80ew.d;
   /// <summary>
   /// Receives the digest helper's value after the server's second DIGEST-MD5 challenge.
   /// </summary>
   String                                 saslResponseAuth = ipw80ew.d;
   /// <summary>
   /// Taken from the server's stream header in k; ComputeDigest puts it before the password for IQ
   /// digest authentication.
   /// </summary>
   String                                 streamId = ipw80ew.d;
   /// <summary>
   /// The default presence is code 1, paired with its matching description.
   /// </summary>
   int                                    presenceCode = 1;
   String                                 statusText = PresenceDescriptions[1];
   /// <summary>
   /// Records whether the user asked to be available; b(false) sends unavailable presence only if
   /// this was set.
   /// </summary>
   bool                                   presenceSent = false;
   /// <summary>
   /// authMethods is the client's preference list and starts as the shared AllAuthMethods array.
   /// defaultAuthMethods is only read and written through the DefaultAuthMethods setting.
   /// </summary>
   String[]                               authMethods = AllAuthMethods;
   String[]                               defaultAuthMethods = new String[]{AuthIqDigest, AuthIqPlain};
   /// <summary>
   /// Methods the server offered. ProcessFeatures fills it, or k does for pre-1.0 servers, and
   /// ResetState empties it.
   /// </summary>
   nsoftware.core.j2cs.ipw80i             serverAuthMethods = new nsoftware.core.j2cs.ipw80i();
   /// <summary>
   /// Registration fields keyed by field name. ParseRegistrationFields refills it from the server's
   /// form, and al(server) sends it back.
   /// </summary>
   System.Collections.Hashtable           registrationFields = new System.Collections.Hashtable();
   nsoftware.core.j2cs.ipw80i             buddies = new nsoftware.core.j2cs.ipw80i();
   /// <summary>
   /// Extra XML appended verbatim to the next message built by h(), then reset.
   /// </summary>
   nsoftware.core.j2cs.ipw80o             otherData = new nsoftware.core.j2cs.ipw80o();
   /// <summary>
   /// Pending parts of the next outgoing message; h() clears all four after building the stanza.
   /// </summary>
   String                                 messageThread = ipw80ew.d;
   String                                 messageSubject = ipw80ew.d;
   String                                 messageText = ipw80ew.d;
   String                                 messageHtml = ipw80ew.d;
   /// <summary>
   /// Raw text of the incoming message stanza, set only while the message event runs.
   /// </summary>
   String                                 currentMessageXml = ipw80ew.d;
   /// <summary>
   /// Null until x() parses HTML. AppendTo skips null builders, so the HTML callbacks write nothing
   /// unless x() created them.
   /// </summary>
   nsoftware.core.j2cs.ipw80o             textBuilder = null;
   nsoftware.core.j2cs.ipw80o             htmlBuilder = null;
   bool                                   parseHtml = false;
   /// <summary>
   /// Set while the HTML parser is inside a PRE element, where cn keeps whitespace as is.
   /// </summary>
   bool                                   inPre = false;
   int                                    messageType = 0;
   /// <summary>
   /// The counters feed NextIqId and NextMessageId; lastId keeps the id most recently generated by
   /// either.
   /// </summary>
   int                                    iqCounter = 0;
   int                                    messageCounter = 0;
   String                                 lastId = ipw80ew.d;
   /// <summary>
   /// Wait state. featuresReceived ends the wait in a4. awaitingResponse and the expected tag and
   /// namespace lists are set by ExpectResponse and cleared by r on a match.
   /// </summary>
   bool                                   featuresReceived = false;
   bool                                   awaitingResponse = false;
   String[]                               expectedTags = null;
   String[]                               expectedNamespaces = null;
   /// <summary>
   /// Receives all events. It stays null unless the owner or a later cd() target is an ipw80c8, and
   /// while it is null every event method does nothing.
   /// </summary>
   ipw80c8                                listener = null;

   

   /// <summary>
   /// Registers the owner as listener when it is an ipw80c8, creates the stream helpers and XML
   /// documents, then applies InitDefaults. An ipw80m raised while applying defaults is swallowed,
   /// so construction still completes.
   /// </summary>
   public ipw80c(Object owner, Object context) : base(owner, context) {
      if(owner is ipw80c8)
         listener = (ipw80c8)owner;
      

      ((ipw80ew)this).s.b("utf-8");
      ((ipw80ew)this).s.e("utf-8");
      outboundStream = new ipw80z(null, context);
      inboundStream = new ipw80z(this, context);
      packetDoc = new ipw80e2(null, context);
      htmlParser = new ipw80e2(this, context);
      try {
         InitDefaults();
      } catch(ipw80m) {}
   }

   

   /// <summary>
   /// A new target that is an ipw80c8 replaces the listener; any other target leaves the old
   /// listener in place. The base always records the target as well.
   /// </summary>
   public override void cd(Object target) {
      if(target is ipw80c8)
         listener = (ipw80c8)target;
      base.cd(target);
   }

   

   /// <summary>
   /// Looks up a registration field. When it is absent and create is true, a new field with empty
   /// text is stored and returned; otherwise null is returned.
   /// </summary>
   public ipw80d a(String name, bool create) {
      ipw80d field = (ipw80d)ipw80fd.a((IDictionary)registrationFields, (object)name);
      if((field == null) && create) {
         field = new ipw80d(name, "");
         ipw80fd.a((IDictionary)registrationFields, (object)name, (object)field);}
      return field;}

   public System.Collections.Hashtable t() {
      return registrationFields;}

   public String ar() {
      return authorizationIdentity;}

   public void w(String identity) {
      authorizationIdentity = identity;}
   
   /// <summary>
   /// Builds the login address for SASL PLAIN as the user name plus '@' and one domain. userDomain
   /// wins when set. Otherwise defaultDomain is used when ipw80du.c does not match it with a2();
   /// only when they match is xmppDomain tried, against ag(). An empty defaultDomain that differs
   /// from a2() is chosen too, and then the result is the bare user name with no '@'.
   /// </summary>
   public String an() {
      String address = jid.c;
      String domain = ipw80ew.d;
      if(userDomain.Length > 0) {
         domain = userDomain;
      }
      else {
         if(!ipw80du.c(defaultDomain, a2()))
            domain = defaultDomain;
         else {
            if(!ipw80du.c(xmppDomain, ag()))
               domain = xmppDomain;
         }
      }
      if(domain.Length > 0) {
         address = address + "@" + domain;}
      return address;}

   public String af() {
      return jid.c;}

   /// <summary>
   /// Refused with 602 while cr() is true. The new user is stored with userDomain as its domain,
   /// and the current resource is kept.
   /// </summary>
   public void ab(String user) {
      if(cr())
         throw new ipw80m(602, "Cannot change User while connected.");
      this.a(user, a7(), y());}
   
   /// <summary>
   /// Returns defaultDomain when set, otherwise the domain part held in jid; u() passes this value
   /// along with each address it parses.
   /// </summary>
   public String ao() {
      if(defaultDomain.Length > 0)
         return defaultDomain;
      return jid.d;}

   public void aa(String value) {
      defaultDomain = value != null ? value : ipw80ew.d;}

   /// <summary>
   /// Domain used in the stream header and as the 'to' of registration requests: xmppDomain when
   /// set, otherwise the server host from ag().
   /// </summary>
   public String a2() {
      if(xmppDomain.Length > 0)
         return xmppDomain;
      return ag();}

   public void m(String value) {
      xmppDomain = value != null ? value : ipw80ew.d;
      domainAutoSet = false;}

   public String a7() {
      return userDomain;}

   public void af(String value) {
      userDomain = value != null ? value : ipw80ew.d;}

   public String aq() {
      return password;}

   public void ah(String value) {
      password = value;}

   public String y() {
      return jid.e;}
      
   /// <summary>
   /// Refused with 602 while cr() is true. The current user is kept, and ao() becomes the domain.
   /// </summary>
   public void p(String resource) {
      if(cr())
         throw new ipw80m(602, "Cannot change Resource while connected.");
      this.a(af(), ao(), resource);}

   public ipw80ft u(String address) {
      return new ipw80ft(address, ao());}

   public String a0() {
      return jid.b;}

   public void a(String user, String domain, String resource) {
      jid.a();
      jid.a(user, domain, resource);}

   public int u() {
      return presenceCode;}

   /// <summary>
   /// Uses the stock description for the code; a code outside 0 to 4 throws from the array index.
   /// </summary>
   public void c(int code) {
      this.a(code, PresenceDescriptions[code]);}

   /// <summary>
   /// While cr() is true, becoming available sends a bare presence followed by the stored show and
   /// status. Becoming unavailable sends type 'unavailable' only if presence had been announced.
   /// presenceSent records the request either way, even while cr() is false.
   /// </summary>
   public void b(bool available) {
      if(cr()) {
         if(available) {
            Send("<presence/>");
            this.a(presenceCode, statusText);
         } else if(presenceSent) {
            Send("<presence type='unavailable'/>");}}
      presenceSent = available;}

   public String ak() {
      return statusText;}

   public void o(String status) {
      this.a(presenceCode, status);}

   /// <summary>
   /// The reference test works because g('*') returns the shared array itself; an explicit list
   /// naming all four methods prints as a list.
   /// </summary>
   public String ay() {
      if(authMethods == AllAuthMethods)
         return "*";
      return ipw80du.a(authMethods, ",");}

   /// <summary>
   /// A list with no recognisable method throws 202.
   /// </summary>
   public void z(String methods) {
      authMethods = g(methods);
      if(authMethods.Length == 0) {
         String message = "Invalid argument: authentication method list contained no recognizable methods.";
         throw new ipw80m(202, message);}}

   public String ap() {
      return ipw80du.a(defaultAuthMethods, ",");}

   /// <summary>
   /// Unlike z(), this accepts an empty result.
   /// </summary>
   public void n(String methods) {
      defaultAuthMethods = g(methods);}

   public String ag() {
      return cy();}
   
   /// <summary>
   /// Stores the server host through av(). For the two listed host names, xmppDomain is set to
   /// gmail.com and marked automatic. Choosing any other host afterwards clears xmppDomain only if
   /// it was set automatically, so a domain set through m() survives.
   /// </summary>
   public void v(String server) {
      av(server);
      if(ipw80du.c(server, "talk.google.com") || ipw80du.c(server, "talkx.l.google.com")) {
         m("gmail.com");
         domainAutoSet = true;
      } else if(domainAutoSet) {
         m("");
         domainAutoSet = false;}}

   public int ah() {
      return c1();}
   
   public void f(int port) {
      w(port);}

   public String ax() {
      return otherData.a();}

   /// <summary>
   /// Under the shared lock, stores data in otherData, with null treated as empty, for h() to
   /// append to the next message.
   /// </summary>
   public void ae(String data) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         otherData.a(0);
         otherData.a(data == null ? ipw80ew.d : data);
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   public String ad() {
      return messageThread;}

   /// <summary>
   /// The lock keeps this change from interleaving with h(), which reads and clears the pending
   /// fields while holding the same lock.
   /// </summary>
   public void ad(String thread) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         messageThread = thread;
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   public String aa() {
      return messageSubject;}

   public void ak(String subject) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         messageSubject = subject;
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   public int am() {
      return messageType;}

   public void g(int type) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         messageType = type;
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   public String a1() {
      return messageText;}
      
   public void t(String text) {
      messageText = text;}

   public String z() {
      return messageHtml;}

   /// <summary>
   /// With ParseHTML on, fresh builders are created and htmlParser's callbacks fill them. The
   /// rebuilt HTML replaces messageHtml, and the extracted plain text replaces messageText,
   /// overwriting any text set through t(). With ParseHTML off, the HTML is stored verbatim and
   /// messageText is left alone.
   /// </summary>
   public void x(String html) {
      if(parseHtml) {
         htmlBuilder = new nsoftware.core.j2cs.ipw80o();
         textBuilder = new nsoftware.core.j2cs.ipw80o();
         htmlParser.t(html);
         messageHtml = htmlBuilder.a();
         messageText = textBuilder.a();
      } else {
         messageHtml = html;}}
   
   public String aw() {
      return currentMessageXml;}

   /// <summary>
   /// Never returns null: an index outside 0 to count-1 throws 202, and an empty slot gets a new
   /// ipw80cm first.
   /// </summary>
   public ipw80cm e(int index) {
      EnsureBuddy(index);
      return (ipw80cm)buddies.e(index);
   }

   private void SetBuddy(int index, ipw80cm buddy) {
      EnsureBuddy(index);
      buddies.a(buddy, index);
   }

   /// <summary>
   /// Shared by e() and SetBuddy, so both reject bad indexes with 202 and always find a non-null
   /// entry at a valid index.
   /// </summary>
   private void EnsureBuddy(int index) {
      if((index < 0) || (index >= buddies.ae()))
         throw new ipw80m(202, "Invalid XMPPBuddyIndex.");
      if(buddies.e(index) == null)
         buddies.a(new ipw80cm(), index);
   }

   public nsoftware.core.j2cs.ipw80i @as() {
      return buddies;}

   public int v() {
      return buddies.ae();}

   /// <summary>
   /// Handles four named settings and passes any other to the base. When setting.c() is true, the
   /// current value is returned. Otherwise the setting's value is applied, and the method falls
   /// through to return ipw80ew.d. MessageXML has no write branch, so writing it only returns.
   /// </summary>
   protected internal override String cz(ipw80cs setting) {
      if(setting.a("MessageXML")) {
         if(setting.c()) {
            return aw();}

      } else if(setting.a("ParseHTML")) {
         if(setting.c()) {
            return ipw80ew.d + parseHtml;}
         parseHtml = setting.e();

      } else if(setting.a("AuthorizationIdentity")) {
         if(setting.c()) {
            return ar();}
         w(setting.a());

      } else if(setting.a("DefaultAuthMethods")) {
         if(setting.c()) {
            return ap();}
         n(setting.a());

      } else {
         return base.cz(setting);
      }
      return ipw80ew.d;
   }

   /// <summary>
   /// Clears the domain held in jid, stores user and password, then logs in through a5(). A failed
   /// login is followed by al(), so no half-open session remains, and the caught exception is
   /// thrown again.
   /// </summary>
   public void b(String user, String pass) {
      jid.d = "";
      ab(user);
      ah(pass);
      db();
      try {
         a5();
      } catch(ipw80m ex) {
         al();
         throw ex;
      }
   }

   /// <summary>
   /// Applies the default resource name, port 5222 (the standard XMPP client port), an empty server
   /// and a clean protocol state. p() runs here before any connection exists, so its cr() check
   /// passes.
   /// </summary>
   private void InitDefaults() {
      p("IP*Works! XMPP Agent");
      o(true);
      bw(20);
      v(ipw80ew.d);
      f(5222);
      ResetState();
   }

   /// <summary>
   /// Returns both stream helpers and packetDoc to a fresh state and clears every per-stream field,
   /// including the server's method list and the wait flags. It runs before each new connection and
   /// again after SASL success, because the protocol restarts the stream then and a4() must wait
   /// for a new header and features.
   /// </summary>
   private void ResetState() {
      inboundStream.l();
      inboundStream.d(false);
      inboundStream.f(true);
      outboundStream.l();
      outboundStream.d(false);
      outboundStream.f(true);
      packetDoc.l();
      packetDoc.e(true);
      packetDoc.d(true);
      streamId = ipw80ew.d;
      streamVersion = 0;
      bindAvailable = false;
      sessionAvailable = false;
      mechanismsDone = false;
      featuresReceived = false;
      iqCounter = 0;
      lastId = ipw80ew.d;
      hi = ipw80ew.d;
      awaitingResponse = false;
      streamOpen = false;
      headerReceived = false;
      serverAuthMethods.d(0);}

   /// <summary>
   /// True runs the full login; false acts only while cr() is true.
   /// </summary>
   public void f(bool connect) {
      if(connect) a5();
      else if(cr()) ((ipw80fl)this).f(false);}

   /// <summary>
   /// Runs the login sequence under the shared lock, each step blocking until its reply: connect,
   /// open the streams, authenticate, bind and start a session if offered, fetch the roster,
   /// announce presence. Authentication must come before the bind checks, because SASL success
   /// restarts the stream and refreshes bindAvailable and sessionAvailable from the new features.
   /// Exceptions propagate without cleanup here; b(user, pass) calls al() when that happens.
   /// </summary>
   public void a5() {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         ResetState();
         
         ci(2, "Connecting to server.");
         
         b(true, true);

         ci(2, "Opening XML streams.");
         
         a4();
         
         Authenticate();
         
         if(bindAvailable) {
            ci(2, "Binding resource.");
            
            a6();}
         if(sessionAvailable) {
            ci(2, "Initiating IM session.");
            
            ab();}

         ac();

         ci(2, "Setting status to 'available'.");

         b(true);
         
         ci(2, "Login complete.");

         b2();
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   /// <summary>
   /// Acts only while the stream is open and cr() is true. It sends unavailable presence and the
   /// closing tag, then always calls base.al() and pumps dd() until cr() turns false, so the
   /// server's side of the close is handled before returning.
   /// </summary>
   public void al() {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         if(streamOpen && cr()) {
            try {
               db();
               b(false);
               w();

            } finally {
               base.al();
               while(cr()) {
                  dd();
               }
               ((ipw80ce)this).e = 0L;
            }
         }
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   /// <summary>
   /// Sends the header addressed to a2() and pumps dd() until k has seen the server's header and
   /// the features have been processed. For a server whose header lacks version 1.0, k sets
   /// featuresReceived itself, because no features stanza follows.
   /// </summary>
   public void a4() {
      String header = "<?xml version='1.0'?><stream:stream to='" +
         a2() +
         "' xmlns='jabber:client' xmlns:stream='" +
         NsStreams +
         "' version='1.0'>";
      Send(header);
      streamOpen = true;
      Monitor.Enter(((ipw80ew)this).w);
      try {
         while(!headerReceived || !featuresReceived) {
            dd();
         }
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   /// <summary>
   /// Sends the closing tag at most once per stream. The stream helpers' f(false) calls come first,
   /// and clearing streamOpen makes al() and later calls skip this.
   /// </summary>
   public void w() {
      if(streamOpen) {
         outboundStream.f(false);
         inboundStream.f(false);
         Send(StreamEndTag);
         streamOpen = false;}}

   /// <summary>
   /// Requests the registration form. Without an existing connection, it opens a stream to server
   /// without logging in. The reply is parsed by ProcessIq into registrationFields. A connection
   /// opened here is closed again in the finally block, even when the wait fails.
   /// </summary>
   public void j(String server) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         bool wasDisconnected = !cr();
         if(wasDisconnected) {
            ResetState();
            db();
            v(server);
            b(true, true);
            a4();
         }
         String request = "<iq type='get' to='" +
            a2() +
            "' id='" +
            NextIqId() +
            "'><query xmlns='" +
            NsIqRegister +
            "'/></iq>";
         try {
            SendAndWait(request, "iq", "", false);
         } finally {
            if(wasDisconnected)
               al();
         }
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   /// <summary>
   /// Walks the children of /iq/query by 1-based index and stores each as a field with its text,
   /// skipping 'instructions' and any data-form x element. Navigation errors become ipw80m 603 with
   /// the original message appended.
   /// </summary>
   private void ParseRegistrationFields() {
      try {
         registrationFields.Clear();
         packetDoc.n("/iq/query");
         int count = packetDoc.t().ae();
         int index = 1;
         while(index <= count) {
            packetDoc.n("/iq/query/[" + index + "]");
            String name = packetDoc.y();
            if(!ipw80du.c(name, "instructions") && !IsElement("x", NsXData))
               ipw80fd.a((IDictionary)registrationFields, (object)name, (object)new ipw80d(name, packetDoc.p()));
            ++index;
         }
      } catch(ipw80m ex) {
         String message = "XML data is invalid: " + ipw80m.d(ex);
         throw new ipw80m(603, message);
      }}

   public void c(String name, String value) {
      ipw80fd.a((IDictionary)registrationFields, (object)name, (object)new ipw80d(name, value));}
      
   /// <summary>
   /// Submits registration. Username and password fields are created if missing and filled from the
   /// jid user and the stored password when empty. Every field with a non-empty value is then sent
   /// as a child element named after the field, in Hashtable enumeration order, which is not
   /// insertion order. A connection opened here is closed again afterwards.
   /// </summary>
   public void al(String server) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         bool wasDisconnected = !cr();
         if(wasDisconnected) {
            ResetState();
            db();
            v(server);
            b(true, true);
            a4();
         }
         ipw80d username = a("username", true);
         if(username.a().Length == 0)
            username.b(jid.c);
         ipw80d pass = a("password", true);
         if(pass.a().Length == 0)
            pass.b(password);
         nsoftware.core.j2cs.ipw80o fields = new nsoftware.core.j2cs.ipw80o();
         IEnumerator keys = ipw80fd.b((IDictionary)registrationFields);
         while(keys.MoveNext()) {
            ipw80d field = (ipw80d)ipw80fd.a((IDictionary)registrationFields, keys.Current);
            if(field.axs.Length > 0)
               fields.a("<"+field.axr+">"+field.axs+"</"+field.axr+">");
         }
         String request = "<iq type='set' to='" +
            a2() +
            "' id='" +
            NextIqId() +
            "'><query xmlns='jabber:iq:register'>" +
            fields.a() +
            "</query></iq>";
         try {
            SendAndWait(request, "iq", "", false);
         } finally {
            if(wasDisconnected)
               al();
         }
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   /// <summary>
   /// Cancels the registration and waits for a stream error instead of an IQ reply. Because
   /// StreamErrorTags is passed, SendAndWait skips its disconnect check, and al() then closes the
   /// session.
   /// </summary>
   public void az() {
      String request = "<iq type='set' id='" +
         NextIqId() +
         "'><query xmlns='jabber:iq:register'><remove/></query></iq>";
      SendAndWait(request, StreamErrorTags, StreamErrorNamespaces, true);
      al();}

   /// <summary>
   /// IQ-based authentication in two round trips. The first query asks which fields the server
   /// wants; SendIq returns once r has loaded the reply into packetDoc, so the checks below read
   /// it. Throws 607 when the server offers neither digest nor password, when it lacks digest and
   /// plaintext is not allowed, or when it lacks password and digest is not used.
   /// </summary>
   public void a(bool useDigest, bool allowPlain) {
      String query = "<iq type='get' id='" +
         NextIqId() +
         "'><query xmlns='" +
         NsIqAuth +
         "'><username>" +
         af() +
         "</username></query></iq>";
      SendIq(query);
      packetDoc.n("/iq/query/");
      bool hasDigest = packetDoc.p("digest");
      bool hasPassword = packetDoc.p("password");
      if(!(hasDigest || hasPassword)) {
         String message = "Cannot authenticate using known IQ authentication methods.";
         throw new ipw80m(607, message);}
      if(!(allowPlain || hasDigest)) {
         String message = "Cannot authenticate using digest IQ authentication.";
         throw new ipw80m(607, message);}
      if(!(useDigest || hasPassword)) {
         String message = "Cannot authenticate using plaintext IQ authentication.";
         throw new ipw80m(607, message);}
      // Answers each field the server listed: resource (empty if none is set), username, digest
      // when useDigest, password when digest is unused or unavailable, and any other field with
      // text copied as received.
      int count = packetDoc.t().ae();
      nsoftware.core.j2cs.ipw80o request = new nsoftware.core.j2cs.ipw80o();
      request.a("<iq type='set' id='" +
         NextIqId() +
         "'>");
      request.a("<query xmlns='" +
         NsIqAuth +
         "'>");
      int index = 1;
      while(index <= count) {
         // Relative navigation into the child, undone by the '..' at the end of each pass.
         packetDoc.n("[" + index + "]");
         if(IsElement("resource")) {
            if(y().Length > 0)
               request.a("<resource>" + y() + "</resource>");
            else
               request.a("<resource/>");
         } else if(IsElement("username")) {
            request.a("<username>" + af() + "</username>");
         } else if(IsElement("digest") && useDigest) {
            request.a("<digest>" + ComputeDigest() + "</digest>");
         } else if(IsElement("password") && (!useDigest || !hasDigest)) {
            request.a("<password>" + aq() + "</password>");
         } else if(packetDoc.p().Length > 0) {
            String name = packetDoc.y();
            request.a("<" + name + ">" + packetDoc.p() + "</" + name + ">");
         }
         packetDoc.n("..");
         ++index;
      }
      request.a("</query>");
      request.a("</iq>");
      SendIq(request.a());}

   /// <summary>
   /// PLAIN sends the credentials from ipw80bp in one auth element and waits for success or
   /// failure. DIGEST-MD5 sends an empty auth, waits for the challenge and answers it with ipw80c9,
   /// using 'xmpp/' plus a2() as the service. It then waits for success, failure or a second
   /// challenge; a second challenge is fed back to the helper and answered with an empty response.
   /// </summary>
   private void SaslAuthenticate(String method) {
      ci(2, "Authenticating using " + method + ".");
      if(ipw80du.c(method, AuthSaslPlain)) {
         ipw80bp plain = new ipw80bp();
         String credentials = ipw80du.a(1, plain.a1(an(), aq(), authorizationIdentity));
         SendAndWait("<auth xmlns='" +
            NsSasl +
            "' mechanism='PLAIN'>" +
            credentials +
            "</auth>",
            SaslResultTags, SaslResultNamespaces, false);
      } else if(ipw80du.c(method, AuthSaslDigest)) {
         SendAndWait("<auth xmlns='" +
            NsSasl +
            "' mechanism='DIGEST-MD5'/>",
            "challenge", NsSasl, false);
         ipw80c9 digest = new ipw80c9();
         ((ipw80cg)digest).a(1);
         digest.b("xmpp/" + a2());
         digest.a(packetDoc.p());
         String answer = digest.a1(af(), aq(), authorizationIdentity);
         String open = "<response xmlns='" +
            NsSasl +
            "'>";
         String body = answer.Replace("\r\n", "");
         String close = "</response>";
         SendAndWait(open + body + close,
            SaslChallengeTags, SaslChallengeNamespaces, false);
         if(IsElement("challenge", NsSasl)) {
            digest.a(packetDoc.p());
            saslResponseAuth = digest.a();
            SendAndWait("<response xmlns='" +
               NsSasl +
               "'/>",
               SaslResultTags, SaslResultNamespaces, false);
         }
      }
      // Checked on whichever stanza ended the last wait: failure throws 607, success resets and
      // reopens the stream as the protocol requires, and anything else throws 604.
      if(IsElement("failure", NsSasl)) {
         throw new ipw80m(607, "SASL authentication failed.");
      } else if(IsElement("success", NsSasl)) {
         ci(2, "SASL authentication succeeded. Reopening XML streams.");
         ResetState();
         a4();
      } else {
         throw new ipw80m(604, "Invalid server response during SASL authentication.");
      }
   }
   
   /// <summary>
   /// Picks the first method in the client's list that the server also offered and runs only that
   /// one; a failure is not retried with another method. Example: with '*' and a server offering
   /// SASL PLAIN plus IQ auth, SASL/DIGEST-MD5 is not offered but AuthIQ/Digest is, so IQ digest
   /// runs. If nothing matches, IQ auth is attempted anyway when the client list includes an IQ
   /// method; otherwise 607 is thrown.
   /// </summary>
   private void Authenticate() {
      for(int i = 0; i < authMethods.Length; i++) {
         for(int j = 0; j < serverAuthMethods.ae(); j++) {
            if(ipw80du.c(authMethods[i], (String)serverAuthMethods.e(j))) {
               if(ipw80du.c(authMethods[i], AuthSaslDigest) || ipw80du.c(authMethods[i], AuthSaslPlain))
                  SaslAuthenticate(authMethods[i]);
               else if(ipw80du.c(authMethods[i], AuthIqDigest) || ipw80du.c(authMethods[i], AuthIqPlain))
                  this.a(ipw80du.c(authMethods[i], AuthIqDigest), ipw80du.c(authMethods[i], AuthIqPlain));
               return;
            }
         }
      }
      // Fallback when none of the server's advertised methods is in the list.
      bool digestAllowed = false;
      bool plainAllowed = false;
      for(int i = 0; i < authMethods.Length; i++) {
         if(ipw80du.c(authMethods[i], AuthIqDigest)) {
            digestAllowed = true;
         } else if(ipw80du.c(authMethods[i], AuthIqPlain)) {
            plainAllowed = true;
         }
      }
      if(!(digestAllowed || plainAllowed)) {
         String message = "Cannot authenticate using current AuthMethods.";
         throw new ipw80m(607, message);
      }
      a(digestAllowed, plainAllowed);
   }

   /// <summary>
   /// Binds the configured resource, or asks the server to assign one when none is set; ProcessIq
   /// stores the address from the bind reply into jid.
   /// </summary>
   public void a6() {
      String open = "<iq type='set' id='" +
         NextIqId() +
         "'>";
      String bind = ipw80ew.d;
      String resource = y();
      if(resource.Length > 0)
         bind =  "<bind xmlns='" +
            NsBind +
            "'><resource>" +
            resource +
            "</resource></bind>";
      else
         bind = "<bind xmlns='" +
            NsBind +
            "'/>";
      String close = "</iq>";
      SendIq(open + bind + close);}

   /// <summary>
   /// Starts the IM session; a5 sends this only when the features listed session support.
   /// </summary>
   public void ab() {
      String request = "<iq type='set' id ='" +
         NextIqId() +
         "'><session xmlns='" +
         NsSession +
         "'/></iq>";
      SendIq(request);}

   /// <summary>
   /// The result is handled by ProcessRoster, which replaces the buddy list and fires the roster
   /// event.
   /// </summary>
   public void ac() {
      ci(2, "Retrieving roster (buddy list).");
      String request = "<iq id='" +
         NextIqId() +
         "' type='get'><query xmlns='" +
         NsIqRoster +
         "'/></iq>";
      SendIq(request);}

   /// <summary>
   /// Builds a message stanza from the pending fields. Thread, subject and body text are escaped;
   /// messageHtml and otherData are inserted verbatim, and an HTML-only message gets an empty body
   /// element. All pending fields are cleared before sending, so they apply to one message. When
   /// cr() was false, it logs in first, sends, pumps dd() once and logs out again. Returns the
   /// generated id.
   /// </summary>
   public String h(String recipient) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         bool wasConnected = cr();
         String toAttr = " to='" +
            u(recipient).b +
            "'";
         String fromAttr = " from='" +
            a0() +
            "'";
         String typeAttr = " type='" +
            MessageTypes[messageType] +
            "'";
         // NextMessageId also overwrites lastId, which IsExpectedResult compares against.
         String id = "XMPPMessage" +
            NextMessageId();
         String thread = "";
         String subject = "";
         String body = "";
         if(messageThread.Length > 0)
            thread = "<thread>" + EscapeXml(messageThread) + "</thread>";
         if(messageSubject.Length > 0)
            subject = "<subject>" + EscapeXml(messageSubject) + "</subject>";
         if(messageText.Length > 0)
            body = "<body>" + EscapeXml(messageText) + "</body>";
         else if(messageHtml.Length > 0)
            body = "<body/>";
         String message = "<message" +
            toAttr +
            fromAttr +
            typeAttr +
            " id='" +
            id +
            "'>" +
            thread +
            subject +
            body +
            messageHtml +
            otherData.a() +
            "</message>";
         // Cleared before the optional login, so the pending parts are consumed even if a5() then
         // throws.
         messageThread = messageSubject = messageHtml = messageText = "";
         otherData.a(0);
         if(wasConnected == false) {
            a5();
         }

         Send(message);
         if(wasConnected == false) {
            dd();

            al();
         }
         return id;
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }}

   /// <summary>
   /// Sends raw XML as given, without escaping or waiting for a reply.
   /// </summary>
   public void l(String data) {
      Send(data);}

   /// <summary>
   /// Accepting a subscription sends 'subscribed' and then a directed presence, so the new contact
   /// receives current status.
   /// </summary>
   public void ag(String address) {
      address = u(address).axk;
      Send(
         "<presence to='" +
         address +
         "' type='subscribed'/>");
      Send(
         "<presence to='" +
         address +
         "'/>");}

   /// <summary>
   /// Declines or revokes the contact's subscription to this account.
   /// </summary>
   public void aj(String address) {
      Send(
         "<presence to='" +
         u(address).axk +
         "' type='unsubscribed'/>");}

   /// <summary>
   /// Asks to subscribe to the contact's presence.
   /// </summary>
   public void ac(String address) {
      Send(
         "<presence to='" +
         u(address).axk +
         "' type='subscribe'/>");}

   /// <summary>
   /// Cancels this account's subscription to the contact.
   /// </summary>
   public void s(String address) {
      Send(
         "<presence to='" +
         u(address).axk +
         "' type='unsubscribe'/>");}

   /// <summary>
   /// Sends one roster item as an IQ set. Each comma-separated group becomes a group element, and
   /// the name and nickname attributes are included only when non-empty.
   /// </summary>
   private void SendRosterItem(ipw80cm buddy) {
      nsoftware.core.j2cs.ipw80o groups = new nsoftware.core.j2cs.ipw80o();
      if(buddy.axq.Length > 0) {
         nsoftware.core.j2cs.ipw80d tokens = new nsoftware.core.j2cs.ipw80d(buddy.axq, ",");
         while(tokens.c())
            groups.a("<group>" +
               tokens.b() +
               "</group>");
      }
      String request = "<iq from='" +
         a0() +
         "' type='set' id='" +
         NextIqId() +
         "'><query xmlns='jabber:iq:roster'><item jid='" +
         buddy.axm.axk +
         "'" +
         (buddy.axn.Length > 0 ? " name='" + buddy.axn + "'" : "") +
         (buddy.axo.Length > 0 ? " nickname='" + buddy.axo + "'" : "") +
         ">" +
         groups.a() +
         			"</item></query></iq>";
      SendIq(request);}

   /// <summary>
   /// Linear search using ipw80cm.Equals against the parsed address; returns null if nothing
   /// matches. Going through e(i) fills empty slots along the way.
   /// </summary>
   private ipw80cm FindBuddy(ipw80ft address) {
      for(int i = 0; i < v(); ++i) {
         if(e(i).Equals(address))
            return e(i);
      }
      return null;}

   /// <summary>
   /// Adds or updates a roster entry. Existing and new groups are merged in first-seen order
   /// without duplicates: existing 'Friends,Work' plus 'Work,Family' gives 'Friends,Work,Family'. A
   /// known buddy's groups change locally at once. A new buddy is not added to buddies here; it
   /// arrives through the server's roster push, which UpdateBuddy handles.
   /// </summary>
   public void b(String address, String name, String groups) {
      ipw80ft target = u(address);
      ipw80cm buddy = FindBuddy(target);
      if(buddy == null) {
         buddy = new ipw80cm();
         buddy.axm = target;
         buddy.axn = name;}
      String[] current = ipw80du.d(buddy.c(), ",");
      String[] added = ipw80du.d(groups, ",");
      nsoftware.core.j2cs.ipw80i merged = new nsoftware.core.j2cs.ipw80i();
      for(int i = 0; i < current.Length; i++) {
         if(!(merged.IndexOf(current[i]) >= 0))
            merged.Add(current[i]);
      }
      for(int i = 0; i < added.Length; i++) {
         if(!(merged.IndexOf(added[i]) >= 0))
            merged.Add(added[i]);
      }
      buddy.axq = ipw80du.a((String[])merged.ToArray(typeof(String)), ",");
      SendRosterItem(buddy);}

   /// <summary>
   /// Does nothing for an address not in the roster. With no groups, the item is removed from the
   /// roster entirely; otherwise only the listed groups are taken off and the reduced item is sent.
   /// </summary>
   public void c(String address, String name, String groups) {
      ipw80ft target = u(address);
      ipw80cm buddy = FindBuddy(target);
      if(buddy != null) {
         if(groups == null || groups.Length == 0) {
            String request = "<iq from ='" +
               a0() +
               "' type='set' id='" +
               NextIqId() +
               "'><query xmlns='" +
               NsIqRoster +
               "'><item jid='" +
               target.axk +
               "' subscription='remove'/></query></iq>";
            SendIq(request);
         } else {
            String[] current = ipw80du.d(buddy.c(), ",");
            String[] removed = ipw80du.d(groups, ",");
            nsoftware.core.j2cs.ipw80i remaining = new nsoftware.core.j2cs.ipw80i();
            for(int i = 0; i < current.Length; i++) {
               if(!(remaining.IndexOf(current[i]) >= 0))
                  remaining.Add(current[i]);
            }
            for(int i = 0; i < removed.Length; i++)
               remaining.Remove(removed[i]);
            buddy.axq = ipw80du.a((String[])remaining.ToArray(typeof(String)), ",");
            SendRosterItem(buddy);
         }
      }}

   /// <summary>
   /// Changes the account password through the registration namespace for the current user.
   /// </summary>
   public void i(String newPassword) {
      String request = "<iq from='" +
         a0() +
         "' type='set' id='" +
         NextIqId() +
         "'><query xmlns='" +
         NsIqRegister +
         "'><username>" +
         jid.c +
         "</username><password>" +
         newPassword +
         "</password></query></iq>";
      SendIq(request);}

   /// <summary>
   /// Stores the code and text and sends them only while cr() is true; otherwise b(true) sends them
   /// during the next login.
   /// </summary>
   public void a(int code, String status) {
      presenceCode = code;
      statusText = status;
      if(cr())
         SendPresence();}

   /// <summary>
   /// Requests the contact's current presence; any reply arrives through ProcessPresence.
   /// </summary>
   public void q(String address) {
      Send("<presence type='probe' to='" +
      u(address).b +
      "'/>");}

   /// <summary>
   /// Must run before Send so that r can match the reply; db() is called after the flags are set.
   /// </summary>
   private void ExpectResponse(String[] tags, String[] namespaces) {
      expectedTags = tags;
      expectedNamespaces = namespaces;
      awaitingResponse = true;
      db();}

   /// <summary>
   /// Used when no tags were given. A non-IQ stanza, or an IQ whose id matches lastId, counts as
   /// the reply; an IQ with another id counts only if its type is result.
   /// </summary>
   private bool IsExpectedResult() {
      packetDoc.n("/");
      if(IsElement("iq")) {
         String id = packetDoc.q("id");
         String type = packetDoc.q("type");
         if(!ipw80du.c(id, lastId))
            return ipw80du.c(type, "result");}
      return true;}
      

   /// <summary>
   /// Returns normally for a result or a non-IQ stanza, and throws through ThrowIqError for an IQ
   /// of type error.
   /// </summary>
   private void CheckIqError() {
      packetDoc.n("/");
      if(IsElement("iq")) {
         String type = packetDoc.q("type");
         if(ipw80du.c(type, "result")) {
            return;
         }
         if(ipw80du.c(type, "error")) {
            ThrowIqError();
         }
      }}

   /// <summary>
   /// Each call increments the counter and passes it through ipw80du helpers to form the id;
   /// storing it in lastId lets IsExpectedResult recognise the reply.
   /// </summary>
   private String NextIqId() {
      String id = ipw80du.c(ipw80du.a(8, ipw80du.d(iqCounter += 1)));
      lastId = id;
      return id;}
   
   private String NextMessageId() {
      String id = ipw80du.c(ipw80du.a(8, ipw80du.d(messageCounter += 1)));
      lastId = id;
      return id;}

   private void SendAndWait(String data, String tag, String ns, bool resetOnDisconnect) {
      SendAndWait(data, new String[] { tag }, new String[] { ns }, resetOnDisconnect);}

   /// <summary>
   /// Sets the expectation, sends, and pumps dd() under the lock until r clears awaitingResponse or
   /// cr() becomes false. After a dropped connection, unless a stream error was awaited, the last
   /// stanza is checked: a stream error goes to HandleStreamError, and an IQ error throws. Then
   /// state is reset if resetOnDisconnect is true; otherwise 601 is thrown.
   /// </summary>
   private void SendAndWait(String data, String[] tags, String[] namespaces, bool resetOnDisconnect) {
      Monitor.Enter(((ipw80ew)this).w);
      try {
         ExpectResponse(tags, namespaces);
         Send(data);
         while(awaitingResponse && cr()) {
            dd();
         }
      } finally {
         Monitor.Exit(((ipw80ew)this).w);
      }

      if(!cr() && tags != StreamErrorTags && namespaces != StreamErrorNamespaces) {
         packetDoc.n("/");
         if(IsElement("stream:error")){
            HandleStreamError(true);
         }
         else{
            CheckIqError();
         }
         if(resetOnDisconnect){
            ResetState();
         }else{
            throw new ipw80m(601, "Server disconnected.");
         }
      }
      ((ipw80ce)this).e = 0L;}

   /// <summary>
   /// Waits for an IQ reply under the id rule in IsExpectedResult, since the tag lists are empty.
   /// </summary>
   private void SendIq(String data) {
      SendAndWait(data, EmptyTags, EmptyTags, false);}

   /// <summary>
   /// Writes the text through outboundStream, resetting it afterwards even if writing fails. Only
   /// while cr() is true is a redacted copy logged, the last received stanza text in hi cleared,
   /// and the bytes passed to i().
   /// </summary>
   private void Send(String data) {
      @do();
      try {
         outboundStream.t(data);
      } finally {
         outboundStream.l();
      }
      if(cr()) {
         ci(0, RedactSecrets(data));
         hi = ipw80ew.d;
         i(((ipw80ew)this).s.a(data));
      }}

   /// <summary>
   /// Masks credentials before logging. '&lt;password&gt;abc&lt;/password&gt;' becomes
   /// '&lt;password&gt;****&lt;/password&gt;', and '&lt;auth mechanism='PLAIN'&gt;xyz&lt;/auth&gt;'
   /// keeps its tags but shows '****' as content. A self-closing auth has no content and stays
   /// unchanged. Singleline lets the password pattern span line breaks, and the lazy match stops at
   /// the first closing tag.
   /// </summary>
   private static String RedactSecrets(String data) {
      if(data == null)
         return data;
      data = Regex.Replace(data, "<password>.*?</password>", "<password>****</password>", RegexOptions.Singleline);
      return Regex.Replace(data, "(<auth [^>]*>)[^<]+(</auth>)", "$1****$2");}

   /// <summary>
   /// Sends the show value for the stored code together with the stored status text.
   /// </summary>
   private void SendPresence() {
      Send("<presence><show>" +
      PresenceShowValues[presenceCode] +
      "</show><status>" +
      statusText +
      "</status></presence>");}

   private void HandleStreamError(bool disconnect) {
      int code = 600;
      String description = "XMPP protocol error.";
      packetDoc.n("/");
      if(packetDoc.t().ae() > 0) {
         packetDoc.n("[1]");
         description = packetDoc.y();
         packetDoc.n("..");
      }
      if(packetDoc.p("str:text")) {
         packetDoc.n("str:text");
         description = (description.Length > 0 ? description + ": " : "") + packetDoc.p();
         packetDoc.n("..");
      }
      a2(new ipw80m(code, description));
      ((ipw80ew)this).f(((ipw80ew)this).t);
      if(disconnect) {
         @do();
      }}

   /// <summary>
   /// Always throws. An error element with code 404 and a text child 'Not found' gives 600 'XMPP
   /// protocol error (404): Not found'; with neither, the message is 'XMPP protocol error.'. If the
   /// error element cannot be navigated, 603 is thrown instead.
   /// </summary>
   private void ThrowIqError() {
      String message = "XMPP protocol error";
      try {
         packetDoc.n("error");
         String code = packetDoc.q("code");
         if(code.Length > 0) {
            message = message + " (" +
               code +
               ")";
         }
         if(packetDoc.p("text")) {
            packetDoc.n("text");
         }
         String text = packetDoc.p();
         if(text.Length > 0) {
            message = message + ": " +
               text;
         } else {
            message += ".";
         }
      } catch(ipw80m ex) {
         message = "XML data is invalid: " +
            ipw80m.d(ex);
         throw new ipw80m(603, message);
      }
      throw new ipw80m(600, message);}

   /// <summary>
   /// Reads features only on version 1 streams. Each SASL mechanism name gets the prefix 'SASL/',
   /// so PLAIN becomes 'SASL/PLAIN' and matches AuthSaslPlain in Authenticate. A legacy auth
   /// feature adds both IQ methods, bind and session set their flags, and a required starttls
   /// throws 605 while base.am is false. featuresReceived is set in every case, ending a4's wait.
   /// </summary>
   private void ProcessFeatures() {
      if(streamVersion >= 1) {
         for(int i = 1; i <= packetDoc.t().ae(); ++i) {
            packetDoc.n("[" + i + "]");
            if(IsElement("mechanisms", NsSasl)) {
               for(int j = 1; j <= packetDoc.t().ae() && ! mechanismsDone; ++j) {
                  packetDoc.n("mechanism[" + j + "]");
                  serverAuthMethods.Add("SASL/" + packetDoc.p());
                  packetDoc.n("..");
               }
            }
            else if(IsElement("auth", NsIqAuth)) {
               serverAuthMethods.Add(AuthIqPlain);
               serverAuthMethods.Add(AuthIqDigest);
            }
            else if(IsElement("bind", NsBind)) {
               bindAvailable = true;
            }
            else if(IsElement("session", NsSession)) {
               sessionAvailable = true;
            }
            else if(IsElement("starttls", NsTls) && packetDoc.p("required") && ! base.am) {
               throw new ipw80m(605, "TLS required but component is operating in plaintext mode.");
            }
            packetDoc.n("..");
         }
      }
      featuresReceived = true;}

   private bool IsElement(String name) {
      return IsElement(name, ipw80ew.d);}

   /// <summary>
   /// An empty namespace skips the namespace test. Otherwise both the namespace and the element
   /// name must be equal by exact string Equals.
   /// </summary>
   private bool IsElement(String name, String ns) {
      if(ns.Length > 0)
         if(!packetDoc.r().Equals(ns))
            return false;
      return packetDoc.y().Equals(name);}

   /// <summary>
   /// An error presence throws. A subscribe request asks the listener and answers subscribed or
   /// unsubscribed, declining when accept stays false or no listener is set. Other presence gets
   /// code 0 for 'unavailable' and 1 otherwise, overridden by a known show child: a show of 'away'
   /// gives code 2 with status 'Away.' unless a status child supplies text.
   /// </summary>
   private void ProcessPresence() {
      String from = packetDoc.q("from");
      String type = packetDoc.q("type");
      if(ipw80du.c(type, "error"))
         ThrowIqError();
      else if(ipw80du.c(type, "subscribe")) {
         bool[] accept = { false };
         this.a(from, accept);
         if(accept[0])
            ag(from);
         else
            aj(from);
      }
      else {
         int show = ipw80du.c(type, "unavailable") ? 0 : 1;
         String status = ipw80ew.d;
         int count = packetDoc.t().ae();
         for(int i = 1; i <= count; ++i) {
            packetDoc.n("[" + i + "]");
            String name = packetDoc.y();
            if(ipw80du.c(name, "show")) {
               String value = packetDoc.p();
               for(int j = 0; j < PresenceShowValues.Length; ++j) {
                  if(ipw80du.c(value, PresenceShowValues[j])) {
                     show = j;
                     // Child order matters: a status child read earlier keeps its text, while a
                     // status child read later replaces the stock description.
                     if(status.Length == 0)
                        status = PresenceDescriptions[j];
                  }
               }
            }
            else if(ipw80du.c(name, "status")) {
               status = packetDoc.p();
            }
            packetDoc.n("..");
         }
         if(status.Length == 0)
            status = PresenceDescriptions[show];
         this.a(from, show, status);
      }}

   /// <summary>
   /// Unknown type names count as 0. An error message goes to cm() with the numeric code attribute,
   /// or 700 when that is not a number. Otherwise children are sorted into body, thread, html,
   /// subject and everything else, with html and the rest kept as markup. The event sees the raw
   /// stanza through currentMessageXml only while it runs.
   /// </summary>
   private void ProcessMessage() {
      String from = packetDoc.q("from");
      String id = packetDoc.q("id");
      String typeName = packetDoc.q("type");
      int type = 0;
      for(int i = 0; i < MessageTypes.Length; i++) {
         if(ipw80du.c(typeName, MessageTypes[i])) {
            type = i;
            break;
         }
      }
      if(type == 4) {
         packetDoc.n("error");
         int code = 700;
         try {
            code = int.Parse(packetDoc.q("code"));
         } catch(FormatException){}
         String description = packetDoc.al();
         cm(code, description);
      } else {
         String subject = "";
         String thread = "";
         String body = "";
         String html = "";
         nsoftware.core.j2cs.ipw80o other = new nsoftware.core.j2cs.ipw80o();
         int count = packetDoc.t().ae();
         for(int i = 1; i <= count; ++i) {
            packetDoc.n("/message/[" + i + "]");
            String name = packetDoc.y();
            if(ipw80du.c(name, "body")) {
               body = packetDoc.p();
            } else if(ipw80du.c(name, "thread")) {
               thread = packetDoc.p();
            } else if(ipw80du.c(name, "html")) {
               html = packetDoc.an();
            } else if(ipw80du.c(name, "subject")) {
               subject = packetDoc.p();
            } else {
               other.a(packetDoc.an());
            }
         }
         Monitor.Enter(((ipw80ew)this).w);
         try {
            currentMessageXml = hi;
            this.a(id, from, type, subject, thread, body, html, other.a());
            currentMessageXml = ipw80ew.d;
         } finally {
            Monitor.Exit(((ipw80ew)this).w);
         }
      }}

   /// <summary>
   /// The listener sees the raw stanza first and can mark it handled, which skips all built-in
   /// processing. Otherwise an error IQ throws, and roster and register queries and bind replies
   /// are processed. A set request with an id gets an empty result reply, or an error reply if
   /// processing threw.
   /// </summary>
   private void ProcessIq() {
      String id = "";
      String type = "";
      id = packetDoc.q("id");
      type = packetDoc.q("type");
      bool[] handled = { false };
      this.a(hi, id, type, handled);
      if(! handled[0]) {	
         if(ipw80du.c(type, "error")) {
            ThrowIqError();
         }
         try {
            if(packetDoc.t().ae() > 0) {
               packetDoc.n("[1]");
               if(IsElement("query") && packetDoc.af() > 0) {
                  if(packetDoc.r().Equals(NsIqRoster)) {
                     ProcessRoster(type);
                  }
                  else if(packetDoc.r().Equals(NsIqRegister)) {
                     ParseRegistrationFields();
                  }
               } else if(IsElement("bind", NsBind)) {
                  packetDoc.n("jid");
                  this.a(packetDoc.p(), ipw80ew.d,  ipw80ew.d);
               }
            }
         } catch(Exception) {
            // Processing failures end here without being rethrown; only a set with an id gets an
            // error reply.
            if(ipw80du.c(type, "set") && id.Length > 0) {
              String reply = "<iq from='" +
                 a0() +
                 "' to='" +
                 a2() +
                 "' id='" +
                 id +
                 "' type='error'/>";
               Send(reply);
            }
            return;
         }
         if(ipw80du.c(type, "result")) return;
         if(ipw80du.c(type, "set") && id.Length > 0) {
            String reply = "<iq from='" +
               a0() +
               "' to='" +
               a2() +
               "' id='" +
               id +
               "' type='result'/>";
            Send(reply);
         }
      }}

   /// <summary>
   /// A result replaces the whole list. A set is a push whose items are merged one by one through
   /// UpdateBuddy. The roster event fires afterwards in both cases.
   /// </summary>
   private void ProcessRoster(String type) {
      int count = packetDoc.t().ae();
      if(ipw80du.c(type, "result"))
         buddies.Clear();
      for(int i = 0; i < count; ++i) {
         ipw80cm buddy = ParseRosterItem(i);
         if(ipw80du.c(type, "result")) {
            buddies.Add(buddy);
         } else if(ipw80du.c(type, "set")) {
            UpdateBuddy(buddy);
         }
      }
      a3();}

   /// <summary>
   /// Converts the 0-based index to the 1-based XML path. An unknown subscription name leaves axp
   /// unchanged, and a non-item child or non-group grandchild throws 603.
   /// </summary>
   private ipw80cm ParseRosterItem(int index) {
      ipw80cm buddy = new ipw80cm();
      packetDoc.n("[" + (index + 1) + "]");
      if(!IsElement("item")) {
         String message = "XML data is invalid: expected \"item\" tag but found \"" + packetDoc.y() + "\".";
         throw new ipw80m(603, message);
      }
      buddy.axm = u(packetDoc.q("jid"));
      buddy.axn = packetDoc.q("name");
      buddy.f = packetDoc.q("ask");
      buddy.axo = packetDoc.q("nickname");
      String subscription = packetDoc.q("subscription");
      for(int i = 0; i < axc.Length; i++) {
         if(ipw80du.c(subscription, axc[i]))
            buddy.axp = i;
      }
      int count = packetDoc.t().ae();
      for(int i = 1; i <= count; i++) {
         packetDoc.n("[" + i + "]");
         if(!IsElement("group")) {
            String message = "XML data is invalid: expected \"group\" tag but found \"" + packetDoc.y() + "\".";
            throw new ipw80m(603, message);
         }
         // Groups are joined with commas in document order, so groups A then B give 'A,B'.
         buddy.axq += (i > 1 ? "," : "") + packetDoc.p();
         packetDoc.n("..");
      }
      packetDoc.n("..");
      return buddy;}

   /// <summary>
   /// Finds the buddy by Equals. For any subscription but remove, an unknown buddy gets a new slot
   /// at the end, the entry is overwritten and d() fires. For remove, an unknown buddy is ignored;
   /// a known one is overwritten and d() fires before deletion, so the listener can still read the
   /// entry at that index.
   /// </summary>
   private void UpdateBuddy(ipw80cm buddy) {
      int index = 0;
      while(index < v()) {
         if(e(index).Equals(buddy)) {
            break;
         }
         ++index;
      }
      if(buddy.axp != 4) {
         if(index == v()) {
            buddies.Add(new ipw80cm());
         }
         SetBuddy(index, buddy);
         d(index);
      } else {
         if(index == buddies.ae()) {
            return;
         }
         SetBuddy(index, buddy);
         d(index);
         buddies.b(index);
      }}

   /// <summary>
   /// IQ digest value derived from the stream id followed by the password, so it differs for every
   /// stream.
   /// </summary>
   private String ComputeDigest() {
      byte[] data = ipw80du.e(streamId + password);
      data = ipw80du.a(7, data);
      data = ipw80du.a(8, data);
      return ipw80du.c(data);}

   /// <summary>
   /// Passes the received bytes through the base's s helper into inboundStream; an ipw80m raised
   /// there is handed to a2 instead of propagating to the caller of bo.
   /// </summary>
   public override void bo(byte[] data, bool flag) {
      try {
         inboundStream.t(((ipw80ew)this).s.a(data));
      }
      catch (ipw80m ex) {
         a2(ex);}}
   
   //Handles the start of all streams
   public void k(String header) {
      // Besides logging, a header without version 1.0 adds both IQ methods and marks features
      // received, since no features stanza will follow.
      ci(1, header);
      streamId = inboundStream.q("id");
      String version = inboundStream.q("version");
      if (version.Equals("1.0")) {
         streamVersion = 1;
      }
      else {
         serverAuthMethods.Add(AuthIqPlain);
         serverAuthMethods.Add(AuthIqDigest);
         featuresReceived = true;
      }
      headerReceived = true;
   }

   //Handles the end of all streams.
   public void y(String data) {
      // The server ended its stream, so w() sends this side's closing tag too.
      ci(1, data);
      w();}

   //Handles all well-formed packets.
   public void r(String data) {
      // hi keeps the raw stanza for the IQ and message events.
      hi = data;
      ci(1, data);
      // Dispatches by element name; afterwards the same stanza is checked against any pending
      // wait.
      packetDoc.a(data, true);
      String name = packetDoc.y();
      String root = packetDoc.am();
      String ns = packetDoc.r();
      if(ipw80du.c(name, "stream:features")) {
         ProcessFeatures();
      } else if(ipw80du.c(name, "presence")) {
         ProcessPresence();
      } else if(ipw80du.c(name, "message")) {
         ProcessMessage();
      } else if(ipw80du.c(name, "iq")) {
         ProcessIq();
      } else if(ipw80du.c(root, "stream:stream")) {
         String message = "XML data is invalid: encountered unknown root element tag \"" + packetDoc.y() + "\".";
         throw new ipw80m(603, message);
      }
      bool matched = false;
      if(awaitingResponse) {
         // With expectation lists, a stanza matches when its namespace equals an entry's and its
         // name equals the tag at the same index. When waiting on success or failure in the SASL
         // namespace, a failure element ends the wait, and SaslAuthenticate then reads it.
         if(expectedTags != null && expectedTags.Length > 0 || expectedNamespaces != null && expectedNamespaces.Length > 0) {
            for(int i = 0; i < expectedNamespaces.Length && !matched; i++) {
               if(ipw80du.c(ns, expectedNamespaces[i])) {
                  matched = ipw80du.c(name, expectedTags[i]);}
            }
         }
         else {
            matched = IsExpectedResult();}
         if(matched) {
            expectedTags = expectedNamespaces = null;}
         // A match clears the lists and ends the wait; otherwise the wait carries on with the next
         // stanza.
         awaitingResponse = ! matched;}
      // A stream error that no caller was waiting for is still passed to HandleStreamError.
      if(! matched && ipw80du.c(name, "stream:error")) {
         HandleStreamError(false);}
      ipw80fd.a(((ipw80ew)this).w);
   }

   // event callbacks into the owning component
   public void d(int index) {
      // These forwarders do nothing while listener is null.
      if(listener != null) {
         listener.a(index);
      }}

   public override void ch(String host, int port, String status, String extra) {
      if(listener != null) {
         listener.a(host, port, status);
      }}

   public override void bp(int code, String description) {
      if(listener != null) {
         listener.a(code, description);
      }}

   public override void bq(int code, String description) {
      if(listener != null) {
         listener.b(code, description);
      }}

   public override void cm(int code, String description) {
      if(listener != null) {
         listener.c(code, description);
      }}

   /// <summary>
   /// The sender address is parsed with ipw80ft and passed on as its c, d and e parts.
   /// </summary>
   public void a(String id, String from, int type, String subject, String thread, String body, String html, String other) {
      if(listener != null) {
         ipw80ft sender = new ipw80ft(from);
         listener.a(id, sender.c, sender.d, sender.e, type, subject, thread, body, html, other);
      }}

   public override void ci(int level, String text) {
      if(listener != null) {
         listener.d(level, text);
      }}

   public void a(String data, String id, String type, bool[] handled) {
      if(listener != null) {
         listener.a(data, id, type, handled);
      }}
      
   public void a3() {
      if(listener != null) {
         listener.a();
      }}

   public void a(String from, int show, String status) {
      if(listener != null) {
         ipw80ft sender = new ipw80ft(from);
         listener.a(sender.c, sender.d, sender.e, show, status);
      }}

   public void a(String from, bool[] accept) {
      if(listener != null) {
         ipw80ft sender = new ipw80ft(from);
         listener.a(sender.c, sender.d, accept);
      }}

   
   //Escapes XML special characters as entities.
   private String EscapeXml(String text) {
      // Example: a<b & 'c' becomes a&lt;b &amp; &apos;c&apos;.
      nsoftware.core.j2cs.ipw80o result = new nsoftware.core.j2cs.ipw80o();
      for(int i = 0; i < text.Length; i++) {
         char current = text[i];
         switch(current) {
            case '<': result.a("&lt;");    break;
            case '>': result.a("&gt;");    break;
            case '\'': result.a("&apos;"); break;
            case '"': result.a("&quot;");  break;
            case '&': result.a("&amp;");   break;
            default: result.a(current); break;}
      }
      return result.a();
   }

   

   /// <summary>
   /// Both overloads skip a null builder, so the HTML callbacks are no-ops unless x() created the
   /// builders.
   /// </summary>
   private static void AppendTo(nsoftware.core.j2cs.ipw80o builder, String text) {
      if(builder != null)
         builder.a(text);}
         
   private static void AppendTo(nsoftware.core.j2cs.ipw80o builder, char value){
      if(builder != null)
         builder.a(value);}

   /// <summary>
   /// Text callback of the HTML parse. htmlBuilder gets every character, with markers from cr()
   /// turned back into entities. Outside PRE, textBuilder collapses each whitespace run to one
   /// space: 'a \t b' adds 'a b' to the text but 'a \t b' to the HTML. The starting whitespace
   /// state comes from the end of messageText, not from textBuilder.
   /// </summary>
   public void cn(byte[] data) {
      bool lastWasSpace = false;
      if(messageText.Length > 0) {
         char last = messageText[messageText.Length - 1];
         if(last == ' ' || last == '\n')
            lastWasSpace = true;
      }
      for(int i = 0; i < data.Length; i++) {
         char current = (char)data[i];
         switch(current) {
            case '\t':
            case '\n':
            case '\r':
            case ' ':
               AppendTo(htmlBuilder, current);
               if(inPre) {
                  AppendTo(textBuilder, current);
               } else {
                  if(lastWasSpace) {
                     // This break leaves only the switch, so the character is dropped from the
                     // text while the loop goes on.
                     break;
                  }
                  AppendTo(textBuilder, ' ');}
               lastWasSpace = true;
               break;
            // Markers set by cr() for entities: the text gets the literal character and the HTML
            // gets the entity back, so an escaped '<' never turns into markup.
            case '\u0001':
               AppendTo(textBuilder, '<');
               lastWasSpace = false;
               AppendTo(htmlBuilder, "&lt;");
               break;
            case '\u0002':
               AppendTo(textBuilder, '>');
               lastWasSpace = false;
               AppendTo(htmlBuilder, "&gt;");
               break;
            case '\u0003':
               AppendTo(textBuilder, '&');
               lastWasSpace = false;
               AppendTo(htmlBuilder, "&amp;");
               break;
            // A non-breaking space counts as whitespace for collapsing.
            case '\u0004':
               AppendTo(textBuilder, ' ');
               lastWasSpace = true;
               AppendTo(htmlBuilder, "&nbsp;");
               break;
            case '\u0005':
               AppendTo(textBuilder, '"');
               lastWasSpace = false;
               AppendTo(htmlBuilder, "&quot;");
               break;
            default:
               AppendTo(textBuilder, current);
               lastWasSpace = false;
               AppendTo(htmlBuilder, current);
               break;
         }
      }
   }

   public void co(String name, String value) {
   }

   public void cp(String name) {
   }

   /// <summary>
   /// Before copying text to htmlBuilder, adds a separating space to the plain text when
   /// messageText does not already end in a space or newline.
   /// </summary>
   public void cq(String text) {
      if(messageText.Length > 0) {
         char last = messageText[messageText.Length - 1];
         if(last != ' ' && last != '\n') {
            AppendTo(textBuilder, ' ');}}
      AppendTo(htmlBuilder, text);
   }

   /// <summary>
   /// Entity callback: lt, gt, amp, nbsp and quot become control markers 1 to 5, so cn and cs can
   /// tell them from literal characters. Other entities leave replacement untouched.
   /// </summary>
   public void cr(String entity, String[] replacement) {
      if(ipw80du.c(entity, "lt")) {
         replacement[0] = "" + '\u0001';
      } else if(ipw80du.c(entity, "gt")) {
         replacement[0] = "" + '\u0002';
      } else if(ipw80du.c(entity, "amp")) {
         replacement[0] = "" + '\u0003';
      } else if(ipw80du.c(entity, "nbsp")) {
         replacement[0] = "" + '\u0004';
      } else if(ipw80du.c(entity, "quot")) {
         replacement[0] = "" + '\u0005';
      }}

   /// <summary>
   /// Start-tag callback. Rewrites the tag and its attributes into htmlBuilder and adds line breaks
   /// to the plain text for block tags: two CRLF for P, one for BR, list, heading and DIV tags. PRE
   /// turns on whitespace preservation until ct sees its end tag. isEmpty is not used.
   /// </summary>
   public void cs(String uri, String localName, String tag, bool isEmpty) {
      AppendTo(htmlBuilder, "<" + tag);
      if(ipw80du.c(tag, "PRE"))
         inPre = true;
      for(int i = 0; i < htmlParser.atf.ae(); i++) {
         ipw80fu attribute = (ipw80fu)htmlParser.atf.e(i);
         String name = attribute.c();
         String value = attribute.a();
         AppendTo(htmlBuilder, " " + name);
         if(value.Length > 0) {
            // A value in which IndexOf finds a double quote is wrapped in single quotes; any other
            // value is wrapped in double quotes.
            char quote = value.IndexOf("\"") > 0 ? '\'' : '"';
            AppendTo(htmlBuilder, "=" + quote);
            char[] chars = value.ToCharArray();
            for(int j = 0; j < chars.Length; j++) {
               switch(chars[j]) {
                  // Markers from cr() inside attribute values are turned back into entities.
                  case '\u0001': AppendTo(htmlBuilder, "&lt;"); break;
                  case '\u0002': AppendTo(htmlBuilder, "&gt;"); break;
                  case '\u0003': AppendTo(htmlBuilder, "&amp;"); break;
                  case '\u0004': AppendTo(htmlBuilder, "&nbsp;"); break;
                  case '\u0005': AppendTo(htmlBuilder, "&quot;"); break;
                  default: AppendTo(htmlBuilder, chars[j]); break;
               }
            }
            AppendTo(htmlBuilder, quote);
         }
      }
      AppendTo(htmlBuilder, ">");
      if(ipw80du.c(tag, "P")) {
         AppendTo(textBuilder, "\r\n\r\n");
      } else if(ipw80du.c(tag, "BR") || ipw80du.c(tag, "LI") || ipw80du.c(tag, "DT") || ipw80du.c(tag, "DD") || ipw80du.c(tag, "UL")
          || ipw80du.c(tag, "H1") || ipw80du.c(tag, "H2") || ipw80du.c(tag, "H3") || ipw80du.c(tag, "H4") || ipw80du.c(tag, "H5")
          || ipw80du.c(tag, "H6") || ipw80du.c(tag, "H7") || ipw80du.c(tag, "H8") || ipw80du.c(tag, "H9") || ipw80du.c(tag, "DIV")) {
         AppendTo(textBuilder, "\r\n");
      }}

   /// <summary>
   /// End-tag callback: PRE ends whitespace preservation, and the closing tag goes to the HTML
   /// only.
   /// </summary>
   public void ct(String uri, String localName, String tag, bool isEmpty) {
      if(ipw80du.c(tag, "PRE"))
         inPre = false;
      AppendTo(htmlBuilder, "</" + tag + ">");}

   /// <summary>
   /// Processing instructions, comments, marked sections and declarations are copied into the HTML
   /// only and add nothing to the plain text.
   /// </summary>
   public void cu(String text) {
      AppendTo(htmlBuilder, "<?" + text + ">");
   }

   public void cv(String text) {
      AppendTo(htmlBuilder, "<!--" + text + "-->");
   }

   public void cw(String name, String text) {
      AppendTo(htmlBuilder, "<![ " + name + " [" + text + "]]>");
   }

   public void cx(String text) {
      AppendTo(htmlBuilder, "<!" + text + ">");
   }
}
}
