/*
 * Holds numeric constants, mutable static ints and the text "1.0.2". These are shared by
 * inheritance, so every ibq42do field object can use the names directly.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42br {
		protected internal const int a = 0;

		protected internal const int b = 1;

		protected internal const int c = 2;

		protected internal const int d = 3;

		protected internal const int e = 0;

		protected internal const int f = 1;

		protected internal const int g = 2;

		protected internal const int h = 3;

		protected internal const int i = 4;

		protected internal const int j = 5;

		protected internal const int k = 6;

		protected internal const int l = 7;

		protected internal const int m = 8;

		public const int n = 0;

		public const int o = 1;

		public const int p = 2;

		protected internal const int q = 0;

		protected internal const int r = 1;

		protected internal const int s = 2;

		public const int t = 801;

		public const int u = 802;

		public const int v = 510;

		public const int w = 520;

		public const int x = 530;

		/// <summary>
		/// Unlike the consts above, these are static fields that are not readonly. Any code can
		/// change them at run time, and the change is seen by every user.
		/// </summary>
		public static int y = 0;

		public static int z = 1;

		public static int aa = 2;

		public static int ab = 3;

		public static int ac = 4;

		public static int ad = 5;

		public static int ae = 6;

		public static ibq42d af = ibq42d.a("1.0.2");

		public ibq42br() {
		}
	}
}
