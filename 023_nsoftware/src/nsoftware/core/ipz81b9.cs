/*
 * Extends the zip component for jar output. Before writing, a6 makes sure a META-INF/ directory
 * entry and a META-INF/MANIFEST.MF entry head the entry list, and a8 writes those two entries
 * itself. Reading and extraction keep the manifest text in a field. Text set through a(string)
 * replaces the manifest entry's j() value on write. When that value ends up empty, a built-in
 * default manifest is written instead.
 */
namespace nsoftware.core {
    using System;
    using nsoftware.core.j2cs;
    using System.IO;

    internal class ipz81b9 : ipz81w {
        /// <summary>
        /// Four bytes that a8 hands to the META-INF/ directory entry through b(...).
        /// </summary>
        private byte[] jarMarker;

        /// <summary>
        /// Set by a6 and cleared after the first META-INF/ entry is written, so a8 handles at most
        /// one such entry itself per write.
        /// </summary>
        private bool writeMetaInfDirectory;

        /// <summary>
        /// True when the manifest entry's j() value is empty at the end of a6; a8 then writes
        /// DefaultManifest() instead and clears the flag.
        /// </summary>
        private bool writeDefaultManifest;

        private void InitJarMarker() {
            jarMarker=new byte[]{(byte) 0xfe, (byte) 0xca, (byte) 0, (byte) 0};
        }

        private string manifest="";

        public ipz81b9( object owner, object parent ) : base(owner, parent) {
            InitJarMarker();
            aa("UTF-8");
            // Only an ipz81cm owner is stored in k; any other owner leaves k as the base
            // constructor set it.
            if (owner is ipz81cm) {
                ((ipz81a7) this).k=(ipz81cm) owner;
            }
        }

        private byte[] DefaultManifest() {
            string text="Manifest-Version: 1.0\n\n";
            return ipz81bf.d(text);
        }

        public string c() {
            return manifest;
        }

        public void a( string value ) {
            // gm is 2 while the base class writes an archive, so the manifest cannot be changed
            // during a6.
            if (gm==2) ((ipz81a7) this).a(125, "Component is busy.");
            manifest=v(value);
        }

        /// <summary>
        /// Supplies ipz81am items, so entries loaded from an archive are the type that a6, a7, a8
        /// and a9 cast to.
        /// </summary>
        protected internal override void a5() {
            gt.Add(new ipz81am());
        }

        public override void a6() {
            if (ac())
            {
                ((ipz81a7) this).a(125, "Component is busy.");
            }
            int metaInfIndex=-1;
            int manifestIndex=-1;
            // Names are compared in upper case, with or without a leading slash, and the loop
            // stops once both entries are found.
            for (int index=0; (index<gt.a()) && ((metaInfIndex==-1) || (manifestIndex==-1)); index++)
            {
                string name=((ipz81am) gt.b(index)).f();
                if (name.ToUpper().Equals("META-INF/")) metaInfIndex=index;
                else if (name.ToUpper().Equals("/META-INF/")) metaInfIndex=index;
                else if ((name.ToUpper().Equals("META-INF/MANIFEST.MF")) || (name.ToUpper().Equals("/META-INF/MANIFEST.MF"))) manifestIndex=index;
            }
            if (manifestIndex==-1)
            {
                // A missing manifest is inserted at the front with attribute 32 and the current
                // manifest text.
                gt.a(0, new ipz81am());
                ((ipz81am) gt.b(0)).h("META-INF/MANIFEST.MF");
                ((ipz81am) gt.b(0)).d(manifest);
                ((ipz81am) gt.b(0)).a(32);
                ((ipz81am) gt.b(0)).c("");
                manifestIndex=0;
            }
            if (metaInfIndex==-1)
            {
                // Inserting the directory at 0 shifts every entry by one, so manifestIndex moves
                // too. With neither entry present, the list starts META-INF/, META-INF/MANIFEST.MF
                // and manifestIndex ends at 1.
                gt.a(0, new ipz81am());
                ((ipz81am) gt.b(0)).h("META-INF/");
                ((ipz81am) gt.b(0)).d("");
                ((ipz81am) gt.b(0)).a(16);
                ((ipz81am) gt.b(0)).c("");
                manifestIndex++;
            }
            if (!(manifest.Equals(""))) ((ipz81am) gt.b(manifestIndex)).d(manifest);
            writeMetaInfDirectory=true;
            writeDefaultManifest=((ipz81am) gt.b(manifestIndex)).j().Equals("");
            base.a6();
        }
			
        /// <summary>
        /// After the list is read, the manifest field is refilled from the j() value of the first
        /// manifest entry found, or left empty when the archive has none.
        /// </summary>
        public override void a7() {
            base.a7();
            manifest="";
            for (int index=0; index<gt.a(); index++)
            {
                string name=((ipz81am) gt.b(index)).f().ToUpper();
                if ((name.Equals("META-INF/MANIFEST.MF")) || (name.Equals("/META-INF/MANIFEST.MF")))
                {
                    manifest=((ipz81am) gt.b(index)).j();
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike a6, only names without a leading slash are handled here; every other entry goes
        /// to base.a8.
        /// </summary>
        protected internal override void a8( int index, ipz81ad writer ) {
            string name=((ipz81am) gt.b(index)).f().ToUpper();
            if (writeMetaInfDirectory)
            {
                if (name.Equals("META-INF/"))
                {
                    ((ipz81a7) this).a(index, new bool[]{false});
                    writeMetaInfDirectory=false;
                    // The directory entry carries jarMarker and attribute 16 and has no data, so
                    // it is closed with bm right after bj.
                    ipz81cn entry=new ipz81cn("META-INF/");
                    entry.b(jarMarker);
                    entry.g(8);
                    entry.g();
                    entry.e(16);
                    writer.bj(entry);
                    writer.bm();
                    f(index);
                    return;
                }
            }
            if (writeDefaultManifest)
            {
                if (name.Equals("META-INF/MANIFEST.MF"))
                {
                    ((ipz81a7) this).a(index, new bool[]{false});
                    writeDefaultManifest=false;
                    ipz81cn entry=new ipz81cn("META-INF/MANIFEST.MF");
                    entry.g(8);
                    entry.g();
                    writer.bj(entry);
                    // The default manifest holds only the version line and a blank line, encoded
                    // with ipz81bf.d.
                    byte[] content=this.DefaultManifest();
                    writer.bt(content, 0, content.Length);
                    writer.bm();
                    f(index);
                    return;
                }
            }
            base.a8(index, writer);
        }

        protected internal override void a9( int index ) {
            string name=((ipz81am) gt.b(index)).f().ToUpper();
            // When manifest text is held and the run is not cancelled, this.a gets that text as
            // its first two arguments, where base.a9 passes the entry's j() and f() values.
            if (((name.Equals("META-INF/MANIFEST.MF")) || (name.Equals("/META-INF/MANIFEST.MF"))) && !(manifest.Equals("")) && (!(go)))
            {
                try {
                    this.a(manifest, manifest, ig.b(index), ig.c(index).x(), index);
                }
                catch (IOException ex) {
                    ((ipz81a7) this).a((Exception) ex);
                }
            }
            else base.a9(index);
        }

        public override void ba() {
            base.ba();
            // Clearing the manifest and reapplying UTF-8 brings the component back to its
            // constructed state.
            this.a("");
            aa("UTF-8");
        }
    }
}
