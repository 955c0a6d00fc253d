/*
 * Pairs a type string with a value string, both starting empty; F() clears both, and H() holds
 * only when Pb.Dp holds for the value and for the type.
 */
namespace ibe160C {
	internal class Ivn : uK {
		private string value = "";
		
		private string type = "";
		
		public Ivn() {
		}
		
		public Ivn(string typeText, string valueText) {
			this.type = typeText;
			this.value = valueText;
		}
		
		public string K() {
			return this.value;
		}
		
		public string m() {
			return this.type;
		}
		
		public void F(string valueText) {
			this.value = valueText;
		}
		
		public void G(string typeText) {
			this.type = typeText;
		}
		
		public void F() {
			this.value = "";
			this.type = "";
		}
		
		public bool H() {
			return Pb.Dp(this.value) && Pb.Dp(this.type);
		}
	}
}
