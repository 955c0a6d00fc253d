/*
 * Handler can set KeyAlgorithm, KeyLength and DefaultECCurve through ref parameters for a
 * connection.
 */
namespace CadesSigning
{
public delegate void KeyParametersHandler(object Sender, long ConnectionId, ref string KeyAlgorithm, ref int KeyLength, ref string DefaultECCurve);
}
