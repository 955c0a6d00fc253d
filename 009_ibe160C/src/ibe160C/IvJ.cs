/*
 * Describes one party as a role string plus a list of ids and a list of types. Indexed getters
 * return "" and indexed setters do nothing when the index falls outside their own list, and e and
 * r() likewise return "" for an empty list. K appends to both lists at once, while r(string) and P
 * each replace only one list with a single item. The bool constructor builds the role from a fixed
 * namespace text ending in initiator or responder.
 */
namespace ibe160C {
	internal sealed class IvJ : uK {
		private EngineArrayList partyIds = new EngineArrayList();
		
		private EngineArrayList partyTypes = new EngineArrayList();
		
		private string role = "";
		
		public IvJ() {
		}
		
		public IvJ(bool initiator) {
			this.role = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
			this.role += (initiator ? "initiator" : "responder");
		}
		
		public IvJ(string partyId, string partyRole) : this(partyId, partyRole, "") {
		}
		
		/// <summary>
		/// Leaves exactly one id and one type, so e() and r() return the two arguments.
		/// </summary>
		public IvJ(string partyId, string partyRole, string partyType) {
			this.partyIds.Clear();
			this.partyIds.Add(partyId);
			this.role = partyRole;
			this.partyTypes.Clear();
			this.partyTypes.Add(partyType);
		}
		
		public string e() {
			if (this.partyIds.j() > 0) {
				return (string)this.partyIds.T(0);
			}
			return "";
		}
		
		/// <summary>
		/// Clears only the id list; any types stay, so ids and types can end up differing in count.
		/// </summary>
		public void r(string partyId) {
			this.partyIds.Clear();
			this.partyIds.Add(partyId);
		}
		
		public void K(string partyId, string partyType) {
			this.partyIds.Add(partyId);
			this.partyTypes.Add(partyType);
		}
		
		public string r() {
			if (this.partyTypes.j() > 0) {
				return (string)this.partyTypes.T(0);
			}
			return "";
		}
		
		public void P(string partyType) {
			this.partyTypes.Clear();
			this.partyTypes.Add(partyType);
		}
		
		public string C() {
			return this.role;
		}
		
		public void x(string value) {
			this.role = value;
		}
		
		public int A() {
			return this.partyIds.j();
		}
		
		public void q(int count) {
			this.partyIds.U(count);
			this.partyTypes.U(count);
		}
		
		public string T(int index) {
			if (index >= 0 && index < this.partyIds.j()) {
				return (string)this.partyIds.T(index);
			}
			return "";
		}
		
		public void m(int index, string partyId) {
			if (index >= 0 && index < this.partyIds.j()) {
				this.partyIds.x(partyId, index);
			}
		}
		
		public string i(int index) {
			if (index >= 0 && index < this.partyTypes.j()) {
				return (string)this.partyTypes.T(index);
			}
			return "";
		}
		
		public void F(int index, string partyType) {
			if (index >= 0 && index < this.partyTypes.j()) {
				this.partyTypes.x(partyType, index);
			}
		}
		
		/// <summary>
		/// Returns to the no-argument constructor's state, with both lists and the role empty.
		/// </summary>
		public void x() {
			this.partyIds.Clear();
			this.partyTypes.Clear();
			this.role = "";
		}
	}
}
