/*
 * Holds an RSS feed both as raw bytes and as a parsed model of one channel, its items and its
 * namespace declarations, and converts between the two on demand. Text, a file or a URL fetched
 * through the base class is stored in feedData, and ParseFeed then resets all state, applies the
 * encoding the prolog declares and walks the XML tree into channel and item nodes. Property reads
 * and writes reach those nodes by paths such as item[2]/title@attr. Setters such as k, h and s
 * raise feedChanged or a node's jhv flag, and V() rebuilds the XML from the model only while such
 * a flag is up. Connection, transfer and log callbacks from the base class are passed on to the
 * owner when it implements dHy.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;

namespace ipw240P
{
	internal sealed class deF : SP, dHu, dBk
	{
		/// <summary>
		/// Indexed by rssVersion: BuildFeed writes versionNames[rssVersion] as the version
		/// attribute, and ParseFeed maps a parsed version string back to its index, so "0.91"
		/// becomes 1 and "2.0" becomes 3.
		/// </summary>
		private static string[] versionNames = new string[] { "", "0.91", "0.92", "2.0" };
		private static int[] versionFlags = new int[] { 0, 1, 2, 4 };
		private static Hashtable channelProperties = new Hashtable();
		private static Hashtable extraChannelProperties = new Hashtable();
		private static Hashtable extraItemProperties = new Hashtable();
		private static Hashtable itemProperties = new Hashtable();

		/// <summary>
		/// Fills the property tables once per type load, registering each channel and item name
		/// with a dea built from two numbers; nested channel names are keyed with a slash, as in
		/// "image/url".
		/// </summary>
		static deF()
		{
			ipw240P.MM.g(channelProperties, "title", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "link", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "description", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "language", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "copyright", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "managingEditor", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "webMaster", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "pubDate", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "lastBuildDate", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "docs", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "ttl", new dea(4, 0));
			ipw240P.MM.g(channelProperties, "generator", new dea(4, 0));
			ipw240P.MM.g(channelProperties, "rating", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "skipHours", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "skipDays", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "category", new dea(4, 0));
			ipw240P.MM.g(channelProperties, "cloud", new dea(2, 0));
			ipw240P.MM.g(channelProperties, "image/description", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "image/url", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "image/title", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "image/link", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "image/width", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "image/height", new dea(1, 0));
			ipw240P.MM.g(channelProperties, "textInput/title", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "textInput/description", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "textInput/name", new dea(1, 1));
			ipw240P.MM.g(channelProperties, "textInput/link", new dea(1, 1));
			ipw240P.MM.g(itemProperties, "title", new dea(1, 1));
			ipw240P.MM.g(itemProperties, "description", new dea(1, 1));
			ipw240P.MM.g(itemProperties, "link", new dea(1, 0));
			ipw240P.MM.g(itemProperties, "author", new dea(4, 0));
			ipw240P.MM.g(itemProperties, "comments", new dea(4, 0));
			ipw240P.MM.g(itemProperties, "pubDate", new dea(4, 0));
			ipw240P.MM.g(itemProperties, "source", new dea(2, 0));
			ipw240P.MM.g(itemProperties, "category", new dea(2, 0));
			ipw240P.MM.g(itemProperties, "guid", new dea(4, 0));
			ipw240P.MM.g(itemProperties, "enclosure", new dea(2, 0));
		}

		private deQ channel = new deQ();
		private dSJ namespaces = new dSJ();
		private dSJ items = new dSJ();
		/// <summary>
		/// A value of -1 means no limit; LoadElements reads it only while parsing, so changing it
		/// does not alter items already loaded.
		/// </summary>
		private int maxItems = -1;
		private int rssVersion = 0;
		private string xmlProlog = "";
		/// <summary>
		/// The current feed bytes, replaced on every load and rebuilt by BuildFeed; V() decodes
		/// them with bgh.
		/// </summary>
		private byte[] feedData = Md.bfx;
		/// <summary>
		/// Covers feed-level edits only; item edits are tracked by each item's jhv flag, which
		/// IsFeedChanged checks as well.
		/// </summary>
		private bool feedChanged = false;
		private dFV xmlParser = null;
		private dJP charset = null;
		private bool checkContentType = true;
		/// <summary>
		/// Stays null unless the owner implements dHy, and every forwarding callback below then
		/// does nothing.
		/// </summary>
		private dHy events = null;
		/// <summary>
		/// Takes only 0 or 1, through e(); BuildFeed hands it to each changed item before that item
		/// is written.
		/// </summary>
		public int jgs = 0;

		/// <summary>
		/// The parser and charset helpers are created before NM() runs, because NM resets both of
		/// them; a dxQ thrown during that first reset is ignored.
		/// </summary>
		public deF(object owner, object context) : base(owner, context)
		{
			if (owner is dHy)
			{
				events = (dHy)owner;
			}
			Ya(0L);
			xmlParser = new dFV(this, context);
			bgh.X("UTF-8");
			charset = new dJP(this, context);
			try
			{
				NM();
			}
			catch (dxQ)
			{
			}
		}

		/// <summary>
		/// Disposes the two helpers this object created, then lets the base class release its own
		/// resources.
		/// </summary>
		public override void S(bool disposing)
		{
			if (xmlParser != null)
				xmlParser.Dispose();
			if (charset != null)
				charset.Dispose();
			base.S(disposing);
		}

		/// <summary>
		/// Converts the string to bytes with dxa.so and parses them at once, so all earlier
		/// channel, item and namespace state is replaced.
		/// </summary>
		public void g(string feed)
		{
			feedData = dxa.so(feed);
			ParseFeed();
		}

		/// <summary>
		/// Returns the stored bytes unchanged when nothing was edited; otherwise it rebuilds them
		/// first. If building fails, the exception's J() string becomes the feed data and is
		/// returned in place of the XML.
		/// </summary>
		public string V()
		{
			if (IsFeedChanged())
			{
				try
				{
					BuildFeed();
				}
				catch (dxQ ex)
				{
					feedData = dxa.so(ex.J());
				}
			}
			return bgh.c(feedData);
		}

		private bool IsFeedChanged()
		{
			if (feedChanged)
			{
				return true;
			}
			else
			{
				for (int index = 0; index < items.Count; index++)
				{
					if (GetItem(index).jhv) return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Accepts only 0 to 3, the indexes of versionNames; version 0 makes BuildFeed write no
		/// version attribute at all.
		/// </summary>
		public void h(int version)
		{
			if (version < 0 || version > 3)
			{
				throw new dxQ(230, "Invalid RSS version.");
			}
			rssVersion = version;
			feedChanged = true;
		}

		public int k()
		{
			return rssVersion;
		}

		public dFe i(int index)
		{
			P(index);
			return (dFe)namespaces[index];
		}

		/// <summary>
		/// Checks the bounds against namespaces.Count and fills an empty slot with a new dFe, so
		/// callers of i() never receive null.
		/// </summary>
		internal void P(int index)
		{
			if (index < 0 || !(index < namespaces.Count))
			{
				throw new dxQ(232, "Invalid array index.");
			}
			if (namespaces[index] == null)
			{
				namespaces.t(new dFe(), index);
			}
		}

		public dSJ q()
		{
			return namespaces;
		}

		public deQ P()
		{
			return channel;
		}

		public void n(deQ value)
		{
			channel = value;
		}

		public dSJ n()
		{
			return items;
		}

		public int d()
		{
			return items.Count;
		}

		private void CheckItemIndex(int index)
		{
			if (index < 0 || !(index < items.Count))
			{
				throw new dxQ(232, "Invalid array index.");
			}
		}

		private deH GetItem(int index)
		{
			CheckItemIndex(index);
			return (deH)items[index];
		}

		/// <summary>
		/// Any value other than 0 or 1 raises error 202, and jgs is left unchanged.
		/// </summary>
		public void e(int format)
		{
			if (format == 0 || format == 1)
				jgs = format;
			else
				throw new dxQ(202, "Invalid value for ValueFormat.");
		}

		public int c()
		{
			return jgs;
		}

		/// <summary>
		/// Handles named settings: when request.Dj() is true it returns the current value as a
		/// string, otherwise it stores the new value and returns "". Names not handled here are
		/// passed to the base class.
		/// </summary>
		protected internal override async Task<string> H(dxV request)
		{
			if (request.u("ValueFormat"))
			{
				if (request.Dj())
				{
					return c().ToString();
				}
				e(request.Dp());
				return "";
			}
			if (request.u("GetPropertyCount"))
			{
				return GetPropertyCount(request.Dy());
			}
			if (request.u("MaxItems"))
			{
				if (request.Dj())
				{
					return maxItems.ToString();
				}
				// No range check is made here; LoadElements treats -1 as unlimited.
				maxItems = request.Dp();
				return "";
			}
			if (request.u("XMLProlog"))
			{
				if (request.Dj())
				{
					return xmlProlog;
				}
				xmlProlog = request.DN();
				feedChanged = true;
				return "";
			}
			// Only setting is supported; an index outside the item list is ignored without an
			// error.
			if (request.u("ItemAdditionalData") && !request.Dj())
			{
				int index = request.QZ();
				if (index >= 0 && index < items.Count)
				{
					((deH)items[index]).Sk(request.DN());
				}
				return "";
			}
			if (request.u("CheckContentType"))
			{
				if (request.Dj())
				{
					return checkContentType.ToString();
				}
				checkContentType = request.DB();
				return "";
			}
			return await base.H(request);
		}

		private string GetPropertyCount(string path)
		{
			string[] parts = SplitPropertyPath(path);
			deB node = GetNode(parts[0]);
			return node.b(parts[1]);
		}

		/// <summary>
		/// Splits a path into node, property and attribute. For example "item[2]/title@href" gives
		/// {"item[2]", "title", "href"}, while "title" gives {"channel", "title", ""}, because a
		/// path whose first slash is missing or at position 0 falls back to the channel node.
		/// </summary>
		private string[] SplitPropertyPath(string path)
		{
			string[] parts = new string[3];
			int position = path.IndexOf("/", System.StringComparison.Ordinal);
			if (!(position > 0))
			{
				parts[0] = "channel";
				position = 0;
			}
			else if (position > 0)
			{
				parts[0] = dxa.t(path, 0, position);
				path = dxa.sa(path, position + 1);
			}
			position = path.IndexOf("@", System.StringComparison.Ordinal);
			if (position < 0)
			{
				parts[1] = path;
				parts[2] = "";
			}
			else
			{
				parts[1] = dxa.t(path, 0, position);
				parts[2] = dxa.sa(path, position + 1);
			}
			return parts;
		}

		/// <summary>
		/// Names starting with image or textinput, in any case, get "channel/" in front, so
		/// "image/url" splits into node "channel" and property "image/url", which matches the key
		/// registered for it. An unknown property or attribute raises error 233.
		/// </summary>
		public async Task<string> l(string name)
		{
			if (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("image", System.StringComparison.Ordinal) || name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput", System.StringComparison.Ordinal))
			{
				name = "channel/" + name;
			}

			string[] parts = SplitPropertyPath(name);
			deB node = GetNode(parts[0]);
			deB property = node.k(parts[1]);
			if (property == null)
			{
				throw new dxQ(233, "Invalid property name (" + name + ").");
			}
			if (parts[2].Length > 0)
			{
				string attribute = property.V(parts[2]);
				if (attribute == null)
				{
					throw new dxQ(233, "Invalid attribute name (" + name + ").");
				}
				return attribute;
			}
			else
			{
				return property.X();
			}
		}

		/// <summary>
		/// Uses the same path rules as l(), then marks both the whole feed and the node it touched
		/// as changed, so an edited item is rebuilt by BuildFeed rather than copied out as its
		/// stored text.
		/// </summary>
		public async Task k(string name, string value)
		{
			if (name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("image", System.StringComparison.Ordinal) || name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("textinput", System.StringComparison.Ordinal))
			{
				name = "channel/" + name;
			}

			string[] parts = SplitPropertyPath(name);
			deB node = GetNode(parts[0]);
			deB property = node.k(parts[1]);
			if (property == null)
			{
				throw new dxQ(233, "Invalid property name (" + name + ").");
			}
			if (parts[2].Length > 0)
			{
				property.J(parts[2], value);
			}
			else
			{
				property.w(value);
			}
			feedChanged = true;
			node.jhv = true;
		}

		/// <summary>
		/// Copies EL() into feedData without parsing it; t() adds the parsing step.
		/// </summary>
		public async Task u(string url)
		{
			await BD(url);
			feedData = dxa.c(EL());
		}

		/// <summary>
		/// Gives tp the bytes of the current feed, rebuilding it first if needed, before the base
		/// call, then keeps a copy of EL() as the new feedData without parsing it.
		/// </summary>
		public override async Task BW(string url)
		{
			tp(bgh.i(V()));
			await base.BW(url);
			feedData = dxa.c(EL());
		}

		/// <summary>
		/// When checkContentType is set, a response whose EM() matches application/atom+xml is
		/// refused with error 230 before any parsing.
		/// </summary>
		public async Task t(string url)
		{
			await u(url);
			if (checkContentType && dxa.sF(EM(), "application/atom+xml"))
			{
				throw new dxQ(230, "Cannot parse Atom data.");
			}
			ParseFeed();
		}

		/// <summary>
		/// V and i both insert the new item at position 0, in front of any existing items.
		/// </summary>
		public async Task V(string title)
		{
			await s(0, title, "", "");
		}

		public async Task i(string title, string link, string description)
		{
			await s(0, title, link, description);
		}

		/// <summary>
		/// With no items only index 0 is valid; otherwise the index must be below the count, so
		/// with 2 items index 2 is refused and an item can't be placed after the last one this way.
		/// </summary>
		public async Task s(int index, string title, string link, string description)
		{
			if (index < 0 || (d() > 0 && !(index < d())))
			{
				throw new dxQ(202, "Index must be between 0 and ItemCount.");
			}
			items.Z(new deH(title, link, description), index);
			feedChanged = true;
		}

		public async Task e(string prefix, string uri)
		{
			namespaces.Add(new dFe(uri, prefix));
			feedChanged = true;
		}

		/// <summary>
		/// Returns the first namespace whose prefix equals the given one, compared
		/// case-sensitively, or -1 if there is none.
		/// </summary>
		internal int q(string prefix)
		{
			for (int index = 0; index < namespaces.Count; index++)
			{
				if (i(index).X().Equals(prefix)) return index;
			}
			return -1;
		}

		/// <summary>
		/// An empty prefix replaces the URI at slot 0, so it raises error 232 when no namespaces
		/// exist. A known prefix has its URI updated, and an unknown one is appended.
		/// </summary>
		public async Task V(string prefix, string uri)
		{
			int index;

			if (prefix.Length == 0)
			{
				i(0).g(uri);
			}
			else
			{
				if ((index = q(prefix)) >= 0)
				{
					i(index).g(uri);
				}
				else
				{
					await e(prefix, uri);
				}
			}
			feedChanged = true;
		}

		/// <summary>
		/// Async counterpart of NM: both run the same steps, and both reset the version to 3 rather
		/// than 0.
		/// </summary>
		public override async Task Nj()
		{
			channel.pD();
			items.Clear();
			feedData = Md.bfx;
			rssVersion = 3;
			namespaces.Clear();

			await xmlParser.LU();
			xmlParser.XX(true);
			xmlProlog = "";
			feedChanged = false;
			e(0);

			await charset.h();
			jf(60);
		}

		public override void NM()
		{
			channel.pD();
			items.Clear();
			feedData = Md.bfx;
			rssVersion = 3;
			namespaces.Clear();
			xmlParser.Li();
			xmlParser.XX(true);
			xmlProlog = "";
			feedChanged = false;
			e(0);
			charset.o();
			jf(60);
		}

		public async Task<string> hg(string text)
		{
			return charset.e(text);
		}

		public async Task hh(string name)
		{
			await charset.k(name);
		}

		/// <summary>
		/// Reads the whole file in 16 KB chunks and then parses it. Read failures become error 305,
		/// and failures while closing are ignored so they cannot hide the result.
		/// </summary>
		public async Task hC(string fileName)
		{
			dxo buffer = new dxo();
			dSy stream = null;
			byte[] chunk;
			int count;
			try
			{
				stream = (dSy)(System.IO.Stream)new dSF((System.IO.Stream)(dSy)new dST(fileName));
				chunk = new byte[16384];
				count = 0;
				while ((count = await stream.BB(chunk, 0, chunk.Length)) > 0)
				{
					buffer.Y(chunk, 0, count);
				}
				chunk = null;
			}
			catch (System.IO.IOException)
			{
				throw new dxQ(305, "Can't read file \"" + fileName + "\".");
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.yD();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
			feedData = buffer.Dj();
			ParseFeed();
		}

		/// <summary>
		/// Writes the bytes of V(), rebuilt first if needed. Write failures become error 304, and
		/// failures while closing are ignored.
		/// </summary>
		public async Task hi(string fileName)
		{
			dSy stream = null;
			byte[] data;
			try
			{
				stream = (dSy)(System.IO.Stream)new dSQ((System.IO.Stream)(dSy)new dSx(fileName));
				data = bgh.i(V());
				await stream.Bj(data, 0, data.Length);
				data = null;
			}
			catch (System.IO.IOException)
			{
				throw new dxQ(304, "Can't write to file \"" + fileName + "\".");
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.yD();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Only "channel" or item[n] is accepted. The number between the brackets is one-based, so
		/// item[1] is items[0]; a bare "item" raises error 232, and any other name raises error
		/// 233.
		/// </summary>
		private deB GetNode(string name)
		{
			if (dxa.sF(name, "channel"))
			{
				return channel;
			}
			else
			{
				if (!name.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("item", System.StringComparison.Ordinal))
				{
					throw new dxQ(233, "Invalid property name (" + name + ").");
				}
				int index = -1;
				if (name.Length > 4)
				{
					if (!(name[4] == '['))
					{
						throw new dxQ(233, "Invalid property name (" + name + ").");
					}
					index = name.IndexOf("]", 4, System.StringComparison.Ordinal);
				}
				if (index > -1)
				{
					index = int.Parse(dxa.t(name, 5, index)) - 1;
				}
				else
				{
					throw new dxQ(232, "Invalid array index.");
				}
				return (deB)items[index];
			}
		}

		/// <summary>
		/// Writes the XML in a fixed order: the prolog, the rss start tag with every namespace,
		/// four channel sections through P, pW, sb and sj, then the items, and finally channel.u.
		/// When channel.c() is empty, a default value is set through F first.
		/// </summary>
		private void BuildFeed()
		{
			string versionAttribute = rssVersion != 0 ? "version=\"" + versionNames[rssVersion] + "\"" : "";
			if (channel.c().Equals(""))
			{
				channel.F("IPWorks Version 7.0 RSS Component");
			}
			dSr builder = new dSr();
			if ((object)xmlProlog != null && xmlProlog.Length > 0)
			{
				builder.CL(xmlProlog);
				// A custom prolog gets a CRLF added only if it lacks one, so the rss tag always
				// starts on its own line.
				if (!xmlProlog.EndsWith("\r\n", System.StringComparison.Ordinal))
				{
					builder.CL("\r\n");
				}
			}
			else
			{
				builder.CL("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			}
			builder.CL("<rss " + versionAttribute);
			for (int index = 0; index < namespaces.Count; index++)
			{
				dFe ns = i(index);
				builder.CL(" xmlns");
				// An empty prefix writes a default xmlns declaration; prefix dc writes xmlns:dc
				// followed by the URI.
				if (ns.X().Length > 0)
				{
					builder.CL(":");
					builder.CL(ns.X());
				}
				builder.CL("=\"");
				builder.CL(ns.g());
				builder.CL("\"");
			}
			builder.CL(">\r\n");
			channel.P(builder);
			channel.pW(builder);
			channel.sb(builder);
			channel.sj(builder);
			for (int index = 0; index < items.Count; index++)
			{
				// Only an item marked by jhv is written again from its fields; any other item is
				// written as the string its k() returns.
				if (GetItem(index).jhv)
				{
					((deB)items[index]).Y(c());
					((deB)items[index]).Cb(builder);
				}
				else
				{
					builder.CL(GetItem(index).k());
				}
			}

			channel.u(builder);

			builder.CL("");
			feedData = dxa.so(builder.Y());
			feedChanged = false;
		}

		/// <summary>
		/// Decodes the bytes with the current charset first. If an encoding attribute lies inside
		/// the &lt;?xml ... &gt; prolog, bgh switches to it and the text is decoded again; for
		/// example encoding="iso-8859-1" selects the text between the quotes after encoding=.
		/// </summary>
		private void ParseFeed()
		{
			string text = bgh.c(feedData);
			int prologStart = text.IndexOf("<?xml", System.StringComparison.Ordinal);
			int encodingStart = text.IndexOf("encoding=\"", System.StringComparison.Ordinal);
			encodingStart = encodingStart > 0 ? encodingStart + 10 : encodingStart;
			if (prologStart >= 0 && encodingStart > 0 && encodingStart < text.IndexOf(">", prologStart, System.StringComparison.Ordinal))
			{
				string encoding = dxa.t(text, encodingStart, text.IndexOf("\"", encodingStart, System.StringComparison.Ordinal));
				bgh.X(encoding);
				text = bgh.c(feedData);
			}

			// NM() clears feedData together with everything else, so the bytes are copied first
			// and put back afterwards.
			byte[] data = dxa.c(feedData);
			NM();
			feedData = data;

			if ((object)text != null && text.Length > 0)
			{
				// A fixed three-character prefix is removed from the start of the text before it
				// reaches the parser.
				if (text.StartsWith("ȹƇƑ", System.StringComparison.Ordinal))
				{
					text = dxa.sa(text, "ȹƇƑ".Length);
				}
				xmlParser.fW(text);
				// Version 3 is the default; a version attribute that equals no entry of
				// versionNames leaves it in place.
				rssVersion = 3;
				xmlParser.XW("/");
				namespaces = xmlParser.Ly();
				string version = xmlParser.fm("version");
				for (int index = 0; index < versionNames.Length; index++)
				{
					if (versionNames[index].Equals(version))
					{
						rssVersion = index;
					}
				}
				LoadElements(null, xmlParser.lvr);
			}
			feedChanged = false;
		}

		/// <summary>
		/// Walks the child elements recursively. Children of image and textInput are attached to
		/// the channel itself, and other elements attach to the current parent, or are dropped when
		/// there is none at top level. With maxItems 2, a third item is still built and filled but
		/// never stored.
		/// </summary>
		private void LoadElements(deB parent, dFJ element)
		{
			for (dFJ child = element.EC(); child != null; child = child.ET())
			{
				string name = child.Ey();
				deB node = null;
				if (dxa.sF(name, "channel"))
				{
					channel.k(xmlParser, child, false);
					LoadElements(channel, child);
				}
				else if (dxa.sF(name, "image"))
				{
					LoadElements(channel, child);
				}
				else if (dxa.sF(name, "textInput"))
				{
					LoadElements(channel, child);
				}
				else if (dxa.sF(name, "item"))
				{
					node = new deH(xmlParser, child, false);
					if (maxItems == -1 || items.Count < maxItems)
					{
						items.Add(node);
					}
					LoadElements(node, child);
				}
				else
				{
					node = new deB(xmlParser, child, true);
					if (parent != null)
					{
						parent.Add(node);
					}
				}
			}
		}

		public override async Task G(int statusCode, string description)
		{
			if (events != null) events.FireConnected(statusCode, description);
		}

		public override void W(string connectionEvent, int statusCode, string description, string extra)
		{
			if (events != null)
			{
				events.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override async Task a(int statusCode, string description)
		{
			if (events != null)
			{
				events.FireDisconnected(statusCode, description);
			}
		}

		public override void NZ(int direction)
		{
			if (events != null)
			{
				events.FireStartTransfer(direction);
			}
		}

		/// <summary>
		/// Also passes this.gyl[direction].J(bytesTransferred) to the owner along with the raw
		/// count and the data.
		/// </summary>
		public override async Task G(int direction, long bytesTransferred, byte[] data)
		{
			if (events != null)
			{
				events.FireTransfer(direction, bytesTransferred, this.gyl[direction].J(bytesTransferred), data);
			}
		}

		public override void yU(int direction)
		{
			if (events != null)
			{
				events.FireEndTransfer(direction);
			}
		}

		public override void FireError(int errorCode, string description)
		{
			if (events != null)
			{
				events.FireError(errorCode, description);
			}
		}

		public override void K(string field, string value)
		{
			if (events != null)
			{
				events.FireHeader(field, value);
			}
		}

		public override void L(string location, bool[] accept)
		{
			if (events != null)
			{
				events.FireRedirect(location, accept);
			}
		}

		public override void M(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (events != null)
			{
				events.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void r(string httpVersion, int statusCode, string description)
		{
			if (events != null)
			{
				events.FireStatus(httpVersion, statusCode, description);
			}
		}

		public override void O(int logLevel, string message, string logType)
		{
			if (events != null)
			{
				events.FireLog(logLevel, message, logType);
			}
		}

		public void MM(string field, string value)
		{
			if (events != null)
			{
				events.FireOPMLHeader(field, value);
			}
		}

		public void U(int level, string text, string type, string title, string url, string xmlUrl, string htmlUrl, string created, string description, string otherAttrs)
		{
			if (events != null)
			{
				events.FireOPMLOutline(level, text, type, title, url, xmlUrl, htmlUrl, created, description, otherAttrs);
			}
		}

		/// <summary>
		/// The XML callbacks up to jC do nothing, except BB.
		/// </summary>
		public void BM(string text)
		{
		}

		public void Bp(string text)
		{
		}

		public void f(string ns, string element, string qualifiedName, bool isEmpty)
		{
		}

		public void BN(string prefix)
		{
		}

		public void jT(string element, string[] attributes)
		{
		}

		public void By(string text)
		{
		}

		public void BE(string text)
		{
		}

		/// <summary>
		/// Adds each processing instruction passed in to xmlProlog as &lt;?instruction?&gt;
		/// followed by CRLF.
		/// </summary>
		public void BB(string instruction)
		{
			xmlProlog = xmlProlog + "<?" + instruction + "?>\r\n";
		}

		public void jW(string sectionId, string text)
		{
		}

		public void a(string ns, string element, string qualifiedName, bool isEmpty)
		{
		}

		public void jC(string prefix, string uri)
		{
		}
	}
}
