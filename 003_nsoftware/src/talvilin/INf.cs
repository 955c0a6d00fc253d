/*
 * Delegate given key, algorithm and info; the handler can write into the int[] result.
 */
namespace talvilin
{
public delegate void INf(string keyId, string algorithm, string additionalInfo, int[] result);
}
