/*
 * Extends the ipz82ci archive so that writing puts a META-INF/ directory entry and a
 * META-INF/MANIFEST.MF entry first. a8 inserts either entry at the front of kv when it is missing
 * and arms two pending flags. The overridden a(index, output) then writes the directory entry with
 * jarMarker and, when the manifest entry has no content, writes a default manifest. The manifest
 * field is filled by bd, set through a(String) and cleared by af.
 */
namespace nsoftware.core {
using System;

using nsoftware.core.j2cs;
internal class JarArchive : ipz82ci {

    private byte[] jarMarker;

    /// <summary>
    /// Cleared once the first entry named META-INF/ is written, so later entries with that name go
    /// to base.a.
    /// </summary>
    private bool metaInfPending;
    
    private bool defaultManifestPending;
    

    private void InitJarMarker() {
        jarMarker = new byte[4];
        jarMarker[0] = unchecked((byte) 254); 
        jarMarker[1] = unchecked((byte) 202); 
        jarMarker[2] = unchecked((byte) 0); 
        jarMarker[3] = unchecked((byte) 0); 
    }

    /// <summary>
    /// An empty value leaves the manifest entry's own content in place; when that is empty too, the
    /// default text is written instead.
    /// </summary>
    private string manifest = "";
    
    public JarArchive(object owner, object context) : base(owner, context) { 
        InitJarMarker();
        af("UTF-8");
        if (owner is ipz82eb) {
          ((ipz82b4) this).k = (ipz82eb) owner;
        }
    }

    private byte[] BuildDefaultManifest() {
        String text = "Manifest-Version: 1.0\n" + "\n"; 
        return ipz82be.d(text);
    }

    public String c() { 
        return manifest; 
    }

    public void a(String value) { 
        if (km == 2) ((ipz82b4) this).a(125, "Component is busy."); 
        manifest = aa(value); 
    }

    protected internal override void bb() { 
        kv.Add ( new ipz82s() ); 
    }

    public override void a8() {
        int metaInfIndex;
        int manifestIndex;
        if (ai()) ((ipz82b4)this).a(125, "Component is busy."); 
        metaInfIndex = -1;
        manifestIndex = -1;
        // Names are upper-cased so they match in any case, with or without a leading slash; the
        // loop stops as soon as both entries are found.
        for (int i = 0; i < kv.a() && (metaInfIndex == -1 || manifestIndex == -1); i++) {
            String name = ((ipz82s) kv.b(i)).f().ToUpper();
            if (name.Equals("META-INF/") || name.Equals("/META-INF/")) metaInfIndex = i;
            else if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) manifestIndex = i;
        }
        if (manifestIndex == -1) {
            kv.a ( 0, new ipz82s() );
            ((ipz82s) kv.b(0)).h("META-INF/MANIFEST.MF");
            ((ipz82s) kv.b(0)).d(manifest);
            ((ipz82s) kv.b(0)).a(32);
            ((ipz82s) kv.b(0)).c("");
            manifestIndex = 0;
        }
        // The directory is also inserted at 0, so it ends up first and the manifest moves one
        // place down; for example, a manifest found at 3 becomes 4.
        if (metaInfIndex == -1) {
            kv.a ( 0, new ipz82s() );
            ((ipz82s) kv.b(0)).h("META-INF/");
            ((ipz82s) kv.b(0)).d("");
            ((ipz82s) kv.b(0)).a(16);
            ((ipz82s) kv.b(0)).c("");
            manifestIndex++;
        }
        if (!manifest.Equals("")) 
            ((ipz82s) kv.b(manifestIndex)).d(manifest);
        metaInfPending = true;
        // This is read after the override above, so the default manifest is used only when the
        // field and the entry's own value are both empty.
        defaultManifestPending = ((ipz82s) kv.b(manifestIndex)).j().Equals("");
        base.a8();
    }

    public override void bd() {
        base.bd();
        manifest = "";
        // The first manifest entry found supplies the field; when there is none, the field stays
        // empty.
        for (int i = 0; i < kv.a(); i++) {
            String name = ((ipz82s) kv.b(i)).f().ToUpper();
            if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
                manifest = ((ipz82s) kv.b(i)).j(); 
                return;
            }
        }
    }

    /// <summary>
    /// Each special write is wrapped by a(index, new bool[1]) and g(index) and returns early, so
    /// base.a does not also write the entry.
    /// </summary>
    protected internal override void a(int index, ipz82ab output) {
        String name;
        ipz82ea header;
        byte[] data;
        
        name = ((ipz82s) kv.b(index)).f().ToUpper();
        if (metaInfPending && name.Equals("META-INF/")) {
            ((ipz82b4) this).a(index, new bool[1]);
            metaInfPending = false;
            header = new ipz82ea("META-INF/");
            header.b(jarMarker);
            header.h(8);
            header.g();
            header.c(16);
            output.by(header);
            output.bz();
            g(index);
            return; 
        }
        if (defaultManifestPending && name.Equals("META-INF/MANIFEST.MF")) {
            ((ipz82b4) this).a(index, new bool[1]);
            defaultManifestPending = false;
            header = new ipz82ea("META-INF/MANIFEST.MF");
            header.h(8);
            header.g();
            output.by(header);
            data = this.BuildDefaultManifest();
            output.b5 (data, 0, data.Length);
            output.bz();
            g(index);
            return; 
        }
        base.a(index, output);
    }

    protected internal override void bf(int index) {
        String name = ((ipz82s) kv.b(index)).f().ToUpper();
        bool isManifest = name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF");
        // This branch is taken only for a manifest entry when the manifest field is non-empty and
        // d is false; the field is then passed to a(...) instead of base.bf, and an IOException is
        // reported through a(Exception).
        if (!(!isManifest ? true : manifest.Equals("") ? true : ((ipz82b4)this).d) ) {
          try {
            a(manifest, manifest, ms.b(index), ms.c(index).ac(), index);
          }
          catch (System.IO.IOException ex) {
            ((ipz82b4) this).a((Exception) ex);
          }
        }
        else base.bf(index);
    }

    public override void af() {
        base.af(); 
        a("");
        af("UTF-8");
    }

}
}
