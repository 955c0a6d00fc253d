/*
 * Typed collection of AuthnQueryState items built on ObjectCollection: the factory overrides
 * return a new empty collection of this type and a new AuthnQueryState, and the indexer and
 * GetAuthnQueryAt cast whatever GetItem returns to AuthnQueryState.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace Core
{
	public class NativeAuthnQueryCollection : ObjectCollection, IList {
		public override ObjectCollection CreateInstance() { ObjectCollection O = new NativeAuthnQueryCollection(); return O; }
		public override CloneableItem CreateItem() { CloneableItem O = new AuthnQueryState(); return O; }
		[IndexerName("_rmA")]		public AuthnQueryState this[int idx]	{ get	{ return GetAuthnQueryAt(idx); }	}
		public AuthnQueryState GetAuthnQueryAt(int idx) { NativeAuthnQueryCollection list = this; AuthnQueryState item = (AuthnQueryState)list.GetItem(idx); return item; }

		public NativeAuthnQueryCollection() { }
		public override void DisposeManaged() { base.DisposeManaged(); }

		public override void CopyFrom(ObjectCollection O) { 
			// A collection of any other ObjectCollection subtype is rejected here, before the base
			// copy runs.
			if (!(O is NativeAuthnQueryCollection)) ValueUtilities.ThrowInvalidObjectType(); 
			base.CopyFrom(O); 
			}

	}

}
