/*
 * Connects its base class to an owner: the constructor keeps the owner only if it is a Mgg, and
 * otherwise the event overrides do nothing. WB handles UseConnection, AcceptData and DataToSend
 * itself and passes every other setting to the base. Data-in and ready-to-send events reach the
 * owner only while xtt is null, and errors always do.
 */
#pragma warning disable 168
#pragma warning disable 1570, 1591

using ipw240P;

namespace ipw240P {
	/// <summary>
	/// The IPWorks TcpClient control implements a TCP/IP client.
	/// </summary>
	internal class eMS : eMN {
        private Mgg owner = null;

        internal eMS(object owner, object config) : base(config) {
            if (owner is Mgg) {
                this.owner = (Mgg) owner;
            }
		}
		protected override string xL() {
			return "";
		}

		/// <summary>
		/// When xma or xmb is nonzero, this calls eMo.V after the base step, and xH makes its
		/// matching call before the base step, with xmi in the first argument instead of the
		/// second.
		/// </summary>
		protected override void xv() {
			base.xv();
                if (xma != 0 || xmb != 0) eMo.V(null, xmi, ref xmc, xma, ref xmd, xmb);
            }
            
            protected override void xH() {
                if (xma != 0 || xmb != 0) eMo.V(xmi, null, ref xmc, xma, ref xmd, xmb);
                base.xH();
            }
            
            protected internal override string WB(euk setting) {
                // When h() is false, J() is passed to n and an empty string returned; otherwise
                // b() is returned as text.
                if (setting.P(@"UseConnection")) {
                    if (!setting.h()) {
                        n(setting.J());
                        return @"";
                    } else {
                        return b().ToString() ?? @"";
                    }
                } else if (setting.P(@"AcceptData")) {
                    if (!setting.h()) {
                        LD(setting.J());
                        return @"";
                    } else {
                        return XL().ToString() ?? @"";
                    }
                } else if (setting.P(@"DataToSend") && !setting.h()) {               // DataToSend
                    byte[] data = euT.Jm(setting.R());
                    m(data);
                    return @"";
                } else {
                    return base.WB(setting);
                }
            }
            
            public override void Bv(byte[] buffer, string text, int count) {
            if (owner != null && xtt == null) {
                owner.FireDataIn(buffer, text, count);
            }
        }
        
        public override void FireError(int code, string description) {
            if (owner != null) {
                owner.FireError(code, description);
            }
        }
        
        public override void Sv() {
            if (owner != null && xtt == null) {
                owner.FireReadyToSend();
            }
        }
}
}
