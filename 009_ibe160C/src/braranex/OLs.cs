/*
 * Named composite with a list of OLC components, a list of reference strings and an entries list.
 * L and X append components and references, and n() returns the entries list itself. OLb stores
 * composites under S().
 */
namespace braranex
{
	sealed internal class OLs : Lz
	{
		private braranex.dk name = new braranex.dk();
		private braranex.fL entries = new braranex.fL();
		private braranex.fL components = new braranex.fL();
		private braranex.dR references = new braranex.dR();
		public OLs()
		{
		}
		public OLs( string name)
		{
			this.name.d(name);
		}
		public string S() {
			return this.name.h();
		}
		public braranex.fL n() {
			return this.entries;
		}
		public braranex.fL I() {
			return this.components;
		}
		public braranex.dR g() {
			return this.references;
		}
		public void L( braranex.OLC component) {
			this.components.Add(component);
		}
		public void X( string reference) {
			this.references.d(reference);
		}
	} // End class
} // End namespace
