namespace App.Items
{
	/// <summary>User defined variable list owner record</summary>
	internal class CacheEntry
	{
		/// <summary>
		/// This is set when the entry is created and is never read in the shown code.
		/// </summary>
		protected internal SessionCache OwnerCache;
		/// <summary>Variable name</summary>
		protected internal long EntryKey;
		/// <summary>Variable value</summary>
		protected internal CachedItem EntryValue;
		/// <summary>True, if the variable is marked for removal</summary>
		protected internal bool ExpiredFlag;

		/// <summary>Owner variable list</summary>
		public SessionCache Owner
		{
			get
			{
				return OwnerCache;
			}
			set
			{
				OwnerCache = value;
			}
		}

		/// <summary>Variable name</summary>
		public long Key
		{
			get
			{
				return EntryKey;
			}
			set
			{
				EntryKey = value;
			}
		}

		/// <summary>Variable value</summary>
		public CachedItem Value
		{
			get
			{
				return EntryValue;
			}
			set
			{
				EntryValue = value;
			}
		}

		/// <summary>True, if the variable is marked for removal</summary>
		public bool Expired
		{
			get
			{
				return ExpiredFlag;
			}
			set
			{
				ExpiredFlag = value;
			}
		}

		/// <summary>
		/// The cache fills in every field when it creates an entry.
		/// </summary>
		public CacheEntry()
		{
		}
	}
}
