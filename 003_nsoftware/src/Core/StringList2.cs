/*
 * Collection of strings built on ObjectCollection, read through an indexer and a Count property.
 * These route to GetStringAt and CountEntries. CreateInstance returns a new, empty StringList2.
 */
namespace Core {
    [ClassInfo("StringList", "string")]
    public class StringList2 : ObjectCollection {
        protected internal string GetStringAt(int index) {
            string result = default;
            return result;
        }

        protected internal int CountEntries() {
            int result = default;
            return result;
        }

        public override ObjectCollection CreateInstance() {
            ObjectCollection instance = new StringList2();
            return instance;
        }

        public StringList2() {
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        public string this[int index] {
            get {
                return GetStringAt(index);
            }
        }

        public int Count {
            get {
                return CountEntries();
            }
        }
    }
}
