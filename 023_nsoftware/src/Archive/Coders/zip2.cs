/*
 * Holds per-entry archive metadata with conversions between millisecond Unix times and
 * 100-nanosecond file times, and serializes a DomNode tree to an XML string.
 */
using System;
using System.IO;
using System.Xml;

namespace Archive.Coders {
	// INTERNAL

	internal class ArchiveEntry {
		#region Declarations
		/// <summary>
		/// Milliseconds from 1601 to 1970, computed on first use; 0 marks it as not yet computed.
		/// </summary>
		private static long epochOffset;
		public string name = "";
		public bool hasCreationTime;
		public int attributes;
		public bool isDirectory;
		public long size;
		public int index;
		public bool isAnti;
		public bool hasAttributes;
		public ArchiveCore.ByteStream content;
		public long crc;
		public int folderIndex;
		public long creationTime;
		public long accessTime;
		public long writeTime;
		public long packSize;
		#endregion

		public bool HasData() {
			return !isDirectory && size > 0;
		}

		/// <summary>
		/// Converts milliseconds since 1970 to 100-nanosecond units since 1601: time 0 gives
		/// 11644473600000 * 10000 = 116444736000000000.
		/// </summary>
		public static long ToFileTime(long time) {
			long offset;
			offset = GetEpochOffset();

			return (time + offset) * 10000;
		}

		/// <summary>
		/// Reverses ToFileTime; the division truncates any sub-millisecond part.
		/// </summary>
		public static long FromFileTime(long fileTime) {
			long offset;

			offset = GetEpochOffset();

			return (fileTime / 10000) - offset;
		}

		/// <summary>
		/// Activator creates the runtime type, so subclasses clone as themselves; a type without a
		/// public parameterless constructor fails and is wrapped in ArchiveException.
		/// </summary>
		public object Clone() {
			try {
				ArchiveEntry copy;

				copy = (ArchiveEntry)Activator.CreateInstance(GetType());

				copy.isDirectory = isDirectory;
				copy.name = name;
				copy.folderIndex = folderIndex;
				copy.attributes = attributes;
				copy.hasCreationTime = hasCreationTime;
				copy.index = index;
				copy.isAnti = isAnti;
				copy.size = size;
				copy.content = content;
				copy.packSize = packSize;
				copy.creationTime = creationTime;
				copy.accessTime = accessTime;
				copy.writeTime = writeTime;
				copy.hasAttributes = hasAttributes;
				copy.crc = crc;

				return copy;
			} catch (Exception ex) {
				throw new ArchiveException(ex);
			}
		}

		private static long GetEpochOffset() {
			if (epochOffset == 0) {
				int one = 1;

				DateTime unixEpoch = new DateTime(1970, one, one, 0, 0, 0, DateTimeKind.Utc);
				DateTime fileTimeEpoch = new DateTime(1601, one, one, 0, 0, 0, DateTimeKind.Utc);
				epochOffset = (long)(unixEpoch - fileTimeEpoch).TotalMilliseconds;
			}

			return epochOffset;
		}
	}

	internal class XmlDocumentWriter {
		#region Methods
		private static XmlWriter CreateWriter(TextWriter target) {
			return XmlWriter.Create(target);
		}

		/// <summary>
		/// Flush runs in the finally block so whatever the writer buffered reaches the StringWriter
		/// before its text is read.
		/// </summary>
		public static string WriteToString(DomNode node) {
			TextWriter text = new StringWriter();
			XmlWriter writer = CreateWriter(text);

			try {
				WriteElement(node, writer);
			} finally {
				writer.Flush();
			}

			return text.ToString();
		}

		/// <summary>
		/// Writes the attributes, then the child elements recursively, then the node's own text
		/// after the children, then closes the element.
		/// </summary>
		private static void WriteElement(DomNode node, XmlWriter writer) {
			writer.WriteStartElement(node.GetPrefix(), node.GetLocalName(), node.GetNamespace());

			for (int i = 0; i < node.Attributes.Count; i++) {
				XmlAttribute attribute = (XmlAttribute)node.Attributes[i];
				writer.WriteAttributeString(attribute.Prefix, attribute.LocalName, attribute.NamespaceURI, attribute.Value);
			}

			DomNode child;

			for (child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
				WriteElement(child, writer);

			writer.WriteString(node.GetText());

			writer.WriteEndElement();
		}
		#endregion
	}
}
