/*
 * PipeExecStderrEventArgs carries a chunk of standard-error bytes, the charset used to turn them
 * into text, and an end-of-line flag, all set through internal fields.
 */
using System;

using nsoftware.RalsaZa;

namespace nsoftware.RalsaZa {
   using Transport.Streams;

   /// <include file='PipeClient.xml' path='docs/cls[@name="PipeExecStderrEventArgs"]/*' />
   public class PipeExecStderrEventArgs : EventArgs {
      internal string Charset;
      internal byte[] _TextB;
      internal bool endOfLine;
      
      /// <include file='PipeClient.xml' path='docs/property[@name="PipeExecStderrEventArgs.TextB"]/*' />
      public byte[] TextB {
	      get { return _TextB; }
      }
      
      /// <include file='PipeClient.xml' path='docs/property[@name="PipeExecStderrEventArgs.Text"]/*' />
      public string Text {
	      // Decodes TextB with Charset again on each read and returns a new string each time.
	      get { return TextCodec.Decode(TextB, Charset); }
      }
      
      /// <include file='PipeClient.xml' path='docs/property[@name="PipeExecStderrEventArgs.EOL"]/*' />
      public bool EOL {
	      get { return endOfLine; }
      }
      
   }
}
