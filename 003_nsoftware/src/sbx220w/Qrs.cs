/*
 * Keeps a mailbox name and its counters: flag sets, permanent flags, next UID, recent, total and
 * unseen counts, UIDValidity and a read-only flag. l loads everything except the unseen count from
 * a TElIMAPMailBoxState, while Q refreshes only the numeric counters, unseen included, and leaves
 * flags and the read-only state alone. V does not touch the name B, so resets keep it. The
 * SpecialName members alias the getters and setters.
 */
using System;

using SBIMAPClient;


#pragma warning disable 0219
#pragma warning disable 0168


namespace sbx220w {
public class Qrs : zs {

	protected internal int eqo;

	protected internal string B;

	protected internal int eqp;

	protected internal int P;

	/// <summary>
	/// True when the state reports the mailbox as not read-write.
	/// </summary>
	protected internal bool T;

	protected internal int eqq;

	protected internal int eqr;

	protected internal int h;

	protected internal int k;

	protected internal void V() {
		eqo = 0;
		eqp = 0;
		P = 0;
		this.T = false;
		eqq = 0;
		eqr = 0;
		h = 0;
		k = 0;
	}

	/// <summary>
	/// A null state resets the counters. Both flag sets go through QsK.VK, and k is not touched, so
	/// an unseen count from an earlier Q stays.
	/// </summary>
	protected internal void l(SBIMAPClient.TElIMAPMailBoxState state) {
		Qrs self = this;
		if (state == null) {
			self.V();
			return;
		}
		self.eqo = QsK.VK(state.Flags);
		self.eqp = state.NextUID;
		self.P = QsK.VK(state.PermanentFlags);
		self.T = !(state.ReadWrite);
		self.eqq = state.RecentMessages;
		self.eqr = state.TotalMessages;
		self.h = state.UIDValidity;
	}

	/// <summary>
	/// A null state changes nothing, unlike l.
	/// </summary>
	protected internal void Q(SBIMAPClient.TElIMAPMailBoxState state) {
		if (state == null) {
			return;
		}
		eqp = state.NextUID;
		eqq = state.RecentMessages;
		eqr = state.TotalMessages;
		h = state.UIDValidity;
		k = state.UnseenMessages;
	}

	protected internal void f(int value) {
		eqp = value;
	}

	protected internal void M(int value) {
		eqq = value;
	}

	protected internal void i(int value) {
		eqr = value;
	}

	protected internal void J(int value) {
		h = value;
	}

	protected internal void Y(int value) {
		k = value;
	}

	public Qrs() : base() {
		Qrs self = this;
		self.B = zE.f();
		self.V();
	}

	public Qrs(string name) : this() {
		B = name;
	}

	public override void Lu() {
		base.Lu();
	}

	/// <summary>
	/// A null source resets the counters but keeps B; otherwise every field, name included, is
	/// copied after the base state.
	/// </summary>
	public override void ko(zs source) {
		Qrs self = this;
		if (source == null) {
			self.V();
			return;
		}
		if (!(source is Qrs)) {
			zE.Y();
		}
		base.ko(source);
		self.eqo = (source as Qrs).eqo;
		self.B = (source as Qrs).B;
		self.eqp = (source as Qrs).eqp;
		self.P = (source as Qrs).P;
		self.T = (source as Qrs).T;
		self.eqq = (source as Qrs).eqq;
		self.eqr = (source as Qrs).eqr;
		self.h = (source as Qrs).h;
		self.k = (source as Qrs).k;
	}

	public override zs Lj() {
		return new Qrs();
	}

	public int R() {
		return eqo;
	}

	public string J() {
		return B;
	}

	public int Y() {
		return eqp;
	}

	public int K() {
		return P;
	}

	public bool S() {
		return this.T;
	}

	public int g() {
		return eqq;
	}

	public int H() {
		return eqr;
	}

	public int l() {
		return h;
	}

	public int p() {
		return k;
	}

	/// <summary>
	/// The SpecialName members forward to the methods above; for example S(int) sets the next UID
	/// through f.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public string E() {
		Qrs self = this;
		return self.J();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void n(string value) {
		B = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void S(int value) {
		Qrs self = this;
		self.f(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int O() {
		Qrs self = this;
		return self.g();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void d(int value) {
		Qrs self = this;
		self.M(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int f() {
		Qrs self = this;
		return self.H();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void Z(int value) {
		Qrs self = this;
		self.i(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void GX(int value) {
		Qrs self = this;
		self.J(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Z() {
		Qrs self = this;
		return self.p();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void GG(int value) {
		Qrs self = this;
		self.Y(value);
	}

}


}
