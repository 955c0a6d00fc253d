/*
 * Adapts a datagram socket so that it reads and writes a few runtime options, applies QoS settings
 * when the socket opens and closes, and passes received data, errors and ready-to-send signals to
 * an optional events object. It also defines CredentialHandle. CredentialHandle wraps a security
 * credential handle, frees it at most once through Dispose or the finalizer, and stores eight
 * context values. A caller can compare a cached handle against those values with MatchesContext.
 */
#pragma warning disable
namespace TlsHandshake
{
    using global::System.Threading;
    using global::System.Threading.Tasks;

    class AsyncDataChannel : DatagramSocket
    {
#region variables
        /// <summary>
        /// Stays null when the constructor's first argument does not implement IDatagramEvents. In
        /// that case the three forwarding methods at the end do nothing.
        /// </summary>
        IDatagramEvents events;
#endregion

#region constructors
        internal AsyncDataChannel(object e, object o) : base(o)
        {
            if (e is IDatagramEvents)
                this.events = (IDatagramEvents)e;
        }
#endregion

#region events
        protected override string GetLocalHostName()
        {
            return "";
        }

        protected override async Task OpenSocketAsync()
        {
            await base.OpenSocketAsync();

            // The call is skipped when both the traffic type and the DSCP value are zero. It runs
            // only after the base open has finished.
            if (this.qosTrafficType != 0 || this.qosDscpValue != 0)
                QosUpdater.ApplyQos(null, this.socket, ref this.nativeHandle,
                    this.qosTrafficType, ref this.qosReserved, this.qosDscpValue);
        }
#endregion

#region connect / disconnect
        protected override void CloseSocket()
        {
            // The same zero test as in OpenSocketAsync applies here. The QoS call is made before
            // base.CloseSocket runs.
            if (this.qosTrafficType != 0 || this.qosDscpValue != 0)
                QosUpdater.ApplyQos(this.socket, null, ref this.nativeHandle,
                    this.qosTrafficType, ref this.qosReserved, this.qosDscpValue);

            base.CloseSocket();
        }
#endregion

#region options
        /// <summary>
        /// For UseConnection and AcceptData, an entry that is not a flag sets the state and returns
        /// an empty string. A flag entry returns the current state as bool.ToString(), so the
        /// result is "True" or "False".
        /// </summary>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry e)
        {
            if (e.KeyEquals("UseConnection"))
            {
                if (!e.IsFlag())
                {
                    this.SetConnectionInProgress(e.GetBool());
                    return "";
                }
                else
                    return this.IsConnectionInProgress().ToString();
            }
            else if (e.KeyEquals("AcceptData"))
            {
                if (!e.IsFlag())
                {
                    await this.SetReceivingAsync(e.GetBool());
                    return "";
                }
                else
                    return this.IsReceiving().ToString();
            }
            else if (e.KeyEquals("DataToSend") && !e.IsFlag())
            {
                // The option's string value is turned into bytes by StringUtil._58C and then sent
                // in one call.
                byte[] dB = StringUtil._58C(e.GetValue());
                await this.SendAsync(dB);
                return "";
            }

            return await base.ProcessOptionAsync(e);
        }
#endregion

        public override async Task OnDatagramReceivedAsync(byte[] data, string address, int length, CancellationToken token)
        {
            // Data is forwarded only when an events object exists and _1TB is null. Otherwise it
            // is dropped without any notice.
            if (this.events != null && this._1TB == null)
            {
                await this.events.FireDataIn(data, address, length, token);
            }
        }

        public override async Task RaiseErrorAsync(int errorCode, string errorMessage, CancellationToken token)
        {
            if (this.events != null)
            {
                await this.events.FireError(errorCode, errorMessage, token);
            }
        }

        public override async Task WaitForReceiveAsync(CancellationToken token)
        {
            if (this.events != null && this._1TB == null)
            {
                await this.events.FireReadyToSend(token);
            }
        }
    }

    /// <summary>
    /// Owns one SecHandle, which is released through SecurityBase.FreeCredentialsHandle.
    /// </summary>
    internal class CredentialHandle : global::System.IDisposable
    {
        #region construtors
        public CredentialHandle(nsoftware.Sys.Internal.Public.SecHandle h)
        {
            this.handle = h;
        }
        #endregion
        #region finalizer
        ~CredentialHandle()
        {
            this.Dispose(false);
        }
        #endregion

        private nsoftware.Sys.Internal.Public.SecHandle handle;

        private bool disposed;

        public nsoftware.Sys.Internal.Public.SecHandle GetHandle()
        {
            return this.handle;
        }

        public void Dispose()
        {
            this.Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag limits the release to one attempt, whether it comes from Dispose or
        /// from the finalizer. Any exception from the release is swallowed. The finally block
        /// clears the handle, so a later call finds it null.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if ((object)this.handle != null)
                {
                    try
                    {
                        nsoftware.Sys.Internal.Public.SecurityBase.FreeCredentialsHandle(this.handle);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.handle = null;
                    }
                }

            }
            this.disposed = true;
        }

        public override bool Equals(object other)
        {
            if (other == null || !(other is CredentialHandle))
                return false;

            CredentialHandle creds = other as CredentialHandle;
            // Once an instance has been disposed, its handle is null, so it compares unequal to
            // every instance, including itself.
            if ((object)this.handle == null || (object)creds.GetHandle() == null)
                return false;

            return this.handle.dwLower == creds.GetHandle().dwLower &&
                    this.handle.dwUpper == creds.GetHandle().dwUpper;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private int version;
        private bool useSat;
        private bool useComp;
        private bool useRpc;
        private int phc;
        private string authOption;
        private string phConn;
        private System.IntPtr parentHandle;

        /// <summary>
        /// Records the eight values that MatchesContext later compares, field by field.
        /// </summary>
        public void SetContext(int version, bool useSat, bool useComp,
            bool useRpc, int phc, string ao, string phConn,
            nint br)
        {
            this.version = version;
            this.useSat = useSat;
            this.useComp = useComp;
            this.useRpc = useRpc;
            this.phc = phc;
            this.authOption = ao;
            this.phConn = phConn;
            this.parentHandle = br;
        }

        /// <summary>
        /// Returns true only when all eight arguments equal the stored values. For example, a call
        /// that differs only in phc, 1 against a stored 0, returns false.
        /// </summary>
        public bool MatchesContext(int version, bool useSat, bool useComp, bool useRpc,
           int phc, string ao, string phConn, nint br)
        {
            if (this.version == version && this.useSat == useSat && this.useComp == useComp && this.useRpc == useRpc &&
                this.phc == phc)
            {
                // The strings are compared with Equals, which is case-sensitive. Two nulls count
                // as a match, while null against an empty string does not.
                if ((this.authOption == null && ao == null || this.authOption != null && this.authOption.Equals(ao)) &&
                    (this.phConn == null && phConn == null || this.phConn != null && this.phConn.Equals(phConn)))
                {
                    if (this.parentHandle == br)
                        return true;
                }
            }
            return false;
        }
    }
}
