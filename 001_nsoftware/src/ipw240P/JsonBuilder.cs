/*
 * Builds JSON text in a buffer by appending tokens, with needsComma tracking whether a separator
 * is due before the next name or value. Write is the entry point: it sorts JsonField items by
 * path, and WritePath starts only the objects and arrays that differ from the previous field's
 * path and ends the rest. Each value is then written quoted or bare by its kind. ToBytes converts
 * the buffer at the end.
 */
using System;
using System.IO;

namespace ipw240P {
	internal sealed class JsonBuilder : euQ {
		public byte[] ToBytes () {
			return euT.JN(buffer.vT());
		}

		private bool needsComma = false;
		private euH buffer = new euH();

		public void StartObject () {
			if (needsComma)
				buffer.aD(',');
			buffer.aD('{');
			// A new container starts with no pending comma; ending one sets the flag so the next
			// sibling gets a separator.
			needsComma = false;
		}

		public void EndObject () {
			buffer.aD('}');
			needsComma = true;
		}

		public void StartArray () {
			if (needsComma)
				buffer.aD(',');
			buffer.aD('[');
			needsComma = false;
		}

		public void EndArray () {
			buffer.aD(']');
			needsComma = true;
		}

		public void WriteName (string name) {
			if (needsComma)
				buffer.aD(',');
			// Clearing the flag after a name lets the value follow the colon directly.
			needsComma = false;
			buffer.aD('"');
			buffer.aj(name);
			buffer.aj("\":");
		}

		public void WriteString (string value) {
			WriteValue(value, true);
		}

		public void WriteValue (string value, bool quoted) {
			if (needsComma)
				buffer.aD(',');
			if (quoted)
				buffer.aD('"');
			buffer.aj(value);
			if (quoted)
				buffer.aD('"');
			needsComma = true;
		}

		public byte[] Write (eaa fields) {
			StartObject();

			if (fields.Count > 0) {
				Sort(fields);

				eaa openParts = new eaa();
				for (int i = 0; i < fields.Count; i++) {
					JsonField field = (JsonField)fields[i];

					WritePath(field.Path, openParts);
					// Kinds 0, 1, 3, 4 and 5 are written bare; any other kind is quoted as a
					// string.
					switch (field.Kind) {
						case 0:
						case 1:
						case 3:
						case 4:
						case 5:
							WriteValue(field.Value, false);
							break;
						default: // string
							WriteString(field.Value);
							break;
					}
				}

				// Open parts beyond the first are ended innermost first; the root object is ended
				// by the EndObject below.
				while (openParts.Count > 1) {
					JsonPathPart part = (JsonPathPart)openParts[openParts.Count - 1];
					if (part.IsArray()) {
						EndArray();
					} else if (part.IsObject())
						EndObject();
					openParts.RemoveAt(openParts.Count - 1);
				}
			}
			EndObject();

			return ToBytes();
		}

		// Bubble sort
		private void Sort (eaa list) {
			// Stable bubble sort by ordinal path that stops after a pass with no swap; equal paths
			// keep their input order.
			if (list == null || list.Count <= 1)
				return;

			int last = list.Count - 1;
			bool swapped = false;
			for (int i = 0; i < last; i++) {
				swapped = false;
				for (int j = last; j > i; j--) {
					string current = ((JsonField)list[j]).Path;
					string previous = ((JsonField)list[j - 1]).Path;
					if (string.Compare(current, previous, System.StringComparison.Ordinal) < 0) {
						object item = list[j];
						list.RemoveAt(j);
						list.s(item, j - 1);
						swapped = true;
					}
				}
				if (!swapped)
					return;
			}
		}

		//json nested JSON objects and arraies
		private void WritePath (string path, eaa openParts) {
			if (Myg.XH(path)) {
				throw new euS(906, "Name cannot be empty.");
			}

			// The '/json' prefix, compared case-insensitively, is handled only when it is the
			// whole path or is followed by '/', so '/jsonx' is left alone.
			if (path.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("/json", System.StringComparison.Ordinal) && (path.Length == 5 || path[5] == '/'))
				path = euT.JC(path, 5);

			string[] parts = euT.Cm(path, "/");

			int depth;
			// depth counts leading parts equal to the names of the open parts, which is how much
			// of the previous path is shared.
			for (depth = 0; depth < openParts.Count && depth < parts.Length; depth++) {
				if (!Myg.k(parts[depth], ((JsonPathPart)openParts[depth]).GetName())) {
					break;
				}
			}

			bool continueArray = false;
			// Unshared parts are popped, and every popped part except the outermost ends its
			// container. The outermost one stays open and only records whether it was an array.
			// Example: after 'Tags/[1]', the path 'Tags/[2]' pops '[1]' with continueArray true,
			// so '[2]' goes into the same array after a comma.
			while (openParts.Count > depth) {
				JsonPathPart last = (JsonPathPart)openParts[openParts.Count - 1];
				if (openParts.Count - depth > 1) {
					if (last.IsArray()) {
						EndArray();
					} else if (last.IsObject())
						EndObject();
				} else {
					continueArray = last.IsArray();
				}
				openParts.RemoveAt(openParts.Count - 1);
			}

			int added = 0;
			for (; depth < parts.Length; depth++) {
				// A part is an object member only when the path has more than one part; a
				// single-part path yields a plain name.
				JsonPathPart part = new JsonPathPart(parts[depth], parts.Length > 1);

				// An array part starts a new array unless it is the first one added and continues
				// the array left open. An object part starts a new object only when it is not the
				// first added, since the first goes into the container left open above.
				if (part.IsArray()) {
					if (added > 0 || !continueArray)
						this.StartArray();
				} else {
					if (added > 0)
						StartObject();
					WriteName(part.GetName());
				}

				added++;
				openParts.Add(part);
			}
		}
	}
}
