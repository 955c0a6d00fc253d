/*
 * Keeps a JwU and a JNo that are passed together to the constructor.
 */
namespace velsaNo {
using System.Windows.Forms;

  internal sealed class PairedContext {
    protected JwU Primary;
    protected JNo Secondary;

    /// <summary>
    /// Both arguments are stored as given, with no null checks.
    /// </summary>
    public PairedContext(JwU primary, JNo secondary)
	{
	  Primary = primary;
	  Secondary = secondary;
	}
  }
}
