/*
 * Wraps a parent debug sink and masks credential values before forwarding traffic to it.
 * ExchangeAsync and RaiseLog search text for a fixed list of field names in JSON form ("name":) or
 * XML form (<name>) and replace each value. Forwarded traffic carries the connection id prefixed
 * with "SSO". BuildAuthorizationHeader separately replaces one configurable value with
 * RedactionMask.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Threading;
using Common;
using Annotations;
using System.Linq;

namespace TlsHandshake
{
	class RedactingLogger : HttpConnection
	{
		// Parent debug manager to forward debug traffic to
		private AsyncXPathNavigator _parent;

		/// <summary>
		/// Timeout and redaction setting are copied from the parent once here, so later changes on
		/// the parent are not picked up.
		/// </summary>
		public RedactingLogger(AsyncXPathNavigator parent) : base(null, new object())
		{
			_parent = parent;
			if (_parent != null) {
				SetTimeout(_parent.GetTimeout());
				SetRedactionEnabled(_parent.IsRedactionEnabled());
			}
		}
		
		// Sensitive value to remove from debug output
		private string _sensitiveValue = "";
		
		public void SetSensitiveValue(string val) {
			_sensitiveValue = val;
		}
		
		// Replaces the sensitive value with the mask text in debug output
		protected internal override string BuildAuthorizationHeader(string txt) {
			// An empty sensitive value turns this replacement off even when redaction is enabled.
			if (_sensitiveValue.Length > 0 && IsRedactionEnabled()) {
				return txt.Replace(_sensitiveValue, RedactionMask);
			}
			return txt;
		}
		
		public async override Task ExchangeAsync(int direction, string text, string connId, CancellationToken cancelationToken)
		{
			if (IsRedactionEnabled())
			{
				// Mask the values of sensitive fields
				string[] vals = new string[]{"clientSecret", "accessToken", "refreshToken", "secretAccessKey", 
			"sessionToken", "SecretAccessKey", "SessionToken"};
				// Names are matched ordinally and case-sensitively, which is why both camel and
				// Pascal spellings are listed. When the JSON form is present the XML form of that
				// name is not searched.
				for (int i = 0; i < vals.Length; i++)
				{
					if (text.Contains("\"" + vals[i] + "\":"))
					{
						string findStr = "\"" + vals[i] + "\":";
						int loc = text.IndexOf(findStr, StringComparison.Ordinal);
						while (loc >= 0)
						{
							int next = loc + findStr.Length;
							// The search for the value's quotes is not limited to the field, so
							// the next quote anywhere after the key is taken.
							int beg = text.IndexOf("\"", loc + findStr.Length, StringComparison.Ordinal);
							if (beg >= 0)
							{
								int end = text.IndexOf("\"", beg + 1, StringComparison.Ordinal);
								if (end >= 0)
								{
									// Text from the opening quote up to, but not including, the
									// closing quote becomes six asterisks.
									text = StringUtil.Substring(text, 0, beg) + "******" + StringUtil.SubstringFrom(text, end);
									// Scanning resumes just past the six inserted characters, so
									// the mask is not searched again. If no closing quote was
									// found, next stays just past the key, and the loop still
									// advances.
									next = beg + 6;
								}
							}
							loc = text.IndexOf(findStr, next, StringComparison.Ordinal);
						}
					}
					else if (text.Contains("<" + vals[i] + ">"))
					{
						// Keeps the tags and replaces only the element content between them.
						string tag = "<" + vals[i] + ">";
						int loc = text.IndexOf(tag, StringComparison.Ordinal);
						while (loc >= 0)
						{
							int beg = loc + tag.Length;
							int next = beg;
							int end = text.IndexOf("</" + vals[i] + ">", beg + 1, StringComparison.Ordinal);
							if (end >= 0)
							{
								text = StringUtil.Substring(text, 0, beg) + "******" + StringUtil.SubstringFrom(text, end);
								next = beg + 6;
							}
							loc = text.IndexOf(tag, next, StringComparison.Ordinal);
						}
					}
				}
			}
			if (_parent != null)
			{
				await _parent.ExchangeAsync(direction, text, "SSO" + connId, cancelationToken).ConfigureAwait(false);
			}
		}

		public override void RaiseLog(int direction, string text, string connId)
		{
			// Same field list as ExchangeAsync, but each name is masked only at its first match,
			// and RedactionMask is used in place of the literal asterisks.
			if (IsRedactionEnabled())
			{
				// Mask the values of sensitive fields
				string[] vals = new string[]{"clientSecret", "accessToken", "refreshToken", "secretAccessKey", 
			"sessionToken", "SecretAccessKey", "SessionToken"};
				for (int i = 0; i < vals.Length; i++)
				{
					if (text.Contains("\"" + vals[i] + "\":"))
					{
						string findStr = "\"" + vals[i] + "\":";
						int loc = text.IndexOf(findStr, StringComparison.Ordinal);
						if (loc >= 0)
						{
							int beg = text.IndexOf("\"", loc + findStr.Length, StringComparison.Ordinal);
							if (beg >= 0)
							{
								int end = text.IndexOf("\"", beg + 1, StringComparison.Ordinal);
								if (end >= 0)
								{
									text = StringUtil.Substring(text, 0, beg) 
						+ RedactionMask 
						+ StringUtil.SubstringFrom(text, end);
								}
							}
						}
					}
					else if (text.Contains("<" + vals[i] + ">"))
					{
						string tag = "<" + vals[i] + ">";
						int loc = text.IndexOf(tag, StringComparison.Ordinal);
						if (loc >= 0)
						{
							int beg = loc + tag.Length;
							int end = text.IndexOf("</" + vals[i] + ">", beg + 1, StringComparison.Ordinal);
							if (end >= 0)
							{
								text = StringUtil.Substring(text, 0, beg) 
						+ RedactionMask 
						+ StringUtil.SubstringFrom(text, end);
							}
						}
					}
				}
			}
			// With no parent, the traffic is dropped after masking.
			if (_parent != null)
			{
				_parent.RaiseLog(direction, text, "SSO" + connId);
			}
		}
	}
}
