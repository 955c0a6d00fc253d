/*
 * Minimal callback whose only parameter besides Sender is a ref Skip flag.
 */
namespace CadesSigning
{
public delegate void SkipHandler(object Sender, ref bool Skip);
}
