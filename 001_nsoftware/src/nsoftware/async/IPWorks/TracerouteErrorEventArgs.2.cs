/*
 * Event data holding an error code and description, exposed read-only and filled in through
 * internal fields within the assembly.
 */
using System;

namespace nsoftware.async.IPWorks {
public class TracerouteErrorEventArgs : EventArgs {
   public int ErrorCode { get { return _ErrorCode; } }
   public string Description { get { return _Description; } }
   internal string Charset = null;

   /// <summary>
   /// Zero and null stay when these fields are never assigned.
   /// </summary>
   internal int _ErrorCode = 0;
   internal string _Description = null;

   public TracerouteErrorEventArgs() {
   }

} // class TracerouteErrorEventArgs
} // namespace nsoftware.async.IPWorks
