/*
 * Holds PgpSignatureCore items in an ObjectCollection. It supplies factories for a new list and a
 * new item, and a typed indexer that casts whatever GetItem returns.
 */
namespace Core {
	[ClassInfoAttribute("PGPSignatureList", "PGPSignature")]
	public class NativeSignatureList : ObjectCollection, System.Collections.IList {
  	public override ObjectCollection CreateInstance() {
  		ObjectCollection result = new NativeSignatureList();
  		return result;
  	}
  
  	public override CloneableItem CreateItem() {
  		CloneableItem result = new PgpSignatureCore();
  		return result;
  	}
  
    /// <summary>
    /// The cast throws InvalidCastException if the stored item is not a PgpSignatureCore.
    /// </summary>
    public PgpSignatureCore ItemAt(int index) {
			NativeSignatureList self = this;
			PgpSignatureCore res = (PgpSignatureCore) self.GetItem(index);
			return res;
    }

    public NativeSignatureList() {
		}

    public override void DisposeManaged() {
      base.DisposeManaged();
    }

    /// <summary>
    /// Sources of any other collection type are rejected before the base copy runs.
    /// </summary>
    public override void CopyFrom(ObjectCollection source) {
			if (!(source is NativeSignatureList))
				ValueUtilities.ThrowInvalidObjectType();
			base.CopyFrom(source);
    }

		public PgpSignatureCore this[int index] {
			get {
				NativeSignatureList self = this;
				return self.ItemAt(index);
			}
		}
	}
}
