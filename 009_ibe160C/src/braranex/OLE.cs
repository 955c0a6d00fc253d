namespace braranex
{
	/// <summary>
	/// Group node of kind 1 with a maximum use, defaulting to 1.
	/// </summary>
	sealed internal class OLE : braranex.OLJ
	{
		private int maxUse;
		private braranex.fL children = new braranex.fL();
		public OLE()
		{
			this.maxUse = 1;
			this.M(1);
		}
		public int j() {
			return this.maxUse;
		}
		public void h( int value) {
			this.maxUse = value;
		}
		public braranex.fL o() {
			return this.children;
		}
		/// <summary>
		/// With at least one child, a first child of type OLy is flagged, and the group takes that
		/// child's name when it has none.
		/// </summary>
		public void n() {
			if (this.children.e() > 0) {
				object first = this.children.d(0);
				if (first is braranex.OLy) {
					((braranex.OLy) first).v(true);
					if (this.M().Length == 0) {
						this.Q(((braranex.OLy) first).M());
					}
				}
			}
		}
	} // End class
} // End namespace
