/*
 * Typed collection of AuthnRequestState items built on ObjectCollection: the factory overrides
 * return a new empty collection of this type and a new AuthnRequestState, and the indexer and
 * GetAuthnRequestAt cast whatever GetItem returns to AuthnRequestState.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace Core
{
	public class NativeAuthnRequestCollection : ObjectCollection, IList {
		public override ObjectCollection CreateInstance() { ObjectCollection O = new NativeAuthnRequestCollection(); return O; }
		public override CloneableItem CreateItem() { CloneableItem O = new AuthnRequestState(); return O; }
		[IndexerName("_cZB")]		public AuthnRequestState this[int idx]	{ get	{ return GetAuthnRequestAt(idx); }	}
		public AuthnRequestState GetAuthnRequestAt(int idx) { NativeAuthnRequestCollection list = this; AuthnRequestState item = (AuthnRequestState)list.GetItem(idx); return item; }

		public NativeAuthnRequestCollection() { }
		public override void DisposeManaged() { base.DisposeManaged(); }

		public override void CopyFrom(ObjectCollection O) { 
			// A collection of any other ObjectCollection subtype is rejected here, before the base
			// copy is made.
			if (!(O is NativeAuthnRequestCollection)) ValueUtilities.ThrowInvalidObjectType(); 
			base.CopyFrom(O); 
			}

	}

}
