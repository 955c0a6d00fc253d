/*
 * Presents a DepositLineCollection from the record as an indexed list of deposit lines. Each
 * member forwards to the collection, and the indexer wraps the returned entry in a new
 * DepositLineListItem on every access.
 */
using System.Security.Permissions;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
    /// <summary>
    /// Line items that appear in deposits.
    /// </summary>
    public class DepositLineList 
 {
        internal DepositLineList(DepositLineCollection o, bool b) {
            obj = o;
        }

        private DepositLineCollection obj;

        /// <summary>
        /// Index i goes to GetItem unchanged, with no range check here.
        /// </summary>
        public DepositLineListItem this[int i] {
            get {
                try {
                    return new DepositLineListItem(obj.GetItem(i));
                } catch (NativeException ex) {
                    // A NativeException becomes ZenviRioDepositException here and in every member
                    // below; other exception types pass through unchanged.
                    throw new ZenviRioDepositException(ex);
                }
            }
        }

        /// <summary>
        /// The item text goes to the collection as given.
        /// </summary>
        public void Add(string item) {
            
            try {
                obj.Add(item);
            } catch (NativeException ex) {
                throw new ZenviRioDepositException(ex);
            }
        }
        
        public void Clear() {
            
            try {
                obj.Clear();
            } catch (NativeException ex) {
                throw new ZenviRioDepositException(ex);
            }
        }

        /// <summary>
        /// The number of records in the DepositLineList.
        /// </summary>
        public int Count {
            // Reads the count from the collection on every access, so it follows Add and Clear.
            get {
                
                try {
                    return obj.GetCount();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        public int RepeaterId {
            get {
                
                try {
                    return obj.GetRepeaterId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

    }

}
