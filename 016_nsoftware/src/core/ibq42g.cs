// Absent runtime class, written from its callers: splits a contact name into salutation, first,
// middle and last name (d() keeps the whole name when it does not split cleanly).
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42g {
		private static readonly string[] Salutations = { "mr", "mrs", "ms", "miss", "dr", "prof" };
		private ibq42d whole = ibq42d.a(""), salutation = ibq42d.a(""), first = ibq42d.a(""), middle = ibq42d.a(""), last = ibq42d.a("");

		public bool b(ibq42d name) {
			string[] parts = ibq42d.a(name).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			int i = 0;
			if (parts.Length > 1 && System.Array.IndexOf(Salutations, parts[0].TrimEnd('.').ToLowerInvariant()) >= 0) {
				salutation = ibq42d.a(parts[i++]);
			}
			int rest = parts.Length - i;
			if (rest == 0 || rest > 3) {
				whole = ibq42d.a(string.Join(" ", parts));
				return false;
			}
			first = ibq42d.a(parts[i]);
			if (rest == 3) {
				middle = ibq42d.a(parts[i + 1]);
			}
			if (rest >= 2) {
				last = ibq42d.a(parts[parts.Length - 1]);
			}
			return true;
		}

		public ibq42d d() { return whole; }
		public ibq42d a() { return salutation; }
		public ibq42d e() { return first; }
		public ibq42d c() { return middle; }
		public ibq42d b() { return last; }
	}
}
