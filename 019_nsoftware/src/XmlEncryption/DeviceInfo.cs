/*
 * Holds one device's descriptive fields, renders them as a one-line summary, and gives value
 * equality over all seven fields.
 */
namespace XmlEncryption {
	internal sealed class DeviceInfo {
		public int Id;
		public string Tag;
		public string Category;
		public bool IsActive;
		public string Name;
		public string Model;
		public string SerialNumber;

		public DeviceInfo(int id, string tag, string category, bool isActive, string name,
			string model, string serialNumber) {
			this.Id=id;
			this.Tag=tag;
			this.Category=category;
			this.IsActive=isActive;
			this.Name=name;
			this.Model=model;
			this.SerialNumber=serialNumber;
		}

		public override string ToString() {
			// Tag and IsActive are left out; Id 3, Name A, Model M, SerialNumber S, Category C
			// gives "3: A(M, s/n: S, C)".
			return this.Id+": "+this.Name+"("+this.Model+", s/n: "+this.SerialNumber+", "+this.Category+")";
		}

		public override bool Equals(object o) {
			DeviceInfo cast = o as DeviceInfo;
			if(cast==null) return false;
			// String == compares by value, so two separate but identical strings still match.
			return this.Id==cast.Id
				&& this.Tag==cast.Tag
				&& this.Category==cast.Category
				&& this.IsActive==cast.IsActive
				&& this.Name==cast.Name
				&& this.Model==cast.Model
				&& this.SerialNumber==cast.SerialNumber;
		}

		public override int GetHashCode() {
			// XORs the hash of each field Equals compares, so equal instances hash alike.
			return this.Id.GetHashCode()
				^ this.Tag.GetHashCode()
				^ this.Category.GetHashCode()
				^ this.IsActive.GetHashCode()
				^ this.Name.GetHashCode()
				^ this.Model.GetHashCode()
				^ this.SerialNumber.GetHashCode();
		}
	}
}
