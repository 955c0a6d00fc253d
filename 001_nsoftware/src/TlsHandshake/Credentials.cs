/*
 * Holds five credential strings, each kept in its own TextBuffer and read or written through
 * paired get and set methods. Clone produces a copy that owns separate buffers, so later changes
 * to one instance do not reach the other.
 */
using System;

namespace TlsHandshake
{
	class Credentials : ICloneable
	{
		private	TextBuffer _accessKeyId = new TextBuffer();
		private	TextBuffer _secretAccessKey = new TextBuffer();
		private	TextBuffer _sessionToken = new TextBuffer();
		private	TextBuffer _refreshToken = new TextBuffer();
		private	TextBuffer _clientSecret = new TextBuffer();
		public Credentials()
	{
		}
		
		
		/// <summary>
		/// Sets only four values; the client secret keeps whatever a new TextBuffer holds until
		/// SetClientSecret is called.
		/// </summary>
		public Credentials(string accessKeyId, string secretAccessKey, string sessionToken, string refreshToken)
	{
			_accessKeyId.SetValue(accessKeyId);
			_secretAccessKey.SetValue(secretAccessKey);
			_sessionToken.SetValue(sessionToken);
			_refreshToken.SetValue(refreshToken);
		}
		
		public string GetAccessKeyId()
	    {
			return _accessKeyId.GetValue();
		}
		
		public void SetAccessKeyId(string value)
	    {
			_accessKeyId.SetValue(value);
		}
		
		public string GetSecretAccessKey()
	    {
			return _secretAccessKey.GetValue();
		}
		
		public void SetSecretAccessKey(string value)
	    {
			_secretAccessKey.SetValue(value);
		}
		
		public string GetSessionToken()
	    {
			return _sessionToken.GetValue();
		}
		
		public void SetSessionToken(string value)
	    {
			_sessionToken.SetValue(value);
		}
		
		public string GetRefreshToken()
	    {
			return _refreshToken.GetValue();
		}
		
		public void SetRefreshToken(string value)
	    {
			_refreshToken.SetValue(value);
		}
		
		public string GetClientSecret()
	    {
			return _clientSecret.GetValue();
		}
		
		public void SetClientSecret(string value)
	    {
			_clientSecret.SetValue(value);
		}
		
		public object Clone()
		{
			// MemberwiseClone is shallow, so both objects would point at the same TextBuffer
			// instances. Each field is therefore replaced with a new buffer filled with the
			// current value. A field added later that is not also replaced here stays shared.
			Credentials copy = (Credentials)MemberwiseClone();
			copy._accessKeyId = new TextBuffer();
			copy._accessKeyId.SetValue(GetAccessKeyId());
			copy._secretAccessKey = new TextBuffer();
			copy._secretAccessKey.SetValue(GetSecretAccessKey());
			copy._sessionToken = new TextBuffer();
			copy._sessionToken.SetValue(GetSessionToken());
			copy._refreshToken = new TextBuffer();
			copy._refreshToken.SetValue(GetRefreshToken());
			copy._clientSecret = new TextBuffer();
			copy._clientSecret.SetValue(GetClientSecret());
			return copy;
		}
	}
}
