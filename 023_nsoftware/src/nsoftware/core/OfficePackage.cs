/*
 * Reads and edits an Office Open XML package stored in a zip archive, working through ipz82ci. m
 * opens the archive and loads, in order, [Content_Types].xml, the root relationships and the
 * property parts. Later, v or x replace the relationship list, n parses the selected part into
 * xml, ab reads its bytes, and f writes partData back over an existing entry. Part bytes are
 * captured by routing the data passed to ar into partBuffer while ReadPart runs; at other times,
 * and for the other callbacks, events go to listener when one was given.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;
using System;
internal class OfficePackage : ipz82dc, ipz82bs, ipz82ax {

    /// <summary>
    /// Created and filled by m and released by q; every part read goes through it.
    /// </summary>
    private ipz82ci zip;
    private String archiveFile;
    /// <summary>
    /// Holds the current relationship list: the root relationships after m, one part's own
    /// relationships after v, or all reachable ones after x.
    /// </summary>
    private nsoftware.core.j2cs.ipz82i relationships;
    private nsoftware.core.j2cs.ipz82i properties;
    private nsoftware.core.j2cs.ipz82i contentTypes;
    /// <summary>
    /// Non-null only while ReadPart runs; during that time ar appends to it instead of forwarding
    /// data to listener.
    /// </summary>
    private nsoftware.core.j2cs.ipz82h partBuffer;
    private String partName = ipz82b3.d;
    private byte[] partData = ipz82b3.dw;
    private ipz82cb xml = null;
    private ipz82cg listener = null;
    public OfficePackage(Object owner, Object context) : base(context) {
        if (owner is ipz82cg) {
            listener = (ipz82cg) owner;
        }
        xml = new ipz82cb(this, this);
        xml.e(true);
    }

    /// <summary>
    /// These accessors read the parse result held by xml; r, s and t return the lists loaded by m,
    /// v or x.
    /// </summary>
    public  nsoftware.core.j2cs.ipz82i k() { return xml.y(); }
    public  nsoftware.core.j2cs.ipz82i c() { return xml.t(); }
    public  nsoftware.core.j2cs.ipz82i d() { return xml.p(); }
    public  nsoftware.core.j2cs.ipz82i r() { return relationships; }
    public  nsoftware.core.j2cs.ipz82i s() { return contentTypes; }
    public  nsoftware.core.j2cs.ipz82i t() { return properties; }
    public  String g() { return xml.r(); }
    public  String y() { return xml.r(); }
    public  String e() { return xml.s(); }
    public  String aa() { return xml.q(); }
    public  bool i() { return xml.x(); }
    public  String h() { return archiveFile; }
    public  void t(String file) { archiveFile = file; }
    public  String w() { return xml.z(); }
    public  String z()  { return partName;  }
    /// <summary>
    /// A null name is stored as empty, which makes n parse nothing and v load the root
    /// relationships.
    /// </summary>
    public  void p(String name) {
        partName = name;
        if (partName == null) partName = "";
    }
    public  String p() { return xml.aa(); }
    public  String j() { return xml.m(); }
    public  byte[] l() { return partData;  }
    public  void b(byte[] data) {
        partData = data;
        if (partData == null) partData = ipz82b3.dw;
    }
    public  void s(String path) { xml.v(path); }
    public  void a(bool value) { xml.d(value); }
    /// <summary>
    /// Content types must load first because LoadRelationships looks up a content type for each
    /// relationship target. Properties load last because they are found through the root
    /// relationships. An IOException is rethrown wrapped in ipz82b.
    /// </summary>
    public  void m() {
        try {
            zip = new ipz82ci(this, this);
            zip.ad(archiveFile);
            zip.bd();
            partName = ipz82b3.d;
            partData = ipz82b3.dw;
            this.LoadContentTypes();
            relationships = LoadRelationships(nf);
            LoadProperties();
        }
        catch (System.IO.IOException ex) {
            throw new ipz82b(ex);
        }
    }
    /// <summary>
    /// When no archive is open, zip is skipped, but xml and the part fields are still cleared.
    /// </summary>
    public  void q() {
        if (zip != null) {
            zip.af();
            zip = null;
        }
        xml.ac();
        partName = ipz82b3.d;
        partData = ipz82b3.dw;
    }
    /// <summary>
    /// Replaces the list with every relationship reachable from /_rels/.rels, depth first, each one
    /// followed by those of its own target.
    /// </summary>
    public  void x() {
        try {
            relationships = new nsoftware.core.j2cs.ipz82i();
            CollectRelationships(nf, relationships);
        }
        catch (System.IO.IOException ex) {
            throw new ipz82b(ex);
        }
    }
    public  void v() {
        if (partName == null) partName = "";
        // One leading slash or backslash is removed and the result is kept in partName. For
        // example, "/word/document.xml" gives directory "word" and file "document.xml", hence
        // "word/_rels/document.xml.rels".
        if (partName.StartsWith("/") || partName.StartsWith("\\")) {
            partName = ipz82be.a(partName, 1);
        }
        try {
            if (partName.Length > 0) {
                String directory = GetDirectory(partName);
                String fileName = GetFileName(partName);
                relationships = LoadRelationships(directory + "/_rels/" + fileName + ".rels");
            }
            else {
                    relationships = LoadRelationships(nf);
            }
        }
        catch (System.IO.IOException ex) {
            throw new ipz82b(ex);
        }
    }

    /// <summary>
    /// The previous parse result is cleared first, so an empty partName leaves xml empty; the part
    /// stream is closed even when parsing fails, and errors on close are ignored.
    /// </summary>
    public  void n() {
        xml.ac();
        nsoftware.core.j2cs.ipz82g part = null;
        try {
            if (partName.Length > 0) {
                part = OpenPart(partName);
                xml.a(part); 
            }
        }
        finally {
            if (part != null) {
                try {
                    part.b2();
                }
                catch (System.IO.IOException) {
                }
            }
        }
    }
    /// <summary>
    /// Returns an empty string when no loaded property matches both name and namespaceUri.
    /// </summary>
    public  String b(String name, String namespaceUri) {
        OfficeProperty property = FindProperty(name, namespaceUri);
        if (property == null) return ""; else return property.c();
    }
    public  String o() { return GetContentType(partName); }
    /// <summary>
    /// partData is replaced even on failure: a missing entry stores ipz82b3.dw through b before
    /// error 268 is thrown.
    /// </summary>
    public  void ab() {
        byte[] data = null;
        data = ReadPart(partName);
        b(data);
        if (data == null) {
            throw new ipz82b(268, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
        }
    }
	
    /// <summary>
    /// Requires non-empty partData and an entry whose name matches partName once one leading slash
    /// is removed. The data goes to a temporary file whose path is set on the entry through d, and
    /// then zip.g(true) and zip.o are called with the entry name.
    /// </summary>
    public  void f() {
        String entryName;
        ipz82bg entry;
        nsoftware.core.j2cs.ipz82f tempFile;
        if (partData == null || partData.Length == 0) {
            throw new ipz82b(269, "PartData is null or empty. Can't replace a part with no content.");
        }
        entryName = StripLeadingSlash(partName);
        entry = FindEntry(entryName);
        if (entry == null) {
            throw new ipz82b(268, "Part \"" + partName + "\" was not found or it's stored in interleaved format.");
        }
        tempFile = WriteTempFile(partData);
        entry.d(tempFile.h());
        zip.g(true);
        zip.o(entryName);
    }
    /// <summary>
    /// Returns the target of the first relationship in the current list whose type equals type, or
    /// an empty string when none matches.
    /// </summary>
    public  String r(String type) {
        for (int i = 0; i < relationships.a(); i++) {
            Relationship relationship = (Relationship) relationships.c(i);
            if (type.Equals(relationship.d())) {
                return relationship.b();
            }
        }
        return "";
    }

    /// <summary>
    /// Creates a temporary file with the prefix zoxftemp, writes data and calls p. The stream is
    /// closed in finally with close errors ignored, and an IOException while writing is rethrown
    /// wrapped in ipz82b.
    /// </summary>
    private nsoftware.core.j2cs.ipz82f WriteTempFile(byte[] data) {
        nsoftware.core.j2cs.ipz82g stream = null;
        nsoftware.core.j2cs.ipz82f tempFile;
        try {
            tempFile = nsoftware.core.j2cs.ipz82f.a("zoxftemp", (String) null);
            stream = new nsoftware.core.j2cs.ipz82j(tempFile.h());
            stream.o(data);
            stream.p();
            return tempFile;
        }
        catch (System.IO.IOException ex) {
            throw new ipz82b(ex);
        }
        finally {
            if (stream != null) {
                try {
                    stream.b2();
                }
                catch (System.IO.IOException) {
                }
            }
        }
    }

    /// <summary>
    /// Names are compared with ipz82be.c and namespaces by exact equality. OfficeProperty clears
    /// the namespace of custom properties, so they are found by passing an empty namespaceUri.
    /// </summary>
    private OfficeProperty FindProperty(String name, string namespaceUri) {
        for (int i = 0; i < properties.a(); i++) {
            OfficeProperty property = (OfficeProperty) properties.c(i);
            if (ipz82be.c(name, property.f()) && property.g().Equals(namespaceUri)) {
                return property;
            }
        }
        return null;
    }

    /// <summary>
    /// Entries whose d() is false match on the extension after the last dot, and only the first
    /// such match counts. Entries whose d() is true match the whole name and win at once. For
    /// example, "/word/document.xml" first takes the type of an xml extension entry, then an entry
    /// for "/word/document.xml" replaces it and ends the loop. A name with no dot, or whose only
    /// dot is at index 0, has an empty extension.
    /// </summary>
    private String GetContentType(String name) {
        int dot = name.LastIndexOf('.');
        String extension = "";
        String result;
        OfficeContentType contentType;

        if (dot > 0) {
            extension = ipz82be.a(name, dot + 1);
        }
        result = "";
        for (int i = 0; i < contentTypes.a(); i++) {
            contentType = (OfficeContentType) contentTypes.c(i);
            if (result.Length == 0 && !contentType.d()) {
                if (ipz82be.c(extension, contentType.a())) {
                    result = contentType.b();
                }
            } else {
                if (contentType.d() && ipz82be.c(name, contentType.a())) {
                    result = contentType.b();
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Rebuilt on each call to m from the root relationships; only the three property relationship
    /// types listed in OfficeSchemas contribute.
    /// </summary>
    private void LoadProperties() {
        properties = new nsoftware.core.j2cs.ipz82i();
        for (int i = 0; i < relationships.a(); i++) {
            Relationship relationship = (Relationship) relationships.c(i);
            if (IsPropertiesRelationship(relationship)) {
                LoadPropertiesPart(relationship);
            }
        }
    }

    private bool IsPropertiesRelationship(Relationship relationship) {
        return 
        (relationship.d().Equals(OfficeSchemas.a) || relationship.d().Equals(OfficeSchemas.b)) || relationship.d().Equals(OfficeSchemas.c);
    }
    /// <summary>
    /// A missing target part is skipped. Otherwise each node reached from hh.a() through f()
    /// becomes one OfficeProperty, and the stream is closed with close errors ignored.
    /// </summary>
    private void LoadPropertiesPart(Relationship relationship) {
        nsoftware.core.j2cs.ipz82g part = OpenPart(relationship.b());
        if (part != null) {
            try {
                ipz82cb parser = new ipz82cb(null, new Object());
                parser.e(true);
                parser.a(part);
                for (ipz82ct node = parser.hh.a(); node != null; node = node.f()) {
                    properties.Add(new OfficeProperty(node));
                }
            }
            finally {
                try {
                    part.b2();
                }
                catch (System.IO.IOException) {
                }
            }
        }
    }

    /// <summary>
    /// Recurses into the .rels part of each target. For example, target "/word/document.xml" leads
    /// to "/word/_rels/document.xml.rels", and root target "/a.xml" leads to "/_rels/a.xml.rels"
    /// because GetDirectory returns "" for a slash at index 0. A missing .rels part ends that
    /// branch.
    /// </summary>
    private void CollectRelationships(String path, nsoftware.core.j2cs.ipz82i result) {
        nsoftware.core.j2cs.ipz82i found = LoadRelationships(path);
        for (int i = 0; i < found.a(); i++) {
            Relationship relationship = (Relationship) found.c(i);
            result.Add(relationship);
            String directory = GetDirectory(relationship.b());
            String fileName = GetFileName(relationship.b());
            CollectRelationships(directory + "/_rels/" + fileName + ".rels", result);
        }
    }

    /// <summary>
    /// A missing part yields an empty list. The base directory is the text before "_rels" with a
    /// leading slash added: "/_rels/.rels" gives "/" and "word/_rels/document.xml.rels" gives
    /// "/word/". Relationship resolves relative targets against it. An IOException on close reaches
    /// the caller, and m, v and x wrap it in ipz82b.
    /// </summary>
    private nsoftware.core.j2cs.ipz82i LoadRelationships(String path) {
        nsoftware.core.j2cs.ipz82i result = new nsoftware.core.j2cs.ipz82i();
        nsoftware.core.j2cs.ipz82g part = OpenPart(path);
        if (part == null) return result;
        try {
            ipz82cb parser = new ipz82cb(null, new Object());
            parser.e(true);
            parser.a(part);
            parser.v("/Relationships");
            int relsIndex = path.IndexOf("_rels");
            String baseDirectory = ipz82be.a(path, 0, relsIndex);
            if (!baseDirectory.StartsWith("/")) baseDirectory = "/" + baseDirectory;
            for (ipz82ct node = parser.hi.a(); node != null; node = node.f()) {
                Relationship relationship = new Relationship(node, baseDirectory);
                relationship.c(GetContentType(relationship.b()));
                result.Add(relationship);
            }
            return result;
        }
        finally {
            part.b2();
        }
    }


    /// <summary>
    /// A package without this part leaves the list empty, so every content type lookup returns an
    /// empty string.
    /// </summary>
    private void LoadContentTypes() {
        contentTypes = new nsoftware.core.j2cs.ipz82i();
        nsoftware.core.j2cs.ipz82g part = OpenPart(ng);
        if (part == null) return;
        try {
            ipz82cb parser = new ipz82cb(null, new Object());
            parser.e(true);
            parser.a(part);
            for (ipz82ct node = parser.hh.a(); node != null; node = node.f()) {
                contentTypes.Add( new OfficeContentType(node) );
            }
        }
        finally {
            try {
                part.b2();
            }
            catch (System.IO.IOException) {
            }
        }
    }
    /// <summary>
    /// Returns null when no entry matches the name once one leading slash is removed. Bytes passed
    /// to ar while zip.u runs are collected in partBuffer and returned. A write error stored by ar
    /// in base.t is rethrown in finally, after the buffer has been released.
    /// </summary>
    private byte[] ReadPart(String name) {
        // Cleared first so that an error left by an earlier read is not rethrown.
        base.t = null;
        String entryName = FindEntryName(name);
        if (entryName == null) return null; 
        zip.ak("WriteToProgressEvent=true");
        zip.g(false);
        partBuffer = new nsoftware.core.j2cs.ipz82h();
        try {
            zip.u(entryName);
            return partBuffer.a();
        }
        finally {
            try {
                partBuffer.b2();
            }
            catch (System.IO.IOException) {
            }
            partBuffer = null;
            if (base.t != null) throw base.t;
        }
    }
    private nsoftware.core.j2cs.ipz82g OpenPart(String name) {
        byte[] data = ReadPart(name);
        if (data != null) return new nsoftware.core.j2cs.ipz82m(data); else return null;
    }
    private String FindEntryName(String name) { 
        String entryName = StripLeadingSlash(name);
        if (HasEntry(entryName)) {
            return entryName;
        }
        else return null;
    }
    private String StripLeadingSlash(String name) { 
        String result = name;
        if (result.StartsWith("/")) {
            result = ipz82be.a(result, 1);
        }
        return result;
    }
    /// <summary>
    /// Entry names are compared case-sensitively against the list from zip.r(), so only an exact
    /// match counts.
    /// </summary>
    private ipz82bg FindEntry(String name) { 
        nsoftware.core.j2cs.ipz82i entries = zip.r();
        for (int i = 0; i < entries.a(); i++) {
            ipz82bg entry = (ipz82bg) entries.c(i);
            if (name.Equals(entry.f())) {
                return entry;
            }
        }
        return null;
    }
    private bool HasEntry(String name) { 
        return FindEntry(name) != null;
    }
    /// <summary>
    /// A slash at index 0 counts as no directory, so "/a.xml" gives "" while "/word/a.xml" gives
    /// "/word".
    /// </summary>
    private String GetDirectory(String path) { 
        int slash = path.LastIndexOf('/');
        if (slash > 0) {
            return ipz82be.a(path, 0, slash);
        }
        else return "";
    }
    /// <summary>
    /// Returns the part after the last slash, or the whole name when it has no slash.
    /// </summary>
    private String GetFileName(String path) { 
        int slash = path.LastIndexOf('/');
        if (slash >= 0) {
            return ipz82be.a(path, slash + 1, path.Length);
        }
        else return path;
    }
    public  void b(int code, String[] values) { 
    }
    /// <summary>
    /// These methods forward events to listener when one was given; with no listener, the event is
    /// dropped.
    /// </summary>
    public  void au(int index, bool[] cancel) {
        if (listener != null) {
            listener.a(index, cancel);
        }
    }
    public  void av(int index) {
        if (listener != null) {
            listener.a(index);
        }
    }
    /// <summary>
    /// Only the code and the description, with the file name appended, reach listener; index and
    /// cancel are not passed on.
    /// </summary>
    public  void at(String description, int code, int index, String file, bool[] cancel) {
        if (listener != null) {
            listener.a(code, description + " File: " + file);
        }
    }
    public  void @as(String[] names, bool[] flags) {
        if (listener != null) {
            listener.a(names, flags);
        }
    }
    /// <summary>
    /// While ReadPart runs, the data is kept instead of being forwarded, and a write error is
    /// stored in base.t, which ReadPart rethrows.
    /// </summary>
    public  void ar(byte[] data, String file, long position, int percent) {
        if (partBuffer != null) {
            try {
                partBuffer.o(data);
            }
            catch (System.IO.IOException ex) {
                base.t = new ipz82b(ex);
            }
        }
        else {
                if (listener != null) {
                    listener.a(data, file, position, percent);
                }
        }
    }
    public override void z(int code, String description) {
        if (listener != null) {
            listener.a(code, description);
        }
    }
    public  void c(byte[] data) {
        if (listener != null) {
            listener.a(data);
        }
    }
    public  void d(String text) {
        if (listener != null) {
            listener.a(text);
        }
    }
    public  void e(String first, String second, String third, bool flag) {
        if (listener != null) {
            listener.a(first, second, third, flag);
        }
    }
    public  void f(String text) {
        if (listener != null) {
            listener.b(text);
        }
    }
    public  void g(String name, String[] values) {
        if (listener != null) {
            listener.a(name, values);
        }
    }
    public  void h(String text) {
        if (listener != null) {
            listener.c(text);
        }
    }
    public  void @i(String text) {
        if (listener != null) {
            listener.d(text);
        }
    }
    public  void j(String text) {
        if (listener != null) {
            listener.e(text);
        }
    }
    public  void k(String first, String second) {
        if (listener != null) {
            k(first, second);
        }
    }
    public  void l(String first, String second, String third, bool flag) {
        if (listener != null) {
            listener.b(first, second, third, flag);
        }
    }
    public  void m(String first, String second) {
        if (listener != null) {
            listener.a(first, second);
        }
    }

    /// <summary>
    /// Package locations of the root relationships part and the content types part; their leading
    /// slash is removed before entry lookup.
    /// </summary>
    public static String nf = "/_rels/.rels";
    public static String ng = "/[Content_Types].xml";

}
}
