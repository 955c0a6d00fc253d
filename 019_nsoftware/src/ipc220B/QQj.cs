using System;

namespace ipc220B {
internal abstract class QQj : QQT {
	/// <summary>
	/// base.m holds 3 while ExtractEntries runs and 1 otherwise. Extract calls qz first when it is
	/// not 1.
	/// </summary>
	private const int IdleState = 1;
	private const int ExtractingState = 3;

	/// <summary>
	/// When true, adding descends into directories, and G lets a name's directory start with a
	/// wildcard pattern's directory.
	/// </summary>
	protected internal bool F;
	protected internal string mld = "";
	protected internal QkY m = new QkY();
	/// <summary>
	/// Selection flags parallel to m. They grow when shorter than m and are never shrunk.
	/// </summary>
	protected internal bool[] mle = new bool[0];
	/// <summary>
	/// mlf is a '|'-separated exclusion pattern list. mlg is an attribute mask using bits R=1, H=2,
	/// S=4 and A=32.
	/// </summary>
	protected internal string mlf = "";
	protected internal int mlg = 0;
	protected internal static int mlh = 256;
	private bool extractFilesOnly = false;

	protected internal abstract void qF(int index);

	public abstract void qk();
	public abstract void qz();
	protected internal abstract void DA();
	protected internal abstract void DF();
	public QQj(object owner) : base(owner) {
		mlw = true;
		F = true;
	}

	public virtual QkY qu() {
		return m;
	}

	public override void qA(string value) {
		if (T()) d(125, "Component is busy.");
		try {
			this.I();
			base.a();
			base.qA(value);
		} catch (System.IO.IOException ex) {
			G(ex);
		}
	}

	/// <summary>
	/// Calls Y(-1) and W(-1) on each entry.
	/// </summary>
	protected internal void I() {
		for (int index = 0; index < m.Count; index++) {
			((QQH) m[index]).Y(-1);
			((QQH) m[index]).W(-1);
		}
	}


	public void d(string value) {
		if (T()) d(125, "Component is busy.");
		mlf = value;
	}

	private void SetExcludedAttributes(int value) {
		if (T()) d(125, "Component is busy.");
		mlg = value;
	}

	/// <summary>
	/// Tries a number via QTp.d first. If that throws, the letters H, S, A and R found anywhere, in
	/// any case, set their bits. Example: "rh" gives 1|2 = 3, and other characters are ignored.
	/// </summary>
	private void ParseExcludedAttributes(string value) {
		//try as a numeric value first
		try {
			int attributes = QTp.d(value);
			SetExcludedAttributes(attributes);
			return;
		} catch(System.Exception) {
		}

		//then its a string
		int flags = 0;
		value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		if (value.IndexOf('H') != -1) flags |= 2;
		if (value.IndexOf('S') != -1) flags |= 4;
		if (value.IndexOf('A') != -1) flags |= 32;
		if (value.IndexOf('R') != -1) flags |= 1;
		SetExcludedAttributes(flags);
	}

	/// <summary>
	/// Rebuilds the letters in fixed H, S, A, R order. Example: mlg 35 gives "HAR", and bits
	/// without a letter are dropped.
	/// </summary>
	public string Q() {
		string result = "";
		if ((mlg & 2) == 2) result += "H";
		if ((mlg & 4) == 4) result += "S";
		if ((mlg & 32) == 32) result += "A";
		if ((mlg & 1) == 1) result += "R";
		return result;
	}

	public bool H() {
		return extractFilesOnly;
	}

	public void c(bool value) {
		extractFilesOnly = value;
	}

	public void M(bool value) {
		mlw = value;
	}

	public void V(bool value) {
		if (T()) d(125, "Component is busy.");
		F = value;
	}

	/// <summary>
	/// Stores base.d(value) in mld and appends the separator q unless value is empty or already
	/// ends in '/' or '\'.
	/// </summary>
	public virtual void r(string value) {
		mld = base.d(value);
		if (!(value.Equals("") || od(value))) mld += q;
	}

	/// <summary>
	/// Handles three named settings here and passes others to the base. A set returns "", and a get
	/// returns the current value as text.
	/// </summary>
	protected internal override string wX(jAT setting) {
	    if (setting.B("excludedattributes")) {
	        if (!setting.H()) { //set
				ParseExcludedAttributes(setting.O());
				return "";
			} else return Q();
	    } else if (setting.B("GuiAvailable")) {
			if (!setting.H()) { //set
				wl(setting.Y());
				return "";
			} else return oC().ToString();
		} else if (setting.B("ExtractFilesOnly")) {
			if (!setting.H()) { //set
				c(setting.Y());
				return "";
			} else return H().ToString();
	    } else return base.wX(setting);
	}

	/// <summary>
	/// When path is non-empty, k is true and no output stream is given, path is prefixed with mld.
	/// An existing directory there is accepted only if entryName ends in '/', else jAv 112. It then
	/// gets the timestamp when base.F is set and returns true. Other cases go to i; after an
	/// IOException, G runs and false is returned.
	/// </summary>
	protected internal bool L(string path, string entryName, QEE data, long timestamp, int attributes, QEE output) {
		if (!(path.Equals("") || !k || output != null)) {
			path = mld + path;
			base.e(path);
			if (Z(path)) {
				if (!entryName.EndsWith("/", System.StringComparison.Ordinal)) {
					throw new jAv(112, "Can't write file "+path+": a directory of that name already exists.");
				}
				if (base.F) new Qkf(path).p(timestamp);
				return true;
			}
		}
		try {
			return i(path, entryName, data, timestamp, attributes, false, output);
		} catch (System.IO.IOException ex) {
			G(ex);
		}
		return false;
	}

	/// <summary>
	/// True means the entry is left out: empty H(), attribute bits overlapping mlg, the same full
	/// path as mlz, or a match in mlf with paths resolved.
	/// </summary>
	protected internal bool N(int index) {
		if (((QQH)m[index]).H().Equals("")) return false;
		if ((mlg & ((QQH)m[index]).M()) != 0) return true;
		if (!(mlz.Equals(""))) {
			string entryPath = new Qkf(((QQH) m[index]).H()).x();
			string archivePath = new Qkf(mlz).x();
			if (entryPath.Equals(archivePath)) return true;
		}
		return G(((QQH)m[index]).H(), mlf, true);
	}

	/// <summary>
	/// An entry with a non-null N() needs a non-empty f(), else jAv 124, and then returns false.
	/// Otherwise true means an empty path or a file that failed to open for reading, which is
	/// reported through r with code 111. Directories return false.
	/// </summary>
	protected internal bool T(string path, int index) {
		if (!(((QQH)m[index]).N() == null)) {
			string compressedName = ((QQH)m[index]).f();
			if (compressedName.Length == 0) {
				throw new jAv(124, "Must specify a compressed name when using the InputStream functionality.");
			}
			return false;
		}
		if (path.Equals("")) return true;
		if (new Qkf(path).On()) return false;
		try {
			if (t) {
				System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				file.Close();
			} else {
				QES stream = new QES(path);
				stream.vP();
			}
		} catch(System.IO.IOException) {
			r("Could not open file for read.", 111, index, path);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Recomputes mle and mly. Entries with an empty f() first get M(On(H())). Each included entry
	/// adds N().P.Length when N() is set, otherwise d().
	/// </summary>
	protected internal bool a() {
		if (T()) d(125, "Component is busy.");
		base.a();

		mlx = 0;
		mly = 0;

		if (mle.Length < m.Count) mle = new bool[m.Count];

		for (int index = 0; index < m.Count; index++) {
		    if (((QQH) m[index]).f().Equals("")) ((QQH) m[index]).M(On(((QQH)m[index]).H()));
			bool excluded = N(index);
			mle[index] = !excluded;
			if (!excluded) {
				if (((QQH) m[index]).N() != null) mly += ((QQH) m[index]).N().P.Length;
				else mly += ((QQH) m[index]).d();
			}
		}

		return true;
	}

	protected internal override bool qR() {
		if (T()) d(125, "Component is busy.");
		base.a();
		if (!base.qR()) return false;
		return a();
	}

	/// <summary>
	/// Stops early when P is set. An entry is skipped when unselected (in selective mode), when K
	/// sets the skip flag, or when its M() bits overlap mlg. A jAv from qF is reported through r
	/// while the state is temporarily 1, and the loop goes on.
	/// </summary>
	private void ExtractEntries(bool selectedOnly) {
		base.m = ExtractingState;
		int index = 0;
		while (index < m.Count) {
			if (this.P) {
				break;
			}
		    // A one-element array lets K write back the skip decision.
		    bool[] skip = {selectedOnly ? !mle[index]: false};
		    K(index, skip);
			if (!skip[0] && (((QQH) m[index]).M() & mlg) == 0) {
				W(index);
				try {
					if (this.H()) {
						((QQH) m[index]).I(On(((QQH)m[index]).H()));
					}
					qF(index);
				} catch(jAv ex) {
					base.m = IdleState;
					r(ex.x(), ex.W(), index, ((QQH) m[index]).H());
					base.m = ExtractingState;
				}
				U(index);
			}

			index++;
		}
		base.m = IdleState;
	}

	protected internal virtual void W(int index) {
	}

	private void Extract(bool selective, string filter) {
		try {
			P = false;
			if (T()) d(125, "Component is busy.");
			if (base.m != IdleState) qz();

			DA();

			mlx = 0;
			mly = 0;

			if (selective) {
				if (mle.Length < m.Count) mle = new bool[m.Count];
				for (int index = 0; index < m.Count; index++) {
					// Selects an entry when its f() matches filter and does not match mlf, without
					// path resolution.
					mle[index] = G(((QQH)m[index]).f(),filter,false) && !G(((QQH)m[index]).f(),mlf,false);
					if (mle[index]) mly += ((QQH) m[index]).d();
				}
			} else {
				for (int index = 0; index < m.Count; index++) mly += ((QQH) m[index]).d();
			}
			
			ExtractEntries(selective);
			DF();
		} catch(System.Exception ex) {
			m.Clear();
			base.a();
			G(ex);
		}
	}

	public virtual void N() {
		Extract(false, "");
	}

	public virtual void Y(string filter) {
		Extract(true,filter);
	}

	/// <summary>
	/// Adds one entry for path unless it is the archive file mlz or its full path is already in
	/// existing. Directories get a trailing '/' and are added only with a non-empty entryName.
	/// Example: "docs" with child "a.txt" recurses with "docs"+q+"a.txt" and "docs/a.txt".
	/// </summary>
	protected internal void p(string path, string entryName, QkY existing, Qkf file, bool isDirectory, bool recurse) {
		if (file == null) {
			file = new Qkf(path);
			isDirectory = file.On();
		}

		string fullPath = file.x();
		if (!mlz.Equals("")) {
			string archivePath = new Qkf(mlz).x();
			if (fullPath.Equals(archivePath)) return;
		}
		if (existing.Contains(fullPath)) return;

		if (!isDirectory || entryName.Length > 0) {
			Dt();
			if (isDirectory && !od(entryName)) {
				entryName = entryName + "/";
			}
			((QQH) m[m.Count-1]).M(entryName);
			((QQH) m[m.Count-1]).I(path);

			int attributes = a(file, isDirectory);

			//copy the relevant attributes to the entry
			((QQH) m[m.Count-1]).O(new QTp(attributes).L());
		}

		if (isDirectory && recurse) {
			Qkf directory = file.OG();
			string[] children = directory.OJ();
			if (children == null) return;

			for (int index = 0; index < children.Length; index++) {
				string childPath = WithSeparator(path) + children[index];
				string childEntry = WithSeparator(entryName) + children[index];
				p(childPath, childEntry, existing, null, false, recurse);
			}
		}
	}

	protected internal virtual void Dt() {
		m.Add(new QQH());
	}

	/// <summary>
	/// An empty prefix stays empty, so top-level children keep bare names.
	/// </summary>
	private static string WithSeparator(string path) {
		if (path.Length == 0) {
			return "";
		} else {
			char last = path[path.Length-1];
			if (last == q || last == '/') return path;
			else return path + q;
		}
	}

	/// <summary>
	/// Scans one directory and adds the files whose name matches pattern. With F set, a matching
	/// subdirectory is added, and every subdirectory is scanned with the same pattern. P is checked
	/// before each name.
	/// </summary>
	protected internal void f(string pattern, string directoryPath, string entryPrefix, QkY existing) {
		if (directoryPath.Equals("")) directoryPath = ".";
		Qkf directory = new Qkf(directoryPath).OG();

		string[] names = directory.OJ();
		string childPath = "";
		if (names == null) return;

		for (int index = 0; index < names.Length; index++) {
			if (P) return;
			wk(0);
			
			childPath = directoryPath;
			char last = directoryPath[directoryPath.Length-1];
			if (last != q && !(last == '/')) childPath = childPath + q;

			childPath = childPath + names[index];

			Qkf child = new Qkf(childPath);
			bool isDirectory = child.On();

			if (isDirectory) {
				if (F) {
					if (K(names[index], pattern)) p(childPath, entryPrefix + names[index] + "/", existing, child, isDirectory, false);
					f(pattern, childPath, entryPrefix + names[index] + "/", existing);
				}
			} else if (K(names[index], pattern)) {
				p(childPath, entryPrefix + names[index], existing, child, isDirectory, false);
			}
		}
	}

	protected internal void s(string path, QkY existing) {
		// A path without wildcards is added directly, with recursion controlled by F. Otherwise
		// On(path) is the pattern and OG(path) the directory scanned.
		if (!H(path)) p(OO(path), On(OO(path)), existing, null, false, F);
		else f(On(path), OG(path), "", existing);
	}

	private QkY GetEntryPaths() {
		QkY paths = new QkY();
		for (int index = 0; index < m.Count; index++) paths.Add(new Qkf(((QQH) m[index]).H()).x());
		return paths;
	}

	/// <summary>
	/// Builds existing from the current entries' full paths so they are not added twice, then adds
	/// each trimmed '|'-separated path. If P gets set, everything is reset with Y().
	/// </summary>
	public void I(string paths) {
		if (T()) d(125, "Component is busy.");
		try {
			base.a();

			QkY existing = GetEntryPaths();

			QEj tokens = new QEj(paths, "|");
			while (tokens.Q() && !P) {
				s(tokens.H().Trim(), existing);
			}

			if (P) Y();
		} catch(System.IO.IOException ex) {
			G(ex);
		}
	}

	/// <summary>
	/// Restores every setting this class owns, empties the entry list and clears P.
	/// </summary>
	public virtual void Y() {
		qA("");
		m.Clear();
		SetExcludedAttributes(0);
		Y(false);
		I(false);
		d("");
		r("");
		M(true);
		V(true);
		W("");
		P = false;
	}

	public override void wh(bool value) {
		Y();
		base.wh(value);
	}

	/// <summary>
	/// Returns true when name matches any non-empty '|'-separated pattern. resolvePaths makes both
	/// directory parts absolute, and a pattern whose resolution throws IOException is skipped.
	/// Example: pattern "logs/" against "logs/a.txt" matches on the first five characters.
	/// </summary>
	protected internal bool G(string name, string patterns, bool resolvePaths) {

		QEj tokens = new QEj(patterns, "|");
		while (tokens.Q()) {
			string pattern = tokens.H().Trim();
			if (pattern.Length == 0) continue;

			if (resolvePaths) {
				if (!OG(pattern).Equals("")) {
					try {
						string patternDir = new Qkf(OG(pattern)).x();
						if (!od(patternDir)) patternDir = patternDir + q;
						pattern = patternDir + On(pattern);
					} catch (System.IO.IOException) {
						continue;
					}
				}
				if (!OG(name).Equals("")) {
					try {
						string nameDir = new Qkf(OG(name)).x();
						if (!od(nameDir)) nameDir = nameDir + q;
						name = nameDir + On(name);
					} catch (System.IO.IOException) {
						continue;
					}
				}
			}

			if (a(name, pattern)) {
				return true;
			}
			if (od(pattern)) {
				if (pattern.Length <= name.Length) {
					if (a(jAU.U(name, 0, pattern.Length), pattern)) {
						return true;
					}
				} else {
					// A name shorter than a directory pattern, such as "logs" against "logs/",
					// matches once a separator is appended.
					if (!od(name)) {
						if (a(name + "\\", pattern) || a(name + "/", pattern)) {
							return true;
						}
					}
				}
			}
			string patternFile = On(pattern);
			// A pattern with a directory part needs matching directories first, then a wildcard
			// match on the file part. A pattern without one matches the name's file part only if
			// it has wildcards.
			if (!patternFile.Equals(pattern)) {
				if (a(OG(pattern), OG(name)) || 
					(F && O(OG(name), OG(pattern)) && H(pattern)))
				{
					string nameFile = On(name);
					if (nameFile.Length > 0 && K(nameFile, patternFile)) return true;
				}
			} else {
				if (H(pattern) && K(On(name), pattern)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Equality that treats q and '/' alike and ignores case unless mlv is set.
	/// </summary>
	protected internal bool a(string first, string second) {
		first = first.Replace(q, '/');
		second = second.Replace(q, '/');
		if (!mlv) {
			first = first.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			second = second.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}
		return first.Equals(second);
	}

	protected internal bool O(string value, string prefix) {
		if (!mlv) {
			value = value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			prefix = prefix.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}
		return value.StartsWith(prefix, System.StringComparison.Ordinal);
	}

	protected internal bool K(string name, string pattern) {
		if (!mlv) {
			name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			pattern = pattern.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}
		return jAj.W(name, pattern);
	}

	/// <summary>
	/// '?' or '*' anywhere counts as a wildcard, and so does '[' unless a backslash precedes it.
	/// Example: "a[b" is true and "a\[b" is false.
	/// </summary>
	protected internal bool H(string value) {
		for (int index = 0; index < value.Length; index++) {
			char ch = value[index];
			if (ch == '?' || ch == '*') {
				return true;
			}
			if (ch == '[') {
				if (index == 0 || !(value[index-1]=='\\')) {
					return true;
				}
			}
		}
		return false;
	}

	protected internal bool Z(string path) {
		return new Qkf(path).On();
	}

	/// <summary>
	/// True when the path ends in '/' or '\'. An empty path is false.
	/// </summary>
	protected internal bool od(string path) {
		if (path.Length == 0) return false;
		char last = path[path.Length-1];
		return last == '/' || last == '\\';
	}

	protected internal override bool DE() {return true;}
}
}
