/*
 * Stores one header entry as three strings (name, value and group), each starting empty. The
 * getters and setters read and write those fields directly, and IvE keeps a list of these entries
 * as its headers.
 */
namespace ibe160C {
	internal class IvC : uK {
		internal static byte[] kx;
		
		private string name = "";
		
		private string value = "";
		
		private string group = "";
		
		public IvC() {
		}
		
		public IvC(string headerName, string headerValue) : this(headerName, headerValue, "") {
		}
		
		public IvC(string headerName, string headerValue, string headerGroup) {
			this.name = headerName;
			this.value = headerValue;
			this.group = headerGroup;
		}
		
		public string U() {
			return this.name;
		}
		
		public void x(string headerName) {
			this.name = headerName;
		}
		
		public string K() {
			return this.group;
		}
		
		public void d(string headerGroup) {
			this.group = headerGroup;
		}
		
		public string H() {
			return this.value;
		}
		
		public void m(string headerValue) {
			this.value = headerValue;
		}
		
		/// <summary>
		/// Renders group, name and value between fixed marks, so group "g", name "n" and value "v"
		/// give {[g]n=v}.
		/// </summary>
		public override string ToString() {
			string[] parts = new string[7];
			parts[0] = "{[";
			parts[1] = this.group;
			parts[2] = "]";
			parts[3] = this.name;
			parts[4] = "=";
			parts[5] = this.value;
			parts[6] = "}";
			return string.Concat(parts);
		}
	}
}
