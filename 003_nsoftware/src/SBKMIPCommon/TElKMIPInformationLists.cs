using SBBaseClasses;
using SBLists;

// Written from their callers (the server base's Query completion, TElKMIPBaseServer.Query.cs, and the simple server's
// DoCustomQuery): the lists of the Query reply's extension, profile, validation and capability information, absent from
// the first commit, in the form of the first-commit TElKMIPRNGParametersList (owned items, Assign copies them).
namespace SBKMIPCommon
{
	public class TElKMIPExtensionInformationList : TSBDisposableBase
	{
		protected internal ArrayList FItems = new ArrayList();

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>Copies the items of Source (a null Source empties the list).</summary>
		public void Assign(TElKMIPExtensionInformationList Source)
		{
			Clear();
			if (Source != null)
				for (int i = 0; i < Source.Count; i++)
					this[Add()].Assign(Source[i]);
		}

		public int Add()
		{
			return FItems.Add(new TElKMIPExtensionInformation());
		}

		public void Remove(int Index)
		{
			(FItems[Index] as TElKMIPExtensionInformation).Free();
			FItems.RemoveAt(Index);
		}

		public void Clear()
		{
			while (FItems.Count > 0)
				Remove(FItems.Count - 1);
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPExtensionInformation this[int Index]
		{
			get { return Index < FItems.Count ? FItems[Index] as TElKMIPExtensionInformation : null; }
		}

		public int Count
		{
			get { return FItems.Count; }
		}
	}

	public class TElKMIPProfileInformationList : TSBDisposableBase
	{
		protected internal ArrayList FItems = new ArrayList();

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>Copies the items of Source (a null Source empties the list).</summary>
		public void Assign(TElKMIPProfileInformationList Source)
		{
			Clear();
			if (Source != null)
				for (int i = 0; i < Source.Count; i++)
					this[Add()].Assign(Source[i]);
		}

		public int Add()
		{
			return FItems.Add(new TElKMIPProfileInformation());
		}

		public void Remove(int Index)
		{
			(FItems[Index] as TElKMIPProfileInformation).Free();
			FItems.RemoveAt(Index);
		}

		public void Clear()
		{
			while (FItems.Count > 0)
				Remove(FItems.Count - 1);
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPProfileInformation this[int Index]
		{
			get { return Index < FItems.Count ? FItems[Index] as TElKMIPProfileInformation : null; }
		}

		public int Count
		{
			get { return FItems.Count; }
		}
	}

	public class TElKMIPValidationInformationList : TSBDisposableBase
	{
		protected internal ArrayList FItems = new ArrayList();

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>Copies the items of Source (a null Source empties the list).</summary>
		public void Assign(TElKMIPValidationInformationList Source)
		{
			Clear();
			if (Source != null)
				for (int i = 0; i < Source.Count; i++)
					this[Add()].Assign(Source[i]);
		}

		public int Add()
		{
			return FItems.Add(new TElKMIPValidationInformation());
		}

		public void Remove(int Index)
		{
			(FItems[Index] as TElKMIPValidationInformation).Free();
			FItems.RemoveAt(Index);
		}

		public void Clear()
		{
			while (FItems.Count > 0)
				Remove(FItems.Count - 1);
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPValidationInformation this[int Index]
		{
			get { return Index < FItems.Count ? FItems[Index] as TElKMIPValidationInformation : null; }
		}

		public int Count
		{
			get { return FItems.Count; }
		}
	}

	public class TElKMIPCapabilityInformationList : TSBDisposableBase
	{
		protected internal ArrayList FItems = new ArrayList();

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>Copies the items of Source (a null Source empties the list).</summary>
		public void Assign(TElKMIPCapabilityInformationList Source)
		{
			Clear();
			if (Source != null)
				for (int i = 0; i < Source.Count; i++)
					this[Add()].Assign(Source[i]);
		}

		public int Add()
		{
			return FItems.Add(new TElKMIPCapabilityInformation());
		}

		public void Remove(int Index)
		{
			(FItems[Index] as TElKMIPCapabilityInformation).Free();
			FItems.RemoveAt(Index);
		}

		public void Clear()
		{
			while (FItems.Count > 0)
				Remove(FItems.Count - 1);
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPCapabilityInformation this[int Index]
		{
			get { return Index < FItems.Count ? FItems[Index] as TElKMIPCapabilityInformation : null; }
		}

		public int Count
		{
			get { return FItems.Count; }
		}
	}
}
