namespace ibe160C {
    // Base of the engines that report errors through an event.
    internal class Jt : um {
        public Jt(object context) : base(context) {
        }

        private int timeout = 60;
        private bool cancelled;

        public override void FireError(int code, string description) {
        }

        /// <summary>Timeout in seconds.</summary>
        public virtual int GetTimeout() {
            return timeout;
        }

        /// <summary>Sets the timeout in seconds.</summary>
        public virtual void SetTimeout(int value) {
            timeout = value;
        }

        /// <summary>Asks a running operation to stop at its next check.</summary>
        public void Interrupt() {
            cancelled = true;
        }

        /// <summary>Check made after each block of work: stops the operation when it was interrupted.</summary>
        public void ch(int code) {
            if (cancelled) {
                cancelled = false;
                throw new EdiEngineException(code == 0 ? 302 : code, "Operation interrupted.");
            }
        }

        /// <summary>Check made when an operation ends.</summary>
        public void fp() {
            ch(0);
        }

        /// <summary>Ends an operation: clears a pending interruption.</summary>
        public void H() {
            cancelled = false;
        }

        /// <summary>Length of a text (0 for none).</summary>
        public int v(string text) {
            return text == null ? 0 : text.Length;
        }

        /// <summary>Reports an error through FireError.</summary>
        public void z(System.Exception ex) {
            FireError(ex is EdiEngineException ? ((EdiEngineException)ex).U() : 0, EdiEngineException.G(ex));
        }
    
        /// <summary>Setting the engines pass on to the clients they own.</summary>
        public virtual void a(bool value) {
        }

        /// <summary>Ends the engine's work (close: finish pending output first); nothing is pending here.</summary>
        public virtual void W(bool close) {
        }

        /// <summary>Ends the engine's connection; the engines that hold one override it.</summary>
        internal virtual void cY() {
        }

        /// <summary>Compares two names (case ignored): 0 when equal.</summary>
        public int g(string a, string b) {
            return string.Compare(a, b, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
