namespace ipw240p {
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

/// <summary>
/// The AtomPub client implementation that reads, publishes and updates Atom feeds and entries.
/// </summary>
internal sealed partial class sh : aV
{
	// Handles the MaxEntries setting and passes any other setting to the base class.
	protected internal override async System.Threading.Tasks.Task<string> q(hus setting)
	{
		if (setting.l("MaxEntries"))
		{
			if (setting.y())
			{
				return this.efu.ToString();
			}
			this.efu = setting.t();
			return "";
		}
		return await base.q(setting);
	}

	// Resets the feed, its entries and both parsers.
	public override async System.Threading.Tasks.Task JT()
	{
		this.g = new sd();
		this.efm = new sJ(this.g.l());
		this.efn = new so();
		this.efo = hZ.bme;
		this.efl.Clear();

		await this.r.Ra();
		this.r.oA(true);
		await this.efp.Ra();
		this.efp.oA(true);
		this.r.Z("http://www.w3.org/2005/Atom");
		this.efp.Z("http://www.w3.org/2005/Atom");
	}

	// Frees all AtomPub resources.
	public override void P(bool disposing)
	{
		if (this.r != null)
		{
			this.r.Dispose();
		}
		if (this.efp != null)
		{
			this.efp.Dispose();
		}
		base.P(disposing);
	}

	// Returns the feed as a byte array, serializing it again if it has changed.
	public byte[] c()
	{
		if (this.HasChanges())
		{
			try
			{
				this.SerializeFeed();
			}
			catch (hua x)
			{
				this.efo = this.bmr.YJ(x.k());
			}
		}
		return this.efo;
	}

	// Signals whether or not the feed or any of its entries have been changed.
	private bool HasChanges()
	{
		if (this.g.eha)
		{
			return true;
		}
		for (int i = 0; i < this.efm.c(); i++)
		{
			if (((so)((hyB)this.efm).w(i)).ehe)
			{
				return true;
			}
		}
		return false;
	}

	// Sets the 'changed' flag of the feed and of all entries.
	private void SetChanged(bool changed)
	{
		this.g.eha = changed;
		for (int i = 0; i < this.efm.c(); i++)
		{
			((so)((hyB)this.efm).w(i)).ehe = changed;
		}
	}

	// Sets the content type.
	public override void Ja(string value)
	{
		this.eft = value;
	}

	// Returns the content type.
	public override string CT()
	{
		return this.eft;
	}

	// Sets the extra headers.
	public override void JR(string value)
	{
		this.efs = huu.v(value);
	}

	// Returns the extra headers.
	public override string CX()
	{
		return this.efs;
	}

	// Adds a namespace to the feed.
	public async System.Threading.Tasks.Task c(string prefix, string namespaceUri)
	{
		this.efl.Add(new hCw(namespaceUri, prefix));
	}

	// Sends a request with an empty body to the specified URL.
	public async System.Threading.Tasks.Task p(string url)
	{
		this.SetSlugHeader();
		base.Ja(this.eft);
		this.HT(hZ.bme);
		await this.Lh(url);
	}

	// Adds the Slug header to the extra headers.
	private void SetSlugHeader()
	{
		hyZ headers = new hyZ(this.efs);
		if (this.efr.Length > 0)
		{
			headers.So("Slug: " + this.efr + "\r\n");
		}
		base.JR(headers.y());
	}

	// Returns the value of the specified feed or entry property.
	public async System.Threading.Tasks.Task<string> v(string name)
	{
		if (this.r.R == null)
		{
			this.r.I(this.g.l());
		}
		if (name.StartsWith("/", System.StringComparison.Ordinal))
		{
			if ((!name.StartsWith("/feed/", System.StringComparison.Ordinal)) && (!name.StartsWith("/entry/", System.StringComparison.Ordinal)))
			{
				throw new hua(501, "Invalid property name");
			}
		}
		string attribute = "";
		int position;
		if (name.IndexOf("@", System.StringComparison.Ordinal) > 0)
		{
			position = name.IndexOf("@", System.StringComparison.Ordinal);
			// Check to make sure this @ is not in an escaped literal.
			if (huu.E(name, position - 1, position).Equals("["))
			{
				if (name.IndexOf("@", position + 1, System.StringComparison.Ordinal) > position)
				{
					position = name.IndexOf("@", position + 1, System.StringComparison.Ordinal);
					attribute = huu.qG(name, position + 1);
					name = huu.E(name, 0, position);
				}
			}
			else
			{
				attribute = huu.qG(name, position + 1);
				name = huu.E(name, 0, position);
			}
		}
		try
		{
			this.r.oS(name);
		}
		catch (Exception)
		{
			throw new hua(501, "Invalid property name");
		}
		string value = "";
		if (attribute.Length > 0)
		{
			hCn node = this.FindAttribute(this.r.ogt, attribute);
			if (node == null)
			{
				throw new hua(501, "Invalid property name");
			}
			value = node.k();
		}
		else
		{
			value = this.r.HH();
		}
		this.r.oS("/");
		return value;
	}

	private hCn FindAttribute(hyB attributes, string name)
	{
		for (int i = 0; i < attributes.Count; i++)
		{
			if (((hCn)attributes[i]).l().Equals(name))
			{
				return (hCn)attributes[i];
			}
		}
		return null;
	}

	// Retrieves a resource and parses it when the server returns an Atom document.
	public async System.Threading.Tasks.Task H(string url)
	{
		this.SetSlugHeader();
		base.Ja(this.eft);
		await this.LW(url);
		this.efo = this.CO();
		for (int i = 0; i < this.gqc.Count; i++)
		{
			if (this.gqc[i] != null)
			{
				aq header = (aq)this.gqc[i];
				if (huu.qm(header.g(), "content-type"))
				{
					if (huu.qm(header.A(), "application/atom+xml"))
					{
						this.O(this.CO());
					}
				}
			}
		}
	}

	// Sets the Content-Type header if it has not been explicitly set by the user.
	private void SetContentType()
	{
		if (this.eft.Length > 0)
		{
			base.Ja(this.eft);
		}
		else if ((this.efq.Length > 0) && (new hyM(this.efq).M()))
		{
			string extension = huu.qG(this.efq, this.efq.LastIndexOf('.') + 1).ToLower(CultureInfo.InvariantCulture);
			// Note that this not intended to be a complete list of file extensions/Content-Types.
			if (extension.Equals("htm"))
				base.Ja("text/html");
			else if (extension.Equals("txt"))
				base.Ja("text/plain");
			else if (extension.Equals("jpg"))
				base.Ja("image/jpg");
			else if (extension.Equals("gif"))
				base.Ja("image/gif");
			else if (extension.Equals("bmp"))
				base.Ja("image/bmp");
			else if (extension.Equals("png"))
				base.Ja("image/png");
			else if (extension.Equals("exe"))
				base.Ja("application/stream");
		}
		else if (this.efq.Length > 0)
		{
			base.Ja(this.eft);
		}
		else
		{
			base.Ja("application/atom+xml");
		}
	}

	// Posts the file or the current entry to the specified URL.
	public async System.Threading.Tasks.Task U(string url)
	{
		this.SetSlugHeader();
		this.SetContentType();
		if (this.efq.Length > 0)
		{
			if (!new hyM(this.efq).M())
			{
				throw new hua(303, "Cannot find file \"" + this.efq + "\".");
			}
			base.D(this.efq);
			this.HT(hZ.bme);
			await this.LS(url);
			base.D("");
		}
		else
		{
			this.EnsureAtomNamespace();
			this.efn.c((hyB) this.efl.Clone());
			huT body = new huT();
			this.efn.A(body);
			this.HT(body.y());
			await this.LS(url);

			await this.efp.AQ(this.bmr.YX(this.CO()));
			this.efn = new so(this.efp.R, this.efp.R.v(), -1, this.efp.RN());
			this.efm.Clear();
			this.efm.Add(new so(this.efp.R, this.efp.R.v(), -1, this.efp.RN()));
		}
		this.efo = this.CO();
	}

	// Puts the file or the current entry to the specified URL.
	public async System.Threading.Tasks.Task j(string url)
	{
		this.SetSlugHeader();
		this.SetContentType();
		if (this.efq.Length > 0)
		{
			if (!new hyM(this.efq).M())
			{
				throw new hua(303, "Cannot find file \"" + this.efq + "\".");
			}
			base.D(this.efq);
			this.HT(hZ.bme);
			await this.LY(url);
			base.D("");
		}
		else
		{
			this.EnsureAtomNamespace();
			this.efn.c((hyB) this.efl.Clone());
			huT body = new huT();
			this.efn.A(body);
			this.HT(body.y());
			await this.LY(url);

			await this.efp.AQ(this.bmr.YX(this.CO()));
			this.efn = new so(this.efp.R, this.efp.R.v(), -1, this.efp.RN());
			this.efm.Clear();
			this.efm.Add(new so(this.efp.R, this.efp.R.v(), -1, this.efp.RN()));
		}
		this.efo = this.CO();
	}

	// Sets the value of the specified feed property.
	public async System.Threading.Tasks.Task n(string name, string value)
	{
		if (name.StartsWith("/", System.StringComparison.Ordinal))
		{
			if (!name.StartsWith("/feed/", System.StringComparison.Ordinal))
			{
				throw new hua(501, "Invalid property name");
			}
			name = huu.qG(name, ("/feed/").Length);
		}
		this.g.A(name, value);
	}

	// Writes the feed to the specified file.
	public async System.Threading.Tasks.Task I(string fileName)
	{
		this.SerializeFeed();
		try
		{
			hap stream = (hap)(Stream)new hya(new haq(fileName));
			byte[] data = this.c();
			await stream.LT(data, 0, data.Length);
			stream.Cm();
		}
		catch (IOException)
		{
			throw new hua(304, "Can't write to file \"" + fileName + "\".");
		}
	}

	// Loads the feed from the specified URL.
	public async System.Threading.Tasks.Task A(string url)
	{
		await this.JT();
		this.SetChanged(false);
		await this.r.Ax(url);
		this.r.oS("/");
		this.efl = this.r.RC();
		// Get the rest of the feed-specific info.
		this.r.oS("/feed");
		this.g.l(this.r.R);
		this.efm = new sJ(this.r.R);
		hCa node = this.r.R.Q();
		int index = 0;
		while (node != null)
		{
			if (huu.qm("entry", node.l()))
			{
				if ((this.efu == -1) || (this.efm.c() < this.efu))
				{
					this.efm.w(new so(node, this.r.R, index, ""));
				}
			}
			index++;
			node = node.O();
		}
		this.SetChanged(false);
	}

	// Retrieves a resource and parses it when the response is not empty.
	public async System.Threading.Tasks.Task t(string url)
	{
		this.SetSlugHeader();
		base.Ja(this.eft);
		await this.LW(url);
		this.efo = this.CO();
		if ((this.efo != null) && (this.efo.Length != 0))
		{
			this.O(this.efo);
		}
	}

	// Handles feeds of multiple ATOM entries, including the extra
	// Feed-Level properties.
	protected internal void O(byte[] data)
	{
		hyf.A(this.JT());
		this.efo = data;

		if (huT.hN(data, u))
			this.ParseFeed(this.bmr.A(data, u.Length, data.Length - u.Length));
		else
			this.ParseFeed(this.bmr.YX(data));
	}

	// Parses a feed document.
	private void ParseFeed(string text)
	{
		this.SetChanged(false);
		// Parse feed.
		this.r.AW(text);
		this.r.oS("/");
		this.efl = this.r.RC();
		// check if feed, or entry
		if (this.r.Rw().Equals("entry"))
		{
			// Get the entry, which is the current node.
			this.r.oS("/entry");
			// Place in FeedNode Entry collection.
			this.efm = new sJ(this.r.R);
			this.efm.w(new so(this.r.R, this.r.R, 0, ""));
		}
		else
		{
			// Get the rest of the feed-specific info.
			try
			{
				this.r.oS("/feed");
			}
			catch (Exception)
			{
				throw new hua("Invalid feed: feed element not found.");
			}
			this.g.l(this.r.R);
			this.efm = new sJ(this.r.R);
			hCa node = this.r.R.Q();
			int index = 0;
			while (node != null)
			{
				if (huu.qm("entry", node.l()))
				{
					if ((this.efu == -1) || (this.efm.c() < this.efu))
					{
						this.efm.w(new so(node, this.r.R, index, ""));
					}
				}
				index++;
				node = node.O();
			}
		}
		this.SetChanged(false);
	}

	static sh()
	{
		u = new byte[] {(byte)0xef, (byte)0xbb, (byte)0xbf};
		efk = "xmlns";
	}

	// Ensures the Atom namespace exists.
	private void EnsureAtomNamespace()
	{
		for (int i = 0; i < this.efl.Count; i++)
		{
			hCw ns = (hCw) this.efl[i];
			if ("http://www.w3.org/2005/Atom".Equals(ns.B()) || sh.efk.Equals(ns.g()))
			{
				return;
			}
		}
		this.efl.Add(new hCw("http://www.w3.org/2005/Atom", sh.efk));
	}

	// Serializes a feed into a byte array.
	private void SerializeFeed()
	{
		huT builder = new huT();
		builder.g("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
		this.EnsureAtomNamespace(); // We have to be sure the atom ns exists.
		for (int i = 0; i < this.efl.Count; i++)
		{
			hCw ns = (hCw) this.efl[i];
			builder.c(" xmlns");
			if (!ns.g().Equals(sh.efk))
			{
				builder.c(":");
				builder.c(ns.g());
			}
			builder.c("=\"");
			builder.c(ns.B());
			builder.c("\"");
		}
		builder.c(">");
		this.g.dP(builder);
		builder.c("\r\n</feed>");
		this.efo = builder.y();
		this.SetChanged(false);
	}

	// Forwards the event to the listener.
	public override async System.Threading.Tasks.Task V(int connectionId, string message)
	{
		if (this.efv != null)
			this.efv.s(connectionId, message);
	}

	// Forwards the event to the listener.
	public override void K(string text, int level, string message, string detail)
	{
		if (this.efv != null)
		{
			this.efv.s(text, level, message);
		}
	}

	// Lets the base class handle the redirect, then forwards the event to the listener.
	public override async System.Threading.Tasks.Task i(int code, string location)
	{
		await base.i(code, location);
		if (this.efv != null)
		{
			this.efv.C(code, location);
		}
	}

	// Forwards the event to the listener.
	public override void JN(int connectionId)
	{
		if (this.efv != null)
		{
			this.efv.o(connectionId);
		}
	}

	// Forwards the event to the listener.
	public override void V(int connectionId, long bytesTransferred, byte[] text)
	{
		if (this.efv != null)
		{
			this.efv.s(connectionId, bytesTransferred, this.iez[connectionId].p(bytesTransferred), text);
		}
	}

	// Forwards the event to the listener.
	public override void Jz(int connectionId)
	{
		if (this.efv != null)
		{
			this.efv.E(connectionId);
		}
	}

	// Forwards the event to the listener.
	public override void T(int connectionId, string text)
	{
		if (this.efv != null)
		{
			this.efv.K(connectionId, text);
		}
	}

	// Forwards the event to the listener.
	public override void R(string field, string value)
	{
		if (this.efv != null)
		{
			this.efv.x(field, value);
		}
	}

	// Forwards the event to the listener.
	public override void N(string field, bool[] flags)
	{
		if (this.efv != null)
		{
			this.efv.B(field, flags);
		}
	}

	// Forwards the event to the listener.
	public override void X(string first, string second, string third, string fourth, string fifth, bool flag)
	{
		if (this.efv != null)
		{
			this.efv.s(first, second, third, fourth, fifth, flag);
		}
	}

	// Forwards the event to the listener.
	public override void G(string text, int code, string description)
	{
		if (this.efv != null)
		{
			this.efv.C(text, code, description);
		}
	}

	// Forwards the event to the listener.
	public override void b(int connectionId, string text, string message)
	{
		if (this.efv != null)
		{
			this.efv.q(connectionId, text, message);
		}
	}
}

}
