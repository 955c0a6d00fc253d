/*
 * Typed collection of ArtifactState items built on ObjectCollection: the factory overrides return
 * a new empty collection of this type and a new ArtifactState, and the indexer and GetArtifactAt
 * cast whatever GetItem returns to ArtifactState.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace Core
{
	public class NativeArtifactCollection : ObjectCollection, IList {
		public override ObjectCollection CreateInstance() { ObjectCollection O = new NativeArtifactCollection(); return O; }
		public override CloneableItem CreateItem() { CloneableItem O = new ArtifactState(); return O; }
		[IndexerName("_RM")]		public ArtifactState this[int idx]	{ get	{ return GetArtifactAt(idx); }	}
		public ArtifactState GetArtifactAt(int idx) { NativeArtifactCollection list = this; ArtifactState item = (ArtifactState)list.GetItem(idx); return item; }

		public NativeArtifactCollection() { }
		public override void DisposeManaged() { base.DisposeManaged(); }

		public override void CopyFrom(ObjectCollection O) { 
			// A collection of any other ObjectCollection subtype is rejected here, before the base
			// copy runs.
			if (!(O is NativeArtifactCollection)) ValueUtilities.ThrowInvalidObjectType(); 
			base.CopyFrom(O); 
			}

	}

}
