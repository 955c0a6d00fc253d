/*
 * Read-only event data carrying an error code and description, written through the internal fields
 * inside the assembly and exposed to handlers only through getters.
 */
using System;
namespace nsoftware.IPWorksSSNMP {
    public class MibbrowserErrorEventArgs : EventArgs {
        internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description = null;
		public string Description { get { return _Description; } }

        public MibbrowserErrorEventArgs() : base() { }
    }
}
