/*
 * Collection of byte arrays built on ObjectCollection, read through an indexer and a Count
 * property. These route to GetByteArrayAt and CountEntries. CreateInstance returns a new, empty
 * ByteArrayList typed as ObjectCollection.
 */
namespace Core {
    [ClassInfo("ByteArrayList", "ByteArray")]
    public class ByteArrayList : ObjectCollection {
        protected internal byte[] GetByteArrayAt(int index) {
            byte[] result = default;
            return result;
        }

        protected internal int CountEntries() {
            int result = default;
            return result;
        }

        public override ObjectCollection CreateInstance() {
            ObjectCollection instance = new ByteArrayList();
            return instance;
        }

        public ByteArrayList() {
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        /// <summary>
        /// Sets the indexer's metadata name to Item, the name other .NET languages see.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public byte[] this[int index] {
            get {
                return GetByteArrayAt(index);
            }
        }

        public int Count {
            get {
                return CountEntries();
            }
        }
    }
}
