/*
 * Exposes a ServiceSubscription through three read-only string properties. Each property makes a
 * single call on the inner object, with NativeException turned into ZenviRioException. The inner
 * object is created by the public constructor, or shared with the caller through the internal
 * constructor and Unwrap. Clone gives the copy its own inner clone, and Dispose releases the inner
 * object and clears the reference.
 */
using System;
using System.ComponentModel;
using nsoftware;
using App.Transactions;
namespace nsoftware.ZenviRio{
    /// <summary>
    /// Read-only wrapper over a ServiceSubscription. The three properties only read, and inner
    /// failures become ZenviRioException.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CompanyService : ICloneable, IDisposable, IDescriptiveProps
    {
        /// <summary>
        /// Every property and helper member goes through this reference, and Dispose sets it to
        /// null.
        /// </summary>
        private ServiceSubscription obj = null;

        public CompanyService()
        {
            obj = new ServiceSubscription();
        }
        /// <summary>
        /// Stores the given object as it is, so this wrapper and its creator see the same
        /// subscription.
        /// </summary>
        internal CompanyService(ServiceSubscription obj)
        {
            this.obj = obj;
        }
        internal ServiceSubscription Unwrap()
        {
            return obj;
        }

        [DefaultValue("")]
        public String Domain
        {
            get
            {
                try
                {
                    return obj.Domain();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// The public name ServiceName reads the inner Name value.
        /// </summary>
        [DefaultValue("")]
        public String ServiceName
        {
            get
            {
                try
                {
                    return obj.Name();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }

        /// <summary>
        /// Status comes from the inner ServiceStatus, returned as the inner object's string without
        /// any mapping.
        /// </summary>
        [DefaultValue("")]
        public String Status
        {
            get
            {
                try
                {
                    return obj.ServiceStatus();
                }
                catch (NativeException ex)
                {
                    throw new ZenviRioException(ex);
                }
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Disposes the inner object only if it implements IDisposable, then clears the field. A
        /// repeat call finds null and does nothing.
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
        /// The copy wraps the inner object's own Clone result rather than sharing this instance.
        /// </summary>
        public Object Clone()
        {
            return new CompanyService((ServiceSubscription)obj.Clone());
        }

        #endregion

        #region IDescriptive Members
        /// <summary>
        /// Falls back to an empty array when the inner object does not implement IDescriptiveProps,
        /// and GetShouldSerialize below falls back to false in the same case.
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
