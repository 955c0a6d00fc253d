/*
 * Contract for objects that report their descriptive property names and whether they should be
 * serialized.
 */
using System.Drawing.Design;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using nsoftware.Sys.Internal.Public;

namespace ScriptHosting
{
  internal interface IDescribable {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }
}
