using System;

namespace ixdezo {
	internal sealed class Jru : JMx {
		private Jrf logger = null;
		private String secret = "";

		/// <summary>
		/// Takes the level and the flag from the target logger so masking matches its settings.
		/// </summary>
		public Jru(Jrf target): base(null, new System.Object()) {

			logger = target;

			if (logger != null) {
				KT(logger.SR());
				pj(((JVf)logger).bP());
			}
		}
		
		public void l(String value) {
			this.secret = value;
		}
		
		/// <summary>
		/// Masks every occurrence of the one stored secret, only when bP is set and a secret has
		/// been given.
		/// </summary>
		protected internal override String Pi(String message) {
			if (this.secret.Length > 0 && ((JVf)this).bP()) 
				return message.Replace(this.secret, "******");
			else
				return message;
		}
		
		public override void LP(int level, string message, string source) {
			if (((JVf)this).bP()) {
				// Both letter cases of the AWS-style names are listed because the matches are
				// case-sensitive.
				string[] keys = new string[] {"clientSecret", "accessToken", "refreshToken", "secretAccessKey", "sessionToken", "SecretAccessKey", "SessionToken"};
				for (int index = 0; index < keys.Length; ++index) {
					if (message.Contains("\"" + keys[index] + "\":")) {
						string jsonKey = "\"" + keys[index] + "\":";
						int keyPos = message.IndexOf(jsonKey, StringComparison.Ordinal);
						while (keyPos >= 0) {
							// Masks every quoted JSON value for each key; a value that is not
							// quoted, such as a number, is masked up to the next quote found later.
							int valueStart = message.IndexOf("\"", keyPos + jsonKey.Length, StringComparison.Ordinal);
							if (valueStart < 0) break;
							int valueEnd = message.IndexOf("\"", valueStart + 1, StringComparison.Ordinal);
							if (valueEnd < 0) break;
							message = dqp.s(message, 0, valueStart) + "******" + dqp.qL(message, valueEnd);
							keyPos = message.IndexOf(jsonKey, valueStart + 6, StringComparison.Ordinal);
						}
					}
					else if (message.Contains("<" + keys[index] + ">")) {
						string openTag = "<" + keys[index] + ">";
						int tagPos = message.IndexOf(openTag, StringComparison.Ordinal);
						while (tagPos >= 0) {
							int valueStart = tagPos + openTag.Length;
							// Masks every XML element for each key. The search starts one
							// character past the open tag, so an empty element finds a later close
							// tag.
							int valueEnd = message.IndexOf("</" + keys[index] + ">", valueStart+1, StringComparison.Ordinal);
							if (valueEnd < 0) break;
							message = dqp.s(message, 0, valueStart) + "******" + dqp.qL(message, valueEnd);
							tagPos = message.IndexOf(openTag, valueStart + 6, StringComparison.Ordinal);
						}
					}
				}
			}

			if (logger != null) {
				// The source is prefixed with "SSO" before passing to the target logger.
				logger.LP(level, message, "SSO" + source);
			}
		}
	}
}
