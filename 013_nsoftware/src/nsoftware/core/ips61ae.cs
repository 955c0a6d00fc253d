/*
 * Runs a chat client session over an XML stream. Outgoing stanzas are built as strings and passed
 * through send(). Incoming data is parsed into callbacks: e(ips61n) for the server's stream
 * header, n() for each stanza, and j(ips61n) for the footer. @as() logs in through a fixed chain
 * of request/response steps. Each step uses sendAndWait(), which sets waitingForResponse, sends,
 * and loops on c8() under base.t until n() clears the flag for a stanza whose id equals lastId.
 * checkResponse() then inspects that stanza in stanzaXml. Roster, registration fields and message
 * fields are shared state between the public setters and the incoming handlers, and every listener
 * callback swallows its own exceptions.
 */
using System;

using nsoftware.core.j2cs;
namespace nsoftware.core {
internal class ips61ae : ips61r {
	/// <summary>
	/// Every outgoing stanza is fed through this parser in send() and the parser is reset
	/// afterwards. If parsing throws, the stanza is never written.
	/// </summary>
	private ips61ba outgoingParser;
	/// <summary>
	/// Receives the raw bytes from a(byte[],bool) and drives the header, stanza and footer
	/// callbacks. handleMessage() also reads its c.b() text to cut out raw html.
	/// </summary>
	private ips61ba streamParser;
	/// <summary>
	/// Holds the most recent incoming stanza, loaded in n(). Handlers move its cursor with k(path),
	/// so a handler reading it sees wherever the previous navigation left off.
	/// </summary>
	private ips61cm stanzaXml;
	/// <summary>
	/// ShowValues and PresenceDescriptions are parallel and indexed by presenceCode. Code 0 sends
	/// "offline", 1 sends "chat", and so on. handlePresence() maps a received show value back to
	/// its index.
	/// </summary>
	private static ips61n [] ShowValues = {ips61n.a("offline"), ips61n.a("chat"), ips61n.a("away"), ips61n.a("xa"), ips61n.a("dnd"), };
	private static ips61n [] PresenceDescriptions = {ips61n.a("Offline."), ips61n.a("Available for Chat."), ips61n.a("Away."), ips61n.a("Extended Away."), ips61n.a("Do Not Disturb."), };
	/// <summary>
	/// Indexed by authMechanism and read by the "AuthMechanism" setting.
	/// </summary>
	private static ips61n [] AuthMechanismNames = {ips61n.a("plaintext"), ips61n.a("digest"), ips61n.a("SASL"), };
	/// <summary>
	/// Subscription names; a roster item's match index is stored in buddy.c. Index 4 ("remove")
	/// makes updateRoster() drop the entry instead of storing it.
	/// </summary>
	internal static ips61n [] abb = {ips61n.a("none"), ips61n.a("to"), ips61n.a("from"), ips61n.a("both"), ips61n.a("remove"), };
	private ips61bg listener;
	/// <summary>
	/// Indexed by messageType for outgoing messages. handleMessage() maps an incoming type
	/// attribute back to an index.
	/// </summary>
	private static ips61n [] MessageTypes = {ips61n.a("normal"), ips61n.a("chat"), ips61n.a("groupchat"), ips61n.a("headline"), ips61n.a("error"), };
	/// <summary>
	/// streamOpen becomes true once ag() has sent the stream header. streamStarted becomes true
	/// when e(ips61n) processes the server's header, and ag() blocks until it does.
	/// </summary>
	private bool streamOpen = false;
	private bool streamStarted = false;
	private ips61n streamsNamespace = ips61n.a("urn:ietf:params:xml:ns:xmpp-streams");
	private ips61n tlsNamespace = ips61n.a("urn:ietf:params:xml:ns:xmpp-tls");
	private ips61n sessionNamespace = ips61n.a("urn:ietf:params:xml:ns:xmpp-session");
	/// <summary>
	/// Set to 1 only when the server header's version passes the "1.0" test. Both readFeatures()
	/// and r() are skipped at version 0.
	/// </summary>
	private int streamVersion = 0;
	private bool sessionRequired = false;
	private ips61n user = ips61n.a("");
	private ips61n domain = ips61n.a("");
	private ips61n password = ips61n.a("");
	private ips61n resource = ips61n.a("IP*Works! XMPP Agent");
	/// <summary>
	/// Taken from the server header's id attribute and combined with the password in
	/// computeDigest().
	/// </summary>
	private ips61n streamId = ips61n.a("");
	/// <summary>
	/// Cleared on each server header and filled by readFeatures() from the advertised mechanisms.
	/// </summary>
	private ips61n saslMechanism = ips61n.a("");
	private int authMechanism = 0;
	private int presenceCode = 1;
	private ips61n status = PresenceDescriptions[1];
	private ips61n [] userInfoFields = new ips61n[0];
	private ips61n [] userInfoValues = new ips61n[0];
	/// <summary>
	/// The roster. A roster result replaces the whole array; a roster set patches one entry at a
	/// time.
	/// </summary>
	private ips61co[] buddies = new ips61co[0];
	/// <summary>
	/// For outgoing messages, raw XML appended inside the message element. For incoming messages,
	/// serialized copies of unrecognized children.
	/// </summary>
	private ips61s otherData = new ips61s();
	private ips61n thread = ips61n.a("");
	private ips61n subject = ips61n.a("");
	private ips61n messageText = ips61n.a("");
	private ips61n messageHtml = ips61n.a("");
	private int messageType = 0;
	/// <summary>
	/// idCounter feeds nextId(). lastId is the only id that isResponse() accepts, so just the
	/// latest request is awaited.
	/// </summary>
	private int idCounter = 0;
	private ips61n lastId = ips61n.a("");
	/// <summary>
	/// Text of the last incoming stanza. send() clears it so waitForStanza() waits for a stanza
	/// that arrives after the send.
	/// </summary>
	private ips61n lastStanza = ips61n.a("");
	private bool waitingForResponse = false;
	private bool sslEnabled = false;
	/// <summary>
	/// When the owner is an ips61bg it becomes the listener for all events. When it is an ips61bk,
	/// sslEnabled selects port 5223 instead of 5222. Any ips61a7 thrown while applying the defaults
	/// is discarded.
	/// </summary>
	public ips61ae(object owner,object runtime) : base(owner,runtime)
	{
		if(owner is ips61bg)
		{
			listener = (ips61bg)owner;
		}
		sslEnabled = owner is ips61bk;
		outgoingParser = new ips61ba(null,runtime);
		streamParser = new ips61ba(this,runtime);
		stanzaXml = new ips61cm(null,runtime);
		try
		{
			// These are the same parser flags that resetState() reapplies after clearing the
			// parsers.
			streamParser.d(false);
			streamParser.f(true);
			outgoingParser.d(false);
			outgoingParser.f(true);
			stanzaXml.d(true);
			base.j(true);
			s(20);
			d(ips61n.a("jabber.com"));
			g(((sslEnabled)?(5223):(5222)));
		}
		catch(ips61a7)
		{
		}
	}
	public int ai()
	{
		int count=userInfoFields.Length;
		return count;
	}
	/// <summary>
	/// Grows both arrays by exactly one slot when count is at least the current length, copying the
	/// old entries; smaller counts change nothing. For example, with length 3, d(4) gives length 4.
	/// Callers here always pass ai() + 1.
	/// </summary>
	public void d(int count)
	{
		ips61n [] oldFields;
		ips61n [] oldValues;
		if(count < userInfoFields.Length)
		{
			return;
		}
		else
		{
			oldFields = userInfoFields;
			userInfoFields = new ips61n[oldFields.Length + 1];
			oldValues = userInfoValues;
			userInfoValues = new ips61n[oldValues.Length + 1];
			for(int index=0;index < oldFields.Length;index++)
			{
				userInfoFields[index] = oldFields[index];
				userInfoValues[index] = oldValues[index];
			}
		}
	}
	/// <summary>
	/// The index is 1-based and decremented in place before use, so index 1 reads slot 0. A slot
	/// that was never set reads as an empty value. Index values above the count throw 607.
	/// </summary>
	public ips61n b(int index)
	{
		if(index > userInfoFields.Length)
		{
			throw new ips61by(607);
		}
		ips61n field=((userInfoFields[index = index - 1] == null)?(ips61n.a("")):(userInfoFields[index]));
		return field;
	}
	public void f(int index,ips61n field)
	{
		if(index > userInfoFields.Length)
		{
			throw new ips61by(607);
		}
		userInfoFields[index = index - 1] = field;
	}
	public ips61n i(int index)
	{
		if(index > userInfoValues.Length)
		{
			throw new ips61by(607);
		}
		ips61n value=((userInfoValues[index = index - 1] == null)?(ips61n.a("")):(userInfoValues[index]));
		return value;
	}
	public void d(int index,ips61n value)
	{
		if(index > userInfoValues.Length)
		{
			throw new ips61by(607);
		}
		userInfoValues[index = index - 1] = value;
	}
	/// <summary>
	/// Splits the value with ips61ax, stores part a as the user, and replaces the resource only
	/// when part c is non-empty. While bl() returns true the call is refused with 604.
	/// </summary>
	public void q(ips61n value)
	{
		if(!bl())
		{
			ips61ax jid=new ips61ax(value);
			user = jid.a;
			if(jid.c.d() > 0)
			{
				resource = jid.c;
			}
		}
		else
		{
			throw new ips61by(604);
		}
	}
	public ips61n aj()
	{
		ips61n value=user;
		return value;
	}
	/// <summary>
	/// Builds user@host with "/resource" appended only when a resource is set. The host is the
	/// domain, or z() when the domain is empty. For example, user "u1", empty domain, z() "srv" and
	/// resource "r" give "u1@srv/r".
	/// </summary>
	public ips61n ar()
	{
		ips61n host=((domain.d() > 0)?(domain):(z()));
		ips61n jid=ips61n.a(ips61n.a(ips61n.a(aj(),ips61n.a("@")),host),((ab().d() > 0)?(ips61n.a(ips61n.a("/"),ab())):(ips61n.a(""))));
		return jid;
	}
	public void l(ips61n value)
	{
		password = value;
	}
	public ips61n w()
	{
		ips61n value=password;
		return value;
	}
	public void y(ips61n value)
	{
		if(!bl())
		{
			resource = value;
		}
		else
		{
			throw new ips61by(605);
		}
	}
	public ips61n ab()
	{
		ips61n value=resource;
		return value;
	}
	/// <summary>
	/// Sends a presence stanza at once with the new code and the current status text; x() and
	/// a(int,ips61n) do the same.
	/// </summary>
	public void c(int code)
	{
		presenceCode = code;
		sendPresence();
	}
	public int q()
	{
		int code=presenceCode;
		return code;
	}
	public void x(ips61n value)
	{
		status = value;
		sendPresence();
	}
	public ips61n v()
	{
		ips61n value=status;
		return value;
	}
	/// <summary>
	/// A null domain is stored as empty so that ar() falls back to z().
	/// </summary>
	public void p(ips61n value)
	{
		domain = ((value != null)?(value):(ips61n.a("")));
	}
	public ips61n aq()
	{
		ips61n value=domain;
		return value;
	}
	public int ah()
	{
		int value=authMechanism;
		return value;
	}
	/// <summary>
	/// Accepts only values below 2; 2 or more throws 202.
	/// </summary>
	public void j(int value)
	{
		if(value >= 2)
		{
			throw new ips61by(202,ips61n.a("AuthMechanism must be a value between 0 and 2."));
		}
		authMechanism = value;
	}
	public void d(ips61n value)
	{
		ba(value);
	}
	public ips61n z()
	{
		ips61n server=bn();
		return server;
	}
	public void g(int port)
	{
		au(port);
	}
	public int ao()
	{
		int port=bm();
		return port;
	}
	/// <summary>
	/// Clears otherData and then appends the value, with null treated as empty. It takes base.t,
	/// the same lock o() holds while reading and clearing these fields.
	/// </summary>
	public void r(ips61n value)
	{
		lock(base.t)
		{
			otherData.b(0);
			otherData.a(ips61n.a(((value == null)?(ips61n.a("")):(value))));
		}
	}
	public ips61n at()
	{
		ips61n value=otherData.b();
		return value;
	}
	public void t(ips61n value)
	{
		lock(base.t)
		{
			thread = value;
		}
	}
	public ips61n t()
	{
		ips61n value=thread;
		return value;
	}
	public void s(ips61n value)
	{
		lock(base.t)
		{
			subject = value;
		}
	}
	public ips61n aa()
	{
		ips61n value=subject;
		return value;
	}
	public void e(int value)
	{
		lock(base.t)
		{
			messageType = value;
		}
	}
	public int ap()
	{
		int value=messageType;
		return value;
	}
	public void k(ips61n value)
	{
		messageText = value;
	}
	public ips61n ac()
	{
		ips61n value=messageText;
		return value;
	}
	public void w(ips61n value)
	{
		messageHtml = value;
	}
	public ips61n af()
	{
		ips61n value=messageHtml;
		return value;
	}
	/// <summary>
	/// Exposed through the "MessageXML" setting in a(ips61a).
	/// </summary>
	public ips61n u()
	{
		ips61n value=lastStanza;
		return value;
	}
	public int an()
	{
		int count=buddies.Length;
		return count;
	}
	public ips61n a(int index)
	{
		if(index > buddies.Length)
		{
			throw new ips61by(607);
		}
		ips61n jid=buddies[index = index - 1].abo;
		return jid;
	}
	public ips61n h(int index)
	{
		if(index > buddies.Length)
		{
			throw new ips61by(607);
		}
		ips61n groups=buddies[index = index - 1].d;
		return groups;
	}
	/// <summary>
	/// Passes the buddy's jid and name to d(jid,name,groups). That call merges the given groups
	/// with the buddy's current ones before the roster update is sent.
	/// </summary>
	public void g(int index,ips61n groups)
	{
		if(index > buddies.Length)
		{
			throw new ips61by(607);
		}
		d(buddies[index - 1].abo,buddies[index - 1].b,groups);
	}
	public int f(int index)
	{
		if(index > buddies.Length)
		{
			throw new ips61by(607);
		}
		int subscription=buddies[index = index - 1].c;
		return subscription;
	}
	/// <summary>
	/// Handles three setting names and passes any other name to the base class. When setting.a() is
	/// true the current value is returned; otherwise the value from setting.f() is applied and
	/// ips61dx.d is returned.
	/// </summary>
	protected internal override ips61n a(ips61a setting)
	{
		ips61n value;
		int index;
		ips61n result;
		if(setting.a(ips61n.a("MessageXML")))
		{
			if(setting.a())
			{
				result = u();
			}
			else
			{
				result = ips61dx.d;
			}
		}
		else if(setting.a(ips61n.a("Domain")))
		{
			if(setting.a())
			{
				result = aq();
			}
			else
			{
				p(setting.f());
				result = ips61dx.d;
			}
		}
		else if(setting.a(ips61n.a("AuthMechanism")))
		{
			if(setting.a())
			{
				result = AuthMechanismNames[ah()];
			}
			else
			{
				value = setting.f();
				// Only indexes 0 and 1 are tried, so a value that matches neither ends in error
				// 202.
				for(index=0;index < 2;index++)
				{
					if(value.e(ips61n.a(AuthMechanismNames[index])))
					{
						j(index);
						return ips61dx.d;
					}
				}
				throw new ips61a7(202,ips61n.a("AuthMechanism must be either Plaintext or Digest."));
			}
		}
		else
		{
			result = base.a(setting);
		}
		return result;
	}
	public void b(ips61n userName,ips61n userPassword)
	{
		q(userName);
		l(userPassword);
		bp();
		try
		{
			lock(base.t)
			{
				@as();
			}
		}
		finally
		{
			if(db() != null)
			{
				ad();
			}
		}
	}
	/// <summary>
	/// Clears per-connection state so that ids, waits and stanzas from an earlier stream cannot
	/// satisfy a wait on the new one. idCounter restarts at 0.
	/// </summary>
	private void resetState()
	{
		streamParser.a();
		streamParser.d(false);
		streamParser.f(true);
		outgoingParser.a();
		outgoingParser.d(false);
		outgoingParser.f(true);
		stanzaXml.d(true);
		streamId = ips61n.a("");
		streamVersion = 0;
		sessionRequired = false;
		idCounter = 0;
		lastId = ips61n.a("");
		lastStanza = ips61n.a("");
		waitingForResponse = false;
	}
	/// <summary>
	/// The order is required. ag() waits for the server header that sets streamId and
	/// streamVersion. readFeatures() needs streamVersion and chooses saslMechanism for r(). s() may
	/// use streamId for the digest. The session step runs only when readFeatures() set
	/// sessionRequired.
	/// </summary>
	public void @as()
	{
		resetState();
		e(2,ips61n.a("Connecting to server."));
		b(z(),ao());
		e(2,ips61n.a("Opening XML streams."));
		ag();
		readFeatures();
		r();
		e(2,ips61n.a("Authenticating."));
		s();
		if(sessionRequired)
		{
			e(2,ips61n.a("Initiating IM session."));
			x();
		}
		e(2,ips61n.a("Retrieving roster (buddy list)."));
		al();
		e(2,ips61n.a("Setting status to 'available'."));
		// A bare presence is sent first, then a second one carrying the stored show code and
		// status.
		send(ips61n.a("<presence/>"));
		a(presenceCode,status);
		c(0,ips61n.a("Login complete."));
	}
	/// <summary>
	/// Runs only while streamOpen and bl() are both true. It announces unavailable presence, closes
	/// the stream, calls base.ad(), then loops on c8() until bl() turns false. The two stream flags
	/// are cleared in every case.
	/// </summary>
	public void ad()
	{
		if(((streamOpen)&&(bl())))
		{
			lock(base.t)
			{
				bp();
				send(ips61n.a("<presence type='unavailable'/>"));
				ak();
				base.ad();
				while(bl())
				{
					c8();
				}
			}
		}
		streamOpen = streamStarted = false;
	}
	/// <summary>
	/// Sends the opening header addressed to z() and marks the stream open. It then spins c8()
	/// under base.t until e(ips61n) sets streamStarted from the server's reply.
	/// </summary>
	public void ag()
	{
		ips61n header=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<?xml version='1.0'?><stream:stream to='"),z()),ips61n.a("'")),ips61n.a(" xmlns='jabber:client'")),ips61n.a(" xmlns:stream='http://etherx.jabber.org/streams'")),ips61n.a(" version='1.0'>"));
		send(header);
		streamOpen = true;
		lock(base.t)
		{
			while(!streamStarted)
			{
				c8();
			}
		}
	}
	/// <summary>
	/// Both parsers receive f(false) before the closing tag is sent. The footer is sent only when
	/// bl() is true and the stream is open.
	/// </summary>
	public void ak()
	{
		outgoingParser.f(false);
		streamParser.f(false);
		if(((bl())&&(streamOpen)))
		{
			send(ips61n.a("</stream:stream>"));
		}
		streamOpen = false;
	}
	/// <summary>
	/// Opens a connection and stream first when bl() is false, then discards any stored fields. It
	/// sends a registration query and copies each child of the reply's query element, except
	/// "instructions", into a new field/value pair. An ips61a7 raised while reading the reply
	/// becomes 606.
	/// </summary>
	public void f(ips61n server)
	{
		if(!bl())
		{
			b(server,ao());
			ag();
		}
		userInfoFields = new ips61n[0];
		userInfoValues = new ips61n[0];
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq type='get' to='"),escapeXml(server)),ips61n.a("' id='")),nextId()),ips61n.a("'>")),ips61n.a("<query xmlns='jabber:iq:register'/>")),ips61n.a("</iq>"));
		sendAndWait(request);
		try
		{
			stanzaXml.k(ips61n.a("/iq/query"));
			for(int count=stanzaXml.s(),index=1;index <= count;index++)
			{
				stanzaXml.k(ips61n.a("/iq/query/["+index+"]"));
				ips61n field=stanzaXml.t();
				if(!field.e("instructions"))
				{
					d(ai() + 1);
					f(ai(),field);
					d(ai(),stanzaXml.r());
				}
			}
		}
		catch(ips61a7)
		{
			throw new ips61by(606);
		}
	}
	/// <summary>
	/// Updates the value of the first field whose name matches. Otherwise it appends a new
	/// field/value pair.
	/// </summary>
	public void c(ips61n field,ips61n value)
	{
		for(int index=1;index <= ai();index++)
		{
			if(b(index).e(ips61n.a(field)))
			{
				d(index,value);
				return;
			}
		}
		d(ai() + 1);
		f(ai(),field);
		d(ai(),value);
	}
	/// <summary>
	/// Writes every stored field as an element named after the field, with its escaped value as
	/// text, inside a registration set. The field names themselves are inserted as stored.
	/// </summary>
	public void u(ips61n server)
	{
		if(!bl())
		{
			b(server,ao());
			ag();
		}
		ips61s fields=new ips61s();
		ips61n field;
		ips61n value;
		for(int index=1;index <= ai();index++)
		{
			field = b(index);
			value = escapeXml(i(index));
			fields.a((ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<"),field),ips61n.a(">")),value),ips61n.a("</")),field),ips61n.a(">")))));
		}
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq type='set' to='"),escapeXml(server)),ips61n.a("' id='")),nextId()),ips61n.a("'>")),ips61n.a("<query xmlns='jabber:iq:register'>")),fields.b()),ips61n.a("</query>")),ips61n.a("</iq>"));
		sendAndWait(request);
	}
	/// <summary>
	/// Sends a registration query containing a remove element to z() and waits for the reply.
	/// </summary>
	public void am()
	{
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq type='set' to='"),z()),ips61n.a("' id='")),nextId()),ips61n.a("'>")),ips61n.a("<query xmlns='jabber:iq:register'>")),ips61n.a("<remove/>")),ips61n.a("</query>")),ips61n.a("</iq>"));
		sendAndWait(request);
	}
	public void r()
	{
		if(((streamVersion >= 1)&&(saslMechanism.d() > 0)))
		{
			e(2,ips61n.a("Negotiating SASL auth mechanism."));
			ips61n request=ips61n.a(ips61n.a(ips61n.a("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='"),saslMechanism),ips61n.a("'/>"));
			send(request);
			e(2,ips61n.a(ips61n.a(ips61n.a("SASL mechanism "),saslMechanism),ips61n.a(" to be used.")));
		}
		else
		{
			e(2,ips61n.a("No SASL mechanism to be used."));
		}
	}
	/// <summary>
	/// Two round trips. The first asks the server which fields it wants. The reply is still in
	/// stanzaXml when sendAndWait returns, and each requested field is then answered in the set
	/// request. A requested username, resource or digest is filled from local values. Other fields
	/// whose reply element has text are echoed back unchanged.
	/// </summary>
	public void s()
	{
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq type='get' id='"),nextId()),ips61n.a("'>")),ips61n.a("<query xmlns='jabber:iq:auth'>")),ips61n.a("<username>")),escapeXml(user)),ips61n.a("</username>")),ips61n.a("</query>")),ips61n.a("</iq>"));
		sendAndWait(request);
		stanzaXml.k(ips61n.a("/iq/query/"));
		int count=stanzaXml.s();
		ips61s response=new ips61s();
		response.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq type='set' id='"),nextId()),ips61n.a("'>"))));
		response.a("<query xmlns='jabber:iq:auth'>");
		ips61n field=ips61n.a("");
		for(int index=1;index <= count;index++)
		{
			stanzaXml.k(ips61n.a("/iq/query/["+index+"]"));
			field = stanzaXml.t();
			if(field.e("resource"))
			{
				response.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<resource>"),escapeXml(resource)),ips61n.a("</resource>"))));
			}
			else if(field.e("username"))
			{
				response.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<username>"),escapeXml(user)),ips61n.a("</username>"))));
			}
			else if(field.e("digest"))
			{
				response.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<digest>"),computeDigest()),ips61n.a("</digest>"))));
			}
			else if(((field.e("password"))&&(authMechanism <= 0)))
			{
				for(int other=1;other < count;other++)
				{
					stanzaXml.k(ips61n.a("/iq/query/["+other+"]"));
					if(stanzaXml.t().e("digest"))
					{
						break;
					}
				}
				if(stanzaXml.t().e("digest"))
				{
					continue;
				}
				response.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<password>"),escapeXml(w())),ips61n.a("</password>"))));
			}
			else if(stanzaXml.r().d() > 0)
			{
				response.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<"),field),ips61n.a(">")),stanzaXml.r()),ips61n.a("</")),field),ips61n.a(">"))));
			}
		}
		response.a("</query>");
		response.a("</iq>");
		sendAndWait(response.b());
	}
	/// <summary>
	/// Starts the session required by the stream features and waits for the result.
	/// </summary>
	public void x()
	{
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq type='set' id ='"),nextId()),ips61n.a("'>")),ips61n.a("<session xmlns='urn:ietf:params:xml:ns:xmpp-session'/>")),ips61n.a("</iq>"));
		sendAndWait(request);
	}
	/// <summary>
	/// The roster result is consumed as the awaited response, so n() does not dispatch it to
	/// handleIq(). Calling handleIq() here rebuilds buddies from that stanza, and y() then notifies
	/// the listener.
	/// </summary>
	public void al()
	{
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq id='"),nextId()),ips61n.a("' type='get'>")),ips61n.a("<query xmlns='jabber:iq:roster'/>")),ips61n.a("</iq>"));
		sendAndWait(request);
		handleIq();
		y();
	}
	/// <summary>
	/// Builds a message from the stored thread, subject, text, html and otherData. When the
	/// recipient has no "@", "@" and z() are appended. When bl() was false at entry, it logs in
	/// with the stored credentials, sends, calls c8() and logs out again.
	/// </summary>
	public void o(ips61n recipient)
	{
		bool connected;
		ips61n from;
		ips61n type;
		ips61n threadElement;
		ips61n subjectElement;
		ips61n bodyElement;
		ips61n message;
		lock(base.t)
		{
			connected = bl();
			if(recipient.f("@") < 0)
			{
				recipient = ips61n.a(recipient,ips61n.a(ips61n.a("@"),z()));
			}
			recipient = ips61n.a(ips61n.a(ips61n.a(" to='"),escapeXml(recipient)),ips61n.a("'"));
			from = ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(" from='"),escapeXml(user)),ips61n.a("@")),escapeXml(z())),ips61n.a("/")),escapeXml(resource)),ips61n.a("'"));
			type = ips61n.a(ips61n.a(ips61n.a(" type='"),MessageTypes[messageType]),ips61n.a("'"));
			threadElement = ips61n.a("");
			subjectElement = ips61n.a("");
			bodyElement = ips61n.a("");
			if(thread.d() > 0)
			{
				threadElement = ips61n.a(ips61n.a(ips61n.a("<thread>"),escapeXml(thread)),ips61n.a("</thread>"));
			}
			if(subject.d() > 0)
			{
				subjectElement = ips61n.a(ips61n.a(ips61n.a("<subject>"),escapeXml(subject)),ips61n.a("</subject>"));
			}
			if(messageText.d() > 0)
			{
				bodyElement = ips61n.a(ips61n.a(ips61n.a("<body>"),escapeXml(messageText)),ips61n.a("</body>"));
			}
			// Html is inserted unescaped after the body. When there is no text, an empty body
			// element is placed before it.
			if(messageHtml.d() > 0)
			{
				if(bodyElement.d() == 0)
				{
					bodyElement = ips61n.a("<body/>");
				}
				bodyElement = ips61n.a(bodyElement,ips61n.a(messageHtml,ips61n.a("")));
			}
			message = ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<message"),recipient),from),type),ips61n.a(">")),threadElement),subjectElement),bodyElement),otherData.b()),ips61n.a("</message>"));
			// The fields are cleared after every send, so each message starts from empty values
			// unless they are set again.
			messageText = messageHtml = subject = thread = ips61n.a("");
			otherData.b(0);
			if(!connected)
			{
				b(aj(),w());
				c8();
			}
			send(message);
			if(!connected)
			{
				c8();
				ad();
			}
		}
	}
	public void m(ips61n command)
	{
		send(command);
	}
	/// <summary>
	/// Approves the subscription and then sends directed presence to the same address.
	/// </summary>
	public void g(ips61n jid)
	{
		send(ips61n.a(ips61n.a(ips61n.a("<presence to='"),escapeXml(jid)),ips61n.a("' type='subscribed'/>")));
		send(ips61n.a(ips61n.a(ips61n.a("<presence to='"),escapeXml(jid)),ips61n.a("'/>")));
	}
	public void h(ips61n jid)
	{
		send(ips61n.a(ips61n.a(ips61n.a("<presence to='"),escapeXml(jid)),ips61n.a("' type='unsubscribed'/>")));
	}
	public void z(ips61n jid)
	{
		send(ips61n.a(ips61n.a(ips61n.a("<presence to='"),escapeXml(jid)),ips61n.a("' type='subscribe'/>")));
	}
	public void aa(ips61n jid)
	{
		send(ips61n.a(ips61n.a(ips61n.a("<presence to='"),escapeXml(jid)),ips61n.a("' type='unsubscribe'/>")));
	}
	/// <summary>
	/// Each comma-separated group becomes a group element. The name attribute is added only when a
	/// name is given. The request waits for the server's result.
	/// </summary>
	public void c(ips61n jid,ips61n name,ips61n groups)
	{
		ips61s groupElements=new ips61s();
		ips61q tokens;
		if(groups.d() > 0)
		{
			tokens = new ips61q(groups,ips61n.a(","));
			while(tokens.f())
			{
				groupElements.a((ips61n.a(ips61n.a(ips61n.a(ips61n.a("<group>"),escapeXml(tokens.d())),ips61n.a("</group>")))));
			}
		}
		ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq from='"),escapeXml(ar())),ips61n.a("' type='set' id='")),nextId()),ips61n.a("'>")),ips61n.a("<query xmlns='jabber:iq:roster'>")),ips61n.a("<item jid='")),escapeXml(jid)),ips61n.a("'")),((name.d() > 0)?(ips61n.a(ips61n.a(ips61n.a(" name='"),escapeXml(name)),ips61n.a("'"))):(ips61n.a("")))),ips61n.a(">")),groupElements.b()),ips61n.a("</item>")),ips61n.a("</query>")),ips61n.a("</iq>"));
		sendAndWait(request);
	}
	/// <summary>
	/// When the jid is already on the roster, each existing group for which groups.f(group) is
	/// negative is appended after a comma. The merged list is then sent through c(jid,name,groups).
	/// </summary>
	public void d(ips61n jid,ips61n name,ips61n groups)
	{
		ips61co buddy=null;
		for(int index=0;index < buddies.Length;index++)
		{
			if(buddies[index].a(jid))
			{
				buddy = buddies[index];
				break;
			}
		}
		if(buddy != null)
		{
			ips61q tokens=new ips61q(buddy.d,ips61n.a(","));
			ips61n group=ips61n.a("");
			while(tokens.f())
			{
				group = tokens.d();
				if(groups.f(ips61n.a(group)) < 0)
				{
					groups = ips61n.a(groups,ips61n.a(ips61n.a(","),group));
				}
			}
		}
		c(jid,name,groups);
	}
	/// <summary>
	/// With groups given, only the buddy's groups absent from that list are kept and re-sent. With
	/// an empty list, the whole item is removed via subscription='remove'. A jid that is not on the
	/// roster sends nothing.
	/// </summary>
	public void b(ips61n jid,ips61n name,ips61n groups)
	{
		ips61co buddy=null;
		int index=0;
		for(;index < buddies.Length;index++)
		{
			if((buddy = buddies[index]).a(jid))
			{
				break;
			}
		}
		// buddy stays null only for an empty roster. index equals the length when no entry
		// matched.
		if(((buddy == null)||(index == buddies.Length)))
		{
			return;
		}
		else if(groups.d() > 0)
		{
			ips61s remaining=new ips61s();
			ips61q tokens=new ips61q(buddy.d,ips61n.a(","));
			ips61n group=ips61n.a("");
			while(tokens.f())
			{
				group = tokens.d();
				if(groups.f(ips61n.a(group)) == -1)
				{
					remaining.a(ips61n.a(ips61n.a(group,ips61n.a(((tokens.f())?(","):(""))))));
				}
			}
			c(jid,name,remaining.b());
		}
		else
		{
			ips61n request=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq from ='"),escapeXml(ar())),ips61n.a("' type='set' id='")),nextId()),ips61n.a("'>")),ips61n.a("<query xmlns='jabber:iq:roster'>")),ips61n.a("<item jid='")),escapeXml(jid)),ips61n.a("' subscription='remove'/>")),ips61n.a("</query>")),ips61n.a("</iq>"));
			sendAndWait(request);
		}
	}
	public void a(int code,ips61n description)
	{
		presenceCode = code;
		status = description;
		sendPresence();
	}
	public void v(ips61n jid)
	{
		send(ips61n.a(ips61n.a(ips61n.a("<presence type='probe' to='"),escapeXml(jid)),ips61n.a("'/>")));
	}
	/// <summary>
	/// Set before sending so that a reply parsed while send() is still running can clear it in n().
	/// </summary>
	private void beginWait()
	{
		waitingForResponse = true;
	}
	/// <summary>
	/// Loops on c8() until n() clears the flag or bl() turns false. checkResponse() then runs on
	/// whatever stanza stanzaXml holds at that point.
	/// </summary>
	private void waitForResponse()
	{
		lock(base.t)
		{
			bp();
			while(((waitingForResponse)&&(bl())))
			{
				c8();
			}
			checkResponse();
		}
	}
	/// <summary>
	/// Waits until n() stores any stanza, because send() emptied lastStanza.
	/// </summary>
	private void waitForStanza()
	{
		lock(base.t)
		{
			bp();
			while(((lastStanza.c(""))&&(bl())))
			{
				c8();
			}
			checkResponse();
		}
	}
	/// <summary>
	/// Scans the root element's attributes in order. The first attribute named id decides, by
	/// comparing its value with lastId. An attribute named result that appears earlier counts as a
	/// match.
	/// </summary>
	private bool isResponse()
	{
		for(int index=1;index <= stanzaXml.l();index++)
		{
			if(stanzaXml.c(index).e("id"))
			{
				return lastId.e(ips61n.a(stanzaXml.d(index)));
			}
			if(stanzaXml.c(index).e("result"))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// A type of result returns quietly and error is raised through throwServerError(). Any other
	/// type, including none, passes. An ips61a7 that is not already an ips61by is replaced by 606.
	/// </summary>
	private void checkResponse()
	{
		try
		{
			stanzaXml.k(ips61n.a("/"));
			ips61n type=stanzaXml.i(ips61n.a("type"));
			if(type.e("result"))
			{
				return;
			}
			if(type.e("error"))
			{
				throwServerError();
			}
		}
		catch(ips61a7 error)
		{
			if(!(error is ips61by))
			{
				error = new ips61by(606);
			}
			throw error;
		}
	}
	/// <summary>
	/// Pre-increments the counter, so the first id after resetState() comes from 1. The value is
	/// converted with the ips61bl helpers and stored in lastId.
	/// </summary>
	private ips61n nextId()
	{
		byte[] counter=ips61bl.c(idCounter = idCounter + 1);
		ips61n id=lastId = ips61bl.c(ips61bl.a(8,counter));
		return id;
	}
	private void sendAndWait(ips61n stanza)
	{
		beginWait();
		send(stanza);
		waitForResponse();
	}
	/// <summary>
	/// Clears lastStanza before writing, so waits only see later stanzas. The outgoing parser is
	/// reset even when parsing throws, and a throw stops the stanza from being logged or written.
	/// </summary>
	private void send(ips61n stanza)
	{
		((ips61bf)this).g(null);
		lastStanza = ips61n.a("");
		try
		{
			outgoingParser.j(stanza);
		}
		finally
		{
			outgoingParser.a();
		}
		e(0,stanza);
		base.g(stanza.f());
	}
	/// <summary>
	/// Escapes the status text. The show value is taken straight from ShowValues[presenceCode].
	/// </summary>
	private void sendPresence()
	{
		send(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<presence><show>"),ShowValues[presenceCode]),ips61n.a("</show>")),ips61n.a("<status>")),escapeXml(status)),ips61n.a("</status>")),ips61n.a("</presence>")));
	}
	/// <summary>
	/// Reads the error child of the current element. The last code attribute wins, and 600 is used
	/// when none is found. The text becomes "code: message", and the result is always thrown as
	/// 600. Navigation failures become 606.
	/// </summary>
	private void throwServerError()
	{
		int code=600;
		ips61n message=ips61n.a("Unspecified error from server.");
		try
		{
			stanzaXml.k(ips61n.a(stanzaXml.x(),ips61n.a("/error")));
			for(int index=1;index <= stanzaXml.l();index++)
			{
				if(stanzaXml.c(index).e("code"))
				{
					code = Int32.Parse(ips61n.a(stanzaXml.d(index)));
				}
			}
			message = ips61n.a(ips61n.a(""+code+": "),stanzaXml.r());
		}
		catch(ips61a7 error)
		{
			throw new ips61by(606,error.a());
		}
		throw new ips61by(600,message);
	}
	/// <summary>
	/// Waits for the next stanza after the stream header and handles it only when it is a features
	/// element. In the mechanisms list, DIGEST-MD5 always overwrites the choice, while PLAIN is
	/// taken only if nothing was chosen yet. For example, "PLAIN, DIGEST-MD5" and "DIGEST-MD5,
	/// PLAIN" both choose DIGEST-MD5.
	/// </summary>
	private void readFeatures()
	{
		if(streamVersion >= 1)
		{
			waitForStanza();
			stanzaXml.k(ips61n.a("/"));
			ips61n ns=stanzaXml.m();
			ips61n root=ips61n.a(ips61n.a("/"),stanzaXml.t());
			if(root.e("/stream:features"))
			{
				int count=stanzaXml.s();
				ips61n feature=ips61n.a("");
				for(int index=1;index <= count;index++)
				{
					stanzaXml.k(ips61n.a(string.Concat(ips61n.a(root,ips61n.a("/[")),index,"]")));
					feature = stanzaXml.t();
					if(feature.e("mechanisms"))
					{
						int mechanismCount=stanzaXml.s();
						ips61n mechanism=saslMechanism = ips61n.a("");
						for(int item=1;item <= mechanismCount;item++)
						{
							stanzaXml.k(ips61n.a(string.Concat(ips61n.a(root,ips61n.a("/mechanisms/[")),item,"]")));
							mechanism = stanzaXml.r();
							if(mechanism.e("PLAIN"))
							{
								saslMechanism = ((saslMechanism.d() > 0)?(saslMechanism):(mechanism));
							}
							else if(mechanism.e("DIGEST-MD5"))
							{
								saslMechanism = mechanism;
							}
						}
					}
					else if(((feature.e("session"))&&(ns.e(ips61n.a(sessionNamespace)))))
					{
						sessionRequired = true;
					}
					else if(((feature.e(""))&&(ns.e(ips61n.a(tlsNamespace)))&&(sslEnabled)&&(cb() == 2)))
					{
						startTls();
					}
				}
			}
		}
	}
	/// <summary>
	/// After the server sends proceed, it begins a wait and calls cm(). A failure element ends the
	/// connection, with errors from ad() ignored, and throws 600. Otherwise it reopens the stream
	/// and reads the new features. A reply other than proceed leaves login running without TLS.
	/// </summary>
	private void startTls()
	{
		e(2,ips61n.a("Starting TLS negotiation."));
		sendAndWait(ips61n.a(ips61n.a(ips61n.a(""),tlsNamespace),ips61n.a("'/>")));
		stanzaXml.k(ips61n.a(""));
		ips61n ns=stanzaXml.m();
		ips61n name=stanzaXml.t();
		if(name.e("proceed") && ns.e(ips61n.a(tlsNamespace)))
		{
			beginWait();
			cm();
			waitForResponse();
			stanzaXml.k(ips61n.a(""));
			ns = stanzaXml.m();
			name = stanzaXml.t();
			if(name.e("failure") && ns.e(ips61n.a(tlsNamespace)))
			{
				try
				{
					ad();
				}
				catch(ips61a7)
				{
				}
				throw new ips61by(600,ips61n.a("TLS negotiation failed."));
			}
			e(2,ips61n.a("TLS negotiation succeeded. Reopening XML streams."));
			ag();
			readFeatures();
		}
	}
	/// <summary>
	/// Subscription requests go to the listener through a one-element bool array used as an out
	/// parameter. Because it starts false, the request is refused via h(from) when there is no
	/// listener or the listener leaves it unchanged.
	/// </summary>
	private void handlePresence()
	{
		ips61n from=stanzaXml.i(ips61n.a("from"));
		ips61n type=stanzaXml.i(ips61n.a("type"));
		if(type.e("error"))
		{
			throwServerError();
		}
		else
		{
			if(type.e("subscribe"))
			{
				bool[] accept=new bool[1];
				a(from,accept);
				if(accept[0])
				{
					g(from);
				}
				else
				{
					h(from);
				}
			}
			else
			{
				// The code starts at 0 for unavailable and at 1 otherwise, and a show child
				// replaces it with its ShowValues index. A status child replaces the description.
				int code=((type.e("unavailable"))?(0):(1));
				ips61n description=PresenceDescriptions[code];
				for(int count=stanzaXml.s(),index=1;index <= count;index++)
				{
					stanzaXml.k(ips61n.a("/presence/["+index+"]"));
					if(stanzaXml.t().e("show"))
					{
						for(int show=0;show < ShowValues.Length;show++)
						{
							if(ShowValues[show].e(ips61n.a(stanzaXml.r())))
							{
								code = show;
								if(description.d() == 0)
								{
									description = PresenceDescriptions[show];
								}
							}
						}
					}
					else if(stanzaXml.t().e("status"))
					{
						description = stanzaXml.r();
					}
				}
				a(from,code,description);
			}
		}
	}
	/// <summary>
	/// The public subject, thread, type and otherData fields are filled from the incoming message
	/// while the listener runs, so the getters return incoming values inside the callback. The
	/// caller's outgoing values are saved first and restored after it.
	/// </summary>
	private void handleMessage()
	{
		ips61n savedOtherData=at();
		ips61n savedSubject=aa();
		ips61n savedThread=t();
		int savedType=ap();
		ips61n from=stanzaXml.i(ips61n.a("from"));
		ips61n type=stanzaXml.i(ips61n.a("type"));
		messageType = 0;
		for(int index=0;index < MessageTypes.Length;index++)
		{
			if(type.e(ips61n.a(MessageTypes[index])))
			{
				messageType = index;
			}
		}
		ips61n body=ips61n.a("");
		ips61n html=ips61n.a("");
		subject = thread = ips61n.a("");
		otherData.b(0);
		int count=stanzaXml.s();
		for(int child=1;child <= count;child++)
		{
			stanzaXml.k(ips61n.a("/message/["+child+"]"));
			ips61n name=stanzaXml.t();
			if(name.e("body"))
			{
				body = stanzaXml.r();
			}
			else if(name.e("thread"))
			{
				thread = stanzaXml.r();
			}
			else if(name.e("html"))
			{
				// The html is cut from the parser's raw text, from "<html" through the end of the
				// next "</html>", so its markup is kept as received.
				ips61n source=streamParser.c.b();
				int start;
				int end;
				start = source.f("<html");
				end = source.b("</html>",start) + "</html>".Length;
				html = ips61n.a(source.a(start,end));
			}
			else if(name.e("subject"))
			{
				subject = stanzaXml.r();
			}
			else
			{
				otherData.a(ips61n.a(serializeElement()));
			}
		}
		a(from,body,html);
		r(savedOtherData);
		s(savedSubject);
		t(savedThread);
		e(savedType);
	}
	/// <summary>
	/// A first child that is a roster query updates buddies. For a set with an id, the reply is a
	/// result, or an error when any exception occurred while processing.
	/// </summary>
	private void handleIq()
	{
		ips61n id=ips61n.a("");
		ips61n type=ips61n.a("");
		try
		{
			id = stanzaXml.i(ips61n.a("id"));
			type = stanzaXml.i(ips61n.a("type"));
			if(stanzaXml.s() > 0)
			{
				stanzaXml.k(ips61n.a("/iq/[1]"));
				if(((stanzaXml.t().e("query"))&&(stanzaXml.m().e("jabber:iq:roster"))))
				{
					updateRoster(id,type);
				}
			}
		}
		catch(System.Exception)
		{
			if(((type.e("set"))&&(id.d() > 0)))
			{
				send(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq from='"),ar()),ips61n.a("' to='")),bn()),ips61n.a("' id='")),id),ips61n.a("' type='error'/>")));
			}
			return;
		}
		if(((type.e("set"))&&(id.d() > 0)))
		{
			send(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<iq from='"),ar()),ips61n.a("' to='")),bn()),ips61n.a("' id='")),id),ips61n.a("' type='result'/>")));
		}
	}
	/// <summary>
	/// A result replaces the whole roster with its items in order, without per-entry notices. A set
	/// updates entries one at a time and calls k() with the 1-based position. Any child that is not
	/// an item, or an item child that is not a group, throws 606.
	/// </summary>
	private void updateRoster(ips61n id,ips61n type)
	{
		ips61co buddy;
		int count=stanzaXml.s();
		if(type.e("result"))
		{
			buddies = new ips61co[count];
		}
		for(int item=1;item <= count;item++)
		{
			buddy = new ips61co();
			stanzaXml.k(ips61n.a("/iq/query/["+item+"]"));
			if(!stanzaXml.t().e("item"))
			{
				throw new ips61by(606);
			}
			buddy.abo = stanzaXml.i(ips61n.a("jid"));
			buddy.b = stanzaXml.i(ips61n.a("name"));
			buddy.e = stanzaXml.i(ips61n.a("ask"));
			ips61n subscription=stanzaXml.i(ips61n.a("subscription"));
			for(int index=0;index < abb.Length;index++)
			{
				if(subscription.e(ips61n.a(abb[index])))
				{
					buddy.c = index;
				}
			}
			for(int groupCount=stanzaXml.s(),group=1;group <= groupCount;group++)
			{
				stanzaXml.k(ips61n.a("/iq/query/["+item+"]/["+group+"]"));
				if(!stanzaXml.t().e("group"))
				{
					throw new ips61by(606);
				}
				// Group texts are appended to buddy.d with commas between them, so groups
				// "Friends" and "Work" give "Friends,Work".
				buddy.d = ips61n.a(buddy.d,ips61n.a(ips61n.a(((group > 1)?(","):(""))),stanzaXml.r()));
			}
			if(type.e("result"))
			{
				buddies[item-1] = buddy;
			}
			else if(type.e("set"))
			{
				int position=0;
				for(;position < buddies.Length;position++)
				{
					if(buddies[position].a(buddy))
					{
						break;
					}
				}
				// A non-remove item replaces the matching entry or is appended at the end. A
				// remove item is stored and reported first, so the listener sees it at its index,
				// and is then cut out of the array.
				if(buddy.c != 4)
				{
					if(position == buddies.Length)
					{
						ips61co[] grown=new ips61co[position+1];
						ips61o.a(buddies,0,grown,0,position);
						buddies = grown;
					}
					buddies[position] = buddy;
					k(position+1);
				}
				else
				{
					if(position == buddies.Length)
					{
						// A remove for an unknown entry leaves the item loop, so later items in
						// the same stanza are not processed.
						break;
					}
					buddies[position] = buddy;
					k(position+1);
					ips61co[] shrunk=new ips61co[buddies.Length-1];
					ips61o.a(buddies,0,shrunk,0,position);
					ips61o.a(buddies,position+1,shrunk,position,buddies.Length-position-1);
					buddies = shrunk;
				}
			}
		}
	}
	/// <summary>
	/// Rebuilds the current stanzaXml element as text, recursing into children before the text. An
	/// element with no content is written self-closing. The cursor is moved back to the element's
	/// own path so the caller's iteration continues from the right place.
	/// </summary>
	private ips61n serializeElement()
	{
		ips61s attributes=new ips61s();
		ips61s children=new ips61s();
		ips61n path=stanzaXml.x();
		ips61n name=stanzaXml.t();
		ips61n text=stanzaXml.r();
		ips61n ns=stanzaXml.m();
		if(ns.d() > 0)
		{
			ns = ips61n.a(ips61n.a(ips61n.a(""),ns),ips61n.a("'"));
		}
		for(int index=1;index <= stanzaXml.l();index++)
		{
			attributes.a((ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a(" "),stanzaXml.c(index)),ips61n.a("='")),stanzaXml.d(index)),ips61n.a("'")))));
		}
		for(int count=stanzaXml.s(),child=1;child <= count;child++)
		{
			stanzaXml.k(ips61n.a(string.Concat(ips61n.a(path,ips61n.a("/[")),child,"]")));
			children.a(ips61n.a(serializeElement()));
		}
		ips61n content=ips61n.a(children.b(),text);
		ips61n openTag=ips61n.a(ips61n.a(ips61n.a(ips61n.a(ips61n.a("<"),name),ns),attributes.b()),((content.d() > 0)?(ips61n.a(">")):(ips61n.a("/>"))));
		ips61n closeTag=((content.d() > 0)?(ips61n.a(ips61n.a(ips61n.a("</"),name),ips61n.a(">"))):(ips61n.a("")));
		stanzaXml.k(path);
		ips61n element=ips61n.a(ips61n.a(openTag,content),closeTag);
		return element;
	}
	/// <summary>
	/// Concatenates streamId and password and passes the result through the two ips61bl helpers.
	/// </summary>
	private ips61n computeDigest()
	{
		ips61n digest=ips61bl.a(8,ips61bl.a(7,ips61n.a(streamId,password)));
		return digest;
	}
	/// <summary>
	/// Parse errors are reported through g(error) only while db() is null; the last flag is not
	/// used.
	/// </summary>
	public override void a(byte[] data,bool last)
	{
		try
		{
			streamParser.a(data);
		}
		catch(ips61a7 error)
		{
			if(db() == null)
			{
				((ips61bf)this).g(error);
			}
		}
	}
	/// <summary>
	/// Clears the SASL choice and records the id and version from the header attributes.
	/// streamStarted is set inside the loop, so it becomes true only for a header with at least one
	/// attribute.
	/// </summary>
	public void e(ips61n header)
	{
		e(1,header);
		saslMechanism = ips61n.a("");
		for(int index=1;index <= streamParser.l();index++)
		{
			if(streamParser.c(index).e("id"))
			{
				streamId = streamParser.d(index);
			}
			else if(streamParser.c(index).e("version"))
			{
				ips61n version=streamParser.d(index);
				if(version.c("1.0"))
				{
					streamVersion = 1;
				}
			}
			streamStarted = true;
		}
	}
	/// <summary>
	/// When the footer arrives and bl() is still true, the client disconnects. An error from ad()
	/// is kept in eg unless eg already holds one.
	/// </summary>
	public void j(ips61n footer)
	{
		e(1,footer);
		streamStarted = false;
		try
		{
			if(bl())
			{
				ad();
			}
		}
		catch(ips61a7 error)
		{
			if(eg == null)
			{
				eg = error;
			}
		}
	}
	/// <summary>
	/// A stream error in the streams namespace is thrown as 600 naming its first child. A stanza
	/// that answers the pending wait is consumed without dispatch. Other stanzas go to handlers by
	/// name, and an iq is also passed to the listener in raw form first. Any ips61a7 is handed to
	/// g(error).
	/// </summary>
	public void n(ips61n stanza)
	{
		try
		{
			lastStanza = stanza;
			e(1,stanza);
			stanzaXml.a();
			stanzaXml.j(stanza);
			stanzaXml.k(ips61n.a("/"));
			ips61n name=stanzaXml.t();
			ips61n qualifiedName=stanzaXml.v();
			ips61n ns=stanzaXml.m();
			if(name.e("stream:error") && ns.e(ips61n.a(streamsNamespace)))
			{
				stanzaXml.k(ips61n.a("/stream:error/[1]"));
				ips61n message=ips61n.a(ips61n.a(ips61n.a("Server-defined error: "),stanzaXml.t()),ips61n.a("."));
				throw new ips61by(600,message);
			}
			if(((waitingForResponse)&&(isResponse())))
			{
				waitingForResponse = false;
				ips61f.a(base.t);
			}
			else if(name.e("presence"))
			{
				handlePresence();
			}
			else if(name.e("message"))
			{
				handleMessage();
			}
			else if(name.e("iq"))
			{
				i(stanza);
				handleIq();
			}
			else if(qualifiedName.e("stream:stream"))
			{
				throw new ips61by(606);
			}
		}
		catch(ips61a7 error)
		{
			((ips61bf)this).g(error);
		}
	}
	/// <summary>
	/// This and the following event methods do nothing without a listener and discard listener
	/// exceptions, so a failing handler cannot interrupt stream parsing.
	/// </summary>
	public void k(int index)
	{
		if(listener != null)
		{
			try
			{
				listener.a(index);
			}
			catch(System.Exception)
			{
			}
		}
	}
	public override void a(ips61n host,int port,ips61n description,ips61n extra)
	{
		if(listener != null)
		{
			try
			{
				listener.a(host,port,description);
			}
			catch(System.Exception)
			{
			}
		}
	}
	public override void c(int code,ips61n description)
	{
		if(listener != null)
		{
			try
			{
				listener.a(code,description);
			}
			catch(System.Exception)
			{
			}
		}
	}
	/// <summary>
	/// Clears both stream flags after notifying the listener, so a later ad() skips the close
	/// exchange.
	/// </summary>
	public override void b(int code,ips61n description)
	{
		if(listener != null)
		{
			try
			{
				listener.b(code,description);
			}
			catch(System.Exception)
			{
			}
		}
		streamOpen = streamStarted = false;
	}
	/// <summary>
	/// The sender is split with ips61ax and its three parts are passed to the listener separately.
	/// </summary>
	public void a(ips61n from,ips61n body,ips61n html)
	{
		if(listener != null)
		{
			try
			{
				ips61ax jid=new ips61ax(from);
				listener.a(jid.a,jid.b,jid.c,body,html);
			}
			catch(System.Exception)
			{
			}
		}
	}
	public void e(int direction,ips61n text)
	{
		if(listener != null)
		{
			try
			{
				listener.c(direction,text);
			}
			catch(System.Exception)
			{
			}
		}
	}
	public void i(ips61n iq)
	{
		if(listener != null)
		{
			try
			{
				listener.a(iq);
			}
			catch(System.Exception)
			{
			}
		}
	}
	public void y()
	{
		if(listener != null)
		{
			try
			{
				listener.a();
			}
			catch(System.Exception)
			{
			}
		}
	}
	public void a(ips61n from,int code,ips61n description)
	{
		if(listener != null)
		{
			try
			{
				ips61ax jid=new ips61ax(from);
				listener.a(jid.a,jid.b,jid.c,code,description);
			}
			catch(System.Exception)
			{
			}
		}
	}
	public void a(ips61n from,bool[] accept)
	{
		if(listener != null)
		{
			try
			{
				ips61ax jid=new ips61ax(from);
				listener.a(jid.a,jid.b,accept);
			}
			catch(System.Exception)
			{
			}
		}
	}
	/// <summary>
	/// Tab, line feed and carriage return pass through. Other characters outside the range from
	/// space to '~' become "&amp;#", the character's int value, and ";". The five markup characters
	/// become named entities, so "a&lt;b" becomes "a&amp;lt;b".
	/// </summary>
	private ips61n escapeXml(ips61n text)
	{
		ips61s escaped=new ips61s();
		char c;
		int index;
		for(index=0;index < text.d();index++)
		{
			c = text.b(index);
			if(c < ' ' || c > '~')
			{
				if(c == '\t' || c == '\n' || c == '\r')
				{
					escaped.a(c);
				}
				else
				{
					escaped.a("&#");
					escaped.a((int)c);
					escaped.a(';');
				}
			}
			else
			{
				switch(text.b(index))
				{
				case '<':
					escaped.a("&lt;");
					continue;
				case '>':
					escaped.a("&gt;");
					continue;
				case '\'':
					escaped.a("&apos;");
					continue;
				case '"':
					escaped.a("&quot;");
					continue;
				case '&':
					escaped.a("&amp;");
					continue;
				}
				escaped.a(text.b(index));
			}
		}
		ips61n result=escaped.b();
		return result;
	}
}
}
