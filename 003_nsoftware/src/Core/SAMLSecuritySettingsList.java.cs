/*
 * Typed collection of SettingsData items built on ObjectCollection: the factory overrides return a
 * new empty collection of this type and a new SettingsData, and the indexer and
 * GetSecuritySettingsAt cast whatever GetItem returns to SettingsData.
 */
using System.Collections;
using System.Runtime.CompilerServices;
namespace Core
{
	public class NativeSecuritySettingsCollection : ObjectCollection, IList {

		public override ObjectCollection CreateInstance() { ObjectCollection O = new NativeSecuritySettingsCollection(); return O; }
		public override CloneableItem CreateItem() { CloneableItem O = new SettingsData(); return O; }

		[IndexerName("_5U")]		public SettingsData this[int idx]	{ get	{ return GetSecuritySettingsAt(idx); }	}

		public SettingsData GetSecuritySettingsAt(int idx) { NativeSecuritySettingsCollection list = this; SettingsData item = (SettingsData)list.GetItem(idx); return item; }


		public NativeSecuritySettingsCollection() { }

		public override void DisposeManaged() { base.DisposeManaged(); }


		public override void CopyFrom(ObjectCollection O) { 
			// A collection of any other ObjectCollection subtype is rejected here, before the base
			// copy is made.
			if (!(O is NativeSecuritySettingsCollection)) ValueUtilities.ThrowInvalidObjectType(); 
			base.CopyFrom(O); 
			}

	}

}
