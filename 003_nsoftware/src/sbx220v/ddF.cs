namespace sbx220v {
	
	
	/// <summary>
	/// Represents SSHTermList element and XML representation of one. Inherits from ZC.
	/// </summary>
	[Zd("SSHTermList", "SSHTerm")]
	public class ddF : ZC, System.Collections.IList {
		/// <summary>
		/// Factory for an empty list of this type.
		/// </summary>
		public override ZC sl() {
			return new ddF();
		}

		/// <summary>
		/// Each new item created for this list is a ddk.
		/// </summary>
		public override ZH sv() {
			return new ddk();
		}

		public ddF() :
			base() {
		}

		public override void sG() {
			base.sG();
		}

		public override void CG(ZC other) {
			// Copying from any list that is not a ddF goes to ZS.O() before the base copy runs.
			if (!((object) other is ddF)) ZS.O();
			base.CG(other);
		}
	}
}
