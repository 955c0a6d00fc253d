using Common;
using System.Threading;

namespace nsoftware.@async.IPWorks {
    /// <summary>Fires when the multicast is ready to send data.</summary>
    public class MCastReadyToSendEventArgs : AsyncEventArgs {
        internal string Charset;
        #region Constructors

        /// <summary>
        /// Carries only the cancellation token passed to the base class.
        /// </summary>
        public MCastReadyToSendEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

        #endregion Constructors
    }
}
