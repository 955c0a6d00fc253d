/*
 * Event data for ReadyToSend; FireReadyToSend sets only its charset.
 */
using System;

using norviNor;

namespace nsoftware.IPWorks {
    public class IcmpReadyToSendEventArgs : EventArgs {

        internal String Charset = null;

        public IcmpReadyToSendEventArgs() {
        }
    }
}
