using System.Windows.Forms;
using System.Runtime;


namespace nsoftware.IBizQB{
}
