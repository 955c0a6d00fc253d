/*
 * Connects the UZK base class to a ULU component. Three named settings are routed to m, sr and T.
 * Data, error and ready-to-send callbacks are raised as events on the owner.
 */
using System;

namespace ipw240T {
internal class UZZ : UZK {
	private ULU owner;

	/// <summary>
	/// If component is not a ULU, owner stays null and every forwarding callback below does
	/// nothing.
	/// </summary>
	internal UZZ(Object component, Object context) : base(context) {
		if (component is ULU) {
			this.owner = (ULU) component;
		}
	}

	protected override String HG() {
		return "";
	}

	protected override void HB() {
		base.HB();
		// This mirrors Hv: here the base runs before UZE.F, and there UZE.F runs before the base,
		// with vzy in the other argument slot; both are skipped when vzo and vzp are zero.
		if (vzo != 0 || vzp != 0) UZE.F(null, vzy, ref vzq, vzo, ref vzr, vzp);
	}

	protected override void Hv() {
		if (vzo != 0 || vzp != 0) UZE.F(vzy, null, ref vzq, vzo, ref vzr, vzp);
		base.Hv();
	}

	protected internal override String Ys(XUL setting) {
		// If setting.J() is false, the value is applied and an empty string is returned; otherwise
		// the current value is returned as text. DataToSend has no read branch, so reading it
		// falls through to base.Ys.
		if (setting.N("UseConnection")) {
			if (!setting.J()) {
				this.m(setting.b());
				return "";
			} else {
				return J().ToString();
			}
		} else if (setting.N("AcceptData")) {
			if (!setting.J()) {
				this.sr(setting.b());
				return "";
			} else {
				return this.hb().ToString();
			}
		} else if (setting.N("DataToSend")) {
			if (!setting.J()) {
				byte[] data = XUq.bL(setting.g());
				this.T(data);
				return "";
			}
		}
		return base.Ys(setting);
	}

	public override void kG(byte[] data, String sourceAddress, int sourcePort) {
		// Data and ready events also need base.wge to be null; errors are forwarded whenever an
		// owner exists.
		if (this.owner != null && base.wge == null) {
			this.owner.FireDataIn(data, sourceAddress, sourcePort);
		}
	}

	public override void et(int code, String description) {
		if (this.owner != null) {
			this.owner.FireError(code, description);
		}
	}

	public override void jc() {
		if (this.owner != null && base.wge == null) {
			this.owner.FireReadyToSend();
		}
	}

}

}
