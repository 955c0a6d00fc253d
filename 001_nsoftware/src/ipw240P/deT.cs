/*
 * Passes log messages on to the supplied config object, prefixing the category with "SSO", after
 * hiding credentials. Masking happens only while pk() returns true. Bv blanks the one secret set
 * through b, and O blanks the values of the listed token fields in JSON or XML text.
 */
using System;
using System.Timers;
using System.Windows.Forms;

namespace ipw240P {
	internal sealed class deT : SP {
		private deg config = null;
		private string secret = "";

		public deT(deg Config) : base(null, new object()) {
			config = Config;
			if(config != null) {
				this.jx(config.jr());
				this.yD(config.pk());
			}
		}

		public void b(string value) {
			secret = value;
		}

		protected internal override string Bv(string message) {
			// An empty secret is skipped, because String.Replace throws on an empty search string.
			if(secret.Length > 0 && pk()) return message.Replace(secret, "******"); else return message;
		}

		public override void O(int level, string message, string category) {
            if (pk()) {
                // Both casings of some names are listed because every search here is ordinal and
                // case-sensitive.
                string[] names = { "clientSecret", "accessToken", "refreshToken", "secretAccessKey", "sessionToken", "SecretAccessKey", "SessionToken" };
                for (int i = 0; i < names.Length; i++) {
                    // Every occurrence of each JSON field is masked, from its opening
                    // quote to its closing quote.
                    if (message.Contains("\"" + names[i] + "\":")) {
                        string start = "\"" + names[i] + "\":";
                        int pos1 = message.IndexOf(start, StringComparison.Ordinal);
                        while (pos1 >= 0) {
                            int pos2 = message.IndexOf("\"", pos1 + start.Length, StringComparison.Ordinal);
                            if (pos2 < 0) break;
                            int pos3 = message.IndexOf("\"", pos2 + 1, StringComparison.Ordinal);
                            if (pos3 < 0) break;
                            message = dxa.t(message, 0, pos2) + "******" + dxa.sa(message, pos3);
                            // The next search starts just past the six-character mask, so a value
                            // that was already replaced is not matched again.
                            pos1 = message.IndexOf(start, pos2 + 6, StringComparison.Ordinal);
                        }
                    } else if (message.Contains("<" + names[i] + ">")) {
                        string st = "<" + names[i] + ">";
                        int st1 = message.IndexOf(st, StringComparison.Ordinal);
                        while (st1 >= 0) {
                            int st2 = st1 + st.Length;
                            int st3 = message.IndexOf("</" + names[i] + ">", st2 + 1, StringComparison.Ordinal);
                            if (st3 < 0) break;
                            // The XML form masks the text between each open tag and the close tag
                            // that follows it.
                            message = dxa.t(message, 0, st2) + "******" + dxa.sa(message, st3);
                            st1 = message.IndexOf(st, st2 + 6, StringComparison.Ordinal);
                        }
                    }
                }
            }
			
			// Without a config, the masked message goes nowhere.
			if(config != null) {
				config.O(level, message, "SSO" + category);
			}
		}
	}

}
