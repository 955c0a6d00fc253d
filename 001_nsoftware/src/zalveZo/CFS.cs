/*
 * Builds archives that must hold a META-INF/ directory entry and a META-INF/MANIFEST.MF entry, on
 * top of a base zip component. Before compressing, fL looks for both entries in the list lgu and
 * inserts any that are missing at the front. While writing, fP and fN emit the directory entry
 * and, when the manifest entry has an empty R(), a generated default manifest. Every other entry
 * goes to the base class. After the async fN, E is refilled from the manifest entry.
 */
namespace zalveZo {
using System;
using ip240V;
using nsoftware.IPWorks.System;
using System.Threading.Tasks;

internal sealed class CFS : CtJ {
	private byte[] DefaultManifest() {
		// A default manifest holds only the version header, ended by the blank line that closes
		// the main section.
		string s = "Manifest-Version: 1.0\n\n";

		return CpX.se(s);
	}

	public void H(string s) {
		// Reports error 125 while v equals 2, before E is changed.
		if (v == 2) base.s(125, "Component is busy.");

		E = T(s);
	}
	  
	protected internal override void fG()
	{
		lgu.Add(new CFA());
	}

	#region Async version
	public override async System.Threading.Tasks.Task fL()
	{
		if (H()) ((CFX)this).s(125, "Component is busy.");

		// try to find either the archive or manifest entries
		int archive = -1;
		int manifest = -1;
		string name;
	
		// The loop stops early once both indexes are found. Names are upper-cased with the
		// invariant culture, so matching ignores case, and forms with and without a leading slash
		// both count.
		for (int i = 0; (i < lgu.Count) && ((archive == -1) || (manifest == -1)); i++) {
			name = ((CFA)lgu[i]).M();

			if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/")) archive = i;
			else if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/")) archive = i;
			else if (name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("META-INF/MANIFEST.MF") || name.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("/META-INF/MANIFEST.MF")) manifest = i;
		}
		
		if (manifest == -1) {
			lgu.Insert(0, new CFA());
			((CFA)lgu[0]).o("META-INF/MANIFEST.MF");
			((CFA)lgu[0]).K(E);
			((CFA)lgu[0]).s(32);
			((CFA)lgu[0]).V("");
			
			manifest = 0;
		}
		
		// Inserting at 0 shifts every later entry down by one. For example, a manifest inserted at
		// 0 moves to 1, which is why manifest is incremented below.
		if (archive == -1) {
			lgu.Insert(0, new CFA());
			((CFA)lgu[0]).o("META-INF/");
			((CFA)lgu[0]).K("");
			((CFA)lgu[0]).s(16);
			((CFA)lgu[0]).V("");

			manifest++;
		}

		// A non-empty E overrides the K value of a manifest entry that was already in the list.
		if (!E.Equals("")) ((CFA)lgu[manifest]).K(E);
		// j marks the directory entry as still to be written. C is true when the manifest's R() is
		// empty, and then the default manifest bytes are generated during writing.
		j = true;
		C = ((CFA)lgu[manifest]).R().Equals("");

		await base.fL();
	}

	public override async System.Threading.Tasks.Task fN()
	{

		await base.fN();

		// E stays empty if no entry has either manifest name.
		E = "";
		for (int i = 0; i < lgu.Count; i++ ) {
			string name = ((CFA)lgu[i]).M().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) {
				E = ((CFA)lgu[i]).R();
				break;
			}
		}
	}

	protected internal override async System.Threading.Tasks.Task fP(int index, Chg zipstream)
	{
		// Process Container classes
		string name = ((CFA)lgu[index]).M().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		// Only the exact "META-INF/" form matches here. Clearing j means this branch runs once per
		// compression.
		if (j && name.Equals("META-INF/")) {
			// Add first
			o(index, new bool[1]);
			j = false;
			
			ChY entry = new ChY("META-INF/");
			entry.Co(this.t);

			// Deflated
			entry.K(8);
			// Only store select fields
			entry.LB();
			// No requirement for an extraction version
			entry.CI(0x10);

			await zipstream.UL(entry);
			await zipstream.tx();
			D(index);
		} else if (C && name.Equals("META-INF/MANIFEST.MF")) {
			o(index, new bool[1]);
			C = false;

			ChY entry = new ChY("META-INF/MANIFEST.MF");
			// Deflated
			entry.K(8);
			// Only store select fields
			entry.LB();

			await zipstream.UL(entry);
			// Write it
			byte[] data = DefaultManifest();
			await zipstream.qm(data, 0, data.Length);
			await zipstream.tx();
			D(index);
		} else await base.fP(index, zipstream);

	}

	protected internal override async System.Threading.Tasks.Task Um(int index)
	{
		string name = ((CFA)lgu[index]).M().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		// A manifest entry is handed to i with E instead of to the base class only when E is
		// non-empty and lih is false. An IOException goes to X.
		if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !E.Equals("") && !lih) {
			try {
				string path = ((CFA)lgu[index]).R();
				await i(path, E, ltc.qM(index), ltc.H(index).LC(), index, ((CFA)lgu[index]).vs());
			} catch (System.IO.IOException ex) {
					X(ex);
			}
		} else await base.Um(index);
	}

	#endregion

	/// <summary>
	/// Synchronous twin of fP: it takes the same steps, with Ux, r and tU in place of the awaited
	/// calls.
	/// </summary>
	protected internal override void fN(int index, Chg zipstream)
	{
		// Process Container classes
		string name = ((CFA)lgu[index]).M().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		if (j && name.Equals("META-INF/")) {
			// Add first
			o(index, new bool[1]);
			j = false;

			ChY entry = new ChY("META-INF/");
			entry.Co(this.t);

			// Deflated
			entry.K(8);
			// Only store select fields
			entry.LB();
			// No requirement for an extraction version
			entry.CI(0x10);

			zipstream.Ux(entry);
			zipstream.tU();
			D(index);
		} else if (C && name.Equals("META-INF/MANIFEST.MF")) {
			o(index, new bool[1]);
			C = false;

			ChY entry = new ChY("META-INF/MANIFEST.MF");
			// Deflated
			entry.K(8);
			// Only store select fields
			entry.LB();

			zipstream.Ux(entry);
			// Write it
			byte[] data = DefaultManifest();
			zipstream.r(data, 0, data.Length);
			zipstream.tU();
			D(index);
		} else base.fN(index, zipstream);
	}

	/// <summary>
	/// Synchronous twin of Um, with l in place of i.
	/// </summary>
	protected internal override void UE(int index)
	{
		string name = ((CFA)lgu[index]).M().ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		if ((name.Equals("META-INF/MANIFEST.MF") || name.Equals("/META-INF/MANIFEST.MF")) && !E.Equals("") && !lih) {
			try {
				string path = ((CFA)lgu[index]).R();
				l(path, E, ltc.qM(index), ltc.H(index).LC(), index, ((CFA)lgu[index]).vs());
			} catch (System.IO.IOException ex) {
					X(ex);
			}
		} else base.UE(index);
	}

	public override async System.Threading.Tasks.Task fj()
	{
		await base.fj();

		// Resetting through H means the busy check applies here as well.
		H("");
		i("UTF-8");
	}
}
}
