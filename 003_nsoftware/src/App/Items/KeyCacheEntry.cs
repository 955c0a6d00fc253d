namespace App.Items
{
	/// <summary>User defined variable list owner record</summary>
	internal class KeyCacheEntry
	{
		/// <summary>
		/// This is assigned when the entry is created and is not read in the shown code.
		/// </summary>
		protected internal KeyCache OwnerCache;
		/// <summary>Variable name</summary>
		protected internal long EntryStamp;
		/// <summary>Variable value</summary>
		protected internal CryptoKey EntryKey;
		/// <summary>True, if the variable is marked for removal</summary>
		protected internal bool ExpiredFlag;

		/// <summary>Owner variable list</summary>
		public KeyCache Owner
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
		public long Stamp
		{
			get
			{
				return EntryStamp;
			}
			set
			{
				EntryStamp = value;
			}
		}

		/// <summary>Variable value</summary>
		public CryptoKey CryptoKey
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
		/// All fields are set by KeyCache when it creates the entry.
		/// </summary>
		public KeyCacheEntry()
		{
		}
	}
}
