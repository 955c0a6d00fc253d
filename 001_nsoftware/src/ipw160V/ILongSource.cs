/*
 * Declares a single method that returns a long value when called.
 */
using System.Windows.Forms;

namespace ipw160V
{
    interface ILongSource
    {
        long GetValue();
    }
}
