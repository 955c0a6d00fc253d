/*
 * Base record with a name, a kind and a status. M(int) sets the kind and also resets status to 0,
 * so a status given to h before M is lost.
 */
namespace braranex
{
	internal class OLJ : Lz
	{
		private int status;
		private int kind;
		private braranex.dk name = new braranex.dk();
		public OLJ()
		{
			this.status = 0;
			this.kind = 0;
		}
		public void M( int kind) {
			this.status = 0;
			this.kind = kind;
		}
		public string M() {
			return this.name.h();
		}
		public void Q( string name) {
			this.name.d(name);
		}
		public int u() {
			return this.status;
		}
		public void h( int status) {
			this.status = status;
		}
	} // End class
} // End namespace
