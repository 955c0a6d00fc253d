/*
 * kz returns false for every name unless a subclass overrides it.
 */
namespace ibe160C {
	internal class Ivh : uK {
		public virtual bool kz(string name) {
			return false;
		}
	}
}
