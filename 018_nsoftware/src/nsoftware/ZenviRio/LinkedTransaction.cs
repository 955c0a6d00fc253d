/*
 * Presents one LinkedTransaction2 as six read-only string properties. Each property forwards to
 * one getter on the inner object and turns NativeException into ZenviRioException. Instances are
 * either built with a fresh inner object or wrapped around an existing one, as
 * LinkedTransactionList does, and Unwrap returns that same object. Clone copies through the inner
 * object's Clone, and Dispose disposes the inner object and clears the reference.
 */
using System;
using System.ComponentModel;
using nsoftware;
using App.Transactions;
namespace nsoftware.ZenviRio{
    /// <summary>
    /// Wraps a LinkedTransaction2. Its properties are read-only, and failures from the inner object
    /// surface as ZenviRioException.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LinkedTransaction : ICloneable, IDisposable, IDescriptiveProps
    {
        /// <summary>
        /// The only state of the class. LinkedTransactionList stores this object, not the wrapper,
        /// in its backing list.
        /// </summary>
        private LinkedTransaction2 obj = null;

        public LinkedTransaction()
        {
            obj = new LinkedTransaction2();
        }
        /// <summary>
        /// Keeps the given reference without copying, so several wrappers made over one element all
        /// read the same data.
        /// </summary>
        internal LinkedTransaction(LinkedTransaction2 obj)
        {
            this.obj = obj;
        }
        internal LinkedTransaction2 Unwrap()
        {
            return obj;
        }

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
        /// Date reads the inner TxnDate as a string; no parsing or formatting is done here.
        /// </summary>
        [DefaultValue("")]
        public String Date
        {
            get
            {
                try
                {
                    return obj.GetTxnDate();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// LinkType is passed through exactly as the inner object's string.
        /// </summary>
        [DefaultValue("")]
        public String LinkType
        {
            get
            {
                try
                {
                    return obj.GetLinkType();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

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
        /// TxnId and RefNumber come from separate inner getters, and this class offers no setter
        /// for either.
        /// </summary>
        [DefaultValue("")]
        public String TxnId
        {
            get
            {
                try
                {
                    return obj.GetTxnId();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        [DefaultValue("")]
        public String TxnType
        {
            get
            {
                try
                {
                    return obj.GetTxnType();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes the inner object only when it implements IDisposable, then clears the field, so
        /// a second call does nothing.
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
        /// The copy gets its own inner object from LinkedTransaction2.Clone rather than sharing
        /// this one.
        /// </summary>
        public Object Clone()
        {
            return new LinkedTransaction((LinkedTransaction2)obj.Clone());
        }

        #endregion

        #region IDescriptive Members
        /// <summary>
        /// Returns an empty array when the inner object does not implement IDescriptiveProps. The
        /// cast through object lets the type test compile whatever interfaces the inner type
        /// declares.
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
        /// Returns false when the inner object does not implement IDescriptiveProps.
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
