/*
 * Holds a copy of one IMAP mailbox listing entry: its name, hierarchy delimiter and six boolean
 * attributes, each taken from one bit of TElIMAPMailBoxInfo.Attributes. Q fills it from the
 * library object, ko copies another instance, and the getters and the SpecialName aliases read it
 * back.
 */
using SBIMAPClient;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {
public class QrH : zs {

	protected internal string B;

	protected internal bool F;

	protected internal bool k;

	protected internal bool L;

	protected internal string eqm;

	protected internal bool I;

	protected internal bool D;

	protected internal bool eqn;

	/// <summary>
	/// Resets every field, so Q and a null ko source leave no values from an earlier mailbox
	/// behind.
	/// </summary>
	protected internal void V() {
		B = zE.f();
		F = false;
		k = false;
		this.L = false;
		eqm = zE.f();
		I = false;
		D = false;
		eqn = false;
	}

	/// <summary>
	/// Resets first, so a null mailbox leaves the cleared state. Each flag tests one bit: for
	/// Attributes = 20 (16 | 4) only F and L become true.
	/// </summary>
	protected internal void Q(SBIMAPClient.TElIMAPMailBoxInfo mailbox) {
		QrH self = this;
		self.V();
		if (mailbox == null) {
			return;
		}
		self.B = mailbox.Delimiter;
		self.eqm = mailbox.Name;
		self.F = (mailbox.Attributes & 16) != 0;
		self.k = (mailbox.Attributes & 32) != 0;
		self.L = (mailbox.Attributes & 4) != 0;
		self.I = (mailbox.Attributes & 2) != 0;
		self.D = (mailbox.Attributes & 1) != 0;
		self.eqn = (mailbox.Attributes & 8) != 0;
	}

	public QrH() : base() {
		QrH self = this;
		self.V();
	}

	public override void Lu() {
		base.Lu();
	}

	/// <summary>
	/// A null source resets this instance instead of copying; otherwise the base state is copied
	/// before the eight fields.
	/// </summary>
	public override void ko(zs source) {
		QrH self = this;
		if (source == null) {
			self.V();
			return;
		}
		if (!(source is QrH)) {
			zE.Y();
		}
		base.ko(source);
		self.B = (source as QrH).B;
		self.F = (source as QrH).F;
		self.k = (source as QrH).k;
		self.L = (source as QrH).L;
		self.eqm = (source as QrH).eqm;
		self.I = (source as QrH).I;
		self.D = (source as QrH).D;
		self.eqn = (source as QrH).eqn;
	}

	public override zs Lj() {
		return new QrH();
	}

	public string R() {
		return B;
	}

	public bool J() {
		return F;
	}

	public bool Y() {
		return k;
	}

	public bool K() {
		return L;
	}

	public string S() {
		return eqm;
	}

	public bool g() {
		return I;
	}

	public bool H() {
		return D;
	}

	public bool l() {
		return eqn;
	}

	/// <summary>
	/// p and E return the same values as R and S.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public string p() {
		QrH self = this;
		return self.R();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string E() {
		QrH self = this;
		return self.S();
	}

}


}
