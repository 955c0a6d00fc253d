/*
 * Declares two public classes: a type editor hidden from COM whose only member is an empty
 * constructor, so all its behaviour comes from Core.TypeEditorBase, and a serializable exception
 * whose constructors each hand their arguments unchanged to the SecureBlackboxException base.
 */
using System;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
    #region UI Integration
    [ComVisible(false)]
    public class AboutArchiveWriterTypeEditor : Core.TypeEditorBase
    {
        public AboutArchiveWriterTypeEditor()
        {
        }
    }
    #endregion

    #region Exceptions
    /// <summary>
    /// Represents errors caused by code in the <see cref="ASiCSigner"/> class.
    /// </summary>
    [Serializable]
    public class SecureBlackboxASiCSignerException : SecureBlackboxException
    {
        public SecureBlackboxASiCSignerException() : base() {}
        public SecureBlackboxASiCSignerException(string msg) : base(msg) {}
        public SecureBlackboxASiCSignerException(string msg, Exception e) : base(msg, e) {}
        /// <summary>
        /// These two constructors take core error objects and are internal, so only code in this
        /// assembly can use them; outside callers have the three message-based forms.
        /// </summary>
        internal SecureBlackboxASiCSignerException(Core.SecureBlackboxErrorBase e) : base(e) {}
        internal SecureBlackboxASiCSignerException(Core.SecureBlackboxException2 e) : base(e) {}
    }
    #endregion
}
