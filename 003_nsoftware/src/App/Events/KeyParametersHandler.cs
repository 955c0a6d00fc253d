/*
 * For each connection, the handler may change the key algorithm, key length and default curve
 * through ref.
 */
namespace App.Events
{
    public delegate void KeyParametersHandler(object Sender, long ConnectionId, ref string KeyAlgorithm, ref int KeyLength, ref string DefaultECCurve);
}
