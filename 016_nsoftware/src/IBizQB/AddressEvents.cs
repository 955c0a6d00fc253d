// The Address control's engine, sink and exception, absent, written from the control's calls: the engine keeps
// an address's parts and gives/takes them as one qbXML address aggregate. It keeps the name the
// control gives it; declared in nsoftware.IBizQB it is found there before the address field type
// nsoftware.core.ibq42er, which the engines in nsoftware.core go on using.
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	internal interface ibq42w {
	}

	public class IBizQBAddressException : System.Exception {
		internal IBizQBAddressException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}

	internal class ibq42er : ibq42d5 {
		private static readonly string[] tags = { "Addr1", "Addr2", "Addr3", "Addr4", "City", "State", "PostalCode", "Country" };
		private readonly ibq42d[] parts = new ibq42d[tags.Length];

		internal ibq42er(ibq42w sink, object owner) : base(owner) {
			for (int i = 0; i < parts.Length; i++) parts[i] = ibq42d.a("");
		}

		/// <summary>The aggregate: each part given, as its element, in qbXML order.</summary>
		internal ibq42d GetAggregate() {
			ibq42d body = ibq42d.a("");
			for (int i = 0; i < tags.Length; i++) {
				if (!parts[i].c("")) body = ibq42d.a(body, ibq42d.a("<" + tags[i] + ">" + ibq42d.a(ibq42i.b(parts[i])) + "</" + tags[i] + ">"));
			}
			return body;
		}

		internal void SetAggregate(ibq42d aggregate) {
			System.Xml.XmlElement address = ibq42a8.Parse(ibq42d.a("Address"), aggregate);
			for (int i = 0; i < tags.Length; i++) parts[i] = ibq42d.a(address[tags[i]] == null ? "" : address[tags[i]].InnerText);
		}

		internal ibq42d GetLine1() { return parts[0]; }
		internal void SetLine1(ibq42d v) { parts[0] = v; }
		internal ibq42d GetLine2() { return parts[1]; }
		internal void SetLine2(ibq42d v) { parts[1] = v; }
		internal ibq42d GetLine3() { return parts[2]; }
		internal void SetLine3(ibq42d v) { parts[2] = v; }
		internal ibq42d GetLine4() { return parts[3]; }
		internal void SetLine4(ibq42d v) { parts[3] = v; }
		internal ibq42d GetCity() { return parts[4]; }
		internal void SetCity(ibq42d v) { parts[4] = v; }
		internal ibq42d GetState() { return parts[5]; }
		internal void SetState(ibq42d v) { parts[5] = v; }
		internal ibq42d GetPostalCode() { return parts[6]; }
		internal void SetPostalCode(ibq42d v) { parts[6] = v; }
		internal ibq42d GetCountry() { return parts[7]; }
		internal void SetCountry(ibq42d v) { parts[7] = v; }

		internal ibq42d Config(ibq42d configuration) {
			return by(configuration);
		}

		internal void g() {
		}
	}
}
