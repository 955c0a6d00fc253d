/*
 * Compresses one data file into the file named by bq and extracts entries from that file one at a
 * time. m() streams dataFile through an ipz60bo writer that receives fileName, defaulted from
 * dataFile or bq, and the source file's j() value. Reading is lazy: OpenReader creates the reader
 * on first use, and f() reads the next entry header once into fileName, dataFile and entrySize.
 * j() then extracts that entry under cj, advances entryIndex and clears headerRead, and n()
 * repeats f() and j() while i() reports another entry. A reader error closes and clears the
 * reader, so the next call opens the file again and restarts at entry 0.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace nsoftware.core {
internal class ipz60p
	: ipz60a9, ipz60ac
{
	/// <summary>
	/// Count of entries extracted since the reader was opened; it is used in the progress calls and
	/// in default output names.
	/// </summary>
	private int entryIndex = 0;
	/// <summary>
	/// Keeps f() from reading a second header before j() has consumed the current entry.
	/// </summary>
	private bool headerRead = false;
	private ipz60h reader = null;
	/// <summary>
	/// Output directory; a(path) stores it with a trailing separator.
	/// </summary>
	protected internal nsoftware.core.j2cs.ipz60c cj = nsoftware.core.j2cs.ipz60c.a("");
	private nsoftware.core.j2cs.ipz60c fileName = nsoftware.core.j2cs.ipz60c.a("");
	private nsoftware.core.j2cs.ipz60c dataFile = nsoftware.core.j2cs.ipz60c.a("");
	private long entrySize = 0L;
	public ipz60p(object owner, object state) 
		: base(state)
	{
		if (owner is ipz60a0)
		{
			base.f = (ipz60a0)owner;
		}
	}

	public void a(byte[] data, int offset, int length)
	{
		a(data, length, bq, bo);
	}

	public nsoftware.core.j2cs.ipz60c h()
	{
		nsoftware.core.j2cs.ipz60c name = fileName;
		return name;
	}
	public void b(nsoftware.core.j2cs.ipz60c value)
	{
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		fileName = q(value);
	}
	public nsoftware.core.j2cs.ipz60c k()
	{
		nsoftware.core.j2cs.ipz60c path = dataFile;
		return path;
	}
	public void d(nsoftware.core.j2cs.ipz60c value)
	{
		if (bj == 2)
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		dataFile = o(value);
	}
	/// <summary>
	/// Does nothing while a reader exists. An empty bq leaves the reader null without an error, and
	/// an open failure is wrapped in ipz60an and handed to a(ipz60bf) rather than thrown here.
	/// </summary>
	private void OpenReader()
	{
		if (null == reader)
		{
			if (bq.c() > 0)
			{
				try
				{
					reader = new ipz60h(new nsoftware.core.j2cs.ipz60p(nsoftware.core.j2cs.ipz60c.a(bq)));
				}
				catch (System.IO.IOException ex)
				{
					try
					{
						if (null != reader)
						{
							((nsoftware.core.j2cs.ipz60m)reader).d();
						}
					}
					catch (System.IO.IOException)
					{
					}

					reader = null;
					a((ipz60bf)new ipz60an(ex));
				}
			}
			else
			{
				reader = null;
			}

			// Each fresh reader starts at entry 0 with no header read.
			entryIndex = 0;
			headerRead = false;
		}
	}

	public bool i()
	{
		OpenReader();
		bool hasEntry = null != reader ? reader.g() : false;
		return hasEntry;
	}

	/// <summary>
	/// Clearing aa() also closes and drops an open reader; a close failure is rethrown as ipz60an.
	/// </summary>
	public override void c(nsoftware.core.j2cs.ipz60c value)
	{
		base.c(value);
		if (aa().c("") && null != reader)
		{
			try
			{
				((nsoftware.core.j2cs.ipz60m)reader).d();
				reader = null;
			}
			catch (System.IO.IOException ex)
			{
				throw new ipz60an(ex);
			}
		}
	}

	/// <summary>
	/// The separator check runs on the raw path, not on o(path). For example, "out" gets ipz60a9.bm
	/// appended, while "out/" and "" are kept as o returns them.
	/// </summary>
	public void a(nsoftware.core.j2cs.ipz60c path)
	{
		cj = o(path);
		if (!path.c("") && !e(path))
		{
			cj = nsoftware.core.j2cs.ipz60c.a(string.Concat(nsoftware.core.j2cs.ipz60c.a(cj), ipz60a9.bm));
		}
	}

	public nsoftware.core.j2cs.ipz60c l()
	{
		nsoftware.core.j2cs.ipz60c path = cj;
		return path;
	}

	/// <summary>
	/// True only for a non-empty path ending in '/' or '\\'; "" gives false.
	/// </summary>
	protected internal bool e(nsoftware.core.j2cs.ipz60c path)
	{
		char last;
		bool endsWithSeparator;
		if (path.c() == 0)
		{
			endsWithSeparator = false;
		}
		else
		{
			last = path.b(path.c() - 1);
			endsWithSeparator = last == '/' || last == '\\';
		}

		return endsWithSeparator;
	}

	/// <summary>
	/// Returns the length of the current entry being extracted from the archive.
	/// </summary>
	public long e()
	{
		long size = nsoftware.core.j2cs.ipz60a.a(entrySize);
		return size;
	}

	/// <summary>
	/// Compares the f() forms of bq and dataFile and reports error 112 when they are equal, so a
	/// file is not compressed onto itself. The output is null when bq is empty. The copy loop stops
	/// on a read of 0 or less or when d is set, and progress goes out only when m is false.
	/// </summary>
	public void m()
	{
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		try
		{
			if (!p())
			{
				return;
			}

			if (!bq.c(""))
			{
				nsoftware.core.j2cs.ipz60c archivePath = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(bq)).f();
				nsoftware.core.j2cs.ipz60c inputPath = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(dataFile)).f();
				if (archivePath.c(nsoftware.core.j2cs.ipz60c.a(inputPath)))
				{
					e(112, nsoftware.core.j2cs.ipz60c.a("File cannot be compressed to itself."));
				}
			}

			bp = (int)new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(dataFile)).i();
			bj = 2;
			p(0);
			nsoftware.core.j2cs.ipz60m output = bq.c("") ? null : new nsoftware.core.j2cs.ipz60h(nsoftware.core.j2cs.ipz60c.a(bq));
			ipz60bo writer = new ipz60bo(output, bk, (ipz60ac)this);
			nsoftware.core.j2cs.ipz60p input = new nsoftware.core.j2cs.ipz60p(nsoftware.core.j2cs.ipz60c.a(dataFile));
			if (fileName.c(""))
			{
				fileName = DefaultFileName();
			}

			writer.a(fileName);
			writer.a(new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(dataFile)).j());
			writer.c(base.l);
			byte[] buffer = new byte[ipz60a9.bl];
			int count;
			while ((count = input.a(buffer, 0, ipz60a9.bl)) > 0 && !base.d)
			{
				bo += count;
				if (!base.m)
				{
					a((byte[])null, 0, bq, bo);
				}

				((nsoftware.core.j2cs.ipz60m)writer).b(buffer, 0, count);
				r(0);
			}

			input.d();
			((nsoftware.core.j2cs.ipz60m)writer).d();
			if (output != null)
			{
				output.d();
			}
			// A stopped run deletes the partial output file and clears d, and the finally leaves
			// bj at 1 whatever happened.
			if (base.d)
			{
				new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(bq)).c();
				base.d = false;
			}

			bj = 1;
			n(0);
		}
		catch (System.IO.IOException ex)
		{
			a(ex);
		}
		finally
		{
			bj = 1;
		}
	}

	/// <summary>
	/// Throws whatever ae() returns and clears it through base.a(null) in every case, so a stored
	/// error is thrown at most once.
	/// </summary>
	private void ThrowPendingError()
	{
		ipz60bf pending = ae();
		try
		{
			if (null != pending)
			{
				throw pending;
			}
		}
		finally
		{
			base.a((ipz60bf)null);
		}
	}

	/// <summary>
	/// Pending errors are checked on both sides of OpenReader, so a failure recorded while opening
	/// surfaces before the loop starts.
	/// </summary>
	public void n()
	{
		ThrowPendingError();
		OpenReader();
		ThrowPendingError();
		while (i())
		{
			f();
			j();
		}
	}
	/// <summary>
	/// Requires bq, and bp is set from the archive file's size. The header is read first through
	/// f(), the directory cj is created when set, and the entry is written to cj plus dataFile. The
	/// index passed to n is the one just finished, and bj ends at 0 in every path because of the
	/// finally.
	/// </summary>
	public void j()
	{
		base.d = false;
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		if (bq.c(""))
		{
			e(119, nsoftware.core.j2cs.ipz60c.a("A valid archive filename must be specified."));
		}

		try
		{
			bo = 0;
			bp = (int)new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(bq)).i();
			OpenReader();
			if (null == reader)
			{
				ThrowPendingError();
			}
			f();
			bj = 3;
			p(entryIndex);
			if (!cj.c(""))
			{
				new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(cj)).h();
			}

			nsoftware.core.j2cs.ipz60c target = cj.c() > 0 ? nsoftware.core.j2cs.ipz60c.a(cj, dataFile) : dataFile;
			b(target, fileName, reader, reader.h(), 0);
			reader.a();
			reader.j();
			bj = 1;
			headerRead = false;
			int finished = entryIndex;
			entryIndex = finished + 1;
			n(finished);
		}
		catch (System.IO.IOException ex)
		{
			// On an IO error the reader is closed and cleared. Close errors are swallowed so
			// the original error is the one reported.
			try
			{
				if (null != reader)
				{
					((nsoftware.core.j2cs.ipz60m)reader).d();
				}
			}
			catch (System.Exception)
			{
			}

			reader = null;
			a(ex);
		}
		finally
		{
			bj = 0;
		}
	}

	/// <summary>
	/// headerRead becomes true even when i() finds no entry, so repeated calls do not reread.
	/// Unlike in j(), an IO error here is thrown as ipz60an after the reader is closed and cleared.
	/// </summary>
	public void f()
	{
		if (ac())
		{
			e(125, nsoftware.core.j2cs.ipz60c.a("Component is busy."));
		}

		if (bq.c(""))
		{
			e(119, nsoftware.core.j2cs.ipz60c.a("A valid archive filename must be specified."));
		}

		try
		{
			if (!headerRead)
			{
				OpenReader();
				if (i())
				{
					reader.k();
					fileName = reader.i();
					dataFile = DefaultDataFile();
					entrySize = reader.h();
				}

				headerRead = true;
			}
		}
		catch (System.IO.IOException ex)
		{
			try
			{
				if (null != reader)
				{
					((nsoftware.core.j2cs.ipz60m)reader).d();
				}
			}
			catch (System.IO.IOException)
			{
			}

			reader = null;
			throw new ipz60an(ex);
		}
	}

	/// <summary>
	/// dataFile wins when set. Otherwise a bq longer than four characters that ends in ".gz" loses
	/// that suffix, and any other bq gets ".zipped" appended; r() is applied last. For example, bq
	/// "logs.gz" with no dataFile gives "logs", while "a.gz" is too short and gives "a.gz.zipped".
	/// </summary>
	private nsoftware.core.j2cs.ipz60c DefaultFileName()
	{
		nsoftware.core.j2cs.ipz60c name = nsoftware.core.j2cs.ipz60c.a(bq, nsoftware.core.j2cs.ipz60c.a(".zipped"));
		if (!dataFile.c(""))
		{
			name = dataFile;
		}
		else if (bq.c() > 4 && bq.a(bq.c() - 3).Equals(".gz"))
		{
			name = nsoftware.core.j2cs.ipz60c.a(bq.a(0, bq.c() - 3));
		}

		nsoftware.core.j2cs.ipz60c result = r(name);
		return result;
	}

	/// <summary>
	/// The last component of fileName wins when it is non-empty. Otherwise a ".gz" bq longer than
	/// four characters gives the stem plus "." and entryIndex, and anything else gives bq, ".",
	/// entryIndex and ".unzipped". For example, bq "data.gz" at entry 2 with no stored name gives
	/// "data.2".
	/// </summary>
	private nsoftware.core.j2cs.ipz60c DefaultDataFile()
	{
		nsoftware.core.j2cs.ipz60c path = nsoftware.core.j2cs.ipz60c.a(string.Concat(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(bq, nsoftware.core.j2cs.ipz60c.a("."))), entryIndex, ".unzipped"));
		nsoftware.core.j2cs.ipz60c entryName = nsoftware.core.j2cs.ipz60c.a(EntryFileName(nsoftware.core.j2cs.ipz60c.a(fileName)));
		if (!entryName.c(""))
		{
			path = entryName;
		}
		else if (bq.c() > 4 && bq.a(bq.c() - 3).Equals(".gz"))
		{
			path = nsoftware.core.j2cs.ipz60c.a(string.Concat(bq.a(0, bq.c() - 3), ".", entryIndex));
		}

		path = r(path);
		nsoftware.core.j2cs.ipz60c result = path;
		return result;
	}

	/// <summary>
	/// Cuts at the last '/', '\\' or ':', and returns empty for null, "." or "..", so such names
	/// fall back to the generated path; "dir/sub/a.txt" gives "a.txt" and "x/.." gives "".
	/// </summary>
	private static string EntryFileName(string name)
	{
		if (null == name)
		{
			return "";
		}

		int cut = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
		string last = cut >= 0 ? name.Substring(cut + 1) : name;
		if (last.Equals(".") || last.Equals(".."))
		{
			return "";
		}

		return last;
	}

	protected internal override void g()
	{
	}

}
}
