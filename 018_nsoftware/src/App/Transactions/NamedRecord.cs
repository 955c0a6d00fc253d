/*
 * Declares a sealed subclass of NativeException whose only constructor passes an integer code and
 * message unchanged to the base constructor.
 */
using System.Web;
using System.Windows.Forms;
using Microsoft.VisualBasic;
namespace App.Transactions {
    internal sealed class NamedRecord : NativeException {
        public NamedRecord(int code, string message)
            : base(code, message) {
        
        }
    }
}
