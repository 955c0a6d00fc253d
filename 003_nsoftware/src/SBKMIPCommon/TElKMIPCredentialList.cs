/*
 * Keeps an ordered list of KMIP credential objects, each built by a credential factory from a
 * numeric credential type. Add creates and appends an item and returns its index, which Assign
 * uses to copy a source item's contents into the new object; the indexer and Count read through
 * GetItems and GetCount.
 */
using System;
using System.Text;
using SBUtils;
using SBBaseClasses;
using SBLists;
using SBDumper;
using SBStrUtils;
using static SBUtils.__Global;
using static SBDumper.__Global;
using static SBStrUtils.__Global;
using StringBuilder = System.Text.StringBuilder;
namespace SBKMIPCommon 
{
	public class TElKMIPCredentialList : TSBDisposableBase
	{
		protected internal ArrayList FItems;

		/// <summary>
		/// Returns null instead of failing when Index is at or beyond Count, e.g. Index 3 on a
		/// three-item list.
		/// </summary>
		protected internal TElKMIPCredential GetItems(int Index)
		{
			TElKMIPCredential result;
			if (Index < FItems.Count)
			{
				result = FItems[Index] as TElKMIPCredential;
			}
			else
			{
				result = null;
			}
			return result;
		}

		protected internal int GetCount()
		{
			int result = FItems.Count;
			return result;
		}

		public TElKMIPCredentialList()
		{
			this.FItems = new ArrayList();
		}


		public override void Destroy()
		{
			var Self = this;
			if (FItems.Count > 0)
			{
				Self.Clear();
			}
			object ItemsObject = FItems;
			FreeAndNil(ref ItemsObject);
			FItems = (ArrayList)ItemsObject;

			base.Destroy();
		}

		/// <summary>
		/// Rebuilds this list as a copy: after clearing, each source item gets a fresh object of
		/// the same credential type, filled by that object's Assign; a null Source leaves the list
		/// empty.
		/// </summary>
		public void Assign(TElKMIPCredentialList Source)
		{
			var Self = this;
			Self.Clear();
			if (Source != null)
			{
				int Result;
				int LastIndex = Source.Count - 1;
				int I = 0;
				// Guards the do-while so an empty source, where LastIndex is -1, runs no
				// iteration.
				if (I <= LastIndex)
				do
				{
					Result = Self.Add(Source[I].CredentialType);
					Self.GetItems(Result).Assign(Source[I]);
					I++;
				}
				while (I != LastIndex + 1);
			}
		}

		public void Remove(int Index)
		{
			(FItems[Index] as TElKMIPCredential).Free();
			FItems.RemoveAt(Index);
		}

		public int Add(int CredentialType)
		{
			var Self = this;
			TElKMIPCredentialFactory cf = new TElKMIPCredentialFactory();
			try
			{
				return FItems.Add(cf.CreateInstance(CredentialType));
			}
			catch (Exception E)
			{
				if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
					{
						Dumper().WriteString(TSBDumperDetailLevel.ddlError, Self.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPCredentialList", "Add", E.Message);
						Dumper().WriteString(TSBDumperDetailLevel.ddlError, Self.InternalObjectID, "KMIPCommon", "SBKMIPCommon", "TElKMIPCredentialList", "Add", "CredentialType: " + IntToStr(CredentialType));
					}
				throw;
			}
			finally
			{
				// Releases the factory on both success and failure.
				object FactoryObject = cf;
				FreeAndNil(ref FactoryObject);
				cf = (TElKMIPCredentialFactory)FactoryObject;
			}

		}

		public void Clear()
		{
			FItems.Clear();
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPCredential this[int Index]
		{
			get {
				var Self = this;
				return Self.GetItems(Index);
			}
		}

		public int Count
		{
			get {
				var Self = this;
				return Self.GetCount();
			}
		}

	}

}
