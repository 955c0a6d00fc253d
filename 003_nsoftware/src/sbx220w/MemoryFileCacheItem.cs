namespace sbx220w
{
	/// <summary>
	/// One cache entry. Lookups match on both age and name, and a released (obsolete) entry keeps
	/// its buffer so the cache can reuse it.
	/// </summary>
	internal sealed class MemoryFileCacheItem
	{
		// Cache that owns this item
		protected internal MemoryFileCache owner;
		// Age stamp of the entry
		protected internal long age;
		// Cache entry name
		protected internal string name;
		// Cache entry data
		protected internal byte[] data;
		// Marks this item as obsolete
		protected internal bool obsolete;

		/// <summary>Sets the cache that owns this item.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void SetOwner(MemoryFileCache value) => owner = value;

		/// <summary>Age stamp of the entry.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public long GetAge() => this.age;

		[System.Runtime.CompilerServices.SpecialName]
		public void SetAge(long value) => this.age = value;

		/// <summary>Name that distinguishes the cache entries.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string GetName() => this.name;

		[System.Runtime.CompilerServices.SpecialName]
		public void SetName(string value) => this.name = value;

		/// <summary>Cached data of the entry.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] GetData() => data;

		[System.Runtime.CompilerServices.SpecialName]
		public void SetData(byte[] value) => data = value;

		/// <summary>Specifies whether the entry is released and may be reused.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsObsolete() => this.obsolete;

		[System.Runtime.CompilerServices.SpecialName]
		public void SetObsolete(bool value) => this.obsolete = value;
	}
}
