// Absent runtime class, written from its callers (the TimeTracking engine ibq42d8): the Duration
// field, kept as the text given (a qbXML duration such as PT1H30M).
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42fk : ibq42q {
		internal ibq42fk(object owner, int initial, ibq42d name, ibq42d xmlName, int addRule, int defaultRule, int option)
			: base(owner, ibq42d.a(""), name, xmlName, addRule, defaultRule, option) {
		}

		internal void a(ibq42d text) {
			SetText(text);
		}
	}
}
