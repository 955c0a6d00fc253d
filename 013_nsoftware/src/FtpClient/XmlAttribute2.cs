/*
 * Holds one parsed XML attribute: its name, optional namespace prefix, value, and the raw value
 * text used when writing it back out. Name matching uses the prefix only when the queried name has
 * one, and ToString rebuilds the prefix:name="raw" form.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using FtpClient;

namespace FtpClient {
	internal sealed class XmlAttribute2 : CloneableRecord {	
		internal string Name, Value, Prefix, RawValue;

		public XmlAttribute2(string a, string e, string f, string g) {
			Name = a;
			Value = e;
			Prefix = f;
			RawValue = g;
		}
		
		public XmlAttribute2() {
			Name = ""; Value = ""; Prefix = ""; RawValue = "";
		}

		public string GetName() {
			return Name;
		}

		public string GetValue() {
			return Value;
		}

		public void SetValue(string a) {
			Value = a;
		}
		public string GetPrefix() {
			return Prefix;
		}

		public string GetRawValue() {
			return RawValue;
		}

		public bool MatchesName(string a) {
			// Example: "x:id" is compared with Prefix + ":" + Name, while "id" is compared with
			// Name alone, whatever the prefix.
			if (a.IndexOf(":", StringComparison.Ordinal) > 0) {
				return a.Equals(Prefix + ":" + Name);
			}
			return a.Equals(Name);
		}

		public override bool Equals(object a) {
			if (a is string) {
				return MatchesName((string)a);
			} else if (a is XmlAttribute2) {
				XmlAttribute2 tmpMST0 = (XmlAttribute2)a;
				// Attribute equality compares only Value and Name; Prefix and RawValue are
				// ignored.
				return (Value.Equals(tmpMST0.Value) && Name.Equals(tmpMST0.Name));
			} else {
				return base.Equals(a);
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			CipherSuiteWriter tmpF = new CipherSuiteWriter();
			if (Prefix.Length > 0) {
				tmpF.sG(Prefix + ":");
			}
			// Single quotes are used when RawValue contains a double quote after its first
			// character; otherwise double quotes are used.
			char tmpC = RawValue.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '\"';
			tmpF.sG(string.Concat(Name, "=", tmpC.ToString(), RawValue, tmpC.ToString()));
			return tmpF.q();
		}

		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
