/*
 * PipeExecReadyToSendEventArgs is an empty event payload that holds only a charset name.
 */
using System;

using nsoftware.RalsaZa;

namespace nsoftware.RalsaZa {
   /// <include file='PipeClient.xml' path='docs/cls[@name="PipeExecReadyToSendEventArgs"]/*' />
   public class PipeExecReadyToSendEventArgs : EventArgs {
      internal string Charset;
      
   }
}
