/*
 * Delegate taking a key ID and an accept array the handler can write.
 */
namespace talvilin
{
public delegate void INW(string keyId, bool[] accept);
}
