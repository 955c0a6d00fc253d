/*
 * Carries a multicast error's numeric code and description to the event handler.
 */
using Common;
using System.Threading;

namespace nsoftware.@async.IPWorks {
    /// <summary>Information about errors during multicast.</summary>
    public class MCastErrorEventArgs : AsyncEventArgs {
        internal string Charset;
        #region Constructors

        public MCastErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Set through this internal field by code in the assembly; handlers can only read it via
        /// ErrorCode.
        /// </summary>
        internal int _ErrorCode;
        public int ErrorCode {
            get { return _ErrorCode; }
        }

        internal string _Description;
        public string Description {
            get { return _Description; }
        }

        #endregion Properties
    }
}
