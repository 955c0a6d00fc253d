/*
 * Compresses one file into the archive named by cv, and extracts the archive's members one at a
 * time. OpenReader opens cv lazily and resets fileIndex and headerRead. f() reads the next
 * member's header into storedName, fileName and fileSize, and i() writes that member under dm,
 * then moves the reader and the index on. m() repeats f() and i() while h() reports more data.
 * Open failures are stored rather than thrown and are raised later by ThrowPendingException.
 */
namespace nsoftware.core {
using System;

using nsoftware.core.j2cs;
internal class ipz72bk : ipz72ap, ipz72v
{
	int fileIndex = 0;
	/// <summary>
	/// Set by f() once the current member's header is read. OpenReader and i() clear it, so the
	/// next f() reads a new header.
	/// </summary>
	bool headerRead = false;

	/// <summary>
	/// Set back to null on close or on any read failure, so the next call reopens cv from the
	/// start.
	/// </summary>
	ipz72e gzipReader = null;

	protected internal nsoftware.core.j2cs.ipz72i dm = nsoftware.core.j2cs.ipz72i.a("");

	nsoftware.core.j2cs.ipz72i storedName = nsoftware.core.j2cs.ipz72i.a("");

	nsoftware.core.j2cs.ipz72i fileName = nsoftware.core.j2cs.ipz72i.a("");

	long fileSize = 0;

	public ipz72bk(Object fac, Object owner) : base(owner)
	{

		if (fac is ipz72o)
		{
			co = (ipz72o)fac;
		}
	}

	public void af(byte[] data, int dataLength, int dataOffset)
	{
		a(data, dataOffset, cv, ct);
	}

	public nsoftware.core.j2cs.ipz72i g()
	{
		nsoftware.core.j2cs.ipz72i tArchivePassword = storedName;
		return tArchivePassword;
	}
	public void b(nsoftware.core.j2cs.ipz72i value)
	{
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}


		storedName = n(value);
	}

	public nsoftware.core.j2cs.ipz72i j()
	{
		nsoftware.core.j2cs.ipz72i tArchiveRootPath = fileName;
		return tArchiveRootPath;
	}
	/// <summary>
	/// Unlike the setter above, this one reports busy only when cm is 2.
	/// </summary>
	public void c(nsoftware.core.j2cs.ipz72i value)
	{
		if (cm == 2)
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}
		fileName = q(value);
	}

	/// <summary>
	/// Does nothing while a reader is open. With an empty cv the reader stays null, so h() returns
	/// false. If opening fails, the reader is closed and dropped, and an ipz72b0 is recorded
	/// through a() instead of thrown.
	/// </summary>
	void OpenReader()
	{

		if (gzipReader == null)
		{
			if (cv.b() > 0)
			{
				try
				{
					gzipReader = new ipz72e(new nsoftware.core.j2cs.ipz72n(nsoftware.core.j2cs.ipz72i.a(cv)));
				}
				catch (System.IO.IOException ioException)
				{
					
					try
					{
						if (gzipReader != null)
						{
							((nsoftware.core.j2cs.ipz72g)(gzipReader)).at();
						}
					}
	
					catch (System.IO.IOException)
                    {
                    }
                    gzipReader = null;
					a(new ipz72b0(ioException));
				}
			}
			else
			{
				gzipReader = null;
			}
			fileIndex = 0;
			headerRead = false;
		}
	}
	
	public bool h()
	{
		OpenReader();

		bool tDone = gzipReader != null ? gzipReader.b() : false;
		return tDone;
	}
	
	/// <summary>
	/// Closes any open reader when the name changes. The reader is dropped even if closing throws,
	/// and that error is rethrown as ipz72b0.
	/// </summary>
	public override void a0(nsoftware.core.j2cs.ipz72i value)
	{
		base.a0(value);

		if (gzipReader != null)
		{
			try
			{
				
				((nsoftware.core.j2cs.ipz72g)(gzipReader)).at();
			}
			catch (System.IO.IOException ioException)
			{
				
				throw new ipz72b0(ioException);
			}
			finally
			{
				
				gzipReader = null;
			}
		}
	}

	
	/// <summary>
	/// A non-empty folder that does not already end in / or \ gets ipz72ap.cp appended, so the join
	/// in i() places files inside it.
	/// </summary>
	public void a(nsoftware.core.j2cs.ipz72i value)
	{
		dm = q(value);

		if (!value.c("") && !d(value))
		{
			dm = nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a(dm) + ipz72ap.cp);
		}
	}

	public nsoftware.core.j2cs.ipz72i k()
	{
		nsoftware.core.j2cs.ipz72i tCurrentFolder = dm;
		return tCurrentFolder;
	}

	protected internal bool d(nsoftware.core.j2cs.ipz72i s)
	{

		bool tBoolean;

		if (s.b() == 0)
		{
			tBoolean = false;
		}
		else
		{
			char c = s.b(s.b() - 1);
			tBoolean = c == '/' || c == '\\';
		}

		return tBoolean;
	}

	public long e()
	{
		long tInputFileSize = nsoftware.core.j2cs.ipz72b.a(fileSize);
		return tInputFileSize;
	}

	/// <summary>
	/// Compresses fileName into cv. If the f() names of the two paths are equal, error 112 is
	/// reported. If d is set during the copy, the partial cv file is deleted and d is cleared.
	/// </summary>
	public void l()
	{
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}

		try
		{
			if (!a2())
			{
				return;
			}
			
			if (!cv.c(""))
			{
				nsoftware.core.j2cs.ipz72i tZipFileName = new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv)).f();
				nsoftware.core.j2cs.ipz72i tInputFileName = new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(fileName)).f();
				if (tZipFileName.c(nsoftware.core.j2cs.ipz72i.a(tInputFileName)))
				{
				    e(112, nsoftware.core.j2cs.ipz72i.a("File cannot be compressed to itself."));
				}
			}
			cu = unchecked((int) new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(fileName)).i());
			cm = 2;
			m(0);
			
			nsoftware.core.j2cs.ipz72g dafsObj = null;
			if (!cv.c(""))
				dafsObj = new nsoftware.core.j2cs.ipz72d(nsoftware.core.j2cs.ipz72i.a(cv));
				
			ipz72t zf = new ipz72t(dafsObj, base.c, this);
			nsoftware.core.j2cs.ipz72n fis = new nsoftware.core.j2cs.ipz72n(nsoftware.core.j2cs.ipz72i.a(fileName));
			if (storedName.c(""))
			{
				storedName = DefaultStoredName();
			}
			zf.a(storedName);
			zf.a(new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(fileName)).j());
			zf.b(cr);
			
			byte[] tBlock = new byte[unchecked((int) ipz72ap.cn)];
			int tCount;
			while ((tCount = fis.a5(tBlock, 0, ipz72ap.cn)) > 0 && !((ipz72ap)this).d)
			{
				ct += tCount;
				// Progress events are raised only when cs is false.
				if (!cs)
				{
					a(null, 0, cv, ct);
				}
				((nsoftware.core.j2cs.ipz72g)(zf)).@as(tBlock, 0, tCount);
				o(0);
			}
			
			fis.at();
			((nsoftware.core.j2cs.ipz72g)(zf)).at();
			if (dafsObj != null)
				dafsObj.at();
			if (((ipz72ap)this).d)
			{
				new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv)).c();
				((ipz72ap)this).d = false;
			}
			cm = 1;
			l(0);
		}
		catch (System.IO.IOException ioException)
		{
			a(ioException);
		}
		finally
		{
			cm = 1;
		}
	}

	/// <summary>
	/// Throws the exception returned by am(), if any, and always clears it, so each stored failure
	/// is raised at most once.
	/// </summary>
	void ThrowPendingException()
	{

		ipz72b3 tException = am();
		try
		{
			if (tException != null) throw tException;
		}
		finally
		{
			base.a((ipz72b3)null);
		}
	}

	/// <summary>
	/// Pending errors are checked both before and after OpenReader, because opening can store a new
	/// one.
	/// </summary>
	public void m()
	{
		ThrowPendingException();
		OpenReader();
		ThrowPendingException();
		while (h())
		{
			f();
			i();
		}
	}

	/// <summary>
	/// Extracts the current member to dm joined with fileName, creating dm first when it is set.
	/// Afterwards the reader's f() and e() move it to the next member, headerRead is cleared and
	/// fileIndex rises by one.
	/// </summary>
	public void i()
	{
		((ipz72ap)this).d = false;
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}

		if (cv.c(""))
		{
		    e(119, nsoftware.core.j2cs.ipz72i.a("A valid archive filename must be specified."));
		}

		try
		{
			ct = 0;
			cu = unchecked((int) new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(cv)).i());
			OpenReader();
			ThrowPendingException();
			f();
			cm = 3;
			m(fileIndex);

			if (!dm.c(""))
			{
				new nsoftware.core.j2cs.ipz72p(nsoftware.core.j2cs.ipz72i.a(dm)).h();
			}
			
			nsoftware.core.j2cs.ipz72i tInputName = (dm.b() > 0) ? nsoftware.core.j2cs.ipz72i.a(dm, fileName) : fileName;
			b(tInputName, storedName, gzipReader, gzipReader.c(), 0);

			gzipReader.f();
			gzipReader.e();
			cm = 1;
			
			headerRead = false;
			l(fileIndex++);
		}
		catch (System.IO.IOException ioException)
		{
			try
			{
				if (gzipReader != null)
				{
					((nsoftware.core.j2cs.ipz72g)(gzipReader)).at();
				}
			}
			catch (System.Exception)
			{
			}
			
			gzipReader = null;
			a(ioException);
		}
		finally
		{
			// cm ends at 0 on both success and failure, overriding the 1 set above.
			cm = 0;
		}
	}

	/// <summary>
	/// Reads each member's header only once. storedName and fileSize come from the reader, and
	/// fileName is rebuilt from storedName by DefaultOutputName.
	/// </summary>
	public void f()
	{
		if (al())
		{
		    e(125, nsoftware.core.j2cs.ipz72i.a("Component is busy."));
		}

		if (cv.c(""))
		{
		    e(119, nsoftware.core.j2cs.ipz72i.a("A valid archive filename must be specified."));
		}

		try
		{
			if (!headerRead)
			{
				OpenReader();
				if (h())
				{
					gzipReader.g();
					storedName = gzipReader.d();
					fileName = DefaultOutputName();
					fileSize = gzipReader.c();
				}
				headerRead = true;
			}
		}
		catch (System.IO.IOException ex)
		{
			try
			{
				if (gzipReader != null)
				{
					((nsoftware.core.j2cs.ipz72g)(gzipReader)).at();
				}
			}
			catch (System.IO.IOException) { }
			gzipReader = null;
			throw new ipz72b0(ex);
		}
	}

	/// <summary>
	/// Uses fileName when it is set. Otherwise it uses cv without a trailing ".gz" if cv is longer
	/// than four characters, or else cv plus ".zipped"; the result then passes through r().
	/// Example: cv "logs.txt.gz" with no fileName gives "logs.txt".
	/// </summary>
	nsoftware.core.j2cs.ipz72i DefaultStoredName()
	{

		nsoftware.core.j2cs.ipz72i s = nsoftware.core.j2cs.ipz72i.a(cv, nsoftware.core.j2cs.ipz72i.a(".zipped"));
		if (!fileName.c(""))
		{
			s = fileName;
		}
		else if (cv.b() > 4 && cv.a(cv.b() - 3).Equals(".gz"))
		{
			s = nsoftware.core.j2cs.ipz72i.a(cv.a(0, cv.b() - 3));
		}

		nsoftware.core.j2cs.ipz72i sf = r(s);
		return sf;
	}

	/// <summary>
	/// Uses storedName when it is set. Otherwise "data.gz" at fileIndex 0 gives "data.0", while
	/// "a.gz" has only four characters and so gives "a.gz.0.unzipped".
	/// </summary>
	nsoftware.core.j2cs.ipz72i DefaultOutputName()
	{

		nsoftware.core.j2cs.ipz72i s = nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a(nsoftware.core.j2cs.ipz72i.a(cv, nsoftware.core.j2cs.ipz72i.a("."))) + fileIndex + ".unzipped");
		if (!storedName.c(""))
		{
			s = storedName;
		}
		else if (cv.b() > 4 && cv.a(cv.b() - 3).Equals(".gz"))
		{
			s = nsoftware.core.j2cs.ipz72i.a(cv.a(0, cv.b() - 3) + "." + fileIndex);
		}

		s = r(s);
		nsoftware.core.j2cs.ipz72i sf = s;
		return sf;
	}

	protected internal override void ag()
	{
		
	}
}
}
