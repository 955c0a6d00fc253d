/*
 * Consumes exactly two bytes, ignores them, then requests nothing more.
 */
namespace ipz220c
{
	sealed class DDX : DDH {
		public DDX() {
			r(2);
		}

		public override void Ij(byte[] buf, int off, int len) {
			r(0);
		}
	}
}
