/*
 * Maps hash OIDs to lowercase names and names back to OIDs. Both directions throw dxQ 508 for any
 * input that is not listed.
 */
namespace ipw240P {
	using System;

	sealed class dNQ {
		/// <summary>
		/// Several OIDs share one name; for example, both "1.2.840.113549.1.1.11" and
		/// "2.16.840.1.101.3.4.2.1" give "sha256". A null oid throws NullReferenceException.
		/// </summary>
		public static string b(string oid) {
			if(oid.Equals("1.2.840.113549.2.5")) {
				return "md5";
			}
			else if(oid.Equals("1.3.14.3.2.26") || oid.Equals("1.2.840.113549.1.1.5")) {
				return "sha1";
			}
			else if(oid.Equals("2.16.840.1.101.3.4.2.1") || oid.Equals("1.2.840.113549.1.1.11") || oid.Equals("2.16.840.1.101.3.4.3.2")) {
				return "sha256";
			}
			else if(oid.Equals("2.16.840.1.101.3.4.2.2") || oid.Equals("1.2.840.113549.1.1.12")) {
				return "sha384";
			}
			else if(oid.Equals("2.16.840.1.101.3.4.2.3") || oid.Equals("1.2.840.113549.1.1.13")) {
				return "sha512";
			}
			else if(oid.Equals("2.16.840.1.101.3.4.2.4") || oid.Equals("1.2.840.113549.1.1.14")) {
				return "sha224";
			}
			else {
				throw new dxQ(508, "Unknown hash oid:" + oid);
			}
		}

		/// <summary>
		/// Names are compared with dxa.sF, and sha names are accepted with or without a hyphen.
		/// Each name yields a single OID, so J(b("1.2.840.113549.1.1.11")) gives
		/// "2.16.840.1.101.3.4.2.1", not the input OID.
		/// </summary>
		public static string J(string name) {
			if(dxa.sF(name, "md5")) {
				return "1.2.840.113549.2.5";
			}
			else if(dxa.sF(name, "sha1") || dxa.sF(name, "sha-1")) {
				return "1.3.14.3.2.26";
			}
			else if(dxa.sF(name, "sha256") || dxa.sF(name, "sha-256")) {
				return "2.16.840.1.101.3.4.2.1";
			}
			else if(dxa.sF(name, "sha384") || dxa.sF(name, "sha-384")) {
				return "2.16.840.1.101.3.4.2.2";
			}
			else if(dxa.sF(name, "sha512") || dxa.sF(name, "sha-512")) {
				return "2.16.840.1.101.3.4.2.3";
			}
			else if(dxa.sF(name, "sha224") || dxa.sF(name, "sha-224")) {
				return "2.16.840.1.101.3.4.2.4";
			}
			else {
				throw new dxQ(508, "Unknown hash oid:" + name);
			}
		}

		public dNQ() {
		}
	}

}
