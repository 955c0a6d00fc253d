using System;
using System.Threading;

namespace MibParsing
{
    /// <summary>
    /// Engine base: the lock (er), an exception handed back from an event handler (H), waits,
    /// the Timeout settings and the error hook.
    /// </summary>
    internal class ITimeoutProvider : FipsSettings, IDisposable
    {
        internal int timeout = 60;
        internal bool absoluteTimeout = false;
        internal long bytesCounted = 0;

        internal ITimeoutProvider(object owner) : base(owner) { }

        public void Dispose() { Dispose(true); }
        public virtual void Dispose(bool disposing) { Close(); }
        internal virtual void Close() { }

        /// <summary>Keeps an exception raised by an event handler for the running operation.</summary>
        internal void KeepHandlerException(SnmpException ex) { H = ex; }
        /// <summary>Throws the exception an event handler left, once.</summary>
        internal void ThrowHandlerException()
        {
            SnmpException ex = H;
            if (ex != null) { H = null; throw ex; }
        }
        /// <summary>Clears a left exception before an operation starts.</summary>
        internal void P() { H = null; }

        internal int X() { return timeout; }
        internal void i(bool value) { absoluteTimeout = value; }
        internal bool B() { return absoluteTimeout; }
        internal void w(int count) { bytesCounted += count; }
        internal void l() { H = null; }

        /// <summary>Waits on the lock for up to ms milliseconds (caller holds er), then throws a left exception.</summary>
        internal void y(int ms)
        {
            DictionaryHelper.MonitorWait(er, ms);
            ThrowHandlerException();
        }

        protected internal override string GetOption(ISettings option)
        {
            if (option.E("Timeout"))
            {
                if (option.g()) return "" + timeout;
                timeout = option.I();
                return "";
            }
            return base.GetOption(option);
        }

        public virtual void NotifyError(int errorCode, string description) { OnError(errorCode, description); }
        public virtual void OnError(int errorCode, string description) { }
    }
}
