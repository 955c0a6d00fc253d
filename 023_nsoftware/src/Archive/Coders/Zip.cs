/*
 * Reads, extracts, updates and deletes archive entries, and compresses or extracts a single
 * stream. Archiver keeps a list of entries and one cached readStream and extractor that every
 * operation shares. GetReadStream opens its source lazily, and CloseExtractor or WriteDirectory
 * release it so the next call reopens the source at the start. Updates and deletes rebuild the
 * archive through ArchiveWriter, steered by UpdateCallback flag arrays indexed by entry position,
 * and then call ReadDirectory to refill the list. SingleFileCompressor either pushes one input
 * through a CompressionWriter in buffer-sized chunks, or reads a CompressStream opened on the
 * archive and hands its data to _AR under a name built by BuildOutputName.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace Archive.Coders
{
	internal class Archiver : ArchiveBase2, IArchive
	{
		/// <summary>
		/// When data is non-null it is replaced by a new array of length count, filled by
		/// ArrayUtil._pQ from data at offset. Non-null data with count &lt;= 0 becomes
		/// ArchiveBase._5u. Null data is passed on as null.
		/// </summary>
		public void WriteBytes(byte[] data, int offset, int count)
		{
			if (data != null) {
				if (count > 0) {
					var copy = new byte[count];
					ArchiveCore.ArrayUtil._pQ(data, offset, copy, 0, count);
					data = copy;
				}
 else {
					data = ArchiveBase._5u;
				}
			}
			_1O(data, count, _jq, ((long)(_Pi)));
		}
		/// <summary>
		/// Unlike WriteBytes, null data or count &lt;= 0 leaves data untouched. The name comes from
		/// the entry at index only when the index is in range, so -1 or any index &gt;= Count
		/// passes "".
		/// </summary>
		public void WriteEntry(int index, byte[] data, int offset, int count)
		{
			string entryName;
			if (data != null && count > 0) {
				var copy = new byte[count];
				ArchiveCore.ArrayUtil._pQ(data, offset, copy, 0, count);
				data = copy;
			}
			entryName = "";
			if (index >=0 && index < _Ip.Count) {
				entryName = ((ArchiveEntryBase)_Ip[index])._FHb();
			}
			_1O(data, count, entryName, ((long)(_Pi)));
		}
		public string GetComment()
		{
			return comment;
		}
		/// <summary>
		/// Null is stored as "", and this is the only assignment to comment, so GetComment never
		/// returns null.
		/// </summary>
		public virtual void SetComment(string value)
		{
			comment = value == null ? "" : value;
		}
		public int GetDiskNumber()
		{
			return diskNumber;
		}
		public void SetDiskNumber(int value)
		{
			diskNumber = value;
		}
		public override void SetBlockSize(int value)
		{
			_6U = value;
			return;
		}
		public override ArchiveCore.NodeList GetEntries()
		{
			return _Ip;
		}
		/// <summary>
		/// LoadEntries clears the list before calling this, so the item appended for file i lands
		/// at index i.
		/// </summary>
		protected internal override void AddEntry()
		{
			_Ip.Add(new ArchiveItem());
		}
		/// <summary>
		/// Dropping archiveBytes makes GetReadStream use the archive name, unless a _0SA stream is
		/// set.
		/// </summary>
		public override void SetArchiveName(string name)
		{
			base.SetArchiveName(name);
			archiveBytes = null;
			return;
		}
		/// <summary>
		/// The array reference is kept as given, and _jq is cleared. GetReadStream then uses these
		/// bytes whenever no _0SA stream is set and the array is non-empty.
		/// </summary>
		public void LoadFromBytes(byte[] data)
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			try {
				_WzA();
				_Kd();
				archiveBytes = data;
				_jq = "";
			}
			catch (System.IO.IOException error) {
				_CE(error);
			}
			return;
		}
		public void LoadFromBuffer(byte[] data, int offset, int count)
		{
			LoadFromBytes(PathUtils._ud(data, offset, count));
			return;
		}
		/// <summary>
		/// When option._On() holds, each named branch returns the current value as text. Otherwise
		/// it applies the option's value and falls through to return "". Unrecognised names go to
		/// the base class.
		/// </summary>
		protected internal override string GetSetting(ArchiveOption option)
		{
			if (option._fh("EnableFilter")) {
				if (option._On()) {
					return GetEnableFilter().ToString() ?? "";
				}
				 else {
					SetEnableFilter(option._4db());
				}
			}
 else if (option._fh("writetoprogressevent")) {
				if (option._On()) {
					return _FlA().ToString() ?? "";
				}
				 else {
					_Dy(option._4db());
				}
			}
 else if (option._fh("EnableHeaderCompression")) {
				if (option._On()) {
					return GetEnableHeaderCompression().ToString() ?? "";
				}
				 else {
					SetEnableHeaderCompression(option._4db());
				}
			}
 else if (option._fh("EnableHeaderEncryption")) {
				if (option._On()) {
					return GetHeaderEncryption().ToString() ?? "";
				}
				 else {
					SetHeaderEncryption(option._4db());
				}
			}
 else if (option._fh("TempPath")) {
				if (option._On()) {
					return GetTempPath() ?? "";
				}
				 else {
					SetTempPath(option._3rA());
				}
			}
 else if (option._fh("Files.CompressionLevel")) {
				if (option._On() && option._WEA() < _Ip.Count) {
					return ((ArchiveEntryBase)_Ip[option._WEA()])._zJA() + "";
				}
				 else {
					((ArchiveEntryBase)_Ip[option._WEA()])._IU(option._ei());
				}
			}
 else if (option._fh("InheritPermissions")) {
				if (option._On()) {
					return inheritPermissions.ToString() ?? "";
				}
				 else {
					inheritPermissions = option._4db();
				}
			}
 else if (option._fh("IsEncrypted")) {
				if (option._On()) {
					return IsEncrypted().ToString() ?? "";
				}
			}
 else if (option._fh("BeginFileOnUpdate")) {
				if (option._On()) {
					return beginFileOnUpdate.ToString() ?? "";
				}
				 else {
					beginFileOnUpdate = option._4db();
				}
			}
 else {
				return base.GetSetting(option);
			}
			return "";
		}
		protected internal override void OnEntryProcessed(int index)
		{
			return;
		}
		/// <summary>
		/// Returns true as soon as any item's _vmA() is true. An empty list gives false.
		/// </summary>
		bool IsEncrypted()
		{
			for (int i = 0; i < _Ip.Count; i++) {
				if (((ArchiveItem)_Ip[i])._vmA()) {
					return true;
				}
			}
			return false;
		}
		bool encryptHeaders = false;
		bool enableFilter = true;
		bool enableHeaderCompression = true;
		string tempPath = "";
		string comment = "";
		bool beginFileOnUpdate = true;
		/// <summary>
		/// A non-empty array here is the source GetReadStream uses when no _0SA stream is set, and
		/// DeleteEntries and DeleteEntriesCopy refuse to run while it is non-empty.
		/// </summary>
		byte[] archiveBytes = null;
		int diskNumber = 0;
		/// <summary>
		/// Cached by GetReadStream and shared by every read and write path until CloseExtractor,
		/// WriteDirectory or PrepareDirectory drops it.
		/// </summary>
		ReadStream readStream = null;
		ArchiveExtractor extractor = null;
		bool inheritPermissions = false;
		internal const int Idle = 0;
		internal const int Reading = 1;
		internal const int Writing = 2;
		internal const int Updating = 3;
		internal const int Deleting = 4;
		internal const int Extracting = 5;
		internal const int Failed = 6;
		/// <summary>
		/// The sink is kept only when it is an EventSink. Any other object leaves _5jb unchanged.
		/// </summary>
		public Archiver(Object eventSink, Object owner) : base(owner)
		{
			if (eventSink is EventSink) {
				_5jb = (EventSink)eventSink;
			}
		}
		/// <summary>
		/// Linear scan with string.Equals, which is ordinal and case-sensitive. A null name never
		/// matches.
		/// </summary>
		public bool ContainsEntry(string entryName)
		{
			for (int i = 0; i < _Ip.Count; i++) {
				if (((ArchiveEntryBase)_Ip[i])._FHb().Equals(entryName)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A second Archiver, current, loads the entries already stored in the archive while this
		/// instance's list holds the pending entries. Each pending entry is then classed as new,
		/// renamed, overwriting or rejected. If any existing copies must be replaced, a first
		/// rewrite drops them. A second pass appends every entry marked in toAdd, and the directory
		/// is then reread.
		/// </summary>
		public void UpdateArchive()
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			if (!(new ArchiveCore.FilePath(_jq))._iuA()) {
				_cJ(119, "A valid archive filename must be specified.");
			}
			bool completed = false;
			try {
				Archiver current = new Archiver(_5jb, new Object());
				current._KzA(_vV());
				current.SetArchiveName(_Zm());
				if (_pPA()) {
					_cJ(125, "Component is busy.");
				}
				if (extractor != null) {
					CloseExtractor();
					extractor = null;
				}
				extractor = new ArchiveExtractor();
				extractor.Open(GetReadStream(), GetComment());
				current.LoadEntries(extractor);
				// toAdd is indexed by pending entry, while toReplace is indexed by file position
				// in the stored archive.
				bool[] toAdd = new bool[_Ip.Count];
				bool[] toReplace = new bool[extractor.GetFileCount()];
				bool replaceExisting = false;
				int addCount = 0;
				for (int i = 0; i < _Ip.Count; i++) {
					toAdd[i] = false;
					// Entries for which _Eo(i) or _TZA holds are left out of toAdd silently,
					// without error 133.
					if (_Eo(i)) {
						continue;

					}
					ArchiveEntryBase entry = (ArchiveEntryBase)_Ip[i];
					if ((_TZA(entry._ogA(), i))) {
						continue;

					}
					bool add = false;
					if (!current.ContainsEntry(entry._FHb())) {
						add = true;
					}
 else {
						string entryName = entry._FHb();
						// One-element arrays serve as in/out arguments for _xWA. If it returns
						// "b.txt" for "a.txt", renamed is true and the entry is added as "b.txt".
						string[] names = new string[] { entryName };
						bool[] overwrite = new bool[] { _Nz };
						_xWA(names, overwrite);
						bool renamed = !entryName.Equals(names[0]);
						bool overwriteEntry = overwrite[0];
						// A rename wins over overwrite: a renamed entry is added under the new
						// name and no stored file is marked for replacement.
						if (overwriteEntry || renamed) {
							if (renamed) {
								add = true;
								entry._9ob(names[0]);
							}
 else if (overwriteEntry) {
								add = true;
								// Only the first stored file with the same name is marked in
								// toReplace.
								for (int j = 0; j < extractor.GetFileCount(); j++) {
									if (entryName.Equals(extractor.GetFile(j).name)) {
										toReplace[j] = true;
										break;

									}
								}
								replaceExisting = true;
							}
						}
 else {
							add = false;
						}
					}
					if (add) {
						toAdd[i] = true;
						addCount++;
					}
 else {
						_snA("File already exists in the archive.", 133, i, entry._FHb());
					}
				}
				// Both cached streams are released first, so the writer's GetReadStream call opens
				// a fresh stream.
				current.CloseExtractor();
				CloseExtractor();
				ArchiveWriter writer = new ArchiveWriter(GetReadStream(), GetComment());
				// The callback wraps current, whose list mirrors the stored files, so the
				// toReplace positions line up with it.
				UpdateCallback callback = new UpdateCallback(current);
				callback.SetSkipFlags(toReplace);
				// The first pass rewrites the archive while skipping the marked files. The
				// counters are zeroed and _ZlA is 2 during the write, then back to 1.
				if ((replaceExisting)) {
					_ZlA = 2;
					_Pi = 0;
					_xhA = 0;
					writer._7pb(callback, GetTempPath());
					CloseExtractor();
					_ZlA = 1;

				}
				// The stream used by the first pass is released, and a new writer over a fresh
				// stream appends the marked pending entries.
				if (addCount > 0) {
					_ZlA = 2;
					CloseExtractor();
					_Pi = 0;
					_xhA = 0;
					writer = new ArchiveWriter(GetReadStream(), GetComment());
					callback = new UpdateCallback(this);
					writer._6Pb(callback, GetTempPath());
					for (int i = 0; i < _Ip.Count && !_2bA; i++) {
						if (toAdd[i]) {
							bool[] skip = new bool[1];
							ArchiveItem item = (ArchiveItem)_Ip[i];
							// Clears CRC and size before RefreshFileInfo reloads the attributes
							// and time.
							item.ResetTimes();
							bool isDirectory = RefreshFileInfo(item);
							_brinelin(i, skip);
							if (!skip[0]) {
								try {
									writer._FrA(isDirectory, i, item._FHb(), item._oeb(), item._nGb(), item._50A(), item._X3A(), item._zJA());
									_TPA(i);
								}
								catch (ArchiveError) {
									// An ArchiveError stops adding the remaining entries, but _zgb
									// still runs afterwards unless _2bA is set.
									break;
								}
							}
						}
					}
					if (!_2bA) {
						writer._zgb();
					}
				}
				CloseExtractor();
				completed = true;
				_ZlA = 0;
				// The list is refreshed from the rewritten archive only when _2bA is clear. _2bA
				// is cleared either way.
				if (!_2bA) {
					ReadDirectory();
				}
				_2bA = false;
			}
			catch (System.IO.IOException error) {
				_CE(error);
			}
			finally {
				// Only state 1 survives the finally block; any other value is reset to 0. If the
				// work did not complete, the extractor is released and close errors go to _CE.
				if (_ZlA != 1) {
					_ZlA = 0;
				}
				if (!completed) {
					try {
						CloseExtractor();
					}
					catch (System.IO.IOException closeError) {
						_CE(closeError);
					}
				}
			}
			return;
		}
		/// <summary>
		/// Items whose _nGb() is null take the directory flag, attributes and modified time from
		/// the path _ogA(). Other items keep their own values and report false. Both values are
		/// written back in either case.
		/// </summary>
		bool RefreshFileInfo(ArchiveItem item)
		{
			bool isDirectory = false;
			long modified = item._X3A();
			int attributes = item._oeb();
			if (item._nGb() == null) {
				isDirectory = _HwA(item._ogA());
				attributes = _Qjb(new ArchiveCore.FilePath(item._ogA()), isDirectory);
				modified = ArchiveCore.FileTimeHelper._qC(new ArchiveCore.FilePath(item._ogA())._KD());
			}
			item._WR(attributes);
			item._OnA(modified);
			return isDirectory;
		}
		/// <summary>
		/// An entry is dropped when its name matches pattern and does not match _VP. The rest are
		/// copied by _7pb into the rebuilt archive, and the list is then reread.
		/// </summary>
		public void DeleteEntries(string pattern)
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			if (archiveBytes != null && archiveBytes.Length != 0) {
				_cJ(122, "Delete not supported for in-memory archives.");
			}
			try {
				if (extractor != null) {
					CloseExtractor();
				}
				// State 1 means the directory has already been read, so a second read is avoided.
				if (_ZlA != 1) {
					ReadDirectory();
				}
				ArchiveWriter writer = new ArchiveWriter(GetReadStream(), GetComment());
				_ZlA = 2;
				_Pi = 0;
				_xhA = 0;
				var toDelete = new bool[_Ip.Count];
				for (int i = 0; i < _Ip.Count; i++) {
					toDelete[i] = (_0DA(((ArchiveEntryBase)_Ip[i])._FHb(), pattern, false) && !_0DA(((ArchiveEntryBase)_Ip[i])._FHb(), _VP, false));
				}
				UpdateCallback callback = new UpdateCallback(this);
				callback.SetSkipFlags(toDelete);
				writer._7pb(callback, GetTempPath());
				_ZlA = 1;
				if (!_2bA) {
					CloseExtractor();
					ReadDirectory();
				}
				_2bA = false;
			}
			catch (System.IO.IOException error) {
				// The state is reset before the error goes to _CE, so a failed delete does not
				// leave the archiver in write state.
				_ZlA = 0;
				_CE(error);
			}
			return;
		}
		/// <summary>
		/// ReadDirectory clears and refills the same list object in place, so the pending entries
		/// are cloned first. If Clone throws, the original object is kept. Stored entries
		/// (original) and saved copies (_Ip) are then paired by position. Matching ones are
		/// rewritten from the copies through SetWriteFlags and _0k.
		/// </summary>
		public void DeleteEntriesCopy(string pattern)
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			if (archiveBytes != null && archiveBytes.Length != 0) {
				_cJ(122, "Delete not supported for in-memory archives.");
			}
			ArchiveCore.NodeList copies = new ArchiveCore.NodeList();
			for (int i = 0; i < _Ip.Count; i++) {
				try {
					copies.Add(((ArchiveEntryBase)_Ip[i]).Clone());
				}
				catch (System.Exception) {
					copies.Add((ArchiveEntryBase)_Ip[i]);
				}
			}
			ReadDirectory();
			try {
				CloseExtractor();
			}
			catch (System.IO.IOException closeError) {
				// Close failures are wrapped and thrown here rather than passed to _CE.
				throw new ArchiveException(closeError);
			}
			_ZlA = 2;
			bool[] toWrite = new bool[_Ip.Count];
			ArchiveCore.NodeList original = _Ip;
			_Ip = copies;
			for (int i = 0; i < original.Count; i++) {
				ArchiveItem originalItem = (ArchiveItem)original[i];
				toWrite[i] = _0DA(originalItem._FHb(), pattern, false) && !_0DA(originalItem._FHb(), _VP, false);
				if (toWrite[i]) {
					ArchiveItem item = (ArchiveItem)_Ip[i];
					item.ResetTimes();
					RefreshFileInfo(item);
					// When beginFileOnUpdate is false, no event is raised and every matching entry
					// is written.
					if (beginFileOnUpdate) {
						bool[] skip = new bool[1];
						_brinelin(i, skip);
						toWrite[i] = !skip[0];
					}
				}
			}
			_Pi = 0;
			_xhA = 0;
			ArchiveWriter writer = new ArchiveWriter(GetReadStream(), GetComment());
			UpdateCallback callback = new UpdateCallback(this);
			callback.SetWriteFlags(toWrite);
			writer._0k(callback, GetTempPath());
			try {
				CloseExtractor();
			}
			catch (System.IO.IOException closeError) {
				throw new ArchiveException(closeError);
			}
			_ZlA = 1;
			if (!_2bA) {
				ReadDirectory();
			}
			_2bA = false;
		}
		public override void ExtractAll()
		{
			Extract(false, null);
			return;
		}
		public override void ExtractMatching(string pattern)
		{
			Extract(true, pattern);
			return;
		}
		/// <summary>
		/// Writes the entries whose _TR flag is set to a new output stream. The output is closed
		/// only when no _qT stream was supplied or _pRA is set. ArchiveExceptions are rethrown,
		/// IOExceptions go to _CE, and anything else is wrapped with its type name, e.g. "Unknown
		/// exception type (InvalidOperationException): ...".
		/// </summary>
		public override void ExtractSelected()
		{
			ArchiveOutputStream output = null;
			try {
				if (!_33A()) {
					return;
				}
				_ZlA = 2;
				ArchiveItemCallback callback = new ArchiveItemCallback(this);
				output = CreateWriteStream(callback);
				output._hlb();
				for (int i = 0; i < _Ip.Count; i++) {
					if (_TR[i] && !_2bA) {
						WriteItem(i, output, callback);
					}
				}
				if (!_2bA) {
					output._Jcb();
				}
				if (_qT == null || _pRA) {
					output._nNA();
				}
			}
			catch (System.Exception error) {
				try {
					if (_qT == null || _pRA) {
						if (output != null) {
							output._nNA();
						}
					}
				}
				catch (System.Exception) {
				}
				_ZlA = 0;
				if (error is System.IO.IOException) {
					_CE((System.IO.IOException)error);
				}
 else if (error is ArchiveException) {
					throw (ArchiveException)error;
				}
 else {
					string typeName = error.GetType().Name;
					string message = "Unknown exception type (" + typeName + "): " + ArchiveException._HT(error);
					throw new ArchiveException(_Y6A, message);
				}
			}
			_ZlA = 0;
			// When _2bA is set after the run, _q4A is called on the archive path, its errors are
			// ignored, and the component is Reset.
			if ((_2bA)) {
				try {
					new ArchiveCore.FilePath(_jq)._q4A();
				}
				catch (System.Exception) {
				}
				Reset();
			}
			return;
		}
		/// <summary>
		/// Any failure clears the entry list and calls _Kd, so a half-loaded directory is never
		/// left behind. WriteDirectory releases the read stream once the entries are loaded.
		/// </summary>
		public override void ReadDirectory()
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			_ZlA = 1;
			try {
				if (extractor != null) {
					CloseExtractor();
				}
				extractor = new ArchiveExtractor();
				extractor.Open(GetReadStream(), GetComment());
				LoadEntries(extractor);
				WriteDirectory();
			}
			catch (System.Exception error) {
				_Ip.Clear();
				_Kd();
				_CE(error);
			}
			return;
		}
		/// <summary>
		/// With no extractor, a stale stream is dropped and a new extractor opened. Otherwise the
		/// existing extractor is pointed at the current or a reopened stream through SetStream.
		/// </summary>
		protected internal override void PrepareDirectory()
		{
			if (extractor == null) {
				if (readStream != null) {
					readStream._RTA();
					readStream = null;
				}
				extractor = new ArchiveExtractor();
				extractor.Open(GetReadStream(), GetComment());
 }
 else {
				extractor.SetStream(GetReadStream());
			}
			return;
		}
		/// <summary>
		/// Requires a non-null extractor. ReadDirectory and Extract set one before calling this.
		/// </summary>
		protected internal override void WriteDirectory()
		{
			if (readStream != null) {
				readStream._EH(0);
				readStream._RTA();
				readStream = null;
			}
			extractor.Close();
			return;
		}
		protected internal override void CloseReadStream()
		{
			if (extractor != null) {
				CloseExtractor();
			}
			return;
		}
		public override void Reset()
		{
			base.Reset();
			SetComment("");
			return;
		}
		public void OnDiskChange(int disk, string[] names)
		{
			return;
		}
		/// <summary>
		/// Sources are tried in order: the _0SA stream, then the file named by _jq when
		/// archiveBytes is null or empty (an empty name gives error 119), then archiveBytes. The
		/// opened stream is cached and returned unchanged until a close path nulls it.
		/// </summary>
		public ReadStream GetReadStream()
		{
			if (readStream != null) {
				return readStream;
			}
			try {
				if (_0SA != null) {
					readStream = new ReadStream(_0SA);
				}
 else if (archiveBytes == null || archiveBytes.Length == 0) {
					if (_jq.Equals("")) {
						_cJ(119, "A valid archive filename must be specified.");
					}
					readStream = new ReadStream(_jq, "r");
				}
 else {
					readStream = new ReadStream(archiveBytes);
				}
				readStream._EH(0);
			}
			catch (System.IO.IOException error) {
				throw new ArchiveException(error);
			}
			return readStream;
		}
		public void SetEnableFilter(bool value)
		{
			enableFilter = value;
			return;
		}
		public bool GetEnableFilter()
		{
			return enableFilter;
		}
		public bool GetEnableHeaderCompression()
		{
			return enableHeaderCompression;
		}
		public void SetEnableHeaderCompression(bool value)
		{
			enableHeaderCompression = value;
			return;
		}
		public bool GetHeaderEncryption()
		{
			return encryptHeaders;
		}
		public void SetHeaderEncryption(bool value)
		{
			encryptHeaders = value;
			return;
		}
		public string GetTempPath()
		{
			return tempPath;
		}
		public void SetTempPath(string value)
		{
			tempPath = value;
			return;
		}
		/// <summary>
		/// The sink is the _qT stream if set, else the archive file opened "rw", else the
		/// factory-only constructor when no name is set. IOExceptions are wrapped.
		/// </summary>
		public ArchiveOutputStream CreateWriteStream(IStreamFactory factory)
		{
			ArchiveCore.FilePath archivePath = _jq.Equals("") ? null : new ArchiveCore.FilePath(_jq);
			ArchiveOutputStream output = null;
			if (_qT != null) {
				output = new ArchiveOutputStream(_qT, factory, GetTempPath());
			}
 else if (archivePath != null) {
				try {
					output = new ArchiveOutputStream(new ArchiveCore.FileSink2(archivePath, "rw"), factory, GetTempPath());
				}
				catch (System.IO.IOException error) {
					throw new ArchiveException(error);
				}
			}
 else {
				output = new ArchiveOutputStream(factory, GetTempPath());
			}
			return output;
		}
		public ArchiveCore.FileInputSource OpenEntry(int index)
		{
			ArchiveItem item = (ArchiveItem)_Ip[index];
			try {
				// A missing source file surfaces as an ArchiveException. The index is not
				// range-checked.
				return new ArchiveCore.FileInputSource(item._ogA());
			}
			catch (System.IO.FileNotFoundException error) {
				throw new ArchiveException(error);
			}
		}
		/// <summary>
		/// Rebuilds the list from the extractor, one ArchiveItem per file in order. A creationTime
		/// of 0 leaves the item's time unset. U+00A0 in names becomes U+00E1. Every item also
		/// receives the archive comment, and file.index is passed to _sC.
		/// </summary>
		void LoadEntries(ArchiveExtractor source)
		{
			_Ip.Clear();
			int fileCount = source.GetFileCount();
			for (int i = 0; i < fileCount; i++) {
				ArchiveEntry file = source.GetFile(i);
				AddEntry();
				ArchiveItem item = (ArchiveItem)_Ip[i];
				if (file.creationTime != 0L) {
					item._OnA(ArchiveCore.FileTimeHelper._qC(file.creationTime));
				}
				item._9ob(_gbb(file.name).Replace('\u00A0', '\u00E1'));
				item._XIb(_wVA(file.name).Replace('\u00A0', '\u00E1'));
				item._Wkb(file.crc);
				item._TI(file.size);
				item._WR(file.attributes);
				item._s3(comment);
				item._fhb(file.hasAttributes);
				item._sC(file.index);
			}
			return;
		}
		/// <summary>
		/// Selection is built before ComputeOffsets. Matching mode selects names that match pattern
		/// but not _VP, while all mode selects everything. Entries whose attributes share a bit
		/// with _NCA are then deselected. Entries with a _50A() of 0 are created through
		/// CreateEmptyFile before ExtractFiles runs.
		/// </summary>
		void Extract(bool matching, string pattern)
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			try {
				_2bA = false;
				if (_ZlA != 1) {
					ReadDirectory();
				}
				PrepareDirectory();
				_Pi = 0;
				_xhA = 0;
				ExtractCallback callback = new ExtractCallback(this);
				IndexList emptyFiles = new IndexList();
				if (matching) {
					for (int i = 0; i < _Ip.Count; i++) {
						ArchiveItem item = (ArchiveItem)_Ip[i];
						bool selected = _0DA(item._FHb(), pattern, false) && !_0DA(item._FHb(), _VP, false);
						callback.SetSelected(i, selected);
						if (selected && item._50A() == 0) {
							emptyFiles._Hpb(i);
						}
					}
				}
 else {
					callback.SelectAll();
					for (int i = 0; i < _Ip.Count; i++) {
						if ((((ArchiveItem)_Ip[i])._50A()) == 0) {
							emptyFiles._Hpb(i);
						}
					}
				}
				if (_NCA != 0) {
					for (int i = 0; i < _Ip.Count; i++) {
						if ((((ArchiveItem)_Ip[i])._oeb() & _NCA) != 0) {
							callback.SetSelected(i, false);
						}
					}
				}
				callback.ComputeOffsets();
				try {
					if (!emptyFiles._xF()) {
						for (int i = 0; i < emptyFiles._CnA(); i++) {
							if (!_2bA) {
								// When _i7A() holds, entries with attribute bit 16 set are not
								// passed to CreateEmptyFile.
								if (!_i7A() || ((((ArchiveItem)_Ip[emptyFiles._3jb(i)])._oeb() & 16) != 16)) {
									extractor.CreateEmptyFile(callback, emptyFiles._3jb(i));
								}
							}
						}
					}
					extractor.ExtractFiles(callback, GetTempPath(), GetReadStream());
				}
				catch (ArchiveError) {
				}
				WriteDirectory();
			}
			catch (System.Exception error) {
				_Ip.Clear();
				_Kd();
				_CE(error);
			}
			return;
		}
		void WriteItem(int index, ArchiveOutputStream output, IStreamFactory factory)
		{
			ArchiveItem item = (ArchiveItem)_Ip[index];
			bool isDirectory = RefreshFileInfo(item);
			// The skip flag starts from `_TZA`, and the event raised by `_brinelin` may change it
			// either way.
			bool[] skip = new bool[] { _TZA(item._ogA(), index) };
			_brinelin(index, skip);
			if (skip[0]) {
				return;
			}
			try {
				ArchiveEntry written = output._iL(factory, isDirectory, index, item._FHb(), item._oeb(), item._nGb(), item._50A(), item._X3A());
				// Index, CRC, size and attribute flag are copied back from the written entry only
				// when _2bA is clear. An ArchiveError leaves the item as it was, and the caller
				// goes on to the next index.
				if (!_2bA) {
					item._sC(written.index);
					item._Wkb(written.crc);
					item._TI(written.size);
					item._fhb(written.hasAttributes);
					_TPA(index);
				}
			}
			catch (ArchiveError) {
			}
			return;
		}
		/// <summary>
		/// The extractor is dropped without Close, and the stream is released so the next
		/// GetReadStream reopens its source at the start.
		/// </summary>
		void CloseExtractor()
		{
			extractor = null;
			if (readStream != null) {
				readStream._RTA();
				readStream = null;
			}
		}
	}
}
namespace Archive.Coders
{
	internal class ArchiveError : ArchiveException
	{
		/// <summary>
		/// Raised with code 310. The loops in UpdateArchive, Extract and WriteItem catch this type
		/// to stop or skip, without treating it as fatal.
		/// </summary>
		public ArchiveError(string message) : base(310, message)
		{
			return;
		}
	}
}
namespace Archive.Coders
{
	internal class ArchiveItem : ArchiveEntryBase
	{
		public void SetEntryIndex(int value)
		{
			entryIndex = value;
			return;
		}
		public int GetEntryIndex()
		{
			return entryIndex;
		}
		/// <summary>
		/// Sets the CRC and size fields to -1, the same setters LoadEntries fills from file.crc and
		/// file.size.
		/// </summary>
		public void ResetTimes()
		{
			_Wkb(-1);
			_TI(-1);
			return;
		}
		/// <summary>
		/// Starts at -1 until SetEntryIndex is called.
		/// </summary>
		int entryIndex = -1;
		public ArchiveItem() : base()
		{
			return;
		}
		public ArchiveItem(string name) : base(name)
		{
			return;
		}
		public ArchiveItem(string name, string path) : base(name, path) 
		{
			return;
		}
		public ArchiveItem(string name, ArchiveCore.ByteStream source) : base(name, source)
		{
			return;
		}
		/// <summary>
		/// MemberwiseClone is shallow, so reference-type fields stay shared with the original.
		/// </summary>
		public override System.Object Clone()
		{
			return (System.Object) MemberwiseClone();
		}
	}
}
namespace Archive.Coders
{
	internal class SingleFileCompressor : ArchiveStreamBase, IArchive
	{
		public const int ModeCompress = 0;
		public const int ModeMerge = 1;
		public const int ModeDefault = 0;
		/// <summary>
		/// Counts outputs produced by ExtractNext since the stream was opened. BuildOutputName uses
		/// it to number the second and later names.
		/// </summary>
		int fileIndex = 0;
		bool prepared = false;
		bool mergeExtractedData = false;
		ArchiveCore.ByteStream inputSource = null;
		CompressStream compressStream = null;
		int compressionLevel = 0;
		string outputName = "";
		string suffix = "";
		byte[] rawBytes = ArchiveBase._5u;
		/// <summary>
		/// The source is kept only when it is a FileSource. Otherwise _5jb is unchanged.
		/// </summary>
		public SingleFileCompressor(Object fileSource, Object owner) : base(owner)
		{
			if (fileSource is FileSource) {
				_5jb = (FileSource)fileSource;
			}
		}
		public void SetCompressionLevel(int value)
		{
			compressionLevel = value;
			return;
		}
		public int GetCompressionLevel()
		{
			return compressionLevel;
		}
		protected internal override string GetSetting(ArchiveOption option)
		{
			if (option._fh("writetoprogressevent")) {
				if (option._On()) {
					return _FlA().ToString() ?? "";
				}
				 else {
					_Dy(option._4db());
				}
				return "";
			}
			if (option._fh("MergeExtractedData")) {
				if (option._On()) {
					return mergeExtractedData.ToString() ?? "";
				}
				 else {
					mergeExtractedData = option._4db();
					return "";
				}
			}
			return base.GetSetting(option);
		}
		public string GetOutputName()
		{
			return outputName;
		}
		public void SetOutputName(string name)
		{
			// Renaming is refused with code 125 while _ZlA is 2, the state Compress sets during
			// writing.
			if (_ZlA == 2) {
				_cJ(125, "Component is busy.");
			}
			outputName = _wVA(name);
			return;
		}
		public void SetInputSource(ArchiveCore.ByteStream source)
		{
			inputSource = source;
			return;
		}
		/// <summary>
		/// Closing compressStream makes the next OpenCompressStream use the new name.
		/// </summary>
		public override void SetArchiveName(string name)
		{
			base.SetArchiveName(name);
			CloseReadStream();
			return;
		}
		public void CompressBytes(byte[] data)
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			_Kd();
			_smb(data);
			_jq = "";
			return;
		}
		/// <summary>
		/// The bytes become inputSource through a MemoryInputStream, and the same array is returned
		/// by GetRawBytes.
		/// </summary>
		public void SetRawBytes(byte[] data)
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			_Kd();
			ArchiveCore.ByteStream source = new ArchiveCore.MemoryInputStream(data);
			rawBytes = data;
			SetInputSource(source);
			return;
		}
		public byte[] GetRawBytes()
		{
			return rawBytes == null ? ArchiveBase._5u : rawBytes;
		}
		public override void _1h(ArchiveCore.ByteStream stream)
		{
			// A new input stream replaces any open compressStream, so later reads use the new
			// stream.
			_0SA = stream;
			CloseReadStream();
			return;
		}
		public override void _Yj(ArchiveCore.ByteStream stream)
		{
			_qT = stream;
			return;
		}
		public string GetSuffix()
		{
			return suffix;
		}
		/// <summary>
		/// _wVA is applied, and _PN is appended when value is non-empty and does not end in '/' or
		/// '\'. For example, "out" gains _PN while "out/" is kept as transformed.
		/// </summary>
		public void SetSuffix(string value)
		{
			suffix = _wVA(value);
			if (!value.Equals("") && !EndsWithSeparator(value)) {
				suffix = suffix + _PN;
			}
			return;
		}
		public void CompressToStream()
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			_2bA = false;
			try {
				// append is false, so CheckTarget may rename the target through _2B. Any failure
				// is wrapped in ArchiveException.
				Compress(false);
			}
			catch (System.Exception error) {
				throw new ArchiveException(error);
			}
		}
		public void CompressFile()
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			_2bA = false;
			// PrepareStream opens the stream, and ExtractNext consumes one output from it and
			// clears prepared again.
			PrepareStream();
			ExtractNext();
			_ZlA = 0;
		}
		public void ResetOptions()
		{
			SetArchiveName("");
			_ycb(false);
			_Dy(false);
			SetSuffix("");
			_xX("");
			_2bA = false;
			prepared = false;
			fileIndex = 0;
			inputSource = null;
			outputName = "";
			rawBytes = ArchiveBase._5u;
			return;
		}
		/// <summary>
		/// The reference is cleared even when _DA throws, so a failed close is not retried.
		/// </summary>
		protected internal override void CloseReadStream()
		{
			if (compressStream != null) {
				try {
					compressStream._DA();
				}
				catch (System.Exception error) {
					throw new ArchiveException(error);
				}
				finally {
					compressStream = null;
				}
			}
			return;
		}
		/// <summary>
		/// Needs either a _0SA stream or an archive name (error 119). The stream is opened and _2AA
		/// called only once per prepared cycle. On failure, a stream opened on the archive file is
		/// closed, while one built on _0SA is left for its owner, and the error is rethrown.
		/// </summary>
		public void PrepareStream()
		{
			if (_pPA()) {
				_cJ(125, "Component is busy.");
			}
			if (_0SA == null && _jq.Equals("")) {
				_cJ(119, "A valid archive filename must be specified.");
			}
			if (!prepared) {
				try {
					OpenCompressStream();
					try {
						compressStream._2AA();
					}
					catch (System.Exception error) {
						throw new ArchiveException(error);
					}
					prepared = true;
				}
				catch (ArchiveException archiveError) {
					if (compressStream != null) {
						if (_0SA == null) {
							try {
								compressStream._DA();
							}
							catch (System.Exception error) {
								throw new ArchiveException(error);
							}
						}
						compressStream = null;
					}
					throw archiveError;
				}
			}
			return;
		}
		/// <summary>
		/// Unlike Archiver.WriteBytes, data is passed on as given, without copying.
		/// </summary>
		public void WriteBytes(byte[] data, int offset, int count)
		{
			_1O(data, count, _jq, ((long)(_Pi)));
		}
		/// <summary>
		/// When no inputSource is set, the file named by outputName is the input and its length is
		/// the total. The event at index 0 may cancel before anything is opened. With _RrA 4 and a
		/// 10-byte input, reads of 4, 4 and 2 bytes raise _Pi to 4, 8 and 10.
		/// </summary>
		void Compress(bool append)
		{
			_Pi = 0;
			ArchiveCore.ByteStream input = inputSource;
			ArchiveCore.ByteStream output = _qT;
			CompressionWriter writer = null;
			long total = 0;
			if (input != null) {
				total = input._TEb();
			}
			try {
				bool[] skip = new bool[1];
				_brinelin(0, skip);
				if (skip[0]) {
					return;

				}
				CheckTarget(append);
				if (input == null) {
					input = new ArchiveCore.FileInputSource(outputName);
					total = new ArchiveCore.FilePath(outputName)._Vu;
				}
				_xhA = total;
				_ZlA = 2;
				if (output == null) {
					// Without a _qT stream, a FileSink on _jq is opened, or null when the name is
					// empty.
					output = _jq.Equals("") ? null : new ArchiveCore.FileSink(_jq, append);
				}
				// The writer gets this instance only when _Sv is set. Otherwise each chunk calls
				// _1O here with null data.
				writer = new CompressionWriter(output, _Sv ? this : null, total, compressionLevel);
				var buffer = new byte[_RrA];
				int read;
				while ((read = input._GMb(buffer, 0, _RrA)) > 0 && !_2bA) {
					_Pi += read;
					if (!_Sv) {
						_1O(null, 0, _jq, ((long)(_Pi)));
					}
					writer._3oA(buffer, 0, read);
					_k(0);
				}
				input._DA();
				writer._ZqA();
				// The output is closed only when no caller stream was given or _pRA is set.
				if (_qT == null || _pRA) {
					if (output != null) {
						output._DA();
					}
				}
				if (_2bA && _7mb) {
					new ArchiveCore.FilePath(_jq)._q4A();
					_2bA = false;
				}
				_TPA(0);
				_k(0);
			}
			catch (System.Exception error) {
				try {
					if (input != null) {
						input._DA();
					}
					if (output != null) {
						output._DA();
					}
					if (writer != null) {
						writer._ZqA();
					}
				}
				catch (System.Exception) {
				}
				_CE(error);
			}
			finally {
				_ZlA = 1;
			}
			return;
		}
		/// <summary>
		/// outputName is swapped for the built target while the event runs and is restored in
		/// finally. If the event changes outputName, the target is rebuilt from the new value.
		/// Skipped or refused data is drained so the stream stays positioned for the next item.
		/// fileIndex advances in every case.
		/// </summary>
		void ExtractNext()
		{
			if (_0SA == null && _jq.Equals("")) {
				_cJ(119, "A valid archive stream or filename must be specified.");
			}
			string savedName = outputName;
			string targetName = BuildOutputName();
			outputName = targetName;
			try {
				_Pi = 0;
				OpenCompressStream();
				_xhA = compressStream._uW();
				_ZlA = 3;
				bool[] skip = new bool[1];
				string requestedName = outputName;
				_brinelin(fileIndex, skip);
				if (!PathUtils._rIA(outputName, requestedName)) {
					targetName = BuildOutputName();
				}
				bool skipped = skip[0];
				if ((skipped)) {
					SkipData();
				}
 else {
					long modified = ArchiveCore.FileTimeHelper._qUA(DateTime.Now.Ticks);
					// The append flag is true only for the second and later outputs with
					// mergeExtractedData set. When _AR returns false, the data is drained.
					if (!_AR(targetName, targetName, compressStream, modified, 0, fileIndex != 0 && mergeExtractedData, null)) {
						SkipData();
					}
				}
				if (!_2bA && !skipped) {
					_TPA(fileIndex);
					_k(0);
				}
				fileIndex++;
			}
			catch (System.Exception error) {
				try {
					if (compressStream != null) {
						compressStream._DA();
					}
					compressStream = null;
				}
				catch (System.Exception) {
				}
				_CE(error);
			}
			finally {
				outputName = savedName;
				_ZlA = 1;
				prepared = false;
			}
			return;
		}
		bool EndsWithSeparator(string path)
		{
			// An empty path has no last character and counts as not ending in a separator.
			if (path.Length == 0) {
				return false;
			}
			char last = path[path.Length - 1];
			return last == '/' || last == '\\';
		}
		void CheckTarget(bool append)
		{
			// Runs only with a target name. When not appending, _2B may replace _jq. Error 112 is
			// raised when the target's _n1A equals that of the outputName source, which is
			// compared only when no inputSource is set.
			if (!_jq.Equals("")) {
				if (!append) {
					string[] names = new string[1];
					names[0] = _jq;
					_2B(names, 0, false);
					_jq = names[0];
				}
				string targetPath = (new ArchiveCore.FilePath(_jq))._n1A();
				string sourcePath = (inputSource == null) ? (new ArchiveCore.FilePath(outputName))._n1A() : "";
				if (targetPath.Equals(sourcePath)) {
					_cJ(112, "File cannot be compressed to itself.");
				}
			}
			return;
		}
		void SkipData()
		{
			if (compressStream != null) {
				// Reads one value at a time until _aiA returns -1.
				while(compressStream._aiA() != -1) {
				}
			}
			return;
		}
		void OpenCompressStream()
		{
			// The _0SA stream is preferred and _yv passed to it. Otherwise the file named by _jq
			// is used, and when neither exists compressStream stays null. A partly opened stream
			// is closed on IOException. Every new open attempt resets fileIndex and prepared.
			if (compressStream == null) {
				try {
					if (_0SA != null) {
						compressStream = new CompressStream(_0SA, compressionLevel);
						compressStream._eZA(_yv);
					}
 else if (_jq.Length > 0) {
						new ArchiveCore.FilePath(_jq);
						compressStream = new CompressStream(new ArchiveCore.FileInputSource(_jq), compressionLevel);
					}
				}
				catch (System.IO.IOException error) {
					try {
						if (compressStream != null) {
							compressStream._DA();
						}
					}
					catch (System.Exception) {
					}
					throw new ArchiveException(error);
				}
				fileIndex = 0;
				prepared = false;
			}
			return;
		}
		/// <summary>
		/// With no suffix, the name is outputName itself, or "" if both are empty. With a suffix,
		/// _P3 is called on it and the name is suffix + optional index prefix + base name. The base
		/// name is _hWA of outputName when _Qm yields nothing, else of _jq. A trailing ".bz2" in
		/// any case is cut with PathUtils._7G(baseName, 0, Length - 4). For example, suffix "dir/"
		/// with fileIndex 2 and no merge gives "dir/2_" + base name. An empty result becomes
		/// "noname".
		/// </summary>
		string BuildOutputName()
		{
			if (suffix.Length == 0 && outputName.Length == 0) {
				return "";
			}
			string result = "";
			if (suffix.Length > 0) {
				_P3(suffix);
				result = suffix;
			}
			string fileName = _Qm(outputName);
			if (suffix.Length == 0 && outputName.Length > 0) {
				result = result + outputName;
			}
 else {
				bool useOutputName = fileName.Length == 0 && outputName.Length > 0;
				string baseName = _hWA(useOutputName ? outputName : _jq);
				if (baseName.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)) {
					baseName = PathUtils._7G(baseName, 0, baseName.Length - 4);
				}
				if (fileIndex > 0 && !useOutputName && !mergeExtractedData) {
					result = result + fileIndex + "_";
				}
				result = result + baseName;
			}
			if (result.Length == 0) {
				result = "noname";
			}
			return result;
		}
	}
}
