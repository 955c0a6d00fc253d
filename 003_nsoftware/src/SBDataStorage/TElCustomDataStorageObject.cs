/*
 * The common base for entries of a data storage, holding a name, a secured flag, a raw size and an
 * optional security handler that the object owns and frees on destruction, plus a free-use tag.
 * Objects join a TElDataStorageObjectList through AddToList and can be moved to its hidden list
 * with HideInList, where the list still frees them on Clear.
 */
using System;

using SBBaseClasses;
using SBLists;
using SBUtilsCore;

namespace SBDataStorage
{
	public class TElCustomDataStorageObject : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal TElCustomDataStorageSecurityHandler FHandler;
		
		protected internal string FName;
		
		protected internal bool FSecured;
		
		protected internal long FRawSize;
		
		protected internal object FTagObj;

		public TElCustomDataStorageObject() : base()
		{
			FHandler = null;
			FName = "";
			FSecured = false;
			// -1 marks a raw size that has not been set.
			FRawSize = -1L;
		}

		/// <summary>
		/// FreeAndNil takes a ref object, so the handler goes through a local and the nulled result
		/// is written back to the field.
		/// </summary>
		public override void Destroy()
		{
			Object localObj = FHandler;
			SBUtils.__Global.FreeAndNil(ref localObj);
			FHandler = (TElCustomDataStorageSecurityHandler)localObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Copies only name, secured flag and raw size; the handler and tag of this object are
		/// kept.
		/// </summary>
		public virtual void Assign(TElCustomDataStorageObject Source)
		{
			FName = Source.Name;
			FSecured = Source.FSecured;
			FRawSize = Source.FRawSize;
		}
		
		/// <summary>
		/// Always builds a plain TElCustomDataStorageObject whatever the runtime type, and leaves
		/// the handler and tag unset.
		/// </summary>
		public virtual TElCustomDataStorageObject Clone()
		{
		    TElCustomDataStorageObject Result = new TElCustomDataStorageObject();
		    Result.FName = FName;
		    Result.FSecured = FSecured;
		    Result.FRawSize = FRawSize;
			return Result;
		}
		
		protected internal void AddToList( TElDataStorageObjectList List)
		{
			List.Add(this);
		}
		
		protected internal void HideInList( TElDataStorageObjectList List)
		{
			// An object not in the visible list is left as it is.
			int A = List.FList.IndexOf(this);
			if (A >= 0)
				List.Hide(A);
		}
		
		public TElCustomDataStorageSecurityHandler Handler
		{
			get
			{
				return FHandler;
			}
		}
		
		public string Name
		{
			get
			{
				return FName;
			}
		}
		
		public bool Secured
		{
			get
			{
				return FSecured;
			}
		}
		
		public long RawSize
		{
			get 
			{
				return FRawSize;
			}
		}
		
		public object Tag
		{
			get
			{
				return this.FTagObj;
			}
			set
			{
				this.FTagObj = value;
			}
		}
		
	}
}
