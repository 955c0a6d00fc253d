using System;
using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// Parses a krb5 configuration file. Each section is read separately by name, so section order
	/// in the file does not matter.
	/// </summary>
	internal class Krb5Config {

		/// <summary>Fill in this container based on file contents.</summary>
		/// <param name="path">the path to the Krb5Ini file, or an empty string for none.</param>
		public void Load(string path) {
			// Reset comes first so a reused object keeps nothing from an earlier load. An empty
			// path leaves everything cleared.
			Reset();
			SourcePath = path;
			if (StringUtil.IsNullOrEmpty(path)) {
				return;
			}
			List<string> lines = ReadLines(path);
			List<string> defaults = GetSection(lines, "libdefaults");
			for (int i=0; i<defaults.Count; i++) {
				string[] entry = SplitEntry(defaults[i]);
				if (StringUtil.EqualsIgnoreCase(entry[0], "default_realm")) {
					DefaultRealm = entry[1];
				} else if (StringUtil.EqualsIgnoreCase(entry[0], "dns_lookup_kdc")) {
					// Only the exact lowercase value "true" enables DNS lookup. "TRUE" or "yes"
					// give false.
					DnsLookupKdc = entry[1].Equals("true");
				}
			}
			List<string> realmLines = GetSection(lines, "realms");
			RealmConfig realm = null;
			int nested = 0;
			for (int r=0; r<realmLines.Count; r++) {
				string s = realmLines[r];
				// "}" has no '=' and SplitEntry would throw on it, so block ends are handled
				// before splitting.
				if (s.Equals("}")) {
					if (nested > 0) {
						nested--;
					} else {
						realm = null;
					}
					continue;
				}
				string[] realmEntry = SplitEntry(s);
				// A "NAME = {" line opens a realm. Following keys apply to that realm until "}".
				if (StringUtil.EqualsIgnoreCase(realmEntry[1], "{")) {
					if (realm != null) {
						nested++;
						continue;
					}
					realm = new RealmConfig();
					realm.Name = realmEntry[0];
					Realms.Add(realm);
					continue;
				}
				if (StringUtil.EqualsIgnoreCase(realmEntry[0], "default_domain")) {
					realm.DefaultDomain = realmEntry[1];
					continue;
				}
				if (StringUtil.EqualsIgnoreCase(realmEntry[0], "kdc")) {
					// Each kdc line appends, so several KDCs keep their file order.
					realm.KdcList.Add(realmEntry[1]);
					continue;
				}
				if (StringUtil.EqualsIgnoreCase(realmEntry[0], "admin_server")) {
					realm.AdminServer = realmEntry[1];
					continue;
				}
			}
			List<string> domainLines = GetSection(lines, "domain_realm");
			for (int d=0; d<domainLines.Count; d++) {
				string[] domainEntry = SplitEntry(domainLines[d]);
				// technically there can be more than one per domain, but it doesn't matter for our purpose
				DomainRealmMap.Add(domainEntry[0]);
				DomainRealmMap.Add(domainEntry[1]);
			}
			List<string> capathLines = GetSection(lines, "capaths");
			CapathEntry capath = null;
			for (int c=0; c<capathLines.Count; c++) {
				string line = capathLines[c];
				if (line.Equals("}")) {
					capath = null;
					continue;
				}
				string[] capathEntry = SplitEntry(line);
				if (StringUtil.EqualsIgnoreCase(capathEntry[1], "{")) {
					capath = new CapathEntry();
					capath.ClientRealm = capathEntry[0];
					Capaths.Add(capath);
					continue;
				}
				// Target and intermediate realms are added at the same index, so both lists stay
				// the same length and stay paired.
				capath.TargetRealms.Add(capathEntry[0]);
				capath.IntermediateRealms.Add(capathEntry[1]);
			}
		}

		/// <summary>Gets kdc addresses for the realm.</summary>
		/// <param name="realm">name</param>
		/// <returns>kdc for the realm</returns>
		public List<string> GetKdcs(string realm) {
			// Realm names match case-insensitively and the first match wins. The stored list
			// itself is returned, so changes by the caller alter this config. An unknown realm
			// gives a new empty list.
			for (int i = 0; i < Realms.Count; i++) {
				if (StringUtil.EqualsIgnoreCase(realm, Realms[i].Name)) {
					return Realms[i].KdcList;
				}
			}
			return new List<string>();
		}

		/// <summary>Gets admin server.</summary>
		/// <param name="realm">name</param>
		/// <returns>the admin server, or an empty string</returns>
		public string GetAdminServer(string realm) {
			for (int i = 0; i < Realms.Count; i++) {
				if (StringUtil.EqualsIgnoreCase(realm, Realms[i].Name)) {
					return Realms[i].AdminServer;
				}
			}
			return "";
		}

		/// <summary>Reset containers.</summary>
		public void Reset() {
			SourcePath = "";
			DefaultRealm = "";
			Realms.Clear();
			DomainRealmMap.Clear();
			Capaths.Clear();
		}

		/// <summary>
		/// Read failures are wrapped in NativeException. Line endings are turned into '\n' so CRLF
		/// and CR files split alike. Lines are trimmed, and blank, ';' and '#' lines are dropped.
		/// </summary>
		private List<string> ReadLines(string path) {
			byte[] data;
			try {
				data = KeyCodec.ReadFileBytes(path);
			}
			catch (Exception ex) {
				throw new NativeException(ex);
			}
			string s = StringUtil.Decode(data);
			s = s.Replace("\r\n", "\n").Replace("\r", "\n");
			string[] lines = StringUtil.Split(s, "\n", true, false);
			List<string> result = new List<string>();
			for (int i = 0; i < lines.Length; i++) {
				string line = lines[i].Trim();
				if (!line.StartsWith(";", StringComparison.Ordinal) && !line.StartsWith("#", StringComparison.Ordinal) && line.Length != 0) {
					result.Add(line);
				}
			}
			return result; 
		}

		/// <summary>
		/// The header must equal "[name]" exactly, case included. Collection stops at the next line
		/// starting with '[', so only the first section of that name is read. The header itself is
		/// not included.
		/// </summary>
		private List<string> GetSection(List<string> lines, string name) {
			List<string> list = new List<string>();
			bool inField = false;
			for (int i = 0; i < lines.Count; i++) {
				string s = lines[i];
				if (s.StartsWith("[", StringComparison.Ordinal)) {
					if (inField) {
						break;
					}
					inField = s.Equals("[" + name + "]");
					if (inField) {
						continue;
					}
				}
				if (inField) {
					list.Add(s);
				}
			}
			return list;
		}

		/// <summary>
		/// Splits at the first '=' and trims spaces and tabs from both sides. The value is cut at
		/// its first '#' or ';'. Example: "kdc = host:88 # main" gives "kdc" and "host:88". A line
		/// without '=' throws code 202.
		/// </summary>
		private string[] SplitEntry(string line) {
			char[] ws = new char[]{' ', '\t'};
			int n = line.IndexOf("=", StringComparison.Ordinal);
			if (n<0) {
				throw new NativeException(202, "Invalid Krb5 config file: " + line);
			}
			string[] values = new string[2];
			values[0] = StringUtil.Trim(StringUtil.Substring(line, 0, n), ws);
			values[1] = StringUtil.Trim(StringUtil.SubstringFrom(line, n+1), ws);
			// remove an inline comment
			for (int i=0; i<values[1].Length; i++) {
				if (values[1][i] == '#' || values[1][i] == ';') {
					values[1] = StringUtil.Trim(StringUtil.Substring(values[1], 0, i), ws);
					break;
				}
			}
			return values;
		}

		/// <summary>The krb5.ini file used when parsing.</summary>
		public string SourcePath = "";
		/// <summary>The default realm as specified on the [libdefaults] tag.</summary>
		public string DefaultRealm = "";
		/// <summary>Should we query DNS to find kdc?</summary>
		public bool DnsLookupKdc;
		/// <summary>The list of RealmConfig containers.</summary>
		public List<RealmConfig> Realms = new List<RealmConfig>();
		/// <summary>The list of domain and realm pairs.</summary>
		public List<string> DomainRealmMap = new List<string>();
		/// <summary>The list of CapathEntry containers.</summary>
		public List<CapathEntry> Capaths = new List<CapathEntry>();
	}
}
