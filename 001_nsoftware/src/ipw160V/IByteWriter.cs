/*
 * Declares a target that takes count bytes from an array, starting at offset.
 */
using System.Windows.Forms;

namespace ipw160V
{
    interface IByteWriter
    {
        void Write(byte[] _data, int _offset, int _count);
    }
}
