/*
 * Presents a ZIP archive as an Open XML package: it scans the archive, loads the content-type
 * table, the root relationships and the document property parts, and then reads or replaces single
 * parts by name. Part bytes never come back as a return value from the archive; instead
 * ReadPartBytesAsync sets partBuffer, and FireProgress appends each chunk the archive reports
 * until the read finishes. The fields partName and partData hold the current part that
 * LoadPartDataAsync, ReplacePartAsync, CommitPackageAsync and the relationship loaders work on.
 * LoadPackageAsync must run first, since it creates the archive and the lists the other methods
 * search. Archive and reader events that the package doesn't consume itself are passed on to the
 * optional listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Archiving
{
  /// <summary>
  /// Both the owned PackageReader and each ZipArchive are constructed with this instance as their
  /// callback arguments, so their events arrive at the Fire and Raise methods at the end of the
  /// class.
  /// </summary>
  internal sealed class OpenXmlPackage : PackageBase, IPasswordEvents, IProgressListener, IFileEvents
  {
    // Constructor.
    public OpenXmlPackage(Object handler, Object owner) : base(owner)
      {
      // set the delegate to the specified event handler.
      if (handler is IArchiveListener)
        {
        // A handler that doesn't implement IArchiveListener is ignored, which leaves listener null
        // and turns every forwarding method below into a no-op.
        listener = (IArchiveListener) handler;
        }

      // initialize base object.
      reader = new PackageReader(this, this); // always owned.
      // The temporary readers in LoadRelationshipsAsync, LoadContentTypesAsync and
      // LoadCustomPropertyAsync receive the same El(true) call before they parse.
      reader.El(true);
      }

    public String GetFilePath()
      {
      return filePath;       
      }
    public void SetFilePath(String value)
      {
      filePath = value;
      }
    /// <summary>
    /// Returns null until LoadPackageAsync or ResetAsync assigns the list; the same holds for the
    /// two getters below.
    /// </summary>
    public ObjectList GetRelationships()
    {
        return relationships;
    }
    public ObjectList GetCustomProperties()
    {
        return customProperties;
    }
    public ObjectList GetContentDefaults()
    {
        return contentDefaults;
    }
    public String GetPartName()
      {
      return partName;       
      }
    public void SetPartName(String value)
      {
      partName = value;
        // Null is turned into an empty string so the StartsWith and Length checks on partName
        // elsewhere never meet null.
        if (partName == null) partName = "";
    }
    public byte[] GetPartData()
      {
      return partData;       
      }
    public void SetPartData(byte[] value)
      {
      partData = value;
        // Null is replaced by the shared empty array, so partData is never null after this setter.
        if (partData == null) partData = EmptyBytes.qb;
    }
    /// <summary>
    /// The package-level getters and setters from here to the normalization flag all delegate to
    /// the owned reader, not to the ZIP archive.
    /// </summary>
    public ObjectList GetPackageParts()
    {
        return reader.NY();
    }
    public bool IsPackageOpen()
    {
        return reader.NX();
    }
    public void SetPackageReadOnly(bool value)
    {
        reader.Ei(value);
    }
    public ObjectList GetPackageRoots()
    {
        return reader.NA();
    }
    public ObjectList GetPackageRelationships()
    {
        return reader.NK();
    }
    public String GetPackageTitle()
      {
      return reader.NE();       
      }
    public String GetPackageIdentity()
      {
      return reader.NE();       
      }
    public String GetPackageCreator()
      {
      return reader.Nu();       
      }
    public String GetPackageKeywords()
      {
      return reader.No();       
      }
    public void SetPackageOrigin(String value)
      {
      reader.EN(value);
      }
    public String GetPackageVersion()
      {
      return reader.NQ();       
      }
    public String GetPackageCategory()
      {
      return reader.Ng();       
      }
    public String GetPackageStatus()
      {
      return reader.Nv();
    }
    public bool IsNormalizingPartNames()
      {
      return normalizePartNames;
      }
    /// <summary>
    /// The flag is consulted only while relationships are being loaded, so a change affects lists
    /// loaded afterwards, not the ones already held.
    /// </summary>
    public void SetNormalizingPartNames(bool value)
      {
      normalizePartNames = value;
    }

        public async Task LoadPackageAsync()
        {
            try
            {
                // A new archive object is created on every load and the package is passed as both
                // callbacks, so progress for every entry read reaches FireProgress.
                archive = new ZipArchive(this, this);
                archive.SetFileName(filePath);

                // The scan must complete before any part is read, because FindEntry searches the
                // entry list the archive returns from GetEntries.
                await archive.ScanAsync();

                partName = "";
                partData = EmptyBytes.qb;
                // Content types load first because LoadRelationshipsAsync calls ResolveContentType
                // for each relationship, and that method reads contentDefaults.
                await LoadContentTypesAsync();
                // Only the package-level relationships are loaded here; LoadRootRelationshipsAsync
                // is the method that follows them into the parts they reach.
                relationships = await LoadRelationshipsAsync("/_rels/.rels");
                // Properties come last since LoadPropertiesAsync walks the relationships list that
                // was just assigned.
                await LoadPropertiesAsync();
            }
            catch (IOException e)
            {
                // Only IOException is wrapped; an ArchiveException thrown while reading a part
                // propagates unchanged.
                throw new ArchiveException(e);
            }
        }

        public async Task ClosePackageAsync()
        {
            if (archive != null)
            {
                await archive.ResetAsync();
                archive = null;
            }
            
            // Nd is awaited even when no archive is open.
            await reader.Nd();
            
            // The relationship, property and content-type lists survive a close; only ResetAsync
            // replaces them.
            partName = "";
            partData = EmptyBytes.qb;
        }

        public async Task LoadRootRelationshipsAsync()
        {
            try
            {
                // A fresh list is filled in place in depth-first order: each relationship is
                // followed directly by those loaded for its own part, all flattened into one list.
                relationships = new ObjectList();
                await LoadRelationshipsRecursiveAsync("/_rels/.rels", relationships);
            }
            catch (IOException e)
            {
                throw new ArchiveException(e);
            }
        }

        public async Task LoadCurrentPartRelationshipsAsync()
        {
            if (partName == null) partName = "";

            // One leading slash or backslash is stripped, and the stripped form is written back to
            // partName, so the caller sees the changed value afterwards.
            if (partName.StartsWith("/", StringComparison.Ordinal) || partName.StartsWith("\\", StringComparison.Ordinal))
            {
                partName = partName.Substring(1);
            }
            try
            {
                if (partName.Length > 0)
                {
                    // With no slash in the name, GetDirectory returns an empty string and
                    // GetFileName the whole name, so "document.xml" loads
                    // "/_rels/document.xml.rels".
                    String directory = GetDirectory(partName);
                    String fileName = GetFileName(partName);
                    relationships = await LoadRelationshipsAsync(directory + "/_rels/" + fileName + ".rels");
                }
                else
                {
                    // An empty part name selects the package-level relationships.
                    relationships = await LoadRelationshipsAsync("/_rels/.rels");
                }

            }
            catch (IOException e)
            {
                throw new ArchiveException(e);
            }
        }

        public async Task CommitPackageAsync()
        {
            await reader.Nd();
            StreamWrapper stream = null;

            try
            {
                // With no part selected, only Nd runs and nothing is read from the archive.
                if (partName.Length > 0)
                {
                    stream = await OpenPartStreamAsync(partName);
                    await reader.K(stream);
                }
            }
            finally
            {
                // IOException from BN is swallowed, so it cannot replace an exception thrown by K
                // in the try block.
                if (stream != null)
                {
                    try
                    {
                        stream.BN();
                    }
                    catch (IOException) {}
                }
            }
        }

        public async Task<String> GetCustomPropertyAsync(String propertyName, String propertyValue)
        {
            // Both the name and the value must match; when none does, the result is an empty
            // string rather than null.
            NativePackageProperty2 property = FindCustomProperty(propertyName, propertyValue);
            if (property == null)
            {
                return "";
            }
            return property.W();
        }

        public async Task<String> GetPartContentTypeAsync()
        {
            // The current partName is used as it stands, without stripping a leading slash or
            // normalizing segments.
            return ResolveContentType(partName);
        }

        public async Task ReplacePartAsync()
        {
            if (partData == null || partData.Length == 0)
            {
                throw new ArchiveException(269, "PartData is null or empty. Can't replace a part with no content.");
            }
            // Entry names are compared without a leading slash, the same form FindPartName
            // produces; backslashes and "." or ".." segments are left as given.
            String normalizedPartName = StripLeadingSlash(partName);
            IEntry entry = FindEntry(normalizedPartName);
            if (entry == null)
            {
                throw new ArchiveException(268, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
            }
            // The new bytes are written to a temporary file first; its EJ() value is passed to the
            // entry's o before R(true) and UpdateEntriesAsync run for this entry name.
            ArchiveFile tempFile = await WriteToTempFileAsync(partData);
            entry.o(tempFile.EJ());
            archive.R(true);
            await archive.UpdateEntriesAsync(normalizedPartName);
        }

        public async Task LoadPartDataAsync()
        {
            byte[] data = null;
            // Unlike ReplacePartAsync, the name goes through full segment normalization, so
            // "\word\.\document.xml" leaves the stack holding word and document.xml.
            String normalizedPartName = OpenXmlPackage.NormalizePartName(partName);
            data = await ReadPartBytesAsync(normalizedPartName);
            // The data is stored before the null check, so for a missing part SetPartData leaves
            // the empty array in place when the exception is thrown.
            SetPartData(data);
            if (data == null)
            {
                throw new ArchiveException(268, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
            }
        }

        public async Task<String> GetContentTypeAsync(String relationshipType)
        {
            String result = "";

            // Search for the specified relationship name and return the corresponding target URI.
            for (int k = 0; k < relationships.Count; k++)
            {
                NativeRelationship2 relationship = (NativeRelationship2) relationships[k];
                // The first relationship whose h() equals the argument decides the result, so list
                // order settles duplicates; relationshipType must not be null because Equals is
                // called on it.
                if (relationshipType.Equals(relationship.h()))
                {
                    result = relationship.q();
                    break;
                }
            }

            // Return empty string if relationship was not found.
            return result;
        }

        public async Task ResetAsync()
        {
            await ClosePackageAsync();

            filePath = "";
            relationships = new ObjectList();
            customProperties = new ObjectList();
            contentDefaults = new ObjectList();
            // Restores the same default the field has at construction.
            normalizePartNames = true;
        }

        protected internal override async Task<String> ResolvePropertyAsync(OptionRequest request)
        {
            String result = "";
            // Only two option names are handled here; every other request goes to the base
            // implementation through BaseResolvePropertyAsync.
            if (request.u("normalizePartName"))
            {
                if (request.e())
                {
                    // bool.ToString yields "True" or "False".
                    result = normalizePartNames.ToString() ?? "";
                }
                else
                {
                    SetNormalizingPartNames(request.p());
                }
            }
            else if (request.u("RelationshipIsExternal"))
            {
                // The index goes directly into the current relationships list, so it must lie
                // between 0 and Count - 1 of whatever list was loaded last.
                int index = request.c();
                if (request.e())
                {
                    result = ((NativeRelationship2)GetRelationships()[index]).G().ToString() ?? "";
                }
                else
                {
                    // This property is read-only (for events only).
                }
            }
            else
            {
                result = await BaseResolvePropertyAsync(request);
            }

            return result;
        }

        // Normalizes a URI by removing redundant segments ("." and "..") and
        // making sure it always starts with a "/".
        private static String NormalizePartName(String path)
        {
            // Split on both "/" and "\" to normalize URL format for ECMA-376 compliance.
            String[] segments = path.Split(new Char[] {'\\', '/'});
            // The stack holds the segments that remain; "." adds nothing and ".." drops the
            // segment most recently added.
            ObjectList stack = new ObjectList();
            for (int k = 0; k < segments.Length; k++)
            {
                // Segments are trimmed, so " . " counts as "." and padded names lose their
                // surrounding whitespace.
                String segment = segments[k].Trim();
                if (ArchiveHelpers.W(segment)) continue; // Skip empty segments.
                if (segment.Equals(".")) // Can be ignored (means "current directory").
                {
                    continue;
                }
                if (segment.Equals("..")) // Move up one level.
                {
                    // Example: "/a/b/../c" splits into "", a, b, .., c, and the stack goes a, then
                    // a b, then a, then a c.
                    stack.RemoveAt(stack.Count - 1);
                }
                else // Segment is valid, add to stack.
                {
                    stack.Add(segment);
                }
            }

            // Normalize path.
            PathBuilder builder = new PathBuilder();
            for (int i = 0; i < stack.Count; i++)
            {
              builder.ma('/').ma(stack[i].ToString());
            }
            return builder.X();
        }

        private async Task<ArchiveFile> WriteToTempFileAsync(byte[] data)
        {
            StreamWrapper stream = null;
            ArchiveFile result;
            try
            {
              ArchiveFile tempFile = ArchiveFile.R("zoxftemp", null);
                stream = new ArchiveWriteStream(tempFile.EJ());
                stream.BE(data);
                // The write is awaited inside the try so that IOException from it is wrapped;
                // result is assigned only after that succeeds.
                await stream.W();
                result = tempFile;
            }
            catch (IOException e)
            {
                // The wrapped exception leaves the method before result is read, so the return
                // statement is reached only when the write succeeded.
                throw new ArchiveException(e);
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.BN();
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            return result;
        }

        private NativePackageProperty2 FindCustomProperty(String propertyName, String propertyValue)
        {
            for (int k = 0; k < customProperties.Count; k++)
            {
                NativePackageProperty2 property = (NativePackageProperty2) customProperties[k];
                // The name is compared through ArchiveHelpers.u and the value with exact Equals;
                // the first match in load order is returned.
                if (ArchiveHelpers.u(propertyName, property.i()) && property.t().Equals(propertyValue))
                {
                    return property;
                }
            }
            return null;
        }

        private String ResolveContentType(String partPath)
        {
            // The check dotIndex > 0 means a path whose only dot is at position 0 gets an empty
            // extension.
            int dotIndex = partPath.LastIndexOf('.');
            String extension = "";
            if (dotIndex > 0)
            {
                extension = ArchiveHelpers.X(partPath, dotIndex + 1);
            }

            String contentType = "";
            for (int i = 0; i < contentDefaults.Count; i++)
            {
              ContentDefault entry = (ContentDefault) contentDefaults[i];
              // Entries with M() false are tried against the extension only while no type has been
              // found, so the first of them wins; an entry with M() true is tried against the
              // whole path, ends the loop and overrides an earlier extension match.
              if (contentType.Length == 0 && !entry.M())
              {
                  if (ArchiveHelpers.u(extension, entry.s()))
                  {
                      contentType = entry.q();
                  }
              }
              else if (entry.M())
              {
                  if (ArchiveHelpers.u(partPath, entry.s()))
                  {
                      contentType = entry.q();
                      break;
                  }
              }
            }

            // Empty when no entry matched, including when contentDefaults is empty.
            return contentType;
        }


        private async Task LoadPropertiesAsync()
        {
            // Only the list currently held is scanned; after LoadPackageAsync that is the
            // package-level list, not the recursive one.
            customProperties = new ObjectList();
            for (int k = 0; k < relationships.Count; k++)
            {
                NativeRelationship2 relationship = (NativeRelationship2)relationships[k];
                // Parts of all three property kinds feed the one customProperties list.
                if (IsPropertiesRelationship(relationship))
                {
                    // Load relationship target XML.
                    await LoadCustomPropertyAsync(relationship);
                }
            }
        }

        /// <summary>
        /// Compares h() against the fixed core, extended and custom property relationship URIs.
        /// </summary>
        private bool IsPropertiesRelationship(NativeRelationship2 relationship) // Check if the relationship points to an OOXML document properties part
        {
            return (relationship.h().Equals("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties") ||
                    relationship.h().Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties") ||
                    relationship.h().Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties"));
        }

        private async Task LoadCustomPropertyAsync(NativeRelationship2 relationship)
        {
            // Open the properties part.
            StreamWrapper stream = await OpenPartStreamAsync(relationship.q());
            // A target that isn't in the archive is skipped without error.
            if (stream == null)
            {
                return;
            }
            try
            {
                // A separate reader parses the properties part, so the owned reader's state is
                // left untouched.
                PackageReader propertiesReader = new PackageReader(null, new Object());
                propertiesReader.El(true);
                await propertiesReader.K(stream);

                NativeXmlElement element = propertiesReader.asq.G();
                while (element != null)
                {
                    NativePackageProperty2 property = new NativePackageProperty2(element);
                    customProperties.Add(property);

                    // Every element reached through K() becomes one property, until K() returns
                    // null.
                    element = element.K();
                }
            }
            finally
            {
                try
                {
                    stream.BN();
                }
                catch (IOException) {}
            }
        }

        private async Task LoadRelationshipsRecursiveAsync(String relsPath, ObjectList target)
        {
            // The set uses ordinal comparison, so paths that differ only in case count as
            // different.
            await LoadRelationshipsRecursiveAsync(relsPath, target, new HashSet<String>(StringComparer.Ordinal));
        }

        private async Task LoadRelationshipsRecursiveAsync(String relsPath, ObjectList target, HashSet<String> pending)
        {
            // Skip relationship parts that are already being loaded further up the chain.
            String key = StripLeadingSlash(relsPath);
            // The set holds only the chain of parts currently being loaded, since finally removes
            // each key after its branch is done: a cycle A to B to A stops, while a part reached
            // by two separate routes is loaded each time and its relationships appear twice.
            if (!pending.Add(key))
            {
                return;
            }
            try
            {
                ObjectList loaded = await LoadRelationshipsAsync(relsPath);
                for (int k = 0; k < loaded.Count; k++)
                {
                    NativeRelationship2 relationship = (NativeRelationship2) loaded[k];
                    target.Add(relationship);

                    // Load relationship target relationships.
                    String directory = GetDirectory(relationship.q());
                    String fileName = GetFileName(relationship.q());
                    // Recursion runs for every relationship, including targets with no .rels part;
                    // those yield an empty list because OpenPartStreamAsync returns null for them.
                    await LoadRelationshipsRecursiveAsync(directory + "/_rels/" + fileName + ".rels", target, pending);
                }
            }
            finally
            {
                pending.Remove(key);
            }
        }

        private async Task<ObjectList> LoadRelationshipsAsync(String relsPath)
        {
            ObjectList result = new ObjectList();
            StreamWrapper stream = await OpenPartStreamAsync(relsPath);
            try
            {
                if (stream != null)
                {
                    PackageReader relsReader = new PackageReader(null, new Object());
                    relsReader.El(true);
                    await relsReader.K(stream);
                    relsReader.EN("/Relationships");

                    // relsIndex is where "_rels" starts, for example 1 in "/_rels/.rels"; the base
                    // path taken from before it is forced to start with a slash and then passed to
                    // every relationship built below.
                    int relsIndex = relsPath.IndexOf("_rels", System.StringComparison.Ordinal);
                    String basePath = ArchiveHelpers.G(relsPath, 0, relsIndex);
                    if (!basePath.StartsWith("/", System.StringComparison.Ordinal))
                        basePath = "/" + basePath;

                    NativeXmlElement element = relsReader.asr.G();
                    while (element != null)
                    {
                        NativeRelationship2 relationship = new NativeRelationship2(element, basePath);
                        // Normalization needs the flag on and G() false; the
                        // RelationshipIsExternal option in ResolvePropertyAsync reports the same
                        // G().
                        if (IsNormalizingPartNames() && !relationship.G())
                        {
                            relationship.q(OpenXmlPackage.NormalizePartName(relationship.q()));
                        }
                        // The content type is resolved after any normalization, so it is matched
                        // against the normalized value.
                        relationship.M(ResolveContentType(relationship.q()));
                        result.Add(relationship);

                        element = element.K();
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.BN();
                }
            }

            return result;
        }

        private async Task LoadContentTypesAsync()
        {
            // The list is reset before opening, so a package without the content-type part ends
            // with an empty list and every type lookup returns an empty string.
            contentDefaults = new ObjectList();
            // Open [Content_Types].
            StreamWrapper stream = await OpenPartStreamAsync("/[Content_Types].xml");
            try
            {
                if (stream != null)
                {
                    PackageReader typesReader = new PackageReader(null, new Object());
                    typesReader.El(true);
                    await typesReader.K(stream);
                    NativeXmlElement element = typesReader.asq.G();
                    while (element != null)
                    {
                        ContentDefault entry = new ContentDefault(element);
                        contentDefaults.Add(entry);

                        element = element.K();
                    }

                }
            }
            finally
            {
                if (stream != null)
                {
                    try
                    {
                        stream.BN();
                    }
                    catch (IOException) {}
                }
            }
        }

        private async Task<byte[]> ReadPartBytesAsync(String partPath)
        {
            byte[] result = null;

            // ri holds an exception recorded by FireProgress during buffering; clearing it keeps a
            // failure from an earlier read from being rethrown here.
            ri = null;
            String entryName = FindPartName(partPath);
            // A missing entry returns null without touching the archive; callers decide whether
            // that is an error or a part to skip.
            if (entryName == null)
            {
                return result;
            }

            // FF(true) and R(false) are set before every read; ReplacePartAsync sets R(true) again
            // before it updates.
            archive.FF(true);
            archive.R(false);
            // collect the part data from the progress events.
            partBuffer = new ByteBuffer2();
            try
            {
                // While BQ runs, FireProgress sees a non-null partBuffer and appends each chunk to
                // it instead of passing it to the listener.
                await archive.BQ(entryName);
                result = partBuffer.y();
            }
            finally
            {
                // close the buffer.
                try
                {
                    partBuffer.BN();
                }
                catch (IOException) {}
                // Clearing partBuffer puts FireProgress back into forwarding mode, even when BQ
                // threw.
                partBuffer = null;
                // A recorded buffer failure is thrown from finally, which replaces both the result
                // and any exception already leaving BQ.
                if (ri != null) throw ri;
            }

            return result;
        }

        private async Task<StreamWrapper> OpenPartStreamAsync(String partPath)
        {
            byte[] data = await ReadPartBytesAsync(partPath);

            // Read part data, if any.
            if (data != null)
            {
                // The whole part is read into memory before the stream is built.
                return new MemoryPartStream(data);
            }

            // Null tells the loaders the part is absent, and they skip it.
            return null;
        }
        private String FindPartName(String partPath)
        {
            // Only a leading slash is removed; the rest must equal an entry name exactly, case
            // included, because FindEntry compares with Equals.
            String entryName = StripLeadingSlash(partPath);
            if (HasEntry(entryName))
            {
                return entryName;
            }
            return null;
        }

        private String StripLeadingSlash(String path)
        {
            String result = path;
            if (result.StartsWith("/", StringComparison.Ordinal))
            {
                result = result.Substring(1);
            }
            return result;
        }

        private IEntry FindEntry(String entryName)
        {
            // Linear search in archive order, so with duplicate names the earliest entry wins.
            ObjectList entries =  archive.GetEntries();
            for (int k = 0; k < entries.Count; k++)
            {
                IEntry entry = (IEntry) entries[k];
                if (entryName.Equals(entry.K()))
                {
                    return entry;
                }
            }
            return null;
        }

        private bool HasEntry(String entryName)
        {
            return FindEntry(entryName) != null;
        }

        private String GetDirectory(String path)
        {
            int slashIndex = path.LastIndexOf('/');
            // A slash only at position 0, as in "/a.xml", gives an empty directory, the same as no
            // slash at all.
            if (slashIndex > 0)
            {
                return ArchiveHelpers.G(path, 0, slashIndex);
            }
            return "";
        }

        private String GetFileName(String path)
        {
            int slashIndex = path.LastIndexOf('/');
            // A slash at position 0 still counts as a separator here; with no slash the whole path
            // is returned.
            if (slashIndex >= 0)
            {
                return ArchiveHelpers.G(path, slashIndex + 1, path.Length);
            }
            return path;
        }

        /// <summary>
        /// Password requests get no answer; the array is left as the caller passed it.
        /// </summary>
        public void FirePassword(int  index, String[] password)
      {
      }
    public void FireBeginFile(int  index, bool[] skip)
      {
        if (listener != null)
          {
          // forward the event to the user handler.
            listener.FireBeginFile(index, skip);
          }
      }
    public void FireEndFile(int  index)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireEndFile(index);
        }
    }
    /// <summary>
    /// description and fileName are joined into one message; index and ignore are not passed on, so
    /// ignore keeps whatever the caller set.
    /// </summary>
    public void FireError(String  description, int  errorCode, int  index, String  fileName, bool[] ignore)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireError(errorCode, description + " File: " + fileName);
        }
    }
    public void FireOverwrite(String[] fileName, bool[] overwrite)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireOverwrite(fileName, overwrite);
        }
    }
    public void FireProgress(byte[] data, String fileName, long  bytesProcessed, int  percentProcessed)
      {
          // Buffering mode lasts only for the duration of ReadPartBytesAsync, so the listener gets
          // no progress events for parts the package reads internally.
          if (partBuffer != null)
          {
              // set the PartData.
              try
              {
                  partBuffer.BE(data);
              }
              catch (IOException e)
              {
                  // The failure is only recorded, and ReadPartBytesAsync throws it after BQ
                  // returns; a later failure in the same read overwrites an earlier one.
                  ri = new ArchiveException(e);
              }
          }
          else if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireProgress(data, fileName, bytesProcessed, percentProcessed);
        }
    }
    /// <summary>
    /// Status reports reach the listener through its error callback, with the code passed
    /// unchanged.
    /// </summary>
    public override void RaiseStatus(int  code, String  description)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireError(code, description);
        }
    }
    public void RaiseOpen(String  text)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireCharacters(text);
        }
    }
    public void RaiseClose(String  text)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireComment(text);
        }
    }
    public void RaiseCopy(String  namespaceUri, String  element, String  qualifiedName, bool  isEmpty)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireEndElement(namespaceUri, element, qualifiedName, isEmpty);
        }
    }
    public void RaiseRemove(String  prefix)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireEndPrefixMapping(prefix);
        }
    }
    public void RaiseListing(String  entity, String[] value)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireEvalEntity(entity, value);
        }
    }
    public void RaiseMkdir(String  text)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireIgnorableWhitespace(text);
        }
    }
    public void RaiseRmdir(String  text)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireMeta(text);
        }
    }
    public void RaiseChmod(String  text)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FirePI(text);
        }
    }
    public void RaiseRename(String first, String second)
    {
            if (listener != null)
            {
                RaiseRename(first, second);
            }
    }
    public void RaiseMove(String  namespaceUri, String  element, String  qualifiedName, bool  isEmpty)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireStartElement(namespaceUri, element, qualifiedName, isEmpty);
        }
    }
    public void RaiseLink(String  prefix, String  uri)
      {
      if (listener != null)
        {
        // forward the event to the user handler.
          listener.FireStartPrefixMapping(prefix, uri);
        }
    }
    
    /// <summary>
    /// Lets the async override reach the base implementation.
    /// </summary>
    private Task<String> BaseResolvePropertyAsync(OptionRequest request) => base.ResolvePropertyAsync(request);

    /// <summary>
    /// Null until LoadPackageAsync runs and again after ClosePackageAsync; part reads and
    /// ReplacePartAsync depend on it.
    /// </summary>
    private ZipArchive archive;
    private String filePath;
    private ObjectList relationships;
    private ObjectList customProperties;
    private ObjectList contentDefaults;
    /// <summary>
    /// partName and partData together form the current-part selection, which LoadPackageAsync and
    /// ClosePackageAsync clear.
    /// </summary>
    private String partName = "";
    private byte[] partData = EmptyBytes.qb;
    private PackageReader reader = null;
    private IArchiveListener listener = null;
    /// <summary>
    /// Non-null only inside ReadPartBytesAsync; whether it is set decides if FireProgress buffers
    /// or forwards.
    /// </summary>
    private ByteBuffer2 partBuffer = null;
    bool normalizePartNames = true;
  }

}
