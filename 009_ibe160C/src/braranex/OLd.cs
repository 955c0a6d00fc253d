/*
 * Named code list holding raw entries, a lazily built expanded copy and OLp rules. k() builds the
 * expanded list when its j() is 0: any entry that Odk.e accepts goes through Odk.c, and the rest
 * are copied as they are. h() calls e() on the expanded list after each new entry.
 */
namespace braranex
{
	sealed internal class OLd : Lz
	{
		private braranex.dk name = new braranex.dk();
		private braranex.dR entries = new braranex.dR();
		private braranex.dR expandedEntries = new braranex.dR();
		private braranex.fL rules = new braranex.fL();
		public OLd( string name)
		{
			this.name.d(name);
		}
		public string d() {
			return this.name.h();
		}
		public void h( string entry) {
			this.entries.d(entry);
			this.expandedEntries.e();
		}
		public braranex.dR k() {
			if (this.expandedEntries.j() == 0) {
				for (int i = 0; i < this.entries.j(); i++) {
					string entry = this.entries.c(i);
					if (braranex.Odk.e(entry)) {
						braranex.Odk.c(entry, this.expandedEntries);
					} else {
						this.expandedEntries.d(entry);
					}
				}
			}
			return this.expandedEntries;
		}
		/// <summary>
		/// A null rule is ignored. Otherwise the rule gets this list as its owner before being
		/// stored, which OLp.b needs to reach the owner's values and parent rules.
		/// </summary>
		public void L( braranex.OLp rule) {
			if (rule != null) {
				rule.Q(this);
				this.rules.Add(rule);
			}
		}
		public braranex.fL e() {
			return this.rules;
		}
		/// <summary>
		/// Linear search that returns the first rule whose d() equals the id, or null. OLp.b uses
		/// it to find a parent rule.
		/// </summary>
		public braranex.OLp u( int id) {
			for (int i = 0; i < this.rules.e(); i++) {
				braranex.OLp rule = (braranex.OLp) this.rules.d(i);
				if (rule.d() == id) return rule;
			}
			return null;
		}
	} // End class
} // End namespace
