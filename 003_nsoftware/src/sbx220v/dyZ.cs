namespace sbx220v {
	
	
	/// <summary>
	/// Represents SSHInfoList element and XML representation of one. Inherits from ZC.
	/// </summary>
	[Zd("SSHInfoList", "SSHInfo")]
	public class dyZ : ZC, System.Collections.IList {
		/// <summary>
		/// Factory for an empty list of this type, used where the base needs a new instance.
		/// </summary>
		public override ZC sl() {
			return new dyZ();
		}

		/// <summary>
		/// Each new item created for this list is a dyR.
		/// </summary>
		public override ZH sv() {
			return new dyR();
		}

		public dyZ() :
			base() {
		}

		public override void sG() {
			base.sG();
		}

		public override void CG(ZC other) {
			// Copying from any other list type goes to ZS.O() before the base copy runs.
			if (!((object) other is dyZ)) ZS.O();
			base.CG(other);
		}
	}
}
