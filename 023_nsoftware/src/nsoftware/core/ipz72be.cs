/*
 * Reads, writes, appends to and deletes entries from an archive, which is either a file named by
 * cv or a byte array, using the entry lists inherited from ipz72bx. ab() opens the archive through
 * dr and fills the per-entry lists with LoadEntries. y() writes every selected entry to a new
 * writer. a(fp, an), e(p) and b(rp) reopen dr to change an existing archive, then call ab() again
 * so the lists match the file. Every write goes through WriteEntry, which copies one source file
 * in ipz72ap.cn-sized blocks and stops early once the d flag on ipz72ap is set.
 */
namespace nsoftware.core {
using System;

using nsoftware.core.j2cs;
internal class ipz72be : ipz72bx, ipz72v
{
	/// <summary>
	/// Archive bytes held in memory. When they are non-empty, ab() reads from them instead of the
	/// cv file, and append and delete report errors 121 and 122.
	/// </summary>
	byte[] inMemoryArchive = null;

	/// <summary>
	/// Current reader or updater. ab() creates it as an ipz72ca, while the append paths replace it
	/// with an ipz72y and cast it back to that type.
	/// </summary>
	protected internal ipz72ca dr;

	/// <summary>
	/// Per-entry comment strings, kept the same length as the other entry lists by ac and
	/// LoadEntries.
	/// </summary>
	protected internal nsoftware.core.j2cs.ipz72a dt = new nsoftware.core.j2cs.ipz72a();

	/// <summary>
	/// Archive-level string. It is taken from the reader's hy on load and handed to writers through
	/// p() in y() and in the append paths.
	/// </summary>
	protected internal nsoftware.core.j2cs.ipz72i du = nsoftware.core.j2cs.ipz72i.a("");

	internal bool markAsText = false;

	internal bool enableStreamingEncryption = false;

	internal bool generateUniqueKeys = false;

	nsoftware.core.j2cs.ipz72i password = nsoftware.core.j2cs.ipz72i.a("");

	int encryptionAlgorithm = 0;

	/// <summary>
	/// Passed to the writer's i() at the start of y(); v() resets it to zero.
	/// </summary>
	long startingOffset = 0;

	public ipz72be(Object fac, Object owner) : base(owner)
	{

		if (fac is ipz72a0)
		{
			co = (ipz72a0)fac;
		}
	}

	/// <summary>
	/// Resizing dt here as well keeps the entry comments aligned with the base class's per-entry
	/// lists.
	/// </summary>
	public override void ac(int nIndex)
	{
		base.ac(nIndex);
		dt.b(nIndex);
	}

	public void af(byte[] data, int dataLength, int dataOffset)
	{
		a(data, dataOffset, cv, ct);
	}

	public void a(long value)
	{
		startingOffset = value;
	}

	public long o()
	{
		long tStartingOffset = startingOffset;
		return tStartingOffset;
	}

	internal bool j()
	{
		bool tabort = ((ipz72ap)(this)).d;
		return tabort;
	}
	
	/// <summary>
	/// Reads the whole file once in ipz72ap.cn-sized blocks through an ipz72b2 and returns its a7()
	/// value. It is used only for password-protected entries with algorithm 0, so those files are
	/// read twice.
	/// </summary>
	long ComputeCrc(nsoftware.core.j2cs.ipz72i fn)
	{

		nsoftware.core.j2cs.ipz72n fis = new nsoftware.core.j2cs.ipz72n(nsoftware.core.j2cs.ipz72i.a(fn));
		byte[] buf = new byte[unchecked((int) ipz72ap.cn)];
		int len = 0;
		ipz72b2 crc = new ipz72b2();
		while ((len = fis.a5(buf, 0, ipz72ap.cn)) != -1)
		{
			crc.a8(buf, 0, len);
		}

		fis.at();
		long ret = crc.a7();
		return ret;
	}

	public nsoftware.core.j2cs.ipz72i p()
	{
		nsoftware.core.j2cs.ipz72i tAddingComment = password;
		return tAddingComment;
	}
	
	/// <summary>
	/// A null or empty value turns encryption off, because every write path compares password with
	/// the empty string before passing key bytes.
	/// </summary>
	public virtual void d(nsoftware.core.j2cs.ipz72i value)
	{
		if (value == null)
		{
			value = nsoftware.core.j2cs.ipz72i.a("");
		}
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}

		password = value;
	}

	public int k()
	{
		int tAddingCompressionAlgorithm = encryptionAlgorithm;
		return tAddingCompressionAlgorithm;
	}
	/// <summary>
	/// Value 1 turns generateUniqueKeys off, and values 2 and 3 turn it on. Value 0 or any other
	/// value leaves it unchanged, and a later b(bool) call still overrides it.
	/// </summary>
	public void b(int value)
	{

		encryptionAlgorithm = value;

		if (value == 1)
		{
			generateUniqueKeys = false;
		}

		if (value == 2)
		{
			generateUniqueKeys = true;
		}

		if (value == 3)
		{
			generateUniqueKeys = true;
		}
	}

	public nsoftware.core.j2cs.ipz72i m()
	{
		nsoftware.core.j2cs.ipz72i tAddingPassword = du;
		return tAddingPassword;
	}
	public void c(nsoftware.core.j2cs.ipz72i value)
	{
		if (value == null)
		{
			value = nsoftware.core.j2cs.ipz72i.a("");
		}
		du = value;
	}

	public void a(int nIndex, nsoftware.core.j2cs.ipz72i value)
	{
		if (value == null)
		{
			value = nsoftware.core.j2cs.ipz72i.a("");
		}
		if (nIndex < 0 || nIndex >= cz)
		{
		    e(117, nsoftware.core.j2cs.ipz72i.a("Index out of range."));
		}
		dt.a(nIndex, value);
	}

	/// <summary>
	/// An out-of-range index gives an empty string rather than an error, unlike the setter above. A
	/// slot that was never set returns ipz72a4.d.
	/// </summary>
	public nsoftware.core.j2cs.ipz72i a(int nIndex)
	{
		nsoftware.core.j2cs.ipz72i tEntryComment;
		if (nIndex < 0 || nIndex >= cz)
		{
			tEntryComment = nsoftware.core.j2cs.ipz72i.a("");
		}
		else
		{
			nsoftware.core.j2cs.ipz72i tStored = (nsoftware.core.j2cs.ipz72i)dt.c(nIndex);
			tEntryComment = tStored == null ? ipz72a4.d : tStored;
		}
		return tEntryComment;
	}
	
	/// <summary>
	/// An empty password gives an empty array. Otherwise the bytes come from ipz72a1.b when the c
	/// string on ipz72ap is empty, or from ipz72a1.a combined with that string when it is set.
	/// </summary>
	byte[] GetPasswordBytes()
	{

		byte[] tPassBytes;
		if (password.c(""))
		{
			tPassBytes = new byte[0];
		}
		else if (((ipz72ap)this).c.c(""))
		{
			tPassBytes = ipz72a1.b(password);
		}
		else
		{
			tPassBytes = ipz72a1.a(nsoftware.core.j2cs.ipz72i.a(password), nsoftware.core.j2cs.ipz72i.a(((ipz72ap)this).c));
		}

		return tPassBytes;
	}
	
	public void c(bool value)
	{
		markAsText = value;
	}

	public bool s()
	{
		bool tMarkAsText = markAsText;
		return tMarkAsText;
	}

	public void a(bool value)
	{
		enableStreamingEncryption = value;
	}

	public bool l()
	{
		bool tArchiveEnableStreamingEncryption = enableStreamingEncryption;
		return tArchiveEnableStreamingEncryption;
	}
	
	public void b(bool value)
	{
		generateUniqueKeys = value;
	}

	public bool r()
	{
		bool tArchiveAESGenerateVectors = generateUniqueKeys;
		return tArchiveAESGenerateVectors;
	}

	/// <summary>
	/// Clears the in-memory bytes so that a later ab() reads the named file instead.
	/// </summary>
	public override void a0(nsoftware.core.j2cs.ipz72i value)
	{
		base.a0(value);
		inMemoryArchive = null;
	}

	/// <summary>
	/// ac() and ak() clear the inherited entry lists before the bytes are stored. cv is then
	/// emptied, so only one of the two archive sources is ever in use.
	/// </summary>
	public void a(byte[] value)
	{
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}


		try
		{
			ac();
			ak();
			inMemoryArchive = value;
			cv = nsoftware.core.j2cs.ipz72i.a("");
		}
		catch (System.IO.IOException ioException)
		{
			base.a(ioException);
		}

	}
	
	public void a(byte[] IABytes, int IAOffset, int IALength)
	{
		a(ipz72a1.b(IABytes, IAOffset, IALength));
	}

	/// <summary>
	/// Handles four settings by name and passes any other name to the base class. When A_0.a() is
	/// true, the current value is returned as text; otherwise the value is read from A_0 and an
	/// empty string is returned.
	/// </summary>
	protected internal override nsoftware.core.j2cs.ipz72i a1(ipz72ai A_0)
	{
		nsoftware.core.j2cs.ipz72i tprops = null;

		if (A_0.a(nsoftware.core.j2cs.ipz72i.a("StartingOffset")))
		{
			if (A_0.a())
			{
				tprops = nsoftware.core.j2cs.ipz72i.a("" + o());
			}
			else
			{
				a(A_0.e());
				tprops = nsoftware.core.j2cs.ipz72i.a("");
			}
		}
		else if (A_0.a(nsoftware.core.j2cs.ipz72i.a("markastext")))
		{
			if (A_0.a())
			{
				tprops = nsoftware.core.j2cs.ipz72i.a("" + s());
			}
			else
			{
				c(A_0.d());
				tprops = nsoftware.core.j2cs.ipz72i.a("");
			}
		}
		else if (A_0.a(nsoftware.core.j2cs.ipz72i.a("enablestreamingencryption")))
		{
			if (A_0.a())
			{
				tprops = nsoftware.core.j2cs.ipz72i.a("" + l());
			}
			else
			{
				a(A_0.d());
				tprops = nsoftware.core.j2cs.ipz72i.a("");
			}
		}
		else if (A_0.a(nsoftware.core.j2cs.ipz72i.a("aesgenerateuniquekeys")))
		{
			if (A_0.a())
			{
				tprops = nsoftware.core.j2cs.ipz72i.a("" + r());
			}
			else
			{
				b(A_0.d());
				tprops = nsoftware.core.j2cs.ipz72i.a("");
			}
		}
		else
		{
			tprops = base.a1(A_0);
		}
		return tprops;
	}

	/// <summary>
	/// Builds one entry for filePath under entryName, writes its header to writer, then copies the
	/// file bytes after it. It returns null when d stops the copy, and then writer.m() is not
	/// called.
	/// </summary>
	ipz72a WriteEntry(nsoftware.core.j2cs.ipz72i entryName, nsoftware.core.j2cs.ipz72i filePath, int osAttrs, nsoftware.core.j2cs.ipz72i comment, ipz72ar writer)
	{
		// Progress events during the copy are raised only for an ipz72ao writer, which y() uses
		// when cs is false.
		bool tFireData = writer is ipz72ao;
		ipz72a tEntry = new ipz72a(entryName);
		tEntry.b(new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(filePath)).j());
		tEntry.c(osAttrs);
		tEntry.a(comment);
		tEntry.b(s());

		// When f(filePath) holds, the entry gets f(0), b(10) and zero for both sizes, and no file
		// bytes follow its header.
		if (f(filePath))
		{
			tEntry.f(0);
			tEntry.b(10);
			tEntry.a(0L);
			tEntry.d(0L);
			writer.l(tEntry);
		}
		else
		{
			if (cr == 0)
			{
				tEntry.f(0);
				tEntry.b(10);
			}
			else
			{
				tEntry.f(8);
				writer.j(cr);
			}

			// With algorithm 0, ComputeCrc reads the file before the header is written, so the CRC
			// is already set when writer.l runs.
			if (!password.c(""))
			{
				tEntry.c(true);
				if (encryptionAlgorithm == 0)
				{
					tEntry.c(ComputeCrc(filePath));
				}
				else
				{
					tEntry.e(encryptionAlgorithm);
				}
			}

			// A source larger than ipz72k.a marks the entry with a(true) before its header is
			// written.
			if (new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(filePath)).i() > ipz72k.a)
			{
				tEntry.a(true);
			}

			writer.l(tEntry);

			nsoftware.core.j2cs.ipz72n fis = new nsoftware.core.j2cs.ipz72n(nsoftware.core.j2cs.ipz72i.a(filePath));
			byte[] tBlock = new byte[unchecked((int) ipz72ap.cn)];
			int tCount = 0;
			// The loop ends at end of file, when a5 returns -1, or as soon as d is set. Each block
			// adds to ct and is followed by o(0).
			while ((tCount = fis.a5(tBlock, 0, ipz72ap.cn)) != -1 && !((ipz72ap)this).d)
			{
				ct += tCount;
				if (tFireData)
				{
					a(null, 0, cv, ct);
				}
				writer.@as(tBlock, 0, tCount);
				o(0);
			}
			fis.at();

			if (((ipz72ap)this).d)
			{
				return null;
			}
			writer.m();
		}

		return tEntry;
	}

	/// <summary>
	/// Calls m(nIndex), then writes entry nIndex to sec, skipping it silently when a(path, index)
	/// is true. The returned entry is read only while d is clear, which is exactly when WriteEntry
	/// did not return null; its a() and p() values then replace cx and cy.
	/// </summary>
	protected internal virtual void c(int nIndex, ipz72ar sec)
	{
		m(nIndex);

		if (a((nsoftware.core.j2cs.ipz72i)db.c(nIndex), nIndex))
		{
			return;
		}

		int tOSAttrs = ((ipz72b6)dc.c(nIndex)).a();

		ipz72a tCADEntry = WriteEntry((nsoftware.core.j2cs.ipz72i)da.c(nIndex), (nsoftware.core.j2cs.ipz72i)db.c(nIndex), tOSAttrs, a(nIndex), sec);
		if (!((ipz72ap)this).d)
		{
			cx[nIndex] = tCADEntry.a();
			cy[nIndex] = tCADEntry.p();
			l(nIndex);
		}
	}

	/// <summary>
	/// Appends every file matched by p. A temporary ipz72be with the same settings expands p
	/// through i(), and its entry lists drive the loop. Their summed sizes, added to the archive's
	/// size, decide whether g(true) is set.
	/// </summary>
	public void e(nsoftware.core.j2cs.ipz72i p)
	{
		ipz72be tInArc = new ipz72be(co, new Object());
		tInArc.d(ae());
		tInArc.i(p);
		tInArc.df = df;
		tInArc.j(af());
		tInArc.a0(n());

		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}


		try
		{

			tInArc.ct = 0;
			tInArc.cu = 0;
			for (int i1 = 0; i1 < tInArc.ad(); ++i1)
			{
				tInArc.cu += tInArc.j(i1);
			}

			((ipz72ap)this).d = false; ((ipz72ap)(tInArc)).d = false;
			// If the archive is already open (cm is 1) and dr.i() is false, dr is closed and
			// reopened as an updater. Otherwise the entry lists are first loaded from the new
			// updater.
			if (cm == 1 && !(dr.i()))
			{
				q();
				dr = new ipz72y(cv, ((ipz72ap)this).c, co);
			}
			else
			{
				cm = 1;
				dr = new ipz72y(cv, ((ipz72ap)this).c, co);
				LoadEntries(dr);
			}

			((ipz72y)dr).h(generateUniqueKeys);

			((ipz72y)dr).p(m());

			if (new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv)).i() + tInArc.cu > ipz72k.a)
			{
				((ipz72y)dr).g(true);
			}

			// Example: 65000 existing entries plus 600 matched files give 65600, which is above
			// 65534, so g(true) is set.
			if (cz + tInArc.cz > 65534)
			{
				((ipz72y)dr).g(true);
			}
			cm = 2;

			if (!password.c(""))
			{
				dr.o(GetPasswordBytes());
			}

			for (int i = 0; i < tInArc.ad(); ++i)
			{
				nsoftware.core.j2cs.ipz72p tFile = new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(tInArc.i(i)));
				int tFileAttrs = base.a(tFile);

				// Entries where h(i) holds or a(path, i) is true are skipped. Appended entries
				// always get an empty comment.
				if (!tInArc.h(i) && !a((nsoftware.core.j2cs.ipz72i)tInArc.db.c(i), i))
				{
					int tOSAttrs = ((ipz72b6)tInArc.dc.c(i)).a();

					WriteEntry((nsoftware.core.j2cs.ipz72i)tInArc.da.c(i), (nsoftware.core.j2cs.ipz72i)tInArc.db.c(i), tOSAttrs, nsoftware.core.j2cs.ipz72i.a(""), (ipz72ar)(ipz72y)(dr));
				}
			}
			// The updater's a() is called when the write was stopped, and n() otherwise. dr is
			// then closed and, unless stopped, ab() reloads the lists from the updated file.
			if (((ipz72ap)this).d)
			{
				((ipz72y)dr).a();
			}
			else
			{
				((ipz72y)dr).n();
			}
			q();
			cm = 0;

			if (!((ipz72ap)this).d)
			{
				ab();
			}
			((ipz72ap)this).d = false;
		}
		catch (System.IO.IOException ioException)
		{
			base.a(ioException);
		}
		finally
		{
			// A cm left at 2 by an early exit is reset to 0, while a value of 1 is kept.
			if (cm != 1)
			{
				cm = 0;
			}
		}
	}

	/// <summary>
	/// Adds the single file fp under the name an. A path containing *, ?, &lt;, &gt; or | is passed
	/// to e(fp) as a pattern instead.
	/// </summary>
	public void a(nsoftware.core.j2cs.ipz72i fp, nsoftware.core.j2cs.ipz72i an)
	{
		if (fp.f("*") != -1 || fp.f("?") != -1 || fp.f("<") != -1 || fp.f(">") != -1 || fp.f("|") != -1)
		{
			e(fp);
			return;
		}
		
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}
 
		if (inMemoryArchive != null && inMemoryArchive.Length != 0)
		{
		    e(121, nsoftware.core.j2cs.ipz72i.a("Append not supported for in-memory archives."));
		}
		
	
		try
		{
			ct = 0;

			((ipz72ap)this).d = false;

			nsoftware.core.j2cs.ipz72p act = new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(fp));

			// A missing source file throws an IOException, which the catch below passes to base.a.
			if (!(act.e()))
			{
				throw new System.IO.IOException(nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a("File "), fp), nsoftware.core.j2cs.ipz72i.a(" does not exist."))));
			}

			cu = act.i();

			int tOSAttrs = base.a(act);

			if (cm == 1 && !(dr.i()))
			{
				q();
				dr = new ipz72y(cv, ((ipz72ap)this).c, co);
			}
			else
			{
				cm = 1;
				dr = new ipz72y(cv, ((ipz72ap)this).c, co);
				LoadEntries(dr);
			}

			((ipz72y)dr).p(m());

			if (new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv)).i() + new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(fp)).i() > ipz72k.a)
			{
				((ipz72y)dr).g(true);
			}

			// This test is cz + 1 >= 65534, so g(true) is already set when 65533 entries are
			// present.
			if (cz + 1 >= 65534)
			{
				((ipz72y)dr).g(true);
			}

			cm = 2;

			if (!password.c(""))
			{
				dr.o(GetPasswordBytes());
			}

			WriteEntry(an, fp, tOSAttrs, nsoftware.core.j2cs.ipz72i.a(""), (ipz72ar)(ipz72y)(dr));

			if (((ipz72ap)this).d)
			{
				((ipz72y)dr).a();
			}
			else
			{
				((ipz72y)dr).n();
			}

			q();

			cm = 0;
			if (!((ipz72ap)this).d)
			{
				ab();
			}
			((ipz72ap)this).d = false;

		}
		catch (System.IO.IOException ioException)
		{
			base.a(ioException);
		}
		finally
		{
			if (cm != 1)
			{
				cm = 0;
			}
		}
	}

	/// <summary>
	/// Removes entries whose da name matches rp and does not match de. The archive is reloaded
	/// first so matching runs on the current entries. dr.a then rewrites the archive from the flag
	/// list, and ab() reloads it unless stopped.
	/// </summary>
	public void b(nsoftware.core.j2cs.ipz72i rp)
	{
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}

		if (inMemoryArchive != null && inMemoryArchive.Length != 0)
		{
		    e(122, nsoftware.core.j2cs.ipz72i.a("Delete not supported for in-memory archives."));
		}

		try
		{
			ab();

			dr.g();

			cm = 2;

			bool[] tDeleteList = new bool[unchecked((int) cz)];
			for (int i1 = 0; i1 < cz; ++i1)
			{
				tDeleteList[i1] = a((nsoftware.core.j2cs.ipz72i)da.c(i1), rp, false) && !a((nsoftware.core.j2cs.ipz72i)da.c(i1), de, false);
			}

			dr.a(tDeleteList, this);

			cm = 1;

			if (!((ipz72ap)this).d)
			{
				ab();
			}

			((ipz72ap)this).d = false;
		}
		catch (System.IO.IOException ioException)
		{
			base.a(ioException);
		}
		finally
		{
			if (cm != 1)
			{
				cm = 0;
			}
		}
	}

	/// <summary>
	/// Writes every entry whose dd flag is set, and a2() can cancel the whole call. When cs is set
	/// the writer is an ipz72m, over cv or over null if cv is empty. Otherwise it is an ipz72ao
	/// opened on cv in "rw" mode.
	/// </summary>
	public override void y()
	{
		ipz72ar tar = null;

		try
		{
			if (!a2())
			{
				return;
			}
			
			cm = 2;

			nsoftware.core.j2cs.ipz72p tFile = cv.c("") ? null : new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv));
			if (cs && tFile == null)
			{
				tar = new ipz72m(null, ((ipz72ap)this).c, this);
			}
			else if (cs)
			{
				tar = new ipz72m(new nsoftware.core.j2cs.ipz72d(tFile), ((ipz72ap)this).c, this);
			}
			else
			{
				tar = new ipz72ao(new nsoftware.core.j2cs.ipz72c(tFile, nsoftware.core.j2cs.ipz72i.a("rw")), ((ipz72ap)this).c);
			}
			
			tar.i(o());

			tar.k(true);
			tar.p(du);

			if (cu > ipz72k.a)
			{
				tar.g(true);
			}

			if (cz >= 65534)
			{
				tar.g(true);
			}
			tar.h(generateUniqueKeys);

			// Encrypting while cs is set requires enableStreamingEncryption; without it, error 106
			// is reported.
			if (!password.c("") && cs && !enableStreamingEncryption)
			{
				e(106, nsoftware.core.j2cs.ipz72i.a("Streaming not supported while encrypting zip files."));
			}
			tar.o(GetPasswordBytes());

			for (int i = 0; i < cz; ++i)
			{
				if (dd[i] && !((ipz72ap)this).d)
				{
					c(i, tar);
				}
			}

			if (!((ipz72ap)this).d)
			{
				tar.n();
			}
			tar.at();
		}
		catch (Exception e)
		{
			try
			{
				if (tar != null) tar.at();
			}
			catch (Exception) { }
			cm = 0;
			if (e is System.IO.IOException)
			{
				base.a((System.IO.IOException)e);
			}
			else
			{
				if (e is ipz72b3)
				{
					throw (ipz72b3)e;
				}
				throw new ipz72b3(nsoftware.core.j2cs.ipz72i.a("Unknown exception type"));
			}
		}
		cm = 0;
		// After a stopped write, the partial cv file is deleted, ignoring any failure, and v()
		// resets the settings.
		if (((ipz72ap)this).d)
		{
			try
			{
				new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv)).c();
			}
			catch (Exception)
			{
			}
			v();
		}
	}

	/// <summary>
	/// Sizes da, db, dc and dt to tIn.k and fills each index from tIn.b(i). cx and cy are replaced
	/// with new arrays, so earlier values are discarded.
	/// </summary>
	void LoadEntries(ipz72ca tIn)
	{
		cz = tIn.k;
		da.b(cz);
		db.b(cz);
		dc.b(cz);
		dt.b(cz);

		cx = new long[unchecked((int) cz)];
		cy = new long[unchecked((int) cz)];
		for (int i = 0; i < tIn.k; ++i)
		{
			ipz72a cada = tIn.b(i);
			da.a(i, n(cada.i()).a('\u00A0', 'á'));
			db.a(i, q(cada.i()).a('\u00A0', 'á'));
			cx[i] = cada.a();
			cy[i] = cada.p();
			dc.a(i, new ipz72b6(cada.d()));
			dt.a(i, cada.v());
		}
		du = tIn.hy;
	}

	/// <summary>
	/// Reopens dr on either the cv file or the in-memory bytes, closing any previous dr first. An
	/// empty cv with no in-memory bytes reports error 119. On an IOException the entry lists are
	/// emptied before the error is passed on.
	/// </summary>
	public override void ab()
	{
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}

		cm = 1;

		try
		{
			if (dr != null)
			{
				q();
			}
			if (inMemoryArchive == null || inMemoryArchive.Length == 0)
			{
				if (cv.c(""))
				{
				    e(119, nsoftware.core.j2cs.ipz72i.a("A valid archive filename must be specified."));
				}

				dr = new ipz72ca(cv, ((ipz72ap)this).c, co);
			}
			else
			{
				dr = new ipz72ca(inMemoryArchive, ((ipz72ap)this).c, co);
			}

			LoadEntries(dr);

			dr.c();
		}
		catch (System.IO.IOException ioException)
		{
			
			ac(0);
			ak();
			base.a(ioException);
		}
	}

	protected internal override void u()
	{
		if (!password.c(""))
		{
			dr.o(GetPasswordBytes());
		}
	}
	

	protected internal override void x()
	{
		dr.g();
	}

	protected internal override void w()
	{
		dr.c();
	}

	protected internal void q()
	{
		dr.f();
	}

	/// <summary>
	/// Extracts entry nIndex under cw. If the entry's d() value has bit 16 set, the code only
	/// creates the directory cw plus the db path, reporting error 113 on failure.
	/// </summary>
	protected internal override void ae(int nIndex)
	{
		try
		{
			ipz72a ta = dr.b(nIndex);

			if ((ta.d() & 16) != 0)
			{
				nsoftware.core.j2cs.ipz72i tDir = nsoftware.core.j2cs.ipz72i.a(cw, (nsoftware.core.j2cs.ipz72i)db.c(nIndex));
				bool result = new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(tDir)).h();
				if (!result)
				{
				    e(113, nsoftware.core.j2cs.ipz72i.a("Failed to create necessary directories."));
				}
			}
			else
			{
				bool tSETSResult = a((nsoftware.core.j2cs.ipz72i)db.c(nIndex), (nsoftware.core.j2cs.ipz72i)da.c(nIndex), dr.c(nIndex), dr.b(nIndex).l(), nIndex);

				// f(nIndex) is applied to the written file only when extraction succeeded, d is
				// clear and the db path is non-empty.
				if (tSETSResult && !((ipz72ap)this).d && !(((nsoftware.core.j2cs.ipz72i)db.c(nIndex)).c("")))
				{
					a(new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a(cw, (nsoftware.core.j2cs.ipz72i)db.c(nIndex)))), f(nIndex));
				}
			}
		}
		catch (System.IO.IOException ioException)
		{
			base.a(ioException);
		}
	}

	/// <summary>
	/// Returns 0 unless cm is 1 or 3, and also returns 0 when reading the entry throws.
	/// </summary>
	public override long ad(int nIndex)
	{
		long osl;
		
		if (cm != 1 && cm != 3)
		{
			osl = 0;
		}
		else
		{
			try
			{
				osl = nsoftware.core.j2cs.ipz72b.a(dr.b(nIndex).l());

			}
			catch (Exception)
			{
				osl = 0;
			}
		}
		return osl;
		
	}

	protected internal override void ag()
	{
		if (dr != null) q();
	}

	/// <summary>
	/// enableStreamingEncryption, generateUniqueKeys and encryptionAlgorithm keep their values.
	/// </summary>
	public override void v()
	{
		base.v();
		d(nsoftware.core.j2cs.ipz72i.a(""));
		c(nsoftware.core.j2cs.ipz72i.a(""));
		c(false);
		startingOffset = 0;
	}
}
}
