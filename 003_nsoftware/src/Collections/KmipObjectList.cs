/*
 * Holds KmipObject items on top of OwnedItemList. CreateEmpty and CreateItem return new
 * KmipObjectList and KmipObject instances, and the accessors cast items from GetItemAt back to
 * KmipObject.
 */
using System.Collections;
using SBStrUtils;
using SBUtils;
using SBUtils.Unbounded;
namespace Collections {
[ListDescriptorAttribute("KMIPObjectList","KMIPObject")]
public class KmipObjectList : OwnedItemList, IList {
	 public override OwnedItemList CreateEmpty() {
		OwnedItemList list;
		list = new KmipObjectList();
		return list;
	}
	 public override CryptoKeyBase CreateItem() {
		CryptoKeyBase item;
		item = new KmipObject();
		return item;
	}
	 public KmipObject GetObjectAt(int index) {
		 KmipObjectList self = this;
		 // The cast throws InvalidCastException if the item at index is not a KmipObject.
		 KmipObject result = (KmipObject)self.GetItemAt(index);
		return result;
	}
	 public KmipObjectList() {
	}
	 public override void ReleaseResources() {
		 base.ReleaseResources();
	}
	 public override void CopyFrom(OwnedItemList source) {
		if (!(source is KmipObjectList)) {
			// A source that is not a KmipObjectList goes to CollectionHelper._D5A before the base
			// copy.
			CollectionHelper._D5A();
		}
	
		 base.CopyFrom(source);
	}
	 public KmipObject FindByName(string name) {
		 KmipObjectList self = this;
		int i;
		KmipObject result = null;
		 // An empty list gives last = -1, so the loop is skipped and null is returned. With Count
		 // 3, last becomes 3 and i runs 0, 1, 2.
		 int last = self.Count - 1;
		i = 0;
		if (i <= last) {
			 last++;
			 do {
				// The first item whose _AQb matches wins, so later duplicates are never returned.
				if (__Global.StringEquals(self.GetObjectAt(i)._AQb, name, true)) {
					result = (KmipObject)self.GetItemAt(i);
					break;
				}
				i++;
			} while (i != last);
		}
		
		return result;
	}
	 /// <summary>
	 /// The read-only indexer is exposed under the name Objects to other .NET languages.
	 /// </summary>
	 [System.Runtime.CompilerServices.IndexerName("Objects")]
	 public KmipObject this[int index] {
		 get {
			 KmipObjectList self = this;
			return self.GetObjectAt(index);
		}
	}
}
}
