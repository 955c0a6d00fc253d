/*
 * Holds one DN string, empty by default, and clones itself by shallow member copy.
 */
using euQ = AeadCipher.CloneableBase;
using System;
using ipw240P;

namespace ipw240P {
	internal sealed class MrL : euQ
	{

		public MrL(String dn) {
			this.dn = dn;
		}

		public MrL() {
			this.dn = "";
		}

		private String dn;
		public String GetDN()
		{
			return dn;
		}

		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
