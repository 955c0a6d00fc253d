/*
 * Gives callers a property-style view of one applied-to record held in an AppliedToTxn. Each
 * property getter or setter calls one Get or Set method on that inner object. A NativeException
 * from that call is rethrown as ZenviRioException, and other exceptions pass through unchanged.
 * The inner object is either created fresh or handed in by the internal constructor, and Unwrap
 * returns it, so the wrapper and whoever holds the inner object share one instance and see each
 * other's edits. Clone copies through the inner object's own Clone, and Dispose releases the inner
 * object and drops the reference.
 */
using System;
using System.ComponentModel;
using nsoftware;
using App.Transactions;
namespace nsoftware.ZenviRio{
    /// <summary>
    /// Wraps an AppliedToTxn. Getters and setters pass values straight to the inner object, and
    /// inner failures are raised as ZenviRioException.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AppliedTo : ICloneable, IDisposable, IDescriptiveProps
    {
        /// <summary>
        /// The only state of the class: every property, Clone and both IDescriptiveProps members
        /// read through this reference, and Dispose sets it to null.
        /// </summary>
        private AppliedToTxn obj = null;

        /// <summary>
        /// Public construction starts from a new inner object of its own rather than sharing an
        /// existing one.
        /// </summary>
        public AppliedTo()
        {
            obj = new AppliedToTxn();
        }
        /// <summary>
        /// Used when wrapping an inner object that already exists, such as an element of a backing
        /// list. The reference is kept, not copied, so setters on this wrapper change that element
        /// in place.
        /// </summary>
        internal AppliedTo(AppliedToTxn obj)
        {
            this.obj = obj;
        }
        /// <summary>
        /// Hands back the same inner object this wrapper reads and writes, which lets list code
        /// store the inner form instead of the wrapper.
        /// </summary>
        internal AppliedToTxn Unwrap()
        {
            return obj;
        }

        /// <summary>
        /// DefaultValue("") tells designers and serializers that an empty string is the default.
        /// Amount has only a getter, so it can be read but not set through this class.
        /// </summary>
        [DefaultValue("")]
        public String Amount
        {
            get
            {
                try
                {
                    return obj.GetAmount();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Read-only like Amount: there is no setter, so the value comes only from the inner
        /// object.
        /// </summary>
        [DefaultValue("")]
        public String BalanceRemaining
        {
            get
            {
                try
                {
                    return obj.GetBalanceRemaining();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// The public name maps onto the inner credit-memo applied amount. Both the getter and the
        /// setter convert NativeException to ZenviRioException.
        /// </summary>
        [DefaultValue("")]
        public String CreditAppliedAmount
        {
            get
            {
                try
                {
                    return obj.GetCreditMemoAppliedAmount();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            // Values are passed on without any checking here, so any validation comes from the
            // inner object and reaches the caller as ZenviRioException.
            set
            {
                try
                {
                    obj.SetCreditMemoAppliedAmount(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        [DefaultValue("")]
        public String CreditMemoId
        {
            get
            {
                try
                {
                    return obj.GetCreditMemoId();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetCreditMemoId(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Reads and writes the inner object's discount account list id under the shorter public
        /// name DiscountAccountId.
        /// </summary>
        [DefaultValue("")]
        public String DiscountAccountId
        {
            get
            {
                try
                {
                    return obj.GetDiscountAccountListId();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetDiscountAccountListId(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Maps to the inner full-name value, while DiscountAccountId maps to the inner list id.
        /// The setter here calls only SetDiscountAccountFullName.
        /// </summary>
        [DefaultValue("")]
        public String DiscountAccountName
        {
            get
            {
                try
                {
                    return obj.GetDiscountAccountFullName();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetDiscountAccountFullName(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        [DefaultValue("")]
        public String DiscountAmount
        {
            get
            {
                try
                {
                    return obj.GetDiscountAmount();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetDiscountAmount(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        [DefaultValue("")]
        public String PaymentAmount
        {
            get
            {
                try
                {
                    return obj.GetPaymentAmount();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetPaymentAmount(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// RefId is backed by the inner applied-transaction id, not by RefNumber, which is a
        /// separate read-only value.
        /// </summary>
        [DefaultValue("")]
        public String RefId
        {
            get
            {
                try
                {
                    return obj.GetAppliedTxnId();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
            set
            {
                try
                {
                    obj.SetAppliedTxnId(value);
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Read-only: unlike RefId, it has no setter.
        /// </summary>
        [DefaultValue("")]
        public String RefNumber
        {
            get
            {
                try
                {
                    return obj.GetRefNumber();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Returned as a string exactly as the inner object gives it; no date parsing or formatting
        /// happens here.
        /// </summary>
        [DefaultValue("")]
        public String TxnDate
        {
            get
            {
                try
                {
                    return obj.GetTransactionDate();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Read-only string taken from the inner transaction type and passed through without any
        /// mapping.
        /// </summary>
        [DefaultValue("")]
        public String TxnType
        {
            get
            {
                try
                {
                    return obj.GetTransactionType();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes the inner object only when it implements IDisposable, then clears the field. A
        /// second call finds the field null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (obj != null && (object)obj is IDisposable)
            {
                ((IDisposable)(object)obj).Dispose();
            }
            obj = null;
        }

        #endregion
        #region ICloneable Members
        /// <summary>
        /// The copy wraps the result of the inner object's Clone, so it gets its own inner instance
        /// instead of sharing this one. How deep that copy goes is decided by AppliedToTxn.Clone.
        /// </summary>
        public Object Clone()
        {
            return new AppliedTo((AppliedToTxn)obj.Clone());
        }

        #endregion

        #region IDescriptive Members
        /// <summary>
        /// Hidden from editor completion. Forwards to the inner object when it implements
        /// IDescriptiveProps and otherwise returns an empty array. The cast through object lets the
        /// type test compile whatever interfaces AppliedToTxn declares.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public String[] GetDescriptiveProps()
        {
            if ((object)obj is IDescriptiveProps)
            {
                return ((IDescriptiveProps)(object)obj).GetDescriptiveProps();
            }
            else return new String[] { };
        }

        /// <summary>
        /// Uses the same forwarding as GetDescriptiveProps, and answers false when the inner object
        /// does not implement IDescriptiveProps.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
            if ((object)obj is IDescriptiveProps)
            {
                return ((IDescriptiveProps)(object)obj).GetShouldSerialize();
            }
            else return false;
        }
        #endregion
    }
}
