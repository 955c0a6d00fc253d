/*
 * Handles parsed stream elements and connection-state notifications for dFP. ProcessElement
 * records the element text, loads it into Q and decides whether it is the element that mfh marks
 * as expected. It then dispatches by element name, clears the expectation once it is met, and ends
 * by calling MM.f with bgm. NotifyConnected steps the mfy state and forwards to mfm only when a
 * step completes.
 */
#pragma warning disable      
namespace ipw240P {
using System;
using System.Threading.Tasks;

/// <summary>
/// The Instant Messaging Protocol Control.<br />
/// &nbsp;<br />
/// <i>Please refer to the documentation for an overview of this class.</i>.
/// </summary>
internal sealed partial class dFP : cQ, dBk {
		private async Task ProcessElement(System.String pData) {
			this.gyh = pData;
			jE(1, pData);
			await Q.c(pData, true);
			System.String lstrElName = Q.WW();
			System.String lstrTag = Q.WV();
			System.String lstrParent = Q.Wm();
			System.Boolean lbWasOpen = false;
			// lbWasOpen becomes true when mfh is set and this element matches. A match is an mfj
			// parent paired with the mfi name at the same index. With neither array filled, a
			// match is an iq whose id equals mff and whose type is result, or any non-iq element.
			if (mfh) {
				if ((!(mfi == null) && mfi.Length > 0) || (!(mfj == null) && mfj.Length > 0)) {
					for (int i = 0; i < mfj.Length && !lbWasOpen; i++) {
						if (dxa.sF(lstrParent, mfj[i])) {
							lbWasOpen = dxa.sF(lstrElName, mfi[i]);
						}
					}
				} else {
					Q.XW("/");
					if (QK("iq")) {
						System.String lstrId = Q.fm("id");
						System.String lstrType = Q.fm("type");
						lbWasOpen = dxa.sF(lstrId, mff) && dxa.sF(lstrType, "result");
					} else {
						lbWasOpen = true;
					}
				}
			}
			try {
				if (dxa.sF(lstrElName, "stream:features")) {
					IX();
				} else if (dxa.sF(lstrElName, "presence")) {
					await ID();
				} else if (dxa.sF(lstrElName, "message")) {
					await QZ(pData);
				} else if (dxa.sF(lstrElName, "iq")) {
					await Im();
				} else if (dxa.sF(lstrElName, "stream:error") && !lbWasOpen) {
					Qf(false);
				} else if (dxa.sF(lstrTag, "stream:stream")) {
					System.String lstrError = "XML data is invalid: encountered unknown root element tag \"" + Q.WW() + "\".";
					T(new dxQ(603, lstrError));
				}
			} catch (dxQ lException) {
				if (lbWasOpen) {
					T(lException);
				} else {
					G(lException);
				}
			}
			if (mfh & lbWasOpen) {
				mfi = mfj = null;
				mfh = false;
			}
			MM.f(bgm);
		}

		private async Task NotifyConnected(System.Int32 pCode, System.String pDescription) {
			if (pCode == 0) {
				// A successful connect steps mfy. From 0 or 2 it jumps to 3 and notifies; from 1
				// it moves to 2 and returns silently; at 3 it returns without notifying again. A
				// nonzero pCode always notifies.
				switch (mfy) {
					case 0:
						mfy = 3;
						break;
					case 2:
						mfy = 3;
						break;
					case 1:
						mfy = 2;
						return;
					case 3:
						return;
				}
			}
			if (mfm != null) {
				mfm.FireConnected(pCode, pDescription);
			}
		}

		private async Task NotifyDisconnected(System.Int32 pCode, System.String pDescription) {
			if (mfl != null) {
				await mfl.b();
				mfl = null;
			}
			if (mfm != null) {
				mfm.FireDisconnected(pCode, pDescription);
			}
		}

		private async Task NotifyReadyToSend() {
			if (mfm != null) {
				mfm.FireReadyToSend();
			}
		}
	}
}
