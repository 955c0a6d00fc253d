/*
 * An exception type for the Aspxcompressor component that adds no members of its own and hands
 * every constructor argument unchanged to the RalnoLorException base.
 */
using System;


namespace nsoftware.RalnoLor {
    /// <summary>
    ///   Exception class specific to the RalnoLor component Aspxcompressor.
    /// </summary>
    public class RalnoLorAspxcompressorException : RalnoLorException {

        public RalnoLorAspxcompressorException() : base() {
        }

        public RalnoLorAspxcompressorException(string msg) : base(msg) {
        }

        public RalnoLorAspxcompressorException(string msg, System.Exception e) : base(msg, e) {
        }

        /// <summary>
        /// Internal, so only code in the same assembly can wrap a CoreException this way.
        /// </summary>
        internal RalnoLorAspxcompressorException(nsoftware.core.CoreException e) : base(e) {
        }

    }

}
