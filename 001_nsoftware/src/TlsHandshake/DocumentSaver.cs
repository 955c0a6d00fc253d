/*
 * Serializes an XML node tree from a DocumentLoader into a binary file. SaveToFileAsync opens the
 * file, writes a two-byte version header, and then walks the tree depth-first from the root. For
 * each node it writes the name, value and content, then its attributes, then its children. Strings
 * and counts go through WriteStringAsync and WriteIntAsync, so every field is a length or count
 * prefix followed by its data.
 */
namespace TlsHandshake {
	using Common;
	using System.Threading.Tasks;

	internal class DocumentSaver {
		public const byte VersionMajor = 7;
		public const byte VersionMinor = 0x02;

		/// <summary>
		/// FileMode.Create truncates any existing file. Any failure while writing is rethrown as
		/// MailException, and the stream is closed in every case.
		/// </summary>
		public async Task SaveToFileAsync(DocumentLoader e, string o) {
			StreamAdapter stream = StreamAdapter.Wrap(LocalFile.Open(o, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read));
			try {
				await WriteHeaderAsync(stream).ConfigureAwait(false);
				XmlNode root = e.RootNode;
				await WriteNodeAsync(stream, root).ConfigureAwait(false);
			}
			catch (System.Exception ex) {
				throw new MailException(ex);
			}
			finally {
				if (stream != null) {
					// An IOException from Close is swallowed so that it cannot replace the
					// original exception or the successful result.
					try {
						stream.Close();
					}
					catch (System.IO.IOException) {
					}
				}
			}
		}

		public void NotifyStreamReady(DocumentLoader e, StreamAdapter o) { }

		private async Task WriteHeaderAsync(StreamAdapter e) {
			byte[] header = [VersionMajor, VersionMinor];
			await e.WriteAsync(header, 0, header.Length).ConfigureAwait(false);
		}

		private async Task WriteNodeAsync(StreamAdapter e, XmlNode o) {
			await WriteStringAsync(e, o.GetName5()).ConfigureAwait(false);
			await WriteStringAsync(e, o.GetValue()).ConfigureAwait(false);
			await WriteStringAsync(e, o.GetContent()).ConfigureAwait(false);
			// Each count is written before its items, so a reader knows how many attributes and
			// children to read before it recurses.
			await WriteIntAsync(e, o.attributes.Count).ConfigureAwait(false);
			int index = 0;
			while (index < o.attributes.Count) {
				AttributeEntry2 attribute = (AttributeEntry2)(o.attributes[index]);
				await WriteAttributeAsync(e, attribute).ConfigureAwait(false);
				index++;
			}
			await WriteIntAsync(e, o.CountChildren()).ConfigureAwait(false);
			XmlNode child = o.GetFirstChild();
			while (child != null) {
				await WriteNodeAsync(e, child).ConfigureAwait(false);
				child = child.GetNextSibling();
			}
		}

		private async Task WriteNamespaceAsync(StreamAdapter e, XmlNamespace o) {
			await WriteStringAsync(e, o.GetPrefix()).ConfigureAwait(false);
			await WriteStringAsync(e, o.GetUri()).ConfigureAwait(false);
		}

		private async Task WriteAttributeAsync(StreamAdapter e, AttributeEntry2 o) {
			string prefix = o.GetPrefix();
			// A non-empty prefix is stored joined as "prefix:localName"; otherwise only the local
			// name is written.
			if (prefix != null && prefix.Length > 0) {
				await WriteStringAsync(e, prefix + ":" + o.GetLocalName()).ConfigureAwait(false);
			} else {
				await WriteStringAsync(e, o.GetLocalName()).ConfigureAwait(false);
			}
			await WriteStringAsync(e, o.GetNamespaceUri()).ConfigureAwait(false);
			await WriteStringAsync(e, o.GetValue()).ConfigureAwait(false);
		}

		private async Task WriteStringAsync(StreamAdapter e, string o) {
			// Null and empty strings both serialize as a bare zero length, so they read back
			// identically.
			if (o == null || o.Length == 0) {
				await WriteIntAsync(e, 0).ConfigureAwait(false);
				return;
			}
			// The prefix is the string's character count, and it is written before the bytes from
			// StringUtil.GetBytes.
			await WriteIntAsync(e, o.Length).ConfigureAwait(false);
			byte[] bytes = StringUtil.GetBytes(o);
			await e.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
		}

		private async Task WriteIntAsync(StreamAdapter e, int o) {
			byte[] bytes = StringUtil.IntToBytes(o);
			await e.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
		}
	}
}
