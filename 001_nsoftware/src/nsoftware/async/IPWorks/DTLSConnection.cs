/*
 * Wraps a DtlsConnection from the TlsHandshake layer in a read-only public object. Each property
 * getter forwards to one method of the wrapped connection and rethrows any MailException as an
 * IPWorksException, so callers see only the public exception type. The wrapper owns its inner
 * object: Dispose releases it and Clone copies it. The collection wrappers in this namespace use
 * the internal constructor and Unwrap to convert between the two forms.
 */
using System;
using System.ComponentModel;
using Common;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
    /// <summary>
    /// Connection Type.
    /// </summary>
    public class DTLSConnection : System.ICloneable,System.IDisposable, IDescriptor {
        /// <summary>
        /// The wrapped connection. The constructor sets it once, and Dispose sets it to null.
        /// </summary>
        private DtlsConnection obj;

        internal DTLSConnection(DtlsConnection obj) {
            this.obj = obj;
        }

        /// <summary>
        /// Returns the same inner object, not a copy, so map and list wrappers can store raw
        /// connections and wrap them again on read.
        /// </summary>
        internal DtlsConnection Unwrap() {
            return obj;
        }

        #region Properties
    
        /// <summary>
        ///  A unique ID that identifies this connection.
        /// </summary>
        [DefaultValue("")]
        public string ConnectionId {
            get {
                try {
                    // The ID is whatever the wrapped connection's GetHost returns. The other
                    // properties map the same way to GetAddress, GetTimeout, GetLabel and
                    // GetEpoch.
                    return obj.GetHost();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>
        ///  The local host name or IP address of the connection.
        /// </summary>
        [DefaultValue("")]
        public string LocalHost {
            get {
                try {
                    return obj.GetAddress();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The local port of the connection.
        /// </summary>
        [DefaultValue(0)]
        public int LocalPort {
            get {
                try {
                    return obj.GetTimeout();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }

        /// <summary>
        ///  The remote host name or IP address of the connection.
        /// </summary>
        [DefaultValue("")]
        public string RemoteHost {
            get {
                try {
                    return obj.GetLabel();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        /// <summary>
        ///  The remote port of the connection.
        /// </summary>
        [DefaultValue(0)]
        public int RemotePort {
            get {
                try {
                    return obj.GetEpoch();
                } catch(MailException ex) {
                    throw new IPWorksException(ex);
                }
            }
        }
    
        #endregion


        public void Dispose() {
            if (obj != null && obj is IDisposable)
                ((IDisposable) obj).Dispose();
            
            // The field is nulled whether or not the inner object is disposable, so any later
            // property, Clone or Unwrap call finds no connection.
            obj = null;
        }

        /// <summary>
        /// Wraps the inner connection's own clone in a new wrapper instead of sharing this
        /// instance's inner object.
        /// </summary>
        public object Clone() {
            return new DTLSConnection((DtlsConnection) obj.Clone());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // Without an IDescriptor inner object there are no descriptive properties, so an empty
            // array is returned rather than null.
            if (obj is IDescriptor)
                return ((IDescriptor) obj).GetDescriptiveProps();

            return new string[0];
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            // Returns false when the inner object is not an IDescriptor; otherwise returns that
            // object's own answer.
            return obj is IDescriptor && ((IDescriptor) obj).GetShouldSerialize();
        }
    }
}
