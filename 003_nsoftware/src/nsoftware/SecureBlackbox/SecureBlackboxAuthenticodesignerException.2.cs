/*
 * An exception type for Authenticodesigner failures that adds no members of its own. Every
 * constructor, and GetObjectData, hands its arguments straight to SecureBlackboxException.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
    [Serializable()]
    public class SecureBlackboxAuthenticodesignerException : SecureBlackboxException {
        public SecureBlackboxAuthenticodesignerException() { }
        public SecureBlackboxAuthenticodesignerException(string msg) : base(msg) { }

        public SecureBlackboxAuthenticodesignerException(string msg, System.Exception e) : base(msg, e) { }


        /// <summary>
        /// This protected constructor rebuilds an instance from serialized data, which the
        /// Serializable attribute requires. It pairs with GetObjectData.
        /// </summary>
        protected SecureBlackboxAuthenticodesignerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }


        /// <summary>
        /// This constructor is internal, so only this assembly can create the exception from a
        /// sbx220w.zi value, which it passes unchanged to the base constructor.
        /// </summary>
        internal SecureBlackboxAuthenticodesignerException(sbx220w.zi e) : base(e) { }
    }
}
