/*
 * Reads and updates an Open Packaging Conventions zip package. OpcPackage opens the archive and
 * loads the content-type table, the root relationships and the core, extended and custom property
 * parts, then works on one selected part at a time through partName and partData. Every part read
 * goes through ExtractPart, which sets partCollector so that the archive's FireProgress callbacks
 * are diverted into a byte buffer instead of reaching the listener. Parsing a selected part
 * streams XML events back through the Raise methods to an optional IPackageEventListener.
 * CustomProperty and PackageRelationship are built from parsed DOM nodes, and Pbkdf2KeyDerivation
 * derives key bytes from a password, salt and iteration count using HMAC-SHA1 blocks in PBKDF2
 * style.
 */
using System;

namespace Archive.Coders {
	internal class OpcPackage : DocumentHandlerBase, IZipEvents, ISaxEvents, IErrorEvents
{
	public const string RootRelsPartName = "/_rels/.rels";
	public const string ContentTypesPartName = "/[Content_Types].xml";
	/// <summary>
	/// Thrown by LoadPartData and ReplacePartData when no archive entry matches the selected part
	/// name.
	/// </summary>
	public const int ErrorPartNotFound = 268;
	/// <summary>
	/// Thrown by ReplacePartData when partData holds no bytes.
	/// </summary>
	public const int ErrorEmptyPartData = 269;
	private PackageArchive archive;
	private string packagePath;
	private ArchiveCore.NodeList partRelationships;
	private ArchiveCore.NodeList properties;
	private ArchiveCore.NodeList contentTypes;
	/// <summary>
	/// Non-null only while ExtractPart runs; FireProgress checks it to decide whether extracted
	/// bytes go into this buffer or to the listener.
	/// </summary>
	private ArchiveCore.ByteCollector partCollector;
	private XmlPullParser reader;
	private IPackageEventListener listener;
	private string partName = "";
	/// <summary>
	/// Kept non-null: SetPartData, Open, Close and the field initializer all substitute the shared
	/// empty array for null.
	/// </summary>
	private byte[] partData = ArchiveBase.EmptyBytes;
	private bool normalizePartNames = true;
	/// <summary>
	/// The listener is stored only when the argument implements IPackageEventListener; otherwise it
	/// stays null and every Fire and Raise forwarder below does nothing.
	/// </summary>
	public OpcPackage(object eventListener, object owner) : base(owner)
	{
		if (eventListener is IPackageEventListener)
		{
			listener = (IPackageEventListener)eventListener;
		}
		// The package passes itself as both event sinks, so parse events from LoadPartXml arrive
		// at the Raise methods and errors at IErrorEvents.ReportError.
		reader = new XmlPullParser(this, this);
		reader.SetBuildDom(true);
	}

	public string GetPackagePath() { return packagePath; }

	public void SetPackagePath(string path) { packagePath = path; }

	public ArchiveCore.NodeList GetPartRelationships() { return partRelationships; }

	public ArchiveCore.NodeList GetProperties() { return properties; }

	public ArchiveCore.NodeList GetContentTypes() { return contentTypes; }

	public string GetPartName() { return partName; }

	public void SetPartName(string name)
	{
		partName = name;
		if (partName == null)
		{
			partName = "";
		}
	}

	public byte[] GetPartData() { return partData; }

	public void SetPartData(byte[] data)
	{
		partData = data;
		if (partData == null)
		{
			partData = ArchiveBase.EmptyBytes;
		}
	}

	public bool IsNamespaceAware() { return reader.GetBuildDom(); }

	public void SetNamespaceAware(bool value) { reader.SetBuildDom(value); }

	public ArchiveCore.NodeList GetReaderNodes() { return reader.GetNamespaces(); }

	public bool IsReaderValid() { return reader.GetTrackElements(); }

	public void SetIgnoreWhitespace(bool value) { reader.SetTrackElements(value); }

	public ArchiveCore.NodeList GetReaderItems() { return reader.GetAttributeList(); }

	public ArchiveCore.NodeList GetReaderErrors() { return reader.GetChildElements(); }

	public string GetReaderString() { return reader.GetCurrentText(); }

	public string GetReaderValue() { return reader.GetCurrentText(); }

	public string GetReaderPrefix() { return reader.GetParentText(); }

	public string GetReaderLocalName() { return reader.GetXPathValue(); }

	public void SetRootElementName(string xpath) { reader.ValidateXPath(xpath); }

	public string GetReaderNamespaceUri() { return reader.GetCurrentTag(); }

	public string GetReaderBaseUri() { return reader.GetContentValue(); }

	public string GetReaderSource() { return reader.GetXPathResultText(); }

	public bool GetNormalizePartNames() { return normalizePartNames; }

	public void SetNormalizePartNames(bool value) { normalizePartNames = value; }

	/// <summary>
	/// The order matters: content types are loaded first because ReadRelationships resolves each
	/// target's content type from that table, and LoadProperties walks the root relationships that
	/// the previous step fills. IOExceptions are rethrown wrapped in ArchiveException.
	/// </summary>
	public void Open()
	{
		try
		{
			archive = new PackageArchive(this, this);
			archive.SetArchivePath(packagePath);
			archive.ReadDirectory();
			// Opening clears any part selection, so a part read afterwards must be selected again.
			partName = "";
			partData = ArchiveBase.EmptyBytes;
			LoadContentTypes();
			partRelationships = ReadRelationships(RootRelsPartName);
			LoadProperties();
		}
		catch (System.IO.IOException ex)
		{
			throw new ArchiveException(ex);
		}
	}

	public void Close()
	{
		// Close may be called when nothing is open; the archive is released only once, and the
		// reader and part selection are cleared in every case.
		if (archive != null)
		{
			archive.Close();
			archive = null;
		}
		reader.Reset();
		partName = "";
		partData = ArchiveBase.EmptyBytes;
	}

	/// <summary>
	/// Replaces partRelationships with every relationship reachable from the root rels file,
	/// gathered depth-first by CollectRelationships, rather than only the root's direct
	/// relationships as Open does.
	/// </summary>
	public void CreateRootRelationships()
	{
		try
		{
			partRelationships = new ArchiveCore.NodeList();
			CollectRelationships(RootRelsPartName,partRelationships);
		}
		catch (System.IO.IOException ex)
		{
			throw new ArchiveException(ex);
		}
	}

	/// <summary>
	/// Builds the rels path for the selected part from its directory and file name. Example:
	/// partName "/word/document.xml" loses its leading slash, giving directory "word" and file
	/// "document.xml", so "word/_rels/document.xml.rels" is read. An empty part name falls back to
	/// the root rels file.
	/// </summary>
	public void OpenPartRelationships()
	{
		if (partName == null)
		{
			partName = "";
		}
		if (partName.StartsWith("/", System.StringComparison.Ordinal) || partName.StartsWith("\\", System.StringComparison.Ordinal))
		{
			partName = PathUtils.SubstringFrom(partName, 1);
		}
		try
		{
			if (partName.Length > 0)
			{
				string directory = GetDirectory(partName);
				string fileName = GetFileName(partName);
				partRelationships = ReadRelationships(directory + "/_rels/" + fileName + ".rels");
			}
			else
			{
				partRelationships = ReadRelationships(RootRelsPartName);
			}
		}
		catch (System.IO.IOException ex)
		{
			throw new ArchiveException(ex);
		}
	}

	/// <summary>
	/// The reader is reset first, so with an empty partName nothing is parsed and the reader is
	/// left empty. The part name is used without NormalizePath, so it must match the entry name
	/// apart from one leading slash.
	/// </summary>
	public void LoadPartXml()
	{
		reader.Reset();
		ArchiveCore.ByteStream stream = null;
		try
		{
			if (partName.Length > 0)
			{
				stream = OpenPartStream(partName);
				reader.ParseStream(stream);
			}
		}
		finally
		{
			if (stream != null)
			{
				try
				{
					stream.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}
	}

	/// <summary>
	/// Property names match case-insensitively but namespaces must match exactly. Custom properties
	/// are stored with an empty namespace by CustomProperty, so callers look them up with "". A
	/// missing property yields "".
	/// </summary>
	public string GetPropertyValue(string name, string namespaceUri)
	{
		CustomProperty property = FindProperty(name, namespaceUri);
		if (property == null)
		{
			return "";
		}
		return property.GetValue();
	}

	public string GetContentType() { return ResolveContentType(partName); }

	/// <summary>
	/// Unlike ReplacePartData, the name is normalized first, so "word\\.\\document.xml" finds entry
	/// "word/document.xml". On a miss, partData is set to the empty array before the exception is
	/// thrown.
	/// </summary>
	public void LoadPartData()
	{
		byte[] data = null;
		string path = NormalizePath(partName);
		data = ExtractPart(path);
		SetPartData(data);
		if (data == null)
		{
			throw new ArchiveException(ErrorPartNotFound, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
		}
	}

	/// <summary>
	/// The entry name only loses one leading slash and is compared ordinally, so the name must
	/// match the archive entry exactly. The new bytes go to a temporary file that becomes the
	/// entry's source, and the entry is then rewritten with overwriting enabled.
	/// </summary>
	public void ReplacePartData()
	{
		if (partData == null || partData.Length == 0)
		{
			throw new ArchiveException(ErrorEmptyPartData, "PartData is null or empty. Can't replace a part with no content.");
		}
		string entryName = ToEntryName(partName);
		ArchiveEntryBase entry = FindEntry(entryName);
		if (entry == null)
		{
			throw new ArchiveException(ErrorPartNotFound, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
		}
		ArchiveCore.FilePath tempFile = WriteTempFile(partData);
		entry.SetSourcePath(tempFile.GetPath());
		archive.SetOverwriteFiles(true);
		archive.UpdateEntry(entryName);
	}

	/// <summary>
	/// Returns the target of the first relationship whose type matches ordinally, or "" when none
	/// does; only the currently loaded partRelationships list is searched.
	/// </summary>
	public string GetRelationshipTarget(string relationshipType)
	{
		for (int i = 0; i < partRelationships.Count; i++)
		{
			PackageRelationship relationship = (PackageRelationship)partRelationships[i];
			if (relationshipType.Equals(relationship.GetRelationshipType()))
			{
				return relationship.GetTarget();
			}
		}
		return "";
	}

	/// <summary>
	/// Besides closing, this restores defaults: empty lists instead of null, so later lookups loop
	/// over nothing, and name normalization switched back on.
	/// </summary>
	public void Reset()
	{
		Close();
		packagePath = "";
		partRelationships = new ArchiveCore.NodeList();
		properties = new ArchiveCore.NodeList();
		contentTypes = new ArchiveCore.NodeList();
		normalizePartNames = true;
	}

	/// <summary>
	/// A query returns the boolean as "True" or "False". Setting "normalizePartName" or
	/// "RelationshipIsExternal" returns "", and a set of "RelationshipIsExternal" changes nothing.
	/// The index selects from the current partRelationships list.
	/// </summary>
	protected internal override string ResolveResourceValue(ArchiveOption option)
	{
		if (option.NameIs("normalizePartName"))
		{
			if (option.IsQuery())
			{
				return GetNormalizePartNames().ToString() ?? "";
			}
			SetNormalizePartNames(option.GetBoolValue());
		}
		else if (option.NameIs("RelationshipIsExternal"))
		{
			int index = option.GetIndex();
			if (option.IsQuery())
			{
				return ((PackageRelationship)GetPartRelationships()[index]).IsExternal().ToString() ?? "";
			}
		}
		else
		{
			return base.ResolveResourceValue(option);
		}
		return "";
	}

	/// <summary>
	/// Splits on both separators, trims each segment, drops empty and "." segments, and lets ".."
	/// remove the previous kept segment. Each kept segment is then prefixed with "/". Example:
	/// "word/../word/./media\\img.png" becomes "/word/media/img.png".
	/// </summary>
	private static string NormalizePath(string path)
	{
		string[] segments = path.Split(new char[]{'\\', '/'});
		ArchiveCore.NodeList parts = new ArchiveCore.NodeList();
		for (int i = 0; i < segments.Length; i++)
		{
			string segment = segments[i].Trim();
			if (!PathUtils.IsNullOrEmpty(segment) && !segment.Equals("."))
			{
				if (segment.Equals(".."))
				{
					parts.RemoveAt(parts.Count - 1);
				}
				else
				{
					parts.Add((object)segment);
				}
			}
		}
		ArchiveCore.PathBuilder builder = new ArchiveCore.PathBuilder();
		for (int i = 0; i < parts.Count; i++)
		{
			builder.Append('/').Append(parts[i].ToString());
		}
		return builder.Build();
	}

	/// <summary>
	/// The caller keeps the returned file, since ReplacePartData points the archive entry at its
	/// path; this method only writes and flushes the bytes. IOExceptions are wrapped, and a failure
	/// while closing is ignored.
	/// </summary>
	private ArchiveCore.FilePath WriteTempFile(byte[] data)
	{
		ArchiveCore.ByteStream stream = null;
		try
		{
			ArchiveCore.FilePath tempFile = ArchiveCore.FilePath.CreateTempFile("zoxftemp",null);
			stream = new ArchiveCore.FileSink(tempFile.GetPath());
			stream.Write(data);
			stream.Flush();
			return tempFile;
		}
		catch (System.IO.IOException ex)
		{
			throw new ArchiveException(ex);
		}
		finally
		{
			if (stream != null)
			{
				try
				{
					stream.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}
	}

	private CustomProperty FindProperty(string name, string namespaceUri)
	{
		for (int i = 0; i < properties.Count; i++)
		{
			CustomProperty property = (CustomProperty)properties[i];
			if (PathUtils.EqualsIgnoreCase(name, property.GetName()) && property.GetNamespaceUri().Equals(namespaceUri))
			{
				return property;
			}
		}
		return null;
	}

	/// <summary>
	/// A Default entry, one that is not an override, matches by extension and only fills an empty
	/// result. An Override entry matches the whole path and wins immediately, whatever its
	/// position. Example: "/word/document.xml" gives extension "xml" and may first take the xml
	/// default, then an override keyed "/word/document.xml" replaces it and stops the loop. A path
	/// whose only dot is at index 0 gets no extension.
	/// </summary>
	private string ResolveContentType(string path)
	{
		int dotIndex = path.LastIndexOf('.');
		string extension = "";
		if (dotIndex > 0)
		{
			extension = PathUtils.SubstringFrom(path, dotIndex + 1);
		}
		string contentType = "";
		for (int i = 0; i < contentTypes.Count; i++)
		{
			ContentTypeEntry entry = (ContentTypeEntry)contentTypes[i];
			if (contentType.Length == 0 && !entry.IsOverride())
			{
				if (PathUtils.EqualsIgnoreCase(extension, entry.GetKey()))
				{
					contentType = entry.GetContentType();
				}
			}
			else if (entry.IsOverride() && PathUtils.EqualsIgnoreCase(path, entry.GetKey()))
			{
				contentType = entry.GetContentType();
				break;
			}
		}
		return contentType;
	}

	/// <summary>
	/// Core, extended and custom property parts are all appended into one list, in the order their
	/// root relationships appear.
	/// </summary>
	private void LoadProperties()
	{
		properties = new ArchiveCore.NodeList();
		for (int i = 0; i < partRelationships.Count; i++)
		{
			PackageRelationship relationship = (PackageRelationship)partRelationships[i];
			if (IsPropertiesRelationship(relationship))
			{
				LoadPropertiesPart(relationship);
			}
		}
	}

	private bool IsPropertiesRelationship(PackageRelationship relationship) { return relationship.GetRelationshipType().Equals("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties") || relationship.GetRelationshipType().Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties") || relationship.GetRelationshipType().Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties"); }

	/// <summary>
	/// A target with no archive entry gives a null stream and adds nothing. Each child of the
	/// parsed rootNode becomes one CustomProperty.
	/// </summary>
	private void LoadPropertiesPart(PackageRelationship relationship)
	{
		ArchiveCore.ByteStream stream = OpenPartStream(relationship.GetTarget());
		if (stream != null)
		{
			try
			{
				XmlPullParser parser = new XmlPullParser(null,new object());
				parser.SetBuildDom(true);
				parser.ParseStream(stream);
				for (DomNode node = parser.rootNode.GetFirstChild(); node != null; node = node.GetNextSibling())
				{
					CustomProperty property = new CustomProperty(node);
					properties.Add((object)property);
				}
			}
			finally
			{
				try
				{
					stream.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}
	}

	/// <summary>
	/// The ancestors set holds only the rels paths on the current recursion path, so a cycle of
	/// relationships stops. The same rels file reached through two different branches is still read
	/// twice, and its relationships are added twice.
	/// </summary>
	private void CollectRelationships(string relsPath, ArchiveCore.NodeList result)
	{
		CollectRelationships(relsPath, result, new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal));
	}

	private void CollectRelationships(string relsPath, ArchiveCore.NodeList result, System.Collections.Generic.HashSet<string> ancestors)
	{
		// Add returns false when this rels path is already being expanded higher up the stack,
		// which ends the cycle here.
		if (!ancestors.Add(relsPath))
		{
			return;
		}
		try
		{
			ArchiveCore.NodeList relationships = ReadRelationships(relsPath);
			for (int i = 0; i < relationships.Count; i++)
			{
				PackageRelationship relationship = (PackageRelationship)relationships[i];
				result.Add((object)relationship);
				string directory = GetDirectory(relationship.GetTarget());
				string fileName = GetFileName(relationship.GetTarget());
				// Recurses into the target's own rels file, for example "/word/document.xml" leads
				// to "/word/_rels/document.xml.rels". A target with no such entry yields an empty
				// list, which ends that branch.
				CollectRelationships(directory + "/_rels/" + fileName + ".rels", result, ancestors);
			}
		}
		finally
		{
			// Removed in finally so sibling branches may visit this rels file again, and so the
			// set is restored even when reading throws.
			ancestors.Remove(relsPath);
		}
	}

	/// <summary>
	/// A missing rels entry yields an empty list rather than an error, so parts without
	/// relationships are handled the same as parts with none.
	/// </summary>
	private ArchiveCore.NodeList ReadRelationships(string relsPath)
	{
		ArchiveCore.NodeList result = new ArchiveCore.NodeList();
		ArchiveCore.ByteStream stream = OpenPartStream(relsPath);
		if (stream == null)
		{
			return result;
		}
		try
		{
			XmlPullParser parser = new XmlPullParser(null,new object());
			parser.SetBuildDom(true);
			parser.ParseStream(stream);
			parser.ValidateXPath("/Relationships");
			// The base directory is everything before "_rels", forced to start with "/". Example:
			// "word/_rels/document.xml.rels" gives "word/", which becomes "/word/"; the root
			// "/_rels/.rels" gives "/".
			int relsIndex = relsPath.IndexOf("_rels", System.StringComparison.Ordinal);
			string baseDirectory = PathUtils.SubstringRange(relsPath,0,relsIndex);
			if (!baseDirectory.StartsWith("/", System.StringComparison.Ordinal))
			{
				baseDirectory = "/" + baseDirectory;
			}
			// The loop walks the children of the parser's current node after the XPath call, one
			// PackageRelationship per child.
			for (DomNode node = parser.currentNode.GetFirstChild(); node != null; node = node.GetNextSibling())
			{
				PackageRelationship relationship = new PackageRelationship(node, baseDirectory);
				// External targets are left untouched, since NormalizePath would treat a URL as a
				// path and split it into segments.
				if (GetNormalizePartNames() && !relationship.IsExternal())
				{
					relationship.SetTarget(NormalizePath(relationship.GetTarget()));
				}
				relationship.SetContentType(ResolveContentType(relationship.GetTarget()));
				result.Add((object)relationship);
			}
			return result;
		}
		finally
		{
			stream.Close();
		}
	}

	/// <summary>
	/// Without a content-types entry the table stays empty, so ResolveContentType returns "" for
	/// every path.
	/// </summary>
	private void LoadContentTypes()
	{
		contentTypes = new ArchiveCore.NodeList();
		ArchiveCore.ByteStream stream = OpenPartStream(ContentTypesPartName);
		if (stream != null)
		{
			try
			{
				XmlPullParser parser = new XmlPullParser(null,new object());
				parser.SetBuildDom(true);
				parser.ParseStream(stream);
				for (DomNode node = parser.rootNode.GetFirstChild(); node != null; node = node.GetNextSibling())
				{
					contentTypes.Add((object)new ContentTypeEntry(node));
				}
			}
			finally
			{
				try
				{
					stream.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}
	}

	/// <summary>
	/// Returns null, not an error, when the entry is missing. The bytes arrive through FireProgress
	/// into partCollector while ExtractEntry runs. An IOException raised there is stored in
	/// pendingError and rethrown here after the collector is closed and cleared, replacing any
	/// exception from ExtractEntry itself.
	/// </summary>
	private byte[] ExtractPart(string path)
	{
		// Cleared first so an error left from an earlier extraction is not rethrown for this one.
		pendingError = null;
		string entryName = FindEntryName(path);
		if (entryName == null)
		{
			return null;
		}
		archive.SetExtractToStream(true);
		// Extraction goes to a stream, and overwriting stays off, so reading a part does not write
		// files to disk.
		archive.SetOverwriteFiles(false);
		partCollector = new ArchiveCore.ByteCollector();
		try
		{
			archive.ExtractEntry(entryName);
			return partCollector.ToArray();
		}
		finally
		{
			try
			{
				partCollector.Close();
			}
			catch (System.IO.IOException)
			{
			}
			partCollector = null;
			if (pendingError != null)
			{
				throw pendingError;
			}
		}
	}

	private ArchiveCore.ByteStream OpenPartStream(string path)
	{
		byte[] data = ExtractPart(path);
		if (data != null)
		{
			return new ArchiveCore.MemoryInputStream(data);
		}
		return null;
	}

	/// <summary>
	/// Returns null when no entry has that exact name, which makes OpenPartStream and ExtractPart
	/// return null in turn.
	/// </summary>
	private string FindEntryName(string path)
	{
		string entryName = ToEntryName(path);
		if (HasEntry(entryName))
		{
			return entryName;
		}
		return null;
	}

	private string ToEntryName(string path)
	{
		string entryName = path;
		if (entryName.StartsWith("/", System.StringComparison.Ordinal))
		{
			entryName = PathUtils.SubstringFrom(entryName, 1);
		}
		return entryName;
	}

	/// <summary>
	/// Linear, case-sensitive ordinal search over all archive entries; the first equal name wins.
	/// </summary>
	private ArchiveEntryBase FindEntry(string entryName)
	{
		ArchiveCore.NodeList entries = archive.GetEntries();
		for (int i = 0; i < entries.Count; i++)
		{
			ArchiveEntryBase entry = (ArchiveEntryBase)entries[i];
			if (entryName.Equals(entry.GetEntryName()))
			{
				return entry;
			}
		}
		return null;
	}

	private bool HasEntry(string entryName) { return FindEntry(entryName) != null; }

	/// <summary>
	/// A slash at index 0 counts as no directory, so "/styles.xml" gives "" and its rels path
	/// becomes "/_rels/styles.xml.rels".
	/// </summary>
	private string GetDirectory(string path)
	{
		int slashIndex = path.LastIndexOf('/');
		if (slashIndex > 0)
		{
			return PathUtils.SubstringRange(path,0,slashIndex);
		}
		return "";
	}

	/// <summary>
	/// Returns the text after the last slash, or the whole path when it has none.
	/// </summary>
	private string GetFileName(string path)
	{
		int slashIndex = path.LastIndexOf('/');
		if (slashIndex >= 0)
		{
			return PathUtils.SubstringRange(path,slashIndex + 1,path.Length);
		}
		return path;
	}

	/// <summary>
	/// Password requests from the archive are left unanswered.
	/// </summary>
	public void FirePassword(int index, string[] password)
	{
	}

	public void FireBeginFile(int Index, bool[] skip)
	{
		if (listener != null)
		{
			listener.FireBeginFile(Index, skip);
		}
	}

	public void FireEndFile(int Index)
	{
		if (listener != null)
		{
			listener.FireEndFile(Index);
		}
	}

	public void FireError(string Description, int errorCode, int Index, string Filename, bool[] ignore)
	{
		if (listener != null)
		{
			// The listener receives the archive's description with the file name appended, and the
			// ignore flag is not changed.
			listener.FireError(errorCode, Description + " File: " + Filename);
		}
	}

	public void FireOverwrite(string[] Filename, bool[] Overwrite)
	{
		if (listener != null)
		{
			listener.FireOverwrite(Filename, Overwrite);
		}
	}

	/// <summary>
	/// While ExtractPart has a collector installed, the data is buffered and the listener is not
	/// told, so internal part reads do not show up as progress. A write failure cannot be thrown
	/// from this callback, so it is parked in pendingError for ExtractPart.
	/// </summary>
	public void FireProgress(byte[] Data, string Filename, long TotalIn, int Percent)
	{
		if (partCollector != null)
		{
			try
			{
				partCollector.Write(Data);
			}
			catch (System.IO.IOException ex)
			{
				pendingError = new ArchiveException(ex);
			}
			return;
		}
		if (listener != null)
		{
			listener.FireProgress(Data, Filename, TotalIn, Percent);
		}
	}

	public override void RaiseError(int code, string message)
	{
		if (listener != null)
		{
			listener.FireError(code, message);
		}
	}

	/// <summary>
	/// The cast does not bypass the override, because virtual dispatch still reaches RaiseError
	/// above, so reader errors go to the listener.
	/// </summary>
	void IErrorEvents.ReportError(int code, string message) { ((ArchiveBase)this).RaiseError(code, message); }

	public void RaiseCharacters(string text)
	{
		if (listener != null)
		{
			listener.FireCharacters(text);
		}
	}

	public void RaiseComment(string text)
	{
		if (listener != null)
		{
			listener.FireComment(text);
		}
	}

	public void RaiseEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty)
	{
		if (listener != null)
		{
			listener.FireEndElement(namespaceUri, element, qualifiedName, isEmpty);
		}
	}

	public void RaiseEndPrefixMapping(string prefix)
	{
		if (listener != null)
		{
			listener.FireEndPrefixMapping(prefix);
		}
	}

	public void RaiseEvalEntity(string entity, string[] value)
	{
		if (listener != null)
		{
			listener.FireEvalEntity(entity, value);
		}
	}

	public void RaiseIgnorableWhitespace(string text)
	{
		if (listener != null)
		{
			listener.FireIgnorableWhitespace(text);
		}
	}

	public void RaiseMeta(string text)
	{
		if (listener != null)
		{
			listener.FireMeta(text);
		}
	}

	public void RaisePI(string text)
	{
		if (listener != null)
		{
			listener.FirePI(text);
		}
	}

	public void RaiseEntityReference(string name, string text)
	{
		// IPackageEventListener has no entity reference event, so there is nothing to forward.
	}

	public void RaiseStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty)
	{
		if (listener != null)
		{
			listener.FireStartElement(namespaceUri, element, qualifiedName, isEmpty);
		}
	}

	public void RaiseStartPrefixMapping(string prefix, string uri)
	{
		if (listener != null)
		{
			listener.FireStartPrefixMapping(prefix, uri);
		}
	}}
	/// <summary>
	/// Relationship types and XML namespaces for the three property parts; IsPropertiesRelationship
	/// and CustomProperty repeat the same strings inline.
	/// </summary>
	internal class PropertyUris
{
	public const string CorePropertiesRelType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
	public const string ExtendedPropertiesRelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
	public const string CustomPropertiesRelType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
	public const string CorePropertiesNamespace = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
	public const string ExtendedPropertiesNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
	public const string CustomPropertiesNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
}
	internal class CustomProperty
{
	private string name;
	private string prefix;
	private string valueType;
	private string namespaceUri;
	private string value;
	private string fmtId;
	private string propertyId;
	public CustomProperty()
	{ }
	/// <summary>
	/// Custom properties (a "property" element in the custom-properties namespace) take their name
	/// from the "name" attribute, fmtid and pid from attributes, and type and value from the first
	/// child, for example a child element "lpwstr". Their namespace is then blanked. Core and
	/// extended properties use the element's own local name, its "type" attribute and its own text.
	/// </summary>
	internal CustomProperty(DomNode element)
	{
		name = element.GetLocalName();
		prefix = element.GetPrefix();
		namespaceUri = element.GetNamespaceUri();
		valueType = "";
		propertyId = "";
		fmtId = "";
		if (name.Equals("property") && "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties".Equals(namespaceUri))
		{
			namespaceUri = "";
			for (int i = 0; i < element.attributes.Count; i++)
			{
				XmlAttribute attribute = (XmlAttribute)element.attributes[i];
				if (attribute.GetLocalName().Equals("fmtid"))
				{
					fmtId = attribute.GetValue();
				}
				else if (attribute.GetLocalName().Equals("pid"))
				{
					propertyId = attribute.GetValue();
				}
				else if (attribute.GetLocalName().Equals("name"))
				{
					name = attribute.GetValue();
				}
			}
			// A custom property element is expected to have a value child, since its local name is
			// read directly.
			DomNode valueElement = element.GetFirstChild();
			valueType = valueElement.GetLocalName();
			value = ReadElementValue(valueElement);
			return;
		}
		for (int i = 0; i < element.attributes.Count; i++)
		{
			XmlAttribute attribute = (XmlAttribute)element.attributes[i];
			if (attribute.GetLocalName().Equals("type"))
			{
				valueType = attribute.GetValue();
			}
		}
		value = ReadElementValue(element);
	}

	public string GetValueType() { return valueType; }

	public void SetValueType(string type) { valueType = type; }

	public string GetName() { return name; }

	public void SetName(string newName) { name = newName; }

	public string GetPrefix() { return prefix; }

	public void SetPrefix(string newPrefix) { prefix = newPrefix; }

	public string GetNamespaceUri() { return namespaceUri; }

	public void SetNamespaceUri(string uri) { namespaceUri = uri; }

	public string GetValue() { return value; }

	public void SetValue(string newValue) { value = newValue; }

	public string GetFmtId() { return fmtId; }

	public void SetFmtId(string id) { fmtId = id; }

	public string GetPropertyId() { return propertyId; }

	public void SetPropertyId(string id) { propertyId = id; }

	/// <summary>
	/// Copies every field, so changing the copy leaves the original unchanged.
	/// </summary>
	public object Clone()
	{
		CustomProperty copy = new CustomProperty();
		copy.SetValueType(valueType);
		copy.SetName(name);
		copy.SetPrefix(prefix);
		copy.SetNamespaceUri(namespaceUri);
		copy.SetValue(value);
		copy.SetPropertyId(propertyId);
		copy.SetFmtId(fmtId);
		return copy;
	}

	/// <summary>
	/// Falls back to serializing the first child when the element has no text of its own. If that
	/// fails, the exception is swallowed and the empty or null text is returned.
	/// </summary>
	private static string ReadElementValue(DomNode element)
	{
		string text = element.GetText();
		if (text == null || text.Length == 0)
		{
			try
			{
				text = XmlDocumentWriter.WriteToString(element.GetFirstChild());
			}
			catch (System.Exception)
			{
			}
		}
		return text;
	}
}
	internal class Pbkdf2KeyDerivation
{
	internal byte[] key;
	internal byte[] salt;
	internal int iterationCount;
	public Pbkdf2KeyDerivation()
	{ }
	public Pbkdf2KeyDerivation(byte[] key, byte[] salt, int iterationCount)
	{
		this.key = key;
		this.salt = salt;
		this.iterationCount = iterationCount;
	}

	public void SetKey(byte[] value) { key = value; }

	public void SetSalt(byte[] value) { salt = value; }

	public void SetIterationCount(int value) { iterationCount = value; }

	/// <summary>
	/// HMAC-SHA1, so every block and the hash length used below are 20 bytes.
	/// </summary>
	private byte[] Hmac(byte[] hmacKey, byte[] data) { return HmacProvider.Compute("hmacsha1", hmacKey, data); }

	/// <summary>
	/// Computes one output block: the first HMAC input is the salt followed by a four-byte
	/// big-endian block index, then each iteration hashes the previous result and XORs it into the
	/// 20-byte accumulator. Only the lowest index byte is set, which covers block indexes 1 to 255.
	/// With iterationCount 0 the block is all zeros.
	/// </summary>
	private byte[] ComputeBlock(byte[] password, byte[] blockSalt, int blockIndex)
	{
		byte[] input = new byte[blockSalt.Length + 4];
		ArchiveCore.ArrayUtil.Copy(blockSalt, 0, input, 0, blockSalt.Length);
		input[blockSalt.Length + 3] = (byte)blockIndex;
		byte[] current = input;
		byte[] result = new byte[20];
		for (int iteration = 1; iteration <= iterationCount; iteration++)
		{
			current = Hmac(password, current);
			for (int i = 0; i < current.Length; i++)
			{
				result[i] ^= current[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Example: length 32 gives blockCount 1 + 31 / 20 = 2, padding 40 - 32 = 8 and lastBlockLength
	/// 12, so block 1 fills bytes 0 to 19 and the first 12 bytes of block 2 fill bytes 20 to 31.
	/// Length 0 gives one block whose copy count is 0, so an empty array is returned.
	/// </summary>
	public byte[] DeriveBytes(int length)
	{
		int hashLength = 20;
		int blockCount = 1 + (length - 1) / hashLength;
		int padding = hashLength * blockCount - length;
		int lastBlockLength = hashLength - padding;
		byte[] result = new byte[length];
		byte[] block;
		for (int i = 0; i < blockCount; i++)
		{
			block = ComputeBlock(key,salt,i + 1);
			int count = hashLength;
			if (i + 1 == blockCount)
			{
				count = lastBlockLength;
			}
			ArchiveCore.ArrayUtil.Copy(block, 0, result, 20 * i, count);
		}
		return result;
	}
}
	internal class PackageRelationship
{
	private string id;
	private string relationshipType;
	private string target;
	private string contentType;
	private bool external;
	public PackageRelationship()
	{ }
	/// <summary>
	/// Attribute names are matched case-sensitively. TargetMode must be exactly "External" to mark
	/// the relationship external, and a missing TargetMode means internal.
	/// </summary>
	internal PackageRelationship(DomNode element, string baseDirectory)
	{
		for (int i = 0; i < element.attributes.Count; i++)
		{
			XmlAttribute attribute = (XmlAttribute)element.attributes[i];
			if (attribute.Name.Equals("Id"))
			{
				id = attribute.Value;
			}
			else if (attribute.Name.Equals("Type"))
			{
				relationshipType = attribute.Value;
			}
			else if (attribute.Name.Equals("Target"))
			{
				target = attribute.Value;
			}
			else if (attribute.Name.Equals("TargetMode"))
			{
				external = attribute.Value.Equals("External");
			}
		}
		if (!PathUtils.IsNullOrEmpty(target))
		{
			// Relative internal targets are made absolute against the rels file's base directory. Example:
			// "/word/" + "styles.xml" gives "/word/styles.xml". External targets and targets starting
			// with "/" are kept verbatim.
			target = (external || target.StartsWith("/", System.StringComparison.Ordinal) ? "" : baseDirectory) + target;
		}
	}

	public string GetContentType() { return contentType; }

	public void SetContentType(string value) { contentType = value; }

	public string GetId() { return id; }

	public void SetId(string value) { id = value; }

	public string GetTarget() { return target; }

	public void SetTarget(string value) { target = value; }

	public string GetRelationshipType() { return relationshipType; }

	public void SetRelationshipType(string value) { relationshipType = value; }

	public object Clone()
	{
		PackageRelationship copy = new PackageRelationship();
		copy.SetContentType(contentType);
		copy.SetId(id);
		copy.SetTarget(target);
		copy.SetRelationshipType(relationshipType);
		// Set directly because there is no setter for the external flag.
		copy.external = external;
		return copy;
	}

	public bool IsExternal() { return external; }}
}
