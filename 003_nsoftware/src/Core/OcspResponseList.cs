/*
 * Keeps a typed collection of OCSP response holders on top of ObjectCollection. Its factory
 * overrides let the base class build OcspResponseList and OcspResponseHolder instances.
 * GetResponse casts base items. Both searches walk the list from the start and return the first
 * index whose NativeResponse compares equal through EqualsTo, or -1 if none does.
 */
using SBOCSPClient;

namespace Core {
    [ClassInfoAttribute("OCSPResponseList", "OCSPResponse")]
    public class OcspResponseList : ObjectCollection {
        public override ObjectCollection CreateInstance() {
            ObjectCollection instance = new OcspResponseList();
            return instance;
        }
        public override CloneableItem CreateItem() {
            CloneableItem item = new OcspResponseHolder();
            return item;
        }
        public OcspResponseHolder GetResponse(int index) {
            OcspResponseList list = this;
            OcspResponseHolder holder = (GetItem(index) as OcspResponseHolder);
            return holder;
        }
        public int FindIndex(TElOCSPResponse AOCSPResponse) {
            OcspResponseList list = this;
            int i;
            int result = -1;
            if (!StreamUtils.IsNotNull(AOCSPResponse)) {
                return result;
            }
            // An empty list leaves last at -1, so the loop is skipped. Otherwise last becomes
            // Count and serves as an exclusive bound; for example, Count 2 checks i = 0 and 1 and
            // returns -1 if neither matches.
            int last = (list.Count - 1);
            i = 0;
            if (i <= last) {
                last++;
                do {
                    if (AOCSPResponse.EqualsTo(list.GetResponse(i).NativeResponse)) {
                        result = i;
                        break;
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        public int IndexOfResponse(OcspResponseHolder response) {
            OcspResponseList list = this;
            int i;
            int result = -1;
            if (!StreamUtils.IsNotNull(response)) {
                return result;
            }
            int last = (list.Count - 1);
            i = 0;
            if (i <= last) {
                last++;
                do {
                    // Compares the wrapped responses, not holder references, so a separate holder
                    // around an equal response is still found.
                    if (response.NativeResponse.EqualsTo(list.GetResponse(i).NativeResponse)) {
                        result = i;
                        break;
                    }
                    i++;
                } while ((i != last));
            }
            return result;
        }
        public OcspResponseList() { }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        public override void CopyFrom(ObjectCollection source) {
            if (!(source is OcspResponseList)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            base.CopyFrom(source);
        }
        /// <summary>
        /// IndexerName makes this read-only indexer appear as Response to languages that use named
        /// indexed properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Response")]
        public OcspResponseHolder this[int index] {
            get { 
                OcspResponseList list = this;
                return list.GetResponse(index);
            }
        }
    }
}
