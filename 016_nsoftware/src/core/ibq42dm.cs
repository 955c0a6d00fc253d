// Absent runtime class, written from its callers: the Vendor's tax identity field, a text field
// whose rule the engine works out (df) from the 1099 flag and the edition.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42dm : ibq42q {
		internal ibq42dm(object owner, ibq42d initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, initial, name, xmlName, addRule, defaultRule, option) {
		}
	}
}
