/*
 * Holds a typed collection of CRL holder items on top of ObjectCollection. Its factory overrides
 * let the base class create and clone CrlList and CrlHolder instances. Lookups go through GetCrl,
 * which casts the base item, and the two search methods scan the list for the first entry whose
 * wrapped NativeCRL matches.
 */
using System;
using SBCRL;

namespace Core {
    [ClassInfoAttribute("CRLList", "CRL")]
    public class CrlList : ObjectCollection {
        public override ObjectCollection CreateInstance() {
            ObjectCollection instance = new CrlList();
            return instance;
        }
        public override CloneableItem CreateItem() {
            CloneableItem item = new CrlHolder();
            return item;
        }
        public CrlHolder GetCrl(int index) {
            CrlList list = this;
            // The as cast gives null rather than throwing when the stored item is not a CrlHolder.
            CrlHolder holder = (GetItem(index) as CrlHolder);
            return holder;
        }
        public int FindIndex(TElAbstractCRL ACRL) {
            CrlList list = this;
            int i;
            int result = -1;
            if (!StreamUtils.IsNotNull(ACRL)) {
                return result;
            }
            // With an empty list, last is -1, so the loop is skipped and the result stays -1.
            // Otherwise last is raised to Count and used as an exclusive bound; for example, Count
            // 3 checks i = 0, 1 and 2.
            int last = (list.Count - 1);
            i = 0;
            if (i <= last) {
                last++;
                do {
                    if (ACRL.Equals(list.GetCrl(i).NativeCRL)) {
                        result = i;
                        break;
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        public int IndexOfCrl(CrlHolder crl) {
            CrlList list = this;
            int i;
            int result = -1;
            if (!StreamUtils.IsNotNull(crl)) {
                return result;
            }
            int last = (list.Count - 1);
            i = 0;
            if (i <= last) {
                last++;
                do {
                    // Matches by the wrapped CRL rather than by holder reference, so a different
                    // holder around an equal CRL still returns this index.
                    if (crl.NativeCRL.Equals(list.GetCrl(i).NativeCRL)) {
                        result = i;
                        break;
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        public CrlList() { }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        public override void CopyFrom(ObjectCollection source) {
            if (!(source is CrlList)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }
        [System.Runtime.CompilerServices.IndexerName("Crl")]
        public CrlHolder this[int index] {
            get { 
                CrlList list = this;
                return list.GetCrl(index);
            }
        }
    }
}
