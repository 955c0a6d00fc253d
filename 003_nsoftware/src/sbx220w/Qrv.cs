/*
 * Summarizes an IMAP client's server support: its capabilities joined into one space-separated
 * string, plus the IDLE-supported and login-disabled flags.
 */
using SBIMAPClient;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {
public class Qrv : zs {

	protected internal string B;

	protected internal bool eql;

	protected internal bool V;

	protected internal void S() {
		B = zE.f();
		eql = false;
		V = false;
	}

	/// <summary>
	/// Resets first, so a null client leaves everything cleared. Capabilities ["IMAP4rev1", "IDLE"]
	/// become "IMAP4rev1 IDLE": the first is assigned, and later ones are appended after a space.
	/// </summary>
	protected internal void S(SBIMAPClient.TElIMAPClient client) {
		Qrv self = this;
		self.S();
		if (client == null) {
			return;
		}
		int lastIndex;
		int index;
		for (lastIndex = client.Capabilities.Count - 1, index = 0; index <= lastIndex; index++) {
			string capability = client.Capabilities[index];
			if (zE.l(self.B)) {
				self.B = capability;
			} else {
				self.B = self.B + " " + capability;
			}
		}
		self.eql = client.IdleSupported;
		self.V = client.LoginDisabled;
	}

	public Qrv() : base() {
		Qrv self = this;
		self.S();
	}

	public override void Lu() {
		base.Lu();
	}

	/// <summary>
	/// A null source resets; otherwise all three fields are copied after the base state.
	/// </summary>
	public override void ko(zs source) {
		Qrv self = this;
		if (source == null) {
			self.S();
			return;
		}
		if (!(source is Qrv)) {
			zE.Y();
		}
		base.ko(source);
		self.B = (source as Qrv).B;
		self.eql = (source as Qrv).eql;
		self.V = (source as Qrv).V;
	}

	public override zs Lj() {
		return new Qrv();
	}

	public string J() {
		return B;
	}

	public bool x() {
		return eql;
	}

	public bool b() {
		return V;
	}

}


}
