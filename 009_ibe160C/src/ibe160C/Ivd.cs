/*
 * Manages one log output. v() expands placeholders in the directory and the file name pattern,
 * creates the directory and picks an unused base file name under a process-wide lock. Later writes
 * append bytes to base name plus suffix and also hand the same bytes to the owner through Eh, with
 * the suffix uppercased. Until v() succeeds the base name is empty, so writes skip the file but
 * the listener is still notified. The text overload trims two-byte line-break pairs before
 * notifying.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Compression;
namespace ibe160C {
internal sealed class Ivd : tz {
	/// <summary>
	/// Base path of the chosen log file without any suffix; empty means no active log. A() tests it
	/// and w() clears it.
	/// </summary>
	private string logFilePrefix = "";
	/// <summary>
	/// Directory after placeholder expansion. U() reports it instead of the raw setting only while
	/// a log is active.
	/// </summary>
	private string resolvedDirectory = "";
	private string logDirectory = "";
	private bool logFlag = false;
	/// <summary>
	/// The name pattern; v() falls back to "%Timestamp%" when it is null or empty.
	/// </summary>
	private string fileNamePattern = "%Timestamp%";
	/// <summary>
	/// Owner that receives written data and expands placeholders this class does not know;
	/// NotifyListener does nothing when it is null.
	/// </summary>
	private Ifn listener = null;
	public Ivd(Ifn owner) {
		listener = owner;
	}
	public void w() {
		logFilePrefix = "";
	}
	public bool A() {
		return !logFilePrefix.Equals("");
	}
	public bool m() {
		return logDirectory.Length == 0;
	}
	public string l() {
		return logFilePrefix;
	}
	public string U() {
		if (A()) return resolvedDirectory;
		else return logDirectory;
	}
	public void o(string value) {
		resolvedDirectory = value;
	}
	public string x() {
		return logDirectory;
	}
	public void U(string value) {
		logDirectory = value;
	}
	public string o() {
		return this.fileNamePattern;
	}
	public void w(string value) {
		this.fileNamePattern = value;
	}
	/// <summary>
	/// Null or empty text is ignored. Otherwise the text is encoded through Pb.Dy, written, and
	/// passed on with line-break trimming.
	/// </summary>
	public void e(string suffix, string text) {
		if ((((text == null || text.Length == 0))) == true) return;
		byte[] buf = Pb.Dy(text);
		this.WriteToFile(suffix, buf, 0, buf.Length);
		this.NotifyListener(suffix, buf, 0, buf.Length, true);
	}
	public void o(string suffix, byte[] data) {
		T(suffix, data, 0, data.Length);
	}
	/// <summary>
	/// Length is clamped to the bytes left after offset. For example, a 10-byte array with offset 6
	/// and length 8 writes 4 bytes. Null data, an offset past the end or a non-positive length does
	/// nothing.
	/// </summary>
	public void T(string suffix, byte[] data, int offset, int length) {
		bool check = (((data != null && offset < data.Length && length > 0))) == true;
		if ((check) == false) return;
		length = System.Math.Min(data.Length - offset, length);
		check = (((length > 0))) == true;
		if ((check) == false) return;
		this.WriteToFile(suffix, data, offset, length);
		this.NotifyListener(suffix, data, offset, length, false);
	}
	/// <summary>
	/// Must run before writes reach a file. Any failure to create the directory or to pick a name
	/// becomes EdiEngineException 701.
	/// </summary>
	public void v() {
		resolvedDirectory = ExpandPattern(listener, logDirectory);
		string absDir = resolvedDirectory;
		FilePath f;
		string errmsg, tempFile;
		FilePath f2;
		int i;
		bool found, copyMatchSuffix;
		try {
			absDir = new FilePath(absDir).ww();
			// The trailing separator is needed because the file name is later concatenated
			// directly onto the directory.
			copyMatchSuffix = (absDir.EndsWith("" + FilePath.wu()) == true);
			if ((copyMatchSuffix) == false) {
				absDir = absDir + FilePath.wu();
			}
			f = new FilePath(absDir);
			f.wc();
		}
		catch (Exception e) {
			errmsg = "Cannot create log directory \"" + absDir + "\": " + EdiEngineException.G(e);
			throw new EdiEngineException(701, errmsg);
		}
		tempFile = this.fileNamePattern;
		copyMatchSuffix = ((((tempFile != null && tempFile.Length > 0))) == true);
		if ((copyMatchSuffix) == false) tempFile = "%Timestamp%";
		tempFile = absDir + ExpandPattern(listener, tempFile);
		// The lock is static, so name selection is serialized across every instance in the
		// process.
		lock (Ivd.syncRoot) {
			f2 = new FilePath(tempFile + ".log");
			try {
				// The plain name is kept when f2.v() is false and f2.wX() is true. Otherwise "-2"
				// up to "-2000" are tried with the same test, and the first one that passes is
				// used.
				copyMatchSuffix = ((((!f2.v() && f2.wX())))) == true;
				if ((copyMatchSuffix) == false) {
					i = 2;
					found = false;
					while (!(i > 2000)) {
						f2 = new FilePath(tempFile + "-" + i + ".log");
						copyMatchSuffix = ((f2.v() || !f2.wX()));
						if ((copyMatchSuffix) == false) {
							found = true;
							break;
						}
						i++;
					}
					copyMatchSuffix = ((found) == true);
					if ((copyMatchSuffix) == false) {
						errmsg = "Cannot create log file in directory \"" + absDir + "\": access denied or too many duplicate logs detected.";
						throw new EdiEngineException(701, errmsg);
					}
					tempFile = tempFile + "-" + i;
				}
			}
			catch (IOException e2) {
				errmsg = "Cannot create log file in directory \"" + absDir + "\": " + EdiEngineException.G(e2);
				throw new EdiEngineException(701, errmsg);
			}
		}
		// The stored base name excludes ".log", so each write adds its own suffix.
		logFilePrefix = tempFile;
	}
	/// <summary>
	/// Without an active log, the name is built in the system temp directory from the current i()
	/// value.
	/// </summary>
	public string v(string suffix) {
		if (!logFilePrefix.Equals("")) {
			return logFilePrefix + suffix;
		}
		else {
			return Path.Combine(Path.GetTempPath(), i() + suffix);
		}
	}
	/// <summary>
	/// Text between a pair of '%' is a placeholder. Timestamp, Date and "date:format" are handled
	/// here; any other name is offered to owner.Eg. When Eg returns false, "%name" is kept
	/// literally and the closing '%' opens a new placeholder. For example, "%Foo%x" comes back
	/// unchanged through the trailing '%' and the leftover buffer.
	/// </summary>
	private	string ExpandPattern(Ifn owner, string pattern) {
		TextBuilder sb = new TextBuilder(), lbuf = new TextBuilder();
		bool inpct;
		char[] cbuf;
		int pos;
		char ch;
		string s2, ds;
		// Patterns shorter than two characters cannot hold a placeholder and are returned as
		// given.
		bool check = (((pattern != null && pattern.Length > 1))) == true;
		if ((check) == false) return pattern;
		inpct = false;
		cbuf = pattern.ToCharArray();
		pos = 0;
		while (pos < cbuf.Length) {
			ch = cbuf[pos];
			check = ((inpct) == true);
			if ((check) == true) {
				check = ((((ch == '%'))) == true);
				if ((check) == true) {
					inpct = false;
					s2 = lbuf.H();
					lbuf.H(0);
					check = ((Pb.fq(s2, "Timestamp"))) == true;
					if ((check) == true) {
						sb.hg(i());
					}
					else {
						check = ((Pb.fq(s2, "Date"))) == true;
						if ((check) == true) {
							sb.hg(CA.K("yyyy-MM-dd"));
						}
						else {
							check = ((s2.ToLower().StartsWith("date:"))) == true;
							if ((check) == true) {
								ds = Pb.fE(s2, 5);
								sb.hg(CA.K(ds));
							}
							else {
								check = ((owner.Eg(sb, s2))) == false;
								if ((check) == true) {
									sb.hg('%' + s2);
									inpct = true;
								}
							}
						}
					}
				}
				else {
					lbuf.hg(ch);
				}
			}
			else {
				check = ((((ch == '%'))) == true);
				if ((check) == true)	{
					inpct = true;
				}
				else {
					sb.hg(ch);
				}
			}
			pos = pos + 1;
		}
		check = ((inpct) == true);
		if ((check) == true) sb.hg('%');
		check = ((lbuf.U() > 0)) == true;
		if ((check) == true) {
			sb.hg(lbuf.H());
		}
		return sb.H();
	}
	/// <summary>
	/// Reads suffix[0], so an empty suffix throws IndexOutOfRangeException. A suffix starting with
	/// '.' goes through Pb.fE(suffix, 1) before being uppercased.
	/// </summary>
	private string NormalizeSuffix(string suffix) {
		if (suffix[0] == '.') return Pb.fE(suffix, 1).ToUpper();
		else return suffix.ToUpper();
	}
	/// <summary>
	/// Silently skips when no log is active. Each call opens, writes and closes the file, and an
	/// error on close is swallowed so it cannot replace the write's own outcome.
	/// </summary>
	private void WriteToFile(string suffix, byte[] data, int offset, int length) {
		bool check = (((logFilePrefix.Length == 0))) == true;
		if ((check) == true) return;
		FileOutputStream fo = null;
		string errmsg;
		try {
			fo = new FileOutputStream(logFilePrefix + suffix, true);
			fo.Q(data, offset, length);
		}
		catch (Exception ex) {
			errmsg = "Unable to write log file " + logFilePrefix + ": " + EdiEngineException.G(ex);
			throw new EdiEngineException(701, errmsg);
		}
		finally {
			check = ((fo != null)) == true;
			if ((check) == true) {
				try {
					fo.EV();
				}
				catch (Exception) {
				}
			}
		}
	}
	/// <summary>
	/// When trimming, leading and trailing um.acy byte pairs are stripped repeatedly. For example,
	/// [p0,p1,'A',p0,p1] shrinks to offset 2 and length 1. If nothing is left, no notification is
	/// sent.
	/// </summary>
	private void NotifyListener(string suffix, byte[] data, int offset, int length, bool trimLineBreaks) {
		byte[] copy;
		bool check = ((listener != null)) == true;
		if ((check) == true) {
			check = ((trimLineBreaks) == true);
			if ((check) == true) {
				while (length >= 2) {
					check = ((((data[offset] == um.acy[0])) && (((data[offset + 1] == um.acy[1]))))) == true;
					if ((check) == true) {
						offset = offset + 2;
						length = length - 2;
					}
					else {
						check = ((((data[offset + length - 2] == um.acy[0])) && (((data[offset + length - 1] == um.acy[1]))))) == true;
						if ((check) == true) {
							length = length - 2;
						}
						else break;
					}
				}
				check = ((length > 0) == false);
				if ((check) == true) return;
			}
			// The caller's array is passed as is only when the whole array is covered. Otherwise a
			// new array of exactly length bytes is filled through EngineClock.t.
			check = ((((offset == 0)) && (((length == data.Length))))) == true;
			if ((check) == true) {
				listener.Eh(this.NormalizeSuffix(suffix), data);
			}
			else {
				copy = new byte[length];
				EngineClock.t(data, offset, copy, 0, length);
				listener.Eh(this.NormalizeSuffix(suffix), copy);
			}
		}
	}
	/// <summary>
	/// Same as T, but the data goes to the file whose suffix is ".dat" followed by the given
	/// suffix.
	/// </summary>
	public void J(string suffix, byte[] data, int offset, int length) {
		T(".dat" + suffix, data, offset, length);
	}
	public void u(string suffix, byte[] data, int offset, int length) {
		T(suffix, data, offset, length);
	}
	public bool hV() {
		return logFlag;
	}
	public void x(bool value) {
		logFlag = value;
	}
	/// <summary>
	/// Shared by all instances, which makes the file name choice in v() atomic across them.
	/// </summary>
	private static object syncRoot = new object();
	public static string i() {
		return CA.K("");
	}
	public static string K() {
		return CA.K("");
	}
	/// <summary>
	/// A null or whitespace-only format falls back to K().
	/// </summary>
	public static string e(string format) {
		if ((((((format == null || format.Trim().Length == 0))) == true)) == true) {
			return K();
		}
		else return CA.K(format);
	}
}
}
