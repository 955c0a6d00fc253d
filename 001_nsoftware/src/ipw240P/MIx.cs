/*
 * Implements an XMPP client session on top of a base connection class. It opens the XML stream,
 * negotiates TLS, authentication, compression, resource binding and the session, then keeps the
 * roster, presence, messages and in-band file transfers. Outgoing text passes through Send, which
 * feeds it to outgoingParser, masks credentials in the trace and hands it to Hx, through the
 * compressor once one exists. Incoming bytes go from QD into incomingParser, whose callbacks Wq,
 * Wz and Wt record the stream header, dispatch each stanza and close the stream. Blocking calls
 * use SendAndWait, which records the expected reply and pumps TQ until Wz sees that reply and
 * clears waitingForResponse. Results reach the application through the owner's Fire methods.
 */
using System;
using System.Collections;
#pragma warning disable 0168
#pragma warning disable 0219
namespace ipw240P {
	/// <summary>
	/// Holds one session's state in fields that the connect, wait and parse methods share, guarded
	/// by lock(xtx) where several callers meet.
	/// </summary>
	internal sealed class MIx : Moo, MLV {
		/// <summary>
		/// Turns a comma list into entries of AllAuthMethods, keeping the requested order, storing
		/// the AllAuthMethods spelling and dropping names that pair with no entry. "*" returns the
		/// AllAuthMethods array itself, which tt() detects by reference. Example:
		/// "SASL/PLAIN,bogus,AuthIQ/Digest" yields {SASL/PLAIN, AuthIQ/Digest}, and a list of only
		/// unknown names yields an empty array.
		/// </summary>
		public static string[] R(string methods){
			if (methods.Equals("*")) {
				return AllAuthMethods;
			} else {
				string[] requested = euT.z(methods,",",true);
				eaa result = new eaa();

				for (int index = 0; index < requested.Length; index ++ ) {
					string name = requested[index];
					for (int knownIndex = 0; knownIndex < AllAuthMethods.Length; knownIndex ++ ) {
						if (euT.JJ(name,AllAuthMethods[knownIndex])) {
							result.Add((object) AllAuthMethods[knownIndex]);
						}
					}
				}
				return (string[]) (object) result.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// Send feeds every outgoing string to outgoingParser and resets it afterwards.
		/// incomingParser gets this object as its handler, so its callbacks Wq, Wz and Wt drive the
		/// protocol.
		/// </summary>
		private MII outgoingParser = null;
		private MII incomingParser = null;
		/// <summary>
		/// stanza holds the stanza being handled. The Parse methods and IsElement move through it
		/// with GC, so its current position is shared state between them. htmlParser reports
		/// message HTML to this object's callbacks.
		/// </summary>
		private MIy stanza = null;
		private MIy htmlParser = null;
		private bool streamOpen = false;
		private bool streamHeaderReceived = false;
		private int streamVersion = 0;
		private bool bindAvailable = false;
		private bool sessionAvailable = false;
		private bool ignoreSaslMechanisms = false;
		private bool ignorePresence = false;
		private bool retrieveRoster = true;
		private bool useCompression = false;
		private bool startTlsAvailable = false;
		private MIS jid = new MIS("", "", "");
		private string authorizationIdentity = "";
		private string userDomain = "";
		private string serverDomain = "";
		/// <summary>
		/// True only while serverDomain was filled in by LL for one of its two fixed host names. A
		/// later host change then clears that value, but a domain set through i() is left alone.
		/// </summary>
		private bool serverDomainAutoSet = false;
		private string authDomain = "";
		private string password = "";
		private string saslResult = "";
		private string streamId = "";
		/// <summary>
		/// presence indexes PresenceShow and PresenceStatus; the default 1 is "chat" with
		/// "Available for Chat.".
		/// </summary>
		private int presence = 1;
		private string status = PresenceStatus[1];
		private bool available = false;
		/// <summary>
		/// Starts as the very AllAuthMethods array, which is how tt() knows to report "*".
		/// </summary>
		private string[] authMethods = AllAuthMethods;
		private string[] defaultAuthMethods = new string[]{"AuthIQ/Digest","AuthIQ/Plaintext"};
		private eaa serverAuthMethods = new eaa();
		private eaa compressionMethods = new eaa();
		private Hashtable registrationFields = new Hashtable();
		private eaa buddies = new eaa();
		private eaT messageOtherData = new eaT();
		private string messageThread = "";
		private string messageSubject = "";
		private string messageText = "";
		private string messageHtml = "";
		private string messageXml = "";
		private string messageDelayTimestamp = "";
		private eaT plainTextBuilder = null;
		private eaT htmlBuilder = null;
		private bool parseHtml = false;
		private bool inPre = false;
		/// <summary>
		/// Error codes that still raise the message event, stored wrapped in commas (",404,503,")
		/// so ParseMessage can look for ",404," without matching inside ",1404,".
		/// </summary>
		private string fireAsMessageCodes = "";
		private int messageType = 0;
		/// <summary>
		/// These feed NextIqId and NextMessageId. ResetState zeroes only iqCounter, and the
		/// MessageId setting can overwrite messageCounter.
		/// </summary>
		private int iqCounter = 0;
		private int messageCounter = 0;
		/// <summary>
		/// The id most recently produced by either counter. When SendIq waits, Wz treats an iq
		/// result carrying this id as the reply.
		/// </summary>
		private string lastId = "";
		private bool featuresReceived = false;
		/// <summary>
		/// Together with expectedNames and expectedNamespaces, this describes the reply SendAndWait
		/// is blocked on. Wz clears all three once a matching stanza arrives.
		/// </summary>
		private bool waitingForResponse = false;
		private string[] expectedNames = null;
		private string[] expectedNamespaces = null;
		private bool sendSubscriptionResponse = true;
		private eVJ compressor = null;
		private MLa owner = null;
		private string accessToken = "";
		private string clientId = "";
		private bool escapeNameAndGroup = true;
		private string localFile = "";
		private string downloadDirectory = "";
		private eax sendStream = null;
		private string sendStreamName = "";
		private eax receiveStream = null;
		private bool overwrite = false;
		private eaa transfers = new eaa();
		private int blockSize = 4096;
		private bool deliveryReceipts = false;
		private string deliveryReceiptId = "";
		/// <summary>
		/// Filters QB's success reports: 0 for a plain start, 1 when tD uses implicit SSL. QB
		/// describes the transitions.
		/// </summary>
		private int connectState = 0;


		/// <summary>
		/// Only an MLa component becomes owner, so with any other component every Fire forwarding
		/// below does nothing. xts gets "utf-8" twice before the parsers are built. A euS thrown by
		/// Initialize is dropped, leaving the defaults it did not reach.
		/// </summary>
		public MIx(object component,object context):base(component,context){
			if (component is MLa) {
				owner = (MLa) component;
			}
			xts.k("utf-8");
			xts.q("utf-8");
			// The outgoing parser and stanza get no handler, while incomingParser and htmlParser
			// report to this object.
			outgoingParser = new MII(null,context);
			outgoingParser.HT(false);
			incomingParser = new MII(this,context);
			incomingParser.HT(false);
			stanza = new MIy(null,context);
			stanza.HT(false);
			htmlParser = new MIy(this,context);
			htmlParser.HT(false);
			try{ 
				Initialize();
			} catch (euS) {
            }
 		}

		/// <summary>
		/// Clears protocol state and passes 60 to Wp, where Initialize passes 20.
		/// </summary>
		public override void TC(){
			ResetState();
			Wp(60);
		}

		public override void WZ(object component){
			if (component is MLa) {
				owner = (MLa) component;
			}
			base.WZ(component);
		}

		public override void WE(bool disposing){
			if (this.outgoingParser != null) this.outgoingParser.Dispose();
			if (incomingParser != null) incomingParser.Dispose();
			if (stanza != null) stanza.Dispose();
			if (htmlParser != null) htmlParser.Dispose();
			base.WE(disposing);
		}

		/// <summary>
		/// Looks up a registration field by name. With create, a missing field is added with an
		/// empty value; without it, an unknown name returns null.
		/// </summary>
		public MIL g(string name,bool create){
			MIL field = (MIL) euI.q(registrationFields,name);
			if (field == null & create) {
				field = new MIL(name,"");
				euI.V(registrationFields,name,field);
			}
			return field;
		}

		public Hashtable h(){
			return registrationFields;
		}

		public string t(){
			return authorizationIdentity;
		}

		public void m(string identity){
			authorizationIdentity = identity;
		}

		public string Y(){
			string identity = jid.W;
			string domain = "";

			if (authDomain.Length > 0) {
				domain = authDomain;
			} else if (!euT.JJ(userDomain,m())) {
				domain = userDomain;
			} else if (!euT.JJ(serverDomain,tg())) {
				domain = serverDomain;
			}
			if (domain.Length > 0) {
				identity = identity + "@" + domain;
			}
			return identity;
		}

		public string g(){
			return jid.W;
		}

		/// <summary>
		/// Throws 602 while Wv() is true. Otherwise jid is rebuilt with the new user, the auth
		/// domain from s() and the current resource.
		/// </summary>
		public void V(string user){
			if (Wv()) {
				throw new euS(602,"Cannot change User while connected.");
			}
			s(user,s(),R());
		}

		/// <summary>
		/// This is the domain q() uses to complete short addresses: userDomain if set, else the
		/// domain part of jid.
		/// </summary>
		public string i(){
			if (userDomain.Length > 0) {
				return userDomain;
			} else {
				return jid.f;
			}
		}

		public void s(string domain){
			userDomain = domain == null ? "" : domain;
		}

		/// <summary>
		/// Server domain for the stream header, registration and many replies: serverDomain if set,
		/// else the host name from tg().
		/// </summary>
		public string m(){
			if (serverDomain.Length > 0) {
				return serverDomain;
			} else {
				return tg();
			}
		}

		/// <summary>
		/// A domain set here counts as chosen by the user, so clearing serverDomainAutoSet keeps LL
		/// from wiping it.
		/// </summary>
		public void i(string domain){
			serverDomain = domain == null ? "" : domain;
			serverDomainAutoSet = false;
		}

		public string s(){
			return authDomain;
		}

		public void n(string domain){
			authDomain = domain == null ? "" : domain;
		}

		public string b(){
			return password;
		}

		public void c(string value){
			password = value;
		}

		public string R(){
			return jid.m;
		}

		/// <summary>
		/// Follows the same rule as V(user): changing the resource while Wv() holds throws 602.
		/// </summary>
		public void o(string resource){
			if (Wv()) {
				throw new euS(602,"Cannot change Resource while connected.");
			}
			s(g(),i(),resource);
		}

		/// <summary>
		/// Wraps an address in MIS with i() as its default domain. Outgoing "to" attributes, roster
		/// jids and buddy lookups go through here.
		/// </summary>
		public MIS q(string address){
			return new MIS(address,i());
		}

		public string V(){
			return jid.L;
		}

		public void s(string user,string domain,string resource){
			jid.b();
			jid.pC(user,domain,resource);
		}

		public int e(){
			return presence;
		}

		/// <summary>
		/// Going online sends a bare presence, then the stored show and status through
		/// t(int,string). Going offline sends "unavailable" only if available was set earlier.
		/// Nothing is sent when Wv() is false or IgnorePresence is on, but available is still
		/// recorded.
		/// </summary>
		public void t(bool online){
			if (Wv() && !ignorePresence) {
				if (online) {
					Send("<presence/>");
					t(presence,status);
				} else if (available) {
					Send("<presence type='unavailable'/>");
				}
			}
			available = online;
		}

		public string th(){
			return status;
		}

		/// <summary>
		/// Reports "*" only while authMethods is the AllAuthMethods array itself. A list that names
		/// every method explicitly comes back joined with commas.
		/// </summary>
		public string tt(){
			if (authMethods == AllAuthMethods) {
				return "*";
			} else {
				return euT.JH(authMethods,",");
			}
		}

		/// <summary>
		/// authMethods is assigned before the check, so after the 202 exception it holds the empty
		/// array.
		/// </summary>
		public void z(string methods){
			authMethods = R(methods);
			if (authMethods.Length == 0) {
				string message = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new euS(202,message);
			}
		}

		public string tY(){
			return euT.JH(defaultAuthMethods,",");
		}

		public void LR(string methods){
			defaultAuthMethods = R(methods);
		}

		public string tg(){
			return vy();
		}

		/// <summary>
		/// Sets the host. For either of two fixed host names it then sets serverDomain to a fixed
		/// domain; since i() clears serverDomainAutoSet, the flag is set after that call. Any other
		/// host clears serverDomain only when it was set this way.
		/// </summary>
		public void LL(string server){
			SU(server);
			if (euT.JJ(server,"talk.google.com") || euT.JJ(server,"talkx.l.google.com")) {
				i("gmail.com");
				serverDomainAutoSet = true;
			} else if (serverDomainAutoSet) {
				i("");
				serverDomainAutoSet = false;
			}
		}

		public int ti(){
			return vp();
		}

		public void LW(int port){
			HC(port);
		}

		public string tm(){
			return messageOtherData.Y();
		}

		/// <summary>
		/// Replaces the extra XML that Ln appends verbatim after the body and HTML of the next
		/// message; null becomes empty.
		/// </summary>
		public void Lf(string data){
			lock(xtx) {
				messageOtherData.Y(0);
				messageOtherData.aj(data == null ? "" : data);
			}
		}

		public string ts(){
			return messageThread;
		}

		public void Lm(string thread){
			lock(xtx) { 
				messageThread = thread;
			}
		}

		public string tK(){
			return messageSubject;
		}

		public void LG(string subject){
			lock(xtx) {
				messageSubject = subject;
			}
		}

		public int tQ(){
			return messageType;
		}

		public void LK(int type){
			lock(xtx) {
				messageType = type;
			}
		}

		public string tb(){
			return messageText;
		}

		public void LV(string text){
			messageText = text;
		}

		public string tN(){
			return messageHtml;
		}

		/// <summary>
		/// With ParseHTML on, the HTML runs through htmlParser. Its callbacks (Np, NE, SQ, SC and
		/// the others below) fill htmlBuilder with re-encoded markup and plainTextBuilder with a
		/// text rendering, and both messageHtml and messageText are replaced. With it off, only
		/// messageHtml changes and the text body stays as set.
		/// </summary>
		public void Lx(string html){
			if (parseHtml) {
				htmlBuilder = new eaT();
				plainTextBuilder = new eaT();
				htmlParser.vH(html);
				messageHtml = htmlBuilder.Y();
				messageText = plainTextBuilder.Y();
			} else {
				messageHtml = html;
			}
		}

		public string tx(){
			return messageXml;
		}

		public string tR(){
			return messageDelayTimestamp;
		}

		public override string SB(){
			return localFile;
		}

		public override void Sj(string file){
			localFile = file;
		}

		public string tf(){
			return downloadDirectory;
		}

		public void Ls(string directory){
			downloadDirectory = directory;
		}

		/// <summary>
		/// Returns the buddy at index, putting an empty MIg into a null slot first. An index
		/// outside 0..Count-1 throws 202.
		/// </summary>
		public MIg La(int index){
			EnsureBuddy(index);
			return (MIg) buddies[index];
		}

		private void SetBuddy(int index,MIg buddy){
			EnsureBuddy(index);
			buddies.l(buddy,index);
		}

		private void EnsureBuddy(int index){
			if (index < 0 || !(index < buddies.Count)) {
				throw new euS(202,"Invalid XMPPBuddyIndex.");
			}
			if (buddies[index] == null) {
				buddies.l(new MIg(this),index);
			}
		}

		public eaa tV(){
			return buddies;
		}

		public int ta(){
			return buddies.Count;
		}

		/// <summary>
		/// Reads or writes one named setting. When setting.h() is true the current value is
		/// returned; otherwise the setting's value is stored and "" is returned. MessageXML,
		/// MessageDeliveryReceiptId and MessageDelayTimestamp can only be read and hold values only
		/// while a message event runs. Names not listed go to the base class.
		/// </summary>
		protected internal override string WB(euk setting){
			if (setting.P("MessageXML")) {
				if (setting.h()) {
					return tx();
				}
			} else if (setting.P("ParseHTML")) {
				if (setting.h()) {
					return parseHtml.ToString() ?? "";
				} else {
					parseHtml = setting.J();
				}
			} else if (setting.P("AuthorizationIdentity")) {
				if (setting.h()) {
					return t();
				} else {
					m(setting.R());
				}
			} else if (setting.P("DefaultAuthMethods")) {
				if (setting.h()) {
					return tY();
				} else {
					LR(setting.R());
				}
			} else if (setting.P("IgnorePresence")) {
				if (setting.h()) {
					return ignorePresence.ToString() ?? "";
				} else {
					ignorePresence = setting.J();
				}
			} else if (setting.P("RetrieveRoster")) {
				if (setting.h()) {
					return retrieveRoster.ToString() ?? "";
				} else {
					retrieveRoster = setting.J();
				}
			} else if (setting.P("UseCompression")) {
				if (setting.h()) {
					return useCompression.ToString() ?? "";
				} else {
					useCompression = setting.J();
				}
			} else if (setting.P("SendSubscriptionResponse")) {
				if (setting.h()) {
					return sendSubscriptionResponse.ToString() ?? "";
				} else {
					sendSubscriptionResponse = setting.J();
				}
			} else if (setting.P("FireAsMessage")) {
				if (setting.h()) {
					// Setting "404,503" stores ",404,503,". Reading passes offsets 1 and Length -
					// 1 to euT.Sy around those outer commas.
					return fireAsMessageCodes.Length > 0 ? euT.Sy(fireAsMessageCodes,1,fireAsMessageCodes.Length - 1) : fireAsMessageCodes;
				} else {
					fireAsMessageCodes = "," + setting.R() + ",";
				}
			} else if (setting.P("FacebookAccessToken") || setting.P("AccessToken")) {
				if (setting.h()) return accessToken;
				else  accessToken = setting.R();
			} else if (setting.P("FacebookAppId") || setting.P("ClientId")) {
				if (setting.h()) return clientId;
				else clientId = setting.R();
			} else if (setting.P("EscapeNameAndGroup")) {
				if (setting.h()) return escapeNameAndGroup.ToString() ?? "";
				else escapeNameAndGroup = setting.J();
			} else if (setting.P("Overwrite")) {
				if (setting.h()) return overwrite.ToString() ?? "";
				else overwrite = setting.J();
			} else if (setting.P("BlockSize")) {
				if (setting.h()) return blockSize.ToString() ?? "";
				else blockSize = setting.P();
			} else if (setting.P("EnableMessageDeliveryReceipts")) {
				if (setting.h()) return deliveryReceipts.ToString() ?? "";
				else deliveryReceipts = setting.J();
			} else if (setting.P("MessageDeliveryReceiptId")) {
				if (setting.h()) return deliveryReceiptId;
			} else if (setting.P("MessageId")) {
				if (setting.h()) return messageCounter.ToString() ?? "";
				else messageCounter = setting.P();
			} else if (setting.P("MessageDelayTimestamp")) {
				if (setting.h()) return tR();
			} else {
				return base.WB(setting);
			}
			return "";
		}

		public override void WC(){
			Y(g(),b());
		}

		/// <summary>
		/// Clears jid's domain part before V(user) rebuilds jid, stores the password and connects
		/// through tD. If tD throws, SM tears the connection down before the exception is rethrown.
		/// </summary>
		public void Y(string user,string pass){
			jid.f = "";
			this.V(user);
			c(pass);
			((MQM)this).e();
			try {
				tD();
			} catch (euS ex) {
				SM();
				throw ex;
			}
		}

		/// <summary>
		/// Sets the defaults: a fixed resource name, host reset through LL(""), base.C 2, and port
		/// 5222, which tD treats as the STARTTLS port when xy() is 0.
		/// </summary>
		private void Initialize(){
			o("IPWorks XMPP Agent");
			Ha(true);
			Wp(20);
			base.C = 2;
			LL("");
			this.vC(3);
			LW(5222);
			ResetState();
		}

		/// <summary>
		/// Returns the parsers and per-stream flags to their state before a stream header. It runs
		/// before each new stream (connect, after STARTTLS, after SASL success, after compression),
		/// because the server then sends a fresh header and feature list; stale features would
		/// otherwise steer Authenticate. iqCounter restarts at 0.
		/// </summary>
		private void ResetState(){
			incomingParser.OL();
			incomingParser.GB(false);
			incomingParser.Gp(true);
			outgoingParser.OL();
			outgoingParser.GB(false);
			outgoingParser.Gp(true);
			stanza.OL();
			stanza.HL(true);
			stanza.GB(true);
			streamId = "";
			streamVersion = 0;
			bindAvailable = false;
			sessionAvailable = false;
			startTlsAvailable = false;
			ignoreSaslMechanisms = false;
			featuresReceived = false;
			iqCounter = 0;
			lastId = "";
			base.f = "";
			waitingForResponse = false;
			streamOpen = false;
			streamHeaderReceived = false;
			serverAuthMethods.aj(0);
			compressionMethods.aj(0);
		}

		public override void Sy(bool connect){
			if (connect) {
				tD();
			} else if (Wv()) {
				base.Sy(false);
			}
		}

		/// <summary>
		/// Runs the whole login: stream, optional TLS, authentication, compression, bind, session,
		/// roster and presence, each step blocking until the server answers. TN() runs whether the
		/// login succeeds or throws. Teardown on failure is left to the caller; Y(user,pass) calls
		/// SM.
		/// </summary>
		public void tD(){
			lock(xtx){
				try{
					this.ResetState();
					vpp = 0;
					// Implicit SSL is used when xy() is 1, or when xy() is 0 and the port is not
					// 5222. Example: xy() 0 with port 5223 starts SSL through xW() before the
					// stream opens. Port 5222 instead goes through STARTTLS at the check below.
					bool implicitSsl = xy() == 1 || xy() == 0 && !(vp() == 5222);
					this.QT(2,"Connecting to server.");
					connectState = implicitSsl ? 1 : 0;
					this.q(true,true);
					if (implicitSsl) {
						xW();
					}
					this.QT(2,"Opening XML streams.");
					te();
					// xy() 2, or xy() 0 on port 5222, demands STARTTLS. ParseFeatures sets
					// startTlsAvailable only when xB() holds; if it is not set, 606 is thrown
					// instead of going on in plaintext.
					if (xy() == 2 || xy() == 0 && vp() == 5222) {
						if (startTlsAvailable) {
							StartTls();
						} else {
							throw new euS(606,"User requires SSL, but the server does not support it.");
						}
					}
					Authenticate();
					// Compression is tried only when requested and the server listed at least one
					// method; StartCompression acts only on zlib.
					if (useCompression && compressionMethods.Count > 0) {
						StartCompression();
					}
					// bindAvailable and sessionAvailable come from the feature list of the stream
					// reopened after authentication, because the SASL success path resets and
					// parses features again.
					if (bindAvailable) {
						this.QT(2,"Binding resource.");
						tZ();
					}
					if (sessionAvailable) {
						this.QT(2,"Initiating IM session.");
						Yh();
					}
					if (retrieveRoster) {
						Yt();
					}
					this.QT(2,"Setting status to \'available\'.");
					t(true);
					this.QT(2,"Login complete.");
				}
				finally {
					TN();
				}
			}
		}

		/// <summary>
		/// Disconnects only when a stream is open and Wv() holds. Pending transfers are cancelled,
		/// "unavailable" presence is sent and the stream end tag written. The finally block closes
		/// through the base and pumps TQ until Wv() turns false, so the call returns only once that
		/// has happened.
		/// </summary>
		public override void SM(){
			lock(xtx) {
				if (streamOpen && Wv()) {
					try {
						((MQM)this).e();
						CancelTransfers();
						this.t(false);
						tC();
					} finally {
						base.SM();
						while (Wv()) {
							TQ();
						}
						base.c = 0;
					}
				}
			}
		}

		/// <summary>
		/// Sends the stream header addressed to m(), then blocks, pumping TQ, until Wq has seen the
		/// server header and featuresReceived is set, either by ParseFeatures or, for pre-1.0
		/// servers, by Wq.
		/// </summary>
		public void te(){
			string header = "<?xml version=\'1.0\'?><stream:stream to=\'" + m() + "\' xmlns=\'jabber:client\' xmlns:stream=\'http://etherx.jabber.org/streams\' version=\'1.0\'>";
			Send(header);
			streamOpen = true;
			lock(xtx) {
				while (!streamHeaderReceived || !featuresReceived) {
					TQ();
				}
			}
		}
		
		/// <summary>
		/// Writes the closing stream tag only once. Gp(false) on both parsers comes first, and the
		/// compressor is dropped only after the tag was written through it.
		/// </summary>
		public void tC(){
			if (streamOpen) {
				outgoingParser.Gp(false);
				incomingParser.Gp(false);
				Send(StreamEnd);
				streamOpen = false;
				if (compressor != null) {
					compressor.R();
					compressor = null;
				}
			}
		}

		/// <summary>
		/// Asks the server for its registration form. When not connected, it opens a bare stream to
		/// the given host without authenticating. It then waits for the iq reply, which ParseIq
		/// routes to ParseRegistrationFields, and disconnects in finally even if the wait throws.
		/// </summary>
		public void LU(string server){
			lock(xtx) {
				bool connectFirst = !Wv();
				if (connectFirst) {
					this.ResetState();
					((MQM)this).e();
					this.LL(server);
					this.q(true,true);
					this.te();
				}
				string request = "<iq type=\'get\' id=\'" + NextIqId();
				// The "to" attribute is added only when serverDomain was set; otherwise it is left
				// out.
				if (serverDomain != null && serverDomain.Length > 0) {
					request = request + "\' to=\'" + m();
				}
				request += "\'><query xmlns=\'jabber:iq:register\'/></iq>";
				try {
					this.SendAndWait(request,"iq","",false);
				}
				finally {
					if (connectFirst) {
						SM();
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds registrationFields from the children of /iq/query, skipping "instructions" and
		/// any jabber:x:data form. Each other child becomes a field named by its tag with its text
		/// as value. Any euS while walking becomes 603.
		/// </summary>
		private void ParseRegistrationFields(){
			try {
				registrationFields.Clear();
				stanza.GC("/iq/query");
				for (int count = stanza.Lj().Count,index = 1; !(index > count); index ++ ) {
					stanza.GC("/iq/query/[" + index.ToString() + "]");
					string name = stanza.WR();
					if (!euT.JJ(name,"instructions") && !this.IsElement("x","jabber:x:data")) {
						euI.V(registrationFields,name,new MIL(name,stanza.Wc()));
					}
				}
			} catch (euS ex) {
				string message = "XML data is invalid: " + euS.R(ex);
				throw new euS(603,message);
			}
		}

		public void m(string name,string value){
			euI.V(registrationFields,name,new MIL(name,jid.R));
		}

		/// <summary>
		/// Submits a registration. It connects bare like LU when needed, fills empty "username" and
		/// "password" fields from jid.W and the stored password, then sends each field with a
		/// non-empty value as &lt;name&gt;value&lt;/name&gt;.
		/// </summary>
		public void Li(string server){
			lock(xtx) {
				bool connectFirst = !Wv();
				if (connectFirst) {
					this.ResetState();
					((MQM)this).e();
					this.LL(server);
					this.q(true,true);
					this.te();
				}
				MIL userField = this.g("username",true);
				if (userField.R().Length == 0) {
					userField.vI(jid.W);
				}
				MIL passwordField = this.g("password",true);
				if (passwordField.R().Length == 0) {
					passwordField.vI(password);
				}
				eaT fields = new eaT();
				IEnumerator keys = euI.ap(registrationFields);
				while (keys.MoveNext()) {
					MIL field = (MIL) euI.q(registrationFields,keys.Current);
					if (field.j.Length > 0) {
						fields.aj("<" + field.U + ">" + field.j + "</" + field.U + ">");
					}
				}
				string request = "<iq type=\'set\' to=\'" + m() + "\' id=\'" + NextIqId();
				request = request + "\'><query xmlns=\'jabber:iq:register\'>" + fields.Y() + "</query></iq>";
				try {
					this.SendAndWait(request,"iq","",false);
				}
				finally {
					if (connectFirst) {
						SM();
					}
				}
			}
		}

		/// <summary>
		/// Cancels the account on the current connection. Because StreamErrorNames and
		/// StreamNamespaces are passed, SendAndWait skips its after-disconnect checks, so a dropped
		/// connection returns normally; SM then closes whatever remains.
		/// </summary>
		public void tp(){
			string request = "<iq type=\'set\' id=\'" + NextIqId() + "\'><query xmlns=\'jabber:iq:register\'><remove/></query></iq>";
			SendAndWait(request,StreamErrorNames,StreamNamespaces,true);
			SM();
		}

		/// <summary>
		/// Legacy iq authentication. It first asks the server which fields this user needs, then
		/// answers in one set request that echoes each field. Example: with useDigest true and the
		/// server listing username, digest, password and resource, the reply carries username,
		/// digest and resource but no password. A password is sent only when digest is off or not
		/// offered.
		/// </summary>
		public void V(bool useDigest,bool usePlaintext){
			string request = "<iq type=\'get\' id=\'" + NextIqId() + "\'><query xmlns=\'jabber:iq:auth\'><username>" + g();
			request = request + "</username></query></iq>";
			SendIq(request);
			stanza.GC("/iq/query/");
			bool hasDigest = stanza.GQ("digest");
			bool hasPassword = stanza.GQ("password");
			// Fails with 607 when the server offers neither field, when plaintext is off and
			// digest is missing, or when digest is off and password is missing.
			if (!hasDigest & !hasPassword) {
				string message = "Cannot authenticate using known IQ authentication methods.";
				throw new euS(607,message);
			}
			if (!usePlaintext & !hasDigest) {
				string message = "Cannot authenticate using digest IQ authentication.";
				throw new euS(607,message);
			}
			if (!useDigest & !hasPassword) {
				string message = "Cannot authenticate using plaintext IQ authentication.";
				throw new euS(607,message);
			}
			int count = stanza.Lj().Count;
			eaT query = new eaT();
			query.aj("<iq type=\'set\' id=\'" + NextIqId() + "\'>");
			query.aj("<query xmlns=\'jabber:iq:auth\'>");
			// Children are addressed relative to the query by position, and GC("..") returns to it
			// after each one, so each branch must leave the stanza one level down.
			for (int index = 1; !(index > count); index ++ ) {
				stanza.GC("[" + index.ToString() + "]");
				if (IsElement("resource")) {
					if (R().Length > 0) {
						query.aj("<resource>" + R() + "</resource>");
					} else {
						query.aj("<resource/>");
					}
				} else if (IsElement("username")) {
					query.aj("<username>" + g() + "</username>");
				} else if (IsElement("digest") & useDigest) {
					query.aj("<digest>" + ComputeDigest() + "</digest>");
				} else if (IsElement("password") && (!useDigest || !hasDigest)) {
					query.aj("<password>" + b() + "</password>");
				} else if (stanza.Wc().Length > 0) {
					string name = stanza.WR();
					query.aj("<" + name + ">" + stanza.Wc() + "</" + name + ">");
				}
				stanza.GC("..");
			}
			query.aj("</query>");
			query.aj("</iq>");
			SendIq(query.Y());
		}

		/// <summary>
		/// Runs one SASL exchange for the given "SASL/..." name. Each branch ends once SendAndWait
		/// has received success, failure or, for mechanisms that loop, a challenge.
		/// </summary>
		private void SaslAuthenticate(string mechanism){
			QT(2,"Authenticating using " + mechanism + ".");
			if (euT.JJ(mechanism,"SASL/PLAIN")) {
				MTI plainMechanism = new MTI();
				plainMechanism.b(1);
				string response = plainMechanism.pp(Y(),b(),authorizationIdentity);
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'PLAIN\'>" + response + "</auth>",SaslResultNames,SaslResultNamespaces,false);
			} else if (euT.JJ(mechanism,"SASL/DIGEST-MD5")) {
				// DIGEST-MD5 takes two rounds. The first challenge goes to the mechanism along
				// with "xmpp/" plus the server domain, and the response is sent with CRLFs
				// removed. A second challenge, if any, sets saslResult and is answered with an
				// empty response.
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'DIGEST-MD5\'/>","challenge","urn:ietf:params:xml:ns:xmpp-sasl",false);
				MTg digestMechanism = new MTg();
				digestMechanism.b(1);
				digestMechanism.k("xmpp/" + m());
				digestMechanism.q(stanza.Wc());
				string response = digestMechanism.pp(g(),b(),authorizationIdentity);
				string prefix = "<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'>";
				string body = response.Replace("\r\n","");
				string suffix = "</response>";
				SendAndWait(prefix + body + suffix,DigestResponseNames,DigestResponseNamespaces,false);
				if (this.IsElement("challenge","urn:ietf:params:xml:ns:xmpp-sasl")) {
					digestMechanism.q(stanza.Wc());
					saslResult = digestMechanism.OQ();
					SendAndWait("<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'/>",SaslResultNames,SaslResultNamespaces,false);
				}
			} else if (euT.JJ(mechanism,"SASL/NTLM")) {
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'NTLM\'/>","challenge","urn:ietf:params:xml:ns:xmpp-sasl",false);
				// NTLM keeps answering while challenges arrive. A challenge of "=" is treated as
				// empty before it is passed to R.
				while (this.IsElement("challenge","urn:ietf:params:xml:ns:xmpp-sasl")) {
					string challenge = stanza.Wc();
					if (challenge.Equals("=")) challenge = "";
					string answer = R("NTLM",g(),b(),m(),challenge);
					SendAndWait("<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'>" + answer + "</response>",NtlmResponseNames,NtlmResponseNamespaces,false);
				}
			} else if (euT.JJ(mechanism,"SASL/GSSAPI")) {
				// The service principal comes from xj(), or defaults to "XMPP/" plus the host from
				// vy(). Up to two more challenges are answered: first with "=", then with a token
				// computed from the challenge.
				string servicePrincipal = xj();
				if (servicePrincipal == null || servicePrincipal.Length == 0) servicePrincipal = "XMPP/" + vy();
				string token = R("Kerberos",g(),b(),servicePrincipal,"");
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'GSSAPI\'>" + token + "</auth>","challenge","urn:ietf:params:xml:ns:xmpp-sasl",false);
				if (this.IsElement("challenge","urn:ietf:params:xml:ns:xmpp-sasl")) {
					SendAndWait("<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'>=</response>",GssapiResponseNames,GssapiResponseNamespaces,false);
					if (this.IsElement("challenge","urn:ietf:params:xml:ns:xmpp-sasl")) {
						token = i(stanza.Wc(),g());
						SendAndWait("<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'>" + token + "</response>",GssapiResponseNames,GssapiResponseNamespaces,false);
					}
				}
			} else if (euT.JJ(mechanism,"SASL/X-FACEBOOK-PLATFORM")) {
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'X-FACEBOOK-PLATFORM\'/>","challenge","urn:ietf:params:xml:ns:xmpp-sasl",false);
				// The response is built on the challenge text, after euT.w(1, ...), with
				// access_token and api_key pairs from accessToken and clientId appended after "&".
				// The whole result goes through euT.m(1, ...) before sending.
				euH query = new euH();
				query.aE(euT.w(1,stanza.Wc()));
				query.aL('&');
				query.aD('&');
				query.aj("access_token=");
				query.aj(euT.m(3,accessToken));
				query.aD('&');
				query.aj("api_key=");
				query.aj(euT.m(3,clientId));
				SendAndWait("<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'>" + euT.m(1,query.vT()) + "</response>",SaslResultNames,SaslResultNamespaces,false);
			} else if (euT.JJ(mechanism,"SASL/X-MESSENGER-OAUTH2")) {
				SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + accessToken + "</auth>",SaslResultNames,SaslResultNamespaces,false);
			} else if (euT.JJ(mechanism,"SASL/EXTERNAL")) {
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'EXTERNAL\'>" + euT.X(1,Y()) + "</auth>",SaslResultNames,SaslResultNamespaces,false);
			} else if (euT.JJ(mechanism,"SASL/CRAM-MD5")) {
				SendAndWait("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'CRAM-MD5\'></auth>",CramResponseNames,CramResponseNamespaces,false);
				// Each challenge is answered with the user name, a space and euT.JV of what MJo.m
				// returns for "hmacmd5" with the password and challenge bytes. Any exception there
				// becomes a euS.
				while (this.IsElement("challenge","urn:ietf:params:xml:ns:xmpp-sasl")) {
					string challenge = stanza.Wc();
					byte[] hash = euP.xtg;
					try {
						hash = MJo.m("hmacmd5",euT.JL(b()),euT.P(challenge));
					} catch (Exception  ex) {
						throw new euS(ex);
					}
					string answer = g() + " " + euT.JV(hash);
					SendAndWait("<response xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\'>" + euT.u(euT.JL(answer)) + "</response>",CramResponseNames,CramResponseNamespaces,false);
				}
			}
			// The shared tail turns failure into 607 and success into a reset and a reopened
			// stream, which te() waits on before tD goes on to bind. Any other reply becomes 604.
			if (this.IsElement("failure","urn:ietf:params:xml:ns:xmpp-sasl")) {
				throw new euS(607,"SASL authentication failed.");
			}
			if (this.IsElement("success","urn:ietf:params:xml:ns:xmpp-sasl")) {
				this.QT(2,"SASL authentication succeeded. Reopening XML streams.");
				ResetState();
				te();
			} else {
				throw new euS(604,"Invalid server response during SASL authentication.");
			}
		}

		/// <summary>
		/// Picks the first method in authMethods order that the server also listed, so the client's
		/// order decides, not the server's. Example: with all methods allowed and the server
		/// listing SASL/PLAIN then SASL/DIGEST-MD5, DIGEST-MD5 is chosen because it comes first in
		/// AllAuthMethods. Only that one method is tried; its failure propagates.
		/// </summary>
		private void Authenticate(){
			for (int methodIndex = 0; methodIndex < authMethods.Length; methodIndex ++ ) {
				for (int serverIndex = 0; serverIndex < serverAuthMethods.Count; serverIndex ++ ) {
					if (euT.JJ(authMethods[methodIndex],(string) serverAuthMethods[serverIndex])) {
						if (euT.JJ(authMethods[methodIndex],"SASL/DIGEST-MD5") || euT.JJ(authMethods[methodIndex],"SASL/PLAIN") || euT.JJ(authMethods[methodIndex],"SASL/NTLM") || euT.JJ(authMethods[methodIndex],"SASL/GSSAPI") || euT.JJ(authMethods[methodIndex],"SASL/X-FACEBOOK-PLATFORM") || euT.JJ(authMethods[methodIndex],"SASL/X-MESSENGER-OAUTH2") || euT.JJ(authMethods[methodIndex],"SASL/EXTERNAL") || euT.JJ(authMethods[methodIndex],"SASL/CRAM-MD5")) {
							SaslAuthenticate(authMethods[methodIndex]);
						} else if (euT.JJ(authMethods[methodIndex],"AuthIQ/Digest") || euT.JJ(authMethods[methodIndex],"AuthIQ/Plaintext")) {
							V(euT.JJ(authMethods[methodIndex],"AuthIQ/Digest"),euT.JJ(authMethods[methodIndex],"AuthIQ/Plaintext"));
						}
						return;
					}
				}
			}
			// With no common method, legacy iq authentication is still tried if either AuthIQ name
			// is allowed. Otherwise 607 is thrown.
			bool digest = false;
			bool plaintext = false;
			for (int index = 0; index < authMethods.Length; index ++ ) {
				if (euT.JJ(authMethods[index],"AuthIQ/Digest")) {
					digest = true;
				} else if (euT.JJ(authMethods[index],"AuthIQ/Plaintext")) {
					plaintext = true;
				}
			}
			if (!(digest || plaintext)) {
				string message = "Cannot authenticate using current AuthMethods.";
				throw new euS(607,message);
			}
			V(digest,plaintext);
		}

		/// <summary>
		/// When the server listed zlib, asks for it, then creates the compressor before the reset
		/// and te(). The new stream header is therefore already written through it, and QD passes
		/// incoming data through it from then on.
		/// </summary>
		private void StartCompression(){
			for (int index = 0; index < compressionMethods.Count; index ++ ) {
				if (euT.JJ("zlib",(string) compressionMethods[index])) {
					SendIq("<compress xmlns=\'http://jabber.org/protocol/compress\'><method>zlib</method></compress>");
					compressor = new eVJ();
					ResetState();
					te();
				}
			}
		}

		/// <summary>
		/// Asks the server to bind the resource, naming ours when one is set. ParseIq stores the
		/// jid the server returns through s().
		/// </summary>
		public void tZ(){
			string open = "<iq type=\'set\' id=\'" + NextIqId() + "\'>";
			string bind = "";
			string resource = R();
			if (resource.Length > 0) {
				bind = "<bind xmlns=\'urn:ietf:params:xml:ns:xmpp-bind\'><resource>" + resource + "</resource></bind>";
			} else {
				bind = "<bind xmlns=\'urn:ietf:params:xml:ns:xmpp-bind\'/>";
			}
			string close = "</iq>";
			SendIq(open + bind + close);
		}

		public void Yh(){
			string request = "<iq type=\'set\' id =\'" + NextIqId() + "\'><session xmlns=\'urn:ietf:params:xml:ns:xmpp-session\'/></iq>";
			SendIq(request);
		}

		/// <summary>
		/// The roster reply reaches ParseRoster through ParseIq, so buddies is filled before SendIq
		/// returns.
		/// </summary>
		public void Yt(){
			QT(2,"Retrieving roster (buddy list).");
			string request = "<iq id=\'" + NextIqId() + "\' type=\'get\'><query xmlns=\'jabber:iq:roster\'/></iq>";
			SendIq(request);
		}

		/// <summary>
		/// Builds and sends one message from the pending fields and returns its id ("XMPPMessage"
		/// plus the counter value). The pending thread, subject, text, HTML and extra XML are
		/// cleared before any connecting, so they are gone even if tD throws. When not connected it
		/// logs in first, sends, pumps one TQ and disconnects.
		/// </summary>
		public string Ln(string recipient){
			lock(xtx) {
				bool connectFirst = ! Wv();
				string to = " to=\'" + q(recipient).L + "\'";
				string from = " from=\'" + V() + "\'";
				string type = " type=\'" + MessageTypes[messageType] + "\'";
				string id = "XMPPMessage" + NextMessageId();
				string thread = "";
				string subject = "";
				string body = "";
				string receipt = "";
				if (messageThread.Length > 0) {
					thread = "<thread>" + messageThread + "</thread>";
				}
				if (messageSubject.Length > 0) {
					subject = "<subject>" + EscapeXml(messageSubject) + "</subject>";
				}
				// Text wins for <body>. With only HTML set, an empty body is sent next to the HTML
				// part.
				if (messageText.Length > 0) {
					body = "<body>" + EscapeXml(messageText) + "</body>";
				} else if (messageHtml.Length > 0) {
					body = "<body/>";
				}
				if (deliveryReceipts) {
					receipt = "<request xmlns=\'urn:xmpp:receipts\'/>";
				}
				string message = "<message" + to + from + type + " id=\'" + id + "\'>" + thread + subject + body + messageHtml + messageOtherData.Y() + receipt + "</message>";
				messageThread = messageSubject = messageHtml = messageText = "";
				messageOtherData.Y(0);
				if (connectFirst) {
					tD();
				}
				Send(message);
				if (connectFirst) {
					TQ();
					SM();
				}
				return id;
			}
		}

		public void LE(string data){
			Send(data);
		}

		/// <summary>
		/// Approving a subscription sends "subscribed", then a directed presence so the new contact
		/// sees our status at once.
		/// </summary>
		public void Ly(string address){
			address = EscapeXml(q(address).R);
			Send("<presence to=\'" + address + "\' type=\'subscribed\'/>");
			Send("<presence to=\'" + address + "\'/>");
		}

		public void Lc(string address){
			Send("<presence to=\'" + EscapeXml(q(address).R) + "\' type=\'unsubscribed\'/>");
		}

		public void LB(string address){
			Send("<presence to=\'" + q(address).R + "\' type=\'subscribe\'/>");
		}

		public void Lo(string address){
			Send("<presence to=\'" + q(address).R + "\' type=\'unsubscribe\'/>");
		}

		public void s(int index,string groups){
			La(index).vf(groups);
		}

		/// <summary>
		/// Sends a roster set for one buddy. Each comma-separated entry in xfy becomes one
		/// &lt;group&gt;, and name and nickname attributes are added only when non-empty. With
		/// EscapeNameAndGroup off, they are sent as given.
		/// </summary>
		public void Lq(MIg buddy){
			eaT groups = new eaT();
			if (buddy.xfy.Length > 0) {
				eaH tokens = new eaH(buddy.xfy,",");
				while (tokens.h()) {
					string group = tokens.i();
					if (escapeNameAndGroup) group = EscapeXml(group);
					groups.aj("<group>" + group + "</group>");
				}
			}
			string request = "<iq from=\'" + V() + "\' type=\'set\' id=\'" + NextIqId() + "\'><query xmlns=\'jabber:iq:roster\'><item jid=\'" + buddy.xfw.R + "\'" + (buddy.xfx.Length > 0 ? " name=\'" + (escapeNameAndGroup ? EscapeXml(buddy.xfx) : buddy.xfx) + "\'" : "") + (buddy.S.Length > 0 ? " nickname=\'" + (escapeNameAndGroup ? EscapeXml(buddy.S) : buddy.S) + "\'" : "") + ">" + groups.Y() + "</item></query></iq>";
			SendIq(request);
		}

		private MIg FindBuddy(MIS address){
			for (int index = 0; index < ta(); index ++ ) if (La(index).Equals(address)) return La(index);
			return null;
		}

		/// <summary>
		/// Adds a buddy to groups. When the address is not in buddies, an unsaved MIg is created,
		/// and only then is name used. Existing and new groups are merged without duplicates, e.g.
		/// "A,B" plus "B,C" gives "A,B,C", and sent through Lq. buddies itself changes only when
		/// the server pushes the roster update.
		/// </summary>
		public void R(string address,string name,string groups){
			MIS buddyJid = q(address);
			MIg buddy = FindBuddy(buddyJid);
			if (buddy == null) {
				buddy = new MIg(this);
				buddy.xfw = buddyJid;
				buddy.xfx = name;
			}
			string[] current = euT.Cm(buddy.V(),",");
			string[] added = euT.Cm(groups,",");
			eaa merged = new eaa();
			for (int index = 0; index < current.Length; index ++ ) {
				if (merged.IndexOf(current[index]) < 0) {
					merged.Add((object) current[index]);
				}
			}
			for (int index = 0; index < added.Length; index ++ ) {
				if (merged.IndexOf(added[index]) < 0) {
					merged.Add((object) added[index]);
				}
			}
			buddy.xfy = euT.JH((string[]) (object) merged.ToArray(typeof(string)),",");
			Lq(buddy);
		}

		/// <summary>
		/// Removes a buddy or some of its groups; an address not in buddies is ignored. An empty
		/// groups string removes the whole roster item. Otherwise the named groups are taken out,
		/// e.g. "A,B,C" minus "B" gives "A,C", and the rest is sent through Lq.
		/// </summary>
		public void l(string address,string name,string groups){
			MIS buddyJid = q(address);
			MIg buddy = FindBuddy(buddyJid);
			if (buddy == null) {
				return;
			}
			if (groups == null || groups.Length == 0) {
				string request = "<iq from =\'" + V() + "\' type=\'set\' id=\'" + NextIqId() + "\'><query xmlns=\'jabber:iq:roster\'><item jid=\'" + buddyJid.R + "\' subscription=\'remove\'/></query></iq>";
				SendIq(request);
			} else {
				string[] current = euT.Cm(buddy.V(),",");
				string[] removed = euT.Cm(groups,",");
				eaa remaining = new eaa();
				for (int index = 0; index < current.Length; index ++ ) {
					if (remaining.IndexOf(current[index]) < 0) {
						remaining.Add((object) current[index]);
					}
				}
				for (int index = 0; index < removed.Length; index ++ ) {
					remaining.Remove(removed[index]);
				}
				buddy.xfy = euT.JH((string[]) (object) remaining.ToArray(typeof(string)),",");
				Lq(buddy);
			}
		}

		/// <summary>
		/// Changes the password on the server through a registration set and waits for the iq
		/// result.
		/// </summary>
		public void Lp(string newPassword){
			string request = "<iq from=\'" + V() + "\' type=\'set\' id=\'" + NextIqId() + "\'><query xmlns=\'jabber:iq:register\'><username>" + jid.W + "</username><password>" + System.Security.SecurityElement.Escape(newPassword) + "</password></query></iq>";
			SendIq(request);
		}

		/// <summary>
		/// presenceCode indexes PresenceShow and PresenceStatus, so it must be 0..4. When euT.JD
		/// holds for statusText, the default text for the code is used; for example 3 gives
		/// "Extended Away.". The new presence is sent at once only while Wv() holds.
		/// </summary>
		public void t(int presenceCode,string statusText){
			presence = presenceCode;
			if (euT.JD(statusText)) {
				statusText = PresenceStatus[presenceCode];
			}
			status = statusText;
			if (Wv()) {
				SendPresence();
			}
		}

		public void LH(string address){
			Send("<presence type=\'probe\' to=\'" + q(address).L + "\'/>");
		}

		/// <summary>
		/// Offers a file to recipient over the in-band bytestream. The transfer gets two ids: b for
		/// the iq exchange and C as the stream session id. The owner can rename or refuse the file
		/// through the start event. Only an accepted offer with a non-empty name is sent and added
		/// to transfers. The data blocks follow later, from HandleStreamInitiation and ParseIq,
		/// once the peer accepts.
		/// </summary>
		public override void OI(string recipient){
			if ((localFile == null || localFile.Length <= 0) && sendStream == null) {
				throw new euS(610,"LocalFile and SendStream cannot both empty.");
			}
			string to = " to=\'" + q(recipient).L + "\'";
			string from = " from=\'" + V() + "\'";
			MIc transfer = new MIc(0);
			transfer.b = NextIqId();
			transfer.C = NextIqId();
			try {
				transfer.e(localFile,sendStream,sendStreamName);
			} catch (System.IO.IOException  ex) {
				transfer.s(K);
				throw new euS(611,"Cannot send file: " + ex.Message);
			}
			// accept starts true, so with no owner the offer proceeds under the original file
			// name.
			bool[] accept = new bool[]{true};
			string[] fileName = new string[]{transfer.J};
			b(transfer.xfv,transfer.C,recipient,fileName,transfer.w,((Mor)transfer).b,accept);
			transfer.J = fileName[0];
			if (accept[0] && transfer.J != null && transfer.J.Length > 0) {
				string file = "<file xmlns=\'http://jabber.org/protocol/si/profile/file-transfer\'";
				file = file + " name=\'" + EscapeXml(transfer.J) + "\'";
				if (transfer.w != null && transfer.w.Length > 0) {
					file = file + " date=\'" + transfer.w + "\'";
				}
				file = file + " size=\'" + ((Mor)transfer).b.ToString() + "\'/>";
				string request = "<iq type=\'set\' id=\'" + transfer.b + "\'" + to + from + "><si xmlns=\'http://jabber.org/protocol/si\' id=\'" + transfer.C + "\' profile=\'http://jabber.org/protocol/si/profile/file-transfer\'>" + file + "<feature xmlns=\'http://jabber.org/protocol/feature-neg\'><x xmlns=\'jabber:x:data\' type=\'form\'><field var=\'stream-method\' type=\'list-single\'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";
				try {
					Send(request);
					lock(xtx) {
						transfers.Add((object) transfer);
					}
				} catch (euS) {
					CloseTransfer(transfer,null,false,false);
					throw;
				}
			} else {
				CloseTransfer(transfer,null,false,false);
				if (transfer.J == null || !(transfer.J.Length > 0)) throw new euS(611,"Cannot send file: filename cannot be empty.");
			}
		}

		/// <summary>
		/// Setting a stream source clears LocalFile, so OI reads from the stream.
		/// </summary>
		public void o(eax stream,string name){
			sendStream = stream;
			sendStreamName = name;
			if (sendStream != null) localFile = "";
		}

		public override void OK(eax stream){
			receiveStream = stream;
		}

		public override void TB(){
			CancelTransfers();
			base.TB();
		}

		private void CancelTransfers(){
			for (int index = 0; index < transfers.Count; index ++ ) {
				((MIc) transfers[index]).s(K);
			}
			transfers.Clear();
		}

		/// <summary>
		/// The expectation is recorded before the data is sent, so Wz can match the very next
		/// reply.
		/// </summary>
		private void ExpectResponse(string[] names,string[] namespaces){
			expectedNames = names;
			expectedNamespaces = namespaces;
			waitingForResponse = true;
			((MQM)this).e();
		}

		/// <summary>
		/// Runs after a disconnect: a last iq of type error becomes a thrown stanza error, while
		/// results and other stanzas pass.
		/// </summary>
		private void CheckIqError(){
			stanza.GC("/");
			if (IsElement("iq")) {
				string type = stanza.Hv("type");
				if (euT.JJ(type,"result")) {
					return;
				} else if (euT.JJ(type,"error")) {
					ThrowStanzaError();
				}
			}
		}

		/// <summary>
		/// Each id comes from the incremented counter through euT conversions and is also stored in
		/// lastId, which Wz compares while SendIq waits. OI takes two ids in a row, so only the
		/// second stays in lastId.
		/// </summary>
		private string NextIqId(){
			return lastId = euT.Jk(euT.P(8,euT.Ck(++ iqCounter)));
		}

		private string NextMessageId(){
			return lastId = euT.Jk(euT.P(8,euT.Ck(++ messageCounter)));
		}

		private void SendAndWait(string data,string name,string ns,bool resetOnDisconnect){
			SendAndWait(data,new string[]{name},new string[]{ns},resetOnDisconnect);
		}

		/// <summary>
		/// Records the expected reply, sends, and pumps TQ under the lock until Wz clears
		/// waitingForResponse or Wv() turns false. names and namespaces are parallel: entry i of
		/// each describes one acceptable element. If the connection dropped, the last stanza is
		/// checked for a stream or iq error, then state is reset or 601 thrown, depending on
		/// resetOnDisconnect. The stream:error wait used by tp skips this block.
		/// </summary>
		private void SendAndWait(string data,string[] names,string[] namespaces,bool resetOnDisconnect){
			lock(xtx) {
				ExpectResponse(names,namespaces);
				Send(data);
				while (waitingForResponse && Wv()) {
					TQ();
				}
			}
			if (!Wv() && names != StreamErrorNames && ! (namespaces == StreamNamespaces)) {
				stanza.GC("/");
				if (IsElement("stream:error")) {
					HandleStreamError(true);
				} else {
					CheckIqError();
				}
				if (resetOnDisconnect) {
					this.ResetState();
				} else {
					throw new euS(601,"Server disconnected.");
				}
			}
			base.c = 0;
		}

		/// <summary>
		/// Empty expectation arrays make Wz wait for an iq result whose id equals lastId, or for
		/// any non-iq stanza.
		/// </summary>
		private void SendIq(string data){
			SendAndWait(data,NoElements,NoElements,false);
		}

		/// <summary>
		/// Each outgoing string is first fed to outgoingParser, which is reset in finally even on
		/// failure. It is passed to Hx only while Wv() holds; otherwise nothing is written.
		/// </summary>
		private void Send(string data){
			gf();
			lock(xtx) {
				try {
					outgoingParser.vH(data);
				}
				finally {
					outgoingParser.OL();
				}
				if (Wv()) {
					euH  masked = new euH();
					// For the trace only, and only when Or() holds, a PLAIN auth payload or the
					// text between <password> and </password> is replaced by asterisks. For
					// example, "<password>x</password>" is logged as
					// "<password>******</password>". The bytes sent are unchanged.
					if (Or()) {
						if (data.StartsWith("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'PLAIN\'>", StringComparison.Ordinal)) {
							masked.aE("<auth xmlns=\'urn:ietf:params:xml:ns:xmpp-sasl\' mechanism=\'PLAIN\'>******</auth>");
						} else if (data.Contains("<password>")) {
							masked.aE(euT.Sy(data,0,data.IndexOf("<password>", StringComparison.Ordinal) + 10));
							masked.aj("******");
							masked.aj(euT.JC(data,data.IndexOf("</password>", StringComparison.Ordinal)));
						}
					}
					QT(0,masked.vO() == 0 ? data : masked.vT());
					base.f = "";
					// Once compression has started, every write goes through the compressor.
					if (compressor != null) {
						Hx(compressor.b(xts.i(data)));
					} else {
						Hx(xts.i(data));
					}
				}
			}
		}

		private void SendPresence(){
			Send("<presence><show>" + PresenceShow[presence] + "</show><status>" + status + "</status></presence>");
		}

		/// <summary>
		/// Builds a 600 error from the stream error: the first child's tag name, then ": " and the
		/// str:text content. Example: &lt;conflict/&gt; with text "Replaced" gives "conflict:
		/// Replaced"; with no children the message stays generic. disconnect true also calls gf().
		/// </summary>
		private void HandleStreamError(bool disconnect){
			int code = 600;
			string message = "XMPP protocol error.";
			stanza.GC("/");
			if (stanza.Lj().Count > 0) {
				stanza.GC("[1]");
				message = stanza.WR();
				stanza.GC("..");
			}
			if (stanza.GQ("str:text")) {
				stanza.GC("str:text");
				message = (message.Length > 0 ? message + ": " : "") + stanza.Wc();
				stanza.GC("..");
			}
			Sp(new euS(code,message));
			ra(xtt);
			if (disconnect) {
				gf();
			}
		}

		private void ThrowStanzaError(){
			HandleStanzaError(true);
		}

		/// <summary>
		/// Describes the &lt;error&gt; child of the current stanza and either throws it or hands it
		/// to ra. The message is "XMPP protocol error", then " (code)" from a code attribute or,
		/// for type cancel with one child, that child's condition, then ": text" or a closing
		/// period. Example: code "404" with no text gives "XMPP protocol error (404).". A parse
		/// failure becomes 603.
		/// </summary>
		private void HandleStanzaError(bool throwError){
			string message = "XMPP protocol error";
			euS error = null;
			try {
				stanza.GC("error");
				string code = stanza.Hv("code");
				string type = stanza.Hv("type");
				if (code.Length > 0) {
					message = message + " (" + code + ")";
				} else if (type.Equals("cancel") && stanza.Wi() == 1) {
					MIB condition = (MIB) stanza.Lj()[0];
					message = message + " (" + condition.A() + ")";
				}
				if (stanza.GQ("text")) {
					stanza.GC("text");
				}
				string text = stanza.Wc();
				if (text.Length > 0) {
					message = message + ": " + text;
				} else {
					message += ".";
				}
				error = new euS(600,message);
			} catch (euS  ex) {
				message = "XML data is invalid: " + euS.R(ex);
				error = new euS(ex,603,message);
			}
			if (throwError) {
				throw error;
			} else {
				ra(error);
			}
		}

		/// <summary>
		/// Records what a version-1 feature list offers; pre-1.0 streams skip the walk because Wq
		/// already filled the method list. Mechanism names get a "SASL/" prefix to line up with
		/// AllAuthMethods, e.g. PLAIN becomes "SASL/PLAIN". featuresReceived is set last, which
		/// releases te().
		/// </summary>
		private void ParseFeatures(){
			if (!(streamVersion < 1)) {
				for (int index = 1; !(index > stanza.Lj().Count); index ++ ) {
					stanza.GC("[" + index.ToString() + "]");
					if (this.IsElement("mechanisms","urn:ietf:params:xml:ns:xmpp-sasl")) {
						for (int mechanismIndex = 1; mechanismIndex <= stanza.Lj().Count && !ignoreSaslMechanisms; mechanismIndex ++ ) {
							stanza.GC("mechanism[" + mechanismIndex.ToString() + "]");
							serverAuthMethods.Add((object) ("SASL/" + stanza.Wc()));
							stanza.GC("..");
						}
					} else if (this.IsElement("auth","jabber:iq:auth")) {
						serverAuthMethods.Add((object) "AuthIQ/Plaintext");
						serverAuthMethods.Add((object) "AuthIQ/Digest");
					} else if (this.IsElement("bind","urn:ietf:params:xml:ns:xmpp-bind")) {
						bindAvailable = true;
					} else if (this.IsElement("session","urn:ietf:params:xml:ns:xmpp-session")) {
						sessionAvailable = true;
					} else if (this.IsElement("starttls","urn:ietf:params:xml:ns:xmpp-tls")) {
						// A required STARTTLS fails at once with 605 when xB() is false or xy() is
						// 3. An optional offer is used only when xB() holds.
						if (stanza.GQ("required")) {
							if (!xB()) {
								throw new euS(605,"TLS required but component is operating in plaintext mode.");
							}
							if (xy() == 3) {
								throw new euS(605,"TLS required but SSL has been disabled.");
							}
						}
						if (xB()) {
							startTlsAvailable = true;
						}
					} else if (this.IsElement("compression","http://jabber.org/features/compress")) {
						for (int methodIndex = 1; !(methodIndex > stanza.Lj().Count); methodIndex ++ ) {
							stanza.GC("method[" + methodIndex.ToString() + "]");
							compressionMethods.Add((object) stanza.Wc());
							stanza.GC("..");
						}
					}
					stanza.GC("..");
				}
			}
			featuresReceived = true;
		}

		private bool IsElement(string name){
			return this.IsElement(name,"");
		}

		/// <summary>
		/// An empty namespace matches any node; otherwise both the namespace and the tag name of
		/// the current node must match.
		/// </summary>
		private bool IsElement(string name,string ns){
			if (ns.Length > 0 && !stanza.WV().Equals(ns)) return false; else return stanza.WR().Equals(name);
		}

		private bool IsNamespace(string ns){
			return stanza.WV().Equals(ns);
		}

		/// <summary>
		/// Waits for "proceed", runs xC() between the TLS trace lines, then resets and reopens the
		/// stream because the server starts a new one after TLS.
		/// </summary>
		private void StartTls(){
			this.SendAndWait("<starttls xmlns=\'urn:ietf:params:xml:ns:xmpp-tls\'/>","proceed","urn:ietf:params:xml:ns:xmpp-tls",false);
			QT(2,"Starting TLS negotiation.");
			xC();
			QT(2,"TLS negotiation succeeded. Reopening XML streams.");
			this.ResetState();
			this.te();
		}

		internal override void WT(){
			vpr = 3;
		}

		/// <summary>
		/// Handles an error presence, a subscription request or a status update. For status, any
		/// non-empty type such as "unavailable" starts at code 0, otherwise at 1. A &lt;show&gt;
		/// value maps to its PresenceShow index, and a &lt;status&gt; text replaces the default.
		/// Example: &lt;show&gt;away&lt;/show&gt; alone gives code 2 with "Away.".
		/// </summary>
		private void ParsePresence(){
			string from = stanza.Hv("from");
			string to = stanza.Hv("to");
			string type = stanza.Hv("type");
			if (euT.JJ(type,"error")) {
				HandleStanzaError(false);
			} else if (euT.JJ(type,"subscribe") && sendSubscriptionResponse) {
				// accept starts false, so with no owner a subscription request is refused with
				// "unsubscribed".
				bool[] accept = new bool[1];
				this.gI(from,accept);
				if (accept[0]) {
					this.Ly(from);
				} else {
					this.Lc(from);
				}
			} else {
				int presenceCode = type.Length > 0 ? 0 : 1;
				string statusText = "";
				for (int count = stanza.Lj().Count,index = 1; !(index > count); index ++ ) {
					stanza.GC("[" + index.ToString() + "]");
					string name = stanza.WR();
					if (euT.JJ(name,"show")) {
						string show = stanza.Wc();
						for (int code = 0; code < PresenceShow.Length; code ++ ) {
							if (euT.JJ(show,PresenceShow[code])) {
								presenceCode = code;
								if (statusText.Length == 0) {
									statusText = PresenceStatus[code];
								}
							}
						}
					} else if (euT.JJ(name,"status")) {
						statusText = stanza.Wc();
					}
					stanza.GC("..");
				}
				if (statusText.Length == 0) {
					statusText = PresenceStatus[presenceCode];
				}
				h(from,presenceCode,statusText);
			}
		}

		/// <summary>
		/// typeCode is the MessageTypes index of the type attribute, 0 when nothing matches. An
		/// error message (4) fires the error event with its code attribute, or 700 when that does
		/// not parse. It is delivered as a message only if that code is listed in FireAsMessage.
		/// Example: FireAsMessage ",503," and an error with code 503 fires both events.
		/// </summary>
		private void ParseMessage(){
			string from = stanza.Hv("from");
			string to = stanza.Hv("to");
			string id = stanza.Hv("id");
			string type = stanza.Hv("type");
			int typeCode = 0;
			for (int index = 0; index < MessageTypes.Length; index ++ ) {
				if (euT.JJ(type,MessageTypes[index])) {
					typeCode = index;
					break;
				}
			}
			string errorCode = "";
			if (typeCode == 4) {
				stanza.GC("error");
				int code = 700;
				try {
					code = int.Parse(stanza.Hv("code"));
				} catch (System.FormatException) {
				}
				string description = stanza.Lz();
				FireError(code,description);
				errorCode = "," + code.ToString() + ",";
			}
			if (typeCode != 4 || errorCode.Length > 0 && !(fireAsMessageCodes.IndexOf(errorCode, StringComparison.Ordinal) < 0)) {
				string subject = "";
				string thread = "";
				string body = "";
				string html = "";
				eaT other = new eaT();
				stanza.GC("/message");
				for (int count = stanza.Lj().Count,index = 1; !(index > count); index ++ ) {
					stanza.GC("/message/[" + index.ToString() + "]");
					string name = stanza.WR();
					if (euT.JJ(name,"body")) {
						body = stanza.Wc();
					} else if (euT.JJ(name,"thread")) {
						thread = stanza.Wc();
					} else if (euT.JJ(name,"html")) {
						html = stanza.LH();
					} else if (euT.JJ(name,"subject")) {
						subject = stanza.Wc();
					} else if (deliveryReceipts && this.IsElement("received","urn:xmpp:receipts")) {
						deliveryReceiptId = stanza.Hv("id");
					} else if (deliveryReceipts && this.IsElement("request","urn:xmpp:receipts")) {
						Send("<message from=\'" + EscapeXml(to) + "\' to=\'" + EscapeXml(from) + "\' id=\'XMPPMessage" + NextMessageId() + "\'><received xmlns=\'urn:xmpp:receipts\' id=\'" + EscapeXml(id) + "\'/></message>");
					} else if (this.IsElement("delay","urn:xmpp:delay")) {
						messageDelayTimestamp = stanza.Hv("stamp");
					} else {
						other.aj(stanza.LH());
					}
				}
				// MessageXML, the receipt id and the delay stamp can be read only during the
				// event; they are cleared as soon as it returns.
				lock(xtx) {
					messageXml = base.f;
					V(id,from,typeCode,subject,thread,body,html,other.Y());
					messageXml = "";
					deliveryReceiptId = "";
					messageDelayTimestamp = "";
				}
			}
		}

		/// <summary>
		/// The owner sees every iq first and may mark it handled, which skips all built-in
		/// handling. An error iq closes any transfer with that iq id and throws. Otherwise the
		/// first child selects the handler, and a handler failure answers a "set" with an error iq
		/// and stops. An unanswered "set" with an id gets an empty result.
		/// </summary>
		private void ParseIq(){
			string id = "";
			string type = "";
			string from = "";
			id = stanza.Hv("id");
			type = stanza.Hv("type");
			from = stanza.Hv("from");
			bool[] handled = new bool[1];
			R(base.f,id,from,type,handled);
			if (!handled[0]) {
				if (euT.JJ(type,"error")) {
					CloseTransfer(FindTransfer(id,false,-1),from,false,false,false);
					ThrowStanzaError();
				}
				bool replied = false;
				try {
					if (stanza.Lj().Count > 0) {
						stanza.GC("[1]");
						if (this.IsElement("query","jabber:iq:roster")) {
							ParseRoster(type);
						} else if (this.IsElement("query","jabber:iq:register")) {
							ParseRegistrationFields();
						} else if (this.IsElement("bind","urn:ietf:params:xml:ns:xmpp-bind")) {
							stanza.GC("jid");
							s(stanza.Wc(),"","");
						} else if (this.IsElement("query","http://jabber.org/protocol/disco#info")) {
							HandleDiscoInfo(id,type,from);
						} else if (this.IsElement("ping","urn:xmpp:ping")) {
							replied = true;
							Send("<iq from=\'" + V() + "\' to=\'" + EscapeXml(from.Length > 0 ? from : m()) + "\' id=\'" + EscapeXml(id) + "\' type=\'result\'/>");
						} else if (this.IsElement("si","http://jabber.org/protocol/si")) {
							replied = true;
							HandleStreamInitiation(id,type,from);
						} else if (IsNamespace("http://jabber.org/protocol/ibb")) {
							replied = true;
							HandleInBandData(id,from);
						}
					}
				} catch (Exception ) {
					if (euT.JJ(type,"set") && id.Length > 0) {
						Send("<iq from=\'" + V() + "\' to=\'" + m() + "\' id=\'" + EscapeXml(id) + "\' type=\'error\'/>");
					}
					return;
				}
				// This paces uploads: an acknowledged data iq for an outgoing transfer sends at
				// most one more block.
				if (euT.JJ(type,"result")) {
					if (!replied) {
						MIc transfer = FindTransfer(id,false,0);
						if (transfer != null) {
							SendNextBlock(transfer,from);
						}
					}
				} else if (!replied && euT.JJ(type,"set") && id.Length > 0) {
					Send("<iq from=\'" + V() + "\' to=\'" + m() + "\' id=\'" + EscapeXml(id) + "\' type=\'result\'/>");
				}
			}
		}

		/// <summary>
		/// Reads up to blockSize bytes; a read of 0 or less closes the transfer as completed.
		/// Otherwise the progress event may cancel. If it does not, the block is sent under a new
		/// iq id stored in transfer.b, so the acknowledgement finds the transfer, with sequence
		/// number transfer.Q, which then increments. A read IOException closes the transfer and
		/// fires 611.
		/// </summary>
		private void SendNextBlock(MIc transfer,string to){
			byte[] buffer = new byte[blockSize];
			try {
				int read = transfer.m(buffer);
				if (read <= 0) {
					CloseTransfer(transfer,to,true,true);
				} else {
					bool[] cancel = new bool[1];
					J(transfer.xfv,transfer.C,transfer.J,transfer.U,transfer.g(),euP.xtg,cancel);
					if (cancel[0]) {
						CloseTransfer(transfer,to,false,true);
						return;
					} else {
						transfer.b = NextIqId();
						string request = "<iq from=\'" + V() + "\' to=\'" + EscapeXml(to.Length > 0 ? to : m()) + "\' id=\'" + transfer.b + "\' type=\'set\'><data xmlns=\'http://jabber.org/protocol/ibb\' sid=\'" + EscapeXml(transfer.C) + "\' seq=\'" + transfer.Q.ToString() + "\'>" + euT.Jk(euT.s(buffer,0,read,false)) + "</data></iq>";
						transfer.Q ++;
						Send(request);
					}
				}
			} catch (System.IO.IOException  ex) {
				CloseTransfer(transfer,to,false,true);
				FireError(611,"Read file error: " + euS.R(ex));
			}
		}

		/// <summary>
		/// Handles open, data and close for an incoming transfer found by sid in direction 1;
		/// unknown sessions fire 612 and get item-not-found. open prepares the target from
		/// DownloadDirectory, the receive stream and Overwrite. data is decoded, reported (bytes
		/// included only when transfer.xfs is null) and written. close finishes the transfer as
		/// completed. Errors reply not-acceptable and skip the final result iq.
		/// </summary>
		private void HandleInBandData(string id,string from){
			if (from == null || !(from.Length > 0)) from = m();
			MIc transfer = FindTransfer(stanza.Hv("sid"),true,1);
			if (transfer == null) {
				FireError(612,"XMPP file transfer protocol error: Unknown file transfer session.");
				this.SendIqError(id,from,"item-not-found");
			} else {
				if (IsElement("open")) {
					try {
						transfer.k(downloadDirectory,receiveStream,overwrite);
					} catch (euS  ex) {
						SendIqError(id,from,"not-acceptable");
						CloseTransfer(transfer,from,false,false);
						FireError(ex.b(),ex.X());
						return;
					}
				} else if (IsElement("data")) {
					byte[] data = euT.P(stanza.Wc());
					bool[] cancel = new bool[1];
					J(transfer.xfv,transfer.C,transfer.J,transfer.U + data.Length,transfer.X(transfer.U + data.Length),transfer.xfs == null ? data : euP.xtg,cancel);
					if (cancel[0]) {
						SendIqError(id,from,"not-acceptable");
						CloseTransfer(transfer,from,false,false);
						return;
					} else {
						try {
							transfer.R(data);
						} catch (System.IO.IOException  ex) {
							SendIqError(id,from,"not-acceptable");
							CloseTransfer(transfer,from,false,false);
							FireError(611,"Write file error: " + euS.R(ex));
							return;
						}
					}
				} else if (IsElement("close")) {
					CloseTransfer(transfer,from,true,true);
				}
				Send("<iq from=\'" + V() + "\' to=\'" + EscapeXml(from) + "\' id=\'" + EscapeXml(id) + "\' type=\'result\'/>");
			}
		}

		private void CloseTransfer(MIc transfer,string to,bool completed,bool throwOnError){
			CloseTransfer(transfer,to,completed,throwOnError,true);
		}

		/// <summary>
		/// Sends an in-band close only when transfer.X is set and sendClose is true;
		/// HandleStreamInitiation sets X after sending open. Send failures are ignored. The
		/// transfer is then closed through V(K). The end event reports success only if completed is
		/// true and transfer.U reaches the declared size, so 4000 of 4096 bytes reports failure.
		/// The transfer is removed from the list either way.
		/// </summary>
		private void CloseTransfer(MIc transfer,string to,bool completed,bool throwOnError,bool sendClose){
			if (transfer != null) {
				try {
					if (transfer.X) {
						transfer.X = false;
						transfer.b = NextIqId();
						if (sendClose) {
							string request = "<iq from=\'" + V() + "\' to=\'" + EscapeXml(to.Length > 0 ? to : m()) + "\' id=\'" + transfer.b + "\' type=\'set\'><close xmlns=\'http://jabber.org/protocol/ibb\' sid=\'" + EscapeXml(transfer.C) + "\'/></iq>";
							Send(request);
						}
					}
				} catch (euS) {
				}
				try {
					try {
						transfer.V(K);
					} catch (System.IO.IOException  ex) {
						completed = false;
						if (throwOnError) throw new euS(ex);
					}
				}
				finally {
					m(transfer.xfv,transfer.C,transfer.J,completed && !(transfer.U < ((Mor)transfer).b));
					lock(xtx) {
						if (transfers.Contains(transfer)) {
							transfers.ap(transfer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches the session id C when bySession is true, else the last iq id b. Direction -1
		/// accepts either direction; here 0 is used for outgoing transfers and 1 for incoming ones.
		/// </summary>
		private MIc FindTransfer(string id,bool bySession,int direction){
			for (int index = 0; index < transfers.Count; index ++ ) {
				MIc transfer = (MIc) transfers[index];
				if (!bySession && transfer.b.Equals(id) && (direction == -1 || transfer.xfv == direction)) return transfer;
				if (bySession && transfer.C.Equals(id) && (direction == -1 || transfer.xfv == direction)) return transfer;
			}
			return null;
		}

		/// <summary>
		/// A "set" is a peer's file offer. It needs a file element and an IBB stream-method option,
		/// and each missing part gets its own error reply. The owner decides through the start
		/// event, with accept starting true, so without an owner the offer is accepted. A "result"
		/// is the peer accepting our offer: the transfer found by iq id gets an open with our
		/// blockSize and is marked open. Its acknowledgement starts the data blocks in ParseIq.
		/// </summary>
		private void HandleStreamInitiation(string id,string type,string from){
			if (from == null || !(from.Length > 0)) from = m();
			MIc transfer = null;
			string response = "";
			if (euT.JJ(type,"set")) {
				transfer = new MIc(1);
				transfer.C = stanza.Hv("id");
				if (!stanza.GT("/iq/si/file")) {
					SendIqError(id,from,"");
				} else {
					transfer.J = stanza.Hv("name");
					transfer.w = stanza.Hv("date");
					transfer.b = id;
					((Mor)transfer).b = euT.Jw(stanza.Hv("size"));
					if (!stanza.GT("/iq/si/feature/x/field")) {
						this.FireError(611,"XMPP file transfer protocol error: Miss field element.");
						this.SendIqError(id,from,"");
					} else if (stanza.LH().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0) {
						FireError(611,"XMPP file transfer protocol error: Cannot found IBB protocol.");
						SendIqError(id,from,"service-unavailable");
					} else {
						string[] fileName = new string[]{transfer.J};
						bool[] accept = new bool[]{true};
						b(transfer.xfv,transfer.C,from,fileName,transfer.w,((Mor)transfer).b,accept);
						transfer.J = fileName[0];
						if (accept[0] && transfer.J != null && transfer.J.Length > 0) {
							response = "<iq type=\'result\' id=\'" + EscapeXml(id) + "\' to=\'" + EscapeXml(from) + "\' from=\'" + V() + "\'><si xmlns=\'http://jabber.org/protocol/si\'><feature xmlns=\'http://jabber.org/protocol/feature-neg\'><x xmlns=\'jabber:x:data\' type=\'submit\'><field var=\'stream-method\'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>";
							Send(response);
							lock(xtx) {
								transfers.Add((object) transfer);
							}
						} else {
							SendIqError(id,from,"not-acceptable");
							CloseTransfer(transfer,from,false,false);
							if (transfer.J == null || !(transfer.J.Length > 0)) throw new euS(611,"Cannot send file: filename cannot be empty.");
						}
					}
				}
			} else if (euT.JJ(type,"result")) {
				transfer = FindTransfer(id,false,0);
				if (transfer == null) {
					FireError(612,"XMPP file transfer protocol error: Unknown file transfer session.");
					SendIqError(id,from,"item-not-found");
				} else if (!stanza.GT("/iq/si/feature/x/field") || stanza.LH().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0) {
					SendIqError(id,from,"service-unavailable");
					FireError(611,"Unsupported file transfer protocol.");
					CloseTransfer(transfer,from,false,true);
				} else {
					transfer.b = NextIqId();
					response = "<iq type=\'set\' id=\'" + transfer.b + "\' to=\'" + EscapeXml(from) + "\' from=\'" + V() + "\'><open xmlns=\'http://jabber.org/protocol/ibb\' sid=\'" + EscapeXml(transfer.C) + "\' block-size=\'" + blockSize.ToString() + "\'/></iq>";
					Send(response);
					transfer.X = true;
				}
			}
		}

		/// <summary>
		/// An empty condition sends a bare error iq with no &lt;error&gt; child.
		/// </summary>
		private void SendIqError(string id,string to,string condition){
			string request = "<iq from=\'" + V() + "\' to=\'" + EscapeXml(to) + "\' id=\'" + EscapeXml(id) + "\' type=\'error\'>";
			if (condition != null && condition.Length > 0) {
				request += "<error type=\'cancel\'><";
				request += condition;
				request += " xmlns=\'urn:ietf:params:xml:ns:xmpp-stanzas\'/></error>";
			}
			request += "</iq>";
			Send(request);
		}

		/// <summary>
		/// Answers only "get" queries. The receipts feature is listed only while delivery receipts
		/// are enabled.
		/// </summary>
		private void HandleDiscoInfo(string id,string type,string from){
			if (euT.JJ(type,"get")) {
				string response = "<iq type=\'result\' id=\'" + EscapeXml(id) + "\' to=\'" + EscapeXml(from.Length > 0 ? from : m()) + "\' from=\'" + V() + "\'><query xmlns=\'http://jabber.org/protocol/disco#info\'><feature var=\'http://jabber.org/protocol/disco#info\'/><feature var=\'http://jabber.org/protocol/si/profile/file-transfer\'/><feature var=\'http://jabber.org/protocol/ibb\'/><feature var=\'urn:xmpp:jingle:1\'/>";
				if (deliveryReceipts) {
					response += "<feature var=\'urn:xmpp:receipts\'/>";
				}
				response += "</query></iq>";
				Send(response);
			}
		}

		/// <summary>
		/// A "result" replaces the whole buddy list; a "set" push merges each item through
		/// UpdateBuddy. FireSync follows in both cases.
		/// </summary>
		private void ParseRoster(string type){
			int count = stanza.Lj().Count;
			if (euT.JJ(type,"result")) {
				buddies.Clear();
			}
			for (int index = 0; index < count; index ++ ) {
				MIg buddy = ParseRosterItem(index);
				if (euT.JJ(type,"result")) {
					buddies.Add((object) buddy);
				} else if (euT.JJ(type,"set")) {
					UpdateBuddy(buddy);
				}
			}
			YV();
		}

		/// <summary>
		/// Reads one &lt;item&gt;; any other child, or a child of the item that is not
		/// &lt;group&gt;, throws 603. The subscription attribute maps to its index in u, and groups
		/// are joined with commas, e.g. groups A and B give "A,B".
		/// </summary>
		private MIg ParseRosterItem(int index){
			MIg buddy = new MIg(this);
			stanza.GC("[" + (index + 1).ToString() + "]");
			if (!IsElement("item")) {
				string message = "XML data is invalid: expected \"item\" tag but found \"" + stanza.WR() + "\".";
				throw new euS(603,message);
			}
			buddy.xfw = q(stanza.Hv("jid"));
			buddy.xfx = stanza.Hv("name");
			buddy.y = stanza.Hv("ask");
			buddy.S = stanza.Hv("nickname");
			string subscription = stanza.Hv("subscription");
			for (int code = 0; code < u.Length; code ++ ) {
				if (euT.JJ(subscription,u[code])) {
					buddy.b = code;
				}
			}
			int groupCount = stanza.Lj().Count;
			for (int groupIndex = 1; !(groupIndex > groupCount); groupIndex ++ ) {
				stanza.GC("[" + groupIndex.ToString() + "]");
				if (!IsElement("group")) {
					string message = "XML data is invalid: expected \"group\" tag but found \"" + stanza.WR() + "\".";
					throw new euS(603,message);
				}
				buddy.xfy = buddy.xfy + (groupIndex > 1 ? "," : "") + stanza.Wc();
				stanza.GC("..");
			}
			stanza.GC("..");
			return buddy;
		}

		/// <summary>
		/// Finds the matching buddy; an unknown one is appended as a placeholder and then
		/// overwritten. Subscription index 4 ("remove") updates the existing slot and fires the
		/// event before deleting it, so the event sees the index before removal. Removing an
		/// unknown buddy does nothing.
		/// </summary>
		private void UpdateBuddy(MIg buddy){
			int index = 0;
			for (; index < ta(); index ++ ) {
				if (La(index).Equals(buddy)) {
					break;
				}
			}
			if (buddy.b != 4) {
				if (index == ta()) {
					buddies.Add((object) new MIg(this));
				}
				SetBuddy(index,buddy);
				fR(index);
			} else {
				if (index == buddies.Count) {
					return;
				}
				SetBuddy(index,buddy);
				fR(index);
				buddies.RemoveAt(index);
			}
		}

		/// <summary>
		/// The legacy digest is derived from streamId followed by the password, so it fits only the
		/// stream whose header set streamId.
		/// </summary>
		private string ComputeDigest(){
			byte[] digest = euT.JL(streamId + password);
			digest = euT.P(7,digest);
			digest = euT.P(8,digest);
			return euT.Jk(digest);
		}

		/// <summary>
		/// Incoming bytes pass through the compressor first once it exists, then go to
		/// incomingParser. A euS from either goes to Sp instead of propagating.
		/// </summary>
		public override void QD(byte[] data,bool flag){
			try {
				if (compressor != null) {
					data = compressor.X(data,0,data.Length);
				}
				incomingParser.vH(xts.c(data));
			} catch (euS  ex) {
				Sp(ex);
			}
		}

		/// <summary>
		/// Called for the server's stream header; its id is kept for digest authentication. A
		/// version other than "1.0" means no feature list will come, so both AuthIQ methods are
		/// assumed and featuresReceived is set here.
		/// </summary>
		public void Wq(string data){
			QT(1,data);
			streamId = incomingParser.Hv("id");
			string version = incomingParser.Hv("version");
			if (version.Equals("1.0")) {
				streamVersion = 1;
			} else {
				serverAuthMethods.Add((object) "AuthIQ/Plaintext");
				serverAuthMethods.Add((object) "AuthIQ/Digest");
				featuresReceived = true;
			}
			streamHeaderReceived = true;
		}

		/// <summary>
		/// The server closed its stream; tC answers with our end tag if ours is still open.
		/// </summary>
		public void Wt(string data){
			QT(1,data);
			tC();
		}

		/// <summary>
		/// Handles each complete stanza: base.f keeps the raw XML, stanza is loaded, and expected
		/// is decided before dispatch. A listed expectation matches when the namespace and the name
		/// at the same index both match. An empty one matches an iq result with id lastId, or any
		/// non-iq stanza. Exceptions go to Sp for the awaited reply and to ra otherwise; only an
		/// expected stanza clears the wait.
		/// </summary>
		public void Wz(string data){
			base.f = data;
			QT(1,data);
			stanza.X(data,true);
			string name = stanza.WR();
			string rootName = stanza.Wn();
			string ns = stanza.WV();
			bool expected = false;
			if (waitingForResponse) {
				if (!(expectedNames == null || expectedNames.Length == 0) || expectedNamespaces != null && expectedNamespaces.Length != 0) {
					for (int index = 0; index < expectedNamespaces.Length && !expected; index ++ ) {
						if (euT.JJ(ns,expectedNamespaces[index])) {
							expected = euT.JJ(name,expectedNames[index]);
						}
					}
				} else {
					stanza.GC("/");
					if (IsElement("iq")) {
						string id = stanza.Hv("id");
						string type = stanza.Hv("type");
						expected = euT.JJ(id,lastId) && euT.JJ(type,"result");
					} else {
						expected = true;
					}
				}
			}
			try {
				if (euT.JJ(name,"stream:features")) {
					ParseFeatures();
				} else if (euT.JJ(name,"presence")) {
					ParsePresence();
				} else if (euT.JJ(name,"message")) {
					ParseMessage();
				} else if (euT.JJ(name,"iq")) {
					ParseIq();
				} else if (euT.JJ(name,"stream:error") && !expected) {
					HandleStreamError(false);
				} else if (euT.JJ(rootName,"stream:stream")) {
					string message = "XML data is invalid: encountered unknown root element tag \"" + stanza.WR() + "\".";
					Sp(new euS(603,message));
				}
			} catch (euS ex) {
				if (expected) {
					Sp(ex);
				} else {
					ra(ex);
				}
			}
			if (waitingForResponse & expected) {
				expectedNames = expectedNamespaces = null;
				waitingForResponse = false;
			}
			euI.aj(xtx);
		}

		public void fR(int index){
			if (owner != null) {
				owner.FireBuddyUpdate(index);
			}
		}

		public override void NN(string connectionEvent,int statusCode,string description,string extra){
			if (owner != null) {
				owner.FireConnectionStatus(connectionEvent,statusCode,description);
			}
		}

		/// <summary>
		/// connectState hides the first success report of an implicit-SSL connect. From 1, status 0
		/// moves to 2 without firing; from 0 or 2 it moves to 3 and fires; at 3 further status-0
		/// reports are dropped. Example: implicit SSL goes 1 to 2 (silent), then 2 to 3, so
		/// Connected fires once. Non-zero statuses skip the switch and go straight to the owner.
		/// </summary>
		public override void QB(int statusCode,string description){
			if (statusCode == 0) {
				switch (connectState) {
					case 0:
						connectState = 3;
						break;
					case 2:
						connectState = 3;
						break;
					case 1:
						connectState = 2;
						return;
					case 3:
						return;
					default:
						break;
				}
			}
			if (owner != null) {
				owner.FireConnected(statusCode,description);
			}
		}

		/// <summary>
		/// The compressor is discarded on disconnect, so a later connection starts uncompressed.
		/// </summary>
		public override void QQ(int statusCode,string description){
			if (compressor != null) {
				compressor.R();
				compressor = null;
			}
			if (owner != null) {
				owner.FireDisconnected(statusCode,description);
			}
		}

		public override void Tv(){
			if (owner != null) {
				owner.FireReadyToSend();
			}
		}

		public override void FireError(int code,string description){
			if (owner != null) {
				owner.FireError(code,description);
			}
		}

		/// <summary>
		/// Splits the sender address into its parts with MIS before raising the message event.
		/// </summary>
		public void V(string id,string from,int type,string subject,string thread,string body,string html,string other){
			if (owner != null) {
				MIS sender = new MIS(from);
				owner.FireMessageIn(id,sender.W,sender.f,sender.m,type,subject,thread,body,html,other);
			}
		}

		public override void QT(int level,string text){
			if (owner != null) {
				owner.FirePITrail(level,text);
			}
		}

		public void R(string iq,string id,string from,string type,bool[] handled){
			if (owner != null) {
				owner.FireIQ(iq,id,from,type,handled);
			}
		}

		public void YV(){
			if (owner != null) {
				owner.FireSync();
			}
		}

		public void h(string from,int presenceCode,string statusText){
			if (owner != null) {
				MIS sender = new MIS(from);
				owner.FirePresence(sender.W,sender.f,sender.m,presenceCode,statusText);
			}
		}

		public void gI(string from,bool[] accept){
			if (owner != null) {
				MIS sender = new MIS(from);
				owner.FireSubscriptionRequest(sender.W,sender.f,accept);
			}
		}

		public void b(int direction,string transferId,string address,string[] fileName,string date,long size,bool[] accept){
			if (owner != null) {
				MIS peer = new MIS(address);
				owner.FireStartTransfer(direction,transferId,peer.W,peer.f,peer.m,fileName,date,size,accept);
			}
		}

		public void J(int direction,string transferId,string fileName,long transferred,int percentDone,byte[] text,bool[] cancel){
			if (owner != null) {
				owner.FireTransfer(direction,transferId,fileName,transferred,percentDone,text,cancel);
			}
		}

		public void m(int direction,string transferId,string fileName,bool success){
			if (owner != null) {
				owner.FireEndTransfer(direction,transferId,fileName,success);
			}
		}

		/// <summary>
		/// Replaces the five XML special characters with entities; for example a&lt;b&amp;'c'
		/// becomes a&amp;lt;b&amp;amp;&amp;apos;c&amp;apos;.
		/// </summary>
		private string EscapeXml(string text){
			eaT builder = new eaT();
			for (int index = 0; index < text.Length; index ++ ) {
				char ch = text[index];
				switch (ch) {
					case '<':
						builder.aj("&lt;");
						break;
					case '>':
						builder.aj("&gt;");
						break;
					case '\'':
						builder.aj("&apos;");
						break;
					case '\"':
						builder.aj("&quot;");
						break;
					case '&':
						builder.aj("&amp;");
						break;
					default:
						builder.aj(ch);
						break;
				}
			}
			return builder.Y();
		}

		/// <summary>
		/// The builders are null until Lx first runs, so these helpers let the HTML callbacks do
		/// nothing before then.
		/// </summary>
		private static void Append(eaT builder,string text){
			if (builder != null) {
				builder.aj(text);
			}
		}

		private static void Append(eaT builder,char ch){
			if (builder != null) {
				builder.aj(ch);
			}
		}

		/// <summary>
		/// Text callback for HTML conversion. Whitespace goes to the HTML builder unchanged. In the
		/// text builder, a run of whitespace outside PRE collapses to one space, starting from
		/// whether messageText ends in a space or newline. Characters 1 to 5 are QO's placeholders
		/// for lt, gt, amp, nbsp and quot: they become the literal character in text and the entity
		/// again in HTML. Example: "a  &amp;lt;b" gives text "a &lt;b" and HTML "a  &amp;lt;b".
		/// </summary>
		public void SQ(string text){
			bool lastWasSpace = false;
			if (messageText.Length > 0) {
				char last = messageText[messageText.Length - 1];
				if (last == ' ' || last == '\n') {
					lastWasSpace = true;
				}
			}
			for (int index = 0; index < text.Length; index ++ ) {
				char ch = text[index];
				switch (ch) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						Append(htmlBuilder,ch);
						if (inPre) {
							Append(plainTextBuilder,ch);
						} else {
							if (lastWasSpace) {
								break;
							} else {
								Append(plainTextBuilder,' ');
							}
						}
						lastWasSpace = true;
						break;
					case '\x0001':
						Append(plainTextBuilder,'<');
						lastWasSpace = false;
						Append(htmlBuilder,"&lt;");
						break;
					case '\x0002':
						Append(plainTextBuilder,'>');
						lastWasSpace = false;
						Append(htmlBuilder,"&gt;");
						break;
					case '\x0003':
						Append(plainTextBuilder,'&');
						lastWasSpace = false;
						Append(htmlBuilder,"&amp;");
						break;
					case '\x0004':
						Append(plainTextBuilder,' ');
						lastWasSpace = true;
						Append(htmlBuilder,"&nbsp;");
						break;
					case '\x0005':
						Append(plainTextBuilder,'\"');
						lastWasSpace = false;
						Append(htmlBuilder,"&quot;");
						break;
					default:
						Append(plainTextBuilder,ch);
						lastWasSpace = false;
						Append(htmlBuilder,ch);
						break;
				}
			}
		}

		public void QS(string name,string text){
		}

		public void SD(string text){
		}

		/// <summary>
		/// Adds one space to the text builder when messageText's last character is neither a space
		/// nor a newline, and copies the text to the HTML builder.
		/// </summary>
		public void SC(string text){
			if (messageText.Length > 0) {
				char last = messageText[messageText.Length - 1];
				if (last != ' ' && ! (last == '\n')) {
					Append(plainTextBuilder,' ');
				}
			}
			Append(htmlBuilder,text);
		}

		/// <summary>
		/// Maps five entity names to placeholder characters 1 to 5 so SQ and Np can tell them from
		/// literal text. Other entities leave replacement[0] unchanged.
		/// </summary>
		public void QO(string entity,string[] replacement){
			if (euT.JJ(entity,"lt")) {
				replacement[0] = "\x0001";
			} else if (euT.JJ(entity,"gt")) {
				replacement[0] = "\x0002";
			} else if (euT.JJ(entity,"amp")) {
				replacement[0] = "\x0003";
			} else if (euT.JJ(entity,"nbsp")) {
				replacement[0] = "\x0004";
			} else if (euT.JJ(entity,"quot")) {
				replacement[0] = "\x0005";
			}
		}

		/// <summary>
		/// Start-tag callback. It writes the tag and its attributes back into the HTML builder,
		/// quoting a value with single quotes when it contains a double quote and turning
		/// placeholders back into entities. In the text builder, P adds a blank line, block tags
		/// such as BR, DIV or LI add a line break, and cells and list items add a two-space indent.
		/// PRE turns off whitespace collapsing.
		/// </summary>
		public void Np(string uri,string localName,string name,bool isEmpty){
			Append(htmlBuilder,"<" + name);
			if (euT.JJ(name,"PRE")) inPre = true;
			for (int index = 0; index < htmlParser.xbw.Count; index ++ ) {
				MIu attribute = (MIu) htmlParser.xbw[index];
				string attributeName = attribute.V();
				string attributeValue = attribute.q();
				Append(htmlBuilder," " + attributeName);
				if (attributeValue.Length > 0) {
					char quote = attributeValue.IndexOf("\"", StringComparison.Ordinal) >= 0 ? '\'' : '\"';
					Append(htmlBuilder,"=" + quote);
					char[] chars = attributeValue.ToCharArray();
					for (int charIndex = 0; charIndex < chars.Length; charIndex ++ ) {
						switch (chars[charIndex]) {
							case '\x0001':
								Append(htmlBuilder,"&lt;");
								break;
							case '\x0002':
								Append(htmlBuilder,"&gt;");
								break;
							case '\x0003':
								Append(htmlBuilder,"&amp;");
								break;
							case '\x0004':
								Append(htmlBuilder,"&nbsp;");
								break;
							case '\x0005':
								Append(htmlBuilder,"&quot;");
								break;
							default:
								Append(htmlBuilder,chars[charIndex]);
								break;
						}
					}
					Append(htmlBuilder,quote);
				}
			}
			Append(htmlBuilder,">");
			if (euT.JJ(name,"P")) {
				Append(plainTextBuilder,"\r\n\r\n");
			} else if (euT.JJ(name,"BR") || euT.JJ(name,"LI") || euT.JJ(name,"DT") || euT.JJ(name,"DD") || euT.JJ(name,"UL") || euT.JJ(name,"H1") || euT.JJ(name,"H2") || euT.JJ(name,"H3") || euT.JJ(name,"H4") || euT.JJ(name,"H5") || euT.JJ(name,"H6") || euT.JJ(name,"H7") || euT.JJ(name,"H8") || euT.JJ(name,"H9") || euT.JJ(name,"DIV") || euT.JJ(name,"OL") || euT.JJ(name,"TR")) {
				Append(plainTextBuilder,"\r\n");
			}
			if (euT.JJ(name,"TD") || euT.JJ(name,"TH") || euT.JJ(name,"LI") || euT.JJ(name,"DT") || euT.JJ(name,"DD")) {
				Append(plainTextBuilder,"  ");
			}
		}

		/// <summary>
		/// PRE ends here, so whitespace collapses again; the end tag is written back to the HTML.
		/// </summary>
		public void NE(string uri,string localName,string name,bool isEmpty){
			if (euT.JJ(name,"PRE")) inPre = false;
			Append(htmlBuilder,"</" + name + ">");
		}

		/// <summary>
		/// This and the next three callbacks copy processing instructions, comments, marked
		/// sections and declarations into the HTML only; the text builder gets nothing from them.
		/// </summary>
		public void ST(string text){
			Append(htmlBuilder,"<?" + text + ">");
		}

		public void SW(string text){
			Append(htmlBuilder,"<!--" + text + "-->");
		}

		public void Qx(string name,string text){
			Append(htmlBuilder,"<![ " + name + " [" + text + "]]>");
		}

		public void SS(string text){
			Append(htmlBuilder,"<!" + text + ">");
		}

		/// <summary>
		/// StreamEnd is what tC writes to close our stream.
		/// </summary>
		private static string StreamEnd = "</stream:stream>";
		private static byte[] StreamEndBytes = euT.JL(StreamEnd);
		private static string[] NoElements = new string[0];
		/// <summary>
		/// Each Names array pairs index by index with its Namespaces array for SendAndWait. The
		/// waits for DIGEST-MD5, NTLM, GSSAPI and CRAM-MD5 also accept a challenge, so those
		/// mechanisms can loop.
		/// </summary>
		private static string[] DigestResponseNames = new string[]{"success","challenge","failure"};
		private static string[] DigestResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl"};
		private static string[] SaslResultNames = new string[]{"success","failure"};
		private static string[] SaslResultNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl"};
		private static string[] NtlmResponseNames = new string[]{"success","challenge","failure"};
		private static string[] NtlmResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl"};
		private static string[] GssapiResponseNames = new string[]{"success","challenge","failure"};
		private static string[] GssapiResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl"};
		private static string[] StreamErrorNames = new string[]{"stream:error"};
		private static string[] StreamNamespaces = new string[]{"http://etherx.jabber.org/streams"};
		private static string[] CramResponseNames = new string[]{"success","challenge","failure"};
		private static string[] CramResponseNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl"};
		/// <summary>
		/// PresenceShow and PresenceStatus share the presence code as index: 0 offline, 1 chat, 2
		/// away, 3 xa, 4 dnd.
		/// </summary>
		private static string[] PresenceShow = new string[]{"offline","chat","away","xa","dnd"};
		private static string[] PresenceStatus = new string[]{"Offline.","Available for Chat.","Away.","Extended Away.","Do Not Disturb."};
		/// <summary>
		/// This order is the preference Authenticate follows when AuthMethods is "*".
		/// </summary>
		private static string[] AllAuthMethods = new string[]{"SASL/DIGEST-MD5","AuthIQ/Digest","SASL/PLAIN","AuthIQ/Plaintext","SASL/NTLM","SASL/GSSAPI","SASL/X-FACEBOOK-PLATFORM","SASL/X-MESSENGER-OAUTH2","SASL/EXTERNAL","SASL/CRAM-MD5"};
		/// <summary>
		/// Roster subscription states by index; UpdateBuddy treats index 4 as removal.
		/// </summary>
		internal static string[] u = new string[]{"none","to","from","both","remove"};
		/// <summary>
		/// Message type names by code; index 4 marks an error message in ParseMessage.
		/// </summary>
		private static string[] MessageTypes = new string[]{"normal","chat","groupchat","headline","error"};
	}
}
