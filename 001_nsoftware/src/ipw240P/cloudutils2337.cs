using System;

#pragma warning disable IDE0075 // simplify conditional
namespace ipw240p {
	internal sealed class CloudBCB : BackupBCB
	{
		// The component that owns this handler.
		private Cloud owner = null;
		// Value that is masked in log lines.
		private string m_data = "";
		// Constructor for class
		public CloudBCB(Cloud owner) : base(null, new object())
		{
			this.owner = owner;
			if(this.owner != null)
			{
				this.setNLB(this.owner.getNLB());
				this.setLogDB(this.owner.getLogDB());
			}
		}

		public void setKey(string s)
		{
			this.m_data = s;
		}

		protected internal override string translate(string line)
		{
			// Whole-value masking happens only when logging is enabled and a value has been set;
			// an empty value would otherwise match everywhere.
			if(this.m_data.Length > 0 && this.getLogDB())
				return line.Replace(this.m_data, "******");
			return line;
		}
		
		public override void fireLog(int direction, string logString, string prefix)
		{
			// Mask credential values found in JSON or XML content of the log message
			if(this.getLogDB()){
				string[] keys = new string[] {"clientSecret", "accessToken", "refreshToken", "secretAccessKey", "sessionToken", "SecretAccessKey", "SessionToken"};
				for(int i = 0; i<keys.Length; i++){
					// Every occurrence of each key is masked.
					if(logString.Contains("\"" + keys[i] + "\":")){
						string keyStart = "\"" + keys[i] + "\":";
						int start = logString.IndexOf(keyStart, StringComparison.Ordinal);
						while(start >= 0){
							// The value is taken as the next quoted string after the key, so a
							// non-string JSON value is not masked and a later string may be masked
							// instead.
							int foundStart = logString.IndexOf("\"", start + keyStart.Length, StringComparison.Ordinal);
							if(foundStart < 0) break;
							int foundEnd = logString.IndexOf("\"", foundStart + 1, StringComparison.Ordinal);
							if(foundEnd < 0) break;
							logString = logString.Substring(0, foundStart) + "******" + logString.Substring(foundEnd);
							start = logString.IndexOf(keyStart, foundStart + 6, StringComparison.Ordinal);
						}
					}
					else if(logString.Contains("<" + keys[i] + ">")){
						string keyStart = "<" + keys[i] + ">";
						int start = logString.IndexOf(keyStart, StringComparison.Ordinal);
						while(start >= 0){
							int foundStart = start + keyStart.Length;
							// The search for the closing tag starts one past the value, so an empty
							// element is masked only if another closing tag follows.
							int foundEnd = logString.IndexOf("</" + keys[i] + ">", foundStart + 1, StringComparison.Ordinal);
							if(foundEnd < 0) break;
							logString = logString.Substring(0, foundStart) + "******" + logString.Substring(foundEnd);
							start = logString.IndexOf(keyStart, foundStart + 6, StringComparison.Ordinal);
						}
					}
				}
			}
			if (this.owner != null)
			{
				// Pass the log on to the owning component
				this.owner.handleLog(direction, logString, "SSO" + prefix);
			}
		}
	}

	// Builds the key string from the token, key and value, hashed when a hash mode is set.
	internal sealed class KeyParser : StringReplace
	{
		public override string replaceKeyword(string key, string value, string authtoken)
		{
			// The null separators keep the three parts apart, so differing splits of the same text
			// give differing strings.
			string ret = authtoken + "\0" + key + "\0" + value;
			if(this.hash != -1)
			{
				ret = Utils.digest(this.hash, ret);
				if (this.hash == 1)
					ret = ret.Replace("\r", "").Replace("\n", "");
			}
			return ret;
		}
	}

	// Builds the XOAUTH2 login string, hashed when a hash mode is set.
	internal sealed class OauthParser : StringReplace
	{
		public override string replaceKeyword(string key, string value, string authtoken)
		{
			// "Bearer " is added only when missing, so a token already carrying it is not prefixed
			// twice.
			if(!authtoken.StartsWith("Bearer ", StringComparison.Ordinal)) authtoken = "Bearer " + authtoken;
			// Fields are separated by \x0001 and the string ends with two of them, as the XOAUTH2
			// format expects.
			string ret = "user=" + key + "\x0001" + "auth=" + authtoken + "\x0001" + "\x0001";
			if (this.hash != -1)
			{
				ret = Utils.base64Encode(Utils.hash(Utils.binaryStringToBytes(ret), false));
			}
			return ret;
		}
	}
}
#pragma warning restore IDE0075 // simplify conditional
