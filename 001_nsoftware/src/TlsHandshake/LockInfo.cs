using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Common;

namespace TlsHandshake
{
#pragma warning disable 1591

	/// <summary>
	/// Describes a WebDAV lock.
	/// </summary>	
    internal class LockInfo : CancellableBase
	{
		/// <summary>
		/// There are no setters, so a lock description is fixed once constructed.
		/// </summary>
		private string token;
		private long timeout;
		private string owner;
		private string scope;
		private string lockType;
		private string root;
		private bool exclusive;
		

		/// <summary>
		/// Creates a new lock description.
		/// </summary>
        public LockInfo(string lockRoot, string lockScope, string lockToken, long lockTimeout, string lockOwner, string type, bool isExclusive)
		{
			// Parameters arrive as root, scope, token, timeout, owner, type, not in field order;
			// most are strings, so swapped arguments still compile.
			token = lockToken;
			timeout = lockTimeout;
			owner = lockOwner;
			scope = lockScope;
			lockType = type;
			root = lockRoot;
			exclusive = isExclusive;			
		}
		
		/// <summary>
		/// Creates a new lock description.
		/// </summary>
        public LockInfo(string lockRoot, string lockScope, string lockToken, long lockTimeout, string lockOwner, string type)
        :this(lockRoot, lockScope, lockToken, lockTimeout, lockOwner, type, false){}

		/// <summary>
		/// Creates a new lock description.
		/// </summary>
        public LockInfo()
		{
			// Empty description: empty strings, zero timeout, not exclusive.
			token = "";
			timeout = 0;
			owner = "";
			scope = "";
			lockType = "";
			root = "";		
			exclusive = false;
		}

		/// <summary>
		/// Gets the lock token.
		/// </summary>	
	    public string GetToken()
	    {
	        return token;
	    }

		/// <summary>
		/// Gets the lock timeout.
		/// </summary>	
        public long GetTimeout()
		{
			return timeout;
		}
		
		/// <summary>
		/// Gets the lock owner.
		/// </summary>	
        public string GetOwner()
		{	
			return owner;
		}

		/// <summary>
		/// Gets the lock scope.
		/// </summary>	
        public string GetScope()
		{
			return scope;
		}

		/// <summary>
		/// Gets the lock type.
		/// </summary>	
        public string GetLockType()
		{
			return lockType;
		}

		/// <summary>
		/// Gets the lock root.
		/// </summary>
        public string GetRoot()
		{
			return root;
		}
		
		/// <summary>
		/// Gets whether the lock is exclusive.
		/// </summary>
        public bool IsExclusiveLock()
		{
			return exclusive;
		}

		/// <summary>
		/// Used to clone the current lock description.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			// Shallow copy; with no setters and only strings, a number and a flag, copy and
			// original stay equal.
			return this.MemberwiseClone();
		}
	}
#pragma warning restore 1591


}
