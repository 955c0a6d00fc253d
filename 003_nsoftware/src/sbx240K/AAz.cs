/*
 * Keeps the state of an XML component built on AAf: a DOM document in etj, formatting settings in
 * etv, namespace pairs in eto, a reference list in etp, and etq, which points at the reference
 * list in use. Named options such as IncludeKey or StripWhitespace are read through Ah and written
 * through o. Bh restores them all through ResetState. Ar can switch etq to the list of an entry in
 * efc, and s fills an entry's list from library XML references.
 */
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using System;

namespace sbx240k
{
	public class AAz : AAf
	{		

		protected SBXMLCore.TElXMLDOMDocument etj;

		protected int k;

		protected string etk;

		protected bool etl;

		protected bool etm;

		protected bool etn;

		protected Awl eto;

		protected Awf etp;

		/// <summary>
		/// Not owned here: it aliases etp or the m list of an efc entry, so BV sets it to null
		/// instead of releasing it.
		/// </summary>
		protected Awf etq;

		protected bool etr;

		protected bool ets;

		protected short ett;

		protected string etu;

		protected Awz etv;

		/// <summary>
		/// The old document and formatting object go through fo.v before fresh instances replace
		/// them. eto and etp are cleared in place, so they must already exist, which the
		/// constructor ensures.
		/// </summary>
		private void ResetState() {
			object obj;
			if (etj != null) {
				obj = etj;
				fo.v(ref obj);
				etj = (SBXMLCore.TElXMLDOMDocument) obj;
			}
			etj = new SBXMLCore.TElXMLDOMDocument();
			if (etv != null) {
				obj = etv;
				fo.v(ref obj);
				etv = (Awz) obj;
			}
			etv = new Awz();
			eto.Clear();
			etp.Clear();
			etu = "";
			etk = "";
			etl = true;
			etm = true;
			etn = false;
			etr = true;
			ets = true;
			k = 0;
			ett = 8;
		}

		/// <summary>
		/// Each library reference is wrapped in a new AwI by H and appended to entry.m; a null list
		/// does nothing. If H or BS throws, that item goes through fo.v and the exception is
		/// rethrown, while items already appended stay in entry.m.
		/// </summary>
		protected void s(AAS entry, SBXMLSec.TElXMLReferenceList references) {
			if (references == null) return;
			int last = (references.Count) - 1;
			int index = 0;
			if (index <= last) {
				// last moves one past the final index, so the do-while stops after index Count-1;
				// the outer check skips the loop when Count is 0.
				last++;
				do {
					SBXMLSec.TElXMLReference reference = references[index];
					AwI item = new AwI();
					try {
						item.H(reference);
						entry.m.BS(item);
					}
					catch (System.Exception) {
						object obj = item;
						fo.v(ref obj);
						item = (AwI) obj;
						throw;
					}
					index++;
				}
				while (index != last);
			}
		}

		public string N() => etk;
		public void QB(string value) => etk = value;
		public Awf P() => etq;

		/// <summary>
		/// Known option names are formatted through the metaclass from BM; unknown names fall
		/// through to the base class.
		/// </summary>
		protected override string Ah(string name) {
			if (fo.e(name, "IncludeKey")) return this.BM().Bw(etr); else if (fo.e(name, "IncludeKeyValue")) return this.BM().Bw(ets); else if (fo.e(name, "KeyInfoDetails")) return this.BM().Bw(AYQ.F(ett)); else if (fo.e(name, "KeyInfoCustomXML")) return this.BM().Bw(etu); else if (fo.e(name, "XMLFormatting")) return this.BM().Bw(etv.Xr()); else if (fo.e(name, "WriteBOM")) return this.BM().Bw(etl); else if (fo.e(name, "NormalizeNewLine")) return this.BM().Bw(etm); else if (fo.e(name, "StripWhitespace")) return this.BM().Bw(etn); else return base.Ah(name);
		}

		protected override void o(string name, string value) {
			// KeyInfoDetails is parsed by AYQ.c, which also receives the current ett.
			if (fo.e(name, "IncludeKey")) etr = this.BM().y(value); else if (fo.e(name, "IncludeKeyValue")) ets = this.BM().y(value); else if (fo.e(name, "KeyInfoDetails")) ett = AYQ.c(this.BM().u(value), ett); else if (fo.e(name, "KeyInfoCustomXML")) etu = this.BM().u(value); else if (fo.e(name, "XMLFormatting")) etv.QB(this.BM().u(value)); else if (fo.e(name, "WriteBOM")) etl = this.BM().y(value); else if (fo.e(name, "NormalizeNewLine")) etm = this.BM().y(value); else if (fo.e(name, "StripWhitespace")) etn = this.BM().y(value); else base.o(name, value);
		}

		protected override void Bh() {
			base.Bh();
			this.ResetState();
		}

		protected override void Qt() {
		    base.Qt();
			this.etq = this.etp;
		}

		/// <summary>
		/// Only when flag bit 131072 is set is etq changed. It becomes etp when fo.H(name) holds.
		/// Otherwise it becomes the m list of the efc entry matching oI.D(name), or etp when that
		/// id equals eff.efl. Any other id goes to oI.b().
		/// </summary>
		protected override void Ar(string name, int flags) {
			base.Ar(name, flags);
			if ((flags & 131072) > 0) if (fo.H(name)) this.etq = this.etp; else {
				string id = oI.D(name);
				int index = efc.s(id);
				if (!(index < 0)) {
					AAS entry = ((AAl)(object) efc).m(index);
					this.etq = entry.m;
				}
				else if ((SBStrUtils.__Global.StringEquals(id, ((AAS)(object) eff).efl))) this.etq = this.etp; else oI.b();
			}
		}

		public AAz(object owner, object parent) : base(owner, parent) {
		    // etj and etv start as null so ResetState only creates them, while eto and etp are
		    // built first because ResetState clears them.
		    this.etj = null;
		    this.etv = null;
			this.eto = new Awl();
			this.etp = new Awf();
			this.etq = this.etp;
			this.ResetState();
		}

		public override void BV() {
			// etq is dropped first because it may alias etp, which is released next.
			this.etq = null;
			object obj = etp;
			fo.v(ref obj);
			etp = (Awf) obj;
			obj = eto;
			fo.v(ref obj);
			eto = (Awl) obj;
			obj = etv;
			fo.v(ref obj);
			etv = (Awz) obj;
			obj = etj;
			fo.v(ref obj);
			etj = (SBXMLCore.TElXMLDOMDocument) obj;
			base.BV();
		}

		[fn("AddKnownNamespace")] public void N(string prefix, string uri) {
			AwS item = new AwS(prefix, uri);
			this.eto.BS(item);
		}

		public override fj.wB BM() => wk.p;

		public new class wk : AAf.wY
		{

			internal static readonly AAz.wk p;

			public wk() {
			}

			public override System.Type Bo() => typeof(AAz);
			static wk() => p = new AAz.wk();
			public override object S(object owner, object parent) => new AAz(owner, parent);

		}

	}

}
