/*
 * Delegate given a sender, index, additional info string and input length.
 */
namespace talvilin
{

public delegate void IhI(object Sender, int index, string additionalInfo, int inputLen);
}
