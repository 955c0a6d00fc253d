/*
 * Wraps a credentials SecHandle so SecurityBase.FreeCredentialsHandle releases it, either from
 * Dispose or from the finalizer. The c(...) overload with eight arguments records the settings the
 * handle was made for. p(...) then tells whether a new request asks for exactly those settings.
 * Two wrappers are equal only when both still hold a handle and its dwLower and dwUpper values
 * match.
 */
namespace ipw240p 
{	
	using nsoftware.Sys.Internal.Public;
	using System;
	
	internal sealed class CredentialHandle : IDisposable
	{	
		private int m_version;
		private bool m_secure;
		private bool m_tlsExplicit;
		private bool m_option;
		private int m_auth;
		private string m_serverName;
		private string m_serverCerts;
		private IntPtr m_clientCertHandle;
		private SecHandle m_credsHandle = null;
		private bool m_bDisposed = false;

		public CredentialHandle(SecHandle credsHandle) 
		{
			this.m_credsHandle = credsHandle;
		}
		
		~CredentialHandle() 
		{
			Dispose(false);
		}
		
		public SecHandle c()
		{ 
			return this.m_credsHandle;
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// Frees the handle at most once: it is set to null in finally, so a later call skips the
		/// free. Any exception from the free is swallowed, so disposal never throws. The flag is
		/// set even when no handle was held.
		/// </summary>
		private void Dispose(bool bDisposing) 
		{
			if (!m_bDisposed) 
			{	
				if (this.m_credsHandle != null) 
				{
					try 
					{
						SecurityBase.FreeCredentialsHandle(this.m_credsHandle);
					}
					catch 
					{}
					finally 
					{
						this.m_credsHandle = null;
					}
				}
			}
			m_bDisposed = true;
		}
		
		public override bool Equals(Object obj) 
		{
			if ((obj == null) || !(obj is CredentialHandle)) 
				return false;  
							
			CredentialHandle cacheItem = obj as CredentialHandle;
			
			// A disposed wrapper, whose handle is null, is never equal to anything, not even
			// itself.
			if ((this.m_credsHandle == null) || (cacheItem.c() == null)) return false;
			
			return (this.m_credsHandle.dwLower == cacheItem.c().dwLower &&
			this.m_credsHandle.dwUpper == cacheItem.c().dwUpper);
		}
		
		public override int GetHashCode() 
		{
			return base.GetHashCode();
		}
		
		public void c(int version, bool secure, bool tlsExplicit, bool option, int auth, String serverName, String serverCerts, IntPtr clientCert) 
		{
			this.m_version = version;
			this.m_secure = secure;
			this.m_tlsExplicit = tlsExplicit;
			this.m_option = option;
			this.m_auth = auth;
			this.m_serverName = serverName;
			this.m_serverCerts = serverCerts;
			this.m_clientCertHandle = clientCert;
		}
		
		/// <summary>
		/// Strings match only when both are null or both are equal by value. The client certificate
		/// is compared by pointer value.
		/// </summary>
		public bool p(int version, bool secure, bool tlsExplicit, bool option, int auth, String serverName, String serverCerts, IntPtr clientCert) 
		{
			return (
			       		(this.m_version == version) && (this.m_secure == secure) &&
						(this.m_tlsExplicit == tlsExplicit) && (this.m_option == option) &&
						(this.m_auth == auth) &&
			        	(((this.m_serverName == null) && (serverName == null)) ||
				        ((this.m_serverName != null) && this.m_serverName.Equals(serverName))) &&
						(((this.m_serverCerts == null) && (serverCerts == null)) ||
				        ((this.m_serverCerts != null) && this.m_serverCerts.Equals(serverCerts))) &&
				      	(this.m_clientCertHandle == clientCert)
				    );
		}
	}
}
