/*
 * Holds helper types for an FTP connection. PendingCommand stores one deferred call and its
 * arguments; Execute later runs that call on the owning FtpConnection and passes the wait handle
 * to ThreadWaiter.F. FileTransferChannel moves data according to transferMode and reports progress
 * and errors to its owner. In mode 2 it reads from inputStream and sends; in modes 1, 3 and 4 to 6
 * it hands received bytes on, optionally through a RateLimiter. FileInfoParser reads name, time
 * and size from listing lines using a column layout, and FilterRule pairs a pattern with
 * accumulated text.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Threading.Tasks;
namespace FtpClient
{
	internal sealed partial class FtpConnection : FileAttachable
	{
	}
	/// <summary>
	/// Only one call is held at a time. Each Queue method overwrites its argument fields and sets
	/// kind, so queuing twice before Execute replaces the first call.
	/// </summary>
	internal sealed class PendingCommand
	{
		private FtpConnection connection = null;
		private object waitHandle = null;
		/// <summary>
		/// 0 means nothing is queued; values 1 to 4 select the call made in Execute.
		/// </summary>
		private int kind = 0;

		private int code = 0;
		private string localFile = "";
		private string remoteFile = "";
		private bool overwrite = false;
		private long offset = 0;
		private long position = 0;
		private byte[] data = ILicenseGate.D;
		private string extra = "";
		
		internal PendingCommand(FtpConnection owner, object handle)
		{
			connection = owner;
			waitHandle = handle;
		}

		internal void Execute()
		{
			// kind is cleared before dispatch, so IsIdle already reports true while the queued
			// call runs.
			int current = kind;
			kind = 0;
			switch (current)
			{
				case 1:
					connection.JU(code);
					break;
				case 2:
					connection.c(localFile, remoteFile, overwrite, offset, extra);
					break;
				case 3:
					connection.W(code, position, data);
					break;
				case 4:
					connection.JO(code);
					break;
			}
			// Reached for every kind, including 0, so the handle is passed on even when nothing
			// was queued.
			ThreadWaiter.F(waitHandle);
		}
		
		internal bool IsIdle()
		{
			return (kind == 0);
		}

		internal void QueueArgument(int value)
		{
			code = value;
			kind = 1;
		}

		/// <summary>
		/// code is left unchanged here; only the fields that case 2 of Execute passes on are set.
		/// </summary>
		internal void QueueUpload(string localPath, string remotePath, bool overwriteFlag, long startOffset, string options)
		{
			localFile = localPath;
			remoteFile = remotePath;
			overwrite = overwriteFlag;
			offset = startOffset;
			extra = options;
			kind = 2;
		}

		/// <summary>
		/// The array reference is stored as given, not copied, and is passed to connection.W when
		/// Execute runs.
		/// </summary>
		internal void QueueWrite(int value, long newPosition, byte[] bytes)
		{
			code = value;
			position = newPosition;
			data = bytes;
			kind = 3;
		}

		internal void QueueFinish(int value)
		{
			code = value;
			kind = 4;
		}
	}
	
	internal sealed class FileTransferChannel : IListeningState
	{
    	private FtpConnection owner = null;

    	private long position = 0;
    	/// <summary>
    	/// sa(true) and Gx(65536) are set up at construction; SetMode and ConfigureLimiter later
    	/// change sa for particular modes.
    	/// </summary>
    	public FileTransferChannel(FtpConnection connection, object context) : base(context)
    	{
    		owner = connection;

    		sa(true);

    		Gx(65536);
    	}

    	/// <summary>
    	/// owner is cleared before base cleanup, and any exception from the base is swallowed.
    	/// After this, s drops errors because it checks owner for null.
    	/// </summary>
    	public override void p(bool disposing)
    	{
    		owner = null;
    		try
    		{
    			base.p(disposing);
    		}
    		catch (Exception)
    		{
    		}
    	}

    	/// <summary>
    	/// StartAsync differs from Jl in two ways. It calls xm only when ByteSlicer.qm(owner.awp)
    	/// is false, and it always sets pendingReset, which makes t wait until ClearPendingReset.
    	/// </summary>
    	public async Task StartAsync()
    	{
    		sR(owner.GetKeepTimestamps());
    		if (owner.GetSkipHidden())
    		{
    			d(((DataTransferBase)owner).o());
    		}

    		q(owner.GetResumeEnabled());

    		if (!(ByteSlicer.qm(owner.awp)))
    		{
    			xm(owner.xZ());
    		}

    		await xv(false);

    		pendingReset = true;

    		await W(true, false);
    	}

    	public override async Task Jl(bool reconnect)
    	{
    		sR(owner.GetKeepTimestamps());
    		if (owner.GetSkipHidden())
    		{
    			d(((DataTransferBase)owner).o());
    		}

    		q(owner.GetResumeEnabled());
    		xm(owner.xZ());

    		await xv(false);

    		// Unlike StartAsync, a fresh start through Jl leaves pendingReset unset, so t does not
    		// wait.
    		if (reconnect)
    		{
    			pendingReset = true;
    		}

    		await InvokeBaseJl(reconnect);
    	}

    	/// <summary>
    	/// 0 means none. 2 sends from inputStream, and 3 writes received bytes to outputStream. 1
    	/// passes raw bytes to owner.W, and 4 to 6 pass decoded text to owner.w.
    	/// </summary>
    	int transferMode = 0;
    	bool pendingReset = false;
    	public void ClearPendingReset()
    	{
    		pendingReset = false;
    	}

    	public override void U(int value)
    	{
    		base.U(value);
    	}

    	StreamAdapter inputStream = null;
    	public void SetWriter(StreamAdapter stream)
    	{
    		inputStream = stream;
    	}

    	StreamAdapter outputStream = null;
    	public void SetReader(StreamAdapter stream)
    	{
    		outputStream = stream;
    	}

    	public void SetPosition(long value)
    	{
    		position = value;
    	}

    	public override void s(Exception error)
    	{
    		if ((error != null) && (owner != null))
    		{
    			owner.s(error);
    		}
    	}

    	public int GetMode()
    	{
    		return transferMode;
    	}

    	/// <summary>
    	/// Values outside 1 to 6 are stored without touching sa or jB.
    	/// </summary>
    	public void SetMode(int newMode)
    	{
    		transferMode = newMode;
    		switch (newMode)
    		{
    			case 1:
    			case 2:
    			case 3:
    				sa(false);
    				jB(ILicenseGate.D);
    				break;
    			case 4:
    			case 5:
    			case 6:
    				jB(ILicenseGate.Q);
    				sa(true);
    				break;
    		}
    	}

    	RateLimiter limiter = null;
    	string partialLine = null;
    	/// <summary>
    	/// Enabling also forces the same sa and jB settings as modes 1 to 3 and drops any held
    	/// partial line. Disabling calls q on the limiter and releases it.
    	/// </summary>
    	public void ConfigureLimiter(bool enable, int rate)
    	{
    		if (enable)
    		{
    			limiter = new RateLimiter();
    			// The rate is scaled to two thirds in floating point and then truncated. For
    			// example, 900 gives 600 and 10 gives 6.
    			limiter.X((int)((rate / 9.0) * 6));
    			sa(false);
    			jB(ILicenseGate.D);
    			partialLine = null;
    		}
    		else
    		{
    			if (limiter != null)
    			{
    				limiter.q();
    				limiter = null;
    			}
    		}
    	}

    	bool limitEnabled = false;
    	public bool IsLimitEnabled()
    	{
    		return limitEnabled;
    	}

    	public void SetLimitEnabled(bool value)
    	{
    		limitEnabled = value;
    	}

    	/// <summary>
    	/// Passed to DateFormatter.d each time t rebuilds its wait deadline.
    	/// </summary>
    	int chunkSize = 1;
    	public int GetChunkSize()
    	{
    		return chunkSize;
    	}

    	public void SetChunkSize(int value)
    	{
    		chunkSize = value;
    	}

    	/// <summary>
    	/// owner.DefaultBuffer gets the raw bytes before decoding. Without a limiter the whole
    	/// decoded text goes to owner.w at once. With a limiter the text is split on CRLF and a
    	/// trailing piece without CRLF is held back. For example, pieces "ab" and "cd" from text
    	/// not ending in CRLF send "ab" and keep "cd". If the next chunk's first piece is "ef",
    	/// owner.w then gets "cdef".
    	/// </summary>
    	private void ProcessText(byte[] data, int mode)
    	{
    		owner.DefaultBuffer = data;
    		string text = owner.U().h(data);
    		if (limiter != null)
    		{
    			String[] lines = ByteSlicer.cm(text, "\r\n");

    			for (int i = 0;i < lines.Length;i++)
    			{
    				if ((i == (lines.Length - 1)) && 
    					(!(text.EndsWith("\r\n", StringComparison.Ordinal))))
    				{
    					// When the chunk yields a single piece without CRLF, it is appended to any
    					// held piece, so a line spread over several chunks keeps growing.
    					partialLine = ((i == 0) && (partialLine != null)) ? partialLine + lines[i] : lines[i];
    				}
    				else
    				{
    					if ((i == 0) && (partialLine != null))
    					{
    						lines[i] = partialLine + lines[i];
    						partialLine = null;
    					}
    					owner.w(lines[i], mode);
    				}
    			}
    		}
    		else
    		{
    			owner.w(text, mode);
    		}
    	}

    	protected internal override bool Jy()
    	{
    		return !ax();
    	}

    	/// <summary>
    	/// The owner's mj address replaces the socket's address only when that address equals
    	/// owner.mC, differs from mj and the skip-hidden flag is on.
    	/// </summary>
    	protected internal override async Task<bool> Jf(Socket socket)
    	{
    		string address = ThreadWaiter.r(socket);
    		if ((address.Equals(owner.mC())) && (!(address.Equals(owner.mj()))) && owner.GetSkipHidden())
    		{
    			xE(owner.mj());
    		}
    		else
    		{
    			xE(address);
    		}

    		jR(ThreadWaiter.U(socket));

    		await N(false);
    		jn(socket);

    		await W(true, false);

    		return true;
    	}

    	public override async Task t(int code, string path)
    	{
    		// Waits while a reset is pending, so sending cannot begin until ClearPendingReset is
    		// called or ax() turns false.
    		while (pendingReset && ax())
    		{
    			await xI();
    		}

    		if (!(ax()))
    		{
    			// When ax() is false, a nonzero code drops the mode back to 0; a zero code leaves
    			// it unchanged.
    			if (code != 0)
    			{
    				transferMode = 0;
    			}
    		}
    		else if ((DT() == 2) && (c == 0))
    		{
    			c = 2;
    			await sZ(0);
    		}
    		else if (owner != null)
    		{
    			int currentMode = transferMode;
    			if (currentMode == 2)
    			{
    				try
    				{
    					try
    					{
    						int bytes;

    						owner.JU(0);

    						// uy() of 0 falls back to a 65536-byte buffer.
    						Byte[] buffer = new Byte[(uy() == 0) ? 65536 : uy()];
					
    						bytes = 0;

    						DateFormatter deadline = new DateFormatter().d(chunkSize);

    						bool waitForMore = false;
							
    						do
    						{
    							while ((bytes = await inputStream.i(buffer, 0, buffer.Length)) > 0)
    							{
    								if (!(ax()))
    								{
    									break;
    								}

    								if (limiter != null)
    								{
    									Byte[] bytesToWrite = await limiter.q(buffer, 0, bytes);
    									// The limiter's output is sent, and the read buffer is
    									// kept for later reads. The sent length is the output
    									// length, not the count read.

    									await S(bytesToWrite, 0, bytesToWrite.Length, 3);
    								}
    								else
    								{
    									await S(buffer, 0, bytes, 3);
    								}

    								// position advances by the bytes read, even when the limiter's
    								// output length differs.
    								position = position + bytes;
    								// With limitEnabled set, -1 is reported in place of the
    								// position.
    								owner.W(0, limitEnabled ? -1 : position, ILicenseGate.D);
    								deadline = new DateFormatter().d(chunkSize);
    							}
    							// A break on ax() being false leaves bytes above zero, so the wait
    							// is skipped. Waiting happens only after a read returned nothing
    							// while the deadline, rebuilt after each chunk, still gives a
    							// positive result.
    							waitForMore = limitEnabled && (bytes <= 0) && (deadline.e(DateFormatter.JG()) > 0);
    							if (waitForMore)
    							{
    								await owner.xI();
    							}
    						}
    						while (waitForMore);
    						buffer = null;
    						deadline = null;
    					}
    					catch (IOException e)
    					{
    						// Read failures become error 303 reported through owner.s; other
    						// exceptions go to owner.x with the same code. Neither is rethrown.
    						String reason = EngineException.j(e);
    						String message = "Could not read LocalFile: " + reason;
    						owner.s(new EngineException(303, message));
    					}
    					catch (Exception ee)
    					{
    						owner.x(303, ee.Message);
    					}
    				}
    				finally
    				{
    					// Runs after success or failure, so owner.JO(0) and W(false, false) always
    					// end a mode-2 send.
    					owner.JO(0);
    		
    					await W(false, false);
    				}
    			}
    			else
    			{
    				owner.JU(1);
    				await xv(true);
    			}
    		}
    	}
    	public override async Task p(int code, string path)
    	{
    		int currentMode = transferMode;
    		// Mode 2 is skipped because t's finally block already calls owner.JO(0) for it.
    		if (currentMode != 2)
    		{
    			owner.JO(1);
    		}

    		if (limiter != null)
    		{
    			limiter.q();
    			limiter = null;
    		}

    		transferMode = 0;
    	}
    	/// <summary>
    	/// The limiter's output replaces data before counting, so here position counts limiter
    	/// output, unlike in t. In modes 0 and 2 only position changes.
    	/// </summary>
    	public override async Task s(byte[] data, bool flush)
    	{
    		if (limiter != null)
    		{
    			data = await limiter.N(data, 0, data.Length);
    		}

    		position = position + data.Length;

    		int currentMode = transferMode;
    		switch (currentMode)
    		{
    			case 3:
    				try
    				{
    					await outputStream.F(data, 0, data.Length);
    					owner.W(1, position, ILicenseGate.D);
    				}
    				catch (IOException e)
    				{
    					String reason = EngineException.j(e);
    					String message = "Can't write to LocalFile: " + reason;
    					// Unlike read errors in t, write failures are thrown to the caller as
    					// error 304.
    					throw (new EngineException(304, message));
    				}
    				break;
    			case 1:
    				owner.W(1, position, data);
    			break;
    			case 4:
    			case 5:
    			case 6:
    				ProcessText(data, transferMode);
    				break;
    		}
    	}
    	/// <summary>
    	/// Messages are tagged with "[DI] " before they reach the owner; FireSSLStatus does the
    	/// same.
    	/// </summary>
    	public override void x(int code, string message)
    	{
    		owner.x(code, "[DI] " + message);
    	}
    	public override void O(int value)
    	{
    		owner.O(value);
    		base.O(value);
    	}
    	public override void FireSSLStatus(String message)
    	{
    		owner.FireSSLStatus("[DI] " + message);
    	}
    	private Task InvokeBaseJl(bool reconnect) => base.Jl(reconnect);
	}
	internal sealed class FileInfoParser
	{
    	private string[] columns = null;
    	private string rawList = null;

    	public string GetRawList()
    	{
    		return rawList;
    	}
    	
    	/// <summary>
    	/// Each token taken while tokens.F() is true is trimmed and kept in order as a column name;
    	/// the layout string itself is kept as rawList.
    	/// </summary>
    	public void Parse(string layout)
    	{
    		ObjectList names = new ObjectList();
    		Tokenizer tokens = new Tokenizer(layout, " ;");
    		
    		while (tokens.F())
    		{
    			String name = tokens.g().Trim();
    			names.Add(name);
    		}

    		columns = (string[])names.ToArray(typeof(string));
    		rawList = layout;
    	}

    	internal FileInfoParser(string layout)
    	{
    		Parse(layout);
    	}

		private bool flag = false;
		private long fileSize = 0;
		private string fileTime = "";
		private string fileName = "";

    	public bool HasFlag()
    	{
    		return flag;
    	}

    	public long GetFileSize()
    	{
    		return fileSize;
    	}
    	
    	public string GetFileTime()
    	{
    		return fileTime;
    	}
    	
    	public string GetFileName()
    	{
    		return fileName;
    	}

    	public void ParseFileInfo(string line)
    	{
    		Tokenizer tokens = new Tokenizer(line, " ;");
    		
    		// Tokens beyond the known columns are ignored. Fields other than the file time are
    		// never reset, so columns missing from a line keep values from earlier lines.
    		fileTime = "";
    		for (int i = 0;(i < columns.Length) && (tokens.F());i++)
    		{
    			String value = tokens.g();
    			String column = columns[i];
    			
    			if (ByteSlicer.cP(column, "filename"))
    			{
    				fileName = value;
    			}
    			else if (ByteSlicer.cP(column, "filetime"))
    			{
    				// Several filetime columns are joined with single spaces. For example, date
    				// then time gives "date time". The field is cleared at the start of each line.
    				if (fileTime.Length > 0)
    				{
    					fileTime = fileTime + " ";
    				}
    				fileTime = fileTime + value;
    			}
    			else if (ByteSlicer.cP(column, "filesize"))
    			{
    				// long.Parse throws on text that is not a number or is out of the long range.
    				// fileSize then keeps its earlier value, and any later columns on that line
    				// are not read.
    				fileSize = long.Parse(value);
    			}
    		}
    	}
	}
	/// <summary>
	/// Holds a pattern and a text that can be built up piece by piece.
	/// </summary>
	sealed internal class FilterRule : CloneableRecord
	{
		public FilterRule() : this("", "")
		{
		}

		private string pattern = "";
		private string text = "";
	
		public FilterRule(string newPattern, string newText)
		{
			pattern = newPattern;
			text = newText;
		}

		public void SetPattern(string value)
		{
			pattern = value;
		}

		public string GetPattern()
		{
			return pattern;
		}

		public void SetText(string value)
		{
			text = value;
		}

		public string GetText()
		{
			return text;
		}

		public void AppendText(string value)
		{
			if (text.Length > 0)
			{
				text = text + " ";
			}
			text = text + value;
		}

		/// <summary>
		/// The &amp; operator evaluates both operands, which changes nothing here because both are
		/// plain values. A space is added only when text is non-empty and addSeparator is true. For
		/// example, text "a" with ("b", false) becomes "ab".
		/// </summary>
		public void AppendTextOptional(string value, bool addSeparator)
		{
			if ((text.Length > 0) & addSeparator)
			{
				text = text + " ";
			}
			text = text + value;
		}

		/// <summary>
		/// Uses the same ByteSlicer.cP check that ParseFileInfo applies to column names.
		/// </summary>
		public bool MatchesPattern(string value)
		{
			return ByteSlicer.cP(value, pattern);
		}
	}
}
