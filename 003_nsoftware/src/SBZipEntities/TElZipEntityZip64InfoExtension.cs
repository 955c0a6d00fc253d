using System;

namespace SBZipEntities
{
    /// <summary>
    /// The Zip64 extended information field, type 0x0001 (absent from the first commit; only created by the extension
    /// factory, no member of it is read): its bytes are kept as loaded and saved back unchanged.
    /// </summary>
    public class TElZipEntityZip64InfoExtension : TElZipEntityCustomExtension
    {
        public TElZipEntityZip64InfoExtension() : base()
        {
            FExtensionType = 0x0001;
        }

        protected internal override void SetExtensionType(uint Value)
        {
        }
    }
}
