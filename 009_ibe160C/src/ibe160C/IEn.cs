/*
 * Holds a mutable pair of strings, both starting empty, where each overload of x and d reads or
 * replaces one of the two.
 */
namespace ibe160C {
	using System;
	
	using ibe160C;
    
	
	internal sealed class IEn : uK {
		
		private string			name = "";
		private String		value = "";
		
		public IEn() {
		}
		
		public IEn(string name, string value) {
			this.name = name;
			this.value = value;
		}
		
		public string x() {
			return name;
		}
		public String d() {
			return value;
		}

		public void x(string newName) {
			name = newName;
		}
		public void d(String newValue) {
			value = newValue;
		}
	}
}
