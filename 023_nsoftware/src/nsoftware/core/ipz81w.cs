/*
 * Manages a zip archive held in the gt entry list. a7 opens a reader ig from an input stream, a
 * byte array or the file named by u, and LoadEntries rebuilds gt from it. a6 chooses a writer for
 * the output stream or file and sends each flagged item through a8 to the entry writer a(...). p
 * appends to an existing file, l and k delete matching entries, and a9 extracts one entry. The
 * field gm is 1 after an archive is opened, 2 while one is written or rewritten, and 0 otherwise;
 * go marks cancellation and is checked between chunks and entries.
 */
namespace nsoftware.core {
    using System;
    using nsoftware.core.j2cs;
    using System.IO;

    internal class ipz81w : ipz81v, ipz81an {
        /// <summary>
        /// Reader for the opened archive; a7 calls t() on the old one before replacing it.
        /// </summary>
        protected internal ipz81n ig;

            public void ay( byte[] data, int offset, int count ) {
            a(data, count, ((ipz81a7) this).u, ((ipz81a7) this).s);
        }

        public void a( long offset ) {
            startingOffset=offset;
        }

        public long m() {
            return startingOffset;
        }

        internal bool q() {
            return go;
        }

        public string u() {
            return password;
        }

        /// <summary>
        /// A null password becomes ipz81ch.d, and the value is copied to every item so each entry
        /// reads with it.
        /// </summary>
        public virtual void o( string value ) {
            password=(value==(object)null) ? ipz81ch.d : value;
            for (int index=0; index<gt.a(); index++) {
                ((ipz81cl) gt.c(index)).i(password);
            }
        }

        public int l() {
            return defaultCrc;
        }

        public void a( int value ) {
            defaultCrc=value;
        }

        public string k() {
            return ii;
        }

        /// <summary>
        /// ii is handed to the writer with bo in a6 and refreshed from the reader's nt in
        /// LoadEntries; null is stored as an empty string.
        /// </summary>
        public void n( string value ) {
            if (value==(object)null) value="";
            ii=value;
        }

        public j2cs.ipz81e n() {
            return gt;
        }

        /// <summary>
        /// LoadEntries calls this once per entry and then reads gt at that same index, so each call
        /// must append exactly one item.
        /// </summary>
        protected internal override void a5() {
            gt.Add(new ipz81a0());
        }

        /// <summary>
        /// An empty password gives an empty array; otherwise the text goes to ipz81bf.a with gn
        /// when gn is set, else to ipz81bf.d.
        /// </summary>
        private byte[] EncodePassword( string value ) {
            if (value.Equals("")) return new byte[0];
            else if (gn.Equals("")) return ipz81bf.d(value);
            else return ipz81bf.a(value, gn);
        }

        public void c( bool value ) {
            d=value;
        }

        public bool s() {
            return d;
        }

        public void b( bool value ) {
            ij=value;
        }

        public bool v() {
            return ij;
        }

        /// <summary>
        /// As with the password, the flag is also pushed to every existing item.
        /// </summary>
        public void a( bool value ) {
            f=value;
            for (int index=0; index<gt.a(); index++) {
                ((ipz81cl) gt.c(index)).a(value);
            }
        }

        public bool o() {
            return f;
        }

        /// <summary>
        /// Dropping archiveBytes makes the next a7 read the named file rather than earlier
        /// in-memory data.
        /// </summary>
        public override void ab( string value ) {
            base.ab(value);
            archiveBytes=null;
        }

        /// <summary>
        /// Clearing u leaves archiveBytes as the source a7 uses when no input stream is set.
        /// </summary>
        public void a( byte[] data ) {
            if (ac()) ((ipz81a7) this).a(125, "Component is busy.");
            try {
                w();
                ae();
                archiveBytes=data;
                ((ipz81a7) this).u="";
            }
            catch (IOException ex) {
                base.a((Exception) ex);
            }
        }

        /// <summary>
        /// When setting.b() is true, each branch returns the current value as text; otherwise it
        /// applies the new value and returns ipz81ch.d. Unknown names go to the base class.
        /// </summary>
        protected internal override string a3( ipz81i setting ) {
            if (setting.a("StartingOffset")) {
                if (setting.b()) return "" + m();
                a(setting.e());
            }
            else if (setting.a("markastext")) {
                if (setting.b()) return "" + s();
                c(setting.h());
            }
            else if (setting.a("writetoprogressevent")) {
                if (setting.b()) return "" + af();
                g(setting.h());
            }
            else if (setting.a("enablestreamingencryption")) {
                if (setting.b()) return "" + v();
                b(setting.h());
            }
            else if (setting.a("aesgenerateuniquekeys")) {
                if (setting.b()) return "" + o();
                a(setting.h());
            }
            else if (setting.a("ignoreversion")) {
                if (setting.b()) return "" + ignoreVersion;
                ignoreVersion=setting.h();
            }
            else if (setting.a("Files.CompressionLevel")) {
                // The item index comes from setting.d(), and the value is read only when that
                // index lies inside gt.
                if (setting.b() && (setting.d()<gt.a())) return "" + ((ipz81a0) gt.c(setting.d())).k();
                ((ipz81a0) gt.c(setting.d())).b(setting.g());
            }
            else return base.a3(setting);
            return ipz81ch.d;
        }

        /// <summary>
        /// Non-empty data here is read by a7 and makes p, l and k stop with an error.
        /// </summary>
        private byte[] archiveBytes=null;

        protected internal string ii="";

        internal bool d=false;

        internal bool ij=false;

        internal bool f=false;

        /// <summary>
        /// Passed to every ipz81n reader that a7 creates.
        /// </summary>
        private bool ignoreVersion=false;

        /// <summary>
        /// Archive-wide password; when set, it takes precedence over each item's own password, CRC
        /// and key flag in the entry writer.
        /// </summary>
        private string password="";

        /// <summary>
        /// Zero means the CRC of an encrypted entry is computed from its data.
        /// </summary>
        private int defaultCrc=0;

        /// <summary>
        /// Handed to the writer with bp at the start of a6.
        /// </summary>
        private long startingOffset=0L;

        public ipz81w( object owner, object parent ) : base(parent) {
            // Only an ipz81aa owner is kept in k, and a(int, string[]) asks it for passwords.
            if (owner is ipz81aa) {
                base.k=(ipz81aa) owner;
            }
        }

        /// <summary>
        /// Reads the whole source in chunks of ipz81a7.j bytes through ipz81bn. A path is opened
        /// and released here. A stream is read to its end and ar is then called with minus the byte
        /// count, for example ar(-10) after 10 bytes, so the entry writer can read the data again.
        /// The seekability check m() runs after that call.
        /// </summary>
        private long ComputeCrc( string path, j2cs.ipz81i stream ) {
            if (stream == null) {
                j2cs.ipz81g file=new j2cs.ipz81g(path);
                byte[] buffer=new byte[ipz81a7.j];
                int count=0;
                ipz81bn crc=new ipz81bn();
                while ((count=file.aq(buffer, 0, ipz81a7.j))!=-1) {
                    crc.am(buffer, 0, count);
                }
                file.br();
                return crc.al();
            } 
            else {
                long total=0;
                byte[] buffer=new byte[ipz81a7.j];
                int count=0;
                ipz81bn crc=new ipz81bn();
                while ((count=stream.aq(buffer, 0, ipz81a7.j))!=-1) {
                    total+=count;
                    crc.am(buffer, 0, count);
                }
                stream.ar(-total);
                if (!(stream.m())) throw new ipz81x(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                return crc.al();
            }
        }

        /// <summary>
        /// Writes one entry header and its data through writer and returns the entry, or null when
        /// go is set during the copy. For a path that t() accepts, only the header is written, with
        /// e and a set to zero.
        /// </summary>
        public ipz81cn a( string name, string path, int attributes, string comment, j2cs.ipz81i stream, long modifiedTime, ipz81ad writer, int crc, string filePassword, bool uniqueAesKeys, int compressionLevel ) {
            bool isFileWriter=(writer is ipz81cd);
            ipz81cn entry=new ipz81cn(name);
            // The modification time comes from the argument for streams and from the file itself
            // for paths.
            if (stream != null) {
                entry.d(modifiedTime);
            }
            else {
                entry.d(new j2cs.ipz81b(path).j());
            }
            entry.e(attributes);
            entry.a(comment);
            entry.d(s());
            if (t(path)) {
                entry.g(0);
                entry.h(10);
                entry.e(0L);
                entry.a(0L);
                writer.bj(entry);
            }
            else {
                // A negative level selects the component default q. Level 0 uses the same g and h
                // settings as the header-only case; any other level uses g(8) and is passed to
                // writer.bl.
                if (compressionLevel<0) compressionLevel=((ipz81a7) this).q;
                if (compressionLevel==0) {
                    entry.g(0);
                    entry.h(10);
                }
                else {
                    entry.g(8);
                    writer.bl(compressionLevel);
                }
                // A non-empty archive password overrides filePassword, and f then replaces
                // uniqueAesKeys. The CRC follows the same choice: defaultCrc with the archive
                // password, the per-item crc otherwise. In either case 0 means ComputeCrc reads
                // the source first; for example, filePassword "x" with crc 0 reads the whole
                // source before the header is written.
                if ((!(password.Equals(""))) || (!(filePassword.Equals("")))) {
                    entry.b(gn);
                    entry.c(password.Equals("") ? filePassword : password);
                    entry.c(true);
                    entry.a(password.Equals("") ? uniqueAesKeys : f);
                    if (!(password.Equals(""))) {
                        if (defaultCrc==0) {
                            entry.b(ComputeCrc(path, stream));
                        }
                        else {
                            entry.b(defaultCrc);
                        }
                    }
                    else {
                        if (crc==0) {
                            entry.b(ComputeCrc(path, stream));
                        }
                        else {
                            entry.b(crc);
                        }
                    }
                }
                // Sources longer than ipz81cz.a set e(true); the stream length is checked first,
                // then the file length.
                if ((stream != null) && (stream.ao()>ipz81cz.a)) {
                    entry.e(true);
                }
                else if (new j2cs.ipz81b(path).b()>ipz81cz.a) {
                    entry.e(true);
                }
                writer.bj(entry);
                if (stream == null) {
                    stream=new j2cs.ipz81g(path);
                }
                byte[] buffer=new byte[ipz81a7.j];
                int count=0;
                try {
                    // Copies in ipz81a7.j-byte chunks until the source ends or go is set, adding
                    // each count to s; only an ipz81cd writer gets a progress call per chunk.
                    while ((((count=stream.aq(buffer, 0, ipz81a7.j))!=-1)) && (!(go))) {
                        ((ipz81a7) this).s+=count;
                        if (isFileWriter) {
                            a((byte[]) null, 0, ((ipz81a7) this).u, ((ipz81a7) this).s);
                        }
                        writer.bt(buffer, 0, count);
                        h(0);
                    }
                }
                finally {
                    // br() is called on the source, a caller's stream included, whether or not
                    // copying failed.
                    stream.br();
                }
                // A cancelled copy returns before bm, and a8 checks for that null.
                if (go) return null;
                writer.bm();
            }
            return entry;
        }

        /// <summary>
        /// skip is a one-element array so that base.a(index, skip) can change the decision first
        /// taken from a(j(), index).
        /// </summary>
        protected internal virtual void a8( int index, ipz81ad writer ) {
            bool[] skip=new bool[]{a(((ipz81cl) gt.b(index)).j(), index)};
            base.a(index, skip);
            if (!(skip[0])) {
                // Directory attributes are read from disk again just before the entry is written.
                if (t(((ipz81cl) gt.b(index)).j())) {
                    int directoryAttributes=a(new j2cs.ipz81b(((ipz81cl) gt.b(index)).j()), true);
                    ((ipz81cl) gt.b(index)).a(directoryAttributes);
                }
                int attributes=((ipz81cl) gt.b(index)).o();
                ipz81cn entry=a(((ipz81cl) gt.b(index)).f(), ((ipz81cl) gt.b(index)).j(), attributes, ((ipz81cl) gt.b(index)).s(), ((ipz81cl) gt.b(index)).e(), j2cs.ipz81k.b(((ipz81cl) gt.b(index)).l()), writer, ((ipz81cl) gt.b(index)).p(), ((ipz81cl) gt.b(index)).d(), ((ipz81cl) gt.c(index)).q(), ((ipz81cl) gt.c(index)).k());
                // k() is copied back to the item. When not cancelled, the e() and a() values are
                // copied too, the same pair LoadEntries reads for existing entries.
                if (entry != null) ((ipz81cl) gt.c(index)).b(entry.k());
                if (!(go)) {
                    ((ipz81cl) gt.b(index)).c(entry.e());
                    ((ipz81cl) gt.b(index)).d(entry.a());
                    f(index);
                }
            }
        }

        /// <summary>
        /// Case-sensitive match on f(); p uses it to reject names already in the archive.
        /// </summary>
        public bool m( string name ) {
            for (int index=0; index<gt.a(); index++) {
                if (((ipz81cl) gt.b(index)).f().Equals(name)) return true;
            }
            return false;
        }

        /// <summary>
        /// Appends to an existing archive file. In-memory data, an input stream or an empty
        /// filename stop it with error 121. The new items are copied into a temporary ipz81w, so
        /// the current list can be reloaded from the file while they are written.
        /// </summary>
        public void p() {
            if (ac()) {
                ((ipz81a7) this).a(125, "Component is busy.");
            }
            if ((archiveBytes != null) && (archiveBytes.Length>0)) {
                ((ipz81a7) this).a(121, "Append not supported for in-memory archives.");
            }
            else if (base.i != null) {
                ((ipz81a7) this).a(121, "Append not supported for streamed archives.");
            }
            else if (((ipz81a7) this).u.Length == 0) {
                ((ipz81a7) this).a(121, "Append not supported for in-memory archives.");
            }
            ipz81w appender=new ipz81w(base.k, new object());
            appender.e(z());
            for (int index=0; index<gt.a(); index++) {
                appender.gt.Add(((ipz81cl) gt.c(index)).n());
            }
            appender.ab(r());
            if (ac()) {
                ((ipz81a7) this).a(125, "Component is busy.");
            }
            bool closed=false;
            try {
                ((ipz81a7) appender).s=0L;
                ((ipz81a7) appender).t=0L;
                // Sums the bytes to add: a stream's length where one is set, r() otherwise.
                for (int index=0; index<appender.gt.a(); index++) {
                    if (((ipz81cl) gt.b(index)).e() != null) {
                        ((ipz81a7) appender).t=((ipz81a7) appender).t+((ipz81cl) appender.gt.b(index)).e().ao();
                    }
                    else {
                        ((ipz81a7) appender).t=((ipz81a7) appender).t+((ipz81cl) appender.gt.b(index)).r();
                    }
                }
                go=false;
                appender.go=false;
                // If gm is 1 and ig.g() is false, t() runs on the old reader first. Either way a
                // fresh ipz81cj is opened on the file and the list is reloaded.
                if (!((gm != 1) || ig.g()))
                {
                    t();
                    ig=new ipz81cj(((ipz81a7) this).u, gn, base.k);
                    LoadEntries(ig);
                }
                else 
                {
                    gm=1;
                    ig=new ipz81cj(((ipz81a7) this).u, gn, base.k);
                    LoadEntries(ig);
                }
                bool[] toAdd=new bool[appender.gt.a()];
                int addCount=0;
                // An item is added only when c(index) and a(j(), index) do not exclude it and its
                // name is new. A duplicate raises event 133 and is skipped.
                for (int index=0; index<appender.gt.a(); index++) {
                    toAdd[index]=false;
                    if (!(((ipz81v) appender).c(index))) {
                        if (!(appender.a(((ipz81cl) appender.gt.b(index)).j(), index))) {
                            if (!(m(((ipz81cl) appender.gt.b(index)).f()))) {
                                toAdd[index]=true;
                                addCount=addCount+1;
                            }
                            else {
                                a("File already exists in the archive.", 133, index, ((ipz81cl) appender.gt.b(index)).f());
                            }
                        }
                    }
                }
                if (addCount>0) {
                    ((ipz81cj) ig).bo(k());
                    // bh(true) is set when the file size plus the new bytes exceeds ipz81cz.a, or
                    // when the old and new counts together exceed 65534, for example 65000 + 600.
                    if (new j2cs.ipz81b(((ipz81a7) this).u).b()+((ipz81a7) appender).t>ipz81cz.a) {
                        ((ipz81cj) ig).bh(true);
                    }
                    if (gt.a()+appender.gt.a()>65534) {
                        ((ipz81cj) ig).bh(true);
                    }
                    gm=2;
                    for (int index=0; index<appender.gt.a(); index++) {
                        if (toAdd[index]) {
                            int attributes=((ipz81cl) appender.gt.b(index)).o();
                            // Appended items are written with an empty comment, whatever comment
                            // they held.
                            a(((ipz81cl) appender.gt.b(index)).f(), ((ipz81cl) appender.gt.b(index)).j(), attributes, "", ((ipz81cl) appender.gt.b(index)).e(), j2cs.ipz81k.b(((ipz81cl) appender.gt.b(index)).l()), (ipz81ad) ig, ((ipz81cl) appender.gt.b(index)).p(), ((ipz81cl) appender.gt.b(index)).d(), ((ipz81cl) appender.gt.c(index)).q(), ((ipz81cl) appender.gt.c(index)).k());
                        }
                    }
                    if (!(go)) {
                        ((ipz81cj) ig).a();
                    }
                    else {
                        ((ipz81cj) ig).bn();
                    }
                }
                // Unless the run was cancelled, the list is reloaded so it shows the appended
                // entries.
                t();
                closed=true;
                gm=0;
                if (!(go)) {
                    a7();
                }
                go=false;
            }
            catch (IOException ex) {
                base.a((Exception) ex);
            }
            finally {
                // On any exit gm goes back to 0 unless it is 1, and t() runs if the normal path
                // did not reach it.
                if (gm != 1) gm=0;
                if (!(closed)) {
                    try {
                        t();
                    }
                    catch (IOException closeEx) {
                        base.a((Exception) closeEx);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes entries whose f() matches pattern but not gv. The list is reloaded first so that
        /// selection indexes match the reader. gm is 2 while ig rewrites the archive, then 1, and
        /// the list is reloaded again unless the run was cancelled.
        /// </summary>
        public void l( string pattern ) {
            if (ac()) {
                ((ipz81a7) this).a(125, "Component is busy.");
            }
            if ((archiveBytes != null) && (archiveBytes.Length>0)) {
                ((ipz81a7) this).a(122, "Delete not supported for in-memory archives.");
            }
            try {
                a7();
                ig.f();
                gm=2;
                bool[] selected=new bool[gt.a()];
                for (int index=0; index<gt.a(); index++) {
                    selected[index]=a(((ipz81cl) gt.b(index)).f(), pattern, false) && !a(((ipz81cl) gt.b(index)).f(), gv, false);
                }
                ig.a(selected, this);
                gm=1;
                if (!(go)) a7();
                go=false;
            }
            catch (IOException ex) {
                base.a((Exception) ex);
            }
            finally {
                if (gm!=1) gm=0;
            }
        }

        /// <summary>
        /// Same selection as l, but copies of the items made before the reload are also passed to
        /// ig.a; an item whose n() throws is passed as it is.
        /// </summary>
        public void k( string pattern ) {
            if (ac()) {
                ((ipz81a7) this).a(125, "Component is busy.");
            }
            if ((archiveBytes != null) && (archiveBytes.Length>0)) {
                ((ipz81a7) this).a(122, "Delete not supported for in-memory archives.");
            }
            try {
                j2cs.ipz81e copies=new j2cs.ipz81e();
                for (int index=0; index<gt.a(); index++) {
                    try {
                        copies.Add(((ipz81cl) gt.c(index)).n());
                    }
                    catch (Exception) {
                        copies.Add((ipz81cl) gt.c(index));
                    }
                }
                a7();
                ig.f();
                gm=2;
                bool[] selected=new bool[gt.a()];
                for (int index=0; index<gt.a(); index++) {
                    selected[index]=a(((ipz81cl) gt.b(index)).f(), pattern, false) && !a(((ipz81cl) gt.b(index)).f(), gv, false);
                }
                ig.a(selected, copies, this);
                gm=1;
                if (!(go)) a7();
                go=false;
            }
            catch (IOException ex) {
                base.a((Exception) ex);
            }
        }

        /// <summary>
        /// Input stream that a7 reads instead of a file or bytes.
        /// </summary>
        public void b( j2cs.ipz81i stream ) {
            base.i=stream;
        }

        /// <summary>
        /// Output stream that a6 writes instead of the file named by u.
        /// </summary>
        public void a( j2cs.ipz81i stream ) {
            base.h=stream;
        }

        public override void a6() {
            ipz81ad writer=null;
            try {
                if (!(d())) return;
                gm=2;
                // Writer choice: an output stream h comes first, with this passed only when gr is
                // set. With gr and no filename, ipz81aw gets no stream; with gr and a filename, it
                // writes through ipz81f. Otherwise ipz81cd opens the file read-write.
                j2cs.ipz81b archiveFile=!(((ipz81a7) this).u.Equals("")) ? new j2cs.ipz81b(((ipz81a7) this).u) : null;
                if ((gr) && (base.h != null)) {
                    writer=new ipz81aw(base.h, gn, this);
                }
                else if (base.h != null) {
                    writer=new ipz81aw(base.h, gn, null);
                }
                else if ((gr) && (archiveFile == null)) {
                    writer=new ipz81aw(null, gn, this);
                }
                else if (gr) {
                    writer=new ipz81aw(new j2cs.ipz81f(archiveFile), gn, this);
                }
                else {
                    writer=new ipz81cd(new j2cs.ipz81n(archiveFile, "rw"), gn);
                }
                writer.bp(m());
                writer.bi(true);
                writer.bo(ii);
                // bh(true) is set when the total size t exceeds ipz81cz.a or the list holds 65534
                // or more items.
                if (((ipz81a7) this).t>ipz81cz.a) writer.bh(true);
                if (gt.a()>=65534) writer.bh(true);
                // Encryption to a stream, or with gr set, is refused with error 106 unless ij
                // allows it.
                if ((!(password.Equals(""))) && ((gr) || (base.h != null)) && (!(ij))) {
                    ((ipz81a7) this).a(106, "Streaming not supported while encrypting zip files.");
                }
                for (int index=0; index<gt.a(); index=index+1) {
                    // Only items flagged in gu are written, and nothing more is written once go is
                    // set.
                    if ((gu[index]) && (!(go))) a8(index, writer);
                }
                if (!(go)) writer.bn();
                // The writer is released only when no output stream h was given or gp is set, so a
                // caller's stream otherwise stays with the caller.
                if ((base.h == null) || (gp)) writer.br(); //close the stream.
            }
            catch (Exception ex) {
                try {
                    if (((base.h == null) || (gp)) && (writer != null)) writer.br(); //close the stream.
                }
                catch (Exception) {
                }
                // IOExceptions go to base.a, ipz81x is rethrown, and any other exception becomes
                // ipz81x 700 carrying its type name.
                gm=0;
                if (ex is IOException) base.a(ex);
                else if (ex is ipz81x) throw (ipz81x) ex;
                else {
                    string typeName=ex.GetType().Name;
                    string message = "Unknown exception type (" + typeName + "): " + ipz81x.c(ex);
                    throw new ipz81x(700, message);
                }
            }
            gm=0;
            // A cancelled write deletes the file named by u, ignoring failures, and resets the
            // component with ba().
            if (go) {
                try {
                    new j2cs.ipz81b(((ipz81a7) this).u).i();
                }
                catch (Exception) {
                }
                ba();
            }
        }

        /// <summary>
        /// Rebuilds gt from reader: each entry gets a new item through a5, which is then filled in
        /// at the same index, including the current archive password. Both strings derived from m()
        /// get the same U+00A0 to U+00E1 replacement.
        /// </summary>
        private void LoadEntries( ipz81n reader ) {
            gt.Clear();
            for (int index=0; index<reader.l; index++) {
                ipz81cn entry=reader.c(index);
                a5();
                ((ipz81cl) gt.b(index)).a(j2cs.ipz81k.a(entry.x()));
                ((ipz81cl) gt.b(index)).h(v(entry.m()).Replace('\u00A0', '\u00E1'));
                ((ipz81cl) gt.b(index)).d(y(entry.m()).Replace('\u00A0', '\u00E1'));
                ((ipz81cl) gt.b(index)).c(entry.e());
                ((ipz81cl) gt.b(index)).d(entry.a());
                ((ipz81cl) gt.b(index)).a(entry.j());
                ((ipz81cl) gt.b(index)).c(entry.aa());
                ((ipz81cl) gt.b(index)).i(password);
                ((ipz81cl) gt.b(index)).b(entry.w());
                ((ipz81cl) gt.b(index)).b(entry.k());
                ((ipz81cl) gt.b(index)).c(entry.r() ? entry.v() : 0);
            }
            // The reader's nt replaces ii.
            ii=reader.nt;
        }

        /// <summary>
        /// Opens the archive for reading and sets gm to 1. The source is the input stream i if set;
        /// otherwise the file named by u when archiveBytes is null or empty, with error 119 if u is
        /// empty; otherwise archiveBytes.
        /// </summary>
        public override void a7() {
            if (ac()) ((ipz81a7) this).a(125, "Component is busy.");
            gm=1;
            try {
                if (ig != null) t();
                if (base.i != null) {
                    ig=new ipz81n(base.i, gn, base.k, ignoreVersion);
                }
                else if (archiveBytes == null || archiveBytes.Length == 0) {
                    if (((ipz81a7) this).u.Equals("")) ((ipz81a7) this).a(119, "A valid archive filename must be specified.");
                    ig=new ipz81n(((ipz81a7) this).u, gn, base.k, ignoreVersion);
                }
                else {
                    ig=new ipz81n(archiveBytes, gn, base.k, ignoreVersion);
                }
                LoadEntries(ig);
                ig.d();
            }
            catch (IOException ex) {
                // A failed read leaves the list empty before the error is reported.
                gt.Clear();
                ae();
                base.a((Exception) ex);
            }
        }

        /// <summary>
        /// Passes the item's own password, encoded, to the reader before extraction; an empty one
        /// leaves the reader unchanged.
        /// </summary>
        protected internal override void e( int index ) {
            string filePassword=((ipz81cl) gt.c(index)).d();
            if (!filePassword.Equals(""))
            {
                ig.b(EncodePassword(filePassword));
            }
        }

        protected internal override void a0() {
            ig.f();
        }

        protected internal override void az() {
            ig.d();
        }

        protected internal void t() {
            ig.i();
        }

        protected internal override void a9( int index ) {
            try {
                ipz81cn entry=ig.c(index);
                // Bit 16 marks a directory. When gq is set and the path is not empty, the
                // directory is created under gs, and a failure raises error 113.
                if ((entry.j() & 16) != 0) {
                    if ((((ipz81cl) gt.b(index)).j().Length>0) && (gq)) {
                        string directoryPath=gs+((ipz81cl) gt.b(index)).j();
                        if (!(new j2cs.ipz81b(directoryPath).h())) {
                            bool created=new j2cs.ipz81b(directoryPath).c();
                            if (!(created)) ((ipz81a7) this).a(113, "Failed to create necessary directories.");
                        }
                    }
                }
                else {
                    // After a successful extraction that was not cancelled, with gq set, the
                    // item's attributes o() are applied to the written file.
                    bool extracted=a(((ipz81cl) gt.b(index)).j(), ((ipz81cl) gt.b(index)).f(), ig.b(index), ig.c(index).x(), index);
                    if (((extracted) && (!(go)) && (gq)) && (!(((ipz81cl) gt.b(index)).j().Equals("")))) a(new j2cs.ipz81b(gs+((ipz81cl) gt.b(index)).j()), ((ipz81cl) gt.b(index)).o());
                }
            }
            catch (IOException ex) {
                base.a((Exception) ex);
            }
            catch (ipz81x zipEx) {
                // Error 105 asks the owner for another password through a(index, newPassword). An
                // empty answer rethrows. Otherwise the password is stored, handed to the reader by
                // e, and the extraction is retried, and this repeats on each further 105.
                if (zipEx.a() == 105) {
                    string[] newPassword=new string[]{ipz81ch.d};
                    a(index, newPassword);
                    if (newPassword[0].Length == 0) {
                        throw zipEx;
                    }
                    ((ipz81cl) gt.c(index)).i(newPassword[0]);
                    e(index);
                    a9(index);
                } 
                else {
                    throw zipEx;
                }
            }
        }

        protected internal override void a4() {
            if (ig != null) t();
        }

        /// <summary>
        /// After the base reset, clears the password, ii, the text flag and startingOffset.
        /// </summary>
        public override void ba() {
            base.ba();
            o("");
            n("");
            c(false);
            startingOffset=0L;
        }

        /// <summary>
        /// Only an ipz81aa owner is asked; otherwise the array keeps what the caller put in it.
        /// </summary>
        public void a( int index, string[] newPassword ) {
            if (!(base.k==null) && base.k is ipz81aa) {
                ((ipz81aa) base.k).o(index, newPassword);
            }
        }
    }
}
