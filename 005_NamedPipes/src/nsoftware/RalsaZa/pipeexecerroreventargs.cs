/*
 * PipeExecErrorEventArgs carries an error code and a description, filled in through internal
 * fields by its producer and exposed through read-only properties.
 */
using System;
using System.ComponentModel;

using nsoftware.RalsaZa;

namespace nsoftware.RalsaZa {

   /// <include file='PipeClient.xml' path='docs/cls[@name="PipeExecErrorEventArgs"]/*' />
   public class PipeExecErrorEventArgs : EventArgs {
      internal string Charset;
      /// <summary>
      /// Set by the producer before the event is raised; the public property returns this value
      /// unchanged.
      /// </summary>
      internal int _ErrorCode;
      internal string _Description;
      
      /// <include file='PipeClient.xml' path='docs/property[@name="PipeExecErrorEventArgs.ErrorCode"]/*' />
      public int ErrorCode {
	      get { return _ErrorCode; }
      }
      
      /// <include file='PipeClient.xml' path='docs/property[@name="PipeExecErrorEventArgs.Description"]/*' />
      public string Description {
	      get { return _Description; }
      }
      
   }
}
