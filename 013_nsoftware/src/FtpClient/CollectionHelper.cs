using System.Collections;

namespace FtpClient {
	internal static class CollectionHelper {
		/// <summary>The last item of the list, or null when it is empty.</summary>
		public static object Last(IList list) {
			return list.Count == 0 ? null : list[list.Count - 1];
		}

		public static object j(IList list) {
			return Last(list);
		}

		public static object P(IList list) {
			return Last(list);
		}
	}
}
