/*
 * Money field that reports a change through a() only when ag().bx() holds.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	internal class ibq42e1 : ibq42d4 {
		internal bool a() {
			bool result;
			// When ag().bx() is false, a() returns false even if atj differs from the initial
			// value.
			if (ag().bx()) {
				result = base.ds();
			}
			else {
				result = false;
			}
			return result;
		}

		internal ibq42e1(object owner, int initialValue, nsoftware.core.j2cs.ibq42d name, nsoftware.core.j2cs.ibq42d
			 tag, int option1, int option2, int option3)
			: base(owner, initialValue, name, tag, option1, option2, option3) {
		}
	}
}
