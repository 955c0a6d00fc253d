// Absent runtime class, written from its callers: the owner type a transport reports to.
namespace nsoftware.core {
	internal class ibq42ao {
		public ibq42ao() {
		}
	}
}
