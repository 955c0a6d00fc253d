/*
 * Rebuilds an XML node tree from a binary file or stream and hands its root to a DocumentLoader. A
 * two-byte signature is checked first, then node records are read recursively. Each record holds a
 * qualified name, a namespace URI and text as length-prefixed strings, then a counted list of
 * attributes and a counted list of child records. Each distinct prefix and URI pair met along the
 * way is added once to a namespace list that every created node shares. The sync and async paths
 * mirror each other step for step, and the public methods report any failure as a MailException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common;
using Annotations;

namespace TlsHandshake {
    /// <summary>
    /// Keeps read state per instance (the integer buffer and the namespace list), so one instance
    /// should read one stream at a time.
    /// </summary>
    internal class ArchiveReader
    {
        /// <summary>
        /// Width in bytes of every integer field in the format, whether a count or a string length.
        /// </summary>
        internal const int IntByteCount = 4;
        /// <summary>
        /// Reused by ReadInt and ReadIntAsync for every integer, so reads on the same instance must
        /// not overlap.
        /// </summary>
        private byte[] intBuffer = new byte[4];
        /// <summary>
        /// Nothing here clears this list, so a second read by the same instance starts with the
        /// pairs from the first; every XmlNode built is given this same list.
        /// </summary>
        private ObjectList namespaces = new ObjectList();

        public async Task ReadFileAsync(DocumentLoader loader, String path)
        {
            StreamAdapter stream = null;

            try 
            {
                // The file is opened read-only with shared read access; an open failure is wrapped
                // as a MailException before any byte is read.
                stream = StreamAdapter.Wrap(LocalFile.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            catch (System.Exception ex)
            {
                throw new MailException(ex);
            }

            // Passing true hands the stream to ReadStreamAsync, whose finally block closes it.
            await ReadStreamAsync(loader, stream, true).ConfigureAwait(false);
        }

        public void ReadFile(DocumentLoader loader, String path)
        {
            StreamAdapter stream = null;

            try 
            {
                stream = StreamAdapter.Wrap(LocalFile.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            catch (System.Exception ex)
            {
                throw new MailException(ex);
            }

            // Passing true makes ReadStream close the stream once the tree is read or the read
            // fails.
            ReadStream(loader, stream, true);
        }

        public async Task ReadStreamAsync(DocumentLoader loader, StreamAdapter stream, bool closeStream)
        {
            try
            {
                // The signature is checked before the loader is touched, so a bad file leaves the
                // loader unchanged.
                await ValidateSignatureAsync(stream).ConfigureAwait(false);
                // The loader is advanced once before DOM building is switched on; the sync path
                // calls ResetParser at this point instead.
                await loader.ParseNextAsync().ConfigureAwait(false);
                loader.SetBuildDom(true);
                // Only the root record and its subtree are consumed; any bytes after it stay
                // unread.
                loader.SetRootNode(await ReadNodeAsync(stream, loader, null).ConfigureAwait(false));
            }
            catch (System.Exception ex)
            {
                // Any exception, including the MailException from the signature check or an
                // EndOfStreamException from a short integer read, is wrapped in a new
                // MailException.
                throw new MailException(ex);
            }
            finally
            {
                // Only a stream the caller handed over is closed; an IOException on close is
                // swallowed so it cannot replace the result or the exception already in flight.
                if (closeStream && stream != null)
                {
                    try 
                    {
                        stream.Close();
                    }
                    catch (System.IO.IOException) {}
                }
            }
        }

        public void ReadStream(DocumentLoader loader, StreamAdapter stream, bool closeStream)
        {
            try
            {
                ValidateSignature(stream);
                loader.ResetParser();
                loader.SetBuildDom(true);
                loader.SetRootNode(ReadNode(stream, loader, null));
            }
            catch (System.Exception ex)
            {
                throw new MailException(ex);
            }
            finally
            {
                if (closeStream && stream != null)
                {
                    try 
                    {
                        stream.Close();
                    }
                    catch (System.IO.IOException) {}
                }
            }
        }

        /// <summary>
        /// Makes one read of two bytes and expects 7 then 2; a read that returns fewer bytes fails
        /// the same way as wrong bytes, with code 204.
        /// </summary>
        private void ValidateSignature(StreamAdapter stream)
        {
            byte[] signature = new byte[2];
            Boolean valid = stream.ReadInto(signature, 0, signature.Length) == signature.Length;

            if (valid)
            {
                valid = signature[0] == 7 && signature[1] == 2;
            }

            if (!valid)
            {
                throw new MailException(204, "Invalid signature found in file");
            }
        }

        /// <summary>
        /// Async twin of ValidateSignature with the same two-byte rule and error code.
        /// </summary>
        private async Task ValidateSignatureAsync(StreamAdapter stream)
        {
            byte[] signature = new byte[2];
            Boolean valid = await stream.ReadAsyncRange(signature, 0, signature.Length).ConfigureAwait(false) == signature.Length;

            if (valid)
            {
                valid = signature[0] == 7 && signature[1] == 2;
            }

            if (!valid)
            {
                throw new MailException(204, "Invalid signature found in file");
            }
        }

        /// <summary>
        /// Fields are read in a fixed order: name, URI, text, attributes, child count, then each
        /// child. A child's whole subtree is therefore read before its next sibling. For example, a
        /// root with one leaf child is laid out as root name, URI, text, 0 attributes, count 1,
        /// then the leaf's name, URI, text, 0 attributes, count 0.
        /// </summary>
        private XmlNode ReadNode(StreamAdapter stream, DocumentLoader loader, XmlNode parent)
        {
            String qualifiedName = ReadString(stream);
            String namespaceUri = ReadString(stream);
            QualifiedName name = ParseQualifiedName(loader, qualifiedName, namespaceUri);
            String content = ReadString(stream);
            ObjectList attributes = ReadAttributes(stream, loader);
            XmlNode node = new XmlNode(parent, name, attributes, namespaces, 0, 0);
            node.AppendContent(content);

            // A child count of zero or below yields a leaf.
            for (int childCount = ReadInt(stream), i = 0; i < childCount; i++)
            {
                XmlNode child = ReadNode(stream, loader, node);
                node.AppendChild(child);
            }

            return node;
        }

        /// <summary>
        /// Async twin of ReadNode; it must read the fields in the same order or the stream loses
        /// alignment.
        /// </summary>
        private async Task<XmlNode> ReadNodeAsync(StreamAdapter stream, DocumentLoader loader, XmlNode parent)
        {
            String qualifiedName = await ReadStringAsync(stream).ConfigureAwait(false);
            String namespaceUri = await ReadStringAsync(stream).ConfigureAwait(false);
            QualifiedName name = ParseQualifiedName(loader, qualifiedName, namespaceUri);
            String content = await ReadStringAsync(stream).ConfigureAwait(false);
            ObjectList attributes = await ReadAttributesAsync(stream, loader).ConfigureAwait(false);
            XmlNode node = new XmlNode(parent, name, attributes, namespaces, 0, 0);
            node.AppendContent(content);
            int count = await ReadIntAsync(stream).ConfigureAwait(false);

            for (int i = 0, childCount = count; i < childCount; ++i)
            {
                XmlNode child = await ReadNodeAsync(stream, loader, node).ConfigureAwait(false);
                node.AppendChild(child);
            }

            return node;
        }

        /// <summary>
        /// An attribute list is a count followed by that many attribute records; a count of zero or
        /// below gives an empty list.
        /// </summary>
        private ObjectList ReadAttributes(StreamAdapter stream, DocumentLoader loader) {
            int count = ReadInt(stream);
            ObjectList attributes = new ObjectList();

            for (int i = 0; i < count; i++)
            {
                attributes.Add(ReadAttribute(stream, loader));
            }

            return attributes;
        }

        private async Task<ObjectList> ReadAttributesAsync(StreamAdapter stream, DocumentLoader loader) {
            int count = await ReadIntAsync(stream).ConfigureAwait(false);
            ObjectList attributes = new ObjectList();

            for (int i = 0; i < count; i++)
            {
                attributes.Add(await ReadAttributeAsync(stream, loader).ConfigureAwait(false));
            }

            return attributes;
        }

        /// <summary>
        /// An attribute record is name, URI, then value; its prefix is registered in the shared
        /// namespace list just as element names are.
        /// </summary>
        private AttributeEntry2 ReadAttribute(StreamAdapter stream, DocumentLoader loader) {
            String qualifiedName = ReadString(stream);
            String namespaceUri = ReadString(stream);
            QualifiedName name = ParseQualifiedName(loader, qualifiedName, namespaceUri);
            String value = ReadString(stream);
            return new AttributeEntry2(name.LocalName, name.NamespaceUri, name.Prefix, value);
         }

        private async Task<AttributeEntry2> ReadAttributeAsync(StreamAdapter stream, DocumentLoader loader) {
            String qualifiedName = await ReadStringAsync(stream).ConfigureAwait(false);
            String namespaceUri = await ReadStringAsync(stream).ConfigureAwait(false);
            QualifiedName name = ParseQualifiedName(loader, qualifiedName, namespaceUri);
            String value = await ReadStringAsync(stream).ConfigureAwait(false);
            return new AttributeEntry2(name.LocalName, name.NamespaceUri, name.Prefix, value);
         }

        /// <summary>
        /// A length of 0 returns "" without touching the stream; a negative length makes ReadBytes
        /// throw InvalidDataException.
        /// </summary>
        private String ReadString(StreamAdapter stream) {
            int length = ReadInt(stream);

            if (length == 0)
            {
                return "";
            }

            byte[] buffer = ReadBytes(stream, length);
            return StringUtil.DecodeString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads in chunks until the length is met. For example, a length of 20000 reads 8192,
        /// 8192, then 3616 bytes.
        /// </summary>
        private byte[] ReadBytes(StreamAdapter stream, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException("Invalid length found in file");
            }

            using (MemoryStream data = new MemoryStream())
            {
                // The chunk is capped at 8192 bytes, so a large length field does not allocate its
                // whole size up front.
                byte[] chunk = new byte[Math.Min(length, 8192)];
                int remaining = length;

                while (remaining > 0)
                {
                    int read = stream.ReadInto(chunk, 0, Math.Min(remaining, chunk.Length));

                    // If the stream ends early, the bytes gathered so far are returned, so the
                    // string can be shorter than its length field.
                    if (read <= 0)
                    {
                        break;
                    }

                    data.Write(chunk, 0, read);
                    remaining -= read;
                }

                return data.ToArray();
            }
        }

        /// <summary>
        /// Async twin of ReadBytes with the same chunking and early-end behaviour.
        /// </summary>
        private async Task<byte[]> ReadBytesAsync(StreamAdapter stream, int length)
        {
            if (length < 0)
            {
                throw new InvalidDataException("Invalid length found in file");
            }

            using (MemoryStream data = new MemoryStream())
            {
                byte[] chunk = new byte[Math.Min(length, 8192)];
                int remaining = length;

                while (remaining > 0)
                {
                    int read = await stream.ReadAsyncRange(chunk, 0, Math.Min(remaining, chunk.Length)).ConfigureAwait(false);

                    if (read <= 0)
                    {
                        break;
                    }

                    data.Write(chunk, 0, read);
                    remaining -= read;
                }

                return data.ToArray();
            }
        }

        /// <summary>
        /// Async twin of ReadString, with the same empty-string shortcut for length 0.
        /// </summary>
        private async Task<String> ReadStringAsync(StreamAdapter stream) {
            int length = await ReadIntAsync(stream).ConfigureAwait(false);

            if (length == 0)
            {
                return "";
            }

            byte[] buffer = await ReadBytesAsync(stream, length).ConfigureAwait(false);
            return StringUtil.DecodeString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Splits only at a colon past the first character. For example, "x:item" gives prefix "x"
        /// and local name "item", while ":item" and "item" keep the whole text as the local name
        /// with prefix "".
        /// </summary>
        private QualifiedName ParseQualifiedName(DocumentLoader loader, String qualifiedName, String namespaceUri)
        {
            String localName = qualifiedName;
            int colon = qualifiedName.IndexOf(':');
            String prefix = "";

            if (colon > 0)
            {
                prefix = StringUtil.Substring(qualifiedName, 0, colon);
                localName = StringUtil.SubstringFrom(qualifiedName, colon + 1);
            }

            // Registration happens for every name parsed, element or attribute, before the name is
            // returned.
            RegisterNamespace(prefix, namespaceUri);
            return new QualifiedName(prefix, localName, namespaceUri, qualifiedName);
        }

        /// <summary>
        /// Uses a linear scan that skips exact prefix-and-URI matches; the same prefix bound to a
        /// different URI is added as a separate entry.
        /// </summary>
        private void RegisterNamespace(String prefix, String namespaceUri)
        {
            for (int i = 0; i < namespaces.Count; i++)
            {
                XmlNamespace ns = (XmlNamespace)namespaces[i];

                if (prefix.Equals(ns.GetPrefix()) && namespaceUri.Equals(ns.GetUri())) 
                {
                    return;
                }
            }

            namespaces.Add(new XmlNamespace(namespaceUri, prefix));
        }

        /// <summary>
        /// Loops because one ReadInto call may return fewer than four bytes; a read of zero or less
        /// throws EndOfStreamException rather than returning a partial value.
        /// </summary>
        private int ReadInt(StreamAdapter stream)
        {
            int total = 0;

            while (total < IntByteCount)
            {
                int read = stream.ReadInto(intBuffer, total, IntByteCount - total);

                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }

                total += read;
            }

            // The four collected bytes are turned into the integer by StringUtil.ReadInt32.
            return StringUtil.ReadInt32(intBuffer, 0, 4);
        }

        /// <summary>
        /// Async twin of ReadInt; it shares intBuffer, so it must not run alongside another integer
        /// read on this instance.
        /// </summary>
        private async Task<int> ReadIntAsync(StreamAdapter stream)
        {
            int total = 0;

            while (total < IntByteCount)
            {
                int read = await stream.ReadAsyncRange(intBuffer, total, IntByteCount - total).ConfigureAwait(false);

                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }

                total += read;
            }

            return StringUtil.ReadInt32(intBuffer, 0, 4);
        }
    }
}
