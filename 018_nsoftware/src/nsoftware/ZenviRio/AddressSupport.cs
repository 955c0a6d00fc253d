// Written from its only caller: the Address component is absent from the part, and the one piece of
// code that names it is its licence provider AddressExtraValues (ZenviRio.cs, which also holds the
// Adjustinventory event args), handing a saved runtime key to the instance it licenses. So only that
// member is here.
namespace nsoftware.ZenviRio {
	public class Address : System.ComponentModel.Component {
		public string RuntimeLicense { get; set; }
	}
}
