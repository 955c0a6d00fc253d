/*
 * Reads an OPC-style zip package. NI opens the archive, then loads [Content_Types].xml, the root
 * /_rels/.rels and the property parts those relationships point to. Later calls act on the part
 * named by partName: Nk reads its relationships, NA its bytes, Nc parses it into xml, and Nh
 * replaces it with partData through a temporary file. Every part read goes through ReadPartBytes,
 * which sets evTempStream so that FireProgress collects the bytes from archive.YT instead of
 * reporting them as progress. Other events reach evCallbacks only when the constructor got a DOt,
 * and NI must run before any part is read.
 */
using System;
using System.Collections.Generic;

using nsoftware.System.IO;

namespace ipz220c {
	/// <summary>Implementation of the core functionality of the OPC class.</summary>
	internal sealed class DDk : ZH, DkO, DON, DVA {
		/// <summary>
		/// Set by NI and cleared by Np; every part lookup and read dereferences it, so those need
		/// NI first.
		/// </summary>
		private DDm archive;
		private string packageFile;
		private DGp relationships;
		private DGp coreProperties;
		private DGp contentTypes;
		/// <summary>
		/// Non-null only while ReadPartBytes is extracting an entry; FireProgress uses that to
		/// decide whether to buffer bytes or forward progress.
		/// </summary>
		private DGC evTempStream;
		private string partName = "";
		/// <summary>
		/// Kept non-null: the setter L turns null into ZN.dve.
		/// </summary>
		private byte[] partData = ZN.dve;
		private Zt xml = null;
		private DOt evCallbacks = null;
		/// <summary>
		/// When true, ReadRelationships passes each internal target through NormalizeUri.
		/// </summary>
		private bool normalizePartName = true;

		/// <summary>Initializes the DOPCCore class.</summary>
		public DDk(object control, object cs) : base(cs) {
			// Any other control object leaves evCallbacks null, and forwarded events are then
			// dropped.
			if (control is DOt) {
				evCallbacks = (DOt)control;
			}
			xml = new Zt(this, this);
			xml.z(true);
		}

		// Methods

		public string L() {
			return packageFile;
		}
		public void m(string value) {
			packageFile = value;
		}

		/// <summary>Gets the Relationships property.</summary>
		public DGp B() {
			return relationships;
		}

		/// <summary>Gets the core properties of the package.</summary>
		public DGp o() {
			return coreProperties;
		}

		/// <summary>Gets the ContentTypes property.</summary>
		public DGp G() {
			return contentTypes;
		}

		/// <summary>Gets the PartName property.</summary>
		public string k() {
			return partName;
		}
		/// <summary>Sets the PartName property.</summary>
		public void J(string value) {
			partName = value;
			// Null becomes "" so that Nk, Nc and Nt can call StartsWith and Length without checks.
			if (partName == null) partName = "";
		}

		/// <summary>Gets the PartData property.</summary>
		public byte[] t() {
			return partData;
		}
		/// <summary>Sets the PartData property.</summary>
		public void L(byte[] value) {
			partData = value;
			if (partData == null) partData = ZN.dve;
		}

		public DGp A() {
			return xml.rr();
		}

		public bool e() {
			return xml.rK();
		}
		public void t(bool value) {
			xml.xC(value);
		}

		public DGp V() {
			return xml.s();
		}

		public DGp x() {
			return xml.rC();
		}

		public string Q() {
			return xml.rW();
		}
		public string m() {
			return xml.rW();
		}

		public string NY() {
			return xml.rv();
		}

		public string NN() {
			return xml.ru();
		}

		public string NL() {
			return xml.rt();
		}

		public string NB() {
			return xml.rH();
		}
		public void H(string value) {
			xml.xt(value);
		}

		public string No() {
			return xml.rL();
		}

		/// <summary>Gets the NormalizePartName property.</summary>
		public bool NG() {
			return normalizePartName;
		}
		/// <summary>Sets the NormalizePartName property.</summary>
		public void r(bool value) {
			normalizePartName = value;
		}

		/// <summary>Reads the package this component is associated with.</summary>
		public void NI() {
			try {
				this.archive = new DDm(this, this);
				this.archive.Yh(packageFile);
				this.archive.Yh();

				// Resets the current part so nothing from a previously opened package carries
				// over.
				partName = "";
				partData = ZN.dve;

				// Load main relationships
				LoadContentTypes();
				// Content types are loaded before this line because ReadRelationships looks up
				// each target's content type. Core properties come after it because
				// LoadCoreProperties walks this list.
				this.relationships = ReadRelationships("/_rels/.rels");
				LoadCoreProperties();

			} catch (System.IO.IOException ex) {
				throw new Zy(ex);
			}
		}
		/// <summary>Closes the package this component is associated with.</summary>
		public void Np() {
			// A second Np call, or one made before NI, skips this block because the field is null.
			if (this.archive != null) {
				this.archive.YZ();
				this.archive = null;
			}

			xml.A();
			partName = "";
			partData = ZN.dve;
		}

		/// <summary>Loads all relationships of the package recursively.</summary>
		public void NU() {
			try {
				// Replaces the root-only list with a flat list of every relationship reachable
				// from the root.
				this.relationships = new DGp();
				this.LoadRelationshipsRecursive("/_rels/.rels", this.relationships);
			} catch (System.IO.IOException ex) {
				throw new Zy(ex);
			}
		}

		/// <summary>Gets one part's relationships.</summary>
		public void Nk() {
			if (partName == null) partName = "";

			// Removes only one leading '/' or '\\', and it changes the stored part name itself.
			if (partName.StartsWith("/", StringComparison.Ordinal) || partName.StartsWith("\\", StringComparison.Ordinal)) {
				partName = partName.Substring(1);
			}
			try {
				if (partName.Length > 0) {
					// For "word/document.xml" this reads "word/_rels/document.xml.rels"; a name
					// with no '/' gives an empty directory.
					string uri = GetDirectory(partName);
					string file = GetFileName(partName);
					this.relationships = ReadRelationships(uri + "/_rels/" + file + ".rels");
				} else {
					// An empty part name means the package-level relationships.
					this.relationships = ReadRelationships("/_rels/.rels");
				}
			} catch (System.IO.IOException ex) {
				throw new Zy(ex);
			}
		}


		/// <summary>Parses the current part's XML.</summary>
		public void Nc() {
			// The parser is cleared first, so an empty part name leaves nothing parsed.
			xml.A();
			DGm stream = null;
			try {
				if (partName.Length > 0) {
					stream = OpenPart(partName);
					xml.s(stream);
				}
			} finally {
				if (stream != null) {
					try {
						// Close errors are swallowed so they cannot replace an exception thrown by
						// the parse.
						stream.Yb();
					} catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>Returns the value of the core property with the given name and namespace URI.</summary>
		public string V(string s, string s1) {
			DDp relType = FindCoreProperty(s, s1);
			// A missing property yields "" rather than null.
			if (relType == null) return "";
			return relType.m();
		}

		/// <summary>Gets the content type of the current part.</summary>
		public string Nt() {
			return GetContentType(partName);
		}

		/// <summary>Reads a part from a package file.</summary>
		public void NA() {
			byte[] data = null;
			// For "/word/../word/./document.xml" this gives "/word/document.xml"; FindEntryName
			// later drops the leading slash.
			string aux = NormalizeUri(partName);
			data = ReadPartBytes(aux);
			// PartData is set before the check, so a missing part leaves it as ZN.dve.
			this.L(data);
			if (data == null) {
				throw new Zy(268, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
			}
		}

		/// <summary>Replaces a part's contents in a package file.</summary>
		public void Nh() {
			if (partData == null || partData.Length == 0) {
				throw new Zy(269, "PartData is null or empty. Can't replace a part with no content.");
			}
			// Unlike NA, the name is not normalized, so it must match the archive entry exactly
			// apart from one leading slash.
			string aux = StripLeadingSlash(partName);
			DVS ps = FindEntry(aux);
			if (ps == null) {
				throw new Zy(268, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
			}
			// The new content is written to a temporary file, the entry is pointed at that file's
			// path, and only then does archive.oR run for the entry name.
			DGO temp = CreateTempFile(partData);
			ps.Q(temp.P());
			this.archive.Q(true);
			this.archive.oR(aux);
		}

		/// <summary>Retrieves the target URI of the first relationship with the given type.</summary>
		public string G(string s) {
			// The first relationship whose type matches exactly wins; this reads whatever list NI,
			// Nk or NU loaded last.
			for (int i = 0; i < this.relationships.Count; i++) {
				DDb rel = (DDb)this.relationships[i];
				if (s.Equals(rel.r())) {
					return rel.L();
				}
			}
			return "";
		}

		/// <summary>Resets the DOPCCore object.</summary>
		public void NS() {
			// Closes the archive before clearing state, so the reset leaves no open package.
			this.Np();

			packageFile = "";
			this.relationships = new DGp();
			coreProperties = new DGp();
			contentTypes = new DGp();
			normalizePartName = true;
		}

		/// <summary>Sets or retrieves a configuration setting.</summary>
		protected internal override string Yp(Zb config) {
			// "normalizePartName" can be read or set. "RelationshipIsExternal" is read-only and
			// takes config.J() as an index into B(). Any other name goes to the base class, and a
			// set returns "".
			if (config.t("normalizePartName")) {
				if (config.y()) {
					return this.NG().ToString() ?? "";
				} else {
					r(config.A());
				}
			} else if (config.t("RelationshipIsExternal")) {
				int Index = config.J();
				if (config.y()) {
					return ( ((DDb)B()[Index]).y() ).ToString() ?? "";
				}
			} else {
				return base.Yp(config);
			}
			return "";
		}

		/// <summary>
		/// Splits on both slash kinds, drops empty and "." segments, and makes ".." remove the
		/// previous segment. Excess ".." at the root are ignored. Example: "a\\b/./c/../d" keeps a,
		/// b, d and gives "/a/b/d". An input with no segments gives "".
		/// </summary>
		private static string NormalizeUri(string uri) {
			string[] parts = uri.Split(new char[]{'\\', '/'});
			DGp newParts = new DGp();

			for (int i = 0; i < parts.Length; i++) {
				string part = parts[i].Trim();

				if (ZG.tI(part)) {
					continue;
				}
				if (part.Equals(".")) {
					continue;
				}
				if (part.Equals("..")) {
					if (newParts.Count > 0) {
						newParts.RemoveAt(newParts.Count - 1);
					}
					continue;
				}

				newParts.Add(part);
			}

			DGf newUri = new DGf();
			for (int i = 0; i < newParts.Count; i++) {
				newUri.MZ('/').MZ(newParts[i].ToString());
			}
			return newUri.L();
		}

		private DGO CreateTempFile(byte[] partData) {
			DGm stream = null;
			try {
				DGO temp = DGO.Q("zoxftemp", (string)null);
				stream = new DGi(temp.P());
				stream.YD(partData);
				stream.YF();
				return temp;
			} catch (System.IO.IOException ex) {
				throw new Zy(ex);
			} finally {
				if (stream != null) {
					try {
						stream.Yb();
					} catch (System.IO.IOException) {
						// eat, eat, eat
					}
				}
			}
		}

		private DDp FindCoreProperty(string k, string c) {
			for (int i = 0; i < coreProperties.Count; i++) {
				DDp ct = (DDp)coreProperties[i];
				// The name is compared through ZG.H and the namespace with exact equality.
				if (ZG.H(k, ct.G()) && ct.P().Equals(c)) {
					return ct;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: "/word/document.xml" has extension "xml". A dot at index 0 counts as no
		/// extension.
		/// </summary>
		private string GetContentType(string uri) {
			int i = uri.LastIndexOf('.');
			string extension = "";
			if (i > 0) {
				extension = uri.Substring(i + 1);
			}

			string partCT = "";
			for (int j = 0; j < contentTypes.Count; j++) {
				DVJ t = (DVJ)(contentTypes[j]);
				// Entries whose r() is false are matched on the extension, and only the first
				// match is kept. An entry whose r() is true and matches the whole uri replaces
				// that value and ends the search, whatever its position in the list.
				if (partCT.Length == 0 && !t.r()) {
					if (ZG.H(extension, t.L())) {
						partCT = t.t();
					}
				} else if (t.r()) {
					if (ZG.H(uri, t.L())) {
						partCT = t.t();
						break;
					}
				}
			}
			return partCT;
		}

		/// <summary>
		/// Properties from every core, extended and custom properties part are merged into one
		/// list.
		/// </summary>
		private void LoadCoreProperties() {
			coreProperties = new DGp();
			for (int i = 0; i < this.relationships.Count; i++) {
				DDb rel = (DDb)this.relationships[i];
				if (IsPropertiesRelationship(rel)) {
					LoadProperties(rel);
				}
			}
		}

		private bool IsPropertiesRelationship(DDb rel) {
			return rel.r().Equals("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties") ||
				   rel.r().Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties") ||
				   rel.r().Equals("http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties");
		}

		private void LoadProperties(DDb rel) {
			DGm stream = OpenPart(rel.L());
			// A properties part missing from the archive adds nothing.
			if (stream != null) {
				try {
					Zt xmlAux = new Zt(null, new object());
					xmlAux.z(true);
					xmlAux.s(stream);
					// Each element from dyo.J() onward through n() becomes one DDp.
					for (DVk e = xmlAux.dyo.J(); e != null; e = e.n()) {
						DDp prop = new DDp(e);
						coreProperties.Add(prop);
					}

				} finally {
					try {
						stream.Yb();
					} catch (System.IO.IOException) {
						// eat, eat, eat
					}
				}
			}
		}

		private void LoadRelationshipsRecursive(string uri, DGp rels) {
			this.LoadRelationshipsRecursive(uri, rels, new HashSet<string>(StringComparer.Ordinal));
		}

		private void LoadRelationshipsRecursive(string uri, DGp rels, HashSet<string> pending) {
			string key = NormalizeUri(uri);
			// pending holds only the uris on the current recursion path, so a rels file that
			// points back to itself or to an ancestor is skipped. Because the key is removed on
			// return, a file reached through two separate branches is read twice and its
			// relationships are added twice.
			if (!pending.Add(key)) return;
			DGp tmpRels = ReadRelationships(uri);
			for (int i = 0; i < tmpRels.Count; i++) {
				DDb rel = (DDb)tmpRels[i];
				rels.Add(rel);
				// Target "/word/document.xml" leads to "/word/_rels/document.xml.rels", and "/x"
				// leads to "/_rels/x.rels".
				string path = GetDirectory(rel.L());
				string file = GetFileName(rel.L());
				this.LoadRelationshipsRecursive(path + "/_rels/" + file + ".rels", rels, pending);
			}
			pending.Remove(key);
		}

		private DGp ReadRelationships(string file) {
			DGp rels = new DGp();
			DGm stream = OpenPart(file);
			// A missing rels part gives an empty list, which is how recursion ends at parts that
			// have no relationships.
			if (stream == null) return rels;

			try {
				Zt rxml = new Zt(null, new object());
				rxml.z(true);
				rxml.s(stream);
				// /Relationships
				rxml.xt("/Relationships");
				// file must contain "_rels". "word/_rels/document.xml.rels" gives the base
				// "/word/", and "/_rels/.rels" gives "/"; DDb prefixes relative targets with it.
				int i = file.IndexOf("_rels", StringComparison.Ordinal);
				String path = file.Substring(0, i);
				if (!path.StartsWith("/", StringComparison.Ordinal)) path = "/" + path;
				for (DVk e = rxml.dyp.J(); e != null; e = e.n()) {
					DDb rel = new DDb(e, path);
					// External targets are never normalized, so their URIs stay as written.
					if (this.NG() && !rel.y()) {
						rel.L(NormalizeUri(rel.L()));
					}
					rel.t(GetContentType(rel.L()));
					rels.Add(rel);
				}
				return rels;
			} finally {
				stream.Yb();
			}
		}

		private void LoadContentTypes() {
			contentTypes = new DGp();
			DGm stream = OpenPart("/[Content_Types].xml");
			if (stream != null) {
				try {
					Zt rxml = new Zt(null, new object());
					rxml.z(true);
					rxml.s(stream);
					for (DVk e = rxml.dyo.J(); e != null; e = e.n()) {
						contentTypes.Add(new DVJ(e));
					}
				} finally {
					try {
						stream.Yb();
					} catch (System.IO.IOException) {
						// eat, eat, eat
					}
				}
			}
		}

		private byte[] ReadPartBytes(string uri) {
			// Clears any error left by an earlier read so it is not rethrown here.
			Y = null;
			string aux = FindEntryName(uri);
			if (aux == null) return null;

			this.archive.G(true);
			this.archive.Q(false);
			evTempStream = new DGC();
			try {
				this.archive.YT(aux);
				// The bytes arrive through FireProgress, the only code that writes evTempStream.
				return evTempStream.P();
			} finally {
				try {
					evTempStream.Yb();
				} catch (System.IO.IOException) {}
				evTempStream = null;
				// An error recorded by FireProgress during YT is thrown after the buffer closes,
				// in place of returning the data.
				if (Y != null) throw Y;
			}
		}

		private DGm OpenPart(string uri) {
			byte[] partData = ReadPartBytes(uri);
			// Callers treat null as a missing part.
			if (partData != null) return new DGH(partData);
			return null;
		}

		private string FindEntryName(string uri) {
			string aux = StripLeadingSlash(uri);
			// The match is exact and case-sensitive against the archive entry names.
			if (HasEntry(aux)) {
				return aux;
			} else {
				return null;
			}
		}

		private string StripLeadingSlash(string uri) {
			string aux = uri;
			if (aux.StartsWith("/", StringComparison.Ordinal)) {
				aux = aux.Substring(1);
			}
			return aux;
		}

		private DVS FindEntry(string name) {
			DGp arr = this.archive.Ya();
			for (int i = 0; i < arr.Count; i++) {
				DVS fp = (DVS)(arr[i]);
				if (name.Equals(fp.r())) {
					return fp;
				}
			}
			return null;
		}

		private bool HasEntry(string name) {
			return FindEntry(name) != null;
		}

		private string GetDirectory(string uri) {
			int i = uri.LastIndexOf('/');
			// A slash at index 0 counts as no directory, so "/x" gives "" as directory.
			if (i > 0) {
				return uri.Substring(0, i);
			} else return "";
		}

		private string GetFileName(string uri) {
			int i = uri.LastIndexOf('/');
			// A uri with no slash is its own file name.
			if (i >= 0) {
				return uri.Substring(i + 1);
			} else return uri;
		}

		public void FirePassword(int formatID, string[] password) {
		// nothing here
		}

		public void FireBeginFile(int formatID, bool[] doCreate) {
			if (evCallbacks != null) {
				evCallbacks.FireBeginFile(formatID, doCreate);
			}
		}

		public void FireEndFile(int formatID) {
			if (evCallbacks != null) {
				evCallbacks.FireEndFile(formatID);
			}
		}

		public void FireError(string fileName, int formatID, int operationType, string inputFile, bool[] doIgnore) {
			if (evCallbacks != null) {
				// Produces messages such as "fileName File: inputFile"; doIgnore is left
				// unchanged.
				evCallbacks.FireError(formatID, fileName + " File: " + inputFile);
			}
		}

		public void FireOverwrite(string[] fileName, bool[] doOverwrite) {
			if (evCallbacks != null) {
				evCallbacks.FireOverwrite(fileName, doOverwrite);
			}
		}

		public void FireProgress(byte[] partName, string operation, long bytesCurr, int bytesIncr) {
			// While a part is being read, the byte array is part content appended to the buffer.
			// An IOException is stored in Y for ReadPartBytes to throw.
			if (evTempStream != null) {
				try {
					evTempStream.YD(partName);
				} catch (System.IO.IOException ex) {
					Y = new Zy(ex);
				}
			} else if (evCallbacks != null) {
				evCallbacks.FireProgress(partName, operation, bytesCurr, bytesIncr);
			}
		}

		public override void Iv(int ErrorCode, string Description) {
			if (evCallbacks != null) {
				evCallbacks.FireError(ErrorCode, Description);
			}
		}

		public void YE(string movingText) {
			if (evCallbacks != null) {
				// Without a DOt from the constructor, the text is dropped.
				evCallbacks.FireCharacters(movingText);
			}
		}

		public void Yw(string movingText) {
			if (evCallbacks != null) {
				evCallbacks.FireComment(movingText);
			}
		}

		public void a(string uri, string localName, string qname, bool value) {
			if (evCallbacks != null) {
				evCallbacks.FireEndElement(uri, localName, qname, value);
			}
		}

		public void YX(string prefix) {
			if (evCallbacks != null) {
				evCallbacks.FireEndPrefixMapping(prefix);
			}
		}

		public void IY(string name, string[] value) {
			if (evCallbacks != null) {
				evCallbacks.FireEvalEntity(name, value);
			}
		}

		public void Ya(string movingText) {
			if (evCallbacks != null) {
				evCallbacks.FireIgnorableWhitespace(movingText);
			}
		}

		public void Yc(string movingText) {
			if (evCallbacks != null) {
				evCallbacks.FireMeta(movingText);
			}
		}

		public void YK(string movingText) {
			if (evCallbacks != null) {
				evCallbacks.FirePI(movingText);
			}
		}

		public void IM(string name, string publicId) {
			if (evCallbacks != null) {
				IM(name, publicId);
			}
		}

		public void c(string uri, string localName, string qname, bool value) {
			if (evCallbacks != null) {
				evCallbacks.FireStartElement(uri, localName, qname, value);
			}
		}

		public void Ij(string prefix, string uri) {
			if (evCallbacks != null) {
				evCallbacks.FireStartPrefixMapping(prefix, uri);
			}
		}
	}
}
