/*
 * Wraps a list of Ivg components behind v, e, F, q and P; q casts each item to Ivg, and Ivg
 * derives from this class to hold its children.
 */
namespace ibe160C {
	internal class IvP : uK {
		private EngineArrayList items = new EngineArrayList();
		
		public IvP() {
		}
		
		public void v() {
			this.items.Clear();
		}
		
		public int e() {
			return this.items.j();
		}
		
		public void F(Ivg component) {
			this.items.Add(component);
		}
		
		public Ivg q(int index) {
			return (Ivg)this.items.T(index);
		}
		
		public void P(Ivg component, int index) {
			this.items.x(component, index);
		}
	}
}
