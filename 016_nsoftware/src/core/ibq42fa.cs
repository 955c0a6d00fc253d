/*
 * Adds list-style requests to ibq42a7: query wrappers by ListID and by FullName, a list-delete
 * wrapper, and a GetByName request built from a full name. Each one uses dz for the record name.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42fa : ibq42a7 {
		internal override ibq42d di() {
			ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a("QueryRq><ListID>"));
			return result;
		}

		/// <summary>
		/// Adds "&lt;OwnerID&gt;0&lt;/OwnerID&gt;" only when ar accepts "2.0" and bx is false. For
		/// Account this gives
		/// "&lt;/ListID&gt;&lt;OwnerID&gt;0&lt;/OwnerID&gt;&lt;/AccountQueryRq&gt;".
		/// </summary>
		internal override ibq42d dj() {
			ibq42d result = ibq42d.a("</ListID>");
			if (ar(ibq42d.a("2.0")) && !bx()) {
				result = ibq42d.a(result, ibq42d.a("<OwnerID>0</OwnerID>"));
			}

			result = ibq42d.a(result, ibq42d.a(ibq42d.a(ibq42d.a("</"), dz()), ibq42d.a("QueryRq>")));
			return result;
		}

		internal virtual ibq42d a0() {
			ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a("<"), dz()), ibq42d.a("QueryRq><FullName>"));
			return result;
		}

		internal virtual ibq42d cy() {
			ibq42d result = ibq42d.a("</FullName>");
			if (ar(ibq42d.a("2.0")) && !bx()) {
				result = ibq42d.a(result, ibq42d.a("<OwnerID>0</OwnerID>"));
			}

			result = ibq42d.a(result, ibq42d.a(ibq42d.a(ibq42d.a("</"), dz()), ibq42d.a("QueryRq>")));
			return result;
		}

		internal override ibq42d dk() {
			ibq42d result = ibq42d.a(ibq42d.a(ibq42d.a("<ListDelRq><ListDelType>"), dz()), ibq42d.a("</ListDelType>"));
			return result;
		}

		internal override ibq42d dl() {
			ibq42d result = ibq42d.a("</ListDelRq>");
			return result;
		}

		/// <summary>
		/// Hook that subclasses may override to rewrite the name before it is placed in the
		/// request; here it returns the name unchanged.
		/// </summary>
		internal virtual ibq42d e(ibq42d fullName) {
			ibq42d result = fullName;
			return result;
		}


		public ibq42fa(object owner)
			: base(owner) {
		}

		protected internal override void cz() {
		}

		/// <summary>
		/// Raises error 110 when the processed name is empty. Otherwise it wraps the FullName query
		/// in bs and by and passes it to a with 3.
		/// </summary>
		public virtual void cw(ibq42d fullName) {
			fullName = ibq42i.b(fullName.a());
			if (fullName.c("")) {
				throw new ibq42cx(110, ibq42d.a("A full name must be specified to GetByName."));
			}

			ibq42d name = e(fullName);
			ibq42d request = ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(bs(), a0()), name), cy()), by());
			a(request, 3);
		}

		/// <summary>
		/// Builds the same query as cw, but adds the bs/by wrapping only when m is true, and
		/// returns the request instead of sending it.
		/// </summary>
		public ibq42d ah(ibq42d fullName) {
			fullName = ibq42i.b(fullName.a());
			if (fullName.c("")) {
				throw new ibq42cx(110, ibq42d.a("A full name must be specified to GetByName."));
			}

			ibq42d name = e(fullName);
			ibq42d request;
			if (m) {
				request = ibq42d.a(ibq42d.a(ibq42d.a(ibq42d.a(bs(), a0()), name), cy()), by());
			}
			else {
				request = ibq42d.a(ibq42d.a(a0(), name), cy());
			}

			return request;
		}

		/// <summary>
		/// For the "GetByName" setting, returns empty text when setting.a() is true and otherwise
		/// the request from ah for setting.b(). All other settings go to the base.
		/// </summary>
		protected internal override ibq42d dw(ibq42bg setting) {
			ibq42d result;
			if (setting.a(ibq42d.a("GetByName"))) {
				if (setting.a()) {
					result = ibq42d.a("");
				}
				else {
					result = ah(setting.b());
				}
			}
			else {
				result = base.dw(setting);
			}

			return result;
		}
	}
}
