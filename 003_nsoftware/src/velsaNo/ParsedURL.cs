/*
 * Splits a URL into protocol, credentials, host, port, path, query and anchor fields, then splits
 * the query into name and value lists. Parse clears everything first, so one instance can be
 * reused. GetParameter reads the lists that the latest Parse filled.
 */
using System;

namespace velsaNo {
	public class ParsedURL : aP {
		protected string protocol;
		protected string username;
		protected string password;
		protected string host;
		protected int port;
		protected string path;
		protected string parameters;
		protected string anchor;
		/// <summary>
		/// These lists run in parallel: entry i of paramNames pairs with entry i of paramValues,
		/// because Parse adds to both together.
		/// </summary>
		protected SBStringList.TElStringList paramNames;
		protected SBStringList.TElStringList paramValues;

		protected void Reset() {
			protocol = "";
			username = "";
			password = "";
			host = "";
			port = 0;
			path = "";
			parameters = "";
			anchor = "";
			paramNames.Clear();
			paramValues.Clear();
		}

		public ParsedURL() {
			paramNames = new SBStringList.TElStringList();
			paramValues = new SBStringList.TElStringList();
			Reset();
		}
		public override void xC() {
			object obj = paramNames;
			aT.j(ref obj);
			paramNames = (SBStringList.TElStringList)obj;
			obj = paramValues;
			aT.j(ref obj);
			paramValues = (SBStringList.TElStringList)obj;
			base.xC();
		}

		public void Parse(string url) {
			ushort parsedPort = 0;
			Reset();
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref username, ref password, ref host, ref parsedPort, ref path, ref anchor, ref parameters);
			// ParseURL returns the port as a ushort, which is widened into the int field.
			port = parsedPort;
			string query = parameters;
			if (SBStrUtils.__Global.StringStartsWith(query, "?")) query = SBStrUtils.__Global.StringSubstring(query, 1);
			string[] pairs = SBStrUtils.__Global.StringSplit(query, '&', true);
			int count = pairs != null ? pairs.Length : 0;
			for (int index = 0; index < count; index++) {
				string name, value;
				// A pair without '=' becomes a name with an empty value, so "a=1&b" gives names a,
				// b and values "1", "".
				if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '=')) {
					name = pairs[index];
					value = "";
				}
				paramNames.Add(name);
				paramValues.Add(value);
			}
		}

		public string GetParameter(string name, string defaultValue) {
			// IndexOf returns the first match, so a repeated name yields its first value.
			int index = paramNames.IndexOf(name);
			if (!(index < 0)) return paramValues[index]; else return defaultValue;
		}
	}
}
