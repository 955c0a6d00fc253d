/*
 * Keeps a list of archive entries in the inherited list ayg and keeps it in step with an archive
 * that is read from a base stream, a byte array or the file named by bbe. GetArchiveStream opens
 * one ArchiveStream and caches it. An EntryDirectory parses that stream, and LoadEntries rebuilds
 * the entry list from it. CloseDirectory and FinishUpdate release both. The write paths set bak
 * while they work, check bam between entries to stop early, and reload the list afterwards. Most
 * public operations first test the IStateGuard busy flag and raise error 125 if it is set.
 */
namespace Archiving
{
using System;
using System.IO;
using System.Threading.Tasks;

internal sealed class ArchiveDocument : ArchiveCore, IByteSink
{

  // ================================================================ //
  //  Basezip event handlers.                                            //
  // ================================================================ //

	  public void WriteBytes(byte[] compresseddata, int compressedlength, int decompressedlength)
	  {
		// A null buffer is forwarded unchanged. Otherwise the slice is copied so the receiver gets
		// its own array.
		if (compresseddata != null) 
		{
			if (decompressedlength>0) 
			{
				byte[] tempBuffer = new byte[decompressedlength];
				// The second argument serves as the source offset. For example, compressedlength
				// 10 and decompressedlength 4 copy bytes 10 to 13 into a new 4-byte array.
				Array.Copy(compresseddata,compressedlength,tempBuffer,0,decompressedlength);
				compresseddata = tempBuffer;
			}
			else
			{
				// A zero or negative length is replaced by the shared empty array, so the receiver
				// never gets the original buffer.
				compresseddata = EmptyBytes.qb;
			}
		}

		 // Forwards the bytes with the archive name bbe and the running count bbc.
		 M(compresseddata, decompressedlength, bbe, bbc);
	}
	  

  // ================================================================ //
  //  Archive event handlers.                                         //
  // ================================================================ //

	public void WriteEntryData(int archiveindex, byte[] data, int offset, int length)
	{
		// Copies only when there is something to copy. A null buffer or a zero length passes the
		// caller's array through as it is.
		if (data != null && length > 0) {
      		byte[] tempBuffer = new byte[length];
      		// copy array
      		Array.Copy(data, offset, tempBuffer, 0, length);
      		data = tempBuffer;
		}
		
		string entryName = "";
		// If the index is out of range, the name stays empty rather than failing.
		if (archiveindex >= 0 && archiveindex < ayg.Count) {
			entryName = ((IEntry) ayg[archiveindex]).K();
		}
		 M(data, length, entryName, bbc);
	}

	public string GetComment() {
      return comment;
    }
	
	public void SetComment(string value) {
      // Null is stored as an empty string, so GetComment never returns null.
      comment = (value == null) ? "" : value;
    }

	public int GetCompressionLevel() {
      return compressionLevel;
    }
		
	public void SetCompressionLevel(int value) {
      compressionLevel = value;
    }

  // ================================================================ //
  //  Public methods.                                                 //
  // ================================================================ //
	
	public override void SetBufferSize(int lastpart) {
		bba = lastpart;
	}

	public override ObjectList GetEntries() {     
      return ayg;
    }

    protected internal override void AddEntry() {
      ayg.Add(new StatefulNode());
    }

	// This method overrides the base SetArchiveFile method to clear the cached archive content.
	public override void SetArchiveFile(string value) {
		// Dropping archiveData means GetArchiveStream uses the new file name instead of the bytes
		// from LoadFromBytes. This holds only while no base stream N is set and no stream is
		// cached yet.
		base.SetArchiveFile(value);
		archiveData = null;
    }

	public void LoadFromBytes(byte[] value) {
      // Raises error 125 when another operation is still running.
      if (((IStateGuard) this).M()) M(125, "Component is busy.");
      try {
		base.M();
		((IStateGuard) this).c();
		// The bytes are kept, and bbe is emptied. With an empty name, GetArchiveStream reads from
		// these bytes and CreateWriter gets no file to open.
		archiveData = value;
		bbe = "";
      }
      catch (IOException e) {
		// I/O failures during the base reset are handed to X rather than thrown directly.
		X(e);
      }
    }

	protected internal override async Task<string> ApplyOptionAsync(OptionRequest config) 
	{
		// Each known key follows the same pattern. When e() is true, the current value is returned
		// as a string. Otherwise the value from p() or s() is stored and an empty string is
		// returned. The option "EnableFilter" maps onto keepOpen.
		if(config.u("EnableFilter"))
		{
			if (config.e()) return GetKeepOpen().ToString();
			SetKeepOpen(config.p());
			return "";
		}
		else if(config.u("writetoprogressevent"))
		{
			if (config.e()) return Mq().ToString();
			FF(config.p());
			return "";
		}
		else if(config.u("EnableHeaderCompression"))
		{
			if (config.e()) return GetHeaderCompression().ToString();
			SetHeaderCompression(config.p());
			return "";
		}
		else if(config.u("EnableHeaderEncryption"))
		{
			if (config.e()) return GetHeaderEncryption().ToString();
			SetHeaderEncryption(config.p());
			return "";
		}
		else if(config.u("TempPath"))
		{
			if (config.e()) return GetTempPath() ?? "";
			SetTempPath(config.s());
			return "";
		}
		else if (config.u("Files.CompressionLevel")) 
		{
			// The read branch only runs when the index c() is inside the entry list. The write
			// branch sets the level on the entry at that same index.
			if (config.e() && config.c() < ayg.Count) return ((IEntry) ayg[config.c()]).c().ToString();
			((IEntry) ayg[config.c()]).y(config.u());
			return "";
		}
		else if(config.u("InheritPermissions"))
		{
			if (config.e()) return inheritPermissions.ToString();
			inheritPermissions = config.p();
			return "";
		}
		else if(config.u("IsEncrypted"))
		{
			// This option is read only. A set request returns an empty string and changes nothing.
			return (config.e()) ? HasEncryptedEntries().ToString() : "";
		}
		else if(config.u("BeginFileOnUpdate"))
		{
			if (config.e()) return beginFileOnUpdate.ToString();
			beginFileOnUpdate = config.p();
			return "";
		}

		// Keys not matched above are passed on to the base class.
		return await base.ApplyOptionAsync(config) ;

	}


	/// <summary>
	/// Empty override: nothing happens when an entry starts.
	/// </summary>
	protected internal override void OnEntryStarted(int index)
	{
	}

	/// <summary>
	/// Empty override: no work is done per chunk of bytes.
	/// </summary>
	protected internal override async Task ProcessEntryAsync(int bytes) 
	{
	}

	/// <summary>
	/// Returns true at the first entry whose MT() is true. An empty list gives false.
	/// </summary>
	private bool HasEncryptedEntries() 
	{
      for (int i = 0; i < ayg.Count; i++) {
        StatefulNode e = (StatefulNode) ayg[i];
        if (e.MT()) {
          return true;
        }
      }
      return false;
    }

	/// <summary>
	/// Parsed view of the current archive. It is null after CloseDirectory and is rebuilt by Reload
	/// and Refresh.
	/// </summary>
	private EntryDirectory directory;

	/// <summary>
	/// Read and written through the "EnableFilter" option.
	/// </summary>
	private bool keepOpen = true;

	private bool headerCompression = true;

	private bool headerEncryption = false;

	private string tempPath = "";


	// cached archive content
	private byte[ ] archiveData = null;
	/// <summary>
	/// Only read and written through its getter and setter.
	/// </summary>
	private int compressionLevel = 0;

	/// <summary>
	/// Cached stream from GetArchiveStream. It is set back to null whenever the stream is closed,
	/// so the next call reopens it.
	/// </summary>
	private ArchiveStream archiveStream = null;

	private bool inheritPermissions = false;

	private string comment = "";

	/// <summary>
	/// Used by DeleteByNameInPlaceAsync: when true, the selected entries also pass the path check
	/// and the skip hook q.
	/// </summary>
	private bool beginFileOnUpdate = true;

    public ArchiveDocument(object cf, object markerArgument) : base(markerArgument)
    {
		// Any other kind of source is ignored, and bax keeps its inherited value.
		if (cf is ArchiveSource2) {
			bax = (ArchiveSource2) cf;
		}
	}
	
	public bool ContainsEntry(string filename) {
	  // Exact match with string.Equals, which is case sensitive. An empty list gives false.
	  for (int i = 0; i < ayg.Count; i++)
		if (((IEntry) ayg[i]).K().Equals(filename)) return true;
	  return false;
	}
	
	public async Task RefreshAsync() 
	{
      if (((IStateGuard) this).M()) M(125, "Component is busy.");
	  // Refresh works only on a named archive file, so a bytes-only or stream-only document fails
	  // here with error 119.
	  if (!new ArchiveFile(bbe).mk()) {
        M(119, "A valid archive filename must be specified.");
      }
      bool o = false;
	  ArchiveDocument copy = null;
      try {
      try {
		// The copy reads the entries already on disk. This document's ayg keeps the entries
		// waiting to be appended, so the two lists can be compared.
		copy = new ArchiveDocument(bax, new object());
		copy.v(((ArchiveCore) this).G());
		copy.SetArchiveFile(MU());

		if (((IStateGuard) this).M()) {
        	M(125, "Component is busy.");
      	}
      	if (directory != null) {
        	CloseDirectory();
        	directory = null;
      	}

      	directory = new EntryDirectory();
      	await directory.X(GetArchiveStream(), GetComment());
      	// LoadEntries runs on the copy, so this instance's pending list is left as it is.
      	copy.LoadEntries(directory);

		// oldindices marks pending entries to append. newindices marks on-disk entries, by
		// directory position, for the first write pass.
		bool[] oldindices = new bool[ayg.Count];
		bool[] newindices = new bool[directory.e()];
		
		bool writeNecessary = false;
		int newFilesCount = 0;

		// This loop should identify the overlapping entries and set the necessary booleans to determine
		// if we need to overwrite the non-entry bytes anyway later on.
		for (int i = 0; i < ayg.Count; i++) {
			oldindices[i] = false;
			// Entries for which d(i) or V(...) returns true are left out, so they are neither
			// appended nor reported.
			if (!((ArchiveCore) this).d(i)) {
	  			IEntry af = (IEntry) ayg[i];
				
                if (!V(af.MM(), i)) {
                	bool noConflict = false;
					// Check if the filename conflicts with another already in the archive
					if (!copy.ContainsEntry(af.K())) { // If the name isn't a duplicate
						noConflict = true;
					}
					else 
					{ //If the name is duplicating...
					var validname = af.K();
					// One-element arrays let p hand back both a new name and a flag. The flag
					// starts from baz.
					string[] nameArray = new string[] { validname };
					bool[] nameModified = new bool[] {baz};
					p(nameArray, nameModified);
					
					bool namechanged = !(validname.Equals(nameArray[0]));
					bool unconditionalrename = nameModified[0];
					if (unconditionalrename || namechanged)
					{
						if (namechanged)
						{
							noConflict = true;
							// A changed name removes the clash, so the entry is renamed and
							// appended.
							af.X(nameArray[0]);
						}
						else if (unconditionalrename)
						{
							noConflict = true;
							// The name was kept but rewriting is forced. Only the first on-disk
							// entry with the same name is marked in newindices, and writeNecessary
							// turns on the first pass.
							for (int j = 0; j < directory.e(); j++)
							{
								if (validname.Equals(directory.y(j).V))
								{
									newindices[j] = true;
									break;
								}
							}
							writeNecessary = true;
						}
					}
					else
					{
						noConflict = false;	
					}
					}
				
					if (noConflict) {
						// Want to make sure this gets appended
                        oldindices[i] = true;
                        newFilesCount++;
                    } else {
						// If the name clashes and p neither changed it nor forced it, error 133 is
						// reported and the entry is not appended.
						V("File already exists in the archive.", 133, i, af.K());
					}
				}
			} 
		}

        // Both directories are closed before writing. PackageWriter then reopens the archive
        // through GetArchiveStream.
        copy.CloseDirectory();
		CloseDirectory();
		PackageWriter writer = new PackageWriter(GetArchiveStream(), GetComment());
		EntrySelection selection = new EntrySelection(copy);
		selection.y(newindices);

		// First pass: runs StartAsync over the copy's on-disk entries marked in newindices, then
		// closes the stream before the append pass.
		if (writeNecessary) {
		  bak = 2;
		  bbc = 0;
		  bbd = 0;
		  await writer.StartAsync(selection, GetTempPath());
		  CloseDirectory();
		  bak = 1;
		}
		
        if (newFilesCount > 0) {
		  bak = 2;
		  CloseDirectory();
          
		  bbc = 0;
		  bbd = 0;

          writer = new PackageWriter(GetArchiveStream(), GetComment());
          selection = new EntrySelection(this);
          await writer.PrepareAsync(selection, GetTempPath());

		// Second pass: appends each marked pending entry and stops early if bam is set.
		for (int i = 0; i < ayg.Count && !bam; i++) {
          if (oldindices[i]) {
			bool[] sizeModified = new bool[1];
            StatefulNode file = (StatefulNode) ayg[i];
			// The entry is reset and its attributes and time are refreshed from disk before it is
			// written.
			file.Reset();
            bool stream = PrepareEntry(file);
			
            // Do this check again because ChangeFileNames could have changed
            // the filename and made the path suddenly invalid.
            if (!e(i))
            {
              sizeModified[0] = true;
              u("File has relative path outside the root folder.", 136, i, ((IEntry) ayg[i]).K(), true);
            }

			// q may set the flag, and a set flag skips this entry without failing the whole
			// refresh.
			q(i, sizeModified);
			
			if(sizeModified[0]) 
			{
				continue;
			}

            try {
              await writer.LoadEntryAsync(stream, i, file.K(), file.h(), file.MB(), file.Ms(), file.G(), file.c());

              FI(i);
            } catch (TaggedItem) {
              // A TaggedItem ends the loop, leaving the rest of the marked entries unwritten.
              break;
            }
          }
        }
		
        if (!bam)
        {
          // The archive is completed only if no abort happened.
          await writer.FinishAsync();
        }
      }
      CloseDirectory();
      // o marks success, so the finally block does not close the directory a second time.
      o = true;
      bak = 0;
	  if (!bam)
	  {
	  	// Reloading replaces the pending list with the entries now on disk. ReloadAsync also sets
	  	// bak to 1.
	  	await ReloadAsync();
	  }
	  bam = false;
      } catch (IOException e) {
        X(e);
      }
      } finally {
		// bak ends as 1 only if a reload or the first pass left it there. Otherwise it goes back
		// to 0.
		if (bak != 1) bak = 0;
		if (!o) {
          try {
            CloseDirectory();
          } catch (IOException e2) {
            X(e2);
          }
        }
      }
    }

	private bool PrepareEntry(StatefulNode file)
	{
		// If MB() is not null, the entry keeps its own attributes and time. Otherwise they are
		// read from the file at MM(), and the stream flag comes from Lr.
		bool stream = false;
		long modified = file.G();
		int attributes = file.h();
		if (file.MB() == null) {
			stream = Lr(file.MM());
			attributes = d(new ArchiveFile(file.MM()), stream);
			modified = TimeConverter.R(new ArchiveFile(file.MM()).mH());
		}
		// The values are written back to the entry in both cases, and the stream flag is returned
		// for the writer call.
		file.q(attributes);
		file.n(modified);
		return stream;
	}

	public async Task DeleteByNameAsync(string filenames)
	{
		if (((IStateGuard) this).M()) {
			M(125, "Component is busy.");
		}
		// A document loaded from non-empty bytes cannot delete entries, so error 122 is raised.
		if (archiveData != null && archiveData.Length != 0) {
			M(122, "Delete not supported for in-memory archives.");
		}
		try {
			if (directory != null) {
				CloseDirectory();
			}
			// Reloads when bak is not 1, so the selection below indexes the entries that are
			// really on disk.
			if (bak != 1) {
				await ReloadAsync();
			}
			PackageWriter writer = new PackageWriter(GetArchiveStream(), GetComment());
			bak = 2;
			bbc = 0;
			bbd = 0;
			bool[] selected = new bool[ayg.Count];
			for (int i = 0; i < ayg.Count; i++) {
				// An entry is selected when its name matches filenames and does not match the
				// exclusion pattern ayi. For example, a name that matches both stays unselected.
				selected[i] = g(((IEntry) ayg[i]).K(), filenames, false) && !g(((IEntry) ayg[i]).K(), ayi, false);
			}
			EntrySelection selection = new EntrySelection(this);
			selection.y(selected);
			await writer.StartAsync(selection, GetTempPath());
			// The entry list is reloaded only when the run was not stopped. bam is cleared for the
			// next operation either way.
			bak = 1;
			if (!bam) {
				CloseDirectory();
				await ReloadAsync();
			}
			bam = false;
		}
		catch (IOException e) {
			// On I/O failure bak is reset before X handles the error.
			bak = 0;
			X(e);
		}
	}

	public async Task DeleteByNameInPlaceAsync(string filenames)
	{
		if (((IStateGuard) this).M()) {
			M(125, "Component is busy.");
		}
		if (archiveData != null && archiveData.Length != 0) {
			M(122, "Delete not supported for in-memory archives.");
		}
		// The pending entries are cloned before the reload overwrites ayg. If cloning fails, the
		// same entry object is kept instead.
		ObjectList snapshot = new ObjectList();
		for (int i = 0; i < ayg.Count; i++) {
			try {
				snapshot.Add(((IEntry) ayg[i]).Clone());
			}
			catch (Exception) {
				snapshot.Add((IEntry) ayg[i]);
			}
		}
		await ReloadAsync();
		try {
			CloseDirectory();
		}
		catch (IOException e) {
			throw new ArchiveException(e);
		}
		bak = 2;
		bool[] selected = new bool[ayg.Count];
		ObjectList current = ayg;
		// From here ayg holds the snapshot, while current holds the on-disk list. Index s is used
		// in both, so the two lists must line up by position.
		ayg = snapshot;
		for (int s = 0; s < current.Count; s++) {
			StatefulNode file = (StatefulNode) current[s];
			selected[s] = g(file.K(), filenames, false) && !g(file.K(), ayi, false);
			if (selected[s]) {
				StatefulNode entry = (StatefulNode) ayg[s];
				// Only selected entries are reset and refreshed from disk before writing.
				entry.Reset();
				PrepareEntry(entry);
				if (beginFileOnUpdate) {
					bool[] skip = new bool[1];
					if (!e(s)) {
						skip[0] = true;
						u("File has relative path outside the root folder.", 136, s, ((IEntry) ayg[s]).K(), true);
					}
					q(s, skip);
					// The hooks can drop an entry: a failed path check or q setting skip clears
					// its selection.
					selected[s] = !skip[0];
				}
			}
		}
		bbc = 0;
		bbd = 0;
		PackageWriter writer = new PackageWriter(GetArchiveStream(), GetComment());
		EntrySelection selection = new EntrySelection(this);
		// This path uses s() on the selection and ExecuteAsync, where the other paths use y() and
		// StartAsync.
		selection.s(selected);
		await writer.ExecuteAsync(selection, GetTempPath());
		try {
			// Close failures here are wrapped in ArchiveException rather than passed to X.
			CloseDirectory();
		}
		catch (IOException e) {
			throw new ArchiveException(e);
		}
		bak = 1;
		if (!bam) {
			await ReloadAsync();
		}
		bam = false;
	}

	public override async Task SaveAsync()
	{
		// Updates every entry. AddFileAsync below limits the update to the entries matching its
		// pattern.
		await UpdateAsync(false, null);
	}

	public override async Task AddFileAsync(string filenames)
	{
		await UpdateAsync(true, filenames);
	}

	public override async Task ProcessAllAsync()
	{
		ArchiveWriter writer = null;
		try {
			// When BO() returns false, nothing is written and bak is left unchanged.
			if (!BO()) return;
			bak = 2;
			ProgressSink sink = new ProgressSink(this);
			// The sink routes writer output back into this document's callbacks.
			writer = CreateWriter(sink);
			await writer.d();
			for (int i = 0; i < ayg.Count; i++) {
				// Only entries flagged in ayh are written, and bam stops the loop after the
				// current entry.
				if (ayh[i] && !bam) {
					await WriteEntryAsync(i, writer, sink);
				}
			}
			if (!bam) await writer.q();
			// The writer is closed only when there is no bar, or when bao is set.
			if (bar == null || bao) writer.M();
		}
		catch (Exception e) {
			try {
				if ((bar == null || bao) && writer != null) writer.M();
			}
			catch (Exception) {
			}
			bak = 0;
			// IOExceptions go to X, ArchiveExceptions are rethrown, and anything else becomes
			// error 700 naming the exception type.
			if (e is IOException) {
				X((IOException) e);
			} else {
				if (e is ArchiveException) {
					throw (ArchiveException) e;
				}
				string typeName = e.GetType().Name;
				throw new ArchiveException(700, "Unknown exception type (" + typeName + "): " + ArchiveException.M(e));
			}
		}
		bak = 0;
		// After an abort, mP() is called on the archive file, any error from it is ignored, and
		// the comment and state are cleared.
		if (bam) {
			try {
				new ArchiveFile(bbe).mP();
			}
			catch (Exception) {
			}
			await ClearCommentAsync();
		}
	}

	/// <summary>
	/// Synchronous twin of ProcessAllAsync. After an abort it calls Reset instead of
	/// ClearCommentAsync, and both clear the comment.
	/// </summary>
	public override void Execute()
	{
		ArchiveWriter writer = null;
		try {
			if (!BO()) return;
			bak = 2;
			ProgressSink sink = new ProgressSink(this);
			writer = CreateWriter(sink);
			writer.h();
			for (int i = 0; i < ayg.Count; i++) {
				if (ayh[i] && !bam) {
					WriteEntry(i, writer, sink);
				}
			}
			if (!bam) writer.s();
			if (bar == null || bao) writer.M();
		}
		catch (Exception e) {
			try {
				if ((bar == null || bao) && writer != null) writer.M();
			}
			catch (Exception) {
			}
			bak = 0;
			if (e is IOException) {
				X((IOException) e);
			} else {
				if (e is ArchiveException) {
					throw (ArchiveException) e;
				}
				string typeName = e.GetType().Name;
				throw new ArchiveException(700, "Unknown exception type (" + typeName + "): " + ArchiveException.M(e));
			}
		}
		bak = 0;
		if (bam) {
			try {
				new ArchiveFile(bbe).mP();
			}
			catch (Exception) {
			}
			Reset();
		}
	}

	public override async Task ReloadAsync() 
	{
		if (((IStateGuard) this).M()) M(125, "Component is busy.");
      	// bak becomes 1 before the read, so even a failed reload leaves it at 1.
      	bak = 1;
      	try {
        	if (directory != null) CloseDirectory();
        	directory = new EntryDirectory();
			await directory.X(GetArchiveStream(), GetComment());
			LoadEntries(directory);
        	FinishUpdate();
      	}
      	catch (Exception e) {
        	// On failure the entry list is emptied and the guard state is reset, so no half-loaded
        	// list remains.
        	ayg.Clear();
        	((IStateGuard) this).c();
        	X(e);
      	}
	}

	/// <summary>
	/// Synchronous twin of ReloadAsync, using directory.L instead of directory.X.
	/// </summary>
	public override void Load()
	{
		if (((IStateGuard) this).M()) M(125, "Component is busy.");
		bak = 1;
		try {
			if (directory != null) CloseDirectory();
			directory = new EntryDirectory();
			directory.L(GetArchiveStream(), GetComment());
			LoadEntries(directory);
			FinishUpdate();
		}
		catch (Exception e) {
			ayg.Clear();
			((IStateGuard) this).c();
			X(e);
		}
	}

	protected internal override void RefreshDirectory()
	{
		// An existing directory is only pointed at the current stream again with q, not parsed
		// again.
		if (directory != null) {
			directory.q(GetArchiveStream());
		} else {
			// With no directory, any stale cached stream is closed first, so the parse starts from
			// a freshly opened stream.
			if (archiveStream != null) {
				archiveStream.u();
				archiveStream = null;
			}
			directory = new EntryDirectory();
			directory.L(GetArchiveStream(), GetComment());
		}
	}

	/// <summary>
	/// Async twin of RefreshDirectory.
	/// </summary>
	protected internal override async Task RefreshDirectoryAsync()
	{
		if (directory != null) {
        	directory.q(GetArchiveStream());
      	} else {
			if (archiveStream != null) {
          		archiveStream.u();
          		archiveStream = null;
        	  }
			directory = new EntryDirectory();
			await directory.X(GetArchiveStream(), GetComment());
    	  } 
	}

	protected internal override void FinishUpdate() 
	{
      if (archiveStream != null) {
        // Rewinds and closes the cached stream, so the next GetArchiveStream opens it again.
        // Requires directory to be non-null.
        archiveStream.f(0);
        archiveStream.u();
        archiveStream = null;
      }

      directory.W();
	}

	protected internal override void ReleaseDirectory() 
	{
      if (directory != null) CloseDirectory();
	}

	public override async Task ClearCommentAsync() 
	{
      await base.ClearCommentAsync();
      SetComment("");
	}

	public override void Reset()
	{
		base.Reset();
		SetComment("");
	}

    /// <summary>
    /// Chooses the source in this order: base stream N, then the file named by bbe when no bytes
    /// are loaded, then archiveData. An empty name with no bytes raises error 119.
    /// </summary>
    public ArchiveStream GetArchiveStream() {
      if (archiveStream != null) {
        return archiveStream;
      }
      try {      
          if (base.N != null)
          {
          	archiveStream = new ArchiveStream(base.N);
          }
          else if (archiveData == null || archiveData.Length == 0) {
            if (bbe.Equals("")) M(119, "A valid archive filename must be specified.");
            archiveStream = new ArchiveStream(bbe, "r");
          } else {
            archiveStream = new ArchiveStream(archiveData);
          }
		
         // Each newly opened stream starts at position 0. A cached stream is returned at whatever
         // position it has.
         archiveStream.f(0);
      }
      catch (IOException e) {
         throw new ArchiveException(e);
      }
      return archiveStream;
    }

    public void SetKeepOpen(bool value) {
		keepOpen = value;
	}

	public bool GetKeepOpen() {
		return keepOpen;
	}

	public bool GetHeaderCompression() {
		return headerCompression;
	}

	public void SetHeaderCompression(bool value) {
		headerCompression = value;
	}

	public bool GetHeaderEncryption() {
		return headerEncryption;
	}

	public void SetHeaderEncryption(bool value) {
		headerEncryption = value;
	}

	public string GetTempPath() {
		return tempPath;
	}

	public void SetTempPath(string value) {
		tempPath = value;
	}

	public ArchiveWriter CreateWriter(IDataStore w) 
	{
		// An empty bbe means there is no file to write to.
		ArchiveFile fileref = (bbe.Equals("")) ? null : new ArchiveFile(bbe);
		ArchiveWriter m = null;

      // Target order: the bar stream, then the archive file opened read-write, then a writer with
      // only the sink and the temp path.
      if (bar != null)
	  {
		m = new ArchiveWriter(bar, w, GetTempPath());
	  }
	  else if (fileref != null) {
        try
        {
          m = new ArchiveWriter(new ReadWriteStream(fileref,"rw"), w, GetTempPath());
        }
        catch (IOException e)
        {
          throw new ArchiveException(e);
        }
      } else {
        m = new ArchiveWriter(w, GetTempPath());
      }
      return m;
    }

	public EntryStream GetEntryStream(int index) {
	  StatefulNode f = (StatefulNode) ayg[index];
      try
      {
        // Opens the source file at MM() for the entry. A missing file comes back as an
        // ArchiveException.
        return new EntryStream(f.MM());
      }
      catch (FileNotFoundException e)
      {
		throw new ArchiveException(e);
      }
	}

	private void LoadEntries(EntryDirectory arch) {
      // The list is rebuilt from scratch. AddEntry appends, so entry j lines up with directory
      // position j.
      ayg.Clear();

      int count = arch.e();
      for (int j = 0; j < count; j++) {
        EntryResult currentEntry = arch.y(j);
          
		  AddEntry();
          StatefulNode file = (StatefulNode) ayg[j];
          
		// A zero time in the directory leaves the new entry's default time in place.
		if (currentEntry.k != 0) {
			file.n(TimeConverter.R(currentEntry.k));
		}
		// Both the name and the second name taken from V have U+00A0 replaced with 'á'.
		file.X(Fl(currentEntry.V).Replace('\u00A0', 'á'));
		file.o(FN(currentEntry.V).Replace('\u00A0', 'á'));
		file.L(currentEntry.x);
		file.e(currentEntry.N);
		file.q(currentEntry.cmy);
		// Every loaded entry gets the document comment.
		file.vv(comment);
		file.vM(currentEntry.Y);
		file.i(currentEntry.cmz);

    	}
    }
	
	private async Task UpdateAsync(bool capture, string overridepath) 
	{
      if (((IStateGuard) this).M()) M(125, "Component is busy.");
      try {
      	bam = false;

		// Reloads first unless bak is already 1, so ayg reflects the archive before changes are
		// selected.
		if (bak != 1) {
			await ReloadAsync();
      	}

		await RefreshDirectoryAsync();
		
		bbc = 0;
		bbd = 0;
		
		ChangeSet CT = new ChangeSet(this);
    	IndexList Backstack = new IndexList();

		if (capture) 
		{
			for (int t=0; t<ayg.Count; t++) 
			{
      			StatefulNode file = (StatefulNode) ayg[t];
      			// In capture mode, entries are selected by the pattern minus ayi exclusions.
      			// Selected entries with Ms() of 0 are also queued in Backstack.
      			bool cur = g(file.K(), overridepath, false) && !g(file.K(), ayi, false);

				CT.S(t, cur);
		
    			if (cur && file.Ms() == 0) {
    				Backstack.s(t);
    			}
			}
		}
		else 
		{
			// Without capture, j() is called on the change set, and every entry with Ms() of 0 is
			// queued.
			CT.j();
			for (int t=0; t<ayg.Count; t++) 
			{
      			StatefulNode file = (StatefulNode) ayg[t];
    			if (file.Ms() == 0) {
    				Backstack.s(t);
    			}
			}
		}

		// A nonzero ayj deselects any entry whose attributes share a bit with it. For example,
		// with ayj 0x2 and attributes 0x22, 0x22 & 0x2 is 2, so the entry is dropped.
		if (ayj != 0) {
			for (int i = 0; i < ayg.Count; i++) {
                StatefulNode f = (StatefulNode) ayg[i];
                var includeInFill = (f.h() & ayj) == 0;


				if (!includeInFill) {
                    CT.S(i, false);
                }
			}
		}

		CT.A();

		try {
		// Now add any entries still missing from the entry map based on 0 MapLength
    	if(!Backstack.d()) {

			int i = 0;
			while (Backstack.t() > i && !bam) 
			{
				var j = Backstack.p(i);
				// When h() is true, queued entries with attribute bit 0x10 set are skipped instead
				// of being passed to the directory.
				if(h())
				{
					StatefulNode grabattemptedMap = (StatefulNode) ayg[j];

					if((grabattemptedMap.h() & 0x10) == 0x10)
					{
						i++;
						continue;
					}
					grabattemptedMap = null;
				}

				directory.S(CT, j);
				i++;
			}
    	}

			// The directory writes the change set through the temp path back to the archive
			// stream.
			await directory.w(CT, GetTempPath(), GetArchiveStream());
		}
		catch (TaggedItem rs) {
			//Don't fail on abort
		}

		FinishUpdate();

		CT = null;
		Backstack = null;
      }
      catch (Exception e) {
        // Any other failure empties the entry list and resets the guard before X handles the
        // error.
        ayg.Clear();
        ((IStateGuard) this).c();
        X(e);
      }
	}

	private void WriteEntry(int i, ArchiveWriter w, IDataStore h)
	{
	  StatefulNode cachedItem = (StatefulNode) ayg[i];
      bool stream = PrepareEntry(cachedItem);

      // The skip flag starts from V, and a failed path check sets it as well. q gets the last word
      // on whether the entry is skipped.
      bool[] sizeModified = new bool[] {V(cachedItem.MM(), i)};
      if (!e(i))
      {
        sizeModified[0] = true;
        u("File has relative path outside the root folder.", 136, i, ((IEntry) ayg[i]).K(), true);
      }

	  q(i, sizeModified);

      if(sizeModified[0]) 
	  {
		  return;
	  }

      try {
        EntryResult newEntry = w.Y(h, stream, i, cachedItem.K(), cachedItem.h(), cachedItem.MB(), cachedItem.Ms(), cachedItem.G());
        // The writer's results are stored back into the entry only when the run was not aborted.
        // FI then reports the entry as done.
        if (!bam) {
          cachedItem.i(newEntry.cmz);
          cachedItem.L(newEntry.x);
          cachedItem.e(newEntry.N);
          cachedItem.vM(newEntry.Y);
          FI(i);
        }
      }
      catch (TaggedItem)
      {
      }
	}

    /// <summary>
    /// Async twin of WriteEntry, using w.L instead of w.Y.
    /// </summary>
    private async Task WriteEntryAsync(int i, ArchiveWriter w, IDataStore h) 
	{
	  StatefulNode cachedItem = (StatefulNode) ayg[i];
      bool stream = PrepareEntry(cachedItem);

      bool[] sizeModified = new bool[] {V(cachedItem.MM(), i)};
      if (!e(i))
      {
        sizeModified[0] = true;
        u("File has relative path outside the root folder.", 136, i, ((IEntry) ayg[i]).K(), true);
      }

	  q(i, sizeModified);
	  
      if(sizeModified[0]) 
	  {
		  return;
	  }
	  
      EntryResult newEntry;
      try {
          newEntry = await w.L(h, stream, i, cachedItem.K(), cachedItem.h(), cachedItem.MB(), cachedItem.Ms(), cachedItem.G());
        if (!bam) {
          cachedItem.i(newEntry.cmz);
          cachedItem.L(newEntry.x);
          cachedItem.e(newEntry.N);
          cachedItem.vM(newEntry.Y);
          FI(i);
        }
      }
      catch (TaggedItem rbs)
      {
        return;
      }
    }
	
    private void CloseDirectory() {
      // Dropping both the directory and the cached stream forces GetArchiveStream and the next
      // parse to start over.
      directory = null;
      if (archiveStream != null) {
      	archiveStream.u();
      	archiveStream = null;
      }
    }
}

}
