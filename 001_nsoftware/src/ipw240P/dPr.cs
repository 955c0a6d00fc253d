/*
 * Keeps an archive's entry list O holding a META-INF/ directory entry and a META-INF/MANIFEST.MF
 * entry, with the manifest text held in u. EG runs before the base class builds the archive: it
 * finds or inserts both entries and sets the one-shot flags i and S. Ev and EH are the sync and
 * async twins that use those flags to write each special entry once. Cy and CB are twins that hand
 * the manifest entry to b or J with the text in u, and Ea reloads u from the manifest entry after
 * the base call.
 */
namespace ipw240P {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Globalization;

  using System.Threading.Tasks;
  using nsoftware.async;
  using nsoftware.IPWorks;
  using ipw240P;

  internal sealed class dPr : dkF {
    /// <summary>
    /// Supplies the manifest body written when the manifest entry has an empty e() value.
    /// </summary>
    private byte[] GetDefaultManifest() {
      // Default manifest contents.
      string manifestInline = "Manifest-Version: 1.0\n\n";

      return dxa.so(manifestInline);
    }

    public void s(string manifest) {
      // Reports error 125 through k when Q is 2, then stores the converted manifest text in u.
      if (Q == 2) {
        ((dPu) this).k(125, "Component is busy.");
      }
      u = c(manifest);
    }

    protected internal override void EZ() {
      O.Add(new dPy());
    }

    public override async Task EG()
    {
      if (((dPu) this).s()) {
        ((dPu) this).k(125, "Component is busy.");
      }
      int n;
      t = -1;
      Y = -1;
      // The scan stops early once both indices are found; t and Y stay -1 for any entry that is
      // missing.
      for (n = 0; (n < O.Count) && ((t == -1) || (Y == -1)); n++) {
        var entryName = ((dPy) O[n]).s(); if (entryName.ToUpper(CultureInfo.InvariantCulture).Equals("META-INF/")) {
          t = n;
        } else if (entryName.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/")) {
          t = n;
        } else if (entryName.ToUpper(CultureInfo.InvariantCulture) .Equals("META-INF/MANIFEST.MF") || entryName.ToUpper(CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF")) {
          Y = n;
        }
      }
      if (Y == -1) // Add manifest file metadata if the user doesn't specify it
      {
        // Both inserts go to the front. Example: with O = [a.txt], the manifest goes to 0 and Y =
        // 0; the directory then goes to 0 and pushes the manifest to 1.
        O.Insert(0, new dPy());
        ((dPy) O[0]).A("META-INF/MANIFEST.MF");
        ((dPy) O[0]).c(u);
        ((dPy) O[0]).w(32);
        ((dPy) O[0]).i("");
        Y = 0;
      }
      if (t == -1) // Add META-INF directory metadata if the user doesn't specify it
      {
        O.Insert(0, new dPy());
        ((dPy) O[0]).A("META-INF/");
        ((dPy) O[0]).c("");
        ((dPy) O[0]).w(16);
        ((dPy) O[0]).i("");
        // The directory insert shifts the manifest down by one, so Y must follow it.
        Y++;
      }
      if (! u.Equals("")) // If a manifest file was provided, update the metadata
      {
        ((dPy) O[Y]).c(u);
      }
      i = true;
      // S is true only when the manifest entry's e() is empty; Ev and EH then write the default
      // manifest for it.
      S = ((dPy) O[Y]).e().Equals("");
      await base.EG();
    }

    public override async Task Ea() {
      await base.Ea();
      // u is cleared first, so it stays empty when no entry matches either manifest name.
      u = "";
      int index;
      string name;
      for (index = 0; index < O.Count; index++) {
        name = ((dPy) O[index]).s().ToUpper(CultureInfo.InvariantCulture);
        if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
           u = ((dPy) O[index]).e();
          break;
        }
      }
    }

    protected internal override void Ev(int index, dTx output) {
      string name = ((dPy) O[index]).s().ToUpper(CultureInfo.InvariantCulture);
      // Only the exact name "META-INF/" matches here, with no leading slash. Clearing i makes this
      // branch run once, and u(index) follows the write.
      if (i && (name.Equals("META-INF/"))) {
        P(index, new bool[1]);
        i = false;
        dTr entry = new dTr("META-INF/");
        entry.gB(mxk);
        entry.Y(8);
        entry.Qz();
        entry.gX(16);
        output.Cx(entry);
        output.Qv();
        u(index);
      }
      else if (S && (name.Equals("META-INF/MANIFEST.MF"))) {
        P(index, new bool[1]);
        S = false;
        dTr entry = new dTr("META-INF/MANIFEST.MF");
        entry.Y(8);
        entry.Qz();
        output.Cx(entry);
        byte[] outBytes = GetDefaultManifest();
        output.I(outBytes, 0, outBytes.Length);
        output.Qv();
        u(index);
      }
      else {
        base.Ev(index, output);
      }
    }

    protected internal override async Task EH(int index, dTx output) {
      string name = ((dPy) O[index]).s().ToUpper(CultureInfo.InvariantCulture);
      if (i && (name.Equals("META-INF/"))) {
        P(index, new bool[1]);
        i = false;
        dTr entry = new dTr("META-INF/");
        entry.gB(mxk);
        entry.Y(8);
        entry.Qz();
        entry.gX(16);
        await output.Cv(entry);
        await output.QH();
        u(index);
      }
      else if (S && (name.Equals("META-INF/MANIFEST.MF"))) {
        P(index, new bool[1]);
        S = false;
        dTr entry = new dTr("META-INF/MANIFEST.MF");
        entry.Y(8);
        entry.Qz();
        await output.Cv(entry);
        byte[] outBytes = GetDefaultManifest();
        await output.Bj(outBytes, 0, outBytes.Length);
        await output.QH();
        u(index);
      }
      else {
        await base.EH(index, output);
      }
    }

    protected internal override void Cy(int index) {
      string name = ((dPy) O[index]).s().ToUpper(CultureInfo.InvariantCulture);
      // The manifest entry bypasses base handling only when u holds text and mtn is false. An
      // IOException from b goes to e instead of propagating.
      if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && ! u.Equals("") && ! mtn)
      {
        try {
          string fileName;
          fileName = ((dPy) O[index]).e();
          b(fileName, u, nfs.Tp(index), nfs.TM(index).CA(), index, ((dPy) O[index]).tN());
        } catch (System.IO.IOException ex) {
          e(ex);
        }
      } else {
        base.Cy(index);
      }
    }

    protected internal override async Task CB(int index) {
      string name = ((dPy) O[index]).s().ToUpper(CultureInfo.InvariantCulture);
      if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && ! u.Equals("") && ! mtn)
      {
        try {
          string fileName;
          fileName = ((dPy) O[index]).e();
          await J(fileName, u, nfs.Tp(index), nfs.TM(index).CA(), index, ((dPy) O[index]).tN());
        } catch (System.IO.IOException ex) {
          e(ex);
        }
      } else {
        await base.CB(index);
      }
    }

    public override async Task QU() {
      // After the base call, b is reset to an empty value and "UTF-8".
      await base.QU();
      b.s("");
      b.X("UTF-8");
    }

  }
}
