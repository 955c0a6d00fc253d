/*
 * Handles the JAR flavour of the zip archive: saving always puts a META-INF/ directory entry and a
 * META-INF/MANIFEST.MF entry into the entry list, scanning reads the manifest text back, and
 * extraction can replace the manifest's contents. SaveAsync adds any missing entries at the front
 * and sets two flags. WriteEntry and WriteEntryAsync read those flags and clear each one after
 * use. They write the directory with a special header and, when the manifest entry has no text,
 * write a default manifest. The manifest field is shared by the setter, scan, save, extract and
 * reset paths.
 */
namespace Archiving
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Globalization;
	
	internal sealed class JarArchive : ZipArchive
	{
	  /// <summary>
	  /// Four-byte extra field that is attached only to the META-INF/ directory header. It is
	  /// filled in by InitializeExtraField, which the constructor calls.
	  /// </summary>
	  private byte[] jarExtraField;
	  /// <summary>
	  /// SaveAsync sets this flag, and the first META-INF/ entry written clears it, so only one
	  /// entry gets the special directory header.
	  /// </summary>
	  private bool writeMetaInfDirectory;
	  /// <summary>
	  /// True when the manifest entry's text is empty at save time. It is cleared once the default
	  /// manifest has been written.
	  /// </summary>
	  private bool writeDefaultManifest;
	  private void InitializeExtraField()
	  {
		  jarExtraField = new byte[4];
		  jarExtraField[0] = 254;
		  jarExtraField[1] = 202;
		  jarExtraField[2] = 0;
		  jarExtraField[3] = 0;
	  }
	  /// <summary>
	  /// An empty value means no manifest text was set or found by ScanAsync.
	  /// </summary>
	  private String manifest = "";
	  
	  /// <summary>
	  /// The encoding is always UTF-8, and owner becomes the listener only when it implements
	  /// IArchiveListener.
	  /// </summary>
	  public JarArchive(Object owner, Object parent) : base(owner, parent)
	  {
		  InitializeExtraField();
		  SetEncoding("UTF-8");
		  
		  if (owner is IArchiveListener)
		  {
		    listener = (IArchiveListener)owner;
		  }
		}
	  
	  /// <summary>
	  /// A minimal manifest: a version line followed by the blank line that ends the main section.
	  /// </summary>
	  private byte[] GetDefaultManifest()
	  {
	    String text = "Manifest-Version: 1.0\n\n";
	    return ArchiveHelpers.ToBytes(text);
	    
	  }
	  
	  public String GetPassword()
	  {
	    return manifest;
	  }

	  /// <summary>
	  /// RaiseError is called when state is 2; otherwise the text is stored after passing through
	  /// NormalizeText.
	  /// </summary>
	  public void SetManifest(String value)
	  {
	    if(state == 2)
	        RaiseError(125, "Component is busy.");
	    manifest = NormalizeText(value);
	  }
	  
	  protected internal override void AddEntry() {
	    entries.Add(new ArchiveEntry());
	  }
	  
	  /// <summary>
	  /// Names are compared in invariant upper case, with or without a leading slash, and the
	  /// search stops once both entries are found. The manifest is inserted at 0 first and the
	  /// directory at 0 second, which shifts the manifest by one. For example, [a.class] becomes
	  /// [META-INF/, META-INF/MANIFEST.MF, a.class] with manifestIndex 1. If the manifest already
	  /// sits at index 3 and the directory is missing, the manifest moves to 4.
	  /// </summary>
	  public override async System.Threading.Tasks.Task SaveAsync() {
	    if (((IStateGuard)this).IsBusy())
	      RaiseError(125, "Component is busy.");
	    int dirIndex = -1, manifestIndex = -1;
	    for (int i = 0; i < entries.Count && (dirIndex == -1 || manifestIndex == -1); i++)
	    {
	      String name = ((ArchiveEntry) entries[i]).GetFileName();
	      if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/"))
	        dirIndex = i;
	      else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/"))
	        dirIndex = i;
	      else if (name.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || name.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF"))
	        manifestIndex = i;
	    }
	    if (manifestIndex == -1) {
	      entries.Insert(0, new ArchiveEntry());
	      ((ArchiveEntry) entries[0]).SetFileName("META-INF/MANIFEST.MF");
	      ((ArchiveEntry) entries[0]).SetText(manifest);
	      ((ArchiveEntry) entries[0]).SetAttributes(32);
	      ((ArchiveEntry) entries[0]).SetSourceFile("");
	      manifestIndex = 0;
	    }
	    if (dirIndex == -1) {
	      entries.Insert(0, new ArchiveEntry());
	      ((ArchiveEntry) entries[0]).SetFileName("META-INF/");
	      ((ArchiveEntry) entries[0]).SetText("");
	      ((ArchiveEntry) entries[0]).SetAttributes(16);
	      ((ArchiveEntry) entries[0]).SetSourceFile("");
	      manifestIndex += 1;
	    }
	    // Non-empty manifest text overrides the entry's own text. If both are empty, the default
	    // manifest is written instead.
	    if (!manifest.Equals("")) ((ArchiveEntry) entries[manifestIndex]).SetText(manifest);
	    writeMetaInfDirectory = true;
	    writeDefaultManifest = ((ArchiveEntry) entries[manifestIndex]).GetText().Equals("");
	    await base.SaveAsync();

	  }

	  /// <summary>
	  /// Only the first entry whose name matches supplies the manifest. If none matches, the
	  /// manifest stays empty.
	  /// </summary>
	  public override async System.Threading.Tasks.Task ScanAsync() {
	    await base.ScanAsync();
	    manifest = "";
	    for (int i = 0; i < entries.Count; i++)
	    {
	      String name = ((ArchiveEntry) entries[i]).GetFileName().ToUpper(CultureInfo.InvariantCulture);
	      if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF"))
	      {
	        manifest = ((ArchiveEntry) entries[i]).GetText();
	        break;
	      }
	    }
	  }
	  
	  /// <summary>
	  /// The name check here matches only the form without a leading slash. The directory is
	  /// written with no data, external attributes 16 and compression method 8 (deflate).
	  /// </summary>
	  protected internal override void WriteEntry(int index, IAsyncStream stream)
	  {
	    String name = ((ArchiveEntry)entries[index]).GetFileName().ToUpper(CultureInfo.InvariantCulture);
	    if (writeMetaInfDirectory) if (name.Equals("META-INF/")) {
	      StartEntry(index, new bool[]{false});
	      writeMetaInfDirectory = false;
	      EntryHeader header = new EntryHeader("META-INF/");
	      header.SetExtraField(jarExtraField);
	      header.SetCompressionMethod(8);
	      header.SetCurrentTime();
	      header.SetExternalAttributes(16);
	      stream.SetOptions(header);
	      stream.Initialize();
	      FinishEntry(index);
	      return;
	    }
	    // The default manifest bytes replace the entry's empty text and are deflated like the
	    // directory.
	    if (writeDefaultManifest) if (name.Equals("META-INF/MANIFEST.MF")) {
	      StartEntry(index, new bool[]{false});
	      writeDefaultManifest = false;
	      EntryHeader header = new EntryHeader("META-INF/MANIFEST.MF");
	      header.SetCompressionMethod(8);
	      header.SetCurrentTime();
	      stream.SetOptions(header);
	      byte[] data = GetDefaultManifest();
	      stream.WriteBytes(data, 0, data.Length);
	      stream.Initialize();
	      FinishEntry(index);
	      return;
	    }
	    // Every other entry, and any later entry with the same name, is written by the base class.
	    base.WriteEntry(index, stream);
	  }
	  
	  /// <summary>
	  /// Async counterpart of WriteEntry, using ProcessAsync and WriteBytesAsync in the same order.
	  /// </summary>
	  protected internal override async System.Threading.Tasks.Task WriteEntryAsync(int index, IAsyncStream stream)
	  {
	    String name = ((ArchiveEntry)entries[index]).GetFileName().ToUpper(CultureInfo.InvariantCulture);
	    if (writeMetaInfDirectory) if (name.Equals("META-INF/")) {
	      StartEntry(index, new bool[]{false});
	      writeMetaInfDirectory = false;
	      EntryHeader header = new EntryHeader("META-INF/");
	      header.SetExtraField(jarExtraField);
	      header.SetCompressionMethod(8);
	      header.SetCurrentTime();
	      header.SetExternalAttributes(16);
	      await stream.ProcessAsync(header);
	      await stream.InitializeAsync();
	      FinishEntry(index);
	      return;
	    }
	    if (writeDefaultManifest) if (name.Equals("META-INF/MANIFEST.MF")) {
	      StartEntry(index, new bool[]{false});
	      writeDefaultManifest = false;
	      EntryHeader header = new EntryHeader("META-INF/MANIFEST.MF");
	      header.SetCompressionMethod(8);
	      header.SetCurrentTime();
	      await stream.ProcessAsync(header);
	      byte[] data = GetDefaultManifest();
	      await stream.WriteBytesAsync(data, 0, data.Length);
	      await stream.InitializeAsync();
	      FinishEntry(index);
	     return;
	    }
	    await base.WriteEntryAsync(index, stream);

	  }

	  /// <summary>
	  /// When manifest text is set and extractRaw is false, the manifest entry is written from that
	  /// text through ExtractText. An IOException is passed to ReportError instead of propagating.
	  /// </summary>
	  protected internal override void ExtractEntry(int index)
	  {
	    String name = ((ArchiveEntry)entries[index]).GetFileName().ToUpper(CultureInfo.InvariantCulture);
	    if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !manifest.Equals("") && !extractRaw) {
	      try {
	        String text = ((ArchiveEntry)entries[index]).GetText();
	        ExtractText(text, manifest, ArchiveReader.GetEntryPath(index), ArchiveReader.GetEntryHeader(index).GetSize(), index, ((ArchiveEntry)entries[index]).GetTimestamp());
	      }
	      catch (IOException ex)
	      {
	        ReportError(ex);
	      }
	      
	    } else base.ExtractEntry(index);
	  }

	  /// <summary>
	  /// Async counterpart of ExtractEntry, with the same conditions and error handling.
	  /// </summary>
	  protected internal override async System.Threading.Tasks.Task ExtractEntryAsync(int index)
	  {
	    String name = ((ArchiveEntry)entries[index]).GetFileName().ToUpper(CultureInfo.InvariantCulture);
	    if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !manifest.Equals("") && !extractRaw) {
	      try {
	        String text = ((ArchiveEntry)entries[index]).GetText();
	        await ExtractTextAsync(text, manifest, ArchiveReader.GetEntryPath(index), ArchiveReader.GetEntryHeader(index).GetSize(), index, ((ArchiveEntry)entries[index]).GetTimestamp());
	      }
	      catch (IOException ex)
	      {
	        ReportError(ex);
	      }
	      
	    } else await base.ExtractEntryAsync(index);

	  }
	  
	  /// <summary>
	  /// After the base reset, the manifest is cleared and the encoding is set back to UTF-8.
	  /// </summary>
	  public override async System.Threading.Tasks.Task ResetAsync() {
	    await base.ResetAsync();
	    SetManifest("");
	    SetEncoding("UTF-8");

	  }

	  /// <summary>
	  /// Hands the bytes to SetInMemoryArchive, so the archive is read from or written to memory.
	  /// </summary>
	  public void SetArchiveData(byte[] data)
	  {
	    SetInMemoryArchive(data);
	  }
	}
}
