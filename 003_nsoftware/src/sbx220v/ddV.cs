namespace sbx220v {
	
	
	/// <summary>
	/// Represents ConnectionInfoList element and XML representation of one. Inherits from ZC.
	/// </summary>
	[Zd("ConnectionInfoList", "ConnectionInfo")]
	public class ddV : ZC, System.Collections.IList {
		/// <summary>
		/// Factory for an empty list of this type.
		/// </summary>
		public override ZC sl() {
			return new ddV();
		}

		/// <summary>
		/// Each new item created for this list is a ddd.
		/// </summary>
		public override ZH sv() {
			return new ddd();
		}

		public ddV() :
			base() {
		}

		public override void sG() {
			base.sG();
		}

		public override void CG(ZC other) {
			// Copying from any list that is not a ddV goes to ZS.O() before the base copy runs.
			if (!((object) other is ddV)) ZS.O();
			base.CG(other);
		}
	}
}
