/*
 * Keeps a list of archive entries and uses it to list, append to, delete from, extract and rewrite
 * an archive file, together with the cp text, per-entry strings in co, a password and the flag cq.
 * Appending goes through a(filePath, entryName), or through f(pattern) when the path holds a
 * wildcard character. Both open cn as an ipz60ay, apply k() and the encoded password, and stream
 * each file through WriteEntry. They then finish or discard cn depending on the d flag and relist
 * with c(). b() rebuilds the archive through a fresh writer, calling a(index, writer) for each
 * entry whose bz flag is set. bj is set to 0, 1 or 2 around these operations, and d(int) and the
 * append paths read it to decide whether cn can be used as it is.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace nsoftware.core {
internal class ipz60n
	: ipz60ba, ipz60ac
{
	/// <summary>
	/// Handle on the open archive. c() replaces it with an ipz60a8 and the append paths replace it
	/// with an ipz60ay; m() passes it to i() when it is released.
	/// </summary>
	protected internal ipz60a8 cn;

	public void a(byte[] data, int offset, int length)
	{
		a(data, length, bq,  bo);
	}

	internal bool l()
	{
		bool cancelled = ((ipz60a9)this).d;
		return cancelled;
	}

	public nsoftware.core.j2cs.ipz60c j()
	{
		nsoftware.core.j2cs.ipz60c value = password;
		return value;
	}
	/// <summary>
	/// Null is stored as the empty string, which EncodePassword, WriteEntry and b() all treat as no
	/// password. While ac() is true, error 125 is reported before the assignment.
	/// </summary>
	public virtual void e(nsoftware.core.j2cs.ipz60c value)
	{
		if (null == value)
		{
			value = nsoftware.core.j2cs.ipz60c.a("");
		}

		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		password = value;
	}

	public nsoftware.core.j2cs.ipz60c k()
	{
		nsoftware.core.j2cs.ipz60c value = cp;
		return value;
	}
	/// <summary>
	/// Unlike the password setter there is no busy check. The value is applied to cn on each append
	/// and passed to the writer in b(), and LoadEntries overwrites it with the archive's gp value.
	/// </summary>
	public void d(nsoftware.core.j2cs.ipz60c value)
	{
		if (null == value)
		{
			value = nsoftware.core.j2cs.ipz60c.a("");
		}

		cp = value;
	}

	/// <summary>
	/// Valid indexes run from 0 to bu - 1; any other index reports error 117 before the value is
	/// stored in co.
	/// </summary>
	public void a(int index, nsoftware.core.j2cs.ipz60c comment)
	{
		if (null == comment)
		{
			comment = nsoftware.core.j2cs.ipz60c.a("");
		}

		if (index < 0 || index >= bu)
		{
			e(117, nsoftware.core.j2cs.ipz60c.a("Index out of range."));
		}

		co.a(index, (object)comment);
	}
	/// <summary>
	/// An out-of-range index gives an empty string rather than an error, and an index with nothing
	/// stored yields ipz60i.d; for example, with bu = 3, b(5) returns empty.
	/// </summary>
	public nsoftware.core.j2cs.ipz60c b(int index)
	{
		nsoftware.core.j2cs.ipz60c stored, comment;
		if (index < 0 || index >= bu)
		{
			comment = nsoftware.core.j2cs.ipz60c.a("");
		}
		else
		{
			stored = (nsoftware.core.j2cs.ipz60c)co.c(index);
			comment = null == stored ? ipz60i.d : stored;
		}

		return comment;
	}
	/// <summary>
	/// Three cases: no password gives a zero-length array, which b() still passes to its writer;
	/// with bk empty the password goes through ipz60a3.b alone; otherwise bk is passed to ipz60a3.a
	/// as well.
	/// </summary>
	private byte[] EncodePassword()
	{
		byte[] bytes;
		if (password.c(""))
		{
			bytes = new byte[0];
		}
		else if (bk.c(""))
		{
			bytes = ipz60a3.b(password);
		}
		else
		{
			bytes = ipz60a3.a(nsoftware.core.j2cs.ipz60c.a(password), nsoftware.core.j2cs.ipz60c.a(bk));
		}

		return bytes;
	}

	public void a(bool value)
	{
		cq = value;
	}

	public bool q()
	{
		bool value = cq;
		return value;
	}
	/// <summary>
	/// Only the key "markastext" is handled here. A read (setting.a() true) returns cq as text, so
	/// the default reads "False"; a write stores setting.d() into cq and returns empty. Every other
	/// key goes to the base class.
	/// </summary>
	protected internal override nsoftware.core.j2cs.ipz60c a(ipz60y setting)
	{
		nsoftware.core.j2cs.ipz60c result;
		if (setting.a(nsoftware.core.j2cs.ipz60c.a("markastext")))
		{
			if (setting.a())
			{
				result = nsoftware.core.j2cs.ipz60c.a(string.Concat("", q()));
			}
			else
			{
				a(setting.d());
				result = nsoftware.core.j2cs.ipz60c.a("");
			}
		}
		else
		{
			result = base.a(setting);
		}

		return result;
	}

	protected internal nsoftware.core.j2cs.ipz60n co = new nsoftware.core.j2cs.ipz60n();
	protected internal nsoftware.core.j2cs.ipz60c cp = nsoftware.core.j2cs.ipz60c.a("");
	/// <summary>
	/// Copied onto every entry written by WriteEntry through entry.a(q()).
	/// </summary>
	internal bool cq = false;
	private nsoftware.core.j2cs.ipz60c password = nsoftware.core.j2cs.ipz60c.a("");
	/// <summary>
	/// The owner is kept in f only when it is an ipz60q; any other owner is ignored.
	/// </summary>
	public ipz60n(object owner, object state) 
		: base(state)
	{
		if (owner is ipz60q)
		{
			((ipz60a9)this).f = (ipz60q)owner;
		}
	}

	/// <summary>
	/// A count above 65535 reports error 118 and resizes nothing. Otherwise co is resized along
	/// with the base call, so 65535 is the largest count accepted.
	/// </summary>
	public override void c(int count)
	{
		if (count > 65535)
		{
			e(118, nsoftware.core.j2cs.ipz60c.a("The maximum size of the archive has been exceeded."));
		}
		else
		{
			base.c(count);
			co.b(count);
		}
	}

	/// <summary>
	/// Reads the whole file in ipz60a9.bl-sized chunks until a read returns -1, then returns the
	/// ipz60a accumulator's b() value. WriteEntry calls it only when a password is set, so such
	/// files are read twice: once here, before the header is written, and once to stream the data.
	/// </summary>
	private long ComputeCrc(nsoftware.core.j2cs.ipz60c path)
	{
		nsoftware.core.j2cs.ipz60p input = new nsoftware.core.j2cs.ipz60p(nsoftware.core.j2cs.ipz60c.a(path));
		byte[] buffer = new byte[ipz60a9.bl];
		int count = 0;
		ipz60a crc = new ipz60a();
		while ((count = input.a(buffer, 0, ipz60a9.bl)) != -1)
		{
			crc.a(buffer, 0, count);
		}

		input.d();
		long value = crc.b();
		return value;
	}
	/// <summary>
	/// Returns null when the d flag stops the copy part-way, after closing the input but without
	/// calling writer.a(). Callers must check d before using the result; a(index, writer) does, and
	/// the append paths ignore the result.
	/// </summary>
	private ipz60x WriteEntry(nsoftware.core.j2cs.ipz60c entryName, nsoftware.core.j2cs.ipz60c filePath, int attributes, nsoftware.core.j2cs.ipz60c comment, ipz60ab writer)
	{
		bool reportProgress = writer is ipz60bi;
		ipz60x entry = new ipz60x(entryName);
		entry.b(new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(filePath)).j());
		entry.g(attributes);
		entry.a(comment);
		entry.a(q());
		nsoftware.core.j2cs.ipz60p input;
		byte[] buffer;
		int count;
		// When g(filePath) holds, only a header with zero values is written and no data follows.
		if (g(filePath))
		{
			entry.b(0);
			entry.f(10);
			entry.a(0L);
			entry.d(0L);
			writer.a(entry);
		}
		else
		{
			// With l at zero the entry gets b(0) and f(10) and nothing reaches the writer;
			// otherwise the entry gets b(8) and l is passed to writer.a.
			if (((ipz60a9)this).l == 0)
			{
				entry.b(0);
				entry.f(10);
			}
			else
			{
				entry.b(8);
				writer.a(((ipz60a9)this).l);
			}

			if (!password.c(""))
			{
				entry.c(ComputeCrc(filePath));
				entry.b(true);
			}

			writer.a(entry);
			input = new nsoftware.core.j2cs.ipz60p(nsoftware.core.j2cs.ipz60c.a(filePath));
			buffer = new byte[ipz60a9.bl];
			count = 0;
			// Copies until the input reports -1 or d becomes set. bo grows by each chunk, progress
			// goes out only through an ipz60bi writer, and r(0) runs after every chunk.
			while ((count = input.a(buffer, 0, ipz60a9.bl)) != -1 && !((ipz60a9)this).d)
			{
				bo += count;
				if (reportProgress)
				{
					a((byte[])null, 0, bq, bo);
				}

				writer.a(buffer, 0, count);
				r(0);
			}

			input.d();
			if (((ipz60a9)this).d)
			{
				return null;
			}

			writer.a();
		}

		return entry;
	}

	/// <summary>
	/// p(index) runs before the skip test, but n(index) and the bs/bt updates run only after an
	/// entry has been fully written. Entries for which a(bw path, index) returns true are left out.
	/// </summary>
	protected internal virtual void a(int index, ipz60ab writer)
	{
		p(index);
		if (a((nsoftware.core.j2cs.ipz60c)bw.c(index), index))
		{
			return;
		}

		int attributes = ((ipz60bd)bx.c(index)).a();
		ipz60x entry = WriteEntry((nsoftware.core.j2cs.ipz60c)bv.c(index),  (nsoftware.core.j2cs.ipz60c)bw.c(index),  attributes,  b(index),  writer);
		if (!((ipz60a9)this).d)
		{
			bs[index] = (int)entry.m();
			bt[index] = (int)entry.i();
			n(index);
		}
	}

	/// <summary>
	/// Expands the pattern through a temporary ipz60n that copies v(), w(), aa() and cb from this
	/// component and gets the pattern via j; its u() results drive the loops below. bp becomes the
	/// sum of matches.h(i). Matched files are added with empty strings for their comments and,
	/// unlike in b(), bs and bt are not updated; the c() at the end reloads the list instead.
	/// </summary>
	public void f(nsoftware.core.j2cs.ipz60c pattern)
	{
		ipz60n matches = new ipz60n(((ipz60a9)this).f, new object());
		matches.e(v());
		matches.j(pattern);
		matches.cb = cb;
		matches.k(w());
		matches.c(aa());
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		try
		{
			matches.bo = 0;
			matches.bp = 0;
			for (int i = 0; i < matches.u(); i++)
			{
				matches.bp += matches.h(i);
			}

			((ipz60a9)this).d = false;
			((ipz60a9)matches).d = false;
			// When bj is 1 and cn.k() is false, the loaded list is kept and only cn is reopened as
			// an ipz60ay. Otherwise bj becomes 1 and LoadEntries refreshes the list from the new
			// handle.
			if (bj == 1 && !cn.k())
			{
				m();
				cn = new ipz60ay(bq, bk);
			}
			else
			{
				bj = 1;
				cn = new ipz60ay(bq, bk);
				LoadEntries(cn);
			}

			((ipz60ay)(object)cn).a(k());
			bj = 2;
			if (!password.c(""))
			{
				cn.a(EncodePassword());
			}

			for (int i = 0; i < matches.u(); i++)
			{
				nsoftware.core.j2cs.ipz60b file = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(matches.k(i)));
				int fileAttributes = a(file);
				// Entries for which matches.j(i) or a(path, i) returns true are skipped.
				if (!matches.j(i) && !a((nsoftware.core.j2cs.ipz60c)matches.bw.c(i), i))
				{
					int attributes = ((ipz60bd)matches.bx.c(i)).a();
					WriteEntry((nsoftware.core.j2cs.ipz60c)matches.bv.c(i),  (nsoftware.core.j2cs.ipz60c)matches.bw.c(i),  attributes,  nsoftware.core.j2cs.ipz60c.a(""),  (ipz60ab)(ipz60ay)(object)cn);
				}
			}

			// A set d flag discards the pending output through d(); otherwise b() completes it.
			// After m() releases cn, c() relists the archive only when the run was not stopped.
			if (((ipz60a9)this).d)
			{
				((ipz60ay)(object)cn).d();
			}
			else
			{
				((ipz60ay)(object)cn).b();
			}

			m();
			bj = 0;
			if (!((ipz60a9)this).d)
			{
				c();
			}

			((ipz60a9)this).d = false;
		}
		catch (System.IO.IOException ex)
		{
			a(ex);
		}
		finally
		{
			// bj stays 1 only when a failure came before bj was set to 2, so a later call may
			// still take the reuse branch; every other outcome leaves 0.
			if (bj != 1)
			{
				bj = 0;
			}
		}
	}

	public void a(nsoftware.core.j2cs.ipz60c filePath, nsoftware.core.j2cs.ipz60c entryName)
	{
		if (filePath.f("*") != -1 || filePath.f("?") != -1 || filePath.f("<") != -1 || filePath.f(">") != -1 || filePath.f("|") != -1)
		{
			f(filePath);
		}
		else
		{
			if (ac())
			{
				e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
			}

			try
			{
				bo = 0;
				((ipz60a9)this).d = false;
				nsoftware.core.j2cs.ipz60b file = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(filePath));
				bp = (int)file.i();
				int attributes = a(file);
				if (bj == 1 && !cn.k())
				{
					m();
					cn = new ipz60ay(bq, bk);
				}
				else
				{
					bj = 1;
					cn = new ipz60ay(bq, bk);
					LoadEntries(cn);
				}

				((ipz60ay)(object)cn).a(k());
				bj = 2;
				if (!password.c(""))
				{
					cn.a(EncodePassword());
				}

				WriteEntry(entryName, filePath, attributes, nsoftware.core.j2cs.ipz60c.a(""), (ipz60ab)(ipz60ay)(object)cn);
				if (((ipz60a9)this).d)
				{
					((ipz60ay)(object)cn).d();
				}
				else
				{
					((ipz60ay)(object)cn).b();
				}

				m();
				bj = 0;
				if (!((ipz60a9)this).d)
				{
					c();
				}

				((ipz60a9)this).d = false;
			}
			catch (System.IO.IOException ex)
			{
				a(ex);
			}
			finally
			{
				if (bj != 1)
				{
					bj = 0;
				}
			}
		}
	}

	/// <summary>
	/// Relists with c(), then marks every entry whose name matches pattern and does not match ca,
	/// using a(name, pattern, false) for both tests. cn.a applies the mask with this passed along,
	/// and c() relists again unless d was set.
	/// </summary>
	public void b(nsoftware.core.j2cs.ipz60c pattern)
	{
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		try
		{
			c();
			cn.j();
			bj = 2;
			bool[] toDelete = new bool[bu];
			for (int i = 0; i < bu; i++)
			{
				toDelete[i] = a((nsoftware.core.j2cs.ipz60c)bv.c(i),  pattern,  false) && !a((nsoftware.core.j2cs.ipz60c)bv.c(i),  ca,  false);
			}

			cn.a(toDelete, this);
			bj = 1;
			if (!((ipz60a9)this).d)
			{
				c();
			}

			((ipz60a9)this).d = false;
		}
		catch (System.IO.IOException ex)
		{
			a(ex);
		}
	}

	/// <summary>
	/// Returns without changes when p() is false. The writer depends on m and bq. With m set, an
	/// ipz60au is used, over no output when bq is empty and over an ipz60h on the file otherwise.
	/// Without m, an ipz60bi opens the file in "rw" mode. Only the ipz60bi case gets progress calls
	/// from WriteEntry.
	/// </summary>
	public override void b()
	{
		ipz60ab writer = null;
		try
		{
			if (!p())
			{
				return;
			}

			bj = 2;
			nsoftware.core.j2cs.ipz60b archive = bq.c("") ? null : new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(bq));
			if (((ipz60a9)this).m && archive == null)
			{
				writer = new ipz60au(null, bk, this);
			}
			else if (((ipz60a9)this).m)
			{
				writer = new ipz60au(new nsoftware.core.j2cs.ipz60h(archive), bk, this);
			}
			else
			{
				writer = new ipz60bi(new nsoftware.core.j2cs.ipz60f(archive, nsoftware.core.j2cs.ipz60c.a("rw")), bk);
			}

			writer.a(true);
			writer.a(cp);
			// The combination of a password and m is rejected with error 106 only after the writer
			// has been created and given cp.
			if (!password.c("") && ((ipz60a9)this).m)
			{
				e(106, nsoftware.core.j2cs.ipz60c.a("Streaming not supported while encrypting zip files."));
			}

			writer.a(EncodePassword());
			for (int i = 0; i < bu; i++)
			{
				if (bz[i] && !((ipz60a9)this).d)
				{
					a(i, writer);
				}
			}

			// writer.b() is skipped when d was set, but writer.c() still runs.
			if (!((ipz60a9)this).d)
			{
				writer.b();
			}

			writer.c();
		}
		catch (System.Exception ex)
		{
			// Closing errors are swallowed so the first exception is the one handled. An
			// IOException goes to a(ex), an ipz60bf is rethrown, and anything else becomes a new
			// ipz60bf.
			try
			{
				if (null != writer)
				{
					writer.c();
				}
			}
			catch (System.Exception)
			{
			}

			bj = 0;
			if (ex is System.IO.IOException)
			{
				a((System.IO.IOException)ex);
			}
			else
			{
				if (ex is ipz60bf)
				{
					throw (ipz60bf)ex;
				}

				throw new ipz60bf(nsoftware.core.j2cs.ipz60c.a("Unknown exception type"));
			}
		}

		bj = 0;
		// After a stopped run, the file named by bq is deleted, ignoring errors. e() then clears
		// the password, cp and cq along with the base state.
		if (((ipz60a9)this).d)
		{
			try
			{
				new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(bq)).c();
			}
			catch (System.Exception)
			{
			}

			e();
		}
	}

	/// <summary>
	/// Sizes bv, bw, bx, co, bs and bt to the archive's gs count and fills each index from the
	/// matching ipz60x, so all the lists share the same indexes. cp then takes the archive's gp
	/// value.
	/// </summary>
	private void LoadEntries(ipz60a8 archive)
	{
		bu = archive.gs;
		bv.b(bu);
		bw.b(bu);
		bx.b(bu);
		co.b(bu);
		bs = new int[bu];
		bt = new int[bu];
		for (int i = 0; i < archive.gs; i++)
		{
			ipz60x entry = archive.c(i);
			bv.a(i,  (object)q(entry.b()).a('\u00A0', 'á'));
			bw.a(i,  (object)o(entry.b()).a('\u00A0', 'á'));
			bs[i] = (int)entry.m();
			bt[i] = (int)entry.i();
			bx.a(i,  (object)new ipz60bd(entry.c()));
			co.a(i,  (object)entry.a());
		}

		cp = archive.gp;
	}

	/// <summary>
	/// Returns 0 unless bj is 1 or 3, and any exception from cn also yields 0.
	/// </summary>
	public override long d(int index)
	{
		long size;
		if (bj != 1 && bj != 3)
		{
			size = 0L;
		}
		else
		{
			try
			{
				size = nsoftware.core.j2cs.ipz60a.a(cn.c(index).h());
			}
			catch (System.Exception)
			{
				size = 0L;
			}
		}

		return size;
	}

	/// <summary>
	/// On an IOException the list is emptied through c(0), and ab() runs before a(ex); bj is left
	/// at 1 in both outcomes.
	/// </summary>
	public override void c()
	{
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		if (bq.c(""))
		{
			e(119, nsoftware.core.j2cs.ipz60c.a("A valid archive filename must be specified."));
		}

		bj = 1;
		try
		{
			if (null != cn)
			{
				m();
			}

			cn = new ipz60a8(bq, bk);
			LoadEntries(cn);
			cn.f();
		}
		catch (System.IO.IOException ex)
		{
			c(0);
			ab();
			a(ex);
		}
	}
	/// <summary>
	/// Re-applies the encoded password to cn, but only when one is set.
	/// </summary>
	protected internal override void n()
	{
		if (!password.c(""))
		{
			cn.a(EncodePassword());
		}
	}

	protected internal override void f()
	{
		cn.j();
	}

	protected internal override void d()
	{
		cn.f();
	}

	protected internal void m()
	{
		cn.i();
	}

	/// <summary>
	/// Extracts from cn using the entry's stored path and name. The follow-up a(file, l(index)) on
	/// the file under br runs only when extraction returns true, d is clear and the entry has a
	/// path.
	/// </summary>
	protected internal override void a(int index)
	{
		try
		{
			bool extracted = a((nsoftware.core.j2cs.ipz60c)bw.c(index),  (nsoftware.core.j2cs.ipz60c)bv.c(index),  cn.b(cn.c(index)),  cn.c(index).h(),  index);
			if (extracted && !((ipz60a9)this).d && !((nsoftware.core.j2cs.ipz60c)bw.c(index)).c(""))
			{
				a(new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(br, (nsoftware.core.j2cs.ipz60c)bw.c(index)))), l(index));
			}
		}
		catch (System.IO.IOException ex)
		{
			a(ex);
		}
	}

	protected internal override void g()
	{
		if (null != cn)
		{
			m();
		}
	}

	/// <summary>
	/// Clears through the setters, so the password setter's busy check applies and error 125 is
	/// reported while ac() is true.
	/// </summary>
	public override void e()
	{
		base.e();
		e(nsoftware.core.j2cs.ipz60c.a(""));
		d(nsoftware.core.j2cs.ipz60c.a(""));
		a(false);
	}
}
}
