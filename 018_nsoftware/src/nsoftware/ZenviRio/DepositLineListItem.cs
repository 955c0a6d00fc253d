using System.Security.Permissions;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
    /// <summary>
    /// The DepositLineItem type.
    /// </summary>
    public class DepositLineListItem 
 {
        /// <summary>
        /// Nothing is cached in this wrapper; every getter calls into the entry on each read, so
        /// the entry must stay usable for as long as the item is used.
        /// </summary>
        internal DepositLineListItem(DepositLineEntry o) {
            obj = o;
        }

        /// <summary>
        /// Assigned only by the constructor and never replaced.
        /// </summary>
        private DepositLineEntry obj;

        /// <summary>
        /// The amount being deposited.
        /// </summary>
        public string Amount {
            // Returned as the string the entry holds; no parsing or number formatting happens
            // here, so callers must parse it themselves.
            get {
                
                try {
                    return obj.GetAmount();
                } catch (NativeException ex) {
                    // A NativeException becomes ZenviRioDepositException in every getter of this type;
                    // other exception types pass through unchanged.
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// The customer paying toward the deposit.
        /// </summary>
        public string EntityId {
            get {
                
                try {
                    return obj.GetEntityId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// The payment method for this deposit item.
        /// </summary>
        public string PaymentMethodId {
            get {
                
                try {
                    return obj.GetPaymentMethodId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// The reference number to identify this deposit.
        /// </summary>
        public string CheckNumber {
            get {
                
                try {
                    return obj.GetCheckNumber();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// A text note that appears in the deposit item.
        /// </summary>
        public string Memo {
            get {
                
                try {
                    return obj.GetMemo();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// The payment memo: appears in the Memo field on the Make Deposits screen.
        /// </summary>
        public string PaymentMemo {
            get {
                
                try {
                    return obj.GetPaymentMemo();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// Read-only, like every member of this type; nothing here writes back to the entry.
        /// </summary>
        public string Id {
            get {
                
                try {
                    return obj.GetId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        public string ParentId {
            get {
                
                try {
                    return obj.GetParentId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// Read straight from the entry on each call, not from the owning list's RepeaterId.
        /// </summary>
        public int RepeaterId {
            get {
                
                try {
                    return obj.GetRepeaterId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        /// <summary>
        /// Reference to the transaction this item represents.
        /// </summary>
        public string TxnId {
            // Empty or null results are returned as given; no getter here substitutes a default.
            get {
                
                try {
                    return obj.GetTxnId();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }

        public string TxnType {
            get {
                
                try {
                    return obj.GetTxnType();
                } catch (NativeException ex) {
                    throw new ZenviRioDepositException(ex);
                }
                
            }
        }


    }

}
