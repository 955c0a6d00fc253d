/*
 * Manages a QBXML connection: it parses a key/value connection string into settings, wraps each
 * request in a versioned QBXML envelope with a message-set ID, and sends it through cb to a local
 * endpoint, to a remote URL, or to QuickBooks Online using session tickets. Every send goes
 * through c, which reparses the connection string, blocks reentry with the busy flag and turns
 * replies starting with "Error:" into exceptions through MapError. Before QuickBooks Online
 * requests, b1 exchanges the preliminary tickets for a final session ticket. That ticket is
 * written back into the connection string so later reparses keep it. The three-argument a maps
 * status codes in QBXML replies to exceptions or warning events, and dw reads and writes extra
 * settings by name.
 */
using System;
using System.IO;
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	internal class ibq42ci : ibq42d5
	{
		/// <summary>
		/// Connection mode values. In br, the qbconnectionmode text "dontcare" selects yp,
		/// "singleusermode" selects yn and "multiusermode" selects yo. The constructor starts from
		/// bj, which has the same value, 3, as yp.
		/// </summary>
		protected internal const int ym = 0;
		protected internal const int yn = 1;
		protected internal const int yo = 2;
		protected internal const int yp = 3;
		protected internal const int yq = 0;
		protected internal const int yr = 1;
		protected internal const int ys = 2;
		protected internal const int yt = 3;
		protected internal const int yu = 4;
		protected internal const int yv = 5;
		protected internal const int yw = 6;
		protected internal const int l = 7;
		protected internal const int m = 8;
		public const int n = 0;
		public const int o = 1;
		public const int p = 2;
		protected internal const int q = 0;
		protected internal const int r = 1;
		protected internal const int s = 2;
		public const int t = 801;
		public const int u = 802;
		/// <summary>
		/// These match status codes handled in the three-argument a: a status of 510 becomes an
		/// exception numbered v, a status of 520 raises a warning event with code w, and a status
		/// of 530 is compared against the literal 530 rather than yx.
		/// </summary>
		public const int v = 510;
		public const int w = 520;
		public const int yx = 530;
		/// <summary>
		/// The values run upward by one from RpError00. MapError matches them individually, and any
		/// value in the RpError00 to RpError37 range that has no case of its own gets a generic
		/// message quoting the code.
		/// </summary>
		private const int RpError00 = -2147220480;
		private const int RpError01 = -2147220479;
		private const int RpError02 = -2147220478;
		private const int RpError03 = -2147220477;
		private const int RpError04 = -2147220476;
		private const int RpError05 = -2147220475;
		private const int RpError06 = -2147220474;
		private const int RpError07 = -2147220473;
		private const int RpError08 = -2147220472;
		private const int RpError09 = -2147220471;
		private const int RpError10 = -2147220470;
		private const int RpError11 = -2147220469;
		private const int RpError12 = -2147220468;
		private const int RpError13 = -2147220467;
		private const int RpError14 = -2147220466;
		private const int RpError15 = -2147220465;
		private const int RpError16 = -2147220464;
		private const int RpError17 = -2147220463;
		private const int RpError18 = -2147220462;
		private const int RpError19 = -2147220461;
		private const int RpError20 = -2147220460;
		private const int RpError21 = -2147220459;
		private const int RpError22 = -2147220458;
		private const int RpError23 = -2147220457;
		private const int RpError24 = -2147220456;
		private const int RpError25 = -2147220455;
		private const int RpError26 = -2147220454;
		private const int RpError27 = -2147220453;
		private const int RpError28 = -2147220452;
		private const int RpError29 = -2147220451;
		private const int RpError30 = -2147220450;
		private const int RpError31 = -2147220449;
		private const int RpError32 = -2147220448;
		private const int RpError33 = -2147220447;
		private const int RpError34 = -2147220446;
		private const int RpError35 = -2147220445;
		private const int RpError36 = -2147220444;
		private const int RpError37 = -2147220443;
		private const int RpError38 = -2147220442;
		private const int RpError39 = -2147220441;
		private const int RpError40 = -2147220440;
		private const int RpError41 = -2147220439;
		private const int RpError42 = -2147220438;
		private const int RpError43 = -2147220437;
		private const int RpError44 = -2147220436;
		public const int bh = 1;
		public const int bi = 2;
		public const int bj = 3;
		/// <summary>
		/// The event handler object.
		/// </summary>
		public ibq42da bo;
		/// <summary>
		/// GetQbXmlHeader picks one of these fixed headers for versions 1.0, 1.1, 2.0 and CA2.0.
		/// Every other version gets a header built from the version text.
		/// </summary>
		private static ibq42d qbXml10Header =
			ibq42d.a("<?xml version=\"1.0\" ?>\n<!DOCTYPE QBXML PUBLIC \"-//INTUIT//DTD QBXML QBD 1.0//EN\" >\n<QBXML>");
		private static ibq42d qbXml11Header =
			ibq42d.a("<?xml version=\"1.0\" ?>\n<!DOCTYPE QBXML PUBLIC \"-//INTUIT//DTD QBXML QBD 1.1//EN\" >\n<QBXML>");
		private static ibq42d qbXml20Header =
			ibq42d.a("<?xml version=\"1.0\" ?>\n<?qbxml version=\"2.0\"?>\n<QBXML>");
		private static ibq42d qbXmlCa20Header =
			ibq42d.a("<?xml version=\"1.0\" ?>\n<?qbxml version=\"CA2.0\"?>\n<QBXML>");
		/// <summary>
		/// Closes both the QBXMLMsgsRq element opened by GetMessagesRequestHeader and the outer
		/// QBXML element, so it belongs only after a message request header.
		/// </summary>
		private static ibq42d qbXmlFooter = ibq42d.a("</QBXMLMsgsRq></QBXML>");
		public static ibq42d bn = ibq42d.a("1.0.2");
		/// <summary>
		/// The QBXML version sent in headers and passed to cb. It is changed by cu, and
		/// GetQbXmlHeader raises it to 2.0 when QuickBooks Online tickets are configured and it is
		/// lower.
		/// </summary>
		public ibq42d zn = ibq42d.a("3.0");
		/// <summary>
		/// Read and written only through the UseNewRateUpdatePriority setting in dw.
		/// </summary>
		public bool zo = true;
		private ibq42d applicationName;
		private ibq42d applicationId;
		private ibq42d companyFile;
		private int connectionMode;
		/// <summary>
		/// The current message-set ID. An empty value stops GetMessagesRequestHeader from emitting
		/// newMessageSetID, and it also stops b3 from generating a new one, so clearing it through
		/// av lasts until av sets another value.
		/// </summary>
		protected ibq42d zt;
		/// <summary>
		/// Static, so the counter is shared by all instances and keeps IDs from different
		/// connections distinct even when their hash codes and tick values collide.
		/// </summary>
		private static int messageSetCounter = 0;
		public ibq42d zu;
		private ibq42d userName;
		private ibq42d password;
		/// <summary>
		/// The transport that actually carries requests. Every overload of cb.a used in c receives
		/// this object, so the transport can report back through it.
		/// </summary>
		public ibq42fz cb;
		/// <summary>
		/// Cleared whenever the connection string changes, which makes bx and bs parse it again
		/// before relying on the ticket fields.
		/// </summary>
		private bool connectionStringParsed = false;
		/// <summary>
		/// Set for the duration of c and cleared in its finally block. A nested or concurrent call
		/// sees it set and gets error 732 instead of overlapping.
		/// </summary>
		private bool busy = false;
		/// <summary>
		/// Filled from the delayafterclose key and passed to cb on local and remote sends. A
		/// missing or non-numeric value gives 0.
		/// </summary>
		internal int b7 = 0;
		/// <summary>
		/// Passed to cb.a before every local or remote send and before the verification call in b1.
		/// Set through the AuthFlags setting.
		/// </summary>
		private int authFlags = 0;
		private ibq42d connectionString = ibq42d.a("");
		/// <summary>
		/// Raw server certificate bytes, passed to cb for remote sends. They are set from the
		/// sslacceptservercert setting or loaded from a file by au, and are null after a failed
		/// load.
		/// </summary>
		protected internal byte[] cc = null;
		/// <summary>
		/// The QuickBooks Online post address used for ticket-based sends. It can be replaced
		/// through the qboeposturl setting or ap.
		/// </summary>
		protected internal ibq42d cd =
			ibq42d.a("https://apps.quickbooks.com/j/AppGateway");
		/// <summary>
		/// The base of the final-ticket login request. ObtainFinalSessionTicketViaLogin appends the
		/// query to it unless cf is set.
		/// </summary>
		protected internal ibq42d ce =
			ibq42d.a("https://login.quickbooks.com/j/qbn/sdkapp/connauth");
		/// <summary>
		/// When not empty, it replaces the whole login request built from ce, query included.
		/// </summary>
		protected internal ibq42d cf = ibq42d.a("");
		/// <summary>
		/// The preliminary QuickBooks Online session ticket from the qboesessionticket key. Its
		/// presence decides which exchange b1 uses.
		/// </summary>
		protected internal ibq42d cg = ibq42d.a("");
		/// <summary>
		/// The final session ticket. When it is set, bs puts a SignonTicketRq ahead of the
		/// messages. It is re-read from the qboefinalsessionticket key on every parse.
		/// </summary>
		protected internal ibq42d ch = ibq42d.a("");
		private ibq42d qboeLogin = ibq42d.a("");
		private ibq42d qboeConnectionTicket = ibq42d.a("");
		private bool ignoreQboeWarnings = false;
		private bool debugTrace = false;
		private bool enforceMaxLength = true;
		/// <summary>
		/// Firewall and proxy values filled by br from the firewall* and proxy* keys. Integer
		/// fields become 0 when their key is missing or not a number.
		/// </summary>
		public ibq42d cn = ibq42d.a("");
		public ibq42d co = ibq42d.a("");
		public int cp = 0;
		public int cq = 0;
		public ibq42d cr = ibq42d.a("");
		public ibq42d cs = ibq42d.a("");
		public ibq42d ct = ibq42d.a("");
		public int zz = 0;
		public int cv = 0;
		public ibq42d cw = ibq42d.a("");
		public ibq42d cx = ibq42d.a("");

		/// <summary>
		/// Creates the connection for the given owner.
		/// </summary>
		/// <param name="owner">The owner object.</param>
		public ibq42ci(object owner) : base(owner)
		{
			// Defaults used until the connection string is parsed. br restores the same
			// application name whenever the string gives none.
			this.applicationName = ibq42d.a("Unnamed Application");
			this.applicationId = ibq42d.a("");
			this.companyFile = ibq42d.a("");
			this.zu = ibq42d.a("");
			this.userName = ibq42d.a("");
			this.password = ibq42d.a("");
			// Gives the first request a message-set ID even before any b3 call.
			zt = GenerateMessageSetId();
			connectionMode = bj;
			cb = new ibq42fz(owner);
		}

		/// <summary>
		/// Forwards a warning-style event to bo. It is dropped when no handler is attached, and the
		/// three-argument a relies on this to report ignorable status codes without throwing.
		/// </summary>
		public void x(int code, ibq42d message)
		{
			if (bo != null)
			{
				bo.a(code, message);
			}
		}

		/// <summary>
		/// Forwards a second kind of coded event to bo, and does nothing when bo is null.
		/// </summary>
		public void y(int code, ibq42d message)
		{
			if (bo != null)
			{
				bo.b(code, message);
			}
		}

		/// <summary>
		/// Forwards a text-only event to bo, and does nothing when bo is null.
		/// </summary>
		public void @as(ibq42d message)
		{
			if (bo != null)
			{
				bo.a(message);
			}
		}

		/// <summary>
		/// Returns the local date in yyyy-MM-dd form for ClientDateTime elements. Any formatting
		/// failure becomes error 999.
		/// </summary>
		private ibq42d GetClientDate()
		{
			try
			{
				System.DateTime now = System.DateTime.Now;
				return ibq42d.a(now.ToString("yyyy-MM-dd"));
			}
			catch (Exception)
			{
				throw new ibq42cx(999, ibq42d.a("Unable to create date string."));
			}
		}

		/// <summary>
		/// Builds the XML declaration and opening QBXML element for the current version. For
		/// example, a version of "5.0" produces a qbxml processing instruction carrying "5.0".
		/// </summary>
		private ibq42d GetQbXmlHeader()
		{
			// QuickBooks Online requests need at least version 2.0, so a lower version is raised
			// here. The change is stored in zn, which means later version checks also see 2.0.
			if (bx() && !ar(ibq42d.a("2.0")))
			{
				zn = ibq42d.a("2.0");
			}

			ibq42d qbxmldec;

			if (zn.c("1.0"))
			{
				qbxmldec = qbXml10Header;
			}
			else if (zn.c("1.1"))
			{
				qbxmldec = qbXml11Header;
			}
			else if (zn.c("2.0"))
			{
				qbxmldec = qbXml20Header;
			}
			else if (zn.c("CA2.0"))
			{
				qbxmldec = qbXmlCa20Header;
			}
			else
			{
				qbxmldec =
					ibq42d.a(ibq42d.a(
							ibq42d.a("<?xml version=\"1.0\" ?>\n<?qbxml version=\"")
							, zn), ibq42d.a("\"?>\n<QBXML>"));
			}

			return qbxmldec;
		}

		/// <summary>
		/// Checks the QBXML version.
		/// </summary>
		/// <param name="requiredVersion">A string representing the minimum required version (eg. "2.0")</param>
		/// <returns>True if the QBXML version is greater than or equal to requiredVersion.</returns>
		public bool ar(ibq42d requiredVersion)
		{
			// Compares the current version zn against requiredVersion using the fixed version
			// table in d.
			bool res = d(zn, requiredVersion);

			return res;
		}

		/// <summary>
		/// </summary>
		/// <returns>True if QuickBooks Online tickets are configured.</returns>
		public bool bx()
		{
			// Parses the connection string first if needed, because the ticket fields are only
			// filled by br. A parse failure is reported as "no tickets" instead of being thrown.
			if (!connectionStringParsed)
			{
				try
				{
					e(false);
				}
				catch (Exception)
				{
					return false;
				}
			}

			// Any one of the preliminary ticket, the connection ticket or the final ticket is
			// enough to select the QuickBooks Online path.
			return !cg.c("") || !qboeConnectionTicket.c("") || !ch.c("");
		}

		/// <summary>
		/// </summary>
		/// <param name="version">The version to check against</param>
		/// <returns>True if the QBXML version is less than or equal to version</returns>
		public bool ay(ibq42d version)
		{
			bool res;
			int first;
			int second;
			int currentMajor;
			int currentMinor;

			// An empty version means no upper limit, so the check passes.
			if (version.b() == 0)
			{
				res = true;
			}
			else
			{
				ibq42d temp = zn;
				// The CA, OZ, AU and UK markers are removed from both sides before comparing, so
				// "CA3.0" is compared as "3.0".
				if (temp.g("CA") || temp.g("OZ") || temp.g("AU") 
					|| temp.g("UK"))
				{
					temp = ibq42d.a(temp.a(2));
				}

				if (version.g("CA") || version.g("OZ") || version.g("AU") || version.g("UK"))
				{
					version = ibq42d.a(version.a(2));
				}

				// Each version is split at its dot into a major and a minor number. Text without a
				// dot or with non-numeric parts makes the check pass instead of failing.
				try
				{
					int a_temppos = temp.f(".");
					currentMajor = int.Parse(temp.a(0, a_temppos));
					currentMinor = int.Parse(temp.a(a_temppos + 1));

					a_temppos = version.f(".");
					first = int.Parse(version.a(0, a_temppos));
					second = int.Parse(version.a(a_temppos + 1));
				}
				catch (Exception)
				{
					return true;
				}
				// Worked example: with zn "3.0" and version "2.1", the current major 3 is greater
				// than 2, so the result is false. With version "3.0" the majors and minors are
				// equal, so the result is true.
				if (currentMajor > first)
				{
					res = false;
				}
				else if (currentMajor == first && currentMinor > second)
				{
					res = false;
				}
				else
				{
					res = true;
				}
			}

			return res;
		}

		/// <summary>
		/// Checks the version.
		/// </summary>
		/// <param name="current">The connection's current version.</param>
		/// <param name="required">The minimum version current must be.</param>
		/// <returns>true if the above is satisfied.</returns>
		public static bool d(ibq42d current, ibq42d required)
		{
			bool res;
			// An empty requirement is always met.
			if (required.c(""))
			{
				res = true;
			}
			else
			{
				// A requirement with a regional marker is met only by a current version that also
				// has one. For example, current "3.0" with required "CA2.0" returns false, while
				// current "CA3.0" with required "CA2.0" compares "3.0" against "2.0".
				if (required.g("CA") || required.g("OZ") || required.g("AU") || required.g("UK"))
				{
					if (current.g("CA") || current.g("OZ") || current.g("AU") 
						|| current.g("UK"))
					{
						current = ibq42d.a(current.a(2));
						required = ibq42d.a(required.a(2));
					}
					else
					{
						return false;
					}
				}

				// A regional current version can still satisfy a plain requirement, so only its
				// marker is removed here.
				if (current.g("CA") || current.g("OZ") || current.g("AU") || current.g("UK"))
				{
					current = ibq42d.a(current.a(2));
				}
				// Only the listed required versions are known. Each branch rejects current
				// versions below the requirement by their leading text, and any other required
				// version returns false. For example, current "3.0" with required "2.1" passes,
				// because "3.0" starts with neither "1." nor "2.0".
				if (required.c("1.1"))
				{
					res = !current.c("1.0");
				}
				else if (required.c("2.0"))
				{
					res = !(current.c("1.0") || current.c("1.1"));
				}
				else if (required.c("2.1"))
				{
					res = (!current.g("1.")) && (!current.g("2.0"));
				}
				else if (required.c("3.0"))
				{
					res = (!current.g("1.")) && (!current.g("2."));
				}
				else if (required.c("4.0"))
				{
					res = (
						(!current.g("1.")) && (!current.g("2.")) 
						&& (!current.g("3.")));
				}
				else if (required.c("4.1"))
				{
					res = (
						(!current.g("1.")) && (!current.g("2.")) 
						&& (!current.g("3.")) && (!current.g("4.0")));
				}
				else if (required.c("5.0"))
				{
					res = (
						(!current.g("1.")) && (!current.g("2.")) 
						&& (!current.g("3.")) && (!current.g("4.")));
				}
				else if (required.c("6.0"))
				{
					res = (
						(!current.g("1.")) && (!current.g("2.")) 
						&& (!current.g("3.")) && (!current.g("4.")) 
						&& (!current.g("5.")));
				}
				else
				{
					res = false;
				}
			}

			return res;
		}

		/// <summary>
		/// Builds the opening part of a request, in this order: header, then a sign-on ticket block
		/// when a final session ticket is held, then the QBXMLMsgsRq opening with the message-set
		/// ID. The caller adds the body and then by().
		/// </summary>
		protected internal ibq42d bs()
		{
			ibq42d res = GetQbXmlHeader();
			
			// Parses after the header has been built, because the header itself may already have
			// triggered parsing through bx, and ch must be current before it is tested.
			if (!connectionStringParsed)
			{
				e(false);
			}
			
			if (!ch.c(""))
			{
				res = ibq42d.a(res, BuildSignonTicketRequest());
			}
			
			res = ibq42d.a(res, GetMessagesRequestHeader());			

			return res;
		}

		/// <summary>
		/// Returns the closing text matching bs.
		/// </summary>
		protected internal ibq42d by()
		{
			ibq42d res = qbXmlFooter;

			return res;
		}

		/// <summary>
		/// Toggles debug tracing.
		/// </summary>
		/// <param name="enabled">True to turn tracing on.</param>
		public void f(bool enabled)
		{
			debugTrace = enabled;
		}

		/// <summary>
		/// Toggles maxlength enforcement.
		/// </summary>
		/// <param name="enabled">If set to true, input length will be
		/// restricted in the same manner as QuickBooks.
		/// Otherwise, input length may vary
		/// depending on the connection type.</param>
		public void g(bool enabled)
		{
			enforceMaxLength = enabled;
		}

		/// <summary>
		/// </summary>
		/// <returns>True if debug tracing is on.</returns>
		public bool bu()
		{
			return debugTrace;
		}

		/// <summary>
		/// </summary>
		/// <returns>True if maxlength enforcement is on.</returns>
		public bool b0()
		{
			return enforceMaxLength;
		}

		public void az(ibq42d value)
		{
		}

		/// <summary>
		/// Loads the accepted server certificate from a file.
		/// </summary>
		/// <param name="fileName">The certificate file.</param>
		protected internal void au(ibq42d fileName)
		{
			try
			{
				j2cs.ibq42t certFile = new j2cs.ibq42t(ibq42d.a(fileName));
				cc = new byte[(int) (certFile.az())];
				certFile.ay(cc, 0, cc.Length);
				certFile.c();
			}
			catch (IOException)
			{
				cc = null;
				throw new ibq42cx(181, 
					ibq42d.a("Could not open certificate file."));
			}
		}

		/// <summary>
		/// Set the connection properties using a simple string format.
		/// </summary>
		public void br()
		{
			// Splits the connection string into parallel lists of keys and values, then copies the
			// recognised keys into fields. The lookup names are lowercase, for example
			// "applicationname" and "timeout".
			ibq42gp items = new ibq42gp();
			ibq42gp values = new ibq42gp();

			try
			{
				byte[] buf = ibq42bt.c(connectionString);
				// True while the scan is inside a quoted value, which is why an '=' inside quotes
				// is not treated as a key separator.
				bool q = false;

				for (int i = 0, j = 0; i < buf.Length; i++)
				{

					switch ((char) buf[i])
					{
						case '=':
							if (q)
							{
								break;
							}

							// The key is the text between the end of the previous value, or the
							// string start, and this '='. It is normalised before being stored so
							// that lookups by the lowercase names work.
							items.b(ibq42d.a(new ibq42d(buf, j, i - j).a().c()));

							// Worked example: for user="bob" timeout="30", the keys found are user
							// and timeout, and the values are bob and 30, each taken from just
							// after its opening quote up to its closing quote.
							j = i + 1;
							q = false;
							break;
						case '\"':
							// A quote ends a value only at the end of the string or before a space, the same
							// rule the setter applies; any other quote is part of the value.
							if (q && i < buf.Length - 1 && (char) buf[i + 1] != ' ')
							{
								break;
							}

							if (q)
							{
								values.b(new ibq42d(buf, j, i - j));
							}

							j = i + 1;
							q = !q;
							break;
					}
				}

				// A key without a quoted value, or a stray quote, leaves the lists with different
				// lengths. That case is thrown as its own exception type, and the catch below
				// passes it on unchanged.
				if (items.c() != values.c())
				{
					throw new ibq42ez();
				}

				applicationName = GetValue(items, values, ibq42d.a("applicationname"));
				if (applicationName.c(""))
				{
					applicationName = ibq42d.a("Unnamed Application");
				}

				applicationId = GetValue(items, values, ibq42d.a("applicationid"));
				companyFile = GetValue(items, values, ibq42d.a("companyfile"));
				zu = GetValue(items, values, ibq42d.a("url"));
				userName = GetValue(items, values, ibq42d.a("user"));
				password = GetValue(items, values, ibq42d.a("password"));
				// ky is declared outside this class, and like every integer key it becomes 0 when
				// missing or not a number.
				ky = GetIntValue(items, values, ibq42d.a("timeout"));
				b7 = GetIntValue(items, values, ibq42d.a("delayafterclose"));

				// The ticket fields are re-read on every parse, so a ticket kept only in a field
				// would be lost. That is why obtained tickets are also written into the string
				// with SetConnectionStringValue.
				cg = GetValue(items, values, ibq42d.a("qboesessionticket"));
				ch = GetValue(items, values, ibq42d.a("qboefinalsessionticket"));
				qboeConnectionTicket = GetValue(items, values, ibq42d.a("qboeconnectionticket"));
				qboeLogin = GetValue(items, values, ibq42d.a("qboelogin"));

				cn = GetValue(items, values, ibq42d.a("firewallhost"));
				co = GetValue(items, values, ibq42d.a("firewallpassword"));
				cp = GetIntValue(items, values, ibq42d.a("firewallport"));
				cq = GetIntValue(items, values, ibq42d.a("firewalltype"));
				cr = GetValue(items, values, ibq42d.a("firewalluser"));

				cs = GetValue(items, values, ibq42d.a("proxyauthorization"));
				ct = GetValue(items, values, ibq42d.a("proxypassword"));
				zz = GetIntValue(items, values, ibq42d.a("proxyport"));
				cv = GetIntValue(items, values, ibq42d.a("proxyssl"));
				cw = GetValue(items, values, ibq42d.a("proxyserver"));
				cx = GetValue(items, values, ibq42d.a("proxyuser"));

				ibq42d qbconnectionmode = GetValue(items, values, ibq42d.a("qbconnectionmode"));
				ibq42d connectionmode = ibq42d.a(GetValue(items, values, ibq42d.a("qbconnectionmode")).c());

				if (!qbconnectionmode.c(""))
				{
					cu(qbconnectionmode);
				}
				if (connectionmode.c("dontcare"))
				{
					ar(yp);
				}
				else if (connectionmode.c("singleusermode"))
				{
					ar(yn);
				}
				else if (connectionmode.c("multiusermode"))
				{
					ar(yo);
				}

				connectionStringParsed = true;
			}
			catch (Exception exc)
			{
				// Any other failure resets the identity fields to their defaults and is reported
				// as error 110. connectionStringParsed stays false, so the next use parses again.
				if (exc is ibq42ez)
				{
					throw (ibq42ez) exc;
				}

				applicationName = ibq42d.a("Unnamed Application");
				applicationId = ibq42d.a("");
				companyFile = ibq42d.a("");
				zu = ibq42d.a("");
				b7 = 0;

				throw new ibq42cx(110, 
					ibq42d.a("Invalid value for QBConnectionString."));
			}

		}

		/// <summary>
		/// Looks up a key in the parallel lists. A missing key gives an empty string, so callers
		/// cannot tell an absent key from an empty value.
		/// </summary>
		private ibq42d GetValue(ibq42gp keys, ibq42gp values, ibq42d key)
		{
			int i = keys.a(key);
			ibq42d res;
			if (i == -1)
			{
				res = ibq42d.a("");
			}
			else
			{
				res = ibq42d.a(ibq42d.a(values.d(i)));
			}

			return res;
		}

		/// <summary>
		/// A missing key gives an empty string, and that fails to parse, so both missing and
		/// non-numeric values return 0.
		/// </summary>
		private int GetIntValue(ibq42gp keys, ibq42gp values, ibq42d key)
		{
			try
			{
				return int.Parse(ibq42d.a(GetValue(keys, values, key)));
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Parses the connection string into the connection properties.
		/// </summary>
		/// <param name="reset">Not used.</param>
		public void e(bool reset)
		{
			br();
		}

		private void RemoveConnectionTicket()
		{
			// Removes the QBConnectionTicket entry from the string. b2 calls this after closing a
			// local connection, which allows aw to accept a new string afterwards.
			RemoveConnectionStringValue(ibq42d.a("QBConnectionTicket"));
		}

		/// <summary>
		/// Replaces any earlier entry for the key, then appends key="value" with a leading space. A
		/// value containing a double quote followed by a space would therefore split differently
		/// when br parses it.
		/// </summary>
		private void SetConnectionStringValue(ibq42d key, ibq42d value)
		{
			RemoveConnectionStringValue(key);

			connectionString = ibq42d.a(connectionString, ibq42d.a(ibq42d.a(ibq42d.a(
					ibq42d.a(ibq42d.a(" "), key), ibq42d.a("=\"")), value), ibq42d.a("\"")));
		}

		private void RemoveConnectionStringValue(ibq42d key)
		{
			// Marks the string as changed even when the key is absent, which forces the next use
			// to parse again.
			connectionStringParsed = false;
			int i = connectionString.f(ibq42d.a(key));
			ibq42d result;
			if (i != -1)
			{
				try
				{
					// The entry is removed from the start of the key up to the first matching
					// closing quote after it. The single-quote search is tried before the
					// double-quote one. Failures while cutting are swallowed and leave the string
					// as it was.
					int startquote = connectionString.b("'", i);
					int startdoublequote = connectionString.b("\"", i);
					if (startquote != -1)
					{
						int endquote = connectionString.b("'", startquote + 1);
						result = ibq42d.a(connectionString.a(0, i));
						if (endquote < connectionString.b())
						{
							result = ibq42d.a(result, ibq42d.a(connectionString.a(endquote + 1)));
						}

						connectionString = result;
					}
					else if (startdoublequote != -1)
					{
						int enddoublequote = connectionString.b("\"", startdoublequote + 1);
						result = ibq42d.a(connectionString.a(0, i));
						if (enddoublequote < connectionString.b())
						{
							result = ibq42d.a(result, ibq42d.a(connectionString.a(enddoublequote + 1)));
						}

						connectionString = result;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Clears all properties and sets them to the ones passed in value.
		/// </summary>
		/// <param name="value">String that contains the new connection
		/// properties.
		/// </param>
		public void aw(ibq42d value)
		{
			// Setting the connection string always forces a later reparse.
			connectionStringParsed = false;

			// Re-assigning the same text skips the ticket checks. A new string containing
			// QBConnectionTicket is rejected with error 871. While the current string holds a
			// ticket, the call closes the connection through b2 and returns without storing the
			// new value.
			if (!value.c(ibq42d.a(connectionString)))
			{
				if (value.f("QBConnectionTicket") != -1)
				{
					throw new ibq42cx(871, 
						ibq42d.a("You may not set QBConnectionTicket. This value is readonly."));
				}

				if (connectionString.f("QBConnectionTicket") != -1)
				{
					b2();
					return;
				}
			}

			// The special value "interrupt" is not stored: it tells cb to interrupt and moves to a
			// fresh message-set ID for the next request.
			if (value.c("interrupt"))
			{
				cb.i();
				b3();
			}
			else
			{
				j2cs.ibq42m buffer = new j2cs.ibq42m();
				// 0 means outside quotes, 1 inside single quotes and 2 inside double quotes.
				// Single-quoted values are rewritten with double quotes, so br only has to handle
				// one quote character.
				int quotemode = 0;

				for (int i = 0; i < value.b(); i++)
				{
					char cur = value.b(i);

					switch (cur)
					{
						case '\'':
							switch (quotemode)
							{
								case 0:
									buffer.a('"');
									quotemode = 1;
									break;
								case 1:
									// A closing quote is only accepted at the end of the string or
									// before a space. For example, a='x'y' raises error 110, while
									// a='say "hi"' becomes a="say "hi"", keeping the inner quotes
									// as value text.
									if (i == value.b() - 1 || value.b(i + 1) == ' ')
									{
										buffer.a('"');
										quotemode = 0;
									}
									else
									{
										throw new ibq42cx(110, 
											ibq42d.a("Invalid value for QBConnectionString (single quotes are not allowed inside single-quoted values - use double quotes instead)."));
									}

									break;
								default:
									// Characters inside a value quoted with the other kind of
									// quote are copied as they are.
									buffer.a(value.b(i));
									break;
							}

							break;
						case '\"':
							switch (quotemode)
							{
								case 0:
									buffer.a('"');
									quotemode = 2;
									break;
								case 2:
									if (i == value.b() - 1 || value.b(i + 1) == ' ')
									{
										buffer.a('"');
										quotemode = 0;
									}
									else
									{
										throw new ibq42cx(110, 
											ibq42d.a("Invalid value for QBConnectionString (double quotes are not allowed inside double-quoted values - use single quotes instead)."));
									}

									break;
								default:
									buffer.a(value.b(i));
									break;
							}

							break;
						default:
							buffer.a(value.b(i));
							break;
					}
				}

				connectionString = buffer.b();
			}
		}

		/// <summary>
		/// Returns the stored string, with single quotes already rewritten to double quotes by aw
		/// and with any entries added by SetConnectionStringValue.
		/// </summary>
		public ibq42d bw()
		{
			ibq42d result = connectionString;
			return result;
		}

		public ibq42d bz()
		{
			ibq42d result = zn;
			return result;
		}

		/// <summary>
		/// Sets the QBXML version.
		/// </summary>
		/// <param name="version">The new QBXML version.</param>
		public virtual void cu(ibq42d version)
		{
			zn = version;
		}

		/// <summary>
		/// An empty ID disables newMessageSetID in GetMessagesRequestHeader and stops b3 from
		/// generating new IDs.
		/// </summary>
		public void av(ibq42d messageSetId)
		{
			zt = messageSetId;
		}

		/// <summary>
		/// </summary>
		/// <returns>The unique identifier for the request being processed.</returns>
		public ibq42d bt()
		{
			ibq42d result = zt;
			return result;
		}

		/// <summary>
		/// </summary>
		/// <returns>The current connection mode</returns>
		public int b5()
		{
			int result = connectionMode;
			return result;
		}

		public void ar(int mode)
		{
			connectionMode = mode;
		}

		/// <summary>
		/// Returns the highest version supported by the DB.
		/// </summary>
		/// <returns>The highest version supported by the DB</returns>
		internal ibq42d b4()
		{
			ibq42d result = c(ibq42d.a("x"), 103);
			return result;
		}

		/// <summary>
		/// Queries the version information.
		/// </summary>
		/// <returns>The DB version</returns>
		public ibq42d bv()
		{
			// The same dummy request with operation 1. Errors of type ibq42ez give an empty string
			// instead of being thrown.
			ibq42d res = ibq42d.a("");
			try
			{
				res = c(ibq42d.a("x"), 1);
			}
			catch (ibq42ez)
			{
				res = ibq42d.a("");
			}

			return res;
		}

		/// <summary>
		/// Sends a complete request and then moves to a new message-set ID, so the next request is
		/// not treated as a repeat of this one.
		/// </summary>
		protected internal ibq42d ax(ibq42d request)
		{
			ibq42d result = c(request, 0);
			b3();
			return result;
		}

		/// <summary>
		/// Validation of the response and mapping of errors.
		/// </summary>
		/// <param name="response">A string returned from the connector</param>
		/// <param name="operation">The operation that was performed.</param>
		private void CheckResponse(ibq42d response, int operation)
		{
			// Replies shorter than six characters, including empty ones, are passed through
			// unchecked.
			if (response.c("") || response.b() < 6)
			{
				return;
			}

			// The numeric code is read from position 7, just after "Error: ". For example, "Error:
			// -1" gives -1, which MapError turns into error 699. Text that does not parse becomes
			// error 777.
			if (response.a(0, 6).Equals("Error:"))
			{
				int i;
				try
				{
					i = int.Parse(response.a(7));
				}
				catch (Exception)
				{
					throw new ibq42cx(777, ibq42d.a("parsing error"));
				}

				ibq42ez
					ex = MapError(i, response);
				throw ex;
			}
		}

		/// <summary>
		/// Verify the connection.
		/// </summary>
		public void b1()
		{
			// With QuickBooks Online tickets, verification means getting a final session ticket:
			// the desktop sign-on exchange when there is no preliminary session ticket, otherwise
			// the login exchange. Without tickets, it sends a dummy request with operation 101
			// through c.
			if (bx())
			{
				if (cg.c(""))
				{
					ObtainFinalSessionTicketViaSignon();
				}
				else
				{
					ObtainFinalSessionTicketViaLogin();
				}

				if (bz().f("CA") != -1 && bz().f("UK") != -1 && bz().f("OZ") != -1
					 && !ar(ibq42d.a("3.0")))
				{
					cu(ibq42d.a("3.0"));
				}
			}
			else
			{
				cb.a(authFlags);
				c(ibq42d.a("."), 101);
			}
		}

		/// <summary>
		/// If there isn't a current connection ticket then obtain one.
		/// </summary>
		/// <summary>Closes a connection left open (the controls' Dispose).</summary>
		public void Dispose()
		{
			// Errors while closing are swallowed so that disposing never throws ibq42ez.
			try
			{
				b2();
			}
			catch (ibq42ez)
			{
			}
		}

		/// <summary>
		/// QuickBooks Online connections have nothing to close. Otherwise a close request with
		/// operation 102 is sent, and for a local connection (empty url) the connection ticket
		/// entry is removed from the string.
		/// </summary>
		public void b2()
		{
			if (bx())
			{
				return;
			}

			c(ibq42d.a("."), 102);
			if (zu.c(""))
			{
				RemoveConnectionTicket();
			}
		}

		/// <summary>
		/// The single send path. It re-parses settings, then picks the QuickBooks Online post
		/// address when tickets are configured, the local call when url is empty, or the remote
		/// call with url, credentials, timeout and certificate bytes. The reply is then checked for
		/// an "Error:" prefix.
		/// </summary>
		protected internal ibq42d c(ibq42d request, int operation)
		{
			ibq42d res = ibq42d.a("");
			if (busy)
			{
				throw new ibq42cx(732, 
					ibq42d.a("Busy interacting with QuickBooks."));
			}

			try
			{
				busy = true;
				e(false);
			        
				if (bx())
				{
					res = cb.a(request, cd, this);
				}
				else if (zu.c(""))
				{
					cb.a(authFlags);
					res = cb.a(request, operation, applicationId, applicationName,
						companyFile, connectionMode, b7, zn, this);
				}
				else
				{
					cb.a(authFlags);
					res = cb.a(request, operation, zu, userName, password, ky, applicationId, applicationName, companyFile, connectionMode,
						b7, zn, cc, this);
				}
			    
				CheckResponse(res, operation);
			}
			finally
			{
				busy = false;
			}

			return res;
		}

		/// <summary>
		/// Builds the QuickBooks Online sign-on ticket request.
		/// </summary>
		/// <returns>The sign-on request.</returns>
		private ibq42d BuildSignonTicketRequest()
		{
			// Needs both a final session ticket and an application ID. Each missing value raises
			// error 201 before any XML is built.
			if (ch.c(""))
			{
				throw new ibq42cx(201, 
					ibq42d.a("You have not connected to QuickBooks Online."));
			}

			if (applicationId.c(""))
			{
				throw new ibq42cx(201, 
					ibq42d.a("Application ID not specified."));
			}

			ibq42d result = ibq42d.a("");
			// The elements are written in a fixed order: ClientDateTime, SessionTicket, Language,
			// AppID, AppVer. Values are inserted without XML escaping.
			result = ibq42d.a(result, ibq42d.a("<SignonMsgsRq><SignonTicketRq>"));
			result = ibq42d.a(result,
				ibq42d.a(ibq42d.a(
						ibq42d.a("<ClientDateTime>"), GetClientDate()), ibq42d.a("</ClientDateTime>")));
			result = ibq42d.a(result, ibq42d.a(
					ibq42d.a(
					ibq42d.a("<SessionTicket>"), ch), ibq42d.a("</SessionTicket>")));
			result = ibq42d.a(result, ibq42d.a("<Language>English</Language>"));
			result = ibq42d.a(result, ibq42d.a(ibq42d.a(ibq42d.a("<AppID>"), applicationId), ibq42d.a("</AppID>")));
			result = ibq42d.a(result, ibq42d.a("<AppVer>1.0</AppVer>"));
			result = ibq42d.a(result, ibq42d.a("</SignonTicketRq></SignonMsgsRq>"));

			return result;
		}

		private ibq42d BuildSignonDesktopRequest()
		{
			// Needs an application ID and a login. Each missing value raises error 201. The
			// connection ticket is inserted even when it is empty.
			if (applicationId.c(""))
			{
				throw new ibq42cx(201, 
					ibq42d.a("Application ID not specified."));
			}

			if (qboeLogin.c(""))
			{
				throw new ibq42cx(201, 
					ibq42d.a("QBOE login not specified."));
			}

			ibq42d result = ibq42d.a("");
			result = ibq42d.a(result, ibq42d.a("<SignonMsgsRq><SignonDesktopRq>"));
			result = ibq42d.a(result,
				ibq42d.a(ibq42d.a(
						ibq42d.a("<ClientDateTime>"), GetClientDate()), ibq42d.a("</ClientDateTime>")));
			result = ibq42d.a(result,
				ibq42d.a(ibq42d.a(
						ibq42d.a("<ApplicationLogin>"), qboeLogin), ibq42d.a("</ApplicationLogin>")));
			result = ibq42d.a(result,
				ibq42d.a(ibq42d.a(
						ibq42d.a("<ConnectionTicket>"), qboeConnectionTicket), ibq42d.a("</ConnectionTicket>")));
			result = ibq42d.a(result, ibq42d.a("<Language>English</Language>"));
			result = ibq42d.a(result, ibq42d.a(ibq42d.a(ibq42d.a("<AppID>"), applicationId), ibq42d.a("</AppID>")));
			result = ibq42d.a(result, ibq42d.a("<AppVer>1.0</AppVer>"));
			result = ibq42d.a(result, ibq42d.a("</SignonDesktopRq></SignonMsgsRq>"));

			return result;
		}

		/// <summary>
		/// Gets the final session ticket corresponding to the set
		/// QBOE connection ticket.
		/// </summary>
		private void ObtainFinalSessionTicketViaSignon()
		{
			// The final ticket is cleared before the exchange so that a failed exchange does not
			// leave an old ticket in the field.
			ch = ibq42d.a("");
			// The sign-on request is closed with </QBXML> alone, because it carries no QBXMLMsgsRq
			// element for qbXmlFooter to close.
			ibq42d qbxml =
				ibq42d.a(ibq42d.a(
						GetQbXmlHeader(), BuildSignonDesktopRequest()), ibq42d.a("</QBXML>"));
			ibq42d res = ax(qbxml);
			ibq42ez error = null;
			ibq42i q = new ibq42i();
			try
			{
				q.aj();
				q.h(true);
				q.p(res);

				// A status at SignonDesktopRs that maps to an error is held and thrown after the
				// try, so it is not replaced by the generic parser error 901.
				error =
					a(q, 0, 
						ibq42d.a("/QBXML/SignonMsgsRs/SignonDesktopRs"));

				if (error == null)
				{
					q.j(ibq42d.a("/QBXML/SignonMsgsRs/SignonDesktopRs/SessionTicket"));
					ch = q.s();
					// The ticket is written into the connection string because every send
					// re-parses the string and would otherwise clear ch.
					SetConnectionStringValue(ibq42d.a("QBOEFinalSessionTicket"), ch);
				}
			}
			catch (Exception)
			{
				throw new ibq42cx(901, 
					ibq42d.a("Internal error in XML Parser (ParseForReturnedObject)"));
			}

			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>
		/// Gets the final session ticket corresponding to the set QBOE
		/// session ticket.
		/// </summary>
		private void ObtainFinalSessionTicketViaLogin()
		{
			// All three values are required before the login request. Each missing value raises
			// error 651.
			if (cg.c(""))
			{
				throw new ibq42cx(651, 
					ibq42d.a("You do not have a preliminary QBOE session ticket."));
			}
			
			if (qboeConnectionTicket.c(""))
			{
				throw new ibq42cx(651,
					ibq42d.a("You do not have a QBOE connection ticket."));
			}
			
			if (applicationId.c(""))
			{
				throw new ibq42cx(651,
					ibq42d.a("You have not specified your ApplicationID."));
			}

			ibq42bk p = new ibq42bk(new ibq42df(), new object());

			ibq42d u = ce;
			// Worked example: with appid A, connection ticket K and session ticket S, the request
			// is ce followed by ?serviceid=2004&appid=A&appkeyid=K&sessiontkt=S. The values are
			// not URL-encoded.
			u = ibq42d.a(u, ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(
							ibq42d.a("?serviceid=2004&appid="), applicationId), 
							ibq42d.a("&appkeyid=")), qboeConnectionTicket), ibq42d.a("&sessiontkt=")), cg));

			if (!cf.c(""))
			{
				u = cf;
			}

			p.k(0);
			p.be(u);
			byte[] r = p.cq();
			ibq42d res = ibq42bt.c(r);

			// The reply must start with the status "000". For example, "000 XYZ" yields the final
			// ticket "XYZ" after the first three characters are dropped and the rest is trimmed.
			// Anything shorter than four characters or with another status raises error 651.
			if (res.b() < 4)
			{
				throw new ibq42cx(651, 
					ibq42d.a("Unable to connect to QuickBooks Online. (Could not obtain final session ticket.)"));
			}

			ibq42d s = ibq42d.a(res.a(0, 3));
			if (!s.c("000"))
			{
				throw new ibq42cx(651, 
					ibq42d.a("Unable to connect to QuickBooks Online. (Could not obtain final session ticket.)"));
			}

			ch = ibq42d.a(res.a(3).Trim());
			SetConnectionStringValue(ibq42d.a("QBOEFinalSessionTicket"), ch);
		}

		/// <summary>
		/// Reads the numeric status and the message at the element given by path, then maps them
		/// with the three-argument a. A result numbered 0 means success and returns null. Any
		/// failure, including a status that does not parse, becomes error 901.
		/// </summary>
		protected internal ibq42cx a(ibq42i parser, int operation, ibq42d path)
		{
			try
			{
				parser.j(path);
				int r = int.Parse(ibq42d.a(((ibq42c4) parser).b(1)));
				ibq42cx
					v = a(r, ibq42d.a(
							ibq42d.a("QuickBooks Online login failed: "), ibq42i.c(((ibq42c4) parser).b(3))), operation);

				if (v.a4() == 0)
				{
					return null;
				}

				return v;
			}
			catch (Exception)
			{
				throw new ibq42cx(901, ibq42d.a("Internal error in XML Parser (ParseForReturnedObject)"));
			}
		}

		/// <summary>
		/// </summary>
		/// <returns>The header.</returns>
		/// <remarks>
		/// Returns the RequestProcessor header.
		/// </remarks>
		private ibq42d GetMessagesRequestHeader()
		{
			ibq42d res;
			// newMessageSetID is left out when there is no ID and for QuickBooks Online, so only
			// local and remote requests get duplicate-request tracking. stopOnError is always
			// requested.
			if (zt.c("") || bx())
			{
				res = ibq42d.a("<QBXMLMsgsRq onError = \"stopOnError\">");
			}
			else
			{
				res = ibq42d.a(ibq42d.a(ibq42d.a("<QBXMLMsgsRq newMessageSetID = \""), zt), ibq42d.a("\" onError=\"stopOnError\">"));
			}

			return res;
		}

		/// <summary>
		/// When called, the next request in the current loop will have a different
		/// newMessageSetID
		/// </summary>
		protected internal void b3()
		{
			// An empty ID stays empty, so turning IDs off with av sticks.
			if (!zt.c(""))
			{
				zt = GenerateMessageSetId();
			}
		}

		/// <summary>
		/// Autogenerates a ID string.
		/// </summary>
		/// <returns>A message ID.</returns>
		private ibq42d GenerateMessageSetId()
		{
			ibq42d r;
			// The ID is the hash code, the current ticks modulo 100000000 and a pre-incremented
			// counter, joined with dashes. For example, hash 5, ticks ending 12345678 and the
			// first call give "5-12345678-1".
			r = ibq42d.a(GetHashCode() + "-" +
				System.DateTime.Now.Ticks % 100000000 + "-" + (messageSetCounter = messageSetCounter + 1));
			return r;
		}

		protected internal ibq42cx a(int statusCode, ibq42d message, int operation)
		{
			int nbr;
			// 2020 gets its own message about the missing session ticket. Every other status of
			// 1000 or more keeps the reply's message and takes its number from ibq42cx.b.
			if (statusCode == 2020)
			{
				nbr = ibq42cx.b(statusCode);
				return
					new ibq42cx(nbr, 
						ibq42d.a(
							"Session authentication required for this connection: you must specify QBOESessionTicket before connecting."));
			}
			else if (statusCode >= 1000)
			{
				int nbr2 = ibq42cx.b(statusCode);
				return new ibq42cx(nbr2, message);
			}
			else
			{
				// Below 1000: 500 and 510 become errors, and 520 only raises a warning event. 530
				// is an event only for QuickBooks Online when warnings are ignored, and error 211
				// otherwise. Any other status from 500 up becomes error 999. Lower statuses count
				// as success.
				switch (statusCode)
				{
					case 500:
						return new ibq42cx(702, message);
					case 510:
						return new ibq42cx(v, message);
					case 520:
						x(w, message);
						break;
					case 530:
						if (bx() && ignoreQboeWarnings)
						{
							x(530, message);
						}
						else
						{
							return new ibq42cx(211, message);
						}

						break;
					default:
						if (statusCode >= 500)
						{
							return
								new ibq42cx(999, 
									ibq42d.a(ibq42d.a("Unrecognized QuickBooks warning: " + statusCode + ": "), message));
						}

						break;
				}

				// The result numbered 0 is the success marker that the parser-based a turns into
				// null.
				return new ibq42cx(0);
			}
		}

		/// <summary>
		/// Maps error constants to exceptions.
		/// </summary>
		/// <param name="errorCode">Error constant.</param>
		/// <param name="response">The response returned with the error.</param>
		/// <returns>The new exception</returns>
		private ibq42cx MapError(int errorCode, ibq42d response)
		{
			// Maps a connector error code to an exception number and text. Cases that set no text
			// produce an exception with the number only, for example RpError01 gives 601.
			int nbr = 0;
			ibq42d desc = ibq42d.a("");
			switch (errorCode)
			{
				case 12345:
					nbr = 880;
					desc = ibq42d.a("Communication was manually interrupted.");
					break;
				case RpError00:
					nbr = 901;
					desc =
						ibq42d.a(
							"XML Generation Error. The request that was issued could not be understood by the Quickbooks request processor. Please check the QBXML Version to make sure your request is supported.");
					break;
				case RpError01:
					nbr = 601;
					break;
				case RpError03:
					nbr = 602;
					break;
				case RpError04:
					nbr = 603;
					break;
				case RpError05:
					nbr = 604;
					desc =
						ibq42d.a("The software to support QuickBooks interaction has not been installed on your system.");
					break;
				case RpError06:
					nbr = 605;
					desc =
						ibq42d.a(
							"Company file does not exist, or is of an incorrect version.");
					break;
				case RpError07:
					nbr = 604;
					desc = ibq42d.a("The installation of QuickBooks is incomplete.");
					break;
				case RpError08:
					nbr = 606;
					break;
				case RpError09:
					nbr = 605;
					desc =
						ibq42d.a(
							"The version of QuickBooks currently running cannot work with the specified file.");
					break;
				case RpError10:
					nbr = 602;
					desc = ibq42d.a("There is a different file open.");
					break;
				case RpError16:
					nbr = 607;
					break;
				case RpError20:
					nbr = 608;
					break;
				case RpError21:
					nbr = 609;
					break;
				case RpError22:
					nbr = 610;
					desc =
						ibq42d.a(
							"If QuickBooks is not running, a file must be specified.");
					break;
				case RpError23:
					nbr = 610;
					desc =
						ibq42d.a(
							"If no file is open in QuickBooks, a file must be specified.");
					break;
				case RpError24:
					nbr = 611;
					desc =
						ibq42d.a(
							"This application has not accessed this QuickBooks company data file before. The QuickBooks administrator must grant permission to access this file for the first " +
							"time.");
					break;
				case RpError25:
					nbr = 611;
					desc = ibq42d.a("The application's certificate is invalid.");
					break;
				case RpError26:
					nbr = 611;
					desc =
						ibq42d.a(
							"Access denied. This application does not have permission to access this QuickBooks company data file. The QuickBooks administrator may grant permission throug" +
							"h the Integrated Application preferences.");
					break;
				case RpError29:
					nbr = 611;
					desc =
						ibq42d.a(
							"Automatic login access denied. If automatic login is required, the QuickBooks administrator may grant permission through the Integrated Application preferences.");
					break;
				case RpError30:
					nbr = 611;
					desc =
						ibq42d.a(
							"The application's certificate is expired. If you want to allow automatic access, log on to QuickBooks, try again, and click \"Allow Always\" when you are notifie" +
							"d that the certificate has expired.");
					break;
				case RpError35:
					nbr = 751;
					desc =
						ibq42d.a(
							"This instance of QuickBooks does not support the requested QBXMLVersion. Please ensure that the QBXMLVersion property is set for the correct version of Quickbooks.");
					break;
				case RpError31:
					nbr = 603;
					desc = ibq42d.a("QuickBooks Basic does not support integrated applications.");
					break;
				case RpError32:
					nbr = 611;
					desc = ibq42d.a("Access denied by the user.");
					break;
				case RpError34:
					nbr = 612;
					desc =
						ibq42d.a(
							"QuickBooks cannot be accessed at this time. Another application is interacting with QuickBooks and both cannot run simultaneously.");
					break;
				case RpError28:
					nbr = 820;
					desc =
						ibq42d.a(
							"A QuickBooks internal error has occurred. (Suggested workaround: Try setting DelayAfterClose in QBConnectionString.)");
					break;
				case RpError12:
					nbr = 821;
					desc =
						ibq42d.a(
							"An attempt was made to use a session that was not properly initiated.");
					break;
				case RpError13:
					nbr = 822;
					desc =
						ibq42d.a(
							"An attempt was made to use a connection that is invalid or was previously closed.");
					break;
				case RpError15:
					nbr = 821;
					desc =
						ibq42d.a(
							"An attempt was made to use a connection that was not properly initiated.");
					break;
				case RpError14:
					nbr = 823;
					desc = ibq42d.a("Not enough memory.");
					break;
				case RpError27:
					nbr = 824;
					desc =
						ibq42d.a(
							"Unable to lock the necessary information to allow this application access to the company file. Try again later.");
					break;
				case RpError38:
					nbr = 699;
					desc = ibq42d.a("Scripts are not allowed to call QBXMLRP.");
					break;
				case RpError39:
					nbr = 699;
					desc = ibq42d.a("Unregistered QuickBooks.");
					break;
				case RpError40:
					nbr = 699;
					desc =
						ibq42d.a(
							"The current request processor does not support the request.");
					break;
				case RpError41:
					nbr = 699;
					desc = ibq42d.a("The current messageset is not supported.");
					break;
				case RpError42:
					nbr = 699;
					desc = ibq42d.a("Remote access is not allowed.");
					break;
				case RpError43:
					nbr = 699;
					desc = ibq42d.a("Unsupported interface.");
					break;
				case RpError44:
					nbr = 699;
					desc = ibq42d.a("Certificate has been revoked.");
					break;
				case RpError02:
					nbr = 699;
					desc =
						ibq42d.a(
							"Unexpected error. Check the qbsdklog.txt file for possible, additional information.");
					break;
				case RpError11:
					nbr = 699;
					desc =
						ibq42d.a(
							"Could not get the name of the current QuickBooks company data file. ");
					break;
				case RpError17:
					nbr = 699;
					desc =
						ibq42d.a(
							"Before calling the BeginSession method, you must call the EndSession method to terminate the current session.");
					break;
				case RpError18:
					nbr = 699;
					desc =
						ibq42d.a(
							"You cannot make multiple successive calls to the OpenConnection method. Call CloseConnection before calling OpenConnection again. ");
					break;
				case RpError19:
					nbr = 699;
					desc =
						ibq42d.a(
							"QuickBooks does not support the rollbackOnError value of the onError attribute. ");
					break;
				case RpError36:
					nbr = 699;
					desc =
						ibq42d.a(
							"QuickBooks did not finish its initialization. Please try again later. ");
					break;
				case RpError37:
					nbr = 699;
					desc = ibq42d.a("Invalid parameter.");
					break;
				default:
					// Codes without a case of their own get a message chosen by range or by
					// specific negative value. Every default message then has the code appended,
					// plus the text in cb.s when that is not empty. For example, -2 gives 850,
					// with " (Error: " and the code added at the end.
					if (response.b() > 0 && errorCode == RpError33)
					{
						nbr = 699;
						desc = ibq42d.a(ibq42d.a("Error returned from QuickBooks: "), response);
					}
					else if (errorCode >= RpError00 && errorCode <= RpError37)
					{
						nbr = 699;
						desc =
							ibq42d.a("The connection to QuickBooks failed, due to an error of type " +
							errorCode + ".");
					}
					else if (errorCode == -2)
					{
						nbr = 850;
						desc =
							ibq42d.a(
								"A required update to QuickBooks must be installed. Please download and run the latest QuickBooks update from Intuit, and try again.");
					}
					else if (errorCode == -1)
					{
						nbr = 699;
						desc =
							ibq42d.a(
								"The connection to QuickBooks failed for an unknown reason.");
					}
					else if (errorCode == -4)
					{
						// For -4 the message comes entirely from cb.s, which the suffix below
						// appends a second time when it is not empty.
						nbr = 881;
						desc = this.cb.s;
					}
					else if (errorCode == -3)
					{
						nbr = 851;
						desc =
							ibq42d.a(
								"The Remote Connector was unable to communicate with QuickBooks on the remote machine. Please ensure that QuickBooks 2002 Pro or higher is installed on the" +
								" remote machine, with all available updates.");
					}
					else
					{
						nbr = 851;
						desc =
							ibq42d.a(
								"Unable to find the QuickBooks Request Processor on your system. Please make sure that QuickBooks 2002 Pro or higher is installed on your system.");
					}

					desc =
						ibq42d.a(desc, ibq42d.a(ibq42d.a(" (Error: "), ibq42bt.a(errorCode)));
					if (cb.s.b() > 0)
					{
						desc =
							ibq42d.a(desc, ibq42d.a(ibq42d.a(" - "), cb.s));
					}

					desc = ibq42d.a(desc, ibq42d.a(")."));
					break;
			}

			ibq42cx res;
			if (desc.c(""))
			{
				res = new ibq42cx(nbr);
			}
			else
			{
				res = new ibq42cx(nbr, desc);
			}

			return res;
		}

		/// <summary>
		/// Checks the status of the specified request and returns a constant indicating the status.
		/// </summary>
		public ibq42d at(ibq42d messageSetId)
		{
			// Asks about an earlier request by sending its ID as both oldMessageSetID and
			// newMessageSetID, with an empty message body closed by by(). The request goes
			// straight through c, so the message-set ID is not changed afterwards.
			ibq42d qbxml =
				ibq42d.a(GetQbXmlHeader(),
					ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(
						ibq42d.a("<QBXMLMsgsRq oldMessageSetID = \""), messageSetId), ibq42d.a("\" newMessageSetID = \"")), messageSetId),
						ibq42d.a("\" onError=\"stopOnError\">")), by()));
			ibq42d response = c(qbxml, 0);

			try
			{
				ibq42c4 cod = new ibq42c4(null, null);
				cod.aj();
				cod.h(true);
				cod.p(response);

				cod.j(ibq42d.a(""));

				// An empty reply document means the request was not found as processed.
				if (cod.ap() == 0)
				{
					return ibq42d.a("Request not processed.");
				}

				cod.j(ibq42d.a("/QBXML/QBXMLMsgsRs/[1]"));

				ibq42d statuscode = ibq42d.a("");

				int k;
				// Scans the indexed entries of the first reply element for one named statusCode,
				// and the last match wins. If none is found, the same not-processed text is
				// returned.
				for (k = 0; k < cod.l(); k++)
				{
					if (cod.h(k + 1).c("statusCode"))
					{
						statuscode = cod.b(k + 1);
					}
				}

				if (statuscode.c(""))
				{
					return ibq42d.a("Request not processed.");
				}

				int sc;
				ibq42d sm = ibq42d.a("");
				int idx;
				try
				{
					// A status that does not parse becomes error 901. The status message is
					// searched the same way as the status code.
					sc = int.Parse(ibq42d.a(statuscode));

					for (idx = 0; idx < cod.l(); idx++)
					{
						if (cod.h(idx + 1).c("statusMessage"))
						{
							sm = cod.b(idx + 1);
						}
					}
				}
				catch (Exception)
				{
					throw new ibq42cx(901, ibq42d.a("Failed to parse status in CheckRequestStatus."));
				}

				// Only a status of 1000 or more is reported, as the mapped number, a colon and the
				// message. Lower statuses return an empty string.
				if (sc >= 1000)
				{
					return
						ibq42d.a(ibq42d.a(ibq42cx.b(sc) + ": "), sm);
				}

				return ibq42d.a("");
			}
			catch (ibq42ez ex)
			{
				throw new ibq42cx(901, ibq42d.a(ibq42d.a("Error in CheckRequestStatus: "), ex.dx()));
			}
		}

		/// <summary>
		/// Reads or writes extra settings by name. Each branch stores a value when setting.a() is
		/// false and reports the current value when it is true. After a store the method returns
		/// ibq42ec.r, except AuthFlags, which returns an empty string. Unknown names go to the base
		/// class.
		/// </summary>
		protected internal override ibq42d dw(ibq42bg setting)
		{
			if (setting.a(ibq42d.a("IgnoreQBOEWarnings"))
				 || setting.a(ibq42d.a("QBOEIgnoreUnsupportedFields")))
			{
				if (!setting.a())
				{
					ignoreQboeWarnings = setting.g();
				}
				else
				{
					return ibq42d.a("" + ignoreQboeWarnings);
				}
			}
			else if (setting.a(ibq42d.a("sslacceptservercert")))
			{
				if (!setting.a())
				{
					cc = ibq42bt.c(setting.h());
				}
				else
				{
					return ibq42bt.c(cc);
				}
			}
			else if (setting.a(ibq42d.a("sslacceptservercertfile")))
			{
				if (!setting.a())
				{
					au(setting.h());
				}
				else
				{
					return ibq42d.a("");
				}
			}
			else if (setting.a(ibq42d.a("DebugTrace")))
			{
				if (!setting.a())
				{
					f(setting.g());
				}
				else
				{
					return ibq42d.a(bu() ? "True" : "False");
				}
			}
			else if (setting.a(ibq42d.a("EnforceMaxLength")))
			{
				if (!setting.a())
				{
					g(setting.g());
				}
				else
				{
					return ibq42d.a(b0() ? "True" : "False");
				}
			}
			else if (setting.a(ibq42d.a("qboeposturl")))
			{
				if (!setting.a())
				{
					cd = setting.b();
				}
				else
				{
					return cd;
				}
			}
			else if (setting.a(ibq42d.a("qboeloginurl")))
			{
				if (!setting.a())
				{
					ce = setting.b();
				}
				else
				{
					return ce;
				}
			}
			else if (setting.a(ibq42d.a("qboeabsoluteloginurl")))
			{
				if (!setting.a())
				{
					cf = setting.b();
				}
				else
				{
					return cf;
				}
			}
			else if (setting.a(ibq42d.a("qbconnectionmode")))
			{
				if (!setting.a())
				{
					ar(setting.d());
				}
				else
				{
					return ibq42d.a("" + b5());
				}
			}
			else if (setting.a(ibq42d.a("UseNewRateUpdatePriority")))
			{
				if (!setting.a())
				{
					zo = setting.g();
				}
				else
				{
					return ibq42d.a(zo ? "True" : "False");
				}
			}
			else if (setting.a(ibq42d.a("GetHighestVersion")))
			{
				return b4();
			}
			else if (setting.a(ibq42d.a("AuthFlags")))
			{
				if (setting.a())
				{
					return ibq42d.a("" + authFlags);
				}
				else
				{
					authFlags = setting.d();
					return ibq42d.a("");
				}
			}
			else
			{
				return base.dw(setting);
			}

			return ibq42ec.r;
		}

		/// <summary>
		/// Set a QB component property that was previously advertised as hidden.
		/// </summary>
		/// <param name="name">Property resource</param>
		/// <param name="value">Property value</param>
		public virtual void ap(ibq42d name, ibq42d value)
		{
			if (name.c().Equals("qboeposturl"))
			{
				cd = value;
			}
			else if (name.c().Equals("qboeloginurl"))
			{
				ce = value;
			}
			else if (name.c().Equals("qboeabsoluteloginurl"))
			{
				cf = value;
			}
			else if (name.c().Equals("qbconnectionmode"))
			{
				ar(ibq42bt.g(value));
			}
			else
			{
				throw new ibq42cx(401, ibq42d.a(name, ibq42d.a(" may not be accessed by SetSpecialField")));
			}
		}

		/// <summary>
		/// Retrieve a QB component property that was previously advertised as hidden.
		/// </summary>
		/// <param name="name">Property resource</param>
		/// <returns>The result of the property query.</returns>
		public virtual ibq42d aq(ibq42d name)
		{
			ibq42d result;
			if (name.c().Equals("qboeposturl"))
			{
				result = cd;
			}
			else if (name.c().Equals("qboeloginurl"))
			{
				result = ce;
			}
			else if (name.c().Equals("qboeabsoluteloginurl"))
			{
				result = cf;
			}
			else
			{
				throw new ibq42cx(401, ibq42d.a(name, ibq42d.a(" may not be accessed by GetSpecialField")));
			}

			return result;
		}
	}
}
