/*
 * Builds a list of file entries from plain paths, wildcard masks and directory trees, then filters
 * them and drives their extraction through abstract per-item hooks that derived classes supply.
 * Entries are gathered in FileList, deduplicated by canonical path, and filtered by an attribute
 * bitmask, "|"-separated exclusion patterns and the path held in liu. FExisting holds one flag per
 * FileList index, and lit sums the sizes of the entries that will be handled. Each extraction runs
 * Open (only when v is not idle), then BeginProcessing, the per-item loop and EndProcessing. Every
 * synchronous method that has an async twin follows the same steps in the same order.
 */
#region Using directives

using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

#endregion

namespace zalveZo
{
	internal abstract class Cgn : CFX
	{
		/// <summary>
		/// v holds StateExtracting only while the extraction loop runs, and processFiles calls Open
		/// whenever v is not StateIdle.
		/// </summary>
		private const int StateIdle = 1;
		private const int StateExtracting = 3;

		protected internal bool mRecurseDirs;
		protected internal string FDirbase = "";
		protected internal Cpm FileList = new Cpm();
		/// <summary>
		/// Flags are indexed in step with FileList. The array is only ever grown, so it can be
		/// longer than the list, and entries past FileList.Count are stale.
		/// </summary>
		protected internal bool[] FExisting = new bool[]{};
		protected internal string FExcludedPaths = "";
		/// <summary>
		/// Bitmask filled by setExcludedAttributesStr: H=2, S=4, A=32, R=1. Zero excludes nothing
		/// by attribute.
		/// </summary>
		protected internal int FExcludedAttributes = 0;
		private bool FExtractFilesOnly = false;

		protected internal abstract void ExtractItem(int index);
		protected internal abstract Task ExtractItemAsync(int index);
		public abstract Task ScanAsync();
		public abstract void Scan();
		public abstract Task OpenAsync();
		public abstract void Open();
		protected internal abstract void BeginProcessing();
		protected internal abstract Task BeginProcessingAsync();
		protected internal abstract void EndProcessing();

		/// <summary>
		/// Sets j and recursion to true, the same values ResetArchive restores through
		/// setBaseFlag(true) and setRecurseDirs(true).
		/// </summary>
		public Cgn(object obj) : base(obj)
		{
			j = true;
			mRecurseDirs = true;
		}

		public virtual Cpm getFileList()
		{
			return FileList;
		}

		/// <summary>
		/// Before handing the option to the base class, every entry's progress is reset and base.n
		/// runs. An IOException goes to X instead of propagating directly.
		/// </summary>
		public override void dz(string optionName)
		{
			if (H())
				s(125, "Component is busy.");

			try
			{
				clearProgress();
				base.n();
				base.dz(optionName);
			}
			catch (IOException ex)
			{
				X(ex);
			}
		}

		#region Component-specific Methods
		/// <summary>
		/// Writes -1 into each entry through both Q and D, so the next run starts from the same
		/// marker.
		/// </summary>
		protected internal void clearProgress()
		{
			for (int i = 0; i < FileList.Count; i++)
			{
				((CFQ)FileList[i]).Q(-1L);
				((CFQ)FileList[i]).D(-1L);
			}
		}

		public void setExcludedPaths(string value)
		{
			if (H())
				s(125, "Component is busy.");

			FExcludedPaths = value;
		}

		private void setExcludedAttributes(int value)
		{
			if (H())
				s(125, "Component is busy.");

			FExcludedAttributes = value;
		}

		/// <summary>
		/// A value that ClI.T accepts is used as the bitmask directly. Any exception inside the
		/// try, including one from the setter, falls through to letter parsing. For example, "hr"
		/// is uppercased to "HR" and gives 2|1 = 3. Unknown letters are ignored, so a string with
		/// none of H, S, A or R gives 0.
		/// </summary>
		private void setExcludedAttributesStr(string sa)
		{

			int t;
			try
			{
				int x = ClI.T(sa);
				setExcludedAttributes(x);
				return;
			}
			catch (Exception )
			{
			}

			t = 0;

			sa = sa.ToUpper(CultureInfo.InvariantCulture);
			if (!(sa.IndexOf('H') == -1)) t |= 2;
			if (!(sa.IndexOf('S') == -1)) t |= 4;
			if (!(sa.IndexOf('A') == -1)) t |= 32;
			if (!(sa.IndexOf('R') == -1)) t |= 1;

			setExcludedAttributes(t);
		}

		/// <summary>
		/// Inverse of the letter parsing, always in H, S, A, R order, so 35 (32|2|1) gives "HAR".
		/// Bits other than 1, 2, 4 and 32 are not shown.
		/// </summary>
		public string getExcludedAttributes()
		{
			string t = "";
			if ((FExcludedAttributes & 2) == 2) t += "H";
			if ((FExcludedAttributes & 4) == 4) t += "S";
			if ((FExcludedAttributes & 32) == 32) t += "A";
			if ((FExcludedAttributes & 1) == 1) t += "R";
			return t;
		}

		public bool getExtractFilesOnly()
		{
			return FExtractFilesOnly;
		}

		public void setExtractFilesOnly(bool value)
		{
			FExtractFilesOnly = value;
		}

		public void setBaseFlag(bool value)
		{
			j = value;
		}

		public void setRecurseDirs(bool value)
		{
			if (H())
				s(125, "Component is busy.");

			mRecurseDirs = value;
		}

		public bool getRecurseDirs()
		{
			return mRecurseDirs;
		}


		/// <summary>
		/// The separator test looks at the raw path, not at the result of J. An empty path leaves
		/// FDirbase as J("") with no separator added.
		/// </summary>
		public virtual void setDirBase(string path)
		{
			this.FDirbase = J(path);
			if (!path.Equals("")) if (!hasTrailingSlash(path)) this.FDirbase += CFX.E.ToString();
		}

		/// <summary>
		/// When config.y() is true, the option's current value is returned as a string. Otherwise
		/// the value is set from config and "" is returned. Names that match none of these options
		/// go to the base implementation.
		/// </summary>
		protected internal override async Task<string> Y(Chn config)
		{
			if (config.Uj("excludedattributes"))
			{
				if (config.y())
					return getExcludedAttributes() ?? "";
				setExcludedAttributesStr(config.H());
				return "";
			}
			if (config.Uj("GuiAvailable"))
			{
				if (config.y())
					return N().ToString();
				P(config.s());
				return "";
			}
			if (config.Uj("ExtractFilesOnly"))
			{
				if (config.y())
					return getExtractFilesOnly().ToString();
				setExtractFilesOnly(config.s());
				return "";
			}
			return await base.Y(config);
		}

		/// <summary>
		/// When the target is an existing directory under FDirbase, a name without a trailing "/"
		/// throws CpJ 112. A name ending in "/" counts as already written, and its time is set only
		/// when lik is true. Otherwise the call goes to W. An IOException is passed to X and the
		/// result is false.
		/// </summary>
		protected internal bool addFile(string rootdir, string filename, COS inStream, long fileTime, int compressionLevel, COS memStream)
		{
			if (!rootdir.Equals("") && A && memStream == null)
			{
				rootdir = FDirbase + rootdir;
				p(rootdir);
				if (isDirectory(rootdir))
				{
					if (!filename.EndsWith("/", System.StringComparison.Ordinal))
					{
						throw new CpJ(112, "Can't write file " + rootdir + ": a directory of that name already exists.");
					}
					else
					{
						if (lik) new Cpp(rootdir).Q(fileTime);
						return true;
					}
				}
			}
			try
			{
				return W(rootdir, filename, inStream, fileTime, compressionLevel, false, memStream);
			}
			catch (IOException ex) 
			{
				X(ex);
			}
			return false;
		}

		/// <summary>
		/// Same checks and order as addFile, but the write goes through the awaited s overload.
		/// </summary>
		protected internal async Task<bool> addFileAsync(string rootdir, string filename, COS inStream, long fileTime, int compressionLevel, COS memStream)
		{
			if (!rootdir.Equals("") && A && memStream == null)
			{
				rootdir = FDirbase + rootdir;
				p(rootdir);
				if (isDirectory(rootdir))
				{
					if (!filename.EndsWith("/", System.StringComparison.Ordinal))
					{
						throw new CpJ(112, "Can't write file " + rootdir + ": a directory of that name already exists.");
					}
					else
					{
						if (lik) new Cpp(rootdir).Q(fileTime);
						return true;
					}
				}
			}
			try
			{
				return await s(rootdir, filename, inStream, fileTime, compressionLevel, false, memStream);
			}
			catch (IOException ex)
			{
				X(ex);
			}
			return false;
		}

		/// <summary>
		/// The checks run in order: an empty name is never excluded, then any overlap with the
		/// attribute mask, then a canonical path equal to liu's, then FExcludedPaths with
		/// canonicalized directory parts (tads true).
		/// </summary>
		protected internal bool isExcluded(int idx)
		{
			if (((CFQ)FileList[idx]).R().Equals(""))
				return false;
			if ((FExcludedAttributes & ((CFQ)FileList[idx]).u()) != 0)
				return true;
			if (!liu.Equals(""))
			{
				string fn1 = new Cpp(((CFQ)FileList[idx]).R()).cP();
				string fn2 = new Cpp(liu).cP();
				if (fn1.Equals(fn2))
					return true;
			}
			return matchPattern(((CFQ)FileList[idx]).R(), FExcludedPaths, true);
		}

		/// <summary>
		/// Returns true only for an empty path or when the open fails, which is reported through s
		/// with code 111. Stream-backed entries (vl non-null) need a non-empty compressed name or
		/// CpJ 124 is thrown. Directories always pass.
		/// </summary>
		protected internal bool checkReadFile(string path, int index)
		{
			if ((((CFQ)FileList[index]).vl() != null))
			{
				if (((CFQ)FileList[index]).M().Length == 0)
				{
					throw new CpJ(124, "Must specify a compressed name when using the InputStream functionality.");
				}
				return false;
			}

			if (path.Equals(""))
				return true;
			if (new Cpp(path).cI())
				return false;

			try
			{
				// Opening with FileShare.Read fails if another handle already has the file open
				// for writing, so locked files are caught here.
				if (checkforlocks)
				{
					System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
					fs.Close();
				}
				else
				{
					COI ffs = new COI(path);
					ffs.St();
				}
			}
			catch (IOException )
			{
				s("Could not open file for read.", 111, index, path);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A missing compressed name is filled from EX of the entry's name. lit then sums only the
		/// entries that are not excluded, using the stream length for stream-backed entries. The
		/// method always returns true.
		/// </summary>
		protected internal bool checkRead()
		{
			if (H())
				s(125, "Component is busy.");

			base.n();
			lis = 0L;
			lit = 0L;
			if (FExisting.Length < FileList.Count)
				FExisting = new bool[FileList.Count];

			for (int q = 0; q < FileList.Count; q++)
			{
				if (((CFQ)FileList[q]).M().Equals(""))
					((CFQ)FileList[q]).o(this.EX(((CFQ)FileList[q]).R()));

				bool shouldExclude = isExcluded(q);
				FExisting[q] = !shouldExclude;
				if (!shouldExclude)
				{
					if (((CFQ)FileList[q]).vl() != null)
						lit += ((CFQ)FileList[q]).vl().mgg.Length;
					else
						lit += ((CFQ)FileList[q]).J();
				}
			}
			return true;
		}

		/// <summary>
		/// If the base check fails, the method returns false before checkRead can rebuild FExisting
		/// and the size totals.
		/// </summary>
		protected internal override bool fx()
		{
			if (H())
				s(125, "Component is busy.");

			base.n();
			if (!base.fx())
				return false;
			return checkRead();
		}

		/// <summary>
		/// The loop stops early when lih is set. skip is a one-element array so that o can change
		/// the decision for each entry. Without preserve_path, FExisting is not read at all. A CpJ
		/// from one item is reported with v briefly set to StateIdle, then the loop carries on, and
		/// D runs for that index as well.
		/// </summary>
		private void extractFiles(bool preserve_path)
		{
			v = StateExtracting;
			for (int idx = 0; idx < FileList.Count; idx++)
			{
				if (lih)
				{
					break;
				}
				// Path and attribute checks run after the FExisting test, so an entry can be
				// skipped by the pattern, by the path check, by o, or by its attributes.
				bool[] skip = new bool[] { (preserve_path) ? !FExisting[idx] : false };
				if (!CpX.kB(FDirbase) && !lir)
				{
					if (!safePath(idx))
					{
						skip[0] = true;
						s("File has relative path outside the root folder.", 136, idx, ((CFQ)FileList[idx]).R(), true);
					}
				}
				o(idx, skip);
				if (skip[0])
				{
					continue;
				}
				if ((((CFQ)FileList[idx]).u() & FExcludedAttributes) != 0) continue;
				PreExtract(idx);
				// The entry name is saved so that the finally block restores it after
				// ExtractFilesOnly temporarily replaces it with EX of the name, even when
				// ExtractItem throws.
				string currN = ((CFQ)FileList[idx]).R();
				try
				{
					if (getExtractFilesOnly())
					{
						((CFQ)FileList[idx]).K(this.EX(((CFQ)FileList[idx]).R()));
					}
					ExtractItem(idx);
				}
				catch (CpJ ex)
				{
					v = StateIdle;
					s(ex.X(), ex.c(), idx, ((CFQ)FileList[idx]).R());
					v = StateExtracting;
				}
				finally
				{
					((CFQ)FileList[idx]).K(currN);
				}
				D(idx);
			}
			v = StateIdle;
		}

		/// <summary>
		/// Mirrors extractFiles step for step, awaiting ExtractItemAsync instead.
		/// </summary>
		private async Task extractFilesAsync(bool preserve_path)
		{
			v = StateExtracting;
			for (int idx = 0; idx < FileList.Count; idx++)
			{
				if (lih)
				{
					break;
				}
				bool[] skip = new bool[] { (preserve_path) ? !FExisting[idx] : false };
				if (!CpX.kB(FDirbase) && !lir)
				{
					if (!safePath(idx))
					{
						skip[0] = true;
						s("File has relative path outside the root folder.", 136, idx, ((CFQ)FileList[idx]).R(), true);
					}
				}
				o(idx, skip);
				if (skip[0])
				{
					continue;
				}
				if ((((CFQ)FileList[idx]).u() & FExcludedAttributes) != 0) continue;
				PreExtract(idx);
				string currN = ((CFQ)FileList[idx]).R();
				try
				{
					if (getExtractFilesOnly())
					{
						((CFQ)FileList[idx]).K(this.EX(((CFQ)FileList[idx]).R()));
					}
					await ExtractItemAsync(idx);
				}
				catch (CpJ ex)
				{
					v = StateIdle;
					s(ex.X(), ex.c(), idx, ((CFQ)FileList[idx]).R());
					v = StateExtracting;
				}
				finally
				{
					((CFQ)FileList[idx]).K(currN);
				}
				D(idx);
			}
			v = StateIdle;
		}

		/// <summary>
		/// Names for which CpX.kB returns true are accepted without a check. Any other name is
		/// joined to FDirbase and must stay under it.
		/// </summary>
		private bool safePath(int index)
		{
			CFQ currItem = (CFQ)FileList[index];
			string fileBase = currItem.R();
			if (!CpX.kB(fileBase))
			{
				fileBase = FDirbase + fileBase;
				return checkPath(FDirbase, fileBase);
			}
			else return true;
		}

		/// <summary>
		/// Same test applied to the compressed name, resolved relative to "." by prefixing "./".
		/// </summary>
		protected internal bool safeCompressedPath(int index)
		{
			CFQ currItem = (CFQ)FileList[index];
			string fileBase = currItem.M();
			if (!CpX.kB(fileBase))
			{
				fileBase = @"./" + fileBase;
				return checkPath(".", fileBase);
			}
			else return true;
		}

		public static bool isWindows()
		{
			return JJ.w();
		}

		/// <summary>
		/// The two paths are compared after cP, and after lowercasing on Windows. A prefix alone is
		/// not enough: with root "/data/out" and file "/data/outside/a", the character after the
		/// prefix is 's', so the result is false, while "/data/out/a" gives '/' and true. An
		/// IOException from cP also gives false.
		/// </summary>
		public static bool checkPath(string rw, string fw)
		{
			Cpp rootFile = new Cpp(rw);
			Cpp checkFile = new Cpp(fw);
			try
			{
				string rootPath = rootFile.cP();
				string filePath = checkFile.cP();
				if (isWindows())
				{
					rootPath = rootPath.ToLower(CultureInfo.InvariantCulture);
					filePath = filePath.ToLower(CultureInfo.InvariantCulture);
				}
				if (!filePath.StartsWith(rootPath, System.StringComparison.Ordinal))
					return false;
				if (filePath.Length == rootPath.Length || rootPath.EndsWith("/", System.StringComparison.Ordinal) || rootPath.EndsWith("\\", System.StringComparison.Ordinal))
					return true;
				char next = filePath[rootPath.Length];
				return next == '/' || next == '\\';
			}
			catch (IOException )
			{
				return false;
			}
		}

		/// <summary>
		/// Hook called just before each item is extracted. The default does nothing.
		/// </summary>
		protected internal virtual void PreExtract(int index)
		{
		}

		/// <summary>
		/// checkTads selects pattern mode: an entry is kept when its compressed name matches
		/// pattern and does not match FExcludedPaths, with no canonicalization. Only kept entries
		/// add to lit. On any exception, FileList is cleared and base.n runs before X, and
		/// EndProcessing is skipped.
		/// </summary>
		private void processFiles(bool checkTads, string pattern)
		{
			try
			{
				lih = false;
				if (H())
					s(125, "Component is busy.");
				if (v != StateIdle)
					Open();
				BeginProcessing();
				lis = 0L;
				lit = 0L;
				if (checkTads)
				{
					if (FExisting.Length < FileList.Count)
						FExisting = new bool[FileList.Count];
					for(int i = 0; i < FileList.Count; i++) {
						FExisting[i] = matchPattern(((CFQ)FileList[i]).M(), pattern, false) &&
						 !matchPattern(((CFQ)FileList[i]).M(), FExcludedPaths, false);
						if (FExisting[i]) lit += ((CFQ)FileList[i]).J();
					}
				}
				else
				{
					for(int i = 0; i < FileList.Count; i++)
						lit += ((CFQ)FileList[i]).J();
				}
				extractFiles(checkTads);
				EndProcessing();
			}
			catch (Exception e)
			{
				FileList.Clear();
				base.n();
				X(e);
			}
		}

		/// <summary>
		/// Async twin of processFiles, with the same order of steps and the same recovery on
		/// failure.
		/// </summary>
		private async Task processFilesAsync(bool checkTads, string pattern)
		{
			try
			{
				lih = false;
				if (H())
					s(125, "Component is busy.");
				if (v != StateIdle)
					await OpenAsync();
				await BeginProcessingAsync();
				lis = 0L;
				lit = 0L;
				if (checkTads)
				{
					if (FExisting.Length < FileList.Count)
						FExisting = new bool[FileList.Count];
					for(int i = 0; i < FileList.Count; i++) {
						FExisting[i] = matchPattern(((CFQ)FileList[i]).M(), pattern, false) &&
						 !matchPattern(((CFQ)FileList[i]).M(), FExcludedPaths, false);
						if (FExisting[i]) lit += ((CFQ)FileList[i]).J();
					}
				}
				else
				{
					for(int i = 0; i < FileList.Count; i++)
						lit += ((CFQ)FileList[i]).J();
				}
				await extractFilesAsync(checkTads);
				EndProcessing();
			}
			catch (Exception e)
			{
				FileList.Clear();
				base.n();
				X(e);
			}
		}

		/// <summary>
		/// With checkTads false, the pattern is ignored and every entry counts towards lit.
		/// </summary>
		public virtual async Task ExtractAllAsync()
		{
			await processFilesAsync(false, "");
		}

		public virtual void ExtractAll()
		{
			processFiles(false, "");
		}

		public virtual async Task ExtractAsync(string pattern)
		{
			await processFilesAsync(true, pattern);
		}

		/// <summary>
		/// fileList holds canonical paths already seen, so duplicates are skipped. A listed
		/// directory is still walked when recursive is true. When root is empty, the top directory
		/// itself is not added, but its contents are. A directory name gets a trailing "/". The
		/// children are re-examined with f null, so their directory status is read from disk.
		/// </summary>
		protected internal void collectFiles(string path, string root, Cpm fileList, Cpp f, bool isDir, bool recursive)
		{
			if (f == null)
			{
				f = new Cpp(path);
				isDir = f.cI();
			}

			string fnext = f.cP();
			if (!liu.Equals(""))
			{
				string fnexcluded = new Cpp(liu).cP();
				if (fnext.Equals(fnexcluded))
					return;
			}

			bool listed = fileList.Contains(fnext);
			if (listed && !(isDir && recursive))
				return; // skip files that are already listed
			if (!listed) fileList.Add(fnext);

			if (!listed && (!isDir || root.Length > 0))
			{
				addFileListItem();
				if (isDir && !hasTrailingSlash(root))
				{
					root = root + "/";
				}
				((CFQ)FileList[FileList.Count-1]).o(root);
				((CFQ)FileList[FileList.Count-1]).K(path);
				int attributes = (new ClI(c(f, isDir))).u();
				((CFQ)FileList[FileList.Count-1]).s(attributes);
			}

			if (isDir & recursive)
			{
				Cpp subFile = f.cy();
				string[] filesInDir = subFile.ck();
				// A null listing ends the walk for this directory without an error.
				if (filesInDir == null) return;
				for(int i = 0; i < filesInDir.Length; i++)
				{
					// fixSlash adds CFX.E only when needed, so root "docs/" and child "a.txt" give
					// "docs/a.txt".
					string colPath = fixSlash(path) + filesInDir[i];
					string colName = fixSlash(root) + filesInDir[i];
					collectFiles(colPath, colName, fileList, null, false, recursive);
				}
			}
		}

		protected internal virtual void addFileListItem()
		{
			FileList.Add(new CFQ());
		}

		/// <summary>
		/// An empty string stays empty, so children of a nameless root get no leading separator.
		/// </summary>
		private static string fixSlash(string s)
		{
			if (s.Length == 0)
			{
				return "";
			}
			else
			{
				char lastChar = s[s.Length-1];
				if (lastChar == CFX.E || lastChar == '/')
					return s;
				else
					return s + CFX.E.ToString();
			}
		}

		/// <summary>
		/// Only the bare entry name is matched against wildcards. A matching directory is added
		/// without recursion, and its contents are then matched in turn under prefix plus the
		/// directory name plus "/". When mRecurseDirs is false, directories are skipped entirely.
		/// lih stops the scan, and s(0) runs once per entry.
		/// </summary>
		protected internal void collectWildcardFiles(string wildcards, string root, string prefix, Cpm fileList)
		{
			if (root.Equals(""))
				root = ".";
			Cpp fBase = new Cpp(root).cy();
			string[] fList = fBase.ck();
			string nextRoot = "";
			if (fList == null) return;
			for(int i = 0; i < fList.Length; i++)
			{
				if (lih) return;
				s(0);
				nextRoot = root;
				char lastChar = root[root.Length-1];
				if (lastChar != CFX.E && lastChar != '/')
					nextRoot += CFX.E.ToString();
				nextRoot += fList[i];
				Cpp nextNode = new Cpp(nextRoot);
				bool isDir = nextNode.cI();
				if (isDir)
				{
					if (mRecurseDirs)
					{
						if (fileMatch( fList[i], wildcards ))
							collectFiles(nextRoot, prefix+fList[i]+"/", fileList, nextNode, isDir, false);

						collectWildcardFiles(wildcards, nextRoot, prefix+fList[i]+"/", fileList);
					}
				}
				else
				{
					if (fileMatch(fList[i], wildcards))
					{
						{
							collectFiles(nextRoot, prefix+fList[i], fileList, nextNode, isDir, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// A plain path is collected with its EX part as the entry name. A wildcard path is split
		/// so that EX is the mask and Ec is the directory to scan.
		/// </summary>
		protected internal void CollectFiles(string thisFile, Cpm fileList)
		{
			if (!isWildcardPath(thisFile))
				collectFiles(this.EE(thisFile), this.EX(this.EE(thisFile)), fileList, null, false, mRecurseDirs);
			else
				collectWildcardFiles(this.EX(thisFile), Ec(thisFile), "", fileList);
		}

		/// <summary>
		/// Canonical paths of the existing entries seed the duplicate check, so repeated includes
		/// do not list the same file twice.
		/// </summary>
		private Cpm copyPaths()
		{
			Cpm t = new Cpm();
			for (int q = 0; q < FileList.Count; q++)
				t.Add(new Cpp(((CFQ)FileList[q]).R()).cP());
			return t;
		}

		/// <summary>
		/// Paths are split on "|" and trimmed. If lih becomes set partway through, the whole
		/// archive state is reset rather than left half-filled.
		/// </summary>
		public async Task IncludeFilesAsync(string files)
		{
			if (H())
				s(125, "Component is busy.");
			try
			{
				base.n();
				Cpm existing = copyPaths();
				CpW sp = new CpW(files, "|");
				while (sp.M() && !lih)
				{
					CollectFiles(sp.K().Trim(), existing);
				}
				if (lih)
					await ResetArchiveAsync();
			}
			catch (IOException ex)
			{
				X(ex);
			}
		}

		/// <summary>
		/// Performs exactly the steps of ResetArchive, in the same order.
		/// </summary>
		public virtual async Task ResetArchiveAsync()
		{
			this.dz("");
			FileList.Clear();
			setExcludedAttributes(0);
			o(false);
			base.w(false);
			setExcludedPaths("");
			setDirBase("");
			setBaseFlag(true);
			setRecurseDirs(true);
			i("");
			lih = false;
		}

		public virtual void ResetArchive()
		{
			this.dz("");
			FileList.Clear();
			setExcludedAttributes(0);
			o(false);
			base.w(false);
			setExcludedPaths("");
			setDirBase("");
			setBaseFlag(true);
			setRecurseDirs(true);
			i("");
			lih = false;
		}

		/// <summary>
		/// The archive state is reset before the base class receives the new value.
		/// </summary>
		public override void h(bool value)
		{
			ResetArchive();
			base.h(value);
		}

		/// <summary>
		/// Patterns are split on "|", and empty ones are skipped. With tads, the directory parts of
		/// both pattern and name are canonicalized so that relative and absolute forms compare. A
		/// pattern whose canonicalization throws IOException is skipped, and the rewritten fileName
		/// carries over to later patterns.
		/// </summary>
		protected internal bool matchPattern(string fileName, string pattern, bool tads)
		{			
			CpW sp = new CpW(pattern, "|");

			while (sp.M())
			{
				string currPat = sp.K().Trim(); // drop any leading/trailing spaces.

				if (currPat.Length == 0)
					continue;

				if (tads)
				{
					if (!Ec(currPat).Equals(""))
					{
						try
						{
							string s = new Cpp(Ec(currPat)).cP();
							if (!(hasTrailingSlash(s)))	s += CFX.E.ToString();
							currPat = s + this.EX(currPat);
						}
						catch (IOException )
						{
							continue;
						}
					}
					if (!Ec(fileName).Equals(""))
					{
						try
						{
							string s = new Cpp(Ec(fileName)).cP();
							if (!(hasTrailingSlash(s)))	s += CFX.E.ToString();
							fileName = s + this.EX(fileName);
						}
						catch (IOException )
						{
							continue;
						}
					}
				}

				if (pathCharMatch(fileName, currPat)) return true;

				// A trailing slash makes the pattern a directory prefix: pattern "docs/" matches
				// "docs/a.txt" through its first five characters. Pattern "docs/" also matches the
				// name "docs" once a separator is appended.
				if (hasTrailingSlash(currPat))
				{
					if (!(currPat.Length > fileName.Length))
					{
						if (pathCharMatch(CpX.Z(fileName, 0, currPat.Length), currPat)) return true;
					}
					else
					{
						if (!hasTrailingSlash(fileName))
						{
							if (pathCharMatch(fileName + "\\", currPat) || pathCharMatch(fileName + "/", currPat)) return true;
						}
					}
				}
				// When the pattern has a directory part, that part must equal the name's, or, with
				// recursion and a wildcard pattern, prefix it. The name's EX part must then match
				// the pattern's EX mask.
				string s1 = this.EX(currPat);
				if (!s1.Equals(currPat))
				{
					if (pathCharMatch(Ec(currPat), Ec(fileName)) || (mRecurseDirs && directoryMatch(Ec(fileName), Ec(currPat))&&(isWildcardPath(currPat))))
					{
						string tads1 = this.EX(fileName);
						if (tads1.Length > 0)
							if (fileMatch(tads1, s1)) return true;
					}
				}
				else
				{
					// A pattern without a directory part matches only when it contains a wildcard,
					// and then only against EX of the name.
					if ((isWildcardPath(currPat)) && fileMatch(this.EX(fileName), currPat))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Separators are unified to '/' first, and case is ignored when base.M() is false. For
		/// example, with CFX.E as '\\', "A\\b" and "a/B" compare equal.
		/// </summary>
		protected internal bool pathCharMatch(string file1, string file2)
		{
			file1 = file1.Replace(CFX.E, '/');
			file2 = file2.Replace(CFX.E, '/');
			if (!base.M())
			{
				file1 = file1.ToUpper(CultureInfo.InvariantCulture);
				file2 = file2.ToUpper(CultureInfo.InvariantCulture);
			}
			return(file1.Equals(file2));
		}

		/// <summary>
		/// Unlike pathCharMatch, separators are not unified here, so the two arguments must already
		/// use the same one.
		/// </summary>
		protected internal bool directoryMatch(string file1, string file2)
		{
			if (!base.M())
			{
				file1 = file1.ToUpper(CultureInfo.InvariantCulture);
				file2 = file2.ToUpper(CultureInfo.InvariantCulture);
			}
			return file1.StartsWith(file2, System.StringComparison.Ordinal);
		}

		/// <summary>
		/// The mask test itself is done by CpI.M, after the same case folding.
		/// </summary>
		protected internal bool fileMatch(string name, string mask)
		{
			if (!base.M())
			{
				name = name.ToUpper(CultureInfo.InvariantCulture);
				mask = mask.ToUpper(CultureInfo.InvariantCulture);
			}
			return CpI.M(name, mask);
		}

		/// <summary>
		/// A '[' preceded by a backslash is not a wildcard, so "a\\[b]" gives false while
		/// "[ab].txt" gives true.
		/// </summary>
		protected internal bool isWildcardPath(string path)
		{
			for (int i = 0; i < path.Length; i++)
			{
				char ch = path[i];
				if (ch == '?' || ch == '*')
				{
					return true;
				}
				else if (ch == '[')
				{
					if ((i == 0) || (path[i - 1] != '\\'))
					{
						return true;
					}
				}
			}
			return false;
		}

		protected internal bool isDirectory(string file)
		{
			return new Cpp(file).cI();
		}

		/// <summary>
		/// Both separators count, and an empty path gives false.
		/// </summary>
		protected internal bool hasTrailingSlash(string filepath)
		{
			if (filepath.Length == 0)
				return false;

			char ch = filepath[filepath.Length-1];
			return (ch == '/' || ch == '\\');
		}

		protected internal override bool fr()
		{
			return true;
		}

		protected internal static int bufferSize = 256;

		#endregion
	}
}
